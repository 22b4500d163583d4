/*
 * Runs one sync session with a unit over the sync port. On connect it asks in turn for the unit
 * ID, version, slot cards, preset number and timestamp. Each reply in OnReply is checked against
 * m_nStep and then sends the next step. After the caller's Continue, DecideDirection gives the
 * config and every memory one direction. BeginSync then queues the memories that move, and the
 * config and each queued memory pass through the temp folder by FTP, with a message to the unit
 * after each file. EndDataSync loads the work area, FinalizeSync gives control back to the unit,
 * and BeginEditManager can hand over to an edit connection before this socket closes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Threading;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager {
	/// <summary>
	/// ユニットとのデータ同期 (接続時の同期、一括送信、一括受信、バックアップ) を行う。
	/// ポート2008のデータ同期電文 (ParseDataSyncMessage) で手順を進め、データ本体
	/// (設定データと各メモリの保存データ、SQLiteファイル) は ftp://ユニット/data/ で受け渡す。
	/// 手順: 接続 → ID・バージョン・スロット・プリセット番号・タイムスタンプ取得 → Confirm
	/// → Continue (方向決定) → Prepared → BeginSync (転送) → FinalizeSync / BeginEditManager
	/// (編集用接続へ引き継ぎ) → Completed。
	/// </summary>
	public class DataSyncManager : DataCommManager {
		public const int g_nPortNo = DataConst.M_TCPPORT_DATASYNC;

		/// <summary>
		/// 応答待ち時間
		/// </summary>
		private const int g_nWaitReceive = 20000;

		/// <summary>
		/// 名前 (静的データ、static.db) の選択番号。その方向は全メモリの方向を代表する
		/// </summary>
		private const int g_nNames = (int)DataParam.PROGRAM_ID.NAME;

		/// <summary>
		/// Continue and BeginSync check this, so each acts only in its stage: Query while the five
		/// queries run, Confirm after OnQueried, Prepared once a direction is set, Sync during
		/// transfer, Finalize after FinalizeSync, and Connect once the edit connection is up.
		/// </summary>
		public enum WAITMODE {
			Idle,
			Query,
			Confirm,
			Prepared,
			Sync,
			Finalize,
			Connect,
		}

		enum TIMEOUT {
			RECEIVE,
		}

		/// <summary>
		/// Send stores the step here, and OnReply switches on it to know which reply it awaits. A
		/// reply whose command doesn't match the step ends in Fail.
		/// </summary>
		enum STEP {
			QueryUnitID,
			QueryVersionNo,
			QuerySlotStatus,
			QueryPresetNo,
			QueryTimeStamp,
			BeginDataSync,
			ReceiveConfig,
			SendConfig,
			ReceiveStore,
			SendStore,
			EndDataSync,
			EnableControl,
		}

		public event EventHandler<NotifyDataSyncEventArgs> NotifyConfirmEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyPreparedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyReceivedConfigDataEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyReceivedStoredDataEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyBulkReceivedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyFinalizeSyncEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyCompletedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyAbortedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyClosedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyDisconnectedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyDataEditConnectedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifySuccessionEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyRecreatedEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyBackGroundApplyEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyCreatedNewSyncManEvent;
		public event EventHandler<NotifyDataSyncEventArgs> NotifyDoDeleteUnitEvent;

		/// <summary>
		/// NotifyOnReceive swaps in a new parser after each whole message, so every queued GUI call
		/// keeps its own parsed message.
		/// </summary>
		ParseDataSyncMessage m_pdsm = new ParseDataSyncMessage();
		STEP m_nStep;
		/// <summary>
		/// Set by AbortSync and Fail, and cleared only in BeginConnect. While it is set, replies
		/// and FTP results are dropped, and NotifyOnDisconnect raises NotifyAbortedEvent in place
		/// of NotifyDisconnectedEvent.
		/// </summary>
		bool m_bAbort;
		/// <summary>
		/// Passed with NotifyAbortedEvent. RunFtp sets it when an FTP WebException message contains
		/// the passive mode reply text.
		/// </summary>
		bool m_bFirewallError;
		/// <summary>
		/// True once any file has come from the unit in this transfer. It decides whether
		/// LoadWorkArea runs, whether the end is reported as a bulk receive, and whether
		/// OnEditConnect builds a new unit.
		/// </summary>
		bool m_bReceived;
		UnitIDType m_nLocalID;
		int m_nRemotePresetNo;
		long m_nRemoteTimeStamp;
		/// <summary>
		/// Filled from the QuerySlotStatus reply and compared with the PC config by
		/// CheckSlotConfig.
		/// </summary>
		Dictionary<PhysicalNo, LANVEMEXCard> m_dicSlotStatus = new Dictionary<PhysicalNo, LANVEMEXCard>();
		DataSyncStatusInfo m_dssiUnit;
		Dictionary<int, DataSyncStatusInfo> m_dicMemoryStatus = new Dictionary<int, DataSyncStatusInfo>();
		/// <summary>
		/// BeginSync fills it with the memories whose direction is not NONE. NextStore takes one
		/// per round trip, and EndDataSync is sent once it is empty.
		/// </summary>
		Queue<int> m_queStore = new Queue<int>();
		int m_nCurrentStore;
		/// <summary>
		/// Set when the edit memory arrives, and copied into the work area only after LoadWorkArea
		/// has built the memory tables.
		/// </summary>
		string m_sEditDataPath;

		/// <summary>
		/// 接続確認済みのユニットと同期する
		/// </summary>
		public DataSyncManager(DataConnectManager dcm, DataSyncType nType, uint nFileVersion)
			: base(dcm.UnitID, g_nPortNo) {
			m_ipaTarget = dcm.IpaTarget;
			m_nLocalID = dcm.UnitID;
			Create(nType, nFileVersion);
		}

		/// <summary>
		/// アドレスだけ分かっているユニットと同期する (IDはユニットに問い合わせる)
		/// </summary>
		public DataSyncManager(IPAddress ipaTarget, DataSyncType nType, uint nFileVersion)
			: base(ipaTarget, g_nPortNo) {
			// NONE makes the QueryUnitID reply supply the ID rather than check it.
			m_nLocalID = UnitIDType.NONE;
			Create(nType, nFileVersion);
		}

		void Create(DataSyncType nType, uint nFileVersion) {
			DSType = nType;
			FileVersion = nFileVersion;
			WaitMode = WAITMODE.Idle;
			SyncStatus = SyncStatus.Idle;
			ConfigDirection = DIRECTION.NONE;
			m_thTimeout.RegisterTimer(TIMEOUT.RECEIVE, OnReceiveTimeout);

			m_dssiUnit = new DataSyncStatusInfo(m_nLocalID, StatusType.Unit, (int)m_nLocalID,
				CONNECTSTATUS.Checking, DIRECTION.NONE, 0, "", "");
			foreach (int nMemory in NetworkConst.MemoryAreaEnumeration()) {
				m_dicMemoryStatus[nMemory] = new DataSyncStatusInfo(m_nLocalID, StatusType.Memory, nMemory,
					CONNECTSTATUS.Checking, DIRECTION.NONE, 0, "", "");
			}
			// The names entry sits in the same dictionary as the memories, so it is queued, sent
			// and received through the same NextStore path under the number g_nNames.
			m_dicMemoryStatus[g_nNames] = new DataSyncStatusInfo(m_nLocalID, StatusType.Memory, g_nNames,
				CONNECTSTATUS.Checking, DIRECTION.NONE, 0, "", "");
		}

		#region プロパティ
		public DataSyncType DSType { get; private set; }
		public uint FileVersion { get; private set; }
		public WAITMODE WaitMode { get; private set; }
		public SyncStatus SyncStatus { get; private set; }
		public DIRECTION ConfigDirection { get; set; }

		/// <summary>
		/// 受信したデータをDBに読み込まず、一時フォルダに残す (バックアップ用)
		/// </summary>
		public bool IsInOrderToBackup { get; set; }

		public bool IsMustLoadPreset { get; set; }
		public bool IsMustSendParam { get; set; }

		/// <summary>
		/// ユニットにプリセットが読み込まれていない (番号0) ため、初期プリセットを送る必要がある
		/// </summary>
		public bool IsMustLoadInitialPreset { get; private set; }

		/// <summary>
		/// ユニットから受け取ったので、ユニットのプリセット番号をPCに反映する必要がある
		/// </summary>
		public bool IsMustApplyRemotePresetNo { get; private set; }

		/// <summary>
		/// 同期後に引き継いだ編集用接続
		/// </summary>
		public DataEditManager EditManager { get; private set; }

		/// <summary>
		/// 編集用接続と同時に張るステータス受信用接続 (ポート2010)
		/// </summary>
		public DataStatusManager StatusManager { get; private set; }

		/// <summary>
		/// 編集用接続が確立して作られたユニット
		/// </summary>
		public D2KSPUnit CreatedUnit { get; private set; }
		#endregion

		public UnitIDType GetLocalID() {
			return m_nLocalID;
		}

		public DataSyncStatusInfo GetDataUnitCommStatus() {
			return m_dssiUnit;
		}

		public DataSyncStatusInfo GetDataMemoryCommStatus(int nMemory) {
			return m_dicMemoryStatus[nMemory];
		}

		/// <summary>
		/// 全メモリの方向を揃える
		/// </summary>
		public void CheckAllDirection(DIRECTION nDirection) {
			// This includes the names entry, so a direction chosen here also moves static.db.
			foreach (DataSyncStatusInfo dssi in m_dicMemoryStatus.Values) {
				dssi.Direction = nDirection;
			}
		}

		/// <summary>
		/// 全メモリ (全メモリ行を除く) が指定の方向か
		/// </summary>
		public bool TrueForAllDirection(DIRECTION nDirection) {
			foreach (KeyValuePair<int, DataSyncStatusInfo> kvp in m_dicMemoryStatus) {
				// The names entry is skipped, so its direction alone never makes this false.
				if (kvp.Key != g_nNames && kvp.Value.Direction != nDirection) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 同期の必要なデータがあるか
		/// </summary>
		public bool HasDifferenceStatus() {
			// The config direction alone is enough. Otherwise any memory, names included, with a
			// direction other than NONE counts.
			if (ConfigDirection != DIRECTION.NONE) return true;
			foreach (DataSyncStatusInfo dssi in m_dicMemoryStatus.Values) {
				if (dssi.Direction != DIRECTION.NONE) return true;
			}
			return false;
		}

		/// <summary>
		/// ユニットから取得したスロット実装状態が、PCの設定と一致するか
		/// </summary>
		public bool CheckSlotConfig() {
			DataConfig dc = DataConfig.GetDB(UnitID);
			// With no config on the PC there is nothing to compare. Only slots present in both
			// that hold a different card give false.
			if (dc == null) return true;
			Dictionary<PhysicalNo, LANVEMEXCard> dicConfig = dc.GetPhysicalInfo();
			foreach (KeyValuePair<PhysicalNo, LANVEMEXCard> kvp in m_dicSlotStatus) {
				if (dicConfig.ContainsKey(kvp.Key) && dicConfig[kvp.Key] != kvp.Value) {
					return false;
				}
			}
			return true;
		}

		public string GetTempDirectory() {
			// The folder is per target address, so syncs with different units keep separate files.
			// It is created if missing on every call, so callers can write into it at once.
			string sPath = Path.Combine(Path.Combine(Path.GetTempPath(), "D2KDB"), TargetIPAddress.ToString());
			if (!Directory.Exists(sPath)) {
				Directory.CreateDirectory(sPath);
			}
			return sPath;
		}

		public void DeleteTempFiles() {
			try {
				string sPath = GetTempDirectory();
				if (Directory.Exists(sPath)) {
					Directory.Delete(sPath, true);
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		#region 手順
		public override void BeginConnect() {
			// Clears the abort flag of an earlier session, since otherwise every reply would be
			// dropped.
			m_bAbort = false;
			WaitMode = WAITMODE.Query;
			SyncStatus = SyncStatus.Connecting;
			base.BeginConnect();
		}

		/// <summary>
		/// Confirm後: 方向を決めてPreparedを通知する。Prepared後: 転送を始める。
		/// </summary>
		public void Continue() {
			// Called once after NotifyConfirmEvent, or by OnQueried for TX_FOR_VER, to pick the
			// direction. It is called again after NotifyPreparedEvent to start the transfer, and
			// does nothing in other modes.
			if (WaitMode == WAITMODE.Confirm) {
				DecideDirection();
				WaitMode = WAITMODE.Prepared;
				// 方向の確認・選択の段階 (差がなくても選べる)
				SyncStatus = SyncStatus.NeedToSync;
				Raise(NotifyPreparedEvent);
			} else if (WaitMode == WAITMODE.Prepared) {
				BeginSync();
			}
		}

		/// <summary>
		/// 決めた方向で転送を始める
		/// </summary>
		public void BeginSync() {
			if (WaitMode != WAITMODE.Prepared) return;
			WaitMode = WAITMODE.Sync;
			m_bReceived = false;
			m_queStore.Clear();
			m_sEditDataPath = null;
			// Only memories with a direction are queued. When all are NONE and the config is NONE
			// too, the BeginDataSync reply goes straight to NextStore, which sends EndDataSync.
			foreach (KeyValuePair<int, DataSyncStatusInfo> kvp in m_dicMemoryStatus) {
				if (kvp.Value.Direction != DIRECTION.NONE) {
					m_queStore.Enqueue(kvp.Key);
				}
			}
			Send(STEP.BeginDataSync, DataSyncCommand.BeginDataSync, null);
		}

		/// <summary>
		/// ユニットの操作を戻し、bConnectなら編集用接続へ引き継ぐ
		/// </summary>
		public void FinalizeSync(bool bConnect) {
			WaitMode = WAITMODE.Finalize;
			// The byte is 1 when bConnect, else 0. The unit's reply with a non-zero first byte
			// leads OnReply to BeginEditManager.
			Send(STEP.EnableControl, DataSyncCommand.EnableControl, new byte[] { Convert.ToByte(bConnect) });
		}

		/// <summary>
		/// 編集用接続 (ポート2009) を作って接続する
		/// </summary>
		public void BeginEditManager() {
			EditManager = new DataEditManager(UnitID, IsMustLoadPreset, false, IsMustSendParam, false);
			EditManager.TargetIPAddress = TargetIPAddress;
			// Both handlers are removed on the first event either of them gets, so the hand-over
			// runs once.
			EditManager.NotifyConnectEvent += OnEditConnect;
			EditManager.NotifyCloseEvent += OnEditClose;
			EditManager.BeginConnect();
		}

		public void AbortSync() {
			// The flag is set before Disconnect so NotifyOnDisconnect reports an abort.
			m_bAbort = true;
			Disconnect(true);
		}
		#endregion

		void DecideDirection() {
			DIRECTION nDirection;
			switch (DSType) {
			case DataSyncType.BulkRx:
			case DataSyncType.TX_FOR_VER:
				nDirection = DIRECTION.SPtoPC;
				break;
			case DataSyncType.BulkTx:
				nDirection = DIRECTION.PCtoSP;
				break;
			default:
				// タイムスタンプの新しい方から古い方へ
				long nLocal = 0;
				DataStatic ds = DataStatic.GetDB(UnitID);
				if (ds != null) {
					nLocal = ds.GetTimeStamp();
				}
				if (nLocal == m_nRemoteTimeStamp) {
					nDirection = DIRECTION.NONE;
				} else if (nLocal > m_nRemoteTimeStamp) {
					nDirection = DIRECTION.PCtoSP;
				} else {
					nDirection = DIRECTION.SPtoPC;
				}
				m_dssiUnit.DatePCTick = nLocal;
				m_dssiUnit.DateDeviceTick = m_nRemoteTimeStamp;
				break;
			}
			ConfigDirection = nDirection;
			m_dssiUnit.Direction = nDirection;
			m_dssiUnit.ConfigDirection = nDirection;
			CheckAllDirection(nDirection);
			// Only a sync from unit to PC needs the unit's preset number applied on the PC.
			IsMustApplyRemotePresetNo = (nDirection == DIRECTION.SPtoPC);
		}

		void Send(STEP nStep, DataSyncCommand nCommand, byte[] aryData) {
			m_nStep = nStep;
			// The timer starts before the send. If no reply stops it within 20 s, OnReceiveTimeout
			// closes the client.
			m_thTimeout.Start(TIMEOUT.RECEIVE, g_nWaitReceive);
			if (Client != null && Client.Connected) {
				Client.BeginSend(ParseDataSyncMessage.CreateMessage('U', nCommand, aryData), null);
			}
		}

		void Raise(EventHandler<NotifyDataSyncEventArgs> handler) {
			if (handler != null) {
				handler(this, new NotifyDataSyncEventArgs(this));
			}
		}

		void Fail() {
			// Only the first failure disconnects. A later timeout, reply or FTP error after that
			// adds nothing.
			if (!m_bAbort) {
				m_bAbort = true;
				Disconnect(true);
			}
		}

		private void OnReceiveTimeout(object sender, EventArgs e) {
			try {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
				if (Client != null) {
					Client.Close();
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		#region 応答処理
		void OnReply(ParseDataSyncMessage pm) {
			// Any reply that is not an ACK ends the session, whatever the step.
			if (pm.AckNak != 'A') {
				// ユニットが要求を拒否した
				Fail();
				return;
			}
			switch (m_nStep) {
			case STEP.QueryUnitID:
				if (pm.Command != DataSyncCommand.QueryUnitID || pm.Data.Length != 1) { Fail(); return; }
				UnitIDType nRemote = (UnitIDType)pm.Data[0];
				// The address-only constructor adopts the unit's ID here. The other constructor
				// needs the same ID, or marks UnitError and fails.
				if (m_nLocalID == UnitIDType.NONE) {
					m_nLocalID = nRemote;
					UnitID = nRemote;
				} else if (nRemote != m_nLocalID) {
					// 接続先のIDが期待と異なる
					m_dssiUnit.ConnectStatus = CONNECTSTATUS.UnitError;
					Fail();
					return;
				}
				Send(STEP.QueryVersionNo, DataSyncCommand.QueryVersionNo, null);
				break;
			case STEP.QueryVersionNo:
				if (pm.Command != DataSyncCommand.QueryVersionNo || pm.Data.Length != 4) { Fail(); return; }
				Send(STEP.QuerySlotStatus, DataSyncCommand.QuerySlotStatus, null);
				break;
			case STEP.QuerySlotStatus:
				if (pm.Command != DataSyncCommand.QuerySlotStatus) { Fail(); return; }
				int nPos = 0;
				// Slot bytes are read in SlotEnumeration order. A short reply leaves the later
				// slots unset, and extra bytes are ignored.
				foreach (PhysicalNo pn in DataConst.SlotEnumeration()) {
					if (nPos >= pm.Data.Length) break;
					m_dicSlotStatus[pn] = (LANVEMEXCard)pm.Data[nPos++];
				}
				Send(STEP.QueryPresetNo, DataSyncCommand.QueryPresetNo, null);
				break;
			case STEP.QueryPresetNo:
				if (pm.Command != DataSyncCommand.QueryPresetNo || pm.Data.Length != 1) { Fail(); return; }
				m_nRemotePresetNo = pm.Data[0];
				// Preset number 0 means none is loaded on the unit.
				IsMustLoadInitialPreset = (m_nRemotePresetNo == 0);
				Send(STEP.QueryTimeStamp, DataSyncCommand.QueryTimeStamp, null);
				break;
			case STEP.QueryTimeStamp:
				if (pm.Command != DataSyncCommand.QueryTimeStamp || pm.Data.Length != 8) { Fail(); return; }
				m_nRemoteTimeStamp = 0;
				// The eight bytes are big-endian: 00 00 00 00 00 00 01 02 gives 258. NextStore
				// writes the stamp back to the unit in the same order.
				foreach (byte b in pm.Data) {
					m_nRemoteTimeStamp = (m_nRemoteTimeStamp << 8) | b;
				}
				OnQueried();
				break;
			case STEP.BeginDataSync:
				if (pm.Command != DataSyncCommand.BeginDataSync) { Fail(); return; }
				if (ConfigDirection == DIRECTION.SPtoPC) {
					Send(STEP.ReceiveConfig, DataSyncCommand.ReadyConfigData, null);
				} else if (ConfigDirection == DIRECTION.PCtoSP) {
					SendConfig();
				} else {
					NextStore();
				}
				break;
			case STEP.ReceiveConfig:
				if (pm.Command == DataSyncCommand.ReadyConfigData) {
					string sName = Encoding.ASCII.GetString(pm.Data);
					// The file lands in the temp folder and is loaded only when IsLoading. The
					// unit is told only after that, so its reply NotifyReceiveConfigData moves on
					// to the memories.
					Download(sName, (sPath) => {
						if (IsLoading) {
							DataConfig.GetDB(UnitID).LoadFromFile(sPath, FileVersion);
						}
						m_bReceived = true;
						if (NotifyReceivedConfigDataEvent != null) {
							NotifyReceivedConfigDataEvent(this, new NotifyDataSyncEventArgs(this, sPath));
						}
						Send(STEP.ReceiveConfig, DataSyncCommand.NotifyReceiveConfigData, null);
					});
				} else if (pm.Command == DataSyncCommand.NotifyReceiveConfigData) {
					NextStore();
				} else {
					Fail();
				}
				break;
			case STEP.SendConfig:
				if (pm.Command != DataSyncCommand.NotifySendConfigData) { Fail(); return; }
				NextStore();
				break;
			case STEP.ReceiveStore:
				if (pm.Command == DataSyncCommand.ReadyStoreDataForSQLite) {
					if (pm.Data.Length == 0) {
						// このメモリにはユニット側のデータがない
						NextStore();
						return;
					}
					string sName = Encoding.ASCII.GetString(pm.Data);
					// The memory number is copied so the loader and the reply byte use the memory
					// asked for.
					int nMemory = m_nCurrentStore;
					Download(sName, (sPath) => {
						if (!IsLoading) {
							// バックアップは受け取ったファイルのまま残す
						} else if (nMemory == g_nNames) {
							DataStatic.GetDB(UnitID).LoadFromFile(sPath, FileVersion);
						} else if (nMemory == (int)DataParam.PROGRAM_ID.EDIT) {
							// 編集データはメモリを読み込んでから作業領域に移す
							m_sEditDataPath = sPath;
						} else {
							DataParam.GetDB(UnitID).LoadFromFile(nMemory, sPath, FileVersion, DataConfig.GetDB(UnitID));
						}
						m_bReceived = true;
						if (NotifyReceivedStoredDataEvent != null) {
							NotifyReceivedStoredDataEvent(this, new NotifyDataSyncEventArgs(this, sPath));
						}
						// The reply names the memory just received. The unit's echo of
						// NotifyReceiveStoreDataForSQLite then moves on to the next memory.
						Send(STEP.ReceiveStore, DataSyncCommand.NotifyReceiveStoreDataForSQLite, new byte[] { (byte)nMemory });
					});
				} else if (pm.Command == DataSyncCommand.NotifyReceiveStoreDataForSQLite) {
					NextStore();
				} else {
					Fail();
				}
				break;
			case STEP.SendStore:
				if (pm.Command != DataSyncCommand.NotifySendStoreData) { Fail(); return; }
				NextStore();
				break;
			case STEP.EndDataSync:
				if (pm.Command != DataSyncCommand.EndDataSync) { Fail(); return; }
				// Nothing is loaded when nothing arrived or when the session is a backup.
				if (m_bReceived && IsLoading) {
					LoadWorkArea();
				}
				// Only a bulk or backup receive that got data is reported as bulk received. Every
				// other end, including a send or an empty transfer, goes through
				// NotifyFinalizeSyncEvent.
				if (m_bReceived && (DSType == DataSyncType.BulkRx || DSType == DataSyncType.TX_FOR_VER)) {
					SyncStatus = SyncStatus.CompleteBulkRX;
					Raise(NotifyBulkReceivedEvent);
				} else {
					SyncStatus = SyncStatus.CompleteSync;
					Raise(NotifyFinalizeSyncEvent);
				}
				break;
			case STEP.EnableControl:
				if (pm.Command != DataSyncCommand.EnableControl) { Fail(); return; }
				if (pm.Data.Length > 0 && pm.Data[0] != 0) {
					BeginEditManager();
				} else {
					SyncStatus = SyncStatus.Succeed;
					Raise(NotifyCompletedEvent);
				}
				break;
			}
		}

		void OnQueried() {
			// All queries answered, so the unit and every memory entry are marked OK.
			m_dssiUnit.ConnectStatus = CONNECTSTATUS.OK;
			foreach (DataSyncStatusInfo dssi in m_dicMemoryStatus.Values) {
				dssi.ConnectStatus = CONNECTSTATUS.OK;
			}
			SyncStatus = SyncStatus.CheckedSlot;
			WaitMode = WAITMODE.Confirm;
			if (DSType == DataSyncType.TX_FOR_VER) {
				// バックアップは確認なしで受信の準備に入る
				Continue();
			} else {
				Raise(NotifyConfirmEvent);
			}
		}

		/// <summary>
		/// 受信したデータをDBに読み込む (バックアップでは読み込まない)
		/// </summary>
		bool IsLoading {
			get { return !IsInOrderToBackup && DSType != DataSyncType.TX_FOR_VER; }
		}

		/// <summary>
		/// 一括受信したユニットは空のテーブルに作業領域を作り、送受信フラグを作る。
		/// 受信した編集データはその後で作業領域に移す。
		/// </summary>
		void LoadWorkArea() {
			// Only a bulk receive builds the work area and send flags, from the current memory
			// number.
			if (DSType == DataSyncType.BulkRx) {
				DataParam.GetDB(UnitID).LoadToWorkAreaWithCreate(DataStatic.CurrentMemoryNo);
				DataParam.GetDB(UnitID).CreateSendFlag();
				DataStatic.GetDB(UnitID).CreateSendFlag();
			}
			// The edit data is copied last, so it replaces the tables just built.
			if (m_sEditDataPath != null) {
				CopyWorkArea(m_sEditDataPath, false);
			}
		}

		/// <summary>
		/// 編集データ (メモリ0) は作業領域のテーブルそのものをファイルに書く (bSave)、またはファイルから読む
		/// </summary>
		void CopyWorkArea(string sPath, bool bSave) {
			SQLiteCommand cmd = DataParam.GetDB(UnitID).CreateCommand();
			// The file is attached under the name EDITDATA, and each table named in
			// DataParam.TableName is copied between it and main. The finally block detaches it
			// even when a copy throws, so the next call can attach again.
			cmd.CommandText = "ATTACH DATABASE @FILE AS EDITDATA";
			cmd.Parameters.AddWithValue("@FILE", sPath);
			cmd.ExecuteNonQuery();
			cmd.Parameters.Clear();
			try {
				foreach (string sTable in Enum.GetNames(typeof(DataParam.TableName))) {
					// Saving creates each table in the attached file, so the file must not already
					// hold it. Loading empties each main table and then fills it from the file.
					cmd.CommandText = string.Format(bSave
						? "CREATE TABLE EDITDATA.{0} AS SELECT * FROM main.{0}"
						: "DELETE FROM main.{0}; INSERT INTO main.{0} SELECT * FROM EDITDATA.{0}", sTable);
					cmd.ExecuteNonQuery();
				}
			} finally {
				cmd.CommandText = "DETACH DATABASE EDITDATA";
				cmd.ExecuteNonQuery();
			}
		}

		void SendConfig() {
			string sName = "config.db";
			string sPath = Path.Combine(GetTempDirectory(), sName);
			DataConfig.GetDB(UnitID).SaveToFile(sPath, FileVersion);
			Upload(sPath, sName, () => {
				Send(STEP.SendConfig, DataSyncCommand.NotifySendConfigData, Encoding.ASCII.GetBytes(sName));
			});
		}

		void NextStore() {
			if (m_queStore.Count == 0) {
				// 送った設定のタイムスタンプをユニットに渡し、次の接続で同じと分かるようにする
				byte[] aryStamp = null;
				// A stamp goes out only when the PC sent its config. Otherwise EndDataSync carries
				// no data.
				if (ConfigDirection == DIRECTION.PCtoSP) {
					long nStamp = DataStatic.GetDB(UnitID).GetTimeStamp();
					aryStamp = new byte[8];
					for (int i = 0; i < 8; i++) {
						// Big-endian, as QueryTimeStamp reads it: 258 becomes 00 00 00 00 00 00 01
						// 02.
						aryStamp[i] = (byte)(nStamp >> (8 * (7 - i)));
					}
				}
				Send(STEP.EndDataSync, DataSyncCommand.EndDataSync, aryStamp);
				return;
			}
			m_nCurrentStore = m_queStore.Dequeue();
			// Each dequeued memory is received or sent by its own direction, read when it comes
			// up.
			DIRECTION nDirection = m_dicMemoryStatus[m_nCurrentStore].Direction;
			if (nDirection == DIRECTION.SPtoPC) {
				Send(STEP.ReceiveStore, DataSyncCommand.ReadyStoreDataForSQLite, new byte[] { (byte)m_nCurrentStore });
			} else {
				int nMemory = m_nCurrentStore;
				// 設定の config.db と同じく D2KSPUnit.ExtractToDB、LANVEMEXDocument.CreateBackupFile の名前
				string sName = (nMemory == g_nNames) ? "static.db" : string.Format("preset{0}.db", nMemory);
				string sPath = Path.Combine(GetTempDirectory(), sName);
				if (nMemory == g_nNames) {
					DataStatic.GetDB(UnitID).SaveToFile(sPath, FileVersion);
				} else if (nMemory == (int)DataParam.PROGRAM_ID.EDIT) {
					// The old file is removed so CopyWorkArea's CREATE TABLE statements start in a
					// new file.
					File.Delete(sPath);
					CopyWorkArea(sPath, true);
				} else {
					DataParam.GetDB(UnitID).SaveToFile(nMemory, sPath);
				}
				Upload(sPath, sName, () => {
					// The first byte is the memory number and the rest is the ASCII file name:
					// memory 3 gives 0x03 followed by "preset3.db".
					byte[] ary = new byte[1 + sName.Length];
					ary[0] = (byte)nMemory;
					Encoding.ASCII.GetBytes(sName, 0, sName.Length, ary, 1);
					Send(STEP.SendStore, DataSyncCommand.NotifySendStoreData, ary);
				});
			}
		}
		#endregion

		#region FTP
		void Download(string sName, Action<string> dlgDone) {
			string sPath = Path.Combine(GetTempDirectory(), sName);
			// Files are fetched from the unit's data folder under the name the unit sent, and
			// saved under that name in the temp folder.
			string sUrl = string.Format("ftp://{0}/data/{1}", TargetIPAddress, sName);
			RunFtp(() => {
				FtpWebRequest req = (FtpWebRequest)WebRequest.Create(sUrl);
				req.Method = WebRequestMethods.Ftp.DownloadFile;
				req.UseBinary = true;
				using (WebResponse res = req.GetResponse())
				using (Stream st = res.GetResponseStream())
				using (FileStream fs = File.Create(sPath)) {
					st.CopyTo(fs);
				}
			}, () => dlgDone(sPath));
		}

		void Upload(string sPath, string sName, Action dlgDone) {
			string sUrl = string.Format("ftp://{0}/data/{1}", TargetIPAddress, sName);
			RunFtp(() => {
				FtpWebRequest req = (FtpWebRequest)WebRequest.Create(sUrl);
				req.Method = WebRequestMethods.Ftp.UploadFile;
				req.UseBinary = true;
				byte[] ary = File.ReadAllBytes(sPath);
				using (Stream st = req.GetRequestStream()) {
					st.Write(ary, 0, ary.Length);
				}
				req.GetResponse().Close();
			}, dlgDone);
		}

		/// <summary>
		/// FTPは別スレッドで行い、結果はGUIスレッドで続ける。受信待ちタイマはその間止める。
		/// </summary>
		void RunFtp(Action dlgWork, Action dlgDone) {
			// The reply timer is stopped for the length of the transfer. The Send in dlgDone
			// starts it again.
			m_thTimeout.Stop(TIMEOUT.RECEIVE);
			System.Threading.ThreadPool.QueueUserWorkItem((o) => {
				Exception error = null;
				try {
					dlgWork();
				} catch (Exception ex) {
					error = ex;
				}
				DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
					try {
						// An abort during the transfer drops its result, so no further step is
						// sent.
						if (m_bAbort) return;
						if (error != null) {
							LoggingHelper.ErrorLog(error);
							// The flag lets the aborted event tell a blocked passive data
							// connection apart from other FTP failures.
							m_bFirewallError = (error is WebException) && error.Message.Contains("227 Entering Passive Mode");
							Fail();
						} else {
							dlgDone();
						}
					} catch (Exception ex) {
						LoggingHelper.ErrorLog(ex);
						Fail();
					}
				}));
			});
		}
		#endregion

		#region 編集用接続
		void OnEditConnect(object sender, NotifyDataEditEventArgs e) {
			// Once the edit connection is up, a later close of it no longer reaches Fail here.
			EditManager.NotifyConnectEvent -= OnEditConnect;
			EditManager.NotifyCloseEvent -= OnEditClose;
			WaitMode = WAITMODE.Connect;
			StatusManager = new DataStatusManager(UnitID);
			StatusManager.TargetIPAddress = TargetIPAddress;
			StatusManager.BeginConnect();
			// Only a session that received data builds a unit. It builds it from the freshly
			// loaded tables, after OnCompleteLoading on the static data.
			if (m_bReceived) {
				// 一括受信した筐体は、ファイルを開いたときと同じく受信したデータで組み立てる
				CreatedUnit = new D2KSPUnit(UnitID);
				DataStatic.GetDB(UnitID).OnCompleteLoading();
				CreatedUnit.InitializeDataDynamic();
				CreatedUnit.Initialize();
			}
			Raise(NotifySuccessionEvent);
			Raise(NotifyDataEditConnectedEvent);
			SyncStatus = SyncStatus.Succeed;
			Raise(NotifyCompletedEvent);
			// 同期用接続はここで役目を終える
			Disconnect(true);
		}

		void OnEditClose(object sender, NotifyDataEditEventArgs e) {
			EditManager.NotifyConnectEvent -= OnEditConnect;
			EditManager.NotifyCloseEvent -= OnEditClose;
			Fail();
		}
		#endregion

		#region 通信イベント
		protected override void NotifyOnConnect(bool bSuccess) {
			if (bSuccess) {
				Send(STEP.QueryUnitID, DataSyncCommand.QueryUnitID, null);
			} else {
				// A failed connect raises only the closed event. No query is sent and no timer
				// runs.
				m_dssiUnit.ConnectStatus = CONNECTSTATUS.None;
				Raise(NotifyClosedEvent);
			}
		}

		protected override void NotifyOnDisconnect() {
			// The timer is stopped first so a late timeout cannot close a client that is already
			// gone.
			if (m_thTimeout != null) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
			}
			if (m_bAbort) {
				if (NotifyAbortedEvent != null) {
					NotifyAbortedEvent(this, new NotifyDataSyncEventArgs(this, m_bFirewallError));
				}
			} else {
				Raise(NotifyDisconnectedEvent);
			}
		}

		protected override void NotifyOnClose() {
			m_dssiUnit.ConnectStatus = CONNECTSTATUS.Disconnected;
			Raise(NotifyClosedEvent);
		}

		protected override void NotifyOnReceive(FIFOQueue fq) {
			// 受信スレッドからGUIスレッドへ移して処理する
			while (m_pdsm.Parsing(fq)) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
				ParseDataSyncMessage pm = m_pdsm;
				m_pdsm = new ParseDataSyncMessage();
				DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
					try {
						if (!m_bAbort) OnReply(pm);
					} catch (Exception ex) {
						LoggingHelper.ErrorLog(ex);
						Fail();
					}
				}));
			}
		}
		#endregion
	}
}
