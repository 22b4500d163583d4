/*
 * Keeps a current and a previous TargetBox for one flow panel type. SetTargetBox writes either
 * slot directly, while SetActiveTargetBox moves the Clone result of the current box into the
 * previous slot before replacing it.
 */
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System;

namespace MELDARIA.LANVEMEX.Manager
{
    public class TargetBoxFlowChief
    {
        #region Local Variables

        private readonly FlowPanelType m_FlowPanelType;

        #endregion

        #region Constructors

        public TargetBoxFlowChief(FlowPanelType nFlowPanelType)
        {
            try
            {
                m_FlowPanelType = nFlowPanelType;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion

        #region Public Properties

        public TargetBox PreTargetBox { get; private set; }

        public TargetBox NowTargetBox { get; private set; }

        #endregion

        #region Public Methods

        public void SetTargetBox(TargetBox boxTarget, TargetBoxType typeTargetBox)
        {
            // Any other type changes neither slot.
            if (typeTargetBox == TargetBoxType.Now)
                NowTargetBox = boxTarget;

            else if (typeTargetBox == TargetBoxType.Pre)
                PreTargetBox = boxTarget;
        }

        public void SetActiveTargetBox(TargetBox boxNewTarget)
        {
            // PreTargetBox changes only when a current box exists and Equals reports a different
            // box, so reselecting the same box keeps the older previous box.
            if (NowTargetBox != null && NowTargetBox.Equals(boxNewTarget) == false)
            {
                // The as cast gives null if Clone returns another type.
                TargetBox boxOldTargetBox = NowTargetBox.Clone() as TargetBox;
                PreTargetBox = boxOldTargetBox;
            }

            // Null is accepted and clears the current box.
            NowTargetBox = boxNewTarget;
        }

        #endregion
    }
}
