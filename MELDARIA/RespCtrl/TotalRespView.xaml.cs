/*
 * Builds the view and hands the channel list to the control named m_ctrl. Any error is logged but
 * not rethrown, so a view is still returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;
using MenuButton = MELDARIA.LegacyControls.MenuButton;
using MELDARIA.LegacyControls;

namespace MELDARIA.RespCtrl
{
    /// <summary>
    /// Interaction logic for TotalRespView.xaml
    /// </summary>
    public partial class TotalRespView : UserControl
    {
        public TotalRespView(List<EQChnlObj> lstEQChnlData)
        {
            try
            {
                InitializeComponent();
                m_ctrl.Attach(lstEQChnlData);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
