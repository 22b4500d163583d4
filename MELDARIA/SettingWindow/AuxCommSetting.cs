/*
 * Shows a modal settings dialog for the auxiliary port. The caller passes the current baud-rate
 * index, TCP port number, serial-or-TCP choice, fine-gain choice and online state, and the
 * constructor loads them into the controls. After the dialog closes with DialogResult true, the
 * caller reads the values back through the four Result properties. The TCP port number is held in
 * a SingleValueData model that is shared by a view model and an edit control built in code. The OK
 * button's state comes from CheckEntries, which runs from the constructor, the port radio handler
 * and text changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// AuxCommSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class AuxCommSetting : Window
    {
        private LANVEMEXCtrl.SingleValueDataCtrl m_editTCPPortNo = null;
        private LANVEMEXCtrl.SingleValueDataViewModel m_vmTCPPortNo = null;
        /// <summary>
        /// The same instance is handed to both the view model and the edit control, and
        /// TCPPortNoResult reads its Value back.
        /// </summary>
        private SingleValueData m_dmTcpPortNo = null;

        public AuxCommSetting(int nCommSpeed, int nTcpPortNo, bool bUseTcpIp, bool bUseFineGain, bool bOnline)
        {
            try
            {
                InitializeComponent();
                // nCommSpeed is treated as a position in the speed combo's item list, the same
                // convention SpeedResult returns.
                this.m_cmbSpeed.SelectedIndex = nCommSpeed;

                // The port editor is built before the radio buttons are set and before
                // CheckEntries runs, because CheckEntries reads m_vmTCPPortNo and m_rbUse_Checked
                // uses m_editTCPPortNo.
                this.m_dmTcpPortNo = new SingleValueData(SingleValueType.AuxTcpPortNo, nTcpPortNo);
                this.m_vmTCPPortNo = new SingleValueDataViewModel(m_dmTcpPortNo);
                this.m_editTCPPortNo = new SingleValueDataCtrl(m_dmTcpPortNo, m_vmTCPPortNo);
                this.m_gridTCPIP.Children.Add(this.m_editTCPPortNo);

                if (!bUseTcpIp)
                {
                    this.m_rbUseSerial.IsChecked = true;
                }
                else {
                    this.m_rbUseTCP.IsChecked = true;
                }

                if (!bUseFineGain)
                {
                    this.m_rbNoUseFineGain.IsChecked = true;
                }
                else
                {
                    this.m_rbUseFineGain.IsChecked = true;
                }
                // Sets the OK button's first state from the loaded values; for example, TCP chosen
                // with a port value the view model rejects starts with OK disabled.
                CheckEntries();

                // 文字リソース設定
                this.Title = Properties.Resources.AuxCommSetting;
                this.m_gbUsePort.Header = Properties.Resources.AuxUsingPort;
                this.m_rbUseSerial.Content = Properties.Resources.AuxSerialPort;
                this.m_tbSpeed.Text = Properties.Resources.AuxCommBaudrate;
                this.m_rbUseTCP.Content = Properties.Resources.AuxTCPIPPort;
                this.m_tbTCPNoRange.Text = Properties.Resources.AuxTCPPortRange;
                this.m_gbFineGain.Header = Properties.Resources.AuxFineGainHeader;
                this.m_tbFineGain.Text = Properties.Resources.AuxFineGainText;
                this.m_rbNoUseFineGain.Content = Properties.Resources.AuxNoUseFineGain;
                this.m_rbUseFineGain.Content = Properties.Resources.AuxUseFineGain;
                this.m_btnOK.Content = Properties.Resources.OK;
                this.m_btnCancel.Content = Properties.Resources.Cancel;

                // When online, both groups are disabled, so the radio choices keep the values
                // passed in, and a window tooltip gives the reason.
                if (bOnline)
                {
                    this.m_gbUsePort.IsEnabled = false;
                    this.m_gbFineGain.IsEnabled = false;

                    var tt = new ToolTip();
                    tt.Content = Properties.Resources.MES_ONLINE_DISABLE;
                    this.ToolTip = tt;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Rethrown after logging, so the caller receives the failure instead of a dialog.
                throw ex;
            }
        }

        public int SpeedResult
        {
            // Index of the chosen speed, or -1 if nothing is selected.
            get { return this.m_cmbSpeed.SelectedIndex; }
        }

        public int TCPPortNoResult
        {
            get { return Convert.ToInt32(this.m_dmTcpPortNo.Value); }
        }

        public bool UseTCPResult
        {
            get {
                // IsChecked is a nullable bool, so both null and false count as not chosen.
                if (this.m_rbUseTCP.IsChecked == true)
                {
                    return true;
                }
                else {
                    return false;
                }
            }
        }

        public bool UseFineGainResult
        {
            get
            {
                if (this.m_rbUseFineGain.IsChecked == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The baud-rate controls are enabled only for serial and the port number controls only for
        /// TCP, then the OK state is checked again because it depends on this choice.
        /// </summary>
        private void m_rbUse_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bUseSerial = true;
                if (this.m_rbUseTCP.IsChecked == true)
                {
                    bUseSerial = false;
                }
                bool bUseTcp = !bUseSerial;

                this.m_tbSpeed.IsEnabled = bUseSerial;
                this.m_cmbSpeed.IsEnabled = bUseSerial;

                this.m_editTCPPortNo.IsEnabled = bUseTcp;
                this.m_tbTCPNoRange.IsEnabled = bUseTcp;
                if (this.m_rbUseTCP.IsChecked == true)
                {
                    // Choosing TCP moves focus to the port field so a number can be typed at once.
                    this.m_editTCPPortNo.SetFocusSelect();
                }

                CheckEntries();
            }
            catch (Exception ex)
            {
                // Errors here are only logged, not rethrown.
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void ProcessTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                object sender1 = e.OriginalSource;
                // Revalidates on each text change it receives, so the OK button follows the entry
                // as it changes.
                CheckEntries();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult true tells the caller to read the Result properties.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 入力内容が正しいかをチェックし、ボタンの有効無効状態を制御する
        /// </summary>
        public void CheckEntries()
        {
            // OK stays enabled in serial mode whatever the port value; only TCP combined with a
            // port the view model marks as invalid (EnableData false) disables it.
            bool bEnabled = true;
            if ((UseTCPResult) && (!this.m_vmTCPPortNo.EnableData))
            {
                bEnabled = false;
            }

            this.m_btnOK.IsEnabled = bEnabled;
        }
    }
}
