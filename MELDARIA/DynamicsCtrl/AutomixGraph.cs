/*
 * Draws the automix gate curve for one AutomixObj on a DynamicsGraph: a marker on the diagonal at
 * the threshold, plus two three-point polylines that end at threshold minus hysteresis and
 * threshold plus hysteresis. The constructor builds the shapes and binds three dependency
 * properties to paths on the DataContext. Attach then supplies the object as DataContext, which
 * activates those bindings. Any change to threshold, hysteresis or depth reaches
 * OnAutomixValueChanged, which recomputes every point from ActiveObject and sends it through the
 * inherited GetGraphPoint and UpdatePath.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.DynamicsCtrl
{
    internal class AutomixGraph : DynamicsGraph
    {
        #region "Fields"
        /// <summary>
        /// These properties only trigger redraws: their callback reads threshold, hysteresis and
        /// depth from ActiveObject, not from the properties themselves.
        /// </summary>
        private static readonly DependencyProperty GateThreshProperty = DependencyProperty.Register("GateThresh", typeof(int), typeof(AutomixGraph), new FrameworkPropertyMetadata(OnAutomixValueChanged));
        private static readonly DependencyProperty GateHysteresisProperty = DependencyProperty.Register("GateHysteresis", typeof(int), typeof(AutomixGraph), new FrameworkPropertyMetadata(OnAutomixValueChanged));
        private static readonly DependencyProperty GateDepthProperty = DependencyProperty.Register("GateDepth", typeof(int), typeof(AutomixGraph), new FrameworkPropertyMetadata(OnAutomixValueChanged));

        private DynamicsPoint m_point;

        private Path m_pathAbove;
        private Path m_pathBelow;
        #endregion

        #region "Properties"
        public AutomixObj ActiveObject { get; private set; }
        #endregion

        #region "Constructors"
        public AutomixGraph()
        {
            try
            {
                m_pathAbove = new Path();
                m_pathAbove.Stroke = Brushes.White;
                m_pathAbove.StrokeThickness = 1;
                // Both paths ignore hit testing, so mouse input reaches the elements underneath
                // them.
                m_pathAbove.IsHitTestVisible = false;
                Children.Add(m_pathAbove);

                m_pathBelow = new Path();
                m_pathBelow.Stroke = Brushes.White;
                m_pathBelow.StrokeThickness = 1;
                m_pathBelow.IsHitTestVisible = false;
                Children.Add(m_pathBelow);

                m_point = new DynamicsPoint();
                Children.Add(m_point.Shape);

                SizeChanged += new SizeChangedEventHandler(AutomixGraph_SizeChanged);

                SetBinding(GateThreshProperty, "GateThresh");
                SetBinding(GateHysteresisProperty, "GateHysteresis");
                SetBinding(GateDepthProperty, "GateDepth");
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region "Methods"
        #region "Event Related"
        /// <summary>
        /// Clips both paths to the control's current Width and Height, so segments mapped outside
        /// the drawing area, such as the fixed start points, are cut off at the edge.
        /// </summary>
        private void AutomixGraph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_pathAbove.Clip = new RectangleGeometry(new Rect(0, 0, Width, Height));
            m_pathBelow.Clip = new RectangleGeometry(new Rect(0, 0, Width, Height));
        }

        private static void OnAutomixValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutomixGraph ag = d as AutomixGraph;

            if (ag != null)
            {
                ag.OnAutomixValueChanged();
            }
        }
        #endregion

        #region "Public Method"
        public void Attach(AutomixObj obj)
        {
            // ActiveObject must be set before DataContext. Assigning DataContext resolves the
            // bindings, which can fire OnAutomixValueChanged at once, and that method reads
            // ActiveObject.
            ActiveObject = obj;
            
            DataContext = obj;

            // The stroke colour comes from the per-channel colour in EQSettings and replaces the
            // white set in the constructor.
            m_pathAbove.Stroke = new SolidColorBrush(EQSettings.GetInstance().GetColor(ActiveObject.Channel));
            m_pathBelow.Stroke = new SolidColorBrush(EQSettings.GetInstance().GetColor(ActiveObject.Channel));
        }
        #endregion

        #region "Private Method"
        private void OnAutomixValueChanged()
        {
            m_point.Recalc(new Point(ActiveObject.GateThresh, ActiveObject.GateThresh), GetGraphPoint);

            // Upper path: starts at the fixed point (20, 20), runs down the diagonal to x = thresh
            // - hysteresis, then drops vertically by GateDepth. Example: thresh -40, hysteresis 5,
            // depth -20 gives (20,20), (-45,-45), (-45,-65).
            Point[] ptPathAbove = new Point[3];
            double dAboveStartX = 20;
            double dAboveStartY = 20;
            double dAboveThreshX = ActiveObject.GateThresh - ActiveObject.GateHysteresis;
            double dAboveThreshY = dAboveThreshX + ActiveObject.GateDepth;
            ptPathAbove[0] = GetGraphPoint(dAboveStartX, dAboveStartY);
            ptPathAbove[1] = GetGraphPoint(dAboveThreshX, dAboveThreshX);
            ptPathAbove[2] = GetGraphPoint(dAboveThreshX, dAboveThreshY);
            UpdatePath(m_pathAbove, ptPathAbove);

            // Lower path: a line offset from the diagonal by GateDepth, running from x = -80 up to
            // x = thresh + hysteresis, then vertically back onto the diagonal. With the same
            // values it gives (-80,-100), (-35,-55), (-35,-35), so the two vertical edges are
            // twice the hysteresis apart.
            Point[] ptPathBelow = new Point[3];
            double dBelowStartX = -80;
            double dBelowStartY = -80 + ActiveObject.GateDepth;
            double dBelowThreshX = ActiveObject.GateThresh + ActiveObject.GateHysteresis;
            double dBelowThreshY = dBelowThreshX + ActiveObject.GateDepth;
            ptPathBelow[0] = GetGraphPoint(dBelowStartX, dBelowStartY);
            ptPathBelow[1] = GetGraphPoint(dBelowThreshX, dBelowThreshY);
            ptPathBelow[2] = GetGraphPoint(dBelowThreshX, dBelowThreshX);
            UpdatePath(m_pathBelow, ptPathBelow);
        }
        #endregion
        #endregion
    }
}
