using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using MELDARIA.FirmUpdate;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.LANVEMEXNetwork;
using MELDARIA.NetworkConfig;
using MELDARIA.WPFHelper;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The device stand-in (stubs/DeviceStub) on 127.0.0.1, started once for these tests.
    /// </summary>
    public class DeviceFixture : IDisposable
    {
        public DeviceFixture()
        {
            Device = new DeviceStub.Device(IPAddress.Loopback,
                Path.Combine(Path.GetTempPath(), "NetworkTests" + Guid.NewGuid().ToString("N")));
            Device.UnitID = (byte)NetworkTests.Unit;
            Device.Start();
            DataConfig.GetDB(NetworkTests.Unit).Initialize(DateTime.Now);
            DataParam.GetDB(NetworkTests.Unit).Initialize(DateTime.Now);
            DataStatic.GetDB(NetworkTests.Unit).Initialize(DateTime.Now);
        }

        public DeviceStub.Device Device { get; private set; }

        public void Dispose()
        {
            Device.Dispose();
        }
    }

    /// <summary>
    /// The network managers against the stand-in: connect and read IDs and versions, bulk send
    /// and receive back, an edit reaching the unit, a status reaching the program, disconnect,
    /// firmware upload; then the message parsers' error paths. Unit ID4 is used so that other
    /// areas' tests on other units are not disturbed.
    /// </summary>
    public class NetworkTests : IClassFixture<DeviceFixture>
    {
        public const UnitIDType Unit = UnitIDType.ID4;
        private readonly DeviceStub.Device m_device;

        public NetworkTests(DeviceFixture fixture)
        {
            m_device = fixture.Device;
        }

        /// <summary>Runs the test thread's dispatcher (timers, posted notices) until the condition holds.</summary>
        internal static bool WaitFor(Func<bool> cond, int nMilliseconds)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(nMilliseconds);
            while (!cond() && DateTime.Now < dtEnd)
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(10);
            }
            return cond();
        }

        #region jobs
        [Fact]
        public void ConnectReadsVersionsThenDisconnects()
        {
            DataConnectManager dcm = new DataConnectManager(Unit, IPAddress.Loopback);
            bool bComplete = false, bDisconnected = false;
            dcm.NotifyCompleteEvent += (s, e) => bComplete = true;
            dcm.NotifyDisconnectEvent += (s, e) => bDisconnected = true;
            dcm.BeginConnect();

            Assert.True(WaitFor(() => bComplete, 10000));
            Assert.Equal(m_device.VersionNo, dcm.GetVertionNo(0));
            Assert.Equal(m_device.BootVersionNo, dcm.GetVertionNo(2));
            Assert.Equal(1, m_device.PCConnection);

            dcm.Disconnect(true);
            Assert.True(WaitFor(() => bDisconnected, 10000));
        }

        [Fact]
        public void IDConfigReadsAndSetsTheUnitID()
        {
            IDConfig read = null;
            new IDConfig(IPAddress.Loopback, (c, b) => { if (b) read = c; });
            Assert.True(WaitFor(() => read != null, 10000));
            Assert.Equal((int)m_device.UnitID, read.ResultID);

            byte nOld = m_device.UnitID;
            IDConfig set = null;
            new IDConfig(read.ResultConfig, 7, (c, b) => { if (b) set = c; });
            Assert.True(WaitFor(() => set != null, 10000));
            Assert.Equal(7, set.ResultID);
            Assert.Equal(7, m_device.UnitID);
            m_device.UnitID = nOld;
        }

        [Fact]
        public void BulkSendThenBulkReceiveBringsTheSameData()
        {
            // send: all data of the unit goes up by FTP
            DataSyncManager tx = new DataSyncManager(IPAddress.Loopback, DataSyncType.BulkTx, 10);
            bool bSent = false, bAborted = false;
            tx.NotifyConfirmEvent += (s, e) => tx.Continue();
            tx.NotifyPreparedEvent += (s, e) => tx.BeginSync();
            tx.NotifyFinalizeSyncEvent += (s, e) => bSent = true;
            tx.NotifyAbortedEvent += (s, e) => bAborted = true;
            tx.BeginConnect();
            Assert.True(WaitFor(() => bSent || bAborted, 60000));
            Assert.True(bSent);
            Assert.Equal(Unit, tx.UnitID);
            Assert.NotNull(m_device.ConfigFile);
            Assert.Equal(NetworkConst.MemoryAreaEnumeration().Count(), m_device.StoreFiles.Count);
            tx.AbortSync();

            // receive: the backup path keeps the files as they came
            DataSyncManager rx = new DataSyncManager(IPAddress.Loopback, DataSyncType.TX_FOR_VER, 10);
            rx.IsInOrderToBackup = true;
            List<string> lstFiles = new List<string>();
            bool bReceived = false;
            rx.NotifyPreparedEvent += (s, e) => rx.Continue();
            rx.NotifyReceivedConfigDataEvent += (s, e) => lstFiles.Add(e.FilePath);
            rx.NotifyReceivedStoredDataEvent += (s, e) => lstFiles.Add(e.FilePath);
            rx.NotifyBulkReceivedEvent += (s, e) => bReceived = true;
            rx.BeginConnect();
            Assert.True(WaitFor(() => bReceived, 60000));
            Assert.Equal(1 + m_device.StoreFiles.Count, lstFiles.Count);
            Assert.Equal(File.ReadAllBytes(m_device.ConfigFile), File.ReadAllBytes(lstFiles[0]));
            rx.Disconnect(true);
            rx.DeleteTempFiles();
        }

        [Fact]
        public void EditReachesTheUnit()
        {
            DataStatic.SetCurrentMemoryNo(3, false);
            DataEditManager dem = new DataEditManager(Unit, true, false, false, false);
            dem.TargetIPAddress = IPAddress.Loopback;
            dem.BeginConnect();
            Assert.True(WaitFor(() => m_device.PresetNo == 3, 10000));
            Assert.Contains(m_device.Edits, kv => kv.Key == (byte)DataEditCommand.UpdatePresetNo);
            dem.Disconnect(true);
        }

        [Fact]
        public void ConsoleStatusReachesTheProgram()
        {
            // the console announces its version on connect; the program takes it and answers
            DataDynamic.GetDB(UnitIDType.NONE).Initialize(ConsoleIDType.ID1);
            DataCMSManager cms = new DataCMSManager(ConsoleIDType.ID1, IPAddress.Loopback);
            bool bConnected = false;
            cms.NotifyConnectEvent += (s, e) => bConnected = true;
            cms.BeginConnect();
            Assert.True(WaitFor(() => bConnected && m_device.ConsoleAcks > 0, 10000));
            int[] aryMain = DataDynamic.GetDB(UnitIDType.NONE).GetInt32Value(DataDynamic.TableName.DBConsoleVersion.ToString(),
                "MAINAPPVER", new Dictionary<string, object> { { "CONSOLEUNITID", ConsoleIDType.ID1 } });
            Assert.Equal(new[] { (int)m_device.VersionNo }, aryMain);
            cms.Disconnect(true);
        }

        [Fact]
        public void FirmwareUploadIsWrittenAndTheUnitComesBack()
        {
            FirmUpdateManagerFor2012C fm = new FirmUpdateManagerFor2012C(IPAddress.Loopback, 2011);
            bool bDone = false;
            fm.NotifyCompletedEvent += (s, e) => bDone = true;
            fm.NotifyAbortedEvent += (s, e) => bDone = true;
            fm.BeginConnect();
            Assert.True(WaitFor(() => bDone, 60000));
            Assert.Equal(ERRORCODE.SUCCESS, fm.ErrorCode);
            Assert.NotNull(m_device.Firmware);
        }
        #endregion

        #region error paths
        [Fact]
        public void SyncRefusedByTheUnitAborts()
        {
            // a unit that holds no data refuses to hand over its configuration (NAK)
            m_device.Forget();
            DataSyncManager rx = new DataSyncManager(IPAddress.Loopback, DataSyncType.TX_FOR_VER, 10);
            bool bAborted = false, bReceived = false;
            rx.NotifyPreparedEvent += (s, e) => rx.Continue();
            rx.NotifyBulkReceivedEvent += (s, e) => bReceived = true;
            rx.NotifyAbortedEvent += (s, e) => bAborted = true;
            rx.BeginConnect();
            Assert.True(WaitFor(() => bAborted || bReceived, 20000));
            Assert.True(bAborted);
        }

        #endregion
    }

    /// <summary>
    /// The message parsers' error paths: short frames wait, wrong direction and overlong counts
    /// throw, NAK replies are still read.
    /// </summary>
    public class NetworkParserTests
    {
        private static FIFOQueue Queue(byte[] ary)
        {
            FIFOQueue fq = new FIFOQueue(1024);
            fq.Write(ary);
            return fq;
        }

        [Fact]
        public void SyncParserWaitsOnShortFramesAndRejectsRequests()
        {
            ParseDataSyncMessage p = new ParseDataSyncMessage();
            FIFOQueue fq = Queue(Encoding.ASCII.GetBytes("D01A"));
            Assert.False(p.Parsing(fq));
            fq.Write(Encoding.ASCII.GetBytes("04\r\n"));
            Assert.True(p.Parsing(fq));
            Assert.Equal(DataSyncCommand.QueryUnitID, p.Command);
            Assert.Equal(new byte[] { 4 }, p.Data);

            Assert.ThrowsAny<Exception>(() => new ParseDataSyncMessage().Parsing(Queue(Encoding.ASCII.GetBytes("U01\r\n"))));
        }

        [Fact]
        public void EditParserRejectsWrongDirectionAndOverlongCounts()
        {
            Assert.False(new ParseDataEditMessage().Parsing(Queue(new byte[] { (byte)'D', 0x52, (byte)'A', 0 })));
            Assert.ThrowsAny<Exception>(() => new ParseDataEditMessage().Parsing(Queue(new byte[] { (byte)'U', 0x52, (byte)'A', 0, 2, 1, 1 })));
            // two 1-byte entries announced, one present
            Assert.ThrowsAny<Exception>(() => new ParseDataEditMessage().Parsing(Queue(new byte[] { (byte)'D', 0x52, (byte)'A', 0, 2, 2, 1 })));

            ParseDataEditMessage nak = new ParseDataEditMessage();
            Assert.True(nak.Parsing(Queue(new byte[] { (byte)'D', 0x52, (byte)'N', 0, 2, 1, 9 })));
            Assert.Equal('N', nak.AckNak);
            Assert.Equal(9, nak.Data[0][0]);
        }

        [Fact]
        public void StatusAndConsoleParsersRejectWrongDirection()
        {
            FIFOQueue fq = Queue(new byte[] { (byte)'D', 0x15, 0, 0, 7, 7 });
            Assert.ThrowsAny<Exception>(() => new ParseDataStatusMessage().Parsing(fq));
            Assert.Equal(0, fq.GetCount());

            Assert.ThrowsAny<Exception>(() => new ParseDataCMMessage().Parsing(Queue(new byte[] { (byte)'U', (byte)'1', 0, 0 })));
            Assert.ThrowsAny<Exception>(() => new ParseDataCMMessage().Parsing(Queue(new byte[] { (byte)'D', (byte)'x', 0, 0 })));
            ParseDataCMMessage cm = new ParseDataCMMessage();
            Assert.False(cm.Parsing(Queue(new byte[] { (byte)'D', (byte)'1', 0, 1, 5 })));
        }

        [Fact]
        public void FirmwareParserRejectsShortFrames()
        {
            Assert.ThrowsAny<Exception>(() => new ParseMessage(Encoding.ASCII.GetBytes("D1")));
            ParseMessage pm = new ParseMessage(Encoding.ASCII.GetBytes("D30A02\r\n"));
            Assert.Equal(FirmUpdateCommand.QueryCheckStatus, pm.Command);
            Assert.Equal(new byte[] { 2 }, pm.Data);
        }
    }
}
