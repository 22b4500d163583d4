/*
 * Hosts ContactMonitorCtrl instances in two panels, one for inputs and one for outputs; callers
 * add each control through AddContactMonitorCtrl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MELDARIA.WPFHelper;

namespace MELDARIA.MeterPanel
{
    /// <summary>
    /// ContactMonitorPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ContactMonitorPanel : UserControl
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ContactMonitorPanel()
        {
            try
            {
                InitializeComponent();

                // Both panels start empty, which drops any children defined in the XAML, so only
                // added controls appear.
                this.m_panelInput.Children.Clear();
                this.m_panelOutput.Children.Clear();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion

        #region Method
        public void AddContactMonitorCtrl(bool IsOutput, ContactMonitorCtrl ctrlContactMonitor)
        {
            // IsOutput false sends the control to the input panel, and true sends it to the output
            // panel.
            if (IsOutput == false)
            {
                this.m_panelInput.Children.Add(ctrlContactMonitor);
            }
            else
            {
                this.m_panelOutput.Children.Add(ctrlContactMonitor);
            }
        }
        #endregion
    }
}
