/*
 * Runs one page of a property-sheet wizard: it finds network units, splits them into a list with
 * usable IDs and a list with conflicting IDs, and lets the user reassign IDs and write them back
 * to the units. OnSetActive schedules BeginSearch, which queues one IDConfig query per unit in
 * m_lstQueryID. Each reply comes back through DoResultIDConfig, which removes its query; once none
 * are pending, it rebuilds both lists with CheckDeviceID and updates the wizard buttons in
 * RefreshListControl. ModifySetting changes IDs only in memory and queues the changed entries in
 * m_lstCommit. The Commit button sends the queued entries while m_bIDChanging is set, then uses
 * two timers to search again or to report a failed restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Windows.Threading;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.NetworkConfig;
using MELDARIA.LANVEMEX.Manager;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// 網路管理之IDSetting的程式進入點
    /// 由App.cs指定程式進入點是由哪一個class，與WPFHelper.PropertySheet搭配出現
    /// </summary>
    public partial class IDSetting : UserControl, IPropertyPage
    {
        #region Data Member & Constructor
        /// <summary>
        /// Keys for the two timers registered in the constructor; Start and Stop later refer to a
        /// timer only by this key.
        /// </summary>
        private enum TIMEOUT { RESTART = 1, CHECKING = 2 }

        /// <summary>
        /// 平台上所設定之資料
        /// </summary>
        private TCPIPSettingCollection m_tscDraft;
        /// <summary>
        /// 實際主機上所讀取之主機資訊
        /// </summary>
        private TCPIPSettingCollection m_tscTarget;
        /// <summary>
        /// 實際主機上所讀取之資訊之子集，可列為有效且不衝突之資料
        /// </summary>
        private TCPIPSettingCollection m_tscValid;
        /// <summary>
        /// 實際主機上所讀取之資訊之子集，可列為無效且衝突之資料
        /// </summary>
        private TCPIPSettingCollection m_tscInvalid;
        /// <summary>
        /// 被滑鼠指標所選取之資料
        /// </summary>
        private TCPIPSettingInfo m_tsiActive;
        /// <summary>
        /// 指示需要透過網路讀取主機資料與同步時之等候訊息視窗
        /// </summary>
        private WaitForFinish m_dlgWaitForFinish;
        /// <summary>
        /// 提詢所有在主機上IDconfig物件，當主機回應，則移除該物件
        /// </summary>
        private List<IDConfig> m_lstQueryID = new List<IDConfig>();
        /// <summary>
        /// Set in OnSetActive; RefreshListControl and OnWizardBack use it to decide whether the
        /// page ends the wizard with Finish or leads on with Next.
        /// </summary>
        private bool m_bIsExistingConsole;
        /// <summary>
        /// 計時器列表
        /// </summary>
        private TimerHelper m_thTimeout = new TimerHelper();
        /// <summary>
        /// 指示主機處理中，需尋求主機回應為真
        /// </summary>
        private bool m_bIDChanging;
        /// <summary>
        /// 所有等候寫入主機之資料清單
        /// </summary>
        private List<TCPIPSettingInfo> m_lstCommit = new List<TCPIPSettingInfo>();
        /// <summary>
        /// 初始化本物件
        /// </summary>
        /// <param name="tscDraft">實際內容資料</param>
        /// <param name="tscTarget">主機上所拉取之資料</param>
        public IDSetting(TCPIPSettingCollection tscDraft, TCPIPSettingCollection tscTarget)
        {
            // Setup errors are logged and then rethrown, so a page that failed to build is never
            // handed back to the caller.
            try
            {
                // 组件初始化。其设计内容说明在IDSetting.xaml中
                InitializeComponent();
                // 设置内容数据
                m_tscDraft = tscDraft;
                // Later searches, additions and removals change this collection in place;
                // CheckDeviceID always splits its current contents into the two shown lists.
                m_tscTarget = tscTarget;
                // 产生UI操作上回传之资料
                m_tscValid = new TCPIPSettingCollection();
                // The two result collections are created once and only cleared and refilled
                // afterwards, so the bindings below stay attached for the life of the page.
                m_tscInvalid = new TCPIPSettingCollection();
                // 绑定UI操作数据源
                m_lvValid.ItemsSource = m_tscValid;
                // RefreshListControl calls NotifyChange on both collections so these list views
                // pick up the changes made to them.
                m_lvInvalid.ItemsSource = m_tscInvalid;
                // 表示在列表视图中填入资料之特定资料项目
                m_tsiActive = null;
                // 新增按钮暂时为关闭
                m_btnAdd.IsEnabled = false;
                // 设置计时器
                m_thTimeout.RegisterTimer(TIMEOUT.RESTART, OnRestartComplete);
                // Both handlers are registered once here; m_btnCommit_Click starts the timers, and
                // DoResultIDConfig or the handlers themselves stop them.
                m_thTimeout.RegisterTimer(TIMEOUT.CHECKING, OnChecking);
                // 设置画面显示文字
                m_btnRefresh.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_REFRESH_A;
                // Every visible caption comes from the resource table rather than from the XAML,
                // so the page follows the resource language.
                m_tbFoundUnit.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_FOUNDUNIT;
                m_btnAdd.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_ADD_A;
                m_btnRemove.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_REMOVE_A;
                m_btnModify.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_MODIFY_UNITID_A;
                m_btnCommit.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_COMMIT_IPSETTING_A;
                m_tbControllable.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_CONTROLLABLE_UNIT;
                m_gvhProductName.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
                m_tbUncontrollable.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_UNCONTROLLABLE_UNIT;
                m_gvhProductName2.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion
        #region UI Event Handlers

        /// <summary>
        /// 擷取有效清單中選取項目變更之事件，設定作用中之資料與按鈕狀態
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_lvValid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only one of the two lists may hold a selection at a time, and m_tsiActive follows
            // whichever list was clicked last.
            try
            {
                // 產生一個實作List View物件
                ListView lv = e.OriginalSource as ListView;

                // 如果在List View中有特定資料項目
                if (lv.SelectedItem != null)
                {
                    // 取得依指定單元特性指派一個資料物件給m_tsiActive
                    m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;
                    // 編號與移除按鈕恢復可用狀態
                    m_btnModify.IsEnabled = true;
                    m_btnRemove.IsEnabled = true;
                    // Clearing the other list raises that list's SelectionChanged with no selected
                    // item. Its handler then sees that this list still has a selection and leaves
                    // Modify and Remove enabled.
                    m_lvInvalid.SelectedIndex = -1; // 取得或設定 ListView.SelectedIndex。
                }
                // 如果在List View中沒有特定資料項目
                else if (m_lvInvalid.SelectedItem == null)
                {
                    // 編號與移除按鈕恢復為不可用狀態
                    m_btnModify.IsEnabled = false;
                    m_btnRemove.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 擷取無效清單中選取項目變更之事件，設定作用中之資料與按鈕狀態
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_lvInvalid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the valid-list handler: selecting here clears the valid list's selection,
            // and the buttons are disabled only when both lists are empty of selection.
            try
            {
                // 取得UI視圖主件類別設定建立一個指標
                ListView lv = e.OriginalSource as ListView;
                // 控制編號與移除按鈕功能
                if (lv.SelectedItem != null)
                {
                    m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;
                    m_btnModify.IsEnabled = true;
                    m_btnRemove.IsEnabled = true;
                    m_lvValid.SelectedIndex = -1;
                }
                else if (m_lvValid.SelectedItem == null)
                {
                    m_btnModify.IsEnabled = false;
                    m_btnRemove.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 偵錯任一視圖UI發生被滑鼠雙擊之事件時，呼叫Device ID修改之對話盒
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_lv_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // m_tsiActive is not cleared when a selection goes away, so after a removal it can
            // point at an entry in neither list. The Contains checks keep the ID dialog from
            // opening for such an entry.
            try
            {
                // 如果資料配置各項作用中則修復指派該組態給IP之Device ID
                if (m_tsiActive != null
                    && (m_tscValid.Contains(m_tsiActive) || m_tscInvalid.Contains(m_tsiActive)))
                    ModifySetting(m_tsiActive);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 新增一台指定位址之主機並讀取其資訊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The add dialog receives the current target collection. The new address is then
            // queried in the same way as a search.
            try
            {
                // 產生指定視窗為IP新增對話盒
                IPSettingDlg dlg = new IPSettingDlg(m_tscTarget);
                // 設置對話盒的標題與康主視窗為對話盒呼叫者
                dlg.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_ADD_TARGETUNIT;
                dlg.Owner = ParentSheet;
                // 產生新IP新增的對話盒，如果是按下確定則新增如下動作
                if (dlg.ShowDialog() == true)
                {
                    // The query goes into the pending list. DoResultIDConfig removes it and closes
                    // the wait dialog once that list is empty.
                    m_lstQueryID.Add(new IDConfig(dlg.HostAddress, DoResultIDConfig));
                    m_dlgWaitForFinish = new WaitForFinish(MELDARIA.LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO);
                    m_dlgWaitForFinish.Owner = ParentSheet;
                    // ShowDialog is modal, so this handler stays here until DoResultIDConfig
                    // closes the wait dialog.
                    m_dlgWaitForFinish.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 從清單中移除所選取之主機並重新檢查ID
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // 產生一個操作物件目的為操作選取UI中之資訊並輸出結果
            Func<TCPIPSettingInfo, TCPIPSettingCollection, ListView, bool> Remove = (tisi, collection, lv) =>
            {
                // 結果初始設為否
                bool bResult = false;
                // 如果傳入的第一個參數資料存在，則執行下列操作
                if (tisi != null)
                {
                    // 找出是否傳入的資料位於傳入的資料集合中，如果資料存在
                    int nIndex = collection.IndexOf(tisi);
                    // IndexOf returns -1 when the entry is not in this collection, so the same
                    // helper can be tried on both lists and reports which one held the entry.
                    if (nIndex >= 0)
                    {
                        // 結果更新為是
                        bResult = true;
                        // 在傳入集合中移除傳入資料與控主機記憶體之目標資料
                        collection.Remove(tisi);
                        // The entry is also dropped from the target collection, so the
                        // CheckDeviceID call below and later searches no longer see it.
                        m_tscTarget.Remove(tisi);
                        // 如果傳入資料在集合中的順序大於傳入集合數值
                        if (nIndex >= collection.Count)
                        {
                            // 傳入的目標資料排再集合後方
                            nIndex = collection.Count - 1;
                        }
                        // 如果傳入的目標資料順位大於-1
                        if (nIndex >= 0)
                        {
                            // 顯示排序為此資料之資料視圖
                            lv.SelectedIndex = nIndex;
                        }
                        else
                        {
                            // 如果傳入之資料小於某順序則關閉特定功能
                            m_btnRemove.IsEnabled = false;
                            m_btnModify.IsEnabled = false;
                        }
                    }
                }
                // 回傳結果
                return bResult;
            };

            try
            {
                // Removing a valid entry needs a rebuild only when the valid list becomes empty.
                // Removing an invalid entry always needs one, because it can end a conflict and
                // make another unit valid.
                bool bNeedRefresh = false;
                // 如果從有效資料中移除且有效資料已無剩餘，則需要刷新
                if (Remove(m_tsiActive, m_tscValid, m_lvValid) && m_tscValid.Count < 1)
                {
                    bNeedRefresh = true;
                }
                // 如果從無效資料中移除，則需要刷新
                if (Remove(m_tsiActive, m_tscInvalid, m_lvInvalid))
                {
                    bNeedRefresh = true;
                }
                // if there is any remove from the valid/invalid collection
                if (bNeedRefresh)
                {
                    // 清除可調整或是不可調整之UI視圖
                    m_tscValid.Clear();
                    // Both lists are emptied before CheckDeviceID so the split is rebuilt from the
                    // reduced target collection.
                    m_tscInvalid.Clear();
                    // 再次刷新有效與無效的UI視圖
                    m_tscTarget.CheckDeviceID(m_tscValid, m_tscInvalid);
                    // 再次更新有效與無效的UI視圖
                    RefreshListControl();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 修改主機Device iD設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnModify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //如果組態設定中必需指派給IP的Device ID
                if (m_tsiActive != null)
                {
                    // 進行Device ID設定
                    ModifySetting(m_tsiActive);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 重新搜尋實際主機硬體之清單項目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 開始搜尋
                BeginSearch();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 將本地端資訊傳給主機，並執行主機網路重啟設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnCommit_Click(object sender, RoutedEventArgs e)
        {
            // Only IDs queued by ModifySetting are sent. The units are then expected to restart,
            // and the timers below watch for them to answer again.
            try
            {
                // 進行變更通訊
                foreach (TCPIPSettingInfo tsi in m_lstCommit)
                {
                    // The flag is raised before the queries are queued, so DoResultIDConfig treats
                    // their replies as acknowledgements rather than search results.
                    m_bIDChanging = true;
                    m_lstQueryID.Add(new IDConfig(tsi.meldariaIPCFG, tsi.UnitID, DoResultIDConfig));
                }
                // Clearing the queue and disabling Commit marks that no edits are pending.
                // RefreshListControl uses the Commit button state to decide whether Finish or Next
                // may be enabled.
                m_lstCommit.Clear();
                m_btnCommit.IsEnabled = false;
                // CHECKING is given the smaller value so a new search starts before RESTART
                // reports failure. If the search has not completed when RESTART fires, the failure
                // message is shown.
                m_thTimeout.Start(TIMEOUT.CHECKING, 20000);
                m_thTimeout.Start(TIMEOUT.RESTART, 30000);
                m_dlgWaitForFinish = new WaitForFinish(MELDARIA.LANVEMEX.Data.Properties.Resources.MES_RESTARTING);
                m_dlgWaitForFinish.Owner = ParentSheet;
                // The restarting dialog stays open through the searches that OnChecking starts.
                // BeginSearch reuses it because it is not null.
                m_dlgWaitForFinish.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        #region Methods for UI Event Handlers
        
        /// <summary>
        /// 處理主機之ID查詢結果，查詢完畢則自查詢清單中移除
        /// </summary>
        /// <param name="idConfig"></param>
        /// <param name="bSuccess"></param>
        private void DoResultIDConfig(IDConfig idConfig, bool bSuccess)
        {
            // Called once per IDConfig, whether its query succeeded or failed.
            try
            {
                // 檢查搜尋是否成功
                if (bSuccess && !m_bIDChanging)
                {
                    TCPIPSettingInfo tsi = new TCPIPSettingInfo(idConfig.ResultConfig);
                    tsi.UnitID = idConfig.ResultID;
                    m_tscTarget.Add(tsi);
                }
                // 移除查詢裝置清單
                m_lstQueryID.Remove(idConfig);

                // Completion is reached only when no queries remain and no ID change is pending.
                // Then the timers stop, the lists are rebuilt, and the wait dialog shown by Add,
                // Commit or BeginSearch is closed.
                if (!m_bIDChanging && m_lstQueryID.Count == 0)
                {
                    m_thTimeout.Stop(TIMEOUT.CHECKING);
                    m_thTimeout.Stop(TIMEOUT.RESTART);
                    m_tscTarget.CheckDeviceID(m_tscValid, m_tscInvalid);
                    RefreshListControl();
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

        /// <summary>
        /// Runs when the RESTART timer fires before DoResultIDConfig has stopped it. It ends the
        /// wait and tells the user the units did not come back.
        /// </summary>
        private void OnRestartComplete(object sender, EventArgs e)
        {
            try
            {
                m_thTimeout.Stop(TIMEOUT.CHECKING);
                m_thTimeout.Stop(TIMEOUT.RESTART);
                if (m_dlgWaitForFinish != null)
                {
                    m_dlgWaitForFinish.Close();
                    m_dlgWaitForFinish = null;
                }
                // The message box is owned by the property sheet so it appears over the wizard and
                // blocks it until dismissed.
                MessageBox.Show(ParentSheet, MELDARIA.LANVEMEX.Data.Properties.Resources.IP_MES_FAILDRESTARTUNIT, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs when CHECKING fires after a commit. Restarting the timer with 5000 makes it fire
        /// again until DoResultIDConfig stops it after a complete search.
        /// </summary>
        private void OnChecking(object sender, EventArgs e)
        {
            try
            {
                m_thTimeout.Stop(TIMEOUT.CHECKING);
                m_thTimeout.Start(TIMEOUT.CHECKING, 5000);
                // From here on, replies count as search results, so the units' new IDs are read
                // back into the target collection.
                m_bIDChanging = false;
                BeginSearch();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        #region IPropertyPage 成员
        /// <summary>
        /// 本页所属之属性表单
        /// </summary>
        public MELDARIA.WPFHelper.PropertySheet ParentSheet { get; set; }

        /// <summary>
        /// Rebuilds the lists by querying again every unit already in the target collection that
        /// matches the model label.
        /// </summary>
        private void BeginSearch()
        {
            try
            {
                // Only entries whose system name matches the D-2008SP label are queried again.
                // m_tscTarget is then cleared and rebuilt from the successful replies, so units of
                // any other model, and units that do not answer, drop out of the lists.
                List<TCPIPSettingInfo> lstTcp = new List<TCPIPSettingInfo>();
                foreach (TCPIPSettingInfo tsi in m_tscTarget)
                {
                    if (tsi.SystemName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP)) == 0)
                    {
                        lstTcp.Add(tsi);
                    }
                }
                // The lists are emptied and the selection-based buttons are disabled, because any
                // selected entry is gone until the replies arrive.
                m_tscValid.Clear();
                m_tscInvalid.Clear();
                m_tscTarget.Clear();
                m_btnRemove.IsEnabled = false;
                m_btnModify.IsEnabled = false;

                // With nothing to query, no dialog opens and RefreshListControl is not called, so
                // the lists stay empty and the message and wizard buttons keep their previous
                // state.
                if (lstTcp.Count > 0)
                {
                    foreach (TCPIPSettingInfo tsi in lstTcp)
                    {
                        m_lstQueryID.Add(new IDConfig(tsi.meldariaIPCFG, DoResultIDConfig));
                    }
                    m_lblMessage.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.ID_MES_GETTINGID;
                    // When OnChecking calls this during a commit, the restarting dialog is already
                    // open and is kept. A second modal dialog is not stacked on it.
                    if (m_dlgWaitForFinish == null)
                    {
                        m_dlgWaitForFinish = new WaitForFinish(MELDARIA.LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO);
                        m_dlgWaitForFinish.Owner = ParentSheet;
                        m_dlgWaitForFinish.ShowDialog();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// Decides whether a console follows this page. The flag is true only if the draft holds an
        /// entry with the console model label, the document has a valid processor, and at least one
        /// console is valid.
        /// </summary>
        public bool OnSetActive()
        {
            m_bIsExistingConsole = false;
            foreach (TCPIPSettingInfo tsi in m_tscDraft)
            {
                if (tsi.SystemName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2012C)) == 0)
                {
                    m_bIsExistingConsole = true;
                    break;
                }
            }

            LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
            if (!doc.HasValidProcessor)
            {
                m_bIsExistingConsole = false;
            }
            if (doc.GetValidConsoleCount() < 1)
            {
                m_bIsExistingConsole = false;
            }

            // The search is posted to the dispatcher rather than called directly, so the page
            // finishes activating before the modal wait dialog opens.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(BeginSearch));
            return true;
        }
        /// <summary>
        /// Chooses the status message and the wizard buttons from the current lists. Any
        /// conflicting ID, or no usable unit, disables both Finish and Next.
        /// </summary>
        private void RefreshListControl()
        {
            if (m_tscInvalid.Count > 0)
            {
                m_lblMessage.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.ID_MES_REDUNDANT_ID;
                if (!m_bIsExistingConsole)
                {
                    ParentSheet.EnableFinishButton(false);
                    ParentSheet.EnableNextButton(false);
                }
                else
                {
                    ParentSheet.EnableFinishButton(false);
                    ParentSheet.EnableNextButton(false);
                }
            }
            else if (m_tscValid.Count < 1)
            {
                m_lblMessage.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_MES_NOTFOUND_UNIT;
                
                if (!m_bIsExistingConsole)
                {
                    ParentSheet.EnableFinishButton(false);
                    ParentSheet.EnableNextButton(false);
                }
                else
                {
                    ParentSheet.EnableFinishButton(false);
                    ParentSheet.EnableNextButton(false);
                }
            }
            else
            {
                // All units are usable. An enabled Commit button means edited IDs have not been
                // sent yet, which keeps the wizard from moving on.
                m_lblMessage.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.VER_MES_CONTROLLABLE_ALL;
                if (!m_bIsExistingConsole)
                {
                    // Without a console this page is the last one, so only Finish can be offered,
                    // and only when nothing is waiting to be committed.
                    if (!m_btnCommit.IsEnabled)
                    {
                        ParentSheet.EnableFinishButton(true);
                    }
                    else
                    {
                        ParentSheet.EnableFinishButton(false);
                    }
                    ParentSheet.EnableNextButton(false);
                }
                else
                {
                    // With a console a later page follows, so Finish stays off and Next is offered
                    // once nothing is waiting to be committed.
                    ParentSheet.EnableFinishButton(false);
                    if (!m_btnCommit.IsEnabled)
                    {
                        ParentSheet.EnableNextButton(true);
                    }
                    else
                    {
                        ParentSheet.EnableNextButton(false);
                    }
                }
            }
            m_tscValid.NotifyChange();
            m_tscInvalid.NotifyChange();
        }
        /// <summary>
        /// Removes only the first queued entry whose UnitID equals nUnitID. Nothing changes if no
        /// entry matches.
        /// </summary>
        private void RemoveFromCommitList(int nUnitID)
        {
            Predicate<TCPIPSettingInfo> match = (TCPIPSettingInfo tsi) =>
            {
                if (tsi.UnitID != nUnitID)
                {
                    return false;
                }
                return true;
            };

            TCPIPSettingInfo tis = m_lstCommit.Find(match);
            if (tis != null)
            {
                m_lstCommit.Remove(tis);
            }
        }
        /// <summary>
        /// Changes one unit's ID locally, swapping with a valid unit that already holds the chosen
        /// ID. It moves entries between the lists and queues every changed entry for Commit.
        /// </summary>
        private void ModifySetting(TCPIPSettingInfo tsiActive)
        {
            Action<TCPIPSettingInfo> invalidToValid = (tsi) =>
            {
                m_tscInvalid.Remove(tsi);
                m_tscValid.Add(tsi);
            };
            Action<TCPIPSettingInfo> validToInvalid = (tsi) =>
            {
                m_tscValid.Remove(tsi);
                m_tscInvalid.Add(tsi);
            };
            // Assigns the ID and queues the entry for Commit. The Contains check keeps an entry
            // edited twice from being sent twice.
            Action<TCPIPSettingInfo, int> newID = (tsi, nNewID) =>
            {
                tsi.UnitID = nNewID;
                if (!m_lstCommit.Contains(tsi))
                {
                    m_lstCommit.Add(tsi);
                }
            };
            IDSettingDlg dlg = new IDSettingDlg(m_tsiActive.UnitID);
            dlg.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.ID_UNITID_SETTING;
            dlg.Owner = ParentSheet;
            dlg.ExistingID.Add(tsiActive.UnitID);
            
            if (dlg.ShowDialog() == true)
            {
                int nOldID = tsiActive.UnitID;
                TCPIPSettingInfo tsiExistingID = null;
                foreach (TCPIPSettingInfo tsi in m_tscValid)
                {
                    if (tsi.UnitID == dlg.ResultID)
                    {
                        tsiExistingID = tsi;
                        break;
                    }
                }
                // Swap example: valid A has ID 1 and valid B has ID 2; choosing 2 for A gives B
                // the ID 1 and A the ID 2, and both are queued.
                if (tsiExistingID != null)
                {
                    newID(tsiExistingID, nOldID);
                    // If the active entry was conflicting, its old ID is still in conflict, so the
                    // unit that receives it moves to the invalid list.
                    if (m_tscInvalid.Contains(tsiActive))
                    {
                        validToInvalid(tsiExistingID);
                    }
                }
                newID(tsiActive, dlg.ResultID);
                // Enabling Commit marks that edits are pending. RefreshListControl then withholds
                // Finish and Next until they are sent.
                m_btnCommit.IsEnabled = true;

                if (m_tscInvalid.Contains(tsiActive))
                {
                    invalidToValid(tsiActive);
                    // Looks for a unit that shared the old ID on the same NIC address. If exactly
                    // one is left, its conflict has ended.
                    TCPIPSettingInfo tsiNICConflict = null;
                    foreach (TCPIPSettingInfo tsi in m_tscInvalid)
                    {
                        if ((tsi.UnitID == nOldID)
                            && (tsi.NICAddress.Equals(tsiActive.NICAddress)))
                        {
                            if (tsiNICConflict == null)
                            {
                                tsiNICConflict = tsi;
                            }
                            else
                            {
                                // A second match means at least two units still share the old ID,
                                // so none of them may move. Example: three units with ID 3;
                                // changing one leaves two, and both stay invalid.
                                tsiNICConflict = null;
                                break;
                            }
                        }
                    }
                    if (tsiNICConflict != null)
                    {
                        // The unit whose conflict ended is also queued, so Commit writes it along
                        // with the changed one.
                        invalidToValid(tsiNICConflict);
                        if (!m_lstCommit.Contains(tsiNICConflict))
                        {
                            m_lstCommit.Add(tsiNICConflict);
                        }
                    }
                }
                else
                {
                    // A valid unit whose new ID matches an ID still in the invalid list now
                    // conflicts, so it moves to that list.
                    bool bNeedToChange = false;
                    foreach (TCPIPSettingInfo tsi in m_tscInvalid)
                    {
                        if (tsi.UnitID == dlg.ResultID)
                        {
                            bNeedToChange = true;
                            break;
                        }
                    }
                    if (bNeedToChange)
                    {
                        validToInvalid(tsiActive);
                    }
                }


                RefreshListControl();
            }
        }
        /// <summary>
        /// Going back to this page without a console re-enables Next and disables Finish. With a
        /// console the buttons are left as they are.
        /// </summary>
        public bool OnWizardBack()
        {
            if (!m_bIsExistingConsole)
            {
                ParentSheet.EnableFinishButton(false);
                ParentSheet.EnableNextButton(true);
            }
            return true;
        }
        /// <summary>
        /// Navigation is always accepted here; whether Next or Finish can be pressed is governed by
        /// RefreshListControl.
        /// </summary>
        public bool OnWizardNext()
        {
            return true;
        }
        public bool OnWizardFinish()
        {
            return true;
        }
        public bool IsPageEnabled()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Title shown for this page in the property sheet, read from the resource table.
        /// </summary>
        public string SheetTitle
        {
            get { return MELDARIA.LANVEMEX.Data.Properties.Resources.ID_UNITIDSETTING; }
        }
    }
}
