using System;
using System.IO;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.WPFHelper;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The common helpers as the parts use them: a device reply that arrives in pieces through the
    /// receive queue (big-endian length), and settings kept in the program's profile.
    /// </summary>
    public class CommonTests
    {
        [Fact]
        public void EditReplyArrivingInPiecesParsesWhenComplete()
        {
            FIFOQueue fq = new FIFOQueue(4096);
            ParseDataEditMessage parser = new ParseDataEditMessage();

            // 'D', QueryPresetNo, 'A', contents length 2 (big-endian), count 1, preset 5.
            fq.Write(new byte[] { (byte)'D', 0x52, (byte)'A' });
            Assert.False(parser.Parsing(fq));
            fq.Write(new byte[] { 0x00, 0x02, 0x01 });
            Assert.False(parser.Parsing(fq));
            fq.Write(new byte[] { 0x05, (byte)'D' });
            Assert.True(parser.Parsing(fq));

            Assert.Equal(DataEditCommand.QueryPresetNo, parser.Command);
            Assert.Equal(2, parser.ContentsLength);
            Assert.Equal(1, parser.DataNum);
            Assert.Equal(new byte[] { 0x05 }, parser.Data[0]);
            // The first byte of the next message stays queued.
            Assert.Equal(1, fq.GetCount());
        }

        [Fact]
        public void DelaySettingsAreWrittenToTheProgramsProfile()
        {
            string sApp = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
            DelaySettings settings = DelaySettings.GetInstance();
            double dTemperature = settings.Temperature;
            DELAYUNIT nDelayUnit = settings.DelayUnit;
            try
            {
                settings.Temperature = 21.5;
                settings.DelayUnit = DELAYUNIT.feet;
                Assert.Equal(21500, ProfileHelper.GetProfileInt(sApp, "DelaySettings", "DelayTemperature3", 0));
                Assert.Equal("feet", ProfileHelper.GetProfileString(sApp, "DelaySettings", "DelayUnit", ""));
                // A key never written gives the caller's default.
                Assert.Equal(7, ProfileHelper.GetProfileInt(sApp, "DelaySettings", "NoSuchKey", 7));
            }
            finally
            {
                settings.Temperature = dTemperature;
                settings.DelayUnit = nDelayUnit;
            }
        }
    }
}
