/*
 * Builds a password prompt in code and closes it with DialogResult true only when the passcode
 * made from the typed password matches PasscodeData. OK stays disabled until at least four
 * characters are typed. A wrong entry clears the box and keeps the dialog open, while Cancel or
 * Escape closes it with DialogResult false. PasscodeData must be set before the dialog is shown,
 * since it is read only when OK is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// ユーザーレベルのログオン。入力されたパスワードのパスコードが PasscodeData と一致すれば
    /// DialogResult が true になる(管理者)。キャンセルすると false(オペレータ)。
    /// </summary>
    public class LogonDialog : Window
    {
        private readonly PasswordBox m_edtPassword = new PasswordBox();
        private readonly Button m_btnOK = new Button();
        private readonly Button m_btnCancel = new Button();

        public LogonDialog()
        {
            try
            {
                this.Title = Properties.Resources.PasswordEnter;
                this.SizeToContent = SizeToContent.WidthAndHeight;
                this.ResizeMode = ResizeMode.NoResize;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                TextBlock tbPassword = new TextBlock();
                tbPassword.Text = Properties.Resources.Password;
                tbPassword.Margin = new Thickness(8);
                m_edtPassword.Width = 200;
                m_edtPassword.Margin = new Thickness(8);
                // Registered before any typing, so the OK button's enabled state follows every
                // change to the box.
                m_edtPassword.PasswordChanged += new RoutedEventHandler(m_edtPassword_PasswordChanged);

                m_btnOK.Content = Properties.Resources.OK;
                m_btnOK.IsDefault = true;
                // Starts disabled because the box starts empty, below the four-character minimum.
                m_btnOK.IsEnabled = false;
                m_btnOK.Width = 80;
                m_btnOK.Margin = new Thickness(8);
                m_btnOK.Click += new RoutedEventHandler(m_btnOK_Click);
                m_btnCancel.Content = Properties.Resources.Cancel;
                // IsCancel makes Escape or this button close the dialog with DialogResult false
                // without any handler.
                m_btnCancel.IsCancel = true;
                m_btnCancel.Width = 80;
                m_btnCancel.Margin = new Thickness(8);

                StackPanel stkButtons = new StackPanel();
                stkButtons.Orientation = Orientation.Horizontal;
                stkButtons.HorizontalAlignment = HorizontalAlignment.Right;
                stkButtons.Children.Add(m_btnOK);
                stkButtons.Children.Add(m_btnCancel);

                StackPanel stkMain = new StackPanel();
                stkMain.Children.Add(tbPassword);
                stkMain.Children.Add(m_edtPassword);
                stkMain.Children.Add(stkButtons);
                this.Content = stkMain;
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the caller still gets a dialog that may be only
                // partly built.
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 正しいパスワードのパスコード(DataStatic に保存されているもの)
        /// </summary>
        public Byte[] PasscodeData { get; set; }

        private void m_edtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Example: three characters leave OK disabled and the fourth enables it; Enter reaches
            // the OK handler only while the button is enabled, because it is the default button.
            m_btnOK.IsEnabled = m_edtPassword.Password.Length >= 4;
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null PasscodeData never matches, so every attempt then falls into the retry
                // branch.
                if (PasscodeData != null
                    && PasswordSettingDialog.CollectionComp(PasswordSettingDialog.GetPasscode(m_edtPassword), PasscodeData))
                {
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    // 一致しなければ入力し直す
                    m_edtPassword.Clear();
                    // Clearing the box raises PasswordChanged with length zero, which disables OK
                    // again until four new characters are typed.
                    m_edtPassword.Focus();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
