/*
 * Caches one immutable LevelAreaInfo for each level area and channel that the static constructor
 * enumerates, keyed by the area value shifted left 16 bits OR the channel number. GetLevelAreaInfo
 * returns the cached instance, or a shared (None, 0) instance for any unknown pair, and the
 * enumeration methods filter the cached values. Because the constructor is private, these cached
 * objects and the shared one are the only instances.
 */
using System;

using System.Collections;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    public class LevelAreaInfo
    {
        /// <summary>
        /// Kept out of the dictionary, so the enumeration methods never yield it.
        /// </summary>
        private static readonly LevelAreaInfo laiNoAssign = new LevelAreaInfo(LEVELAREA.None, 0);
        private static readonly Dictionary<int, LevelAreaInfo> dicLevelAreaInfo = new Dictionary<int, LevelAreaInfo>();

        static LevelAreaInfo()
        {
            Action<LEVELAREA> setupAction = nLevelArea =>
                {
                    // Each level area takes the channel range of its related channel area.
                    CHAREA nChArea = DataConst.GetRelationChArea(nLevelArea);

                    foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                    {
                        // The area value fills the high bits and the channel the low 16; an area
                        // value of 2 with channel 5 gives 0x20005. Channels must stay below 65536
                        // or they would spill into the area bits.
                        int nKey = (Convert.ToInt32(nLevelArea) << 16) | nChannel;

                        dicLevelAreaInfo[nKey] = new LevelAreaInfo(nLevelArea, nChannel);
                    }
                };

            setupAction(LEVELAREA.AudioInput);
            setupAction(LEVELAREA.COBRAInput);
            setupAction(LEVELAREA.AudioBusPreFader);
            setupAction(LEVELAREA.AudioBusPostFader);
            setupAction(LEVELAREA.ExtInBusPreFader);
            setupAction(LEVELAREA.ExtInBusPostFader);
            setupAction(LEVELAREA.CobraNetBusPreFader);
            setupAction(LEVELAREA.CobraNetBusPostFader);
            setupAction(LEVELAREA.AudioOutput);
            setupAction(LEVELAREA.COBRAOutput);
            setupAction(LEVELAREA.TotalGain);
            setupAction(LEVELAREA.ConsoleMonitorBus);
        }

        private LevelAreaInfo(LEVELAREA nLevelArea, int nChannel)
        {
            LevelArea = nLevelArea;
            Channel = nChannel;
        }

        public LEVELAREA LevelArea { get; private set; }

        public int Channel { get; private set; }

        public static LevelAreaInfo GetLevelAreaInfo(LEVELAREA nLevelArea, int nChannel)
        {
            // Built exactly as in the static constructor, so a lookup hits the entries created
            // there.
            int nKey = (Convert.ToInt32(nLevelArea) << 16) | nChannel;

            if (!dicLevelAreaInfo.ContainsKey(nKey))
            {
                // Unknown pairs, including channels above the area's maximum, get the shared
                // no-assignment instance rather than null.
                return laiNoAssign;
            }

            return dicLevelAreaInfo[nKey];
        }

        public static IEnumerable<LevelAreaInfo> LevelAreaInfoEnumeration()
        {
            // Yields in the dictionary's own enumeration order, which the code does not sort.
            foreach (LevelAreaInfo lai in dicLevelAreaInfo.Values)
            {
                yield return lai;
            }
        }

        public static IEnumerable<LevelAreaInfo> LevelAreaInfoEnumeration(LEVELAREA nLevelArea)
        {
            foreach (LevelAreaInfo lai in dicLevelAreaInfo.Values)
            {
                if (lai.LevelArea == nLevelArea)
                {
                    yield return lai;
                }
            }
        }

        public static IEnumerable<LevelAreaInfo> LevelAreaInfoEnumeration(Predicate<LevelAreaInfo> match)
        {
            foreach (LevelAreaInfo lai in dicLevelAreaInfo.Values)
            {
                // match is called on every cached entry; a null predicate throws once enumeration
                // starts.
                if (match(lai))
                {
                    yield return lai;
                }
            }
        }
    }
}
