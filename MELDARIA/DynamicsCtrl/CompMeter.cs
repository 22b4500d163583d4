/*
 * Level meter for one compressor/leveler object. It draws green/yellow/red level bars, a reduction
 * bar in IN mode, and a horizontal line at the threshold or the target level. Attach binds three
 * parameter properties to the CompLevelerObj and a status property to the CompRDStatusObj.
 * Parameter changes and resizes go to OnCompValueChanged, which moves the line; status changes go
 * to OnCompStatusChanged, which redraws the bars. Both handlers read ActiveObject and
 * ActiveStatusObject directly, so they work only after Attach.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MELDARIA.DynamicsCtrl
{
    public class CompMeter : DynamicsMeter
    {
        #region "Fields"
        /// <summary>
        /// These properties only trigger redraws. The handlers read the actual values from
        /// ActiveObject and ActiveStatusObject.
        /// </summary>
        private static readonly DependencyProperty TypeNoProperty = DependencyProperty.Register("TypeNo", typeof(Logic.CompLevelerObj.CompLevelerTypeNo), typeof(CompMeter), new FrameworkPropertyMetadata(OnCompValueChanged));
        private static readonly DependencyProperty CompThreshProperty = DependencyProperty.Register("CompThresh", typeof(int), typeof(CompMeter), new FrameworkPropertyMetadata(OnCompValueChanged));
        private static readonly DependencyProperty LevelerTargetLevelProperty = DependencyProperty.Register("LevelerTargetLevel", typeof(int), typeof(CompMeter), new FrameworkPropertyMetadata(OnCompValueChanged));
        private static readonly DependencyProperty CompStatusProperty = DependencyProperty.Register("CompStatus", typeof(int), typeof(CompMeter), new FrameworkPropertyMetadata(OnCompStatusChanged));

        protected Line m_line;
        #endregion

        #region "Propedies"
        public Logic.CompLevelerObj ActiveObject { get; private set; }
        public LANVEMEX.Data.CompRDStatusObj ActiveStatusObject { get; private set; }
        #endregion

        #region "Constructors"
        public CompMeter()
        {
            try
            {
                m_line = new Line();
                m_line.Stroke = Brushes.White;
                m_line.StrokeThickness = 1;
                Children.Add(m_line);

                SizeChanged += new SizeChangedEventHandler(CompMeter_SizeChanged);
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region "Methods"
        #region "event related"
        /// <summary>
        /// Skips the redraw until Attach has set ActiveObject.
        /// </summary>
        private void CompMeter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (ActiveObject != null)
                {
                    OnCompValueChanged();
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Exceptions in both static callbacks are logged and swallowed, so a failed redraw does
        /// not propagate into the binding update that caused it.
        /// </summary>
        private static void OnCompValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                CompMeter CM = d as CompMeter;

                if (CM != null)
                {
                    CM.OnCompValueChanged();
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }
        private static void OnCompStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                CompMeter CM = d as CompMeter;

                if (CM != null)
                {
                    CM.OnCompStatusChanged();
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region "public method"
        public void Attach(Logic.CompLevelerObj objParam, LANVEMEX.Data.CompRDStatusObj objStatus)
        {
            ActiveObject = objParam;
            ActiveStatusObject = objStatus;

            // Pixels per meter unit: the scale spans 20 + |-50| = 70 units, so a Height of 140
            // gives 2 pixels per unit. This is computed before the bindings because the status
            // callback draws bars with it.
            MeterLengthUnit = this.Height / ((20) + Math.Abs(-50));

            // Each binding sets Source explicitly, so the meter does not depend on its
            // DataContext. Both objects are assigned above first, because SetBinding can fire the
            // change callbacks immediately.
            Binding bindTypeNo = new Binding("TypeNo");
            bindTypeNo.Source = objParam;
            SetBinding(TypeNoProperty, bindTypeNo);

            Binding bindCompThresh = new Binding("CompThresh");
            bindCompThresh.Source = objParam;
            SetBinding(CompThreshProperty, bindCompThresh);

            Binding bindLevelerTargetLevel = new Binding("LevelerTargetLevel");
            bindLevelerTargetLevel.Source = objParam;
            SetBinding(LevelerTargetLevelProperty, bindLevelerTargetLevel);

            Binding bindCompStatus = new Binding("CompStatus");
            bindCompStatus.Source = objStatus;
            SetBinding(CompStatusProperty, bindCompStatus);

            // Draws the bars explicitly: the status callback fires only when the bound value
            // changes, which does not happen if it equals the property's default.
            OnCompStatusChanged();
        }

        /// <summary>
        /// Maps a value pair to pixels over the control's actual size, using the fixed limits -50
        /// and 20 passed to DynamicsGraph.GetGraphPoint.
        /// </summary>
        public Point GetGraphPoint(double dX, double dY)
        {
            return DynamicsGraph.GetGraphPoint(dX, dY, -50, 20, -50, 20, new Rect(0, 0, ActualWidth, ActualHeight));
        }
        #endregion

        #region "private method"
        private void OnCompValueChanged()
        {
            double dValue;
            // Comp objects place the line at CompThresh and show it only in IN mode. Other types
            // place it at LevelerTargetLevel and show it only in the other mode. The line is
            // repositioned even while hidden.
            if (ActiveObject.TypeNo == Logic.CompLevelerObj.CompLevelerTypeNo.Comp)
            {
                dValue = ActiveObject.CompThresh;
                if (InOutMode == INOUTMODE.IN)
                {
                    m_line.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_line.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                dValue = ActiveObject.LevelerTargetLevel;
                if (InOutMode == INOUTMODE.IN)
                {
                    m_line.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    m_line.Visibility = System.Windows.Visibility.Visible;
                }
            }
            // Only the Y of the mapped point is used; the line spans from x 0 to Width.
            Point ptGraph = GetGraphPoint(0, dValue);

            m_line.X1 = 0d;
            m_line.Y1 = ptGraph.Y;
            m_line.X2 = Width;
            m_line.Y2 = ptGraph.Y;
        }

        private void OnCompStatusChanged()
        {
            try
            {
                // Comp types use peak levels and other types use RMS levels. In IN mode the bar
                // receives the pre level plus Reduction and the reduction bar is also drawn;
                // otherwise only the post-level bar is drawn.
                if (ActiveObject.TypeNo == Logic.CompLevelerObj.CompLevelerTypeNo.Comp)
                {
                    if (InOutMode == INOUTMODE.IN)
                    {
                        LevelMeterGYRHeight lmLevelMeterHeight = GetLevelMeterHeight(ActiveStatusObject.PrePeakLevel + ActiveStatusObject.Reduction);
                        double dReductionMeter = GetReductionMeterHeight(ActiveStatusObject.Reduction);

                        DrawLevelMeter(lmLevelMeterHeight);
                        DrawReductionMeter(dReductionMeter);
                    }
                    else
                    {
                        LevelMeterGYRHeight lmLevelMeterHeight = GetLevelMeterHeight(ActiveStatusObject.PostPeakLevel);

                        DrawLevelMeter(lmLevelMeterHeight);
                    }
                }
                else
                {
                    if (InOutMode == INOUTMODE.IN)
                    {
                        LevelMeterGYRHeight lmLevelMeterHeight = GetLevelMeterHeight(ActiveStatusObject.PreRMSLevel + ActiveStatusObject.Reduction);
                        double dReductionMeter = GetReductionMeterHeight(ActiveStatusObject.Reduction);

                        DrawLevelMeter(lmLevelMeterHeight);
                        DrawReductionMeter(dReductionMeter);
                    }
                    else
                    {
                        LevelMeterGYRHeight lmLevelMeterHeight = GetLevelMeterHeight(ActiveStatusObject.PostRMSLevel);

                        DrawLevelMeter(lmLevelMeterHeight);
                    }
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Splits a level into three segment lengths in meter units, then scales each by
        /// MeterLengthUnit. Below 0 only green shows, shortened by the level: -20 gives 30 units of
        /// green. From 0 to 16, green is full at 50 and yellow equals the level. From 17 up, yellow
        /// stays at 17 and red takes the rest: 20 gives 50, 17 and 3.
        /// </summary>
        protected override LevelMeterGYRHeight GetLevelMeterHeight(int nLevel)
        {
            int nGreenLength = 0;
            int nYellowLength = 0;
            int nRedLength = 0;

            if (nLevel < 0)
            {
                nGreenLength = nLevel + Math.Abs(-50);
                nYellowLength = 0;
                nRedLength = 0;
            }
            else if (nLevel < (Math.Abs(20) - 3))
            {
                nGreenLength = Math.Abs(-50);
                nYellowLength = nLevel;
                nRedLength = 0;
            }
            else
            {
                nGreenLength = Math.Abs(-50);
                nYellowLength = Math.Abs(20) - 3;
                nRedLength = nLevel - (Math.Abs(20) - 3);
            }

            LevelMeterGYRHeight LMH;

            LMH.dGreenHeight = nGreenLength * MeterLengthUnit;
            LMH.dYellowHeight = nYellowLength * MeterLengthUnit;
            LMH.dRedHeight = nRedLength * MeterLengthUnit;

            // A level at or below -50 makes green zero or negative, so green and yellow are both
            // cleared. The other two checks keep each height from going negative.
            if (LMH.dGreenHeight <= 0) { LMH.dGreenHeight = 0; LMH.dYellowHeight = 0; }
            if (LMH.dYellowHeight <= 0) { LMH.dYellowHeight = 0; }
            if (LMH.dRedHeight <= 0) { LMH.dRedHeight = 0; }

            return LMH;
        }
        #endregion
    }
}
