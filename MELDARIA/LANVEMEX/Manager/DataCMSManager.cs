/*
 * Keeps a status connection to one console open and turns the status words it sends into database
 * updates. Two timers keyed by TIMERKEY guard it. CONNECT gives up if no connection is made within
 * three seconds of construction, and LIVECHECK closes the link if no complete message is parsed
 * within thirty seconds. NotifyOnReceive parses the shared receive queue with a parser kept
 * between calls, applies each status word through OnStatusNotify, and answers every parsed message
 * with a four-byte reply. Connect, normal disconnect and close are reported through three events
 * that carry this manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Net;
using System.IO;
using System.Text;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// 通知TCPClient連線狀態的事件。
    /// </summary>
    public class NotifyCMSEventArgs : EventArgs
    {
        /// <summary>
        /// 通知TCPClient連線狀態的事件
        /// </summary>
        /// <param name="state">TCPClient</param>
        public NotifyCMSEventArgs(DataCMSManager state)
        {
            DataCMStatusState = state;
        }

        /// <summary>
        /// TCPClient
        /// </summary>
        public DataCMSManager DataCMStatusState { get; private set; }
    }

    public class DataCMSManager : DataCMManager
    {
        #region Private Definitions

        private const int g_nHeaderLength = 4;
        /// <summary>
        /// Live-check period, started by NotifyOnConnect and started again for every parsed
        /// message.
        /// </summary>
        private const int g_nIntervalLiveCheck = 30 * 1000; // 30 seconds

        /// <summary>
        /// Keys for the timers held in the base class's m_thTimeout.
        /// </summary>
        private enum TIMERKEY
        {
            CONNECT = 1,
            LIVECHECK = 2
        }

        #endregion

        /// <summary>
        /// Holds a parser whose message was incomplete, so the next received chunk continues it; it
        /// is null when no message is half parsed.
        /// </summary>
        ParseDataCMMessage m_pdcmm = null;

        /// <summary>
        /// Maps a status command byte to the table its data is written to; OnStatusNotify ignores
        /// commands that are not listed.
        /// </summary>
        static readonly Dictionary<DataCMSCommand, DataDynamic.TableName> m_dicTableName =
            new Dictionary<DataCMSCommand, DataDynamic.TableName>();

        /// <summary>
        /// DataCMSManager
        /// </summary>
        /// <param name="nConsoleID">D2K主機編號</param>
        /// <param name="ipaTarget">D2K主機的 IPAddress</param>
        public DataCMSManager(ConsoleIDType nConsoleID, IPAddress ipaTarget)
            : base(nConsoleID, DataConst.M_TCPPORT_CONSOLE_STATUS)
        {
            try
            {
                m_ipaTarget = ipaTarget;
                m_pdcmm = null;
                m_thTimeout.RegisterTimer(TIMERKEY.CONNECT, OnConnectTimeout);
                m_thTimeout.RegisterTimer(TIMERKEY.LIVECHECK, OnLiveCheck);
                // The connect timeout starts at construction, not at BeginConnect, so the three
                // seconds include any delay before BeginConnect is called.
                m_thTimeout.Start(TIMERKEY.CONNECT, 3000); // Waiting connect to server which timeout period is 3 second.
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        static DataCMSManager()
        {
            m_dicTableName[DataCMSCommand.NotifyVersion] = DataDynamic.TableName.DBConsoleVersion;
            m_dicTableName[DataCMSCommand.NotifyFaderPos] = DataDynamic.TableName.DBStatusConsoleFader;
            m_dicTableName[DataCMSCommand.NotifyChannelOn] = DataDynamic.TableName.DBStatusConsoleChOn;
            m_dicTableName[DataCMSCommand.NotifyMonitor] = DataDynamic.TableName.DBStatusConsoleMonitor;
            m_dicTableName[DataCMSCommand.NotifyFuncKey] = DataDynamic.TableName.DBStatusConsoleFuncKey;
            m_dicTableName[DataCMSCommand.NotifyLock] = DataDynamic.TableName.DBStatusConsoleLock;
            m_dicTableName[DataCMSCommand.NotifyFaderPage] = DataDynamic.TableName.DBStatusConsoleFaderLayer;
            // NotifyH8Version shares the version table with NotifyVersion.
            m_dicTableName[DataCMSCommand.NotifyH8Version] = DataDynamic.TableName.DBConsoleVersion;
        }

        /// <summary>
        /// Adds logging around the base teardown, so exceptions from it do not reach the caller.
        /// </summary>
        protected override void DeleteResource()
        {
            try
            {
                base.DeleteResource();
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        #region Events

        /// <summary>
        /// 連線成功
        /// </summary>
        public event EventHandler<NotifyCMSEventArgs> NotifyConnectEvent;

        /// <summary>
        /// 正常關閉通訊端
        /// </summary>
        public event EventHandler<NotifyCMSEventArgs> NotifyDisconnectEvent;

        /// <summary>
        /// 連線失敗
        /// </summary>
        public event EventHandler<NotifyCMSEventArgs> NotifyCloseEvent;

        #endregion

        /// <summary>
        /// Fires when no connection was made within three seconds. The timer's Tag is passed as the
        /// key to Stop so it fires only once, and the attempt then ends as an abnormal close.
        /// </summary>
        void OnConnectTimeout(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer window = sender as DispatcherTimer;
                if (window != null)
                {
                    m_thTimeout.Stop(window.Tag);
                    Disconnect(false);
                }
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Fires when no message has been parsed within the live-check period. Unlike the connect
        /// timeout, it calls Disconnect(false) even if the sender is not a DispatcherTimer.
        /// </summary>
        void OnLiveCheck(Object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer window = sender as DispatcherTimer;
                if (window != null)
                {
                    m_thTimeout.Stop(window.Tag);
                }

                Disconnect(false);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 通知檢查連結結果
        /// </summary>
        /// <param name="bSuccess">是否成功連結</param>
        protected override void NotifyOnConnect(Boolean bSuccess)
        {
            // Success swaps the three-second connect timer for the thirty-second live check,
            // raises NotifyConnectEvent, and then marks the console's version row enabled. A
            // failed connect is reported through NotifyCloseEvent, and the base OnConnect then
            // releases resources.
            if (bSuccess)
            {
                m_thTimeout.Stop(TIMERKEY.CONNECT);
                m_thTimeout.Start(TIMERKEY.LIVECHECK, g_nIntervalLiveCheck);
                if (NotifyConnectEvent != null)
                    NotifyConnectEvent(this, new NotifyCMSEventArgs(this));

                Init2012CVersion(ConsoleID);
            }
            else
            {
                // The action for activing event handler.
                if (NotifyCloseEvent != null)
                    NotifyCloseEvent(this, new NotifyCMSEventArgs(this));
            }
        }

        /// <summary>
        /// 通知已經與Server斷開連線
        /// </summary>
        protected override void NotifyOnDisconnect()
        {
            try
            {
                // m_thTimeout is null after DeleteResource, so once resources are released a later
                // call does nothing. Otherwise this console's status data is reset, both timers
                // stop and NotifyDisconnectEvent is raised.
                if (m_thTimeout != null)
                {
                    DataDynamic.GetDB(UnitID).ResetStatusData(ConsoleID);
                    m_thTimeout.Stop(TIMERKEY.CONNECT);
                    m_thTimeout.Stop(TIMERKEY.LIVECHECK);

                    // The action for activing event handler.
                    if (NotifyDisconnectEvent != null)
                        NotifyDisconnectEvent(this, new NotifyCMSEventArgs(this));
                }
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                DeleteResource();
            }
        }

        /// <summary>
        /// 通知已經與Server斷開連結
        /// </summary>
        protected override void NotifyOnClose()
        {
            try
            {
                // Same steps as NotifyOnDisconnect but raises NotifyCloseEvent; it serves abnormal
                // ends and failed connects.
                if (m_thTimeout != null)
                {
                    DataDynamic.GetDB(UnitID).ResetStatusData(ConsoleID);
                    m_thTimeout.Stop(TIMERKEY.CONNECT);
                    m_thTimeout.Stop(TIMERKEY.LIVECHECK);

                    // The action for activing event handler.
                    if (NotifyCloseEvent != null)
                        NotifyCloseEvent(this, new NotifyCMSEventArgs(this));
                }
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                DeleteResource();
            }
        }

        /// <summary>
        /// Parses at most one message per call. If Parsing returns false, the parser is kept in
        /// m_pdcmm and continues when the next chunk arrives. If it returns true, the parser is
        /// dropped, its status words are applied and a reply is sent; if bytes remain in the queue,
        /// another call is posted to this thread's dispatcher. For example, a chunk carrying two
        /// full messages is handled over two dispatcher turns.
        /// </summary>
        protected override void NotifyOnReceive(FIFOQueue fq)
        {
            try
            {
                // 由內部函數解析數值
                ParseDataCMMessage pdcmm = m_pdcmm;
                if (pdcmm == null)
                    pdcmm = new ParseDataCMMessage();

                if (pdcmm.Parsing(fq))
                {
                    if (m_thTimeout != null)
                    {
                        m_thTimeout.Start(TIMERKEY.LIVECHECK, g_nIntervalLiveCheck);
                        m_pdcmm = null;
                        if (pdcmm.Data != null && pdcmm.Data.Count > 0)
                        {
                            OnStatusNotify(pdcmm.Data);
                        }

                        if (fq.GetCount() > 0)
                        {
                            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal,
                                new Action<FIFOQueue>(NotifyOnReceive), fq);
                        }

                        SendReply();
                    }
                }
                else
                {
                    m_pdcmm = pdcmm;
                }
            }
            catch (System.Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                DeleteResource();
            }
        }

        /// <summary>
        /// BitConverter gives each word's bytes in the machine's byte order, so on little-endian
        /// hardware aryData[0] is the lowest byte: 0x00000A05 gives bytes 05 0A 00 00 and command
        /// 5. All four bytes go to ApplyStatusData along with the table mapped for that command.
        /// </summary>
        private void OnStatusNotify(List<uint> lstData)
        {
            foreach (uint nData in lstData)
            {
                byte[] aryData = BitConverter.GetBytes(nData);
                DataCMSCommand dcc = (DataCMSCommand)aryData[0];

                if (m_dicTableName.ContainsKey(dcc))
                {
                    DataDynamic.GetDB(UnitID).ApplyStatusData(aryData, ConsoleID,
                        m_dicTableName[dcc]);
                }
            }
        }

        /// <summary>
        ///  回應CMSvr訊息，防止CMSvr因沒收到回應而自動關閉通訊端。
        /// </summary>
        private void SendReply()
        {
            // Skipped once a normal disconnect has been requested. The four bytes are 'U', the
            // console ID as ASCII digits, a status byte of 0 and a reserved 0.
            // BinaryWriter.Write(byte[]) adds no length prefix, so console ID 3 gives 'U', '3', 0,
            // 0.
            if (!m_bDisconnect)
            {
                byte[] aryBuffer = new byte[4];
                BinaryWriter bw = new BinaryWriter(new MemoryStream(aryBuffer));
                bw.Write(Encoding.ASCII.GetBytes("U"));
                bw.Write(Encoding.ASCII.GetBytes(Convert.ToInt32(ConsoleID).ToString()));
                bw.Write(Convert.ToByte(0));  // 回應訊息是否正常;成功:0;失敗:1
                bw.Write(Convert.ToByte(0));  // 保留欄位
                bw.Close();
                // No completion callback is passed for the send.
                Client.BeginSend(aryBuffer, null);
            }
        }
    }
}
