using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Threading;

namespace MELDARIA.IPConfigHelper
{
    /// <summary>
    /// IP configuration of units by UDP (port 2007) from one local address: a search goes to the
    /// broadcast address of that address's network, every unit answers with its configuration;
    /// write and control requests go to the same broadcast address and name the unit by MAC.
    /// Frames: 'S' (search) / 'C' + TOAIPCFG reply; 'W' + TOAIPCFG / 'w' + MAC ack;
    /// 'R' + CTRLCMD + MAC / 'r' + CTRLCMD + MAC ack. Callbacks run on the caller's dispatcher;
    /// Search ends with a null callback after the wait.
    /// </summary>
    public static class IPConfig
    {
        public const int PortNo = 2007;
        /// <summary>
        /// Replies are collected for this many milliseconds after the send, and Search's end
        /// callback fires only after that.
        /// </summary>
        const int g_nWaitReply = 3000;

        public static IPAddress[] EnumLocalAddress()
        {
            List<IPAddress> lst = new List<IPAddress>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces that are not up are skipped here, but GetIPv4Mask scans every
                // interface.
                if (ni.OperationalStatus != OperationalStatus.Up) continue;
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        lst.Add(ua.Address);
                    }
                }
            }
            return lst.ToArray();
        }

        public static IPAddress GetIPv4Mask(IPAddress ipaLocal)
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                {
                    // The first interface holding this address with a known mask wins.
                    if (ua.Address.Equals(ipaLocal) && ua.IPv4Mask != null)
                    {
                        return ua.IPv4Mask;
                    }
                }
            }
            return IPAddress.Loopback.Equals(ipaLocal) ? IPAddress.Parse("255.0.0.0") : IPAddress.Parse("255.255.255.0");
        }

        static IPAddress GetBroadcast(IPAddress ipaLocal)
        {
            byte[] a = ipaLocal.GetAddressBytes();
            byte[] m = GetIPv4Mask(ipaLocal).GetAddressBytes();
            for (int i = 0; i < 4; i++) a[i] = (byte)(a[i] | ~m[i]);
            return new IPAddress(a);
        }

        public static void Search(IPAddress ipaLocal, Action<TOAIPCFG> dlgResult)
        {
            // The mask is read once and attached to every reply of this search.
            IPAddress mask = GetIPv4Mask(ipaLocal);
            Exchange(ipaLocal, new byte[] { (byte)'S' }, (ary) => {
                // Frames shorter than 1 + 38 bytes or not starting with 'C' are ignored; a unit
                // that answers twice is reported twice.
                if (ary.Length >= 1 + TOAIPCFG.Length && ary[0] == 'C')
                {
                    TOAIPCFG cfg = TOAIPCFG.FromBytes(ary, 1);
                    cfg.NICAddress = ipaLocal;
                    cfg.NICIPv4Mask = mask;
                    dlgResult(cfg);
                }
            }, () => dlgResult(null));
        }

        public static void Write(IPAddress ipaLocal, TOAIPCFG cfg, Action<TOAIPWRIACK> dlgResult)
        {
            byte[] body = cfg.ToBytes();
            byte[] ary = new byte[1 + body.Length];
            ary[0] = (byte)'W';
            Array.Copy(body, 0, ary, 1, body.Length);
            Exchange(ipaLocal, ary, (rcv) => {
                // Only an ack carrying the MAC being written counts. No end callback is passed, so
                // if no unit answers, the caller is never called back.
                if (rcv.Length >= 7 && rcv[0] == 'w' && GetMAC(rcv, 1) == cfg.MACAddress)
                {
                    dlgResult(new TOAIPWRIACK(GetMAC(rcv, 1)));
                }
            }, null);
        }

        public static void Ctrl(IPAddress ipaLocal, TOAIPCTRLACK ctrl, Action<TOAIPCTRLACK> dlgResult)
        {
            // Eight bytes: 'R', the command, then the 6-byte MAC, most significant byte first.
            byte[] ary = new byte[8];
            ary[0] = (byte)'R';
            ary[1] = (byte)ctrl.nCtrlCommand;
            PutMAC(ary, 2, ctrl.nMACAddress);
            Exchange(ipaLocal, ary, (rcv) => {
                if (rcv.Length >= 8 && rcv[0] == 'r' && GetMAC(rcv, 2) == ctrl.nMACAddress)
                {
                    dlgResult(new TOAIPCTRLACK((CTRLCMD)rcv[1], GetMAC(rcv, 2)));
                }
            }, null);
        }

        static void Exchange(IPAddress ipaLocal, byte[] arySend, Action<byte[]> dlgReply, Action dlgEnd)
        {
            // Captured on the calling thread so replies are posted back to it; without a running
            // dispatcher there, no callback ever runs.
            Dispatcher disp = Dispatcher.CurrentDispatcher;
            // Binding to the chosen local address on a free port sends the broadcast out on that
            // interface and brings replies to this socket.
            UdpClient udp = new UdpClient(new IPEndPoint(ipaLocal, 0));
            udp.EnableBroadcast = true;
            udp.Send(arySend, arySend.Length, new IPEndPoint(GetBroadcast(ipaLocal), PortNo));
            DateTime dtEnd = DateTime.Now.AddMilliseconds(g_nWaitReply);
            System.Threading.ThreadPool.QueueUserWorkItem((o) => {
                try
                {
                    // The short timeout lets the loop recheck the deadline; each timeout arrives
                    // as a SocketException and is swallowed.
                    udp.Client.ReceiveTimeout = 200;
                    while (DateTime.Now < dtEnd)
                    {
                        try
                        {
                            IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                            byte[] rcv = udp.Receive(ref ep);
                            disp.BeginInvoke(DispatcherPriority.Normal, dlgReply, rcv);
                        }
                        catch (SocketException)
                        {
                        }
                    }
                }
                finally
                {
                    // The socket is closed and dlgEnd posted even if the loop throws; posts at one
                    // priority on one dispatcher run in order, so dlgEnd comes after every reply.
                    udp.Close();
                    if (dlgEnd != null) disp.BeginInvoke(DispatcherPriority.Normal, dlgEnd);
                }
            });
        }

        internal static void PutMAC(byte[] ary, int nOffset, ulong nMAC)
        {
            // Only the low 48 bits are written, most significant first: 0x001122334455 becomes 00
            // 11 22 33 44 55.
            for (int i = 0; i < 6; i++) ary[nOffset + i] = (byte)(nMAC >> (8 * (5 - i)));
        }

        internal static ulong GetMAC(byte[] ary, int nOffset)
        {
            ulong n = 0;
            for (int i = 0; i < 6; i++) n = (n << 8) | ary[nOffset + i];
            return n;
        }
    }
}
