using System;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Channel's area information.
    /// </summary>
    public class ChannelAreaInfo
    {
        private static readonly ChannelAreaInfo caiNoAssign;
        private static readonly Dictionary<int, ChannelAreaInfo> dicChAreaInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        private ChannelAreaInfo(CHAREA nChArea, int nChannel)
        {
            ChArea = nChArea;
            Channel = nChannel;
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        static ChannelAreaInfo()
        {
            caiNoAssign = new ChannelAreaInfo(CHAREA.None, 0);
            dicChAreaInfo = new Dictionary<int, ChannelAreaInfo>();

            Action<CHAREA> fnMethod = (nChArea) =>
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    // The key packs the area into the upper 16 bits and the channel into the lower
                    // bits; for example, area 1 and channel 5 give 0x10005. A channel of 65536 or
                    // more would collide with another area.
                    int nKey = (Convert.ToInt32(nChArea) << 16) | (nChannel);
                    dicChAreaInfo[nKey] = new ChannelAreaInfo(nChArea, nChannel);
                }
            };

            fnMethod(CHAREA.Input);
            fnMethod(CHAREA.Output);
            fnMethod(CHAREA.COBRAInput);
            fnMethod(CHAREA.COBRAOutput);
            fnMethod(CHAREA.AudioBus);
            fnMethod(CHAREA.ExtInBus);
            fnMethod(CHAREA.CobraBus);
        }

        /// <summary>
        /// Gets the channel area type.
        /// </summary>
        public CHAREA ChArea { get; private set; }

        /// <summary>
        /// Gets the channel number.
        /// </summary>
        public int Channel { get; private set; }

        /// <summary>
        /// Gets the instance of ChannelAreaInfo correspondent to the parameter.
        /// </summary>
        /// <param name="nChArea">The type of channel area attribute</param>
        /// <param name="nChannel">The channel</param>
        /// <returns>the instance</returns>
        public static ChannelAreaInfo GetChannelAreaInfo(CHAREA nChArea, int nChannel)
        {
            int nKey = (Convert.ToInt32(nChArea) << 16) | (nChannel);
            // Unknown pairs return a shared CHAREA.None placeholder with channel 0 instead of
            // null.
            if (!dicChAreaInfo.ContainsKey(nKey))
                return caiNoAssign;

            return dicChAreaInfo[nKey];
        }

        /// <summary>
        /// Enumerate all channel area.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ChannelAreaInfo> ChannelAreaInfoEnumeration()
        {
            // The order follows the dictionary's internal order, which is not guaranteed to be the
            // order of the keys.
            foreach (ChannelAreaInfo cai in dicChAreaInfo.Values)
            {
                yield return cai;
            }
        }

        /// <summary>
        /// Enumerate all channel area that 'ChArea' has.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ChannelAreaInfo> ChannelAreaInfoEnumeration(CHAREA nChArea)
        {
            foreach (ChannelAreaInfo cai in dicChAreaInfo.Values)
            {
                if (cai.ChArea == nChArea)
                    yield return cai;
            }
        }

        /// <summary>
        /// Return enable instance that 'match' return true.
        /// </summary>
        /// <param name="match">The delegate which is match of instance</param>
        /// <returns></returns>
        public static IEnumerable<ChannelAreaInfo> ChannelAreaInfoEnumeration(Predicate<ChannelAreaInfo> match)
        {
            foreach (ChannelAreaInfo cai in dicChAreaInfo.Values)
            {
                if (match(cai))
                    yield return cai;
            }
        }
    }
}
