/*
 * Opens a TCP connection to a console's status port, reads one reply, pulls a version number out
 * of it and reports the outcome through the caller's callback. Create starts the connect and the
 * 5000 ms CONNECT timer. ProcessConnect then starts receiving under the 3000 ms RECEIVE timer.
 * ProcessReceive queues incoming bytes until a message parses and then decodes VersionNo.
 * Failures, closes and timeouts call the callback and arm the 3000 ms CLOSE timer, whose handler
 * closes the timer helper and clears the callback. The callback, the timer helper and the receive
 * queue are shared by all of these handlers.
 */
using System;
using System.Net;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.IPConfigHelper;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// TCP로 소켓에 접속하여 콘솔의 펌웨어 버전을 요청합니다.
    /// </summary>
    public class ConsoleVersionConfig
    {
        /// <summary>
        /// Created in Create with ProcessClose as its close handler, so connection loss is routed
        /// back into this class.
        /// </summary>
        TCPAsyncClient m_client = null;
        /// <summary>
        /// Handlers call it only while it is non-null; a successful parse or the CLOSE timer sets
        /// it to null, after which later events report nothing more.
        /// </summary>
        Action<ConsoleVersionConfig, bool> m_dlgResult = null;
        /// <summary>
        /// Holds the CONNECT, RECEIVE and CLOSE timers registered in Create; every handler starts
        /// and stops them by TIMERKEY.
        /// </summary>
        TimerHelper m_tmout = null;
        /// <summary>
        /// Accumulates bytes across ProcessReceive calls, so a reply split over several 1024-byte
        /// reads stays queued until Parsing succeeds; capacity is 4096 bytes.
        /// </summary>
        FIFOQueue m_queReceive = new FIFOQueue(4096);

        /// <summary>
        /// CONNECT bounds the connect attempt (5000 ms), RECEIVE bounds the wait for a reply (3000
        /// ms), and CLOSE is the 3000 ms delay before the timer helper is closed and the callback
        /// dropped.
        /// </summary>
        public enum TIMERKEY { CONNECT, RECEIVE, CLOSE };

        /// <summary>
        /// 응답 ipaddress를 받는다.
        /// </summary>
        public IPAddress HostAddress { get; private set; }

        /// <summary>
        /// Returns the TOAIPCFG given to the constructor, or else a new one built from HostAddress
        /// on every read.
        /// </summary>
        public TOAIPCFG ResultConfig { get { if (m_meldariaIPCFG != null) return m_meldariaIPCFG; else return new TOAIPCFG(HostAddress); } }
        private TOAIPCFG m_meldariaIPCFG = null; //네트워크 정보 

        /// <summary>
        /// 펌웨어 버전 정보를 돌려받는다.
        /// </summary>
        /// <param name="ipAddress">연결할 IP Address</param>
        /// <param name="dlgResult">작업 완료 통보 콜백</param>
        public ConsoleVersionConfig(IPAddress ipAddress, Action<ConsoleVersionConfig, bool> dlgResult)
        {
            try
            {
                this.Create(ipAddress, dlgResult);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 펌웨어 버전 정보를 돌려받는다.
        /// </summary>
        /// <param name="meldariaIPCFG">연결할 IP 및 MAC Address</param>
        /// <param name="dlgResult">작업 완료 통보 콜백</param>
        public ConsoleVersionConfig(TOAIPCFG meldariaIPCFG, Action<ConsoleVersionConfig, bool> dlgResult)
        {
            try
            {
                m_meldariaIPCFG = meldariaIPCFG;
                this.Create(meldariaIPCFG.HostAddress, dlgResult);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public uint VersionNo { get; private set; }

        /// <summary>
        /// HostAddress and the callback are set before the connect starts, and all three timers are
        /// registered before CONNECT is started, since handlers address them by key; VersionNo is
        /// reset to 0 and stays 0 if the connection never succeeds.
        /// </summary>
        void Create(IPAddress ipHostAddress, Action<ConsoleVersionConfig, bool> dlgResult)
        {
            this.HostAddress = ipHostAddress;
            m_dlgResult = dlgResult;
            m_client = new TCPAsyncClient( this.ProcessClose);
            m_client.BeginConnect(new IPEndPoint(ipHostAddress, DataConst.M_TCPPORT_CONSOLE_STATUS), this.ProcessConnect);
            m_tmout = new TimerHelper();
            m_tmout.RegisterTimer(TIMERKEY.CONNECT, this.OnConnectTimeout);
            m_tmout.RegisterTimer(TIMERKEY.RECEIVE, this.OnReceiveTimeout);
            m_tmout.RegisterTimer(TIMERKEY.CLOSE, this.OnCloseTimeout);
            m_tmout.Start(TIMERKEY.CONNECT, 5000);
            this.VersionNo = 0;
        }

        /// <summary>
        /// Connect completion: stops the connect timer; on success reads up to 1024 bytes per
        /// receive under the RECEIVE timer, on failure closes the timer helper and client and
        /// reports false.
        /// </summary>
        public void ProcessConnect(TCPAsyncClient client, bool bSuccess)
        {
            try
            {
                m_tmout.Stop(TIMERKEY.CONNECT);
                if (bSuccess == true)
                {
                    client.BeginReceive(1024, this.ProcessReceive);
                    m_tmout.Start(TIMERKEY.RECEIVE, 3000);
                    // Preset value that stands as VersionNo if no NotifyVersion entry is parsed
                    // before the callback runs.
                    this.VersionNo = 33554432u;
                }
                else
                {
                    m_tmout.Close();
                    client.Close();
                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, false);
                        m_tmout.Start(TIMERKEY.CLOSE, 3000);
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, true);
                    m_tmout.Start(TIMERKEY.CLOSE, 3000);
                }
            }
        }

        /// <summary>
        /// Runs when the client closes: stops the reply wait and, if the callback is still set,
        /// reports true and arms the CLOSE timer.
        /// </summary>
        public void ProcessClose(TCPAsyncClient client)
        {
            try
            {
                m_tmout.Stop(TIMERKEY.RECEIVE);
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, true);
                    m_tmout.Start(TIMERKEY.CLOSE, 3000);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// Each chunk is appended to the queue and a fresh parser is tried on the whole queue;
        /// until Parsing returns true nothing else happens, after which the timer stops, the
        /// version is decoded, the callback fires once with true and is cleared, and the client
        /// disconnects.
        /// </summary>
        public void ProcessReceive(TCPAsyncClient client, byte[] aryReceiveData)
        {
            try
            {
                TraceHelper.EnableDebugConsole();
                m_queReceive.Write(aryReceiveData);

                ParseDataCMMessage pac = new ParseDataCMMessage();
                if (pac.Parsing(m_queReceive) == true)
                {
                    m_tmout.Stop(TIMERKEY.RECEIVE);

                    if (pac.Data != null && pac.Data.Count > 0)
                    {
                        foreach (uint temp in pac.Data)
                        {
                            // Each data word is split into bytes by BitConverter; byte 0 is read
                            // as the command and bytes 1 to 3 carry the version.
                            var temparr = BitConverter.GetBytes(temp);
                            DataCMSCommand command = (DataCMSCommand)temparr[0];
                            switch (command)
                            {
                                case DataCMSCommand.NotifyVersion:
                                    // Bytes are packed high to low and shifted once more, so 0x01,
                                    // 0x02, 0x03 give 0x01, 0x0102, 0x010203 and finally
                                    // 0x01020300; the low byte is always zero, and a later
                                    // NotifyVersion entry overwrites an earlier one.
                                    this.VersionNo = temparr[1];
                                    this.VersionNo <<= 8;

                                    this.VersionNo |= temparr[2];
                                    this.VersionNo <<= 8;

                                    this.VersionNo |= temparr[3];
                                    this.VersionNo <<= 8;
                                    break;
                            }
                        }
                    }

                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, true);
                        m_dlgResult = null;
                    }
                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                // A parse or decode error reports false, arms the CLOSE timer and drops the
                // connection.
                LoggingHelper.ErrorLog(ex);
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_tmout.Start(TIMERKEY.CLOSE, 3000);
                }
                client.Disconnect();
            }
        }

        /// <summary>
        /// Fires when the connect outlasts 5000 ms; the sender's Tag is the timer key to stop, and
        /// the finally block reports false and arms CLOSE even if stopping or closing throws.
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
                    m_tmout.Start(TIMERKEY.CLOSE, 3000);
                }
            }
        }

        /// <summary>
        /// Stops itself, closes the timer helper and clears the callback so later client events
        /// report nothing.
        /// </summary>
        private void OnCloseTimeout(object sender, EventArgs e)
        {
            try
            {
                m_tmout.Stop(TIMERKEY.CLOSE);
                m_tmout.Close();
                if (m_dlgResult != null)
                {
                    m_dlgResult = null;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Fires when no complete reply arrives within 3000 ms; closes the client only if still
        /// connected, then reports true and arms CLOSE if the callback is still set.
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
                    m_dlgResult(this, true);
                    m_tmout.Start(TIMERKEY.CLOSE, 3000);
                }
            }
        }

    }  //end of class ConsoleVersionConfig
}
