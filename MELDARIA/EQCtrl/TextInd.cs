/*
 * Builds a right-aligned Y-axis value label as a TextBlock. Callers add Shape to a canvas and call
 * Recalc whenever the graph's coordinate mapping changes, which repositions the label.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl
{
	public class TextInd
	{

		public TextInd(double dYPos)
		{
			try
			{
				this.dYPos = dYPos;

				text = new TextBlock();
				text.TextAlignment = System.Windows.TextAlignment.Right;
				text.FontFamily = new System.Windows.Media.FontFamily("Verdana");
				text.FontSize = 10.0;
				text.Height = 12;
				text.AllowDrop = false;
				text.Foreground = brhText;
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		public void Recalc(Range horzRange, Func<double, double, Point> dlgGetGraphPoint)
		{
			// F0 rounds to a whole number, so 12.6 shows as "13".
			text.Text = string.Format("{0:F0}", dYPos);
			Point pt = dlgGetGraphPoint(0, dYPos);
			// The label spans the whole horizontal range, so right alignment puts the number
			// against dMax.
			text.Width = horzRange.dMax - horzRange.dMin;
		    // Subtracting half the fixed height of 12 centres the text on the point, so pt.Y 100
		    // gives a top of 94.
		    Canvas.SetTop(text, pt.Y - text.Height / 2);
		    Canvas.SetLeft(text, horzRange.dMin);
		}

		TextBlock text;
		double dYPos;

		public TextBlock Shape
		{
			get { return text; }
		}

		private static Brush brhText = new SolidColorBrush(GraphWnd.COLOR_BKGR);
	}
}
