/*
 * Drawing helpers for the dynamics graphs: a text label and a straight line, each tied to one
 * fixed scale value, plus a Range pair of doubles. The label and line do not know the graph's
 * scale. RecalcHorz and RecalcVert take a delegate that maps value pairs to pixel points, plus a
 * Range giving the pixel extent on the other axis, and reposition the shape from those.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MELDARIA.DynamicsCtrl
{
    public class DynamicsTextInd
    {
        #region "Fields"
        private double dPos;
        #endregion

        #region "Properties"
        public TextBlock Shape { get; private set; }
        #endregion

        #region "Constructors"
        public DynamicsTextInd(double dPos)
        {
            this.dPos = dPos;

            Shape = new TextBlock();
            Shape.TextWrapping = TextWrapping.Wrap;
            Shape.FontFamily = new FontFamily("Verdana");
            Shape.FontSize = 10;
            Shape.Height = 12;
            Shape.AllowDrop = false;
            // Shows the value with no decimals, so 12.0 displays as "12".
            Shape.Text = string.Format("{0:F0}", this.dPos);
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Maps (dPos, 0), centres the label horizontally on the resulting X and puts its top at
        /// vertRange.dMin. ActualWidth is known only after layout has measured the TextBlock, so
        /// the centring is exact only from then on.
        /// </summary>
        public void RecalcHorz(Range vertRange, Func<double, double, Point> dlgGetGraphPoint)
        {
            Point ptGraph = dlgGetGraphPoint(dPos, 0);
            
            Canvas.SetTop(Shape, vertRange.dMin);
            Canvas.SetLeft(Shape, ptGraph.X - Shape.ActualWidth / 2);
        }

        /// <summary>
        /// Maps (0, dPos), centres the label vertically on the resulting Y and places its right
        /// edge at vertRange.dMin.
        /// </summary>
        public void RecalcVert(Range vertRange, Func<double, double, Point> dlgGetGraphPoint)
        {
            Point ptGraph = dlgGetGraphPoint(0, dPos);
            
            Canvas.SetTop(Shape, ptGraph.Y - Shape.ActualHeight / 2);
            Canvas.SetLeft(Shape, vertRange.dMin - Shape.ActualWidth);

        }
        #endregion
    }

    public class CompLineInd
    {
        #region "Fields"
        private double dPos;
        #endregion

        #region "Properties"
        public Line Shape { get; private set; }
        #endregion

        #region "Constructors"
        public CompLineInd(double dPos)
        {
            this.dPos = dPos;

            Shape = new Line();
            Shape.Stroke = Brushes.WhiteSmoke;
            Shape.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            Shape.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            Shape.StrokeThickness = 1;
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Produces a vertical line at the mapped X of dPos, running from vertRange.dMin to
        /// vertRange.dMax in pixels.
        /// </summary>
        public void RecalcHorz(Range vertRange, Func<double, double, Point> dlgGetGraphPoint)
        {
            Point ptGraph = dlgGetGraphPoint(dPos, 0);

            Shape.X1 = ptGraph.X;
            Shape.X2 = ptGraph.X;
            Shape.Y1 = vertRange.dMin;
            Shape.Y2 = vertRange.dMax;
        }

        /// <summary>
        /// Produces a horizontal line at the mapped Y of dPos, with vertRange giving its left and
        /// right ends.
        /// </summary>
        public void RecalcVert(Range vertRange, Func<double, double, Point> dlgGetGraphPoint)
        {
            Point ptGraph = dlgGetGraphPoint(0, dPos);

            Shape.X1 = vertRange.dMin;
            Shape.X2 = vertRange.dMax;
            Shape.Y1 = ptGraph.Y;
            Shape.Y2 = ptGraph.Y;
        }
        #endregion
    }

    public struct Range
    {
        #region "Fields"
        public double dMin, dMax;
        #endregion

        #region "Constructors"
        public Range(double min,double max)
        {
            dMin = min;
            dMax = max;
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Two ranges are equal only when both ends match exactly as doubles.
        /// </summary>
        public static bool operator ==(Range range1, Range range2)
        {
            if (range1.dMin != range2.dMin)
            {
                return false;
            }

            if (range1.dMax != range2.dMax)
            {
                return false;
            }

            return true;
        }

        public static bool operator !=(Range range1, Range range2)
        {
            return !(range1 == range2);
        }

        public override bool Equals(object obj)
        {
            Range range2 = (Range)obj;
            Range range1 = this;

            if (range1.dMin != range2.dMin)
            {
                return false;
            }

            if (range1.dMax != range2.dMax)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return 0;
        }
        #endregion
    }
}
