/*
 * Queries console IDs for each host address and lets the user assign missing IDs or settle
 * clashing ones before they are stored. OnSetActive loads the stored address of every console ID
 * into m_dicAddress and defers BeginSearch. BeginSearch issues one ConsoleIDConfig query per
 * target entry and holds a modal wait dialog open. Each DoResultIDConfig callback rebuilds
 * m_tscConsole from the draft, matching addresses to IDs; when no queries remain, CheckDeviceID
 * splits the consoles into the bound valid and invalid lists and RefreshListControl sets the
 * message and the Finish button. Modify and Remove edit m_tscConsole and m_dicAddress and re-split
 * the lists, and OnWizardFinish commits both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Manager;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using System.Net;

namespace MELDARIA.LANVEMEXNetwork
{

    /// <summary>
    /// ConsoleIDSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class ConsoleIDSetting : UserControl, IPropertyPage
    {
        // 設定対象
        private TCPIPSettingCollection m_tscDraft;      // 下書き
        private TCPIPSettingCollection m_tscTarget;     // 本設定

        // ダイアログの戻し値による
        private TCPIPSettingCollection m_tscConsole;    // コンソールIDを格納するための
        /// <summary>
        /// Both collections are filled only by m_tscConsole.CheckDeviceID, after being cleared. The
        /// constructor binds them as ItemsSource of m_lvValid and m_lvInvalid, so their contents
        /// are what the two lists show.
        /// </summary>
        private TCPIPSettingCollection m_tscValid;      // 有効なIDを持つ
        private TCPIPSettingCollection m_tscInvalid;    // 無効なIDを持つ

        // 操作対象
        private TCPIPSettingInfo m_tsiActive;

        /// <summary>
        /// Opened by BeginSearch; DoResultIDConfig closes it and sets it back to null once the last
        /// pending query has reported.
        /// </summary>
        private WaitForFinish m_dlgWaitForFinish;

        // コンソールIDの問い合わせ結果
        private List<ConsoleIDConfig> m_lstQueryID = new List<ConsoleIDConfig>();
        // 設定する一時変数
        private Dictionary<ConsoleIDType, IPAddress> m_dicAddress;
        // ドキュメント内のコンソール台数
        private int m_nDocConsoleNum;

        /// <summary>
        /// Stores both collections by reference, creates the working collections and binds them to
        /// the list views before any handler can read them. The document's console count is read
        /// once here and then serves as the cap on valid consoles in the invalid-list handler and
        /// the double-click check. Any exception is logged and rethrown.
        /// </summary>
        public ConsoleIDSetting(TCPIPSettingCollection tscDraft, TCPIPSettingCollection tscTarget)
        {
            try
            {
                InitializeComponent();

                // 設定対象
                this.m_tscDraft = tscDraft;
                this.m_tscTarget = tscTarget;

                // ダイアログの戻し値による
                this.m_tscValid = new TCPIPSettingCollection();
                this.m_tscInvalid = new TCPIPSettingCollection();

                // 作業用
                this.m_tscConsole = new TCPIPSettingCollection();

                // ListView にバインド
                this.m_lvValid.ItemsSource = this.m_tscValid;
                this.m_lvInvalid.ItemsSource = this.m_tscInvalid;

                // コンソールIDアドレスを設定するための一時変数
                this.m_dicAddress = new Dictionary<ConsoleIDType, IPAddress>();
                // ドキュメントからコンソールを設置している台数を取得する
                this.m_nDocConsoleNum = LANVEMEXDocument.GetDocument().GetValidConsoleCount();

                // 操作対象
                this.m_tsiActive = null;

                m_btnAdd.IsEnabled = false;

                m_btnRefresh.Content = LANVEMEX.Data.Properties.Resources.NW_REFRESH_A;
                m_tbFoundUnit.Text = LANVEMEX.Data.Properties.Resources.NW_FOUNDUNIT;
                m_btnAdd.Content = LANVEMEX.Data.Properties.Resources.NW_ADD_A;
                m_btnRemove.Content = LANVEMEX.Data.Properties.Resources.NW_REMOVE_A;
                m_btnModify.Content = LANVEMEX.Data.Properties.Resources.NW_MODIFY_CONSOLEID_A;
                m_tbControllable.Text = LANVEMEX.Data.Properties.Resources.NW_CONTROLLABLE_UNIT;
                m_gvhProductName.Header = LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
                m_tbUncontrollable.Text = LANVEMEX.Data.Properties.Resources.NW_UNCONTROLLABLE_UNIT;
                m_gvhProductName2.Header = LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #region IPropertyPage メンバ

        public string SheetTitle
        {
            get { return LANVEMEX.Data.Properties.Resources.ID_CONSOLEIDSETTING; }
        }

        /// <summary>
        /// Used as Owner of both dialogs and to switch the Finish and Next buttons, so it must be
        /// assigned before OnSetActive runs or RefreshListControl is reached.
        /// </summary>
        public PropertySheet ParentSheet { get; set; }

        #endregion

        #region ListView ツール系
        /// <summary>
        /// Selecting a valid entry makes it active, enables Modify and Remove, and clears the
        /// invalid list's selection. Clearing that selection raises m_lvInvalid_SelectionChanged
        /// with nothing selected there; that handler then sees this list's selection and leaves the
        /// buttons enabled.
        /// </summary>
        private void m_lvValid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView lv = e.OriginalSource as ListView;

                if (lv.SelectedItem != null)
                {
                    this.m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;
                    this.m_btnModify.IsEnabled = true;
                    this.m_btnRemove.IsEnabled = true;
                    this.m_lvInvalid.SelectedIndex = -1;
                }
                else if (this.m_lvInvalid.SelectedItem == null)
                {
                    this.m_btnModify.IsEnabled = false;
                    this.m_btnRemove.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Works like the valid-list handler, except Modify is enabled only while the valid list
        /// holds fewer consoles than the document defines. With 2 consoles in the document and 2
        /// already valid, an invalid entry can be removed but not modified.
        /// </summary>
        private void m_lvInvalid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListView lv = e.OriginalSource as ListView;

                if (lv.SelectedItem != null)
                {
                    this.m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;
                    if (this.m_tscValid.Count < this.m_nDocConsoleNum)
                        this.m_btnModify.IsEnabled = true;
                    else
                        this.m_btnModify.IsEnabled = false;
                    this.m_btnRemove.IsEnabled = true;
                    this.m_lvValid.SelectedIndex = -1;
                }
                else if (this.m_lvValid.SelectedItem == null)
                {
                    this.m_btnModify.IsEnabled = false;
                    this.m_btnRemove.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Applies the same rule as the buttons: a valid entry can always be modified, an invalid
        /// one only while the valid count is below m_nDocConsoleNum. It acts on m_tsiActive from
        /// the selection handlers, not on the clicked row itself.
        /// </summary>
        private void m_lv_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.m_tsiActive != null)
                {
                    if (m_lvValid.Items.Contains(this.m_tsiActive)
                        || (this.m_tscInvalid.Contains(this.m_tsiActive) && this.m_tscValid.Count < this.m_nDocConsoleNum))
                    {
                        this.ModifySetting(this.m_tsiActive);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region ボタンイベント
        private void m_btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removes the entry from one list and from m_tscConsole, then selects the entry now at
            // the same position, or the new last one. Removing index 2 of three items leaves two,
            // so the index clamps to 1. An emptied list disables Remove and Modify. The lambda
            // returns false when the entry is null or not in that collection.
            Func<TCPIPSettingInfo, TCPIPSettingCollection, ListView, bool> destory =
                (tisi, collection, lv) =>
                {
                    bool result = false;
                    if (tisi != null)
                    {
                        int index = collection.IndexOf(tisi);
                        if (index >= 0)
                        {
                            result = true;
                            collection.Remove(tisi);
                            this.m_tscConsole.Remove(tisi);

                            if (index >= collection.Count)
                                index = collection.Count - 1;
                            if (index >= 0)
                                lv.SelectedIndex = index;
                            else
                            {
                                this.m_btnRemove.IsEnabled = false;
                                this.m_btnModify.IsEnabled = false;
                            }
                        }
                    }
                    return result;
                };

            try
            {
                // 選択したアイテムを削除する。
                bool result = false;
                // The active entry is tried against both lists because it may have been selected
                // in either.
                if (destory(this.m_tsiActive, this.m_tscValid, this.m_lvValid))
                    result = true;
                if (destory(this.m_tsiActive, this.m_tscInvalid, this.m_lvInvalid))
                    result = true;

                // Both lists are rebuilt from the remaining m_tscConsole entries, so the
                // valid/invalid split reflects the removal.
                if (result)
                {
                    // リストを入れ直し
                    this.m_tscValid.Clear();
                    this.m_tscInvalid.Clear();
                    this.m_tscConsole.CheckDeviceID(this.m_tscValid, this.m_tscInvalid);
                    this.RefreshListControl();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnModify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.m_tsiActive != null)
                    this.ModifySetting(this.m_tsiActive);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.BeginSearch();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region DoResult 系
        /// <summary>
        /// Callback for each ConsoleIDConfig query. On success it rebuilds m_tscConsole from
        /// scratch out of the draft, so each successful result replaces the assignments of the one
        /// before. A failed query is only counted as finished. The split, refresh and dialog close
        /// run once, in the call that empties m_lstQueryID.
        /// </summary>
        private void DoResultIDConfig(ConsoleIDConfig idConfig, bool bSuccess)
        {
            try
            {
                if (bSuccess)
                {
                    // 下書きから Console のみを抜き出す
                    this.m_tscConsole.Clear();
                    foreach (TCPIPSettingInfo tsi in this.m_tscDraft)
                    {
                        // Only draft entries whose SystemName exactly equals the label of
                        // MODELNAME.D_2012C are taken as consoles.
                        if (tsi.SystemName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2012C)) == 0)
                        {
                            // IPアドレスを uint に変換する。
                            byte[] bytes = tsi.HostAddress.GetAddressBytes();
                            Array.Reverse(bytes);
                            uint wkipaddr = BitConverter.ToUInt32(bytes, 0);

                            // 割り当てをリセット
                            tsi.UnitID = 0;
                            // コンソールのIDを正引きする
                            foreach (KeyValuePair<ConsoleIDType, IPAddress> kvp in idConfig.Result)
                            {
                                // For each reported ID, the address stored for that ID is
                                // compared; the value stays 0 when no address is stored.
                                uint tmpipaddr = 0;
                                IPAddress tmip = DataStatic.GetConsoleIPAddress(kvp.Key);
                                if (tmip != null)
                                {
                                    bytes = tmip.GetAddressBytes();
                                    Array.Reverse(bytes);
                                    tmpipaddr = BitConverter.ToUInt32(bytes, 0);
                                }

                                if (tmpipaddr == 0)
                                {
                                    // Fallback when the stored console address is missing or all
                                    // zero: the queried address is compared, reversed in the same
                                    // way as the branch above.
                                    bytes = kvp.Value.GetAddressBytes();
                                    Array.Reverse(bytes);
                                    tmpipaddr = BitConverter.ToUInt32(bytes, 0);
                                }
                                // The first ID whose address equals the console's host address
                                // wins. A console that matches none keeps UnitID 0, which
                                // ModifySetting and RefreshListControl treat as having no ID.
                                if (wkipaddr == tmpipaddr)
                                {
                                    tsi.UnitID = Convert.ToInt32(kvp.Key);
                                    break;
                                }
                            }
                            // Every console from the draft is added, whether it matched an ID or
                            // not.
                            this.m_tscConsole.Add(tsi);
                        }
                    }
                }


                // The pending list counts outstanding queries; only the call that empties it
                // performs the split and closes the dialog.
                this.m_lstQueryID.Remove(idConfig);
                if (this.m_lstQueryID.Count == 0)
                {
                    // コンソール群をチェックして、有効（上書き）と無効（ダイアログ操作）に振り分ける
                    this.m_tscConsole.CheckDeviceID(this.m_tscValid, this.m_tscInvalid);
                    this.RefreshListControl();

                    // ダイアログを閉じる
                    if (m_dlgWaitForFinish != null)
                    {
                        m_dlgWaitForFinish.Close();
                        m_dlgWaitForFinish = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Clears the three working collections, disables the edit buttons, queues one query per
        /// target entry with DoResultIDConfig as the callback, then opens the wait dialog.
        /// </summary>
        private void BeginSearch()
        {
            try
            {
                this.m_tscValid.Clear();
                this.m_tscInvalid.Clear();
                this.m_tscConsole.Clear();
                this.m_btnRemove.IsEnabled = false;
                this.m_btnModify.IsEnabled = false;

                // クエリのIDを発行する
                foreach (TCPIPSettingInfo tsi in this.m_tscTarget)
                {
                    // The query uses the meldariaIPCFG host address, while DoResultIDConfig
                    // matches IDs against the draft entries' HostAddress.
                    m_lstQueryID.Add(new ConsoleIDConfig(tsi.meldariaIPCFG.HostAddress, this.DoResultIDConfig));
                }

                // ダイアログを表示する

                m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.ID_MES_GETTINGID;
                m_dlgWaitForFinish = new WaitForFinish(LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO);
                m_dlgWaitForFinish.Owner = this.ParentSheet;
                // ShowDialog does not return until DoResultIDConfig closes the dialog after the
                // last query reports.
                m_dlgWaitForFinish.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Opens the ID dialog for the entry and, on OK, assigns the chosen ID and updates
        /// m_dicAddress. An entry that already has an ID puts only that ID into ExistingID. An
        /// entry without one puts in every console's current ID without duplicates, which includes
        /// 0 if any console is unassigned.
        /// </summary>
        private void ModifySetting(TCPIPSettingInfo tsiActive)
        {
            // 対象のコンソールIDを取得して、定義済みの引数を生成する
            IDSettingDlg dlg = new IDSettingDlg(tsiActive.UnitID);
            dlg.Title = LANVEMEX.Data.Properties.Resources.ID_CONSOLEID_SETTING;
            dlg.Owner = this.ParentSheet;

            dlg.m_txtLabel.Text = LANVEMEX.Data.Properties.Resources.ID_CONSOLEID;
            if (tsiActive.UnitID != 0)
            {
                dlg.ExistingID.Add(tsiActive.UnitID);
            }
            else
            {
                foreach (TCPIPSettingInfo tsi in this.m_tscConsole)
                {
                    if (!dlg.ExistingID.Contains(tsi.UnitID))
                    {
                        dlg.ExistingID.Add(tsi.UnitID);
                    }
                }
            }

            if (dlg.ShowDialog() == true)
            {
                ConsoleIDType cit = (ConsoleIDType)dlg.ResultID;

                // Example swap: the active entry holds 2 and 3 is chosen while another console
                // holds 3. The address under 2 is first zeroed, then the other console takes 2 and
                // its address is stored under 2. After that, the active address is stored under 3.
                if (tsiActive.UnitID != 0)
                {
                    ConsoleIDType oldID = (ConsoleIDType)tsiActive.UnitID;
                    // 現在管理しているIPを削除する
                    if (oldID != cit && this.m_dicAddress.ContainsKey(oldID))
                    {
                        // Once OnWizardFinish writes it, an all-zero address under an ID makes
                        // DoResultIDConfig fall back to the queried address for that ID.
                        this.m_dicAddress[oldID] = new IPAddress(new byte[4]);
                    }

                    // 離席対象も差し替える
                    foreach (TCPIPSettingInfo tsi in this.m_tscConsole)
                    {
                        // Any console already holding the chosen ID takes the old ID in exchange.
                        // This only happens when the active entry had an ID.
                        if (tsi.UnitID == dlg.ResultID)
                        {
                            tsi.UnitID = Convert.ToInt32(oldID);
                            this.m_dicAddress[oldID] = tsi.HostAddress;
                        }
                    }
                }

                // 新たなコンソールを記録する
                m_dicAddress[cit] = tsiActive.HostAddress;

                // データに新たなIDを記録して表示から消す。
                if (tsiActive.UnitID != Convert.ToInt32(cit))
                {
                    // The lists are rebuilt only when the ID actually changed. Choosing the same
                    // ID again leaves them as they are, though m_dicAddress is still updated.
                    tsiActive.UnitID = Convert.ToInt32(cit);

                    // リストを入れ直す
                    this.m_tscValid.Clear();
                    this.m_tscInvalid.Clear();
                    this.m_tscConsole.CheckDeviceID(this.m_tscValid, this.m_tscInvalid);
                    this.RefreshListControl();
                }
            }
        }
        /// <summary>
        /// Called when the page is shown. Reloading m_dicAddress overwrites any earlier edits that
        /// OnWizardFinish did not commit. BeginSearch is posted to the dispatcher, so this method
        /// returns before the modal wait dialog opens.
        /// </summary>
        public bool OnSetActive()
        {
            this.m_dicAddress.Clear();
            foreach (ConsoleIDType cit in DataConst.ConsoleIDEnumeration())
            {
                this.m_dicAddress[cit] = DataStatic.GetConsoleIPAddress(cit);
            }
            
            // 必ずプロパティページが表示終了してからダイアログを表示する
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)this.BeginSearch);

            return true;
        }

        /// <summary>
        /// Finish is enabled only when the invalid list is empty. With invalid entries, the message
        /// depends on whether at least one has UnitID 0 or all have an ID. NotifyChange is then
        /// raised on both bound collections after their rebuild.
        /// </summary>
        private void RefreshListControl()
        {
            if (this.m_tscInvalid.Count > 0)
            {
                // 無効ID が未割当のを再割り当て対象にする。
                bool hasInvalid = false;
                foreach (TCPIPSettingInfo tsi in m_tscInvalid)
                {
                    if (tsi.UnitID == 0)
                    {
                        hasInvalid = true;
                        break;
                    }
                }
                if (hasInvalid)
                {
                    this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.ID_MES_UNESTABLISHED_CONSOLEID;
                }
                else
                {
                    this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.ID_MES_REDUNDANT_CONSOLEID;
                }
                this.ParentSheet.EnableFinishButton(false);
            }
            else
            {
                this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.VER_MES_CONTROLLABLE_ALL;
                this.ParentSheet.EnableFinishButton(true);
            }

            this.m_tscValid.NotifyChange();
            this.m_tscInvalid.NotifyChange();
        }

        /// <summary>
        /// Wizard85での使用はなし
        /// </summary>
        /// <returns></returns>
        /// <remarks>これはプロパティシートで使用</remarks>
        public bool OnWizardBack()
        {
            // Leaving by Back turns Finish off and Next on.
            this.ParentSheet.EnableFinishButton(false);
            this.ParentSheet.EnableNextButton(true);
            return true;
        }

        public bool OnWizardNext()
        {
            return true;
        }

        /// <summary>
        /// ※注：プロパティページの処理は OK ボタンを押した時に実行される。
        /// サムネイルに反映させるには、一覧に追加する必要がある。
        /// </summary>
        /// <returns></returns>
        public bool OnWizardFinish()
        {
            // ダイアログで指定したIDを書き込む
            foreach (KeyValuePair<ConsoleIDType, IPAddress> kvp in this.m_dicAddress)
            {
                // Every entry in m_dicAddress is written, including the all-zero addresses that
                // ModifySetting left under IDs that were moved away.
                DataStatic.SetConsoleIPAddress(kvp.Key, kvp.Value);
            }

            // コンソールを一覧に追加して、画面に反映される
            foreach (TCPIPSettingInfo tsi in this.m_tscConsole)
            {
                // Consoles are appended to m_tscTarget without checking whether they are already
                // there.
                this.m_tscTarget.Add(tsi);
            }

            return true;
        }

        /// <summary>
        /// Reads the console count fresh from the document on each call, unlike m_nDocConsoleNum,
        /// which is fixed at construction; a count of zero or less skips the page.
        /// </summary>
        public bool IsPageEnabled()
        {
            // ドキュメントにコンソールが定義されていないならこのページを飛ばす。
            if( LANVEMEXDocument.GetDocument().GetValidConsoleCount() <= 0 )
                return false;
            return true;
        }
    }
}
