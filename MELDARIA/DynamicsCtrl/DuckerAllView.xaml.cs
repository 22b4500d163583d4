/*
 * Lists one DuckerPanel per AutomixObj side by side and highlights the panels that belong to the
 * selected channel. BindObjects rebuilds the panels from scratch and then reapplies the stored
 * ActiveCAI, so the highlight survives a rebind. ChangeActivePanel stores the selection and sets
 * each panel in the same channel area active when it holds the selected channel or, for a stereo
 * channel, its odd/even partner.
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
    /// DuckerAllView.xaml の相互作用ロジック
    /// </summary>
    public partial class DuckerAllView : UserControl, IBindAutomixObjects, IActivatePanel
    {
        public DuckerAllView()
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

        #region IBindAutomixObjects メンバー

        public void BindObjects(AutomixObj[] objects)
        {
            // Old panels are removed first, so a second call replaces the list rather than adding
            // to it.
            m_panel.Children.Clear();

            DuckerPanel duckerPanel;
            foreach (AutomixObj obj in objects)
            {
                duckerPanel = new DuckerPanel();
                duckerPanel.BindObject(obj);
                m_panel.Children.Add(duckerPanel);

                duckerPanel.Margin = new Thickness(1d, 0d, 1d, 0d);
                duckerPanel.VerticalAlignment = VerticalAlignment.Top;
            }

            // Applies the stored selection to the new panels. If no selection has been made yet,
            // nothing is highlighted.
            ChangeActivePanel(this.ActiveCAI);
        }

        #endregion

        #region IActivatePanel メンバー

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            this.ActiveCAI = cai;

            if (ActiveCAI != null)
            {
                int nPairCH = GetStereoPairChannel(this.ActiveCAI);
                foreach (DuckerPanel panel in m_panel.Children)
                {
                    bool bActive = false;
                    // Panels in other channel areas are skipped entirely, so they keep whatever
                    // active state they had before.
                    if (panel.ActiveObject.ChArea == this.ActiveCAI.ChArea)
                    {
                        if ((panel.ActiveObject.Channel == this.ActiveCAI.Channel) || (panel.ActiveObject.Channel == nPairCH))
                        {
                            bActive = true;
                        }
                        panel.SetActiveExpression(bActive);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs channels as 1–2, 3–4 and so on: a selected channel 4 gives 3, and 3 gives 4.
        /// Returns 0 when no panel holds the selected channel in that area, or when its object is
        /// not stereo.
        /// </summary>
        private int GetStereoPairChannel(ChannelAreaInfo cai)
        {
            foreach (DuckerPanel compPanel in m_panel.Children)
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
