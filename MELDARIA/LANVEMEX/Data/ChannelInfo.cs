using System;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// The channel area and first channel assigned to one fader key (a DBChannel row). A key holds
    /// one channel pair, so an assigned key counts 2 channels and an unassigned one none.
    /// </summary>
    public class ChannelInfo
    {
        public ChannelInfo(CHAREA nChArea, int nChannel)
        {
            this.ChArea = nChArea;
            this.Channel = nChannel;
            this.ChannelNum = (nChArea == CHAREA.None) ? 0 : 2;
        }

        public CHAREA ChArea { get; set; }

        public int Channel { get; set; }

        public int ChannelNum { get; set; }

        /// <summary>
        /// The area's channel type and the first channel, e.g. "IN 3"; empty when unassigned.
        /// </summary>
        public string Name
        {
            get { return (ChArea == CHAREA.None) ? string.Empty : string.Format("{0} {1}", DataConst.GetChannelTypeString(ChArea), Channel); }
        }

        public void SetChArea(CHAREA nChArea)
        {
            this.ChArea = nChArea;
        }

        public void SetChannel(int nChannel)
        {
            this.Channel = nChannel;
        }

        /// <summary>
        /// Copies this assignment into ci, so holders of ci see the change.
        /// </summary>
        public void CopyTo(ChannelInfo ci)
        {
            ci.ChArea = this.ChArea;
            ci.Channel = this.Channel;
            ci.ChannelNum = this.ChannelNum;
        }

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
