/*
 * Runs an editing session with one processor unit over the base TCP connection: after connecting
 * it sends a PC-connection update and repeats it on a timer while the local data still reports a
 * PC connection. The first update reply starts a fixed chain: PC connection, edit status, preset
 * number, version, slot status. Each Query method sets WaitMode before sending, and the matching
 * handler stores the result and sends the next query. The chain then drains m_queMustQuery one
 * table query per reply, compares each table reply with the local parameter database, and raises
 * NotifyCompleteEvent at the end.
 */
using System;
using System.Collections.Generic;
using MELDARIA.WPFHelper;
using System.Windows.Threading;
using System.Net;
using System.Windows;
using System.Data.Common;
using MELDARIA.LANVEMEX.Data;
using System.IO;

namespace MELDARIA.LANVEMEX.Manager {
	//LANVEMEXCtrl端末管理情報をを保持するクラス
	public class DataConnectManager : DataCommManager {
		//コマンドタイムアウトテーブル
		/// <summary>
		/// タイムアウト種類
		/// </summary>
		public enum TIMEOUT {
			/// <summary>
			/// Send->Receive
			/// </summary>
			RECEIVE,
			/// <summary>
			/// PCConnect
			/// </summary>
			SENDPCCONNECTION
		}

		/// <summary>
		/// Names the reply the query chain is waiting for; each reply handler returns early unless
		/// its mode matches.
		/// </summary>
		enum WAITMODE {
			/// <summary>
			/// 待ち状態
			/// </summary>
			Idle,

			/// <summary>
			/// PC接続チェック中
			/// </summary>
			QueryPCConnection,

			/// <summary>
			/// 処理中チェック中
			/// </summary>
			QueryEditStatus,

			/// <summary>
			/// プリセット番号取得中
			/// </summary>
			QueryPresetNo,

			/// <summary>
			/// バージョン番号取得中
			/// </summary>
			QueryVersionNo,

			/// <summary>
			/// スロット情報取得中
			/// </summary>
			QuerySlotStatus,

			/// <summary>
			/// パラメータ内容チェック中
			/// </summary>
			QueryEditParam,
		}

		/// <summary>
		/// Wait passed to the RECEIVE timer after each sent command; the timer is stopped as soon
		/// as a full reply is parsed.
		/// </summary>
		private const int	g_nWaitReceive = 40000;
		//PCCONNECTION送信間隔
		private const int	g_nIntervalLiveCheck = 10000;

		public event EventHandler<NotifyDataConnectEventArgs>	NotifyCompleteEvent;
		/// <summary>
		/// Raised from NotifyOnDisconnect, which runs either directly from OnClose or posted to the
		/// GUI dispatcher by the base Disconnect.
		/// </summary>
		public event EventHandler<NotifyDataConnectEventArgs>	NotifyDisconnectEvent;
		/// <summary>
		/// Raised on a failed connect and on a close that was not requested through Disconnect.
		/// </summary>
		public event EventHandler<NotifyDataConnectEventArgs>	NotifyCloseEvent;

		/// <summary>
		/// Table queries still to send, filled once in the constructor without duplicates and
		/// drained in order by QueryEditParam.
		/// </summary>
		Queue<DataEditCommand>	m_queMustQuery = new Queue<DataEditCommand>();
		
		//テーブル名に対応するクエリコマンドの辞書
		static readonly Dictionary<string, DataEditCommand> m_dicQueryCommand;
		//クエリコマンドに対応するテーブル名の辞書
		static readonly Dictionary<DataEditCommand, DataParam.TableName> m_dicDBParamTableNameForQuery;
		//コマンド応答受信通知の辞書
		Dictionary<DataEditCommand, Action<ParseDataEditMessage>> m_dicActions;
		Dictionary<DataEditCommand, RowUpdatedEventArgs> m_dicEventArgs = new Dictionary<DataEditCommand, RowUpdatedEventArgs>();

		//初回起動時に、必ずコアの値を全て取得し、DBに書き込む。
		private bool				m_bMustQuery;

		/// <summary>
		/// Three words from the version reply; they stay zero until that reply arrives.
		/// </summary>
		uint[] m_aryVersionNo = new uint[3];
		/// <summary>
		/// Empty until OnQuerySlotStatus fills it, so GetSlotStatus throws KeyNotFoundException
		/// before the slot reply.
		/// </summary>
		Dictionary<PhysicalNo, LANVEMEXCard> m_dicSlotStatus = new Dictionary<PhysicalNo, LANVEMEXCard>();
		/// <summary>
		/// Message left unfinished by the previous receive chunk; NotifyOnReceive continues it and
		/// clears it once parsing completes.
		/// </summary>
		ParseDataEditMessage		m_pdem;

		public DataConnectManager(
			UnitIDType			nUnitID,
			IPAddress			ipaTarget)
			: base(nUnitID, DataConst.M_TCPPORT_RTEDIT) {
			try {
				// Runs after the base constructor has created m_thTimeout, on which Create
				// registers its timers.
				Create();

				//接続先IPアドレスを設定
				m_ipaTarget = ipaTarget;

				// Makes only the first UpdatePCConnection reply start the query chain; later
				// keep-alive replies do not.
				m_bMustQuery = true;

				//DBからFlagが1になっているテーブルを抽出して、送信情報書き込み用キューに格納する。
				DataParam param = DataParam.GetDB(nUnitID);
				if (param != null) {
					// Each returned name is looked up in m_dicQueryCommand: a name with no entry
					// is dropped, and a command already queued is not queued again.
					string[] ary = param.SetQueryFlagForAll();
					foreach (string v in ary) {
						if (m_dicQueryCommand.ContainsKey(v)) {
							DataEditCommand command = m_dicQueryCommand[v];
							if (!m_queMustQuery.Contains(command)) {
								m_queMustQuery.Enqueue(command);
							}
						}
					}
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Builds two inverse maps over the same 15 tables. Membership in
		/// m_dicDBParamTableNameForQuery decides both the packet layout in ProcessQuery and the
		/// reply path in NotifyOnReceive.
		/// </summary>
		static DataConnectManager() {
			m_dicQueryCommand = new Dictionary<string, DataEditCommand>();
			m_dicDBParamTableNameForQuery = new Dictionary<DataEditCommand, DataParam.TableName>();
			
			// Keys are TableName.ToString() values, so the string names checked in the constructor
			// can find their command.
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
		}


		protected override void DeleteResource() {
			try {
				base.DeleteResource();

				if (m_dicActions != null) {
					// Drops the reply handler table along with the base resources.
					m_dicActions = null;
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		private WAITMODE WaitMode { get; set; }
		public IPAddress IpaTarget { get { return m_ipaTarget; } }

		/// <summary>
		/// リモートパラメータと、このPCのパラメータが異なっていないかの判定フラグ
		/// </summary>
		public bool IsParamDifferent { get; private set; }
		public bool IsRemoteEditing { get; private set; }
		private int CurrentMemoryNo { get; set; }

		/// <summary>
		/// Keep-alive step: the timer is stopped, and the update is resent only while DataStatic
		/// reports a PC connection. OnUpdatePCConnection then restarts the timer, so there is one
		/// send per reply.
		/// </summary>
		private void OnSendPCConnectionTimeout(
			object sender,
			EventArgs e) {

			try {
				if (m_thTimeout != null) {
					m_thTimeout.Stop(TIMEOUT.SENDPCCONNECTION);
				}

				DataStatic ds = DataStatic.GetDB(UnitID);
				if (ds != null && ds.IsPCConnection()) {
					SendPCConnection();
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void OnReceiveTimeout(
			object sender,
			EventArgs e) {

			try {
				// The firing DispatcherTimer's Tag is passed to Stop, so only that registered
				// timer is stopped.
				DispatcherTimer tm = sender as DispatcherTimer;
				if (tm != null && m_thTimeout != null) {
					m_thTimeout.Stop(tm.Tag);
				}

				if (Client != null) {
					// m_bDisconnect is left unchanged, so if OnClose follows, it raises the close
					// notice rather than the disconnect notice.
					Client.Close();
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		public override void Disconnect(
			bool				bNormalDisconnect) {
			
			// A normal disconnect clears the PC-connection flag and stops the keep-alive before
			// the base starts a graceful close; any other disconnect just closes the client.
			if (bNormalDisconnect) {
				DataStatic ds = DataStatic.GetDB(UnitID);
				if (ds != null) {
					ds.SetPCConnection(false);
				}

				//PCConnection監視タイマを止める。
				if (m_thTimeout != null) {
					m_thTimeout.Stop(TIMEOUT.SENDPCCONNECTION);
				}

				base.Disconnect(true);
			} else {
				if (Client != null) {
					Client.Close();
				}
			}
		}

		/// <summary>
		/// Registers both timer callbacks and the reply handler table that NotifyOnReceive
		/// dispatches through; the constructor calls it once.
		/// </summary>
		public void Create() {
			m_thTimeout.RegisterTimer(TIMEOUT.SENDPCCONNECTION, OnSendPCConnectionTimeout);
			m_thTimeout.RegisterTimer(TIMEOUT.RECEIVE, OnReceiveTimeout);

			WaitMode = WAITMODE.Idle;
			m_dicActions = new Dictionary<DataEditCommand, Action<ParseDataEditMessage>>();

			m_dicActions[DataEditCommand.UpdatePCConnection] = OnUpdatePCConnection;
			m_dicActions[DataEditCommand.QueryPCConnection] = OnQueryPCConnection;
			m_dicActions[DataEditCommand.QueryEditStatus] = OnQueryEditStatus;
			m_dicActions[DataEditCommand.QueryPresetNo] = OnQueryPresetNo;
			m_dicActions[DataEditCommand.QueryVersionNo] = OnQueryVersionNo;
			m_dicActions[DataEditCommand.QuerySlotStatus] = OnQuerySlotStatus;

			m_pdem = null;
		}

		//UpdateのDataコマンド送信
		private void ProcessSend(
			DataEditCommand			command,
			byte[]					data) {
			//送信データ作成
			byte[] ary = new byte[6];
			
			//BinaryWriterを作成
			BinaryWriter bw = new BinaryWriter(new MemoryStream(ary));

			//バイト列の書き込み
			bw.Write(System.Text.Encoding.ASCII.GetBytes("U"));
			// Traced for the one-byte payloads that both callers pass: 'U' (1) + command (1) +
			// Int16 length (2) + count byte 1 (1) + payload (1) = 6 bytes, which fills ary
			// exactly. The length field is 1 + 1 = 2.
			bw.Write(System.Convert.ToByte(command));
			bw.Write(EndianHelper.Change(System.Convert.ToInt16(1 + data.Length)));
			bw.Write(System.Convert.ToByte(1));
			bw.Write(data);

			//閉じる
			bw.Close();

			//UpdatePCConnection応答用のタイマをスタート
			m_thTimeout.Start(TIMEOUT.RECEIVE, g_nWaitReceive);

			// The RECEIVE timer above is started whether or not this send happens.
			if (Client != null && Client.Connected) {
				Client.BeginSend(ary, null);
			}
		}

		//QueryのDataコマンド送信
		private void ProcessQuery(DataEditCommand command) {
			byte[] ary = null;
			
			//送信データ書き出し用
			BinaryWriter bw = null;

			//パラメータ編集系のクエリコマンドは、DB内容を参照して組み立てる。
			if(!m_dicDBParamTableNameForQuery.ContainsKey(command)) {
				//送信データ作成
				ary = new byte[5];
			
				//BinaryWriterを作成
				bw = new BinaryWriter(new MemoryStream(ary));

				//バイト列の書き込み
				bw.Write(System.Text.Encoding.ASCII.GetBytes("U"));
				bw.Write(System.Convert.ToByte(command));
				// For a non-table query, 'U', the command and a length of 1 fill four of the five
				// bytes; the fifth, the count byte, stays zero.
				bw.Write(EndianHelper.Change(System.Convert.ToInt16(1)));

				//閉じる
				bw.Close();
			} else {
				MemoryStream ms = new MemoryStream(1019);
				// Gets the number of entries written into ms for this table, or 0 when the unit
				// has no DataParam.
				int nDataCount = CreateQueryEditData(command, ms);
				if(nDataCount > 0) {
					int nDataLength = Convert.ToInt32(ms.Length);
					//送信データ作成
					ary = new byte[5 + nDataLength];

					//BinaryWriterを作成
					bw = new BinaryWriter(new MemoryStream(ary));

					//バイト列の書き込み
					bw.Write(System.Text.Encoding.ASCII.GetBytes("U"));
					bw.Write(Convert.ToByte(command));
					// Example: 3 entries taking 24 bytes give a 29-byte ary, a length field of 25
					// and a count byte of 3.
					bw.Write(EndianHelper.Change(System.Convert.ToInt16(1 + nDataLength)));
					bw.Write(Convert.ToByte(nDataCount));
					bw.Write(ms.ToArray());

					//閉じる
					bw.Close();
				} else {
					// Nothing of this table is to be queried: nothing is sent, so go on with the
					// next queued query.
					QueryEditParam();
				}
			}

			// When ary is null (a table query with no entries), nothing is sent and no wait is
			// armed; the RECEIVE wait is also skipped while the disconnect fallback timer runs.
			if(ary != null) {
				//QueryUnit応答用のタイマをスタート
				if(!m_thTimeoutDisconnect.IsEnabled(1)) {
					m_thTimeout.Start(TIMEOUT.RECEIVE, g_nWaitReceive);
				}

				if (Client != null && Client.Connected) {
					Client.BeginSend(ary, null);
				}
			}
		}

		//自分の生存報告をコアに送信する。
		private void SendPCConnection() {
			// Sends the value 1; ReleasePCConnection sends 0 under a different command.
			byte[] data = new byte[1] { 1 };
			ProcessSend(DataEditCommand.UpdatePCConnection, data);
		}

		//自分の接続の解除をコアに送信する。
		public void ReleasePCConnection() {
			DataEditCommand command = DataEditCommand.ReleaseApplication;
			byte[] data = new byte[1] { 0 };
			ProcessSend(command, data);
		}

		/// <summary>
		/// PC接続状態確認クエリ送信
		/// </summary>
		private void QueryPCConnection() {
			// WaitMode must be set before sending so that the reply handler's guard accepts the
			// reply.
			WaitMode = WAITMODE.QueryPCConnection;
			ProcessQuery(DataEditCommand.QueryPCConnection);
		}

		private void QueryEditStatus() {
			WaitMode = WAITMODE.QueryEditStatus;
			ProcessQuery(DataEditCommand.QueryEditStatus);
		}

		private void QueryPresetNo() {
			WaitMode = WAITMODE.QueryPresetNo;
			ProcessQuery(DataEditCommand.QueryPresetNo);
		}

		private void QueryVersionNo() {
			WaitMode = WAITMODE.QueryVersionNo;
			ProcessQuery(DataEditCommand.QueryVersionNo);
		}

		private void QuerySlotStatus() {
			WaitMode = WAITMODE.QuerySlotStatus;
			ProcessQuery(DataEditCommand.QuerySlotStatus);
		}

		/// <summary>
		///  コアのパラメータ確認クエリ送信
		/// </summary>
		private void QueryEditParam() {
			WaitMode = WAITMODE.QueryEditParam;

			//クエリコマンド送信前のデータ送受信前ならば、パラメータチェックに移給する。
			if(m_queMustQuery.Count > 0 && m_thTimeout != null && !m_thTimeout.IsEnabled(TIMEOUT.RECEIVE)) {
				// Dequeues only while no RECEIVE wait is running; if one is running, the
				// completion branch runs even with commands still queued.
				DataEditCommand command = m_queMustQuery.Dequeue();
				ProcessQuery(command);
			} else {
				// Completion fires once the queue is empty; a command whose CreateQueryEditData
				// yields zero entries is skipped and the next queued query runs instead.
				if (NotifyCompleteEvent != null) {
					NotifyCompleteEvent(this, new NotifyDataConnectEventArgs(this));
				}
			}
		}

		private void OnUpdatePCConnection(ParseDataEditMessage pm) {
			if (m_thTimeout != null) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
			}

			// Restarting the timer here makes each keep-alive reply schedule the next update after
			// g_nIntervalLiveCheck.
			m_thTimeout.Start(TIMEOUT.SENDPCCONNECTION, g_nIntervalLiveCheck);
			
			if(m_bMustQuery) {
				m_bMustQuery = false;
				QueryPCConnection();
			}
		}

		private void OnQueryPCConnection(ParseDataEditMessage pm) {
			if (m_thTimeout != null) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
			}

			//Idle状態で、PC接続カウンターのみ、クエリコマンドを受け取った場合、処理を終了させる。
			//ソフト起動時はWaitModeはIdleだが、Disconnect杯2秒遅延が発生すめ場合があり、
			//Disconnect前の古いQueryPCConnection応答が、Connect直後に届いてしまい、
			//OnQueryPCConnectが処理されることになってしまった。
			//それ回避のためのガード処理。
			if (WaitMode != WAITMODE.QueryPCConnection) return;

			// A reply of the wrong size disconnects normally and then throws; the exception
			// reaches the base OnReceive, which logs it and releases resources. The other
			// handlers' size checks work the same way.
			if(pm.Data[0].Length != 1) {
				Disconnect(true);
				throw new Exception("QueryPCConnection:pm.Data.Length != 1");
			}

			//PC接続カウンターを書き換える
			DataStatic dp = DataStatic.GetDB(UnitID);
			if (dp != null) {
				// Any nonzero byte counts as connected.
				dp.SetPCConnection((pm.Data[0][0] == 0) ? false : true);
			}

			//次のクエリを実行
			QueryEditStatus();
		}
		
		private void OnQueryEditStatus(ParseDataEditMessage pm) {
			if (m_thTimeout != null) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
			}

			//Idle状態で、処理中確認カウンターのみ、クエリコマンドを受け取った場合、処理を終了させる。
			//ソフト起動時はWaitModeはIdleだが、Disconnect杯2秒遅延が発生すめ場合があり、
			//Disconnect前の古いQueryPCConnection応答が、Connect直後に届いてしまい、
			//OnQueryPCConnectが処理されることになってしまった。
			//それ回避のためのガード処理。
			if (WaitMode != WAITMODE.QueryEditStatus) return;

			if(pm.Data[0].Length != 1) {
				Disconnect(true);
				throw new Exception("QueryEditStatus:pm.Data.Length != 1");
			}

			// Any nonzero byte means the unit reports editing in progress.
			IsRemoteEditing = (pm.Data[0][0] == 0) ? false : true;

			//次のクエリを実行
			QueryPresetNo();
		}

		private void OnQueryPresetNo(ParseDataEditMessage pm) {
			if (m_thTimeout != null) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
			}

			//Idle状態で、プリセット番号確認カウンターのみ、クエリコマンドを受け取った場合、処理を終了させる。
			//ソフト起動時はWaitModeはIdleだが、Disconnect杯2秒遅延が発生すめ場合があり、
			//Disconnect前の古いQueryPCConnection応答が、Connect直後に届いてしまい、
			//OnQueryPCConnectが処理されることになってしまった。
			//それ回避のためのガード処理。
			if (WaitMode != WAITMODE.QueryPresetNo) return;

			if(pm.Data[0].Length != 1) {
				Disconnect(true);
				throw new Exception("QueryPresetNo:pm.Data.Length != 1");
			}

			// This single byte becomes the memory number that OnQueryEditParam later passes to
			// VerifyEditData.
			CurrentMemoryNo = pm.Data[0][0];

			//DBのメモリ番号を上書き
			DataStatic ds = DataStatic.GetDB(UnitID);
			if (ds != null) {
				ds.SetRemotePresetNo(CurrentMemoryNo);
			}

			//次のクエリを実行
			QueryVersionNo();
		}

		private void OnQueryVersionNo(ParseDataEditMessage pm) {
			if (m_thTimeout != null) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
			}

			//Idle状態で、バージョン番号確認カウンターのみ、クエリコマンドを受け取った場合、処理を終了させる。
			//ソフト起動時はWaitModeはIdleだが、Disconnect杯2秒遅延が発生すめ場合があり、
			//Disconnect前の古いQueryPCConnection応答が、Connect直後に届いてしまい、
			//OnQueryPCConnectが処理されることになってしまった。
			//それ回避のためのガード処理。
			if (WaitMode != WAITMODE.QueryVersionNo) return;

			//DWord(uint)で、ネットワーク→アプリでエンディアンを変換するクロージャ
			Func<byte[], int, uint> convertToUnitEndian = delegate(byte[] data, int nStartIndex) {
				// Example: the bytes 00 00 01 02 at the offset are reversed to 02 01 00 00, and on
				// a little-endian host BitConverter then yields 258, so the word is read
				// big-endian.
				byte[] ary = new byte[4];
				Array.Copy(data, nStartIndex, ary, 0, ary.Length);
				Array.Reverse(ary);
				return BitConverter.ToUInt32(ary, 0);
			};

			if(pm.Data[0].Length != 12) {
				Disconnect(true);
				throw new Exception("QueryVersionNo:pm.Data.Length != 12");
			}

			// Offsets 0, 4 and 8 of the 12-byte reply give the three version words.
			for (int i = 0; i < m_aryVersionNo.Length; i++) {
				m_aryVersionNo[i] = convertToUnitEndian(pm.Data[0], i * 4);
			}
			// a unit's data keeps what it reported (the version check's reconnect is for no unit)
			if (DataConfig.GetDB(UnitID) != null) {
				DataDynamic.GetDB(UnitID).SetProcessorVersion(m_aryVersionNo);
			}

			//次のクエリを実行
			QuerySlotStatus();
		}

		private void OnQuerySlotStatus(ParseDataEditMessage pm) {
			if (m_thTimeout != null) {
				m_thTimeout.Stop(TIMEOUT.RECEIVE);
			}

			//Idle状態で、スロット情報確認カウンターのみ、クエリコマンドを受け取った場合、処理を終了させる。
			//ソフト起動時はWaitModeはIdleだが、Disconnect杯2秒遅延が発生すめ場合があり、
			//Disconnect前の古いQueryPCConnection応答が、Connect直後に届いてしまい、
			//OnQueryPCConnectが処理されることになってしまった。
			//それ回避のためのガード処理。
			if (WaitMode != WAITMODE.QuerySlotStatus) return;

			if(pm.Data[0].Length != 8) {
				Disconnect(true);
				throw new Exception("OnQuerySlotStatus:pm.Data.Length != 9");
			}

			int nBytePos = 0;
			// Bytes are assigned to slots in SlotEnumeration order, starting at byte 0, and each
			// byte is cast directly to LANVEMEXCard.
			foreach (PhysicalNo pn in DataConst.SlotEnumeration()) {
				m_dicSlotStatus[pn] = (LANVEMEXCard)((int)pm.Data[0][nBytePos]);
				nBytePos++;
			}
			if (DataConfig.GetDB(UnitID) != null) {
				DataDynamic.GetDB(UnitID).SetSlotStatus(m_dicSlotStatus);
			}

			//次のクエリを実行
			QueryEditParam();
		}

		private void OnQueryEditParam(DataEditCommand command, List<byte[]> lstData) {
			// IsParamDifferent is only ever set to true, so one mismatching table keeps it true
			// for the life of this instance.
			if (m_dicDBParamTableNameForQuery.ContainsKey(command)) {
				DataParam param = DataParam.GetDB(UnitID);
				if(param != null && !param.VerifyEditData(
					lstData, m_dicDBParamTableNameForQuery[command], CurrentMemoryNo)) {
					IsParamDifferent = true;	//コアと、このPCでのパラメータが異なる場合
				}
			}
		}

		protected override void NotifyOnConnect(bool bSuccess) {
			if (bSuccess) {
				// The update sent on a successful connect gets its reply in OnUpdatePCConnection,
				// which starts the query chain.
				SendPCConnection();
			} else {
				if (NotifyCloseEvent != null) {
					NotifyCloseEvent(this, new NotifyDataConnectEventArgs(this));
				}
			}
		}

		protected override void NotifyOnDisconnect() {
			if(NotifyDisconnectEvent != null) {
				NotifyDisconnectEvent(this, new NotifyDataConnectEventArgs(this));
			}
		}

		protected override void NotifyOnClose() {
			// A close that follows Disconnect is reported only through the disconnect event.
			if(!m_bDisconnect) {
				if (NotifyCloseEvent != null) {
					NotifyCloseEvent(this, new NotifyDataConnectEventArgs(this));
				}
			}
		}

		protected override void NotifyOnReceive(FIFOQueue fq) {
			ParseDataEditMessage pm = m_pdem;
			if (pm == null) {
				pm = new ParseDataEditMessage();
			}

			//受信データの解析を行う。
			if (pm.Parsing(fq)) {
				m_pdem = null;
				// A complete reply ends the RECEIVE wait before dispatch, which lets
				// QueryEditParam send the next table query.
				m_thTimeout.Stop(TIMEOUT.RECEIVE);

				// Replies that are not table replies go to the handler table, and commands without
				// a registered handler are ignored.
				if(!m_dicDBParamTableNameForQuery.ContainsKey(pm.Command)) {
					if (m_dicActions.ContainsKey(pm.Command)) {
						m_dicActions[pm.Command](pm);
					}
				} else {
					// A table reply with no entries skips verification but still moves the queue
					// on.
					if(pm.DataNum > 0) {
						OnQueryEditParam(pm.Command, pm.Data);
					}
					QueryEditParam();
				}
			} else {
				m_pdem = pm;
			}
		}

		public uint GetVertionNo(
			int nVerType) {

			// nVerType indexes the three version words, 0 to 2.
			return m_aryVersionNo[nVerType];
		}

		public LANVEMEXCard GetSlotStatus(PhysicalNo nPhysicalNo) {
			return m_dicSlotStatus[nPhysicalNo];
		}

		private int CreateQueryEditData(DataEditCommand command, MemoryStream ms) {
			int nDataCount = 0;
			if(m_dicDBParamTableNameForQuery.ContainsKey(command)) {
				DataParam param = DataParam.GetDB(UnitID);
				if (param != null) {
					// Entry building and counting are left to DataParam for the mapped table.
					nDataCount = param.CreateQueryEditData(ms, m_dicDBParamTableNameForQuery[command]);
				}
			}
			return nDataCount;
		}
	}
}
