/*
 * Modal dialog that asks the user to choose a sync mode. The constructor sets the title and a
 * two-line message from resources. Each of the two buttons closes the window with a different
 * DialogResult, which the caller reads from ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEXUnitConfig.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// ConfirmSyncModeDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmSyncModeDialog : Window
    {
        #region Construct

        public ConfirmSyncModeDialog()
        {
            try
            {
                InitializeComponent();

                Title = Properties.Resources.CONFIRMSYNCMMODE_TITLE;
                m_tbMessage.Text = Properties.Resources.CONFIRMSYNCMMODE_MSG1 + "\n" + Properties.Resources.CONFIRMSYNCMMODE_MSG2;
            }
            catch (Exception exp) { LoggingHelper.ErrorLog(exp); }
        }

        #endregion

        #region Control event

        private void m_btnInternal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The internal choice reports true. Setting DialogResult only works on a window
                // opened with ShowDialog; otherwise WPF throws, and the catch only logs it.
                DialogResult = true;
                Close();
            }
            catch (Exception exp) { LoggingHelper.ErrorLog(exp); }
        }

        private void m_btnExternal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The external choice reports false, so callers tell the two buttons apart by the
                // boolean result alone.
                DialogResult = false;
                Close();
            }
            catch (Exception exp) { LoggingHelper.ErrorLog(exp); }
        }

        #endregion
    }
}
