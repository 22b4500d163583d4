using System;
using System.Collections.Generic;
using System.Linq;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXUnitConfig;
using MELDARIA.DataGridSetting;
using MELDARIA.SettingWindow;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The unit config and setting dialogs: what OK stores, through the objects the dialogs fill
    /// and the unit tables they store to (the dialogs themselves are WPF windows), then the rules
    /// those dialogs rest on. The static tables are shared by every unit, so each unit's
    /// DataStatic and DataConfig are initialized once.
    /// </summary>
    [Collection("Unit config DB")]
    public class UnitConfigTests
    {
        private static readonly object s_lock = new object();
        private static bool s_bInitialized;

        private static UnitIDType Unit
        {
            get { return DataConst.UnitIDEnumeration().First(); }
        }

        public UnitConfigTests()
        {
            lock (s_lock)
            {
                if (!s_bInitialized)
                {
                    foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                    {
                        DataConfig.GetDB(nUnitID).Initialize(DateTime.Now);
                        DataStatic.GetDB(nUnitID).Initialize(DateTime.Now);
                    }
                    s_bInitialized = true;
                }
            }
        }

        // ---- jobs: what the dialog's OK stores is read back from the unit's tables ----

        [Fact]
        public void UnitConfigCobraNetChannelUseIsStoredInChannelTable()
        {
            // CobraNetConfig page: the area chosen for a CobraNet channel goes through
            // ModifyCobraNetAssignInfo and ApplyChannelInfo, so a fresh UnitConfigParam reads it back.
            ChannelAttribute ca = ChannelAttribute.GetAttribute(DataConst.CobraNetEnumeration().First(), 0);
            UnitConfigParam ucp = new UnitConfigParam(Unit);
            CHAREA nNewArea = ucp.ChannelInfo[ca].ChArea == CHAREA.COBRAInput ? CHAREA.CobraBus : CHAREA.COBRAInput;

            Assert.True(ucp.ModifyCobraNetAssignInfo(new Dictionary<ChannelAttribute, CHAREA> { { ca, nNewArea } }));
            ucp.ApplyChannelInfo();

            Assert.Equal(nNewArea, new UnitConfigParam(Unit).ChannelInfo[ca].ChArea);
        }

        [Fact]
        public void UnitConfigCrossoverCombinationIsCopiedIntoUnitParameters()
        {
            // XoverComb page: the result collection is copied into the unit's crossover info.
            UnitConfigParam ucp = new UnitConfigParam();
            XoverCombinationCollection xcc = ThreeWaySet(5);
            foreach (int nChannel in xcc.Keys)
            {
                ucp.XoverCombInfo[nChannel] = new XoverCombination("Channel " + nChannel, nChannel, BOXTYPE.NONE, 0, 0, 0, 0, false, string.Empty);
            }

            xcc.CopyTo(ucp.XoverCombInfo);

            Assert.Equal(3, ucp.XoverCombInfo[6].CombinationNum);
            Assert.Equal(1, ucp.XoverCombInfo[6].ChOffset);
            Assert.True(ucp.XoverCombInfo.IsCombinationHead(5));
        }

        [Fact]
        public void UnitConfigIOPageGivesNewCardsFiltersOnTheirDspAndKeepsThem()
        {
            // The first example unit: AD1 in Slot1 (DSP0) and DA1 in Slot5 (DSP1). Leaving the IO
            // page (IOConfig.OnSetInactive) gives each new input 6 filters and each new output 12;
            // leaving it again (Back, then Next) keeps them, and the filter page's budgets count them.
            UnitConfigParam ucp = NewUnitConfig();
            Dictionary<PhysicalNo, LANVEMEXCard> dicCards = IOPageResult(LANVEMEXCard.D_2000_AD1, LANVEMEXCard.D_2000_DA1);

            ucp.ModifyPhysicalInfo(dicCards);
            ucp.ModifyPhysicalInfo(dicCards);

            Assert.All(Enumerable.Range(1, 4), ch => Assert.Equal(6, ucp.FilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Input, ch)]));
            Assert.All(Enumerable.Range(1, 4), ch => Assert.Equal(12, ucp.FilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, ch)]));
            Assert.Equal(216 - 4 * 6, UnitConfigParam.CalcDSP0FilterNum(ucp.ChannelInfo, ucp.FilterNums));
            Assert.Equal(192 - 4 * 12, UnitConfigParam.CalcDSP1FilterNum(ucp.ChannelInfo, ucp.FilterNums));
        }

        [Fact]
        public void UnitConfigBusCountIsStored()
        {
            // The IO page's bus list sets AudioBusNum; ApplyUnitConfig stores it through
            // ApplyBusInfo, and Unit Config reopened and the bus channels show it.
            UnitConfigParam ucp = new UnitConfigParam(Unit);
            ucp.AudioBusNum = 16;

            ucp.ApplyBusInfo();

            Assert.Equal(16, new UnitConfigParam(Unit).AudioBusNum);
            Assert.Equal(16, DataConfig.GetDB(Unit).ChannelEnumeration(CHAREA.AudioBus).Count());
        }

        [Fact]
        public void UnitConfigStereoPageListsTheBusPairs()
        {
            // The first example unit's 16 buses: the Stereo page's bus column (StereoCfgCollection
            // area 2) has a row for each bus pair of the IO page's bus count.
            UnitConfigParam ucp = NewUnitConfig();
            ucp.AudioBusNum = 16;

            StereoCfgCollection scc = new StereoCfgCollection(ucp, 2);

            Assert.Equal(Enumerable.Range(0, 8).Select(n => 2 * n + 1), scc.Select(sci => sci.ChannelInfo.Channel));
            Assert.All(scc, sci => Assert.Equal(CHAREA.AudioBus, sci.ChannelInfo.ChArea));
        }

        [Fact]
        public void CrossoverSetStoredByUnitConfigGetsItsChannelObjects()
        {
            StoreThreeWayCrossover();

            // D2KSPUnit.CreateXoverChnlObj: each output channel gets the object of the first
            // crossover box with rows; GetXoverBoxType and the XoverManager's view read them.
            XoverChnlObjCollection lst = new XoverChnlObjCollection(Unit);
            foreach (int nChannel in DataConfig.GetDB(Unit).ChannelEnumeration(CHAREA.Output))
            {
                XoverChnlObj obj = DataConst.XoverBoxEnumeration()
                    .Select(nBoxType => XoverChnlObj.CreateXoverChnlObj(Unit, nChannel, nBoxType)).FirstOrDefault(o => o != null);
                if (obj != null)
                {
                    lst.Add(obj);
                }
            }

            Assert.Equal(BOXTYPE.CMB_XOVER5, lst.QueryEQChnlObj(CHAREA.Output, 6).BoxType);
            List<XoverChnlObj> lstSet = lst.QueryEQChnlList(BOXTYPE.CMB_XOVER5);
            Assert.Equal(new[] { 5, 6, 7 }, lstSet.Select(o => o.Channel));
            Assert.Null(lstSet[0].HPFObject[0]);
            Assert.Equal(500.0, lstSet[0].LPFObject[0].Freq, 1);
            Assert.Equal(500.0, lstSet[1].HPFObject[0].Freq, 1);
            Assert.Equal(2900.0, lstSet[1].LPFObject[0].Freq, 1);
            Assert.Null(lstSet[2].LPFObject[0]);
            Assert.NotNull(lstSet[2].Gain);
        }

        [Fact]
        public void CrossoverSetStoredByUnitConfigIsReadBackWhenReopened()
        {
            StoreThreeWayCrossover();

            XoverCombinationCollection xcc = new UnitConfigParam(Unit).XoverCombInfo;

            Assert.All(new[] { 5, 6, 7 }, ch => Assert.Equal(BOXTYPE.CMB_XOVER5, xcc[ch].BoxType));
            Assert.Equal(new[] { 0, 1, 2 }, new[] { 5, 6, 7 }.Select(ch => xcc[ch].ChOffset));
            Assert.Equal(new[] { 0, 1, 1 }, new[] { 5, 6, 7 }.Select(ch => xcc[ch].HPFNum));
            Assert.Equal(new[] { 1, 1, 0 }, new[] { 5, 6, 7 }.Select(ch => xcc[ch].LPFNum));
            Assert.Equal(3, xcc[7].CombinationNum);
            Assert.Equal(0, xcc[8].CombinationNum);
        }

        [Fact]
        public void CrossoverSetStoredByUnitConfigIsSentOnEveryChannel()
        {
            StoreThreeWayCrossover();

            // DataEditManager's send of all parameters: every channel of the set gets its gain
            // and delay row flagged.
            DataParam dbParam = DataParam.GetDB(Unit);
            string sTable = DataParam.TableName.DBXoverGainDelay.ToString();
            dbParam.ResetSendFlag(sTable, null);
            dbParam.SetSendFlagForAll();

            Assert.Equal(3, dbParam.GetSendEID(sTable).Count);
        }

        [Fact]
        public void SecurityUserLevelPasscodeAndProtectionAreStored()
        {
            // PasswordSettingDialog hands on a 16-byte passcode.
            byte[] aryPasscode = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            DataStatic.SetUserLevelOn(true);
            DataStatic.SetPasscodeData(aryPasscode);
            DataStatic.SetProtectedLevel(SecurityTarget.UnitConfig, ProtectionLevel.High);

            Assert.True(DataStatic.IsUserLevelOn());
            Assert.Equal(aryPasscode, DataStatic.GetPasscodeData());
            Assert.Equal(ProtectionLevel.High, DataStatic.GetProtectedLevel(SecurityTarget.UnitConfig));
        }

        [Fact]
        public void ChangeSafeUsePowerOnMemoryAndPresetsAreStored()
        {
            int nMemory = DataConst.MemoryEnumeration().Last();
            ChangeSafeGroup nGroup = DataConst.ChangeSafeGroupEnumeration().First();
            Dictionary<int, Dictionary<ChangeSafeGroup, bool>> dicPresets = new Dictionary<int, Dictionary<ChangeSafeGroup, bool>>();
            foreach (int nMem in DataConst.MemoryEnumeration())
            {
                dicPresets[nMem] = DataConst.ChangeSafeGroupEnumeration().ToDictionary(g => g, g => nMem == nMemory && g == nGroup);
            }

            DataStatic.EnableChangeSafe(true);
            DataStatic.SetPowerOnMemoryNo(nMemory);
            DataStatic.SetChangeSafePreset(dicPresets);

            Assert.True(DataStatic.IsChangeSafeEnabled());
            Assert.Equal(nMemory, DataStatic.GetPowerOnMemoryNo());
            Assert.True(DataStatic.GetChangeSafePresets(nMemory)[nGroup]);
            Assert.True(DataStatic.HasChangeSafePresets(nMemory));
        }

        [Fact]
        public void ContactClosureAssignmentIsStoredPerPin()
        {
            PhysicalNo nSlot = DataConst.ControlSlotEnumeration().First();
            ContactClosureInfo cci = new ContactClosureInfo((CCFunction)2, 1, 0, 3, 4);

            DataStatic.GetDB(Unit).SetContactClosureInfo(nSlot, true, 2, cci);

            Assert.Equal(cci, DataStatic.GetDB(Unit).GetContactClosureInfo(nSlot, true, 2));
        }

        [Fact]
        public void CobraNetBundleNumberIsStoredPerCobraNetSlot()
        {
            // The bundle setting lists only CobraNet ports that the unit config assigns.
            PhysicalNo nCobra = DataConst.CobraNetEnumeration().First();
            UnitConfigParam ucp = new UnitConfigParam(Unit);
            ucp.ModifyCobraNetAssignInfo(new Dictionary<ChannelAttribute, CHAREA> { { ChannelAttribute.GetAttribute(nCobra, 0), CHAREA.COBRAInput } });
            ucp.ApplyChannelInfo();
            BundleNoObj obj = new BundleNoObj(Unit, nCobra, 1234);

            DataStatic dsc = DataStatic.GetDB(Unit);
            dsc.SetCobraBundleNo(new Dictionary<PhysicalNo, int> { { obj.CobraPhysicalNo, obj.BundleNo } });

            Assert.Equal(1234, dsc.GetCobraBundleNo()[nCobra]);
        }

        [Fact]
        public void SyncModeIsStored()
        {
            DataStatic.GetDB(Unit).SetSyncMode(Convert.ToInt32(WordSyncMode.External));

            Assert.Equal(WordSyncMode.External, (WordSyncMode)DataStatic.GetDB(Unit).GetSyncMode());
        }

        [Fact]
        public void AuxCommTcpPortAndFineGainAreStored()
        {
            DataStatic dsc = DataStatic.GetDB(Unit);
            dsc.SetUsingTCPIP(true);
            dsc.SetTcpPortNo(5011);
            dsc.SetUsingFineGain(true);

            Assert.True(dsc.IsUsingTCPIP());
            Assert.Equal(5011, dsc.GetTcpPortNo());
            Assert.True(dsc.IsUsingFineGain());
        }

        [Fact]
        public void ConsoleChannelAssignIsStoredForTheFaderPosition()
        {
            ConsoleIDType nConsole = DataConst.ConsoleIDEnumeration().First();
            ConsoleChAssignRepository repo = new ConsoleChAssignRepository();
            ConsoleChAssignDataModel model = repo.QueryConsoleChAssignDataModel(nConsole, DataConst.ConsoleFaderLayerEnumeration().First())[0];
            model.UnitID = Unit;
            model.ChannelArea = CHAREA.Input;
            model.Channel = 3;

            Assert.True(repo.Apply());

            ConsoleChInfo cci = DataStatic.GetConsoleChInfo(nConsole, model.PosNo);
            Assert.Equal(CHAREA.Input, cci.CCA.ChAreaInfo.ChArea);
            Assert.Equal(3, cci.CCA.ChAreaInfo.Channel);
        }

        [Fact]
        public void PresetNameIsStored()
        {
            int nMemory = DataConst.MemoryEnumeration().First();
            DataStatic.SetMemoryNames(new Dictionary<int, string> { { nMemory, "Opening" } });

            Assert.Equal("Opening", DataStatic.GetMemoryNames()[nMemory]);
        }

        [Fact]
        public void CrossFadeTimeIsStored()
        {
            int nMemory = DataConst.MemoryEnumeration().Last();
            DataStatic.SetCrossFadeTimes(new Dictionary<int, int> { { nMemory, 25 } });

            Assert.Equal(25, DataStatic.GetCrossFadeTimes()[nMemory]);
        }

        // ---- rules the dialogs rest on ----

        [Fact]
        public void UnitConfigIOPageGivesANewCardOnlyWhatItsDspHasLeft()
        {
            // The second example unit: D-921 and D-922 in, D-971 out in Slot5. The filter page
            // raises its four outputs to 24 (96 of DSP1's 192); DA1, D-971 and D-972AE then added
            // to Slot6 to Slot8 get 12 each while DSP1 lasts, and the last card none. The inputs on
            // DSP0 keep theirs.
            UnitConfigParam ucp = NewUnitConfig();
            Dictionary<PhysicalNo, LANVEMEXCard> dicCards = IOPageResult(LANVEMEXCard.D_921, LANVEMEXCard.D_971);
            dicCards[PhysicalNo.Slot2] = LANVEMEXCard.D_922;
            ucp.ModifyPhysicalInfo(dicCards);
            ucp.ModifyFilterNumInfo(Enumerable.Range(1, 4).ToDictionary(ch => ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, ch), ch => 24));

            dicCards[PhysicalNo.Slot6] = LANVEMEXCard.D_2000_DA1;
            dicCards[PhysicalNo.Slot7] = LANVEMEXCard.D_971;
            dicCards[PhysicalNo.Slot8] = LANVEMEXCard.D_972AE;
            ucp.ModifyPhysicalInfo(dicCards);

            Func<int, int> dlgOutput = ch => ucp.FilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, ch)];
            Assert.All(Enumerable.Range(1, 4), ch => Assert.Equal(24, dlgOutput(ch)));
            Assert.All(Enumerable.Range(5, 8), ch => Assert.Equal(12, dlgOutput(ch)));
            Assert.All(Enumerable.Range(13, 4), ch => Assert.Equal(0, dlgOutput(ch)));
            Assert.Equal(0, UnitConfigParam.CalcDSP1FilterNum(ucp.ChannelInfo, ucp.FilterNums));
            Assert.All(Enumerable.Range(1, 4), ch => Assert.Equal(6, ucp.FilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Input, ch)]));
        }

        [Fact]
        public void CrossoverResetOnAnyMemberClearsTheWholeSet()
        {
            // XoverComb.CheckMaxChannel/CheckStereoLinkCfg reset a set from any of its channels.
            XoverCombinationCollection xcc = ThreeWaySet(5);

            xcc.Reset(7);

            Assert.All(new[] { 5, 6, 7 }, ch => Assert.Equal(0, xcc[ch].CombinationNum));
            Assert.False(xcc.IsCombinationHead(5));
        }

        [Fact]
        public void CrossoverHeadIsOnlyTheMemberAtOffsetZero()
        {
            XoverCombinationCollection xcc = ThreeWaySet(5);

            Assert.False(xcc.IsCombinationHead(6));
        }

        [Fact]
        public void CrossoverSetNeedsSixFiltersOnEveryMember()
        {
            XoverCombinationCollection xcc = ThreeWaySet(5);
            Dictionary<ChannelAreaInfo, int> dicFilterNums = new Dictionary<ChannelAreaInfo, int>();
            foreach (int nChannel in new[] { 5, 6, 7 })
            {
                dicFilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, nChannel)] = 6;
            }
            Assert.True(xcc.CheckFilterNums(5, dicFilterNums));

            dicFilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, 7)] = 4;
            Assert.False(xcc.CheckFilterNums(5, dicFilterNums));
        }

        [Fact]
        public void CobraNetBundleZeroMeansUnused()
        {
            BundleNoObj obj = new BundleNoObj(Unit, PhysicalNo.CobraRxA, 0);
            Assert.False(obj.IsEnabled);

            obj.BundleNo = 7;
            Assert.True(obj.IsEnabled);
        }

        [Fact]
        public void ConsoleChannelAssignRefusesTheSameChannelTwiceInALayer()
        {
            ConsoleIDType nConsole = DataConst.ConsoleIDEnumeration().First();
            ConsoleChAssignRepository repo = new ConsoleChAssignRepository();
            ConsoleChAssignDataModel[] models = repo.QueryConsoleChAssignDataModel(nConsole, DataConst.ConsoleFaderLayerEnumeration().Last());
            foreach (ConsoleChAssignDataModel m in models.Take(2))
            {
                m.UnitID = Unit;
                m.ChannelArea = CHAREA.Input;
                m.Channel = 5;
            }

            Assert.NotNull(models[1]["Channel"]);

            models[1].Channel = 6;
            Assert.Null(models[1]["Channel"]);
        }

        [Fact]
        public void MonitorConfigSelectionIsStoredPerTargetUnit()
        {
            // The first example unit's AD1 pairs, which the IO page puts in Input; on the Channel
            // use page both are chosen as monitor, and ChannelUseConfig.OnSetInactive moves them to
            // MonitorInput. MonitorConfig page: each monitor input row names the unit whose monitor
            // it carries; GetResult goes through ModifyMonitorCfg and ApplyMonitorCfg into the
            // unit's input monitor table, and a unit that no row selects is stored unassigned.
            UnitConfigParam ucp = NewUnitConfig();
            ucp.ModifyPhysicalInfo(IOPageResult(LANVEMEXCard.D_2000_AD1, LANVEMEXCard.D_2000_DA1));
            ChannelAttribute[] aryCA = ucp.ChannelInfo.Keys.Where(ca => ucp.ChannelInfo[ca].ChArea == CHAREA.Input).ToArray();
            foreach (ChannelAttribute ca in aryCA)
            {
                ucp.ChannelInfo[ca].SetChArea(CHAREA.MonitorInput);
            }
            UnitIDType[] aryUnits = DataConst.UnitIDEnumeration().ToArray();
            MonitorCfgCollection mcc = new MonitorCfgCollection(ucp, false);
            mcc[0].SelectedID = (int)aryUnits[2];
            mcc[1].SelectedID = 0;

            ucp.ModifyMonitorCfg(mcc.GetResult(), new MonitorCfgCollection(ucp, true).GetResult());
            ucp.ApplyMonitorCfg();

            Dictionary<UnitIDType, ChannelAttribute> dicStored = DataConfig.GetDB(Unit).GetMonitorCfg(false);
            Assert.Same(aryCA[0], dicStored[aryUnits[2]]);
            Assert.Equal(PhysicalNo.NoAssign, dicStored[aryUnits[0]].PhysicalNo);
        }

        /// <summary>
        /// Unit New: the unit's config tables start anew, and Unit Config loads them.
        /// </summary>
        private static UnitConfigParam NewUnitConfig()
        {
            DataConfig.GetDB(Unit).Delete();
            DataConfig.GetDB(Unit).Initialize(DateTime.Now);
            return new UnitConfigParam(Unit);
        }

        /// <summary>
        /// What IOConfig.GetResult hands on: every slot and port, with the given cards in Slot1 and
        /// Slot5 and the rest blank.
        /// </summary>
        private static Dictionary<PhysicalNo, LANVEMEXCard> IOPageResult(LANVEMEXCard nSlot1, LANVEMEXCard nSlot5)
        {
            Dictionary<PhysicalNo, LANVEMEXCard> dicCards = DataConst.PhysicalEnumeration().ToDictionary(ph => ph, ph => LANVEMEXCard.Blank);
            dicCards[PhysicalNo.Slot1] = nSlot1;
            dicCards[PhysicalNo.Slot5] = nSlot5;
            return dicCards;
        }

        /// <summary>
        /// Unit Config finished on a unit with 8 outputs (the pairs of slots 5 and 6) with a
        /// three-way set on outputs 5..7 of 8 filters each, applied to the unit's tables as
        /// D2KSPUnit.ApplyOutputFilterNumInfo does for channels that become a crossover, then
        /// loaded to the work area as RecreateEQChnl does.
        /// </summary>
        private static void StoreThreeWayCrossover()
        {
            DataConfig.GetDB(Unit).Initialize(DateTime.Now);
            ChannelInfoCollection cic = new ChannelInfoCollection();
            for (int nPair = 0; nPair < 4; nPair++)
            {
                cic[ChannelAttribute.GetAttribute(PhysicalNo.Slot5 + nPair / 2, nPair % 2)] = new ChannelInfo(CHAREA.Output, 2 * nPair + 1);
            }
            DataConfig.GetDB(Unit).SetChannelInfo(cic);
            DataParam dbParam = DataParam.GetDB(Unit);
            dbParam.Initialize(DateTime.Now);
            UnitConfigParam ucp = new UnitConfigParam(Unit);
            ThreeWaySet(5).CopyTo(ucp.XoverCombInfo);
            foreach (int nChannel in new[] { 5, 6, 7 })
            {
                XoverCombination xc = ucp.XoverCombInfo[nChannel];
                ucp.FilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, nChannel)] = 8;
                dbParam.NewXover(xc);
                dbParam.NewFilter(nChannel, BOXTYPE.CMB_FILTER, 8 - xc.HPFNum - xc.LPFNum);
                dbParam.SortFilter(nChannel);
            }
            DataConfig.GetDB(Unit).SetFilterNumInfo(ucp.FilterNums);
            dbParam.LoadToWorkAreaForEQ();
        }

        /// <summary>
        /// A three-way set on channels nHead..nHead + 2, built the way the XoverComb page builds
        /// its result (the head channel's crossover box; head 0 HPF / 1 LPF, middle 1 / 1, last
        /// 1 / 0).
        /// </summary>
        private static XoverCombinationCollection ThreeWaySet(int nHead)
        {
            XoverCombinationCollection xcc = new XoverCombinationCollection();
            int[,] aryFilters = { { 0, 1 }, { 1, 1 }, { 1, 0 } };
            for (int nOffset = 0; nOffset < 3; nOffset++)
            {
                int nChannel = nHead + nOffset;
                xcc[nChannel] = new XoverCombination("Channel " + nChannel, nChannel, (BOXTYPE)(nHead - 1 + 38), 3, nOffset,
                    aryFilters[nOffset, 0], aryFilters[nOffset, 1], false, string.Empty);
            }
            return xcc;
        }
    }
}
