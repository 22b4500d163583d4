/*
 * Handles the status connection of one unit: it parses notifications pushed by the server, writes
 * their payloads into the parameter, static or dynamic data tables, and answers each one with a
 * short reply. Incoming bytes go through NotifyOnReceive, which keeps a partly parsed message
 * between calls. OnStatusNotify then picks the target table from the static lookup dictionaries
 * and decides whether to reply at once or after a timer. Timers registered in the constructor send
 * the deferred replies for the frequent meter-type statuses and lift the monitor-selector block
 * set on connect. Connection changes reset the dynamic status data and are reported through three
 * events.
 */
namespace MELDARIA.LANVEMEX.Manager {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using MELDARIA.WPFHelper;
    using MELDARIA.LANVEMEX.Data;

    /// <summary>
    /// LANVEMEX Serverとのステータス同期に関するプロトコルを処理します。
    /// </summary>
    public class DataStatusManager : DataCommManager {

        #region Private Member

        /// <summary>
        /// Backing delegates for the three public events. They are null until a handler is added,
        /// so every raise checks for null first.
        /// </summary>
        private EventHandler<NotifyDataStatusEventArgs> onConnected;
        private EventHandler<NotifyDataStatusEventArgs> onDisconnected;
        private EventHandler<NotifyDataStatusEventArgs> onClosed;

        /// <summary> 受信したデータが断片化していたときに、受信済みのデータを保持する </summary>
        private ParseDataStatusMessage m_pdsm = null;
        /// <summary>
        /// 受信メッセージのキュー
        /// </summary>
        private Queue<DataStatusCommand> m_queReply = new Queue<DataStatusCommand>();

        /// <summary> コマンド文字からDataStatusCommandへの変換辞書 </summary>
        static readonly Dictionary<string, DataStatusCommand> m_dicCommand = new Dictionary<string, DataStatusCommand>();

        /// <summary> DataStatusCommandからDataParamのテーブル名への変換辞書 </summary>
        static readonly Dictionary<DataStatusCommand, DataParam.TableName> m_dicDBParamTableName = new Dictionary<DataStatusCommand, DataParam.TableName>();
        /// <summary> DataStatusCommandからDataStaticのテーブル名への変換辞書 </summary>
        static readonly Dictionary<DataStatusCommand, DataStatic.TableName> m_dicDBStaticTableName = new Dictionary<DataStatusCommand, DataStatic.TableName>();
        /// <summary> DataStatusCommandからDataDynamicのテーブル名への変換辞書 </summary>
        static readonly Dictionary<DataStatusCommand, DataDynamic.TableName> m_dicDBDynamicTableName = new Dictionary<DataStatusCommand, DataDynamic.TableName>();

        #endregion Private Member


        #region Constructors

        /// <summary>
        /// 変換辞書の初期化
        /// </summary>
        static DataStatusManager() {
            // Each command keyed here sends its payload to the named DataParam table in the
            // default branch of OnStatusNotify. A command found in none of the three dictionaries
            // is still replied to, but its data is dropped.
            m_dicDBParamTableName[DataStatusCommand.ChangeFader] = DataParam.TableName.DBFader;
            m_dicDBParamTableName[DataStatusCommand.ChangeTrim] = DataParam.TableName.DBTrim;
            m_dicDBParamTableName[DataStatusCommand.ChangeFilter] = DataParam.TableName.DBEQ;
            m_dicDBParamTableName[DataStatusCommand.ChangeFBS] = DataParam.TableName.DBFBS;
            m_dicDBParamTableName[DataStatusCommand.ChangeXGD] = DataParam.TableName.DBXoverGainDelay;
            m_dicDBParamTableName[DataStatusCommand.ChangeDelay] = DataParam.TableName.DBDelay;
            m_dicDBParamTableName[DataStatusCommand.ChangeCL] = DataParam.TableName.DBCompLeveler;
            m_dicDBParamTableName[DataStatusCommand.ChangeAutomix] = DataParam.TableName.DBAutomix;
            m_dicDBParamTableName[DataStatusCommand.ChangeNOMAttn] = DataParam.TableName.DBNOMAttn;
            m_dicDBParamTableName[DataStatusCommand.ChangeMatrix] = DataParam.TableName.DBMatrix;
            m_dicDBParamTableName[DataStatusCommand.ChangeSelector] = DataParam.TableName.DBSelector;
            m_dicDBParamTableName[DataStatusCommand.ChangeModule] = DataParam.TableName.DBAudioModule;
            m_dicDBParamTableName[DataStatusCommand.ChangeFBSMode] = DataParam.TableName.DBFBSMode;
            m_dicDBParamTableName[DataStatusCommand.ChangeSubInFader] = DataParam.TableName.DBSubInFader;
            m_dicDBParamTableName[DataStatusCommand.ChangeMute] = DataParam.TableName.DBMute;

            // Static-table commands: the reply is sent first, and the payload is then parsed
            // synchronously into DataStatic.
            m_dicDBStaticTableName[DataStatusCommand.ChangeName] = DataStatic.TableName.DBName;
            m_dicDBStaticTableName[DataStatusCommand.ChangePresetInfo] = DataStatic.TableName.DBPresetInfo;
            m_dicDBStaticTableName[DataStatusCommand.ChangeContactClosure] = DataStatic.TableName.DBContactClosure;
            m_dicDBStaticTableName[DataStatusCommand.ChangeFaderModuleAssign] = DataStatic.TableName.DBFaderModuleAssign;
            m_dicDBStaticTableName[DataStatusCommand.ChangeCobraBundle] = DataStatic.TableName.DBCobraBundle;
            m_dicDBStaticTableName[DataStatusCommand.ChangeSyncMode] = DataStatic.TableName.DBSyncMode;
            m_dicDBStaticTableName[DataStatusCommand.ChangeAuxComm] = DataStatic.TableName.DBAuxComm;

            // Dynamic-table commands: the first four get a timer-delayed reply. ModuleSyncStatus,
            // UnitStatus, UnitConnectionStatus and NotifyFBSExecuted are applied asynchronously
            // after an immediate reply. MonitorSelectStatus is parsed synchronously.
            m_dicDBDynamicTableName[DataStatusCommand.LevelStatus] = DataDynamic.TableName.DBStatusLevel;
            m_dicDBDynamicTableName[DataStatusCommand.CompRDStatus] = DataDynamic.TableName.DBStatusCompRD;
            m_dicDBDynamicTableName[DataStatusCommand.GateStatus] = DataDynamic.TableName.DBStatusGate;
            m_dicDBDynamicTableName[DataStatusCommand.VCAFaderStatus] = DataDynamic.TableName.DBVcaFader;
            m_dicDBDynamicTableName[DataStatusCommand.ModuleSyncStatus] = DataDynamic.TableName.DBStatusModuleSync;
            m_dicDBDynamicTableName[DataStatusCommand.UnitStatus] = DataDynamic.TableName.DBStatusUnit;
            m_dicDBDynamicTableName[DataStatusCommand.MonitorSelectStatus] = DataDynamic.TableName.DBStatusMonitorSelectStatus;
            m_dicDBDynamicTableName[DataStatusCommand.UnitConnectionStatus] = DataDynamic.TableName.DBStatusUnitConnection;
            m_dicDBDynamicTableName[DataStatusCommand.NotifyFBSExecuted] = DataDynamic.TableName.DBFBSControl;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nUnitID">LANVEMEXUnit ID</param>
        public DataStatusManager(UnitIDType nUnitID)
            : base(nUnitID, DataConst.M_TCPPORT_STATUS) {
            try {
                m_pdsm = null;
                //
                //ステータスのタイムアウト時間の初期化
                m_thTimeout.RegisterTimer(DataStatusCommand.LevelStatus, OnSendReply);
                // Each frequent status gets its own timer keyed by the command, and OnSendReply
                // reads the timer Tag back as that command. OnStatusNotify starts these timers, so
                // they must be registered before any notification arrives.
                m_thTimeout.RegisterTimer(DataStatusCommand.CompRDStatus, OnSendReply);
                m_thTimeout.RegisterTimer(DataStatusCommand.GateStatus, OnSendReply);
                m_thTimeout.RegisterTimer(DataStatusCommand.VCAFaderStatus, OnSendReply);                
                // Key 65535 is used for the monitor-selector timer rather than a command. It
                // drives OnTimerMonSelDisabled, which ends the block that NotifyOnConnect sets.
                m_thTimeout.RegisterTimer(65535, OnTimerMonSelDisabled);                
            } catch (Exception e) {
                LoggingHelper.ErrorLog(e);
                throw e;
            } finally {
            }
        }
        #endregion Constructors


        #region DataCommManager のオーバーライド

        /// <summary>
        /// 内部データを開放する
        /// </summary>
        protected override void DeleteResource() {
            try {
                // Only adds error logging around the base cleanup; the exception is passed on to
                // the caller.
                base.DeleteResource();
            } catch (Exception e) {
                LoggingHelper.ErrorLog(e);
                throw e;
            } finally {
            }
        }

        #endregion DataCommManager のオーバーライド


        #region Public Event

        /// <summary>
        /// 接続要求が完了したときに通知されます。
        /// </summary>
        public event EventHandler<MELDARIA.LANVEMEX.Manager.NotifyDataStatusEventArgs> NotifyConnectEvent {
            add {
                // Explicit accessors store handlers in the private delegate fields, so this class
                // raises the events itself.
                onConnected += value;
            }
            remove {
                onConnected -= value;
            }
        }

        /// <summary>
        /// サーバから切断指示されたときに通知されます。
        /// </summary>
        public event EventHandler<MELDARIA.LANVEMEX.Manager.NotifyDataStatusEventArgs> NotifyDisconnectEvent {
            add {
                onDisconnected += value;
            }
            remove {
                onDisconnected -= value;
            }
        }

        /// <summary>
        /// ステータス用のポートが切断されたときに通知されます。
        /// </summary>
        public event EventHandler<MELDARIA.LANVEMEX.Manager.NotifyDataStatusEventArgs> NotifyCloseEvent {
            add {
                onClosed += value;
            }
            remove {
                onClosed -= value;
            }
        }
        #endregion Public Event

        #region Event Handler(Timer)

        /// <summary>
        /// キューイングされたリプライを送信する
        /// </summary>
        /// <param name="sender">this</param>
        /// <param name="e">EventArgs</param>
        private void OnSendReply(object sender, EventArgs e) {
            try {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null) {
                    // Stopping first makes each deferred reply go out once per Start; the Tag is
                    // read as the command whose reply was held back.
                    timer.Stop();
                    DataStatusCommand command = (DataStatusCommand)timer.Tag;
                    SendReply(command);
                }
            } catch (Exception ex) {
                // Errors are logged and not rethrown, so nothing escapes the timer callback.
                LoggingHelper.ErrorLog(ex);
            } finally {
            }
        }

        #endregion Event Handler(Timer)


        #region Private Method
        protected override void NotifyOnReceive(FIFOQueue fq) {
            // A parser kept from an earlier call already holds the start of a message, so parsing
            // resumes with it; otherwise a fresh parser begins a new message.
            ParseDataStatusMessage pdsm = m_pdsm;
            if (pdsm == null) {
                pdsm = new ParseDataStatusMessage();
            }
            //コマンドの解析
            if (pdsm.Parsing(fq)) {
                // Parsing returned true, so the message is complete and the saved parser is
                // cleared. A message with zero data items is consumed without notification. Bytes
                // still left in the queue are handed to NotifyOnReceiveAsync, queued on the
                // current dispatcher, instead of being parsed within this call.
                m_pdsm = null;
                //コマンドの通知
                if (pdsm.DataNum > 0) {
                    OnStatusNotify(pdsm.Command, pdsm.Data);
                }
                //読み残しがあれば
                if (fq.GetCount() > 0) {
                    //まだ残りがあれば非同期で呼び出す
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<FIFOQueue>(NotifyOnReceiveAsync), fq);
                }
            } else {
                // An incomplete message keeps its parser, so the next received chunk continues it
                // rather than being read as a new message.
                m_pdsm = pdsm;
            }
        }

        /// <summary>
        /// Fires after the delay started in NotifyOnConnect. It stops its own timer so it does not
        /// repeat, then allows monitor-selector change commands again by clearing
        /// IsDisabledMonSelChange.
        /// </summary>
        public void OnTimerMonSelDisabled(object sender, EventArgs e) {
            try {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null) {
                    m_thTimeout.Stop(timer.Tag);
                }
                DataDynamic dynamicDB = DataDynamic.GetDB(UnitID);
                if (dynamicDB != null) {
                    dynamicDB.IsDisabledMonSelChange = false;
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            } finally {
            }
        }

        /// <summary>
        /// Marks a slot table as empty by writing D2KCARD as the Blank card value and ENABLED as 0
        /// through SetInt32Values on this unit's dynamic data.
        /// </summary>
        private void InitSlotInfo(string sTableName) {
            Dictionary<string, object> nameValues = new Dictionary<string,object>();
            nameValues["D2KCARD"] = (int)LANVEMEXCard.Blank;
            nameValues["ENABLED"] = 0;
            DataDynamic.GetDB(UnitID).SetInt32Values(sTableName, nameValues, null);
        }
        #region DataCommManager のオーバーライド
        protected override void NotifyOnConnect(bool bSuccess) {
            if (bSuccess) {
                // A successful connect raises NotifyConnectEvent and then blocks monitor-selector
                // change commands until timer 65535 runs OnTimerMonSelDisabled. If the dynamic
                // data is missing, neither the block nor the timer starts.
                if (onConnected != null) onConnected(this, new NotifyDataStatusEventArgs(this));
                //モニタ・セレクタ変更コマンドの無効化を抑止
                var dynamicDB = DataDynamic.GetDB(UnitID);
                if (dynamicDB != null) {
                    dynamicDB.IsDisabledMonSelChange = true;
                    m_thTimeout.Start(65535, 3000); // ３秒後にモニタ・セレクタ変更コマンド無効を解除
                }
            } else {
                // A failed connect is reported through NotifyCloseEvent, not through a separate
                // failure event.
                if (onClosed != null) onClosed(this, new NotifyDataStatusEventArgs(this));
            }

        }

        protected override void NotifyOnDisconnect() {
            // Status data is reset before the handlers run, so subscribers already see the cleared
            // state. A pending monitor-selector timer is stopped so that it cannot fire after the
            // link is gone.
            DataDynamic.GetDB(UnitID).ResetStatusData();
            if (onDisconnected != null) onDisconnected(this, new NotifyDataStatusEventArgs(this));
            if (m_thTimeout != null && m_thTimeout.IsEnabled(65535)) { // モニタ・セレクタ変更コマンドが有効かどうか
                m_thTimeout.Stop(65535);
            }
        }

        protected override void NotifyOnClose() {
            // Same sequence as a disconnect, but raises NotifyCloseEvent.
            DataDynamic.GetDB(UnitID).ResetStatusData();
            if (onClosed != null) onClosed(this, new NotifyDataStatusEventArgs(this));
            if (m_thTimeout != null && m_thTimeout.IsEnabled(65535)) { // モニタ・セレクタ変更コマンドが有効かどうか
                m_thTimeout.Stop(65535);
            }
        }
        #endregion DataCommManager のオーバーライド

        /// <summary>
        /// 返信を送信する
        /// </summary>
        /// <param name="command"></param>
        private void SendReply(DataStatusCommand command) {
            try {
                // No reply is built once disconnect has been flagged.
                if (m_bDisconnect) return;
                // 送信用のメッセージを作成する
                byte[] message = new byte[5];
                // The frame is exactly 5 bytes written into a fixed buffer: 'D', the command as
                // one byte, 'A', and a two-byte zero, written little-endian by BinaryWriter. For a
                // command whose value is 0x10 the bytes are 44 10 41 00 00. A MemoryStream over a
                // fixed array cannot grow, so any extra write throws, and Convert.ToByte throws
                // for a command value above 255; both land in the catch.
                BinaryWriter bw = new BinaryWriter(new MemoryStream(message));
                bw.Write(Encoding.ASCII.GetBytes("D")); //スタートコード
                bw.Write(Convert.ToByte(command)); //コマンド
                bw.Write(Encoding.ASCII.GetBytes("A")); //フィルター
                bw.Write(Convert.ToInt16(0)); //データデータ０
                bw.Close();
                if (Client != null && Client.Connected) {
                    // The reply is sent only while the client reports connected; otherwise it is
                    // dropped without error.
                    Client.BeginSend(message, null);
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
                // Any failure while building or sending releases the connection resources through
                // DeleteResource.
                DeleteResource();
            } finally {
            }
        }

        /// <summary>
        /// サーバからの通知を受け取った場合の処理
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="lstData">データリスト</param>
        private void OnStatusNotify(DataStatusCommand command, List<byte[]> lstData) {
            switch (command) {
                // QueryAlive carries nothing to store, so only the reply is sent.
                case DataStatusCommand.QueryAlive:
                    SendReply(command);
                    break;
                case DataStatusCommand.ChangePresetNo: // プリセットナンバーが変更された
                    //呼び出し
                    if (lstData.Count > 0) {
                        // The first byte of the first data item is the preset number: for data
                        // {3}, preset 3 is recalled before replying. Empty data skips the recall
                        // but still gets a reply.
                        byte[] data = lstData[0];
                        if (data.Length > 0) {
                            LANVEMEXDocument.GetDocument().ChangeMemory(data[0], false, true, true);
                        }
                    }
                    //レスポンスの返信
                    SendReply(command);
                    break;
                case DataStatusCommand.StorePresetNo: // プリセットの番号が保存された
                    //保存
                    if (lstData.Count > 0) {
                        byte[] data = lstData[0];
                        if (data.Length > 0) {
                            // Same layout as ChangePresetNo: the first byte selects the preset to
                            // store into.
                            LANVEMEXDocument.GetDocument().StoreToMemory(data[0], false);
                        }
                    }
                    //レスポンスの返信
                    SendReply(command);
                    break;
                case DataStatusCommand.LevelStatus:
                case DataStatusCommand.CompRDStatus:
                case DataStatusCommand.GateStatus:
                case DataStatusCommand.VCAFaderStatus: // VCAその他のステータスが変更された
                    // The payload is applied later on the dispatcher, and the reply is not sent
                    // yet. Starting the command's timer with 600 makes OnSendReply send it when
                    // the timer fires; without a timer holder, the reply goes out immediately.
                    if (m_dicDBDynamicTableName.ContainsKey(command)) {
                        var proc = new Action<List<byte[]>, DataDynamic.TableName>(DataDynamic.GetDB(UnitID).ApplyStatusDataAsync);
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                            proc, lstData, m_dicDBDynamicTableName[command]);
                    }
                    // レスポンスのキューイング
                    if (m_thTimeout != null) {
                        m_thTimeout.Start(command, 600);
                    } else {
                        SendReply(command);
                    }
                    break;
                // These statuses reply first and then apply the payload asynchronously on the
                // dispatcher.
                case DataStatusCommand.ModuleSyncStatus:
                case DataStatusCommand.NotifyFBSExecuted:
                case DataStatusCommand.UnitStatus:
                case DataStatusCommand.UnitConnectionStatus:
                    //レスポンス
                    SendReply(command);
                    //非同期
                    if (m_dicDBDynamicTableName.ContainsKey(command)) {
                        var proc = new Action<List<byte[]>, DataDynamic.TableName>(DataDynamic.GetDB(UnitID).ApplyStatusDataAsync);
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                            proc, lstData, m_dicDBDynamicTableName[command]);
                    }
                    break;
                case DataStatusCommand.ChangeName: // 名前が変更された
                case DataStatusCommand.ChangePresetInfo: //プリセットのTitleが変更された
                case DataStatusCommand.ChangeContactClosure: //接点のTitleが変更された
                case DataStatusCommand.ChangeFaderModuleAssign: // ファダーユニットモジュールの名前が変更された
                case DataStatusCommand.ChangeCobraBundle: // コブラの割り当てが変更された
                case DataStatusCommand.ChangeSyncMode: // プロセッサーの設定が変更された
                case DataStatusCommand.ChangeAuxComm: // 送受信声が変更された
                    //レスポンス
                    SendReply(command);
                    //クライアントで変更
                    if (m_dicDBStaticTableName.ContainsKey(command)) {
                        // Static changes are parsed synchronously after the reply; a missing
                        // static DB skips the update.
                        var staticDB = DataStatic.GetDB(UnitID);
                        if (staticDB != null) {
                            staticDB.ParseChangedEditData(lstData, m_dicDBStaticTableName[command]);
                        }
                    }
                    break;
                case DataStatusCommand.MonitorSelectStatus: //  モニタ・セレクタ変更 
                    //レスポンス
                    SendReply(command);
                    //クライアントで変更
                    if (m_dicDBDynamicTableName.ContainsKey(command)) {
                        // Monitor-selector changes are parsed synchronously into the dynamic data
                        // after the reply.
                        var dynamicDB = DataDynamic.GetDB(UnitID);
                        dynamicDB.ParseChangedEditData(lstData, m_dicDBDynamicTableName[command]);
                    }
                    break;
                default:
                    //レスポンス
                    SendReply(command);
                    // Every other command, including any found in no dictionary, is replied to;
                    // only the commands mapped in the param dictionary update DataParam.
                    if (m_dicDBParamTableName.ContainsKey(command)) {
                        var paramDB = DataParam.GetDB(UnitID);
                        if (paramDB != null) {
                            paramDB.ParseChangedEditData(lstData, m_dicDBParamTableName[command]);
                        }
                    }
                    break;
            } /* switch */
        }
        #endregion
    }

    /// <summary>
    /// Dataステータスのイベント引数
    /// </summary>
    public class NotifyDataStatusEventArgs : EventArgs {
        #region Constructrs
        /// <summary>
        /// CopyDataの通知に使用する<br/>
        /// </summary>
        /// <param name="state">処理状態</param>
        public NotifyDataStatusEventArgs(DataStatusManager state) {
            // Carries the manager that raised the event, so handlers can tell which unit's status
            // connection changed.
            DataStatusState = state;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// データ同期状態を取得します
        /// </summary>
        public DataStatusManager DataStatusState {
            get;
            private set;
        }
        #endregion Properties
    }
}
