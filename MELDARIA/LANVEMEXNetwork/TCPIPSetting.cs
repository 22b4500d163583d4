/*
 * Finds units on the network through a chosen local network card, sorts them into a reachable
 * (valid) list and an unreachable (invalid) list, and lets the user edit their IP settings and
 * write them back. OnSetActive queues BeginSearch. IPConfig.Search then calls DoResultSearch once
 * per unit found, and once more with null to finish. That final call rebuilds both lists and
 * RefreshListControl, which sets the message and the wizard's Next button. Edited units wait in
 * m_lstCommit until Commit writes them; each write acknowledgement sends a reset. Timed rescans
 * then drop each unit that reappears, and the RESTART timer reports failure if some never do.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.IPConfigHelper;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;
using Properties = MELDARIA.LANVEMEX.Data.Properties;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// TCPIPSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class TCPIPSetting : UserControl, IPropertyPage
    {
        #region Private Type

        /// <summary>
        /// Keys for the two timers registered in the constructor. CHECKING drives the repeated
        /// rescans after a commit, and RESTART bounds the total wait for the units to come back.
        /// </summary>
        private enum TIMEOUT
        {
            RESTART = 1,
            CHECKING = 2,
        }
        #endregion Private Type

        #region Private Field

        /// <summary>
        /// Configuration Unitリスト
        /// </summary>
        private List<TOAIPCFG> m_meldariaIPCFG;

        /// <summary>
        /// Setting Unitリスト
        /// </summary>
        private TCPIPSettingCollection m_tscTarget = new TCPIPSettingCollection();

        /// <summary>
        /// Validリスト
        /// </summary>
        private TCPIPSettingCollection m_tscValid;

        /// <summary>
        /// InValidリスト
        /// </summary>
        private TCPIPSettingCollection m_tscInvalid;

        /// <summary>
        /// 選択ユニット
        /// </summary>
        private TCPIPSettingInfo m_tsiActive;

        /// <summary>
        /// タイマー
        /// </summary>
        private TimerHelper m_thTimeout = new TimerHelper();

        /// <summary>
        /// コミットリスト
        /// </summary>
        private List<TCPIPSettingInfo> m_lstCommit = new List<TCPIPSettingInfo>();

        /// <summary>
        /// 待機画面
        /// </summary>
        private WaitForFinish m_dlgWaitForFinish;

        #endregion Private Field

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="tscTarget"></param>
        public TCPIPSetting(TCPIPSettingCollection tscTarget)
        {
            try
            {
                InitializeComponent();

                this.m_btnModify.IsEnabled = false;

                // The caller's collection becomes the valid list and is bound directly to
                // m_lvValid, so its items are shown before any search has run.
                this.m_tscValid = tscTarget;
                this.m_tscInvalid = new TCPIPSettingCollection();

                this.m_lvValid.ItemsSource = this.m_tscValid;
                this.m_lvInvalid.ItemsSource = this.m_tscInvalid;

                this.m_meldariaIPCFG = new List<TOAIPCFG>();
                this.m_tsiActive = null;

                // IsBrowsed stays false until the first search finishes in DoResultSearch. While
                // it is false, OnSetActive starts a search and NIC combo changes are ignored.
                this.IsBrowsed = false;

                // Both callbacks run only after m_btnCommit_Click starts the timers; OnChecking
                // also re-arms its own timer.
                this.m_thTimeout.RegisterTimer(TIMEOUT.RESTART, OnRestartComplete);
                this.m_thTimeout.RegisterTimer(TIMEOUT.CHECKING, OnChecking);

                // The local addresses are read once here and never refreshed while the page
                // exists.
                IPAddress[] addresses = IPConfig.EnumLocalAddress();
                foreach (IPAddress address in addresses)
                {
                    this.m_cmbNICAddress.Items.Add(address);
                }
                // The initial card comes from the index SelectLocalIPDlg keeps for the main
                // window. If the combo's selection handler fires here, IsBrowsed is still false,
                // so it does nothing.
                this.m_cmbNICAddress.SelectedIndex = SelectLocalIPDlg.GetLocalIPAddressIndex(Application.Current.MainWindow);

                this.m_tbFoundUnit.Text = LANVEMEX.Data.Properties.Resources.NW_FOUNDUNIT;
                this.m_tbPCIPAddress.Text = LANVEMEX.Data.Properties.Resources.IP_PC_IP;
                this.m_btnRefresh.Content = LANVEMEX.Data.Properties.Resources.NW_REFRESH_A;
                this.m_btnAdd.Content = LANVEMEX.Data.Properties.Resources.NW_ADD_A;
                this.m_btnRemove.Content = LANVEMEX.Data.Properties.Resources.NW_REMOVE_A;
                this.m_btnModify.Content = LANVEMEX.Data.Properties.Resources.IP_MODIFY_IPSETTING_A;
                this.m_btnCommit.Content = LANVEMEX.Data.Properties.Resources.IP_COMMIT_IPSETTING_A;
                this.m_tbConnectable.Text = LANVEMEX.Data.Properties.Resources.IP_CONNECTABLE;
                this.m_gvhProductName.Header = LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
                this.m_tbUnconnectable.Text = LANVEMEX.Data.Properties.Resources.IP_UNCONNECTABLE;
                this.m_gvhProductName2.Header = LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so a failed construction still reaches
                // the code creating the page.
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion Constructor

        #region Public Property

        /// <summary>
        /// シートのプロパティ
        /// </summary>
        public PropertySheet ParentSheet { get; set; }

        /// <summary>
        /// シートタイトル
        /// </summary>
        public string SheetTitle
        {
            get { return LANVEMEX.Data.Properties.Resources.IP_UNITIP_SETTING; }
        }

        /// <summary>
        /// 照合状況
        /// </summary>
        private bool IsBrowsed { get; set; }

        #endregion Public Property

        #region 追加ボタン押下時
        /// <summary>
        /// 追加ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog gets m_tscTarget along with the new unit's address; only a confirmed
                // dialog starts the probe.
                IPSettingDlg ipSettingDlg = new IPSettingDlg(m_tscTarget);
                ipSettingDlg.Title = LANVEMEX.Data.Properties.Resources.IP_ADD_TARGETUNIT;
                ipSettingDlg.Owner = this.ParentSheet;
                if (ipSettingDlg.ShowDialog() == true)
                {
                    // The IDConfig object is not kept; its result arrives through
                    // DoResultIDConfig. On failure that method tries ConsoleVersionConfig, and
                    // either path closes the wait dialog.
                    new IDConfig(ipSettingDlg.HostAddress, this.DoResultIDConfig);

                    // ShowDialog blocks this handler until one of the probe callbacks closes
                    // m_dlgWaitForFinish. The probe is started first so that a callback exists to
                    // close it.
                    m_dlgWaitForFinish = new WaitForFinish(LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO);
                    m_dlgWaitForFinish.Owner = this.ParentSheet;
                    m_dlgWaitForFinish.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion 追加ボタン押下時

        #region 削除ボタン押下時
        /// <summary>
        /// 削除ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Removes the unit from one list and from m_tscTarget, then keeps a selection at the
            // same position, clamped to the new end. Example: removing index 2 of 3 items leaves
            // 2, so index 1 is selected. Removing the only item gives -1, so Remove and Modify are
            // disabled. It returns true only when the unit was in that list.
            Func<TCPIPSettingInfo, TCPIPSettingCollection, ListView, bool> fnRemove =
               ( tisi, collection, lv ) =>
            {
                bool bResult = false;

                if (tisi != null)
                {
                    int nIndex = collection.IndexOf(tisi);
                    if (nIndex >= 0)
                    {
                        bResult = true;
                        collection.Remove(tisi);
                        this.m_tscTarget.Remove(tisi);

                        if (nIndex >= collection.Count)
                        {
                            nIndex = collection.Count - 1;
                        }

                        if (nIndex >= 0)
                        {
                            lv.SelectedIndex = nIndex;
                        }
                        else
                        {
                            m_btnRemove.IsEnabled = false;
                            m_btnModify.IsEnabled = false;
                        }
                    }
                }

                return bResult;
            };
            try
            {
                bool bRefresh = false;

                // Both lists are tried because m_tsiActive may sit in either one. Emptying the
                // valid list, or removing any invalid unit, triggers the rebuild below.
                if (fnRemove(m_tsiActive, m_tscValid, m_lvValid))
                {
                    if (m_tscValid.Count < 1)
                    {
                        bRefresh = true;
                    }
                }

                if (fnRemove(m_tsiActive, m_tscInvalid, m_lvInvalid))
                {
                    bRefresh = true;
                }

                if (bRefresh)
                {
                    // Rebuild: both lists are cleared and CheckNetworkArea splits m_tscTarget into
                    // them again. A failed area check or conflict check sets its message and
                    // disables Next. RefreshListControl overwrites that message only when the
                    // invalid list ends up empty.
                    this.m_tscValid.Clear();
                    this.m_tscInvalid.Clear();

                    if (!this.m_tscTarget.CheckNetworkArea(this.m_tscValid, this.m_tscInvalid))
                    {
                        this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_NOTSAMENETWORK;
                        this.ParentSheet.EnableNextButton(false);

                    }

                    if (!TCPIPSettingCollection.CheckConflict(this.m_tscValid, this.m_tscInvalid))
                    {
                        this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_REDUNDANT_IP;
                        this.ParentSheet.EnableNextButton(false);
                    }

                    this.RefreshListControl();
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion 削除ボタン押下時

        #region 変更ボタン押下時

        /// <summary>
        /// 「有効ユニット」リストと「無効ユニット」リストを作成し直す
        /// </summary>
        private void ApplyInfo(TCPIPSettingInfo tsi)
        {
            //IPアドレスチェック
            long lHostValue = IPSettingDlg.GetValueOfIPAddress(tsi.HostAddress);
            long lSubnetValue = IPSettingDlg.GetValueOfIPAddress(tsi.SubnetMask);
            long lNICValue = IPSettingDlg.GetValueOfIPAddress(tsi.NICAddress);
            long lNetMaskValue = IPSettingDlg.GetValueOfIPAddress(tsi.NICIPv4Mask);

            long lIPArea = lHostValue & lSubnetValue;
            long lAreaValue = lNICValue & lNetMaskValue;

            if (lIPArea == lAreaValue)
            {
                this.m_tscInvalid.Remove(tsi);
                this.m_tscValid.Add(tsi);
            }
        }

        /// <summary>
        /// 変更ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnModify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens until a unit has been selected in either list.
                if (m_tsiActive != null)
                {
                    this.ModifySetting(m_tsiActive);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        #endregion 変更ボタン押下時

        #region 再検索ボタン押下時
        /// <summary>
        /// 再検索ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Commit is disabled before the rescan and is enabled again only by a later
                // ModifySetting. The pending entries in m_lstCommit are kept.
                this.m_btnCommit.IsEnabled = false;
                this.BeginSearch();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion 再検索ボタン押下時

        #region 書込ボタン押下時
        /// <summary>
        /// 書込ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnCommit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each pending edit is written through its own NICAddress. The acknowledgements
                // reach DoResultIPWriteAck, which sends the reset for the matching unit.
                foreach (TCPIPSettingInfo tsi in this.m_lstCommit)
                {
                    this.BeginWrite(tsi);
                }
                
                this.m_btnCommit.IsEnabled = false;

                // CHECKING is armed with 30000 and RESTART with 90000, so rescans begin well
                // before the failure deadline. DoResultSearch stops both once m_lstCommit has been
                // emptied by units reappearing.
                this.m_thTimeout.Start(TIMEOUT.CHECKING, 30000);
                this.m_thTimeout.Start(TIMEOUT.RESTART, 90000);

                m_dlgWaitForFinish = new WaitForFinish(LANVEMEX.Data.Properties.Resources.MES_RESTARTING);
                m_dlgWaitForFinish.Owner = this.ParentSheet;
                // The modal dialog blocks here until DoResultSearch or OnRestartComplete closes
                // it.
                m_dlgWaitForFinish.ShowDialog();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion 書込ボタン押下時

        #region Timer On Complete
        /// <summary>
        /// リスタートタイマー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRestartComplete(object sender, EventArgs e)
        {
            try
            {
                // Timeout path: both timers stop, the wait dialog closes and the failure is shown.
                // The pending commits are then dropped, so later searches no longer wait for them.
                this.m_thTimeout.Stop(TIMEOUT.CHECKING);
                this.m_thTimeout.Stop(TIMEOUT.RESTART);

                if (m_dlgWaitForFinish != null)
                {
                    m_dlgWaitForFinish.Close();
                    m_dlgWaitForFinish = null;
                }

                MessageBox.Show(this.ParentSheet, LANVEMEX.Data.Properties.Resources.IP_MES_FAILDRESTARTUNIT, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Stop);

                m_lstCommit.Clear();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// チェッキングタイマー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChecking(object sender, EventArgs e)
        {
            try
            {
                // Re-arming with 5000 makes the rescans repeat until something stops CHECKING.
                // BeginSearch reuses the open wait dialog instead of opening another.
                this.m_thTimeout.Stop(TIMEOUT.CHECKING);
                this.m_thTimeout.Start(TIMEOUT.CHECKING, 5000);

                BeginSearch();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        #endregion Timer On Complete

        #region 有効ユニット選択状態変更
        /// <summary>
        /// 有効ユニット選択状態変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_lvValid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The previously active unit is switched out of test before the new one takes its
                // place. Units with IsWideArea set get neither test mode nor the Modify button,
                // but any selected unit can be removed.
                ListView lv = e.OriginalSource as ListView;
                if (lv.SelectedItem != null)
                {
                    if (m_tsiActive != null)
                    {
                        Test(m_tsiActive, false);
                    }

                    m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;

                    if (!m_tsiActive.IsWideArea)
                    {
                        m_btnModify.IsEnabled = true;
                        Test(m_tsiActive, true);
                    }

                    m_btnRemove.IsEnabled = true;
                    // Clearing the other list's selection keeps one selected unit across both
                    // lists. The handler that this raises sees SelectedItem as null and does
                    // nothing.
                    m_lvInvalid.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_lv_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // m_tsiActive is not cleared when a list empties, so it can still refer to a
                // removed unit. The Contains checks keep such a unit from being edited.
                if (m_tsiActive != null
                    && (this.m_tscValid.Contains(m_tsiActive) || this.m_tscInvalid.Contains(m_tsiActive)))
                {
                    this.ModifySetting(m_tsiActive);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion 有効ユニット選択状態

        #region 無効ユニット選択状態変更
        /// <summary>
        /// 無効ユニット選択状態変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_lvInvalid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Mirrors m_lvValid_SelectionChanged for the invalid list, clearing the valid
                // list's selection instead.
                ListView lv = e.OriginalSource as ListView;
                if (lv.SelectedItem != null)
                {
                    if (m_tsiActive != null)
                    {
                        Test(m_tsiActive, false);
                    }

                    m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;

                    if (!m_tsiActive.IsWideArea)
                    {
                        m_btnModify.IsEnabled = true;
                        Test(m_tsiActive, true);
                    }

                    m_btnRemove.IsEnabled = true;
                    m_lvValid.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion 無効ユニット選択状態

        #region リスト削除
        /// <summary>
        /// Removes the first pending entry whose MACAddress matches, so at most one entry goes per
        /// call. ModifySetting relies on this to keep one pending entry per MAC.
        /// </summary>
        private void RemoveFromCommitList( ulong nMACAddress )
        {
            Predicate<TCPIPSettingInfo> fnMath = 
                ( tsi ) =>
            {
                if ( tsi.MACAddress != nMACAddress )
                {
                    return false;
                }

                return true;
            };

            TCPIPSettingInfo tsiFound = m_lstCommit.Find(fnMath);
            if (tsiFound != null)
            {
                m_lstCommit.Remove(tsiFound);
            }
        }
        #endregion リスト削除

        #region 読込関連

        /// <summary>
        /// 一覧描画処理
        /// </summary>
        /// <param name="meldariaIPCFG"></param>
        private void DoResultSearch(TOAIPCFG meldariaIPCFG)
        {
            try
            {
                // A non-null result is one found unit. Only units labeled MODELNAME.D_2012C or
                // MODELNAME.D_2008SP are buffered, but any found unit clears its pending commit,
                // since reappearing counts as a completed restart.
                if (meldariaIPCFG != null)
                {
                    if ((meldariaIPCFG.ModelName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2012C)) == 0)
                        || (meldariaIPCFG.ModelName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP)) == 0))
                    {
                        this.m_meldariaIPCFG.Add(meldariaIPCFG);
                    }

                    RemoveFromCommitList(meldariaIPCFG.MACAddress);
                }
                else
                {
                    // A null result ends the search. Buffered units become entries of m_tscTarget,
                    // the buffer is cleared and IsBrowsed is set.
                    foreach (TOAIPCFG tc in this.m_meldariaIPCFG)
                    {
                        this.m_tscTarget.Add(new TCPIPSettingInfo(tc));
                    }

                    this.m_meldariaIPCFG.Clear();

                    this.IsBrowsed = true;

                    // RemoveConflict runs on m_tscTarget before CheckNetworkArea fills the valid
                    // and invalid lists.
                    this.m_tscTarget.RemoveConflict(this.m_tscValid, this.m_tscInvalid);

                    if (!this.m_tscTarget.CheckNetworkArea(this.m_tscValid, this.m_tscInvalid))
                    {
                        this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_NOTSAMENETWORK;
                        this.ParentSheet.EnableNextButton(false);
                    }

                    if (!TCPIPSettingCollection.CheckConflict(this.m_tscValid, this.m_tscInvalid))
                    {
                        this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_REDUNDANT_IP;
                        this.ParentSheet.EnableNextButton(false);
                    }

                   this. RefreshListControl();

                    //リストをクリアした時と同じ動作にする
                    if ( m_lstCommit.Count < 1)
                    {
                        // This is how both a plain search and a post-commit rescan end: once no
                        // commits are pending, the timers stop and the wait dialog closes.
                        this.m_thTimeout.Stop(TIMEOUT.CHECKING);
                        this.m_thTimeout.Stop(TIMEOUT.RESTART);

                        if (m_dlgWaitForFinish != null)
                        {
                            m_dlgWaitForFinish.Close();
                            m_dlgWaitForFinish = null;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion 読込関連

        #region 書込関連
        /// <summary>
        /// A write acknowledgement is matched to pending entries by MAC address. Each match gets a
        /// reset command, and its entry stays pending until the unit is found again.
        /// </summary>
        private void DoResultIPWriteAck(TOAIPWRIACK meldariaIPWRIACK)
        {
            try
            {
                if (meldariaIPWRIACK != null)
                {
                    foreach (TCPIPSettingInfo tsi in this.m_lstCommit)
                    {
                        if (tsi.MACAddress == meldariaIPWRIACK.nMACAddress)
                        {
                            this.Reset(tsi);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Used as the callback for both reset and test commands, so their acknowledgements are
        /// ignored.
        /// </summary>
        private void DoResultResetAck(TOAIPCTRLACK meldariaIPCTRLACK)
        {
        }
        #endregion 書込関連

        #region サーバー関連
        private void DoResultIDConfig(IDConfig idConfig, bool bSuccess)
        {
            try
            {
                if (bSuccess)
                {
                    // A unit added by address is built from the host address only and goes
                    // straight into the valid list. It is marked IsWideArea and labeled
                    // MODELNAME.D_2008SP.
                    TCPIPSettingInfo tsi = new TCPIPSettingInfo(new TOAIPCFG(idConfig.HostAddress));
                    this.m_tscTarget.Add(tsi);

                    this.m_tscValid.Add(tsi);
                    tsi.IsWideArea = true;
                    tsi.SetSystemName(LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP));

                    if (m_dlgWaitForFinish != null)
                    {
                        m_dlgWaitForFinish.Close();
                        m_dlgWaitForFinish = null;
                    }
                    this.RefreshListControl();
                }
                else
                {
                    // The wait dialog stays open on this path until DoResultConsoleVersionConfig
                    // closes it.
                    new ConsoleVersionConfig(idConfig.HostAddress, this.DoResultConsoleVersionConfig);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void DoResultConsoleVersionConfig(ConsoleVersionConfig cfgVersion, bool bSuccess)
        {
            try
            {
                if (bSuccess)
                {
                    // On success the unit is built from ResultConfig and labeled
                    // MODELNAME.D_2012C. On failure nothing is added, but the dialog is still
                    // closed and the lists refreshed.
                    TCPIPSettingInfo tsi = new TCPIPSettingInfo(cfgVersion.ResultConfig);
                    this.m_tscTarget.Add(tsi);

                    this.m_tscValid.Add(tsi);
                    tsi.IsWideArea = true;
                    tsi.SetSystemName(LabeledEnumAttribute.GetLabel(MODELNAME.D_2012C));
                }

                if (m_dlgWaitForFinish != null)
                {
                    m_dlgWaitForFinish.Close();
                    m_dlgWaitForFinish = null;
                }
                this.RefreshListControl();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion サーバー関連

        #region 事件
        /// <summary>
        /// NICアドレスが変わった
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_cmbNICAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Changes are acted on only after the first search. The new address is saved
                // through SelectLocalIPDlg, and the rescan is queued on the dispatcher, so
                // BeginSearch and its modal dialog run after this handler returns.
                if (IsBrowsed)
                {
                    IPAddress ipNIC = this.m_cmbNICAddress.SelectedItem as IPAddress;
                    SelectLocalIPDlg.SetLocalIPAddress(ipNIC.ToString());

                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)BeginSearchAsync);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion 事件

        #region ModifySetting

        private void ModifySetting(TCPIPSettingInfo tsiActive)
        {
            long lHostValue = IPSettingDlg.GetValueOfIPAddress(tsiActive.HostAddress);
            long lSubnetValue = IPSettingDlg.GetValueOfIPAddress(tsiActive.DefaultGW);
            long lNICValue = IPSettingDlg.GetValueOfIPAddress(tsiActive.NICAddress);
            long lNetMaskValue = IPSettingDlg.GetValueOfIPAddress(tsiActive.NICIPv4Mask);

            IPSettingDlg ipSettingDlg = new IPSettingDlg(tsiActive, m_tscTarget);
            ipSettingDlg.Title = LANVEMEX.Data.Properties.Resources.IP_IPSETTING;
            ipSettingDlg.Owner = this.ParentSheet;
            ipSettingDlg.HostAddress = new IPAddress(lNICValue & lNetMaskValue | lHostValue & (~lNetMaskValue));
            ipSettingDlg.SubnetMask = new IPAddress(lNetMaskValue);
            ipSettingDlg.DefaultGW = new IPAddress(lNICValue & lNetMaskValue | lSubnetValue & (~lNetMaskValue));

            if (ipSettingDlg.ShowDialog() == true)
            {
                //入力データの保存

                IPAddress ipHost = tsiActive.HostAddress;


                // The old host address was saved just before this, so the sibling search below can
                // still match on it.
                tsiActive.HostAddress = ipSettingDlg.HostAddress;
                tsiActive.SubnetMask = ipSettingDlg.SubnetMask;
                tsiActive.DefaultGW = ipSettingDlg.DefaultGW;

                // Removing then adding keeps one pending entry per MAC address. Enabling Commit
                // also keeps Next disabled in RefreshListControl until the write is started.
                RemoveFromCommitList(tsiActive.MACAddress);
                m_lstCommit.Add(tsiActive);

                this.m_btnCommit.IsEnabled = true;

                if (this.m_tscInvalid.Contains(tsiActive))
                {
                    // An edited invalid unit moves to the valid list without its new address being
                    // checked. Among the remaining invalid units that share the old host address
                    // and this NIC, exactly one match is re-checked with ApplyInfo; zero or
                    // several matches leave the list as it is.
                    this.m_tscInvalid.Remove(tsiActive);
                    TCPIPSettingInfo tipisiBrother = null;
                    foreach (TCPIPSettingInfo tipisi in this.m_tscInvalid)
                    {
                        if (tipisi.HostAddress.Equals(ipHost)
                            && tipisi.NICAddress.Equals(tsiActive.NICAddress))
                        {
                            if (tipisiBrother == null)
                            {
                                tipisiBrother = tipisi;
                            }
                            else
                            {
                                tipisiBrother = null;
                                break;
                            }
                        }
                    }

                    this.m_tscValid.Add(tsiActive);
                    if (tipisiBrother != null)
                    {
                        ApplyInfo(tipisiBrother);
                    }
                }

                this.RefreshListControl();
            }
        }

        #endregion ModifySetting

        #region 関数化

        /// <summary>
        /// 検索開始
        /// </summary>
        private void BeginSearchAsync()
        {
            try
            {
                BeginSearch();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 検索開始
        /// </summary>
        private void BeginSearch()
        {
            // Only valid entries whose MACAddress is 0 survive a rescan. They are re-added to both
            // m_tscTarget and the valid list after everything is cleared; m_lstCommit is not
            // touched.
            TCPIPSettingCollection tscTmp = new TCPIPSettingCollection();
            foreach (TCPIPSettingInfo tsi in m_tscValid)
            {
                if (tsi.MACAddress == 0 )
                {
                    tscTmp.Add(tsi);
                }
            }
            m_meldariaIPCFG.Clear();
            this.m_tscValid.Clear();
            this.m_tscInvalid.Clear();
            this.m_tscTarget.Clear();
            this.m_btnRemove.IsEnabled = false;
            this.m_btnModify.IsEnabled = false;
            
            foreach (TCPIPSettingInfo tsi in tscTmp)
            {
                this.m_tscTarget.Add(tsi);
                this.m_tscValid.Add(tsi);
            }
            IPAddress ipNIC = this.m_cmbNICAddress.SelectedItem as IPAddress;
            if (ipNIC != null)
            {
                // Results arrive through DoResultSearch, ending with its null call.
                IPConfig.Search(ipNIC, this.DoResultSearch);

                this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_DETECTIONUNIT;

                // The dialog opens only if none is open, so rescans from OnChecking run under the
                // commit's dialog. ShowDialog blocks until DoResultSearch closes it.
                if (m_dlgWaitForFinish == null)
                {
                    m_dlgWaitForFinish = new WaitForFinish(LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO);
                    m_dlgWaitForFinish.Owner = ParentSheet;
                    m_dlgWaitForFinish.ShowDialog();
                }
                
            }
            else
            {
                // With no card selected, the sheet is closed and the user is told there is no NIC.
                this.ParentSheet.Close();

                MessageBox.Show(this.ParentSheet, LANVEMEX.Data.Properties.Resources.IP_MES_NONIC, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                
            }

        }

        /// <summary>
        /// 書込開始
        /// </summary>
        /// <param name="tsi"></param>
        private void BeginWrite(TCPIPSettingInfo tsi)
        {
            // The write goes through the unit's own NICAddress, not through the card selected in
            // the combo.
            IPConfig.Write(tsi.NICAddress, tsi.meldariaIPCFG, this.DoResultIPWriteAck);
        }

        /// <summary>
        /// リスタート開始
        /// </summary>
        private void Reset( TCPIPSettingInfo tsi )
        {
            // The reset command carries the unit's MAC address and is sent through its NICAddress.
            IPConfig.Ctrl(tsi.NICAddress, new TOAIPCTRLACK(CTRLCMD.RST, tsi.MACAddress), this.DoResultResetAck);
        }

        /// <summary>
        /// テスト開始
        /// </summary>
        private void Test(TCPIPSettingInfo tsi, bool bTestOn)
        {
            // The test on/off command goes only to D-2008SP units, through the currently selected
            // card.
            if (tsi.SystemName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP)) == 0)
            {
                // Test commands use the card selected in the combo: M2SADDR switches test on and
                // S2MADDR switches it off.
                IPAddress ipNIC = this.m_cmbNICAddress.SelectedItem as IPAddress;
                if (ipNIC != null)
                {
                    TOAIPCTRLACK meldariaIPCTRLACK = new TOAIPCTRLACK(bTestOn ? CTRLCMD.M2SADDR : CTRLCMD.S2MADDR, tsi.MACAddress);

                    IPConfig.Ctrl(ipNIC, meldariaIPCTRLACK, this.DoResultResetAck);
                }
            }
        }

        /// <summary>
        /// ValidリストとInvalidリスト制御
        /// </summary>
        private void RefreshListControl()
        {
            //入力データ受付状態
            if (this.m_tscInvalid.Count <= 0)
            {
                if (this.m_tscValid.Count > 0)
                {
                    bool t_bD2008SPFlg = false;
                    foreach (TCPIPSettingInfo tsi in this.m_tscValid)
                    {
                        // Set when a D-2008SP unit is present; the matching message is shown
                        // when none is found.
                        if (tsi.SystemName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP)) == 0)
                        {
                            t_bD2008SPFlg = true;
                            break;
                        }

                    }

                    if (t_bD2008SPFlg)
                    {
                        this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_NOPROBLEM;
                        // Next is enabled only while Commit is disabled, so pending edits that
                        // have not been written block the wizard.
                        if (!this.m_btnCommit.IsEnabled)
                        {
                            this.ParentSheet.EnableNextButton(true);
                        }
                        else
                        {
                            this.ParentSheet.EnableNextButton(false);
                        }
                    }
                    else
                    {
                        this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_NOTFOUND_D2008SP;
                        this.ParentSheet.EnableNextButton(false);
                    }
                }
                else
                {
                    this.m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_NOTFOUND_UNIT;
                    this.ParentSheet.EnableNextButton(false);
                }
            }

            // Both lists are edited in place, so the bound ListViews are told to redraw each time.
            this.m_tscValid.NotifyChange();
            this.m_tscInvalid.NotifyChange();
        }

        #endregion 関数化

        #region IPropertyPage メンバー

        public bool OnSetActive()
        {
            // Only the first activation starts a search, queued so the page is shown first; later
            // activations keep the current lists.
            if (!this.IsBrowsed)
            {
                this.ParentSheet.EnableNextButton(false);

                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)BeginSearchAsync);
            }

            return true;
        }

        public bool OnWizardBack()
        {
            return true;
        }

        public bool OnWizardNext()
        {
            // Switches the selected unit out of test before the wizard moves on; the move is never
            // refused.
            if (m_tsiActive != null)
            {
                Test(m_tsiActive, false);
            }
            return true;
        }

        public bool OnWizardFinish()
        {
            return true;
        }
        /// <summary>
        /// ページが表示可能かを返却する。
        /// </summary>
        /// <returns>true:表示可能,false:表示不可能</returns>
        public bool IsPageEnabled()
        {
            return true;
        }
        #endregion
    }
}
