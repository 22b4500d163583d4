/*
 * Keeps the project's processor units and console units in maps sorted by ID. It creates and
 * deletes them together with the per-unit data stores (DataConfig, DataStatic, DataParam,
 * DataDynamic), reads and writes the binary project file, and switches parameter memories. It also
 * runs the device connection: PrepareConnect resets the manager lists, BeginDataSync or
 * PrepareBulkRx installs one DataSyncManager per device, and console status and operation managers
 * are started per console. Notifications from receive threads are posted to the GUI dispatcher
 * captured at construction. There, membership in the current manager list or map decides whether a
 * late notification may still change a connection state. EndConnect swaps those lists out first,
 * then disconnects and forces every unit and console offline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXUnitConfig;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// プロジェクト(ドキュメント)。プロセッサとコンソールのユニット、そのデータ(DataConfig,
    /// DataStatic, DataParam, DataDynamic)、ファイル、メモリ、装置との接続状態を扱う。
    /// </summary>
    /// <remarks>
    /// ファイルの形式: タイプ名(DataConst.g_szTypeName)、ファイルバージョン(UInt32)、
    /// 自動接続(Boolean)、プロセッサ数(Int32)、各プロセッサ(D2KSPUnit.Save の形式)。
    /// コンソールの設定はプロセッサの静的データに含まれる。
    /// </remarks>
    public class LANVEMEXDocument
    {
        /// <summary>ファイルダイアログのフィルタ</summary>
        private const string m_sFileFilter = "D-2000 Files (*.d8t)|*.d8t|All Files (*.*)|*.*";
        /// <summary>
        /// Default extension given to both dialogs, so a name typed without extension gets ".d8t".
        /// </summary>
        private const string m_sDefaultExt = "d8t";

        /// <summary>
        /// Single shared instance; each CreateDocument call replaces it, and GetDocument returns
        /// null until the first call.
        /// </summary>
        private static LANVEMEXDocument m_Instance;

        /// <summary>
        /// Owner for message boxes and file dialogs; may be null, which is why its Title is read
        /// only after a null check.
        /// </summary>
        private readonly Window m_wndOwner;
        /// <summary>
        /// Sorted by unit ID, so saving writes processors in ID order and every FirstOrDefault
        /// reference lookup picks the lowest ID.
        /// </summary>
        private readonly SortedDictionary<UnitIDType, D2KSPUnit> m_dicProcessor = new SortedDictionary<UnitIDType, D2KSPUnit>();
        private readonly SortedDictionary<ConsoleIDType, LANVEMEXConsoleUnit> m_dicConsole = new SortedDictionary<ConsoleIDType, LANVEMEXConsoleUnit>();

        /// <summary>接続(同期)中の装置ごとのマネージャ</summary>
        private List<DataSyncManager> m_lstDataSyncManager = new List<DataSyncManager>();
        /// <summary>接続ダイアログで接続した装置</summary>
        private List<DataConnectManager> m_lstDataConnectManager = new List<DataConnectManager>();
        /// <summary>接続中のコンソールごとのステータス(ポート2015)と操作(ポート2016)のマネージャ</summary>
        private readonly Dictionary<ConsoleIDType, DataCMSManager> m_dicDataCMSManager = new Dictionary<ConsoleIDType, DataCMSManager>();
        /// <summary>
        /// Always gets and loses entries together with m_dicDataCMSManager, in BeginConsoleConnect
        /// and EndConsoleConnect.
        /// </summary>
        private readonly Dictionary<ConsoleIDType, DataCMOManager> m_dicDataCMOManager = new Dictionary<ConsoleIDType, DataCMOManager>();
        /// <summary>同期ウィンドウ表示中</summary>
        private bool m_bInDataSyncWnd;
        /// <summary>通信の通知は受信スレッドで来るので、接続状態はこのGUIスレッドで変える</summary>
        private readonly Dispatcher m_dispGUI = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Null means the project has never been saved or opened, so FileSave falls back to the
        /// Save As dialog.
        /// </summary>
        private string m_sFilePath;
        /// <summary>
        /// Backing field for AutoConnect; OpenFile writes it directly while reading and raises the
        /// change event later through the property.
        /// </summary>
        private bool m_bAutoConnect;

        /// <summary>
        /// Re-raised from DataDynamic's static events with this document as sender, so windows need
        /// only subscribe here.
        /// </summary>
        public event EventHandler<NotifyUnitConnectStatusEventArgs> NotifyUnitConnectStatusEvent;
        public event EventHandler<NotifyConsoleConnectStatusEventArgs> NotifyConsoleConnectStatusEvent;
        public event EventHandler MainViewRefreshed;
        public event EventHandler AutoConnectChanged;

        /// <summary>
        /// Private so that instances only come from CreateDocument; it subscribes to the static
        /// DataDynamic connection events.
        /// </summary>
        private LANVEMEXDocument(Window wndOwner)
        {
            m_wndOwner = wndOwner;
            // New documents start at the program's current file version.
            FileVersion = DataConst.FileVersion;
            ForceDirection = DIRECTION.NONE;
            // 装置の接続状態の変化をウィンドウへ伝える
            DataDynamic.ConnectStateChanged += new EventHandler<NotifyUnitConnectStatusEventArgs>(DataDynamic_ConnectStateChanged);
            DataDynamic.ConsoleConnectStateChanged += new EventHandler<NotifyConsoleConnectStatusEventArgs>(DataDynamic_ConsoleConnectStateChanged);
        }

        /// <summary>
        /// ドキュメントを作る。以後 GetDocument はこのドキュメントを返す。
        /// </summary>
        public static LANVEMEXDocument CreateDocument(Window wndOwner)
        {
            // The previous instance, if any, is simply replaced.
            m_Instance = new LANVEMEXDocument(wndOwner);
            return m_Instance;
        }

        public static LANVEMEXDocument GetDocument()
        {
            return m_Instance;
        }

        #region Properties

        /// <summary>未保存の変更がある</summary>
        public bool IsModified { get; set; }

        /// <summary>読み書きするファイルのバージョン</summary>
        public uint FileVersion { get; private set; }

        /// <summary>再接続時に強制する同期方向</summary>
        public DIRECTION ForceDirection { get; set; }

        /// <summary>ファイルを開いたら自動的に接続する</summary>
        public bool AutoConnect
        {
            get { return m_bAutoConnect; }
            set
            {
                // The event is raised on every assignment, even with an unchanged value; OpenFile
                // relies on this to notify listeners after loading.
                m_bAutoConnect = value;
                if (AutoConnectChanged != null)
                {
                    AutoConnectChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>装置と接続して同期を終えている(接続したプロセッサのいずれかがオンライン)</summary>
        public bool Connected
        {
            get
            {
                // Reports not connected while the sync window is open, even if a device is already
                // online, so the UI waits until syncing is shown as finished.
                if (m_lstDataSyncManager.Count == 0 || m_bInDataSyncWnd)
                {
                    return false;
                }
                foreach (DataSyncManager dsm in m_lstDataSyncManager)
                {
                    // GetDB may give null for an ID without dynamic data; such units are skipped.
                    DataDynamic db = DataDynamic.GetDB(dsm.UnitID);
                    if (db != null && db.GetConnectState() == ConnectState.Online)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>接続処理中(同期が始まり、まだ接続を終えていない)</summary>
        public bool WaitConnecting
        {
            // True while syncs exist but none counts as connected. Example: one sync manager whose
            // unit is not yet Online gives Count 1 and Connected false, so this returns true.
            get { return m_lstDataSyncManager.Count > 0 && !Connected; }
        }

        public bool HasValidProcessor
        {
            get { return m_dicProcessor.Count > 0; }
        }

        public bool HasValidConsole
        {
            get { return m_dicConsole.Count > 0; }
        }

        public bool IsChangeSafeEnabled
        {
            get { return DataStatic.IsChangeSafeEnabled(); }
        }

        #endregion

        #region Units

        public int GetValidProcessorCount()
        {
            return m_dicProcessor.Count;
        }

        public int GetValidConsoleCount()
        {
            return m_dicConsole.Count;
        }

        public IEnumerable<D2KSPUnit> ProcessorEnumeration()
        {
            // Returns a snapshot list so callers may create or delete processors while
            // enumerating.
            return m_dicProcessor.Values.ToList();
        }

        public Dictionary<UnitIDType, D2KSPUnit> GetProcessors()
        {
            // A copy; adding or removing entries in it does not change the document.
            return new Dictionary<UnitIDType, D2KSPUnit>(m_dicProcessor);
        }

        public D2KSPUnit GetProcessor(UnitIDType nUnitID)
        {
            D2KSPUnit unit;
            // Gives null for an unregistered ID.
            m_dicProcessor.TryGetValue(nUnitID, out unit);
            return unit;
        }

        public LANVEMEXConsoleUnit GetConsole(ConsoleIDType nConsoleID)
        {
            LANVEMEXConsoleUnit unit;
            m_dicConsole.TryGetValue(nConsoleID, out unit);
            return unit;
        }

        /// <summary>
        /// プロセッサのユニットを作って登録する(データベースはそのまま)。呼び出し側が Initialize する。
        /// </summary>
        public D2KSPUnit CreateProcessor(UnitIDType nUnitID)
        {
            D2KSPUnit unit = new D2KSPUnit(nUnitID);
            // An existing entry with the same ID is overwritten without being closed, unlike in
            // AttachProcessor.
            m_dicProcessor[nUnitID] = unit;
            return unit;
        }

        /// <summary>
        /// 他で作られたプロセッサのユニット(一括受信で作られたもの)を登録する。
        /// </summary>
        public void AttachProcessor(D2KSPUnit unit)
        {
            D2KSPUnit unitOld;
            // The old unit is closed only when it is a different object; attaching the registered
            // instance again leaves it open.
            if (m_dicProcessor.TryGetValue(unit.UnitID, out unitOld) && unitOld != unit)
            {
                unitOld.Close();
            }
            m_dicProcessor[unit.UnitID] = unit;
        }

        /// <summary>
        /// プロセッサを削除する。データベースを消去し、他のユニットからも無効にする。
        /// </summary>
        public void DeleteProcessor(UnitIDType nUnitID)
        {
            // Absent IDs are tolerated: the ID is still disabled in the static data and the
            // project marked modified.
            D2KSPUnit unit = GetProcessor(nUnitID);
            if (unit != null)
            {
                unit.Close();
                // Closed before disposal and removal.
                unit.Dispose();
                m_dicProcessor.Remove(nUnitID);
            }
            DataStatic.SetEnableProcessorID(nUnitID, false);
            IsModified = true;
        }

        /// <summary>
        /// コンソールのユニットを作って登録する。呼び出し側が Initialize する。
        /// </summary>
        public LANVEMEXConsoleUnit CreateConsole(ConsoleIDType nConsoleID)
        {
            LANVEMEXConsoleUnit unit = new LANVEMEXConsoleUnit(nConsoleID);
            m_dicConsole[nConsoleID] = unit;
            // The sync list is non-empty only while connected, so new consoles join an active
            // connection immediately and otherwise wait for BeginDataSync.
            if (m_lstDataSyncManager.Count > 0)
            {
                // 接続中に(一括受信などで)作られたコンソールとも接続する
                BeginConsoleConnect(nConsoleID);
            }
            return unit;
        }

        /// <summary>
        /// コンソールを削除する。全ユニットの静的データからそのコンソールの設定を消去する。
        /// </summary>
        public void DeleteConsole(ConsoleIDType nConsoleID)
        {
            LANVEMEXConsoleUnit unit = GetConsole(nConsoleID);
            if (unit != null)
            {
                unit.Close();
                m_dicConsole.Remove(nConsoleID);
            }
            // Runs even if no unit was registered; EndConsoleConnect does nothing for IDs without
            // managers.
            EndConsoleConnect(nConsoleID);
            DataStatic.ClearConsole(nConsoleID);
            DataDynamic.DeleteConsole(nConsoleID);
            IsModified = true;
        }

        /// <summary>
        /// ユニットの新規作成。ユニット設定のダイアログで種類と構成を決めて作る。
        /// </summary>
        /// <returns>作ったユニット。キャンセルされたら null</returns>
        public ID2KUnit CreateUnit(Window wndOwner)
        {
            UnitConfigParam ucp = new UnitConfigParam();
            // True adds the unit-type page, so the user chooses between processor and console and
            // picks the ID.
            if (!ShowUnitConfig(wndOwner, ucp, true))
            {
                return null;
            }

            // Console branch: the ID is enabled in the static data and named before the unit
            // object is built; a null name keeps the default.
            if (!ucp.IsProcessor)
            {
                DataStatic.SetEnableConsoleID(ucp.ConsoleID, true);
                if (ucp.UnitName != null)
                {
                    DataStatic.SetConsoleName(ucp.ConsoleID, ucp.UnitName);
                }
                LANVEMEXConsoleUnit cun = CreateConsole(ucp.ConsoleID);
                cun.Initialize();
                IsModified = true;
                return cun;
            }

            // 新しいユニットのデータベースを初期化し、既存のユニットの共通設定を写す
            UnitIDType nUnitID = ucp.UnitID;
            // Taken before the new unit is registered, so the reference is the lowest-ID existing
            // processor, or null for the first one.
            D2KSPUnit unitRef = m_dicProcessor.Values.FirstOrDefault();
            // One timestamp is shared by the three store initializations.
            DateTime dtNow = DateTime.UtcNow;
            DataConfig.GetDB(nUnitID).Initialize(dtNow);
            DataStatic.GetDB(nUnitID).Initialize(dtNow);
            DataParam.GetDB(nUnitID).Initialize(dtNow);
            if (unitRef != null)
            {
                // Copies the common setup from the reference; the very first processor keeps its
                // freshly initialized setup.
                DataStatic.CloneSetup(nUnitID, unitRef.UnitID);
            }

            // Order matters: the unit is built, the dialog result is applied with row updates off,
            // loading is completed, dynamic data is set up, and Initialize runs again to rebuild
            // the objects from the applied configuration before all units finish loading together.
            D2KSPUnit unit = CreateProcessor(nUnitID);
            unit.Initialize();
            ApplyUnitConfig(unit, ucp);
            DataStatic.GetDB(nUnitID).OnCompleteLoading();
            unit.InitializeDataDynamic();
            unit.Initialize();
            DataStatic.OnCompleteLoadingAll();
            IsModified = true;
            return unit;
        }

        /// <summary>
        /// プロセッサの構成変更。
        /// </summary>
        /// <returns>変更した場合 true</returns>
        public bool ReconfigUnit(Window wndOwner, D2KSPUnit unit)
        {
            if (unit == null)
            {
                return false;
            }
            // Pre-filled with the unit's current ID and name so the pages start from the existing
            // configuration.
            UnitConfigParam ucp = new UnitConfigParam(unit.UnitID);
            ucp.UnitName = unit.GetUnitName();
            // False omits the unit-type page, so ID and kind cannot change here.
            if (!ShowUnitConfig(wndOwner, ucp, false))
            {
                return false;
            }
            ApplyUnitConfig(unit, ucp);
            // Rebuilds the objects, since ApplyUnitConfig changed the data with row update notices
            // stopped.
            unit.Initialize();
            IsModified = true;
            return true;
        }

        private bool ShowUnitConfig(Window wndOwner, UnitConfigParam ucp, bool bNewCreate)
        {
            // Snapshots of the IDs in use are handed to the unit-type page.
            UnitIDType[] arySPExists = m_dicProcessor.Keys.ToArray();
            ConsoleIDType[] aryCExists = m_dicConsole.Keys.ToArray();

            // Every page edits the same UnitConfigParam, so a later page sees the values set on an
            // earlier one.
            PropertySheet dialog = new PropertySheet();
            dialog.Owner = wndOwner;
            if (bNewCreate)
            {
                dialog.Add(new UnitConfig(ucp, arySPExists, aryCExists));
            }
            dialog.Add(new IOConfig(ucp));
            dialog.Add(new ChannelUseConfig(ucp));
            dialog.Add(new MonitorConfig(ucp));
            dialog.Add(new CobraNetConfig(ucp));
            dialog.Add(new StereoConfig(ucp));
            dialog.Add(new FilterConfig(ucp));
            dialog.Add(new XoverComb(ucp));
            dialog.Add(new XoverSlope(ucp));
            // ShowDialog returns bool?; null and false both count as cancelled.
            return dialog.ShowDialog() == true;
        }

        /// <summary>
        /// ユニット設定の結果をユニットのデータベースとオブジェクトに反映する。
        /// 反映中はオブジェクトへの行更新通知を止める(続けて Initialize で作り直す)。
        /// </summary>
        private void ApplyUnitConfig(D2KSPUnit unit, UnitConfigParam ucp)
        {
            unit.DisableSQLRowUpdate();
            unit.ApplyPhysicalInfo(ucp);
            unit.ApplyChannelInfo(ucp);
            unit.ApplyStereoCfg(ucp);
            unit.ApplyBusInfo(ucp);
            // チャンネル数に合わせてパラメータを有効/無効にし、作業領域に読み込む
            unit.OnChannelInfoChanged(DateTime.UtcNow);
            // Reloads the current memory into the working area so the filter count below is
            // applied to parameters that match the new channel layout.
            DataParam.GetDB(unit.UnitID).Load(DataStatic.CurrentMemoryNo, true, false);
            // Runs after the parameter reload.
            ucp.ApplyMonitorCfg();
            unit.ApplyFilterNumInfo(ucp, DataParam.GetDB(unit.UnitID));
            unit.RecreateEQChnl(true);
            // A null name leaves the unit's name as it was.
            if (ucp.UnitName != null)
            {
                unit.SetUnitName(ucp.UnitName);
            }
        }

        #endregion

        #region File

        /// <summary>
        /// 編集中のパラメータをどうするか尋ねる。編集中でなければ Nocare。
        /// Store はカレントメモリに保存、Trash はカレントメモリを読み直して編集を捨てる。
        /// </summary>
        /// <param name="bConnected">接続中(保存したメモリ番号を装置に送る)</param>
        public EditEndResult QueryEditEnd(bool bConnected)
        {
            // No prompt when nothing is being edited.
            if (!DataParam.IsEditing())
            {
                return EditEndResult.Nocare;
            }
            MessageBoxResult ret = MessageBox.Show(m_wndOwner,
                string.Format("Memory {0} has been edited. Store the changes to the memory?", DataStatic.CurrentMemoryNo),
                m_wndOwner != null ? m_wndOwner.Title : string.Empty,
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            switch (ret)
            {
                case MessageBoxResult.Yes:
                    // The edits are stored into the current memory, and its number is sent to the
                    // device only when bConnected is true.
                    StoreToMemory(DataStatic.CurrentMemoryNo, bConnected);
                    return EditEndResult.Store;
                case MessageBoxResult.No:
                    // Reloads the current memory with bReloadAll set, so every edit is thrown away
                    // regardless of the change-safe setting, and no number is sent.
                    ChangeMemory(DataStatic.CurrentMemoryNo, false, false, true);
                    return EditEndResult.Trash;
                // Cancel, and closing the box without choosing, both keep the edits and tell the
                // caller to stop.
                default:
                    return EditEndResult.Cancel;
            }
        }

        /// <summary>
        /// 閉じてよいか。変更があれば保存するか尋ねる。
        /// </summary>
        public bool CanClose()
        {
            if (!IsModified)
            {
                return true;
            }
            MessageBoxResult ret = MessageBox.Show(m_wndOwner,
                "The project has been changed. Save the changes?",
                m_wndOwner != null ? m_wndOwner.Title : string.Empty,
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            switch (ret)
            {
                case MessageBoxResult.Yes:
                    // FileSave returns false when the Save As dialog is cancelled, and then
                    // closing is refused.
                    return FileSave();
                case MessageBoxResult.No:
                    // Clearing the flag means a second CanClose call does not ask again.
                    IsModified = false;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// ドキュメントを閉じる。接続を終え、全ユニットとそのデータを消去する。
        /// </summary>
        public void Close()
        {
            // The connection is ended only while syncs exist.
            if (m_lstDataSyncManager.Count > 0)
            {
                EndConnect();
            }
            // Processors are closed and disposed first; the map is cleared only after the loop so
            // it is not changed while being enumerated.
            foreach (D2KSPUnit unit in m_dicProcessor.Values)
            {
                unit.Close();
                unit.Dispose();
            }
            m_dicProcessor.Clear();
            foreach (LANVEMEXConsoleUnit unit in m_dicConsole.Values)
            {
                unit.Close();
                // Console dynamic data is removed here; console settings go with the static data
                // below.
                DataDynamic.DeleteConsole(unit.ConsoleID);
            }
            m_dicConsole.Clear();
            // Every possible unit ID is cleared, not only registered ones, so no store data
            // outlives the document.
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                DataConfig.GetDB(nUnitID).Delete();
                DataStatic.GetDB(nUnitID).Delete();
                DataParam.GetDB(nUnitID).Delete();
            }
            DataStatic.DeleteStatic();

            // AutoConnect is reset through the property so listeners see the change.
            m_sFilePath = null;
            FileVersion = DataConst.FileVersion;
            AutoConnect = false;
            IsModified = false;
        }

        /// <summary>
        /// 新規ドキュメント(ユニットなし)にする。
        /// </summary>
        public void New()
        {
            // A new project is just an emptied document with no units.
            Close();
        }

        public string FileOpenWithDialog()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = m_sFileFilter;
            dlg.DefaultExt = m_sDefaultExt;
            // ShowDialog returns bool?; only true counts as a chosen file.
            if (dlg.ShowDialog(m_wndOwner) == true)
            {
                return dlg.FileName;
            }
            // Null tells the caller the dialog was cancelled.
            return null;
        }

        public string FileImportWithDialog()
        {
            // Import uses the same dialog and filter as Open.
            return FileOpenWithDialog();
        }

        /// <summary>
        /// 保存先が決まっていれば上書き保存、無ければ名前を付けて保存する。
        /// </summary>
        /// <returns>保存した場合 true</returns>
        public bool FileSave()
        {
            if (m_sFilePath == null)
            {
                return FileSaveWithDialog();
            }
            // Overwrites the known path without asking.
            SaveFile(m_sFilePath);
            return true;
        }

        public bool FileSaveWithDialog()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = m_sFileFilter;
            dlg.DefaultExt = m_sDefaultExt;
            if (m_sFilePath != null)
            {
                // Pre-fills the dialog with the current path, if any.
                dlg.FileName = m_sFilePath;
            }
            if (dlg.ShowDialog(m_wndOwner) != true)
            {
                return false;
            }
            SaveFile(dlg.FileName);
            return true;
        }

        /// <summary>
        /// ドキュメントをファイルに保存する。
        /// </summary>
        private void SaveFile(string sFilePath)
        {
            // Always writes the program's current version, so a file opened at an older version is
            // upgraded when saved.
            FileVersion = DataConst.FileVersion;
            using (FileStream fs = new FileStream(sFilePath, FileMode.Create, FileAccess.Write))
            {
                BinaryWriter bw = new BinaryWriter(fs);
                // Written as raw bytes without a length prefix, which is why ReadHeader reads
                // exactly its length back.
                bw.Write(DataConst.g_szTypeName);
                bw.Write(FileVersion);
                bw.Write(m_bAutoConnect);
                bw.Write(m_dicProcessor.Count);
                // Pushes the header into fs before the units write to the same stream directly, so
                // the header stays in front of the unit records.
                bw.Flush();
                // Units follow in ascending ID order, the same order OpenFile will read them.
                foreach (D2KSPUnit unit in m_dicProcessor.Values)
                {
                    unit.Save(fs, FileVersion);
                    unit.ExtractToDB(sFilePath);
                }
                fs.Flush();
            }
            // Path and flag change only after the write completed; an exception leaves both
            // unchanged.
            m_sFilePath = sFilePath;
            IsModified = false;
        }

        /// <summary>
        /// ファイルを開く。ドキュメントは閉じてあること。プロセッサとコンソールのユニットを作る。
        /// </summary>
        /// <exception cref="InvalidFileFormatException">このプログラムのファイルではない</exception>
        public bool OpenFile(string sFilePath)
        {
            // Expects a closed document: units go straight into the map, and an entry with the
            // same ID is overwritten.
            using (FileStream fs = new FileStream(sFilePath, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                // Throws for a foreign or newer file before any unit is read.
                uint nFileVersion = ReadHeader(br, sFilePath);
                bool bAutoConnect = br.ReadBoolean();
                int nCount = br.ReadInt32();
                for (int i = 0; i < nCount; i++)
                {
                    // The unit's ID comes from the file; if two records share an ID, the later one
                    // replaces the earlier.
                    D2KSPUnit unit = new D2KSPUnit();
                    unit.Load(fs, nFileVersion);
                    m_dicProcessor[unit.UnitID] = unit;
                }
                // The document keeps the file's version, and BeginDataSync hands it to sync
                // managers until the next save resets it.
                FileVersion = nFileVersion;
                m_bAutoConnect = bAutoConnect;
            }

            // Completion runs in a second pass, only after every processor has been read, and then
            // once more across all units.
            foreach (D2KSPUnit unit in m_dicProcessor.Values)
            {
                DataStatic.GetDB(unit.UnitID).OnCompleteLoading();
                unit.InitializeDataDynamic();
                unit.Initialize();
            }
            DataStatic.OnCompleteLoadingAll();
            // Consoles are created only after loading, because their settings come from the
            // processors' static data.
            CreateEnabledConsoles();

            m_sFilePath = sFilePath;
            IsModified = false;
            // Assigning the just-read value through the property raises AutoConnectChanged.
            AutoConnect = m_bAutoConnect;
            return true;
        }

        /// <summary>
        /// 他のファイルの最初のプロセッサを、次に作れるユニットIDのプロセッサとして読み込む。
        /// </summary>
        /// <exception cref="InvalidFileFormatException">このプログラムのファイルではない</exception>
        public bool ImportFile(string sFilePath)
        {
            // NONE means no free unit ID; the import stops before the file is touched.
            UnitIDType nDstUnitID = DataStatic.GetNextCreateUnitID();
            if (nDstUnitID == UnitIDType.NONE)
            {
                return false;
            }
            D2KSPUnit unit;
            using (FileStream fs = new FileStream(sFilePath, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                uint nFileVersion = ReadHeader(br, sFilePath);
                // The source file's auto-connect flag is skipped.
                br.ReadBoolean();
                // A file with no processors cannot be imported; with several, only the first
                // record is read.
                if (br.ReadInt32() < 1)
                {
                    return false;
                }
                unit = new D2KSPUnit(nDstUnitID);
                // The record is loaded under the new ID rather than the ID stored in the file.
                unit.Import(fs, nFileVersion, nDstUnitID);
            }
            m_dicProcessor[nDstUnitID] = unit;
            DataStatic.SetEnableProcessorID(nDstUnitID, true);
            // 共通の設定は既存のプロセッサに合わせる
            D2KSPUnit unitRef = m_dicProcessor.Values.FirstOrDefault(u => u.UnitID != nDstUnitID);
            if (unitRef != null)
            {
                DataStatic.GetDB(nDstUnitID).CloneSetupCertainly(unitRef.UnitID);
            }
            DataStatic.GetDB(nDstUnitID).OnCompleteLoading();
            unit.InitializeDataDynamic();
            unit.Initialize();
            DataStatic.OnCompleteLoadingAll();
            IsModified = true;
            return true;
        }

        private static uint ReadHeader(BinaryReader br, string sFilePath)
        {
            // Reads exactly as many bytes as the type name and compares them byte by byte.
            byte[] aryType = br.ReadBytes(DataConst.g_szTypeName.Length);
            if (!aryType.SequenceEqual(DataConst.g_szTypeName))
            {
                throw new InvalidFileFormatException(string.Format("{0} is not a project file.", Path.GetFileName(sFilePath)));
            }
            uint nFileVersion = br.ReadUInt32();
            // Equal or older versions are accepted; a version above the program's own is rejected.
            if (nFileVersion > DataConst.FileVersion)
            {
                throw new InvalidFileFormatException(string.Format("{0} was saved by a newer version.", Path.GetFileName(sFilePath)));
            }
            return nFileVersion;
        }

        private void CreateEnabledConsoles()
        {
            // Walks every possible console ID and builds units only for IDs enabled in the loaded
            // static data.
            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                if (DataStatic.IsEnableConsoleID(nConsoleID))
                {
                    // CreateConsole also starts the console connection when a connection is
                    // active.
                    CreateConsole(nConsoleID).Initialize();
                }
            }
        }

        /// <summary>
        /// 装置から受け取ったデータベース(sTempDirectory の config.db, static.db, presetN.db)から
        /// プロジェクトファイルを作る。ユニットIDは ID1 になる。
        /// </summary>
        public void CreateBackupFile(string sFilePath, string sTempDirectory, IPAddress ipaTarget, uint nReceivedFileVersion)
        {
            // The readers append their file names to the folder.
            sTempDirectory = sTempDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Uses the same header layout as SaveFile, with auto-connect false and a processor
            // count of 1.
            using (FileStream fs = new FileStream(sFilePath, FileMode.Create, FileAccess.Write))
            {
                BinaryWriter bw = new BinaryWriter(fs);
                bw.Write(DataConst.g_szTypeName);
                bw.Write(DataConst.FileVersion);
                bw.Write(false);
                bw.Write(1);
                // The ID written as Int32 starts the single processor record, and the three stores
                // below append their data after it.
                bw.Write(Convert.ToInt32(UnitIDType.ID1));
                bw.Flush();
                // The config store's result is passed to the parameter step.
                DataConfig dbConfig = DataConfig.CreateBackupFile(UnitIDType.ID1, fs, sTempDirectory, DataConst.FileVersion, nReceivedFileVersion);
                DataStatic.CreateBackupFile(UnitIDType.ID1, fs, sTempDirectory, DataConst.FileVersion, nReceivedFileVersion);
                DataParam.CreateBackupFile(UnitIDType.ID1, fs, sTempDirectory, DataConst.FileVersion, nReceivedFileVersion, dbConfig);
                fs.Flush();
            }
        }

        #endregion

        #region Memory

        /// <summary>
        /// メモリを呼び出す: メモリの内容を作業領域に読み込み、カレントメモリにする。
        /// </summary>
        /// <param name="nMemoryNo">メモリ番号</param>
        /// <param name="bSend">メモリ番号を装置に送る</param>
        /// <param name="bFromRemote">装置側で呼び出されたメモリ(読み込みは同じ。作業領域の編集は破棄される)</param>
        /// <param name="bReloadAll">変更禁止の設定にかかわらず全て読み込む</param>
        public void ChangeMemory(int nMemoryNo, bool bSend, bool bFromRemote, bool bReloadAll)
        {
            // Parameters are loaded first and the current number set afterwards; the change-safe
            // setting decides what may be left as it is, unless bReloadAll is true.
            DataParam.LoadAll(nMemoryNo, bReloadAll, DataStatic.IsChangeSafeEnabled());
            DataStatic.SetCurrentMemoryNo(nMemoryNo, bSend);
        }

        /// <summary>
        /// 作業領域の内容をメモリに保存し、そのメモリをカレントメモリにする。
        /// </summary>
        public void StoreToMemory(int nMemoryNo, bool bSend)
        {
            // Stores the working area into every unit with the current time as a UTC file time,
            // then makes that memory current.
            DataParam.StoreAll(nMemoryNo, DateTime.UtcNow.ToFileTimeUtc());
            DataStatic.SetCurrentMemoryNo(nMemoryNo, bSend);
            IsModified = true;
        }

        #endregion

        #region Connect

        /// <summary>
        /// 接続の準備。前回の接続の残りを片付ける。
        /// </summary>
        /// <param name="bBulkRx">一括受信(プロセッサの無いドキュメントに受信する。IPアドレスは DataStatic が保持している)</param>
        public void PrepareConnect(bool bBulkRx)
        {
            // Fresh lists replace the old ones without disconnecting them; old managers drop out
            // of the list, so their late notifications fail the Contains check.
            m_lstDataSyncManager = new List<DataSyncManager>();
            m_lstDataConnectManager = new List<DataConnectManager>();
            m_bInDataSyncWnd = false;
        }

        /// <summary>
        /// 接続するプロセッサ。プロセッサが無ければ null。
        /// </summary>
        public List<UnitIDType> PrepareIPSetting()
        {
            if (m_dicProcessor.Count == 0)
            {
                return null;
            }
            return m_dicProcessor.Keys.ToList();
        }

        /// <summary>
        /// 接続できた装置ごとに同期を始める。
        /// </summary>
        public List<DataSyncManager> BeginDataSync(IDictionary<UnitIDType, DataConnectManager> dicDataConnect, DataSyncType nSyncType)
        {
            // Built in a local list and installed after the loop; connect managers accumulate in
            // the field for EndConnect.
            List<DataSyncManager> lst = new List<DataSyncManager>();
            foreach (KeyValuePair<UnitIDType, DataConnectManager> kvp in dicDataConnect)
            {
                m_lstDataConnectManager.Add(kvp.Value);
                DataSyncManager dsm = new DataSyncManager(kvp.Value, nSyncType, FileVersion);
                lst.Add(dsm);
                // The handler posts its work to the dispatcher, so when this runs on the GUI
                // thread the Contains check happens after the list is stored.
                dsm.NotifyDataEditConnectedEvent += DataSyncManager_DataEditConnected;
                dsm.BeginConnect();
            }
            m_lstDataSyncManager = lst;
            // Consoles are connected only when at least one device sync started.
            if (lst.Count > 0)
            {
                foreach (ConsoleIDType nConsoleID in m_dicConsole.Keys)
                {
                    BeginConsoleConnect(nConsoleID);
                }
            }
            return lst;
        }

        /// <summary>
        /// コンソールとの接続(ステータス受信と操作)を始める。アドレスの無いコンソールとは接続しない。
        /// コンソールの接続状態はステータス受信の接続で決まる。
        /// </summary>
        private void BeginConsoleConnect(ConsoleIDType nConsoleID)
        {
            // Ends any earlier managers first, so a console never has two pairs running.
            EndConsoleConnect(nConsoleID);
            IPAddress ipaConsole = DataStatic.GetConsoleIPAddress(nConsoleID);
            // A missing or Any address means the console is not configured for connection.
            if (ipaConsole == null || ipaConsole.Equals(IPAddress.Any))
            {
                return;
            }
            DataCMSManager cms = new DataCMSManager(nConsoleID, ipaConsole);
            // Handlers capture this cms; SetConsoleConnectState ignores them once another manager
            // has replaced it.
            EventHandler<NotifyCMSEventArgs> dlgOffline = (s, e) => m_dispGUI.BeginInvoke(new Action(() => SetConsoleConnectState(cms, ConnectState.Offline)));
            cms.NotifyConnectEvent += (s, e) => m_dispGUI.BeginInvoke(new Action(() => SetConsoleConnectState(cms, ConnectState.Online)));
            cms.NotifyDisconnectEvent += dlgOffline;
            cms.NotifyCloseEvent += dlgOffline;
            DataCMOManager cmo = new DataCMOManager(nConsoleID, ipaConsole);
            // Registered before BeginConnect, so even an early connect notification finds this
            // manager current.
            m_dicDataCMSManager[nConsoleID] = cms;
            m_dicDataCMOManager[nConsoleID] = cmo;
            cms.BeginConnect();
            cmo.BeginConnect();
        }

        /// <summary>
        /// コンソールとの接続を切る。以後そのマネージャの通知は接続状態を変えない。
        /// </summary>
        private void EndConsoleConnect(ConsoleIDType nConsoleID)
        {
            DataCMSManager cms;
            if (m_dicDataCMSManager.TryGetValue(nConsoleID, out cms))
            {
                // Removed before Disconnect, so notices raised while disconnecting find no current
                // manager and change no state.
                m_dicDataCMSManager.Remove(nConsoleID);
                cms.Disconnect(true);
            }
            DataCMOManager cmo;
            if (m_dicDataCMOManager.TryGetValue(nConsoleID, out cmo))
            {
                m_dicDataCMOManager.Remove(nConsoleID);
                cmo.Disconnect(true);
            }
        }

        private void SetConsoleConnectState(DataCMSManager cms, ConnectState nConnectState)
        {
            DataCMSManager cmsCurrent;
            // Only the manager currently registered for the console may set its state.
            if (m_dicDataCMSManager.TryGetValue(cms.ConsoleID, out cmsCurrent) && cmsCurrent == cms)
            {
                DataDynamic.SetConnectState(cms.ConsoleID, nConnectState);
            }
        }

        /// <summary>
        /// 一括受信の同期マネージャを接続中のものとして持つ。
        /// </summary>
        public void PrepareBulkRx(List<DataSyncManager> lstDataSyncManager)
        {
            // Replaces the list without disconnecting earlier managers; these become the
            // connection that Connected and EndConnect see.
            m_lstDataSyncManager = lstDataSyncManager;
            foreach (DataSyncManager dsm in lstDataSyncManager)
            {
                dsm.NotifyDataEditConnectedEvent += DataSyncManager_DataEditConnected;
            }
        }

        /// <summary>
        /// 同期を終えて編集用接続ができたプロセッサはオンラインになる(その前に切断していなければ)。
        /// </summary>
        private void DataSyncManager_DataEditConnected(object sender, NotifyDataSyncEventArgs e)
        {
            DataSyncManager dsm = (DataSyncManager)sender;
            m_dispGUI.BeginInvoke(new Action(() =>
            {
                // Ignored if EndConnect or PrepareConnect replaced the list before this posted
                // action ran.
                if (m_lstDataSyncManager.Contains(dsm))
                {
                    DataDynamic.GetDB(dsm.UnitID).SetConnectState(ConnectState.Online);
                }
            }));
        }

        public List<DataSyncManager> GetDataSyncList()
        {
            // The live list, not a copy.
            return m_lstDataSyncManager;
        }

        /// <summary>
        /// 一括受信した複数のプロセッサの共通設定を、最初のプロセッサに合わせる。
        /// </summary>
        public void SyncMultiDevices()
        {
            // The lowest-ID processor is the reference; an empty document does nothing.
            D2KSPUnit unitRef = m_dicProcessor.Values.FirstOrDefault();
            if (unitRef == null)
            {
                return;
            }
            foreach (D2KSPUnit unit in m_dicProcessor.Values)
            {
                if (unit.UnitID != unitRef.UnitID)
                {
                    DataStatic.CloneSetup(unit.UnitID, unitRef.UnitID);
                }
            }
        }

        public void DataSyncWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // While the flag is set, Connected reports false.
            m_bInDataSyncWnd = true;
        }

        public void DataSyncWnd_Closed(object sender, EventArgs e)
        {
            m_bInDataSyncWnd = false;
            // The main view is rebuilt once syncing is done.
            OnMainViewRefreshed();
        }

        /// <summary>
        /// 接続を終える。同期マネージャを閉じ、装置との接続を切り、接続状態をオフラインにする。
        /// </summary>
        public void EndConnect()
        {
            // The list is swapped out first, so notifications still queued on the GUI thread no
            // longer find their managers.
            List<DataSyncManager> lst = m_lstDataSyncManager;
            m_lstDataSyncManager = new List<DataSyncManager>();
            m_bInDataSyncWnd = false;
            foreach (DataSyncManager dsm in lst)
            {
                // Edit and status managers are disconnected before the sync manager itself.
                if (dsm.EditManager != null)
                {
                    dsm.EditManager.Disconnect(true);
                }
                if (dsm.StatusManager != null)
                {
                    dsm.StatusManager.Disconnect(true);
                }
                dsm.Disconnect(true);
            }
            foreach (DataConnectManager dcm in m_lstDataConnectManager)
            {
                dcm.Disconnect(true);
            }
            m_lstDataConnectManager.Clear();
            // Keys are copied because EndConsoleConnect removes entries during the loop.
            foreach (ConsoleIDType nConsoleID in m_dicDataCMSManager.Keys.ToList())
            {
                EndConsoleConnect(nConsoleID);
            }

            // Every possible unit ID is checked; only states not already offline are changed.
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                DataDynamic db = DataDynamic.GetDB(nUnitID);
                if (db != null && db.GetConnectState() != ConnectState.Offline)
                {
                    db.SetConnectState(ConnectState.Offline);
                }
            }
            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                if (DataDynamic.GetConnectState(nConsoleID) != ConnectState.Offline)
                {
                    DataDynamic.SetConnectState(nConsoleID, ConnectState.Offline);
                }
            }
            // The view refresh comes after all states are offline.
            OnMainViewRefreshed();
        }

        /// <summary>
        /// 切断を、いま処理中の操作が終わってから行う。
        /// </summary>
        public void PrepareToPendingEndConnect(Action dlgEndConnect)
        {
            // Background priority runs the action after the work already queued at higher priority
            // on the calling thread's dispatcher.
            Dispatcher.CurrentDispatcher.BeginInvoke(dlgEndConnect, DispatcherPriority.Background);
        }

        /// <summary>
        /// ログオンをキャンセルして操作レベルが下がったとき、保護の表示を改めるためメインビューを作り直す。
        /// </summary>
        public void UserGradeDown()
        {
            // Queued at Background so the refresh follows the pending logon handling.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(OnMainViewRefreshed), DispatcherPriority.Background);
        }

        private void OnMainViewRefreshed()
        {
            // Without subscribers nothing happens.
            if (MainViewRefreshed != null)
            {
                MainViewRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Forwards the static event unchanged, with the document as sender.
        /// </summary>
        private void DataDynamic_ConnectStateChanged(object sender, NotifyUnitConnectStatusEventArgs e)
        {
            if (NotifyUnitConnectStatusEvent != null)
            {
                NotifyUnitConnectStatusEvent(this, e);
            }
        }

        private void DataDynamic_ConsoleConnectStateChanged(object sender, NotifyConsoleConnectStatusEventArgs e)
        {
            if (NotifyConsoleConnectStatusEvent != null)
            {
                NotifyConsoleConnectStatusEvent(this, e);
            }
        }

        #endregion
    }
}
