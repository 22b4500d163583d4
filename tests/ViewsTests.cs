using System;
using System.Collections.Generic;
using System.Reflection;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.FBSCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// Resource lookups through the program's Properties.Resources classes: each .resx must be
    /// embedded under the name its class's ResourceManager asks for, and hold every key the class reads.
    /// Then the processor flow view's boxes over a configured unit (unit ID2, reset by the test).
    /// </summary>
    public class ViewsTests
    {
        private const UnitIDType Unit = UnitIDType.ID2;

        [Fact]
        public void EveryPropertiesResourcesLookupFindsItsResource()
        {
            Assembly program = typeof(MELDARIA.LANVEMEX.Data.UnitIDType).Assembly;
            List<string> missing = new List<string>();
            int nClasses = 0;
            Type[] types;
            try { types = program.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }   // WPF views don't load under Mono
            foreach (Type t in types)
            {
                if (t == null || t.Name != "Resources" || t.Namespace == null || !t.Namespace.EndsWith(".Properties"))
                    continue;
                nClasses++;
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (p.Name == "ResourceManager" || p.Name == "Culture")
                        continue;
                    object value = null;
                    try { value = p.GetValue(null, null); }
                    catch (TargetInvocationException) { }
                    if (value == null)
                        missing.Add(t.Namespace + ".Resources." + p.Name);
                }
            }
            Assert.True(nClasses > 0);
            Assert.Empty(missing);
        }

        // ---- the flow view's boxes find the objects of their own area and channel ----

        /// <summary>
        /// FlowMatrixViewManager builds a flow per channel section with a row for each configured
        /// channel of the section's areas and a box for each order (TargetBoxSearchManager);
        /// ProcessorManager.GetWndManager gives a box the manager whose logic object has the box's
        /// area and channel, else the empty box. D2KSPUnit and ProcessorManager hold WPF types and do
        /// not load under Mono, so the boxes are followed here to the logic objects D2KSPUnit makes
        /// from the unit's tables, the objects those managers hand on.
        /// </summary>
        [Fact]
        public void ProcessorFlowBoxesFindTheObjectsOfTheirOwnAreaAndChannel()
        {
            // a unit with one channel pair in every area (CobraNet channels on the audio bus are its
            // sub inputs), a 4-band filter on input 1 and output 1 and the FBS on bus 1, as the unit
            // config dialog's OK stores them
            DateTime dtNow = DateTime.UtcNow;
            DataConfig.GetDB(Unit).Delete();
            DataStatic.GetDB(Unit).Delete();
            DataParam.GetDB(Unit).Delete();
            DataConfig.GetDB(Unit).Initialize(dtNow);
            DataStatic.GetDB(Unit).Initialize(dtNow);
            DataParam.GetDB(Unit).Initialize(dtNow);
            DataConfig.GetDB(Unit).SetChannelInfo(new ChannelInfoCollection {
                { ChannelAttribute.GetAttribute(PhysicalNo.Slot1, 0), new ChannelInfo(CHAREA.Input, 1) },
                { ChannelAttribute.GetAttribute(PhysicalNo.Slot2, 0), new ChannelInfo(CHAREA.Output, 1) },
                { ChannelAttribute.GetAttribute(PhysicalNo.CobraRxA, 0), new ChannelInfo(CHAREA.COBRAInput, 1) },
                { ChannelAttribute.GetAttribute(PhysicalNo.CobraRxA, 1), new ChannelInfo(CHAREA.ExtInBus, 1) },
                { ChannelAttribute.GetAttribute(PhysicalNo.CobraRxB, 0), new ChannelInfo(CHAREA.CobraBus, 1) },
                { ChannelAttribute.GetAttribute(PhysicalNo.CobraRxB, 1), new ChannelInfo(CHAREA.AudioBus, 1) },
                { ChannelAttribute.GetAttribute(PhysicalNo.CobraTxA, 0), new ChannelInfo(CHAREA.COBRAOutput, 1) } });
            // LANVEMEXDocument.ApplyUnitConfig: D2KSPUnit.OnChannelInfoChanged and the work area
            // loaded, then the filters as ApplyFilterNumInfo makes them and RecreateEQChnl loads them
            DataTests.ApplyChannelInfo(Unit, dtNow);
            DataParam.GetDB(Unit).NewFilter(1, BOXTYPE.IN_FILTER, 4);
            DataParam.GetDB(Unit).NewFilter(1, BOXTYPE.NCM_FILTER, 4);
            DataParam.GetDB(Unit).NewFilter(1, BOXTYPE.BUS_FBS, 12);
            DataParam.GetDB(Unit).New(1, DataParam.TableName.DBFBSMode);
            DataParam.GetDB(Unit).LoadToWorkAreaForEQ();
            DataTests.CompleteLoading(Unit);

            var trims = new TrimObjCollection(Unit);
            var comps = new CompLevelerObjCollection(Unit);
            var automixes = new AutomixObjCollection(Unit);
            var faders = new FaderObjCollection(Unit);
            var delays = new DelayObjCollection(Unit);
            var subins = new SubInFaderObjCollection(Unit);
            var mutes = new MuteObjCollection(Unit);
            var found = new List<string>();
            try
            {
                foreach (FlowPanelType nFlow in DataConst.FlowPanelTypeChannelSectionEnumeration())
                {
                    foreach (CHAREA nChArea in DataConst.FlowChAreaEnumeration(nFlow))
                    {
                        foreach (int nChannel in DataConfig.GetDB(Unit).ChannelEnumeration(nChArea))
                        {
                            for (int nOrder = 0; nOrder < DataConst.GetBoxButtonOrderMax(nFlow); nOrder++)
                            {
                                TargetBox box = new TargetBox(Unit, nChArea, nChannel, nOrder);
                                ParamBaseObj obj = null;
                                EQChnlObj objEQ = null;
                                switch (box.BoxOrderType)
                                {
                                    case BOXORDERTYPE.IN_TRIM: obj = trims.QueryTrimObj(nChannel); break;
                                    case BOXORDERTYPE.IN_FILTER: objEQ = EQChnlObj.CreateEQChnlObj(Unit, nChArea, nChannel, BOXTYPE.IN_FILTER); break;
                                    case BOXORDERTYPE.OUT_FILTER: objEQ = EQChnlObj.CreateEQChnlObj(Unit, nChArea, nChannel, BOXTYPE.NCM_FILTER); break;
                                    case BOXORDERTYPE.BUS_FBS: objEQ = FBSChnlObj.CreateFBSChnlObj(Unit, nChannel); break;
                                    case BOXORDERTYPE.IN_COMP:
                                    case BOXORDERTYPE.OUT_COMP: obj = comps.QueryCompLevelerObj(nChArea, nChannel); break;
                                    case BOXORDERTYPE.IN_AUTOMIX: obj = automixes.QueryAutomixObj(nChannel); break;
                                    case BOXORDERTYPE.IN_FADER:
                                    case BOXORDERTYPE.BUS_FADER:
                                    case BOXORDERTYPE.OUT_FADER: obj = faders.QueryFaderObj(nChArea, nChannel); break;
                                    case BOXORDERTYPE.BUS_DELAY:
                                    case BOXORDERTYPE.OUT_DELAY: obj = delays.QueryDelayObj(nChArea, nChannel); break;
                                    case BOXORDERTYPE.BUS_SUBINMIX: obj = subins.QuerySubInFaderObj(nChannel); break;
                                    case BOXORDERTYPE.OUT_MUTE: obj = mutes.QueryMuteObj(nChArea, nChannel); break;
                                }
                                // a manager serves a box only with an object of the box's own area
                                // and channel; any other box is the empty one
                                if (nChannel == 1 && ((obj != null && obj.ChArea == nChArea && obj.Channel == nChannel)
                                    || (objEQ != null && objEQ.ChArea == nChArea && objEQ.Channel == nChannel)))
                                {
                                    found.Add(nFlow + " " + nChArea + " " + box.BoxOrderType);
                                }
                                Assert.False(box.IsMeter && (obj != null || objEQ != null));
                            }
                        }
                    }
                }
            }
            finally
            {
                trims.Detach();
                comps.Detach();
                automixes.Detach();
                faders.Detach();
                faders.Dispose();
                delays.Detach();
                subins.Detach();
                mutes.Detach();
            }

            Assert.Equal(new[] {
                "Input Input IN_TRIM", "Input Input IN_FILTER", "Input Input IN_COMP", "Input Input IN_AUTOMIX", "Input Input IN_FADER",
                "Input ExtInBus BUS_FADER", "Input COBRAInput IN_FADER",
                "Bus AudioBus BUS_DELAY", "Bus AudioBus BUS_SUBINMIX", "Bus AudioBus BUS_FBS", "Bus AudioBus BUS_FADER",
                "Bus ExtInBus BUS_FADER", "Bus CobraBus BUS_FADER",
                "Output Output OUT_FADER", "Output Output OUT_FILTER", "Output Output OUT_COMP", "Output Output OUT_DELAY", "Output Output OUT_MUTE",
                "Output COBRAOutput OUT_FADER", "Output COBRAOutput OUT_MUTE" }, found);
        }
    }
}
