/*
 * Holds a graph's axis settings: one frequency range shared by all graph types, plus a vertical
 * range and step kept per graph type in arrays indexed by the numeric GraphTypeMode. The Func
 * methods step one bound or the step size, and the Set methods clamp requests against the
 * CONSTVALUE frequency limits and the per-type EQFunc.tbMaxMin limits before assigning. Setting
 * Vert or StepY also writes the current type's array slot, so switching GraphType restores each
 * type's last view. Bind ties an element's dependency properties to these properties two-way, and
 * SearchBindTarget lets each IGraphMinMax element under a root bind itself.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Generic;

using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.EQCtrl;

namespace MELDARIA.EQCtrl
{
    #region Public Enumeration
    /// <summary>
    /// Closed range stored as public fields; equality compares both bounds exactly.
    /// </summary>
    public struct Range
    {
        public double dMin;
        public double dMax;
        public Range(double min, double max)
        {
            dMin = min;
            dMax = max;
        }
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
            // A null or non-Range argument makes this unboxing cast throw.
            Range range = (Range)obj;
            if (dMin != range.dMin)
            {
                return false;
            }
            if (dMax != range.dMax)
            {
                return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            // All ranges hash alike, which stays consistent with Equals.
            return 0;
        }
    }
    #endregion

    public class GraphMinMax : INotifyPropertyChanged
    {
        #region Definitions of Range and Command
        #endregion

        #region Fields
        private GraphTypeMode m_type;
        private Range m_horz;
        /// <summary>
        /// Per-type vertical ranges, indexed by TypeValue; Vert writes back into the current type's
        /// slot.
        /// </summary>
        private Range[] m_aryVert;
        private Range m_vert;
        /// <summary>
        /// Per-type vertical grid steps, indexed like m_aryVert; StepY writes back into the current
        /// type's slot.
        /// </summary>
        private double[] m_aryStepY;
        private double m_dStepY;

        /// <summary>
        /// Owner type is DependencyObject, so any element can carry these properties and receive a
        /// binding from Bind.
        /// </summary>
        public static readonly DependencyProperty GraphTypeProperty = DependencyProperty.Register("GraphType", typeof(GraphTypeMode), typeof(DependencyObject));
        public static readonly DependencyProperty HorzMinMaxProperty = DependencyProperty.Register("HorzMinMax", typeof(Range), typeof(DependencyObject));
        public static readonly DependencyProperty VertMinMaxProperty = DependencyProperty.Register("VertMinMax", typeof(Range), typeof(DependencyObject));
        public static readonly DependencyProperty VertStepProperty = DependencyProperty.Register("VertStep", typeof(double), typeof(DependencyObject));
        #endregion

        #region Constructors
        public GraphMinMax()
        {
            try
            {
                // Starts on the Amplitude type with index-0 settings: full frequency span,
                // vertical -18 to 18 with step 3.
                m_type = GraphTypeMode.Amplitude;
                m_horz = new Range(CONSTVALUE.g_dFreqMin, CONSTVALUE.g_dFreqMax);
                m_aryVert = new Range[3];
                m_aryVert[0] = new Range(-18, 18);
                m_aryVert[1] = new Range(-180, 180);
                m_aryVert[2] = new Range(-10, 60);
                m_aryStepY = new double[3];
                m_aryStepY[0] = 3;
                m_aryStepY[1] = 30;
                m_aryStepY[2] = 5;

                m_vert = m_aryVert[0];
                m_dStepY = m_aryStepY[0];
            }
            catch( Exception ee )
            {
                LoggingHelper.ErrorLog(ee);
                throw;
            }
        }
        #endregion

        #region Methods
        public void SearchBindTarget(FrameworkElement startElement)
        {
            // Every element under startElement implementing IGraphMinMax gets this instance
            // through BindMinMax.
            List<FrameworkElement> lstElement = WPFTreeHelper.EnumElements(startElement, typeof(IGraphMinMax));
            foreach (FrameworkElement item in lstElement)
            {
                IGraphMinMax graphMinMax = item as IGraphMinMax;
                if (null != graphMinMax)
                {
                    graphMinMax.BindMinMax(this);
                }
            }
        }
        public virtual bool FuncXRange(XRangeCommand cmd)
        {
            // Only one bound moves per command; an unknown command leaves both as they are, so
            // SetXRange reports a change only if the current range lies outside the frequency
            // limits.
            double dMin = m_horz.dMin;
            double dMax = m_horz.dMax;
            switch (cmd)
            {
                case XRangeCommand.INC_FREQ_MIN:
                    dMin = EQFunc.IncFreq(dMin, true, 100);
                    break;
                case XRangeCommand.DEC_FREQ_MIN:
                    dMin = EQFunc.DecFreq(dMin, true, 100);
                    break;
                case XRangeCommand.INC_FREQ_MAX:
                    dMax = EQFunc.IncFreq(dMax, true, 100);
                    break;
                case XRangeCommand.DEC_FREQ_MAX:
                    dMax = EQFunc.DecFreq(dMax, true, 100);
                    break;
            }
            return SetXRange(dMin, dMax);
        }
        public virtual bool FuncYRange(YRangeCommand cmd)
        {
            int nIndex = TypeValue;
            double dMin = m_vert.dMin;
            double dMax = m_vert.dMax;
            double dStep = m_dStepY;
            switch (cmd)
            {
                // Raises the top by one step but never past the type's upper limit.
                case YRangeCommand.INC_TOP:             // 增加 dMax 
                    dMax = EQFunc.IncGain(dMax, dStep);
                    if (dMax > EQFunc.tbMaxMin[nIndex].dMax)
                    {
                        dMax = EQFunc.tbMaxMin[nIndex].dMax;
                    }
                    break;
                case YRangeCommand.DEC_TOP:             // 減少 dMax 
                    dMax = EQFunc.DecGain(dMax, dStep);
                    // Keeps the top at least one step above the bottom: with bottom -18 and step 3
                    // the top never drops below -15.
                    if (dMax < dMin + dStep)
                    {
                        dMax = dMin + dStep;
                    }
                    break;
                case YRangeCommand.INC_BOTTOM:          // 增加 dMin
                    dMin = EQFunc.IncGain(dMin, dStep);
                    // Keeps the bottom at least one step below the top: with top 18 and step 3 the
                    // bottom never rises above 15.
                    if (dMin > dMax - dStep)
                    {
                        dMin = dMax - dStep;
                    }
                    break;
                case YRangeCommand.DEC_BOTTOM:          // 減少 dMin
                    dMin = EQFunc.DecGain(dMin, dStep);
                    if (dMin < EQFunc.tbMaxMin[nIndex].dMin)
                    {
                        dMin = EQFunc.tbMaxMin[nIndex].dMin;
                    }
                    break;
            }
            return SetYRange(dMin, dMax, dStep);
        }
        public virtual bool SetXRange(double dMin, double dMax)
        {
            bool bUpdated = false;
            // Each bound is clamped to the global frequency limits, and a bound that crosses the
            // current opposite bound is pulled back one frequency step from it; comparisons use
            // the stored range, not the other new value.
            if (dMin < CONSTVALUE.g_dFreqMin)
            {
                dMin = CONSTVALUE.g_dFreqMin;
            }
            else if (dMin >= m_horz.dMax)
            {
                dMin = EQFunc.DecFreq(m_horz.dMax, false);
            }
            if (dMax > CONSTVALUE.g_dFreqMax)
            {
                dMax = CONSTVALUE.g_dFreqMax;
            }
            else if (dMax <= m_horz.dMin)
            {
                dMax = EQFunc.IncFreq(m_horz.dMin, false);
            }
            // Horz is assigned, and PropertyChanged raised, only when a bound actually differs.
            if (m_horz.dMin != dMin)
            {
                bUpdated = true;
            }
            if (m_horz.dMax != dMax)
            {
                bUpdated = true;
            }
            if (bUpdated)
            {
                Horz = new Range(dMin, dMax);
            }
            return bUpdated;
        }
        public virtual bool SetYRange(double dMin, double dMax, double dRefStep)
        {
            bool bUpdated = false;
            int nIndex = TypeValue;
            // A top at or above the current one clamps the top first and checks the bottom against
            // the new top; a lowered top clamps the bottom first against the current top, then
            // checks the new top against the new bottom.
            if (dMax >= m_vert.dMax)
            {
                if (dMax > EQFunc.tbMaxMin[nIndex].dMax)
                {
                    dMax = EQFunc.tbMaxMin[nIndex].dMax;
                }
                else if (dMax <= m_vert.dMin)
                {
                    dMax = EQFunc.IncGain(m_vert.dMin, dRefStep);
                }

                if (dMin < EQFunc.tbMaxMin[nIndex].dMin)
                {
                    dMin = EQFunc.tbMaxMin[nIndex].dMin;
                }
                else if (dMin >= dMax)
                {
                    dMin = EQFunc.DecGain(m_vert.dMax, dRefStep);
                }
            }
            else
            {
                if (dMin < EQFunc.tbMaxMin[nIndex].dMin)
                {
                    dMin = EQFunc.tbMaxMin[nIndex].dMin;
                }
                else if (dMin >= m_vert.dMax)
                {
                    dMin = EQFunc.DecGain(m_vert.dMax, dRefStep);
                }

                if (dMax > EQFunc.tbMaxMin[nIndex].dMax)
                {
                    dMax = EQFunc.tbMaxMin[nIndex].dMax;
                }
                else if (dMax <= dMin)
                {
                    dMax = EQFunc.IncGain(m_vert.dMin, dRefStep);
                }
            }
            // Vert is assigned only on change, which also updates the current type's slot in
            // m_aryVert.
            if (m_vert.dMin != dMin)
            {
                bUpdated = true;
            }
            if (m_vert.dMax != dMax)
            {
                bUpdated = true;
            }
            if (bUpdated)
            {
                Vert = new Range(dMin, dMax);
            }
            return bUpdated;
        }
        public virtual bool SetYStep(double dStep)
        {
            bool bUpdated = false;
            int nIndex = TypeValue;
            // The step is clamped to the current type's step limits and assigned only when
            // different.
            if (dStep < EQFunc.tbMaxMin[nIndex].dStepMin)
            {
                dStep = EQFunc.tbMaxMin[nIndex].dStepMin;
            }
            else if (dStep > EQFunc.tbMaxMin[nIndex].dStepMax)
            {
                dStep = EQFunc.tbMaxMin[nIndex].dStepMax;
            }
            if (StepY != dStep)
            {
                StepY = dStep;
            }
            return bUpdated;
        }
        public virtual bool FuncYStep(YRangeCommand cmd)
        {
            double dStep = StepY;
            int nIndex = TypeValue;
            switch (cmd)
            {
                case YRangeCommand.INC_YSTEP:
                    // Growing the step by 1 is capped at the current vertical span: for Vert -18
                    // to 18 the step stops at 36.
                    dStep = EQFunc.IncGain(dStep, 1);
                    if (dStep > Vert.dMax - Vert.dMin)
                    {
                        dStep = Vert.dMax - Vert.dMin;
                    }
                    break;
                case YRangeCommand.DEC_YSTEP:
                    // Shrinking by 1 stops at the type's minimum step; SetYStep then also applies
                    // the upper step limit.
                    dStep = EQFunc.DecGain(dStep, 1);
                    if (dStep < EQFunc.tbMaxMin[nIndex].dStepMin)
                    {
                        dStep = EQFunc.tbMaxMin[nIndex].dStepMin;
                    }
                    break;
            }
            return SetYStep(dStep);
        }

        public void SetFreqMin(double dFreqMin)
        {
            // Unlike SetXRange, this always assigns Horz, raising PropertyChanged even when the
            // value is unchanged.
            double dMin = dFreqMin;
            if (dMin < CONSTVALUE.g_dFreqMin)
            {
                dMin = CONSTVALUE.g_dFreqMin;
            }
            else if (dMin >= m_horz.dMax)
            {
                dMin = EQFunc.DecFreq(m_horz.dMax, true, 100);
            }
            Horz = new Range(dMin, m_horz.dMax);
        }
        public void SetFreqMax(double dFreqMax)
        {
            double dMax = dFreqMax;
            if (dMax > CONSTVALUE.g_dFreqMax)
            {
                dMax = CONSTVALUE.g_dFreqMax;
            }
            else if (dMax <= m_horz.dMin)
            {
                dMax = EQFunc.IncFreq(m_horz.dMin, true, 100);
            }
            Horz = new Range(m_horz.dMin, dMax);
        }
        public void SetYMin(double dYMin)
        {
            double dDescale = StepY;
            int nIndex = TypeValue;
            double dMin = dYMin;
            // A bottom at or above the top becomes one current step below it: with Vert -18 to 18
            // and step 3, a request of 20 that is not below the type's minimum yields 15.
            if (dMin < EQFunc.tbMaxMin[nIndex].dMin)
            {
                dMin = EQFunc.tbMaxMin[nIndex].dMin;
            }
            else if (dMin >= m_vert.dMax)
            {
                dMin = m_vert.dMax - dDescale;
            }
            Vert = new Range(dMin, m_vert.dMax);
        }
        public void SetYMax(double dYMax)
        {
            double dDescale = StepY;
            int nIndex = TypeValue;
            double dMax = dYMax;
            // A top at or below the bottom becomes one current step above it, mirroring SetYMin.
            if (dMax > EQFunc.tbMaxMin[nIndex].dMax)
            {
                dMax = EQFunc.tbMaxMin[nIndex].dMax;
            }
            else if (dMax <= m_vert.dMin)
            {
                dMax = m_vert.dMin + dDescale;
            }
            Vert = new Range(m_vert.dMin, dMax);
        }
        #endregion

        #region Properties
        public int TypeValue
        {
            get
            {
                // Numeric value of m_type, used as the index into both per-type arrays and
                // EQFunc.tbMaxMin.
                return Convert.ToInt32(m_type);
            }
        }
        public GraphTypeMode GraphType
        {
            get { return m_type; }
            set
            {
                m_type = value;
                // The stored range and step for the new type are restored only when
                // PropertyChanged has a subscriber; otherwise only m_type changes.
                if (null != PropertyChanged)
                {
                    Vert = m_aryVert[TypeValue];
                    StepY = m_aryStepY[TypeValue];
                    PropertyChanged(this, new PropertyChangedEventArgs("GraphType"));
                }
            }
        }
        public Range Horz
        {
            get { return m_horz; }
            set
            {
                m_horz = value;
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Horz"));
                }
            }
        }
        public Range Vert
        {
            get { return m_vert; }
            set
            {
                // Writes the current value and the current type's slot together so a later type
                // switch can restore it.
                m_vert = m_aryVert[TypeValue] = value;
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Vert"));
                }
            }
        }
        public double StepY
        {
            get { return m_dStepY; }
            set
            {
                // Same write-through as Vert, into m_aryStepY.
                m_dStepY = m_aryStepY[TypeValue] = value;
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("StepY"));
                }
            }
        }
        #endregion

        #region Bind
        public void Bind(FrameworkElement fwkElement, GraphMinMaxMode mode)
        {
            // GraphType is always bound; the mode decides whether the horizontal range, the
            // vertical range and step, or both are bound as well.
            Binding binding = new Binding("GraphType");
            binding.Source = this;
            // Two-way bindings write element changes straight through the property setters, which
            // do no clamping.
            binding.Mode = BindingMode.TwoWay;
            binding.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(GraphTypeProperty, binding);

            if (mode == GraphMinMaxMode.HORIZONTAL || mode == GraphMinMaxMode.BOTH)
            {
                Binding binding1 = new Binding("Horz");
                binding1.Source = this;
                binding1.Mode = BindingMode.TwoWay;
                binding1.NotifyOnTargetUpdated = true;
                fwkElement.SetBinding(HorzMinMaxProperty, binding1);
            }

            if (mode == GraphMinMaxMode.VERTICAL || mode == GraphMinMaxMode.BOTH)
            {
                Binding binding1 = new Binding("Vert");
                binding1.Source = this;
                binding1.Mode = BindingMode.TwoWay;
                binding1.NotifyOnTargetUpdated = true;
                fwkElement.SetBinding(VertMinMaxProperty, binding1);

                Binding binding2 = new Binding("StepY");
                binding2.Source = this;
                binding2.Mode = BindingMode.TwoWay;
                binding2.NotifyOnTargetUpdated = true;
                // StepY binds to the property registered as VertStep.
                fwkElement.SetBinding(VertStepProperty, binding2);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised by the property setters with the property name.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
