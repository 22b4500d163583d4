/*
 * Turns gain values into positions using a fixed table that the static constructor fills once,
 * before ToPos is first used. ToPos accepts only exact keys and does not interpolate.
 */
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    public class VCAPositionTable
    {
        /// <summary>
        /// Holds 61 entries. The keys run from -800 to 0 and map to positions that never decrease,
        /// from 0 up to 100, with uneven steps between them.
        /// </summary>
        static Dictionary<int, int> m_dicGainToPosition;

        public static int ToPos( int nGain )
        {
            // Only gains listed in the table are found. For example, ToPos(-250) returns 50, while
            // ToPos(-251) returns 0, the same result as the lowest listed gain of -800.
            if ( !m_dicGainToPosition.ContainsKey( nGain ) ) {
                return 0;
            }
            return m_dicGainToPosition[nGain];
        }

        static VCAPositionTable()
        {
            CreateTable();
        }

        static void CreateTable()
        {
            // A new dictionary is made on every call, so calling CreateTable again rebuilds the
            // table rather than adding to it.
            m_dicGainToPosition = new Dictionary<int, int>();

            m_dicGainToPosition[-800] = 0;
            m_dicGainToPosition[-763] = 10;
            m_dicGainToPosition[-725] = 12;
            m_dicGainToPosition[-688] = 13;
            m_dicGainToPosition[-650] = 14;
            m_dicGainToPosition[-615] = 15;
            m_dicGainToPosition[-580] = 16;
            m_dicGainToPosition[-545] = 18;
            m_dicGainToPosition[-510] = 20;
            m_dicGainToPosition[-475] = 22;
            m_dicGainToPosition[-450] = 23;
            m_dicGainToPosition[-438] = 24;
            m_dicGainToPosition[-427] = 25;
            m_dicGainToPosition[-415] = 26;
            m_dicGainToPosition[-403] = 28;
            m_dicGainToPosition[-392] = 30;
            m_dicGainToPosition[-380] = 32;
            m_dicGainToPosition[-371] = 33;
            m_dicGainToPosition[-363] = 34;
            m_dicGainToPosition[-354] = 35;
            m_dicGainToPosition[-346] = 36;
            m_dicGainToPosition[-337] = 38;
            m_dicGainToPosition[-329] = 40;
            m_dicGainToPosition[-320] = 42;
            m_dicGainToPosition[-308] = 43;
            m_dicGainToPosition[-297] = 44;
            m_dicGainToPosition[-285] = 45;
            m_dicGainToPosition[-273] = 46;
            m_dicGainToPosition[-262] = 48;
            m_dicGainToPosition[-250] = 50;
            m_dicGainToPosition[-242] = 52;
            m_dicGainToPosition[-233] = 53;
            m_dicGainToPosition[-225] = 54;
            m_dicGainToPosition[-217] = 55;
            m_dicGainToPosition[-208] = 56;
            m_dicGainToPosition[-200] = 58;
            m_dicGainToPosition[-193] = 60;
            m_dicGainToPosition[-186] = 62;
            m_dicGainToPosition[-179] = 64;
            m_dicGainToPosition[-171] = 65;
            m_dicGainToPosition[-164] = 66;
            m_dicGainToPosition[-157] = 68;
            m_dicGainToPosition[-150] = 70;
            m_dicGainToPosition[-142] = 72;
            m_dicGainToPosition[-133] = 74;
            m_dicGainToPosition[-125] = 75;
            m_dicGainToPosition[-117] = 76;
            m_dicGainToPosition[-108] = 78;
            m_dicGainToPosition[-100] = 80;
            m_dicGainToPosition[-92] = 82;
            m_dicGainToPosition[-83] = 84;
            m_dicGainToPosition[-75] = 85;
            m_dicGainToPosition[-67] = 86;
            m_dicGainToPosition[-58] = 88;
            m_dicGainToPosition[-50] = 90;
            m_dicGainToPosition[-42] = 92;
            m_dicGainToPosition[-33] = 94;
            m_dicGainToPosition[-25] = 95;
            m_dicGainToPosition[-17] = 96;
            m_dicGainToPosition[-8] = 98;
            m_dicGainToPosition[0] = 100;
        }
    }
}
