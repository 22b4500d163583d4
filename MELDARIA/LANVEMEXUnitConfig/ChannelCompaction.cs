/*
 * Collects channel entries into slots keyed by odd channel numbers, then renumbers them so they
 * follow one another. Entries are placed first and DoCompaction runs last, and ChannelInfo hands
 * out the live dictionary itself.
 */
using System.Collections.Generic;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// チャンネル番号の詰め直し
    /// </summary>
    public class ChannelCompaction
    {
        /// <summary>
        /// Example: an enumeration of 1 to 8 gives the slots 1, 3, 5 and 7, all null.
        /// </summary>
        public ChannelCompaction(CHAREA nChArea)
        {
            foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
            {
                // 奇数チャンネルのみ枠を用意する
                if ((nChannel & 1) == 1)
                {
                    m_dicChannelInfo[nChannel] = null;
                }
            }
        }

        public Dictionary<int, ChannelInfo> ChannelInfo
        {
            get { return m_dicChannelInfo; }
        }

        /// <summary>
        /// チャンネル情報を追加する（チャンネル未定の場合は空き枠に入れる）
        /// </summary>
        /// <param name="ci"></param>
        public void AddChannelInfo(ChannelInfo ci)
        {
            // An entry with a set channel overwrites that key, and adds the key if it is not an
            // odd slot. An entry at -1 takes the first null slot in enumeration order, and it is
            // not stored when no slot is left.
            if (ci.Channel != -1)
            {
                m_dicChannelInfo[ci.Channel] = ci;
                return;
            }

            int nEmptyChannel = -1;
            foreach (int nChannel in m_dicChannelInfo.Keys)
            {
                if (m_dicChannelInfo[nChannel] == null)
                {
                    nEmptyChannel = nChannel;
                    break;
                }
            }

            if (nEmptyChannel != -1)
            {
                m_dicChannelInfo[nEmptyChannel] = ci;
            }
        }

        /// <summary>
        /// 先頭から順にチャンネル番号を振り直す
        /// </summary>
        public void DoCompaction()
        {
            // Empty slots are skipped. Example: entries in slots 1 and 5 with ChannelNum 2 and 1
            // get channels 1 and 3.
            int nChannel = 1;
            foreach (ChannelInfo ci in m_dicChannelInfo.Values)
            {
                if (ci != null)
                {
                    ci.SetChannel(nChannel);
                    nChannel += ci.ChannelNum;
                }
            }
        }

        #region "private定義"

        Dictionary<int, ChannelInfo> m_dicChannelInfo = new Dictionary<int, ChannelInfo>();

        #endregion
    }
}
