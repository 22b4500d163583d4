using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.DynamicsCtrl
{
	/// <summary>
	/// The position information and color info on the graph.
	/// </summary>
	public class DynamicsPoint
	{
		// 그래프 상 좌표를 표시하기 위한 객체
		#region Constructor

		public DynamicsPoint()
		{
			// object 생성:
			Shape = new Ellipse();
			Shape.Width = 10;
			Shape.Height = 10;
			Shape.Stroke = Brushes.White;
			Shape.Fill = ColorAttribute.GetAttribute(BoxButtonParts.NormalBorder);
			Shape.StrokeThickness = 1;
		}

		#endregion  // Constructor


    #region Public Function

		/// <summary>
		/// recalculate the graph point and set the Shape allocation.
		/// </summary>
		public void Recalc(Point pos, Func<double, double, Point> dlgGetGraphPoint)
		{
			// 그래프 상 좌표:
			Point ptGraphPos = dlgGetGraphPoint(pos.X, pos.Y);

			// shape 배치:
			Canvas.SetLeft(Shape, ptGraphPos.X - Shape.Width / 2);
			// Subtracting half the size centres the ellipse on the point. With the 10x10 shape,
			// graph point (100, 50) gives Left 95 and Top 45.
			Canvas.SetTop(Shape, ptGraphPos.Y - Shape.Height / 2);
		}
    #endregion  // Public Function


    #region Public Properties

	  /// <summary>
	  /// Created once in the constructor. Recalc places it with Canvas attached properties, so it
	  /// must be hosted in a Canvas.
	  /// </summary>
	  public Ellipse Shape { get; private set; }

    #endregion  // Public Properties

	}
}
