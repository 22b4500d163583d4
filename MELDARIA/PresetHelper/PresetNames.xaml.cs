/*
 * Shows a dialog for renaming preset memories. It gets the current names by memory number and
 * gives each one a panel backed by a PresetNameInfo object. OK compares each info object with the
 * original names and puts only the changed names into Result, which stays empty if nothing changed
 * or the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.PresetHelper
{
    /// <summary>
    /// プリセット名設定ウィンドウ
    /// </summary>
    public partial class PresetNames : Window
    {
        /// <summary>
        /// The same info objects handed to the panels, so OK reads back whatever the panels left in
        /// them.
        /// </summary>
        List<PresetNameInfo> m_lstInfo = new List<PresetNameInfo>();

        /// <summary>
        /// コンストラクタ。
        /// ウィンドウ部品の共通設定を行う
        /// </summary>
        /// <param name="dicNames">プリセット名</param>
        public PresetNames(Dictionary<int, string> dicNames)
        {
            try
            {
                InitializeComponent();
                 #region ウィンドウタイトルの設定
                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.MEMORYNAMESETTING;
                #endregion

                #region ボタンの設定
                m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
                #endregion
                // The caller's dictionary is kept as given; OK looks up each info's MemoryNo in
                // it, and the numbers come from its own keys.
                this.Original = dicNames;
                // Created empty here so callers can read Result even when no names changed.
                this.Result = new Dictionary<int, string>();

                foreach (KeyValuePair<int, string> kvp in dicNames)
                {
                    PresetNameInfo pni = new PresetNameInfo(kvp.Key, kvp.Value);
                    m_dpParams.Children.Add(new PresetNamePanel(pni));
                    m_lstInfo.Add(pni);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 設定結果を取得する。
        /// Key: プリセットメモリ番号
        /// Value: プリセット名
        /// </summary>
        public Dictionary<int, string> Result { get; private set; }

        /// <summary>
        /// 設定前のプリセット名
        /// </summary>
        private Dictionary<int, string> Original { get; set; }

        /// <summary>
        /// OKボタンの処理 
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (PresetNameInfo info in m_lstInfo)
                {
                    // For example, if memory 2 was "A" and is now "B", Result gets 2 → "B";
                    // unchanged memories are left out.
                    if (this.Original[info.MemoryNo] != info.MemoryName)
                    {
                        this.Result[info.MemoryNo] = info.MemoryName;
                    }
                }
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                // On an exception it is only logged: DialogResult is not set and the window stays
                // open.
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
