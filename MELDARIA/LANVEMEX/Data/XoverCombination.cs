/*
 * Describes one channel's place in a crossover combination: box type, combination size, offset
 * within it, and the count and initial settings of its high- and low-pass filter stages. A
 * combination is built either from explicit values or from the database, where the filter counts
 * come from output EQ rows. In both cases the initial frequencies are looked up in
 * tbXoverInitFreq. The collection, keyed by channel, uses ChOffset to find the head channel
 * (offset 0) and the consecutive members after it so it can reset, check or copy them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Data
{
    public class XoverCombination
    {
        /// <summary>
        /// Indexed as [CombinationNum - 1, ChOffset, 0 for HPF or 1 for LPF]. Row n holds n filled
        /// entries, and each channel's LPF value equals the next offset's HPF value, so adjacent
        /// channels meet at the same point; unused slots are 0.
        /// </summary>
        public static readonly int[,,] tbXoverInitFreq = new int[,,]
        {
            {
                    {200000, 1250000},
                    {0, 0},
                    {0, 0},
                    {0, 0}
            },
            {
                    {200000, 29000000},
                    {29000000, 200000000},
                    {0, 0},
                    {0, 0}
            },
            {
                    {200000, 5000000},
                    {5000000, 29000000},
                    {29000000, 200000000},
                    {0, 0}
            },
            {
                    {200000, 1250000},
                    {1250000, 12500000},
                    {12500000, 80000000},
                    {80000000, 200000000}
            }
        };

        /// <summary>
        /// CombinationNum must be 1 to 4 and ChOffset 0 to 3 whenever HPFNum or LPFNum is positive,
        /// or the table lookup throws IndexOutOfRangeException. A second stage gets only type, Q
        /// and alpha, because no separate frequency exists for it. For example, CombinationNum 3
        /// with ChOffset 1 gives HPFFreq 5000000 and LPFFreq 29000000.
        /// </summary>
        public XoverCombination(string sChannelName, int nChannel, BOXTYPE nBoxType, int nCombinationNum, int nChOffset, 
                                int nHPFNum, int nLPFNum, bool bUsingTemplate, string sTemplateFileName)
        {
            ChannelName         = sChannelName;
            Channel             = nChannel;
            BoxType             = nBoxType;
            CombinationNum      = nCombinationNum;
            ChOffset            = nChOffset;
            HPFNum              = nHPFNum;

            if (HPFNum > 0)
            {
                HPFType = 4;
                HPFFreq = tbXoverInitFreq[CombinationNum - 1, ChOffset, 0];
                HPFQ = 0;
                HPFAlpha = 1;

                if (HPFNum > 1)
                {
                    HPFType2 = 4;
                    HPFQ2 = 0;
                    HPFAlpha2 = 1;
                }
            }

            LPFNum              = nLPFNum;
            if (LPFNum > 0)
            {
                LPFType = 5;
                LPFFreq = tbXoverInitFreq[CombinationNum - 1, ChOffset, 1];
                LPFQ = 0;
                LPFAlpha = 1;

                if (LPFNum > 1)
                {
                    LPFType2 = 5;
                    LPFQ2 = 0;
                    LPFAlpha2 = 1;
                }
            }

            Gain                = 0;
            Polarity            = 0;
            Delay               = 0;
            DelayOn             = 0;

            UsingTemplate       = bUsingTemplate;
            TemplateFileName    = sTemplateFileName;
        }

        /// <summary>
        /// Reads the combination from the database. When the channel has no row in sTableName,
        /// everything stays at BOXTYPE.NONE and zero, with UsingTemplate false and TemplateFileName
        /// null; this constructor never sets template data.
        /// </summary>
        public XoverCombination(string sTableName, UnitIDType nUnitID, string sChannelName, int nChannel)
        {
            ChannelName     = sChannelName;
            Channel         = nChannel;
            BoxType         = BOXTYPE.NONE;
            CombinationNum  = 0;
            ChOffset        = 0;
            HPFNum          = 0;
            LPFNum          = 0;

            // The combination is the channel's row of the given table (the crossover gain/delay
            // table); its filter stages are the channel's crossover rows of the output EQ table.
            Dictionary<string, object> dicSearchCondition = new Dictionary<string, object> { { "CH", nChannel } };
            // The same dictionaries are reused for the EQ query below, with CHAREA added to the
            // search and EORDER added to the columns.
            Dictionary<string, object> dicParamList = new Dictionary<string, object> { { "BOXNO", 0 }, { "COMBINATIONNUM", 0 }, { "CHOFFSET", 0 } };

            DataTable dtXover = DataParam.GetDB(nUnitID).GetSelectedValues(sTableName, dicParamList, dicSearchCondition);
            if ((dtXover != null) && (dtXover.Rows.Count > 0))
            {
                int nHPFNum = 0;
                int nLPFNum = 0;
                // Applied in memory through DataTable.Select, so only EQ rows with a nonzero
                // combination and box are counted.
                string sCondition = string.Format("COMBINATIONNUM > 0 AND BOXNO > 0");
                dicSearchCondition["CHAREA"] = CHAREA.Output;
                dicParamList["EORDER"] = 0;
                DataTable dtStage = DataParam.GetDB(nUnitID).GetSelectedValues(DataParam.TableName.DBEQ.ToString(), dicParamList, dicSearchCondition);

                foreach (DataRow drRow in dtStage.Select(sCondition))
                {
                    int nType = Convert.ToInt32(drRow["EORDER"]);
                    // EORDER modulo 4 splits the stages: 0 or 1 counts as high-pass, 2 or 3 as
                    // low-pass. For example, EORDER 5 gives 1 (high-pass) and EORDER 6 gives 2
                    // (low-pass).
                    if ( (nType % 4) < 2)
                    {
                        ++nHPFNum;
                    }
                    else
                    {
                        ++nLPFNum;
                    }
                }

                // The box, combination and offset come from the channel's row, which holds no
                // combination (BOXNO 0) while the channel is not in one.
                BoxType         = (BOXTYPE)Enum.ToObject(typeof(BOXTYPE), dtXover.Rows[0]["BOXNO"]) ;
                CombinationNum  = Convert.ToInt32(dtXover.Rows[0]["COMBINATIONNUM"]);
                ChOffset        = Convert.ToInt32(dtXover.Rows[0]["CHOFFSET"]);
                HPFNum          = nHPFNum;

                // As in the other constructor, a positive stage count needs the row's
                // COMBINATIONNUM to be 1 to 4 and CHOFFSET 0 to 3 for the lookup.
                if (HPFNum > 0)
                {
                    HPFType     = 4;
                    HPFFreq     = tbXoverInitFreq[CombinationNum - 1, ChOffset, 0];
                    HPFQ        = 0;
                    HPFAlpha    = 1;

                    if (HPFNum > 1)
                    {
                        HPFType2 = 4;
                        HPFQ2 = 0;
                        HPFAlpha2 = 1;
                    }
                }

                LPFNum          = nLPFNum;
                if (LPFNum > 0)
                {
                    LPFType     = 5;
                    LPFFreq     = tbXoverInitFreq[CombinationNum - 1, ChOffset, 1];
                    LPFQ        = 0;
                    LPFAlpha    = 1;

                    if (LPFNum > 1)
                    {
                        LPFType2 = 5;
                        LPFQ2 = 0;
                        LPFAlpha2 = 1;
                    }
                }

                Gain                = 0;
                Polarity            = 0;
                Delay               = 0;
                DelayOn             = 0;
            }
        }

        #region     public 프로퍼티

        /// <summary>
        /// The identity and template properties have private setters, so only the constructors,
        /// CopyTo and Reset change them.
        /// </summary>
        public string ChannelName { get; private set; }
        public int Channel { get; private set; }
        public BOXTYPE BoxType { get; private set; }
        public int CombinationNum { get; private set; }
        public int ChOffset { get; private set; }
        public int HPFNum { get; set; }
        public int LPFNum { get; set; }

        public int HPFType { get; set; }
        public int LPFType { get; set; }
        public int HPFType2 { get; set; }
        public int LPFType2 { get; set; }

        public int HPFFreq { get; set; }
        public int LPFFreq { get; set; }
        public int HPFQ { get; set; }
        public int LPFQ { get; set; }
        public int HPFQ2 { get; set; }
        public int LPFQ2 { get; set; }
        public int HPFAlpha { get; set; }
        public int LPFAlpha { get; set; }
        public int HPFAlpha2 { get; set; }
        public int LPFAlpha2 { get; set; }

        public int Gain { get; set; }
        public int Polarity { get; set; }
        public int Delay { get; set; }
        public int DelayOn { get; set; }

        public bool UsingTemplate { get; private set; }
        public string TemplateFileName { get; private set; }
        #endregion

        #region     public 함수
        /// <summary>
        /// Copies every property, identity included, into an existing instance. The private setters
        /// work here because access is checked per class, not per object.
        /// </summary>
        public void CopyTo(XoverCombination xcDest)
        {
            xcDest.ChannelName = this.ChannelName;
            xcDest.Channel = this.Channel;
            xcDest.BoxType = this.BoxType;
            xcDest.CombinationNum = this.CombinationNum;
            xcDest.ChOffset = this.ChOffset;
            xcDest.HPFNum = this.HPFNum;
            xcDest.LPFNum = this.LPFNum;
            xcDest.HPFType = this.HPFType;
            xcDest.LPFType = this.LPFType;
            xcDest.HPFType2 = this.HPFType2;
            xcDest.LPFType2 = this.LPFType2;
            xcDest.HPFFreq = this.HPFFreq;
            xcDest.LPFFreq = this.LPFFreq;
            xcDest.HPFQ = this.HPFQ;
            xcDest.LPFQ = this.LPFQ;
            xcDest.HPFQ2 = this.HPFQ2;
            xcDest.LPFQ2 = this.LPFQ2;
            xcDest.HPFAlpha = this.HPFAlpha;
            xcDest.LPFAlpha = this.LPFAlpha;
            xcDest.HPFAlpha2 = this.HPFAlpha2;
            xcDest.LPFAlpha2 = this.LPFAlpha2;
            xcDest.Gain = this.Gain;
            xcDest.Polarity = this.Polarity;
            xcDest.Delay = this.Delay;
            xcDest.DelayOn = this.DelayOn;
            xcDest.UsingTemplate = this.UsingTemplate;
            xcDest.TemplateFileName = this.TemplateFileName;
        }

        /// <summary>
        /// Takes the channel out of any combination. ChannelName and Channel are kept because they
        /// are assigned to themselves; everything else is zeroed, and the template name becomes an
        /// empty string rather than null.
        /// </summary>
        public void Reset()
        {
            this.ChannelName = ChannelName;
            this.Channel = Channel;
            this.BoxType = BOXTYPE.NONE;
            this.CombinationNum = 0;
            this.ChOffset = 0;
            this.HPFNum = 0;
            this.LPFNum = 0;
            this.HPFType = 0;
            this.LPFType = 0;
            this.HPFType2 = 0;
            this.LPFType2 = 0;
            this.HPFFreq = 0;
            this.LPFFreq = 0;
            this.HPFQ = 0;
            this.LPFQ = 0;
            this.HPFQ2 = 0;
            this.LPFQ2 = 0;
            this.HPFAlpha = 0;
            this.LPFAlpha = 0;
            this.HPFAlpha2 = 0;
            this.LPFAlpha2 = 0;
            this.Gain = 0;
            this.Polarity = 0;
            this.Delay = 0;
            this.DelayOn = 0;
            this.UsingTemplate = false;
            this.TemplateFileName = string.Empty;
        }
        #endregion
    }

    /// <summary>
    /// Keyed by channel number. A combination occupies consecutive keys that start at its head
    /// channel, nChannel - ChOffset.
    /// </summary>
    public class XoverCombinationCollection : Dictionary<int, XoverCombination>
    {
        /// <summary>
        /// Resets every member of the channel's combination, not just the channel itself. For
        /// example, channel 10 with ChOffset 2 and CombinationNum 3 resets channels 8, 9 and 10.
        /// Every member must be a key, or the indexer throws.
        /// </summary>
        public void Reset(int nChannel)
        {
            XoverCombination info = this[nChannel];
            if (info.CombinationNum > 0)
            {
                // Both values are copied before the loop because resetting info itself zeroes its
                // CombinationNum and ChOffset partway through.
                int nChOffset = info.ChOffset;
                int nCombinationNum = info.CombinationNum;                

                for (int i = 0; i < nCombinationNum; ++i)
                {
                    this[nChannel - nChOffset + i].Reset();
                }
            }
        }

        /// <summary>
        /// Only a head channel is checked: each member's output channel must have at least 6 in
        /// dicFilterNums, or the result is false. Head 4 with CombinationNum 2 checks output
        /// channels 4 and 5. Non-head and uncombined channels return true, and a member missing
        /// from dicFilterNums throws KeyNotFoundException.
        /// </summary>
        public bool CheckFilterNums(int nChannel, Dictionary<ChannelAreaInfo, int> dicFilterNums)
        {
            XoverCombination info = this[nChannel];
            if ( (info.CombinationNum > 0) && (info.ChOffset == 0) )
            {
                int nCombinationNum = info.CombinationNum;

                for (int i = 0; i < nCombinationNum; ++i)
                {
                    if (dicFilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, nChannel + i)] < 6)
                        return false;
                                
                }
            }
            return true;
        }

        public bool IsCombinationHead(int nChannel)
        {
            return ((this[nChannel].CombinationNum > 0) && (this[nChannel].ChOffset == 0));
        }

        /// <summary>
        /// Overwrites the matching entries of dstInfo in place. dstInfo must contain every key of
        /// this collection, and any extra keys it has are left as they are.
        /// </summary>
        public void CopyTo(XoverCombinationCollection dstInfo)
        {
            foreach (var item in this)
            {
                item.Value.CopyTo(dstInfo[item.Key]);
            }
        }
    }
}
