/*
 * Shows one NOMPanel per AutomixObj, docked left to right, and highlights the panels for the
 * active channel and its stereo partner. Unlike the compressor view, BindObjects rebuilds the
 * panels on every call. It then reapplies the current ActiveCAI, which may be null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// NOMAllView.xaml 的互動邏輯
    /// </summary>
    public partial class NOMAllView : UserControl, IBindAutomixObjects, LANVEMEX.Data.IActivatePanel
    {
        #region "Properties"
        public LANVEMEX.Data.ChannelAreaInfo ActiveCAI { get; set; }
        #endregion

        #region "Constructors"
        public NOMAllView()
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
        #region "Public Method"
        public void BindObjects(AutomixObj[] objects)
        {
            // Clearing first means repeated calls replace the panels rather than append to them.
            m_panel.Children.Clear();

            foreach (AutomixObj obj in objects)
            {
                NOMPanel panel = new NOMPanel();
                panel.BindObject(obj);

                m_panel.Children.Add(panel);
                panel.Margin = new Thickness(1, 0, 1, 0);
                panel.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                DockPanel.SetDock(panel, Dock.Left);
            }

            // While ActiveCAI is still null nothing is highlighted; ChangeActivePanel only stores
            // the null and returns.
            ChangeActivePanel(ActiveCAI);
        }
        #endregion

        #region "Private Method"
        public void ChangeActivePanel(LANVEMEX.Data.ChannelAreaInfo cai)
        {
            ActiveCAI = cai;

            if (ActiveCAI != null)
            {
                int nCh = GetStereoPairChannel(ActiveCAI);

                // Every child must be a NOMPanel for this cast to succeed. Only panels in the
                // active channel area are updated.
                foreach (NOMPanel element in m_panel.Children)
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
        /// Uses the same pairing rule as the compressor view: even channels pair downward and odd
        /// channels upward. Returns 0 when the selected channel's panel is not stereo.
        /// </summary>
        private int GetStereoPairChannel(LANVEMEX.Data.ChannelAreaInfo cai)
        {
            foreach (NOMPanel cp in m_panel.Children)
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
        #endregion
    }
}
