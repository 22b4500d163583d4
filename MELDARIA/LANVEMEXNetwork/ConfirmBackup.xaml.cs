/*
 * Presents a modal choice between two actions or cancelling and reports the pick through
 * ResultAction. The constructor fills the title, message and button captions from resource strings
 * and starts ResultAction at Cancel. Only the Update and Backup click handlers change it, so
 * closing the window any other way leaves Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// Interaction logic for ConfirmBackup.xaml
    /// </summary>
    public partial class ConfirmBackup : Window
    {
        /// <summary>
        /// Cancel is 0, so the default value of this enum is Cancel.
        /// </summary>
        public enum ResultActionType{
            Cancel = 0,
            Update,
            Backup,
        }

        public ConfirmBackup()
        {
            try
            {
                InitializeComponent();
                
                this.ResultAction = ResultActionType.Cancel;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
            
            this.Title = Properties.Resources.BU_CONFIRM;

            this.m_tbText.Text = Properties.Resources.BU_TEXT;

            this.m_btnUpdate.Content = LANVEMEX.Data.Properties.Resources.BU_FIRMWARE_A;
            this.m_btnBackup.Content = LANVEMEX.Data.Properties.Resources.BU_BACKUPDATA_A;
            this.m_btnCancel.Content = LANVEMEX.Data.Properties.Resources.CANCEL;
        }

        public ResultActionType ResultAction { get; private set; }

        private void m_btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ResultAction = ResultActionType.Update;

                // Setting DialogResult on a window shown with ShowDialog makes ShowDialog return
                // true; if the window was not shown modally this throws, and the catch only logs
                // it.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        private void m_btnBackup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ResultAction = ResultActionType.Backup;

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
    }
}
