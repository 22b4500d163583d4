/*
 * Shows one leveler-only CompLevelerPanel per CompLevelerObj plus a single leveler heading, and
 * highlights the panels of the selected channel. BindObjects rebuilds both the panel row and the
 * heading and reads ActiveCAI for the heading's channel area, so ActiveCAI must be set before
 * binding. It then reapplies that selection. ChangeActivePanel marks panels in the selected
 * channel area as active when they hold the selected channel or its stereo partner, and leaves
 * panels of other areas as they were.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// LevelerAllView.xaml の相互作用ロジック
    /// </summary>
    public partial class LevelerAllView : UserControl, IBindCompLevelerObjects, IActivatePanel
    {
        public LevelerAllView()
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

        public ChannelAreaInfo ActiveCAI
        {
            get;
            set;
        }

        #region IBindCompLevelerObjects メンバー

        public void BindObjects(CompLevelerObj[] objects)
        {
            // Both rows are cleared first, so a rebind replaces the previous panels and heading
            // rather than adding to them.
            m_panel.Children.Clear();
            m_panelName.Children.Clear();

            CompLevelerPanel compPanel;
            foreach (CompLevelerObj obj in objects)
            {
                compPanel = new CompLevelerPanel(CompLevelerPanel.DISPMODE.ONLYLEVELER, obj);
                compPanel.Margin = new Thickness(1d, 0d, 1d, 1d);
                m_panel.Children.Add(compPanel);
            }

            // One heading serves the whole row. It hides its type grid when the selected area is
            // MONOAMIX.
            CompLevelerName name = new CompLevelerName(CompLevelerPanel.DISPMODE.ONLYLEVELER, ActiveCAI.ChArea);
            m_panelName.Children.Add(name);
            ChangeActivePanel(ActiveCAI);
        }

        #endregion

        #region IActivatePanel メンバー

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            this.ActiveCAI = cai;
            if (ActiveCAI != null)
            {
                int nPairCH = GetStereoPairChannel(this.ActiveCAI);
                foreach (CompLevelerPanel compPanel in m_panel.Children)
                {
                    bool bActive = false;
                    // Panels in other channel areas are skipped, so their active state stays as it
                    // was.
                    if (compPanel.ActiveObject.ChArea == this.ActiveCAI.ChArea)
                    {
                        if ((compPanel.ActiveObject.Channel == this.ActiveCAI.Channel) || (compPanel.ActiveObject.Channel == nPairCH))
                        {
                            bActive = true;
                        }
                        compPanel.SetActiveExpression(bActive);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs odd and even channels: a selected channel 6 gives 5, and 5 gives 6. Returns 0 when
        /// no panel in that area holds the selected channel as stereo.
        /// </summary>
        private int GetStereoPairChannel(ChannelAreaInfo cai)
        {
            foreach (CompLevelerPanel compPanel in m_panel.Children)
            {
                if (compPanel.ActiveObject.ChArea == cai.ChArea && compPanel.ActiveObject.Channel == cai.Channel && compPanel.ActiveObject.IsStereo)
                {
                    if ((cai.Channel % 2) == 0)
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
