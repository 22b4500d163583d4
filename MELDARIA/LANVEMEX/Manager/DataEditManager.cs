/*
 * Keeps one unit's parameter, static and dynamic tables in step with the device over an edit TCP
 * connection by turning database events and timer expiries into queued write and read commands.
 * Event handlers push commands into a send queue and a query queue, mostly with a duplicate check,
 * and post OnRequestSendorQuery to the GUI dispatcher. That method releases one command at a time
 * while no acknowledgement is awaited, and writes go before reads. ProcessSend and ProcessQuery
 * frame the command and arm WAITACK. NotifyOnReceive then parses the reply, applies returned data
 * or flags written rows for query, and posts the pump again, so the queues drain one reply at a
 * time. Timers keep a PC-connection heartbeat and an interface-status poll running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Threading;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// Adds the edit command protocol to DataCommManager; Client, m_thTimeout,
    /// m_thTimeoutDisconnect, m_bDisconnect and DispatcherForGUI are not declared here and come
    /// from the base class, whose Notify* hooks this class overrides.
    /// </summary>
    public class DataEditManager : DataCommManager
    {
        #region Private Inner Resources

        /// <summary>
        /// Ids of the timers registered on m_thTimeout in Create, each with exactly one handler;
        /// WAITACK is also used, cast to int, as an id on the separate m_thTimeoutDisconnect
        /// helper.
        /// </summary>
        private enum TIMEOUT
        {
            /// <summary>
            /// Armed for every outgoing frame. If it expires before a reply, OnReceiveTimeout
            /// closes the client, and while it runs OnRequestSendorQuery releases nothing.
            /// </summary>
            WAITACK         = 1,
            /// <summary>
            /// Started when a write is acknowledged; while it runs, queued reads are held back but
            /// queued writes can still go out.
            /// </summary>
            CHECKING        = 2,
            /// <summary>
            /// Heartbeat timer: on expiry UpdatePCConnection is queued, and the acknowledgement of
            /// that frame restarts the timer with GetIntervalLiveCheck.
            /// </summary>
            SENDPCCONNECTION= 3,
            /// <summary>
            /// Status poll started when an FBSControl write is acknowledged; it repeats while the
            /// returned status byte is nonzero.
            /// </summary>
            FBSEXECSTATUS   = 4,
            /// <summary>
            /// Interface poll: each expiry queues QueryCobraNetIF, and each answer with data
            /// restarts the timer.
            /// </summary>
            QUERYCOBRAIF    = 5,
            /// <summary>
            /// Started by PrepareToPendingEndConnect; on expiry it raises NotifyReadyEndConnect
            /// unless a store, preset or trash reply stops it first.
            /// </summary>
            PENDINGENDCONNECT=6,
        }

        /// <summary>
        /// Write commands waiting to go out. Most producers call Contains before Enqueue so a
        /// command is queued once, but the DisableEdit frames around a preset command, the
        /// UpdatePCConnection from Disconnect and commands re-queued from a QueryFBS reply are
        /// added without that check.
        /// </summary>
        private Queue<DataEditCommand> m_queMustSend = new Queue<DataEditCommand>();
        /// <summary>
        /// Read commands. OnRequestSendorQuery serves this queue only when the send queue is empty,
        /// so every read waits behind all pending writes.
        /// </summary>
        private Queue<DataEditCommand> m_queMustQuery = new Queue<DataEditCommand>();
        /// <summary>
        /// Interval given to m_thTimeout for WAITACK on each send or query frame.
        /// </summary>
        const int               g_nWaitAck = 40000;
        /// <summary>
        /// Fallback heartbeat interval, used by GetIntervalLiveCheck when the profile holds no
        /// PCConnection value.
        /// </summary>
        const int               g_nIntervalLiveCheck = 15000;
        /// <summary>
        /// Interval of the QUERYCOBRAIF poll; PrepareToPendingEndConnect reuses it for the
        /// PENDINGENDCONNECT wait.
        /// </summary>
        const int               g_nIntervalQueryCobraIF = 3000;

        /// <summary>
        /// Backing delegates for the public events below. The Notify* methods and timer handlers
        /// invoke these fields directly after a null check.
        /// </summary>
        private event EventHandler<NotifyDataEditEventArgs> NotifyConnectEventHandlers;
        private event EventHandler<NotifyDataEditEventArgs> NotifyDisconnectEventHandlers;
        private event EventHandler<NotifyDataEditEventArgs> NotifyCloseEventHandlers;
        private event EventHandler<NotifyDataEditEventArgs> NotifyEmptySendQueEventHandlers;
        private event EventHandler<NotifyDataEditEventArgs> NotifyEmptyQueryQueEventHandlers;
        private event EventHandler<NotifyDataEditEventArgs> NotifyEditModeChangedEventHandlers;
        private event EventHandler<NotifyDataEditEventArgs> NotifyReadyEndConnectEventHandlers;
        private event EventHandler<NotifyDataEditEventArgs> NotifyReceivePresetNoEventHandlers;

        /// <summary>
        /// A write held back until the device answers a QueryFBS. DataEditManager_Stored parks
        /// ExecuteStore here; the QueryFBS case in NotifyOnReceive queues it, then DisableEdit, and
        /// resets this to NoCommand.
        /// </summary>
        private DataEditCommand m_cmdPending = DataEditCommand.NoCommand;
        /// <summary>
        /// Parser kept between NotifyOnReceive calls while a message has arrived only in part; null
        /// means the next call starts with a fresh parser.
        /// </summary>
        private ParseDataEditMessage m_pdem;
        
        /// <summary>
        /// Element IDs written by the last table-driven send. One of the three table-name fields
        /// below records their table, and the acknowledgement in NotifyOnReceive flags these IDs
        /// for query and then clears the list and that name.
        /// </summary>
        private List<int> m_lstSendEID;
        private string m_sSendParamTableName;
        private string m_sSendStaticTableName;
        private string m_sSendDynamicTableName;
        /// <summary>
        /// Channel of the last FBSControl write. It is reused when a later FBS row has no SENDCH
        /// column, and it becomes the first byte of the status row built from a QueryFBSExecStatus
        /// reply.
        /// </summary>
        private int m_nFBSExecChannel;
        /// <summary>
        /// Last FBS command value that was queued. A row carrying the same value is not queued
        /// again until a zero status reply resets this to 0.
        /// </summary>
        private int m_nFBSExecCommand;

        /// <summary>
        /// Table name string, as carried in a row's TABLENAME column, mapped to the write command
        /// for that table; all maps are filled once in the static constructor.
        /// </summary>
        private static readonly Dictionary<string, DataEditCommand> m_dicSendParamCommand;
        private static readonly Dictionary<string, DataEditCommand> m_dicSendStaticCommand;
        private static readonly Dictionary<string, DataEditCommand> m_dicSendDynamicCommand;
        /// <summary>
        /// Table name string mapped to the read command, covering all three databases in one map;
        /// its dynamic entry keys on the request table, while the dynamic send map keys on the
        /// status table.
        /// </summary>
        private static readonly Dictionary<string, DataEditCommand> m_dicQueryCommand;
        /// <summary>
        /// Reverse maps from command to table enum. They decide which database builds a frame or
        /// applies a reply, and in OnResponseParam they separate write echoes from read replies.
        /// </summary>
        private static readonly Dictionary<DataEditCommand, DataParam.TableName> m_dicDBParamTableNameForSend;
        private static readonly Dictionary<DataEditCommand, DataStatic.TableName> m_dicDBStaticTableNameForSend;
        private static readonly Dictionary<DataEditCommand, DataDynamic.TableName> m_dicDBDynamicTableNameForSend;
        private static readonly Dictionary<DataEditCommand, DataParam.TableName> m_dicDBParamTableNameForQuery;
        private static readonly Dictionary<DataEditCommand, DataStatic.TableName> m_dicDBStaticTableNameForQuery;
        private static readonly Dictionary<DataEditCommand, DataDynamic.TableName> m_dicDBDynamicTableNameForQuery;

        /// <summary>
        /// Executable file name without extension, passed as the first argument of
        /// ProfileHelper.GetProfileInt in GetIntervalLiveCheck.
        /// </summary>
        private static readonly string m_sAppName;

        /// <summary>
        /// Holds the row event behind a queued FBSControl, so CreateSendEditData reads COMMAND and
        /// SENDCH when the frame is built rather than when the event arrived; the entry is set to
        /// null once a frame is written.
        /// </summary>
        private Dictionary<DataEditCommand, RowUpdatedEventArgs> m_dicEventArgs = new Dictionary<DataEditCommand, RowUpdatedEventArgs>();
        
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Order matters: Create registers timers and event subscriptions and queues
        /// UpdatePCConnection first, then the optional preset, edit-status and one-shot flags are
        /// set. Any exception is logged and rethrown, so construction fails as a whole.
        /// </summary>
        public DataEditManager(UnitIDType nUnitID, bool bIsMustLoadPreset, bool bMustQueryParam, bool bMustSendParam, bool bReconnect)
            : base(nUnitID, DataConst.M_TCPPORT_RTEDIT)
        {
            try
            {
                Create();

                // To load the preset, UpdatePresetNo is queued. When the DBFBS table has a valid
                // query flag it is wrapped between two DisableEdit frames, the same pattern
                // DataEditManager_SendMemoryNo uses.
                if (bIsMustLoadPreset)
                {
                    DataParam param = DataParam.GetDB(UnitID);
                    if (param != null)
                    {
                        if (param.HasValidQueryFlag("DBFBS"))
                        {
                            m_queMustSend.Enqueue(DataEditCommand.DisableEdit);
                            m_queMustSend.Enqueue(DataEditCommand.UpdatePresetNo);
                            m_queMustSend.Enqueue(DataEditCommand.DisableEdit);
                        }
                        else
                        {
                            m_queMustSend.Enqueue(DataEditCommand.UpdatePresetNo);
                        }
                    }
                }

                

                // On reconnect the device's preset number is read first. The reply updates the
                // remote preset and raises NotifyReceivePresetNo only when it differs from
                // DataStatic.CurrentMemoryNo.
                if (bReconnect)
                {
                    m_queMustQuery.Enqueue(DataEditCommand.QueryPresetNo);
                }

                // IsMustSendParam is consumed once in NotifyOnConnect, which flags every parameter
                // table for sending. The edit status is also pushed when local editing is already
                // on.
                if (bMustSendParam)
                {
                    IsMustSendParam = bMustSendParam;

                    if (DataDynamic.IsInEditing)
                    {
                        if (!m_queMustSend.Contains(DataEditCommand.SendEditStatus))
                            m_queMustSend.Enqueue(DataEditCommand.SendEditStatus);
                    }
                }

                // Consumed once by NotifyOnConnect after the first successful connect.
                IsMustQueryParam = bMustQueryParam;

                // The PC-connection byte is read only when the frame is built. So setting the flag
                // here, after Create queued UpdatePCConnection, still makes that first frame
                // report 1.
                var db = DataStatic.GetDB(UnitID);
                if (db != null)
                {
                    db.SetPCConnection(true);
                }

                IsMutingAll = false;

                IsReconnecting = bReconnect;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds every lookup table once per process. Keys are enum names turned into strings
        /// because row events carry TABLENAME as a string, and a table name missing from these maps
        /// is ignored by the flag handlers.
        /// </summary>
        static DataEditManager()
        {
            // Send param command
            m_dicSendParamCommand = new Dictionary<string, DataEditCommand>();
            m_dicSendParamCommand[DataParam.TableName.DBFader.ToString()] = DataEditCommand.UpdateFader;
            m_dicSendParamCommand[DataParam.TableName.DBTrim.ToString()] = DataEditCommand.UpdateTrim;
            m_dicSendParamCommand[DataParam.TableName.DBEQ.ToString()] = DataEditCommand.UpdateFilter;
            m_dicSendParamCommand[DataParam.TableName.DBFBS.ToString()] = DataEditCommand.UpdateFBS;
            m_dicSendParamCommand[DataParam.TableName.DBFBSMode.ToString()] = DataEditCommand.UpdateFBSMode;
            m_dicSendParamCommand[DataParam.TableName.DBXoverGainDelay.ToString()] = DataEditCommand.UpdateXGD;
            m_dicSendParamCommand[DataParam.TableName.DBDelay.ToString()] = DataEditCommand.UpdateDelay;
            m_dicSendParamCommand[DataParam.TableName.DBCompLeveler.ToString()] = DataEditCommand.UpdateCL;
            m_dicSendParamCommand[DataParam.TableName.DBAutomix.ToString()] = DataEditCommand.UpdateAutomix;
            m_dicSendParamCommand[DataParam.TableName.DBNOMAttn.ToString()] = DataEditCommand.UpdateNOMAttn;
            m_dicSendParamCommand[DataParam.TableName.DBMatrix.ToString()] = DataEditCommand.UpdateMatrix;
            m_dicSendParamCommand[DataParam.TableName.DBSubInFader.ToString()] = DataEditCommand.UpdateSubInFader;
            m_dicSendParamCommand[DataParam.TableName.DBSelector.ToString()] = DataEditCommand.UpdateSelector;
            m_dicSendParamCommand[DataParam.TableName.DBAudioModule.ToString()] = DataEditCommand.UpdateModule;
            m_dicSendParamCommand[DataParam.TableName.DBMute.ToString()] = DataEditCommand.UpdateMute;

            // Send static command
            m_dicSendStaticCommand = new Dictionary<string, DataEditCommand>();
            m_dicSendStaticCommand[DataStatic.TableName.DBName.ToString()] = DataEditCommand.UpdateName;
            m_dicSendStaticCommand[DataStatic.TableName.DBPresetInfo.ToString()] = DataEditCommand.UpdatePresetInfo;
            m_dicSendStaticCommand[DataStatic.TableName.DBContactClosure.ToString()] = DataEditCommand.UpdateContactClosure;
            m_dicSendStaticCommand[DataStatic.TableName.DBFaderModuleAssign.ToString()] = DataEditCommand.UpdateFaderModuleAssign;
            m_dicSendStaticCommand[DataStatic.TableName.DBCobraBundle.ToString()] = DataEditCommand.UpdateCobraBundle;
            m_dicSendStaticCommand[DataStatic.TableName.DBSyncMode.ToString()] = DataEditCommand.UpdateSyncMode;
            m_dicSendStaticCommand[DataStatic.TableName.DBAuxComm.ToString()] = DataEditCommand.UpdateAuxComm;
            m_dicSendStaticCommand[DataStatic.TableName.DBPowerOnMemory.ToString()] = DataEditCommand.UpdatePowerOnMemory;
            m_dicSendStaticCommand[DataStatic.TableName.DBInitialFaderLayer.ToString()] = DataEditCommand.UpdateInitialFaderLayer;

            // Send dynamic command
            m_dicSendDynamicCommand = new Dictionary<string, DataEditCommand>();
            // Only one dynamic table has a write command: the monitor-select status table.
            m_dicSendDynamicCommand[DataDynamic.TableName.DBStatusMonitorSelectStatus.ToString()] = DataEditCommand.UpdateMonitorSel;
            
            // Query command
            m_dicQueryCommand = new Dictionary<string, DataEditCommand>();
            m_dicQueryCommand[DataParam.TableName.DBFader.ToString()] = DataEditCommand.QueryFader;
            m_dicQueryCommand[DataParam.TableName.DBTrim.ToString()] = DataEditCommand.QueryTrim;
            m_dicQueryCommand[DataParam.TableName.DBEQ.ToString()] = DataEditCommand.QueryFilter;
            m_dicQueryCommand[DataParam.TableName.DBFBS.ToString()] = DataEditCommand.QueryFBS;
            m_dicQueryCommand[DataParam.TableName.DBFBSMode.ToString()] = DataEditCommand.QueryFBSMode;
            m_dicQueryCommand[DataParam.TableName.DBXoverGainDelay.ToString()] = DataEditCommand.QueryXGD;
            m_dicQueryCommand[DataParam.TableName.DBDelay.ToString()] = DataEditCommand.QueryDelay;
            m_dicQueryCommand[DataParam.TableName.DBCompLeveler.ToString()] = DataEditCommand.QueryCL;
            m_dicQueryCommand[DataParam.TableName.DBAutomix.ToString()] = DataEditCommand.QueryAutomix;
            m_dicQueryCommand[DataParam.TableName.DBNOMAttn.ToString()] = DataEditCommand.QueryNOMAttn;
            m_dicQueryCommand[DataParam.TableName.DBMatrix.ToString()] = DataEditCommand.QueryMatrix;
            m_dicQueryCommand[DataParam.TableName.DBSubInFader.ToString()] = DataEditCommand.QuerySubInFader;
            m_dicQueryCommand[DataParam.TableName.DBSelector.ToString()] = DataEditCommand.QuerySelector;
            m_dicQueryCommand[DataParam.TableName.DBAudioModule.ToString()] = DataEditCommand.QueryModule;
            m_dicQueryCommand[DataParam.TableName.DBMute.ToString()] = DataEditCommand.QueryMute;

            m_dicQueryCommand[DataStatic.TableName.DBName.ToString()] = DataEditCommand.QueryName;
            m_dicQueryCommand[DataStatic.TableName.DBPresetInfo.ToString()] = DataEditCommand.QueryPresetInfo;
            m_dicQueryCommand[DataStatic.TableName.DBContactClosure.ToString()] = DataEditCommand.QueryContactClosure;
            m_dicQueryCommand[DataStatic.TableName.DBFaderModuleAssign.ToString()] = DataEditCommand.QueryFaderModuleAssign;
            m_dicQueryCommand[DataStatic.TableName.DBCobraBundle.ToString()] = DataEditCommand.QueryCobraBundle;
            m_dicQueryCommand[DataStatic.TableName.DBSyncMode.ToString()] = DataEditCommand.QuerySyncMode;
            m_dicQueryCommand[DataStatic.TableName.DBAuxComm.ToString()] = DataEditCommand.QueryAuxComm;
            m_dicQueryCommand[DataStatic.TableName.DBPowerOnMemory.ToString()] = DataEditCommand.QueryPowerOnMemory;
            m_dicQueryCommand[DataStatic.TableName.DBInitialFaderLayer.ToString()] = DataEditCommand.QueryInitialFaderLayer;
            
            // The dynamic read keys on the request table, so a query flag raised on the status
            // table maps to no read command.
            m_dicQueryCommand[DataDynamic.TableName.DBStatusMonitorSelectRequest.ToString()] = DataEditCommand.QueryMonitorSel;

            // Whole process
            m_dicDBParamTableNameForQuery = new Dictionary<DataEditCommand, DataParam.TableName>();
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryFader] = DataParam.TableName.DBFader;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryTrim] = DataParam.TableName.DBTrim;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryFilter] = DataParam.TableName.DBEQ;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryFBS] = DataParam.TableName.DBFBS;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryXGD] = DataParam.TableName.DBXoverGainDelay;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryDelay] = DataParam.TableName.DBDelay;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryCL] = DataParam.TableName.DBCompLeveler;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryAutomix] = DataParam.TableName.DBAutomix;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryNOMAttn] = DataParam.TableName.DBNOMAttn;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryMatrix] = DataParam.TableName.DBMatrix;
            m_dicDBParamTableNameForQuery[DataEditCommand.QuerySelector] = DataParam.TableName.DBSelector;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryModule] = DataParam.TableName.DBAudioModule;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryFBSMode] = DataParam.TableName.DBFBSMode;
            m_dicDBParamTableNameForQuery[DataEditCommand.QuerySubInFader] = DataParam.TableName.DBSubInFader;
            m_dicDBParamTableNameForQuery[DataEditCommand.QueryMute] = DataParam.TableName.DBMute;

            m_dicDBStaticTableNameForQuery = new Dictionary<DataEditCommand, DataStatic.TableName>();
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryName] = DataStatic.TableName.DBName;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryPresetInfo] = DataStatic.TableName.DBPresetInfo;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryContactClosure] = DataStatic.TableName.DBContactClosure;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryFaderModuleAssign] = DataStatic.TableName.DBFaderModuleAssign;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryCobraBundle] = DataStatic.TableName.DBCobraBundle;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QuerySyncMode] = DataStatic.TableName.DBSyncMode;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryAuxComm] = DataStatic.TableName.DBAuxComm;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryPowerOnMemory] = DataStatic.TableName.DBPowerOnMemory;
            m_dicDBStaticTableNameForQuery[DataEditCommand.QueryInitialFaderLayer] = DataStatic.TableName.DBInitialFaderLayer;

            m_dicDBDynamicTableNameForQuery = new Dictionary<DataEditCommand, DataDynamic.TableName>();
            m_dicDBDynamicTableNameForQuery[DataEditCommand.QueryMonitorSel] = DataDynamic.TableName.DBStatusMonitorSelectRequest;

            m_dicDBParamTableNameForSend = new Dictionary<DataEditCommand, DataParam.TableName>();
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateFader] = DataParam.TableName.DBFader;                       
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateTrim] = DataParam.TableName.DBTrim;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateFilter] = DataParam.TableName.DBEQ;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateFBS] = DataParam.TableName.DBFBS;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateXGD] = DataParam.TableName.DBXoverGainDelay;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateDelay] = DataParam.TableName.DBDelay;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateCL] = DataParam.TableName.DBCompLeveler;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateAutomix] = DataParam.TableName.DBAutomix;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateNOMAttn] = DataParam.TableName.DBNOMAttn;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateMatrix] = DataParam.TableName.DBMatrix;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateSelector] = DataParam.TableName.DBSelector;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateModule] = DataParam.TableName.DBAudioModule;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateFBSMode] = DataParam.TableName.DBFBSMode;            
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateSubInFader] = DataParam.TableName.DBSubInFader;
            m_dicDBParamTableNameForSend[DataEditCommand.UpdateMute] = DataParam.TableName.DBMute;

            m_dicDBStaticTableNameForSend = new Dictionary<DataEditCommand, DataStatic.TableName>();
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdateName] = DataStatic.TableName.DBName;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdatePresetInfo] = DataStatic.TableName.DBPresetInfo;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdateContactClosure] = DataStatic.TableName.DBContactClosure;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdateFaderModuleAssign] = DataStatic.TableName.DBFaderModuleAssign;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdateCobraBundle] = DataStatic.TableName.DBCobraBundle;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdateSyncMode] = DataStatic.TableName.DBSyncMode;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdateAuxComm] = DataStatic.TableName.DBAuxComm;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdatePowerOnMemory] = DataStatic.TableName.DBPowerOnMemory;
            m_dicDBStaticTableNameForSend[DataEditCommand.UpdateInitialFaderLayer] = DataStatic.TableName.DBInitialFaderLayer;
            
            m_dicDBDynamicTableNameForSend = new Dictionary<DataEditCommand, DataDynamic.TableName>();
            m_dicDBDynamicTableNameForSend[DataEditCommand.UpdateMonitorSel] = DataDynamic.TableName.DBStatusMonitorSelectStatus;

            m_sAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
        }

        /// <summary>
        /// Undoes the subscriptions made in Create. A newly built delegate for the same handler on
        /// the same instance compares equal, so each -= removes the one added earlier. It also
        /// detaches the empty-send-queue handler a normal Disconnect may have attached. Errors are
        /// logged, not thrown, and an exception before the last step skips base.DeleteResource.
        /// </summary>
        protected override void DeleteResource()
        {
            try
            {
                NotifyEmptySendQueEvent -= DataEditManager_NotifyEmptySendQueEvent;

                var param_db = DataParam.GetDB(UnitID);
                if (param_db != null)
                {
                    param_db.SendFlagUpdated -= new EventHandler<RowUpdatedEventArgs>(DataEditManager_SendFlagUpdated);
                    param_db.QueryFlagUpdated -= new EventHandler<RowUpdatedEventArgs>(DataEditManager_QueryFlagUpdated);
                }

                var static_db = DataStatic.GetDB(UnitID);
                if (static_db != null)
                {
                    static_db.SendFlagUpdated -= new EventHandler<RowUpdatedEventArgs>(DataEditManager_SendFlagUpdated);
                    static_db.QueryFlagUpdated -= new EventHandler<RowUpdatedEventArgs>(DataEditManager_QueryFlagUpdated);                    
                }

                var dyn_db = DataDynamic.GetDB(UnitID);
                if (dyn_db != null)
                {
                    dyn_db.SendFlagUpdated -= new EventHandler<RowUpdatedEventArgs>(DataEditManager_SendFlagUpdated);
                    dyn_db.QueryFlagUpdated -= new EventHandler<RowUpdatedEventArgs>(DataEditManager_QueryFlagUpdated);
                }

                DataStatic.SendMemoryNo -= new EventHandler(DataEditManager_SendMemoryNo);
                DataParam.Stored -= new EventHandler(DataEditManager_Stored);

                if (dyn_db != null)
                {
                    dyn_db.FBSControlUpdated -= new EventHandler<RowUpdatedEventArgs>(DataEditManager_FBSControlUpdated);
                }

                if (static_db != null)
                {
                    static_db.TimeStampChanged -= new EventHandler(DataEditManager_TimeStampChanged);
                }

                DataDynamic.ClearAllMonitor -= new EventHandler(DataEditManager_ClearAllMonitor);
                DataDynamic.SendMuteAll -= new EventHandler(DataDynamic_SendMuteAll);
                DataDynamic.SendEditStatus -= new EventHandler(DataDynamic_SendEditStatus);

                base.DeleteResource();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set by the constructor and cleared in NotifyOnConnect after use, so each takes effect
        /// only on the first successful connect.
        /// </summary>
        private bool IsMustSendParam { get; set; }
        private bool IsMustQueryParam { get; set; }

        /// <summary>
        /// Device mute-all state from the QueryMuteAll reply sent right after connecting. It is
        /// separate from DataDynamic.IsMutingAll, which supplies the byte for ExecuteMuteAll.
        /// </summary>
        public bool IsMutingAll { get; private set; }

        /// <summary>
        /// Taken from the constructor argument and not changed afterwards by this class.
        /// </summary>
        public bool IsReconnecting { get; private set; }

        /// <summary>
        /// Device edit-mode state, set from QueryEditStatus replies or forced by SyncEditStatus.
        /// </summary>
        public bool IsRemoteEditing { get; private set; }

        /// <summary>
        /// Set to true when a parameter read reply fails VerifyEditData against the remote preset
        /// number. No code in this class sets it back to false, and SyncEditStatus reads it.
        /// </summary>
        public bool IsParamDifferent { get; private set; }

        #endregion

        #region Events
        /// <summary>
        /// Public wrappers over the private delegate fields. MethodImplOptions.Synchronized makes
        /// add and remove on an instance member lock the instance, so concurrent subscriptions are
        /// serialised; raising an event reads the field without that lock.
        /// </summary>
        public event EventHandler<NotifyDataEditEventArgs> NotifyConnectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyConnectEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyConnectEventHandlers -= value; }
        }

        public event EventHandler<NotifyDataEditEventArgs> NotifyDisconnectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyDisconnectEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyDisconnectEventHandlers -= value; }
        }

        public event EventHandler<NotifyDataEditEventArgs> NotifyCloseEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyCloseEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyCloseEventHandlers -= value; }
        }

        /// <summary>
        /// Raised when a dequeue leaves the send queue empty, and always on disconnect or close;
        /// Disconnect hooks it to finish a normal shutdown.
        /// </summary>
        public event EventHandler<NotifyDataEditEventArgs> NotifyEmptySendQueEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyEmptySendQueEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyEmptySendQueEventHandlers -= value; }
        }

        /// <summary>
        /// Raised when a dequeue leaves the query queue empty, and always on disconnect or close.
        /// </summary>
        public event EventHandler<NotifyDataEditEventArgs> NotifyEmptyQueryQueEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyEmptyQueryQueEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyEmptyQueryQueEventHandlers -= value; }
        }

        public event EventHandler<NotifyDataEditEventArgs> NotifyEditModeChangedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyEditModeChangedEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyEditModeChangedEventHandlers -= value; }
        }

        /// <summary>
        /// Raised when a store, preset or trash reply arrives, or when the PENDINGENDCONNECT wait
        /// expires.
        /// </summary>
        public event EventHandler<NotifyDataEditEventArgs> NotifyReadyEndConnectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyReadyEndConnectEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyReadyEndConnectEventHandlers -= value; }
        }

        /// <summary>
        /// Raised after a QueryPresetNo reply changes the remote preset number.
        /// </summary>
        public event EventHandler<NotifyDataEditEventArgs> NotifyReceivePresetNoEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.NotifyReceivePresetNoEventHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.NotifyReceivePresetNoEventHandlers -= value; }
        }
        #endregion

        #region Events Handled

        /// <summary>
        /// Pump for both queues; every caller in this class posts it through DispatcherForGUI
        /// rather than calling it directly. Each call releases at most one command. Writes need
        /// only WAITACK idle; reads also need CHECKING idle and run only once the send queue is
        /// empty. Nothing is released while m_thTimeout is null. Each reply posts this method
        /// again, and that is what drains the queues.
        /// </summary>
        private void OnRequestSendorQuery()
        {
            try
            {
                // These flags mean a command was just taken from a queue; the empty check comes
                // after.
                bool bEmptySend = false;
                bool bEmptyQuery = false;

                if (m_queMustSend.Count > 0)
                {
                    // A blocked write stays queued; the next post after the reply or timeout
                    // retries it.
                    if (m_thTimeout != null && !m_thTimeout.IsEnabled(TIMEOUT.WAITACK))
                    {
                        DataEditCommand cmd = m_queMustSend.Dequeue();
                        ProcessSend(cmd);
                        bEmptySend = true;
                    }
                }
                else if (m_queMustQuery.Count > 0)
                {
                    if (m_thTimeout != null && !m_thTimeout.IsEnabled(TIMEOUT.WAITACK) && !m_thTimeout.IsEnabled(TIMEOUT.CHECKING))
                    {
                        DataEditCommand cmd = m_queMustQuery.Dequeue();
                        ProcessQuery(cmd);
                        bEmptyQuery = true;
                    }
                }

                // Example: the send queue holds only DisableEdit. It is dequeued and sent, Count
                // drops to 0, and NotifyEmptySendQue fires while the reply is still outstanding.
                if (bEmptySend)
                {
                    if (this.m_queMustSend.Count < 1)
                    {
                        if (NotifyEmptySendQueEventHandlers != null)
                        {
                            NotifyEmptySendQueEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                        }
                    }
                }

                if (bEmptyQuery)
                {
                    if (this.m_queMustQuery.Count < 1)
                    {
                        if (NotifyEmptyQueryQueEventHandlers != null)
                        {
                            NotifyEmptyQueryQueEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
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
        /// Maps a table's send flag change to its write command by checking the param, static and
        /// dynamic maps in turn. Each command is queued once, and unknown table names queue nothing
        /// but still post the pump.
        /// </summary>
        private void DataEditManager_SendFlagUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                // A non-string value gives null, and ContainsKey with a null key throws
                // ArgumentNullException, so the catch logs it and the pump is not posted.
                string sTableName = e.Row["TABLENAME"] as string;
                if (m_dicSendParamCommand.ContainsKey(sTableName))
                {
                    if (!m_queMustSend.Contains(m_dicSendParamCommand[sTableName]))
                    {
                        m_queMustSend.Enqueue(m_dicSendParamCommand[sTableName]);
                    }
                }
                else if (m_dicSendStaticCommand.ContainsKey(sTableName))
                {
                    if (!m_queMustSend.Contains(m_dicSendStaticCommand[sTableName]))
                    {
                        m_queMustSend.Enqueue(m_dicSendStaticCommand[sTableName]);
                    }
                }
                else if (m_dicSendDynamicCommand.ContainsKey(sTableName))
                {
                    if (!m_queMustSend.Contains(m_dicSendDynamicCommand[sTableName]))
                    {
                        m_queMustSend.Enqueue(m_dicSendDynamicCommand[sTableName]);
                    }
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Works like the send handler, but a single combined map covers all three databases and
        /// the command goes to the query queue.
        /// </summary>
        private void DataEditManager_QueryFlagUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                string sTableName = e.Row["TABLENAME"] as string;
                if (m_dicQueryCommand.ContainsKey(sTableName))
                {
                    if (!m_queMustQuery.Contains(m_dicQueryCommand[sTableName]))
                    {
                        m_queMustQuery.Enqueue(m_dicQueryCommand[sTableName]);
                    }
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Queues a preset change: ExecuteTrash when the event says the memory was trashed,
        /// otherwise UpdatePresetNo. The number itself comes from DataStatic.CurrentMemoryNo when
        /// the frame is built. Only the preset command is checked for duplicates. With a valid
        /// DBFBS query flag two DisableEdit frames surround it, and nothing is queued when the
        /// parameter database is missing.
        /// </summary>
        private void DataEditManager_SendMemoryNo(object sender, EventArgs e)
        {
            try
            {
                DataEditCommand cmd = DataEditCommand.UpdatePresetNo;
                
                // Any EventArgs other than NotifyChangeMemoryEventArgs leaves args null, the
                // Trashed access throws, and the catch logs it with nothing queued.
                var args = e as NotifyChangeMemoryEventArgs;
                if (args.Trashed)
                {
                    cmd = DataEditCommand.ExecuteTrash;
                }

                if (!m_queMustSend.Contains(cmd))
                {
                    var param = DataParam.GetDB(UnitID);
                    if (param != null)
                    {
                        if (param.HasValidQueryFlag("DBFBS"))
                        {
                            m_queMustSend.Enqueue(DataEditCommand.DisableEdit);
                            m_queMustSend.Enqueue(cmd);
                            m_queMustSend.Enqueue(DataEditCommand.DisableEdit);
                        }
                        else
                        {
                            m_queMustSend.Enqueue(cmd);
                        }
                    }
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Queues a store of the current memory. With a valid DBFBS query flag the store is
        /// deferred: DisableEdit is queued, every DBFBS row is flagged for query, and ExecuteStore
        /// waits in m_cmdPending until a QueryFBS reply queues it followed by another DisableEdit.
        /// Otherwise ExecuteStore is queued directly.
        /// </summary>
        private void DataEditManager_Stored(object sender, EventArgs e)
        {
            try
            {
                // This check sees only a queued ExecuteStore. A store parked in m_cmdPending is
                // not detected, and a second event on that path simply sets the same pending value
                // again.
                if (!m_queMustSend.Contains(DataEditCommand.ExecuteStore))
                {
                    var param = DataParam.GetDB(UnitID);
                    if (param != null)
                    {
                        if (param.HasValidQueryFlag("DBFBS"))
                        {
                            m_queMustSend.Enqueue(DataEditCommand.DisableEdit);
                            param.SetQueryFlagForAll("DBFBS");
                            m_cmdPending = DataEditCommand.ExecuteStore;
                        }
                        else
                        {
                            m_queMustSend.Enqueue(DataEditCommand.ExecuteStore);
                        }
                    }
                }
                
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Rows without a COMMAND column are ignored, pump post included. A new command value is
        /// queued and its row event saved for CreateSendEditData; a repeat of the current value, or
        /// any row while FBSControl is already queued, only posts the pump. Example: COMMAND 2 with
        /// m_nFBSExecCommand 0 stores 2 and queues FBSControl, and a later row with 2 is dropped
        /// until a status reply of 0 resets the field.
        /// </summary>
        private void DataEditManager_FBSControlUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                if (e.Row.Table.Columns.Contains("COMMAND"))
                {
                    if (!m_queMustSend.Contains(DataEditCommand.FBSControl))
                    {
                        int nCommand = Convert.ToInt32(e.Row["COMMAND"]);
                        if (m_nFBSExecCommand != nCommand)
                        {
                            m_nFBSExecCommand = nCommand;
                            m_queMustSend.Enqueue(DataEditCommand.FBSControl);
                            m_dicEventArgs[DataEditCommand.FBSControl] = e;
                        }
                    }
                    DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// A new static time stamp queues ExecuteStaticStore once. The stamp is read when the frame
        /// is built, so several changes before sending collapse into one frame carrying the latest
        /// stamp.
        /// </summary>
        private void DataEditManager_TimeStampChanged(object sender, EventArgs e)
        {
            try
            {
                if (!m_queMustSend.Contains(DataEditCommand.ExecuteStaticStore))
                {
                    m_queMustSend.Enqueue(DataEditCommand.ExecuteStaticStore);
                }

                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Attached by Disconnect and detached before calling base.Disconnect, so it runs at most
        /// once per attachment even though NotifyOnDisconnect and NotifyOnClose raise this event
        /// again. Calling base.Disconnect bypasses this class's override.
        /// </summary>
        private void DataEditManager_NotifyEmptySendQueEvent(object sender, NotifyDataEditEventArgs e)
        {
            try
            {
                NotifyEmptySendQueEvent -= DataEditManager_NotifyEmptySendQueEvent;
                base.Disconnect(true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Queues one ExecuteMuteAll; its byte comes from DataDynamic.IsMutingAll when the frame is
        /// built.
        /// </summary>
        private void DataDynamic_SendMuteAll(object sender, EventArgs e)
        {
            try
            {
                if (!m_queMustSend.Contains(DataEditCommand.ExecuteMuteAll))
                {
                    m_queMustSend.Enqueue(DataEditCommand.ExecuteMuteAll);
                }

                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Queues one SendEditStatus; its byte is DataDynamic.IsInEditing when the frame is built.
        /// </summary>
        private void DataDynamic_SendEditStatus(object sender, EventArgs e)
        {
            try
            {
                if (!m_queMustSend.Contains(DataEditCommand.SendEditStatus))
                {
                    m_queMustSend.Enqueue(DataEditCommand.SendEditStatus);
                }

                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// No reply came within g_nWaitAck, so the connection is closed; the command that was
        /// waiting is not re-queued here.
        /// </summary>
        private void OnReceiveTimeout(object sender, EventArgs e)
        {
            try
            {
                m_thTimeout.Stop(TIMEOUT.WAITACK);

                if (Client != null)
                {
                    Client.Close();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// End of the short pause after an acknowledged write; posting the pump lets the held-back
        /// reads go out.
        /// </summary>
        private void OnQueryTimeout(object sender, EventArgs e)
        {
            try
            {
                m_thTimeout.Stop(TIMEOUT.CHECKING);
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// One poll step: queue one QueryFBSExecStatus. Its reply either restarts this timer or, on
        /// status 0, ends the poll.
        /// </summary>
        private void OnQueryFBSExecStatusTimeout(object sender, EventArgs e)
        {
            try
            {
                if (m_thTimeout != null)
                {
                    m_thTimeout.Stop(TIMEOUT.FBSEXECSTATUS);
                }
                if (!m_queMustQuery.Contains(DataEditCommand.QueryFBSExecStatus))
                {
                    m_queMustQuery.Enqueue(DataEditCommand.QueryFBSExecStatus);
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// One heartbeat step: queue UpdatePCConnection. Only its acknowledgement re-arms this
        /// timer, so the heartbeat stops if that reply never arrives.
        /// </summary>
        private void OnSendPCConnectionTimeout(object sender, EventArgs e)
        {
            try
            {
                if (m_thTimeout != null)
                {
                    m_thTimeout.Stop(TIMEOUT.SENDPCCONNECTION);
                }
                if (!m_queMustSend.Contains(DataEditCommand.UpdatePCConnection))
                {
                    m_queMustSend.Enqueue(DataEditCommand.UpdatePCConnection);
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Queues one QueryCobraNetIF; OnResponseParam restarts the timer when the answer carries
        /// data.
        /// </summary>
        private void OnQueryCobraIFTimeout(object sender, EventArgs e)
        {
            try
            {
                if (m_thTimeout != null)
                {
                    m_thTimeout.Stop(TIMEOUT.QUERYCOBRAIF);
                }
                if (!m_queMustQuery.Contains(DataEditCommand.QueryCobraNetIF))
                {
                    m_queMustQuery.Enqueue(DataEditCommand.QueryCobraNetIF);
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Stops waiting for a store or preset reply and reports readiness to end the connection
        /// anyway.
        /// </summary>
        private void OnPendingEndConnectTimeout(object sender, EventArgs e)
        {
            try
            {
                if (m_thTimeout != null)
                {
                    m_thTimeout.Stop(TIMEOUT.PENDINGENDCONNECT);
                }
                if (NotifyReadyEndConnectEventHandlers != null)
                {
                    NotifyReadyEndConnectEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Queues one ClearAllMonitor; its byte is the monitor ID type read when the frame is
        /// built.
        /// </summary>
        private void DataEditManager_ClearAllMonitor(object sender, EventArgs e)
        {
            try
            {
                if (!m_queMustSend.Contains(DataEditCommand.ClearAllMonitor))
                {
                    m_queMustSend.Enqueue(DataEditCommand.ClearAllMonitor);
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// A normal disconnect first tells the device that the PC is leaving: the PC-connection
        /// flag is cleared, UpdatePCConnection is queued behind pending writes, and
        /// base.Disconnect(true) runs from the empty-send-queue event once that queue drains. A
        /// disconnect timer, if present, bounds the wait with OnDisconnectTimeout; otherwise the
        /// base disconnect runs at once. An abnormal disconnect only closes the client.
        /// </summary>
        public override void Disconnect(bool bNormalDisconnect)
        {
            if (bNormalDisconnect)
            {
                NotifyEmptySendQueEvent += DataEditManager_NotifyEmptySendQueEvent;

                var db = DataStatic.GetDB(UnitID);
                if (db != null)
                {
                    db.SetPCConnection(false);
                }

                m_queMustSend.Enqueue(DataEditCommand.UpdatePCConnection);
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));

                if (m_thTimeoutDisconnect != null)
                {
                    // With m_bDisconnect set, later DisableEdit frames send 0, NotifyOnClose skips
                    // the close event, and preset replies stop scheduling reads. The running
                    // disconnect WAITACK also keeps ProcessSend, ProcessQuery and the CHECKING
                    // pause from arming their timers.
                    m_bDisconnect = true;
                    m_thTimeoutDisconnect.RegisterTimer((int)TIMEOUT.WAITACK, OnDisconnectTimeout);
                    m_thTimeoutDisconnect.Start((int)TIMEOUT.WAITACK, 5000);
                }
                else
                {
                    base.Disconnect(true);
                }
            }
            else
            {
                if (Client != null)
                {
                    Client.Close();
                }
            }
        }

        /// <summary>
        /// Called once from the constructor. It registers one handler per TIMEOUT id, subscribes to
        /// the per-unit and shared database events that feed the queues, and puts
        /// UpdatePCConnection at the head of the send queue.
        /// </summary>
        private void Create()
        {
            m_thTimeout.RegisterTimer(TIMEOUT.WAITACK, OnReceiveTimeout);
            m_thTimeout.RegisterTimer(TIMEOUT.CHECKING, OnQueryTimeout);
            m_thTimeout.RegisterTimer(TIMEOUT.SENDPCCONNECTION, OnSendPCConnectionTimeout);
            m_thTimeout.RegisterTimer(TIMEOUT.FBSEXECSTATUS, OnQueryFBSExecStatusTimeout);
            m_thTimeout.RegisterTimer(TIMEOUT.QUERYCOBRAIF, OnQueryCobraIFTimeout);
            m_thTimeout.RegisterTimer(TIMEOUT.PENDINGENDCONNECT, OnPendingEndConnectTimeout);

            var param_db = DataParam.GetDB(UnitID);
            if (param_db != null)
            {
                param_db.SendFlagUpdated += new EventHandler<RowUpdatedEventArgs>(DataEditManager_SendFlagUpdated);
                param_db.QueryFlagUpdated += new EventHandler<RowUpdatedEventArgs>(DataEditManager_QueryFlagUpdated);
            }

            var static_db = DataStatic.GetDB(UnitID);
            if (static_db != null)
            {
                static_db.SendFlagUpdated += new EventHandler<RowUpdatedEventArgs>(DataEditManager_SendFlagUpdated);
                static_db.QueryFlagUpdated += new EventHandler<RowUpdatedEventArgs>(DataEditManager_QueryFlagUpdated);
            }

            var dyn_db = DataDynamic.GetDB(UnitID);
            if (dyn_db != null)
            {
                dyn_db.SendFlagUpdated += new EventHandler<RowUpdatedEventArgs>(DataEditManager_SendFlagUpdated);
                dyn_db.QueryFlagUpdated += new EventHandler<RowUpdatedEventArgs>(DataEditManager_QueryFlagUpdated);
            }

            DataStatic.SendMemoryNo += new EventHandler(DataEditManager_SendMemoryNo);
            DataParam.Stored += new EventHandler(DataEditManager_Stored);

            DataDynamic.GetDB(UnitID).FBSControlUpdated += new EventHandler<RowUpdatedEventArgs>(DataEditManager_FBSControlUpdated);
            DataStatic.GetDB(UnitID).TimeStampChanged += new EventHandler(DataEditManager_TimeStampChanged);
            DataDynamic.ClearAllMonitor += new EventHandler(DataEditManager_ClearAllMonitor);
            DataDynamic.SendMuteAll += new EventHandler(DataDynamic_SendMuteAll);
            DataDynamic.SendEditStatus += new EventHandler(DataDynamic_SendEditStatus);

            // Start with no partial message.
            m_pdem = null;

            m_queMustSend.Enqueue(DataEditCommand.UpdatePCConnection);
        }
        
        /// <summary>
        /// On success it raises NotifyConnect, resets static send flags and reads mute-all
        /// directly. It then applies the one-shot send and query flags, flags the monitor table for
        /// query, posts the pump and starts the heartbeat and interface poll. On failure it raises
        /// NotifyClose instead.
        /// </summary>
        protected override void NotifyOnConnect(bool bSuccess)
        {
            if (bSuccess)
            {
                if (NotifyConnectEventHandlers != null)
                {
                    NotifyConnectEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                }

                var static_db = DataStatic.GetDB(UnitID);
                if (static_db != null)
                {
                    foreach (string sTableName in m_dicSendStaticCommand.Keys)
                    {
                        // Covers the nine tables in m_dicSendStaticCommand, passing null as the
                        // second argument.
                        static_db.ResetSendFlag(sTableName, null);
                    }
                }

                // Sent directly instead of queued, so this frame goes out before the pump runs;
                // its reply sets IsMutingAll.
                ProcessQuery(DataEditCommand.QueryMuteAll);

                if (IsMustSendParam)
                {
                    IsMustSendParam = false;
                    var param_db = DataParam.GetDB(UnitID);
                    if (param_db != null)
                    {
                        // SetSendFlagForAll returns the table names it flagged; each known name is
                        // mapped to its write command and queued once.
                        string[] arrSetFlag = param_db.SetSendFlagForAll();
                        foreach (string sTableName in arrSetFlag)
                        {
                            if (m_dicSendParamCommand.ContainsKey(sTableName))
                            {
                                DataEditCommand cmd = m_dicSendParamCommand[sTableName];
                                if (!m_queMustSend.Contains(cmd))
                                {
                                    m_queMustSend.Enqueue(cmd);
                                }
                            }
                        }
                    }
                }

                if (IsMustQueryParam)
                {
                    IsMustQueryParam = false;
                    var param_db = DataParam.GetDB(UnitID);
                    if (param_db != null)
                    {
                        string[] arrSetFlag = param_db.SetQueryFlagForAll();
                        foreach (string sTableName in arrSetFlag)
                        {
                            if (m_dicSendParamCommand.ContainsKey(sTableName))
                            {
                                DataEditCommand cmd = m_dicSendParamCommand[sTableName];
                                if (!m_queMustQuery.Contains(cmd))
                                {
                                    m_queMustQuery.Enqueue(cmd);
                                }
                            }
                        }
                    }
                }

                // The monitor-select table is flagged for query on every successful connect, not
                // just the first.
                string sTableNameToQuery = MonitorSelectStatusObj.TableName.ToString();
                var dyn_db = DataDynamic.GetDB(UnitID);
                if (dyn_db != null)
                {
                    dyn_db.SetQueryFlagForAll(sTableNameToQuery);
                }

                if (m_dicSendDynamicCommand.ContainsKey(sTableNameToQuery))
                {
                    DataEditCommand cmd = m_dicSendDynamicCommand[sTableNameToQuery];
                    if (!m_queMustQuery.Contains(cmd))
                    {
                        m_queMustQuery.Enqueue(cmd);
                    }
                }
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));

                // Both timers start only after a successful connect; their handlers and replies
                // then keep them going.
                m_thTimeout.Start(TIMEOUT.SENDPCCONNECTION, GetIntervalLiveCheck());
                m_thTimeout.Start(TIMEOUT.QUERYCOBRAIF, g_nIntervalQueryCobraIF);   
               
            }
            else
            {
                if (NotifyCloseEventHandlers != null)
                {
                    NotifyCloseEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Raises NotifyDisconnect and then both empty-queue events whatever the queues hold, so
        /// listeners waiting for the queues to drain are released. A handler attached by a normal
        /// Disconnect fires here too.
        /// </summary>
        protected override void NotifyOnDisconnect()
        {
            if (NotifyDisconnectEventHandlers != null)
            {
                NotifyDisconnectEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
            }
            if (NotifyEmptySendQueEventHandlers != null)
            {
                NotifyEmptySendQueEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
            }
            if (NotifyEmptyQueryQueEventHandlers != null)
            {
                NotifyEmptyQueryQueEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
            }
        }

        /// <summary>
        /// The close event is suppressed after an intentional Disconnect, but both empty-queue
        /// events are always raised, so queue-drain listeners are released on close as well.
        /// </summary>
        protected override void NotifyOnClose()
        {
            if (!m_bDisconnect)
            {
                if (NotifyCloseEventHandlers != null)
                {
                    NotifyCloseEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                }
            }
            if (NotifyEmptySendQueEventHandlers != null)
            {
                NotifyEmptySendQueEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
            }
            if (NotifyEmptyQueryQueEventHandlers != null)
            {
                NotifyEmptyQueryQueEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
            }
        }

        /// <summary>
        /// Handles one complete message per call. An incomplete message leaves the parser in m_pdem
        /// for the next call. A complete one stops WAITACK: a reply with data is applied and then
        /// handled by command, while a reply without data counts as the acknowledgement of a write.
        /// Afterwards the pump is posted, and leftover bytes are handled in a later dispatcher pass
        /// instead of a loop here.
        /// </summary>
        protected override void NotifyOnReceive(FIFOQueue fq)
        {
            ParseDataEditMessage pdem = m_pdem;
            
            if (pdem == null)
                pdem = new ParseDataEditMessage();

            if (pdem.Parsing(fq))
            {
                m_pdem = null;
                m_thTimeout.Stop(TIMEOUT.WAITACK);

                // DataNum above zero means the device returned values; zero means it only
                // acknowledged.
                if (pdem.DataNum > 0)
                {
                    // Table data is applied first; the switch below handles commands whose effect
                    // goes beyond a table.
                    OnResponseParam(pdem.Command, pdem.Data);

                    var param_db = DataParam.GetDB(UnitID);

                    switch(pdem.Command)
                    {
                        case DataEditCommand.QueryFBSExecStatus:
                            // Builds a two-byte status row: the channel of the last FBSControl,
                            // then the device's status. Example: channel 3 with status 1 gives [3,
                            // 1] and restarts the poll; status 0 gives [3, 0] and clears
                            // m_nFBSExecCommand so the same command can be queued again.
                            if (pdem.Data.Count > 0 && pdem.Data[0].Length > 0)
                            {
                                List<byte[]> lstData = new List<byte[]>();
                                byte[] arrData = new byte[2];
                                arrData[0] = Convert.ToByte(m_nFBSExecChannel);
                                arrData[1] = Convert.ToByte(pdem.Data[0][0]);
                                lstData.Add(arrData);

                                if (pdem.Data[0][0] != 0)
                                {
                                    m_thTimeout.Start(TIMEOUT.FBSEXECSTATUS, 5000);
                                }
                                else
                                {
                                    m_nFBSExecCommand = 0;
                                }
                                // Dispatcher.CurrentDispatcher is the dispatcher of the thread
                                // running this method, not DispatcherForGUI, so the table update
                                // runs later on that thread.
                                Action<List<byte[]>, DataDynamic.TableName> act = DataDynamic.GetDB(UnitID).ApplyStatusDataAsync;
                                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, act, lstData, DataDynamic.TableName.DBFBSControl);
                            }                            
                            break;
                        
                        case DataEditCommand.QueryMuteAll:
                            if (pdem.Data.Count > 0 && pdem.Data[0].Length > 0)
                            {
                                // Any nonzero first byte means mute-all is on.
                                IsMutingAll = pdem.Data[0][0] == 0 ? false : true;
                            }
                            break;
                        // A store reply ends the end-connect wait early and reports readiness.
                        case DataEditCommand.ExecuteStore:
                            {
                                m_thTimeout.Stop(TIMEOUT.PENDINGENDCONNECT);

                                if (NotifyReadyEndConnectEventHandlers != null)
                                {
                                    NotifyReadyEndConnectEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                                }
                            }
                            break;
                        // A parked command goes out now, followed by DisableEdit; a parked
                        // DisableEdit is not sent twice. QueryEditStatus is queued in every case,
                        // without a duplicate check.
                        case DataEditCommand.QueryFBS:
                            if (m_cmdPending != DataEditCommand.NoCommand)
                            {
                                if (m_cmdPending != DataEditCommand.DisableEdit)
                                    m_queMustSend.Enqueue(m_cmdPending);
                                m_cmdPending = DataEditCommand.NoCommand;
                                m_queMustSend.Enqueue(DataEditCommand.DisableEdit);
                            }
                            m_queMustQuery.Enqueue(DataEditCommand.QueryEditStatus);
                            break;
                        case DataEditCommand.QueryPresetNo:
                            // Only a remote number that differs from the local memory number is
                            // stored and announced.
                            if(DataStatic.CurrentMemoryNo != pdem.Data[0][0])
                            {
                                DataStatic static_db = DataStatic.GetDB(UnitID);
                                if (static_db != null)
                                {
                                    static_db.SetRemotePresetNo(Convert.ToInt32(pdem.Data[0][0]));
                                    if (NotifyReceivePresetNoEventHandlers != null)
                                    {
                                        NotifyReceivePresetNoEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                                    }
                                }                                
                            }
                            
                            
                            break;
                        // Preset and trash replies also end the end-connect wait. Unless a
                        // disconnect is under way, a valid DBFBS query flag leads to every DBFBS
                        // row being flagged for query; otherwise the edit status is read directly.
                        case DataEditCommand.ExecuteTrash:
                        case DataEditCommand.UpdatePresetNo:

                            m_thTimeout.Stop(TIMEOUT.PENDINGENDCONNECT);

                            if (NotifyReadyEndConnectEventHandlers != null)
                            {
                                NotifyReadyEndConnectEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                            }

                            if (!m_bDisconnect)
                            {
                                if (param_db != null)
                                {
                                    if (param_db.HasValidQueryFlag("DBFBS"))
                                    {
                                        param_db.SetQueryFlagForAll("DBFBS");
                                    }
                                    else
                                    {
                                        m_queMustQuery.Enqueue(DataEditCommand.QueryEditStatus);
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Without the CHECKING pause during shutdown, queued reads are not held back
                    // after each acknowledged write.
                    if(m_thTimeoutDisconnect == null || !m_thTimeoutDisconnect.IsEnabled((int)TIMEOUT.WAITACK))
                    {
                        m_thTimeout.Start(TIMEOUT.CHECKING, 500); 
                    }

                    // An acknowledged FBSControl starts polling its execution status.
                    if(pdem.Command == DataEditCommand.FBSControl)
                    {
                        m_thTimeout.Start(TIMEOUT.FBSEXECSTATUS, 5000);
                    }
                    // An acknowledged heartbeat schedules the next one.
                    if(pdem.Command == DataEditCommand.UpdatePCConnection)
                    {
                        m_thTimeout.Start(TIMEOUT.SENDPCCONNECTION, GetIntervalLiveCheck());
                    }

                    // Each element ID just written is flagged for query in the table it was
                    // written to. The saved IDs and name are cleared only when that database is
                    // found; otherwise they stay for the next acknowledgement.
                    if (m_lstSendEID != null)
                    {
                        if (m_sSendParamTableName != null)
                        {
                            DataParam param_db = DataParam.GetDB(UnitID);
                            if (param_db != null)
                            {
                                foreach (int nEID in m_lstSendEID)
                                {
                                    param_db.SetQueryFlag(m_sSendParamTableName, nEID);
                                }
                                m_lstSendEID = null;
                                m_sSendParamTableName = null;
                            }                            
                        }
                        else if (m_sSendStaticTableName != null)
                        {
                            DataStatic static_db = DataStatic.GetDB(UnitID);
                            if (static_db != null)
                            {
                                foreach (int nEID in m_lstSendEID)
                                {
                                    static_db.SetQueryFlag(m_sSendStaticTableName, nEID);
                                }
                                m_lstSendEID = null;
                                m_sSendStaticTableName = null;
                            }                            
                        }
                        else if (m_sSendDynamicTableName != null)
                        {
                            DataDynamic dynamic_db = DataDynamic.GetDB(UnitID);
                            if (dynamic_db != null)
                            {
                                foreach (int nEID in m_lstSendEID)
                                {
                                    dynamic_db.SetQueryFlag(m_sSendDynamicTableName, nEID);
                                }
                                m_lstSendEID = null;
                                m_sSendDynamicTableName = null;
                            }
                        }
                    }
                }

                // Posted after every complete message, with data or without, so the next command
                // goes out once this reply is handled.
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));

                // Leftover bytes belong to further messages; the same queue is handed to
                // NotifyOnReceiveAsync on a later dispatcher pass.
                if (fq.GetCount() > 0)
                {
                    DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action<FIFOQueue>(NotifyOnReceiveAsync), fq);
                }
            }
            else
            {
                m_pdem = pdem;
            }
            
        }

        /// <summary>
        /// Frame layout: ASCII U, the command byte, a 16-bit length passed through
        /// EndianHelper.Change, an item-count byte, then the payload. The length counts the count
        /// byte plus the payload. A zero count sends nothing and posts the pump, so the next queued
        /// command is tried instead of the queue stalling.
        /// </summary>
        private void ProcessSend(DataEditCommand command)
        {
            // 1019 is only the starting capacity; the stream grows when a table writes more.
            MemoryStream ms = new MemoryStream(1019);

            int nNum = CreateSendEditData(command, ms);
            
            if (nNum > 0)
            {
                int nDataSize = Convert.ToInt32(ms.Length);
                byte[] arrData = new byte[5 + nDataSize];

                // Bytes written are 1 + 1 + 2 + 1 + payload, exactly the array size. Example: a
                // 6-byte payload with count 2 gives an 11-byte array with a length field of 7.
                BinaryWriter bw = new BinaryWriter(new MemoryStream(arrData));
                bw.Write(ASCIIEncoding.ASCII.GetBytes("U"));
                bw.Write(Convert.ToByte(command));
                // Convert.ToInt16 throws OverflowException if 1 + payload exceeds 32767, and
                // Convert.ToByte does the same for a count above 255.
                bw.Write(EndianHelper.Change(Convert.ToInt16(1 + nDataSize)));
                bw.Write(Convert.ToByte(nNum));
                bw.Write(ms.ToArray());
                bw.Close();

                // While the disconnect wait runs on m_thTimeoutDisconnect no WAITACK is armed
                // here, so a lost reply does not close the client.
                if (!m_thTimeoutDisconnect.IsEnabled((int)TIMEOUT.WAITACK))
                {
                    m_thTimeout.Start(TIMEOUT.WAITACK, g_nWaitAck);
                }

                // With no connected client the frame is dropped, though WAITACK may already be
                // running and will close the client on expiry.
                if (Client != null && Client.Connected)
                {
                    Client.BeginSend(arrData, null);
                }
            }
            else
            {
                DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
        }

        /// <summary>
        /// Writes the payload for a command into ms and returns the item count for the frame's
        /// count byte, where 0 means nothing to send. Fixed commands write one value. Table
        /// commands let the database serialise its flagged rows and remember the element IDs for
        /// the acknowledgement.
        /// </summary>
        private int CreateSendEditData(DataEditCommand command, MemoryStream ms)
        {
            var static_db = DataStatic.GetDB(UnitID);
            var param_db = DataParam.GetDB(UnitID);

            int nNumUpdate = 0; // 0 -> no update

            switch (command)
            {
                // Both send the local memory number as one byte; Convert.ToByte throws for a value
                // outside 0 to 255.
                case DataEditCommand.UpdatePresetNo:
                case DataEditCommand.ExecuteTrash:
                    ms.WriteByte(Convert.ToByte(DataStatic.CurrentMemoryNo));
                    nNumUpdate = 1;
                    break;
                // Memory-number byte, then that memory's parameter time stamp in reversed byte
                // order; nothing is written and 0 is returned without a parameter database.
                case DataEditCommand.ExecuteStore:
                    {
                        int nNo = DataStatic.CurrentMemoryNo;
                        if (param_db != null)
                        {
                            byte[] arrTimeBytes = param_db.GetTimeStampBytes(nNo);
                            Array.Reverse(arrTimeBytes);

                            ms.WriteByte(Convert.ToByte(nNo));
                            ms.Write(arrTimeBytes, 0, arrTimeBytes.Length);
                            nNumUpdate = 1;
                        }
                    }
                    break;
                // Sends 0 while disconnecting or when edit is already disabled, and 1 otherwise,
                // recording the new state through DataParam.DisableEdit. In the bracketing pattern
                // the first frame sends 1 and the second 0, provided IsEditDisabled reflects the
                // previous DisableEdit call.
                case DataEditCommand.DisableEdit:
                    {
                        byte nState;
                        if (m_bDisconnect || DataParam.IsEditDisabled())
                            nState = 0x00;
                        else
                            nState = 0x01;
                        DataParam.DisableEdit(nState == 0x00 ? false : true);
                        ms.WriteByte(Convert.ToByte(nState));
                        nNumUpdate = 1;
                    }
                    break;
                // Uses the row saved by DataEditManager_FBSControlUpdated. A command below 1 or a
                // channel below 1 gives count 0, so nothing is sent. Example: COMMAND 2 with no
                // SENDCH column and a previous channel of 4 writes [4, 2] and releases the saved
                // row.
                case DataEditCommand.FBSControl:
                    RowUpdatedEventArgs e = m_dicEventArgs[command];
                    if (e.Row.Table.Columns.Contains("COMMAND"))
                    {
                        int nFBSCommand = Convert.ToInt32(e.Row["COMMAND"]);
                        if (nFBSCommand >= 1)
                        {
                            int nFBSChannel = 0;
                            if (e.Row.Table.Columns.Contains("SENDCH"))
                            {
                                nFBSChannel = Convert.ToInt32(e.Row["SENDCH"]);
                            }
                            else 
                            {
                                nFBSChannel = m_nFBSExecChannel;
                            }
                            if (nFBSChannel >= 1)
                            {
                                m_nFBSExecChannel = nFBSChannel;
                                ms.WriteByte(Convert.ToByte(nFBSChannel));
                                ms.WriteByte(Convert.ToByte(nFBSCommand));
                                m_dicEventArgs[command] = null;
                                nNumUpdate = 1;
                            }
                        }
                    }
                    break;
                // Only the static time stamp, byte order reversed; unlike ExecuteStore there is no
                // memory number.
                case DataEditCommand.ExecuteStaticStore:
                    if (static_db != null)
                    {
                        byte[] arrTimeBytes = static_db.GetTimeStampBytes();
                        Array.Reverse(arrTimeBytes);

                        ms.Write(arrTimeBytes, 0, arrTimeBytes.Length);
                        nNumUpdate = 1;
                    }
                    break;

                case DataEditCommand.ClearAllMonitor:
                    {
                        // One byte taken from DataDynamic.GetMonitorIDType at build time.
                        ms.WriteByte(Convert.ToByte(DataDynamic.GetMonitorIDType()));
                        nNumUpdate = 1;
                    }
                    break;
                case DataEditCommand.ExecuteMuteAll:
                    {
                        ms.WriteByte(Convert.ToByte(DataDynamic.IsMutingAll ? 0x01 : 0x00));
                        nNumUpdate = 1;
                    }
                    break;

                case DataEditCommand.SendEditStatus:
                    {
                        // Send modified edit mode.
                        ms.WriteByte(Convert.ToByte(DataDynamic.IsInEditing ? 0x01 : 0x00));
                        nNumUpdate = 1;
                    }
                    break;

                // The current PC-connection flag is read at build time, so the frame carries the
                // latest SetPCConnection value, not the one at queue time.
                case DataEditCommand.UpdatePCConnection:
                    {
                        if (static_db != null)
                        {
                            ms.WriteByte(Convert.ToByte(static_db.IsPCConnection() ? 0x01 : 0x00));
                            nNumUpdate = 1;
                        }
                    }
                    break;

                // Table-driven writes. The matching database serialises its pending rows into ms
                // and returns their element IDs, whose count becomes the item count; the IDs and
                // table name are kept for the acknowledgement in NotifyOnReceive.
                default:
                    {
                        if (m_dicDBParamTableNameForSend.ContainsKey(command))
                        {
                            if (param_db != null)
                            {
                                List<int> lstID = param_db.CreateSendEditData(ms, m_dicDBParamTableNameForSend[command]);
                                if (lstID != null && lstID.Count > 0)
                                {
                                    m_lstSendEID = lstID;
                                    m_sSendParamTableName = m_dicDBParamTableNameForSend[command].ToString();
                                }
                                nNumUpdate = lstID.Count;
                            }                            
                        }
                        else if (m_dicDBStaticTableNameForSend.ContainsKey(command))
                        {
                            if (static_db != null)
                            {
                                List<int> lstID = static_db.CreateSendEditData(ms, m_dicDBStaticTableNameForSend[command]);
                                if (lstID != null && lstID.Count > 0)
                                {
                                    m_lstSendEID = lstID;
                                    m_sSendStaticTableName = m_dicDBStaticTableNameForSend[command].ToString();
                                }
                                nNumUpdate = lstID.Count;
                            }
                        }
                        else if (m_dicDBDynamicTableNameForSend.ContainsKey(command))
                        {
                            var dynamic_db = DataDynamic.GetDB(UnitID);
                            if (dynamic_db != null)
                            {
                                List<int> lstID = dynamic_db.CreateSendData(ms, m_dicDBDynamicTableNameForSend[command]);
                                if (lstID != null && lstID.Count > 0)
                                {
                                    m_lstSendEID = lstID;
                                    m_sSendDynamicTableName = m_dicDBDynamicTableNameForSend[command].ToString();
                                }
                                nNumUpdate = lstID.Count;
                            }
                        }
                    }
                    break;
            }
            return nNumUpdate;
        }

        /// <summary>
        /// Routes returned data by command. Parameter and static replies are applied at once.
        /// Parameter read replies are also checked with VerifyEditData against the remote preset
        /// number, and a mismatch sets IsParamDifferent. Dynamic replies are applied later through
        /// the current thread's dispatcher. Commands in no map reach the final switch only when the
        /// first item has at least one byte.
        /// </summary>
        private void OnResponseParam(DataEditCommand command, List<byte[]> lstData)
        {
            var param_db = DataParam.GetDB(UnitID);
            var static_db = DataStatic.GetDB(UnitID);

            if (m_dicDBParamTableNameForSend.ContainsKey(command))
            {
                if (param_db != null)
                {
                    param_db.ApplyEditData(lstData, m_dicDBParamTableNameForSend[command]);
                }
            }
            else if (m_dicDBParamTableNameForQuery.ContainsKey(command))
            {
                if (param_db != null)
                {
                    param_db.ApplyEditData(lstData, m_dicDBParamTableNameForQuery[command]);
                }

                if (param_db != null && !param_db.VerifyEditData(lstData, m_dicDBParamTableNameForQuery[command], static_db.GetRemotePresetNo()))
                {
                    IsParamDifferent = true;
                }
            }
            else if (m_dicDBStaticTableNameForSend.ContainsKey(command))
            {
                if (static_db != null)
                {
                    static_db.ApplyEditData(lstData, m_dicDBStaticTableNameForSend[command]);
                }
            }
            else if (m_dicDBStaticTableNameForQuery.ContainsKey(command))
            {
                if (static_db != null)
                {
                    static_db.ApplyEditData(lstData, m_dicDBStaticTableNameForQuery[command]);
                }
            }
            else if (m_dicDBDynamicTableNameForSend.ContainsKey(command))
            {
                Action<List<byte[]>, DataDynamic.TableName> act = DataDynamic.GetDB(UnitID).ApplyStatusDataAsync;
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, act, lstData, m_dicDBDynamicTableNameForSend[command]);
            }
            else if (m_dicDBDynamicTableNameForQuery.ContainsKey(command))
            {
                Action<List<byte[]>, DataDynamic.TableName> act = DataDynamic.GetDB(UnitID).ApplyStatusDataAsync;
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, act, lstData, m_dicDBDynamicTableNameForQuery[command]);
            }
            else if (lstData.Count > 0 && lstData[0].Length > 0)
            {
                switch (command)
                {
                    case DataEditCommand.QueryEditStatus:
                        // Any nonzero first byte means the device is in edit mode; listeners are
                        // told on every reply, changed or not.
                        IsRemoteEditing = lstData[0][0] == 0x00 ? false : true;
                        if (NotifyEditModeChangedEventHandlers != null)
                        {
                            NotifyEditModeChangedEventHandlers.Invoke(this, new NotifyDataEditEventArgs(this));
                        }
                        break;
                    case DataEditCommand.QueryCobraNetIF:
                        // Each answer schedules the next poll before the status object is updated.
                        m_thTimeout.Start(TIMEOUT.QUERYCOBRAIF, g_nIntervalQueryCobraIF);
                        UnitStatusObj obj = DataDynamic.GetDB(UnitID).GetUnitStatusObj();
                        if (obj != null)
                        {
                            obj.CobraNETIFStatus = lstData[0][0];
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The six fixed queries carry no payload. Their 5-byte array holds U, the command, a
        /// length of 1, and a count byte left at 0 because new arrays are zero-filled. Other
        /// commands are table reads framed like ProcessSend from CreateQueryEditData, and they post
        /// the pump in the same way when there is nothing to read.
        /// </summary>
        private void ProcessQuery(DataEditCommand command)
        {
            switch (command)
            {
                case DataEditCommand.QueryAlive:
                case DataEditCommand.QueryEditStatus:
                case DataEditCommand.QueryPresetNo:
                case DataEditCommand.QueryFBSExecStatus:
                case DataEditCommand.QueryCobraNetIF:
                case DataEditCommand.QueryMuteAll:
                    {
                        byte[] arrData = new byte[5];

                        BinaryWriter bw = new BinaryWriter(new MemoryStream(arrData));
                        bw.Write(ASCIIEncoding.ASCII.GetBytes("U"));
                        bw.Write(Convert.ToByte(command));
                        bw.Write(EndianHelper.Change(Convert.ToInt16(1)));
                        bw.Close();

                        if (!m_thTimeoutDisconnect.IsEnabled((int)TIMEOUT.WAITACK))
                        {
                            m_thTimeout.Start(TIMEOUT.WAITACK, g_nWaitAck);
                        }

                        if (Client != null && Client.Connected)
                        {
                            Client.BeginSend(arrData, null);
                        }
                    }
                    break;

                default:
                    {
                        MemoryStream ms = new MemoryStream(1019);

                        int nNum = CreateQueryEditData(command, ms);

                        if (nNum > 0)
                        {
                            int nDataSize = Convert.ToInt32(ms.Length);
                            byte[] arrData = new byte[5 + nDataSize];

                            BinaryWriter bw = new BinaryWriter(new MemoryStream(arrData));
                            bw.Write(ASCIIEncoding.ASCII.GetBytes("U"));
                            bw.Write(Convert.ToByte(command));
                            bw.Write(EndianHelper.Change(Convert.ToInt16(1 + nDataSize)));
                            bw.Write(Convert.ToByte(nNum));
                            bw.Write(ms.ToArray());
                            bw.Close();

                            if (!m_thTimeoutDisconnect.IsEnabled((int)TIMEOUT.WAITACK))
                            {
                                m_thTimeout.Start(TIMEOUT.WAITACK, g_nWaitAck);
                            }

                            if (Client != null && Client.Connected)
                            {
                                Client.BeginSend(arrData, null);
                            }
                        }
                        else
                        {
                            DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));            
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the item count for a table read and lets the matching database write the request
        /// payload; a command in no query map, or a missing database, gives 0.
        /// </summary>
        private int CreateQueryEditData(DataEditCommand command, MemoryStream ms)
        {
            int nNum = 0;

            if (m_dicDBParamTableNameForQuery.ContainsKey(command))
            {
                var param_db = DataParam.GetDB(UnitID);
                if (param_db != null)
                {
                    nNum = param_db.CreateQueryEditData(ms, m_dicDBParamTableNameForQuery[command]);
                }                
            }
            else if (m_dicDBStaticTableNameForQuery.ContainsKey(command))
            {
                var static_db = DataStatic.GetDB(UnitID);
                if (static_db != null)
                {
                    nNum = static_db.CreateQueryEditData(ms, m_dicDBStaticTableNameForQuery[command]);
                }
            }
            else if (m_dicDBDynamicTableNameForQuery.ContainsKey(command))
            {
                var dynamic_db = DataDynamic.GetDB(UnitID);
                if (dynamic_db != null)
                {
                    nNum = dynamic_db.CreateQueryEditData(ms, m_dicDBDynamicTableNameForQuery[command]);
                }
            }
            return nNum;
        }

        /// <summary>
        /// Passes the request to the parameter database's RetrySend; does nothing when that
        /// database is absent.
        /// </summary>
        public void RetrySend()
        {
            var param_db = DataParam.GetDB(UnitID);
            if (param_db != null)
            {
                param_db.RetrySend();
            }
        }

        /// <summary>
        /// Heartbeat interval from the PCConnection value under IntervalSettings for this
        /// application's profile, falling back to g_nIntervalLiveCheck.
        /// </summary>
        private int GetIntervalLiveCheck()
        {
            return ProfileHelper.GetProfileInt(m_sAppName, "IntervalSettings", "PCConnection",
                g_nIntervalLiveCheck);
        }

        /// <summary>
        /// Starts the end-connect wait with the interface-poll interval. NotifyReadyEndConnect
        /// fires on expiry, or sooner when a store, preset or trash reply arrives.
        /// </summary>
        public void PrepareToPendingEndConnect()
        {
            m_thTimeout.Start(TIMEOUT.PENDINGENDCONNECT, g_nIntervalQueryCobraIF);            
        }

        /// <summary>
        /// PCtoSP makes the remote state follow local editing; any other direction makes both
        /// states follow IsParamDifferent. Example: local editing off, remote on, IsParamDifferent
        /// false: the remote value differs, so IsRemoteEditing becomes false and
        /// SetEditStatus(false, true) is called.
        /// </summary>
        public void SyncEditStatus(NetworkConfig.DIRECTION dirForce)
        {
            if (dirForce == NetworkConfig.DIRECTION.PCtoSP)
            {
                IsRemoteEditing = DataDynamic.IsInEditing;
                DataDynamic.SetEditStatus(DataDynamic.IsInEditing, true);
            }
            else
            {
                if (DataDynamic.IsInEditing != IsParamDifferent || IsRemoteEditing != IsParamDifferent)
                {
                    IsRemoteEditing = IsParamDifferent;
                    DataDynamic.SetEditStatus(IsParamDifferent, true);
                }
            }
        }
    }
}
