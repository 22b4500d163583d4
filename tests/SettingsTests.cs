using System;
using System.IO;
using System.Linq;
using System.Net;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The settings all units share (user level and passcode, consoles, console and function key
    /// names, function keys, memory names) in a project without unit ID1: opened from a file, and
    /// then with ID1 created again. Each unit keeps a copy; the project's unit is ID2. Every unit
    /// is initialized again afterwards, as the other classes of the collection expect.
    /// </summary>
    [Collection("Unit config DB")]
    public class SettingsTests : IDisposable
    {
        private const UnitIDType Unit = UnitIDType.ID2;
        private const ConsoleIDType Console = ConsoleIDType.ID1;
        private static readonly byte[] s_aryPasscode = Enumerable.Range(1, DataConst.M_PASSCODESIZE).Select(i => (byte)i).ToArray();
        private static readonly ConsoleFuncSwAssign s_cfsa = new ConsoleFuncSwAssign(CFSFunction.FaderLayer, 3, 0);

        public void Dispose()
        {
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                DataStatic.GetDB(nUnitID).Delete();
                DataStatic.GetDB(nUnitID).Initialize(DateTime.Now);
            }
        }

        /// <summary>
        /// A project whose only unit is ID2 with the shared settings made through the Settings
        /// dialogs, saved and opened again the way LANVEMEXDocument.Close and OpenFile do it
        /// (every unit emptied, then the file's units loaded).
        /// </summary>
        private static void OpenProjectWithoutID1()
        {
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                DataStatic.GetDB(nUnitID).Delete();
            }
            DataStatic.GetDB(Unit).Initialize(DateTime.UtcNow);
            DataStatic.SetUserLevelOn(true);
            DataStatic.SetPasscodeData(s_aryPasscode);
            DataStatic.SetEnableConsoleID(Console, true);
            DataStatic.SetConsoleName(Console, "FOH");
            DataStatic.SetConsoleFuncSwInfo(Console, 2, new ConsoleFuncSwInfo(s_cfsa, "Layer 3"));
            DataStatic.SetMemoryNames(new System.Collections.Generic.Dictionary<int, string> { { 5, "Speech" } });

            MemoryStream ms = new MemoryStream();
            DataStatic.GetDB(Unit).Save(ms, DataConst.FileVersion);
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                DataStatic.GetDB(nUnitID).Delete();
            }
            DataStatic.DeleteStatic();
            ms.Position = 0;
            DataStatic.GetDB(Unit).Load(ms, DataConst.FileVersion);
            DataStatic.GetDB(Unit).OnCompleteLoading();
            DataStatic.OnCompleteLoadingAll();
        }

        private static void AssertSharedSettings()
        {
            Assert.True(DataStatic.IsUserLevelOn());
            Assert.Equal(s_aryPasscode, DataStatic.GetPasscodeData());
            Assert.True(DataStatic.IsEnableConsoleID(Console));
            Assert.Equal("FOH", DataStatic.GetConsoleName(Console));
            ConsoleFuncSwInfo cfsi = DataStatic.GetConsoleFuncSwInfo(Console, 2);
            Assert.Equal(s_cfsa, cfsi.CFSA);
            Assert.Equal("Layer 3", cfsi.Name);
            Assert.Equal("Speech", DataStatic.GetMemoryNames()[5]);
        }

        [Fact]
        public void ProjectWithoutID1ReadsItsSharedSettings()
        {
            OpenProjectWithoutID1();

            Assert.False(DataStatic.IsExistingUnitID(UnitIDType.ID1));
            AssertSharedSettings();
        }

        [Fact]
        public void UnitCreatedLaterTakesTheSharedSettings()
        {
            OpenProjectWithoutID1();

            // LANVEMEXDocument.CreateUnit: the new unit's tables are initialized, then the shared
            // settings are copied from an existing unit. ID1 is then the first unit, read first.
            DataStatic.GetDB(UnitIDType.ID1).Initialize(DateTime.UtcNow);
            DataStatic.CloneSetup(UnitIDType.ID1, Unit);

            Assert.True(DataStatic.GetDB(UnitIDType.ID1).HasSameUnitGlobalData(Unit));
            AssertSharedSettings();
        }
    }

    /// <summary>
    /// A VCA (fader module) assignment made in the VCA setting reaches the device stand-in
    /// through the edit connection. The stand-in's unit is NetworkTests.Unit.
    /// </summary>
    public class SettingsSendTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceStub.Device m_device;

        public SettingsSendTests(DeviceFixture fixture)
        {
            m_device = fixture.Device;
        }

        [Fact]
        public void VCAAssignmentIsSentToTheUnit()
        {
            DataEditManager dem = new DataEditManager(NetworkTests.Unit, false, false, false, false);
            dem.TargetIPAddress = IPAddress.Loopback;
            bool bConnected = false;
            dem.NotifyConnectEvent += (s, e) => bConnected = true;
            dem.BeginConnect();
            Assert.True(NetworkTests.WaitFor(() => bConnected, 10000));

            // FaderModuleAssignCtrl.Apply: VCA IN row 3 of the slot 7 module takes input 2
            DataStatic.GetDB(NetworkTests.Unit).SetFaderModuleAssignChannelAreaInfo(PhysicalNo.Slot7, 3,
                ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Input, 2));

            Assert.True(NetworkTests.WaitFor(() => m_device.Edits.Any(kv => kv.Key == (byte)DataEditCommand.UpdateFaderModuleAssign), 10000));
            dem.Disconnect(true);
        }
    }
}
