/*
 * Shows an automix channel's graph and level meters. BindObject attaches the graph to the
 * AutomixObj. It then looks up that channel's gate status in the unit's database and shows either
 * the mono meter pair or the stereo meter set.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// AutomixCtrl.xaml 的互動邏輯
    /// </summary>
    public partial class AutomixCtrl : UserControl, IBindAutomixObject
    {
        public AutomixCtrl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
                throw E;
            }
        }

        #region IBindAutomixObject 成員

        public void BindObject(AutomixObj objAutomix)
        {
            // The graph is attached even when no gate status exists; only the meters below need
            // one.
            m_graph.Attach(objAutomix);

            GateStatusObj GSOLeft = DataDynamic.GetDB(objAutomix.UnitID).GetGateStatusObj(objAutomix.Channel);
            if (GSOLeft != null)
            {
                if (!objAutomix.IsStereo)
                {
                    m_spMono.Visibility = Visibility.Visible;
                    m_meterIn.Attach(objAutomix, GSOLeft);
                    m_meterOut.Attach(objAutomix, GSOLeft);
                }
                else
                {
                    m_spStereo.Visibility = Visibility.Visible;

                    // A stereo channel takes its right side from the next channel number, e.g.
                    // channel 4 uses 4 and 5. If that status is missing, the stereo panel is shown
                    // but its meters stay unattached.
                    GateStatusObj GSORight = DataDynamic.GetDB(objAutomix.UnitID).GetGateStatusObj(objAutomix.Channel + 1);
                    if (GSORight != null)
                    {
                        m_meterLIn.Attach(objAutomix, GSOLeft);
                        m_meterRIn.Attach(objAutomix, GSORight);
                        m_meterLOut.Attach(objAutomix, GSOLeft);
                        m_meterROut.Attach(objAutomix, GSORight);
                    }
                }
            }
        }

        #endregion

    }
}
