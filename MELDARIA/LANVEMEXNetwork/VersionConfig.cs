/*
 * Reads a device's version number over TCP in a single request and reply. Construction starts an
 * asynchronous connect to the host on DataConst.M_TCPPORT_RTEDIT and a 5-second connect timer.
 * After connecting, the object sends a QueryVersionNo request and runs a 5-second receive timer.
 * Received bytes go through m_queReceive into ParseDataEditMessage, and a 12-byte QueryVersionNo
 * reply sets VersionNo. Success, failed connect, close and both timeouts all report through the
 * dlgResult callback. The callback is set to null after its first call, so the caller is told at
 * most once.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.IPConfigHelper;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    public class VersionConfig
    {
        /// <summary>
        /// Keeps received bytes between ProcessReceive calls, so data from earlier reads is still
        /// there when the parser runs again.
        /// </summary>
        private FIFOQueue m_queReceive
            = new FIFOQueue(4096);

        private TCPAsyncClient m_client = null;
        /// <summary>
        /// Completion callback. Each handler calls it and then sets it to null, so whichever event
        /// comes first decides the reported result and later events report nothing.
        /// </summary>
        private Action<VersionConfig, bool> m_dlgResult = null;
        private TimerHelper m_tmout = null;
        /// <summary>
        /// Set only by the TOAIPCFG constructor. ResultConfig returns it, or builds a new TOAIPCFG
        /// from HostAddress when it is null.
        /// </summary>
        private TOAIPCFG m_meldariaIPCFG = null;

        private uint m_nVersionNo;


        public VersionConfig(IPAddress ipAddress, Action<VersionConfig, bool> dlgResult)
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

        public VersionConfig(TOAIPCFG meldariaIPCFG, Action<VersionConfig, bool> dlgResult)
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
        public IPAddress HostAddress
        {
            get;
            private set;
        }

        public TOAIPCFG ResultConfig
        {
            get
            {
                if (m_meldariaIPCFG != null)
                {
                    return m_meldariaIPCFG;
                }
                else
                {
                    return new TOAIPCFG(this.HostAddress);
                }
            }
        }
        public uint VersionNo
        {
            get
            {
                return m_nVersionNo;
            }
        }

        /// <summary>
        /// Used by both constructors. ProcessClose is given as the client's close handler and
        /// ProcessConnect as the completion of the connect. Both timer keys are registered here, so
        /// later handlers can stop CONNECT and start RECEIVE by key.
        /// </summary>
        private void Create(IPAddress ipHostAddress, Action<VersionConfig, bool> dlgResult)
        {
            this.HostAddress = ipHostAddress;

            m_dlgResult = dlgResult;

            m_client = new TCPAsyncClient(ProcessClose);
            m_client.BeginConnect(new IPEndPoint(ipHostAddress, DataConst.M_TCPPORT_RTEDIT),
                this.ProcessConnect);


            m_tmout = new TimerHelper();

            m_tmout.RegisterTimer(TIMERKEY.CONNECT, OnConnectTimeout);
            m_tmout.RegisterTimer(TIMERKEY.RECEIVE, OnReceiveTimeout);
            m_tmout.Start(TIMERKEY.CONNECT, 5000);
        }

        public void ProcessConnect(TCPAsyncClient client, bool bSuccess)
        {
            try
            {
                m_tmout.Stop(TIMERKEY.CONNECT);

                if (bSuccess)
                {
                    // The read is started before the request is sent, and each chunk that arrives
                    // is passed to ProcessReceive.
                    client.BeginReceive(1024, this.ProcessReceive);

                    // The request is written into a fixed 5-byte buffer: ASCII 'U', the command
                    // byte, then the value 1 passed through EndianHelper.Change. The whole buffer
                    // is sent as it is.
                    byte[] msg = new byte[5];
                    BinaryWriter writer = new BinaryWriter(new MemoryStream(msg));
                    writer.Write(Encoding.ASCII.GetBytes("U"));
                    writer.Write(Convert.ToByte(DataEditCommand.QueryVersionNo));
                    writer.Write(EndianHelper.Change(Convert.ToInt16(1)));

                    writer.Close();

                    client.BeginSend(msg);

                    m_tmout.Start(TIMERKEY.RECEIVE, 5000);
                }
                else
                {
                    // When the connect fails, the timers and client are shut down before the
                    // caller receives false.
                    m_tmout.Close();

                    client.Close();

                    if (m_dlgResult != null)
                    {
                        m_dlgResult(this, false);
                        m_dlgResult = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                if (m_dlgResult != null)
                {
                    m_dlgResult(this, false);
                    m_dlgResult = null;
                }
            }
        }


        /// <summary>
        /// Close handler for the client. It tears down the timers and reports failure in finally.
        /// If a result was already delivered, m_dlgResult is null and nothing more is reported.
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

        public void ProcessReceive(TCPAsyncClient client, byte[] aryReceiveData)
        {
            try
            {
                m_tmout.Stop(TIMERKEY.RECEIVE);

                ParseDataEditMessage pm = new ParseDataEditMessage();

                m_queReceive.Write(aryReceiveData);

                if (pm.Parsing(m_queReceive))
                {
                    if (pm.Command == DataEditCommand.QueryVersionNo)
                    {
                        // Reads 4 bytes as a big-endian unsigned int by reversing them before
                        // BitConverter. Example: 00 00 01 02 becomes 02 01 00 00, which is 258 on
                        // a little-endian machine.
                        Func<byte[], int, uint> funcToUInt = (data, nStartIndex) =>
                            {
                                byte[] aryConvertData = new byte[4];
                                Array.Copy(data, nStartIndex, aryConvertData, 0, aryConvertData.Length);
                                Array.Reverse(aryConvertData);
                                return BitConverter.ToUInt32(aryConvertData, 0);
                            };

                        // The reply payload must be exactly 12 bytes, and only its first 4 become
                        // VersionNo. Any other length closes the client, and the throw leads to
                        // the failure report in the catch block.
                        if (pm.Data[0].Length != 12)
                        {
                            m_client.Close();
                            throw new Exception("QueryVersionNo:pm.Data.Length != 12");
                        }
                        else
                        {
                            m_nVersionNo = funcToUInt(pm.Data[0], 0);
                        }

                        if (m_dlgResult != null)
                        {
                            m_dlgResult(this, true);
                            m_dlgResult = null;
                        }

                        // Once success has been reported, the session is done and the connection
                        // is dropped.
                        client.Disconnect();
                    }
                }
            }
            catch (Exception ex)
            {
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
        /// Stops the timer that fired, using its Tag as the key, and closes the client. The failure
        /// report sits in finally, so the caller is notified even if closing throws.
        /// </summary>
        private void OnConnectTimeout(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    m_tmout.Stop(timer.Tag);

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

        private void OnReceiveTimeout(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    m_tmout.Stop(timer.Tag);

                    // Checked because the connection may already be closed when this timer fires.
                    if (m_client.Connected)
                    {
                        m_client.Close();
                    }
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
        /// Keys for the two timeouts held in m_tmout. The timeout handlers pass the firing timer's
        /// Tag to Stop as this key.
        /// </summary>
        public enum TIMERKEY
        {
            CONNECT,
            RECEIVE
        }
    }
}
