/*
 * Holds an editable working copy of one unit's configuration: the card in each physical slot, each
 * channel's area and numbering, monitor routing, stereo flags, per-channel filter counts,
 * crossover combinations and the bus count. The copy sits between loading from and writing back to
 * the store returned by DataConfig.GetDB(UnitID). The constructor that takes a unit ID fills every
 * collection through the Create methods, while the parameterless one leaves them empty with 8
 * audio buses. Create methods load only into an empty collection, Clear methods empty it, and
 * Apply methods write back only when it is non-empty, so a cleared collection is not pushed to the
 * store. Modify methods merge edited values into the working copy, and ModifyPhysicalInfo also
 * rebuilds channel numbering and both DSP filter layouts for slots whose card changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELDARIA.LANVEMEX.Data;
using System.Collections;
using MELDARIA.WPFHelper;
using Data = MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class UnitConfigParam
    {
        /// <summary>
        /// Starts a new, unsaved configuration. UnitID keeps its default and no Create method runs,
        /// so every collection starts empty and AudioInputMaxNum and AudioOutputMaxNum stay 0 until
        /// CreateChannelInfo is called.
        /// </summary>
        public UnitConfigParam()
        {
            // New Create
            IsProcessor = true;
            IsNewCreate = true;

            PhysicalInfo = new Dictionary<Data.PhysicalNo, Data.LANVEMEXCard>();
            ChannelInfo = new ChannelInfoCollection();
            InputMonitorCfg = new Dictionary<Data.UnitIDType, Data.ChannelAttribute>();
            OutputMonitorCfg = new Dictionary<Data.UnitIDType, Data.ChannelAttribute>();
            CobraNetAssignInfo = new Dictionary<int, Data.CHAREA>();
            StereoCfg = new Dictionary<ChannelAreaInfo, bool>();
            FilterNums = new Dictionary<ChannelAreaInfo, int>();
            XoverCombInfo = new XoverCombinationCollection();
            // Default bus count for a new unit; the other constructor reads it from the store
            // instead.
            AudioBusNum = 8;
            NewChannelsList = new List<int>();
            FreeChannelsList = new List<int>();
        }

        /// <summary>
        /// Loads the existing configuration of nUnitID. UnitID must be assigned before the Create
        /// calls, because each of them reads DataConfig.GetDB(UnitID).
        /// </summary>
        public UnitConfigParam(Data.UnitIDType nUnitID)
        {
            // Modify
            IsProcessor = true;
            IsNewCreate = false;
            UnitID = nUnitID;

            PhysicalInfo = new Dictionary<Data.PhysicalNo, Data.LANVEMEXCard>();
            ChannelInfo = new ChannelInfoCollection();
            InputMonitorCfg = new Dictionary<Data.UnitIDType, Data.ChannelAttribute>();
            OutputMonitorCfg = new Dictionary<Data.UnitIDType, Data.ChannelAttribute>();
            CobraNetAssignInfo = new Dictionary<int, Data.CHAREA>();
            StereoCfg = new Dictionary<ChannelAreaInfo, bool>();
            FilterNums = new Dictionary<ChannelAreaInfo, int>();
            XoverCombInfo = new XoverCombinationCollection();
            // The collections were just created empty, so each Create call below loads from the
            // store. CreateChannelInfo must run before CreateXoverCombInfo, which sizes the
            // crossover entries from the output channel total in ChannelInfo.
            CreatePhysicalInfo();
            CreateChannelInfo();
            CreateMonitorCfg();
            CreateStereoCfg();
            CreateFilterNumInfo();
            CreateXoverCombInfo();
            // The bus count comes from the store's channel count and not from ChannelInfo;
            // GetChannelNum later returns this field for CHAREA.AudioBus.
            AudioBusNum = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.AudioBus);
            NewChannelsList = new List<int>();
            FreeChannelsList = new List<int>();
        }

        #region Public Property

        /// <summary>
        /// 信道處理盒 or 消音盒
        /// </summary>
        public Boolean IsProcessor { get; set; }

        /// <summary>
        /// 信道處理盒的UnitID
        /// </summary>
        public Data.UnitIDType UnitID { get; set; }

        /// <summary>
        /// 消音盒的ConsoleID
        /// </summary>
        public Data.ConsoleIDType ConsoleID { get; set; }

        /// <summary>
        /// GetChannelNum answers CHAREA.AudioBus with this value, and ApplyBusInfo writes it to the
        /// store on every call.
        /// </summary>
        public Int32 AudioBusNum { get; set; }

        /// <summary>
        /// Card per physical slot. ModifyPhysicalInfo indexes it by every slot from
        /// DataConst.PhysicalEnumeration, so it must hold all of them before that call.
        /// </summary>
        public Dictionary<Data.PhysicalNo, Data.LANVEMEXCard> PhysicalInfo { get; private set; }

        /// <summary>
        /// Entries are keyed by ChannelAttribute, which is a slot plus an OffsetNo. The filter
        /// methods treat each entry as the channel pair Channel and Channel + 1 in its area.
        /// </summary>
        public Data.ChannelInfoCollection ChannelInfo { get; private set; }

        public Dictionary<Data.UnitIDType, Data.ChannelAttribute> InputMonitorCfg { get; private set; }

        public Dictionary<Data.UnitIDType, Data.ChannelAttribute> OutputMonitorCfg { get; private set; }

        /// <summary>
        /// Filter count per area and channel number. ClearFilterNumInfo(CHAREA) zeroes values and
        /// keeps their keys, which the indexer reads in ModifyFilterNumInfo and the DSP sums depend
        /// on.
        /// </summary>
        public Dictionary<Data.ChannelAreaInfo, Int32> FilterNums { get; private set; }

        public Dictionary<Int32, Data.CHAREA> CobraNetAssignInfo { get; private set; }

        public Dictionary<Data.ChannelAreaInfo, Boolean> StereoCfg { get; private set; }

        public string UnitName { get; set; }

        public Data.XoverCombinationCollection XoverCombInfo { get; private set; }

        public Boolean IsNewCreate { get; private set; }

        /// <summary>
        /// Remaining filter capacity of each DSP, set by CalcFilterNum from the DSP0 and DSP1 sums.
        /// </summary>
        public Int32 DSP0RemainFilterNum { get; private set; }

        public Int32 DSP1RemainFilterNum { get; private set; }

        /// <summary>
        /// Highest Input and Output channel numbers, set only when CreateChannelInfo loads from the
        /// store.
        /// </summary>
        public Int32 AudioInputMaxNum { get; private set; }

        public Int32 AudioOutputMaxNum { get; private set; }

        public List<Int32> NewChannelsList { get; private set; }

        public List<Int32> FreeChannelsList { get; private set; }

        /// <summary>
        /// Cached area totals. They hold what ChannelInfo contained at the last
        /// RecalcInputChannelNum or RecalcOutputChannelNum call.
        /// </summary>
        public Int32 TempAudioInputNum { get; private set; }

        public Int32 TempCobraInputNum { get; private set; }

        public Int32 TempAudioOutputNum { get; private set; }

        public Int32 TempCobraOutputNum { get; private set; }

        /// <summary>
        /// Sums ChannelNum over Input entries and, in a separate pass, over COBRAInput entries.
        /// Example: Input entries with ChannelNum 2, 2 and 0 give TempAudioInputNum 4; entries in
        /// any other area are ignored.
        /// </summary>
        public void RecalcInputChannelNum()
        {
            Int32 nNum = 0;
            foreach (KeyValuePair<Data.ChannelAttribute, Data.ChannelInfo> pair in ChannelInfo)
            {
                if (pair.Value.ChArea == CHAREA.Input)
                {
                    nNum = nNum + pair.Value.ChannelNum;
                }
            }
            this.TempAudioInputNum = nNum;

            Int32 nCobraNetRxNum = 0;
            foreach (KeyValuePair<Data.ChannelAttribute, Data.ChannelInfo> pair in ChannelInfo)
            {
                if (pair.Value.ChArea == CHAREA.COBRAInput)
                {
                    nCobraNetRxNum = nCobraNetRxNum + pair.Value.ChannelNum;
                }
            }
            this.TempCobraInputNum = nCobraNetRxNum;
        }

        /// <summary>
        /// Uses the same two-pass sum as RecalcInputChannelNum, here for Output and COBRAOutput
        /// entries; each pass scans the whole collection.
        /// </summary>
        public void RecalcOutputChannelNum()
        {
            Int32 nNum = 0;
            foreach (KeyValuePair<Data.ChannelAttribute, Data.ChannelInfo> pair in ChannelInfo)
            {
                if (pair.Value.ChArea == CHAREA.Output)
                {
                    nNum = nNum + pair.Value.ChannelNum;
                }
            }
            this.TempAudioOutputNum = nNum;

            Int32 nCobraNetTxNum = 0;
            foreach (KeyValuePair<Data.ChannelAttribute, Data.ChannelInfo> pair in ChannelInfo)
            {
                if (pair.Value.ChArea == CHAREA.COBRAOutput)
                {
                    nCobraNetTxNum = nCobraNetTxNum + pair.Value.ChannelNum;
                }
            }
            this.TempCobraOutputNum = nCobraNetTxNum;
        }

        #endregion

        #region Physical Info

        /// <summary>
        /// Loads the slot-to-card map only when the working copy is empty, so edits already made
        /// are kept; ClearPhysicalInfo must run first to force a reload.
        /// </summary>
        public void CreatePhysicalInfo()
        {
            if (PhysicalInfo.Count < 1)
            {
                PhysicalInfo = DataConfig.GetDB(UnitID).GetPhysicalInfo();
            }
        }

        public void ClearPhysicalInfo()
        {
            PhysicalInfo.Clear();
        }

        /// <summary>
        /// 設定通道(卡)資訊到Document
        /// </summary>
        public void ApplyPhysicalInfo()
        {
            // An empty map is not written, so a cleared working copy leaves the stored cards as
            // they are.
            if (PhysicalInfo.Count > 0)
            {
                DataConfig.GetDB(UnitID).SetPhysicalInfo(PhysicalInfo);
            }
        }

        /// <summary>
        /// Replays existing filter counts into a layout for the pair Channel and Channel + 1 of ca.
        /// The delegate runs once for each of the two channels that has both a FilterNums and a
        /// StereoCfg entry; a channel missing either is skipped without error.
        /// </summary>
        public void PrepareFilterNum(Data.ChannelAttribute ca, Action<Data.ChannelAttribute, ChannelAreaInfo, Int32, Boolean> dlgAddFilterNum)
        {
            ChannelInfo ci = this.ChannelInfo[ca];
            Data.ChannelAreaInfo info = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, ci.Channel);
            if (this.FilterNums.ContainsKey(info))
            {
                if (this.StereoCfg.ContainsKey(info))
                {
                    dlgAddFilterNum(ca, info, this.FilterNums[info], this.StereoCfg[info]);
                }
            }

            Data.ChannelAreaInfo info2 = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, ci.Channel + 1);
            if (this.FilterNums.ContainsKey(info2))
            {
                if (this.StereoCfg.ContainsKey(info2))
                {
                    dlgAddFilterNum(ca, info2, this.FilterNums[info2], this.StereoCfg[info2]);
                }
            }
        }

        /// <summary>
        /// Works like PrepareFilterNum but gives both channels of the pair the fixed count
        /// nFilterNum and reads the stereo flag straight from StereoCfg, so both channel numbers
        /// need a StereoCfg key or the indexer throws KeyNotFoundException.
        /// </summary>
        public void AddFilterNum(Data.ChannelAttribute ca, Data.ChannelInfo ci, Action<Data.ChannelAttribute, ChannelAreaInfo, Int32, Boolean> dlgAddFilterNum, Int32 nFilterNum)
        {
            Data.ChannelAreaInfo info1 = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, ci.Channel);
            dlgAddFilterNum(ca, info1, nFilterNum, this.StereoCfg[info1]);

            Data.ChannelAreaInfo info2 = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, ci.Channel + 1);
            dlgAddFilterNum(ca, info2, nFilterNum, this.StereoCfg[info2]);
        }

        /// <summary>
        /// 修改通道(卡)資訊
        /// </summary>
        /// <param name="newPhysicalInfo">新的通道(卡)資訊</param>
        /// <returns>是否有修改資訊</returns>
        public Boolean ModifyPhysicalInfo(Dictionary<Data.PhysicalNo, Data.LANVEMEXCard> newPhysicalInfo)
        {
            // The steps must stay in this order: clear channels of replaced or shrunk cards, seed
            // unchanged channels and filter counts, assign new pairs, compact, lay out filters,
            // and copy newPhysicalInfo into PhysicalInfo last. Both dlgIsNotChanged and ps compare
            // the old map with the new one, so updating PhysicalInfo earlier would make every slot
            // look unchanged.
            Boolean bChanged = false;
            // Both dictionaries are indexed by every slot this enumeration yields, so each must
            // contain all slots or the lookup throws KeyNotFoundException.
            foreach (Data.PhysicalNo phObj in DataConst.PhysicalEnumeration())
            {
                Data.CardAttribute card = CardAttribute.GetAttribute(newPhysicalInfo[phObj]);
                Data.CardAttribute card2 = CardAttribute.GetAttribute(this.PhysicalInfo[phObj]);
                if (card.Type != card2.Type)
                {
                    // 卡種類變更
                    bChanged = true;
                    if (card2.Type != CardType.None)
                    {
                        // 從未知變更成已知不需要移除
                        // 從已知變更成未知或是已知變更成已知需要移除
                        RemoveCard(phObj);
                    }
                }
                else if (card.ChannelNum < card2.ChannelNum)
                {
                    // 卡的通道數減少
                    bChanged = true;
                    // Clears every entry of this slot whose OffsetNo is above 0 and keeps offset
                    // 0.
                    RemoveChannelNum(phObj);
                }
            }

            // 訂濾波器個數的佈局
            FilterLayout lfDSP0 = new FilterLayout(0, 192 + 6 + 18);
            // DSP1's layout takes DataConst.M_DSP1FILTERNUM as its second argument, while DSP0's
            // is given a literal sum. From here on both layouts receive the same calls.
            FilterLayout lfDSP1 = new FilterLayout(1, DataConst.M_DSP1FILTERNUM);

            // A slot counts as unchanged only when its old and new LANVEMEXCard compare equal. Those
            // slots keep their channel numbers and filter counts as they stand in the layout.
            Predicate<Data.ChannelAttribute> dlgIsNotChanged = delegate(ChannelAttribute ca)
                {
                    // PhysicalInfo still holds the old cards at this point; it is overwritten only
                    // at the end of the method.
                    if (this.PhysicalInfo[ca.PhysicalNo] == newPhysicalInfo[ca.PhysicalNo])
                    {
                        return true;
                    }
                    return false;
                };

            // Holds one ChannelCompaction per area from ChAreaEnumeration. dlgResetChannelInfo
            // later looks up Input, Output, COBRAInput or COBRAOutput here, and this loop creates
            // all four.
            Dictionary<CHAREA, ChannelCompaction> dicChannelCompaction = new Dictionary<CHAREA, ChannelCompaction>();

            // 處理通道資訊、濾波器佈局(移除先)
            foreach (CHAREA nChArea in ChAreaEnumeration())
            {
                ChannelCompaction objDeci = new ChannelCompaction(nChArea);

                // 新增不需要變動的通道資訊
                #region 新增不需要變動的通道資訊
                Action<CHAREA, Action<Data.ChannelInfo>> dlgAddChannelInfo = delegate(CHAREA nChAreaParam, Action<Data.ChannelInfo> dlgAddChannelInfoParam)
                {
                    // Only entries on unchanged slots are seeded, and entries cleared above are on
                    // changed slots with Channel 0, so the test below drops them anyway.
                    foreach (Data.ChannelAttribute ca in this.ChannelInfo.ChannelAttributeEnumeration(dlgIsNotChanged))
                    {
                        ChannelInfo ci = this.ChannelInfo[ca];
                        if (ci.ChArea == nChAreaParam)
                        {
                            if (ci.Channel > 0)    // 消音盒和信道處理盒的通道編號應該都會大於0
                            {
                                dlgAddChannelInfoParam(ci);
                            }
                        }
                    }
                };
                // The delegate is built and run once per area, with that area's compaction as the
                // target, and it filters entries by nChAreaParam.
                dlgAddChannelInfo(nChArea, objDeci.AddChannelInfo);
                #endregion
                dicChannelCompaction[nChArea] = objDeci;
            }

            // 新增不需要變動的濾波器個數佈局
            #region 新增不需要變動的濾波器個數佈局
            foreach (Data.ChannelAttribute ca in this.ChannelInfo.ChannelAttributeEnumeration(dlgIsNotChanged))
            {
                // Existing counts of untouched channels go into both layouts before any new card's
                // counts are added.
                this.PrepareFilterNum(ca, new Action<Data.ChannelAttribute, ChannelAreaInfo, Int32, Boolean>(lfDSP0.AddFilterNum));
                this.PrepareFilterNum(ca, new Action<Data.ChannelAttribute, ChannelAreaInfo, Int32, Boolean>(lfDSP1.AddFilterNum));
            }
            #endregion

            // 分配新卡的通道資訊
            #region 分配新卡的通道資訊
            Action<Data.ChannelAttribute> dlgResetChannelInfo = delegate(Data.ChannelAttribute ca)
            {
                // Picks an area for an entry on a changed slot from the new card's type, but only
                // when the card has enough channels to fill this entry's pair.
                Data.LANVEMEXCard card = newPhysicalInfo[ca.PhysicalNo];
                CardAttribute info = CardAttribute.GetAttribute(card);
                CHAREA chArea = Data.CHAREA.None;
                // OffsetNo從0開始
                if (info.ChannelNum >= ((ca.OffsetNo + 1) * 2))
                {
                    // Offset k needs a card with at least 2 × (k + 1) channels. A 4-channel card
                    // fills offsets 0 and 1, while offset 2 needs 6 and so keeps CHAREA.None. Card
                    // types outside the four cases also leave None.
                    switch (info.Type)
                    {
                        case CardType.AudioIn: chArea = CHAREA.Input;
                            break;
                        case CardType.AudioOut: chArea = CHAREA.Output;
                            break;
                        case CardType.CobraNetIn: chArea = CHAREA.COBRAInput;
                            break;
                        case CardType.CobraNetOut: chArea = CHAREA.COBRAOutput;
                            break;
                    }
                }
                Data.ChannelInfo ci = this.ChannelInfo[ca];
                // The entry is reset even when the area is None, so a pair the new card cannot
                // fill loses its old area and gets Channel 0.
                ci.SetChArea(chArea);
                if (chArea != Data.CHAREA.None)
                {
                    ci.SetChannel(-1);    // 錯開ChannelInfoDecimation的Channel檢查條件
                    // Every new pair counts as two channels, whatever the card's total.
                    ci.ChannelNum = 2;
                    dicChannelCompaction[chArea].AddChannelInfo(ci);
                }
                else
                {
                    ci.SetChannel(0);
                }
            };
            #endregion

            // 分配新卡的通道資訊
            #region 分配新卡的通道資訊
            Predicate<Data.ChannelAttribute> ps = delegate(ChannelAttribute ca)
            {
                // Besides selecting changed slots, this predicate sets bChanged. Any slot whose
                // two cards compare unequal therefore marks the result as changed, even when type
                // and channel count match.
                if (this.PhysicalInfo[ca.PhysicalNo] != newPhysicalInfo[ca.PhysicalNo])
                {
                    bChanged = true;
                    return true;
                }
                return false;
            };
            // Runs after seeding, so each compaction already holds the unchanged entries when the
            // new ones are added.
            foreach (Data.ChannelAttribute ca in this.ChannelInfo.ChannelAttributeEnumeration(ps))
            {
                dlgResetChannelInfo(ca);
            }
            #endregion

            // 處理通道資訊、濾波器佈局(移除後)
            #region 移除舊卡的通道資訊
            foreach (CHAREA nChArea in ChAreaEnumeration())
            {
                // The filter steps below run after this call and read each entry's Channel as it
                // stands then.
                dicChannelCompaction[nChArea].DoCompaction();
            }
            #endregion

            // 分配新卡的濾波器個數佈局
            #region 分配新卡的濾波器個數佈局
            foreach (Data.ChannelAttribute ca in ChannelInfo.ChannelAttributeEnumeration(ps))
            {
                // ps is enumerated a second time here. PhysicalInfo is still the old map, so it
                // matches the same slots as before and sets bChanged again.
                ChannelInfo ci = this.ChannelInfo[ca];

                // New input pairs get 6 filters per channel and new output pairs get 12. COBRA
                // areas and None add no filter counts.
                if (ci.ChArea == CHAREA.Input)
                {
                    this.AddFilterNum(ca, ci, new System.Action<ChannelAttribute, ChannelAreaInfo, int, bool>(lfDSP0.AddFilterNum), 6);
                    this.AddFilterNum(ca, ci, new System.Action<ChannelAttribute, ChannelAreaInfo, int, bool>(lfDSP1.AddFilterNum), 6);
                }
                else if (ci.ChArea == CHAREA.Output)
                {
                    this.AddFilterNum(ca, ci, new System.Action<ChannelAttribute, ChannelAreaInfo, int, bool>(lfDSP0.AddFilterNum), 12);
                    this.AddFilterNum(ca, ci, new System.Action<ChannelAttribute, ChannelAreaInfo, int, bool>(lfDSP1.AddFilterNum), 12);
                }
            }
            #endregion

            // 處理濾波器佈局
            #region 處理濾波器佈局
            foreach (CHAREA nChArea in new CHAREA[] { CHAREA.Input, CHAREA.Output })
            {
                // Only Input and Output carry filters, so only their compactions feed the layouts.
                ChannelCompaction objDeci = dicChannelCompaction[nChArea];
                lfDSP0.DoCompaction(nChArea, objDeci.ChannelInfo);
                lfDSP1.DoCompaction(nChArea, objDeci.ChannelInfo);
            }
            // Input and Output counts are zeroed, with their keys kept, before DoLayout writes the
            // new layout into FilterNums; counts of other areas are not touched.
            ClearFilterNumInfo(CHAREA.Input);
            ClearFilterNumInfo(CHAREA.Output);
            lfDSP0.DoLayout(this.FilterNums);
            lfDSP1.DoLayout(this.FilterNums);
            #endregion

            // 實體資訊
            #region 實體資訊
            foreach (Data.PhysicalNo ph in newPhysicalInfo.Keys)
            {
                // Copied last because both predicates compare against the old map. Keys in
                // newPhysicalInfo that are not yet in PhysicalInfo are added.
                this.PhysicalInfo[ph] = newPhysicalInfo[ph];
            }
            #endregion
            return bChanged;
        }
        #endregion

        #region Channel Info

        /// <summary>
        /// 取得通道資訊
        /// </summary>
        public void CreateChannelInfo()
        {
            // Loads only into an empty collection, and the max numbers are recomputed only here.
            // An Input entry at Channel 5 with ChannelNum 2 covers channels 5 and 6, which gives
            // AudioInputMaxNum 6 if no entry reaches higher.
            if (this.ChannelInfo.Count < 1)
            {
                this.ChannelInfo = DataConfig.GetDB(UnitID).GetChannelInfo();
                this.AudioInputMaxNum = 0;
                this.AudioOutputMaxNum = 0;
                foreach (ChannelInfo ci in this.ChannelInfo.Values)
                {
                    if (ci.ChArea == CHAREA.Input)
                    {
                        if (AudioInputMaxNum < ci.Channel + ci.ChannelNum - 1)
                            AudioInputMaxNum = ci.Channel + ci.ChannelNum - 1;
                    }
                    else if (ci.ChArea == CHAREA.Output)
                    {
                        if (AudioOutputMaxNum < ci.Channel + ci.ChannelNum - 1)
                            AudioOutputMaxNum = ci.Channel + ci.ChannelNum - 1;
                    }
                }
            }
        }

        /// <summary>
        /// 移除指定卡的通道資訊
        /// </summary>
        /// <param name="nPhysicalNo"></param>
        private void RemoveChannelInfo(Data.PhysicalNo nPhysicalNo, Predicate<Data.ChannelAttribute> dlgIsMatch)
        {
            // Marks matching entries unused instead of removing them: area None, Channel 0 and
            // ChannelNum 0. The keys stay in ChannelInfo, so later lookups by ChannelAttribute
            // still find them.
            foreach (Data.ChannelAttribute ca in this.ChannelInfo.ChannelAttributeEnumeration(dlgIsMatch))
            {
                Data.ChannelInfo ci = this.ChannelInfo[ca];
                ci.SetChArea(CHAREA.None);
                ci.SetChannel(0);
                ci.ChannelNum = 0;
            }
        }

        /// <summary>
        /// Matches every entry of one slot, whatever its offset.
        /// </summary>
        private void RemoveCard(Data.PhysicalNo nPhysicalNo)
        {
            Predicate<Data.ChannelAttribute> dlgIsMatch = delegate(ChannelAttribute ca)
                {
                    if (ca.PhysicalNo != nPhysicalNo)
                    {
                        return false;
                    }
                    return true;
                };
            RemoveChannelInfo(nPhysicalNo, dlgIsMatch);
        }

        /// <summary>
        /// 移除指定卡減少的通道資訊(卡種類不變、但卡的通道數減少)
        /// </summary>
        /// <param name="nPhysicalNo"></param>
        private void RemoveChannelNum(Data.PhysicalNo nPhysicalNo)
        {
            // Matches only entries of this slot with OffsetNo above 0, so offset 0 keeps its area
            // and numbering.
            Predicate<Data.ChannelAttribute> dlgIsMatch = new Predicate<ChannelAttribute>((ca) =>
            {
                if (ca.PhysicalNo != nPhysicalNo || ca.OffsetNo <= 0)
                {
                    return false;
                }
                return true;
            });
            RemoveChannelInfo(nPhysicalNo, dlgIsMatch);
        }

        /// <summary>
        /// 清除通道資訊(未存檔)
        /// </summary>
        public void ClearChannelInfo()
        {
            // Empties the working copy only, and ApplyChannelInfo then skips writing because the
            // collection is empty.
            this.ChannelInfo.Clear();
        }

        /// <summary>
        /// 設定通道資訊到Document
        /// </summary>
        public void ApplyChannelInfo()
        {
            if (this.ChannelInfo.Count > 0)
            {
                DataConfig.GetDB(UnitID).SetChannelInfo(this.ChannelInfo);
            }
        }

        /// <summary>
        /// 修改通道資訊
        /// </summary>
        /// <param name="newChannelInfo">新的通道資訊</param>
        /// <returns>是否有修改資訊</returns>
        public Boolean ModifyChannelInfo(ChannelInfoCollection newChannelInfo)
        {
            // Each key of newChannelInfo must exist in ChannelInfo, or the indexer throws. Only
            // entries whose current area is one of the listed ones are updated; entries currently
            // in MonitorOutput, None or any other area keep their values even when the new ones
            // differ.
            Boolean bChanged = false;
            foreach (ChannelAttribute key in newChannelInfo.Keys)
            {
                ChannelInfo img1 = this.ChannelInfo[key];
                ChannelInfo img2 = newChannelInfo[key];

                switch (img1.ChArea)
                {
                    case CHAREA.Input:
                    case CHAREA.Output:
                    case CHAREA.COBRAInput:
                    case CHAREA.COBRAOutput:
                    case CHAREA.AudioBus:
                    case CHAREA.LANVEMEX_DB_DTMF_INPUT:
                    case CHAREA.LANVEMEX_DB_DTMF_OUTPUT:
                        // Equals decides whether anything differs; the entry object already in
                        // ChannelInfo is kept and passed to CopyTo as the target.
                        if (!img2.Equals(img1))
                        {
                            bChanged = true;
                            img2.CopyTo(img1);
                        }
                        break;
                }
            }
            return bChanged;
        }
        #endregion

        #region Monitor Config

        /// <summary>
        /// Points this unit's output monitor at the first MonitorOutput entry in ChannelInfo's
        /// enumeration order. With no such entry, it falls back to the attribute for the default
        /// PhysicalNo and offset 0.
        /// </summary>
        public void SettingInitMonitorCfg()
        {
            Data.ChannelAttribute ca = null;
            foreach (var pair in ChannelInfo)
            {
                if (pair.Value.ChArea == CHAREA.MonitorOutput)
                {
                    ca = pair.Key;
                    break;
                }
            }
            if (ca != null)
                OutputMonitorCfg[UnitID] = ca;
            else
                OutputMonitorCfg[UnitID] = ChannelAttribute.GetAttribute(default(Data.PhysicalNo), 0);
        }

        /// <summary>
        /// 取得監聽設定
        /// </summary>
        public void CreateMonitorCfg()
        {
            // The input and output maps are loaded separately, each only when empty. The Boolean
            // passed to the store selects output (true) or input (false), as ApplyMonitorCfg pairs
            // them.
            if (this.InputMonitorCfg.Count < 1)
            {
                this.InputMonitorCfg = DataConfig.GetDB(UnitID).GetMonitorCfg(false);
            }

            if (this.OutputMonitorCfg.Count < 1)
            {
                this.OutputMonitorCfg = DataConfig.GetDB(UnitID).GetMonitorCfg(true);
            }
        }

        /// <summary>
        /// 清除監聽設定(未存檔)
        /// </summary>
        public void ClearMonitorCfg()
        {
            this.InputMonitorCfg.Clear();
            this.OutputMonitorCfg.Clear();
        }

        /// <summary>
        /// 設定監聽設定到Document
        /// </summary>
        public void ApplyMonitorCfg()
        {
            if (this.InputMonitorCfg.Count > 0)
            {
                DataConfig.GetDB(UnitID).SetMonitorCfg(false, this.InputMonitorCfg);
            }

            if (this.OutputMonitorCfg.Count > 0)
            {
                DataConfig.GetDB(UnitID).SetMonitorCfg(true, this.OutputMonitorCfg);
            }
        }

        /// <summary>
        /// 修改輸入監聽設定
        /// </summary>
        /// <param name="cfgInput">新的監聽設定資訊</param>
        /// <returns>是否有修改資訊</returns>
        public Boolean ModifyInputMonitorCfg(Dictionary<Data.UnitIDType, Data.ChannelAttribute> cfgInput)
        {
            // Overwrites or adds each entry from cfgInput without comparing it; the result is
            // false whatever the input.
            Boolean bChanged = false;
            foreach (KeyValuePair<Data.UnitIDType, Data.ChannelAttribute> pair in cfgInput)
            {
                this.InputMonitorCfg[pair.Key] = pair.Value;
            }
            return bChanged;
        }

        /// <summary>
        /// Applies the same merge as ModifyInputMonitorCfg to both maps. Entries absent from the
        /// arguments are kept, and the result is false whatever the input.
        /// </summary>
        public Boolean ModifyMonitorCfg(Dictionary<Data.UnitIDType, Data.ChannelAttribute> cfgInput, Dictionary<Data.UnitIDType, Data.ChannelAttribute> cfgOutput)
        {
            Boolean bChanged = false;
            foreach (KeyValuePair<Data.UnitIDType, Data.ChannelAttribute> pair in cfgInput)
            {
                this.InputMonitorCfg[pair.Key] = pair.Value;
            }

            foreach (KeyValuePair<Data.UnitIDType, Data.ChannelAttribute> pair in cfgOutput)
            {
                this.OutputMonitorCfg[pair.Key] = pair.Value;
            }
            return bChanged;
        }
        #endregion

        #region CobraNet

        /// <summary>
        /// 修改CobraNet
        /// </summary>
        /// <param name="newInfo">新的通道(卡)資訊</param>
        /// <returns>是否有修改資訊</returns>
        public Boolean ModifyCobraNetAssignInfo(Dictionary<Data.ChannelAttribute, Data.CHAREA> newInfo)
        {
            // Reassigns the area of each given entry, and every key must exist in ChannelInfo.
            // Returns true when at least one area differed.
            Boolean bChanged = false;

            foreach (ChannelAttribute key in newInfo.Keys)
            {
                if (this.ChannelInfo[key].ChArea != newInfo[key])
                {
                    bChanged = true;
                    this.ChannelInfo[key].SetChArea(newInfo[key]);
                }
            }
            return bChanged;
        }
        #endregion

        #region ChannelAreaInfo

        /// <summary>
        /// 取得通道開關資訊
        /// </summary>
        public void CreateStereoCfg()
        {
            // Loads stereo flags for every key from ChannelAreaInfo.ChannelAreaInfoEnumeration,
            // only when the map is empty. AddFilterNum reads these keys with the indexer.
            if (this.StereoCfg.Count < 1)
            {
                this.StereoCfg = DataConfig.GetDB(UnitID).GetStereoCfg(ChannelAreaInfo.ChannelAreaInfoEnumeration());
            }
        }

        /// <summary>
        /// 設定通道開關資訊到Document
        /// </summary>
        public void ApplyStereoCfg()
        {
            if (this.StereoCfg.Count > 0)
            {
                DataConfig.GetDB(UnitID).SetStereoCfg(this.StereoCfg);
            }
        }

        #endregion

        #region FilterNum

        /// <summary>
        /// 取得濾波器個數訊
        /// </summary>
        public void CreateFilterNumInfo()
        {
            // Loads filter counts for the same key set as CreateStereoCfg, only when the map is
            // empty.
            if (this.FilterNums.Count < 1)
            {
                this.FilterNums = DataConfig.GetDB(UnitID).GetFilterNumInfo(ChannelAreaInfo.ChannelAreaInfoEnumeration());
            }
        }

        /// <summary>
        /// Removes all keys. Unlike the per-area overload, indexer reads such as those in
        /// ModifyFilterNumInfo then throw until the counts are loaded again.
        /// </summary>
        public void ClearFilterNumInfo()
        {
            this.FilterNums.Clear();
        }

        /// <summary>
        /// Sets every channel of one area to 0 and keeps the keys; a channel the enumeration yields
        /// that was absent is added with 0.
        /// </summary>
        public void ClearFilterNumInfo(Data.CHAREA nChArea)
        {
            foreach (ChannelAreaInfo chInfo in ChannelAreaInfo.ChannelAreaInfoEnumeration(nChArea))
            {
                this.FilterNums[chInfo] = 0;
            }
        }

        /// <summary>
        /// Resets nNum consecutive crossover entries, starting at nChannel, to an empty NONE
        /// combination named after its channel. Example: nChannel 5 and nNum 3 reset channels 5, 6
        /// and 7.
        /// </summary>
        private void FreeXoverBox(Int32 nChannel, Int32 nNum)
        {
            for (Int32 i = nChannel; i < nChannel + nNum; i++)
            {
                this.XoverCombInfo[i] = new Data.XoverCombination(string.Format("Channel {0}", i), i, Data.BOXTYPE.NONE, 0, 0, 0, 0, false, string.Empty);
            }
        }

        /// <summary>
        /// Frees the whole combination that contains nChannel, whose first channel is nChannel
        /// minus ChOffset. Example: channel 7 with ChOffset 2 and CombinationNum 3 frees channels 5
        /// to 7. A channel with CombinationNum 0 is left alone.
        /// </summary>
        private void FreeXoverBox(Int32 nChannel)
        {
            Data.XoverCombination comb = this.XoverCombInfo[nChannel];
            if (comb.CombinationNum > 0)
            {
                FreeXoverBox(nChannel - comb.ChOffset, comb.CombinationNum);
            }
        }

        /// <summary>
        /// 修改濾波器個數訊
        /// </summary>
        /// <param name="newFilterNum">新的FilterNum設定資訊</param>
        /// <returns>是否有修改資訊</returns>
        public Boolean ModifyFilterNumInfo(Dictionary<Data.ChannelAreaInfo, Int32> newFilterNum)
        {
            // Input counts are copied as given. Output counts are copied too, but the per-channel
            // change is recorded first, because a count lowered below 6 frees the crossover
            // combination using that channel. The result is false whatever the input.
            Boolean bChanged = false;
            foreach (ChannelAreaInfo fnKey in newFilterNum.Keys)
            {
                if (fnKey.ChArea == CHAREA.Input)
                {
                    this.FilterNums[fnKey] = newFilterNum[fnKey];
                }
            }

            Dictionary<ChannelAreaInfo, Int32> dicOutputDiff = new Dictionary<ChannelAreaInfo, Int32>();
            foreach (ChannelAreaInfo fnKey in newFilterNum.Keys)
            {
                if (fnKey.ChArea == CHAREA.Output)
                {
                    // FilterNums must already hold every output key passed in, or this read
                    // throws. Example: a change from 12 to 4 records -8.
                    dicOutputDiff[fnKey] = newFilterNum[fnKey] - this.FilterNums[fnKey];
                    this.FilterNums[fnKey] = newFilterNum[fnKey];
                }
            }
            foreach (ChannelAreaInfo fnKey in dicOutputDiff.Keys)
            {
                // Only decreases that end below 6 free the combination. A change from 12 to 4
                // frees it; 8 to 6 does not, and neither does raising 2 to 4.
                if (dicOutputDiff[fnKey] < 0 && this.FilterNums[fnKey] < 6)
                {
                    // 變動後小於6個的要關閉Xover
                    FreeXoverBox(fnKey.Channel);
                }
            }
            return bChanged;
        }

        #endregion

        #region BusChNum

        /// <summary>
        /// Writes the bus count to the store on every call, changed or not.
        /// </summary>
        public void ApplyBusInfo()
        {
            DataConfig.GetDB(UnitID).SetBusChNum(AudioBusNum);
        }

        #endregion

        #region XoverCombInfo

        /// <summary>
        /// 取得分音器組合資訊
        /// </summary>
        public void CreateXoverCombInfo()
        {
            // The table name string is passed to the XoverCombination constructor for channels in
            // use; the initial empty string is overwritten before it is used.
            string empty = string.Empty;
            empty = Data.DataParam.TableName.DBXoverGainDelay.ToString();
            // Output channels above the current output total get an empty NONE combination, and
            // channels up to it are built by the constructor that takes the table name, UnitID and
            // channel. Example: with 8 output channels in ChannelInfo, channel 9 onward is reset.
            // ChannelInfo must be loaded first.
            Int32 nMaxChannel = this.GetChannelNum(CHAREA.Output);
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Output))
            {
                if (nChannel > nMaxChannel)
                {
                    this.XoverCombInfo[nChannel] = new Data.XoverCombination(string.Format("Channel {0}", nChannel), nChannel, Data.BOXTYPE.NONE, 0, 0, 0, 0, false, string.Empty);
                }
                else
                {
                    this.XoverCombInfo[nChannel] = new Data.XoverCombination(empty, this.UnitID, string.Format("Channel {0}", nChannel), nChannel);
                }
            }
        }

        /// <summary>
        /// 清除分音器組合資訊
        /// </summary>
        public void ClearXoverCombInfo()
        {
            this.XoverCombInfo.Clear();
        }

        /// <summary>
        /// Totals ChannelNum over the entries of one area, and cleared entries add 0. AudioBus is
        /// answered from AudioBusNum instead of from ChannelInfo.
        /// </summary>
        public Int32 GetChannelNum(Data.CHAREA nChArea)
        {
            if (nChArea == CHAREA.AudioBus)
            {
                return AudioBusNum;
            }
            Int32 nSum = 0;
            foreach (ChannelInfo info in this.ChannelInfo.Values)
            {
                if (info.ChArea == nChArea)
                {
                    nSum = nSum + info.ChannelNum;
                }
            }
            return nSum;
        }

        /// <summary>
        /// Counts channels from the cards in PhysicalInfo rather than from ChannelInfo, so the
        /// total follows the installed CobraNet input cards, not how entries are assigned.
        /// </summary>
        private Int32 GetCobraNetRxChannelNum()
        {
            Int32 nSum = 0;
            foreach (Data.LANVEMEXCard card in PhysicalInfo.Values)
            {
                CardAttribute attr = CardAttribute.GetAttribute(card);
                if (attr.Type == CardType.CobraNetIn)
                {
                    nSum = nSum + attr.ChannelNum;
                }
            }
            return nSum;
        }

        /// <summary>
        /// Same card-based sum as GetCobraNetRxChannelNum, for CobraNet output cards.
        /// </summary>
        private Int32 GetCobraNetTxChannelNum()
        {
            Int32 nSum = 0;
            foreach (Data.LANVEMEXCard card in PhysicalInfo.Values)
            {
                CardAttribute attr = CardAttribute.GetAttribute(card);
                if (attr.Type == CardType.CobraNetOut)
                {
                    nSum = nSum + attr.ChannelNum;
                }
            }
            return nSum;
        }
        #endregion

        #region Filter Num

        /// <summary>
        /// Stores each DSP's remaining capacity; when a sum fails, the stored value is 0, because
        /// the Calc methods return 0 after logging.
        /// </summary>
        private void CalcFilterNum()
        {
            this.DSP0RemainFilterNum = CalcDSP0FilterNum(this.ChannelInfo, this.FilterNums);
            this.DSP1RemainFilterNum = CalcDSP1FilterNum(this.ChannelInfo, this.FilterNums);
        }

        /// <summary>
        /// Adds the filter counts of both channels of every Input or Output pair on DSP0's slots
        /// and subtracts the total from DataConst.M_DSP0FILTERNUM. Example: two input pairs with 6
        /// filters per channel use 24. The result goes negative when the counts exceed the
        /// constant.
        /// </summary>
        public static Int32 CalcDSP0FilterNum(Dictionary<ChannelAttribute, ChannelInfo> dicChannelInfo, Dictionary<ChannelAreaInfo, Int32> dicFilterNums)
        {
            try
            {
                ChannelAreaInfo info;
                ChannelAreaInfo info2;
                Int32 nSum = 0;
                foreach (KeyValuePair<ChannelAttribute, ChannelInfo> pair in dicChannelInfo)
                {
                    if (pair.Value.ChArea == CHAREA.Input || pair.Value.ChArea == CHAREA.Output)
                    {
                        // DSP0 covers Slot1 through Slot4 plus ConsoleIn, and DSP1 covers Slot5
                        // through Slot8. This range test relies on the PhysicalNo enum order.
                        if ((pair.Key.PhysicalNo >= PhysicalNo.Slot1 && pair.Key.PhysicalNo <= PhysicalNo.Slot4)
                            || pair.Key.PhysicalNo == PhysicalNo.ConsoleIn)
                        {
                            info = ChannelAreaInfo.GetChannelAreaInfo(pair.Value.ChArea, pair.Value.Channel);
                            info2 = ChannelAreaInfo.GetChannelAreaInfo(pair.Value.ChArea, pair.Value.Channel + 1);
                            nSum = nSum + dicFilterNums[info];
                            nSum = nSum + dicFilterNums[info2];
                        }
                    }
                }
                return (DataConst.M_DSP0FILTERNUM - nSum);
            }
            catch (Exception e)
            {
                // Any exception, such as a channel with no FilterNums key, is logged and the
                // method returns 0.
                LoggingHelper.ErrorLog(e);
            }
            return 0;
        }

        /// <summary>
        /// Uses the same sum for pairs on Slot5 through Slot8, subtracted from
        /// DataConst.M_DSP1FILTERNUM; ConsoleIn counts only toward DSP0.
        /// </summary>
        public static Int32 CalcDSP1FilterNum(Dictionary<ChannelAttribute, ChannelInfo> dicChannelInfo, Dictionary<ChannelAreaInfo, Int32> dicFilterNums)
        {
            try
            {
                ChannelAreaInfo info;
                ChannelAreaInfo info2;
                Int32 nSum = 0;
                foreach (KeyValuePair<ChannelAttribute, ChannelInfo> pair in dicChannelInfo)
                {
                    if (pair.Value.ChArea == CHAREA.Input || pair.Value.ChArea == CHAREA.Output)
                    {
                        if (pair.Key.PhysicalNo >= PhysicalNo.Slot5 && pair.Key.PhysicalNo <= PhysicalNo.Slot8)
                        {
                            info = ChannelAreaInfo.GetChannelAreaInfo(pair.Value.ChArea, pair.Value.Channel);
                            info2 = ChannelAreaInfo.GetChannelAreaInfo(pair.Value.ChArea, pair.Value.Channel + 1);
                            nSum = nSum + dicFilterNums[info];
                            nSum = nSum + dicFilterNums[info2];
                        }
                    }
                }
                return (DataConst.M_DSP1FILTERNUM - nSum);
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
            }
            return 0;
        }
        #endregion

        #region Locat From Unit Config

        // Disable Warning 219
        #pragma warning disable 
        public IEnumerable<Data.ChannelInfo> ChannelInfoEnumeration(CHAREA nChArea)
        {
            // Yields one new ChannelInfo per pair, at odd channel numbers from 1 up to the area
            // total. A total of 6 yields 1, 3 and 5, a total of 5 also ends at 5, and 0 yields
            // nothing. The total is read when enumeration starts, not when the method is called.
            Int32 nMaxChannel = GetChannelNum(nChArea);
            for (Int32 nChannel = 1; nChannel <= nMaxChannel; nChannel += 2)
            {
                yield return new ChannelInfo(nChArea, nChannel);
            }
        }

        /// <summary>
        /// Yields one ChannelAreaInfo for each channel number from 1 to the area total, evaluated
        /// lazily like ChannelInfoEnumeration.
        /// </summary>
        public IEnumerable<Data.ChannelAreaInfo> ChannelAreaInfoEnumeration(CHAREA nChArea)
        {
            Int32 nMaxChannel = GetChannelNum(nChArea);
            for (Int32 nChannel = 1; nChannel <= nMaxChannel; nChannel++)
            {
                yield return ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel);
            }
        }
        #pragma warning restore

        /// <summary>
        /// Fixed order of the six areas. ModifyPhysicalInfo creates one compaction per area in this
        /// order and compacts them in the same order.
        /// </summary>
        public static IEnumerable<CHAREA> ChAreaEnumeration()
        {
            yield return CHAREA.Input;
            yield return CHAREA.COBRAInput;
            yield return CHAREA.Output;
            yield return CHAREA.COBRAOutput;
            yield return CHAREA.AudioBus;
            yield return CHAREA.MonitorOutput;
        }
        #endregion
    }
}
