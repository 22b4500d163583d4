/*
 * Holds each processor unit's setup tables, plus the project-wide settings that every unit keeps
 * its own copy of. The static constructor builds one DataStatic per unit ID into m_dicDB. The
 * static Set methods for shared settings write into every instance's table, stamp every unit and
 * raise TimeStampChanged on each, while most static getters read one copy picked through SharedDB.
 * Per-unit data goes through instance members that look up this object's table in m_dicDBParam by
 * the name registered for its type. Tables are filled from a binary stream (Load, Import) or an
 * SQLite file (LoadFromFile) and written back with Save; tables newer than the file's version are
 * initialized instead of read. Send and query flag tables record which element IDs still have to
 * be sent or queried, and the edit-data methods read and clear those flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Net;
using System.Runtime.CompilerServices;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Each instance wraps one processor unit's tables in m_dicDBParam. The static side holds the
    /// instances themselves, the current memory number, the memory objects and the address caches
    /// that all units share.
    /// </summary>
    public class DataStatic : DataBase
    {
        /// <summary>
        /// Member names, through ToString, are the keys of m_dicDBParam and of the flag tables. The
        /// edit-data methods look tables up with name.ToString(), and the static constructor
        /// registers each table type under the same string, so renaming a member changes both.
        /// </summary>
        public enum TableName
        {
            /// <summary>
            /// This name is registered for the DBGlobalTimeStamp type, so member names here are not
            /// always the class names.
            /// </summary>
            DBTimeStamp,
            DBName,
            DBPresetInfo,
            DBPowerOnMemory,
            DBContactClosure,
            DBFaderModuleAssign,
            DBConsoleChAssign,
            DBConsoleFuncSwAssign,
            DBCobraBundle,
            DBCobraSubFormat,
            DBCobraConductorPriority,
            DBSyncMode,
            DBAuxComm,
            DBProcessor,
            DBConsole,
            DBConsoleName,
            DBConsoleKnob,
            DBInitialFaderLayer,
            DBPasscode,
            DBSecurity,
            DBBoxProtection,
            DBChangeSafeCh,
            DBChangeSafeMatrix,
            DBChangeSafePreset,
            DBFaderLayerOfPreset,
            DBChangeSafe,
        }

        // *****
        // Handler
        // *****

        private EventHandler<RowUpdatedEventArgs> m_handlerSendFlag;

        private EventHandler<RowUpdatedEventArgs> m_handlerQueryFlag;

        /// <summary>
        /// MethodImplOptions.Synchronized locks this instance while a handler is added or removed;
        /// raising the event reads m_handlerSendFlag without that lock. Subscribers receive the
        /// RowUpdated events of the send-flag table's data adapters, forwarded by
        /// adptSendFlag_RowUpdated.
        /// </summary>
        public event EventHandler<RowUpdatedEventArgs> SendFlagUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerSendFlag += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerSendFlag -= value;
            }
        }

        /// <summary>
        /// Same pattern for the query-flag table's adapters, forwarded by adptQueryFlag_RowUpdated.
        /// </summary>
        public event EventHandler<RowUpdatedEventArgs> QueryFlagUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerQueryFlag += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerQueryFlag -= value;
            }
        }

        /// <summary>
        /// Flag tables keyed by table name and element ID. Only the unit constructor creates them,
        /// so they stay null in instances built by the three-argument constructor.
        /// </summary>
        private DBSendFlag m_dbSendFlag = null;

        private DBQueryFlag m_dbQueryFlag = null;

        private EventHandler m_handlerUnitStatusChanged;

        /// <summary>
        /// Raised with this unit as sender from OnCompleteLoading when no load is in progress.
        /// </summary>
        public event EventHandler UnitStatusChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerUnitStatusChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerUnitStatusChanged -= value;
            }
        }

        private EventHandler m_handlerTimeStampChanged;

        /// <summary>
        /// Per-unit setters raise this with this unit as sender after stamping it.
        /// FireTimeStampChanged raises it on every instance in m_dicDB after a shared setter has
        /// stamped all units.
        /// </summary>
        public event EventHandler TimeStampChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerTimeStampChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerTimeStampChanged -= value;
            }
        }

        /// <summary>
        /// One NameBaseObj per channel area, created in the unit constructor. SetNames, SetName and
        /// OnCompleteLoading call NotifyUpdatedName on these objects after names change.
        /// </summary>
        private Dictionary<ChannelAreaInfo, NameBaseObj> m_dicNameObj = null;

        /// <summary>
        /// One change-safe group object per channel area. SetChangeSafeCh, ClearChangeSafeGroupCh,
        /// EnableChangeSafe and OnCompleteLoading notify these objects.
        /// </summary>
        private Dictionary<ChannelAreaInfo, ChangeSafeGroupChBaseObj> m_dicChangeSafeGroupChObj = null;

        /// <summary>
        /// One ContactNameObj per contact area. RefreshContactName and OnCompleteLoading notify
        /// these objects.
        /// </summary>
        private Dictionary<ContactAreaInfo, ContactNameObj> m_dicContactNameObj = null;

        /// <summary>
        /// Matrix cell objects, reached by GetChangeSafeGroupMatrixBaseObj and all notified at once
        /// by ClearChangeSafeGroupMatrix.
        /// </summary>
        private ChangeSafeGroupMatrixBaseObjCollection m_listChangeSafeGroupMatrixobj = null;

        /// <summary>
        /// The static events lock the DataStatic type for add and remove. Their subscribers are
        /// shared by all units rather than held per instance.
        /// </summary>
        private static EventHandler m_handlerMemoryNoChanged;

        /// <summary>
        /// NotifyMemoryNoChanged raises this with a null sender, and OnCompleteInitializing raises
        /// it with the unit as sender.
        /// </summary>
        public static event EventHandler MemoryNoChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerMemoryNoChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerMemoryNoChanged -= value;
            }
        }

        private static EventHandler m_handlerSendMemoryNo;

        /// <summary>
        /// Raised by SetCurrentMemoryNo only when bSend is true. The arguments are a
        /// NotifyChangeMemoryEventArgs, passed as EventArgs, that carries whether the number
        /// already current was recalled again.
        /// </summary>
        public static event EventHandler SendMemoryNo
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerSendMemoryNo += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerSendMemoryNo -= value;
            }
        }

        private static EventHandler m_handlerPowerOnMemoryChanged;

        /// <summary>
        /// Raised by SetPowerOnMemoryNo and by the completion hooks OnCompleteInitializing and
        /// OnCompleteLoadingAll.
        /// </summary>
        public static event EventHandler PowerOnMemoryChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerPowerOnMemoryChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerPowerOnMemoryChanged -= value;
            }
        }

        private static EventHandler m_handlerInitialFaderLayerChanged;

        /// <summary>
        /// Raised by SetInitialFaderLayer and by the completion hooks.
        /// </summary>
        public static event EventHandler InitialFaderLayerChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerInitialFaderLayerChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerInitialFaderLayerChanged -= value;
            }
        }

        private static EventHandler m_handlerEnableChangeSafeChanged;

        /// <summary>
        /// Every raise in this class passes a null sender, including the one in the instance method
        /// OnCompleteInitializing.
        /// </summary>
        public static event EventHandler EnableChangeSafeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_handlerEnableChangeSafeChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_handlerEnableChangeSafeChanged -= value;
            }
        }

        // *****
        // Constructor
        // *****

        public DataStatic(UnitIDType nUnitID)
            : base(nUnitID, null)
        {
            // Any exception here is logged and swallowed. The instance still reaches m_dicDB from
            // the static constructor, and every field assigned after the failing step stays null.
            try
            {
                // Both flag tables use the base class's Connection. Their NotifyDataAdapterEvent
                // handlers attach RowUpdated forwarding to each data adapter the tables create.
                m_dbSendFlag = new DBSendFlag(Connection, "DBSendFlag", nUnitID);
                m_dbSendFlag.NotifyDataAdapterEvent += new EventHandler<NotifyDataAdapterEventArgs>(m_dbSendFlag_NotifyDataAdapterEvent);

                m_dbQueryFlag = new DBQueryFlag(Connection, "DBQueryFlag", nUnitID);
                m_dbQueryFlag.NotifyDataAdapterEvent += new EventHandler<NotifyDataAdapterEventArgs>(m_dbQueryFlag_NotifyDataAdapterEvent);

                // Registers one table per type from the five version groups, under that group's
                // string. m_dicTableName is still empty while the static constructor builds these
                // instances, so the names come straight from TableTypeEnumeration.
                foreach (KeyValuePair<Type, string> kvp in TableTypeEnumeration())
                {
                    InitTable(kvp.Key, kvp.Value, nUnitID);
                }

                m_dicNameObj = new Dictionary<ChannelAreaInfo, NameBaseObj>();
                m_dicChangeSafeGroupChObj = new Dictionary<ChannelAreaInfo, ChangeSafeGroupChBaseObj>();

                foreach (ChannelAreaInfo chnlAreaInfo in ChannelAreaInfo.ChannelAreaInfoEnumeration())
                {
                    // Each channel area gets its own name object and change-safe group object
                    // bound to this unit. The setters notify these objects after a change.
                    m_dicNameObj[chnlAreaInfo] = new NameBaseObj(this, chnlAreaInfo);
                    m_dicChangeSafeGroupChObj[chnlAreaInfo] = new ChangeSafeGroupChBaseObj(this, chnlAreaInfo);
                }

                m_listChangeSafeGroupMatrixobj = new ChangeSafeGroupMatrixBaseObjCollection(this, UnitID);

                m_dicContactNameObj = new Dictionary<ContactAreaInfo, ContactNameObj>();
                foreach (ContactAreaInfo cntcAreaInfo in ContactAreaInfo.ContactAreaInfoEnumeration())
                {
                    m_dicContactNameObj[cntcAreaInfo] = new ContactNameObj(this, cntcAreaInfo);
                }

                // These two values live in no table, so Load, Import and Save never touch them. An
                // instance from the three-argument constructor keeps the defaults 0 and false.
                m_nRemotePresetNo = 1;
                m_bConnecting = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Builds a detached instance that holds only the tables: no flag tables, name objects or
        /// change-safe objects. It is not put into m_dicDB, so the static getters and setters never
        /// see it. CreateBackupFile uses it to convert a received file.
        /// </summary>
        public DataStatic(UnitIDType nUnitID, Stream fs, string sFilePath)
            : base(nUnitID, null)
        {
            foreach (KeyValuePair<Type, string> kvp in TableTypeEnumeration())
            {
                InitTable(kvp.Key, kvp.Value, nUnitID);
            }
        }

        // *****
        // Static
        // *****

        private static int m_nCurrentMemoryNo = -1;

        /// <summary>
        /// Fallback for GetProcessorIPAddress when no unit's DBProcessor reports a non-zero
        /// address. SetProcessorIPAddress writes it together with the tables.
        /// </summary>
        private static Dictionary<UnitIDType, IPAddress> m_dicProcessorIPAddress;

        /// <summary>
        /// One MemoryBaseObj per number from DataConst.MemoryEnumeration. GetMemoryObj indexes it
        /// directly, so an unknown number throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<int, MemoryBaseObj> m_dicMemoryObj;

        private static Dictionary<ConsoleIDType, IPAddress> m_dicConsoleIPAddress;

        private static Dictionary<ConsoleIDType, bool> m_dicConsoleConnection;

        /// <summary>
        /// Registry of every unit's instance, filled once by the static constructor from
        /// DataConst.UnitIDEnumeration. It holds an entry for every unit ID, enabled or not, so
        /// shared setters that loop over it also write into the tables of units that are not
        /// enabled.
        /// </summary>
        private static Dictionary<UnitIDType, DataStatic> m_dicDB = new Dictionary<UnitIDType, DataStatic>();

        /// <summary>
        /// Maps each table type to its registered name. The map is shared by all units, because
        /// every instance registers the same names.
        /// </summary>
        private static Dictionary<Type, string> m_dicTableName = new Dictionary<Type, string>();

        /// <summary>
        /// The five groups sort table types by file version. Load, Import and LoadFromFile
        /// initialize a group's tables instead of reading them when the file's version is below the
        /// group's number. For a version 5 file, for example, groups 2, 3 and 4 are read and the
        /// tables of groups 6 and 9 are initialized.
        /// </summary>
        private static readonly Dictionary<Type, string> tbFileVer2 = new Dictionary<Type, string>();
        private static readonly Dictionary<Type, string> tbFileVer3 = new Dictionary<Type, string>();
        private static readonly Dictionary<Type, string> tbFileVer4 = new Dictionary<Type, string>();
        private static readonly Dictionary<Type, string> tbFileVer6 = new Dictionary<Type, string>();
        private static readonly Dictionary<Type, string> tbFileVer9 = new Dictionary<Type, string>();

        /// <summary>
        /// Order matters here. The version groups must be filled before the unit instances are
        /// built, because their constructor calls TableTypeEnumeration. The instances are built
        /// before m_dicTableName, m_dicMemoryObj and the IP maps are filled or created, so anything
        /// the instance constructor reaches would find m_dicTableName empty and the other maps
        /// null.
        /// </summary>
        static DataStatic()
        {
            tbFileVer2[typeof(DBGlobalTimeStamp)] = TableName.DBTimeStamp.ToString();
            tbFileVer2[typeof(DBName)] = TableName.DBName.ToString();
            tbFileVer2[typeof(DBPresetInfo)] = TableName.DBPresetInfo.ToString();
            tbFileVer2[typeof(DBPowerOnMemory)] = TableName.DBPowerOnMemory.ToString();
            tbFileVer2[typeof(DBContactClosure)] = TableName.DBContactClosure.ToString();
            tbFileVer2[typeof(DBFaderModuleAssign)] = TableName.DBFaderModuleAssign.ToString();
            tbFileVer2[typeof(DBConsoleChAssign)] = TableName.DBConsoleChAssign.ToString();
            tbFileVer2[typeof(DBConsoleFuncSwAssign)] = TableName.DBConsoleFuncSwAssign.ToString();
            tbFileVer2[typeof(DBCobraBundle)] = TableName.DBCobraBundle.ToString();
            tbFileVer2[typeof(DBSyncMode)] = TableName.DBSyncMode.ToString();
            tbFileVer2[typeof(DBAuxComm)] = TableName.DBAuxComm.ToString();

            tbFileVer3[typeof(DBProcessor)] = TableName.DBProcessor.ToString();
            tbFileVer3[typeof(DBConsole)] = TableName.DBConsole.ToString();
            tbFileVer3[typeof(DBConsoleName)] = TableName.DBConsoleName.ToString();
            tbFileVer3[typeof(DBConsoleKnob)] = TableName.DBConsoleKnob.ToString();

            tbFileVer4[typeof(DBInitialFaderLayer)] = TableName.DBInitialFaderLayer.ToString();

            tbFileVer6[typeof(DBCobraSubFormat)] = TableName.DBCobraSubFormat.ToString();
            tbFileVer6[typeof(DBCobraConductorPriority)] = TableName.DBCobraConductorPriority.ToString();

            tbFileVer9[typeof(DBPasscode)] = TableName.DBPasscode.ToString();
            tbFileVer9[typeof(DBSecurity)] = TableName.DBSecurity.ToString();
            tbFileVer9[typeof(DBBoxProtection)] = TableName.DBBoxProtection.ToString();
            tbFileVer9[typeof(DBChangeSafeCh)] = TableName.DBChangeSafeCh.ToString();
            tbFileVer9[typeof(DBChangeSafeMatrix)] = TableName.DBChangeSafeMatrix.ToString();
            tbFileVer9[typeof(DBChangeSafePreset)] = TableName.DBChangeSafePreset.ToString();
            tbFileVer9[typeof(DBFaderLayerOfPreset)] = TableName.DBFaderLayerOfPreset.ToString();
            tbFileVer9[typeof(DBChangeSafe)] = TableName.DBChangeSafe.ToString();

            foreach (UnitIDType processorID in DataConst.UnitIDEnumeration())
            {
                // An instance is created for every unit ID, whether or not the unit is later
                // enabled.
                m_dicDB[processorID] = new DataStatic(processorID);
            }

            // Table Name (all)

            foreach (KeyValuePair<Type, string> kvp in TableTypeEnumeration())
            {
                // Because every instance's m_dicDBParam uses these same names, the Get DB helpers
                // can read another instance's table through this one map.
                m_dicTableName[kvp.Key] = kvp.Value;
            }

            // Memory Object

            m_dicMemoryObj = new Dictionary<int, MemoryBaseObj>();
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                m_dicMemoryObj[nMemoryNo] = new MemoryBaseObj(nMemoryNo);
            }

            // Replaces the initializer's -1, so CurrentMemoryNo reads 1 before anything is loaded.
            m_nCurrentMemoryNo = 1;

            // Processor IP

            m_dicProcessorIPAddress = new Dictionary<UnitIDType, System.Net.IPAddress>();

            // Console IP

            m_dicConsoleIPAddress = new Dictionary<ConsoleIDType, System.Net.IPAddress>();
            m_dicConsoleConnection = new Dictionary<ConsoleIDType, bool>();
        }

        /// <summary>
        /// Shared by all units. SetCurrentMemoryNo writes it with a range check; Load writes it
        /// from the stream header and the power-on memory without one.
        /// </summary>
        public static int CurrentMemoryNo
        {
            get { return m_nCurrentMemoryNo; }
        }

        // *****
        // Database
        // *****

        private DBGlobalTimeStamp DBTimeStamp
        {
            // Reads this unit's own time-stamp table. GetTimeStamp and both CloneSetup paths use
            // it.
            get { return m_dicDBParam[m_dicTableName[typeof(DBGlobalTimeStamp)]] as DBGlobalTimeStamp; }
        }

        private DBName DBName
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBName)]] as DBName; }
        }

        /// <summary>
        /// Where the shared tables are read: the first existing unit, since only the project's
        /// own units are filled (loaded, received or imported); while there is none, the first
        /// entry, which the static setters fill as well.
        /// </summary>
        private static IEnumerable<DataStatic> SharedDB
            => m_dicDB.Values.Where(db => IsExistingUnitID(db.UnitID)).Concat(m_dicDB.Values);

        private static DBPresetInfo DBPresetInfo
        {
            get
            {
                // Shared table. Every unit holds the same copy, kept equal by the static setters,
                // so the first existing unit is read (SharedDB).
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBPresetInfo)]] as DBPresetInfo;
                }
                // Reached only when m_dicDB is empty, since SharedDB ends with every entry of
                // m_dicDB.
                return null;
            }
        }

        private static DBPowerOnMemory DBPowerOnMemory
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBPowerOnMemory)]] as DBPowerOnMemory;
                }
                return null;
            }
        }

        /// <summary>
        /// Each unit has its own contact-closure table, but SetContactClosureInfo writes the same
        /// record into every unit's copy.
        /// </summary>
        private DBContactClosure DBContactClosure
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBContactClosure)]] as DBContactClosure; }
        }

        private DBFaderModuleAssign DBFaderModuleAssign
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBFaderModuleAssign)]] as DBFaderModuleAssign; }
        }

        private static DBConsoleChAssign DBConsoleChAssign
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleChAssign)]] as DBConsoleChAssign;
                }
                return null;
            }
        }

        private static DBConsoleFuncSwAssign DBConsoleFuncSwAssign
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleFuncSwAssign)]] as DBConsoleFuncSwAssign;
                }
                return null;
            }
        }

        /// <summary>
        /// Read and written only through this instance, by GetCobraBundleNo and SetCobraBundleNo.
        /// </summary>
        private DBCobraBundle DBCobraBundle
        {
            get
            {
                return m_dicDBParam[m_dicTableName[typeof(DBCobraBundle)]] as DBCobraBundle;
            }
        }

        private DBCobraConductorPriority DBCobraConductorPriority
        {
            get
            {
                return m_dicDBParam[m_dicTableName[typeof(DBCobraConductorPriority)]] as DBCobraConductorPriority;
            }
        }

        /// <summary>
        /// Read from the first unit that DataConfig reports as using CobraNet, not from SharedDB.
        /// It is null when that query gives NONE or a unit that is not enabled, and then
        /// GetCobraLatency and GetCobraResolution return 0.
        /// </summary>
        private static DBCobraSubFormat DBCobraSubFormat
            => DataConfig.GetUnitIDTypeUsingCobraNetAtFirst()
                    is var unitID && unitID != UnitIDType.NONE && IsExistingUnitID(unitID)
                    ? GetDB(unitID).m_dicDBParam[m_dicTableName[typeof(DBCobraSubFormat)]] as DBCobraSubFormat
                    : null;

        // for Aux & RS-422
        private DBAuxComm DBAuxComm
        {
            get
            {
                return m_dicDBParam[m_dicTableName[typeof(DBAuxComm)]] as DBAuxComm;
            }
        }

        private static DBConsoleName DBConsoleName
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleName)]] as DBConsoleName;
                }
                return null;
            }
        }

        private static DBConsoleKnob DBConsoleKnob
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleKnob)]] as DBConsoleKnob;
                }
                return null;
            }
        }

        private static DBConsole DBConsole
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBConsole)]] as DBConsole;
                }
                return null;
            }
        }

        private static DBInitialFaderLayer DBInitialFaderLayer
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBInitialFaderLayer)]] as DBInitialFaderLayer;
                }
                return null;
            }
        }

        /// <summary>
        /// Per-unit box protection. SetProtectionLevel changes it without touching the time stamp.
        /// </summary>
        private DBBoxProtection DBBoxProtection
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBBoxProtection)]] as DBBoxProtection; }
        }

        private static DBPasscode DBPasscode
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBPasscode)]] as DBPasscode;
                }
                return null;
            }
        }

        private static DBSecurity DBSecurity
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBSecurity)]] as DBSecurity;
                }
                return null;
            }
        }

        /// <summary>
        /// Per-unit change-safe channel groups. The instance setters change this unit's copy but
        /// stamp every unit.
        /// </summary>
        private DBChangeSafeCh DBChangeSafeCh
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBChangeSafeCh)]] as DBChangeSafeCh; }
        }

        private DBChangeSafeMatrix DBChangeSafeMatrix
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBChangeSafeMatrix)]] as DBChangeSafeMatrix; }
        }

        private static DBChangeSafePreset DBChangeSafePreset
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBChangeSafePreset)]] as DBChangeSafePreset;
                }
                return null;
            }
        }

        private static DBFaderLayerOfPreset DBFaderLayerOfPreset
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBFaderLayerOfPreset)]] as DBFaderLayerOfPreset;
                }
                return null;
            }
        }

        private static DBChangeSafe DBChangeSafe
        {
            get
            {
                foreach (DataStatic db in SharedDB)
                {
                    return db.m_dicDBParam[m_dicTableName[typeof(DBChangeSafe)]] as DBChangeSafe;
                }
                return null;
            }
        }

        // *****
        // Others
        // *****

        public void LoadFromFile(string sFilePath, uint nFileVersion)
        {
            // Reads, inside one transaction, every table that implements IRequireFileIO; all
            // tables share one command bound to that transaction. Tables without that interface
            // are skipped. Tables from groups newer than nFileVersion are initialized instead of
            // read. Group 2 tables are read whatever the version, since no check below 3 is made
            // here.
            using (SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0}", sFilePath)))
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    SQLiteCommand cmd = conn.CreateCommand();
                    cmd.Transaction = tran;
                    foreach (DBTableBase dbt in m_dicDBParam.Values)
                    {
                        IRequireFileIO dbfio = dbt as IRequireFileIO;
                        if (dbfio != null)
                        {
                            IRequireInitialize dbinitf = null;
                            // The checks do not stop at the first match. Every matching check
                            // assigns the same cast, so the result does not depend on which group
                            // matched.
                            if (nFileVersion < 9 && tbFileVer9.ContainsKey(dbt.GetType()))
                            {
                                dbinitf = dbt as IRequireInitialize;
                            }
                            if (nFileVersion < 6 && tbFileVer6.ContainsKey(dbt.GetType()))
                            {
                                dbinitf = dbt as IRequireInitialize;
                            }
                            if (nFileVersion < 4 && tbFileVer4.ContainsKey(dbt.GetType()))
                            {
                                dbinitf = dbt as IRequireInitialize;
                            }
                            if (nFileVersion < 3 && tbFileVer3.ContainsKey(dbt.GetType()))
                            {
                                dbinitf = dbt as IRequireInitialize;
                            }
                            if (dbinitf == null)
                            {
                                try
                                {
                                    dbfio.Load(cmd, nFileVersion);
                                }
                                catch (Exception exLoad)
                                {
                                    LoggingHelper.ErrorLog(exLoad);
                                    try
                                    {
                                        // After a failed read, only tables from the version 9
                                        // group are reinitialized. Other tables keep whatever
                                        // state the failed Load left, and the error is logged
                                        // instead of raised.
                                        if (tbFileVer9.ContainsKey(dbt.GetType()))
                                        {
                                            dbinitf = dbt as IRequireInitialize;
                                        }
                                        if (dbinitf != null)
                                        {
                                            dbinitf.Initialize();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggingHelper.ErrorLog(ex);
                                    }
                                }
                            }
                            else
                            {
                                // An exception from Initialize here is not caught, so it leaves
                                // the method before Commit.
                                dbinitf.Initialize();
                            }
                        }
                    }

                    // Commit runs only after every table has been handled. Leaving the using block
                    // early disposes the transaction without committing it.
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Converts a received static setup into a stream of nFileVersion. The data is read at
        /// nReceivedFileVersion from the SQLite file named by sFilePath plus static.db, unit ID1 is
        /// marked enabled in the detached copy, and the result is written to fs. Neither m_dicDB
        /// nor any shared copy is touched.
        /// </summary>
        public static void CreateBackupFile(UnitIDType nUnitID, Stream fs, string sFilePath, uint nFileVersion, uint nReceivedFileVersion)
        {
            DataStatic ds = new DataStatic(nUnitID, fs, sFilePath);
            // Plain string concatenation, so sFilePath must already end with a path separator for
            // the file to be found inside that folder.
            ds.LoadFromFile(sFilePath + @"static.db", nReceivedFileVersion);
            DBProcessor dbp = ds.m_dicDBParam[m_dicTableName[typeof(DBProcessor)]] as DBProcessor;
            if (dbp != null)
            {
                dbp.Enable(UnitIDType.ID1, true);
            }
            // Save takes its header from the static CurrentMemoryNo, not from anything in the
            // received file.
            ds.Save(fs, nFileVersion);
        }

        // *****
        // Overrides
        // *****

        public static DataStatic GetDB(UnitIDType nUnitID)
        {
            // Returns null only for an ID that was not in DataConst.UnitIDEnumeration when the
            // static constructor ran.
            if (!m_dicDB.ContainsKey(nUnitID))
            {
                return null;
            }
            return m_dicDB[nUnitID];
        }

        public long GetTimeStamp()
        {
            return DBTimeStamp.GetTimeStamp();
        }

        /// <summary>
        /// Skips all work when this unit's stamp already equals nLastUpdate, even if the data
        /// differ. Otherwise each IUnitGlobalData table that differs from the reference unit is
        /// cloned. The stamp is set to nLastUpdate only when something was cloned, so an unchanged
        /// unit keeps its older stamp.
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID, long nLastUpdate)
        {
            if (DBTimeStamp.GetTimeStamp() != nLastUpdate)
            {
                bool bChanged = false;
                foreach (DBTableBase db in m_dicDBParam.Values)
                {
                    IUnitGlobalData ugd = db as IUnitGlobalData;
                    if (ugd != null && !ugd.HasSameUnitGlobalData(nRefUnitID))
                    {
                        ugd.CloneSetup(nRefUnitID);
                        bChanged = true;
                    }
                }
                if (bChanged)
                {
                    DBTimeStamp.SetTimeStamp(nLastUpdate);
                }
            }
        }

        public static void CloneSetup(UnitIDType nUnitID, UnitIDType nRefUnitID)
        {
            if (IsExistingUnitID(nUnitID))
            {
                DataStatic db = GetDB(nUnitID);
                if (db != null)
                {
                    // nRefUnitID must be a key of m_dicDB, because its time stamp is read without
                    // a null check.
                    db.CloneSetup(nRefUnitID, GetDB(nRefUnitID).GetTimeStamp());
                }
            }
        }

        /// <summary>
        /// Same cloning as CloneSetup but without the time-stamp shortcut. It does nothing unless
        /// nRefUnitID is enabled somewhere, and it copies the reference unit's stamp whenever a
        /// table was cloned.
        /// </summary>
        public void CloneSetupCertainly(UnitIDType nRefUnitID)
        {
            if (IsExistingUnitID(nRefUnitID))
            {
                DataStatic dsRef = GetDB(nRefUnitID);
                if (dsRef != null)
                {
                    bool bChanged = false;
                    foreach (DBTableBase db in m_dicDBParam.Values)
                    {
                        IUnitGlobalData ugd = db as IUnitGlobalData;
                        if (ugd != null && !ugd.HasSameUnitGlobalData(nRefUnitID))
                        {
                            ugd.CloneSetup(nRefUnitID);
                            bChanged = true;
                        }
                    }
                    if (bChanged)
                    {
                        DBTimeStamp.SetTimeStamp(dsRef.GetTimeStamp());
                    }
                }
            }
        }

        /// <summary>
        /// True when no IUnitGlobalData table differs from the reference unit. Tables of other
        /// kinds are ignored, so an instance with none of them always counts as equal.
        /// </summary>
        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            foreach (DBTableBase db in m_dicDBParam.Values)
            {
                IUnitGlobalData ugd = db as IUnitGlobalData;
                if (ugd != null && !ugd.HasSameUnitGlobalData(nRefUnitID))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Takes the list's first ID as master and clones its unit-global data into every other
        /// listed unit that is enabled and differs. Returns true when at least one unit was cloned.
        /// An empty list, or one holding only the master, returns false.
        /// </summary>
        public static bool SyncUnitGlobalData(List<UnitIDType> lstTargetUnitID)
        {
            bool bResult = false;
            UnitIDType nMasterUnitID = UnitIDType.NONE;
            // The loop runs at most once and only captures the first element as master.
            foreach (UnitIDType processorID in lstTargetUnitID)
            {
                nMasterUnitID = processorID;
                break;
            }
            if (nMasterUnitID != UnitIDType.NONE)
            {
                foreach (UnitIDType nTargetUnitID in lstTargetUnitID)
                {
                    if (nMasterUnitID != nTargetUnitID
                        && IsExistingUnitID(nTargetUnitID))
                    {
                        DataStatic db = GetDB(nTargetUnitID);
                        if (db != null && !db.HasSameUnitGlobalData(nMasterUnitID))
                        {
                            db.CloneSetupCertainly(nMasterUnitID);
                            bResult = true;
                        }
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// For each output contact of the active unit that is set to OF_ConsoleSwitch, looks at
        /// every other enabled unit. Any of its output contacts with the same function, Position
        /// and Selection but a different Control gets the active contact's whole info.
        /// GetDB(nActiveUnitID) is used without a null check, so the active ID must be in m_dicDB.
        /// </summary>
        public static void CloneContactClosureSetupForConsoleSwitch(UnitIDType nActiveUnitID)
        {
            foreach (PhysicalNo nPhyNo in DataConst.ControlSlotEnumeration())
            {
                foreach (int nChannel in DataConst.ContactClosureOutputChannelEnumeration())
                {
                    ContactClosureInfo cciActive = GetDB(nActiveUnitID).GetContactClosureInfo(nPhyNo, true, nChannel);
                    if (cciActive.Function == CCFunction.OF_ConsoleSwitch)
                    {
                        foreach (UnitIDType nTargetUnitID in DataConst.UnitIDEnumeration())
                        {
                            if (nActiveUnitID != nTargetUnitID
                                && IsExistingUnitID(nTargetUnitID))
                            {
                                DataStatic db = GetDB(nTargetUnitID);
                                if (db != null)
                                {
                                    foreach (PhysicalNo nSubPhyNo in DataConst.ControlSlotEnumeration())
                                    {
                                        foreach (int nSubChannel in DataConst.ContactClosureOutputChannelEnumeration())
                                        {
                                            ContactClosureInfo cciNonActive = db.GetContactClosureInfo(nSubPhyNo, true, nSubChannel);
                                            // Only the Control field may differ; a contact
                                            // matching in every tested field is left alone, which
                                            // keeps repeated calls from writing again.
                                            if (cciNonActive.Function == CCFunction.OF_ConsoleSwitch
                                                && cciActive.Position == cciNonActive.Position
                                                && cciActive.Selection == cciNonActive.Selection
                                                && cciActive.Control != cciNonActive.Control)
                                            {
                                                // Called on db, SetContactClosureInfo writes under
                                                // db's unit ID into the tables of all units,
                                                // refreshes db's contact name and stamps db.
                                                db.SetContactClosureInfo(nSubPhyNo, true, nSubChannel, cciActive);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void Initialize(DateTime dtUpdate)
        {
            // m_bInLoading stays set for the whole call, so OnCompleteInitializing and
            // OnCompleteLoading raise nothing if they run before it is cleared.
            m_bInLoading = true;
            base.Initialize(dtUpdate);

            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                // Each address is read through the static getters, which search every unit's table
                // and fall back to the static caches. It is then written back into every unit, so
                // this unit's tables get the addresses known elsewhere. Console addresses follow
                // the same path below.
                SetProcessorIPAddress(nUnitID, GetProcessorIPAddress(nUnitID));
            }

            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                SetConsoleIPAddress(nConsoleID, GetConsoleIPAddress(nConsoleID));
            }

            // Marks this unit enabled in every unit's DBProcessor, so IsExistingUnitID reports it
            // from now on.
            SetEnableProcessorID(UnitID, true);

            // Must follow the address and enable calls. Each of those stamps every unit with
            // UtcNow, and only this line sets this unit's stamp to dtUpdate.
            SetTimeStampValue(dtUpdate);

            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                // Creates send-flag and then query-flag entries for every table name in
                // m_dicDBParam.
                m_dbSendFlag.Create(kvp.Key);
            }

            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                m_dbQueryFlag.Create(kvp.Key);
            }

            // Memory objects are shared by all units, so their names and fade times are notified
            // again for every initialized unit.
            foreach (MemoryBaseObj mbo in m_dicMemoryObj.Values)
            {
                mbo.NotifyUpdatedName();
                mbo.NotifyUpdatedFadeTime();
            }

            m_bInLoading = false;
        }

        /// <summary>
        /// Reads a stream written by Save: the memory-number header, then each table in
        /// m_dicDBParam.Values order. Loading is marked in progress until the tables and flags are
        /// rebuilt.
        /// </summary>
        public void Load(Stream ms, uint nFileVersion)
        {
            m_bInLoading = true;
            BinaryReader br = new BinaryReader(ms);
            // The int32 header written by Save becomes the current memory number without the range
            // check of SetCurrentMemoryNo and without raising MemoryNoChanged.
            int nMemoryNo = br.ReadInt32();
            if (m_nCurrentMemoryNo != nMemoryNo)
            {
                m_nCurrentMemoryNo = nMemoryNo;
            }

            foreach (DBTableBase db in m_dicDBParam.Values)
            {
                IRequireInitialize dbinitf = null;
                // A table from a group newer than nFileVersion is initialized and the stream is
                // not read for it; a version 3 file, for example, skips groups 4, 6 and 9. Below
                // version 2, DBPowerOnMemory is initialized as well.
                if (nFileVersion < 9 && tbFileVer9.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 6 && tbFileVer6.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 4 && tbFileVer4.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 3 && tbFileVer3.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 2 && db.GetType() == typeof(DBPowerOnMemory))
                {
                    dbinitf = db as IRequireInitialize;
                }

                if (dbinitf == null)
                {
                    db.Load(ms, nFileVersion);
                    // After a normal read, older files also get partial upgrades: Initialize4
                    // below version 4 and Initialize6 below version 6, for tables that implement
                    // those interfaces.
                    if (nFileVersion < 4 && typeof(IRequireInitialize4).IsInstanceOfType(db))
                    {
                        IRequireInitialize4 dbinitf4 = db as IRequireInitialize4;
                        dbinitf4.Initialize4();
                    }
                    if (nFileVersion < 6 && typeof(IRequireInitialize6).IsInstanceOfType(db))
                    {
                        IRequireInitialize6 dbinitf6 = db as IRequireInitialize6;
                        dbinitf6.Initialize6();
                    }
                }
                else
                {
                    dbinitf.Initialize();
                }
            }

            // Flag entries are recreated for every table name once all tables are read.
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                m_dbSendFlag.Create(kvp.Key);
            }

            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                m_dbQueryFlag.Create(kvp.Key);
            }

            // The flag is cleared before the power-on memory is applied, so nothing after this
            // line is suppressed by it.
            m_bInLoading = false;

            {
                // Reads the shared DBPowerOnMemory through SharedDB, which can be another unit's
                // copy. A non-zero power-on number overrides the header: header 3 with power-on 5
                // leaves 5, while power-on 0 keeps 3.
                int nPowerOnMemoryNo = DBPowerOnMemory.GetPowerOnMemoryNo();
                if (nPowerOnMemoryNo != 0)
                {
                    m_nCurrentMemoryNo = nPowerOnMemoryNo;
                }
            }
        }

        /// <summary>
        /// Same table walk as Load with these differences: the header's memory number is discarded,
        /// each table is imported with this unit's ID, and the power-on memory is not applied.
        /// </summary>
        public void Import(Stream ms, uint nFileVersion)
        {
            m_bInLoading = true;

            BinaryReader br = new BinaryReader(ms);
            // The header is read only to move the stream to the first table.
            br.ReadInt32();

            foreach (DBTableBase db in m_dicDBParam.Values)
            {
                IRequireInitialize dbinitf = null;
                if (nFileVersion < 9 && tbFileVer9.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 6 && tbFileVer6.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 4 && tbFileVer4.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 3 && tbFileVer3.ContainsKey(db.GetType()))
                {
                    dbinitf = db as IRequireInitialize;
                }
                if (nFileVersion < 2 && db.GetType() == typeof(DBPowerOnMemory))
                {
                    dbinitf = db as IRequireInitialize;
                }

                if (dbinitf == null)
                {
                    db.Import(ms, nFileVersion, UnitID);
                    if (nFileVersion < 4 && typeof(IRequireInitialize4).IsInstanceOfType(db))
                    {
                        IRequireInitialize4 dbinitf4 = db as IRequireInitialize4;
                        dbinitf4.Initialize4();
                    }
                    if (nFileVersion < 6 && typeof(IRequireInitialize6).IsInstanceOfType(db))
                    {
                        IRequireInitialize6 dbinitf6 = db as IRequireInitialize6;
                        dbinitf6.Initialize6();
                    }
                }
                else
                {
                    dbinitf.Initialize();
                }
            }

            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                m_dbSendFlag.Create(kvp.Key);
            }

            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                m_dbQueryFlag.Create(kvp.Key);
            }

            m_bInLoading = false;
        }

        /// <summary>
        /// Writes the shared current memory number as an int32 header, then every table in
        /// m_dicDBParam.Values order. Load and Import read in that same order, so a table added to
        /// or dropped from the collection changes the stream layout on both sides.
        /// </summary>
        public override void Save(Stream ms, uint nFileVersion)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(CurrentMemoryNo);

            foreach (DBTableBase db in m_dicDBParam.Values)
            {
                db.Save(ms, nFileVersion);
            }
        }

        /// <summary>
        /// Resets the shared state. The memory number goes back to 1 without SendMemoryNo, though
        /// MemoryNoChanged and the edit-mode change still fire. The address caches are emptied and
        /// every known console connection is marked false.
        /// </summary>
        public static void DeleteStatic()
        {
            SetCurrentMemoryNo(1, false);
            m_dicProcessorIPAddress.Clear();
            m_dicConsoleIPAddress.Clear();
            foreach (ConsoleIDType nConsoleID in m_dicConsoleConnection.Keys)
            {
                m_dicConsoleConnection[nConsoleID] = false;
            }
        }

        /// <summary>
        /// Deletes this unit's send and query flags after the base tables. It needs the flag
        /// tables, which only the unit constructor creates.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            m_dbSendFlag.Delete();
            m_dbQueryFlag.Delete();
        }

        /// <summary>
        /// Forwards a flag-table adapter's RowUpdated event to SendFlagUpdated subscribers. An
        /// exception from a subscriber is logged instead of reaching the adapter.
        /// </summary>
        private void adptSendFlag_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                if (m_handlerSendFlag != null)
                {
                    m_handlerSendFlag(sender, e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void adptQueryFlag_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                if (m_handlerQueryFlag != null)
                {
                    m_handlerQueryFlag(sender, e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Attaches the forwarder to each data adapter the send-flag table reports as created, and
        /// detaches it when the table reports otherwise.
        /// </summary>
        private void m_dbSendFlag_NotifyDataAdapterEvent(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += new EventHandler<RowUpdatedEventArgs>(adptSendFlag_RowUpdated);
                }
                else
                {
                    // A new delegate for the same instance method on the same target compares
                    // equal, so this -= removes the handler added earlier.
                    e.DataAdapter.RowUpdated -= new EventHandler<RowUpdatedEventArgs>(adptSendFlag_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Same attach and detach for the query-flag table's adapters.
        /// </summary>
        private void m_dbQueryFlag_NotifyDataAdapterEvent(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += new EventHandler<RowUpdatedEventArgs>(adptQueryFlag_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -= new EventHandler<RowUpdatedEventArgs>(adptQueryFlag_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        // *****
        // Overrides (Call Order 2nd)
        // *****

        public override void OnCompleteInitializing()
        {
            // Does nothing while Initialize, Load or Import is running. Otherwise raises the
            // shared memory, power-on, initial-fader-layer and change-safe events.
            if (!m_bInLoading)
            {
                if (m_handlerMemoryNoChanged != null)
                {
                    m_handlerMemoryNoChanged(this, null);
                }
                if (m_handlerPowerOnMemoryChanged != null)
                {
                    m_handlerPowerOnMemoryChanged(this, null);
                }
                if (m_handlerInitialFaderLayerChanged != null)
                {
                    m_handlerInitialFaderLayerChanged(this, null);
                }
                if (m_handlerEnableChangeSafeChanged != null)
                {
                    m_handlerEnableChangeSafeChanged(null, null);
                }
            }
        }

        /// <summary>
        /// Unless a load is in progress, raises UnitStatusChanged and makes every name, change-safe
        /// group, contact name and memory object notify.
        /// </summary>
        public override void OnCompleteLoading()
        {
            if (!m_bInLoading)
            {
                if (m_handlerUnitStatusChanged != null)
                {
                    m_handlerUnitStatusChanged(this, null);
                }
                foreach (NameBaseObj nbo in m_dicNameObj.Values)
                {
                    nbo.NotifyUpdatedName();
                }

                foreach (ChangeSafeGroupChBaseObj csgcbo in m_dicChangeSafeGroupChObj.Values)
                {
                    csgcbo.NotifyUpdatedSafeGroup();
                }

                foreach (ContactNameObj cntno in m_dicContactNameObj.Values)
                {
                    cntno.NotifyUpdatedName();
                }

                // Memory objects are shared, so each unit's call notifies the same set again.
                foreach (MemoryBaseObj mbo in m_dicMemoryObj.Values)
                {
                    mbo.NotifyUpdatedName();
                    mbo.NotifyUpdatedFadeTime();
                }
            }
        }

        /// <summary>
        /// Static counterpart, called once for all units. Unlike the instance hooks it ignores
        /// m_bInLoading, and through NotifyMemoryNoChanged it also triggers
        /// DataParam.EditModeChange.
        /// </summary>
        public static void OnCompleteLoadingAll()
        {
            NotifyMemoryNoChanged();

            if (m_handlerPowerOnMemoryChanged != null)
            {
                m_handlerPowerOnMemoryChanged(null, null);
            }
            if (m_handlerInitialFaderLayerChanged != null)
            {
                m_handlerInitialFaderLayerChanged(null, null);
            }
            if (m_handlerEnableChangeSafeChanged != null)
            {
                m_handlerEnableChangeSafeChanged(null, null);
            }
        }

        // *****
        // Send/Query Flag
        // *****

        public void CreateSendFlag()
        {
            // Creates send-flag and query-flag entries for every table name of this unit.
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                m_dbSendFlag.Create(kvp.Key);
            }

            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                m_dbQueryFlag.Create(kvp.Key);
            }
        }

        public List<int> GetSendEID(string sTableName)
        {
            return m_dbSendFlag.GetSendEID(sTableName);
        }

        /// <summary>
        /// Marks the row whose EID equals nElementID as needing to be sent.
        /// </summary>
        public void SetSendFlag(string sTableName, int nElementID)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["EID"] = nElementID;
            m_dbSendFlag.SetSendFlag(sTableName, true, dicWhere);
        }

        public void ResetSendFlag(string sTableName, Dictionary<string, object> dicWhere)
        {
            m_dbSendFlag.SetSendFlag(sTableName, false, dicWhere);
        }

        public List<int> GetQueryEID(string sTableName)
        {
            return m_dbQueryFlag.GetQueryEID(sTableName);
        }

        public void SetQueryFlag(string sTableName, int nElementID)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, true, nElementID);
        }

        public void SetQueryFlag(string sTableName, Dictionary<string, object> dicWhere)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, true, dicWhere);
        }

        public void ResetQueryFlag(string sTableName, int nElementID)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, false, nElementID);
        }

        public void ResetQueryFlag(string sTableName, Dictionary<string, object> dicWhere)
        {
            m_dbQueryFlag.SetQueryFlag(sTableName, false, dicWhere);
        }

        /// <summary>
        /// Gathers the EIDs flagged for sending and lets the table write their edit data into ms.
        /// The table returns the IDs it actually wrote, and each of those has its send flag
        /// cleared. A missing table, or one that is not a DBStaticBase, writes nothing, changes no
        /// flags and gives an empty list.
        /// </summary>
        public List<int> CreateSendEditData(MemoryStream ms, TableName name)
        {
            List<int> recordIDs = GetSendEID(name.ToString());
            string sTableName = name.ToString();
            List<int> sentIDs = new List<int>();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBStaticBase db = m_dicDBParam[sTableName] as DBStaticBase;
                if (db != null)
                {
                    sentIDs = db.CreateSendEditData(ms, recordIDs);
                }
            }
            if (sentIDs.Count > 0)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                foreach (int nEID in sentIDs)
                {
                    // The same dictionary is reused with EID overwritten on each pass, so each
                    // reset sees only the current ID.
                    dicWhere["EID"] = nEID;
                    ResetSendFlag(sTableName, dicWhere);
                }
            }
            return sentIDs;
        }

        /// <summary>
        /// Same sequence for query flags, but it returns how many IDs were written rather than the
        /// IDs.
        /// </summary>
        public int CreateQueryEditData(MemoryStream ms, TableName name)
        {
            List<int> recordIDs = GetQueryEID(name.ToString());
            string sTableName = name.ToString();
            List<int> sentIDs = new List<int>();

            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBStaticBase db = m_dicDBParam[sTableName] as DBStaticBase;
                if (db != null)
                {
                    sentIDs = db.CreateQueryEditData(ms, recordIDs);
                }
            }

            if (sentIDs.Count > 0)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                foreach (int nEID in sentIDs)
                {
                    dicWhere["EID"] = nEID;
                    ResetQueryFlag(sTableName, dicWhere);
                }
            }

            return sentIDs.Count;
        }

        /// <summary>
        /// Passes received edit data to the named table together with this unit's ID. An unknown
        /// name, or a table that is not a DBStaticBase, is ignored.
        /// </summary>
        public void ApplyEditData(List<byte[]> lstData, TableName name)
        {
            string sTableName = name.ToString();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBStaticBase db = m_dicDBParam[sTableName] as DBStaticBase;
                if (db != null)
                {
                    db.ApplyEditData(lstData, UnitID);
                }
            }
        }

        /// <summary>
        /// The table reports which element IDs the received data changed. Each of them gets a query
        /// flag, so a later CreateQueryEditData includes it.
        /// </summary>
        public void ParseChangedEditData(List<byte[]> lstData, TableName name)
        {
            string sTableName = name.ToString();
            if (m_dicDBParam.ContainsKey(sTableName))
            {
                DBStaticBase db = m_dicDBParam[sTableName] as DBStaticBase;
                if (db != null)
                {
                    List<int> recordIDs = db.ParseChangedEditData(lstData);
                    foreach (int nEID in recordIDs)
                    {
                        SetQueryFlag(sTableName, nEID);
                    }
                }
            }
        }

        // Current Memory Number

        public static void SetCurrentMemoryNo(int nNewMemoryNo, bool bSend)
        {
            // bLastRecall is true when the requested number is already current: with 3 current,
            // requesting 3 sends true and requesting 4 sends false.
            bool bLastRecall = false;
            // Numbers outside 1..M_MAXMEMORY are ignored and raise no event.
            if (nNewMemoryNo >= 1 && nNewMemoryNo <= DataConst.M_MAXMEMORY)
            {
                if (m_nCurrentMemoryNo == nNewMemoryNo)
                {
                    bLastRecall = true;
                }
                m_nCurrentMemoryNo = nNewMemoryNo;
                if (bSend && m_handlerSendMemoryNo != null)
                {
                    m_handlerSendMemoryNo(null, new NotifyChangeMemoryEventArgs(bLastRecall));
                }
                NotifyMemoryNoChanged();
            }
        }

        /// <summary>
        /// Every memory-number notification also switches edit mode through
        /// DataParam.EditModeChange, after the event.
        /// </summary>
        private static void NotifyMemoryNoChanged()
        {
            if (m_handlerMemoryNoChanged != null)
            {
                m_handlerMemoryNoChanged(null, null);
            }
            DataParam.EditModeChange();
        }

        // Processor Unit Data

        public string GetUnitName()
        {
            return DBName.GetUnitName();
        }

        /// <summary>
        /// Stamps this unit with the current UTC time and raises TimeStampChanged for this unit
        /// only.
        /// </summary>
        public void SetUnitName(string sName)
        {
            DBName.SetUnitName(sName);

            SetTimeStampValue(DateTime.UtcNow);
            if (m_handlerTimeStampChanged != null)
            {
                m_handlerTimeStampChanged(this, null);
            }
        }

        /// <summary>
        /// Same, but with a caller-supplied time, which SetTimeStampValue treats as UTC.
        /// </summary>
        public void SetUnitName(string sName, DateTime dtUpdate)
        {
            DBName.SetUnitName(sName);

            SetTimeStampValue(dtUpdate);
            if (m_handlerTimeStampChanged != null)
            {
                m_handlerTimeStampChanged(this, null);
            }
        }

        public Dictionary<ChannelAreaInfo, string> GetNames(IEnumerable<ChannelAreaInfo> enumChannelAreaInfos)
        {
            return DBName.GetNames(enumChannelAreaInfos);
        }

        public void SetNames(Dictionary<ChannelAreaInfo, string> dicNames)
        {
            // An empty dictionary changes nothing, stamps nothing and raises nothing.
            if (dicNames.Count > 0)
            {
                DBName.SetNames(dicNames);

                SetTimeStampValue(DateTime.UtcNow);
                if (m_handlerTimeStampChanged != null)
                {
                    m_handlerTimeStampChanged(this, null);
                }

                // Only keys that have a NameBaseObj are notified; other keys are still written to
                // the table.
                foreach (ChannelAreaInfo nbo in dicNames.Keys)
                {
                    if (m_dicNameObj.ContainsKey(nbo))
                    {
                        m_dicNameObj[nbo].NotifyUpdatedName();
                    }
                }
            }
        }

        public string GetName(ChannelAreaInfo cai)
        {
            return DBName.GetName(cai);
        }

        public void SetName(ChannelAreaInfo cai, string sName)
        {
            // Writing the same name again neither stamps nor notifies.
            if (GetName(cai) != sName)
            {
                DBName.SetName(cai, sName);

                SetTimeStampValue(DateTime.UtcNow);
                if (m_handlerTimeStampChanged != null)
                {
                    m_handlerTimeStampChanged(this, null);
                }

                if (m_dicNameObj.ContainsKey(cai))
                {
                    m_dicNameObj[cai].NotifyUpdatedName();
                }
            }
        }

        /// <summary>
        /// Null for a channel area that was not enumerated by the constructor.
        /// </summary>
        public NameBaseObj GetNameObj(ChannelAreaInfo cai)
        {
            if (m_dicNameObj.ContainsKey(cai))
            {
                return m_dicNameObj[cai];
            }
            return null;
        }

        /// <summary>
        /// Returns one entry per requested channel area, read from this unit's table. Duplicate
        /// inputs collapse into one key.
        /// </summary>
        public Dictionary<ChannelAreaInfo, ChangeSafeGroup> GetChangeSafeCh(IEnumerable<ChannelAreaInfo> enumChannelAreaInfos)
        {
            Dictionary<ChannelAreaInfo, ChangeSafeGroup> dicChannelAreaInfos = new Dictionary<ChannelAreaInfo, ChangeSafeGroup>();
            foreach (ChannelAreaInfo channelAreaInfo in enumChannelAreaInfos)
            {
                dicChannelAreaInfos[channelAreaInfo] = DBChangeSafeCh.GetChangeSafeGroup(channelAreaInfo);
            }
            return dicChannelAreaInfos;
        }

        /// <summary>
        /// All groups are written before the single stamp and the notifications, so listeners see
        /// the complete set.
        /// </summary>
        public void SetChangeSafeCh(Dictionary<ChannelAreaInfo, ChangeSafeGroup> dicChangeSafeCh)
        {
            if (dicChangeSafeCh.Count > 0)
            {
                foreach (KeyValuePair<ChannelAreaInfo, ChangeSafeGroup> kvpair in dicChangeSafeCh)
                {
                    DBChangeSafeCh.SetChangeSafeGroup(kvpair.Key, kvpair.Value);
                }

                SetTimeStampValue(DateTime.UtcNow);
                if (m_handlerTimeStampChanged != null)
                {
                    m_handlerTimeStampChanged(this, null);
                }

                foreach (ChannelAreaInfo channelAreaInfo in dicChangeSafeCh.Keys)
                {
                    if (m_dicChangeSafeGroupChObj.ContainsKey(channelAreaInfo))
                    {
                        m_dicChangeSafeGroupChObj[channelAreaInfo].NotifyUpdatedSafeGroup();
                    }
                }
            }
        }

        public ChangeSafeGroupChBaseObj GetChangeSafeGroupChBaseObj(ChannelAreaInfo cai)
        {
            if (m_dicChangeSafeGroupChObj.ContainsKey(cai))
            {
                return m_dicChangeSafeGroupChObj[cai];
            }

            return null;
        }

        public ChangeSafeGroupMatrixBaseObj GetChangeSafeGroupMatrixBaseObj(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset, int nLocation)
        {
            return m_listChangeSafeGroupMatrixobj.QueryChangeSafeGroupMatrixBaseObj(nChArea, nBusArea, nChannel, nOffset, nLocation);
        }

        // Contact Name

        public void RefreshContactName(ContactAreaInfo cai)
        {
            // Unknown contact areas are ignored.
            if (m_dicContactNameObj.ContainsKey(cai))
            {
                m_dicContactNameObj[cai].NotifyUpdatedName();
            }
        }

        public ContactNameObj GetContactNameObj(ContactAreaInfo cai)
        {
            if (m_dicContactNameObj.ContainsKey(cai))
            {
                return m_dicContactNameObj[cai];
            }
            return null;
        }

        // Memory Data 

        public static Dictionary<int, string> GetMemoryNames()
        {
            // Null when the shared preset table is not found.
            if (DBPresetInfo != null)
            {
                return DBPresetInfo.GetNames();
            }
            return null;
        }

        /// <summary>
        /// Raises TimeStampChanged on every unit instance, each with itself as sender. Shared
        /// setters call this after SetTimeStampValueAll.
        /// </summary>
        private static void FireTimeStampChanged()
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                if (ds.m_handlerTimeStampChanged != null)
                {
                    ds.m_handlerTimeStampChanged(ds, null);
                }
            }
        }

        /// <summary>
        /// Writes the names into every unit's copy, including units that are not enabled, so
        /// SharedDB reads the same values whichever unit it picks. An empty dictionary is a no-op.
        /// </summary>
        public static void SetMemoryNames(Dictionary<int, string> dicNames)
        {
            if (dicNames.Count > 0)
            {
                foreach (DataStatic ds in m_dicDB.Values)
                {
                    DBPresetInfo dbpi = GetDBPresetInfo(ds);
                    if (dbpi != null)
                    {
                        dbpi.SetNames(dicNames);
                    }
                }

                SetTimeStampValueAll(DateTime.UtcNow);
                FireTimeStampChanged();

                foreach (MemoryBaseObj mbo in m_dicMemoryObj.Values)
                {
                    mbo.NotifyUpdatedName();
                    mbo.NotifyUpdatedFadeTime();
                }
            }
        }

        /// <summary>
        /// An empty string when the shared preset table is not found.
        /// </summary>
        public static string GetMemoryName(int nMemoryNo)
        {
            if (DBPresetInfo == null)
            {
                return string.Empty;
            }
            return DBPresetInfo.GetName(nMemoryNo);
        }

        /// <summary>
        /// Writes every copy and stamps all units, but unlike SetMemoryNames it does not notify the
        /// memory objects.
        /// </summary>
        public static void SetMemoryName(int nMemoryNo, string sName)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBPresetInfo dbpi = GetDBPresetInfo(ds);
                if (dbpi != null)
                {
                    dbpi.SetName(nMemoryNo, sName);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// 0 when the shared preset table is not found.
        /// </summary>
        public static int GetCrossFadeTime(int nMemoryNo)
        {
            if (DBPresetInfo == null)
            {
                return 0;
            }
            return DBPresetInfo.GetCrossFadeTime(nMemoryNo);
        }

        public static Dictionary<int, int> GetCrossFadeTimes()
        {
            if (DBPresetInfo == null)
            {
                return null;
            }
            return DBPresetInfo.GetCrossFadeTimes();
        }

        /// <summary>
        /// Writes every copy, then notifies only the memory objects' fade times, since the names
        /// are unchanged.
        /// </summary>
        public static void SetCrossFadeTimes(Dictionary<int, int> dicTimes)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBPresetInfo dbpi = GetDBPresetInfo(ds);
                if (dbpi != null)
                {
                    dbpi.SetCrossFadeTimes(dicTimes);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();

            foreach (MemoryBaseObj mbo in m_dicMemoryObj.Values)
            {
                mbo.NotifyUpdatedFadeTime();
            }
        }

        /// <summary>
        /// Null when the shared table is missing; otherwise the layer number per memory number for
        /// that console.
        /// </summary>
        public static Dictionary<int, int> GetFaderLayerNoOfPreset(ConsoleIDType nConsoleID)
        {
            if (DBFaderLayerOfPreset == null)
            {
                return null;
            }
            return DBFaderLayerOfPreset.GetFaderLayerNo(nConsoleID);
        }

        /// <summary>
        /// Writes every unit's copy so the shared read stays the same whichever unit SharedDB
        /// picks.
        /// </summary>
        public static void SetFaderLayerNoOfPreset(ConsoleIDType nConsoleID, Dictionary<int, int> dicLayerNo)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBFaderLayerOfPreset dbflp = GetDBFaderLayerOfPreset(ds);
                if (dbflp != null)
                {
                    dbflp.SetFaderLayerNo(nConsoleID, dicLayerNo);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// False when the shared table is missing.
        /// </summary>
        public static bool IsChangeSafeEnabled()
        {
            if (DBChangeSafe == null)
            {
                return false;
            }
            return DBChangeSafe.IsChangeSafeEnabled();
        }

        /// <summary>
        /// Each unit clears its own channel, matrix and preset groups. Every clear stamps all units
        /// again, so the final stamps come from the last clear.
        /// </summary>
        public static void ClearAllChangeSafeSettings()
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                ds.ClearChangeSafeSettings();
            }
        }

        /// <summary>
        /// Sets the flag in every unit's copy and asks every channel object of every unit to
        /// refresh its use-safe-group state, before the single stamp and the event.
        /// </summary>
        public static void EnableChangeSafe(bool bEnabled)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBChangeSafe dbCS = GetDBChangeSafe(ds);
                if (dbCS != null)
                {
                    dbCS.EnableChangeSafe(bEnabled);
                }
                foreach (ChannelAreaInfo cai in ds.m_dicChangeSafeGroupChObj.Keys)
                {
                    ds.m_dicChangeSafeGroupChObj[cai].NotifyUpdatedUseSafeGroup();
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();

            if (m_handlerEnableChangeSafeChanged != null)
            {
                m_handlerEnableChangeSafeChanged(null, null);
            }
        }

        /// <summary>
        /// ChangeSafeGroup.None when this unit has no such table.
        /// </summary>
        public ChangeSafeGroup GetChangeSafeGroupCh(ChannelAreaInfo cai)
        {
            if (DBChangeSafeCh == null)
            {
                return ChangeSafeGroup.None;
            }
            return DBChangeSafeCh.GetChangeSafeGroup(cai);
        }

        /// <summary>
        /// Acts only when the group actually changes. It writes only this unit's table but stamps
        /// every unit and raises TimeStampChanged on all of them; the channel's
        /// ChangeSafeGroupChBaseObj is not notified here.
        /// </summary>
        public void SetChangeSafeGroupCh(ChannelAreaInfo cai, ChangeSafeGroup nGroup)
        {
            if (DBChangeSafeCh != null && DBChangeSafeCh.GetChangeSafeGroup(cai) != nGroup)
            {
                DBChangeSafeCh.SetChangeSafeGroup(cai, nGroup);
                SetTimeStampValueAll(DateTime.UtcNow);
                FireTimeStampChanged();
                DataParam.EditModeChange();
            }
        }

        /// <summary>
        /// Clears this unit's channel groups, stamps every unit and then notifies each of this
        /// unit's channel objects.
        /// </summary>
        public void ClearChangeSafeGroupCh()
        {
            if (DBChangeSafeCh != null)
            {
                DBChangeSafeCh.Clear();
                SetTimeStampValueAll(DateTime.UtcNow);
                FireTimeStampChanged();
                DataParam.EditModeChange();
                foreach (ChangeSafeGroupChBaseObj csgcbo in m_dicChangeSafeGroupChObj.Values)
                {
                    csgcbo.NotifyUpdatedSafeGroup();
                }
            }
        }

        /// <summary>
        /// Each matrix cell packs four groups into one int, one per byte: location 0 sits in the
        /// high byte and location 3 in the low byte.
        /// </summary>
        public ChangeSafeGroup GetChangeSafeGroupMatrix(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset, int nLocation)
        {
            if (DBChangeSafeMatrix == null)
            {
                return ChangeSafeGroup.None;
            }
            int nGroup = DBChangeSafeMatrix.GetChangeSafeGroup(nChArea, nBusArea, nChannel, nOffset);
            // Shift right by (3 - nLocation) * 8 and keep the low byte. For the cell 0x01020304
            // and location 1 the shift is 16, giving 0x0102, masked to 0x02. The mask also keeps
            // the result in 0..255 when the high byte makes the int negative.
            int nColor = (nGroup >> ((3 - nLocation) * 8)) & 0xFF;
            return (ChangeSafeGroup)nColor;
        }

        /// <summary>
        /// Replaces one byte slot of the packed cell and writes the whole int back. An unchanged
        /// group stamps nothing.
        /// </summary>
        public void SetChangeSafeGroupMatrix(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset, int nLocation, ChangeSafeGroup nGroup)
        {
            int nGroup_4okishi = DBChangeSafeMatrix.GetChangeSafeGroup(nChArea, nBusArea, nChannel, nOffset);
            ChangeSafeGroup nOldGroup = (ChangeSafeGroup)((nGroup_4okishi >> ((3 - nLocation) * 8)) & 0xFF);
            if (nGroup != nOldGroup)
            {
                int nNewGroup = 0;
                // ChangeSafeGroup.None is stored as a zero byte, whatever its enum value.
                if (nGroup != ChangeSafeGroup.None)
                {
                    nNewGroup = ((int)nGroup << ((3 - nLocation) * 8));
                }
                // Example: cell 0x01020304, location 1, group value 5. The mask is 0x00FF0000, the
                // new bits are 0x00050000 and the result is 0x01050304, so the other three
                // locations keep their groups.
                int nMask = 0xFF << ((3 - nLocation) * 8);
                nGroup_4okishi = (nGroup_4okishi & ~nMask) | nNewGroup;
                DBChangeSafeMatrix.SetChangeSafeGroup(nChArea, nBusArea, nChannel, nOffset, nGroup_4okishi);
                SetTimeStampValueAll(DateTime.UtcNow);
                FireTimeStampChanged();
                DataParam.EditModeChange();
            }
        }

        /// <summary>
        /// Clears this unit's matrix, stamps every unit and makes all of this unit's matrix cell
        /// objects notify.
        /// </summary>
        public void ClearChangeSafeGroupMatrix()
        {
            if (DBChangeSafeMatrix != null)
            {
                DBChangeSafeMatrix.Clear();
                SetTimeStampValueAll(DateTime.UtcNow);
                FireTimeStampChanged();
                DataParam.EditModeChange();
                m_listChangeSafeGroupMatrixobj.NotifyUpdatedSafeGroupAll();
            }
        }

        /// <summary>
        /// Null when the shared table is missing; otherwise the on/off state of each group for that
        /// memory number.
        /// </summary>
        public static Dictionary<ChangeSafeGroup, bool> GetChangeSafePresets(int nMemoryNo)
        {
            if (DBChangeSafePreset == null)
            {
                return null;
            }
            return DBChangeSafePreset.GetChangeSafe(nMemoryNo);
        }

        /// <summary>
        /// True when at least one group is switched on for the memory number.
        /// </summary>
        public static bool HasChangeSafePresets(int nMemoryNo)
        {
            if (DBChangeSafePreset == null)
            {
                return false;
            }

            Dictionary<ChangeSafeGroup, bool> dic = DBChangeSafePreset.GetChangeSafe(nMemoryNo);

            foreach (ChangeSafeGroup csg in DataConst.ChangeSafeGroupEnumeration())
            {
                // Indexes the returned dictionary with each group from
                // DataConst.ChangeSafeGroupEnumeration, so it must hold all of them or
                // KeyNotFoundException is thrown.
                if (dic[csg])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes into every unit's copy and then raises MemoryNoChanged, since presets belong to
        /// memory numbers.
        /// </summary>
        public static void SetChangeSafePreset(int nMemoryNo, Dictionary<ChangeSafeGroup, bool> dicPresets)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBChangeSafePreset dbcsp = GetDBChangeSafePreset(ds);
                if (dbcsp != null)
                {
                    dbcsp.SetChangeSafe(nMemoryNo, dicPresets);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
            NotifyMemoryNoChanged();
        }

        public static void SetChangeSafePreset(Dictionary<int, Dictionary<ChangeSafeGroup, bool>> dicPresets)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBChangeSafePreset dbcsp = GetDBChangeSafePreset(ds);
                if (dbcsp != null)
                {
                    foreach (int nMemoryNo in DataConst.MemoryEnumeration())
                    {
                        // dicPresets must contain every memory number from
                        // DataConst.MemoryEnumeration, or the indexer throws.
                        dbcsp.SetChangeSafe(nMemoryNo, dicPresets[nMemoryNo]);
                    }
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
            NotifyMemoryNoChanged();
        }

        public void ClearChangeSafePreset()
        {
            // Only this unit's copy is cleared, while the stamps of all units change.
            DBChangeSafePreset dbcsp = GetDBChangeSafePreset(this);
            if (dbcsp != null)
            {
                dbcsp.Clear();
                SetTimeStampValueAll(DateTime.UtcNow);
                FireTimeStampChanged();
                DataParam.EditModeChange();
            }
            // Raised even when this unit has no preset table.
            NotifyMemoryNoChanged();
        }

        /// <summary>
        /// Clears in the order channel, matrix, preset; each step stamps all units on its own.
        /// </summary>
        public void ClearChangeSafeSettings()
        {
            ClearChangeSafeGroupCh();
            ClearChangeSafeGroupMatrix();
            ClearChangeSafePreset();
        }

        /// <summary>
        /// The number must be one from DataConst.MemoryEnumeration.
        /// </summary>
        public static MemoryBaseObj GetMemoryObj(int nMemoryNo)
        {
            return m_dicMemoryObj[nMemoryNo];
        }

        /// <summary>
        /// Reads the shared copy picked by SharedDB.
        /// </summary>
        public static int GetPowerOnMemoryNo()
        {
            return DBPowerOnMemory.GetPowerOnMemoryNo();
        }

        /// <summary>
        /// Writes every unit's copy, stamps all units and then raises PowerOnMemoryChanged. Load
        /// later uses this number to override the current memory number.
        /// </summary>
        public static void SetPowerOnMemoryNo(int nPowerOnMemory)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBPowerOnMemory dbpom = GetDBPowerOnMemory(ds);
                if (dbpom != null)
                {
                    dbpom.SetPowerOnMemoryNo(nPowerOnMemory);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
            if (m_handlerPowerOnMemoryChanged != null)
            {
                m_handlerPowerOnMemoryChanged(null, null);
            }
        }

        // Contact Closure

        public ContactClosureInfo GetContactClosureInfo(PhysicalNo nPhysicalNo, bool bOutput, int nChannel)
        {
            // Reads the record keyed by this unit's ID.
            return DBContactClosure.GetContactClosureInfo(UnitID, nPhysicalNo, bOutput, nChannel);
        }

        public void SetContactClosureInfo(PhysicalNo nPhysicalNo, bool bOutput, int nChannel, ContactClosureInfo cci)
        {
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                // The check tests this unit's ID, not nUnitID. Either every instance receives the
                // record or, when this unit is not enabled, none does, and each write is keyed by
                // this unit's ID.
                if (IsExistingUnitID(UnitID))
                {
                    DataStatic db = GetDB(nUnitID);
                    if (db != null)
                    {
                        db.DBContactClosure.SetContactClosureInfo(UnitID, nPhysicalNo, bOutput, nChannel, cci);
                    }
                }
            }

            // Refreshes only this unit's contact name object.
            RefreshContactName(ContactAreaInfo.GetContactAreaInfo(nPhysicalNo, bOutput, nChannel));

            // Only this unit is stamped, although the other units' tables changed as well.
            SetTimeStampValue(DateTime.UtcNow);
            if (m_handlerTimeStampChanged != null)
            {
                m_handlerTimeStampChanged(this, null);
            }
        }

        // Fader Module Assignment

        public ChannelAreaInfo GetFaderModuleAssignChannelAreaInfo(PhysicalNo nPhysicalNo, int nChannel)
        {
            return DBFaderModuleAssign.GetChannelAreaInfo(nPhysicalNo, nChannel);
        }

        /// <summary>
        /// Per-unit fader module assignment; stamps this unit and raises its TimeStampChanged.
        /// </summary>
        public void SetFaderModuleAssignChannelAreaInfo(PhysicalNo nPhysicalNo, int nChannel, ChannelAreaInfo cai)
        {
            DBFaderModuleAssign.SetChannelAreaInfo(nPhysicalNo, nChannel, cai);

            SetTimeStampValue(DateTime.UtcNow);
            if (m_handlerTimeStampChanged != null)
            {
                m_handlerTimeStampChanged(this, null);
            }
        }

        // Console Function SW

        public static ConsoleFuncSwInfo GetConsoleFuncSwInfo(ConsoleIDType nConsoleID, int nSwNo)
        {
            // Both tables are read from the shared unit. The result pairs the switch assignment
            // with the switch's name, and is null when either table is missing.
            DBConsoleFuncSwAssign dbcfsa = DBConsoleFuncSwAssign;
            DBConsoleName dbcn = DBConsoleName;
            if (dbcfsa != null && dbcn != null)
            {
                ConsoleFuncSwAssign cfsa = dbcfsa.GetConsoleConsoleFuncSwAssign(nConsoleID, nSwNo);
                string sName = dbcn.GetName(nConsoleID, nSwNo);
                return new ConsoleFuncSwInfo(cfsa, sName);
            }
            return null;
        }

        /// <summary>
        /// Writes the assignment and the name into every unit's copy before one stamp of all units.
        /// </summary>
        public static void SetConsoleFuncSwInfo(ConsoleIDType nConsoleID, int nSwNo, ConsoleFuncSwInfo cfi)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsoleFuncSwAssign dbcfsa = GetConsoleFuncSwAssign(ds);
                if (dbcfsa != null)
                {
                    dbcfsa.SetConsoleFuncSwAssign(nConsoleID, nSwNo, cfi.CFSA);
                }
                DBConsoleName dbcn = GetDBConsoleName(ds);
                if (dbcn != null)
                {
                    dbcn.SetName(nConsoleID, nSwNo, cfi.Name);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        // Console

        public void DeleteConsole(ConsoleIDType nConsoleID)
        {
            // Each table that implements IConsoleSetup removes its data for that console; other
            // tables are untouched.
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                IConsoleSetup cs = kvp.Value as IConsoleSetup;
                if (cs != null)
                {
                    cs.DeleteConsole(nConsoleID);
                }
            }
        }

        /// <summary>
        /// Removes the console from every unit, disables it and clears its address.
        /// </summary>
        public static void ClearConsole(ConsoleIDType nConsoleID)
        {
            foreach (DataStatic db in m_dicDB.Values)
            {
                db.DeleteConsole(nConsoleID);
            }
            SetEnableConsoleID(nConsoleID, false);
            SetConsoleIPAddress(nConsoleID, null);

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// Clears all consoles from this unit's tables and stamps only this unit, without raising
        /// TimeStampChanged.
        /// </summary>
        public void ClearConsole()
        {
            foreach (KeyValuePair<string, DBTableBase> kvp in m_dicDBParam)
            {
                IConsoleSetup cs = kvp.Value as IConsoleSetup;
                if (cs != null)
                {
                    cs.DeleteConsole();
                }
            }

            SetTimeStampValue(DateTime.UtcNow);
        }

        public static ConsoleChInfo CreateConsoleChInfo(ConsoleChAssign cca, ConsoleIDType nConsoleID, int nPosition)
        {
            // Gray stays when no knob table is reachable or when the position falls on an encoder
            // module.
            KnobColor nKnobColor = KnobColor.Gray;

            DBConsoleKnob dbCK = DBConsoleKnob;
            if (dbCK != null)
            {
                int nModulePosition = DataConst.GetConsoleModulePosition(nPosition);
                // The knob color is looked up by module position, derived from the channel
                // position.
                if (!DataConst.IsConsoleEncoder(nModulePosition))
                {
                    nKnobColor = dbCK.GetConsoleKnobColor(nConsoleID, nModulePosition);
                }
            }

            return new ConsoleChInfo(cca, nKnobColor);
        }

        /// <summary>
        /// Assignment for the given target unit; null when the table is missing or holds no
        /// assignment.
        /// </summary>
        public static ConsoleChInfo GetConsoleChInfo(ConsoleIDType nConsoleID, int nPosition, UnitIDType nTargetUnitID)
        {
            DBConsoleChAssign dbcca = DBConsoleChAssign;
            if (dbcca != null)
            {
                ConsoleChAssign cca = dbcca.GetConsoleChAssign(nConsoleID, nPosition, nTargetUnitID);
                if (cca != null)
                {
                    return CreateConsoleChInfo(cca, nConsoleID, nPosition);
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the overload above without the target unit.
        /// </summary>
        public static ConsoleChInfo GetConsoleChInfo(ConsoleIDType nConsoleID, int nPosition)
        {
            DBConsoleChAssign dbcca = DBConsoleChAssign;
            if (dbcca != null)
            {
                ConsoleChAssign cca = dbcca.GetConsoleChAssign(nConsoleID, nPosition);
                if (cca != null)
                {
                    return CreateConsoleChInfo(cca, nConsoleID, nPosition);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the assignment and the knob color into every unit's copy.
        /// </summary>
        public static void SetConsoleChInfo(ConsoleIDType nConsoleID, int nPosition, ConsoleChInfo cci)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsoleChAssign dbcca = GetDBConsoleChAssign(ds);
                if (dbcca != null)
                {
                    dbcca.SetConsoleChAssign(nConsoleID, nPosition, cci.CCA);
                }
                DBConsoleKnob dbCK = GetDBConsoleKnob(ds);
                if (dbCK != null)
                {
                    dbCK.SetConsoleKnobColor(nConsoleID, nPosition, cci.Color);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        // CobraNet

        public Dictionary<PhysicalNo, int> GetCobraBundleNo()
        {
            // Per-unit bundle numbers keyed by physical slot.
            return DBCobraBundle.GetCobraBundleNo();
        }

        /// <summary>
        /// Stamps this unit and raises its TimeStampChanged.
        /// </summary>
        public void SetCobraBundleNo(Dictionary<PhysicalNo, int> dicResult)
        {
            DBCobraBundle.SetCobraBundleNo(dicResult);

            SetTimeStampValue(DateTime.UtcNow);
            if (m_handlerTimeStampChanged != null)
            {
                m_handlerTimeStampChanged(this, null);
            }
        }

        public static int GetCobraLatency()
        {
            DBCobraSubFormat dbcsf = DBCobraSubFormat;
            if (dbcsf != null)
            {
                return dbcsf.GetCobraLatency();
            }
            return 0;
        }

        public static int GetCobraResolution()
        {
            DBCobraSubFormat dbcsf = DBCobraSubFormat;
            if (dbcsf != null)
            {
                return dbcsf.GetCobraResolution();
            }
            return 0;
        }

        /// <summary>
        /// Writes latency and resolution into every unit's copy, not only the CobraNet unit that
        /// the getters read.
        /// </summary>
        public static void SetCobraLatencyResolution(int nLatencyResult, int nResolutionResult)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBCobraSubFormat dbcsf = GetDBCobraSubFormat(ds);
                if (dbcsf != null)
                {
                    dbcsf.SetCobraLatency(nLatencyResult);
                    dbcsf.SetCobraResolution(nResolutionResult);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        public int GetCobraPriority()
        {
            return DBCobraConductorPriority.GetCobraPriority();
        }

        public void SetCobraPriority(int nResult)
        {
            DBCobraConductorPriority.SetCobraPriority(nResult);

            // Stamps this unit but raises no TimeStampChanged, like the Aux communication setters.
            SetTimeStampValue(DateTime.UtcNow);
        }

        // Sync Mode

        public int GetSyncMode()
        {
            // 0 when the table is missing.
            DBSyncMode dbsm = m_dicDBParam[m_dicTableName[typeof(DBSyncMode)]] as DBSyncMode;
            if( dbsm != null)
            {
                return dbsm.GetSyncMode();
            }
            return 0;
        }

        public void SetSyncMode(int nSyncMode)
        {
            DBSyncMode dbsm = m_dicDBParam[m_dicTableName[typeof(DBSyncMode)]] as DBSyncMode;
            if (dbsm != null)
            {
                dbsm.SetSyncMode(nSyncMode);

                // Sync mode is stored per unit, yet a change stamps every unit.
                SetTimeStampValueAll(DateTime.UtcNow);
                FireTimeStampChanged();
            }
        }

        // Aux / RS-422

        public int GetCommSpeed()
        {
            return DBAuxComm.GetCommSpeed();
        }

        public void SetCommSpeed(int nCommSpeed)
        {
            DBAuxComm.SetCommSpeed(nCommSpeed);
            // The Aux and RS-422 setters change only this unit and stamp it without raising
            // TimeStampChanged.
            SetTimeStampValue(DateTime.UtcNow);
        }

        public int GetTcpPortNo()
        {
            return DBAuxComm.GetTcpPortNo();
        }

        public void SetTcpPortNo(int nPortNo)
        {
            DBAuxComm.SetTcpPortNo(nPortNo);
            SetTimeStampValue(DateTime.UtcNow);
        }

        public bool IsUsingTCPIP()
        {
            return DBAuxComm.IsUsingTCPIP();
        }

        public void SetUsingTCPIP(bool bUse)
        {
            DBAuxComm.SetUsingTCPIP(bUse);
            SetTimeStampValue(DateTime.UtcNow);
        }

        public bool IsUsingFineGain()
        {
            return DBAuxComm.IsUsingFineGain();
        }

        public void SetUsingFineGain(bool bUse)
        {
            DBAuxComm.SetUsingFineGain(bUse);
            SetTimeStampValue(DateTime.UtcNow);
        }

        /// <summary>
        /// Runtime-only connection state, set through SetPCConnection and not part of any table.
        /// </summary>
        private bool m_bConnecting;

        public bool IsPCConnection()
        {
            return m_bConnecting;
        }

        public void SetPCConnection(bool bPCConnection)
        {
            m_bConnecting = bPCConnection;
        }

        /// <summary>
        /// Runtime-only remote preset number, set to 1 by the unit constructor and not saved with
        /// the tables.
        /// </summary>
        private int m_nRemotePresetNo;

        public int GetRemotePresetNo()
        {
            return m_nRemotePresetNo;
        }

        public void SetRemotePresetNo(int nRemotePresetNo)
        {
            m_nRemotePresetNo = nRemotePresetNo;
        }

        // Console

        public static string GetConsoleName(ConsoleIDType nConsoleID)
        {
            // An empty string when the shared console-name table is missing.
            if (DBConsoleName == null)
            {
                return string.Empty;
            }
            return DBConsoleName.GetConsoleName(nConsoleID);
        }

        /// <summary>
        /// Writes the name into every unit's copy, then stamps all units.
        /// </summary>
        public static void SetConsoleName(ConsoleIDType nConsoleID, string sName)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsoleName dbcn = GetDBConsoleName(ds);
                if (dbcn != null)
                {
                    dbcn.SetConsoleName(nConsoleID, sName);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        // *****
        // New methods
        // *****

        public static bool IsExistSomeConsole()
        {
            // True when any unit's DBConsole has any console ID enabled.
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsole dbc = GetDBConsole(ds);
                if (dbc != null)
                {
                    foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                    {
                        if (dbc.IsEnabled(nConsoleID))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A unit counts as existing when any instance's DBProcessor has it enabled.
        /// SetEnableProcessorID writes all copies at once, and the detached instance from
        /// CreateBackupFile is not consulted.
        /// </summary>
        public static bool IsExistingUnitID(UnitIDType nProcessorID)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBProcessor dbu = GetDBProcessor(ds);
                if (dbu != null && dbu.IsEnabled(nProcessorID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks at this unit's own copy only.
        /// </summary>
        public bool IsEnableUnitID(UnitIDType nProcessorID)
        {
            DBProcessor dbu = GetDBProcessor(this);
            if (dbu != null && dbu.IsEnabled(nProcessorID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the shared DBConsole picked by SharedDB.
        /// </summary>
        public static bool IsEnableConsoleID(ConsoleIDType nConsoleID)
        {
            DBConsole dbc = DBConsole;
            if (dbc != null && dbc.IsEnabled(nConsoleID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A console counts as used by a unit when it has a channel assignment for that unit or,
        /// regardless of unit, any function switch assignment.
        /// </summary>
        public static bool IsEnableConsoleID(ConsoleIDType nConsoleID, UnitIDType nProcessorID)
        {
            DBConsoleChAssign dbcca = DBConsoleChAssign;
            if (dbcca != null && dbcca.HasSomeAssign(nConsoleID, nProcessorID))
            {
                return true;
            }
            DBConsoleFuncSwAssign dbcfsa = DBConsoleFuncSwAssign;
            if (dbcfsa != null && dbcfsa.HasSomeAssign(nConsoleID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the first non-zero address from the units' DBProcessor tables in m_dicDB order,
        /// then the static cache, else null.
        /// </summary>
        public static IPAddress GetProcessorIPAddress(UnitIDType nProcessorID)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                IPAddress ip = ds.CheckProcessorIPAddress(nProcessorID);
                if (ip != null)
                {
                    if (BitConverter.ToUInt32(ip.GetAddressBytes(), 0) != 0)
                    {
                        return ip;
                    }
                }
            }

            if (m_dicProcessorIPAddress.ContainsKey(nProcessorID))
            {
                return m_dicProcessorIPAddress[nProcessorID];
            }
            return null;
        }

        /// <summary>
        /// Reads the address from this unit's DBProcessor only, without the zero check.
        /// </summary>
        public IPAddress CheckProcessorIPAddress(UnitIDType nProcessorID)
        {
            DBProcessor dbu = GetDBProcessor(this);
            if (dbu != null)
            {
                return dbu.GetIPAddress(nProcessorID);
            }
            return null;
        }

        public static IPAddress GetConsoleIPAddress(ConsoleIDType nConsoleID)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsole dbc = GetDBConsole(ds);
                if (dbc != null)
                {
                    IPAddress ip = dbc.GetIPAddress(nConsoleID);
                    if (ip != null)
                    {
                        if (BitConverter.ToUInt32(ip.GetAddressBytes(), 0) != 0)
                        {
                            return ip;
                        }
                    }
                }
            }

            if (m_dicConsoleIPAddress.ContainsKey(nConsoleID))
            {
                return m_dicConsoleIPAddress[nConsoleID];
            }

            byte[] bytes = { 0, 0, 0, 0 };
            return new IPAddress(bytes);
        }

        /// <summary>
        /// Writes the flag into every unit's DBProcessor, then stamps all units and raises
        /// TimeStampChanged on each.
        /// </summary>
        public static void SetEnableProcessorID(UnitIDType nProcessorID, bool bEnabled)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBProcessor dbu = GetDBProcessor(ds);
                if (dbu != null)
                {
                    dbu.Enable(nProcessorID, bEnabled);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// Same for consoles in every unit's DBConsole.
        /// </summary>
        public static void SetEnableConsoleID(ConsoleIDType nConsoleID, bool bEnabled)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsole dbc = GetDBConsole(ds);
                if (dbc != null)
                {
                    dbc.Enable(nConsoleID, bEnabled);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// Writes the address into every unit's table and into the cache. GetProcessorIPAddress
        /// returns the cache entry when every table holds zero or null.
        /// </summary>
        public static void SetProcessorIPAddress(UnitIDType nProcessorID, IPAddress ipaTarget)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBProcessor dbu = GetDBProcessor(ds);
                if (dbu != null)
                {
                    dbu.SetIPAddress(nProcessorID, ipaTarget);
                }
            }
            m_dicProcessorIPAddress[nProcessorID] = ipaTarget;

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        public static void SetConsoleIPAddress(ConsoleIDType nConsoleID, IPAddress ipaTarget)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsole dbc = GetDBConsole(ds);
                if (dbc != null)
                {
                    dbc.SetIPAddress(nConsoleID, ipaTarget);
                }
            }

            m_dicConsoleIPAddress[nConsoleID] = ipaTarget;

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// Although it is an instance method, it clears the addresses in every unit and in the
        /// shared cache, without stamping.
        /// </summary>
        public void ClearAllProcessorIPAddress()
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBProcessor dbu = GetDBProcessor(ds);
                if (dbu != null)
                {
                    dbu.ClearAllIPAddress();
                }
            }

            m_dicProcessorIPAddress.Clear();
        }

        /// <summary>
        /// Clears console addresses in every unit and in the cache, without stamping.
        /// </summary>
        public static void ClearAllConsoleIPAddress()
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsole dbc = GetDBConsole(ds);
                if (dbc != null)
                {
                    dbc.ClearAllIPAddress();
                }
            }

            m_dicConsoleIPAddress.Clear();
        }

        /// <summary>
        /// True when any console fader layer has at least one assigned channel.
        /// </summary>
        public bool IsEnableFaderLayerFunction(ConsoleIDType nConsoleID)
        {
            foreach (FaderLayer nLayer in DataConst.ConsoleFaderLayerEnumeration())
            {
                if (IsEnableFaderLayer(nConsoleID, nLayer))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsEnableFaderLayer(ConsoleIDType nConsoleID, FaderLayer nLayer)
        {
            DBConsoleChAssign dbcca = DBConsoleChAssign;
            if (dbcca != null)
            {
                // Each layer covers 20 consecutive channel positions: layer value 1 gives 1..20
                // and value 2 gives 21..40.
                int nStart = 1 + (Convert.ToInt32(nLayer) - 1) * 20;
                int nEnd = 20 + (Convert.ToInt32(nLayer) - 1) * 20;

                for (int nCh = nStart; nCh <= nEnd; ++nCh)
                {
                    ConsoleChAssign cca1 = dbcca.GetConsoleChAssign(nConsoleID, nCh);
                    if (cca1 != null)
                    {
                        // A position assigned to CHAREA.None counts as empty.
                        if (cca1.ChAreaInfo.ChArea != CHAREA.None)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static bool IsEnableFaderLayerCallFromFunctionSW(ConsoleIDType nConsoleID, FaderLayer nLayerNo)
        {
            DBConsoleFuncSwAssign dbcfsa = DBConsoleFuncSwAssign;
            if (dbcfsa != null)
            {
                foreach (int nSwNo in DataConst.ConsoleFuncSwEnumeration())
                {
                    ConsoleFuncSwAssign cfsa = dbcfsa.GetConsoleConsoleFuncSwAssign(nConsoleID, nSwNo);
                    // The switch parameter is compared with the layer's underlying integer value.
                    if (cfsa.Function == CFSFunction.FaderLayer
                        && cfsa.Parameter == Convert.ToInt32(nLayerNo))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching switch number in enumeration order, or 0 when none matches or
        /// the table is missing.
        /// </summary>
        public static int GetFunctionSWNoFromFaderLayer(ConsoleIDType nConsoleID, int nLayerNo)
        {
            DBConsoleFuncSwAssign dbcfsa = DBConsoleFuncSwAssign;
            if (dbcfsa != null)
            {
                foreach (int nSwNo in DataConst.ConsoleFuncSwEnumeration())
                {
                    ConsoleFuncSwAssign cfsa = dbcfsa.GetConsoleConsoleFuncSwAssign(nConsoleID, nSwNo);
                    if (cfsa.Function == CFSFunction.FaderLayer && cfsa.Parameter == nLayerNo)
                    {
                        return nSwNo;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// True when any memory number recalls that layer. The dictionary must have an entry for
        /// every memory number.
        /// </summary>
        public static bool IsUseFaderLayerRecallInMemorySetting(ConsoleIDType nConsoleID, int nLayerNo)
        {
            Dictionary<int, int> dicFaderLayerOfPreset = GetFaderLayerNoOfPreset(nConsoleID);
            if (dicFaderLayerOfPreset != null)
            {
                foreach (int nMemoryNo in DataConst.MemoryEnumeration())
                {
                    if (dicFaderLayerOfPreset[nMemoryNo] == nLayerNo)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans output channels 1 to 16 of every control slot, for every unit ID, in this unit's
        /// contact-closure table. Returns true at the first console-switch function.
        /// </summary>
        public bool IsEnableConsoleSwitchFunction(ConsoleIDType nConsoleID)
        {
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                foreach (PhysicalNo nPhysicalNo in DataConst.ControlSlotEnumeration())
                {
                    for (int nChannel = 1; nChannel <= 16; nChannel++)
                    {
                        ContactClosureInfo cci = DBContactClosure.GetContactClosureInfo(nUnitID, nPhysicalNo, true, nChannel);
                        if (cci.Function == CCFunction.OF_ConsoleSwitch)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 0 when the shared table is missing.
        /// </summary>
        public static int GetInitialFaderLayer(ConsoleIDType nConsoleID)
        {
            DBInitialFaderLayer dbifl = DBInitialFaderLayer;
            if (dbifl != null)
            {
                return DBInitialFaderLayer.GetInitialFaderLayer(nConsoleID);
            }
            return 0;
        }

        /// <summary>
        /// Writes every unit's copy, stamps all units and then raises InitialFaderLayerChanged.
        /// </summary>
        public static void SetInitialFaderLayer(ConsoleIDType nConsoleID, int nInitialFaderLayer)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBInitialFaderLayer dbifl = GetDBInitialFaderLayer(ds);
                if (dbifl != null)
                {
                    dbifl.SetInitialFaderLayer(nConsoleID, nInitialFaderLayer);
                }
            }

            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();

            if (m_handlerInitialFaderLayerChanged != null)
            {
                m_handlerInitialFaderLayerChanged(null, null);
            }
        }

        /// <summary>
        /// First unit ID in enumeration order that is not enabled anywhere, or NONE when all are
        /// enabled.
        /// </summary>
        public static UnitIDType GetNextCreateUnitID()
        {
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                if (!IsExistingUnitID(nUnitID))
                {
                    return nUnitID;
                }
            }
            return UnitIDType.NONE;
        }

        /// <summary>
        /// Removes console channel assignments that target the unit from every unit's copy, without
        /// stamping.
        /// </summary>
        public static void DeleteConsoleChannelSetting(UnitIDType nTargetUnitID)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBConsoleChAssign dbcca = GetDBConsoleChAssign(ds);
                if (dbcca != null)
                {
                    dbcca.DeleteConsoleChannelSetting(nTargetUnitID);
                }
            }
        }

        /// <summary>
        /// Per-unit box protection level for a channel area and box location.
        /// </summary>
        public ProtectionLevel GetProtectionLevel(ChannelAreaInfo cai, BOXLOCATION nBoxLoc)
        {
            return DBBoxProtection.GetProtectionLevel(cai, nBoxLoc);
        }

        /// <summary>
        /// Neither stamps nor raises any event.
        /// </summary>
        public void SetProtectionLevel(ChannelAreaInfo cai, BOXLOCATION nBoxLoc, ProtectionLevel nProtectionLevel)
        {
            DBBoxProtection.SetProtectionLevel(cai, nBoxLoc, nProtectionLevel);
        }

        /// <summary>
        /// Finds this unit's change-safe channel table by scanning its tables for the type and
        /// passes it the stereo link.
        /// </summary>
        public void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            foreach (DBTableBase db in m_dicDBParam.Values)
            {
                DBChangeSafeCh dbcsch = db as DBChangeSafeCh;
                if (dbcsch != null)
                {
                    dbcsch.SetStereoLink(nChArea, nChannel);
                }
            }
        }

        /// <summary>
        /// Same for the matrix table, which gets the stereo configuration before and after the
        /// change.
        /// </summary>
        public void SetStereoLink(Dictionary<ChannelAreaInfo, bool> dicAfterStereoCfg, Dictionary<ChannelAreaInfo, bool> dicBeforeStereoCfg)
        {
            foreach (DBTableBase db in m_dicDBParam.Values)
            {
                DBChangeSafeMatrix dbcsm = db as DBChangeSafeMatrix;
                if (dbcsm != null)
                {
                    dbcsm.SetStereoLink(dicAfterStereoCfg, dicBeforeStereoCfg);
                }
            }
        }

        /// <summary>
        /// False when the passcode table is missing.
        /// </summary>
        public static bool IsUserLevelOn() => DataStatic.DBPasscode is var dbp && dbp != null && DataStatic.DBPasscode.IsUserLevelOn;

        /// <summary>
        /// Sets the flag in every unit's copy. GetDBPasscode is not null-checked here, so each
        /// instance must have the table.
        /// </summary>
        public static void SetUserLevelOn(bool bOn)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBPasscode dbp = GetDBPasscode(ds);
                dbp.IsUserLevelOn = bOn;
            }
            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// Returns the shared passcode bytes, or null when the table is missing.
        /// </summary>
        public static byte[] GetPasscodeData()
        {
            DBPasscode dbp = DBPasscode;
            if (dbp != null)
            {
                return DBPasscode.PasscodeData;
            }
            return null;
        }

        /// <summary>
        /// Writes the bytes into every unit's copy; like SetUserLevelOn, each instance must have
        /// the table.
        /// </summary>
        public static void SetPasscodeData(byte[] aryPasscodeData)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBPasscode dbp = GetDBPasscode(ds);
                dbp.PasscodeData = aryPasscodeData;
            }
            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }
        
        public static ProtectionLevel GetProtectedLevel(SecurityTarget nTarget)
        {
            DBSecurity dbs = DBSecurity;
            if (dbs != null)
            {
                // The stored int is cast back to ProtectionLevel; SetProtectedLevel stores it
                // through Convert.ToInt32.
                return (ProtectionLevel)DBSecurity.GetProtectedLevel(nTarget);
            }
            return ProtectionLevel.None;
        }

        public static void SetProtectedLevel(SecurityTarget nTarget, ProtectionLevel nProtectedLevel)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBSecurity dbs = GetDBSecurity(ds);
                dbs.SetProtectedLevel(nTarget, Convert.ToInt32(nProtectedLevel));
            }
            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        /// <summary>
        /// 0 when the shared table is missing.
        /// </summary>
        public static int GetFaderLayerNoOfPreset(int nMemoryNo, ConsoleIDType nConsoleID)
        {
            DBFaderLayerOfPreset dbflp = DBFaderLayerOfPreset;
            if (dbflp != null)
            {
                return DBFaderLayerOfPreset.GetFaderLayerNo(nMemoryNo, nConsoleID);
            }
            return 0;
        }

        /// <summary>
        /// Writes every unit's copy without a null check, then stamps all units.
        /// </summary>
        public static void SetFaderLayerNoOfPreset(int nMemoryNo, ConsoleIDType nConsoleID, int nFaderLayer)
        {
            foreach (DataStatic ds in m_dicDB.Values)
            {
                DBFaderLayerOfPreset dbflp = GetDBFaderLayerOfPreset(ds);
                dbflp.SetFaderLayerNo(nMemoryNo, nConsoleID, nFaderLayer);
            }
            SetTimeStampValueAll(DateTime.UtcNow);
            FireTimeStampChanged();
        }

        // DBGlobalTimeStamp

        public long GetTimeStampValue()
        {
            // Gives the same value as GetTimeStamp but tolerates a missing table.
            DBGlobalTimeStamp dbTimeStamp = m_dicDBParam[m_dicTableName[typeof(DBGlobalTimeStamp)]] as DBGlobalTimeStamp;
            if (dbTimeStamp != null)
            {
                return dbTimeStamp.GetTimeStamp();
            }
            return -2;
        }

        /// <param name="dtUpdate">UTC Time</param>
        public void SetTimeStampValue(DateTime dtUpdate)
        {
            DBGlobalTimeStamp dbTimeStamp = m_dicDBParam[m_dicTableName[typeof(DBGlobalTimeStamp)]] as DBGlobalTimeStamp;
            if (dbTimeStamp != null)
            {
                // Stored as a Windows file time from ToFileTimeUtc, in 100-nanosecond intervals,
                // so a later update gives a larger value.
                dbTimeStamp.SetTimeStamp(dtUpdate.ToFileTimeUtc());
            }
        }

        /// <param name="dtUpdate">UTC Time</param>
        public static void SetTimeStampValueAll(DateTime dtUpdate)
        {
            // Applies the same time to every unit in m_dicDB, enabled or not. It raises no event;
            // callers follow it with FireTimeStampChanged.
            foreach (DataStatic ds in m_dicDB.Values)
            {
                ds.SetTimeStampValue(dtUpdate);
            }
        }

        public byte[] GetTimeStampBytes()
        {
            // Eight bytes in the machine's byte order, as BitConverter produces them.
            return BitConverter.GetBytes(GetTimeStampValue());
        }

        // *****
        // Get DB
        // *****

        private static DBPresetInfo GetDBPresetInfo(DataStatic db)
        {
            // These helpers read a given instance's own table, unlike the static properties that
            // go through SharedDB. The shared setters use them to reach each copy.
            return db.m_dicDBParam[m_dicTableName[typeof(DBPresetInfo)]] as DBPresetInfo;
        }

        private static DBPowerOnMemory GetDBPowerOnMemory(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBPowerOnMemory)]] as DBPowerOnMemory;
        }

        private static DBConsoleChAssign GetDBConsoleChAssign(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleChAssign)]] as DBConsoleChAssign;
        }

        private static DBConsoleFuncSwAssign GetConsoleFuncSwAssign(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleFuncSwAssign)]] as DBConsoleFuncSwAssign;
        }

        private static DBSyncMode GetDBSyncMode(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBSyncMode)]] as DBSyncMode;
        }

        private static DBCobraSubFormat GetDBCobraSubFormat(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBCobraSubFormat)]] as DBCobraSubFormat;
        }

        private static DBConsoleKnob GetDBConsoleKnob(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleKnob)]] as DBConsoleKnob;
        }

        private static DBConsoleName GetDBConsoleName(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBConsoleName)]] as DBConsoleName;
        }

        private static DBProcessor GetDBProcessor(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBProcessor)]] as DBProcessor;
        }

        private static DBConsole GetDBConsole(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBConsole)]] as DBConsole;
        }

        private static DBInitialFaderLayer GetDBInitialFaderLayer(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBInitialFaderLayer)]] as DBInitialFaderLayer;
        }

        private static DBPasscode GetDBPasscode(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBPasscode)]] as DBPasscode;
        }

        private static DBSecurity GetDBSecurity(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBSecurity)]] as DBSecurity;
        }

        private static DBChangeSafePreset GetDBChangeSafePreset(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBChangeSafePreset)]] as DBChangeSafePreset;
        }

        private static DBFaderLayerOfPreset GetDBFaderLayerOfPreset(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBFaderLayerOfPreset)]] as DBFaderLayerOfPreset;
        }

        private static DBChangeSafe GetDBChangeSafe(DataStatic db)
        {
            return db.m_dicDBParam[m_dicTableName[typeof(DBChangeSafe)]] as DBChangeSafe;
        }

        // *****
        // Enumeration
        // *****

        private static IEnumerable<KeyValuePair<Type, string>> TableTypeEnumeration()
        {
            // Yields the groups in version order 2, 3, 4, 6, 9. The constructors register tables
            // from this sequence, and the static constructor fills m_dicTableName from it.
            foreach (KeyValuePair<Type, string> kvp in tbFileVer2)
            {
                yield return kvp;
            }
            foreach (KeyValuePair<Type, string> kvp in tbFileVer3)
            {
                yield return kvp;
            }
            foreach (KeyValuePair<Type, string> kvp in tbFileVer4)
            {
                yield return kvp;
            }
            foreach (KeyValuePair<Type, string> kvp in tbFileVer6)
            {
                yield return kvp;
            }
            foreach (KeyValuePair<Type, string> kvp in tbFileVer9)
            {
                yield return kvp;
            }
        }
    }
}
