using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// implementation for cross point
    /// </summary>
    public class CrossPointObj : EQPointObj
    {
        protected double m_dFreq;
        protected double m_dGain;
        public CrossPointObj(UnitIDType nUnitID)
            : base(nUnitID, 0)
        {    
        }

        /// <summary>
        /// Determine whether the focus can be set
        /// </summary>
        /// <returns>
        /// true: can set
        /// false: can't set
        /// </returns>
        public override bool IsFocusEnabled()
        {
            return true;
        }

        protected override int GetFilterType()
        {
            return 0;
        }
        protected override double GetFreq()
        {
            return m_dFreq;
        }
        protected override double GetGain()
        {
            return m_dGain;
        }
        public override int GetQIndex()
        {
            return 0;
        }
        public override int GetAlphaIndex()
        {
            return 0;
        }
        protected override bool GetFilterOnOff()
        {
            return true;
        }

        /// <summary>
        /// Accepts any value without clamping and always reports a change.
        /// </summary>
        public override bool SetFreqGain(double dFreq, double dGain)
        {
            m_dFreq = dFreq;
            m_dGain = dGain;
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_EQVALUE);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_FREQTEXT);
            return true;
        }
        public override string GetFilterName()
        {
            return "Cross-Point";
        }

        /// <summary>
        /// Determine whether the frequency can be adjusted
        /// </summary>
        /// <returns>
        /// true: can adjust
        /// false: can't adjust
        /// </returns>
        public override bool IsSelectableFreq()
        {
            return true;
        }
        /// <summary>
        /// Determine whether the gain can be adjusted
        /// </summary>
        /// <returns>
        /// true: can adjust
        /// false: can't adjust
        /// </returns>
        public override bool IsSelectableGain()
        {
            return false;
        }
        /// <summary>
        /// Determine whether the q can be adjusted
        /// </summary>
        /// <returns>
        /// true: can adjust
        /// false: can't adjust
        /// </returns>
        public override bool IsSelectableQ()
        {
            return false;
        }

        /// <summary>
        /// Stepping is disabled; the point moves only through SetFreqGain.
        /// </summary>
        public override bool IncFreq()
        {
            return false;
        }
        public override bool DecFreq()
        {
            return false;
        }
    }
}
