/*
 * Holds each unit's runtime status in database tables and in status objects built over them: one
 * DataDynamic per unit, plus a NONE instance that creates the console send and query flag tables.
 * Incoming device data enters through the ApplyStatusData methods and ParseChangedEditData.
 * Outgoing frames are built by CreateSendData and CreateQueryEditData, which read the flagged
 * element IDs and then clear those flags. The constructor registers the tables, Initialize creates
 * flag rows and status objects, and Delete tears them down, so most status getters return null
 * outside that window. Flag-row updates, connection changes and debounced monitor selections are
 * raised as events, many of them static.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Data.SQLite;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace MELDARIA.LANVEMEX.Data
{
    using MELDARIA.WPFHelper;

    public class DataDynamic : DataBase
    {
        /// <summary>
        /// Raised only through NotifyFBSControlUpdated, which other code calls to relay a row
        /// update.
        /// </summary>
        public event EventHandler<RowUpdatedEventArgs> FBSControlUpdated;
        /// <summary>
        /// Per-unit events fed by the RowUpdated forwarding hooked in the constructor through the
        /// flag tables' adapter notifications.
        /// </summary>
        public event EventHandler<RowUpdatedEventArgs> SendFlagUpdated;
        public event EventHandler<RowUpdatedEventArgs> QueryFlagUpdated;
        /// <summary>
        /// Static because the console flag tables are static, so one subscriber sees flag updates
        /// for every console.
        /// </summary>
        public static event EventHandler<RowUpdatedEventArgs> ConsoleSendFlagUpdated;
        public static event EventHandler<RowUpdatedEventArgs> ConsoleQueryFlagUpdated;
        public static event EventHandler ClearAllMonitor;
        /// <summary>
        /// Raised by SetConnectState on every call while the state object exists, even when the
        /// state did not change.
        /// </summary>
        public static event EventHandler<NotifyUnitConnectStatusEventArgs> ConnectStateChanged;
        public static event EventHandler<NotifyConsoleConnectStatusEventArgs> ConsoleConnectStateChanged;
        /// <summary>
        /// Raised only when a cached between-unit connection state actually changes; see
        /// DataDynamic_NotifyUnitConnectionStatusEvent.
        /// </summary>
        public static event EventHandler<NotifyUnitConnectionStatusEventArgs> NotifyUnitConnectionStatusEvent;
        /// <summary>
        /// Raised on the UI dispatcher by SelMoniChangeTimer once a selection has gone 500 ms
        /// without being replaced.
        /// </summary>
        public static event EventHandler<NotifyMonitorSelectChangedEventArgs> MonitorSelectChanged;
        public static event EventHandler FaderLayerChanged;
        public static event EventHandler SendMuteAll;
        public static event EventHandler SendEditStatus;

        /// <summary>
        /// Each member's ToString() is the key its table is registered under in m_dicDBParam and
        /// the table name handed to the flag tables, so renaming a member changes its table key.
        /// </summary>
        public enum TableName
        {
            DBStatusLevel,
            DBStatusCompRD,
            DBStatusGate,
            DBVcaFader,
            DBFBSControl,
            DBProcessorVersion,
            DBConsoleVersion,
            DBSlotConfig,
            DBSlotStatus,
            DBStatusModuleSync,
            DBStatusUnit,
            DBStatusMonitorSelectStatus,
            DBStatusMonitorSelectRequest,

            DBStatusConsoleChEnabled,
            DBStatusConsoleFader,
            DBStatusConsoleChOn,
            DBStatusConsoleMonitor,
            DBStatusConsoleFuncKey,
            DBStatusConsoleLock,
            DBStatusConsoleFaderLayer,
            DBStatusUnitConnection,
        }

        /// <summary>
        /// Feeds the constructor's InitTable calls with a table class and its name, in creation
        /// order. DBSlotConfig and DBSlotStatus both use the DBSlotStatus class, so SetSlotStatus
        /// can fill both with rows of the same three-byte layout.
        /// </summary>
        private static IEnumerable<KeyValuePair<Type, string>> TableTypeEnumeration()
        {
            yield return new KeyValuePair<Type, string>(typeof(DBStatusLevel), TableName.DBStatusLevel.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusCompRD), TableName.DBStatusCompRD.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusGate), TableName.DBStatusGate.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBVcaFader), TableName.DBVcaFader.ToString());

            yield return new KeyValuePair<Type, string>(typeof(DBFBSControl), TableName.DBFBSControl.ToString());

            yield return new KeyValuePair<Type, string>(typeof(DBProcessorVersion), TableName.DBProcessorVersion.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBConsoleVersion), TableName.DBConsoleVersion.ToString());

            yield return new KeyValuePair<Type, string>(typeof(DBSlotStatus), TableName.DBSlotConfig.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBSlotStatus), TableName.DBSlotStatus.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusModuleSync), TableName.DBStatusModuleSync.ToString());

            yield return new KeyValuePair<Type, string>(typeof(DBStatusUnit), TableName.DBStatusUnit.ToString());

            yield return new KeyValuePair<Type, string>(typeof(DBStatusMonitorSelectStatus), TableName.DBStatusMonitorSelectStatus.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusMonitorSelectRequest), TableName.DBStatusMonitorSelectRequest.ToString());

            yield return new KeyValuePair<Type, string>(typeof(DBStatusUnitConnection), TableName.DBStatusUnitConnection.ToString());

            yield return new KeyValuePair<Type, string>(typeof(DBStatusConsoleChEnabled), TableName.DBStatusConsoleChEnabled.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusConsoleFader), TableName.DBStatusConsoleFader.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusConsoleChOn), TableName.DBStatusConsoleChOn.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusConsoleMonitor), TableName.DBStatusConsoleMonitor.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusConsoleFuncKey), TableName.DBStatusConsoleFuncKey.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusConsoleLock), TableName.DBStatusConsoleLock.ToString());
            yield return new KeyValuePair<Type, string>(typeof(DBStatusConsoleFaderLayer), TableName.DBStatusConsoleFaderLayer.ToString());
        }
        /// <summary>
        /// static member(s)
        /// </summary>
        private static Dictionary<UnitIDType, DataDynamic> m_dicDB = new Dictionary<UnitIDType, DataDynamic>();
        // block member(s)
        private LevelStatusObjCollection m_lstLevelStatusObj;
        private CompRDStatusObjCollection m_lstCompRDStatusObj;
        private GateStatusObjCollection m_lstGateStatusObj;
        private VCAFaderStatusObjCollection m_lstVCAFaderStatusObj;
        // module status
        private ModuleStatusObjCollection m_lstModuleStatusObj;
        // monitor select status
        private MonitorSelectStatusObjCollection m_lstMonitorSelectStatusObj;

        /// <summary>
        /// Created by Initialize and set to null by Delete; GetConnectState and
        /// GetBetweenConnectStateObj treat null here as not initialized.
        /// </summary>
        private UnitStatusObj m_objUnitStatus;
        private UnitConnectStateObj m_objUnitConnectState;
        private UnitConnectionStatusObj m_objUnitConnectionStatus;
        /// <summary>
        /// Filled lazily by GetBetweenConnectStateObj, one entry per connection target. Delete
        /// leaves it in place, so cached states carry over into the next Initialize.
        /// </summary>
        private Dictionary<UnitConnectionTarget, BetweenConnectStateObj> m_dicBetweenConnectStateObj;

        /// <summary>
        /// Per-unit flag tables, created only for real units; on the NONE instance both stay null.
        /// </summary>
        private DBSendFlag m_dbSendFlag;
        private DBQueryFlag m_dbQueryFlag;
        /// <summary>
        /// Keyed only by this instance's own UnitID, so it holds at most one entry; Initialize
        /// creates it.
        /// </summary>
        private Dictionary<UnitIDType, bool> m_dicDisableMonSelChange;
        /// <summary>
        /// Each instance has its own debounce timer, so selections routed through different units
        /// do not cancel each other.
        /// </summary>
        private SelMoniChangeTimer m_SelMoniChangeTimer = new SelMoniChangeTimer();
        // console
        private static DBConsoleSendFlag m_dbConsoleSendFlag;
        /// <summary>
        /// Static, but assigned by the NONE instance's constructor; every console flag method,
        /// static or not, goes through these two tables.
        /// </summary>
        private static DBConsoleQueryFlag m_dbConsoleQueryFlag;
        /// <summary>
        /// Console dictionaries keyed by console ID. Entries are added by Initialize(ConsoleIDType)
        /// and removed by Delete(ConsoleIDType); the getters give null or a default for a console
        /// that is not present.
        /// </summary>
        private static Dictionary<ConsoleIDType, ConsoleStatusObj> m_dicConsoleStatusObj;
        private static Dictionary<ConsoleIDType, ConsoleFuncSwStatusObjCollection> m_dicConsoleFuncSwStatusObj;
        private static Dictionary<ConsoleIDType, ConsoleFaderStatusObjCollection> m_dicConsoleFaderStatusObj;
        private static Dictionary<ConsoleIDType, ConsoleConnectStateObj> m_dicConsoleConnectStateObj;
        /// <summary>
        /// Pre-filled for every monitor ID in the static constructor, so EnableMonitorClearBtn can
        /// index it without a ContainsKey check.
        /// </summary>
        private static Dictionary<MonitorIDType, MonitorClearBtnStateObj> m_dicMonitorClearBtnStateObj;
        private static MonitorIDType m_nMonitorID = MonitorIDType.ID1;
        private static AllMuteStatusObj m_objAllMuteStatus;
        /// <summary>
        /// After startup, SetMuteAll(bool, bool) is the only writer of this flag.
        /// </summary>
        private static bool m_bMutingAll = false;
        /// <summary>
        /// Builds every instance before other code can reach the class. Each instance constructor
        /// runs inside this one, so an exception rethrown by any of them surfaces as a
        /// TypeInitializationException and leaves DataDynamic unusable for the rest of the process.
        /// </summary>
        static DataDynamic()
        {
            // DataDynamic 등록
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                // One instance per enumerated unit; NONE is added after this loop, so its
                // constructor, which creates the console flag tables, runs last.
                m_dicDB[nUnitID] = new DataDynamic(nUnitID);
            }
            // for none unit
            m_dicDB[UnitIDType.NONE] = new DataDynamic(UnitIDType.NONE);
            m_objAllMuteStatus = new AllMuteStatusObj();
            m_bMutingAll = false;

            // console station 추가
            m_dicConsoleStatusObj = new Dictionary<ConsoleIDType, ConsoleStatusObj>();
            // These dictionaries are created only after every instance has been built. Instance
            // constructors therefore must not touch them; Initialize(ConsoleIDType) and the static
            // getters rely on them being non-null.
            m_dicConsoleFuncSwStatusObj = new Dictionary<ConsoleIDType, ConsoleFuncSwStatusObjCollection>();
            m_dicConsoleFaderStatusObj = new Dictionary<ConsoleIDType, ConsoleFaderStatusObjCollection>();
            m_dicConsoleConnectStateObj = new Dictionary<ConsoleIDType, ConsoleConnectStateObj>();
            m_dicMonitorClearBtnStateObj = new Dictionary<MonitorIDType, MonitorClearBtnStateObj>();
            foreach (MonitorIDType nMonitorID in DataConst.MonitorIDEnumeration())
            {
                m_dicMonitorClearBtnStateObj[nMonitorID] = new MonitorClearBtnStateObj(nMonitorID);
            }
        }

        /// <summary>
        /// Read by SelMoniChangeTimer to suppress MonitorSelectChanged for this unit. Initialize
        /// must run first: before that the dictionary is null and the setter throws
        /// NullReferenceException.
        /// </summary>
        public bool IsDisabledMonSelChange
        {
            get
            {
                // A unit that never stored a value counts as not disabled.
                bool bDisabled;
                return m_dicDisableMonSelChange != null && m_dicDisableMonSelChange.TryGetValue(UnitID, out bDisabled) && bDisabled;
            }
            set
            {
                m_dicDisableMonSelChange[UnitID] = value;
            }
        }

        /// <summary>
        /// Registers every table from TableTypeEnumeration, then initializes those that implement
        /// IPermanent. The second loop needs all tables to be in m_dicDBParam first. Only the flag
        /// tables differ between a real unit and NONE.
        /// </summary>
        private DataDynamic(UnitIDType nUnitID)
            : base(nUnitID, null)
        {
            try
            {
                // A real unit gets its own send and query flag tables. The NONE instance instead
                // creates the static console flag tables shared by all instances.
                if (nUnitID != UnitIDType.NONE)
                {
                    // setting SendFlag update event -> GetSendEID()
                    m_dbSendFlag = new DBSendFlag(Connection, "DBSendFlag", nUnitID);
                    // The flag table reports each data adapter it creates or releases. The handler
                    // attaches or detaches the RowUpdated forwarding, so flag-row writes reach
                    // SendFlagUpdated.
                    m_dbSendFlag.NotifyDataAdapterEvent += new EventHandler<NotifyDataAdapterEventArgs>(m_dbSendFlag_NotifyDataAdapterEvent);
                    // setting QueryFlag update event -> GetQueryEID()
                    m_dbQueryFlag = new DBQueryFlag(Connection, "DBQueryFlag", nUnitID);
                    m_dbQueryFlag.NotifyDataAdapterEvent += new EventHandler<NotifyDataAdapterEventArgs>(m_dbQueryFlag_NotifyDataAdapterEvent);
                }
                else
                {
                    // setting console SendFlag update event -> GetSendEID()
                    m_dbConsoleSendFlag = new DBConsoleSendFlag(Connection, "DBConsoleSendFlag", nUnitID);
                    m_dbConsoleSendFlag.NotifyDataAdapterEvent += m_dbConsoleSendFlag_NotifyDataAdapterEvent;
                    // setting console QueryFlag update event -> GetQueryEID()
                    m_dbConsoleQueryFlag = new DBConsoleQueryFlag(Connection, "DBConsoleQueryFlag", nUnitID);
                    m_dbConsoleQueryFlag.NotifyDataAdapterEvent += m_dbConsoleQueryFlag_NotifyDataAdapterEvent;
                }

                // Database Table 생성. m_dicDBParam<>에 Table 관리 객체 등록
                foreach (var kvp in TableTypeEnumeration())
                {
                    InitTable(kvp.Key, kvp.Value, nUnitID);
                }
                // IPermanent 객체 초기화
                IPermanent iPermanent;
                foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
                {
                    iPermanent = kvp.Value as IPermanent;
                    if (iPermanent != null)
                    {
                        iPermanent.Initialize();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                throw ex;
            }
        }

        /// <summary>
        /// Without user level there is no logon and every setting is open, so the program starts
        /// at the administrator's level; UserLogon sets it when user level is on.
        /// </summary>
        public static ProtectionLevel UserLogonLevel
        {
            get;
            set;
        } = ProtectionLevel.High;

        public static bool IsMutingAll
        {
            get
            {
                return m_bMutingAll;
            }
        }

        public static bool IsInEditing
        {
            get;
            private set;
        }

        /// <summary>
        /// Indexes m_dicDBParam directly, so a missing table throws KeyNotFoundException instead of
        /// returning null; the as cast gives null only if the registered object is of another type.
        /// </summary>
        public DBStatusMonitorSelectStatus DBStatusMonitorSelectStatus
        {
            get
            {
                return m_dicDBParam[TableName.DBStatusMonitorSelectStatus.ToString()] as DBStatusMonitorSelectStatus;
            }
        }

        public DBStatusMonitorSelectRequest DBStatusMonitorSelectRequest
        {
            get
            {
                return m_dicDBParam[TableName.DBStatusMonitorSelectRequest.ToString()] as DBStatusMonitorSelectRequest;
            }
        }


        //     상태정보 관련 이벤트 핸들러
        private void adptSendFlag_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            // Exceptions thrown by subscribers are logged and swallowed, so they do not propagate
            // back into the adapter's update.
            try
            {
                if (SendFlagUpdated != null)
                {
                    SendFlagUpdated(sender, e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Same forwarding for query-flag rows, raising the per-unit QueryFlagUpdated.
        /// </summary>
        private void adptQueryFlag_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                if (QueryFlagUpdated != null)
                {
                    QueryFlagUpdated(sender, e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Hooked only on the NONE instance, whose constructor wires the console flag tables. It
        /// raises a static event, so listeners need no instance.
        /// </summary>
        private void adptConsoleSendFlag_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                if (ConsoleSendFlagUpdated != null)
                {
                    ConsoleSendFlagUpdated(sender, e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void adptConsoleQueryFlag_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                if (ConsoleQueryFlagUpdated != null)
                {
                    ConsoleQueryFlagUpdated(sender, e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        #region m_dbTable event handler.

        /// <summary>
        /// Removal works with a freshly built delegate because delegates compare equal by target
        /// and method, so the handler added at creation is the one removed.
        /// </summary>
        private void m_dbSendFlag_NotifyDataAdapterEvent(
            object sender, NotifyDataAdapterEventArgs e)
        {
            // sendflag update event handler 등록/해제
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated +=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptSendFlag_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptSendFlag_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_dbQueryFlag_NotifyDataAdapterEvent(
            object sender, NotifyDataAdapterEventArgs e)
        {
            // queryflag update event handler 등록/해제
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated +=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptQueryFlag_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptQueryFlag_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Same attach and detach pattern as the unit flag handlers, applied to the console query
        /// table's adapters.
        /// </summary>
        private void m_dbConsoleQueryFlag_NotifyDataAdapterEvent(
            object sender, NotifyDataAdapterEventArgs e)
        {
            // queryflag update event handler 등록/해제
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated +=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptConsoleQueryFlag_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptConsoleQueryFlag_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Same pattern for the console send table, forwarding into ConsoleSendFlagUpdated.
        /// </summary>
        private void m_dbConsoleSendFlag_NotifyDataAdapterEvent(
            object sender, NotifyDataAdapterEventArgs e)
        {
            // sendflag update event handler 등록/해제
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated +=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptConsoleSendFlag_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -=
                        new EventHandler<RowUpdatedEventArgs>(
                        adptConsoleSendFlag_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region console event handler

        /// <summary>
        /// Hooked to each ConsoleStatusObj.DataChanged in Initialize(ConsoleIDType). Every
        /// DataChanged from that object is relayed as the static FaderLayerChanged, with the status
        /// object as sender.
        /// </summary>
        private void ConsoleStatus_FaderLayerChanged(object sender, EventArgs e)
        {
            try
            {
                if (FaderLayerChanged != null)
                {
                    FaderLayerChanged(sender, e);
                }
            }
            catch (Exception ex)
            { 
                LoggingHelper.ErrorLog(ex); 
            }
        }
        #endregion Console event handler

        private void DataDynamic_NotifyUnitConnectionStatusEvent(object sender, NotifyUnitConnectionStatusEventArgs e)
        {
            try
            {
                // For a target seen for the first time, this call creates the cached object from
                // UnitConnectionStatusObj.GetStatus, so the comparison may already match and no
                // event is raised. The event fires only on a real change. Nothing happens when no
                // cached object can be made.
                BetweenConnectStateObj stateObj = GetBetweenConnectStateObj(e.ConnectTarget);
                if (stateObj != null && stateObj.ConnectState != e.ConnectState)
                {
                    stateObj.ConnectState = e.ConnectState;

                    // 아래는 진짜로 Database에서 받은 정보를 외부로 Notify하는 코드
                    if (NotifyUnitConnectionStatusEvent != null)
                        NotifyUnitConnectionStatusEvent(this, new NotifyUnitConnectionStatusEventArgs(e.UnitID, e.ConnectTarget, e.ConnectState)); ;
                }
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        // static method(s)
        public static DataDynamic GetDB(UnitIDType nUnitID)
        {
            // Returns null for any unit ID that is neither in DataConst.UnitIDEnumeration nor
            // NONE; SelMoniChangeTimer checks for this.
            if (m_dicDB.ContainsKey(nUnitID) == false) return null;
            return m_dicDB[nUnitID];
        }

        #region initialize setting,delete

        /// <summary>
        /// 최초 FrameTask 실행시점에 1회 호출된다.
        /// DataBase.m_lstMonitoringClass에 감시 대상인 DBTable(s)을 등록한다.
        /// </summary>
        public void Initialize()
        {
            // IRequireInitialize 설정
            IRequireInitialize iDemandInit;
            // Meant for real units: on the NONE instance m_dbSendFlag is null, so reaching a table
            // that implements IDynamicStatus would throw NullReferenceException. Order is table
            // hooks, then flag rows, then status objects.
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                iDemandInit = kvp.Value as IRequireInitialize;
                if (iDemandInit != null)
                {
                    iDemandInit.Initialize();
                }
            }
            // SendFlag, QueryFlag
            IDynamicStatus iDynamicStatus;
            // Each IDynamicStatus table gets rows in both flag tables under its registry key, the
            // same name later passed to GetSendEID and SetSendFlag.
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                iDynamicStatus = kvp.Value as IDynamicStatus;
                if (iDynamicStatus != null)
                {
                    // SendFlag, QueryFlag Database 설정
                    m_dbSendFlag.Create(kvp.Key);
                    m_dbQueryFlag.Create(kvp.Key);
                }
            }

            // 상태 객체 설정
            m_lstLevelStatusObj = new LevelStatusObjCollection(UnitID, this);
            m_lstCompRDStatusObj = new CompRDStatusObjCollection(UnitID, this);
            m_lstGateStatusObj = new GateStatusObjCollection(UnitID, this);
            m_lstVCAFaderStatusObj = new VCAFaderStatusObjCollection(UnitID, this);
            m_lstModuleStatusObj = new ModuleStatusObjCollection(UnitID, this);
            m_lstMonitorSelectStatusObj = new MonitorSelectStatusObjCollection(UnitID, this);
            // Recreated empty on each Initialize; IsDisabledMonSelChange reads false until it is set.
            m_dicDisableMonSelChange = new Dictionary<UnitIDType,bool>();

            m_objUnitStatus = new UnitStatusObj(UnitID);
            m_objUnitConnectState = new UnitConnectStateObj(UnitID);
            m_objUnitConnectionStatus = new UnitConnectionStatusObj(UnitID);
            // Delete is where this object is detached and unhooked; calling Initialize twice
            // without Delete in between leaves the earlier object still subscribed.
            m_objUnitConnectionStatus.NotifyUnitConnectionStatusEvent += new EventHandler<NotifyUnitConnectionStatusEventArgs>(DataDynamic_NotifyUnitConnectionStatusEvent);
        }

        /// <summary>
        /// note: exist UI thread ONLY
        /// </summary>
        public void Initialize(ConsoleIDType nConsoleID)
        {
            // IRequireConsoleInitialize 설정
            IRequireConsoleInitialize iDemandInit;
            // Per-console counterpart of Initialize(): hooks first, then console flag rows keyed
            // by console ID and table name, then status objects. The flag tables and status
            // dictionaries are static, so any instance writes the same shared entries; only the
            // DataChanged handler is bound to the instance used.
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                iDemandInit = kvp.Value as IRequireConsoleInitialize;
                if (iDemandInit != null)
                {
                    iDemandInit.Initialize(nConsoleID);
                }
            }
            IConsoleDynamicStatus iDynamicStatus;
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                iDynamicStatus = kvp.Value as IConsoleDynamicStatus;
                if (iDynamicStatus != null)
                {
                    // SendFlag, QueryFlag Database 설정
                    m_dbConsoleSendFlag.Create(nConsoleID, kvp.Key);
                    m_dbConsoleQueryFlag.Create(nConsoleID, kvp.Key);
                }
            }

            // 상태 객체 설정
            m_dicConsoleStatusObj[nConsoleID] = new ConsoleStatusObj(nConsoleID);
            m_dicConsoleFuncSwStatusObj[nConsoleID] = new ConsoleFuncSwStatusObjCollection(nConsoleID, this);
            m_dicConsoleFaderStatusObj[nConsoleID] = new ConsoleFaderStatusObjCollection(nConsoleID, this);
            m_dicConsoleConnectStateObj[nConsoleID] = new ConsoleConnectStateObj(nConsoleID);

            m_dicConsoleStatusObj[nConsoleID].DataChanged += new EventHandler(ConsoleStatus_FaderLayerChanged);
        }

        /// <summary>
        /// Lets every table that implements IRequireChannelInfoChanged react to a channel change;
        /// tables without the interface are skipped.
        /// </summary>
        public void ChannelInfoChanged()
        {
            // IRequireChannelInfoChanged 
            IRequireChannelInfoChanged iChannelInfoChanged;
            foreach (DBTableBase tableBase in m_dicDBParam.Values)
            {
                iChannelInfoChanged = tableBase as IRequireChannelInfoChanged;
                if (iChannelInfoChanged != null)
                {
                    iChannelInfoChanged.ChannelInfoChanged();
                }
            }
        }

        public override void Delete()
        {
            IRequireInitialize iDemandInit;
            // Deletes every IRequireInitialize table except the level table. The comparison uses
            // the class name, which matches the registry key because both are spelled
            // DBStatusLevel.
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                iDemandInit = kvp.Value as IRequireInitialize;
                if (iDemandInit != null
                    && !kvp.Key.Equals(typeof(DBStatusLevel).Name))
                {
                    kvp.Value.Delete();
                }
            }

            // SendFlag, QueryFlag Database 설정
            m_dbSendFlag.Delete();
            m_dbQueryFlag.Delete();

            // 상태 객체 설정
            m_lstLevelStatusObj = null;
            if (m_lstLevelStatusObj != null)
            {
                m_lstLevelStatusObj = null;
            }
            if (m_lstCompRDStatusObj != null)
            {
                m_lstCompRDStatusObj = null;
            }
            if (m_lstGateStatusObj != null)
            {
                m_lstGateStatusObj = null;
            }
            // Collections and objects that offer Detach are detached before being dropped; the
            // others are only set to null.
            if (m_lstVCAFaderStatusObj != null)
            {
                m_lstVCAFaderStatusObj.Detach();
                m_lstVCAFaderStatusObj = null;
            }
            if (m_lstModuleStatusObj != null)
            {
                m_lstModuleStatusObj.Detach();
                m_lstModuleStatusObj = null;
            }
            if (m_lstMonitorSelectStatusObj != null)
            {
                m_lstMonitorSelectStatusObj.Detach();
                m_lstMonitorSelectStatusObj = null;
            }

            if (m_objUnitStatus != null)
            {
                m_objUnitStatus.Detach();
                m_objUnitStatus = null;
            }
            if (m_objUnitConnectState != null)
            {
                m_objUnitConnectState = null;
            }
            // Detached and unhooked from DataDynamic_NotifyUnitConnectionStatusEvent so this
            // instance's handler is no longer attached to it.
            if (m_objUnitConnectionStatus != null)
            {
                m_objUnitConnectionStatus.Detach();
                m_objUnitConnectionStatus.NotifyUnitConnectionStatusEvent -= new EventHandler<NotifyUnitConnectionStatusEventArgs>(DataDynamic_NotifyUnitConnectionStatusEvent);
                m_objUnitConnectionStatus = null;
            }
        }

        public override void Delete(ConsoleIDType nConsoleID)
        {
            // Does nothing on a unit instance; console tables, flag rows and status entries are
            // removed only through the NONE instance.
            if (UnitID == UnitIDType.NONE)
            {
                // IRequireConsoleInitialize 
                IRequireConsoleInitialize iDemandInit;
                foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
                {
                    iDemandInit = kvp.Value as IRequireConsoleInitialize;
                    if (iDemandInit != null)
                    {
                        kvp.Value.Delete(nConsoleID);
                    }
                }

                // SendFlag, QueryFlag Database 삭제
                m_dbConsoleSendFlag.Delete(nConsoleID);
                m_dbConsoleQueryFlag.Delete(nConsoleID);

                // 상태 객체 설정
                //DBTableBase 쪽에서 Delete(nConsoleID)로 실행 됨
                if (m_dicConsoleStatusObj.ContainsKey(nConsoleID))
                {
                    // Detach and unhook before Remove, because after removal the object can no
                    // longer be reached to release its handler.
                    m_dicConsoleStatusObj[nConsoleID].Detach();
                    m_dicConsoleStatusObj[nConsoleID].DataChanged -= new EventHandler(ConsoleStatus_FaderLayerChanged);
                    m_dicConsoleStatusObj.Remove(nConsoleID);
                }
                if (m_dicConsoleFaderStatusObj.ContainsKey(nConsoleID))
                {
                    m_dicConsoleFaderStatusObj[nConsoleID].Detach();
                    m_dicConsoleFaderStatusObj.Remove(nConsoleID);
                }
                if (m_dicConsoleFuncSwStatusObj.ContainsKey(nConsoleID))
                {
                    m_dicConsoleFuncSwStatusObj[nConsoleID].Detach();
                    m_dicConsoleFuncSwStatusObj.Remove(nConsoleID);
                }
                if (m_dicConsoleConnectStateObj.ContainsKey(nConsoleID))
                {
                    m_dicConsoleConnectStateObj.Remove(nConsoleID);
                }
            }
        }

        #endregion initialize setting,delete


        #region apply status data
        /// <summary>
        /// Thread task로 DB에 등록한다
        /// 데이터 출처는 Gateway_N
        /// </summary>
        /// <param name="lstData">Gateway에서 받은 데이터</param>
        public void ApplyStatusDataAsync(List<byte[]> lstData, TableName name)
        {
            // Runs on the caller's thread. An unknown table name or a table that is not a
            // DBStatusBase is ignored, and exceptions are logged and swallowed, so the caller
            // cannot tell whether the data was stored.
            try
            {
                string sTableName = name.ToString();
                if (m_dicDBParam.ContainsKey(sTableName))
                {
                    DBStatusBase dBase = m_dicDBParam[sTableName] as DBStatusBase;
                    if (dBase != null)
                    {
                        // DB에 Gateway status data 등록
                        dBase.ApplyStatusData(lstData);
                    }
                }
            }
            catch(Exception ex)
            { LoggingHelper.ErrorLog(ex); }
        }

        public void ApplyStatusData(byte[] aryData, ConsoleIDType nConsoleID, TableName name)
        {
            // Console counterpart without a try block, so exceptions from the table reach the
            // caller.
            string sTableName = name.ToString();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBConsoleStatusBase dBase = m_dicDBParam[sTableName] as DBConsoleStatusBase;
                if (dBase != null)
                {
                    // DB에 Gateway status data 등록
                    dBase.ApplyStatusData(aryData, nConsoleID);
                }
            }
        }

        /// <summary>
        /// The unit's firmware, DSP and boot versions as the unit reported them, for the firmware
        /// version window.
        /// </summary>
        public void SetProcessorVersion(uint[] aryVersionNo)
        {
            string sTableName = TableName.DBProcessorVersion.ToString();
            // The version goes into the first RID the table returns; the table must already hold a
            // row, or aryRID[0] throws.
            int[] aryRID = GetInt32Value(sTableName, "RID", null);
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["ENABLED"] = 1;
            // aryVersionNo needs at least three entries: firmware, DSP and boot, in that order.
            // The uint-to-int cast keeps the bits, so in an unchecked context 0xFFFFFFFF is stored
            // as -1.
            dicParam["FIRMVER"] = (int)aryVersionNo[0];
            dicParam["DSPVER"] = (int)aryVersionNo[1];
            dicParam["BOOTVER"] = (int)aryVersionNo[2];
            SetInt32Values(sTableName, dicParam, aryRID[0]);
        }

        /// <summary>
        /// The cards the unit reported go into DBSlotStatus, the configured ones into DBSlotConfig,
        /// each slot enabled: the slot status dialog compares the two.
        /// </summary>
        public void SetSlotStatus(Dictionary<PhysicalNo, LANVEMEXCard> dicSlotStatus)
        {
            // Every reported slot must also appear in the configuration; a missing slot throws
            // KeyNotFoundException in the loop, before either table is written.
            Dictionary<PhysicalNo, LANVEMEXCard> dicConfig = DataConfig.GetDB(UnitID).GetPhysicalInfo();
            List<byte[]> lstStatus = new List<byte[]>();
            List<byte[]> lstConfig = new List<byte[]>();
            foreach (KeyValuePair<PhysicalNo, LANVEMEXCard> kvp in dicSlotStatus)
            {
                // Row layout: slot number, enabled flag 1, card type, each cast to byte. For
                // example, slot 3 reporting a card whose enum value is 7 gives {3, 1, 7}; the
                // configured card for slot 3 fills the third byte of the matching config row.
                lstStatus.Add(new byte[] { (byte)kvp.Key, 1, (byte)kvp.Value });
                lstConfig.Add(new byte[] { (byte)kvp.Key, 1, (byte)dicConfig[kvp.Key] });
            }
            // Status is applied before config, each through ApplyStatusDataAsync, so a failure in
            // one is logged and does not stop the other.
            ApplyStatusDataAsync(lstStatus, TableName.DBSlotStatus);
            ApplyStatusDataAsync(lstConfig, TableName.DBSlotConfig);
        }

        #endregion apply status data

        #region reset status data
        /// <summary>
        /// 통신 에러 등으로 데이터를 신뢰할 수 없을 경우 BIAS 값을 초기값으로 되돌린다.
        /// </summary>
        public void ResetStatusData()
        {
            // Reaches every table implementing IDynamicStatus, the same set that received flag
            // rows in Initialize().
            IDynamicStatus iResetStatusData;
            foreach (DBTableBase tableBase in m_dicDBParam.Values)
            {
                iResetStatusData = tableBase as IDynamicStatus;
                if (iResetStatusData != null)
                {
                    iResetStatusData.ResetStatusData();
                }
            }
        }
        /// <summary>
        /// 통신 에러 등으로 데이터를 신뢰할 수 없을 경우 BIAS 값을 초기값으로 되돌린다.
        /// </summary>
        /// <param name="nConsoleID"></param>
        public void ResetStatusData(ConsoleIDType nConsoleID)
        {
            // Per-console version over the IConsoleDynamicStatus tables, the same set that
            // received console flag rows in Initialize(ConsoleIDType).
            IConsoleDynamicStatus iResetStatusData;
            foreach (DBTableBase tableBase in m_dicDBParam.Values)
            {
                iResetStatusData = tableBase as IConsoleDynamicStatus;
                if (iResetStatusData != null)
                {
                    iResetStatusData.ResetStatusData(nConsoleID);
                }
            }
        }
        #endregion reset status data

        #region connection status

        /// <summary>
        /// pcp <-> dsp간의 연결 상태
        /// </summary>
        /// <returns></returns>
        public ConnectState GetConnectState()
        {
            // Offline before Initialize and after Delete, when the state object is absent.
            if (m_objUnitConnectState == null)
            {
                return ConnectState.Offline;
            }
            return m_objUnitConnectState.ConnectState;
        }

        /// <summary>
        /// 자신의 out <-> 다른 유닛 in간의 연결 상태
        /// </summary>
        /// <param name="csNew"></param>
        public void SetConnectState(ConnectState csNew)
        {
            if (m_objUnitConnectState != null)
            {
                // When the state object is absent, nothing is stored and no event fires. Otherwise
                // an Error state also sets this unit's cached between-unit connections to Other.
                m_objUnitConnectState.ConnectState = csNew;
                {
                    if (ConnectStateChanged != null)
                    {
                        ConnectStateChanged(this, 
                            new NotifyUnitConnectStatusEventArgs(UnitID, csNew));
                    }
                    if (csNew == ConnectState.Error)
                    {
                        ChangeBetweenConnectStateForDisconnectUnit(UnitID);
                    }
                }
            }
        }

        /// <summary>
        /// Offline for a console that was never initialized or has been deleted.
        /// </summary>
        public static ConnectState GetConnectState(ConsoleIDType nConsoleID)
        {
            if (m_dicConsoleConnectStateObj.ContainsKey(nConsoleID) == false)
            {
                return ConnectState.Offline;
            }
            if (m_dicConsoleConnectStateObj[nConsoleID] == null)
            {
                return ConnectState.Offline;
            }
            return m_dicConsoleConnectStateObj[nConsoleID].ConnectState;
        }

        public static void SetConnectState(ConsoleIDType nConsoleID, ConnectState csNew)
        {
            // Ignored for a console without a state object, so no event fires then; the static
            // event is raised with a null sender.
            if (m_dicConsoleConnectStateObj.ContainsKey(nConsoleID) == true
                && m_dicConsoleConnectStateObj[nConsoleID] != null)
            {
                if (m_dicConsoleConnectStateObj[nConsoleID] == null)
                {
                    m_dicConsoleConnectStateObj[nConsoleID] = new ConsoleConnectStateObj(nConsoleID);
                }
                m_dicConsoleConnectStateObj[nConsoleID].ConnectState = csNew;
                if (ConsoleConnectStateChanged != null)
                {
                    ConsoleConnectStateChanged(null, 
                        new NotifyConsoleConnectStatusEventArgs(nConsoleID, csNew));
                }
            }
        }

        public static MonitorIDType GetMonitorIDType()
        {
            return m_nMonitorID;
        }

        public static void SetMonitorIDType(MonitorIDType nMonitorID)
        {
            m_nMonitorID = nMonitorID;
        }

        /// <summary>
        /// 모니터 클리어 버튼
        /// </summary>
        /// <param name="nConsoleID">Console ID</param>
        public bool ChangeMonitorClearBtnState(ConsoleIDType nConsoleID)
        {
            // The NONE instance returns false and changes no button. For a unit, the button is
            // enabled only when the monitor-select collection exists and marks this console as
            // assigned; otherwise it is disabled.
            bool bTemp = false;

            if (UnitID != UnitIDType.NONE)
            {
                MonitorSelectStatusObjCollection coll = GetMonitorSelectStatusObj();

                if (coll != null)
                {
                    if (coll.MonitorAssigned.ContainsKey(nConsoleID))
                    {
                        if (coll.MonitorAssigned[nConsoleID] == true)
                        {
                            bTemp = true;
                        }
                    }
                }

                // The console ID is cast to MonitorIDType by numeric value, so console n drives
                // the monitor with the same number; a value with no monitor entry makes
                // EnableMonitorClearBtn throw KeyNotFoundException.
                EnableMonitorClearBtn((MonitorIDType)nConsoleID, bTemp);
            }

            return bTemp;
        }

        public static void EnableMonitorClearBtn(MonitorIDType nMonitorID, bool bEnable)
        {
            // Writes only on a real change, so the state object's setter does not run for repeated
            // identical values.
            if (m_dicMonitorClearBtnStateObj[nMonitorID].IsEnableMonitorClear != bEnable)
            {
                m_dicMonitorClearBtnStateObj[nMonitorID].IsEnableMonitorClear = bEnable;
            }
        }

        /// <summary>
        /// 모니터 셀렉트(console, monitorIDType) 모드 종료
        /// </summary>
        /// <param name="nMonitorID"></param>
        public static void ExitMonitorSelectMode(MonitorIDType nMonitorID)
        {
            // Subscribers get a null sender and null args, so nothing in the event tells them
            // which monitor asked.
            if (ClearAllMonitor != null)
            {
                ClearAllMonitor(null, null);
            }
        }
        /// <summary>
        /// 채널 셀렉트(console, unit, ch) 선택
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nUnitID"></param>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        public void ChangeMonitorSelect(ConsoleIDType nConsoleID, UnitIDType nUnitID, CHAREA nChArea, int nChannel)
        {
            // Debounced: each call restarts this instance's 500 ms timer with the new target, so
            // only the last selection in a burst raises MonitorSelectChanged.
            m_SelMoniChangeTimer.SetTimerAction(nConsoleID, nUnitID, nChArea, nChannel);
        }

        public static int GetFaderLayer(ConsoleIDType nConsoleID)
        {
            if (m_dicConsoleStatusObj.ContainsKey(nConsoleID) == false)
            {
                // A console that is not initialized reads as layer 0.
                return 0;
            }
            return m_dicConsoleStatusObj[nConsoleID].FaderLayer;
        }

        public static void SetFaderLayer(UnitIDType nUnitID, ConsoleIDType nConsoleID ,int nNewFaderLayer)
        {
            // 콘솔에서의 입력 : Hardware -> 상태 객체 -> DB write -> 뷰모델 -> 화면
            // 콘텔( 외부 소스 )일 경우 :Database(SendFlag) -> 상태 객체 -> 즉시 화면 (출력기기에 직접 명령 => 한꺼번에 중복으로 처리되는 경우도 있으므로)
            if (m_dicConsoleStatusObj.ContainsKey(nConsoleID) == true)
            {
                // SetFaderLayer는 외부에서 호출되므로
                // 상태 객체로부터만 처리되고 DB에 접근하지 않는다.
                m_dicConsoleStatusObj[nConsoleID].FaderLayer = nNewFaderLayer;
                // Fires only for a known console, with null sender and args; an unknown console ID
                // is ignored with no event.
                if (FaderLayerChanged != null)
                {
                    FaderLayerChanged(null, null);
                }
            }
        }

        #endregion connection status

        #region DB table control method(s)

        /// <summary>
        /// IDynamicStatus 상태 DBTable(s)의
        /// SendFlags table에서 ElementID(s) 획득.
        /// SendEventHandler.m_lstSendDelegate[x]()를 호출하기 전에 실행된다.
        /// </summary>
        /// <returns></returns>
        public List<int> GetSendEID(string sTableName)
        {
            // The unit flag wrappers below act on this unit's own flag tables; on the NONE
            // instance those are null and every one of them throws NullReferenceException.
            return m_dbSendFlag.GetSendEID(sTableName);
        }

        /// <summary>
        /// IDynamicStatus 상태 DBTable(s)의 
        /// SendFlags table에서 
        /// ELEMENTID 대상으로 SendFlag 설정
        /// </summary>
        /// <param name="sTableName">대상 tablename</param>
        /// <param name="nElementID">ELEMENTID(EID)</param>
        public void SetSendFlag(string sTableName, int nElementID)
        {
            // Set and Reset differ only in the boolean passed: true marks the element and false
            // clears it.
            m_dbSendFlag.SetSendFlag(sTableName, true, nElementID);
        }

        // Unit ID, Column Name이 제외된 dictionary를 넘겨준다.
        public void SetSendFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbSendFlag.SetSendFlag(sTableName, true, dicWhere);
        }

        public void ResetSendFlag(string sTableName, int nElementID)
        {
            m_dbSendFlag.SetSendFlag(sTableName, false, nElementID);
        }

        public void ResetSendFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbSendFlag.SetSendFlag(sTableName, false, dicWhere);
        }

        /// <summary>
        /// Query flags mirror send flags: ParseChangedEditData and SetQueryFlagForAll set them, and
        /// CreateQueryEditData reads and clears them.
        /// </summary>
        public List<int> GetQueryEID(string sTableName)
        {
            return m_dbQueryFlag.GetQueryEID(sTableName);
        }

        public void SetQueryFlag(string sTableName, int nElementID)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, true, nElementID);
        }

        public void SetQueryFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, true, dicWhere);
        }

        public void ResetQueryFlag(string sTableName, int nElementID)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, false, nElementID);
        }

        public void ResetQueryFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, false, dicWhere);
        }

        /// <summary>
        /// The console wrappers are static and use the flag tables created by the NONE instance.
        /// Reads take the console ID directly; setters carry it inside dicWhere when they need it.
        /// </summary>
        public static List<int> GetConsoleSendEID(ConsoleIDType nConsoleID, string sTableName)
        {
            return m_dbConsoleSendFlag.GetSendEID(nConsoleID, sTableName);
        }

        public static void SetConsoleSendFlag(string sTableName, int nElementID)
        {
            m_dbConsoleSendFlag.SetSendFlag(sTableName, true, nElementID);
        }

        public static void SetConsoleSendFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbConsoleSendFlag.SetSendFlag(sTableName, true, dicWhere);
        }

        public static void ResetConsoleSendFlag(string sTableName, int nElementID)
        {
            m_dbConsoleSendFlag.SetSendFlag(sTableName, false, nElementID);
        }

        public static void ResetConsoleSendFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbConsoleSendFlag.SetSendFlag(sTableName, false, dicWhere);
        }


        public static List<int> GetConsoleQueryEID(ConsoleIDType nConsoleID, string sTableName)
        {
            return m_dbConsoleQueryFlag.GetQueryEID(nConsoleID, sTableName);
        }

        public static void SetConsoleQueryFlag(string sTableName, int nElementID)
        {
            m_dbConsoleQueryFlag.SetQueryFlag(sTableName, true, nElementID);
        }

        public static void SetConsoleQueryFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbConsoleQueryFlag.SetQueryFlag(sTableName, true, dicWhere);
        }

        public static void ResetConsoleQueryFlag(string sTableName, int nElementID)
        {
            m_dbConsoleQueryFlag.SetQueryFlag(sTableName, false, nElementID);
        }

        public static void ResetConsoleQueryFlag(string sTableName, Dictionary<string/*col name*/, object/*value*/> dicWhere)
        {
            m_dbConsoleQueryFlag.SetQueryFlag(sTableName, false, dicWhere);
        }
        /// <summary>
        /// IDynamicStatus 상태 DBTable(s)의 
        /// SendFlags table에서 EnabledRID 전부 대상으로 SendFlag 설정
        /// SendFlagAttribute.cs <- FBSSD_Common.cs的 SetQueryFlagAll() 대체
        /// </summary>
        /// <param name="sTableName">대상 tablename</param>
        public void SetQueryFlagForAll(string sTableName)
        {
            // An unknown table name throws KeyNotFoundException from the indexer, which is caught
            // and logged like any other failure here.
            try
            {
                DBStatusBase statusBase = m_dicDBParam[sTableName] as DBStatusBase;
                if (statusBase != null)
                {
                    // 활성화 되어 있는 EnabledID
                    int[] nEnabledRID = statusBase.GetEnabledRID();
                    // One flag write per enabled RID; a null or empty RID list leaves every flag
                    // untouched.
                    if (nEnabledRID != null && nEnabledRID.Length > 0)
                    {
                        foreach (int nElement in nEnabledRID)
                        {
                            m_dbQueryFlag.SetQueryFlag(sTableName,
                                true, nElement);
                        }
                    }
                }
            }
            catch (Exception ex)
            { 
                LoggingHelper.ErrorLog(ex); 
            }
        }
        
        #endregion DB table control method(s)

        #region Dynamic status object method(s)

        /// <summary>
        /// DBStatusLevel 상태 객체를 반환한다.
        /// </summary>
        public LevelStatusObj GetLevelStatusObj(LevelAreaInfo lai)
        {
            // The getters in this region return null before Initialize and after Delete, when
            // their collections are absent.
            if (m_lstLevelStatusObj != null)
            {
                return m_lstLevelStatusObj.QueryLevelStatusObj(lai.LevelArea, lai.Channel);
            }
            return null;
        }
        public LevelStatusObjCollection GetLevelStatusObj()
        {
            return m_lstLevelStatusObj;
        }

        /// <summary>
        /// DBStatusCompRD 상태 객체를 반환한다.
        /// </summary>
        public CompRDStatusObj GetCompRDStatusObj(ChannelAreaInfo cai)
        {
            if (m_lstCompRDStatusObj != null)
            {
                return m_lstCompRDStatusObj.QueryCompRDStatusObj(cai.ChArea, cai.Channel);
            }
            return null;
        }

        /// <summary>
        /// DBStatusGate 상태 객체를 반환한다.
        /// </summary>
        public GateStatusObj GetGateStatusObj(int nChannel)
        {
            if (m_lstGateStatusObj != null)
            {
                return m_lstGateStatusObj.QueryGateStatusObj(nChannel);
            }
            return null;
        }

        /// <summary>
        /// DBVcaFader 상태 객체를 반환한다.
        /// </summary>
        public VCAFaderStatusObj GetVCAFaderStatusObj(CHAREA nChArea, int nChannel)
        {
            if (m_lstVCAFaderStatusObj != null)
            {
                return m_lstVCAFaderStatusObj.QueryFaderObj(nChArea, nChannel);
            }
            return null;
        }

        /// <summary>
        /// With no fader collection the answer is true, as a check over no faders at all.
        /// </summary>
        public bool IsFaderPosTrueForAll(CHAREA nChArea, int nFaderPos)
        {
            if (m_lstVCAFaderStatusObj == null)
            {
                return true;
            }
            return m_lstVCAFaderStatusObj.IsFaderPosTrueForAll(nChArea, nFaderPos);
        }
        public VCAStatusAllObj GetVCAStatusAllObj(CHAREA nChArea)
        {
            if (m_lstVCAFaderStatusObj != null)
            {
                return m_lstVCAFaderStatusObj.GetVCAStatusAllObj(nChArea);
            }
            return null;
        }
        /// <summary>
        /// DBStatusMonitorSelect 상태 객체를 반환한다.
        /// </summary>
        public MonitorSelectStatusObj GetMonitorSelectStatusObj(ConsoleIDType nConsoleID, CHAREA nChArea, int nChannel)
        {
            // Returns null on the NONE instance whatever its collection holds.
            if (UnitID != UnitIDType.NONE)
            {
                if (m_lstMonitorSelectStatusObj != null)
                {
                    return m_lstMonitorSelectStatusObj.QueryMonitorSelectObj(nConsoleID, nChArea, nChannel);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the overload above, this returns the collection even on the NONE instance.
        /// </summary>
        public MonitorSelectStatusObjCollection GetMonitorSelectStatusObj()
        {
            return m_lstMonitorSelectStatusObj;
        }

        /// <summary>
        /// DBSlotStatus 상태 객체를 반환한다.
        /// </summary>
        /// <param name="nPhysicalNo">물리적인 장치 넘버</param>
        /// <param name="nOffset">대상 데이터 offset</param>
        /// <returns></returns>
        public ModuleStatusObj GetModuleStatusObj(PhysicalNo nPhysicalNo, int nOffset)
        {
            if (m_lstModuleStatusObj != null)
            {
                return m_lstModuleStatusObj.QueryModuleStatusObj(nPhysicalNo, nOffset);
            }
            return null;
        }       
        public UnitStatusObj GetUnitStatusObj()
        {
            return m_objUnitStatus;
        }
        public UnitConnectStateObj GetConnectStateObj()
        {
            return m_objUnitConnectState;
        }
        /// <summary>
        /// The static console getters return null for a console missing from the dictionary or
        /// mapped to null.
        /// </summary>
        public static ConsoleStatusObj GetConsoleStatusObj(ConsoleIDType nConsoleID) 
        {
            if (m_dicConsoleStatusObj.ContainsKey(nConsoleID) == true
                && m_dicConsoleStatusObj[nConsoleID] != null)
            {
                return m_dicConsoleStatusObj[nConsoleID];
            }
            return null;
        }
        public static ConsoleConnectStateObj GetConnectStateObj(ConsoleIDType nConsoleID)
        {
            if (m_dicConsoleConnectStateObj.ContainsKey(nConsoleID) == true
                && m_dicConsoleConnectStateObj[nConsoleID] != null)
            {
                return m_dicConsoleConnectStateObj[nConsoleID];
            }
            return null;
        }
        public UnitConnectionStatusObj GetUnitConnectionStatusObj()
        {
            return m_objUnitConnectionStatus;
        }
        /// <summary>
        /// Creates cache entries lazily. Example: target T is not cached and the status object
        /// reports T as Offline, so T is cached with Error. If no status object exists, nothing is
        /// cached and null is returned, so a later call after Initialize can still create it. Once
        /// cached, an entry is not refreshed from the status object.
        /// </summary>
        public BetweenConnectStateObj GetBetweenConnectStateObj(UnitConnectionTarget nConnectTarget)
        {
            if (m_dicBetweenConnectStateObj == null)
            {
                m_dicBetweenConnectStateObj = new Dictionary<UnitConnectionTarget, BetweenConnectStateObj>();
            }
            if (m_dicBetweenConnectStateObj.ContainsKey(nConnectTarget) == false)
            {
                UnitConnectionStatusObj cso = GetUnitConnectionStatusObj();
                if (cso != null)
                {
                    ConnectState csTemp = cso.GetStatus(nConnectTarget);
                    // An Offline report is stored as Error, so a target first seen offline starts
                    // in the error state.
                    if (csTemp == ConnectState.Offline)
                    {
                        csTemp = ConnectState.Error;
                    }
                    m_dicBetweenConnectStateObj[nConnectTarget] = new BetweenConnectStateObj(UnitID, nConnectTarget, csTemp);
                }
            }
            if (m_dicBetweenConnectStateObj.ContainsKey(nConnectTarget) == true)
            {
                return m_dicBetweenConnectStateObj[nConnectTarget];
            }
            return null;
        }
        public static AllMuteStatusObj GetAllMuteStatusObj()
        {
            if (m_objAllMuteStatus != null)
            {
                return m_objAllMuteStatus;
            }
            return null;
        }

        /// <summary>
        /// Only targets already cached are set to Other. This changes the objects directly and
        /// raises no NotifyUnitConnectionStatusEvent.
        /// </summary>
        private void ChangeBetweenConnectStateForDisconnectUnit(UnitIDType nUnitID)
        {
            foreach (var tg in DataConst.ConnectTargetEnumeration(nUnitID))
            {
                if (m_dicBetweenConnectStateObj != null && m_dicBetweenConnectStateObj.ContainsKey(tg))
                {
                    m_dicBetweenConnectStateObj[tg].ConnectState = ConnectState.Other;
                }
            }
        }

        public static MonitorClearBtnStateObj GetMoniterClearBtnStateObj(MonitorIDType nMonitorID)
        {
            if (m_dicMonitorClearBtnStateObj.ContainsKey(nMonitorID) == true
                && m_dicMonitorClearBtnStateObj[nMonitorID] != null)
            {
                return m_dicMonitorClearBtnStateObj[nMonitorID];
            }
            return null;
        }

        public static ConsoleFuncSwStatusObj GetConsoleFuncSwStatusObj(ConsoleIDType nConsoleID, int nKeyNo)
        {
            if (m_dicConsoleFuncSwStatusObj.ContainsKey(nConsoleID) && m_dicConsoleFuncSwStatusObj[nConsoleID] != null)
            {
                return m_dicConsoleFuncSwStatusObj[nConsoleID].
                    QueryConsoleFuncSwStatusObj(nKeyNo);
            }
            return null;
        }
        public static ConsoleFuncSwStatusObjCollection GetConsoleFuncSwStatusObj(ConsoleIDType nConsoleID)
        {
            if (m_dicConsoleFuncSwStatusObj.ContainsKey(nConsoleID) && m_dicConsoleFuncSwStatusObj[nConsoleID] != null)
            {
                return m_dicConsoleFuncSwStatusObj[nConsoleID];
            }
            return null;
        }
        public static ConsoleFaderStatusObj GetConsoleFaderStatusObj(ConsoleIDType nConsoleID, int nFaderPos)
        {
            if (m_dicConsoleFaderStatusObj.ContainsKey(nConsoleID) && m_dicConsoleFaderStatusObj[nConsoleID] != null)
            {
                return m_dicConsoleFaderStatusObj[nConsoleID].
                    QueryConsoleFaderStatusObj(nFaderPos);
            }
            return null;
        }
        public static ConsoleFaderStatusObjCollection GetConsoleFaderStatusObjCollection(ConsoleIDType nConsoleID)
        {
            if (m_dicConsoleFaderStatusObj.ContainsKey(nConsoleID) && m_dicConsoleFaderStatusObj[nConsoleID] != null)
            {
                return m_dicConsoleFaderStatusObj[nConsoleID];
            }
            return null;
        }
        #endregion Dynamic status object method(s)

        #region create send data
        // note: SendFlag에 등록된 EID의 상태값을 읽어 sendFlag를 초기화하여
		// note: GatewayCommDataAdapter에 의해 출력기기로 전송되는 byte[] 생성
		// return 값은 sendFlag에서 읽혀진 EID list
        public List<int> CreateSendData(MemoryStream ms, ConsoleIDType nConsoleID, TableName name,byte bCommand)
        {
			/*
            // *** WARNING ***
            // 반드시 table(s) 생성시에 uniquekey 개념
            // (UnitID, ElementID, ColumnID)의 column이 
            // (int _UnitID, int _ElementID) 조합으로 SendFlart.aryElementID에 등록됨.
            // 이 때, 따라서 _UnitID는 CreateSendData()를 호출하는
            // DataDynamic의 m_nUnitID 여야 한다.
            // _UnitID는 SendFlag에 등록 될 때, 전달되지만
            // 동일한 DataDynamic에서 호출되므로
            // m_nUnitID를 넘겨 주는 것이다.
			*/
            List<int> lstElementID = GetConsoleSendEID(nConsoleID, name.ToString());
            // Reads this console's flagged EIDs and lets the table write the frame into ms. Flags
            // are cleared only for the EIDs the table reports as written; flagged EIDs it skipped
            // stay set for the next call. An unknown or non-console table writes nothing and
            // returns an empty list.
            string sTableName = name.ToString();
            List<int> lstSendEID = new List<int>();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBConsoleStatusBase dBase = m_dicDBParam[sTableName] as DBConsoleStatusBase;
                if (dBase != null)
                {
                    lstSendEID = dBase.CreateSendData(ms, lstElementID, bCommand);
                }
            }

            if (lstSendEID.Count > 0)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                // One dictionary is reused: CONSOLEUNITID stays fixed and EID is overwritten on
                // each pass, so each reset targets exactly one console and element.
                dicWhere["CONSOLEUNITID"] = nConsoleID;
                foreach (int nElement in lstSendEID)
                {
                    dicWhere["EID"] = nElement;
                    ResetConsoleSendFlag(sTableName, dicWhere);
                }
            }
            // SendEID list를 서버에 전달
            return lstSendEID;
        }
        // note: SendFlag에 등록된 EID의 상태값을 읽어 sendFlag를 초기화하여
		// note: GatewayCommDataAdapter에 의해 출력기기로 전송되는 byte[] 생성
		// return 값은 sendFlag에서 읽혀진 EID list
        public List<int> CreateSendData(MemoryStream ms, TableName name)
        {
			/*
            // *** WARNING ***
            // 반드시 table(s) 생성시에 uniquekey 개념
            // (UnitID, ElementID, ColumnID)의 column이 
            // (int _UnitID, int _ElementID) 조합으로 SendFlart.aryElementID에 등록됨.
            // 이 때, 따라서 _UnitID는 CreateSendData()를 호출하는
            // DataDynamic의 m_nUnitID 여야 한다.
            // _UnitID는 SendFlag에 등록 될 때, 전달되지만
            // 동일한 DataDynamic에서 호출되므로
			*/
            // m_nUnitID를 넘겨 주는 것이다.
            List<int> lstElementID = GetSendEID(name.ToString());
            // Unit version of the same read, write and clear cycle. dicWhere carries only EID
            // because this unit's flag table was created for its own unit.
            string sTableName = name.ToString();
            List<int> lstSendEID = new List<int>();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBStatusBase dBase = m_dicDBParam[sTableName] as DBStatusBase;
                if (dBase != null)
                {
                    lstSendEID = dBase.CreateStatusData(ms, lstElementID);
                }
            }
            if (lstSendEID.Count > 0)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                foreach (int nElement in lstSendEID)
                {
                    dicWhere["EID"] = nElement;
                    ResetSendFlag(sTableName, dicWhere);
                }
            }
            // SendEID list를 서버에 전달
            return lstSendEID;
        }
        #endregion create send data

        #region para Editting

        // note: EID만큼 반복수행: 각각의 EID의 name 속성의 값을 읽어 
        //       aryData변수에 OPCode "5F", EID, 상태정보를 write, 
        //       DataHistory(name String 객체 [EID][상태정보] byte[]), QueryFlag(초기화)
        public int CreateQueryEditData(MemoryStream ms, ConsoleIDType nConsoleID, TableName name, byte bCommand)
        {
            // Same cycle as CreateSendData, for console query flags, but returns only the number
            // of EIDs written; zero means nothing was added to ms.
            List<int> lstElementID = GetConsoleQueryEID(nConsoleID, name.ToString());
            string sTableName = name.ToString();
            List<int> lstQueryEID = new List<int>();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBConsoleStatusBase dBase = m_dicDBParam[sTableName] as DBConsoleStatusBase;
                if (dBase != null)
                {
                    lstQueryEID = dBase.CreateQueryData(ms, lstElementID, bCommand);
                }
            }
            if (lstQueryEID.Count > 0)//(48 번채)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                dicWhere["CONSOLEUNITID"] = nConsoleID;
                foreach (int nElement in lstQueryEID)
                {
                    dicWhere["EID"] = nElement;
                    ResetConsoleQueryFlag(sTableName, dicWhere);
                }
            }
            // SendEID list를 서버에 전달
            return lstQueryEID.Count;
        }
        // note: EID만큼 반복수행: 각각의 EID의 name 속성의 값을 읽어 
        //       aryData변수에 OPCode "5F", EID, 상태정보를 write, 
        //       DataHistory(name String 객체 [EID][상태정보] byte[]), QueryFlag(초기화)
        public int CreateQueryEditData(MemoryStream ms, TableName name)
        {
            // Unit version: reads this unit's query flags, writes through CreateQueryData, clears
            // flags for the EIDs written and returns their count.
            List<int> lstElementID = GetQueryEID(name.ToString());
            string sTableName = name.ToString();
            List<int> lstQueryEID = new List<int>();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBStatusBase dBase = m_dicDBParam[sTableName] as DBStatusBase;
                if (dBase != null)
                {
                    lstQueryEID = dBase.CreateQueryData(ms, lstElementID);
                }
            }
            if (lstQueryEID.Count > 0)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                foreach (int nElement in lstQueryEID)
                {
                    dicWhere["EID"] = nElement;
                    ResetQueryFlag(sTableName, dicWhere);
                }
            }
            // SendEID list를 서버에 전달
            return lstQueryEID.Count;
        }

        // note: aryData를 구분자 0x09로 분할, OPCode 등을 
        //       parameter_change()로 전달
        //       파라미터를 해석하여 변경된 파라미터
        //       ID(0x00~)만큼 반복수행하며
        //       is_vialble_id(ID) 체크하여 유효한 ID이면, 
        //       aryData에서 해당 ID의 size만큼을 DataHistory에 등록, 
        //       0x09 이후 값을 ID의 용도에 맞도록 변경하여 val 획득
        //       CorE.PostMessage("issue_parameter_of_change", " &
        //       ID & ":" & val) 호출
        public void ParseChangedEditData(List<byte[]> lstData, TableName name)
        {
            // Incoming changes are stored first. Every EID the table reports as changed then gets
            // its query flag set, which makes the next CreateQueryEditData for this table include
            // it. There is no try block, so parse errors reach the caller.
            string sTableName = name.ToString();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBStatusBase dBase = m_dicDBParam[sTableName] as DBStatusBase;
                if (dBase != null)
                {
                    List<int> lstEid = dBase.ParseChangedStatusData(lstData);
                    foreach (int nElement in lstEid)
                    {
                        SetQueryFlag(sTableName, nElement);
                    }
                }
            }
        }
        #endregion para Editting

        /// <summary>
        /// Only the console flag rows are removed here; status objects and table rows are left to
        /// Delete(ConsoleIDType). A flag table that does not implement IConsoleSetup gives null
        /// from the cast, and the call then throws.
        /// </summary>
        public static void DeleteConsole(ConsoleIDType nConsoleID)
        {
            // Console Unitに対するDynamicDataのDataAdapter.Updateが他のUnitのTABLEに対して現われると誤動作を誘引するから、DynamicDataに対するDelete()は不要と考える。
            if (m_dbConsoleSendFlag != null)
                (m_dbConsoleSendFlag as IConsoleSetup).DeleteConsole(nConsoleID);

            if (m_dbConsoleQueryFlag != null)
                (m_dbConsoleQueryFlag as IConsoleSetup).DeleteConsole(nConsoleID);
        }

        /// <summary>
        /// Public so other code can raise this instance's FBSControlUpdated; nothing fires without
        /// subscribers.
        /// </summary>
        public void NotifyFBSControlUpdated(object sender, RowUpdatedEventArgs e)
        {
            if (FBSControlUpdated != null)
            {
                FBSControlUpdated(sender, e);
            }
        }


        // FBSControl用関数
        // note: event에서만 호출된다.
        public static void EnableConsoleChannel(ConsoleIDType nConsoleID, UnitIDType nTargetUnitID, bool bEnable)
        {
            // 메모리상의 채널 활성화 정보 객체를 변경
            foreach (int nFaderPos in DataConst.ConsoleAllPositionEnumeration())
            {
                // Positions with no channel info, with CHAREA.None or with no fader status object
                // are skipped, so only mapped faders of initialized consoles change.
                ConsoleChInfo ccInfo = DataStatic.GetConsoleChInfo(nConsoleID, nFaderPos, nTargetUnitID);
                // 확실히 알 수 없는 채널인 CHAREA.NONE인 경우는 커트
                // FBSControlView.xaml.cs아뤼의 명시한 채널에 대해서만 루프
                // note: 채널 활성화 여부에 따라 폐이다 객체의 IsEnabled값을 설정시
                //       Setter에서 IsUpdatedState호출로 인해 FaderControl의 색이 바뀐다.
                if (ccInfo != null)
                {
                    if (ccInfo.CCA.ChAreaInfo.ChArea != CHAREA.None)
                    {
                        ConsoleFaderStatusObj objFader = GetConsoleFaderStatusObj(nConsoleID, nFaderPos);
                        if (objFader != null)
                        {
                            objFader.IsChannelEnabled = bEnable;
                        }
                    }
                }
            }
        }

        public bool SetMuteAll(bool bMutingAll)
        {
            return false;
        }

        // note: MuteAll 버튼의 하이라이트 효과(버튼 mouse enter or leave)에도 쓰인다.
        public static void SetMuteAll(bool bMutingAll, bool bSend)
        {
            // The flag is stored in both modes. With bSend only SendMuteAll fires; without it only
            // the AllMuteStatusObj notifies, so the two paths never both run.
            m_bMutingAll = bMutingAll;
            if (bSend)
            {
                if (SendMuteAll != null)
                {
                    SendMuteAll(null, null);
                }
            }
            else
            {
                m_objAllMuteStatus.OnNotifyDataChanged();
            }
        }

        /// <summary>
        /// IsInEditing changes only for a different value, while SendEditStatus fires on every call
        /// with bSend set, even when nothing changed.
        /// </summary>
        public static void SetEditStatus(bool bIsEditing, bool bSend)
        {
            if (IsInEditing != bIsEditing)
                IsInEditing = bIsEditing;

            if(bSend)
            {
                if (SendEditStatus != null)
                {
                    SendEditStatus(null, null);
                }
            }
        }
        
        #region Inner class
        /// <summary>
        /// Per-instance one-shot debouncer for monitor selection. SetTimerAction stores the target
        /// and restarts the timer; the elapsed handler raises MonitorSelectChanged on the UI thread
        /// when the profile allows it.
        /// </summary>
        public class SelMoniChangeTimer
        {
            System.Timers.Timer m_SelMoniChangeTimer;
            ConsoleIDType m_nConsoleID;
            UnitIDType m_nUnitID;
            CHAREA m_nChArea;
            int m_nChannel;

            public SelMoniChangeTimer()
            {
                try
                {
                    // A 500 ms wait; with AutoReset false, each Start fires at most once.
                    m_SelMoniChangeTimer = new System.Timers.Timer(500);
                    m_SelMoniChangeTimer.Elapsed += SelMoniChangeTimer_Elapsed;
                    m_SelMoniChangeTimer.AutoReset = false;
                }
                catch (Exception ex)
                { LoggingHelper.ErrorLog(ex); throw ex; }
            }

            /// <summary>
            /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the event is
            /// marshalled to the WPF dispatcher. The lambda reads the target fields when it runs,
            /// so a SetTimerAction between elapse and dispatch changes what is sent.
            /// </summary>
            void SelMoniChangeTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                try
                {
                    m_SelMoniChangeTimer.Stop();
                    if (DataDynamic.MonitorSelectChanged != null)
                    {
                        Action a = () =>
                        {
                            string sAppName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                            // Linking is off unless the profile sets Use to nonzero. Once it is
                            // on, each console is linked unless its own key is set to 0. The
                            // profile is read on every elapse, so edits take effect without a
                            // restart.
                            bool UseLink = ProfileHelper.GetProfileInt(sAppName, "ConsoleSelMoniLink", "Use", 0) != 0;
                            if (UseLink)
                            {
                                bool UseLinkThisCH = ProfileHelper.GetProfileInt(sAppName, "ConsoleSelMoniLink", m_nConsoleID.ToString(), 1) != 0;
                                if (UseLinkThisCH)
                                {
                                    // M1K、IOのモニタボタンを押して本画面にてCh有効化状態でモニタースルー状態で、本画面からAPP画面に切り替えるときに低確率でダニるⅱ 対策
                                    DataDynamic dyn = DataDynamic.GetDB(m_nUnitID);
                                    // GetDB returns null for a unit with no registered instance.
                                    if (dyn != null && dyn.IsDisabledMonSelChange == false)
                                        DataDynamic.MonitorSelectChanged(this, new NotifyMonitorSelectChangedEventArgs(m_nUnitID, m_nChArea, m_nChannel));
                                }
                            }
                        };

                        // BeginInvoke queues the action and returns at once, so exceptions inside
                        // the action arise on the UI thread, outside this catch.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, a);
                    }
                }
                catch (Exception ex)
                { LoggingHelper.ErrorLog(ex); }
            }

            public void SetTimerAction(ConsoleIDType nConsoleID, UnitIDType nUnitID, CHAREA nChArea, int nChannel)
            {
                // Stop then Start restarts the full 500 ms. Example: calls at 0 ms and 300 ms
                // leave one elapse near 800 ms carrying the second call's target.
                m_SelMoniChangeTimer.Stop();
                m_nConsoleID = nConsoleID;
                m_nUnitID = nUnitID;
                m_nChArea = nChArea;
                m_nChannel = nChannel;
                m_SelMoniChangeTimer.Start();
            }
        }
        #endregion Inner class
    }
}
