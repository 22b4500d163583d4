/*
 * Trim coefficients: Calc and Apply repeat AttnCoef's logic, so a trim level gives the same a0 and
 * the same operation tag 1 as an attenuator level. Both methods are overridden rather than
 * inherited, so a change to either class does not reach the other.
 */
using System;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// トリムの係数変換を行うクラス
    /// </summary>
    public class TrimCoef : AttnCoef
    {
        public TrimCoef()
        {
        }

        public override void Calc(double dGain, double dPolarity)
        {
            if (dGain > g_nMaxChdivGain)
            {
                dGain = g_nMaxChdivGain;
            }

            if (dPolarity != 0.0)
            {
                dPolarity = 1.0;
            }

            double dSign = Math.Pow(-1.0, dPolarity);

            if (dGain < g_nMinChdivGain)
            {
                // Same floor as AttnCoef: below -15 dB, a0 = ±10^-3.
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
