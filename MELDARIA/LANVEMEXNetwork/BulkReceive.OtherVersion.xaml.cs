/*
 * Lets the user pick a local network interface, searches the network from it for units of one
 * model name, and opens a data connection to each unit found. Searching starts on load and again
 * on Refresh or when the interface changes, with a modal wait dialog shown while results come in.
 * DoResultSearch gets one callback per unit found, then one callback with null; the null call
 * filters and checks the collected units and starts one IDConfig query for each valid unit.
 * ResultIDConfig gathers those answers and, once none are pending, calls BeginConnect for each
 * one. The connection managers then report through the Notify handlers, which close the wait
 * dialog and check versions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.IPConfigHelper;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// BulkReceive.xaml の相互作用ロジック
    /// </summary>
    public partial class BulkReceive
        : Window
    {
        #region constructor

        /// <summary>
        /// The dictionary passed in is kept by reference, not copied, so entries written by the
        /// Start button can be seen by the caller. A null or empty argument gets a new empty
        /// dictionary instead, and an empty target set means every unit found is accepted.
        /// </summary>
        public BulkReceive(Dictionary<UnitIDType, IPAddress> dicIPAddress, Func<UnitIDType, IPAddress, DataConnectManager> dlgCreateDataConnect)
        {
            try
            {
                this.InitializeComponent();
                // The list view is bound to the validated collection, so clearing or filling
                // m_tscValid updates the list on screen directly.
                this.m_lvValid.ItemsSource = this.m_tscValid;

                if (dicIPAddress != null && dicIPAddress.Count > 0) {
                    this.TargetIPAddress = dicIPAddress;
                } else {
                    this.TargetIPAddress = new Dictionary<UnitIDType, IPAddress>();
                }

                // Creating each connection is left to the caller's factory, which is given the
                // unit ID and host address.
                this.DlgCreateDataConnect = dlgCreateDataConnect;
                this.DataConnectList = new Dictionary<UnitIDType, DataConnectManager>();

                // Stays false until the closing null callback of a search, which keeps the
                // interface selection handler from starting a search while the constructor sets
                // SelectedIndex.
                this.IsBrowsed = false;

                IPAddress[] ipAddresses = IPConfigHelper.IPConfig.EnumLocalAddress();
                foreach (IPAddress ipAddress in ipAddresses) {
                    this.m_cmbNICAddress.Items.Add(ipAddress);
                }
                // Setting SelectedIndex raises SelectionChanged, and the handler ignores it here
                // because IsBrowsed is still false.
                this.m_cmbNICAddress.SelectedIndex = SelectLocalIPDlg.GetLocalIPAddressIndex(Application.Current.MainWindow);

                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_BULK_RX;
                this.m_tbPCIPAddress.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_PC_IP;
                this.m_btnRefresh.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_REFRESH_A;
                this.m_tbFoundUnit.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_FOUNDUNIT;
                this.m_btnAdd.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_ADD_A;
                this.m_btnRemove.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_REMOVE_A;
                this.m_btnStart.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_START_A;
                this.m_btnAbort.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_ABORT_A;
                this.m_gvhUnitType.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_UNITTYPE;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion

        #region property

        public Dictionary<UnitIDType, IPAddress> TargetIPAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the managers keyed by unit ID; BeginConnect adds to it, and Remove, Abort and
        /// Window_Closed work through it.
        /// </summary>
        public Dictionary<UnitIDType, DataConnectManager> DataConnectList
        {
            get;
            private set;
        }

        public Func<UnitIDType, IPAddress, DataConnectManager> DlgCreateDataConnect
        {
            get;
            private set;
        }

        private bool IsBrowsed
        {
            get;
            set;
        }

        #endregion

        #region event

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The search is posted to the dispatcher instead of being run inline, because
                // BeginSearchAsync blocks in ShowDialog on the wait dialog, and Loaded must return
                // first.
                if (!this.IsBrowsed)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.BeginSearchAsync));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Connections are aborted only when DialogResult is explicitly false. When it is
                // true, as after Start, or null, only the event handlers are detached, and the
                // open managers stay in DataConnectList for the caller.
                if (!this.DialogResult.GetValueOrDefault(false) && this.DialogResult != null)
                {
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
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_lvValid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The list selected is read from the event's OriginalSource, and the Remove button
                // is enabled whenever the selection changes.
                ListView lv = e.OriginalSource as ListView;
                this.m_tsiActive = lv.SelectedItem as TCPIPSettingInfo;
                this.m_btnRemove.IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Gathers the hosts of the existing connections and passes them to the IP dialog.
                List<IPAddress> ipAddresss = new List<IPAddress>();
                foreach (var dcMan in this.DataConnectList.Values) {
                    ipAddresss.Add(dcMan.TargetIPAddress);
                }

                MELDARIA.WPFHelper.IPSettingDlg dlgIP = new MELDARIA.WPFHelper.IPSettingDlg(true, ipAddresss);
                dlgIP.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_ADD_TARGETUNIT;
                dlgIP.Owner = this;
                if (dlgIP.ShowDialog().GetValueOrDefault(false))
                {
                    // Builds an IDConfig for the host that was entered, with ResultIDConfig as its
                    // callback. It isn't added to m_lstQueryID.
                    new IDConfig(dlgIP.HostAddress, this.ResultIDConfig);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.m_tsiActive != null)
                {
                    // The index is taken before removal so the selection can move to the
                    // neighbouring row. For example, with three rows, removing row 2 leaves a
                    // count of 2, so the index is clamped to 1; removing the only row gives -1,
                    // and the Remove button is disabled.
                    int index = this.m_tscValid.IndexOf(this.m_tsiActive);
                    TCPIPSettingInfo removeItem = this.m_tsiActive;
                    this.m_tscValid.Remove(removeItem);
                    this.m_tscTarget.Remove(removeItem);
                    
                    if (index >= this. m_tscValid.Count)
                    {
                        index = this.m_tscValid.Count - 1;
                    }
                    if (index >= 0)
                    {
                        this.m_lvValid.SelectedIndex = index;
                    }
                    else
                    {
                        this.m_btnRemove.IsEnabled = false;
                    }

                    // Finds the manager by comparing its UnitID, cast to int, with the removed
                    // item's UnitID, then disconnects it and removes it from DataConnectList.
                    DataConnectManager removeDcMan = null;
                    foreach (DataConnectManager dcMan in this.DataConnectList.Values) {
                        if ((int)dcMan.UnitID == removeItem.UnitID) {
                            removeDcMan = dcMan;
                            break;
                        }
                    }

                    if (removeDcMan != null) {
                        this.Remove(removeDcMan);
                        // Start stays enabled only while at least one connection is left.
                        if (this.DataConnectList.Count < 1) {
                            this.m_btnStart.IsEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes each validated unit's host into TargetIPAddress, replacing any entry for
                // the same unit ID, before the dialog closes with a true result.
                foreach (TCPIPSettingInfo item in this.m_tscValid)
                {
                    this.TargetIPAddress[(UnitIDType)item.UnitID] = item.HostAddress;
                }
                this.DialogResult = true;
                this.Close();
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
                // Closes every current connection before the new search, so managers from the
                // earlier search can't raise events into this window.
                this.Abort();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.BeginSearchAsync));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void dcMan_NotifyCompleteEvent(object sender, NotifyDataConnectEventArgs e)
        {
            try
            {
                DataConnectManager dcMan = e.DataConnectState;
                // Each completed manager moves from the pending unit IDs to the result list, and
                // the version check runs only after the last pending ID is removed.
                this.m_lstResultID.Remove(dcMan.UnitID);
                this.m_lstResultManager.Add(dcMan);
                
                if (this.m_lstResultID.Count == 0)
                {
                    if (this.m_dlgWaitForFinish != null) {
                        this.m_dlgWaitForFinish.Close();
                        this.m_dlgWaitForFinish = null;
                    }

                    bool isNewerVersion = false;
                    bool isOldVersion = false;
                    // Reads version number 0 from each result manager and compares it with the
                    // DataConst constant. One newer unit is enough to take the newer-version
                    // branch, which wins over any older units.
                    foreach (var resultMan in this.m_lstResultManager) {
                        var version = resultMan.GetVertionNo(0);
                        if (version < DataConst.VersionOf2008SP) {
                            isOldVersion = true;
                        }
                        else if (version > DataConst.VersionOf2008SP) {
                            isNewerVersion = true;
                        }
                    }

                    if (isNewerVersion) {
                        this.Close();
                        new DetectNewerVersionMsg() { Owner = this.Owner }.ShowDialog();
                    }
                    else if (isOldVersion) {
                        this.Close();
                        // The IP setting command is posted to the dispatcher with the owner of
                        // this window as its target, so it runs after this window has closed.
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<object, IInputElement>(LANVEMEX.Command.LANVEMEXAppCommands.IPSetting.Execute), null, Window.GetWindow(this).Owner);
                    }

                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        void dcMan_NotifyCloseEvent(object sender, NotifyDataConnectEventArgs e)
        {
            try
            {
                if (this.m_dlgWaitForFinish != null) {
                    this.m_dlgWaitForFinish.Close();
                    this.m_dlgWaitForFinish = null;
                }
                // A connection that closes makes this window close and hands over to the IP
                // setting flow for the bulk receive command.
                this.Close();
                ConnectingCommDlg.DoIPSetting(this, LANVEMEX.Command.LANVEMEXAppCommands.BulkRx);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_cmbNICAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Changing the interface is handled only after a search has finished. The choice
                // is stored through SelectLocalIPDlg, connections are aborted, and a new search is
                // posted.
                if (this.IsBrowsed) {
                    IPAddress nicSelected = this.m_cmbNICAddress.SelectedItem as IPAddress;
                    SelectLocalIPDlg.SetLocalIPAddress(nicSelected.ToString());
                    this.Abort();
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.BeginSearchAsync));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region private method

        private void BeginSearchAsync()
        {
            try
            {
                // Resets all three collections, the selection and both buttons, so nothing from an
                // earlier search is carried into this one.
                this.m_tscTarget.Clear();
                this.m_tscValid.Clear();
                this.m_tscInvalid.Clear();
                this.m_tsiActive = null;
                this.m_btnStart.IsEnabled = false;
                this.m_btnRemove.IsEnabled = false;

                IPAddress ipAddress = this.m_cmbNICAddress.SelectedItem as IPAddress;
                if (ipAddress != null)
                {
                    // Search reports through DoResultSearch, one call for each unit found and a
                    // null call at the end. The wait dialog that follows blocks this method until
                    // one of the result paths closes it.
                    IPConfigHelper.IPConfig.Search(ipAddress, this.DoResultSearch);

                    this.m_dlgWaitForFinish = new WaitForFinish(MELDARIA.LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO);
                    this.m_dlgWaitForFinish.Owner = this;
                    this.m_dlgWaitForFinish.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private bool IsSameNetwork(IPAddress ipLocalAddress, IPAddress ipHostAddress, IPAddress ipSubnetMask)
        {
            byte[] localValues = ipLocalAddress.GetAddressBytes();
            byte[] hostValues = ipHostAddress.GetAddressBytes();
            byte[] subnetValues = ipSubnetMask.GetAddressBytes();

            int lengthLocalValues = localValues.Length;
            int lengthhostValues = hostValues.Length;
            int lengthSubnetValues = subnetValues.Length;

            if (lengthLocalValues != lengthSubnetValues || lengthhostValues != lengthSubnetValues)
            {
                return false;
            }

            for (int index = 0; index < lengthLocalValues; index++)
            {
                if ((localValues[index] & subnetValues[index]) != (hostValues[index] & subnetValues[index]))
                {
                    return false;
                }
            }

            return true;
        }

        private void DoResultSearch(MELDARIA.IPConfigHelper.TOAIPCFG meldariaIPCFG)
        {
            try
            {
                if (meldariaIPCFG != null)
                {
                    // Only entries whose ModelName equals the label of MODELNAME.DX_200 are kept,
                    // and an entry already in the list isn't added again.
                    if (meldariaIPCFG.ModelName.CompareTo(MELDARIA.LANVEMEX.Data.LabeledEnumAttribute.GetLabel(MELDARIA.LANVEMEX.Data.MODELNAME.DX_200)) == 0
                        && !this.m_meldariaIPCFG.Contains(meldariaIPCFG))
                    {
                        this.m_meldariaIPCFG.Add(meldariaIPCFG);
                    }
                }
                else
                {
                    // A null argument marks the end of the search, so the buffered entries are
                    // processed here.
                    this.IsBrowsed = true;
                    if (this.m_meldariaIPCFG.Count > 0)
                    {
                        // An empty TargetIPAddress accepts every entry; otherwise the entry's host
                        // must equal one of the non-null addresses in the dictionary.
                        Func<TOAIPCFG, bool> isTargetIPAddress = (cfg) => {
                            if (this.TargetIPAddress.Count < 1) {
                                return true;
                            }
                            foreach (var kv in this.TargetIPAddress) {
                                if (kv.Value != null && kv.Value.Equals(cfg.HostAddress)) {
                                    return true;
                                }
                            }
                            return false;
                        };

                        foreach (TOAIPCFG item in this.m_meldariaIPCFG)
                        {
                            if (isTargetIPAddress(item))
                            {
                                this.m_tscTarget.Add(new TCPIPSettingInfo(item));
                            }
                        }
                        this.m_meldariaIPCFG.Clear();
                        // These three checks run in order to split the targets between the valid
                        // and invalid collections, and any invalid entry sends the user to IP
                        // setting.
                        this.m_tscTarget.RemoveConflict(this.m_tscValid, this.m_tscInvalid);
                        this.m_tscTarget.CheckNetworkArea(this.m_tscValid, this.m_tscInvalid);
                        TCPIPSettingCollection.CheckConflict(this.m_tscValid, this.m_tscInvalid);

                        if (this.m_tscInvalid.Count == 0)
                        {
                            foreach (var item in this.m_tscValid) {
                                // Each valid unit gets an IDConfig query, and its answer comes
                                // back through ResultIDConfig.
                                this.m_lstQueryID.Add(new IDConfig(item.meldariaIPCFG, this.ResultIDConfig));
                            }
                            this.m_tscValid.Clear();
                            this.m_tscInvalid.Clear();
                            this.m_tscTarget.Clear();

                            // If no queries were started, no callback will close the wait dialog,
                            // so it is closed here. The field is cleared before Close, so code
                            // reached during the close finds no dialog.
                            if (this.m_lstQueryID.Count < 1 && this.m_dlgWaitForFinish != null) {
                                var dlg = this.m_dlgWaitForFinish;
                                this.m_dlgWaitForFinish = null;
                                dlg.Close();
                            }

                            this.m_btnStart.IsEnabled = true;
                        }
                        else
                        {
                            if (this.m_dlgWaitForFinish != null) {
                                this.m_dlgWaitForFinish.Close();
                                this.m_dlgWaitForFinish = null;
                            }
                            this.Close();
                            ConnectingCommDlg.DoIPSetting(this, LANVEMEX.Command.LANVEMEXAppCommands.BulkRx);
                        }
                    }
                    else if (this.m_lstQueryID.Count < 1)
                    {
                        // 最終的なデバイスなし
                        if (this.m_dlgWaitForFinish != null) {
                            var dlg = this.m_dlgWaitForFinish;
                            this.m_dlgWaitForFinish = null;
                            dlg.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void AddHandler(DataConnectManager dcm)
        {
            dcm.NotifyCompleteEvent += this.dcMan_NotifyCompleteEvent;
            dcm.NotifyCloseEvent += this.dcMan_NotifyCloseEvent;
        }

        private void RemoveHandler(DataConnectManager dcm)
        {
            dcm.NotifyCompleteEvent -= this.dcMan_NotifyCompleteEvent;
            dcm.NotifyCloseEvent -= this.dcMan_NotifyCloseEvent;
        }

        private void BeginConnect(UnitIDType nUnitID, IPAddress ipaHost)
        {
            var dcMan = this.DlgCreateDataConnect(nUnitID, ipaHost);
            this.DataConnectList[nUnitID] = dcMan;
            this.AddHandler(dcMan);
            dcMan.BeginConnect();
        }

        private void ResultIDConfig(IDConfig idConfig, bool bSuccess)
        {
            // A successful answer adds the unit to m_tscTarget with the unit ID it returned,
            // unless an equal item is already there. Failed answers are still recorded below.
            if (bSuccess)
            {
                TCPIPSettingInfo item = new TCPIPSettingInfo(idConfig.ResultConfig);
                item.UnitID = idConfig.ResultID;
                if (!this.m_tscTarget.Contains(item))
                {
                    this.m_tscTarget.Add(item);
                }
            }

            this.m_lstQueryID.Remove(idConfig);
            this.m_lstResultCfg.Add(idConfig);
            this.m_lstResultID.Add((UnitIDType)idConfig.ResultID);

            // Acts only after the last pending query has answered. With no units found it closes
            // the window and shows the no-device message, but only while the wait dialog is still
            // open.
            if (this.m_lstQueryID.Count == 0)
            {
                if (this.m_tscTarget.Count < 1)
                {
                    if (this.m_dlgWaitForFinish != null)
                    {
                        WaitForFinish dlg = this.m_dlgWaitForFinish;
                        this.m_dlgWaitForFinish = null;
                        dlg.Close();
                        this.Close();
                        MessageBox.Show(this, MELDARIA.LANVEMEX.Data.Properties.Resources.NW_MES_NODEVICE, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
                else
                {
                    // Units whose device IDs fail CheckDeviceID go to m_tscInvalid; any such unit
                    // closes the window and opens IP setting, and no connection is made.
                    this.m_tscTarget.CheckDeviceID(this.m_tscValid, this.m_tscInvalid);

                    if (this.m_tscInvalid.Count > 0)
                    {
                        // 有効デバイスに該当なし
                        if (this.m_dlgWaitForFinish != null) {
                            this.m_dlgWaitForFinish.Close();
                            this.m_dlgWaitForFinish = null;
                        }
                        this.Close();
                        ConnectingCommDlg.DoIPSetting(this, LANVEMEX.Command.LANVEMEXAppCommands.BulkRx);
                        return;
                    }

                    this.m_btnStart.IsEnabled = true;
                    // Starts one connection for each recorded answer, using its result ID and host
                    // address. The list is cleared afterwards so a later query can't connect the
                    // same unit twice.
                    foreach (var item in this.m_lstResultCfg) {
                        this.BeginConnect((UnitIDType)item.ResultID, item.HostAddress);
                    }
                    this.m_lstResultCfg.Clear();
                }
            }
        }

        /// <summary>
        /// Detaches the handlers before disconnecting, so this window gets no events from the
        /// closing manager.
        /// </summary>
        private void Abort(DataConnectManager dcMan)
        {
            this.RemoveHandler(dcMan);
            dcMan.ReleasePCConnection();
            dcMan.Disconnect(true);
        }

        private void Remove(DataConnectManager dcMan)
        {
            this.Abort(dcMan);
            this.DataConnectList.Remove(dcMan.UnitID);
        }

        /// <summary>
        /// Aborts every manager and then empties DataConnectList. Clearing after the loop avoids
        /// changing the dictionary while it is being enumerated.
        /// </summary>
        private void Abort()
        {
            foreach (var dcMan in this.DataConnectList.Values)
            {
                this.Abort(dcMan);
            }
            this.DataConnectList.Clear();
        }

        #endregion

        #region private field
        // IPConfigから取得したTOA製情報の一覧
        private List<TOAIPCFG> m_meldariaIPCFG = new List<TOAIPCFG>();
        private TCPIPSettingInfo m_tsiActive;

        /// <summary>
        /// m_tscTarget holds the candidates; m_tscValid and m_tscInvalid receive the result of the
        /// checks.
        /// </summary>
        private TCPIPSettingCollection m_tscTarget = new TCPIPSettingCollection();
        private TCPIPSettingCollection m_tscValid = new TCPIPSettingCollection();
        private TCPIPSettingCollection m_tscInvalid = new TCPIPSettingCollection();

        /// <summary>
        /// IDConfig queries still waiting for an answer; when this list becomes empty,
        /// ResultIDConfig continues.
        /// </summary>
        private List<IDConfig> m_lstQueryID = new List<IDConfig>();
        /// <summary>
        /// Answered queries waiting for BeginConnect.
        /// </summary>
        private List<IDConfig> m_lstResultCfg = new List<IDConfig>();

        /// <summary>
        /// Unit IDs whose connections haven't reported completion yet; NotifyCompleteEvent removes
        /// them one at a time.
        /// </summary>
        private List<UnitIDType> m_lstResultID = new List<UnitIDType>();
        private List<DataConnectManager> m_lstResultManager = new List<DataConnectManager>();

        /// <summary>
        /// The wait dialog currently shown, or null; every path that closes it sets this back to
        /// null.
        /// </summary>
        private WaitForFinish m_dlgWaitForFinish;
        #endregion
    }
}
