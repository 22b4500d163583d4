/*
 * Collects, for one of the two DSPs, each channel's requested filter count in the order
 * AddFilterNum receives them. Requests for slots on the other DSP are dropped when they are added.
 * DoCompaction can move the stored requests onto renumbered channels, and DoLayout then writes the
 * granted counts into the caller's dictionary. DoCompaction has to run before DoLayout to take
 * effect, because the layout uses the keys stored at that time.
 */
using System;
using System.Collections.Generic;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// DSP 1個分のフィルタ個数の配置。チャンネルごとの要求個数を集め、DSPの総数に収めて FilterNums に書き込む。
    /// </summary>
    public class FilterLayout
    {
        /// <param name="nDSPNo">0: Slot1～Slot4 と ConsoleIn のDSP, 1: Slot5～Slot8 のDSP(CalcDSP0FilterNum/CalcDSP1FilterNum と同じ分け方)</param>
        /// <param name="nMaxFilterNum">DSPのフィルタ総数</param>
        public FilterLayout(int nDSPNo, int nMaxFilterNum)
        {
            m_nDSPNo = nDSPNo;
            m_nMaxFilterNum = nMaxFilterNum;
        }

        /// <summary>
        /// このDSPに載るスロットのチャンネルなら要求個数を追加する(追加順に割り付ける)
        /// </summary>
        public void AddFilterNum(ChannelAttribute ca, ChannelAreaInfo info, Int32 nFilterNum, Boolean bStereo)
        {
            if (!IsOnThisDSP(ca.PhysicalNo))
            {
                return;
            }
            // A list rather than a dictionary, so the order of addition decides which channels get
            // filters first.
            m_lstFilterNum.Add(new KeyValuePair<ChannelAreaInfo, int>(info, nFilterNum));
        }

        /// <summary>
        /// チャンネル番号の詰め直しに合わせて要求を付け替える。dicChannelInfo のキーは詰め直し前のペア先頭チャンネル、値はその詰め直し後の情報。
        /// </summary>
        public void DoCompaction(CHAREA nChArea, Dictionary<int, ChannelInfo> dicChannelInfo)
        {
            for (int i = 0; i < m_lstFilterNum.Count; i++)
            {
                ChannelAreaInfo info = m_lstFilterNum[i].Key;
                if (info.ChArea != nChArea)
                {
                    continue;
                }
                // Channel n and n + 1 of a pair share the slot of odd channel n
                int nSlot = ((info.Channel & 1) == 1) ? info.Channel : info.Channel - 1;
                ChannelInfo ci;
                // A request whose pair has no entry, or a null entry, keeps its old channel.
                if (dicChannelInfo.TryGetValue(nSlot, out ci) && ci != null)
                {
                    ChannelAreaInfo infoNew = ChannelAreaInfo.GetChannelAreaInfo(nChArea, ci.Channel + (info.Channel - nSlot));
                    m_lstFilterNum[i] = new KeyValuePair<ChannelAreaInfo, int>(infoNew, m_lstFilterNum[i].Value);
                }
            }
        }

        /// <summary>
        /// 追加順に割り付け、DSPの総数を超える分は削る
        /// </summary>
        public void DoLayout(Dictionary<ChannelAreaInfo, Int32> dicFilterNums)
        {
            int nRemain = m_nMaxFilterNum;
            foreach (KeyValuePair<ChannelAreaInfo, int> kvp in m_lstFilterNum)
            {
                // Each request gets what it asked for while filters remain. For example, a total
                // of 10 and requests of 4, 4 and 4 give 4, 4 and 2, and any later request gets 0.
                int nFilterNum = Math.Min(kvp.Value, Math.Max(nRemain, 0));
                // An existing entry for the same channel is overwritten.
                dicFilterNums[kvp.Key] = nFilterNum;
                nRemain -= nFilterNum;
            }
        }

        private bool IsOnThisDSP(PhysicalNo nPhysicalNo)
        {
            if (m_nDSPNo == 0)
            {
                return (nPhysicalNo >= PhysicalNo.Slot1 && nPhysicalNo <= PhysicalNo.Slot4)
                    || nPhysicalNo == PhysicalNo.ConsoleIn;
            }
            return nPhysicalNo >= PhysicalNo.Slot5 && nPhysicalNo <= PhysicalNo.Slot8;
        }

        private int m_nDSPNo;
        private int m_nMaxFilterNum;
        private List<KeyValuePair<ChannelAreaInfo, int>> m_lstFilterNum = new List<KeyValuePair<ChannelAreaInfo, int>>();
    }
}
