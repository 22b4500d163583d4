/*
 * Shows one compressor panel per CompLevelerObj and a single name header. It highlights the panels
 * for the active channel and, when that channel is stereo, its partner. BindObjects builds the
 * panels once. ChangeActivePanel then marks panels active or inactive by channel area and channel,
 * using GetStereoPairChannel to find the partner. ActiveCAI must be set before BindObjects,
 * because the header is built from ActiveCAI.ChArea.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// CompAllView.xaml 的互動邏輯
    /// </summary>
    public partial class CompAllView : UserControl, IBindCompLevelerObjects, LANVEMEX.Data.IActivatePanel
    {
        #region "Fields"
        /// <summary>
        /// Set on the first BindObjects call. Later calls return without rebuilding, even when they
        /// pass a different array.
        /// </summary>
        private bool m_bBinded;
        #endregion

        #region "Properties"
        public LANVEMEX.Data.ChannelAreaInfo ActiveCAI { get; set; }
        #endregion

        #region "Constructors"
        public CompAllView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region "Methods"
        #region "public method"
        public void BindObjects(CompLevelerObj[] objects)
        {
            if (!m_bBinded)
            {
                m_bBinded = true;
                m_panel.Children.Clear();
                m_panelName.Children.Clear();

                foreach (CompLevelerObj obj in objects)
                {
                    CompLevelerPanel panel = new CompLevelerPanel(CompLevelerPanel.DISPMODE.ONLYCOMP, obj);

                    panel.Margin = new Thickness(1, 0, 1, 1);

                    m_panel.Children.Add(panel);
                }
                {
                    CompLevelerName panelName = new CompLevelerName(CompLevelerPanel.DISPMODE.ONLYCOMP, ActiveCAI.ChArea);
                    m_panelName.Children.Add(panelName);
                    ChangeActivePanel(ActiveCAI);
                }
            }
        }
        #endregion
        #endregion

        #region "private method"
        public void ChangeActivePanel(LANVEMEX.Data.ChannelAreaInfo cai)
        {
            ActiveCAI = cai;

            if (ActiveCAI != null)
            {
                int nCh = GetStereoPairChannel(ActiveCAI);

                // Every child of m_panel is cast to CompLevelerPanel, so the panel must hold
                // nothing else. Panels in other channel areas are not touched and keep whatever
                // active state they had.
                foreach (CompLevelerPanel element in m_panel.Children)
                {
                    bool bIsActive = false;
                    if (element.ActiveObject.ChArea == ActiveCAI.ChArea)
                    {
                        if (element.ActiveObject.Channel == ActiveCAI.Channel || element.ActiveObject.Channel == nCh)
                        {
                            bIsActive = true;
                        }

                        element.SetActiveExpression(bIsActive);
                    }
                }
            }
        }

        /// <summary>
        /// When the selected channel's panel is stereo, an even channel pairs with the channel
        /// below and an odd channel with the channel above: channel 4 gives 3, and channel 3 gives
        /// 4. Returns 0 when no matching stereo panel exists.
        /// </summary>
        private int GetStereoPairChannel(LANVEMEX.Data.ChannelAreaInfo cai)
        {
            foreach (CompLevelerPanel cp in m_panel.Children)
            {
                if (cp.ActiveObject.ChArea == cai.ChArea && cp.ActiveObject.Channel == cai.Channel && cp.ActiveObject.IsStereo)
                {
                    if (cai.Channel % 2 == 0) //cai.Channel is even
                    {
                        return cai.Channel - 1;
                    }
                    else
                    {
                        return cai.Channel + 1;
                    }
                }
            }
            return 0;
        }
        #endregion
    }
}
