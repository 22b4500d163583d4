/*
 * Wraps a supplied panel in a frame whose outline takes the colour of the given channel area, and
 * passes changes of the active channel through to that panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// MuteAllView.xaml 的交互逻辑
    /// </summary>
    public partial class MuteAllView : UserControl , IActivatePanel
    {
        #region Constructor
        public MuteAllView(CHAREA nChArea, UserControl panel)
        {
            try
            {
                InitializeComponent();

                this.m_Content.Content = null;
                this.m_Content.Content = panel;
                this.m_rectRadio.Stroke = ColorAttribute.GetAttribute(nChArea);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        } 
        #endregion

        #region IActivatePanel Members
        public ChannelAreaInfo ActiveCAI { get; set; }

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            this.ActiveCAI = cai;

            if (this.ActiveCAI != null)
            {
                // Only a hosted MuteAllPanel is told of the change. Content of any other type
                // leaves ActiveCAI stored but not forwarded, and a null cai is stored without
                // being forwarded.
                MuteAllPanel panel = this.m_Content.Content as MuteAllPanel;
                if (panel != null)
                {
                    panel.ChangeActivePanel(this.ActiveCAI);
                }
            }
        } 
        #endregion

    }
}
