/*
 * Draws a WPF graph surface: a white border image, grey grid lines and black crosshair trace lines
 * placed over a plotting rectangle by converting data values to canvas pixels. A size change
 * stores the new rectangle, rebuilds the border and moves the existing grid lines. Binding updates
 * to the horizontal range rebuild the vertical grid lines, and updates to the vertical range or
 * step rebuild the horizontal ones. Each grid line keeps its data-space position and works out its
 * pixel coordinates again through GetGraphPoint, so it follows every range or size change. The
 * virtual hooks return fixed defaults here and are meant to be overridden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl
{
	public class GraphWnd : Canvas, IGraphMinMax
	{
		#region build guide
		public static readonly int GM_LEFT = 32;
		public static readonly int GM_TOP = 12;
		public static readonly int GM_RIGHT = 12;
		public static readonly int GM_BOTTOM = 12;

		/// <summary>
		/// COLOR_GRID is read by the shared brushes of HorzLine and VertLine.
		/// </summary>
		public static readonly System.Windows.Media.Color COLOR_GRID = System.Windows.Media.Color.FromRgb(0xB0, 0xB0, 0xB0);
		public static readonly System.Windows.Media.Color COLOR_BKGR = System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xF8);
		#endregion

		/// <summary>
		/// Plotting rectangle in canvas pixels. Every coordinate conversion and every grid and
		/// trace line extent reads it, and it stays an empty Rect until SetRect first runs.
		/// </summary>
		private Rect m_rcGraph;

		private Image m_imgFrame;
		/// <summary>
		/// The grid lines currently on the canvas are kept here so a rebuild can remove their
		/// shapes from Children before creating new ones.
		/// </summary>
		private Queue<HorzLine> m_linesHorz;
		private Queue<VertLine> m_linesVert;
		private System.Windows.Shapes.Line m_lineTraceX;
		private System.Windows.Shapes.Line m_lineTraceY;

		public GraphWnd()
		{
			try
			{
				m_imgFrame = new Image();
				Children.Add(m_imgFrame);

				HorizontalAlignment = HorizontalAlignment.Stretch;
				VerticalAlignment = VerticalAlignment.Stretch;

				SizeChanged += GraphWnd_SizeChanged;
				TargetUpdated += GraphWnd_TargetUpdated;

				m_linesHorz = new Queue<HorzLine>();
				m_linesVert = new Queue<VertLine>();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		public Range HorzMinMax
		{
			get { return (Range)GetValue(GraphMinMax.HorzMinMaxProperty); }
			set { SetValue(GraphMinMax.HorzMinMaxProperty, value); }
		}

		public Range VertMinMax
		{
			get { return (Range)GetValue(GraphMinMax.VertMinMaxProperty); }
			set { SetValue(GraphMinMax.VertMinMaxProperty, value); }
		}

		public double StepY
		{
			get { return (double)GetValue(GraphMinMax.VertStepProperty); }
			set { SetValue(GraphMinMax.VertStepProperty, value); }
		}

		/// <summary>
		/// SetRect must run before the layout calls, because Recalc reaches m_rcGraph through
		/// GetGraphPoint. The existing grid lines are only repositioned here, not recreated.
		/// </summary>
		private void GraphWnd_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			try
			{
				Size newSize = e.NewSize;
				SetRect(new Rect(newSize));

				RectangleGeometry rectgeo = new RectangleGeometry(new Rect(newSize));
				// Transparent fill with a 1-pixel white pen, so the image only outlines the canvas
				// bounds. Freezing it makes the drawing unmodifiable.
				GeometryDrawing gmtDrawing = new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.White, 1), rectgeo);
				DrawingImage gradientImage = new DrawingImage(gmtDrawing);
				gradientImage.Freeze();
				m_imgFrame.Source = gradientImage;

				RayoutHorizontalGrid();
				RayoutVerticalGrid();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		/// <summary>
		/// The changed property is matched by name against the GraphMinMax dependency properties.
		/// SetRect is called again with the same rectangle so an override can react to the new
		/// range.
		/// </summary>
		private void GraphWnd_TargetUpdated(object sender, DataTransferEventArgs e)
		{
			try
			{
				if (e.Property.Name == GraphMinMax.HorzMinMaxProperty.Name)
				{ // HorzChanged
					CreateVerticalGrid();
					RayoutVerticalGrid();

					SetRect(m_rcGraph);
				}
				else if (e.Property.Name == GraphMinMax.VertMinMaxProperty.Name)
				{ // VertChanged
					CreateHorizontalGrid();
					RayoutHorizontalGrid();

					SetRect(m_rcGraph);
				}
				else if (e.Property.Name == GraphMinMax.VertStepProperty.Name)
				{ // step changed
					CreateHorizontalGrid();
					RayoutHorizontalGrid();

					SetRect(m_rcGraph);
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		public void BindMinMax(GraphMinMax gmm)
		{
			// Binds both the horizontal and the vertical range to this canvas.
			gmm.Bind(this, GraphMinMaxMode.BOTH);
		}

		#region virtual methods
		public virtual void SetRect(Rect rect)
		{
			this.m_rcGraph = rect;
		}

		/// <summary>
		/// Clamps the point into the current ranges and then reads nXYMode as bit flags. Bit 1
		/// draws a vertical line at the frequency and bit 2 a horizontal line at the gain, so 3
		/// draws both and 0 draws neither. For example, a frequency of 5 with a horizontal range of
		/// 20 to 20000 is drawn at 20.
		/// </summary>
		public virtual void ShowTraceLine(double dFreq, double dGain, int nXYMode)
		{
			#region check range
			if (dFreq < HorzMinMax.dMin)
			{
				dFreq = HorzMinMax.dMin;
			}
			if (dFreq > HorzMinMax.dMax)
			{
				dFreq = HorzMinMax.dMax;
			}

			if (dGain < VertMinMax.dMin)
			{
				dGain = VertMinMax.dMin;
			}
			if (dGain > VertMinMax.dMax)
			{
				dGain = VertMinMax.dMax;
			}
			#endregion

			Point point = GetGraphPoint(dFreq, dGain);

			if ((nXYMode & 1) == 1)
			{
				if (m_lineTraceX == null)
				{
					m_lineTraceX = new System.Windows.Shapes.Line();
					m_lineTraceX.Stroke = Brushes.Black;
					m_lineTraceX.StrokeThickness = 1;
					m_lineTraceX.IsHitTestVisible = false;
				}
				else
				{
					// An existing line is removed first so the insert below never adds the same
					// shape to Children twice.
					this.Children.Remove(m_lineTraceX);
				}
				Children.Insert(0, m_lineTraceX);
				m_lineTraceX.Visibility = System.Windows.Visibility.Visible;

				m_lineTraceX.X1 = point.X;
				m_lineTraceX.Y1 = m_rcGraph.Top;
				m_lineTraceX.X2 = point.X;
				m_lineTraceX.Y2 = m_rcGraph.Bottom;
			}
			if ((nXYMode & 2) == 2)
			{
				if (m_lineTraceY == null)
				{
					m_lineTraceY = new System.Windows.Shapes.Line();
					m_lineTraceY.Stroke = Brushes.Black;
					m_lineTraceY.StrokeThickness = 1;
					m_lineTraceY.IsHitTestVisible = false;
				}
				else
				{
					this.Children.Remove(m_lineTraceY);
				}
				Children.Insert(0, m_lineTraceY);
				m_lineTraceY.Visibility = System.Windows.Visibility.Visible;

				m_lineTraceY.X1 = m_rcGraph.Left;
				m_lineTraceY.Y1 = point.Y;
				m_lineTraceY.X2 = m_rcGraph.Right;
				m_lineTraceY.Y2 = point.Y;
			}
		}

		/// <summary>
		/// The lines stay in Children and are only hidden. A later ShowTraceLine makes them visible
		/// again.
		/// </summary>
		public virtual void HideTraceLine()
		{
			if (m_lineTraceX != null)
			{
				m_lineTraceX.Visibility = System.Windows.Visibility.Hidden;
			}
			if (m_lineTraceY != null)
			{
				m_lineTraceY.Visibility = System.Windows.Visibility.Hidden;
			}
		}

		/// <summary>
		/// convert graph coordinate to screen coordinate
		/// </summary>
		public Point GetGraphPoint(double dX, double dY)
		{
			// Maps a data point into m_rcGraph using the current ranges. GetPos does the reverse
			// for mouse positions.
			return EQFunc.GetGraphPoint(
				dX: dX,
				dY: dY,
				dMinX: HorzMinMax.dMin,
				dMaxX: HorzMinMax.dMax,
				dMinY: VertMinMax.dMin,
				dMaxY: VertMinMax.dMax,
				rcGraph: m_rcGraph);
		}

		/// <summary>
		/// from screen position to graph position.
		/// 
		/// use while OnMouseDown/Move/Up
		/// </summary>
		public void GetPos(ref double dX, ref double dY, Point point)
		{
			EQFunc.GetPos(dX: ref dX,
				dY: ref dY,
				point: point,
				dMinX: HorzMinMax.dMin,
				dMaxX: HorzMinMax.dMax,
				dMinY: VertMinMax.dMin,
				dMaxY: VertMinMax.dMax,
				rcGraph: this.m_rcGraph);
		}
		/// <summary>
		/// This hook and the channel, display mode, calibration, time and import hooks after it
		/// return zero, false or an empty point, or do nothing, until a subclass overrides them.
		/// </summary>
		public virtual Point GetChPoint(int nCh, double dY)
		{
			// dummy
			return new Point();
		}

		public virtual void GetChPos(ref int nCh, ref double dY, Point point)
		{
			// dummy
		}

		public virtual int GetDispMode()
		{
			// dummy
			return 0;
		}

		public virtual void SetDispMode(int nDispMode)
		{
			// dummy
		}

		public virtual bool HasImportFile()
		{
			// dummy
			return false;
		}

		public virtual double GetCalibrationLevel()
		{
			// dummy
			return 0;
		}

		public virtual void SetCalibrationLevel(double dLevel)
		{
			// dummy
		}

		public virtual double GetTimeAdjustment()
		{
			// dummy
			return 0;
		}

		public virtual void SetTimeAdjustment(double dTime)
		{
			// dummy
		}

		public virtual void UpdateScale()
		{
		}

		public virtual void UpdateCalibration()
		{
		}

		public virtual int ImportFile(int nChannel)
		{
			// dummy
			return 0;
		}
		#endregion

		#region IGRaphMinMax members
		/// <summary>
		/// Copies the current bound ranges into the ref arguments.
		/// </summary>
		public void GetXRange(ref double dMin, ref double dMax)
		{
			dMin = HorzMinMax.dMin;
			dMax = HorzMinMax.dMax;
		}

		public void GetYRange(ref double dMin, ref double dMax)
		{
			dMin = VertMinMax.dMin;
			dMax = VertMinMax.dMax;
		}

		/// <summary>
		/// Reports the plotting rectangle stored by SetRect.
		/// </summary>
		public Point GetTopLeft()
		{
			return m_rcGraph.TopLeft;
		}

		public Size GetSize()
		{
			return m_rcGraph.Size;
		}
		#endregion

		/// <summary>
		/// Removes the old lines and then steps outward from 0 by StepY in both directions. Lines
		/// are added only at values strictly inside the vertical range. For example, a range of 6
		/// to 30 with step 6 gives lines at 12, 18 and 24, and the ends 6 and 30 are left out.
		/// </summary>
		protected void CreateHorizontalGrid()
		{
			// clear
			if (m_linesHorz != null)
			{
				foreach (var one in m_linesHorz)
				{
					this.Children.Remove(one.Shape);
				}
				m_linesHorz.Clear();
			}

			double dAdd = StepY;

			{   // Up
				for (double d = 0; VertMinMax.dMin < d; d -= dAdd)
				{
					if (d < VertMinMax.dMax)
					{
						HorzLine one = new HorzLine(d);
						// Inserting at index 0 puts the shape ahead of the earlier children, so
						// the grid is drawn behind content added later.
						Children.Insert(0, one.Shape);
						m_linesHorz.Enqueue(one);
					}
				}
			}

			{   // Down
				for (double d = 0; VertMinMax.dMax > d; d += dAdd)
				{
					if (d > VertMinMax.dMin)
					{
						HorzLine one = new HorzLine(d);
						Children.Insert(0, one.Shape);
						m_linesHorz.Enqueue(one);
					}
				}
			}

			{   //		0
				if (VertMinMax.dMax > 0 && VertMinMax.dMin < 0)
				{
					HorzLine one = new HorzLine(0.0);
					Children.Insert(0, one.Shape);
					m_linesHorz.Enqueue(one);
				}
			}
		}

		/// <summary>
		/// Each horizontal line spans the rectangle from left to right at the pixel height of its
		/// value.
		/// </summary>
		protected void RayoutHorizontalGrid()
		{
			foreach (var one in m_linesHorz)
			{
				one.Recalc(new Range(m_rcGraph.Left, m_rcGraph.Right), GetGraphPoint);
			}
		}

		protected void CreateVerticalGrid()
		{
			// clear
			if (m_linesVert != null)
			{
				foreach (var one in m_linesVert)
				{
					this.Children.Remove(one.Shape);
				}
				m_linesVert.Clear();
			}

			// The vertical grid positions come from EQFunc for the current horizontal range, and
			// one VertLine is created for each of them.
			List<double> freqAll = EQFunc.GetFreqGridGuide(HorzMinMax.dMin, HorzMinMax.dMax);

			foreach (var d in freqAll)
			{
				VertLine one = new VertLine(d);
				Children.Insert(0, one.Shape);
				m_linesVert.Enqueue(one);
			}
		}

		/// <summary>
		/// Each vertical line spans the rectangle from top to bottom at the pixel x of its
		/// frequency.
		/// </summary>
		protected void RayoutVerticalGrid()
		{
			foreach (var one in m_linesVert)
			{
				one.Recalc(new Range(m_rcGraph.Top, m_rcGraph.Bottom), GetGraphPoint);
			}
		}
	}

	/// <summary>
	/// One horizontal grid line at a fixed data-space value. Every instance shares one
	/// grid-coloured brush.
	/// </summary>
	class HorzLine
	{
		static Brush brhGrid = new SolidColorBrush(GraphWnd.COLOR_GRID);

		System.Windows.Shapes.Line line;
		double dYPos;

		public HorzLine(double dYPos)
		{
			this.dYPos = dYPos;

			line = new System.Windows.Shapes.Line();
			line.Stroke = brhGrid;
			line.StrokeThickness = 1;
			line.IsHitTestVisible = false;
		}

		/// <summary>
		/// Only the Y of the converted point is used, so the 0 passed as X has no effect on the
		/// result.
		/// </summary>
		public void Recalc(Range horzRange, Func<double, double, Point> dlgGetGraphPoint)
		{
			Point point = dlgGetGraphPoint(0, dYPos);

			line.X1 = horzRange.dMin;
			line.X2 = horzRange.dMax;
			line.Y1 = point.Y;
			line.Y2 = point.Y;
		}

		public System.Windows.Shapes.Line Shape { get { return line; } }
	}
	/// <summary>
	/// The vertical counterpart of HorzLine. It holds a data-space X and takes only the X of the
	/// converted point, spanning the given vertical pixel range.
	/// </summary>
	class VertLine
	{
		static Brush brhGrid = new SolidColorBrush(GraphWnd.COLOR_GRID);

		System.Windows.Shapes.Line line;
		double dXPos;

		public VertLine(double dXPos)
		{
			this.dXPos = dXPos;

			line = new System.Windows.Shapes.Line();
			line.Stroke = brhGrid;
			line.StrokeThickness = 1;
			line.IsHitTestVisible = false;
		}

		public void Recalc(Range vertRange, Func<double, double, Point> dlgGetGraphPoint)
		{
			Point point = dlgGetGraphPoint(dXPos, 0);

			line.X1 = point.X;
			line.X2 = point.X;
			line.Y1 = vertRange.dMin;
			line.Y2 = vertRange.dMax;
		}

		public System.Windows.Shapes.Line Shape { get { return line; } }
	}
}
