/*
 * Copies the pairs of a ChannelInfoCollection into a list, so they can be sorted by channel number
 * and then by channel area, in either direction, without changing the source collection.
 */
using System.Collections.Generic;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// チャンネル情報を並べ替えて列挙するためのリスト
    /// </summary>
    public class ChannelInfoList : List<KeyValuePair<ChannelAttribute, ChannelInfo>>
    {
        public ChannelInfoList(ChannelInfoCollection colChannelInfo)
            : base(colChannelInfo)
        {
        }

        /// <summary>
        /// チャンネル番号で並べ替える(bAscending が false なら降順)。同じ番号はチャンネルエリア順。
        /// </summary>
        public void SortByChannel(bool bAscending)
        {
            Sort(delegate(KeyValuePair<ChannelAttribute, ChannelInfo> x, KeyValuePair<ChannelAttribute, ChannelInfo> y)
            {
                int nResult = x.Value.Channel.CompareTo(y.Value.Channel);
                if (nResult == 0)
                {
                    nResult = ((int)x.Value.ChArea).CompareTo((int)y.Value.ChArea);
                }
                // Negating the whole result reverses both keys, so descending order also reverses
                // the area order among equal channel numbers.
                return bAscending ? nResult : -nResult;
            });
        }
    }
}
