/*
 * Builds the panel for a mic/line audio module. BindObject empties its two host panels and adds
 * two MicLineCtrl children, for connector offsets 0 and 1, bound to the same module object,
 * followed by a label control. It then reapplies the stored channel area; ChangeActivePanel
 * highlights the child whose module channel plus offset equals the area's channel.
 */
using MELDARIA.AudioModuleCtrl.Logic;
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.AudioModuleCtrl
{
    public partial class MicLineModuleView : UserControl, IBindAudioModuleObject, IActivatePanel
    {
        public MicLineModuleView(Boolean b2000AD1)
        {
            try
            {
                InitializeComponent();
                if (b2000AD1)
                {
                    this.ConnectorNum = 4;
                }
                else
                {
                    this.ConnectorNum = 2;
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Set by the constructor flag: 4 when it is true, otherwise 2.
        /// </summary>
        public Int32 ConnectorNum { get; private set; }

        public ChannelAreaInfo ActiveCAI { get; set; }

        public void BindObject(AudioModuleObj objAudioModule)
        {
            this.m_panel.Children.Clear();
            this.m_panelLabel.Children.Clear();

            // Offsets 0 and 1 are the ones for which MicLineCtrl binds names and number text.
            for (int i = 0; i < 2; i++)
            {
                MicLineCtrl micCtrl = new MicLineCtrl(i);
                micCtrl.BindObject(objAudioModule);

                this.m_panel.Children.Add(micCtrl);
                micCtrl.Margin = new Thickness(1, 0, 1, 0);
                micCtrl.VerticalAlignment = VerticalAlignment.Top;
                DockPanel.SetDock(micCtrl, Dock.Left);
            }

            ModuleItemLabelCtrl mlbCtrl = new ModuleItemLabelCtrl(false);
            this.m_panelLabel.Children.Add(mlbCtrl);

            ChangeActivePanel(ActiveCAI);
        }

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            ActiveCAI = cai;
            if (ActiveCAI != null)
            {
                // The cast relies on BindObject putting only MicLineCtrl children into m_panel.
                foreach (MicLineCtrl micCtrl in m_panel.Children)
                {
                    Boolean bActive = false;
                    // Example: module channel 3 with offset 1 matches area channel 4.
                    if (micCtrl.ActiveObject.Channel + micCtrl.ConnectorOffset == ActiveCAI.Channel)
                    {
                        bActive = true;
                    }
                    micCtrl.SetActiveExpression(bActive);
                }
            }
        }
    }
}
