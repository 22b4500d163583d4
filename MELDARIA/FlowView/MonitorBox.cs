/*
 * Shows a monitor bus box whose type is fixed to BUS_MONITOR by the constructor, which also
 * applies its template. A FindResource failure is logged and rethrown, so the box is not created.
 */
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.FlowView
{
    public class MonitorBox : BoxButton
    {
        #region Constructor
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="nType">Input Unit Type.</param>
        /// <param name="cai">ChannelArea.</param>
        public MonitorBox(UnitIDType nUnitID,  ChannelAreaInfo cai, int nOrder) : base(nUnitID, BOXTYPE.BUS_MONITOR, cai, nOrder)
        {
            try
            {
                ControlTemplate ct = FindResource("ControlTemplate_MonitorBox") as ControlTemplate;
                this.m_BoxButton.Template = ct;
            }
            catch (System.Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion
    }
}
