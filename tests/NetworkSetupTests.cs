using System.IO;
using System.Linq;
using System.Net;
using MELDARIA.FirmUpdate;
using MELDARIA.IPConfigHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.LANVEMEXNetwork;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The IP setting wizard's jobs against the stand-in (127.0.0.1, and 127.0.0.2 out of the
    /// search's reach), through the classes its pages use (the pages themselves are WPF
    /// controls): the unit list from the IP search and by address through the version check, the
    /// unit firmware update of the version check page.
    /// </summary>
    public class NetworkSetupTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceStub.Device m_device;

        public NetworkSetupTests(DeviceFixture fixture)
        {
            m_device = fixture.Device;
        }

        [Fact]
        public void WizardTakesTheUnitsFoundAndAddedThroughTheVersionCheck()
        {
            string sUnit = LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP);
            IPAddress ipaSecond = IPAddress.Parse("127.0.0.2");
            using (DeviceStub.Device second = new DeviceStub.Device(ipaSecond, Path.Combine(m_device.DataDir, "second")))
            {
                second.Start();

                // TCPIPSetting: the IP search keeps the units of this version's model
                // (DoResultSearch); a unit outside the search's reach is added by its address
                // when it answers the ID query (DoResultIDConfig)
                TCPIPSettingCollection tscTarget = new TCPIPSettingCollection();
                bool bDone = false;
                IPConfig.Search(IPAddress.Loopback, (cfg) => {
                    if (cfg == null) bDone = true;
                    else if (cfg.ModelName == sUnit) tscTarget.Add(new TCPIPSettingInfo(cfg));
                });
                Assert.True(NetworkTests.WaitFor(() => bDone, 10000));
                IDConfig idc = null;
                new IDConfig(ipaSecond, (c, b) => { if (b) idc = c; });
                Assert.True(NetworkTests.WaitFor(() => idc != null, 10000));
                TCPIPSettingInfo tsiAdded = new TCPIPSettingInfo(new TOAIPCFG(idc.HostAddress));
                tsiAdded.SetSystemName(sUnit);
                tscTarget.Add(tsiAdded);
                // (the network check of the page needs IPSettingDlg, a window)
                TCPIPSettingCollection tscDraft = new TCPIPSettingCollection(), tscInvalid = new TCPIPSettingCollection();
                tscTarget.RemoveConflict(tscDraft, tscInvalid);
                Assert.Empty(tscInvalid);

                // VersionCheck.BeginSearch: each unit's version, into the list that the ID page
                // and OK read
                TCPIPSettingCollection tscAfter = new TCPIPSettingCollection();
                int nPending = 0;
                foreach (TCPIPSettingInfo tsi in tscDraft.Where(t => t.SystemName == sUnit))
                {
                    nPending++;
                    new VersionConfig(tsi.meldariaIPCFG, (c, b) => {
                        nPending--;
                        if (b) tscAfter.Add(new TCPIPSettingInfo(c.ResultConfig) { VersionNo = c.VersionNo });
                    });
                }
                Assert.True(NetworkTests.WaitFor(() => nPending == 0, 10000));
                Assert.Equal(new[] { IPAddress.Loopback, ipaSecond }, tscAfter.Select(t => t.HostAddress).OrderBy(a => a.ToString()));
                Assert.All(tscAfter, t => Assert.Equal(sUnit, t.SystemName));
                Assert.All(tscAfter, t => Assert.Equal(m_device.VersionNo, t.VersionNo));
            }
        }

        [Fact]
        public void UnitFirmwareUpdateEndsInSuccess()
        {
            FirmUpdateManagerFor2008SP fm = new FirmUpdateManagerFor2008SP(IPAddress.Loopback, 2011);
            bool bDone = false;
            fm.NotifyCompletedEvent += (s, e) => bDone = true;
            fm.NotifyAbortedEvent += (s, e) => bDone = true;
            fm.BeginConnect();
            Assert.True(NetworkTests.WaitFor(() => bDone, 60000));
            Assert.Equal(ERRORCODE.SUCCESS, fm.ErrorCode);
            Assert.NotNull(m_device.Firmware);

            // VersionCheck.BeginFinalize: the restarted unit is connected once more, for no unit
            // of the document
            DataConnectManager dc = NetworkTests.Connect(UnitIDType.NONE);
            dc.ReleasePCConnection();
            dc.Disconnect(true);
        }
    }
}
