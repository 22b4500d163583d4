/*
 * Checks the main window's edit jobs against unit ID4's databases, which are reset once and then
 * shared by every test in the class. Each test changes a value through a manager, a logic object
 * or a collection. It then reads the value back from a freshly built object or straight from a
 * database, so what is checked is what was stored rather than what one object holds in memory.
 * Nothing resets the databases between tests, so values, slot cards and protection levels that one
 * test leaves behind are still present for the next. The xUnit collection keeps these tests from
 * running at the same time as other classes that use the same unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELDARIA.AudioModuleCtrl.Logic;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.LANVEMEXCtrl;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The main window's edit jobs whose logic loads no WPF control: box protection, copy and
    /// paste of a box's settings, memory store and recall (the data calls LANVEMEXDocument's
    /// StoreToMemory and ChangeMemory make), and the target box that the director keeps per
    /// unit and flow panel. LANVEMEXDocument, MainWindowDirector and D2KSPUnit hold WPF-typed
    /// fields, which Mono cannot load, so unit create/delete is not tested here.
    /// Unit ID4's database is used so that other areas' tests are not disturbed.
    /// </summary>
    [Collection("Document DB")]
    public class DocumentTests
    {
        private const UnitIDType Unit = UnitIDType.ID4;
        /// <summary>
        /// xUnit builds a new instance for each test, so this static flag makes only the first
        /// constructor initialize; the lock stops two constructors from both seeing it false.
        /// </summary>
        private static readonly object s_lock = new object();
        private static bool s_bInitialized;

        public DocumentTests()
        {
            lock (s_lock)
            {
                if (!s_bInitialized)
                {
                    // The config, static and parameter databases are reset only here, so every
                    // later test starts from whatever earlier tests stored.
                    DataConfig.GetDB(Unit).Initialize(DateTime.Now);
                    DataStatic.GetDB(Unit).Initialize(DateTime.Now);
                    DataParam.GetDB(Unit).Initialize(DateTime.Now);
                    s_bInitialized = true;
                }
            }
        }

        // ---- jobs ----

        [Fact]
        public void BoxProtectionIsStoredForTheBoxAndClearedWithItsChannel()
        {
            // The manager takes the box order as an int, so the enum is cast.
            int nOrder = (int)InputBoxOrder.IN_TRIM;
            BoxProtectionManager.SetProtectionLevel(Unit, CHAREA.Input, 2, nOrder, ProtectionLevel.Mid);
            Assert.Equal(ProtectionLevel.Mid, BoxProtectionManager.GetProtectionLevel(Unit, CHAREA.Input, 2, nOrder));
            // Reading the static database with BOXLOCATION.IN_TRIM shows that the manager turns
            // the input order IN_TRIM into that box location when it stores the level.
            Assert.Equal(ProtectionLevel.Mid, DataStatic.GetDB(Unit).GetProtectionLevel(ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Input, 2), BOXLOCATION.IN_TRIM));
            // the next box of the channel is not touched
            Assert.Equal(ProtectionLevel.None, BoxProtectionManager.GetProtectionLevel(Unit, CHAREA.Input, 2, (int)InputBoxOrder.IN_FILTER));

            // The call names only the area and channel, yet the IN_TRIM level is gone afterwards,
            // so clearing covers the channel's boxes.
            BoxProtectionManager.ClearProtection(Unit, CHAREA.Input, 2);
            Assert.Equal(ProtectionLevel.None, BoxProtectionManager.GetProtectionLevel(Unit, CHAREA.Input, 2, nOrder));
        }

        /// <summary>Three delay boxes of one channel area of the unit.</summary>
        private static DelayObj[] DelayBoxes(DelayObjCollection lst)
        {
            // Keeps only the area of the collection's first element, sorts by channel and takes up
            // to three; if that area has fewer than three channels, indexing [2] throws.
            return lst.Where(o => o.ChArea == lst[0].ChArea).OrderBy(o => o.Channel).Take(3).ToArray();
        }

        [Fact]
        public void CopiedBoxSettingsPasteOntoAnotherChannel()
        {
            var lst = new DelayObjCollection(Unit);
            DelayObj src = DelayBoxes(lst)[0];
            DelayObj dst = DelayBoxes(lst)[1];
            src.Delay = 480;
            src.IsDelayOn = true;
            // Clearing the target first means the asserted 480 and on state can only have come
            // from the paste.
            dst.ClearData();

            // what BoxButton.CopyBoxData puts on the clipboard and PasteBoxData hands over
            object objCopied = ((IDelayObj)src).GetDBEntity();
            dst.Paste(objCopied);

            // A new DelayObj on the target's RID reads the row again, so the assertion proves that
            // the paste reached the table.
            Assert.Equal(480, new DelayObj(Unit, dst.RID).Delay);
            Assert.True(new DelayObj(Unit, dst.RID).IsDelayOn);
            lst.Detach();
        }

        /// <summary>The unit's slots set as D2KSPUnit.ApplyPhysicalInfo sets them from the unit config.</summary>
        private static void SetCards(Dictionary<PhysicalNo, LANVEMEXCard> dicCards)
        {
            // The slots are freed first because earlier tests may already have put cards in them;
            // the physical info is set next, then each slot is created for its card, and the
            // current memory is reloaded so collections built afterwards see the new slots.
            foreach (PhysicalNo nSlot in dicCards.Keys)
            {
                DataParam.GetDB(Unit).FreeSlot(nSlot);
            }
            DataConfig.GetDB(Unit).SetPhysicalInfo(dicCards);
            foreach (var pair in dicCards)
            {
                DataParam.GetDB(Unit).NewSlot(pair.Key, pair.Value);
            }
            DataParam.GetDB(Unit).Load(DataStatic.CurrentMemoryNo, true, false);
        }

        [Fact]
        public void ClearOnAConnectorResetsWhatItsCardHolds()
        {
            SetCards(new Dictionary<PhysicalNo, LANVEMEXCard> { { PhysicalNo.Slot1, LANVEMEXCard.D_921 }, { PhysicalNo.Slot2, LANVEMEXCard.D_936R } });
            var lst = new AudioModuleObjCollection(Unit);
            // ConnectorBox.ClearBoxData, with the card of its manager's slot (AudioModuleManager)
            Action<AudioModuleObj, int> clear = (obj, nConnector) => obj.ClearData(DataConfig.GetDB(Unit).GetLANVEMEXCard(obj.PhysicalNumber), nConnector);

            AudioModuleObj mic = lst.QueryAudioModuleObj(PhysicalNo.Slot1, 0);
            mic.Pad2 = 3;
            mic.Phantom2 = true;
            // Clearing connector 1 resets the second connector's Pad2 and Phantom2 fields, to 0
            // and false.
            clear(mic, 1);
            Assert.Equal(0, mic.Pad2);
            Assert.False(mic.Phantom2);

            AudioModuleObj stereo = lst.QueryAudioModuleObj(PhysicalNo.Slot2, 0);
            stereo.ModeSel = Sel936Mode.SELECT;
            stereo.LineSel = 4;
            // On the D_936R, clearing connector 0 sets ModeSel back to MIXALL and LineSel to 15.
            clear(stereo, 0);
            Assert.Equal(Sel936Mode.MIXALL, stereo.ModeSel);
            Assert.Equal(15, stereo.LineSel);
            lst.Detach();
        }

        [Fact]
        public void CopiedLineSelectionPastesOntoAConnectorOfTheSameCard()
        {
            // Both slots get the same D_937SP card, so the paste goes between connectors of one
            // card type.
            SetCards(new Dictionary<PhysicalNo, LANVEMEXCard> { { PhysicalNo.Slot3, LANVEMEXCard.D_937SP }, { PhysicalNo.Slot4, LANVEMEXCard.D_937SP } });
            var lst = new AudioModuleObjCollection(Unit);
            AudioModuleObj src = lst.QueryAudioModuleObj(PhysicalNo.Slot3, 0);
            AudioModuleObj dst = lst.QueryAudioModuleObj(PhysicalNo.Slot4, 0);
            src.LineSel = 2;

            // what ConnectorBox.SerializeData copies and PasteBoxData hands over with its card
            dst.Paste(src.GetDBEntity(), DataConfig.GetDB(Unit).GetLANVEMEXCard(dst.PhysicalNumber));

            Assert.Equal(2, new AudioModuleObj(Unit, dst.RID, 0).LineSel);
            lst.Detach();
        }

        [Fact]
        public void StoredMemoryIsRecalledAfterAnEdit()
        {
            // StoreToMemory and ChangeMemory store and load every unit (DataParam.StoreAll,
            // LoadAll); this unit's part is done here so other units' tests are not disturbed.
            var lst = new DelayObjCollection(Unit);
            // Index 2 is a different box from the [0] and [1] used by the copy test, so the two
            // tests do not overwrite each other's delay.
            DelayObj obj = DelayBoxes(lst)[2];
            obj.Delay = 100;
            // Memory 5 stores Delay 100 with a UTC file-time stamp; the edit to 200 that follows
            // is undone by Load(5), so the fresh read gives 100.
            DataParam.GetDB(Unit).Store(5, DateTime.UtcNow.ToFileTimeUtc());

            obj.Delay = 200;
            DataParam.GetDB(Unit).Load(5, true, false);

            Assert.Equal(100, new DelayObj(Unit, obj.RID).Delay);
            lst.Detach();
        }

        [Fact]
        public void TargetBoxOfEachFlowPanelIsKeptAndThePreviousOneRemembered()
        {
            var chief = new TargetBoxUnitChief(Unit);
            var boxIn1 = new TargetBox(Unit, CHAREA.Input, 1, (int)InputBoxOrder.IN_TRIM);
            var boxIn2 = new TargetBox(Unit, CHAREA.Input, 2, (int)InputBoxOrder.IN_TRIM);
            var boxOut = new TargetBox(Unit, CHAREA.Output, 1, (int)OutBoxOrder.OUT_FADER);

            // The order matters: in1 then in2 on the Input panel makes in2 Now and in1 Pre there,
            // and the last call, boxOut, makes Output the active panel.
            chief.SetUnitActiveTargetBox(boxIn1);
            chief.SetUnitActiveTargetBox(boxIn2);
            chief.SetUnitActiveTargetBox(boxOut);

            Assert.Equal(FlowPanelType.Output, chief.UnitActiveFlowPanel);
            Assert.Same(boxOut, chief.GetUnitActiveTargetBox(TargetBoxType.Now));
            Assert.Same(boxIn2, chief.GetTargetBox(FlowPanelType.Input, TargetBoxType.Now));
            // Pre is checked with Equals rather than Assert.Same, so only equality, not identity,
            // with boxIn1 is required.
            Assert.True(boxIn1.Equals(chief.GetTargetBox(FlowPanelType.Input, TargetBoxType.Pre)));
            // matrix panels hold no target box
            Assert.Null(chief.GetTargetBox(FlowPanelType.InputMatrix, TargetBoxType.Now));
        }

        // ---- rules the jobs rest on ----

        [Fact]
        public void BoxOrderMapsToTheSectionsBoxTypeAndMetersAreNotProtectable()
        {
            Assert.Equal(BOXORDERTYPE.IN_TRIM, TargetBoxSearchManager.GetBoxOrderType(CHAREA.Input, (int)InputBoxOrder.IN_TRIM));
            Assert.Equal(BOXORDERTYPE.BUS_FADER, TargetBoxSearchManager.GetBoxOrderType(CHAREA.AudioBus, (int)BusBoxOrder.BUS_FADER));
            Assert.Equal(BOXORDERTYPE.OUT_MUTE, TargetBoxSearchManager.GetBoxOrderType(CHAREA.Output, (int)OutBoxOrder.OUT_MUTE));
            // An order of 99 matches no input box and gives NONE.
            Assert.Equal(BOXORDERTYPE.NONE, TargetBoxSearchManager.GetBoxOrderType(CHAREA.Input, 99));
            // The bus panel's enumeration yields exactly as many box order types as the panel's
            // maximum button order.
            Assert.Equal(DataConst.GetBoxButtonOrderMax(FlowPanelType.Bus),
                TargetBoxSearchManager.BoxOrderTypeEnumeration(CHAREA.AudioBus, FlowPanelType.Bus).Count());

            Assert.True(TargetBoxSearchManager.IsMeter(CHAREA.Input, (int)InputBoxOrder.IN_METER));
            // An input meter order is not editable, so it cannot take a protection level.
            Assert.False(BoxProtectionManager.IsEditableBox(CHAREA.Input, (int)InputBoxOrder.IN_METER));
            Assert.True(BoxProtectionManager.IsEditableBox(CHAREA.Output, (int)OutBoxOrder.OUT_MUTE));
        }

        [Fact]
        public void BusAndOutputOrdersAreStoredAtTheirBoxLocation()
        {
            // Neither level is cleared afterwards, so both stay in unit ID4's static database for
            // later tests.
            BoxProtectionManager.SetProtectionLevel(Unit, CHAREA.AudioBus, 1, (int)BusBoxOrder.BUS_FADER, ProtectionLevel.High);
            BoxProtectionManager.SetProtectionLevel(Unit, CHAREA.Output, 1, (int)OutBoxOrder.OUT_MUTE, ProtectionLevel.Low);
            Assert.Equal(ProtectionLevel.High, DataStatic.GetDB(Unit).GetProtectionLevel(ChannelAreaInfo.GetChannelAreaInfo(CHAREA.AudioBus, 1), BOXLOCATION.BUS_FADER));
            Assert.Equal(ProtectionLevel.Low, DataStatic.GetDB(Unit).GetProtectionLevel(ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, 1), BOXLOCATION.OUT_MUTE));
        }
    }
}
