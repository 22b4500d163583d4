/*
 * Wraps one TCP client connection to a target address and port, collecting received bytes in a
 * FIFO queue and passing them to a subclass through abstract notification hooks. BeginConnect
 * creates the client with OnClose as its close callback and OnConnect as its connect callback. A
 * successful connect starts receiving into OnReceive, which appends each chunk to the shared queue
 * and calls NotifyOnReceive. Disconnect either asks the client to disconnect and arms a fallback
 * timer that closes it, or, when not connected, tears everything down at once and posts
 * NotifyOnDisconnect to the GUI dispatcher.
 */
using System;
using System.Windows.Threading;
using System.Net;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
	//送受信管理基本クラス
	public abstract class DataCommManager {
		//送信単位上限
		protected const int	g_nPacketLength = 1024;
		//受信バッファ上限
		protected const int g_nReceiveBufferLength = 8192;
		//共通ヘッダ長
		protected const int g_nHeaderLength = 5;

		//データ受信FIFOキュー
		FIFOQueue			m_rcvQueue = new FIFOQueue(g_nReceiveBufferLength);

		/// <summary>
		/// Null until BeginConnect and again after DeleteResource or OnDisconnectTimeout, and
		/// Connected reports false in those states.
		/// </summary>
		TCPAsyncClient		m_ctrl;
		
		protected TimerHelper	m_thTimeout = new TimerHelper();
		/// <summary>
		/// Timer id 1 guards a graceful Disconnect; if it fires first, OnDisconnectTimeout closes
		/// the client.
		/// </summary>
		protected TimerHelper	m_thTimeoutDisconnect = new TimerHelper();
		protected IPAddress				m_ipaTarget;
		
		/// <summary>
		/// Set by Disconnect and never cleared here; OnClose reads it to choose between the
		/// disconnect and close notices.
		/// </summary>
		protected bool		m_bDisconnect;

		/// <summary>
		/// 接続通知送出
		/// </summary>
		protected abstract void NotifyOnConnect(
			bool				bSuccess);

		/// <summary>
		/// 切断通知送出
		/// </summary>
		protected abstract void NotifyOnDisconnect();

		/// <summary>
		/// クローズ通知送出
		/// </summary>
		protected abstract void NotifyOnClose();

		/// <summary>
		/// 受信通知送出
		/// </summary>
		protected abstract void NotifyOnReceive(
			FIFOQueue			fq);

		public DataCommManager(
			UnitIDType			nUnitID,
			int					nPortNo) {
			
			try {
				UnitID = nUnitID;
				PortNo = nPortNo;
				m_ipaTarget = DataStatic.GetProcessorIPAddress(UnitID);

				ReceiveBufferSize = g_nReceiveBufferLength;
				// Captures the dispatcher of the constructing thread, so the notices that
				// Disconnect posts run there.
				DispatcherForGUI = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		/// <summary>
		/// ユニットIDを持たない接続先 (ファーム更新) 用
		/// </summary>
		public DataCommManager(
			IPAddress			ipaTarget,
			int					nPortNo) {

			PortNo = nPortNo;
			m_ipaTarget = ipaTarget;
			ReceiveBufferSize = g_nReceiveBufferLength;
			DispatcherForGUI = System.Windows.Threading.Dispatcher.CurrentDispatcher;
		}

		/// <summary>
		/// Each field is nulled after closing, so a second call skips it, and code that uses the
		/// timers afterwards must check for null.
		/// </summary>
		protected virtual void DeleteResource() {
			try {
				m_rcvQueue.Clear();

				if(m_thTimeoutDisconnect != null) {
					m_thTimeoutDisconnect.Close();
					m_thTimeoutDisconnect = null;
				}
				if(m_thTimeout != null) {
					m_thTimeout.Close();
					m_thTimeout = null;
				}
				if(m_ctrl != null) {
					m_ctrl.Close();
					m_ctrl = null;
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		public UnitIDType UnitID {
			get;
			protected set;
		}

		public bool Connected {
			get {
				if (m_ctrl == null) return false;
				return m_ctrl.Connected;
			}
		}

		public IPAddress TargetIPAddress {
			get { return m_ipaTarget; }
			set { m_ipaTarget = value; }
		}

		public int PortNo {
			get;
			private set;
		}

		public int ReceiveBufferSize {
			get;
			private set;
		}

		public bool Disconnected {
			get { return m_bDisconnect; }
		}

		protected TCPAsyncClient Client {
			get { return m_ctrl; }
		}

		protected Dispatcher DispatcherForGUI {
			get;
			private set;
		}

		protected virtual void OnDisconnectTimeout(
			object				sender,
			EventArgs			e) {

			try {
				m_thTimeoutDisconnect.Stop(1);

				if (m_ctrl != null) {
					m_ctrl.Close();
					m_ctrl = null;
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		public virtual void BeginConnect() {
			// Nothing happens when no target address is set.
			if(TargetIPAddress != null) {
				m_ctrl = new TCPAsyncClient(OnClose);
				m_ctrl.BeginConnect(new IPEndPoint(TargetIPAddress, PortNo), OnConnect);
			}
		}

		public virtual void Disconnect(
			bool				bNormalDisconnect) {
			
			m_bDisconnect = true;

			if (m_ctrl != null && m_ctrl.Connected) {
				m_ctrl.Disconnect();

				// Only one fallback timer is armed, even if Disconnect is called again while the
				// close is pending.
				if (!m_thTimeoutDisconnect.IsEnabled(1)) {
					m_thTimeoutDisconnect.RegisterTimer(1, OnDisconnectTimeout);
					m_thTimeoutDisconnect.Start(1, 6000);
				}
			} else {
				DeleteResource();

				// BeginInvoke queues the notice, so subscribers get it after Disconnect returns.
				DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(NotifyOnDisconnect));
			}
		}

		private void OnConnect(
			TCPAsyncClient client, bool bSuccess) {
			try {
				// Receiving starts only if the client still exists and reports connected, even
				// when bSuccess is true.
				if (bSuccess && m_ctrl != null && m_ctrl.Connected) {
					m_ctrl.BeginReceive(ReceiveBufferSize, OnReceive);
				}

				NotifyOnConnect(bSuccess);
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
				// Clearing bSuccess makes the finally block release resources when NotifyOnConnect
				// throws, just as it does on a failed connect.
				bSuccess = false;
			} finally {
				if (!bSuccess) {
					DeleteResource();
				}
			}
		}

		private void OnClose(TCPAsyncClient client) {
			try {
				if(m_thTimeoutDisconnect != null) {
					m_thTimeoutDisconnect.Stop(1);
				}

				DeleteResource();
				
				// Resources are released first; a close requested through Disconnect is reported
				// as a disconnect and any other close as a close.
				if (m_bDisconnect) {
					NotifyOnDisconnect();
				} else {
					NotifyOnClose();
				}
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void OnReceive(
			TCPAsyncClient client, byte[] aryReceiveData) {
			try {
				m_rcvQueue.Write(aryReceiveData);

				NotifyOnReceive(m_rcvQueue);
			} catch (Exception ex) {
				// This also catches the exceptions that subclass handlers throw on malformed
				// replies, and it tears the connection down.
				LoggingHelper.ErrorLog(ex);

				DeleteResource();
			}
		}

		protected void NotifyOnReceiveAsync(FIFOQueue fq) {
			try {
				// Unlike OnReceive, an exception here is only logged, and resources are kept.
				NotifyOnReceive(fq);
			} catch (Exception ex) {
				LoggingHelper.ErrorLog(ex);

			}
		}
	}
}
