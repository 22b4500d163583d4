/*
 * Keeps one set of parameter tables for each unit ID, all sharing the unit's SQLite connection,
 * and moves their data between the in-memory work area, numbered memory areas, SQLite preset files
 * and version-tagged streams. Each instance builds its tables by reflection into m_dicDBParam,
 * keyed by the TableName string. It also builds three flag tables: send, query and post-send.
 * Edits set send flags. CreateSendEditData writes the flagged elements, clears their send flags
 * and marks them in post-send so RetrySend can flag them again. Edit state lives in per-instance
 * and per-table flags; static switches decide whether EditModeChanged is raised and how.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Data.Common;
using System.Data.SQLite;
using System.Reflection;
using MELDARIA.WPFHelper;
using System.IO;
using System.Runtime.CompilerServices;

namespace MELDARIA.LANVEMEX.Data {
    /// <summary>
    /// One instance per unit is created by the static constructor and reached through GetDB. The
    /// public constructor builds a separate instance, used by CreateBackupFile, that is never
    /// stored in m_dicDB.
    /// </summary>
    public class DataParam : DataBase {

        // アプリ側でのイベント処理
        public event EventHandler<RowUpdatedEventArgs> SendFlagUpdated;
        /// <summary>
        /// Re-raised from the RowUpdated event of every data adapter the query flag table reports
        /// as created. The sender is the adapter, not this object.
        /// </summary>
        public event EventHandler<RowUpdatedEventArgs> QueryFlagUpdated;
        /// <summary>
        /// Static, so one subscription covers every unit. EditModeChange raises it with the
        /// combined edit state of all units, and only while no pending edit mode is open.
        /// </summary>
        public static event EventHandler<EditModeChangedEventArgs> EditModeChanged;
        /// <summary>
        /// Raised once by StoreAll after every unit has stored, with a null sender.
        /// </summary>
        public static event EventHandler Stored;
        /// <summary>
        /// Raised only through RoutingChange; nothing in this class calls that on its own.
        /// </summary>
        public static event EventHandler RoutingChanged;
        /// <summary>
        /// データ同期の項目番号: 編集データは 0、名前は 0xFF、メモリはメモリ番号(1..32)そのもの。
        /// </summary>
        public enum PROGRAM_ID {
            EDIT = 0,
            NAME = 0xFF
        }
        /// <summary>
        /// Each member's ToString() is the key into m_dicDBParam and the table name passed to that
        /// table's constructor. Renaming a member changes both.
        /// </summary>
        public enum TableName {
            DBTimeStamp,
            DBFader,
            DBTrim,
            DBEQ,
            DBFBS,
            DBFBSMode,
            DBXoverGainDelay,
            DBDelay,
            DBCompLeveler,
            DBAutomix,
            DBNOMAttn,
            DBMatrix,
            DBSubInFader,
            DBSelector,
            DBAudioModule,
            DBMute
        }

        // マスター通信用フラグ
        private DBSendFlag m_dbSendFlag;
        /// <summary>
        /// Holds query flags, collected by GetQueryEID and cleared by CreateQueryEditData once the
        /// query data has been written.
        /// </summary>
        private DBQueryFlag m_dbQueryFlag;
        /// <summary>
        /// Built from the same DBSendFlag type as the send flags but under its own table name. It
        /// records elements already written by CreateSendEditData, and RetrySend turns them back
        /// into send flags.
        /// </summary>
        private DBSendFlag m_dbPostSendFlag;

        /// <summary>
        /// Tables read from files of every version. With tbFileVer9 it decides how each table is
        /// treated when a stream or preset file is loaded.
        /// </summary>
        private static readonly Dictionary<Type, TableName> tbFileVer1 = new Dictionary<Type, TableName>() {
            { typeof(DBParamTimeStamp), TableName.DBTimeStamp },
            { typeof(DBFader), TableName.DBFader },
            { typeof(DBTrim), TableName.DBTrim },
            { typeof(DBEQ), TableName.DBEQ },
            { typeof(DBFBS), TableName.DBFBS },
            { typeof(DBFBSMode), TableName.DBFBSMode },
            { typeof(DBXoverGainDelay), TableName.DBXoverGainDelay },
            { typeof(DBDelay), TableName.DBDelay },
            { typeof(DBCompLeveler), TableName.DBCompLeveler },
            { typeof(DBAutomix), TableName.DBAutomix },
            { typeof(DBNOMAttn), TableName.DBNOMAttn },
            { typeof(DBMatrix), TableName.DBMatrix },
            { typeof(DBSubInFader), TableName.DBSubInFader },
            { typeof(DBSelector), TableName.DBSelector },
            { typeof(DBAudioModule), TableName.DBAudioModule },
        };

        /// <summary>
        /// Tables that files below version 9 do not hold. When such a file is read, a table listed
        /// here that implements IRequireInitialize is initialized rather than read. For example,
        /// with nFileVersion 8 DBMute is reset and nothing is read from the stream for it.
        /// </summary>
        private static readonly Dictionary<Type, TableName> tbFileVer9 = new Dictionary<Type, TableName>() {
            { typeof(DBMute), TableName.DBMute }
        };

        /// <summary>
        /// Runs before the first use of the type and fills m_dicDB with one instance per ID from
        /// DataConst.UnitIDEnumeration. An exception thrown here escapes the static constructor, so
        /// every later access to DataParam fails with TypeInitializationException.
        /// </summary>
        static DataParam() {
            // 全ユニット分のデータベースを生成する
            foreach (var nUnitID in DataConst.UnitIDEnumeration()) {
                m_dicDB[nUnitID] = new DataParam(nUnitID);
            }
        }

        /// <summary>
        /// Flag tables are created before the parameter tables. The send and query flag handlers
        /// are attached here so that adapters created later get their RowUpdated events relayed.
        /// The post-send flag table gets no handler, so it raises neither event.
        /// </summary>
        private DataParam(UnitIDType nUnitID) : base(nUnitID, null) {
            try {
                m_dbSendFlag = new DBSendFlag(Connection, "DBSendFlag", nUnitID);
                m_dbSendFlag.NotifyDataAdapterEvent += new EventHandler<NotifyDataAdapterEventArgs>(m_dbSendFlag_NotifyDataAdapterEvent);
                m_dbQueryFlag = new DBQueryFlag(Connection, "DBQueryFlag", nUnitID);
                m_dbQueryFlag.NotifyDataAdapterEvent += new EventHandler<NotifyDataAdapterEventArgs>(m_dbQueryFlag_NotifyDataAdapterEvent);
                m_dbPostSendFlag = new DBSendFlag(Connection, "DBPostSendFlag", nUnitID);
                foreach (var kvp in TableTypeEnumeration()) {
                    funcInit(kvp.Key, kvp.Value, nUnitID);
                }

                // 編集モードを無効にする
                m_bEditing = false;

            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds only the parameter tables, with no flag tables, so the flag-based methods cannot
        /// be used on this instance. It also clears the static edit-disabled switch, which affects
        /// every unit, not only this instance.
        /// </summary>
        public DataParam(UnitIDType nUnitID, Stream fs, string sFilePath) : base(nUnitID, null) {
            // データベースを新規作成する。
            foreach (var kvp in TableTypeEnumeration()) {
                funcInit(kvp.Key, kvp.Value, nUnitID);
            }

            DataParam.m_bEditDisabled = false;
        }

        public void LoadToWorkAreaForEQ() {
            // Loads only the EQ, crossover, FBS and FBS-mode tables from the current memory, with
            // reload-all on and change-safe off. Any of the four missing from the dictionary
            // throws KeyNotFoundException when the enumeration reaches it.
            foreach (DBTableBase dbb in LoadingWorkAreaEnumeration(m_dicDBParam)) {
                if (dbb != null)
                    dbb.Load(DataStatic.CurrentMemoryNo, true, false);
            }
        }

        // ステレオリンク
        public void SetStereoLink(CHAREA nChArea, int nChannel) {
            // Forwards to every table deriving from DBParamBase; other tables are left as they
            // are.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbp = dbb as DBParamBase;
                if (dbp != null) {
                    dbp.SetStereoLink(nChArea, nChannel);
                }
            }
        }

        /// <summary>
        /// Subscriber exceptions are logged and swallowed so they cannot break the adapter update
        /// that raised the event.
        /// </summary>
        private void adptSendFlag_RowUpdated(object sender, RowUpdatedEventArgs e) {
            try {
                SendFlagUpdated?.Invoke(sender, e);
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void adptQueryFlag_RowUpdated(object sender, RowUpdatedEventArgs e) {
            try {
                QueryFlagUpdated?.Invoke(sender, e);
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Removing a newly created delegate works because delegate equality compares target and
        /// method, so the handler attached at creation is the one detached.
        /// </summary>
        private void m_dbSendFlag_NotifyDataAdapterEvent(object sender, NotifyDataAdapterEventArgs e) {
            try {
                if (e.IsCreated) {
                    e.DataAdapter.RowUpdated += new EventHandler<RowUpdatedEventArgs>(adptSendFlag_RowUpdated);
                } else {
                    e.DataAdapter.RowUpdated -= new EventHandler<RowUpdatedEventArgs>(adptSendFlag_RowUpdated);
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_dbQueryFlag_NotifyDataAdapterEvent(object sender, NotifyDataAdapterEventArgs e) {
            try {
                if (e.IsCreated) {
                    e.DataAdapter.RowUpdated += new EventHandler<RowUpdatedEventArgs>(adptQueryFlag_RowUpdated);
                } else {
                    e.DataAdapter.RowUpdated -= new EventHandler<RowUpdatedEventArgs>(adptQueryFlag_RowUpdated);
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// True if this instance entered edit mode through OnDataChanged() or if any change-safe
        /// table reports its own edits. It ignores which presets are protected.
        /// </summary>
        public bool IsDBEditing() {
            if (m_bEditing) {
                return true;
            }

            foreach (var kvp in m_dicDBParam) {
                var rcs = kvp.Value as IRequireChangeSafe;
                if (rcs != null && rcs.IsEditing()) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same as IsDBEditing, except that each change-safe table decides, given the preset about
        /// to be selected, whether its edits fall in a protected area.
        /// </summary>
        public bool IsDBEditingUnsafeArea(int nNewPresetNo) {
            if (m_bEditing) {
                return true;
            }

            foreach (var kvp in m_dicDBParam) {
                // 変更禁止エリアを考慮した判定
                var rcs = kvp.Value as IRequireChangeSafe;
                if (rcs != null && rcs.IsDBEditingUnsafeArea(nNewPresetNo)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks every unit against the current memory number. When the change-safe feature is on,
        /// edits outside protected areas do not count.
        /// </summary>
        public static bool IsEditing() {
            return IsEditingUnsafeArea(DataStatic.CurrentMemoryNo);
        }

        public static bool IsEditingUnsafeArea(int nNewPresetNo) {
            // When the change-safe feature is off, the preset is forced to 0, so the loop below
            // takes the full IsDBEditing branch for every unit.
            if (!DataStatic.IsChangeSafeEnabled()) {
                // 変更禁止機能が無効の場合は、どこのプリセットでも常に変更禁止エリア
                nNewPresetNo = 0;
            }

            // 編集中であるか
            foreach (var param in m_dicDB.Values) {
                // Presets below 1 use the full check. For example, with the feature on and preset
                // 5, each unit is asked IsDBEditingUnsafeArea(5), and the first unit returning
                // true ends the loop.
                if (nNewPresetNo < 1) {
                    if (param.IsDBEditing()) {
                        return true;
                    }
                } else if (param.IsDBEditingUnsafeArea(nNewPresetNo)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// sFilePath is used as a plain prefix, so it must end with a separator. For example,
        /// "dir/" and memory 3 give "dir/preset3.db". Every memory number is filled, then the whole
        /// set is written to fs in nFileVersion's layout.
        /// </summary>
        public static void CreateBackupFile(UnitIDType nUnitID, Stream fs, string sFilePath, uint nFileVersion, uint nReceivedFileVersion, DataConfig dbConfig) {
            // ファイル情報を取得する
            var param = new DataParam(nUnitID, fs, sFilePath);

            // 読み込み
            foreach (var i in DataConst.MemoryEnumeration()) {
                // ファイルが存在するか
                string sPresetFilePath = string.Format("{0}preset{1}.db", sFilePath, i);
                // A missing preset file is replaced by preset1, so every memory area still gets
                // data and the stream layout stays complete.
                if (!File.Exists(sPresetFilePath)) {
                    // 存在しない場合、preset1にしたがい書き込みを行う
                    sPresetFilePath = string.Format("{0}preset{1}.db", sFilePath, 1);
                }
                param.LoadFromFile(i, sPresetFilePath, nFileVersion, dbConfig);
            }

            // 保存
            param.Save(fs, nFileVersion);
        }

        /// <summary>
        /// Returns null rather than throwing for an ID that the static constructor did not create.
        /// </summary>
        public static DataParam GetDB(UnitIDType nUnitID) {
            if (!m_dicDB.ContainsKey(nUnitID)) {
                return null;
            } else {
                return m_dicDB[nUnitID];
            }
        }

        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<UnitIDType, DataParam> m_dicDB = new Dictionary<UnitIDType, DataParam>();

        // 編集モード
        private bool m_bEditing;
        /// <summary>
        /// Static, so it blocks OnDataChanged() from entering edit mode on every unit at once.
        /// </summary>
        private static bool m_bEditDisabled = false;

        /// <summary>
        /// While true, EditModeChange raises nothing and does not update DataDynamic. It is set and
        /// cleared by BeginPendingEditMode and EndPendingEditMode.
        /// </summary>
        private static bool m_bPendingEditMode = false;

        // 編集状態をマークする
        public void OnDataChanged() {
            // 一度編集が開始されたら、保存されるまで編集モード継続とする
            // 編集状態をチェック
            if (!m_bEditing && !m_bEditDisabled) {
                // The event fires only on the false-to-true change, so repeated edits do not raise
                // it again.
                m_bEditing = true;
                EditModeChange();
            }
        }

        /// <summary>
        /// Only tables whose TableName equals sTableName are asked, and each decides from nRID
        /// whether it records an edit. m_bEditing is left unchanged; the edit state stays inside
        /// those tables and is reported through IsDBEditing.
        /// </summary>
        public void OnDataChanged(int nRID, string sTableName) {
            bool bIsChecked = false;
            foreach (var kvp in m_dicDBParam) {
                // 編集状態をチェック
                var rcs = kvp.Value as IRequireChangeSafe;
                if (rcs != null && (kvp.Value.TableName == sTableName)) {
                    if (rcs.OnDataChanged(nRID)) {
                        bIsChecked = true;
                    }
                }
            }
            // The change is announced once per call, however many tables reported an edit.
            if (bIsChecked) {
                EditModeChange();
            }
        }

        /// <summary>
        /// A table implementing IRequireInitialize2 receives the update time, and plain
        /// IRequireInitialize is then not called. After every table is reset, flag rows are created
        /// under each table key in all three flag tables.
        /// </summary>
        public override void Initialize(DateTime dtUpdate) {
            foreach (var dbb in m_dicDBParam.Values) {
                var rii2 = dbb as IRequireInitialize2;
                if (rii2 != null) {
                    rii2.Initialize(dtUpdate);
                } else {
                    var rii = dbb as IRequireInitialize;
                    if (rii != null) {
                        rii.Initialize();
                    }
                }
            }

            foreach (var kvp in m_dicDBParam) {
                // マスター通信用フラグを作成する
                m_dbSendFlag.Create(kvp.Key);
            }
            foreach (var kvp in m_dicDBParam) {
                // スレーブ通信用フラグを作成する
                m_dbQueryFlag.Create(kvp.Key);
            }
            foreach (var kvp in m_dicDBParam) {
                m_dbPostSendFlag.Create(kvp.Key);
            }
        }

        /// <summary>
        /// The deletion runs inside an ExitEditMode using scope, and the object is disposed even if
        /// a step throws. Flags and per-table edit marks are cleared after the base deletion, so no
        /// old flags outlive the deleted data.
        /// </summary>
        public override void Delete() {
            using (new ExitEditMode()) {
                base.Delete();

                // マスター通信用フラグを初期化する。
                m_dbSendFlag.Delete();
                // スレーブ通信用フラグを初期化する。
                m_dbQueryFlag.Delete();
                m_dbPostSendFlag.Delete();
                foreach (var dbb in m_dicDBParam.Values) {
                    ResetPostSendFlag(dbb.TableName);
                }
                foreach (var kvp in m_dicDBParam) {
                    var rcs = kvp.Value as IRequireChangeSafe;
                    if (rcs != null) {
                        rcs.ClearEditFlag();
                    }
                }

                m_bEditing = false;
            }
        }

        /// <summary>
        /// Resets the same flags and edit marks as Delete but keeps the data. It does not call
        /// EditModeChange itself.
        /// </summary>
        public void ExitEditMode() {
            using (new ExitEditMode()) {
                foreach (var dbb in m_dicDBParam.Values) {
                    ResetPostSendFlag(dbb.TableName);
                }
                foreach (var kvp in m_dicDBParam) {
                    var rcs = kvp.Value as IRequireChangeSafe;
                    if (rcs != null) {
                        rcs.ClearEditFlag();
                    }
                }
                m_bEditing = false;
            }
        }

        /// <summary>
        /// The tables are read one after another from the same stream in dictionary order, so that
        /// order must match the order in which the stream was written.
        /// </summary>
        public void Load(Stream ms, uint nFileVersion) {
            try {
                foreach (var dbb in m_dicDBParam.Values) {
                    IRequireInitialize rii = null;
                    // A version-9 table is skipped in the stream only if it can initialize itself.
                    // Otherwise it is still read, even from a file below version 9.
                    if (nFileVersion < 9 &&
                        tbFileVer9.ContainsKey(dbb.GetType())) {
                        rii = dbb as IRequireInitialize;
                    }
                    if (rii == null) {
                        dbb.Load(ms, nFileVersion);
                    } else {
                        rii.Initialize();
                    }
                }

                // Conversion runs only after every table has been read, so a table can use data
                // stored by others. The shared conversion store is cleared afterwards.
                foreach (var dbb in m_dicDBParam.Values) {
                    if (typeof(IRequireConvert).IsInstanceOfType(dbb)) {
                        var cnv = dbb as IRequireConvert;
                        cnv.DoConvert();
                    }
                }
                DBParamBase.ClearStoredForConvert();
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
            try {
                using (new ExitEditMode()) {
                    // Reloads the current memory into the work area with reload-all on, passing
                    // the global change-safe setting.
                    LoadToWorkArea(DataStatic.CurrentMemoryNo, true, DataStatic.IsChangeSafeEnabled());

                    foreach (var kvp in m_dicDBParam) {
                        // マスター通信用フラグを作成する
                        m_dbSendFlag.Create(kvp.Key);
                    }
                    foreach (var kvp in m_dicDBParam) {
                        // スレーブ通信用フラグを作成する
                        m_dbQueryFlag.Create(kvp.Key);
                    }
                    foreach (var kvp in m_dicDBParam) {
                        m_dbPostSendFlag.Create(kvp.Key);
                    }
                    // Fresh flag rows are then cleared, so a loaded file starts with nothing to
                    // send or retry.
                    foreach (var dbb in m_dicDBParam.Values) {
                        ResetPostSendFlag(dbb.TableName);
                    }

                    // 編集IDを消去する
                    foreach (var kvp in m_dicDBParam) {
                        var rcs = kvp.Value as IRequireChangeSafe;
                        if (rcs != null) {
                            rcs.ClearEditFlag();
                        }
                    }
                    // Edit mode ends without raising EditModeChanged here.
                    m_bEditing = false;
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Follows Load step for step, except that each table reads with Import and receives this
        /// unit's ID.
        /// </summary>
        public void Import(Stream ms, uint nFileVersion) {
            try {
                foreach (var dbb in m_dicDBParam.Values) {
                    IRequireInitialize rii = null;
                    if (nFileVersion < 9 &&
                        tbFileVer9.ContainsKey(dbb.GetType())) {
                        rii = dbb as IRequireInitialize;
                    }
                    if (rii == null) {
                        dbb.Import(ms, nFileVersion, UnitID);
                    } else {
                        rii.Initialize();
                    }
                }

                foreach (var dbb in m_dicDBParam.Values) {
                    if (typeof(IRequireConvert).IsInstanceOfType(dbb)) {
                        var cnv = dbb as IRequireConvert;
                        cnv.DoConvert();
                    }
                }
                DBParamBase.ClearStoredForConvert();

            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
            try {
                using (new ExitEditMode()) {
                    LoadToWorkArea(DataStatic.CurrentMemoryNo, true, DataStatic.IsChangeSafeEnabled());

                    foreach (var kvp in m_dicDBParam) {
                        // マスター通信用フラグを作成する
                        m_dbSendFlag.Create(kvp.Key);
                    }
                    foreach (var kvp in m_dicDBParam) {
                        // スレーブ通信用フラグを作成する
                        m_dbQueryFlag.Create(kvp.Key);
                    }
                    foreach (var kvp in m_dicDBParam) {
                        m_dbPostSendFlag.Create(kvp.Key);
                    }
                    foreach (var dbb in m_dicDBParam.Values) {
                        ResetPostSendFlag(dbb.TableName);
                    }

                    // 編集IDを消去する
                    foreach (var kvp in m_dicDBParam) {
                        var rcs = kvp.Value as IRequireChangeSafe;
                        if (rcs != null) {
                            rcs.ClearEditFlag();
                        }
                    }
                    m_bEditing = false;
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Writes only tables deriving from DBParamBase, in dictionary order, each in
        /// nFileVersion's layout.
        /// </summary>
        public override void Save(Stream ms, uint nFileVersion) {
            foreach (var dbb in m_dicDBParam.Values) {
                var dbp = dbb as DBParamBase;
                if (dbp != null) {
                    dbp.Save(ms, nFileVersion);
                }
            }
        }

        /// <summary>
        /// Every table reads through one command bound to one transaction on the given file, and
        /// the transaction is committed once after all of them.
        /// </summary>
        public void LoadFromFile(int nMemoryArea, string sFilePath, uint nFileVersion, DataConfig dbConfig) {
            using (var cnn = new SQLiteConnection(string.Format("Data Source={0}", sFilePath))) {
                cnn.Open();
                using (var tran = cnn.BeginTransaction()) {
                    var cmd = cnn.CreateCommand();
                    cmd.Transaction = tran;
                    foreach (var dbb in m_dicDBParam.Values) {
                        var dbp = dbb as DBParamBase;
                        if (dbp != null) {
                            IRequireInitialize rii = null;
                            if (nFileVersion < 9 &&
                                tbFileVer9.ContainsKey(dbb.GetType())) {
                                rii = dbb as IRequireInitialize;
                            }
                            // A table that fails to load is initialized only if it is a version-9
                            // table implementing IRequireInitialize. Any other table's failure is
                            // dropped silently and that table keeps its previous data.
                            if (rii == null) {
                                try {
                                    dbp.Load(nMemoryArea, cmd, dbConfig);
                                } catch (Exception) {
                                    // 変更禁止関連テーブルの読み込みが
                                    // 失敗した場合は、初期化する
                                    try {
                                        if (tbFileVer9.ContainsKey(dbb.GetType())) {
                                            rii = dbb as IRequireInitialize;
                                        }
                                        if (rii != null) {
                                            rii.Initialize();
                                        }
                                    } catch (Exception ex) {
                                        LoggingHelper.ErrorLog(ex);
                                    }
                                }
                            } else {
                                rii.Initialize();
                            }
                        }
                    }
                    // Reached even when some tables failed, because their exceptions are caught
                    // above.
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Passes the memory number and both switches to every table, including those not deriving
        /// from DBParamBase.
        /// </summary>
        public void LoadToWorkArea(int nCurrentMemoryNo, bool bReloadAll, bool bChangeSafeEnabled) {
            foreach (var dbb in m_dicDBParam.Values) {
                dbb.Load(nCurrentMemoryNo, bReloadAll, bChangeSafeEnabled);
            }
        }

        public void LoadToWorkAreaWithCreate(int nCurrentMemoryNo) {
            foreach (var dbb in m_dicDBParam.Values) {
                var dbp = dbb as DBParamBase;
                if (dbp != null) {
                    dbp.LoadWithCreateWorkArea(nCurrentMemoryNo, false);
                }
            }
        }

        /// <summary>
        /// Creates the same three sets of flag rows as Initialize, without resetting any table
        /// data.
        /// </summary>
        public void CreateSendFlag() {
            foreach (var kvp in m_dicDBParam) {
                m_dbSendFlag.Create(kvp.Key);
            }
            foreach (var kvp in m_dicDBParam) {
                m_dbQueryFlag.Create(kvp.Key);
            }
            foreach (var kvp in m_dicDBParam) {
                m_dbPostSendFlag.Create(kvp.Key);
            }
        }

        public void SaveToFile(int nMemoryArea, string sFilePath) {
            // The old file is removed first, so SQLite creates a new file and no tables from an
            // earlier save remain.
            if (File.Exists(sFilePath)) {
                File.Delete(sFilePath);
            }
            using (var cnn = new SQLiteConnection(string.Format("Data Source={0}", sFilePath))) {
                cnn.Open();
                using (var tran = cnn.BeginTransaction()) {
                    var cmd = cnn.CreateCommand();
                    cmd.Transaction = tran;
                    foreach (var dbb in m_dicDBParam.Values) {
                        var dbp = dbb as DBParamBase;
                        if (dbp != null) {
                            dbp.Save(nMemoryArea, cmd);
                        }
                    }
                    tran.Commit();
                }
                cnn.Close();
            }
        }

        /// <summary>
        /// Returns the names of the tables that had post-send entries. An empty list means there
        /// was nothing to retry.
        /// </summary>
        public List<string> RetrySend() {
            List<string> lstSendTable = new List<string>();
            foreach (var dbb in m_dicDBParam.Values) {
                if (RetrySend(dbb.TableName)) {
                    lstSendTable.Add(dbb.TableName);
                }
            }
            return lstSendTable;
        }

        public List<int> GetSendEID(string sTableName) {
            return m_dbSendFlag.GetSendEID(sTableName);
        }

        /// <summary>
        /// The rows matching dicWhere move from send to post-send, so a later RetrySend can flag
        /// them again.
        /// </summary>
        public void ResetSendFlag(string sTableName, Dictionary<string, object> dicWhere) {
            m_dbSendFlag.SetSendFlag(sTableName, false, dicWhere);
            m_dbPostSendFlag.SetSendFlag(sTableName, true, dicWhere);
        }

        /// <summary>
        /// Post-send entries stay set after being copied, so each retry resends the same elements
        /// until ResetPostSendFlag clears them.
        /// </summary>
        public bool RetrySend(string sTableName) {
            var lstSendEID = m_dbPostSendFlag.GetSendEID(sTableName);
            if (lstSendEID.Count > 0) {
                foreach (var nEID in lstSendEID) {
                    m_dbSendFlag.SetSendFlag(sTableName, true, nEID);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by Load, Store, Delete and ExitEditMode, so no pending or retry state carries
        /// over into new data.
        /// </summary>
        public void ResetPostSendFlag(string sTableName) {
            m_dbPostSendFlag.SetSendFlag(sTableName, false, null);
            m_dbSendFlag.SetSendFlag(sTableName, false, null);
        }

        /// <summary>
        /// Each enabled RID of every DBParamBase table is flagged for sending. The result lists
        /// only tables with at least one RID. A table that throws is skipped and left out of the
        /// list.
        /// </summary>
        public string[] SetSendFlagForAll() {
            List<string> lstEditedTable = new List<string>();
            foreach (var kvp in m_dicDBParam) {
                var dbb = kvp.Value as DBParamBase;
                if (dbb != null) {
                    try {
                        int[] nRID = dbb.GetEnabledRID();
                        if (nRID.Length > 0) {
                            lstEditedTable.Add(kvp.Key);
                            foreach (var n in nRID) {
                                m_dbSendFlag.SetSendFlag(kvp.Key, true, n);
                            }
                        }
                    } catch (Exception) {
                        dbb = null;
                    }
                }
            }
            return lstEditedTable.ToArray();
        }

        public List<int> GetQueryEID(string sTableName) {
            return m_dbQueryFlag.GetQueryEID(sTableName);
        }

        public void SetQueryFlag(string sTableName, int nElementID) {
            m_dbQueryFlag.SetQueryFlag(sTableName, true, nElementID);
        }

        public void SetQueryFlag(string sTableName, Dictionary<string, object> dicWhere) {
            m_dbQueryFlag.SetQueryFlag(sTableName, true, dicWhere);
        }

        public void ResetQueryFlag(string sTableName, int nElementID) {
            m_dbQueryFlag.SetQueryFlag(sTableName, false, nElementID);
        }

        public void ResetQueryFlag(string sTableName, Dictionary<string, object> dicWhere) {
            m_dbQueryFlag.SetQueryFlag(sTableName, false, dicWhere);
        }

        /// <summary>
        /// Same as SetSendFlagForAll but sets query flags, so the data of every enabled element
        /// will be requested.
        /// </summary>
        public string[] SetQueryFlagForAll() {
            List<string> lstEditedTable = new List<string>();
            foreach (var kvp in m_dicDBParam) {
                var dbb = kvp.Value as DBParamBase;
                if (dbb != null) {
                    try {
                        int[] nRID = dbb.GetEnabledRID();
                        if (nRID.Length > 0) {
                            lstEditedTable.Add(kvp.Key);
                            foreach (var n in nRID) {
                                m_dbQueryFlag.SetQueryFlag(kvp.Key, true, n);
                            }
                        }
                    } catch (Exception) {
                        dbb = null;
                    }
                }
            }
            return lstEditedTable.ToArray();
        }

        /// <summary>
        /// Does not look at query flags. It returns true when the table has at least one enabled
        /// RID. An unknown table name throws KeyNotFoundException, which is logged and gives false.
        /// </summary>
        public bool HasValidQueryFlag(string sTableName) {
            bool bRet = false;
            try {
                var dbp = m_dicDBParam[sTableName] as DBParamBase;
                if (dbp != null) {
                    var nRID = dbp.GetEnabledRID();
                    if (nRID.Length > 0) {
                        bRet = true;
                    }
                }

            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Sets query flags for one table only. Errors, including an unknown name, are logged and
        /// leave the flags as they were.
        /// </summary>
        public void SetQueryFlagForAll(string sTableName) {
            try {
                var dbp = m_dicDBParam[sTableName] as DBParamBase;
                if (dbp != null) {
                    var nRID = dbp.GetEnabledRID();
                    if (nRID.Length > 0) {
                        foreach (var n in nRID) {
                            m_dbQueryFlag.SetQueryFlag(sTableName, true, n);
                        }
                    }
                }

            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void SetInt32Value(string sTableName, string sParam, int nValue, int nElementID, bool bSending) {
            // The value is written first and the flag set afterwards, so the flag always refers to
            // data already stored.
            SetInt32Value(sTableName, sParam, nValue, nElementID);
            if (bSending) {
                m_dbSendFlag.SetSendFlag(sTableName, true, nElementID);
            }
        }

        public void SetInt32Value(string sTableName, string sParam, int nValue, Dictionary<string, object> dicWhere, bool bSending) {
            int[] nRetID = SetInt32Value(sTableName, sParam, nValue, dicWhere);
            if (bSending) {
                Dictionary<string, object> dicSendFlag = new Dictionary<string, object>();
                // One dictionary is reused and its "EID" entry overwritten on each pass. For
                // example, IDs {4, 7} give two calls, filtered on EID 4 and then on EID 7.
                foreach (int id in nRetID) {
                    dicSendFlag["EID"] = id;
                    m_dbSendFlag.SetSendFlag(sTableName, true, dicSendFlag);
                }
            }
        }

        /// <summary>
        /// Several columns of one element are written, then that element is flagged once if
        /// bSending is true.
        /// </summary>
        public void SetInt32Values(string sTableName, Dictionary<string, object> dicParam, int nElementID, bool bSending) {
            SetInt32Values(sTableName, dicParam, nElementID);
            if (bSending) {
                m_dbSendFlag.SetSendFlag(sTableName, true, nElementID);
            }
        }

        public void SetInt32Values(string sTableName, Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, bool bSending) {
            // Each ID returned by the filtered update is flagged separately, in the same way as
            // the single-value variant.
            int[] nRetID = SetInt32Values(sTableName, dicParam, dicWhere);
            if (bSending) {
                Dictionary<string, object> dicSendFlag = new Dictionary<string, object>();
                foreach (int id in nRetID) {
                    dicSendFlag["EID"] = id;
                    m_dbSendFlag.SetSendFlag(sTableName, true, dicSendFlag);
                }
            }
        }

        // 自動ルーティング用に追加したAPI
        public void NewFilter(int nChannel, BOXTYPE nBoxType, int nElementNum) {
            // Each routing call is forwarded to every table implementing the matching interface;
            // tables without it are left as they are.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbf = dbb as IDBFilter;
                if (dbf != null) {
                    dbf.NewFilter(nChannel, nBoxType, nElementNum);
                }
            }
        }

        public void NewXover(XoverCombination xc) {
            // Forwarded only to tables implementing IRequireNewXover.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbf = dbb as IRequireNewXover;
                if (dbf != null) {
                    dbf.New(xc);
                }
            }
        }

        public void ChangeFilter(int nChannel, BOXTYPE nBoxType, int nOldFilterNum, int nNewFilterNum) {
            // Forwarded only to tables implementing IDBFilter, with both old and new filter
            // numbers.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbf = dbb as IDBFilter;
                if (dbf != null) {
                    dbf.ChangeFilter(nChannel, nBoxType, nOldFilterNum, nNewFilterNum);
                }
            }
        }

        public void SortFilter(int nChannel) {
            // Forwarded only to tables implementing IRequireSort.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbf = dbb as IRequireSort;
                if (dbf != null) {
                    dbf.Sort(nChannel);
                }
            }
        }

        public void Free(CHAREA nChArea, int nChannel, BOXTYPE nBoxType) {
            // Forwarded only to tables implementing IRequireFree.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbf = dbb as IRequireFree;
                if (dbf != null) {
                    dbf.Free(nChArea, nChannel, nBoxType);
                }
            }
        }

        public void NewSlot(PhysicalNo nPhysicalNo, LANVEMEXCard dcInfo) {
            // Forwarded only to tables implementing IAudioModule, so each can add rows for the new
            // slot.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbf = dbb as IAudioModule;
                if (dbf != null) {
                    dbf.NewSlot(nPhysicalNo, dcInfo);
                }
            }
        }

        public void FreeSlot(PhysicalNo nPhysicalNo) {
            // Forwarded only to tables implementing IAudioModule.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbf = dbb as IAudioModule;
                if (dbf != null) {
                    dbf.FreeSlot(nPhysicalNo);
                }
            }
        }

        public void New(int nChannel, TableName name) {
            // An unknown name throws KeyNotFoundException. A table without IRequireNewFree makes
            // the call do nothing.
            var tab = m_dicDBParam[name.ToString()];
            var dbp = tab as IRequireNewFree;
            if (dbp != null) {
                dbp.New(nChannel);
            }
        }

        public void Free(int nChannel, TableName name) {
            // Looks up the table the same way as New, with the same behavior when the table is
            // missing or lacks IRequireNewFree.
            var tab = m_dicDBParam[name.ToString()];
            var dbp = tab as IRequireNewFree;
            if (dbp != null) {
                dbp.Free(nChannel);
            }
        }

        public void ChannelInfoChanged(DateTime dtUpdate) {
            // A table able to rebuild from config does so. Any other table only takes the new
            // update time, if it supports that.
            foreach (var dbb in m_dicDBParam.Values) {
                var dbp = dbb as IRequireChannelInfoChanged;
                if (dbp != null) {
                    // config情報の変更に伴って再作成対象をDBに登録する
                    dbp.ChannelInfoChanged();
                } else {
                    // 最終更新日時を同期する
                    var rtsu = dbb as IRequireTimeStampUpdated;
                    if (rtsu != null) {
                        rtsu.TimeStampUpdated(dtUpdate);
                    }
                }
            }
        }

        public static void LoadAll(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled) {
            // 全ユニット読み込み
            foreach (var db in m_dicDB.Values) {
                // Every unit loads the same memory area with the same switches.
                db.Load(nMemoryArea, bReloadAll, bIsChangeSafeEnabled);
            }
        }

        public void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled) {
            // After loading, the send and post-send flags are cleared and edit mode ends, so the
            // freshly loaded memory counts as unedited.
            using (new ExitEditMode()) {
                foreach (var dbb in m_dicDBParam.Values) {
                    dbb.Load(nMemoryArea, bReloadAll, bIsChangeSafeEnabled);
                }
                // 編集フラグを消去する
                foreach (var dbb in m_dicDBParam.Values) {
                    ResetPostSendFlag(dbb.TableName);
                }
                m_bEditing = false;
            }
        }

        public static void StoreAll(int nMemoryArea, long nLastUpdate) {
            // Every unit stores before Stored is raised, so subscribers see all units already
            // saved.
            foreach (var db in m_dicDB.Values) {
                db.Store(nMemoryArea, nLastUpdate);
            }
            Stored?.Invoke(null, new EventArgs());
        }

        public void Store(int nMemoryArea, long nLastUpdate) {
            using (new ExitEditMode()) {
                // DBTimeStampに対して現在の値を保存する
                SetTimeStampValue(nLastUpdate);
                foreach (var dbb in m_dicDBParam.Values) {
                    var dbp = dbb as DBParamBase;
                    if (dbp != null) {
                        dbp.Store(nMemoryArea);
                    }
                }
                // 編集フラグを消去する
                foreach (var dbb in m_dicDBParam.Values) {
                    ResetPostSendFlag(dbb.TableName);
                }

                m_bEditing = false;
            }
        }

        public static void RoutingChange() {
            // Gives outside code one static point to announce routing changes.
            RoutingChanged?.Invoke(null, new EventArgs());
        }

        public long GetTimeStampValue(int nMemoryArea) {
            // Returns -2 when the DBTimeStamp entry is not a DBParamTimeStamp. A missing entry
            // throws KeyNotFoundException instead.
            var dbp = m_dicDBParam[TableName.DBTimeStamp.ToString()] as DBParamTimeStamp;
            if (dbp != null) {
                return dbp.GetTimeStamp(nMemoryArea);
            }
            return -2L;
        }

        public byte[] GetTimeStampBytes(int nMemoryArea) {
            // BitConverter produces 8 bytes in machine byte order, which is little-endian on x86
            // and x64.
            return BitConverter.GetBytes(GetTimeStampValue(nMemoryArea));
        }

        public void SetTimeStampValue(long nLastUpdate) {
            var dbp = m_dicDBParam[TableName.DBTimeStamp.ToString()] as DBParamTimeStamp;
            if (dbp != null) {
                dbp.SetTimeStamp(nLastUpdate);
            }
        }

        public List<int> CreateSendEditData(MemoryStream ms, TableName name) {
            // The pending EIDs are read before the table is checked, so an unknown name still
            // queries the send flag table.
            var lstSendEID = GetSendEID(name.ToString());
            string sName = name.ToString();
            List<int> lstRet = new List<int>();
            if (m_dicDBParam.ContainsKey(sName)) {
                var dbb = m_dicDBParam[sName] as DBParamBase;
                if (dbb != null) {
                    lstRet = dbb.CreateSendEditData(ms, lstSendEID);
                }
            }
            // Only the EIDs the table actually wrote move from send to post-send; unwritten ones
            // stay pending.
            if (lstRet.Count > 0) {
                var dicParam = new Dictionary<string, object>();
                foreach (var n in lstRet) {
                    dicParam["EID"] = n;
                    ResetSendFlag(sName, dicParam);
                }
            }
            return lstRet;
        }

        /// <summary>
        /// Mirrors CreateSendEditData for queries, but clears only the query flags and returns a
        /// count. For example, 3 written EIDs return 3 and clear 3 query flags.
        /// </summary>
        public int CreateQueryEditData(MemoryStream ms, TableName name) {
            var lstQueryEID = GetQueryEID(name.ToString());
            string sName = name.ToString();
            List<int> lstRet = new List<int>();
            if (m_dicDBParam.ContainsKey(sName)) {
                var dbb = m_dicDBParam[sName] as DBParamBase;
                if (dbb != null) {
                    lstRet = dbb.CreateQueryEditData(ms, lstQueryEID);
                }
            }

            if (lstRet.Count > 0) {
                var dicParam = new Dictionary<string, object>();
                foreach (var n in lstRet) {
                    dicParam["EID"] = n;
                    ResetQueryFlag(sName, dicParam);
                }
            }

            return lstRet.Count;
        }

        /// <summary>
        /// Does nothing when the table is unknown or not a DBParamBase.
        /// </summary>
        public void ApplyEditData(List<byte[]> lstData, TableName name) {
            string sName = name.ToString();
            if (m_dicDBParam.ContainsKey(sName)) {
                var dbb = m_dicDBParam[sName] as DBParamBase;
                if (dbb != null) {
                    dbb.ApplyEditData(lstData, UnitID);
                }
            }
        }

        /// <summary>
        /// Returns false when the table is unknown or not a DBParamBase, as well as when the table
        /// rejects the data.
        /// </summary>
        public bool VerifyEditData(List<byte[]> lstData, TableName name, int nCurrentMemoryNo) {
            string sName = name.ToString();
            if (m_dicDBParam.ContainsKey(sName)) {
                var dbb = m_dicDBParam[sName] as DBParamBase;
                if (dbb != null) {
                    return dbb.VerifyEditData(lstData, UnitID, nCurrentMemoryNo);
                }
            }
            return false;
        }

        public void ParseChangedEditData(List<byte[]> lstData, TableName name) {
            string sName = name.ToString();
            if (m_dicDBParam.ContainsKey(sName)) {
                var dbb = m_dicDBParam[sName] as DBParamBase;
                if (dbb != null) {
                    // Each EID the table reports as changed is flagged for querying, so its full
                    // data will be requested.
                    var lstChangedEID = dbb.ParseChangedEditData(lstData);
                    foreach (var nEID in lstChangedEID) {
                        SetQueryFlag(sName, nEID);
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when the table is unknown or does not support grouping.
        /// </summary>
        public int GetNewGroupingNo(CHAREA nChArea, TableName name) {
            string sName = name.ToString();
            if (m_dicDBParam.ContainsKey(sName)) {
                var isg = m_dicDBParam[sName] as ISupportGrouping;
                if (isg != null) {
                    return isg.GetNewGroupingNo(nChArea);
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns an empty list when the table is unknown or does not support grouping.
        /// </summary>
        public List<int> GetGroupingNoList(CHAREA nChArea, TableName name) {
            string sName = name.ToString();
            if (m_dicDBParam.ContainsKey(sName)) {
                var isg = m_dicDBParam[sName] as ISupportGrouping;
                if (isg != null) {
                    return isg.GetGroupingNoList(nChArea);
                }
            }
            return new List<int>();
        }

        /// <summary>
        /// Returns an empty dictionary when the table is unknown or does not support grouping.
        /// </summary>
        public Dictionary<string, object> GetGroupingReference(CHAREA nChArea, int nGroupingNo, TableName name) {
            string sName = name.ToString();
            if (m_dicDBParam.ContainsKey(sName)) {
                var isg = m_dicDBParam[sName] as ISupportGrouping;
                if (isg != null) {
                    return isg.GetGroupingReference(nChArea, nGroupingNo);
                }
            }
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Does nothing when the table is unknown or does not support grouping.
        /// </summary>
        public void SetGroupingAdjust(CHAREA nChArea, int nGroupingNo, Dictionary<string, object> dicNewParam, TableName name) {
            string sName = name.ToString();
            if (m_dicDBParam.ContainsKey(sName)) {
                var isg = m_dicDBParam[sName] as ISupportGrouping;
                if (isg != null) {
                    isg.SetGroupingAdjust(nChArea, nGroupingNo, dicNewParam);
                }
            }
        }

        /// <summary>
        /// Returns -2048 unless a row for this channel has FADERON other than 0.
        /// </summary>
        public int GetFaderLevel(CHAREA nChArea, int nChannel) {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] = nChArea;
            dicWhere["CH"] = nChannel;
            Dictionary<string, object> dicColumns = new Dictionary<string, object>();
            dicColumns["FADER"] = 0;
            dicColumns["GRTRIM"] = 0;
            dicColumns["FADERON"] = 0;
            int nFaderDB = -2048;
            var dtb = m_dicDBParam[TableName.DBFader.ToString()].GetSelectedValues(dicColumns, dicWhere);
            if (dtb != null && dtb.Rows.Count > 0) {
                // Only the first row with the fader on is used.
                var nDRs = dtb.Select("FADERON <> 0");
                if (nDRs.Length > 0) {
                    int nFader = Convert.ToInt32(nDRs[0]["FADER"]);
                    int nGRTrim = Convert.ToInt32(nDRs[0]["GRTRIM"]);
                    // Integer division truncates toward zero. For example, FADER -150 and GRTRIM
                    // 25 give -125/10 = -12; -700 and 0 give -70, which becomes -2048; 95 and 20
                    // give 11, which is capped to 10.
                    nFaderDB = (nFader + nGRTrim) / 10;
                    if (nFaderDB <= -70) {
                        nFaderDB = -2048;
                    } else if (nFaderDB > 10) {
                        nFaderDB = 10;
                    }
                }
            }
            return nFaderDB;
        }
        /// <summary>
        /// This is an iterator, so each lookup runs only when the enumeration reaches it, and a
        /// missing table throws at that point.
        /// </summary>
        private static IEnumerable<DBTableBase> LoadingWorkAreaEnumeration(Dictionary<string, DBTableBase> dicDBParam) {
            yield return dicDBParam[DataParam.TableName.DBEQ.ToString()];
            yield return dicDBParam[DataParam.TableName.DBXoverGainDelay.ToString()];
            yield return dicDBParam[DataParam.TableName.DBFBS.ToString()];
            yield return dicDBParam[DataParam.TableName.DBFBSMode.ToString()];
        }

        /// <summary>
        /// Gets the change-safe presets for the memory area, then sets a send flag on every RID
        /// each change-safe table places in those presets.
        /// </summary>
        public void SetFlagChangeSafeArea(int nMemoryArea) {
            var dicChangeSafePresets = DataStatic.GetChangeSafePresets(nMemoryArea);

            foreach (var dbb in m_dicDBParam.Values) {
                var rcs = dbb as IRequireChangeSafe;
                if (rcs != null) {

                    var nRids = rcs.GetRIDAtChangeSafeArea(dicChangeSafePresets);
                    foreach (var n in nRids) {
                        m_dbSendFlag.SetSendFlag(dbb.TableName, true, n);
                    }

                }
            }
        }

        /// <summary>
        /// Yields version-1 tables, then the version-9 ones. funcInit assigns by key, so a type
        /// yielded again replaces the table built before.
        /// </summary>
        private static IEnumerable<KeyValuePair<Type, TableName>> TableTypeEnumeration() {
            foreach (var kvp in tbFileVer1) {
                yield return kvp;
            }
            foreach (var kvp in tbFileVer9) {
                yield return kvp;
            }
            yield return new KeyValuePair<Type, TableName>(typeof(DBMute), TableName.DBMute);
        }

        /// <summary>
        /// Pair with EndPendingEditMode. Edit changes in between raise nothing, and
        /// EndPendingEditMode does not replay them.
        /// </summary>
        public static void BeginPendingEditMode() {
            m_bPendingEditMode = true;
        }

        public static void EndPendingEditMode() {
            m_bPendingEditMode = false;
        }

        /// <summary>
        /// Reports the combined state of all units. When nobody subscribes,
        /// DataDynamic.SetEditStatus is skipped too.
        /// </summary>
        public static void EditModeChange() {
            // 編集中であるか
            if (!m_bPendingEditMode && EditModeChanged != null) {
                EditModeChanged(null, new EditModeChangedEventArgs(IsEditing()));
                DataDynamic.SetEditStatus(IsEditing(), true);
            }
        }


        /// <summary>
        /// Returns null when no table has this name.
        /// </summary>
        public DBEntity GetDBEntity(string sTableName, int nRID) {
            if (m_dicDBParam.ContainsKey(sTableName)) {
                var dat = m_dicDBParam[sTableName] as DBParamBase;
                return dat.GetDBEntity(nRID);
            }
            return null;
        }
        /// <summary>
        /// Reads the static switch shared by all units.
        /// </summary>
        public static bool IsEditDisabled() {
            return m_bEditDisabled;
        }

        /// <summary>
        /// While true, OnDataChanged() leaves every unit's edit mode unchanged.
        /// </summary>
        public static void DisableEdit(bool bDisabled) {
            m_bEditDisabled = bDisabled;
        }

        /// <summary>
        /// Creates the table by reflection through a constructor taking (SQLiteConnection, string,
        /// UnitIDType). A type without that constructor, or one not deriving from DBTableBase, is
        /// skipped without error, and its table is then absent from m_dicDBParam.
        /// </summary>
        private void funcInit(Type type, TableName tn, UnitIDType nUnitID) {
            Type[] types = { typeof(SQLiteConnection), typeof(string), typeof(UnitIDType) };
            ConstructorInfo ci = type.GetConstructor(types);
            if (ci != null) {
                object[] args = { Connection, tn.ToString(), nUnitID };
                var db = ci.Invoke(args) as DBTableBase;
                if (db != null) {
                    m_dicDBParam[tn.ToString()] = db;
                }
            }
        }

    }
}
