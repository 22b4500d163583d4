/*
 * Runs the network managers and message parsers against a DeviceStub.Device listening on the
 * loopback address. DeviceFixture builds one device for the NetworkTests class and gives it the
 * unit ID the tests use. It also initializes that unit's config, parameter and static tables, so
 * every test in the class shares the device and those tables. Each manager test subscribes flags
 * to a manager's events, calls BeginConnect, and then polls with WaitFor, which pumps the test
 * thread's dispatcher until the flag holds or a timeout passes. The parser tests write hand-built
 * frames into a FIFOQueue and check whether parsing waits, succeeds or throws.
 */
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
            // The device's file directory is a new temporary path with a GUID in its name, so
            // separate runs never share stored files.
            Device = new DeviceStub.Device(IPAddress.Loopback,
                Path.Combine(Path.GetTempPath(), "NetworkTests" + Guid.NewGuid().ToString("N")));
            // The device must report the same unit ID that the managers connect with, or the
            // unit's tables would not match.
            Device.UnitID = (byte)NetworkTests.Unit;
            Device.Start();
            // The three per-unit databases start initialized; the bulk test deletes them and
            // expects the unit to hand them back.
            DataConfig.GetDB(NetworkTests.Unit).Initialize(DateTime.Now);
            DataParam.GetDB(NetworkTests.Unit).Initialize(DateTime.Now);
            DataStatic.GetDB(NetworkTests.Unit).Initialize(DateTime.Now);
        }

        public DeviceStub.Device Device { get; private set; }

        public void Dispose()
        {
            // Stops the device once all tests of the class have finished.
            Device.Dispose();
        }
    }

    /// <summary>
    /// The network managers against the stand-in: connect and read IDs, versions and slots, bulk
    /// send and receive back, an edit, a memory store and a trash reaching the unit, a status
    /// reaching the program, disconnect, firmware upload; then the message parsers' error paths.
    /// Unit ID4 is used so that other areas' tests on other units are not disturbed.
    /// </summary>
    public class NetworkTests : IClassFixture<DeviceFixture>
    {
        /// <summary>
        /// Every manager in NetworkTests connects as this unit.
        /// </summary>
        public const UnitIDType Unit = UnitIDType.ID4;
        private readonly DeviceStub.Device m_device;

        public NetworkTests(DeviceFixture fixture)
        {
            m_device = fixture.Device;
        }

        /// <summary>Runs the test thread's dispatcher (timers, posted notices) until the condition holds.</summary>
        internal static bool WaitFor(Func<bool> cond, int nMilliseconds)
        {
            // The deadline is wall-clock time, so time spent pumping and sleeping counts against
            // the timeout.
            DateTime dtEnd = DateTime.Now.AddMilliseconds(nMilliseconds);
            // The condition is checked before each round, so a condition that already holds
            // returns at once without pumping.
            while (!cond() && DateTime.Now < dtEnd)
            {
                // A frame whose background-priority callback ends it makes PushFrame run every
                // higher-priority queued item first, which amounts to one round of the dispatcher
                // loop.
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                // The short sleep leaves the socket threads time to work between rounds.
                Thread.Sleep(10);
            }
            // The condition is read once more, so one met right at the deadline still counts; a
            // timeout returns false, which callers assert on.
            return cond();
        }

        /// <summary>A unit connected as LANVEMEXDocument connects it: the connect ends once the queries complete.</summary>
        internal static DataConnectManager Connect(UnitIDType nUnitID)
        {
            DataConnectManager dcm = new DataConnectManager(nUnitID, IPAddress.Loopback);
            bool bComplete = false;
            // The handler is attached before BeginConnect so that a quick completion is not
            // missed.
            dcm.NotifyCompleteEvent += (s, e) => bComplete = true;
            dcm.BeginConnect();
            Assert.True(WaitFor(() => bComplete, 10000));
            return dcm;
        }

        /// <summary>A sync as DataSyncWnd runs it: go on at the confirmation, Update once prepared.</summary>
        private static DataSyncManager Sync(DataConnectManager dcm, DataSyncType nType, SyncStatus nDone)
        {
            DataSyncManager dsm = new DataSyncManager(dcm, nType, DataConst.FileVersion);
            bool bAborted = false;
            // Confirm leads to Continue and Prepared leads to BeginSync; without both handlers the
            // sync stalls until the timeout.
            dsm.NotifyConfirmEvent += (s, e) => dsm.Continue();
            dsm.NotifyPreparedEvent += (s, e) => dsm.BeginSync();
            // The abort flag ends the wait early, and the Equal check below then fails with the
            // status that was reached.
            dsm.NotifyAbortedEvent += (s, e) => bAborted = true;
            dsm.BeginConnect();
            Assert.True(WaitFor(() => dsm.SyncStatus == nDone || bAborted, 60000));
            Assert.Equal(nDone, dsm.SyncStatus);
            return dsm;
        }

        private static int Delay(int nChannel)
        {
            // Reads the DELAY value of the output row for the given channel and takes the first
            // match.
            return DataParam.GetDB(Unit).GetInt32Value(DataParam.TableName.DBDelay.ToString(), "DELAY",
                new Dictionary<string, object> { { "CHAREA", CHAREA.Output }, { "CH", nChannel } })[0];
        }

        #region jobs
        [Fact]
        public void ConnectReadsVersionsAndSlotsThenDisconnects()
        {
            // The slot is set before connecting so that the slot query reports AD1; it is cleared
            // after completion so that later tests see an empty slot.
            m_device.Slots[0] = (byte)LANVEMEXCard.D_2000_AD1;
            DataConnectManager dcm = new DataConnectManager(Unit, IPAddress.Loopback);
            bool bComplete = false, bDisconnected = false;
            dcm.NotifyCompleteEvent += (s, e) => bComplete = true;
            dcm.NotifyDisconnectEvent += (s, e) => bDisconnected = true;
            dcm.BeginConnect();

            Assert.True(WaitFor(() => bComplete, 10000));
            m_device.Slots[0] = 0;
            // The device counts its PC connections, and exactly one is expected here.
            Assert.Equal(1, m_device.PCConnection);
            // the firmware version window and the slot information read what the unit reported
            DataDynamic dd = DataDynamic.GetDB(Unit);
            string sVersion = DataDynamic.TableName.DBProcessorVersion.ToString();
            // The version row is chosen by the RID read from the same table, and its three columns
            // must equal what the device reported.
            Assert.Equal(new[] { (int)m_device.VersionNo, (int)m_device.DspVersionNo, (int)m_device.BootVersionNo },
                dd.GetInt32Values(sVersion, new Dictionary<string, object> { { "FIRMVER", 0 }, { "DSPVER", 0 }, { "BOOTVER", 0 } },
                    dd.GetInt32Value(sVersion, "RID", null)[0]));
            Dictionary<string, object> dicSlot1 = new Dictionary<string, object> { { "ENABLED", 1 }, { "PHYSICALNO", PhysicalNo.Slot1 } };
            // Slot status holds the card the unit reported, while slot config holds the card from
            // the local physical info.
            Assert.Equal(new[] { (int)LANVEMEXCard.D_2000_AD1 }, dd.GetInt32Value(DataDynamic.TableName.DBSlotStatus.ToString(), "D2KCARD", dicSlot1));
            Assert.Equal(new[] { (int)DataConfig.GetDB(Unit).GetPhysicalInfo()[PhysicalNo.Slot1] },
                dd.GetInt32Value(DataDynamic.TableName.DBSlotConfig.ToString(), "D2KCARD", dicSlot1));

            dcm.Disconnect(true);
            Assert.True(WaitFor(() => bDisconnected, 10000));
        }

        [Fact]
        public void IDConfigReadsAndSetsTheUnitID()
        {
            IDConfig read = null;
            // The constructor starts the query itself, and the callback's bool marks success, so
            // only a successful result is kept.
            new IDConfig(IPAddress.Loopback, (c, b) => { if (b) read = c; });
            Assert.True(WaitFor(() => read != null, 10000));
            Assert.Equal((int)m_device.UnitID, read.ResultID);

            byte nOld = m_device.UnitID;
            IDConfig set = null;
            // Sets ID 7 through the configuration that was read; the device's ID is restored
            // afterwards so that other tests still match Unit.
            new IDConfig(read.ResultConfig, 7, (c, b) => { if (b) set = c; });
            Assert.True(WaitFor(() => set != null, 10000));
            Assert.Equal(7, set.ResultID);
            Assert.Equal(7, m_device.UnitID);
            m_device.UnitID = nOld;
        }

        [Fact]
        public void BulkSendThenBulkReceiveBringsTheUnitBack()
        {
            // memory 2 and the edit data hold different delays
            DataParam dp = DataParam.GetDB(Unit);
            Dictionary<string, object> dicOut1 = new Dictionary<string, object> { { "CHAREA", CHAREA.Output }, { "CH", 1 } };
            // Output 1 is given 1234 and stored to memory 2, then changed to 777 in the edit data,
            // so that each value can be traced after the round trip.
            dp.SetInt32Value(DataParam.TableName.DBDelay.ToString(), "DELAY", 1234, dicOut1, false);
            dp.Store(2, DateTime.UtcNow.ToFileTimeUtc());
            dp.SetInt32Value(DataParam.TableName.DBDelay.ToString(), "DELAY", 777, dicOut1, false);
            Func<string, int> nConfigRows = (sTable) => DataConfig.GetDB(Unit).GetAllValues(sTable, Unit).Rows.Count;
            int[] aryConfig = { nConfigRows("DBChannel"), nConfigRows("DBSlot"), nConfigRows("DBAudioBus") };
            int nWorkRows = dp.GetAllValues(DataParam.TableName.DBDelay.ToString(), Unit).Rows.Count;
            long nStaticStamp = DataStatic.GetDB(Unit).GetTimeStamp();
            // Guards against a vacuous test: every counted table must have rows before it is sent.
            Assert.True(aryConfig.All(n => n > 0) && nWorkRows > 0);

            // bulk send: configuration, names, edit data and every memory go up by FTP
            DataConnectManager dcm = Connect(Unit);
            DataSyncManager tx = Sync(dcm, DataSyncType.BulkTx, SyncStatus.CompleteSync);
            // The device must hold one store file per memory area plus one more.
            Assert.Equal(1 + NetworkConst.MemoryAreaEnumeration().Count(), m_device.StoreFiles.Count);
            tx.Disconnect(true);
            dcm.Disconnect(true);

            // bulk receive into a document without the unit
            DataConfig.GetDB(Unit).Delete();
            DataStatic.GetDB(Unit).Delete();
            dp.Delete();
            dcm = Connect(Unit);
            DataSyncManager rx = Sync(dcm, DataSyncType.BulkRx, SyncStatus.CompleteBulkRX);
            Assert.Equal(aryConfig, new[] { nConfigRows("DBChannel"), nConfigRows("DBSlot"), nConfigRows("DBAudioBus") });
            // The static table's timestamp must survive the round trip unchanged.
            Assert.Equal(nStaticStamp, DataStatic.GetDB(Unit).GetTimeStamp());
            Assert.Equal(nWorkRows, dp.GetAllValues(DataParam.TableName.DBDelay.ToString(), Unit).Rows.Count);
            Assert.Equal(777, Delay(1));
            // Loading memory 2 into the edit data must bring back the delay stored there: 777
            // before the load, 1234 after it.
            dp.Load(2, true, false);
            Assert.Equal(1234, Delay(1));
            rx.Disconnect(true);
            dcm.Disconnect(true);

            // version check's backup keeps the files as they came
            DataSyncManager backup = new DataSyncManager(IPAddress.Loopback, DataSyncType.TX_FOR_VER, 10);
            backup.IsInOrderToBackup = true;
            List<string> lstFiles = new List<string>();
            bool bReceived = false;
            // This manager needs only Continue at Prepared, not BeginSync, before its files
            // arrive.
            backup.NotifyPreparedEvent += (s, e) => backup.Continue();
            backup.NotifyReceivedConfigDataEvent += (s, e) => lstFiles.Add(e.FilePath);
            backup.NotifyReceivedStoredDataEvent += (s, e) => lstFiles.Add(e.FilePath);
            backup.NotifyBulkReceivedEvent += (s, e) => bReceived = true;
            backup.BeginConnect();
            Assert.True(WaitFor(() => bReceived, 60000));
            // One received file per device store file, plus the configuration file.
            Assert.Equal(1 + m_device.StoreFiles.Count, lstFiles.Count);
            Assert.Contains(lstFiles, f => Path.GetFileName(f) == "static.db");
            // The first file received is the configuration, byte for byte as the device holds it.
            Assert.Equal(File.ReadAllBytes(m_device.ConfigFile), File.ReadAllBytes(lstFiles[0]));
            backup.Disconnect(true);
            backup.DeleteTempFiles();
        }

        [Fact]
        public void EditReachesTheUnit()
        {
            // Setting memory 3 as current is what the edit manager must pass on to the unit.
            DataStatic.SetCurrentMemoryNo(3, false);
            DataEditManager dem = new DataEditManager(Unit, true, false, false, false);
            dem.TargetIPAddress = IPAddress.Loopback;
            dem.BeginConnect();
            Assert.True(WaitFor(() => m_device.PresetNo == 3, 10000));
            // The preset change must reach the unit as an UpdatePresetNo edit.
            Assert.Contains(m_device.Edits, kv => kv.Key == (byte)DataEditCommand.UpdatePresetNo);
            dem.Disconnect(true);
        }

        [Fact]
        public void MemoryStoreAndTrashKeepTheLink()
        {
            DataEditManager dem = new DataEditManager(Unit, false, false, false, false);
            bool bConnected = false, bClosed = false;
            int nDone = 0;
            dem.NotifyConnectEvent += (s, e) => bConnected = true;
            dem.NotifyCloseEvent += (s, e) => bClosed = true;
            dem.NotifyReadyEndConnectEvent += (s, e) => nDone++;
            dem.TargetIPAddress = IPAddress.Loopback;
            dem.BeginConnect();
            Assert.True(WaitFor(() => bConnected, 10000));

            DataStatic.SetCurrentMemoryNo(4, false);
            // Storing memory 4 must run one send cycle, counted by ReadyEndConnect; a close also
            // ends the wait so that it can be reported below.
            DataParam.StoreAll(4, DateTime.UtcNow.ToFileTimeUtc());
            Assert.True(WaitFor(() => nDone == 1 || bClosed, 10000));
            // recalling the current memory again discards the edits: the unit recalls it as well
            m_device.PresetNo = 1;
            DataStatic.SetCurrentMemoryNo(4, true);
            Assert.True(WaitFor(() => nDone == 2 || bClosed, 10000));
            Assert.False(bClosed);
            Assert.Equal(4, m_device.PresetNo);
            // The store edit carries the memory number in its second byte.
            Assert.Contains(m_device.Edits, kv => kv.Key == (byte)DataEditCommand.ExecuteStore && kv.Value[1] == 4);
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
            // Both conditions are needed: the program connected, and the device received its
            // answer to the announced version.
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
            // Completion and abort both end the wait, and ErrorCode tells the two apart.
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
            // Waiting on either outcome keeps a wrong success from costing the full timeout.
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
            // The queue holds up to 1024 bytes, more than any frame written here.
            FIFOQueue fq = new FIFOQueue(1024);
            fq.Write(ary);
            return fq;
        }

        [Fact]
        public void SyncParserWaitsOnShortFramesAndRejectsRequests()
        {
            ParseDataSyncMessage p = new ParseDataSyncMessage();
            FIFOQueue fq = Queue(Encoding.ASCII.GetBytes("D01A"));
            // A partial frame is not an error: Parsing returns false and waits for more bytes.
            Assert.False(p.Parsing(fq));
            fq.Write(Encoding.ASCII.GetBytes("04\r\n"));
            // With the rest of the frame appended, the same parser completes it.
            Assert.True(p.Parsing(fq));
            Assert.Equal(DataSyncCommand.QueryUnitID, p.Command);
            Assert.Equal(new byte[] { 4 }, p.Data);

            // A frame whose first byte is 'U' instead of 'D' throws rather than waiting.
            Assert.ThrowsAny<Exception>(() => new ParseDataSyncMessage().Parsing(Queue(Encoding.ASCII.GetBytes("U01\r\n"))));
        }

        [Fact]
        public void EditParserRejectsWrongDirectionAndOverlongCounts()
        {
            // This four-byte frame is still incomplete to the parser, so it returns false.
            Assert.False(new ParseDataEditMessage().Parsing(Queue(new byte[] { (byte)'D', 0x52, (byte)'A', 0 })));
            // The same frame starting with 'U' throws even though it is complete.
            Assert.ThrowsAny<Exception>(() => new ParseDataEditMessage().Parsing(Queue(new byte[] { (byte)'U', 0x52, (byte)'A', 0, 2, 1, 1 })));
            // two 1-byte entries announced, one present
            Assert.ThrowsAny<Exception>(() => new ParseDataEditMessage().Parsing(Queue(new byte[] { (byte)'D', 0x52, (byte)'A', 0, 2, 2, 1 })));

            ParseDataEditMessage nak = new ParseDataEditMessage();
            // An 'N' in the third byte is still parsed, and its data remains readable.
            Assert.True(nak.Parsing(Queue(new byte[] { (byte)'D', 0x52, (byte)'N', 0, 2, 1, 9 })));
            Assert.Equal('N', nak.AckNak);
            Assert.Equal(9, nak.Data[0][0]);
        }

        [Fact]
        public void StatusAndConsoleParsersRejectWrongDirection()
        {
            FIFOQueue fq = Queue(new byte[] { (byte)'D', 0x15, 0, 0, 7, 7 });
            Assert.ThrowsAny<Exception>(() => new ParseDataStatusMessage().Parsing(fq));
            // The rejected frame is consumed from the queue, leaving it empty.
            Assert.Equal(0, fq.GetCount());

            Assert.ThrowsAny<Exception>(() => new ParseDataCMMessage().Parsing(Queue(new byte[] { (byte)'U', (byte)'1', 0, 0 })));
            // A second byte that is not a valid console digit throws as well.
            Assert.ThrowsAny<Exception>(() => new ParseDataCMMessage().Parsing(Queue(new byte[] { (byte)'D', (byte)'x', 0, 0 })));
            ParseDataCMMessage cm = new ParseDataCMMessage();
            // This frame is incomplete to the parser, so Parsing returns false instead of
            // throwing.
            Assert.False(cm.Parsing(Queue(new byte[] { (byte)'D', (byte)'1', 0, 1, 5 })));
        }

        [Fact]
        public void ConsoleParserTakesTheConsoleIDFromTheHeader()
        {
            ParseDataCMMessage cm = new ParseDataCMMessage();
            Assert.True(cm.Parsing(Queue(new byte[] { (byte)'D', (byte)'2', 0, 0 })));
            // The console ID comes from the header's second byte: '2' gives ID2.
            Assert.Equal(ConsoleIDType.ID2, cm.ConsoleID);
        }

        [Fact]
        public void FirmwareParserRejectsShortFrames()
        {
            // This parser works on a byte array passed to its constructor, and a two-byte frame
            // makes the constructor throw.
            Assert.ThrowsAny<Exception>(() => new ParseMessage(Encoding.ASCII.GetBytes("D1")));
            ParseMessage pm = new ParseMessage(Encoding.ASCII.GetBytes("D30A02\r\n"));
            Assert.Equal(FirmUpdateCommand.QueryCheckStatus, pm.Command);
            // The data bytes of the full frame are exposed after the command is read.
            Assert.Equal(new byte[] { 2 }, pm.Data);
        }
    }
}
