/*
 * Builds the panel for a digital audio module. BindObject empties three host panels and then fills
 * them with two DigitalStatusCtrl children created with indexes 0 and 1, all bound to the same
 * module object, plus a label control. When the view was constructed with the D937 flag, it also
 * adds a LineSelectCtrl without the stereo mode combo. After each rebuild it reapplies the stored
 * channel area, so highlighting survives a rebind. ChangeActivePanel highlights the child whose
 * module channel plus connector offset equals the area's channel.
 */
using MELDARIA.AudioModuleCtrl.Logic;
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.AudioModuleCtrl
{
    public partial class DigitalModuleView : UserControl, IBindAudioModuleObject, IActivatePanel
    {
        public DigitalModuleView(Boolean b937SP)
        {
            try
            {
                InitializeComponent();

                this.IsD937SP = b937SP;
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public int ConnectorNum { get { return 2; } }
        public Boolean IsD937SP { get; private set; }
        public ChannelAreaInfo ActiveCAI { get; set; }

        public void BindObject(AudioModuleObj objAudioModule)
        {
            // Clearing all three panels first keeps repeated BindObject calls from stacking a
            // second set of controls.
            this.m_panel.Children.Clear();
            this.m_panelLabel.Children.Clear();
            this.m_panelLine.Children.Clear();

            for (int i = 0; i < ConnectorNum; i++)
            {
                DigitalStatusCtrl dbCtrl = new DigitalStatusCtrl(i);
                dbCtrl.BindObject(objAudioModule);

                this.m_panel.Children.Add(dbCtrl);
                dbCtrl.Margin = new Thickness(1, 0, 1, 0);
                dbCtrl.VerticalAlignment = VerticalAlignment.Top;
                DockPanel.SetDock(dbCtrl, Dock.Left);
            }

            ModuleItemLabelCtrl mlbCtrl = new ModuleItemLabelCtrl(true);
            this.m_panelLabel.Children.Add(mlbCtrl);
            
            //Line Select Control for D937 is set up
            if (IsD937SP)
            {
                LineSelectCtrl lsCtrl = new LineSelectCtrl(false);
                lsCtrl.BindObject(objAudioModule);
                this.m_panelLine.Children.Add(lsCtrl);
            }

            // The new children get the highlight of the last stored area; with a null area nothing
            // is changed.
            ChangeActivePanel(ActiveCAI);
        }

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            ActiveCAI = cai;
            if (ActiveCAI != null)
            {
                // The cast relies on BindObject putting only DigitalStatusCtrl children into
                // m_panel.
                foreach (DigitalStatusCtrl dbCtrl in m_panel.Children)
                {
                    Boolean bActive = false;
                    // Example: module channel 5 with connector offset 1 matches an area channel of
                    // 6; every other child gets false.
                    if (dbCtrl.ActiveObject.Channel + dbCtrl.ConnectorOffset == ActiveCAI.Channel)
                    {
                        bActive = true;
                    }
                    dbCtrl.SetActiveExpression(bActive);
                }
            }
        }
    }
}
