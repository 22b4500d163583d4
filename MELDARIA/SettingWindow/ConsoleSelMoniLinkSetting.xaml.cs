/*
 * A settings dialog that loads a "ConsoleSelMoniLink" Use flag and four per-console flags from the
 * ConsoleSelMoniLink section of the application's profile, keyed by the executable's file name
 * without its extension. The constructor reads the stored values into checkboxes and hides the
 * boxes of consoles that are not enabled. The OK handler writes each box back as 1 or 0, then
 * returns true and closes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.SettingWindow {
    /// <summary>
    /// ConsoleSelMoniLinkSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class ConsoleSelMoniLinkSetting : Window {
        /// <summary>
        /// Any failure while building the window or reading the profile is logged and rethrown, so
        /// the dialog is never shown half set up.
        /// </summary>
        public ConsoleSelMoniLinkSetting() {
            try {
                InitializeComponent();
                String appName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // 
                // プロフィールファイルから情報を取得
                //
                m_chkUse.IsChecked           = ( ProfileHelper.GetProfileInt( appName, "ConsoleSelMoniLink", "Use",  0 ) == 0 ) ? false : true;
                // The ID keys default to 1 while Use defaults to 0, so a fresh profile shows every
                // console checked but the feature off. Any nonzero stored value, for example 2,
                // reads as checked.
                m_chkConsoleID1.IsChecked    = ( ProfileHelper.GetProfileInt( appName, "ConsoleSelMoniLink", "ID1",  1 ) == 0 ) ? false : true;
                m_chkConsoleID2.IsChecked    = ( ProfileHelper.GetProfileInt( appName, "ConsoleSelMoniLink", "ID2",  1 ) == 0 ) ? false : true;
                m_chkConsoleID3.IsChecked    = ( ProfileHelper.GetProfileInt( appName, "ConsoleSelMoniLink", "ID3",  1 ) == 0 ) ? false : true;
                m_chkConsoleID4.IsChecked    = ( ProfileHelper.GetProfileInt( appName, "ConsoleSelMoniLink", "ID4",  1 ) == 0 ) ? false : true;
                // ConsoleIDの有効/無効
                m_chkConsoleID1.Visibility = DataStatic.IsEnableConsoleID( ConsoleIDType.ID1 ) ? Visibility.Visible : Visibility.Hidden;
                m_chkConsoleID2.Visibility = DataStatic.IsEnableConsoleID( ConsoleIDType.ID2 ) ? Visibility.Visible : Visibility.Hidden;
                m_chkConsoleID3.Visibility = DataStatic.IsEnableConsoleID( ConsoleIDType.ID3 ) ? Visibility.Visible : Visibility.Hidden;
                m_chkConsoleID4.Visibility = DataStatic.IsEnableConsoleID( ConsoleIDType.ID4 ) ? Visibility.Visible : Visibility.Hidden;

                // ウィンドウタイトル
                Title       = Properties.Resources.ConsoleSelMoniLinkSetting;
                // CheckBox
                m_chkUse.Content = Properties.Resources.ConsoleSelMoniLinkUse;
                // GroupBox
                m_grpUse.Header  = Properties.Resources.ConsoleID;
                // メッセージ
                m_txtMessage.Text         = Properties.Resources.ConsoleSelMoniLinkMessage;
                // ボタン
                m_btnOK.Content      = Properties.Resources.OK;
                m_btnCancel.Content  = Properties.Resources.Cancel;
            }
            catch ( Exception e ) {
                LoggingHelper.ErrorLog( e );
                throw e;
            }
        }

        private void m_btnOK_Click( object sender, RoutedEventArgs e ) {
            try {
                //
                // プロフィールファイルに情報を書き込み
                //
                String appName = Path.GetFileNameWithoutExtension( ProfileHelper.GetAppPath() );
                // IsChecked is a nullable bool, so both false and an indeterminate null are stored
                // as 0.
                ProfileHelper.WriteProfileInt( appName, "ConsoleSelMoniLink", "Use", m_chkUse.IsChecked == true ? 1 : 0  );
                ProfileHelper.WriteProfileInt( appName, "ConsoleSelMoniLink", "ID1", m_chkConsoleID1.IsChecked  == true ? 1 : 0 );
                ProfileHelper.WriteProfileInt( appName, "ConsoleSelMoniLink", "ID2", m_chkConsoleID2.IsChecked  == true ? 1 : 0 );
                ProfileHelper.WriteProfileInt( appName, "ConsoleSelMoniLink", "ID3", m_chkConsoleID3.IsChecked  == true ? 1 : 0 );
                ProfileHelper.WriteProfileInt( appName, "ConsoleSelMoniLink", "ID4", m_chkConsoleID4.IsChecked  == true ? 1 : 0 );

                // ダイアログの戻り値を設定
                this.DialogResult = true;
                // このウィンドウを閉じる
                this.Close();
            }
            catch ( Exception ex ) {
                // The error is only logged here. DialogResult stays unset and the window stays
                // open, and any keys written before the failing call stay written.
                LoggingHelper.ErrorLog( ex );
            }
        }
    }
}
