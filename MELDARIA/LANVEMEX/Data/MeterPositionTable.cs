/*
 * Converts between meter gain steps 0 to 80 and the position values of an 81-entry lookup table
 * that the static constructor builds once. ToPos indexes the table directly, while ToGain searches
 * it and clamps out-of-range positions to the ends.
 */
using System;
using System.Windows;

namespace MELDARIA.LANVEMEX.Data
{
    public class MeterPositionTable
    {
        private static readonly int TABLE_SIZE = 81;
        
        // モジュールから送られてきた数値をコンソールの数値に対応づけるためのテーブル
        // モジュールが持っている連続的な数値をコンソールに合わせて不連続的な数値に置き換える
        private static short[] m_gain_to_position;        
        /// <summary>
        /// Positions at or below 0 give step 0 and positions at or above 96 give step 80, so the
        /// Int16 conversion only ever sees 1 to 95. Duplicate entries resolve to the first index:
        /// ToGain(7) returns 8, because index 8 holds the first 7. A position within range that
        /// matches no entry, such as 27, returns 0.
        /// </summary>
        public static short ToGain(int nPos)
        {
            if (nPos <= m_gain_to_position[0])
                return 0;
            else if (nPos >= m_gain_to_position[TABLE_SIZE - 1])
                return Convert.ToInt16(TABLE_SIZE - 1);

            short p = Convert.ToInt16(nPos);
            for (int i = 0; i < TABLE_SIZE; i++)
            {
                if (m_gain_to_position[i] == p)
                {
                    return Convert.ToInt16(i);
                }
            }

            return 0;
        }

        /// <summary>
        /// nGain must be 0 to 80 or the array index throws; for example, ToPos(8) returns 7.
        /// </summary>
        public static short ToPos(int nGain)
        {
            return m_gain_to_position[nGain];
        }

        static MeterPositionTable()
        {
            CreateTable();
        }

        private static void CreateTable()
        {
            m_gain_to_position = new short[] {
                0,1,1,2,3,4,5,6,7,7,                
                8,9,10,10,11,12,13,14,15,15,16,17,18,18,19,20,21,22,22,
                23,24,25,26,28,30,31,32,33,35,
                38,38,39,40,41,43,44,45,47,48,49,51,52,53,55,56,57,59,60,61,63,64,65,67,68,69,71,72
                ,73,75,76,77,79,80,81,83,84,85,87,88,
                92,
                96,
            };
        }
    }
}
