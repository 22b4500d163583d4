/*
 * Joins two child controls to one channel collection. The constructor attaches the same collection
 * to both m_ctrl and m_panel, and any failure is logged and rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    /// <summary>
    /// ResponseView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ResponseView : UserControl
    {
        public ResponseView(EQChnlObjCollection lstEQChnlData)
        {
            try
            {
                InitializeComponent();
                m_ctrl.Attach(lstEQChnlData);
                m_panel.Attach(lstEQChnlData);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
    }
}
