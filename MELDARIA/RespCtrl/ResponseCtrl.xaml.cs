/*
 * Hosts a response graph. Attach builds a ResponseWnd from the channel collection and hands it to
 * m_panel; constructor failures are logged and rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    /// <summary>
    /// ResponseCtrl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ResponseCtrl : UserControl
    {
        /// <summary>
        /// Loading the XAML can fail; the error is logged before it is rethrown to the caller.
        /// </summary>
        public ResponseCtrl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public void Attach(EQChnlObjCollection lstEQChnlData)
        {
            m_panel.SetGraphWnd(new ResponseWnd(lstEQChnlData));
        }
    }
}
