using System;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Constants shared by the EQ, crossover and response computations.
    /// </summary>
    public static class CONSTVALUE
    {
        /// <summary>Sampling frequency of the DSP in Hz (the delay steps count the same 48000 per second).</summary>
        public const double FS = 48000.0;

        /// <summary>Lowest and highest frequency that a point and a graph take, in Hz.</summary>
        public const double g_dFreqMin = 20.0;
        public const double g_dFreqMax = 20000.0;

        /// <summary>
        /// Frequency grid of the octave resolution (FR_OCT), in tenths of a hertz, ascending:
        /// 1/48 octave steps from 20 Hz to 20 kHz (480 equal steps on a log scale).
        /// </summary>
        public static readonly int[] tbFineFreq = CreateFineFreq();

        private static int[] CreateFineFreq()
        {
            const int nSteps = 480;
            int[] tb = new int[nSteps + 1];
            for (int i = 0; i <= nSteps; i++)
            {
                tb[i] = (int)Math.Round(g_dFreqMin * 10.0 * Math.Pow(g_dFreqMax / g_dFreqMin, (double)i / nSteps));
            }
            return tb;
        }
    }
}
