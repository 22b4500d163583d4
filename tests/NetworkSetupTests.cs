using System.Collections.Generic;
using System.Net;
using MELDARIA.FirmUpdate;
using MELDARIA.IPConfigHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXNetwork;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The IP setting wizard's jobs against the stand-in, through the classes its pages use (the
    /// pages themselves are WPF controls): the unit list from the IP search, the unit firmware
    /// update of the version check page.
    /// </summary>
    public class NetworkSetupTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceStub.Device m_device;

        public NetworkSetupTests(DeviceFixture fixture)
        {
            m_device = fixture.Device;
        }

        [Fact]
        public void IPSearchListsTheUnitAsValid()
        {
            // as TCPIPSetting.DoResultSearch: keep the units of this version's model, then sort
            // them into valid and invalid by address (the network check needs IPSettingDlg, a
            // window)
            TCPIPSettingCollection tscTarget = new TCPIPSettingCollection();
            bool bDone = false;
            IPConfig.Search(IPAddress.Loopback, (cfg) => {
                if (cfg == null)
                {
                    bDone = true;
                }
                else if (cfg.ModelName == LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP))
                {
                    tscTarget.Add(new TCPIPSettingInfo(cfg));
                }
            });
            Assert.True(NetworkTests.WaitFor(() => bDone, 10000));

            TCPIPSettingCollection tscValid = new TCPIPSettingCollection(), tscInvalid = new TCPIPSettingCollection();
            tscTarget.RemoveConflict(tscValid, tscInvalid);
            Assert.Empty(tscInvalid);
            TCPIPSettingInfo tsi = Assert.Single(tscValid);
            Assert.Equal(m_device.MACAddress, tsi.MACAddress);
            Assert.Equal(IPAddress.Loopback, tsi.HostAddress);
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
        }
    }
}
