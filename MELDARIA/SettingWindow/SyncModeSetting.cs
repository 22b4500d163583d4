/*
 * Shows a modal dialog for picking the word clock sync mode from the modes the caller offers. The
 * constructor fills the combo from lstSelection and preselects nSyncMode. After DialogResult true,
 * the caller reads Result, which returns the selected combo item cast back to WordSyncMode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// SyncModeSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class SyncModeSetting : Window
    {
        public SyncModeSetting(WordSyncMode nSyncMode, List<WordSyncMode> lstSelection)
        {
            try
            {
                InitializeComponent();
                foreach (var syncmode in lstSelection)
                {
                    this.m_cmbSync.Items.Add(syncmode);
                }
                // Matches against the added items; if nSyncMode is not among lstSelection, nothing
                // is selected.
                this.m_cmbSync.SelectedItem = nSyncMode;

                // 文字リソース設定
                this.Title = Properties.Resources.SyncModeSetting;
                this.m_tbSync.Text = Properties.Resources.WordClockSignal;
                this.m_btnOK.Content = Properties.Resources.OK;
                this.m_btnCancel.Content = Properties.Resources.Cancel;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Rethrown after logging, so the caller receives the failure instead of a dialog.
                throw ex;
            }
        }
        public WordSyncMode Result
        {
            get { return (WordSyncMode)this.m_cmbSync.SelectedItem; }
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult true tells the caller to read Result.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

    }
}
