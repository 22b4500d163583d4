using System;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// The channel area and channel assigned to one fader key (a DBChannel row).
    /// </summary>
    public class ChannelInfo
    {
        public ChannelInfo(CHAREA nChArea, int nChannel)
        {
            this.ChArea = nChArea;
            this.Channel = nChannel;
        }

        public CHAREA ChArea { get; set; }

        public int Channel { get; set; }

        public override bool Equals(object obj)
        {
            ChannelInfo o = obj as ChannelInfo;
            if (o == null)
            {
                return false;
            }
            return (ChArea == o.ChArea) && (Channel == o.Channel);
        }

        public override int GetHashCode()
        {
            return Convert.ToInt32(ChArea) ^ (Channel << 8);
        }
    }

    /// <summary>
    /// Channel assignment of every fader key of a unit.
    /// </summary>
    public class ChannelInfoCollection : Dictionary<ChannelAttribute, ChannelInfo>
    {
        public IEnumerable<ChannelAttribute> ChannelAttributeEnumeration(Predicate<ChannelAttribute> match)
        {
            foreach (ChannelAttribute ca in new List<ChannelAttribute>(Keys))
            {
                if (match(ca))
                {
                    yield return ca;
                }
            }
        }

        public IEnumerable<KeyValuePair<ChannelAttribute, ChannelInfo>> ChannelAttributeInfoEnumeration(Predicate<ChannelInfo> match)
        {
            foreach (KeyValuePair<ChannelAttribute, ChannelInfo> pair in new List<KeyValuePair<ChannelAttribute, ChannelInfo>>(this))
            {
                if (match(pair.Value))
                {
                    yield return pair;
                }
            }
        }
    }
}
