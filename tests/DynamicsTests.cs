/*
 * Checks the editors' logic objects against unit ID3's parameter tables after building, once per
 * process, a unit whose inputs and outputs are in use. Most tests set a value on an object and
 * then read it back, either from the raw column through two helpers or from a new object built on
 * the same RID. This proves that the setter wrote the table. The range tests push values past
 * their limits and read back the clamped value. The stereo tests turn on the link for input 1 and
 * check that a write reaches the paired channel. They then turn the link off in a finally block,
 * because the config database is shared by every test.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.MatrixCtrl.Logic;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The editors' logic objects (compressor/leveler, automix, NOM, fader, mute, trim, selector)
    /// against the unit's SQLite tables: a value set on an object is in the table, so a new object
    /// on the same row reads it back; then the objects' range and stereo-link rules.
    /// Unit ID3's database is used so that other areas' tests on ID1 and ID2 are not disturbed; the
    /// collection is the unit config one, whose tests initialize every unit.
    /// </summary>
    [Collection("Unit config DB")]
    public class DynamicsTests
    {
        private const UnitIDType Unit = UnitIDType.ID3;
        private static readonly object s_lock = new object();
        private static bool s_bInitialized;

        /// <summary>
        /// xUnit makes a new instance for each test, so the static flag and lock make only the
        /// first constructor build the unit.
        /// </summary>
        public DynamicsTests()
        {
            lock (s_lock)
            {
                if (!s_bInitialized)
                {
                    // a new unit, as LANVEMEXDocument creates it, with inputs 1-6 and outputs 1-2
                    // in use (one channel pair a slot position)
                    DateTime dtNow = DateTime.UtcNow;
                    DataConfig.GetDB(Unit).Initialize(dtNow);
                    DataStatic.GetDB(Unit).Initialize(dtNow);
                    DataParam.GetDB(Unit).Initialize(dtNow);
                    // The unit's existing channel keys are reused, and the first four are given
                    // new areas; each ChannelInfo names the first channel of a pair, so Input 1, 3
                    // and 5 cover inputs 1-6 and Output 1 covers outputs 1-2.
                    ChannelAttribute[] keys = DataConfig.GetDB(Unit).GetChannelInfo().Keys.ToArray();
                    DataConfig.GetDB(Unit).SetChannelInfo(new ChannelInfoCollection {
                        { keys[0], new ChannelInfo(CHAREA.Input, 1) },
                        { keys[1], new ChannelInfo(CHAREA.Input, 3) },
                        { keys[2], new ChannelInfo(CHAREA.Input, 5) },
                        { keys[3], new ChannelInfo(CHAREA.Output, 1) } });
                    DataTests.ApplyChannelInfo(Unit, dtNow);
                    DataTests.CompleteLoading(Unit);
                    s_bInitialized = true;
                }
            }
        }

        /// <summary>
        /// Finds a row by CHAREA and CH and returns the first RID that matches; the cast to
        /// DataBase reaches the overload that takes a where dictionary, and indexing [0] throws if
        /// no row matches.
        /// </summary>
        private static int RidOf(DataParam.TableName table, CHAREA nChArea, int nChannel)
        {
            var where = new Dictionary<string, object>();
            where["CHAREA"] = nChArea;
            where["CH"] = nChannel;
            return ((DataBase)DataParam.GetDB(Unit)).GetInt32Value(table.ToString(), "RID", where)[0];
        }

        private static int ColumnOf(DataParam.TableName table, string sColumn, int nRID)
        {
            // The -9999 argument is a value none of the assertions expects.
            return DataParam.GetDB(Unit).GetInt32Value(table.ToString(), sColumn, -9999, nRID);
        }

        // ---- jobs: an editor's change is stored in the unit's table ----

        [Fact]
        public void CompLevelerThresholdChangeIsStoredInCompLevelerTable()
        {
            var lst = new CompLevelerObjCollection(Unit);
            CompLevelerObj obj = lst.QueryCompLevelerObj(CHAREA.Input, 3);
            // the row's send flag, which the network side sends when online, is raised too
            bool bSendFlagged = false;
            // An anonymous method with no parameter list fits the EventHandler signature and only
            // records that the event fired.
            EventHandler<RowUpdatedEventArgs> handler = delegate { bSendFlagged = true; };
            DataParam.GetDB(Unit).SendFlagUpdated += handler;
            // The finally block removes the handler even if the setter throws, so later writes by
            // other tests do not set this test's flag.
            try
            {
                obj.CompThresh = 5;
            }
            finally
            {
                DataParam.GetDB(Unit).SendFlagUpdated -= handler;
            }
            // The value is checked twice: once in the raw C_THRESH column and once through a new
            // object on the same RID.
            Assert.Equal(5, ColumnOf(DataParam.TableName.DBCompLeveler, "C_THRESH", obj.RID));
            Assert.Equal(5, new CompLevelerObj(Unit, obj.RID).CompThresh);
            Assert.True(bSendFlagged);
            lst.Detach();
        }

        [Fact]
        public void AutomixGateThresholdChangeIsStoredInAutomixTable()
        {
            var lst = new AutomixObjCollection(Unit);
            AutomixObj obj = lst.QueryAutomixObj(3);
            obj.GateThresh = -12;
            Assert.Equal(-12, ColumnOf(DataParam.TableName.DBAutomix, "G_THRESH", obj.RID));
            lst.Detach();
        }

        [Fact]
        public void NOMAttnChangeIsStoredInNOMAttnTable()
        {
            var lst = new NOMAttnObjCollection(Unit);
            NOMAttnObj obj = lst.QueryNOMAttnObj()[0];
            obj.Attn = 6;
            Assert.Equal(6, new NOMAttnObj(Unit, obj.RID).Attn);
            lst.Detach();
        }

        [Fact]
        public void FaderGainChangeIsStoredInFaderTable()
        {
            int nRID = RidOf(DataParam.TableName.DBFader, CHAREA.AudioBus, 1);
            new FaderObj(Unit, nRID).FaderGain = -100;
            Assert.Equal(-100, new FaderObj(Unit, nRID).FaderGain);
        }

        [Fact]
        public void MuteChangeIsStoredInMuteTable()
        {
            int nRID = RidOf(DataParam.TableName.DBMute, CHAREA.Output, 2);
            // Each write and read uses a new MuteObj, so both states come from the table, and the
            // row is left unmuted.
            new MuteObj(Unit, nRID).IsMutingOn = true;
            Assert.True(new MuteObj(Unit, nRID).IsMutingOn);
            new MuteObj(Unit, nRID).IsMutingOn = false;
            Assert.False(new MuteObj(Unit, nRID).IsMutingOn);
        }

        [Fact]
        public void TrimGainChangeIsStoredInTrimTable()
        {
            // trim rows are keyed by input channel only
            var where = new Dictionary<string, object> { { "CH", 5 } };
            int nRID = ((DataBase)DataParam.GetDB(Unit)).GetInt32Value(DataParam.TableName.DBTrim.ToString(), "RID", where)[0];
            new TrimObj(Unit, nRID).TrimGain = 30;
            Assert.Equal(30, new TrimObj(Unit, nRID).TrimGain);
        }

        [Fact]
        public void SelectorInputChangeIsStoredInSelectorTable()
        {
            var lst = new SelectorObjCollection(Unit);
            SelectorObj obj = lst[0];
            obj.SrcChannel = 3;
            Assert.Equal(3, new SelectorObj(Unit, obj.RID).SrcChannel);
        }

        [Fact]
        public void MatrixCrossPointChangeIsStoredInMatrixTable()
        {
            var lst = new MatrixObjCollection(Unit);
            MatrixSubObj sub = lst.QueryMatrixObj(CHAREA.Input, 1, CHAREA.AudioBus)[0].GetSubObject(1);
            sub.IsMatrixOn = true;
            sub.Gain = -10;
            // The first collection is detached before a second one is built, so sub2 reads the
            // stored cross-point rather than the same in-memory object.
            lst.Detach();

            var lst2 = new MatrixObjCollection(Unit);
            MatrixSubObj sub2 = lst2.QueryMatrixObj(CHAREA.Input, 1, CHAREA.AudioBus)[0].GetSubObject(1);
            Assert.True(sub2.IsMatrixOn);
            Assert.Equal(-10, sub2.Gain);
            lst2.Detach();
        }

        // ---- rules: ranges ----

        [Fact]
        public void DynamicsValuesAreClampedToTheirRanges()
        {
            var lstCL = new CompLevelerObjCollection(Unit);
            CompLevelerObj cl = lstCL.QueryCompLevelerObj(CHAREA.Input, 4);
            // Writes of 100 and -100 are past both ends of the range and come back as
            // MAX_COMP_THRESH and MIN_COMP_THRESH.
            cl.CompThresh = 100;
            Assert.Equal(CompLevelerObj.MAX_COMP_THRESH, cl.CompThresh);
            cl.CompThresh = -100;
            Assert.Equal(CompLevelerObj.MIN_COMP_THRESH, cl.CompThresh);
            lstCL.Detach();

            var lstAM = new AutomixObjCollection(Unit);
            AutomixObj am = lstAM.QueryAutomixObj(4);
            am.GateThresh = 25;
            Assert.Equal(20, am.GateThresh);
            lstAM.Detach();

            var lstNOM = new NOMAttnObjCollection(Unit);
            NOMAttnObj nom = lstNOM.QueryNOMAttnObj()[0];
            // The NOM attenuation is kept within 0 to 20: 25 reads back as 20 and -3 as 0.
            nom.Attn = 25;
            Assert.Equal(20, nom.Attn);
            nom.Attn = -3;
            Assert.Equal(0, nom.Attn);
            lstNOM.Detach();
        }

        [Fact]
        public void MatrixGainIsClampedAndLeavesTheOtherCrossPointsOfItsRow()
        {
            var lst = new MatrixObjCollection(Unit);
            MatrixObj row = lst.QueryMatrixObj(CHAREA.Input, 3, CHAREA.AudioBus)[0];
            row.GetSubObject(0).IsMatrixOn = true;
            row.GetSubObject(0).Gain = -5;
            // A gain of -100 clamps to -70, which is shown as minus infinity, and a gain of 6
            // clamps to 0; setting the gain does not switch the cross-point on.
            row.GetSubObject(2).Gain = -100;
            Assert.Equal(-70, row.GetSubObject(2).Gain);
            Assert.Equal("-\u221e", row.GetSubObject(2).GainText);
            row.GetSubObject(2).Gain = 6;
            Assert.Equal(0, row.GetSubObject(2).Gain);
            Assert.True(row.GetSubObject(0).IsMatrixOn);
            Assert.Equal(-5, row.GetSubObject(0).Gain);
            Assert.False(row.GetSubObject(2).IsMatrixOn);
            lst.Detach();
        }

        [Fact]
        public void CompLevelerTypeChangeStoresTheType()
        {
            var lst = new CompLevelerObjCollection(Unit);
            CompLevelerObj obj = lst.QueryCompLevelerObj(CHAREA.Input, 4);
            // The first call changes the type and returns true; the second asks for the type
            // already set and returns false.
            Assert.True(obj.SetCompLevelerTypeNo(CompLevelerObj.CompLevelerTypeNo.Leveler));
            Assert.False(obj.SetCompLevelerTypeNo(CompLevelerObj.CompLevelerTypeNo.Leveler));
            Assert.Equal(CompLevelerObj.CompLevelerTypeNo.Leveler, new CompLevelerObj(Unit, obj.RID).GetCompLevelerTypeNo());
            lst.Detach();
        }

        // ---- rules: stereo link ----

        [Fact]
        public void StereoLinkedChannelGetsTheSameChangeOnItsPair()
        {
            ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Input, 1);
            DataConfig.GetDB(Unit).SetStereoCfg(new Dictionary<ChannelAreaInfo, bool> { { cai, true } });
            try
            {
                var lst = new CompLevelerObjCollection(Unit);
                // Objects made after the link is set see it: channel 1 writes channel 2 too.
                CompLevelerObj ch1 = new CompLevelerObj(Unit, lst.QueryCompLevelerObj(CHAREA.Input, 1).RID);
                ch1.CompGain = -9;
                Assert.Equal(-9, lst.QueryCompLevelerObj(CHAREA.Input, 2).CompGain);
                lst.Detach();
            }
            finally
            {
                // Unlinking in finally restores input 1 even if an assertion fails, so later tests
                // on the shared unit see it unlinked.
                DataConfig.GetDB(Unit).SetStereoCfg(new Dictionary<ChannelAreaInfo, bool> { { cai, false } });
            }
        }

        [Fact]
        public void UnlinkedChannelLeavesItsNeighbourAlone()
        {
            var lst = new CompLevelerObjCollection(Unit);
            CompLevelerObj ch5 = lst.QueryCompLevelerObj(CHAREA.Input, 5);
            int nBefore = lst.QueryCompLevelerObj(CHAREA.Input, 6).CompGain;
            // The value written always differs from channel 6's current gain. For example, if
            // channel 6 holds -5, channel 5 gets -6, so a copied write would show up as a change.
            ch5.CompGain = nBefore == -5 ? -6 : -5;
            Assert.Equal(nBefore, lst.QueryCompLevelerObj(CHAREA.Input, 6).CompGain);
            lst.Detach();
        }
    }
}
