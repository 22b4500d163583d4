/*
 * Hosts a single LineSelectCtrl created with the D936R flag, so the stereo mode combo is shown.
 * BindObject clears the panel and builds a new control on each call, so a rebind never leaves two
 * controls.
 */
using MELDARIA.AudioModuleCtrl.Logic;
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;

namespace MELDARIA.AudioModuleCtrl
{
    public partial class StereoModuleView : UserControl, IBindAudioModuleObject
    {
        public StereoModuleView()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// A fixed connector count of two; BindObject here does not use it.
        /// </summary>
        public int ConnectorNum { get { return 2; } }

        public void BindObject(AudioModuleObj objAudioModule)
        {
            this.m_panel.Children.Clear();

            LineSelectCtrl lsCtrl = new LineSelectCtrl(true);
            lsCtrl.BindObject(objAudioModule);
            this.m_panel.Children.Add(lsCtrl);
            lsCtrl.Margin = new Thickness(1, 0, 1, 0);
            lsCtrl.VerticalAlignment = VerticalAlignment.Top;
            DockPanel.SetDock(lsCtrl, Dock.Left);          
        }
    }
}
