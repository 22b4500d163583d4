/*
 * Asks a device, over one TCP connection, for the IP address of each console ID, or sends it a new
 * address table, and reports the outcome once through a callback. A constructor stores the inputs
 * and calls Create, which starts the connect and a 5-second connect timer. ProcessConnect sends a
 * query or an update packet, depending on whether a new-address table was given, and switches to a
 * 5-second receive timer. ProcessReceive collects the reply in a queue, parses it and fills
 * Result. Connect failure, parse errors, a rejection and either timeout report false, and the
 * callback field is cleared after every call, so the caller hears at most one result.
 */
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.WPFHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Threading;


namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary><para>콘솔 서버의 장치 IP Address 확인 페이지</para><para>Console IP address query page</para></summary>
    public class ConsoleIDConfig
    {
        /// <summary><para>계수기 종류</para><para>Enumerator type</para></summary>
        public enum TIMERKEY { CONNECT, RECEIVE }

        /// <summary>
        /// Created in Create with ProcessClose as its close callback; the timeout handlers close
        /// it.
        /// </summary>
        private TCPAsyncClient m_client;
        /// <summary>
        /// Keeps received bytes across ProcessReceive calls, so a reply split over several reads is
        /// parsed once it is complete.
        /// </summary>
        private FIFOQueue m_queReceive = new FIFOQueue(4096);
        /// <summary>
        /// Every path that invokes the callback sets it to null right after, so a later timeout,
        /// error or close cannot report a second result.
        /// </summary>
        private Action<ConsoleIDConfig, bool> m_dlgResult;
        /// <summary>
        /// Holds two timers keyed by TIMERKEY, each started for 5000 ms; their handlers treat
        /// expiry as failure.
        /// </summary>
        private TimerHelper m_tmout;

        /// <summary>
        /// Null selects the query request in ProcessConnect; the second constructor sets it, which
        /// selects the address-update request instead.
        /// </summary>
        private Dictionary<ConsoleIDType, IPAddress> m_dicNewAddress;       //IP Address Setting

        /// <summary>
        /// Bytes per console entry, both in the update packet and in each reply entry: ID, enable
        /// flag and four IPv4 address bytes.
        /// </summary>
        private static readonly int g_nConsoleIDDataLength = 6;
        /// <summary>
        /// Entry count written to the count byte of both packets; the packet buffers are sized from
        /// it.
        /// </summary>
        private static readonly int g_nMaxConsoleID = 4;

        // 전체 조회 명령어 (To All Send) (86h) 에서 사용
        public ConsoleIDConfig(IPAddress ipAddress, Action<ConsoleIDConfig, bool> dlgResult)
        {
            try
            {
                Create(ipAddress, dlgResult);
            }
            catch (Exception exp)
            {
                // m_dlgResult is set only partway through Create, so an exception before that
                // point is logged and rethrown without invoking the callback.
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }

                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        // IP 주소 변경 명령어 (To All Conf) (97h) 에서 사용
        public ConsoleIDConfig(IPAddress ipAddress, Dictionary<ConsoleIDType, IPAddress> dicNewAddress, Action<ConsoleIDConfig, bool> dlgResult)
        {
            try
            {
                // The field is always null here because the object is new; copying keeps later
                // changes to the caller's dictionary out of the packet.
                if (m_dicNewAddress == null)
                {
                    m_dicNewAddress = new Dictionary<ConsoleIDType, IPAddress>();
                }

                // A null dicNewAddress throws here, before Create runs, so the error is logged and
                // rethrown with no callback.
                foreach (KeyValuePair<ConsoleIDType, IPAddress> oitem in dicNewAddress)
                {
                    m_dicNewAddress[oitem.Key] = oitem.Value;
                }

                Create(ipAddress, dlgResult);
            }
            catch (Exception exp)
            {
                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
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

        /// <summary><para>MELDARIA IP</para><para>MELDARIA IP</para></summary>
        public Dictionary<ConsoleIDType, IPAddress> Result
        {
            // Starts empty in Create and gets only entries whose ID is enabled and whose reply
            // flag is non-zero, so it can hold fewer than four addresses, or none.
            get;
            private set;
        }

        //----------------------------------------------------------------------------------
        //
        // PRIVATE METHODS
        //
        //----------------------------------------------------------------------------------
        private void Create(IPAddress ipHostAddress, Action<ConsoleIDConfig, bool> dlgResult)
        {
            Result = new Dictionary<ConsoleIDType, IPAddress>();

            // ConsoleIP 읽기
            HostAddress = ipHostAddress;
            m_dlgResult = dlgResult;

            // ProcessClose only closes the timers; it does not report a result.
            m_client = new TCPAsyncClient(ProcessClose);
            m_client.BeginConnect(new IPEndPoint(ipHostAddress, DataConst.M_TCPPORT_RTEDIT), ProcessConnect);

            m_tmout = new TimerHelper();
            m_tmout.RegisterTimer(TIMERKEY.CONNECT, OnConnectTimeout);
            m_tmout.RegisterTimer(TIMERKEY.RECEIVE, OnReceiveTimeout);

            // Only the connect timer runs now; ProcessConnect replaces it with the receive timer
            // after sending the request.
            m_tmout.Start(TIMERKEY.CONNECT, 5000);
        }

        /// <summary><para>TCP 클라이언트 접속 응답</para><para>TCP client connection response</para></summary>
        public void ProcessConnect(TCPAsyncClient client, bool bSuccess)
        {
            bool bClose = false;

            try
            {
                if (bSuccess)
                {
                    // Receiving starts before the request is sent, with a 1024-byte read size, so
                    // a reply that arrives right after the send reaches ProcessReceive.
                    client.BeginReceive(1024, ProcessReceive);

                    // To All Send (86h)
                    if (m_dicNewAddress == null)
                    {
                        //데이터 담기
                        byte[] aryData = new byte[5 + g_nMaxConsoleID];


                        // The query packet is 9 bytes: 'U', a command byte, a 2-byte length of 5
                        // with its byte order changed by EndianHelper, a count byte of 4, then one
                        // byte per console ID. A MemoryStream over a fixed array cannot grow, so
                        // an enumeration longer than four IDs throws and takes the failure path.
                        BinaryWriter stmData = new BinaryWriter(new MemoryStream(aryData));


                        // 1. header
                        stmData.Write(Encoding.ASCII.GetBytes("U"));
                        stmData.Write(Convert.ToByte(DataEditCommand.QueryConsoleIP)); // command
                        stmData.Write(EndianHelper.Change(Convert.ToInt16(1 + g_nMaxConsoleID))); // data length
                        stmData.Write(Convert.ToByte(g_nMaxConsoleID));

                        // 2. data
                        foreach (ConsoleIDType oitemTag in DataConst.ConsoleIDEnumeration())
                        {
                            stmData.Write(Convert.ToByte(oitemTag));
                        }

                        stmData.Close();

                        client.BeginSend(aryData);

                        // The connect timer is stopped only after the send is queued; if building
                        // the packet throws, the finally block closes all timers.
                        m_tmout.Stop(TIMERKEY.CONNECT);
                        m_tmout.Start(TIMERKEY.RECEIVE, 5000);
                    }
                    // To All Conf (97h)
                    else
                    {
                        //데이터 담기
                        byte[] aryData = new byte[5 + (g_nConsoleIDDataLength * g_nMaxConsoleID)];


                        // The update packet is 29 bytes: the same header with a length of 25 (1 +
                        // 6 × 4) and a count of 4, then one 6-byte entry per dictionary item. The
                        // count stays 4 whatever the dictionary size. With fewer items the
                        // remaining bytes stay zero. More than four items, or an IPv6 address,
                        // overflows the fixed buffer and takes the failure path.
                        BinaryWriter stmData = new BinaryWriter(new MemoryStream(aryData));


                        // 1. header
                        stmData.Write(Encoding.ASCII.GetBytes("U"));
                        stmData.Write(Convert.ToByte(DataEditCommand.UpdateConsoleIP)); // command
                        stmData.Write(EndianHelper.Change(Convert.ToInt16(1 + (g_nConsoleIDDataLength * g_nMaxConsoleID)))); // data length
                        stmData.Write(Convert.ToByte(g_nMaxConsoleID));

                        // 2.data
                        foreach (KeyValuePair<ConsoleIDType, IPAddress> oitem in m_dicNewAddress)
                        {
                            ConsoleIDType eDeviceTag = oitem.Key;                           //key
                            stmData.Write(Convert.ToByte(eDeviceTag));
                            // The enable flag comes from the local console-ID setting, not from
                            // the dictionary.
                            bool bUsable = DataStatic.IsEnableConsoleID(eDeviceTag);
                            stmData.Write(Convert.ToByte(bUsable ? 1 : 0));
                            IPAddress ipAddress = oitem.Value;                              //value
                            byte[] bData = ipAddress.GetAddressBytes();
                            Array.Reverse(bData);
                            stmData.Write(bData);
                        }

                        stmData.Close();

                        client.BeginSend(aryData);

                        m_tmout.Stop(TIMERKEY.CONNECT);
                        m_tmout.Start(TIMERKEY.RECEIVE, 5000);
                    }
                }
                else
                {
                    bClose = true;
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                bClose = true;
            }
            finally
            {
                // Any failure closes the timers and the client and reports false once.
                if (bClose)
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
        }

        /// <summary><para>TCP 클라이언트 접속 닫기</para><para>Disconnect client TCP/IP</para></summary>
        public void ProcessClose(TCPAsyncClient client)
        {
            try
            {
                // Closing the timers keeps a pending timeout from firing after the connection
                // ends; no result is reported here.
                m_tmout.Close();
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        /// <summary><para>TCP 클라이언트 데이터 수신</para><para>TCP client data reception</para></summary>
        public void ProcessReceive(TCPAsyncClient client, byte[] aryReceiveData)
        {
            bool bClose = false;

            try
            {
                // Each read stops the receive timer; it is started again below only when more data
                // is awaited.
                m_tmout.Stop(TIMERKEY.RECEIVE);

                ParseDataEditMessage pm = new ParseDataEditMessage();

                // New bytes are appended after any earlier partial data, so the parser sees the
                // reply in order.
                m_queReceive.Write(aryReceiveData);

                // A parse that returns false means the reply is not complete yet; nothing is
                // reported and the receive timer is started again to wait for the rest.
                if (pm.Parsing(m_queReceive) && pm.Command == DataEditCommand.QueryConsoleIP)
                {
                    // Each entry is 6 bytes: ID, usable flag, then four address bytes in reverse
                    // order. For {2, 1, 10, 0, 168, 192} with ID 2 enabled, Result[2] becomes
                    // 192.168.0.10. A zero flag or a disabled ID adds nothing, and a repeated ID
                    // overwrites the earlier address.
                    Action<byte[]> setIP = null;
                    setIP = (fromA) =>
                    {
                        ConsoleIDType eTag = (ConsoleIDType)fromA[0];

                        bool bUsable = DataStatic.IsEnableConsoleID(eTag);

                        if (bUsable)
                        {
                            int IPUsable;

                            if (fromA[1] == 0)
                            {
                                IPUsable = 0;
                            }
                            else
                            {
                                IPUsable = 1;
                            }

                            if (IPUsable == 1)
                            {
                                byte[] ipData = new byte[4];

                                Array.Copy(fromA, 2, ipData, 0, ipData.Length);
                                Array.Reverse(ipData);
                                Result[eTag] = new IPAddress(ipData);
                            }
                        }
                    };

                    // Any answer other than 'A' is treated as a rejection and reported as failure.
                    if (pm.AckNak != 'A')
                    {
                        bClose = true;
                        throw new Exception("QueryConsoleIP:pdem.AckNak != 'A'");
                    }

                    if (pm.Data != null)
                    {
                        // The contents length must equal one count byte plus 6 bytes per entry;
                        // four entries give 25. A null Data skips this check and reports success
                        // with an empty Result.
                        if (pm.ContentsLength != 1 + (pm.Data.Count * g_nConsoleIDDataLength))
                        {
                            bClose = true;
                            throw new Exception($"QueryConsoleIP:pm.Data.Length != {1 + (pm.Data.Count * g_nConsoleIDDataLength) }");
                        }

                        foreach (byte[] aryBytes in pm.Data)
                        {
                            setIP(aryBytes);
                        }
                    }

                    // Success is reported before disconnecting, so the caller reads the filled
                    // Result.
                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, true);
                        m_dlgResult = null;
                    }

                    client.Disconnect();
                }
                else
                {
                    m_tmout.Start(TIMERKEY.RECEIVE, 5000);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                bClose = true;
            }
            finally
            {
                // bClose is set by a rejection, a length mismatch or any exception; each of these
                // reports false once and disconnects.
                if (bClose)
                {
                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, false);
                        m_dlgResult = null;
                    }

                    client.Disconnect();
                }
            }
        }

        /// <summary><para>TCP 클라이언트 접속 시간 초과 실패</para><para>TCP client connection timeout</para></summary>
        private void OnConnectTimeout(object sender, EventArgs e)
        {
            try
            {
                // When the sender is a DispatcherTimer, the handler stops its own timer by the Tag
                // it was registered with.
                DispatcherTimer dtimer = sender as DispatcherTimer;

                if (dtimer != null)
                {
                    m_tmout.Stop(dtimer.Tag);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
            finally
            {
                // The client is closed and false is reported even if stopping the timer failed.
                m_client.Close();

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
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
            finally
            {
                // Close is skipped when the client is no longer connected; false is still
                // reported.
                if (m_client.Connected)
                {
                    m_client.Close();
                }

                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
            }
        }
    }
}
