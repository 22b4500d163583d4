/*
 * Checks and opens connections to a set of units before the caller goes on, showing one status row
 * per unit. The constructor looks up each unit's address and, where one exists, starts an ID query
 * whose answer arrives in ResultIDConfig. A matching ID opens a DataConnectManager, and its
 * completion event records the firmware version check. m_lstQueryID holds the units still pending;
 * when it empties, the dialog either closes itself or enables its buttons. How the dialog closes
 * decides whether the open connections are torn down or left in DataConnectList for the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Net;
using System.Net.Sockets;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.NetworkConfig;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Command;
using MELDARIA.WPFHelper;
using MELDARIA.FirmUpdate;

namespace MELDARIA.LANVEMEXNetwork
{
    public partial class ConnectingCommDlg : Window
    {
        #region Constructor

        public ConnectingCommDlg(List<UnitIDType> lstConnectUnit, RoutedCommand cmdAfter, Func<UnitIDType, IPAddress, DataConnectManager> dlgCreateDataConnect)
        {
            try
            {
                InitializeComponent();
                AvailableUnits = new List<UnitIDType>();

                // The rows are bound before any are added, so each row added below appears in the
                // list as it is created.
                m_lvStatus.ItemsSource = m_cccTarget;
                IPAddress ipaSearch;
                foreach (UnitIDType unitID in lstConnectUnit)
                {
                    ipaSearch = DataStatic.GetProcessorIPAddress(unitID);
                    // Every unit gets a row, even one with no address. Only units with an address
                    // are queried and put in m_lstQueryID, so a unit without one never holds the
                    // dialog open.
                    AddUnitNode(unitID, ipaSearch);
                    if (ipaSearch != null)
                    {
                        m_dicPair[unitID] = ipaSearch;
                        m_lstQueryID.Add(unitID);                    
                        // The object is not kept; its result comes back only through the
                        // ResultIDConfig callback. The call passes 15000 as its last argument.
                        new IDConfig(ipaSearch, ResultIDConfig, 15000);
                    }
                }

                // Both buttons stay disabled until every queried unit has resolved, which is when
                // ResultIDConfig or dcMan_NotifyCompleteEvent empties m_lstQueryID.
                m_btnConfig.IsEnabled = false;
                m_btnSkip.IsEnabled = false;
                m_cmdAfter = cmdAfter;
                DlgCreateDataConnect = dlgCreateDataConnect;
                DataConnectList = new SortedList<UnitIDType, DataConnectManager>();

                Title = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_CONFIRMCONNECTION;
                m_btnConfig.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_CONNECTCONFIG;
                m_btnSkip.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_SKIPCONFIRM;
                m_btnAbort.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_ABORT;

                m_gvhPCID.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.SLOT_PCID;
                m_gvhStatus.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_STATUS;
                m_gvhIPAddress.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_IPADDRESS;
                m_gvhUnitID.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_UNITID;
                m_gvhVersion.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.NW_VERSION;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Local IDs of units whose connection completed with a version that passed the check; the
        /// Skip button is only enabled when this list is not empty.
        /// </summary>
        public List<UnitIDType> AvailableUnits {
            get;
            private set;
        }

        /// <summary>
        /// Open connections keyed by unit ID. When the dialog closes with DialogResult true, these
        /// stay connected for the caller to use.
        /// </summary>
        public SortedList<UnitIDType, DataConnectManager> DataConnectList {
            get;
            private set;
        }

        public Func<UnitIDType, IPAddress, DataConnectManager> DlgCreateDataConnect {
            get;
            private set;
        }

        #endregion Public Properties

        #region Event Handling

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Only an explicit false tears the connections down. A null DialogResult is not
                // equal to false, so it takes the else branch, which only detaches this dialog's
                // handlers.
                if (DialogResult == false)
                {
                    Abort();
                }
                else
                {
                    foreach (DataConnectManager item in DataConnectList.Values)
                        RemoveHandler(item);
                }
                // Any ID answer that arrives after this point sees null in ResultIDConfig and is
                // ignored.
                m_lstQueryID = null;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        public static void DoIPSetting(Window window, RoutedCommand cmd)
        {
            // BeginInvoke queues the IP setting command instead of running it now, so it runs
            // after the calling handler returns and this dialog has closed. cmd goes along as the
            // parameter and the dialog's owner is the target.
            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action<object, IInputElement>(LANVEMEXAppCommands.IPSetting.Execute), 
                cmd, GetWindow(window).Owner);
        }

        private void m_btnConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting false makes Window_Closed call Abort and drop every connection before
                // the IP setting command runs.
                DialogResult = false;
                Close();

                DoIPSetting(this, m_cmdAfter);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Any unit whose address did not answer is marked Offline so the caller skips it. Units
        /// whose ID differs or that have a version mismatch are left as they are.
        /// </summary>
        private void m_btnSkip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ConnectingCommInfo cciTemp;
                foreach (KeyValuePair<UnitIDType, IPAddress> item in m_dicPair)
                {
                    cciTemp = GetUnitNode(item.Key);
                    if (cciTemp.Status == ConnectingCommStatus.NotFound)
                    {
                        DataDynamic.GetDB(item.Key).SetConnectState(ConnectState.Offline);
                    }
                }

                // True makes Window_Closed keep the open connections in DataConnectList.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion Event Handling

        #region UI Event Handler

        private void AddHandler(DataConnectManager dcm)
        {
            dcm.NotifyCompleteEvent += new EventHandler<NotifyDataConnectEventArgs>(dcMan_NotifyCompleteEvent);
            dcm.NotifyCloseEvent += new EventHandler<NotifyDataConnectEventArgs>(dcMan_NotifyCloseEvent);
        }

        private void RemoveHandler(DataConnectManager dcm)
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            dcm.NotifyCompleteEvent -= new EventHandler<NotifyDataConnectEventArgs>(dcMan_NotifyCompleteEvent);
            dcm.NotifyCloseEvent -= new EventHandler<NotifyDataConnectEventArgs>(dcMan_NotifyCloseEvent);
        }

        private void BeginConnect(UnitIDType nUnitID, IPAddress ipaHost)
        {
            DataConnectManager dcMan = DlgCreateDataConnect(nUnitID, ipaHost);
            // SortedList.Add throws if the unit is already present, so the close handler removes a
            // unit's entry before it reconnects.
            DataConnectList.Add(nUnitID, dcMan);
            AddHandler(dcMan);
            dcMan.BeginConnect();
        }

        private void ResultIDConfig(IDConfig idConfig, bool bSuccess)
        {
            try
            {
                if (m_lstQueryID == null)
                    return;

                // 0 means no unit was found, so an entry keyed by unit 0 can never be matched
                // here. If two units share an address, the first one enumerated wins.
                UnitIDType nIDChange =  0;
                foreach (KeyValuePair<UnitIDType, IPAddress> item in m_dicPair)
                {
                    // == on IPAddress compares references, so this only matches when HostAddress
                    // is the instance that was stored in m_dicPair.
                    if (item.Value == idConfig.HostAddress)
                    {
                        nIDChange = item.Key;
                        break;
                    }
                }
                
                if (nIDChange != 0)
                {
                    if (bSuccess)
                    {
                        if ((int)nIDChange == idConfig.ResultID)
                        {
                            // The unit stays in m_lstQueryID here; it is removed when its
                            // connection completes in dcMan_NotifyCompleteEvent.
                            BeginConnect(nIDChange, idConfig.HostAddress);
                        }
                        else
                        {
                            ConnectingCommInfo cciInactive = GetUnitNode(nIDChange);
                            cciInactive.RemoteID = idConfig.ResultID;
                            // The unit answered with another ID. The row shows the ID it reported,
                            // and no connection is opened.
                            cciInactive.Status = ConnectingCommStatus.DiffID;

                            m_lstQueryID.Remove(nIDChange);
                            // This is the last pending unit. Config is offered, and Skip only if
                            // some other unit already connected with an accepted version.
                            if (m_lstQueryID.Count == 0)
                            {
                                m_btnConfig.IsEnabled = true;
                                if (AvailableUnits.Count > 0)
                                {
                                    m_btnSkip.IsEnabled = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ConnectingCommInfo cciUnknown = GetUnitNode(nIDChange);
                        // No answer, or a failed query, counts as not found; Skip later marks such
                        // units Offline.
                        cciUnknown.Status = ConnectingCommStatus.NotFound;

                        m_lstQueryID.Remove(nIDChange);
                        if (m_lstQueryID.Count == 0)
                        {
                            m_btnConfig.IsEnabled = true;
                            if (AvailableUnits.Count > 0)
                            {
                                m_btnSkip.IsEnabled = true;
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void dcMan_NotifyCloseEvent(object sender, NotifyDataConnectEventArgs e)
        {
            try
            {
                DataConnectManager dcMan = e.DataConnectState;
                if (dcMan != null)
                {
                    RemoveHandler(dcMan);
                    // The unit is dropped from the list before BeginConnect, which would otherwise
                    // throw on the duplicate key.
                    DataConnectList.Remove(dcMan.UnitID);
                }

                // The unit is reconnected to the same address each time its connection closes
                // while this dialog has the handler attached.
                BeginConnect(dcMan.UnitID,dcMan.IpaTarget);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs when a connection finishes. The unit is marked OK only when its LCP firmware
        /// version equals VersionOf2008SP exactly. An older version is marked
        /// OlderVersion, and a newer one is marked NewerVersion.
        /// </summary>
        private void dcMan_NotifyCompleteEvent(object sender, NotifyDataConnectEventArgs e)
        {
            try
            {
                DataConnectManager dcMan = e.DataConnectState;
                if (dcMan != null)
                {
                    ConnectingCommInfo cciOK = GetUnitNode(dcMan.UnitID);
                    if (cciOK != null)
                    {
                        cciOK.Status = ConnectingCommStatus.OK;
                        // RemoteID is set to the unit's own ID, since the connection was only
                        // opened after the IDs matched.
                        cciOK.RemoteID = Convert.ToInt32(dcMan.UnitID);
                        cciOK.Version = dcMan.GetVertionNo((int)FirmwareId.LCP);
                        
                        //Prior Version of SoftwareTool2008 detected
                        if (cciOK.Version < DataConst.VersionOf2008SP)
                        {
                            cciOK.Status = ConnectingCommStatus.OlderVersion;
                        }
                        //Version of SoftwareTool || Client
                        else if (cciOK .Version > DataConst.VersionOf2008SP)
                        {
                            cciOK.Status = ConnectingCommStatus.NewerVersion;
                        }

                        if (cciOK.Status == ConnectingCommStatus.OK)
                        {
                            // Units marked OlderVersion or NewerVersion are not added, so they
                            // never count toward enabling Skip.
                            AvailableUnits.Add(cciOK.LocalID);
                        }
                    }
                }

                m_lstQueryID.Remove(dcMan.UnitID);
                if (m_lstQueryID.Count == 0)
                {
                    bool bConnectOK = true;
                    bool bClientVerUp = false;
                    // Every row counts, including rows for units that had no address and were
                    // never queried.
                    foreach (ConnectingCommInfo item in m_cccTarget)
                    {
                        if (item.Status != ConnectingCommStatus.OK)
                        {
                            bConnectOK = false;

                            if (item.Status == ConnectingCommStatus.NewerVersion)
                            {
                                bClientVerUp = true;
                            }
                        }
                    }

                    if (bConnectOK)
                    {
                        // Every unit is OK, so the dialog closes by itself with the connections
                        // kept.
                        DialogResult = true;
                        Close();
                    }
                    else if (bClientVerUp)
                    {
                        DialogResult = false;
                        // Closing with false aborts all connections first. The notice is then
                        // shown modally, owned by this dialog's owner.
                        Close();

                        DetectNewerVersionMsg dnvMsg = new DetectNewerVersionMsg();
                        dnvMsg.Owner = Owner;
                        dnvMsg.ShowDialog();
                    }
                    else
                    {
                        // Some units failed or have an older version, so the user chooses between
                        // reconfiguring and skipping.
                        m_btnConfig.IsEnabled = true;
                        if (AvailableUnits.Count > 0)
                        {
                            m_btnSkip.IsEnabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion UI Event Handler

        #region Mediation with List Node

        private void AddUnitNode(UnitIDType nUnitID, IPAddress ipaTarget)
        {
            ConnectingCommInfo  ccing = new ConnectingCommInfo(nUnitID, ipaTarget);
            m_cccTarget.Add(ccing);
        }

        /// <summary>
        /// Linear search returning the first row with this local ID, or null if there is none.
        /// </summary>
        private ConnectingCommInfo GetUnitNode(UnitIDType nUnitID)
        {
            foreach (ConnectingCommInfo item in m_cccTarget)
            {
                if (item.LocalID == nUnitID)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion Mediation with List Node

        #region Local Private Method

        private void Abort()
        {
            // Handlers are detached before disconnecting, presumably so that close notifications
            // raised during Disconnect do not trigger the reconnect in dcMan_NotifyCloseEvent.
            foreach (DataConnectManager item in DataConnectList.Values)
            {
                RemoveHandler(item);
                item.ReleasePCConnection();
                item.Disconnect(true);
            }
            DataConnectList.Clear();
        }
        #endregion Local Private Method

        #region Private Members

        /// <summary>
        /// Status rows bound to m_lvStatus, one per unit in the order given to the constructor.
        /// </summary>
        private ConnectingCommCollection m_cccTarget = new ConnectingCommCollection();
        /// <summary>
        /// Units still waiting for an ID answer or a connection result; set to null once the window
        /// closes.
        /// </summary>
        private List<UnitIDType> m_lstQueryID = new List<UnitIDType>();
        /// <summary>
        /// Address of each unit that was queried; units without an address are absent.
        /// </summary>
        private Dictionary<UnitIDType, IPAddress> m_dicPair = new Dictionary<UnitIDType, IPAddress>();
        private RoutedCommand m_cmdAfter ;

        #endregion Private Members
    }
}
