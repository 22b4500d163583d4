/*
 * Hosts the combined-response graph. Attach wraps the channel list in a TotalRespWnd and gives it
 * to m_panel. When the control loads, a new GraphMinMax looks for its bind target starting from
 * this control. Errors are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    public partial class TotalRespCtrl : UserControl
    {
        public TotalRespCtrl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void Attach(List<EQChnlObj> lstEQChnlData)
        {
            m_panel.SetGraphWnd(new TotalRespWnd(lstEQChnlData));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GraphMinMax gmm = new GraphMinMax();
                // This runs on Loaded rather than in the constructor, so the search starts from a
                // control already in the element tree.
                gmm.SearchBindTarget(this);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
