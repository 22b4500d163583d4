using System;

namespace MELDARIA.EQCtrl.Logic
{
    public struct EQParam
    {
        /// <summary>
        /// Selects which of the remaining fields the filter actually uses.
        /// </summary>
        public FILTERKIND fkFilter;	//滤波器类型   
        public Int32 nFilterMode; // 滤波器斜率
        public double dFreq;	// Cutoff频率
        public double dGain;	// Gain增益
        public double dQValue;	// Q值
        public double dAlpha;   // Alpha值
    }

    public enum FILTERKIND
    {
        /// <summary>
        /// The numeric values are explicit and may be stored or compared as integers, so existing
        /// members keep their numbers.
        /// </summary>
        Thru = 0,		// No filter
        PEQ = 1,		// PEQ
        HPF6 = 2,	// Hi pass, 6dB per oct
        LPF6 = 3,	// Lo pass, 6dB per oct
        HPF12 = 4,	// Hi pass, 12dB per oct
        LPF12 = 5,	// Lo pass, 12dB per oct
        LoAttBst = 6,	// Low frequency attenuater and booster
        HiAttBst = 7,	// High frequency attenuater and booster
        APF = 8,		// All pass
        Notch = 9,		// Notch
        HornEQ = 10,		// HornEQ
        Gain = 11,		// Gain
        Delay = 12,     // Delay
    }
}
