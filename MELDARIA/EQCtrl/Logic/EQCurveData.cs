using System;
using System.Windows.Media.Animation;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Frequency and Gain value pair
    /// </summary>
    public struct FREQGAIN
    {
        public Double dFreq;
        public Double dGain;
    }

    /// <summary>
    /// Pairs a frequency with an integer position.
    /// </summary>
    public struct FREQPOS
    {
        public Double dFreq;
        public int nPos;
    }
}
