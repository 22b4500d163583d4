/*
 * Asks a device for its application version over TCP on port 2009, keeps the version in VersionNo
 * and reports success or failure once through a callback. A constructor calls Create, which starts
 * the connect and a 5-second connect timer. ProcessConnect sends a 5-byte request and starts a
 * 5-second receive timer, and ProcessReceive parses the buffered reply and decodes the version.
 * Connect failure, a closed connection, a bad reply or either timeout report false, and the
 * callback is cleared after each call, so only the first outcome reaches the caller.
 */
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.WPFHelper;
using MELDARIA.IPConfigHelper;
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Threading;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary><para>버전 번호 확인 페이지</para><para>Version Number query page</para></summary>
    public class VersionConfig
    {
        /// <summary><para>계수기 종류</para><para>Enumerator type</para></summary>
        public enum TIMERKEY { CONNECT, RECEIVE }

        private TCPAsyncClient m_client;
        /// <summary>
        /// Holds received bytes across reads, so a reply split over several reads is parsed once it
        /// is complete.
        /// </summary>
        private FIFOQueue m_queReceive = new FIFOQueue(4096);
        /// <summary>
        /// Set to null after each invocation, so the first outcome is the only one reported.
        /// </summary>
        private Action<VersionConfig, bool> m_dlgResult;
        private TimerHelper m_tmout;

        /// <summary>
        /// Set only by the constructor that takes a TOAIPCFG; ResultConfig returns it when present.
        /// </summary>
        private TOAIPCFG m_meldariaIPCFG;
        /// <summary>
        /// Stays 0 until a valid AppVersion reply is decoded.
        /// </summary>
        private uint m_nVersionNo;

        /// <summary><para>IP 주소로 버전을 찾기위한 생성자</para><para>A constructor to find the version IP addresses</para></summary>
        public VersionConfig(IPAddress ipAddress, Action<VersionConfig, bool> dlgResult)
        {
            try
            {
                Create(ipAddress, dlgResult);
            }
            catch (Exception exp)
            {
                // On a constructor failure the callback is never invoked; the error is only logged
                // and rethrown.
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        /// <summary><para>IP 주소 설정을 이용한 버전 찾기</para><para>Find a version using the IP address setting</para></summary>
        public VersionConfig(TOAIPCFG meldariaIPCFG, Action<VersionConfig, bool> dlgResult)
        {
            try
            {
                m_meldariaIPCFG = meldariaIPCFG;
                // HostAddress is read from the configuration, so a null meldariaIPCFG throws here
                // and is rethrown.
                Create(meldariaIPCFG.HostAddress, dlgResult);
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        /// <summary><para>IP 주소 읽기</para><para>Read the IP Address</para></summary>
        public IPAddress HostAddress
        {
            get;
            private set;
        }

        /// <summary><para>인터넷 프로토콜 설정</para><para>Internet protocol configuration</para></summary>
        public TOAIPCFG ResultConfig
        {
            get
            {
                // Without a stored configuration, each read builds a new TOAIPCFG from
                // HostAddress, so two reads return different objects.
                if (m_meldariaIPCFG != null)
                {
                    return m_meldariaIPCFG;
                }
                return new TOAIPCFG(HostAddress);
            }
        }

        /// <summary><para>버전 번호</para><para>Version number</para></summary>
        public uint VersionNo
        {
            get
            {
                return m_nVersionNo;
            }
        }


        //----------------------------------------------------------------------------------
        //
        // PRIVATE METHODS
        //
        //----------------------------------------------------------------------------------
        private void Create(IPAddress ipHostAddress, Action<VersionConfig, bool> dlgResult)
        {
            // ConsoleIP 읽기
            HostAddress = ipHostAddress;
            m_dlgResult = dlgResult;

            m_client = new TCPAsyncClient(ProcessClose);
            // The port is fixed at 2009 here, while ConsoleIDConfig uses
            // DataConst.M_TCPPORT_RTEDIT.
            m_client.BeginConnect(new IPEndPoint(ipHostAddress, 2009), ProcessConnect);

            m_tmout = new TimerHelper();
            m_tmout.RegisterTimer(TIMERKEY.CONNECT, OnConnectTimeout);
            m_tmout.RegisterTimer(TIMERKEY.RECEIVE, OnReceiveTimeout);

            // Only the connect timer runs until ProcessConnect stops it.
            m_tmout.Start(TIMERKEY.CONNECT, 5000);
        }

        /// <summary><para>TCP 클라이언트 접속 응답</para><para>TCP client connection response</para></summary>
        public void ProcessConnect(TCPAsyncClient client, bool bSuccess)
        {
            try
            {
                // The connect timer is stopped first, whether the connect succeeded or not.
                m_tmout.Stop(TIMERKEY.CONNECT);

                if (bSuccess)
                {
                    client.BeginReceive(1024, ProcessReceive);

                    //데이터 담기
                    byte[] aryData = new byte[5];


                    // The request is 5 bytes: 'U', a command byte, then a 2-byte length of 1 with
                    // its byte order changed by EndianHelper. The fifth byte is never written and
                    // stays zero; it is the one data byte that the length counts.
                    BinaryWriter stmData = new BinaryWriter(new MemoryStream(aryData));


                    // 1. header
                    stmData.Write(Encoding.ASCII.GetBytes("U"));
                    
                    stmData.Write(Convert.ToByte(DataEditCommand.AppVersion)); // command
                    stmData.Write(EndianHelper.Change(Convert.ToInt16(1))); // data length

                    stmData.Close();

                    client.BeginSend(aryData);

                    // The receive timer starts after the send is queued; its expiry reports
                    // failure.
                    m_tmout.Start(TIMERKEY.RECEIVE, 5000);
                }
                else
                {
                    m_tmout.Close();
                    client.Close();

                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, false);
                        m_dlgResult = null;
                    }
                }
            }
            catch (Exception exp)
            {
                // On an exception here the error is logged and false is reported, without closing
                // the timers or the client.
                LoggingHelper.ErrorLog(exp);

                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
            }
        }

        /// <summary><para>TCP 클라이언트 접속 닫기</para><para>Disconnect client TCP/IP</para></summary>
        public void ProcessClose(TCPAsyncClient client)
        {
            try
            {
                // Closing the timers prevents a later timeout; if no result has been reported yet,
                // a closed connection counts as failure.
                m_tmout.Close();
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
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

        /// <summary><para>TCP 클라이언트 데이터 수신</para><para>TCP client data reception</para></summary>
        public void ProcessReceive(TCPAsyncClient client, byte[] aryReceiveData)
        {
            try
            {
                // Each read stops the receive timer. When the reply is incomplete or has another
                // command, nothing below runs and the timer is not started again.
                m_tmout.Stop(TIMERKEY.RECEIVE);

                ParseDataEditMessage pm = new ParseDataEditMessage();

                m_queReceive.Write(aryReceiveData);

                if (pm.Parsing(m_queReceive) && pm.Command == DataEditCommand.AppVersion)
                {
                    // Reads four bytes from nStartIndex and reverses them before BitConverter, so
                    // on a little-endian machine the most significant byte comes first on the
                    // wire: 00 01 02 03 gives 0x00010203, which is 66051.
                    Func<byte[], int, UInt32> GetUInt32 =
                        (data, nStartIndex) =>
                        {
                            byte[] aryUInt32 = new byte[4];
                            Array.Copy(data, nStartIndex, aryUInt32, 0, aryUInt32.Length);
                            Array.Reverse(aryUInt32);
                            return (UInt32)(BitConverter.ToUInt32(aryUInt32, 0));
                        };

                    // The reply's first data block must be exactly 12 bytes, and only its first
                    // four are used, as the version. A null or empty Data also throws and takes
                    // the failure path.
                    if (pm.Data[0].Length != 12)
                    {
                        m_client.Close();
                        throw new Exception("QueryVersionNo:pm.Data.Length != 12");
                    }

                    m_nVersionNo = GetUInt32(pm.Data[0], 0);

                    // Success is reported before disconnecting, with VersionNo already set.
                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, true);
                        m_dlgResult = null;
                    }

                    client.Disconnect();
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);

                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }

                // The catch reports false and disconnects; after a success report the callback is
                // already null, so a later exception cannot change the outcome.
                client.Disconnect();
            }
        }

        /// <summary><para>TCP 클라이언트 접속 시간 초과 실패</para><para>TCP client connection timeout</para></summary>
        private void OnConnectTimeout(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer dtimer = sender as DispatcherTimer;

                if (dtimer != null)
                {
                    // Stop and Close run only when the sender is a DispatcherTimer, but false is
                    // reported in every case.
                    m_tmout.Stop(dtimer.Tag);
                    m_client.Close();
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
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

        /// <summary><para>TCP 클라이언트 응답 시간 초과 실패</para><para>TCP client response time over failure</para></summary>
        private void OnReceiveTimeout(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer dtimer = sender as DispatcherTimer;

                if (dtimer != null)
                {
                    m_tmout.Stop(dtimer.Tag);

                    // Close is skipped when the client is no longer connected; false is still
                    // reported in the finally block.
                    if (m_client.Connected)
                    {
                        m_client.Close();
                    }
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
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
    }
}
