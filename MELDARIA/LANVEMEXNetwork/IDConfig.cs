/*
 * Connects over TCP to a console's data sync port to read its console ID or, when a new ID is
 * given, to set it, reporting through a callback. Create connects and arms the CONNECT timer, and
 * ProcessConnect starts receiving and sends a SearchID request. ProcessReceive answers the
 * SearchID reply with GetConsoleID or SetConsoleID and stores the ID from the next reply. ResultID
 * starts at -1 and changes only when a Get or Set reply is read. Every path that calls the
 * callback clears it right after, so it fires at most once; errors, timeouts and closes report
 * false.
 */
using System;
using System.Net;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.IPConfigHelper;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// TCP로 소켓에 접속하여 콘솔의 ID를 요청합니다.
    /// </summary>
    public class IDConfig
    {
        /// <summary>
        /// Created in Create with ProcessClose as its close handler.
        /// </summary>
        TCPAsyncClient m_client = null;
        Action<IDConfig, bool> m_dlgResult = null;
        /// <summary>
        /// Owns the CONNECT and RECEIVE timers; handlers stop and restart them by TIMERKEY.
        /// </summary>
        TimerHelper m_tmout = null;

        public enum TIMERKEY { CONNECT, RECEIVE };

        /// <summary>
        /// 응답 ipaddress를 받는다.
        /// </summary>
        public IPAddress HostAddress { get; private set; }

        /// <summary>
        /// ID변경되면 결과 id
        /// </summary>
        public int ResultID { get; private set; }
        /// <summary>
        /// Returns the TOAIPCFG given to the constructor, or else a new one built from HostAddress
        /// on every read.
        /// </summary>
        public TOAIPCFG ResultConfig { get { if (m_meldariaIPCFG != null) return m_meldariaIPCFG; else return new TOAIPCFG(HostAddress); } }

        /// <summary>
        /// Set only by the TOAIPCFG constructors; null when built from a bare IPAddress.
        /// </summary>
        public TOAIPCFG m_meldariaIPCFG = null; //네트워크 정보 
        /// <summary>
        /// Zero means read the ID; any other value is sent with SetConsoleID, so an ID of 0 cannot
        /// be set through this class.
        /// </summary>
        int m_nNewID = 0; //변경할 ID

        /// <param name="ipAddress">연결할 IP Address</param>
        /// <param name="dlgResult"> 완료 통보 콜백</param>
        /// <param name="nConnectTimeOut">접속 timeout milliseconds</param> 
        public IDConfig(IPAddress ipAddress, Action<IDConfig, bool> dlgResult, int nConnectTimeOut)
        {
            try
            {
                this.Create(ipAddress, dlgResult, nConnectTimeOut);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <param name="ipAddress">연결할 IP Address</param>
        /// <param name="dlgResult"> 완료 통보 콜백</param> 
        public IDConfig(IPAddress ipAddress, Action<IDConfig, bool> dlgResult)
        {
            try
            {
                this.Create(ipAddress, dlgResult, 5000);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// ID정보를 돌려받는다. 실패하면 ResultID는 -1이다.
        /// </summary>
        /// <param name="meldariaIPCFG">연결할 IP 및 MAC Address</param>
        /// <param name="dlgResult"> 완료 통보 콜백</param>
        public IDConfig(TOAIPCFG meldariaIPCFG, Action<IDConfig, bool> dlgResult)
        {
            try
            {
                m_meldariaIPCFG = meldariaIPCFG;
                this.Create(meldariaIPCFG.HostAddress, dlgResult, 5000);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// ID를 변경하고 결과를 돌려받는다. 실패하면 ResultID는 -1이다.
        /// </summary>
        /// <param name="meldariaIPCFG">연결할 IP 및 MAC Address</param>
        /// <param name="nNewID">변경할 ID</param>
        /// <param name="dlgResult"> 완료 통보 콜백</param>
        public IDConfig(TOAIPCFG meldariaIPCFG, int nNewID, Action<IDConfig, bool> dlgResult)
        {
            try
            {
                m_meldariaIPCFG = meldariaIPCFG;
                m_nNewID = nNewID;
                this.Create(meldariaIPCFG.HostAddress, dlgResult, 5000);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        /// <summary>
        /// ResultID is set to -1 first so any failed run reports -1; the timers are registered
        /// before CONNECT starts because every handler addresses them by key.
        /// </summary>
        void Create(IPAddress ipHostAddress, Action<IDConfig, bool> dlgResult, int nConnectTimeOut)
        {
            this.ResultID = -1;
            this.HostAddress = ipHostAddress;
            m_dlgResult = dlgResult;
            m_client = new TCPAsyncClient(this.ProcessClose);
            m_client.BeginConnect(new IPEndPoint(ipHostAddress, DataConst.M_TCPPORT_DATASYNC), this.ProcessConnect);
            m_tmout = new TimerHelper();
            m_tmout.RegisterTimer(TIMERKEY.CONNECT, this.OnConnectTimeout);
            m_tmout.RegisterTimer(TIMERKEY.RECEIVE, this.OnReceiveTimeout);
            m_tmout.Start(TIMERKEY.CONNECT, nConnectTimeOut);
        }
        /// <summary>
        /// On success a receive of up to 1024 bytes is started and then the SearchID request sent;
        /// on failure or exception the finally block closes the client and reports false once.
        /// </summary>
        public void ProcessConnect(TCPAsyncClient client, bool bSuccess)
        {
            bool bIsError = false;
            try
            {
                m_tmout.Stop(TIMERKEY.CONNECT);
                if (bSuccess == true)
                {
                    client.BeginReceive(1024, this.ProcessReceive);
                    var byteSend = ParseDataSyncMessage.CreateMessage('U', DataSyncCommand.SearchID, null);
                    client.BeginSend(byteSend, null);
                    m_tmout.Start(TIMERKEY.RECEIVE, 5000);
                }
                else
                {
                    m_tmout.Close();
                    bIsError = true;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                bIsError = true;
            }
            finally
            {
                if (bIsError == true)
                {
                    client.Close();
                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, false);
                        m_dlgResult = null;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the timer helper when the connection ends; if no result was reported yet, reports
        /// false.
        /// </summary>
        public void ProcessClose(TCPAsyncClient client)
        {
            try
            {
                m_tmout.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
            }
        }
        /// <summary>
        /// Each chunk is parsed on its own, with no buffering across calls; messages whose
        /// Direction is not 'D' are ignored.
        /// </summary>
        public void ProcessReceive(TCPAsyncClient client, byte[] aryReceiveData)
        {
            try
            {
                m_tmout.Stop(TIMERKEY.RECEIVE);

                ParseDataSyncMessage p = new ParseDataSyncMessage(aryReceiveData);
                if (p.Direction != 'D')
                    return;

                switch (p.Command)
                {
                    case DataSyncCommand.SearchID:

                        byte[] byteSend;
                        // With m_nNewID 0, GetConsoleID is sent with no payload; with m_nNewID 7,
                        // SetConsoleID carries the single byte 7. Convert.ToByte throws for values
                        // outside 0 to 255, which reaches the catch and reports false.
                        if (m_nNewID == 0)
                        {
                            byteSend = ParseDataSyncMessage.CreateMessage('U', DataSyncCommand.GetConsoleID, null);
                        }
                        else
                        {
                            byteSend = new byte[1];
                            byteSend[0] = Convert.ToByte(m_nNewID);
                            byteSend = ParseDataSyncMessage.CreateMessage('U', DataSyncCommand.SetConsoleID, byteSend);
                        }
                        client.BeginSend(byteSend, null);
                        m_tmout.Stop(TIMERKEY.CONNECT);
                        m_tmout.Start(TIMERKEY.RECEIVE, 5000);
                        break;

                    case DataSyncCommand.GetConsoleID:
                    case DataSyncCommand.SetConsoleID:
                        // Both replies carry the resulting ID in their first data byte; it is
                        // stored, reported with true, and the connection dropped.
                        this.ResultID = p.Data[0];
                        if (m_dlgResult != null)
                        {
                            m_dlgResult(this, true);
                            m_dlgResult = null;
                        }
                        client.Disconnect();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any parse or send error reports false once and drops the connection.
                LoggingHelper.ErrorLog(ex);
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
                client.Disconnect();
            }
        }

        /// <summary>
        /// Fires when the connect wait set in Create expires; the sender's Tag is the key to stop,
        /// and the finally block reports false even if closing throws.
        /// </summary>
        private void OnConnectTimeout(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Threading.DispatcherTimer dt = sender as System.Windows.Threading.DispatcherTimer;
                if (dt != null)
                {
                    m_tmout.Stop(dt.Tag);
                    m_client.Close();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
            }
        }

        /// <summary>
        /// Fires when no usable reply arrives within 5000 ms; closes the client only if still
        /// connected, then reports false once.
        /// </summary>
        private void OnReceiveTimeout(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Threading.DispatcherTimer dt = sender as System.Windows.Threading.DispatcherTimer;
                if (dt != null)
                {
                    m_tmout.Stop(dt.Tag);
                    if (m_client.Connected == true)
                        m_client.Close();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
            }
        }

    }  //end of class IDConfig
}
