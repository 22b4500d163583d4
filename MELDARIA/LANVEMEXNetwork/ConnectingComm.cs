/*
 * Shows a window that checks each requested unit's connection and sorts the units into those that
 * can be used and those that can't. The constructor adds one row per unit and, for each unit with
 * a known address, starts an address query whose answer comes back through ResultIDConfig. A
 * successful answer creates a connection manager through the supplied factory. Complete events
 * mark the row with a status from its version, and close events replace the manager with a new
 * attempt. When the last pending unit finishes, a summary fills AvailableUnits and then either
 * closes the window or enables its buttons.
 */
namespace MELDARIA.LANVEMEXNetwork
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Documents;
    using MELDARIA.LANVEMEX.Command;
    using MELDARIA.LANVEMEX.Data;
    using MELDARIA.LANVEMEX.Manager;
    using MELDARIA.NetworkConfig;
    using MELDARIA.WPFHelper;

    /// <summary>
    /// ConnectingComm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ConnectingComm : Window
    {
        /// <summary>
        /// Rows shown in the list view, one per requested unit in request order; the summary reads
        /// every row's status from here.
        /// </summary>
        private ConnectingCommCollection m_cccTarget = new ConnectingCommCollection();
        /// <summary>
        /// Command passed on to the IP setting action when the user chooses to configure
        /// connections.
        /// </summary>
        private RoutedCommand m_cmdAfter;
        /// <summary>
        /// Units still waiting for an answer. The summary runs when this empties, and it is set to
        /// null once the window closes, which marks the window as finished for late callbacks.
        /// </summary>
        private List<UnitIDType> m_lstQueryID = new List<UnitIDType>();
        /// <summary>
        /// Maps each queried unit to its address, so an answer carrying only a host address can be
        /// traced back to its unit.
        /// </summary>
        private Dictionary<UnitIDType, IPAddress> m_dicPair = new Dictionary<UnitIDType, IPAddress>();

        /// <summary>
        /// Requires lstConnectUnit to be non-null. Units without a processor address still get a
        /// row but are never queried or waited on.
        /// </summary>
        public ConnectingComm(List<UnitIDType> lstConnectUnit, RoutedCommand cmdAfter,
            Func<UnitIDType, IPAddress, DataConnectManager> dlgCreateDataConnect)
        {
            try
            {
                InitializeComponent();

                this.AvailableUnits = new List<UnitIDType>();

                this.m_lvStatus.ItemsSource = this.m_cccTarget;

                IPAddress IP;
                foreach (UnitIDType item in lstConnectUnit)
                {
                    IP = DataStatic.GetProcessorIPAddress(item);

                    AddUnitNode(item, IP);

                    if (IP != null)
                    {
                        // Check해야 CPU 제어 프로그램에서 먼저 접속하면 오류남
                        this.m_dicPair[item] = IP;
                        this.m_lstQueryID.Add(item);
                        // The object is not kept; its result is delivered only through the
                        // ResultIDConfig callback.
                        new IDConfig(IP, this.ResultIDConfig);
                    }
                }

                // Both buttons stay disabled until the summary in dcMan_NotifyCompleteEvent
                // enables them.
                this.m_btnConfig.IsEnabled = false;
                this.m_btnSkip.IsEnabled = false;

                this.m_cmdAfter = cmdAfter;
                this.DlgCreateDataConnect = dlgCreateDataConnect;
                this.DataConnectList = new List<DataConnectManager>();

                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_CONFIRMCONNECTION;
                this.m_btnConfig.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_CONNECTCONFIG;
                this.m_btnSkip.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_SKIPCONFIRM;
                this.m_btnAbort.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_ABORT;

                this.m_gvhPCID.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_PCID;
                this.m_gvhStatus.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_STATUS;
                this.m_gvhIPAddress.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_IPADDRESS;
                this.m_gvhUnitID.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_UNITID;
                this.m_gvhVersion.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_VERSION;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // The error is logged and then rethrown, so the caller still sees a failed
                // construction.
                throw;
            }
        }

        /// <summary>
        /// Filled by the summary with the LocalID of every row whose status is OK.
        /// </summary>
        public List<UnitIDType> AvailableUnits
        {
            get;
            private set;
        }

        /// <summary>
        /// Managers currently hooked to this window's handlers; close events remove an entry and
        /// add its replacement.
        /// </summary>
        public List<DataConnectManager> DataConnectList
        {
            get;
            private set;
        }

        /// <summary>
        /// Factory that builds a connection manager for a unit and address; it is used both for
        /// first attempts and for retries.
        /// </summary>
        public Func<UnitIDType, IPAddress, DataConnectManager> DlgCreateDataConnect
        {
            get;
            private set;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Cancellation, the Config button (which closes without setting DialogResult), and
                // the newer version branch all close with a false result, so every open manager is
                // unhooked and disconnected. A true result leaves the managers connected.
                if (this.DialogResult == false)
                {
                    // 작업을 취소한 경우에는....
                    foreach (DataConnectManager dcMan in this.DataConnectList)
                    {
                        dcMan.NotifyCompleteEvent -= this.dcMan_NotifyCompleteEvent;
                        dcMan.NotifyCloseEvent -= this.dcMan_NotifyCloseEvent;
                        dcMan.Disconnect(true);
                    }
                }

                this.m_lstQueryID = null;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Posts the IP setting command to the current dispatcher instead of running it now. It
        /// therefore runs after the current handler returns, with the closed window's owner as its
        /// target.
        /// </summary>
        public static void DoIPSetting(Window window, RoutedCommand cmd)
        {
            // The owner is read before the call is queued, because the command targets the parent
            // rather than this window.
            Window parent = Window.GetWindow(window).Owner;
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal, 
                new Action<object, IInputElement>(LANVEMEXAppCommands.IPSetting.Execute), 
                cmd, 
                parent);
        }

        private void m_btnConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                // Close runs first, so Window_Closed has already disconnected the managers before
                // the IP setting command is queued.
                DoIPSetting(this, this.m_cmdAfter);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnSkip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Accepts the partial result: AvailableUnits keeps only the units that reached OK.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void ResultIDConfig(IDConfig idConfig, bool bSuccess)
        {
            try
            {
                // An answer that arrives after the window closed is dropped, so no manager is
                // created that Window_Closed can no longer disconnect.
                if (this.m_lstQueryID == null)
                {
                    return;
                }

                int nUnitID = -1;
                // Finds the unit whose stored address equals the answering host and takes the
                // first match. If nothing matches, nUnitID stays -1.
                foreach(KeyValuePair<UnitIDType, IPAddress> item in this.m_dicPair)
                {
                    if (item.Value.Equals(idConfig.HostAddress))
                    {
                        nUnitID = Convert.ToInt32(item.Key);
                        break;
                    }
                }

                // A successful answer only means the unit may be reachable. The row status changes
                // later, when the new manager raises its complete event.
                if (bSuccess)
                {
                    // 연결 가능한 가능성으로 판단함
                    DataConnectManager dcMan = this.DlgCreateDataConnect((UnitIDType)nUnitID, idConfig.HostAddress);
                    this.DataConnectList.Add(dcMan);
                    dcMan.NotifyCompleteEvent += dcMan_NotifyCompleteEvent;
                    dcMan.NotifyCloseEvent += dcMan_NotifyCloseEvent;
                    dcMan.BeginConnect();
                }
                else if(nUnitID != -1)
                {
                    // 연결시도 실패. Host가 인식
                    this.GetUnitNode((UnitIDType)nUnitID).Status = ConnectingCommStatus.NotFound;

                    // The unit has finished, so it leaves the pending list; if it was the last
                    // one, the completion summary runs as for a finished connection.
                    this.m_lstQueryID.Remove((UnitIDType)nUnitID);
                    this.dcMan_NotifyCompleteEvent(this, new NotifyDataConnectEventArgs(null));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Each reported close replaces the old manager with a new one for the same unit and
        /// address. The old one is unhooked first so it can no longer raise events into this
        /// window.
        /// </summary>
        private void dcMan_NotifyCloseEvent(object sender, NotifyDataConnectEventArgs e)
        {
            // 연결 실패에 따른 재연결 시도
            try
            {
                DataConnectManager dcMan = e.DataConnectState;

                if(dcMan != null)
                {
                    this.DataConnectList.Remove(dcMan);
                    dcMan.NotifyCompleteEvent -= this.dcMan_NotifyCompleteEvent;
                    dcMan.NotifyCloseEvent -= this.dcMan_NotifyCloseEvent;
                }
                
                DataConnectManager newDcMan = this.DlgCreateDataConnect(dcMan.UnitID, dcMan.IpaTarget);
                this.DataConnectList.Add(newDcMan);
                newDcMan.NotifyCompleteEvent += dcMan_NotifyCompleteEvent;
                newDcMan.NotifyCloseEvent += dcMan_NotifyCloseEvent;
                newDcMan.BeginConnect();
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

                // A null manager comes from a failed address query; in that case only the pending
                // count check below runs.
                if(dcMan != null)
                {
                    ConnectingCommInfo conInfo = this.GetUnitNode(dcMan.UnitID);
                    if(conInfo != null)
                    {
                        conInfo.Status = ConnectingCommStatus.OK;
                        conInfo.RemoteID = Convert.ToInt32(dcMan.UnitID);
                        conInfo.Version = dcMan.GetVertionNo(0);

                        // Versions are compared with the fixed value 0x02010000. Only an exact
                        // match keeps OK; a lower value becomes OlderVersion and a higher one
                        // becomes NewerVersion.
                        if(conInfo.Version < 0x02010000u)
                        {
                            // 버전이 낮음
                            conInfo.Status = ConnectingCommStatus.OlderVersion;
                        }
                        else if (conInfo.Version > 0x02010000u)
                        {
                            // 버전이 높음
                            conInfo.Status = ConnectingCommStatus.NewerVersion;
                        }
                    }

                    // Removes the unit from the pending list. The summary runs only when this list
                    // empties. Units without a stored address were never added to it, so they never
                    // hold it up. A unit whose address query failed was removed in ResultIDConfig,
                    // which passes no manager.
                    this.m_lstQueryID.Remove(dcMan.UnitID);
                }
                // Summary step. For example, with three rows where two are OK and one is NotFound,
                // AvailableUnits gets two entries and Config and Skip are both enabled. bSuccess
                // is false and no row is NewerVersion, so the window stays open for the user to
                // choose.
                if (this.m_lstQueryID.Count == 0)
                {
                    // 모든 처리 완료되었을 경우
                    bool bSuccess = true;
                    bool bConnectButOld = false;
                    foreach (ConnectingCommInfo item in this.m_cccTarget)
                    {
                        if (item.Status == ConnectingCommStatus.OK)
                        {
                            this.AvailableUnits.Add(item.LocalID);
                        }
                        else
                        {
                            // Any row that is not OK prevents the automatic close, but only a
                            // NewerVersion row sets bConnectButOld.
                            bSuccess = false;
                            if (item.Status == ConnectingCommStatus.NewerVersion)
                            {
                                bConnectButOld = true;
                            }
                        }
                    }

                    // 연결을 설정할 수 있도록, 창 재구성
                    this.m_btnConfig.IsEnabled = true;
                    // Skip is offered only when at least one unit is usable.
                    if (this.AvailableUnits.Count > 0)
                    {
                        this.m_btnSkip.IsEnabled = true;
                    }

                    // When every row is OK, the window closes with a true result and the managers
                    // stay connected.
                    if (bSuccess)
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                    else if (bConnectButOld)
                    {
                        // OldSoftware와 NewSoftware가 혼재할 수 있기 때문에 이렇게 분기시킴. 일단 수정 작업이 완료된 다음에는 다시 체크하도록..
                        this.DialogResult = false;
                        // The window closes before the message is shown, so the message is owned
                        // by this window's owner rather than by the closed window.
                        this.Close();

                        DetectNewerVersionMsg ver = new DetectNewerVersionMsg();
                        ver.Owner = this.Owner;
                        ver.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Adds a row to the bound collection. The address may be null for units that have none.
        /// </summary>
        private void AddUnitNode(UnitIDType nUnitID, IPAddress ipaTarget)
        {
            ConnectingCommInfo node = new ConnectingCommInfo(nUnitID, ipaTarget);
            this.m_cccTarget.Add(node);
        }

        /// <summary>
        /// Linear search by LocalID that returns the first match, or null when no row has that
        /// unit.
        /// </summary>
        private ConnectingCommInfo GetUnitNode(UnitIDType nUnitID)
        {
            foreach (ConnectingCommInfo item in this.m_cccTarget)
            {
                if (item.LocalID == nUnitID)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
