/*
 * Decides which local IP address, as an index into IPConfig.EnumLocalAddress, the application
 * uses, and remembers it as a profile string. GetLocalIPAddressIndex looks up the saved address
 * among the current ones and falls back to ChangeLocalIPAddress when it is absent. That method
 * shows this dialog when several addresses exist, auto-picks a single one, and saves the result.
 * The dialog preselects SelectedIndex on load and copies the list selection back into it on close,
 * so callers read it after ShowDialog returns.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using MELDARIA.WPFHelper;
using MELDARIA.IPConfigHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// SelectLocalIPDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectLocalIPDlg : Window
    {
        #region Constructor
        /// <summary>
        /// A null array makes the foreach throw; the exception is logged and rethrown to the
        /// caller.
        /// </summary>
        public SelectLocalIPDlg( IPAddress[] aryLocalAddr )
        {
            try
            {
                InitializeComponent();

                foreach (IPAddress ip in aryLocalAddr)
                {
                    // Addresses are added in array order, so a list position equals the array
                    // index callers use.
                    this.m_lbNICAddress.Items.Add( ip );
                }

                this.Title = Properties.Resources.IP_PC_IPCHOICE;

                this.m_tbMessage.Text = Properties.Resources.IP_MES_PC_IPCHOICE;

                this.m_btnOK.Content = LANVEMEX.Data.Properties.Resources.OK;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
                throw ex;
            }
        }
        #endregion


        #region Properties
        public int SelectedIndex { get; private set; }
        #endregion

      
        #region Private Delegates
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs during ShowDialog, after the caller has set SelectedIndex, so that entry
                // starts highlighted.
                this.m_lbNICAddress.SelectedIndex = SelectedIndex;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
      
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Closed fires for every way of closing: OK, double-click or the window frame. The
                // selection is therefore always recorded, and it is -1 if nothing is selected.
                this.SelectedIndex = this.m_lbNICAddress.SelectedIndex;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        private void m_lbNICAddress_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        #endregion
       

        #region Static Method
        public static int GetLocalIPAddressIndex( Window wndParent )
        {
            //ローカルIPアドレスを列挙
            IPAddress[] aryLocalAddr = IPConfig.EnumLocalAddress();

            //前回使用したローカルIPアドレスを取得する
            string sFormer = ProfileHelper.GetProfileString(m_sAppNameForSettings, m_sKeyNameForSettings, "LocalIPAddress", "");

            // Stays -1 when the saved string matches no current address, for example after the
            // network changes.
            int index = -1;
            int i = 0;
            foreach (IPAddress ad in aryLocalAddr)
            {
                // Matches by exact text of IPAddress.ToString(), the same form SetLocalIPAddress
                // is given.
                if (ad.ToString() == sFormer)
                {
                    index = i;
                    break;
                }
                i++;
            }

            if (index < 0)
            {
                //候補が見つからないときはローカルIPアドレスをユーザーに指定させる
                index = ChangeLocalIPAddress( wndParent );
            }

            return index;
        }

        public static void SetLocalIPAddress( string sNewAddress )
        {
            //状態を保存する
            ProfileHelper.WriteProfileString( m_sAppNameForSettings, m_sKeyNameForSettings, "LocalIPAddress", sNewAddress );
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the chosen index and saves that address. For example, three addresses show the
        /// dialog, one returns 0 without asking, and none returns -1.
        /// </summary>
        private static int ChangeLocalIPAddress( Window wndParent )
        {
            int index = -1;
            IPAddress[] aryLocalAddr = IPConfig.EnumLocalAddress();


            //アドレスが複数存在する時はアドレスを選択させる
            if (aryLocalAddr.Length > 1)
            {
                SelectLocalIPDlg dlg = new SelectLocalIPDlg( aryLocalAddr );
                
                dlg.Owner = wndParent;

                // Starts with the first address highlighted, so pressing OK at once picks index 0.
                dlg.SelectedIndex = 0;
                dlg.ShowDialog();

                index = dlg.SelectedIndex;
            }
            else if (aryLocalAddr.Length == 1)
            {
                //候補数が1であればデフォルト選択
                index = 0;
            }

            // Nothing is saved for -1, so the next GetLocalIPAddressIndex call asks again.
            if (index >= 0)
            {
                SetLocalIPAddress( aryLocalAddr[index].ToString() );
            }

            return index;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// The profile section is the executable's file name without its extension.
        /// </summary>
        static readonly string m_sAppNameForSettings = System.IO.Path.GetFileNameWithoutExtension( ProfileHelper.GetAppPath() );
        private const string m_sKeyNameForSettings = "NetworkSettings";
        #endregion
    }
}
