/*
 * Lets the user enter a new password twice and turns it into a 16-byte passcode. On each password
 * change, GetPasscode derives a passcode from both entries and CollectionComp compares the two
 * results. OK is enabled only when both entries have at least four characters and the derived
 * bytes match. Pressing OK stores the first box's passcode in PasscodeData and closes with
 * DialogResult true, so the caller reads PasscodeData only after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// PasswordSettingDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class PasswordSettingDialog : Window
    {
        public PasswordSettingDialog()
        {
            try
            {
                InitializeComponent();
                this.Title = Properties.Resources.PasswordSetting;
                m_tbMessage.Text = Properties.Resources.PasswordSize;
                m_tbPassword.Text = Properties.Resources.Password;
                m_tbPassword2.Text = Properties.Resources.PasswordConfirm;
                m_btnOK.Content = Properties.Resources.OK;
                m_btnCancel.Content = Properties.Resources.Cancel;
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the dialog is still created.
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// Stays null until OK is pressed unless the caller sets it; OK stores the derived bytes
        /// here, not the password text.
        /// </summary>
        public Byte[] PasscodeData { get; set; }
        private void m_edtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            bool IsEnabled = false;
            try
            {
                // Comparing derived bytes works because the derivation is repeatable: the same
                // password always yields the same 16 bytes, so "abcd" and "abcd" match while
                // "abcd" and "abce" do not.
                if ((this.m_edtPassword.Password.Length >= 4) && (this.m_edtPassword2.Password.Length >= 4))
                {//パスワードの桁数が足りているかをチェック
                    Byte[] pc1 = PasswordSettingDialog.GetPasscode(m_edtPassword);
                    Byte[] pc2 = PasswordSettingDialog.GetPasscode(m_edtPassword2);
                    if (CollectionComp(pc1, pc2))
                    {//パスワードが一致しているかをチェック
                        IsEnabled = true;
                    }
                }
                m_btnOK.IsEnabled = IsEnabled;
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
                this.PasscodeData = new Byte[16];
                // GetPasscode returns exactly 16 bytes, so the copy fills the whole buffer.
                Array.Copy(PasswordSettingDialog.GetPasscode(m_edtPassword), this.PasscodeData, 16);

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// PasswordBoxに入力された文字列からパスコード(Byte配列)を生成します
        /// </summary>
        /// <param name="pbox">対象パスワードボックス</param>
        /// <returns>生成されたByte配列</returns>
        public static Byte[] GetPasscode(PasswordBox pbox)
        {
            Byte[] bSalt2Bytes = 
                new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            try
            {
                // Derives the key with PBKDF2 through Rfc2898DeriveBytes at its default iteration
                // count; the salt is the same on every call, so one password always maps to one
                // passcode.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pbox.Password, bSalt2Bytes);
                return pdb.GetBytes(16);
            }
            finally
            {
                // The finally block overwrites the salt buffer after derivation, whether or not
                // GetBytes threw.
                if (bSalt2Bytes != null)
                {
                    ClearBytes(bSalt2Bytes);
                }
            }
        }
        /// <summary>
        /// ２つのコレクションが等しいかを判定します
        /// </summary>
        /// <param name="enumerable1">コレクション１</param>
        /// <param name="enumerable2">コレクション２</param>
        /// <returns>一致していればtrue、一致していなければfalse</returns>
        public static bool CollectionComp(IEnumerable enumerable1, IEnumerable enumerable2)
        {
            // Compares element by element with Equals and stops at the first difference. Differing
            // lengths return false; for example, {1,2} against {1,2,3} passes two steps, then the
            // final MoveNext on the second finds a third item and returns false.
            var enumerator1 = enumerable1.GetEnumerator();
            var enumerator2 = enumerable2.GetEnumerator();
            while (enumerator1.MoveNext())
            {
                if (!enumerator2.MoveNext())
                {
                    return false;
                }
                object curr1 = enumerator1.Current;
                object curr2 = enumerator2.Current;
                if (!(curr1.Equals(curr2)))
                {
                    return false;
                }
            }
            return !(enumerator2.MoveNext());
        }
        /// <summary>
        /// バイト配列をすべて０にクリア
        /// </summary>
        /// <param name="aryBuffer">クリアするバイト配列</param>
        private static void ClearBytes(Byte[] aryBuffer)
        {
            if (aryBuffer != null)
            {
                for (int i = 0; i < aryBuffer.Length; i++)
                {
                    aryBuffer[i] = 0;
                }
            }
        }
    }
}
