/*
 * Stores a delay amount as a coefficient set whose only nonzero term is a1, and passes it to the
 * caller's operation tagged with 2.
 */
using System;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// ディレイの係数変換を行うクラス
    /// </summary>
    public class DelayCoef : EQCoef
    {
        public DelayCoef()
        {
            m_coef.a0 = 0.0;
        }

        /// <summary>
        /// ディレイ値を係数に設定する（範囲外は0）
        /// </summary>
        /// <param name="dDelay"></param>
        public void Calc(int dDelay)
        {
            // Delays above 65535 are reset to 0 rather than clamped, so 70000 yields a1 = 0.
            // Values up to 65535 pass through unchanged.
            if (dDelay > 65535)
            {
                dDelay = 0;
            }

            m_coef.a0 = 0.0;
            m_coef.a1 = dDelay;
            m_coef.a2 = 0.0;
            m_coef.b1 = 0.0;
            m_coef.b2 = 0.0;
        }

        public override void Apply(Action<COEF, int> dlgOperation)
        {
            dlgOperation.Invoke(m_coef, 2);
        }
    }
}
