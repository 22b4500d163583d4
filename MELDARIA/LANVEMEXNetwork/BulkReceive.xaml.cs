/*
 * Runs a modal window that finds devices whose model name matches the D_2008SP label on the
 * network of a chosen local NIC, checks their settings and unit IDs, opens a DataConnectManager to
 * each, and exposes those managers through DataConnectList. Loading the window, Refresh or a NIC
 * change queues BeginSearchAsync, which starts IPConfig.Search and blocks in a modal WaitForFinish
 * dialog while DoResultSearch collects hits until a null result marks the end. The hits are
 * filtered and sorted into m_tscTarget, m_tscValid and m_tscInvalid, and each valid one gets an
 * IDConfig query answered through ResultIDConfig. When m_lstQueryID drains, device IDs are checked
 * and BeginConnect starts one manager per finished query; each completion event drains
 * m_lstResultID, and once it is empty the managers' version numbers are compared with
 * DataConst.VersionOf2008SP. When a check fails, the wait dialog and this window close and an IP
 * setting screen is opened instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Net;

using MELDARIA.IPConfigHelper;
using MELDARIA.WPFHelper;
using MELDARIA.NetworkConfig;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Command;
using MELDARIA.LANVEMEX.Manager;

namespace MELDARIA.LANVEMEXNetwork
{
	public partial class BulkReceive : Window
	{
        #region PrivateMemberValiable

        /// <summary>
        /// ValidなReceiveTCPIPSettingInfoを保持します。
        /// </summary>
        private TCPIPSettingInfo m_tsiActive = null;

        /// <summary>
        /// 検索情報を保持する配列
        /// </summary>
        private List<TOAIPCFG> m_meldariaIPCFG = new List<TOAIPCFG>();

        /// <summary>
        /// 処理進捗ダイアログ
        /// </summary>
        private WaitForFinish m_dlgWaitForFinish = null;

        /// <summary>
        /// 現在処理中のTCPIPSettingInfoリスト
        /// </summary>
        private TCPIPSettingCollection m_tscTarget = new TCPIPSettingCollection();

        /// <summary>
        /// 処理可能なTCPIPSettingInfoリスト
        /// </summary>
        private TCPIPSettingCollection m_tscValid = new TCPIPSettingCollection();

        /// <summary>
        /// 処理不可能なTCPIPSettingInfo
        /// </summary>
        private TCPIPSettingCollection m_tscInvalid = new TCPIPSettingCollection();

        /// <summary>
        /// D-2000シリーズのIPアドレスのリスト
        /// </summary>
        private List<IDConfig> m_lstQueryID = new List<IDConfig>();

        /// <summary>
        /// 問合せが終了したD-2000Tのリスト(Configuration)
        /// </summary>
        private List<IDConfig> m_lstResultCfg = new List<IDConfig>();

        /// <summary>
        /// 問合せが終了したD-2000Tのリスト(UnitID)
        /// </summary>
        private List<UnitIDType> m_lstResultID = new List<UnitIDType>();

        /// <summary>
        /// データ転送管理クラスのリスト
        /// </summary>
        private List<DataConnectManager> m_lstResultManager = new List<DataConnectManager>();

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BulkReceive(Dictionary<UnitIDType, IPAddress> dicIPAddress, Func<UnitIDType, IPAddress, DataConnectManager> dlgCreateDataConnect)
        {
            #region Try
            try
            {
                this.InitializeComponent();

                // The list view is bound to m_tscValid, so the rows shown are whatever the network
                // and device ID checks last put in that collection, not the raw search hits.
                this.m_lvValid.ItemsSource = this.m_tscValid;

                // A null or empty dictionary becomes an empty one, and IsSameTarget in
                // DoResultSearch treats an empty TargetIPAddress as "no filter", so every found
                // device is kept.
                if (dicIPAddress != null && dicIPAddress.Count > 0)
                {
                    this.TargetIPAddress = dicIPAddress;
                }
                else
                {
                    this.TargetIPAddress = new Dictionary<UnitIDType, IPAddress>();
                }

                // Factory used by BeginConnect to build one DataConnectManager per unit ID and
                // host address.
                this.DlgCreateDataConnect = dlgCreateDataConnect;

                // Starts empty; BeginConnect fills it keyed by unit ID, and Remove and Abort take
                // entries out again.
                this.DataConnectList = new Dictionary<UnitIDType, DataConnectManager>();


                //----- 共通処理 -----
                this.IsBrowsed = false;

                // Setting SelectedIndex below raises m_cmbNICAddress_SelectionChanged, but
                // IsBrowsed is still false, so that handler does not restart a search before the
                // window has loaded.
                foreach (IPAddress ipCurrent in IPConfig.EnumLocalAddress())
                {
                    this.m_cmbNICAddress.Items.Add(ipCurrent);
                }
                // The initial NIC comes from the choice stored by SelectLocalIPDlg for the main
                // window, and m_cmbNICAddress_SelectionChanged writes a new choice back through
                // SetLocalIPAddress.
                this.m_cmbNICAddress.SelectedIndex =
                    SelectLocalIPDlg.GetLocalIPAddressIndex(Application.Current.MainWindow);


                // D-Loader文言定義
                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_BULK_RX;
                this.m_tbPCIPAddress.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_PC_IP;
                this.m_btnRefresh.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_REFRESH_A;
                this.m_tbFoundUnit.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_FOUNDUNIT;
                this.m_btnAdd.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_ADD_A;
                this.m_btnRemove.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_REMOVE_A;
                this.m_btnStart.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_START_A;
                this.m_btnAbort.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_ABORT_A;

                // D-Recorder文言定義
                this.m_gvhUnitType.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_UNITTYPE;
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // The constructor logs and rethrows, so a failed setup never yields a half-built
                // window to the caller.
                throw ex;
            }
            #endregion

            #endregion
        }
        #endregion
        
        #region AccessorMethod
        /// <summary>
        /// Serves both as the search filter read by DoResultSearch and as output: m_btnStart_Click
        /// writes each confirmed unit's host address into it.
        /// </summary>
        public Dictionary<UnitIDType, IPAddress> TargetIPAddress { get; private set; }
        /// <summary>
        /// Holds the managers started by BeginConnect; when the window closes with a DialogResult
        /// other than false, Window_Closed only detaches handlers and does not disconnect these
        /// managers.
        /// </summary>
        public Dictionary<UnitIDType, DataConnectManager> DataConnectList { get; private set; }
        public Func<UnitIDType, IPAddress, DataConnectManager> DlgCreateDataConnect { get; private set; }
        /// <summary>
        /// Turns true once the first search reports completion; it stops Window_Loaded from
        /// searching again and lets NIC changes trigger a new search.
        /// </summary>
        private bool IsBrowsed { get; set; }
        #endregion

        #region イベント処理メソッド
        // ************************************* イベント処理メソッド ************************************* //
        #region Loadedイベント
        /// <summary>
        /// Loadedイベント
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region Try
            try
            {
                // The search is queued with BeginInvoke instead of called directly, because
                // BeginSearchAsync blocks in a modal ShowDialog and would otherwise hold up the
                // Loaded handler.
                if (!this.IsBrowsed)
                {
                    // 機器との接続確認
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                             new Action(this.BeginSearchAsync));
                }
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region Closedイベント
        private void Window_Closed(object sender, EventArgs e)
        {
            #region Try
            try
            {
                // A close that leaves DialogResult false (any close other than through the Start
                // button) disconnects and drops every manager; otherwise only the event handlers
                // are removed so this closed window gets no further notifications.
                if (this.DialogResult == false)
                {	// Cancelの場合
                    this.Abort();
                }
                else
                {
                    foreach (DataConnectManager dcMan in this.DataConnectList.Values)
                    {
                        this.RemoveHandler(dcMan);
                    }
                }
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region ListView選択セットイベント
        /// <summary>
        /// ListView選択セットイベント
        /// </summary>
        private void m_lvValid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region Try
            try
            {
                // アクティブに変更
                ListView lv = e.OriginalSource as ListView;
                // m_tsiActive is the row m_btnRemove_Click acts on; this handler also runs when
                // that method moves the selection after a removal.
                this.m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;

                // ボタンの制御
                this.m_btnRemove.IsEnabled = true;
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region 追加ボタンイベント
        /// <summary>
        /// 追加ボタンイベント
        /// </summary>
        private void m_btnAdd_Click(object sender, RoutedEventArgs e)
        {
            #region Try
            try
            {
                // Host addresses of already started managers are passed to IPSettingDlg together
                // with the true flag.
                List<IPAddress> lstIPAddress = new List<IPAddress>();
                foreach (DataConnectManager dcMan in this.DataConnectList.Values)
                {
                    lstIPAddress.Add(dcMan.TargetIPAddress);
                }

                // IPSettingDlgを開く
                MELDARIA.WPFHelper.IPSettingDlg dlg = new MELDARIA.WPFHelper.IPSettingDlg(true, lstIPAddress);
                dlg.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_ADD_TARGETUNIT;
                dlg.Owner = this;
                if (dlg.ShowDialog() == true)
                {
                    // The new IDConfig reports back to ResultIDConfig like the search-driven
                    // queries, but it is not added to m_lstQueryID, so its result is handled as
                    // soon as it arrives whenever no other query is pending.
                    new IDConfig(dlg.HostAddress, this.ResultIDConfig);            
                }
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region 除外ボタンイベント
        /// <summary>
        /// 除外ボタンイベント
        /// </summary>
        private void m_btnRemove_Click(object sender, RoutedEventArgs e)
        {
            #region Try
            try
            {
                TCPIPSettingCollection tsc = null;
                if (this.m_tsiActive != null)
                {
                    tsc = this.m_lvValid.ItemsSource as TCPIPSettingCollection;
                    if (tsc != null)
                    {
                        // The index is taken before removal so the selection can move to the
                        // neighbouring row; with three rows and index 2 removed, the count becomes
                        // 2 and the index is clamped to 1.
                        int nRemoveIndex = tsc.IndexOf(this.m_tsiActive);

                        TCPIPSettingInfo tsi = this.m_tsiActive;
                        tsc.Remove(tsi);
                        // The entry also leaves m_tscTarget so later checks in ResultIDConfig no
                        // longer see it.
                        this.m_tscTarget.Remove(tsi);

                        if (nRemoveIndex >= tsc.Count)
                        {
                            nRemoveIndex = tsc.Count - 1;
                        }

                        // Removing the only row leaves count 0, so the index becomes -1 and the
                        // Remove button is disabled since nothing remains to select.
                        if (nRemoveIndex >= 0)
                        {
                            this.m_lvValid.SelectedIndex = nRemoveIndex;
                        }
                        else
                        {
                            this.m_btnRemove.IsEnabled = false;
                        }

                        DataConnectManager dcMan = null;
                        // Managers are keyed by UnitIDType while the row stores an int, so the
                        // match is done by casting each manager's UnitID and scanning the values.
                        foreach (DataConnectManager dcMan_Current in this.DataConnectList.Values)
                        {
                            if ((int)dcMan_Current.UnitID ==
                                 tsi.UnitID)
                            {
                                dcMan = dcMan_Current;
                                break;
                            }
                        }
                        if (dcMan != null)
                        {
                            // Remove disconnects the manager and drops it from DataConnectList;
                            // with no managers left there is nothing to start.
                            this.Remove(dcMan);
                            if (this.DataConnectList.Count < 1)
                            {
                                this.m_btnStart.IsEnabled = false;
                            }
                        }
                    }
                }
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region 転送開始ボタンイベント
        /// <summary>
        /// 転送開始ボタンイベント
        /// </summary>
        private void m_btnStart_Click(object sender, RoutedEventArgs e)
        {
            #region Try
            try
            {
                TCPIPSettingCollection tsc =
                    this.m_lvValid.ItemsSource as TCPIPSettingCollection;
                if (tsc != null)
                {
                    // Each confirmed row overwrites or adds its host address under its unit ID, so
                    // TargetIPAddress ends up covering the original targets plus every unit shown
                    // in the list.
                    foreach (TCPIPSettingInfo tsi in tsc)
                    {
                        this.TargetIPAddress[(UnitIDType)tsi.UnitID] = tsi.HostAddress;
                    }
                }

                // DialogResult is set before Close so Window_Closed takes the branch that keeps
                // the managers connected.
                this.DialogResult = true;

                // 画面を閉じる
                this.Close();
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region 下段@「再同期」ボタンイベント
        /// <summary>
        /// 下段@「再同期」ボタンイベント
        /// </summary>
        private void m_btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            #region Try
            try
            {
                // All current managers are disconnected first, then a new search is queued;
                // BeginSearchAsync clears the three setting collections itself.
                this.Abort();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                         new Action(this.BeginSearchAsync));
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion


        #region DataConnectManager 通知完了時
        /// <summary>
        /// DataConnectManagerの通知完了時の処理を行います。
        /// </summary>
        private void dcMan_NotifyCompleteEvent(object sender, NotifyDataConnectEventArgs e)
        {
            #region Try
            try
            {
                // Each completed manager moves from the pending list m_lstResultID to
                // m_lstResultManager; the version check runs only when the last pending unit ID
                // has been removed.
                DataConnectManager dcMan = e.DataConnectState;
                
                this.m_lstResultID.Remove(dcMan.UnitID);
                this.m_lstResultManager.Add(dcMan);
                if (this.m_lstResultID.Count == 0)
                {
                    if (this.m_dlgWaitForFinish != null)
                    {
                        this.m_dlgWaitForFinish.Close();
                        this.m_dlgWaitForFinish = null;
                    }

                    // 新しいバージョンが混在しないように確認
                    bool bNewVersion = false;
                    // Versions below VersionOf2008SP count as old and versions above it as new; a
                    // version equal to it sets neither flag, so a set of exact matches leaves the
                    // window open.
                    bool bOldVersion = false;
                    UInt32 nVersionNo;
                    foreach (DataConnectManager dcMan_Current in m_lstResultManager)
                    {
                        // Only the value GetVertionNo returns for argument 0 is compared.
                        nVersionNo = dcMan_Current.GetVertionNo(0);
                        if (nVersionNo < DataConst.VersionOf2008SP)
                        {
                            bOldVersion = true;
                        }
                        else if (DataConst.VersionOf2008SP < nVersionNo)
                        {
                            bNewVersion = true;
                        }
                    }

                    // A newer version takes precedence: if both old and new versions are present,
                    // only the newer-version message is shown.
                    if (bNewVersion)
                    {
                        // 新しいバージョンのControlCenterが混在していたら
                        this.Close();
                        // The message box is owned by this window's owner, since this window has
                        // just been closed.
                        new DetectNewerVersionMsg() { Owner = this.Owner }.ShowDialog();
                    }
                    else if (bOldVersion)
                    {
                        // 古いバージョンのControlCenterが存在する場合は、
                        // 機種設定を表示する。
                        this.Close();
                        // The IP setting command is queued on the dispatcher and run against the
                        // owner window, so it starts after this window's close has been processed.
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                                 new Action<object, IInputElement>(LANVEMEXAppCommands.IPSetting.Execute),
                                                                 null, Window.GetWindow(this).Owner);
                    }
                }

            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region DataConnectManager 通知終了時
        /// <summary>
        /// DataConnectManager 通知終了時の処理を行います.
        /// </summary>
        private void dcMan_NotifyCloseEvent(object sender, NotifyDataConnectEventArgs e)
        {
            #region Try
            try
            {
                // Any connection closing ends the whole operation: the wait dialog and window
                // close and the IP setting screen for bulk receive is opened.
                if (this.m_dlgWaitForFinish != null)
                {
                    this.m_dlgWaitForFinish.Close();
                    this.m_dlgWaitForFinish = null;
                }
                this.Close();

                // 設定画面の呼び出し
                ConnectingCommDlg.DoIPSetting(this, LANVEMEXAppCommands.BulkRx);
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region 上段@コンボ選択時
        /// <summary>
        /// 上段@コンボ選択時
        /// </summary>
        private void m_cmbNICAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region Try
            try
            {
                // Ignored until the first search completes, so the SelectedIndex assignment made
                // in the constructor does not start a search.
                if (this.IsBrowsed)
                {
                    IPAddress ip = this.m_cmbNICAddress.SelectedItem as IPAddress;
                    // The chosen NIC is stored before searching so the same adapter is preselected
                    // next time the window opens.
                    SelectLocalIPDlg.SetLocalIPAddress(ip.ToString());

                    this.Abort();
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                             new Action(this.BeginSearchAsync));
                }
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion
        // ************************************* イベント処理メソッド ************************************* //
        #endregion

        #region プライベートメソッド
        // ************************************* プライベートメソッド ************************************* //

        #region 検索開始処理
        /// <summary>
        /// 検索を開始します。
        /// </summary>
        private void BeginSearchAsync()
        {
            #region Try
            // Runs on the dispatcher; every collection and the selection are reset so a refresh
            // starts from an empty state, and Start and Remove stay disabled until new results
            // arrive.
            try
            {
                //------ 変数初期化 ------//
                //----- 表示リスト -----//
                // 確定済みの送信設定情報
                this.m_tscTarget.Clear();
                // ControlCenterが接続可能
                this.m_tscValid.Clear();
                // ControlCenterが接続不可
                this.m_tscInvalid.Clear();

                this.m_tsiActive = null;

                this.m_btnStart.IsEnabled = false;
                this.m_btnRemove.IsEnabled = false;


                // ローカルのNicのIPアドレスの取得
                IPAddress ipaLocalAddress =
                    this.m_cmbNICAddress.SelectedItem as IPAddress;

                // With no NIC selected nothing is searched and no wait dialog is shown. Otherwise
                // the search is started first and ShowDialog then blocks here until
                // DoResultSearch, ResultIDConfig or a manager event closes the dialog.
                if (ipaLocalAddress != null)
                {
                    //----- 検索 -----//
                    IPConfig.Search(ipaLocalAddress, this.DoResultSearch);

                    // 検索用ダイアログを表示する。
                    this.m_dlgWaitForFinish = new WaitForFinish(MELDARIA.LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO);
                    this.m_dlgWaitForFinish.Owner = this;
                    this.m_dlgWaitForFinish.ShowDialog();
                }
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion

        #region IsSameNetwork
        private bool IsSameNetwork(IPAddress ipLocalAddress, IPAddress ipHostAddress, IPAddress ipSubnetMask)
        {
            byte[] localAddress = ipLocalAddress.GetAddressBytes();
            byte[] hostAddress = ipHostAddress.GetAddressBytes();
            byte[] subnetMask = ipSubnetMask.GetAddressBytes();

            int localLength = localAddress.Length;
            int hostLength = hostAddress.Length;
            int subnetLength = subnetMask.Length;

            // アドレスタイプでの不一致を確認
            if (localLength != subnetLength ||
                hostLength != subnetLength)
            {
                return false;
            }

            // 同一ネットワーク内にあるか確認
            for (int i = 0; i < localLength; i++)
            {
                if ((localAddress[i] & subnetMask[i]) !=
                    (hostAddress[i] & subnetMask[i]))
                {
                    return false;
                }
            }

            // すべてのチェックを通過した場合は同一ネットワークに存在
            return true;
        }
        #endregion

        #region 検索開始結果
        /// <summary>
        /// 検索の結果、見つかって機器のIPConfigの詳細情報を取得する。
        /// </summary>
        /// <param name="meldariaIPCFG">検索情報</param>
        private void DoResultSearch(TOAIPCFG meldariaIPCFG)
        {
            #region Try
            // IPConfig.Search calls back once per found device and once more with null to signal
            // the end; hits are buffered in m_meldariaIPCFG and processed together at the end.
            try
            {
                //--------------------------------------------------
                // 結果の取得中の処理
                //--------------------------------------------------
                if (meldariaIPCFG != null)
                {
                    //------------------------------
                    // D-2008SPであることを確認し、
                    // 配列に格納する。
                    //------------------------------
                    if (meldariaIPCFG.ModelName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP)) == 0 && m_meldariaIPCFG.Contains(meldariaIPCFG) == false)
                    {
                        // Only entries whose ModelName equals the D_2008SP label and that are not
                        // already in the buffer are kept, so a device reported twice is processed
                        // once.
                        this.m_meldariaIPCFG.Add(meldariaIPCFG);
                    }
                }
                //--------------------------------------------------
                // 結果の取得完了時の処理
                //--------------------------------------------------
                else
                {
                    // Set on completion even when nothing was found, so later NIC changes trigger
                    // a new search.
                    this.IsBrowsed = true;

                    // With no matching device nothing is queried; the wait dialog is closed only
                    // if no IDConfig query is still pending.
                    if (this.m_meldariaIPCFG.Count > 0)
                    {
                        //------------------------------
                        // 該当機器との通信情報と合致する
                        // 検索結果の抽出
                        //------------------------------
                        Func<TOAIPCFG, bool> IsSameTarget = (TOAIPCFG cfg) => {
                            // 指定なしの場合
                            if (this.TargetIPAddress.Count < 1)
                            {
                                return true;
                            }

                            // A hit is kept when its host address equals any non-null address in
                            // TargetIPAddress; entries with a null address never match.
                            foreach (KeyValuePair<UnitIDType, IPAddress> item in this.TargetIPAddress)
                            {
                                if (item.Value != null &&
                                    item.Value.Equals(cfg.HostAddress))
                                {
                                    return true;
                                }
                            }
                            return false;
                        };

                        foreach (TOAIPCFG cfg in this.m_meldariaIPCFG)
                        {
                            if (IsSameTarget(cfg))
                            {
                                TCPIPSettingInfo tsi = new TCPIPSettingInfo(cfg);
                                this.m_tscTarget.Add(tsi);
                            }
                        }
                        // The buffer is cleared so the next search starts from an empty list.
                        this.m_meldariaIPCFG.Clear();

                        //------------------------------ 
                        // 同じネットワークアドレスも除外し、 
                        // 正しい通信設定をピックアップする。
                        //------------------------------ 
                        this.m_tscTarget.RemoveConflict(this.m_tscValid, this.m_tscInvalid);
                        // These steps sort the targets into m_tscValid and m_tscInvalid by
                        // conflicts, network area and cross-conflicts; any invalid entry sends the
                        // user to the IP setting screen instead of continuing.
                        this.m_tscTarget.CheckNetworkArea(this.m_tscValid, this.m_tscInvalid);
                        TCPIPSettingCollection.CheckConflict(this.m_tscValid, this.m_tscInvalid);



                        //--------------------
                        // おかしい回線情報を直す
                        //--------------------
                        if (this.m_tscInvalid.Count == 0)
                        {
                            // 機種名を問合せるIDConfigを登録
                            foreach (TCPIPSettingInfo tsi in this.m_tscValid)
                            {
                                // Each valid entry gets an IDConfig query whose answer arrives in
                                // ResultIDConfig; the pending count in m_lstQueryID decides when
                                // all answers are in.
                                this.m_lstQueryID.Add(new IDConfig(tsi.meldariaIPCFG, this.ResultIDConfig));
                            }

                            // The collections are emptied because ResultIDConfig rebuilds
                            // m_tscTarget from the query answers and CheckDeviceID refills the
                            // valid and invalid lists.
                            this.m_tscValid.Clear();
                            this.m_tscInvalid.Clear();
                            this.m_tscTarget.Clear();

                            // 問合せが無い場合は finish を閉じる。
                            if (this.m_lstQueryID.Count < 1 && this.m_dlgWaitForFinish != null)
                            {
                                // The field is set to null before Close so other handlers that
                                // test m_dlgWaitForFinish do not close the same dialog again.
                                WaitForFinish dlg = this.m_dlgWaitForFinish;
                                this.m_dlgWaitForFinish = null;

                                dlg.Close();
                            }

                            // start ボタンを有効化する。
                            this.m_btnStart.IsEnabled = true;
                        }
                        //--------------------
                        // 検索が完了しても無理な場合は機種設定する。
                        //--------------------
                        else
                        {
                            if (this.m_dlgWaitForFinish != null)
                            {
                                this.m_dlgWaitForFinish.Close();
                                this.m_dlgWaitForFinish = null;
                            }
                            // The IP setting screen is opened with the bulk receive command after
                            // this window closes.
                            this.Close();

                            // IP(通信部分)設定ボタンを押して機種設定画面を表示させる。
                            ConnectingCommDlg.DoIPSetting(this, LANVEMEXAppCommands.BulkRx);
                        }
                    }
                    else
                    {
                        if (this.m_lstQueryID.Count < 1)
                        {
                            // リストが存在しない場合は finish を閉じる。
                            if (this.m_dlgWaitForFinish != null)
                            {
                                WaitForFinish dlg = this.m_dlgWaitForFinish;
                                this.m_dlgWaitForFinish = null;

                                dlg.Close();
                            }
                        }
                    }
                }
            }
            #region Catch
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            #endregion
            #endregion
        }
        #endregion
        
        #region 機器との接続成立及び切断時にイベントハンドラを登録・解除する。
        /// <summary>
        /// 機器との接続成立及び切断時にイベントハンドラを登録する。
        /// </summary>
        /// <param name="dcm"></param>
        private void AddHandler(DataConnectManager dcm)
        {
            dcm.NotifyCompleteEvent += dcMan_NotifyCompleteEvent;
            dcm.NotifyCloseEvent += dcMan_NotifyCloseEvent;
        }

        /// <summary>
        /// 機器との接続成立及び切断時にイベントハンドラを解除する。
        /// </summary>
        /// <param name="dcm"></param>
        private void RemoveHandler(DataConnectManager dcm)
        {
            dcm.NotifyCompleteEvent -= dcMan_NotifyCompleteEvent;
            dcm.NotifyCloseEvent -= dcMan_NotifyCloseEvent;
        }
        #endregion

        #region 機器との接続を行う。
        private void BeginConnect(UnitIDType nUnitID, IPAddress ipaHost)
        {
            DataConnectManager dcMan = this.DlgCreateDataConnect(nUnitID, ipaHost);
            this.DataConnectList[nUnitID] = dcMan;
            this.AddHandler(dcMan);
            dcMan.BeginConnect();
        }
        #endregion

        #region 機器のフレーム構成IDをIDConfigから受け取り、結果を記録する。
        /// <summary>
        /// 機器のフレーム構成IDをIDConfigから受け取り、結果を記録する。
        /// </summary>
        /// <param name="idConfig"></param>
        /// <param name="bSuccess"></param>
        private void ResultIDConfig(IDConfig idConfig, bool bSuccess)
        {
            if (bSuccess)
            { 
                // A successful answer adds a setting built from the device's reported
                // configuration and unit ID, skipping one m_tscTarget already contains; a failed
                // answer adds nothing but still counts as finished below.
                TCPIPSettingInfo tsi = new TCPIPSettingInfo(idConfig.ResultConfig);
                tsi.UnitID = idConfig.ResultID;
                
                if (!m_tscTarget.Contains(tsi))
                {
                    this.m_tscTarget.Add(tsi);
                }
            }

            // Every finished query, successful or not, leaves the pending list and is queued in
            // m_lstResultCfg for connecting and in m_lstResultID for the completion count used by
            // dcMan_NotifyCompleteEvent.
            this.m_lstQueryID.Remove(idConfig);
            this.m_lstResultCfg.Add(idConfig);
            this.m_lstResultID.Add((UnitIDType)idConfig.ResultID);

            if (this.m_lstQueryID.Count == 0)
            {
                // No successful answers means no device: the window closes with an informational
                // message, shown only while the wait dialog is still open.
                if (this.m_tscTarget.Count < 1)
                {   // 検索結果がない場合
                    if (this.m_dlgWaitForFinish != null)
                    {
                        WaitForFinish dlg = this.m_dlgWaitForFinish;
                        this.m_dlgWaitForFinish = null;

                        dlg.Close();
                        this.Close();

                        MessageBox.Show(this,
                                    MELDARIA.LANVEMEX.Data.Properties.Resources.NW_MES_NODEVICE,
                                    "D-2000 Series",
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    //--------------------
                    // IPConfigの回線情報の確認。
                    //--------------------
                    this.m_tscTarget.CheckDeviceID(this.m_tscValid, this.m_tscInvalid);

                    if (this.m_tscInvalid.Count > 0)
                    {
                        if (this.m_dlgWaitForFinish != null)
                        {
                            this.m_dlgWaitForFinish.Close();
                            this.m_dlgWaitForFinish = null;
                        }
                        this.Close();

                        // IP(通信部分)設定ボタンを押して機種設定画面を表示させる。
                        ConnectingCommDlg.DoIPSetting(this, LANVEMEXAppCommands.BulkRx);
                    }
                    else
                    {
                        // startボタンの制御
                        this.m_btnStart.IsEnabled = true;

                        // 機器との接続を行う。
                        foreach (IDConfig idConfig_Current in this.m_lstResultCfg)
                        {
                            // One manager is started per finished query, using the unit ID and
                            // host address that query reported; the list is cleared so a later
                            // query does not start these again.
                            this.BeginConnect((UnitIDType)idConfig_Current.ResultID, idConfig_Current.HostAddress);
                        }
                        this.m_lstResultCfg.Clear();
                    }
                }
            }
        }
        #endregion


        #region 接続先をひとつずつ中断する
        /// <summary>
        /// 接続先をひとつずつ中断する
        /// </summary>
        /// <param name="dcMan"></param>
        private void Abort(DataConnectManager dcMan)
        {
            // Handlers are removed before releasing and disconnecting so no notification from this
            // manager reaches dcMan_NotifyCloseEvent, which would close the window and open the IP
            // setting screen.
            this.RemoveHandler(dcMan);
            dcMan.ReleasePCConnection();
            dcMan.Disconnect(true);
        }

        /// <summary>
        /// 接続先をひとつずつ中断する
        /// </summary>
        /// <param name="dcMan"></param>
        private void Remove(DataConnectManager dcMan)
        {
            this.Abort(dcMan);
            // The manager is first disconnected, then its unit ID entry is dropped from
            // DataConnectList.
            this.DataConnectList.Remove(dcMan.UnitID);
        }

        /// <summary>
        /// 接続先をひとつずつ中断する
        /// </summary>
        private void Abort()
        {
            // The dictionary is cleared only after the loop, because removing entries while
            // enumerating Values would throw.
            foreach (DataConnectManager dcMan in this.DataConnectList.Values)
            {
                this.Abort(dcMan);
            }
            this.DataConnectList.Clear();
        }
        #endregion
        
        // ************************************* プライベートメソッド ************************************* //
        #endregion
	}
}
