namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Fader law between a fader position (0..4095) and a fader gain in tenths of a dB
    /// (-700..100, where -700 shows as "-∞"). Between the points below the law is linear.
    /// </summary>
    public class FaderPositionTable
    {
        private static readonly int[] aryPos = { 0, 1024, 2048, 3072, 4095 };

        private static readonly int[] aryGain = { -700, -400, -200, 0, 100 };

        public static int ToPos(int nGain)
        {
            if (nGain <= aryGain[0]) { return aryPos[0]; }
            for (int i = 1; i < aryGain.Length; i++)
            {
                if (nGain <= aryGain[i])
                {
                    return aryPos[i - 1] + (int)System.Math.Round((double)(nGain - aryGain[i - 1]) * (aryPos[i] - aryPos[i - 1]) / (aryGain[i] - aryGain[i - 1]));
                }
            }
            return aryPos[aryPos.Length - 1];
        }

        public static int ToGain(int nPos)
        {
            if (nPos <= aryPos[0]) { return aryGain[0]; }
            for (int i = 1; i < aryPos.Length; i++)
            {
                if (nPos <= aryPos[i])
                {
                    return aryGain[i - 1] + (int)System.Math.Round((double)(nPos - aryPos[i - 1]) * (aryGain[i] - aryGain[i - 1]) / (aryPos[i] - aryPos[i - 1]));
                }
            }
            return aryGain[aryGain.Length - 1];
        }

        /// <summary>
        /// The gain that the fader really takes for nGain: the gain of its position.
        /// </summary>
        public static int ToRealGain(int nGain)
        {
            return ToGain(ToPos(nGain));
        }
    }
}
