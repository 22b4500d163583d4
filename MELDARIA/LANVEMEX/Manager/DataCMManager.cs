/*
 * A base TCP client that connects to one console, collects the received bytes, and hands them to a
 * subclass through four abstract notification hooks. BeginConnect builds a new TCPAsyncClient and
 * a new receive queue. The client then calls back OnConnect, which starts receiving, and OnClose,
 * which picks the disconnect or close hook from the m_bDisconnect flag set by Disconnect.
 * Disconnect either asks the client to shut down and arms a one-second timer that force-closes it,
 * or, with no live connection, posts the matching hook to the GUI dispatcher captured at
 * construction. DeleteResource tears down both timers and the client after a close or failure.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager 
{
    public abstract class DataCMManager
    {
        #region Private Definitions

        protected const int g_nPacketLength = 1024;
        /// <summary>
        /// Used both as the receive size requested from the client and as the capacity of each new
        /// receive queue.
        /// </summary>
        protected const int g_nReceiveBufferLength = 8192;

        #endregion

        /// <summary>
        /// BeginConnect creates it and DeleteResource sets it to null; Connected and Client read it
        /// directly.
        /// </summary>
        private TCPAsyncClient m_ctrl = null;
        /// <summary>
        /// A fresh queue is created for each connection this instance makes.
        /// </summary>
        private FIFOQueue m_rcvQueue;

        /// <summary>
        /// Set from configuration in the constructor, but a subclass or the TargetIPAddress setter
        /// may replace it before BeginConnect reads it.
        /// </summary>
        protected IPAddress m_ipaTarget;

        /// <summary>
        /// True only when the last Disconnect call asked for a normal disconnect. BeginConnect
        /// clears it, and OnClose uses it to choose NotifyOnDisconnect over NotifyOnClose.
        /// </summary>
        protected bool m_bDisconnect;

        /// <summary>
        /// 檢查連線結果
        /// </summary>
        /// <param name="bSuccess">連結結果</param>
        protected abstract void NotifyOnConnect(Boolean bSuccess);
        /// <summary>
        /// 通知已正常關閉連結
        /// </summary>
        protected abstract void NotifyOnDisconnect();
        /// <summary>
        /// 通知已關閉連結
        /// </summary>
        protected abstract void NotifyOnClose();
        /// <summary>
        /// 通知收到訊息
        /// </summary>
        /// <param name="fq">資訊內容</param>
        protected abstract void NotifyOnReceive(FIFOQueue fq);

        /// <summary>
        /// Subclasses register their own keyed timers here. DeleteResource closes it and sets it to
        /// null, and nothing in this class creates it again.
        /// </summary>
        protected TimerHelper m_thTimeout = new TimerHelper();
        /// <summary>
        /// Drives timer key 1, the fallback that force-closes the client one second after
        /// Disconnect. BeginConnect recreates it if DeleteResource has removed it.
        /// </summary>
        protected TimerHelper m_thTimeoutDisconnect = new TimerHelper();

        /// <summary>
        /// Base Control
        /// </summary>
        /// <param name="nConsoleID">Console ID Type</param>
        /// <param name="nPortNo">Target console's port number </param>
        public DataCMManager(ConsoleIDType nConsoleID, int nPortNo)
        {
            try
            {
                this.UnitID = UnitIDType.NONE;
                this.ConsoleID = nConsoleID;
                this.PortNo = nPortNo;
                m_ipaTarget = DataStatic.GetConsoleIPAddress(nConsoleID);
                this.ReceiveBufferSize = g_nReceiveBufferLength;
                // Dispatcher.CurrentDispatcher belongs to the constructing thread, so Disconnect
                // posts its notifications to that thread; the object must be built on the GUI
                // thread for them to reach the UI.
                this.DispatcherForGUI = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        
        /// <summary>
        /// Each member is closed and set to null, so calling this again does nothing; after it runs
        /// only the next BeginConnect restores the disconnect timer.
        /// </summary>
        protected virtual void DeleteResource()
        {
            try
            {
                if (m_thTimeoutDisconnect != null)
                {
                    m_thTimeoutDisconnect.Close();
                    m_thTimeoutDisconnect = null;
                }

                if (m_thTimeout != null)
                {
                    m_thTimeout.Close();
                    m_thTimeout = null;
                }

                if (m_ctrl != null)
                {
                    m_ctrl.Close();
                    m_ctrl = null;
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region  Public & Protected Properties

        /// <summary>
        /// 設備編號 (由設定檔取得)
        /// </summary>
        protected UnitIDType UnitID { get; set; }

        /// <summary>
        /// 主機編號 (由設定檔取得)
        /// </summary>
        public ConsoleIDType ConsoleID { get; private set; }

        /// <summary>
        /// 連線狀態
        /// </summary>
        public Boolean Connected
        {
            get { return m_ctrl.Connected; }
        }

        /// <summary>
        /// 設備 IPAddress (由設定檔取得)
        /// </summary>
        public IPAddress TargetIPAddress
        {
            get { return m_ipaTarget; }
            set { m_ipaTarget = value; }
        }

        /// <summary>
        /// 連線 Port (由設定檔取得)
        /// </summary>
        public int PortNo { get; private set; }

        /// <summary>
        /// 緩衝區大小 (可由設定檔取得)
        /// </summary>
        public int ReceiveBufferSize { get; private set; }

        /// <summary>
        /// 正常斷線
        /// </summary>
        public Boolean Disconnected
        {
            get { return m_bDisconnect; }
        }

        

        protected TCPAsyncClient Client
        {
            get { return m_ctrl; }
        }

        protected Dispatcher DispatcherForGUI { get; private set; }

        #endregion

        #region Thread Methods

        /// <summary>
        /// Runs when the one-second fallback armed by Disconnect expires. It stops that timer so it
        /// fires only once, then closes the client outright.
        /// </summary>
        protected virtual void OnDisconnectTimeout(object sender, EventArgs e)
        {
            try
            {
                m_thTimeoutDisconnect.Stop(1);
                m_ctrl.Close();
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Edit for 有改過
        /// <summary>
        /// Does nothing when no target address is set. Otherwise it clears the console's version
        /// row and resets the normal-disconnect flag. It then makes a fresh 8192-byte receive
        /// queue, so no bytes from an earlier connection remain, and starts an asynchronous connect
        /// whose result arrives in OnConnect; OnClose is registered for when that connection later
        /// ends.
        /// </summary>
        public virtual void BeginConnect()
        {
            if (TargetIPAddress != null)
            {
                Clear2012CVersion(this.ConsoleID);
                m_bDisconnect = false;
                m_rcvQueue = new FIFOQueue(g_nReceiveBufferLength);
                if (m_thTimeoutDisconnect == null)
                    m_thTimeoutDisconnect = new TimerHelper();
                m_ctrl = new TCPAsyncClient(OnClose);
				m_ctrl.BeginConnect(new IPEndPoint(m_ipaTarget, PortNo), OnConnect);
            }
        }

        /// <summary>
        /// The flag is stored first so that OnClose, which may run once the client shuts down,
        /// reports the right kind of end. With a live connection, the shutdown finishes later
        /// through OnClose or the one-second fallback. Otherwise no close callback will come, so
        /// the chosen hook is posted straight to the GUI dispatcher.
        /// </summary>
        public virtual void Disconnect(Boolean bNormalDisconnect)
        {
            m_bDisconnect = bNormalDisconnect;

            if (m_ctrl != null && m_ctrl.Connected)
            {
                m_ctrl.Disconnect();

                // 等接收端的EVENT 執行完成
                if (!m_thTimeoutDisconnect.IsEnabled(1))
                {
                    m_thTimeoutDisconnect.RegisterTimer(1, OnDisconnectTimeout);
                    m_thTimeoutDisconnect.Start(1, 1 * 1000);
                }
            }
            else
            {
                if (bNormalDisconnect)
                {
                    DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal,
                        new Action(NotifyOnDisconnect));
                }
                else
                {
                    DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal,
                        new Action(NotifyOnClose));
                }
            }
        }
        #endregion

        #region Community Methods

        /// <summary>
        /// Callback from the asynchronous connect. On success it starts receiving before telling
        /// the subclass. If the connect failed or any step throws, bSuccess ends false and the
        /// finally block releases the timers and the client.
        /// </summary>
        private void OnConnect(TCPAsyncClient client, Boolean bSuccess)
        {
            try
            {
                if (bSuccess)
                {
                    m_ctrl.BeginReceive(ReceiveBufferSize, OnReceive);
                }

                NotifyOnConnect(bSuccess);
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                bSuccess = false;
            }
            finally
            {
                if (!bSuccess)
                    DeleteResource();
            }
        }

        /// <summary>
        /// Callback from TCPAsyncClient when the connection ends. The fallback timer is stopped
        /// first so OnDisconnectTimeout cannot close the client again. Resources are released in
        /// finally even if the subclass hook throws.
        /// </summary>
        private void OnClose(TCPAsyncClient client)
        {
            try
            {
                // 停止計時器
                if (m_thTimeoutDisconnect != null)
                {
                    m_thTimeoutDisconnect.Stop(1);
                }

                if (m_bDisconnect)
                {
                    NotifyOnDisconnect();
                }
                else
                {
                    NotifyOnClose();
                }
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                DeleteResource();
            }
        }

        /// <summary>
        /// Each chunk is appended to the same queue, so the bytes of a message split across chunks
        /// stay together until the subclass consumes them. The subclass gets the whole queue, not
        /// just the new chunk.
        /// </summary>
        private void OnReceive(TCPAsyncClient client, byte[] aryReceiveData)
        {
            try
            {
                // 累積接收到PACKET大小
                m_rcvQueue.Write(aryReceiveData);

                NotifyOnReceive(m_rcvQueue);
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                DeleteResource();
            }
        }

        /// <summary>
        /// Resets the console's row in the version table, matched on CONSOLEUNITID, to ENABLED,
        /// MAINAPPVER and SUBAPPVER of 0 before each connect attempt.
        /// </summary>
        private void Clear2012CVersion(ConsoleIDType nConsoleID)
        {
            Dictionary<String, object> dicIdBindValue = new Dictionary<String, object>();
            dicIdBindValue["CONSOLEUNITID"] = nConsoleID;

            Dictionary<String, object> dicBindValue = new Dictionary<String, object>();
            dicBindValue["ENABLED"] = 0;
            dicBindValue["MAINAPPVER"] = 0;
            dicBindValue["SUBAPPVER"] = 0;

            DataDynamic.GetDB(UnitID).SetInt32Values(DataDynamic.TableName.DBConsoleVersion.ToString(),
                dicBindValue, dicIdBindValue);
        }

        /// <summary>
        /// Counterpart of Clear2012CVersion: it marks the console's version row enabled and writes
        /// the fixed version values below. The subclass calls it after a successful connect.
        /// </summary>
        protected void Init2012CVersion(ConsoleIDType nConsoleID)
        {
            Dictionary<String, object> dicIdBindValue = new Dictionary<String, object>();
            dicIdBindValue["CONSOLEUNITID"] = nConsoleID;

            Dictionary<String, object> dicBindValue = new Dictionary<String, object>();
            dicBindValue["ENABLED"] = 1;
            dicBindValue["MAINAPPVER"] = 0x02000000;
            dicBindValue["SUBAPPVER"] = 0x02000000;

            DataDynamic.GetDB(UnitID).SetInt32Values(DataDynamic.TableName.DBConsoleVersion.ToString(),
                dicBindValue, dicIdBindValue);
        }

        #endregion
    }
}
