// Stand-in for the D-2000 DSP units and consoles (a device): a plain console program, not the real
// hardware. It listens on 127.0.0.1 (or the address given) at the ports the program's managers use
// and answers their messages from its own state and from what it was sent:
//   2008 data sync / ID protocol (ASCII hex frames, ParseDataSyncMessage), 2009 edit protocol
//   (ParseDataEditMessage), 2010 unit status (ParseDataStatusMessage), 2011 firmware update
//   (FirmUpdate.ParseMessage), 2015/2016 console status and operation (ParseDataCMMessage),
//   21 FTP for the files of ftp://<address>/data/, UDP 2007 IP configuration search.
// It keeps the parameter edits it receives on 2009 but never applies them to the data files it hands
// back on 2008 (memory 0 and the stored memories; store and trash move no file), so a unit-to-PC sync
// after edits brings back the data last sent to it.
// Start: mono DeviceStub.exe [address] [data folder]; it runs until killed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            IPAddress address = args.Length > 0 ? IPAddress.Parse(args[0]) : IPAddress.Loopback;
            string sDataDir = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "DeviceStub");
            Device device = new Device(address, sDataDir);
            device.Start();
            Console.WriteLine("DeviceStub: unit and console stand-in on {0}, files in {1}", address, device.DataDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// One unit (and one console) with its state: IDs, versions, slot cards, preset number,
    /// configuration time stamp, received edits and files.
    /// </summary>
    public class Device : IDisposable
    {
        public const int PortSync = 2008, PortEdit = 2009, PortStatus = 2010, PortFirm = 2011,
            PortConsoleStatus = 2015, PortConsoleOperation = 2016, PortFtp = 21, PortIPConfig = 2007;

        readonly object m_lock = new object();
        readonly List<TcpListener> m_lstListener = new List<TcpListener>();
        readonly List<Socket> m_lstStatusClient = new List<Socket>();
        readonly List<Socket> m_lstConsoleClient = new List<Socket>();
        readonly List<Socket> m_lstOpen = new List<Socket>();
        UdpClient m_udp;
        volatile bool m_bStop;

        public Device(IPAddress address, string sDataDir)
        {
            Address = address;
            DataDir = Path.Combine(sDataDir, "data");
            Directory.CreateDirectory(DataDir);
            UnitID = 1;
            ConsoleID = 1;
            VersionNo = 0x04010000;
            DspVersionNo = 0x01000000;
            BootVersionNo = 0x01000000;
            Slots = new byte[8];
            PresetNo = 1;
            ModelName = "D-2008SP";
            MACAddress = 0x0000F0000001;
            SubnetMask = IPAddress.Parse("255.0.0.0");
            DefaultGW = IPAddress.Any;
            Edits = new List<KeyValuePair<byte, byte[]>>();
            StoreFiles = new Dictionary<int, string>();
        }

        #region state
        public IPAddress Address { get; private set; }
        public string DataDir { get; private set; }
        public byte UnitID { get; set; }
        public byte ConsoleID { get; set; }
        public uint VersionNo { get; set; }
        public uint DspVersionNo { get; set; }
        public uint BootVersionNo { get; set; }
        public byte[] Slots { get; set; }
        public byte PresetNo { get; set; }
        public byte PCConnection { get; private set; }
        public byte EditStatus { get; private set; }
        public long TimeStamp { get; set; }
        public string ModelName { get; set; }
        public ulong MACAddress { get; set; }
        public IPAddress SubnetMask { get; private set; }
        public IPAddress DefaultGW { get; private set; }
        /// <summary>Configuration file the PC sent last (in DataDir), null before any.</summary>
        public string ConfigFile { get; private set; }
        /// <summary>Stored data files the PC sent, by memory area.</summary>
        public Dictionary<int, string> StoreFiles { get; private set; }
        /// <summary>Edit commands received on 2009 with their contents (count byte and data).</summary>
        public List<KeyValuePair<byte, byte[]>> Edits { get; private set; }
        /// <summary>Firmware image written by an update (after check and write), null before.</summary>
        public byte[] Firmware { get; private set; }
        /// <summary>Replies the PC sent to the console's notices on 2015.</summary>
        public int ConsoleAcks { get; private set; }
        #endregion

        /// <summary>Drops the data the PC sent, as a unit fresh from the factory.</summary>
        public void Forget()
        {
            lock (m_lock)
            {
                ConfigFile = null;
                StoreFiles.Clear();
            }
        }

        public void Start()
        {
            Listen(PortSync, ServeSync);
            Listen(PortEdit, ServeEdit);
            Listen(PortStatus, ServeStatus);
            Listen(PortFirm, ServeFirm);
            Listen(PortConsoleStatus, ServeConsoleStatus);
            Listen(PortConsoleOperation, ServeConsoleOperation);
            Listen(PortFtp, ServeFtp);
            StartIPConfig();
        }

        public void Dispose()
        {
            m_bStop = true;
            foreach (TcpListener l in m_lstListener) l.Stop();
            lock (m_lock)
            {
                foreach (Socket s in m_lstOpen.ToArray()) Close(s);
            }
            if (m_udp != null) m_udp.Close();
        }

        void Listen(int nPort, Action<Socket> serve)
        {
            TcpListener listener = new TcpListener(Address, nPort);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            m_lstListener.Add(listener);
            Thread th = new Thread(() => {
                while (!m_bStop)
                {
                    Socket s;
                    try { s = listener.AcceptSocket(); } catch { return; }
                    lock (m_lock) m_lstOpen.Add(s);
                    Thread tc = new Thread(() => {
                        try { serve(s); } catch { }
                        Close(s);
                    });
                    tc.IsBackground = true;
                    tc.Start();
                }
            });
            th.IsBackground = true;
            th.Start();
        }

        void Close(Socket s)
        {
            lock (m_lock)
            {
                m_lstOpen.Remove(s);
                m_lstStatusClient.Remove(s);
                m_lstConsoleClient.Remove(s);
            }
            try { s.Shutdown(SocketShutdown.Both); } catch { }
            try { s.Close(); } catch { }
        }

        static bool ReadExact(Socket s, byte[] buf, int nCount)
        {
            int n = 0;
            while (n < nCount)
            {
                int r = s.Receive(buf, n, nCount - n, SocketFlags.None);
                if (r <= 0) return false;
                n += r;
            }
            return true;
        }

        static string ReadLine(Socket s)
        {
            StringBuilder sb = new StringBuilder();
            byte[] b = new byte[1];
            while (true)
            {
                if (s.Receive(b) <= 0) return null;
                sb.Append((char)b[0]);
                if (sb.Length >= 2 && sb[sb.Length - 2] == '\r' && sb[sb.Length - 1] == '\n')
                    return sb.ToString(0, sb.Length - 2);
            }
        }

        static void Send(Socket s, byte[] ary)
        {
            lock (s) s.Send(ary);
        }

        static byte[] Be(uint n, int nBytes)
        {
            byte[] a = new byte[nBytes];
            for (int i = 0; i < nBytes; i++) a[i] = (byte)(n >> (8 * (nBytes - 1 - i)));
            return a;
        }

        #region 2008 / 2011: ASCII hex frames
        /// <summary>"U" + command (2 hex) + data (hex pairs) parsed; reply "D" + command + A/N + data + CRLF.</summary>
        static bool ParseHexFrame(string sLine, out byte nCommand, out byte[] aryData)
        {
            nCommand = 0; aryData = null;
            if (sLine.Length < 3 || sLine[0] != 'U' || (sLine.Length - 3) % 2 != 0) return false;
            nCommand = Convert.ToByte(sLine.Substring(1, 2), 16);
            aryData = new byte[(sLine.Length - 3) / 2];
            for (int i = 0; i < aryData.Length; i++) aryData[i] = Convert.ToByte(sLine.Substring(3 + 2 * i, 2), 16);
            return true;
        }

        static byte[] HexReply(byte nCommand, bool bAck, byte[] aryData)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("D{0:X2}{1}", nCommand, bAck ? 'A' : 'N');
            if (aryData != null) foreach (byte b in aryData) sb.AppendFormat("{0:X2}", b);
            sb.Append("\r\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        string FileOf(string sName)
        {
            return Path.Combine(DataDir, Path.GetFileName(sName));
        }

        void ServeSync(Socket s)
        {
            string sLine;
            while ((sLine = ReadLine(s)) != null)
            {
                byte nCommand; byte[] data;
                if (!ParseHexFrame(sLine, out nCommand, out data))
                {
                    Send(s, HexReply(0, false, null));
                    continue;
                }
                Send(s, OnSync(nCommand, data));
            }
        }

        byte[] OnSync(byte nCommand, byte[] data)
        {
            lock (m_lock)
            {
                switch (nCommand)
                {
                    case 0x00: return HexReply(nCommand, true, null);                       // QueryAlive
                    case 0x01: return HexReply(nCommand, true, new byte[] { UnitID });      // QueryUnitID
                    case 0x02:                                                              // UpdateUnitID
                    case 0x62:                                                              // SetConsoleID
                        if (data.Length != 1) break;
                        UnitID = data[0];
                        return HexReply(nCommand, true, new byte[] { UnitID });
                    case 0x61: return HexReply(nCommand, true, new byte[] { UnitID });      // GetConsoleID
                    case 0x60: return HexReply(nCommand, true, null);                       // SearchID
                    case 0x03: return HexReply(nCommand, true, new byte[] { PresetNo });    // QueryPresetNo
                    case 0x04: return HexReply(nCommand, true, Be(VersionNo, 4));           // QueryVersionNo
                    case 0x05: return HexReply(nCommand, true, Slots);                      // QuerySlotStatus
                    case 0x10: return HexReply(nCommand, true, null);                       // BeginDataSync
                    case 0x11:                                                              // EndDataSync
                        if (data.Length == 8)
                        {
                            long n = 0;
                            foreach (byte b in data) n = (n << 8) | b;
                            TimeStamp = n;
                        }
                        return HexReply(nCommand, true, null);
                    case 0x20:                                                              // QueryTimeStamp
                        return HexReply(nCommand, true, Be((uint)(TimeStamp >> 32), 4).Concat(Be((uint)TimeStamp, 4)));
                    case 0x30:                                                              // ReadyConfigData
                        if (ConfigFile == null) break;
                        return HexReply(nCommand, true, Encoding.ASCII.GetBytes(Path.GetFileName(ConfigFile)));
                    case 0x31: return HexReply(nCommand, true, null);                       // NotifyReceiveConfigData
                    case 0x32:                                                              // NotifySendConfigData
                        if (!File.Exists(FileOf(Encoding.ASCII.GetString(data)))) break;
                        ConfigFile = FileOf(Encoding.ASCII.GetString(data));
                        return HexReply(nCommand, true, null);
                    case 0x40:                                                              // ReadyStoreDataForSQLite
                        if (data.Length != 1) break;
                        string sStore;
                        return HexReply(nCommand, true, StoreFiles.TryGetValue(data[0], out sStore)
                            ? Encoding.ASCII.GetBytes(Path.GetFileName(sStore)) : null);
                    case 0x41: return HexReply(nCommand, true, null);                       // NotifyReceiveStoreData
                    case 0x42:                                                              // NotifySendStoreData
                        if (data.Length < 2) break;
                        string sFile = FileOf(Encoding.ASCII.GetString(data, 1, data.Length - 1));
                        if (!File.Exists(sFile)) break;
                        StoreFiles[data[0]] = sFile;
                        return HexReply(nCommand, true, null);
                    case 0xFF:                                                              // EnableControl
                        return HexReply(nCommand, true, data);
                }
                return HexReply(nCommand, false, null);
            }
        }

        int m_nCheckPolls, m_nWritePolls;
        byte[] m_aryImageCheck;

        /// <summary>The uploaded image matches the length and byte sum announced with it.</summary>
        bool CheckImage(string sImage)
        {
            if (m_aryImageCheck == null || m_aryImageCheck.Length != 20 || !File.Exists(sImage)) return false;
            byte[] image = File.ReadAllBytes(sImage);
            uint nSum = 0;
            foreach (byte b in image) nSum += b;
            uint nLength = ((uint)m_aryImageCheck[10] << 24) | ((uint)m_aryImageCheck[11] << 16) | ((uint)m_aryImageCheck[12] << 8) | m_aryImageCheck[13];
            uint nSigSum = ((uint)m_aryImageCheck[14] << 24) | ((uint)m_aryImageCheck[15] << 16) | ((uint)m_aryImageCheck[16] << 8) | m_aryImageCheck[17];
            return nLength == (uint)image.Length && nSigSum == nSum;
        }

        /// <summary>The image the PC sent last: a console's firmware.bin or a unit's update.bin.</summary>
        string LatestImage()
        {
            string sConsole = FileOf("firmware.bin"), sUnit = FileOf("update.bin");
            return File.Exists(sUnit) && (!File.Exists(sConsole) || File.GetLastWriteTimeUtc(sUnit) >= File.GetLastWriteTimeUtc(sConsole)) ? sUnit : sConsole;
        }

        void ServeFirm(Socket s)
        {
            string sLine;
            while ((sLine = ReadLine(s)) != null)
            {
                byte nCommand; byte[] data;
                if (!ParseHexFrame(sLine, out nCommand, out data)) continue;
                bool bReboot = false;
                byte[] reply;
                lock (m_lock)
                {
                    string sImage = LatestImage();
                    switch (nCommand)
                    {
                        case 0x00: reply = HexReply(nCommand, true, null); break;                     // QueryAlive
                        case 0x10: m_nCheckPolls = m_nWritePolls = 0;                                  // QueryUpdateMode
                            reply = HexReply(nCommand, true, new byte[] { 1 }); break;
                        case 0x20:                                                                     // NotifySendData: bytes 10-13 length, 14-17 byte sum (big-endian)
                            m_aryImageCheck = data;
                            reply = (data.Length == 20 && File.Exists(sImage))
                                ? HexReply(nCommand, true, null) : HexReply(nCommand, false, new byte[] { 1 });
                            break;
                        case 0x30:                                                                     // QueryCheckStatus: 0 checking, 1 ok, 2 error
                            byte nCheck = (m_nCheckPolls++ == 0) ? (byte)0 : CheckImage(sImage) ? (byte)1 : (byte)2;
                            reply = HexReply(nCommand, true, new byte[] { nCheck }); break;
                        case 0x40:                                                                     // QueryWriteStatus: 0 writing, 1 done
                            byte nWrite = (m_nWritePolls++ == 0) ? (byte)0 : (byte)1;
                            if (nWrite == 1)
                            {
                                Firmware = File.ReadAllBytes(sImage);
                                bReboot = true;
                            }
                            reply = HexReply(nCommand, true, new byte[] { nWrite }); break;
                        default: reply = HexReply(nCommand, false, null); break;
                    }
                }
                Send(s, reply);
                if (bReboot)
                {
                    // The unit restarts after writing: the link drops shortly after.
                    Thread.Sleep(500);
                    return;
                }
            }
        }
        #endregion

        #region 2009: edit protocol
        void ServeEdit(Socket s)
        {
            byte[] head = new byte[4];
            while (ReadExact(s, head, 4))
            {
                int nLength = (head[2] << 8) | head[3];
                byte[] contents = new byte[nLength];
                if (!ReadExact(s, contents, nLength)) return;
                if (head[0] != 'U') { Send(s, EditReply(head[1], false, -1, null)); continue; }
                Send(s, OnEdit(head[1], contents));
            }
        }

        /// <summary>'D', command, A/N, length (2, big-endian), then count and blocks; count -1 means no contents.</summary>
        static byte[] EditReply(byte nCommand, bool bAck, int nCount, byte[] blocks)
        {
            int nLength = nCount < 0 ? 0 : 1 + (blocks == null ? 0 : blocks.Length);
            byte[] ary = new byte[5 + nLength];
            ary[0] = (byte)'D'; ary[1] = nCommand; ary[2] = (byte)(bAck ? 'A' : 'N');
            ary[3] = (byte)(nLength >> 8); ary[4] = (byte)nLength;
            if (nCount >= 0)
            {
                ary[5] = (byte)nCount;
                if (blocks != null) Array.Copy(blocks, 0, ary, 6, blocks.Length);
            }
            return ary;
        }

        byte[] OnEdit(byte nCommand, byte[] contents)
        {
            int nCount = contents.Length > 0 ? contents[0] : 0;
            byte[] data = new byte[Math.Max(0, contents.Length - 1)];
            if (contents.Length > 1) Array.Copy(contents, 1, data, 0, data.Length);
            lock (m_lock)
            {
                switch (nCommand)
                {
                    case 0x00: return EditReply(nCommand, true, -1, null);                              // QueryAlive
                    case 0x60:                                                                          // UpdatePCConnection
                        if (data.Length > 0) PCConnection = data[0];
                        return EditReply(nCommand, true, -1, null);
                    case 0x62: PCConnection = 0; return EditReply(nCommand, true, -1, null);           // ReleaseApplication
                    case 0x50: return EditReply(nCommand, true, 1, new byte[] { PCConnection });       // QueryPCConnection
                    case 0x51: return EditReply(nCommand, true, 1, new byte[] { EditStatus });         // QueryEditStatus
                    case 0x52: return EditReply(nCommand, true, 1, new byte[] { PresetNo });           // QueryPresetNo
                    case 0x53:                                                                          // QueryVersionNo
                        return EditReply(nCommand, true, 1, Be(VersionNo, 4).Concat(Be(DspVersionNo, 4)).Concat(Be(BootVersionNo, 4)));
                    case 0x54: return EditReply(nCommand, true, 1, Slots);                              // QuerySlotStatus
                    case 0x56:                                                                          // QueryConsoleIP: id, usable, address reversed
                        byte[] ip = Address.GetAddressBytes();
                        Array.Reverse(ip);
                        return EditReply(nCommand, true, 1, new byte[] { ConsoleID, 1 }.Concat(ip));
                    case 0x01:                                                                          // UpdatePresetNo
                        if (data.Length > 0) PresetNo = data[0];
                        Edits.Add(new KeyValuePair<byte, byte[]>(nCommand, contents));
                        return EditReply(nCommand, true, 1, new byte[] { PresetNo });
                    case 0x0A:                                                                          // SendEditStatus
                        EditStatus = (byte)(data.Length > 0 ? data[0] : 1);
                        Edits.Add(new KeyValuePair<byte, byte[]>(nCommand, contents));
                        return EditReply(nCommand, true, 0, null);
                    case 0x0B:                                                                          // ExecuteTrash: recalls the memory
                        if (data.Length > 0) PresetNo = data[0];
                        goto case 0x02;
                    case 0x02:                                                                          // ExecuteStore: memory number, time stamp
                    case 0x08:                                                                          // ClearAllMonitor: monitor
                    case 0x09:                                                                          // ExecuteMuteAll: state
                        // Answered with the first byte of each record, one byte an entry as the
                        // program reads them.
                        Edits.Add(new KeyValuePair<byte, byte[]>(nCommand, contents));
                        List<byte[]> lstDone = Records(contents);
                        byte[] aryFirst = new byte[lstDone.Count];
                        for (int i = 0; i < aryFirst.Length; i++) aryFirst[i] = lstDone[i][0];
                        return EditReply(nCommand, true, aryFirst.Length, aryFirst);
                    case 0x03:                                                                          // FBSControl: taken, its progress is asked with 0x55
                        Edits.Add(new KeyValuePair<byte, byte[]>(nCommand, contents));
                        return EditReply(nCommand, true, 0, null);
                }
                if ((nCommand >= 0x20 && nCommand <= 0x2E) || (nCommand >= 0x40 && nCommand <= 0x48)
                    || nCommand == 0x04 || nCommand == 0x05 || nCommand == 0x07 || nCommand == 0x61)
                {
                    // Edits and operations: kept, acknowledged with the count, and parameter edits
                    // echoed to the status connections as the matching Change command.
                    Edits.Add(new KeyValuePair<byte, byte[]>(nCommand, contents));
                    if ((nCommand >= 0x20 && nCommand <= 0x2E) || (nCommand >= 0x40 && nCommand <= 0x46))
                    {
                        EchoStatus(nCommand >= 0x40 ? (byte)(nCommand - 0x10) : nCommand, Records(contents));
                    }
                    return EditReply(nCommand, true, nCount, null);
                }
                if ((nCommand >= 0x10 && nCommand <= 0x1E) || (nCommand >= 0x30 && nCommand <= 0x38)
                    || nCommand == 0x06 || nCommand == 0x55 || nCommand == 0x57 || nCommand == 0x58)
                {
                    // Queries: answered from the records the PC sent with the matching update
                    // (query code + 0x10; monitor select 0x07, mute all 0x09). For each key asked,
                    // the latest record that starts with it; a query without keys gets the latest
                    // record. A value never sent gives no entry.
                    byte nUpdate = nCommand == 0x06 ? (byte)0x07 : nCommand == 0x58 ? (byte)0x09 : (byte)(nCommand + 0x10);
                    List<byte[]> lstKey = Records(contents);
                    if (lstKey.Count == 0) lstKey.Add(new byte[0]);
                    List<byte[]> lstFound = new List<byte[]>();
                    foreach (byte[] key in lstKey)
                    {
                        byte[] record = LatestRecord(nUpdate, key);
                        if (record != null) lstFound.Add(record);
                    }
                    byte[] blocks = new byte[0];
                    foreach (byte[] record in lstFound) blocks = blocks.Concat(record);
                    return EditReply(nCommand, true, lstFound.Count, blocks);
                }
                return EditReply(nCommand, false, -1, null);
            }
        }

        /// <summary>The records of a message's contents: count, then that many records of equal length.</summary>
        static List<byte[]> Records(byte[] contents)
        {
            List<byte[]> lst = new List<byte[]>();
            int nCount = contents.Length > 0 ? contents[0] : 0;
            if (nCount == 0) return lst;
            int nLength = (contents.Length - 1) / nCount;
            for (int i = 0; i < nCount; i++)
            {
                byte[] record = new byte[nLength];
                Array.Copy(contents, 1 + i * nLength, record, 0, nLength);
                lst.Add(record);
            }
            return lst;
        }

        /// <summary>The latest record sent with the update command that starts with the key.</summary>
        byte[] LatestRecord(byte nUpdate, byte[] key)
        {
            for (int i = Edits.Count - 1; i >= 0; i--)
            {
                if (Edits[i].Key != nUpdate) continue;
                List<byte[]> lst = Records(Edits[i].Value);
                for (int j = lst.Count - 1; j >= 0; j--)
                {
                    byte[] record = lst[j];
                    if (record.Length < key.Length) continue;
                    bool bMatch = true;
                    for (int k = 0; k < key.Length && bMatch; k++) bMatch = record[k] == key[k];
                    if (bMatch) return record;
                }
            }
            return null;
        }
        #endregion

        #region 2010: status
        static readonly Dictionary<byte, int> s_dicStatusLength = new Dictionary<byte, int> {
            { 0x20, 2 }, { 0x21, 1 }, { 0x22, 3 }, { 0x23, 2 }, { 0x24, 1 }, { 0x25, 2 }, { 0x26, 2 },
            { 0x27, 1 }, { 0x28, 1 }, { 0x29, 4 }, { 0x2A, 1 }, { 0x2B, 1 }, { 0x2C, 1 }, { 0x2D, 1 },
            { 0x2E, 2 }, { 0x30, 2 }, { 0x31, 1 }, { 0x32, 3 }, { 0x33, 2 }, { 0x34, 1 }, { 0x35, 0 }, { 0x36, 0 },
        };

        /// <summary>A Change notice naming each record edited: its leading bytes, as long as the notice's blocks.</summary>
        void EchoStatus(byte nCommand, List<byte[]> lstRecord)
        {
            int nLength;
            if (!s_dicStatusLength.TryGetValue(nCommand, out nLength) || lstRecord.Count == 0) return;
            byte[][] blocks = new byte[lstRecord.Count][];
            for (int i = 0; i < blocks.Length; i++)
            {
                blocks[i] = new byte[nLength];
                Array.Copy(lstRecord[i], 0, blocks[i], 0, Math.Min(nLength, lstRecord[i].Length));
            }
            PushStatus(nCommand, blocks);
        }

        /// <summary>
        /// Sends a status message to every status connection: 'U', command, length (2, big-endian),
        /// count, blocks.
        /// </summary>
        void PushStatus(byte nCommand, byte[][] blocks)
        {
            int nLength = 0;
            foreach (byte[] b in blocks) nLength += b.Length;
            byte[] ary = new byte[4 + (blocks.Length > 0 ? 1 + nLength : 0)];
            ary[0] = (byte)'U'; ary[1] = nCommand;
            int nContents = ary.Length - 4;
            ary[2] = (byte)(nContents >> 8); ary[3] = (byte)nContents;
            if (blocks.Length > 0)
            {
                ary[4] = (byte)blocks.Length;
                int n = 5;
                foreach (byte[] b in blocks) { Array.Copy(b, 0, ary, n, b.Length); n += b.Length; }
            }
            Socket[] clients;
            lock (m_lock) clients = m_lstStatusClient.ToArray();
            foreach (Socket s in clients)
            {
                try { Send(s, ary); } catch { }
            }
        }

        void ServeStatus(Socket s)
        {
            lock (m_lock) m_lstStatusClient.Add(s);
            // Replies: 'D', command, 'A', length (2), contents.
            byte[] head = new byte[5];
            while (ReadExact(s, head, 5))
            {
                int nLength = head[3] | (head[4] << 8);
                if (nLength > 0 && !ReadExact(s, new byte[nLength], nLength)) return;
            }
        }
        #endregion

        #region 2015 / 2016: console
        byte[] ConsoleFrame(uint[] blocks)
        {
            byte[] ary = new byte[4 + 4 * blocks.Length];
            ary[0] = (byte)'D';
            ary[1] = (byte)('0' + ConsoleID % 10);
            ary[2] = 0;
            ary[3] = (byte)blocks.Length;
            for (int i = 0; i < blocks.Length; i++) Array.Copy(BitConverter.GetBytes(blocks[i]), 0, ary, 4 + 4 * i, 4);
            return ary;
        }

        void ServeConsoleStatus(Socket s)
        {
            lock (m_lock) m_lstConsoleClient.Add(s);
            // NotifyVersion: command byte 0, then the three version bytes high to low.
            uint nVersion = (VersionNo >> 24) << 8 | ((VersionNo >> 16) & 0xFF) << 16 | ((VersionNo >> 8) & 0xFF) << 24;
            Send(s, ConsoleFrame(new uint[] { nVersion }));
            byte[] reply = new byte[4];
            while (ReadExact(s, reply, 4))
            {
                lock (m_lock) ConsoleAcks++;
            }
        }

        void ServeConsoleOperation(Socket s)
        {
            byte[] head = new byte[4];
            while (ReadExact(s, head, 4))
            {
                byte[] body = new byte[head[3] * 4];
                if (!ReadExact(s, body, body.Length)) return;
                List<uint> lstNotify = new List<uint>();
                lock (m_lock)
                {
                    for (int i = 0; i < head[3]; i++)
                    {
                        uint n = BitConverter.ToUInt32(body, 4 * i);
                        // Fader, channel on, monitor and function key changes (1..4) come back as
                        // the console's notices of the same code.
                        byte nCommand = (byte)n;
                        if (nCommand >= 1 && nCommand <= 4) lstNotify.Add(n);
                    }
                }
                Send(s, ConsoleFrame(new uint[0]));
                if (lstNotify.Count > 0)
                {
                    Socket[] clients;
                    lock (m_lock) clients = m_lstConsoleClient.ToArray();
                    foreach (Socket c in clients) { try { Send(c, ConsoleFrame(lstNotify.ToArray())); } catch { } }
                }
            }
        }
        #endregion

        #region 21: FTP (files of /data)
        void ServeFtp(Socket s)
        {
            Action<string> reply = (t) => Send(s, Encoding.ASCII.GetBytes(t + "\r\n"));
            reply("220 DeviceStub FTP");
            TcpListener pasv = null;
            IPEndPoint active = null;
            string sCwd = "/";
            string sLine;
            while ((sLine = ReadLine(s)) != null)
            {
                int nSp = sLine.IndexOf(' ');
                string sCmd = (nSp < 0 ? sLine : sLine.Substring(0, nSp)).ToUpperInvariant();
                string sArg = nSp < 0 ? "" : sLine.Substring(nSp + 1);
                switch (sCmd)
                {
                    // Any user name is answered with 331 and then any password with 230, so every
                    // login succeeds in this stub; an FTP server that checks accounts answers a
                    // wrong user or password with 530.
                    case "USER": reply("331 Password required"); break;
                    case "PASS": reply("230 Logged in"); break;
                    // The system type is a fixed string here, whatever the host running the
                    // program, where an FTP server reports its own system.
                    case "SYST": reply("215 UNIX Type: L8"); break;
                    case "PWD": reply("257 \"" + sCwd + "\""); break;
                    // The new directory is taken as plain text and always answered with 250,
                    // without checking that it exists or resolving "." and ".." in it; an FTP
                    // server answers a directory that does not exist with 550. Only paths that
                    // start with /data/ reach a file, through FtpPath.
                    case "CWD": sCwd = sArg.StartsWith("/") ? sArg : sCwd.TrimEnd('/') + "/" + sArg; reply("250 OK"); break;
                    // The type argument is ignored and every transfer copies the file byte for
                    // byte, as in image (binary) type. In ASCII type an FTP server would convert
                    // line ends to CRLF on the way.
                    case "TYPE": reply("200 Type set"); break;
                    case "NOOP": reply("200 OK"); break;
                    case "QUIT": reply("221 Bye"); return;
                    case "PASV":
                        if (pasv != null) pasv.Stop();
                        pasv = new TcpListener(Address, 0);
                        pasv.Start();
                        int nPort = ((IPEndPoint)pasv.LocalEndpoint).Port;
                        byte[] a = Address.GetAddressBytes();
                        reply(string.Format("227 Entering Passive Mode ({0},{1},{2},{3},{4},{5})", a[0], a[1], a[2], a[3], nPort >> 8, nPort & 0xFF));
                        break;
                    case "EPSV":
                        if (pasv != null) pasv.Stop();
                        pasv = new TcpListener(Address, 0);
                        pasv.Start();
                        reply(string.Format("229 Entering Extended Passive Mode (|||{0}|)", ((IPEndPoint)pasv.LocalEndpoint).Port));
                        break;
                    case "PORT":
                        string[] aryPort = sArg.Split(',');
                        active = new IPEndPoint(IPAddress.Parse(string.Join(".", aryPort, 0, 4)),
                            int.Parse(aryPort[4]) * 256 + int.Parse(aryPort[5]));
                        reply("200 PORT command successful");
                        break;
                    case "EPRT":
                        string[] aryEprt = sArg.Split(sArg[0]);
                        active = new IPEndPoint(IPAddress.Parse(aryEprt[2]), int.Parse(aryEprt[3]));
                        reply("200 EPRT command successful");
                        break;
                    case "SIZE":
                        string sSize = FtpPath(sCwd, sArg);
                        if (sSize != null && File.Exists(sSize)) reply("213 " + new FileInfo(sSize).Length); else reply("550 No file");
                        break;
                    case "STOR":
                    case "RETR":
                        string sPath = FtpPath(sCwd, sArg);
                        // A transfer asked for before PASV, EPSV, PORT or EPRT gets 550 in this
                        // stub, where FTP servers commonly answer 425 because no data connection
                        // can be opened. A STOR to a path outside /data/ also gets 550 and no file
                        // is written.
                        if ((pasv == null && active == null) || sPath == null || (sCmd == "RETR" && !File.Exists(sPath))) { reply("550 Not available"); break; }
                        reply("150 Opening data connection");
                        Socket d;
                        if (pasv != null)
                        {
                            d = pasv.AcceptSocket();
                        }
                        else
                        {
                            d = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                            d.Connect(active);
                        }
                        using (d)
                        {
                            if (sCmd == "STOR")
                            {
                                using (FileStream fs = File.Create(sPath))
                                {
                                    byte[] buf = new byte[8192];
                                    int r;
                                    while ((r = d.Receive(buf)) > 0) fs.Write(buf, 0, r);
                                }
                            }
                            else
                            {
                                d.Send(File.ReadAllBytes(sPath));
                                d.Shutdown(SocketShutdown.Send);
                            }
                        }
                        if (pasv != null) pasv.Stop();
                        pasv = null;
                        active = null;
                        reply("226 Transfer complete");
                        break;
                    // Commands not handled above, such as LIST, NLST, DELE, MKD, RNFR and FEAT,
                    // all get 502 here. A client therefore can neither list nor delete the files
                    // of /data through this stub, and can only fetch or send them by name.
                    default: reply("502 Not implemented"); break;
                }
            }
        }

        /// <summary>Only files directly in /data are served.</summary>
        string FtpPath(string sCwd, string sArg)
        {
            string sFull = sArg.StartsWith("/") ? sArg : sCwd.TrimEnd('/') + "/" + sArg;
            if (!sFull.StartsWith("/data/")) return null;
            return FileOf(sFull.Substring(6));
        }
        #endregion

        #region UDP 2007: IP configuration
        /// <summary>
        /// Takes the searches broadcast to the loopback network (bound to its broadcast address)
        /// and answers from a socket on the device's address.
        /// </summary>
        void StartIPConfig()
        {
            byte[] a = Address.GetAddressBytes();
            IPAddress broadcast = IPAddress.Loopback.Equals(Address)
                ? IPAddress.Parse("127.255.255.255") : Address;
            try
            {
                m_udp = new UdpClient(new IPEndPoint(broadcast, PortIPConfig));
            }
            catch (SocketException)
            {
                return;
            }
            Thread th = new Thread(() => {
                using (UdpClient udpReply = new UdpClient(new IPEndPoint(Address, 0)))
                {
                    while (!m_bStop)
                    {
                        IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                        byte[] rcv;
                        try { rcv = m_udp.Receive(ref ep); } catch { return; }
                        byte[] ans = OnIPConfig(rcv);
                        if (ans != null) udpReply.Send(ans, ans.Length, ep);
                    }
                }
            });
            th.IsBackground = true;
            th.Start();
        }

        byte[] Config()
        {
            byte[] ary = new byte[1 + 38];
            ary[0] = (byte)'C';
            PutMAC(ary, 1, MACAddress);
            Array.Copy(Address.GetAddressBytes(), 0, ary, 7, 4);
            Array.Copy(SubnetMask.GetAddressBytes(), 0, ary, 11, 4);
            Array.Copy(DefaultGW.GetAddressBytes(), 0, ary, 15, 4);
            byte[] name = Encoding.ASCII.GetBytes(ModelName);
            Array.Copy(name, 0, ary, 19, Math.Min(16, name.Length));
            Array.Copy(Be(VersionNo, 4), 0, ary, 35, 4);
            return ary;
        }

        static void PutMAC(byte[] ary, int n, ulong nMAC)
        {
            for (int i = 0; i < 6; i++) ary[n + i] = (byte)(nMAC >> (8 * (5 - i)));
        }

        static ulong GetMAC(byte[] ary, int n)
        {
            ulong m = 0;
            for (int i = 0; i < 6; i++) m = (m << 8) | ary[n + i];
            return m;
        }

        byte[] OnIPConfig(byte[] rcv)
        {
            lock (m_lock)
            {
                if (rcv.Length >= 1 && rcv[0] == 'S') return Config();
                if (rcv.Length >= 39 && rcv[0] == 'W' && GetMAC(rcv, 1) == MACAddress)
                {
                    // The address stays the one listened on; mask and gateway are kept.
                    SubnetMask = new IPAddress(new byte[] { rcv[11], rcv[12], rcv[13], rcv[14] });
                    DefaultGW = new IPAddress(new byte[] { rcv[15], rcv[16], rcv[17], rcv[18] });
                    byte[] ack = new byte[7];
                    ack[0] = (byte)'w';
                    PutMAC(ack, 1, MACAddress);
                    return ack;
                }
                if (rcv.Length >= 8 && rcv[0] == 'R' && GetMAC(rcv, 2) == MACAddress)
                {
                    byte[] ack = (byte[])rcv.Clone();
                    ack[0] = (byte)'r';
                    return ack;
                }
                return null;
            }
        }
        #endregion
    }

    static class ArrayExtension
    {
        public static byte[] Concat(this byte[] a, byte[] b)
        {
            byte[] r = new byte[a.Length + b.Length];
            Array.Copy(a, r, a.Length);
            Array.Copy(b, 0, r, a.Length, b.Length);
            return r;
        }
    }
}
