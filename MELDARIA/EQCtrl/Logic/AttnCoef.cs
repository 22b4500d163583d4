/*
 * Turns a gain in dB and a polarity flag into a single-tap coefficient set. Only a0 carries the
 * level and sign, and the other four terms are zeroed. Apply hands the set to the caller's
 * operation tagged with 1, where the EQ base class uses 0.
 */
using System;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// アッテネータの係数変換を行うクラス
    /// </summary>
    public class AttnCoef : EQCoef
    {
        public static readonly double g_nMaxChdivGain = 15.0;
        public static readonly double g_nMinChdivGain = -15.0;

        public AttnCoef()
        {
        }

        /// <summary>
        /// ゲインと極性から係数を計算する
        /// </summary>
        /// <param name="dGain"></param>
        /// <param name="dPolarity">0以外は反転</param>
        public virtual void Calc(double dGain, double dPolarity)
        {
            if (dGain > g_nMaxChdivGain)
            {
                dGain = g_nMaxChdivGain;
            }

            if (dPolarity != 0.0)
            {
                dPolarity = 1.0;
            }

            // Polarity is forced to exactly 0 or 1 first, so Math.Pow(-1, p) gives +1 or -1; a
            // fractional exponent on a negative base would give NaN.
            double dSign = Math.Pow(-1.0, dPolarity);

            if (dGain < g_nMinChdivGain)
            {
                // Below -15 dB the exponent is -15 * 4 / 20 = -3, so gain -20 gives a0 = ±0.001
                // (-60 dB) rather than the -15 dB level.
                m_coef.a0 = dSign * Math.Pow(10.0, g_nMinChdivGain * 4.0 / 20.0);
            }
            else
            {
                m_coef.a0 = dSign * Math.Pow(10.0, dGain / 20.0);
            }

            m_coef.a1 = 0.0;
            m_coef.a2 = 0.0;
            m_coef.b1 = 0.0;
            m_coef.b2 = 0.0;
        }

        public override void Apply(Action<COEF, int> dlgOperation)
        {
            dlgOperation.Invoke(m_coef, 1);
        }
    }
}
