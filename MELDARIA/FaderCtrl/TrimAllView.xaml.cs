/*
 * Wraps a trim panel and passes the active channel to it when that panel is a TrimAllPanel; for
 * any other content, only ActiveCAI is stored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// TrimAllView.xaml の相互作用ロジック
    /// </summary>
    public partial class TrimAllView : UserControl, IActivatePanel
    {
        public TrimAllView(UserControl panel)
        {
            try
            {
                InitializeComponent();

                this.m_Content.Content = panel;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public ChannelAreaInfo ActiveCAI { get; set; }

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            ActiveCAI = cai;

            // A null cai is stored, but nothing is forwarded to the panel.
            if (ActiveCAI != null)
            {
                TrimAllPanel pPanel = this.m_Content.Content as TrimAllPanel;

                if (pPanel != null)
                {
                    pPanel.ChangeActivePanel(ActiveCAI);
                }
            }
        }
    }
}
