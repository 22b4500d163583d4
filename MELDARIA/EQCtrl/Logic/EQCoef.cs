/*
 * Converts one EQ point's parameters into a five-value coefficient set (a0, a1, a2, b1, b2) held
 * in m_coef. The constructor maps each FILTERKIND to a private calculation method. Calc uses that
 * table when the filter mode is nonzero and otherwise resets the coefficients. Each calculation
 * first clamps frequency, gain or Q on eqParam to its own limits, then derives the coefficients
 * from the tangent or sine of pi * f / FS, or 2 * pi * f / FS for the horn EQ. Apply hands the
 * current set to a caller-supplied operation, and subclasses override it to pass a different tag.
 */
using System;
using System.Collections.Generic;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// EQ機器の係数変換を行うクラス
    /// </summary>
    public class EQCoef
    {
        /// <summary>
        /// 計算した係数を格納する
        /// </summary>
        protected COEF m_coef;

        /// <summary>
        /// 計算方法の定義テーブル
        /// </summary>
        private Dictionary<FILTERKIND, Action<EQParam>> m_tblCalc;


        public EQCoef()
        {
            m_coef = new COEF();

            // The table is built per instance. Dictionary.Add throws on a repeated key, so each
            // FILTERKIND can map to only one method.
            m_tblCalc = new Dictionary<FILTERKIND, Action<EQParam>>();

            m_tblCalc.Add(FILTERKIND.Thru, ThruCoef_Calc);
            m_tblCalc.Add(FILTERKIND.PEQ, PEQCoef_Calc);
            m_tblCalc.Add(FILTERKIND.LPF6, LPF6Coef_Calc);
            m_tblCalc.Add(FILTERKIND.LPF12, LPF12Coef_Calc);
            m_tblCalc.Add(FILTERKIND.HPF6, HPF6Coef_Calc);
            m_tblCalc.Add(FILTERKIND.HPF12, HPF12Coef_Calc);
            m_tblCalc.Add(FILTERKIND.APF, APFCoef_Calc);
            m_tblCalc.Add(FILTERKIND.LoAttBst, LoAttBstCoef_Calc);
            m_tblCalc.Add(FILTERKIND.HiAttBst, HiAttBstCoef_Calc);
            m_tblCalc.Add(FILTERKIND.Notch, NotchCoef_Calc);
            m_tblCalc.Add(FILTERKIND.HornEQ, HornEQCoef_Calc);
        }


        #region ---- Virtual Methods ----

        public virtual void Calc(EQParam eqParam)
        {
            // With filter mode 0 the coefficients are reset whatever the filter kind. The
            // dictionary indexer throws KeyNotFoundException for a kind not in the table; the null
            // check only guards a null stored delegate.
            if (eqParam.nFilterMode != 0)
            {
                Action<EQParam> dlgCalc = m_tblCalc[eqParam.fkFilter];
                if (dlgCalc != null)
                {
                    dlgCalc.Invoke(eqParam);
                }
            }
            else
            {
                m_coef.Reset();
            }
        }

        public bool IsThrough()
        {
            // Uses exact equality, so it is true only for a0 exactly 1 and all other terms exactly
            // 0; an AttnCoef at 0 dB with normal polarity qualifies, since 10^0 = 1.
            if (m_coef.a0 == 1.0 &&
                m_coef.a1 == 0.0 &&
                m_coef.a2 == 0.0 &&
                m_coef.b1 == 0.0 &&
                m_coef.b2 == 0.0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 係数を反映する時にはこのメソッドを使用すること。
        /// こうすることで、アンプの種類によって係数の反映方法が異なったとしても、同じものでOK。
        /// </summary>
        public virtual void Apply(Action<COEF, int> dlgOperation)
        {
            // EQはアンプ側ではONLINE=0相当
            dlgOperation.Invoke(m_coef, 0);
        }
	    

        #endregion


        #region ---- Calculation Methods ----

        private void ThruCoef_Calc(EQParam eqParam)
        {
            m_coef.Reset();
        }

        private void PEQCoef_Calc(EQParam eqParam)
        {
            // Limits are the global frequency range, ±15 dB and Q from 0.01 to 70.
            double FGMIN = CONSTVALUE.g_dFreqMin;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            const int GAINMIN = -15;
            const int GAINMAX = 15;

            const double QMIN = 0.01;
            const double QMAX = 70.0;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            if (eqParam.dGain < GAINMIN)
            {
                eqParam.dGain = GAINMIN;
            }
            else if (eqParam.dGain > GAINMAX)
            {
                eqParam.dGain = GAINMAX;
            }

            if (eqParam.dQValue < QMIN)
            {
                eqParam.dQValue = QMIN;
            }
            else if (eqParam.dQValue > QMAX)
            {
                eqParam.dQValue = QMAX;
            }

            double w, g, amp, chi, cho;

            // chi = tan(pi * f / FS) is the prewarped frequency, and cho is its square. Boost and
            // cut use the same magnitude g = 10^(|gain|/20); for -6 dB, g ≈ 1.995.
            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            g = Math.Pow(10.0, Math.Abs(eqParam.dGain) / 20.0);

            chi = Math.Tan(w);
            cho = chi * chi;
            // w is reused here to hold g * chi / Q. The cut branch swaps the w term and the chi /
            // Q term between numerator and denominator, so a cut is the mirror of the same-size
            // boost.
            w = g * chi / eqParam.dQValue;

            if (eqParam.dGain < 0.0)
            {
                amp = 1.0 + w + cho;
                m_coef.a0 = (1.0 + chi / eqParam.dQValue + cho) / amp;
                m_coef.a1 = 2.0 * (cho - 1.0) / amp;
                m_coef.a2 = (1.0 - chi / eqParam.dQValue + cho) / amp;
                // b1 and b2 carry the opposite sign of the matching denominator terms, e.g. b1 =
                // 2(1 - cho)/amp while a1 = 2(cho - 1)/amp.
                m_coef.b1 = 2.0 * (1.0 - cho) / amp;
                m_coef.b2 = -(1.0 - w + cho) / amp;
            }
            else
            {
                amp = 1.0 + chi / eqParam.dQValue + cho;
                m_coef.a0 = (1.0 + w + cho) / amp;
                m_coef.a1 = 2.0 * (cho - 1.0) / amp;
                m_coef.a2 = (1.0 - w + cho) / amp;
                m_coef.b1 = 2 * (1.0 - cho) / amp;
                m_coef.b2 = -(1.0 - chi / eqParam.dQValue + cho) / amp;
            }
        }

        private void LPF6Coef_Calc(EQParam eqParam)
        {
            double FGMIN = CONSTVALUE.g_dFreqMin;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            double w, c;

            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            // First-order low-pass in which dAlpha multiplies the prewarped frequency. At f = FS/4
            // with dAlpha 1: c = tan(pi/4) = 1, so a0 = a1 = 0.5 and b1 = 0.
            c = Math.Tan(w) * eqParam.dAlpha;

            m_coef.a0 = m_coef.a1 = c / (1.0 + c);
            m_coef.a2 = 0.0;
            m_coef.b1 = (1.0 - c) / (1.0 + c);
            m_coef.b2 = 0.0;
        }


        private void LPF12Coef_Calc(EQParam eqParam)
        {
            double FGMIN = CONSTVALUE.g_dFreqMin;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            const double QMIN = 0.50;
            const double QMAX = 2.562915;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            if (eqParam.dQValue < QMIN)
            {
                eqParam.dQValue = QMIN;
            }
            else if (eqParam.dQValue > QMAX)
            {
                eqParam.dQValue = QMAX;
            }

            double w, c, d, amp;

            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            c = Math.Tan(w) * eqParam.dAlpha;
            // d = c / Q is taken before c is squared. At f = FS/4, dAlpha 1, Q 0.5: c = 1, d = 2
            // and amp = 4, giving a0 = a2 = 0.25, a1 = 0.5 and b1 = b2 = 0.
            d = c / eqParam.dQValue;
            c *= c;

            amp = 1.0 + d + c;
            m_coef.a0 = m_coef.a2 = c / amp;
            m_coef.a1 = 2.0 * m_coef.a0;
            m_coef.b1 = 2 * (1.0 - c) / amp;
            m_coef.b2 = -(1.0 - d + c) / amp;
        }


        private void HPF6Coef_Calc(EQParam eqParam)
        {
            double FGMIN = CONSTVALUE.g_dFreqMin;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            double w, c;

            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            // Here dAlpha divides the prewarped frequency instead of multiplying it. At f = FS/4
            // with dAlpha 1: c = 1, a0 = 0.5, a1 = -0.5, b1 = 0.
            c = Math.Tan(w) / eqParam.dAlpha;

            m_coef.a0 = 1.0 / (1.0 + c);
            m_coef.a1 = -m_coef.a0;
            m_coef.a2 = 0.0;
            m_coef.b1 = (1.0 - c) / (1.0 + c);
            m_coef.b2 = 0.0;
        }


        private void HPF12Coef_Calc(EQParam eqParam)
        {
            double FGMIN = CONSTVALUE.g_dFreqMin;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            const double QMIN = 0.50;
            const double QMAX = 2.562915;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            if (eqParam.dQValue < QMIN)
            {
                eqParam.dQValue = QMIN;
            }
            else if (eqParam.dQValue > QMAX)
            {
                eqParam.dQValue = QMAX;
            }


            double w, c, d, amp;

            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            c = Math.Tan(w) / eqParam.dAlpha;
            // Same steps as LPF12, but with a numerator of 1, -2 and 1 over amp; at f = FS/4,
            // dAlpha 1, Q 0.5 this gives a0 = a2 = 0.25 and a1 = -0.5.
            d = c/eqParam.dQValue;
            c *= c;

            amp = 1.0 + d + c;
            m_coef.a0 = m_coef.a2 = 1.0 / amp;
            m_coef.a1 = -2.0 * m_coef.a0;
            m_coef.b1 = 2.0 * (1.0 - c) / amp;
            m_coef.b2 = -(1.0 - d + c) / amp;
        }


        private void APFCoef_Calc(EQParam eqParam)
        {
            double FGMIN = CONSTVALUE.g_dFreqMin;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            // Q is limited to about 0.267 to 69.25.
            const double QMIN = 0.266666667;
            const double QMAX = 69.24876028;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            if (eqParam.dQValue < QMIN)
            {
                eqParam.dQValue = QMIN;
            }
            else if (eqParam.dQValue > QMAX)
            {
                eqParam.dQValue = QMAX;
            }


            double w, a, b, amp;

            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            a = 1.0 / (2.0 * eqParam.dQValue);
            b = 2.0 * Math.Sin(w);
            // w now holds sin(pi * f / FS) / Q. Since b * b - 2 = 4sin² - 2 = -2cos(2 * pi * f /
            // FS), a1 is -2cos(2 * pi * f / FS) / amp.
            w = a * b;

            amp = 1.0 + w;
            m_coef.a0 = (1.0 - w) / amp;
            m_coef.a1 = (b * b - 2.0) / amp;
            // a2 is exactly 1 because its numerator and denominator would both be amp. b1 and b2
            // mirror a1 and a0, so the numerator is the denominator in reverse order.
            m_coef.a2 = 1.0;
            m_coef.b1 = -m_coef.a1;
            m_coef.b2 = -(1.0 - w) / amp;
        }


        private void HiAttBstCoef_Calc(EQParam eqParam)
        {
            // The frequency floor is fixed at 6000 instead of the global minimum; gain is limited
            // to ±15 dB.
            const double FGMIN = 6000.0;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            const int GAINMIN = -15;
            const int GAINMAX = 15;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            if (eqParam.dGain < GAINMIN)
            {
                eqParam.dGain = GAINMIN;
            }
            else if (eqParam.dGain > GAINMAX)
            {
                eqParam.dGain = GAINMAX;
            }

            double w; // Omega
            double A; // Gain
            double wt; // Tan
            double ga, g; // Gain1, Gain2

            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            A = Math.Pow(10.0, Math.Abs(eqParam.dGain) / 20.0);
            wt = Math.Tan(w);

            g = wt * wt;
            // ga = sqrt(A). A gain of 0 takes the boost branch with A = ga = 1, giving a0 = 1, a1
            // = -b1 and a2 = -b2, so the numerator equals the denominator and the response is
            // flat.
            ga = Math.Sqrt(A);

            if (eqParam.dGain >= 0)
            {
                w = (1 + wt) * (1 + wt);
                m_coef.a0 = (ga + wt) * (ga + wt) / w;
                m_coef.a1 = 2 * (g - A) / w;
                m_coef.a2 = (ga - wt) * (ga - wt) / w;
                m_coef.b1 = 2 * (1 - g) / w;
                m_coef.b2 = -((1 - wt) * (1 - wt)) / w;
            }
            else
            {
                w = (ga + wt) * (ga + wt);
                m_coef.a0 = (1 + wt) * (1 + wt) / w;
                m_coef.a1 = 2 * (g - 1) / w;
                m_coef.a2 = (1 - wt) * (1 - wt) / w;
                m_coef.b1 = 2 * (A - g) / w;
                m_coef.b2 = -((ga - wt) * (ga - wt)) / w;
            }
        }


        private void LoAttBstCoef_Calc(EQParam eqParam)
        {
            double FGMIN = CONSTVALUE.g_dFreqMin;
            // The frequency ceiling is fixed at 500 instead of the global maximum.
            const double FGMAX = 500.0;

            const int GAINMIN = -15;
            const int GAINMAX = 15;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            if (eqParam.dGain < GAINMIN)
            {
                eqParam.dGain = GAINMIN;
            }
            else if (eqParam.dGain > GAINMAX)
            {
                eqParam.dGain = GAINMAX;
            }

            double w; // Omega
            double A; // Gain
            double wt; // Tan
            double ga, g, wa; // Gain1, Gain2

            w = Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            A = Math.Pow(10.0, Math.Abs(eqParam.dGain) / 20.0);
            wt = Math.Tan(w);

            g = wt * wt;
            ga = Math.Sqrt(A);
            // wa = sqrt(A) * tan, the prewarped frequency scaled by the square root of the linear
            // gain. The cut branch moves the wa terms from numerator to denominator. At 0 dB, wa =
            // wt and the response is flat, as in the high shelf.
            wa = ga * wt;

            if (eqParam.dGain >= 0)
            {
                w = (1 + wt) * (1 + wt);
                m_coef.a0 = (1 + wa) * (1 + wa) / w;
                m_coef.a1 = 2 * (A * g - 1) / w;
                m_coef.a2 = (1 - wa) * (1 - wa) / w;

                m_coef.b1 = 2 * (1 - g) / w;
                m_coef.b2 = -((1 - wt) * (1 - wt)) / w;
            }
            else
            {
                w = (1 + wa) * (1 + wa);
                m_coef.a0 = (1 + wt) * (1 + wt) / w;
                m_coef.a1 = 2 * (g - 1) / w;
                m_coef.a2 = (1 - wt) * (1 - wt) / w;

                m_coef.b1 = 2 * (1 - A * g) / w;
                m_coef.b2 = -((1 - wa) * (1 - wa)) / w;
            }
        }


        private void NotchCoef_Calc(EQParam eqParam)
        {
            double FGMIN = CONSTVALUE.g_dFreqMin;
            double FGMAX = CONSTVALUE.g_dFreqMax;

            // Q is limited to about 8.65 to 69.25.
            const double QMIN = 8.651358596;
            const double QMAX = 69.24876028;

            if (eqParam.dFreq < FGMIN)
            {
                eqParam.dFreq = FGMIN;
            }
            else if (eqParam.dFreq > FGMAX)
            {
                eqParam.dFreq = FGMAX;
            }

            if (eqParam.dQValue < QMIN)
            {
                eqParam.dQValue = QMIN;
            }
            else if (eqParam.dQValue > QMAX)
            {
                eqParam.dQValue = QMAX;
            }


            double w;
            double a;
            double b;
            double amp;

            w = 3.14159265 * eqParam.dFreq / CONSTVALUE.FS;
            a = 1.0 / (2.0 * eqParam.dQValue);
            b = 2.0 * Math.Sin(w);
            w = a * b;

            amp = 1.0 + w;
            // Differs from the all-pass only in a0 = a2 = 1/amp; a1, b1 and b2 follow the same
            // formulas.
            m_coef.a0 = m_coef.a2 = 1.0 / amp;
            m_coef.a1 = (b * b - 2.0) / amp;
            m_coef.b1 = -m_coef.a1;
            m_coef.b2 = -(1.0 - w) / amp;
        }


        /// <summary>
        /// 係数計算
        /// </summary>
        /// <param name="eqParam"></param>
        private void HornEQCoef_Calc(EQParam eqParam)
        {
            // Gain is limited to 0 through 18 dB, and 0 dB or less resets the coefficients without
            // using the table.
            const double GAINMIN = 0.0;
            const double GAINMAX = 18.0;

            if (eqParam.dGain < GAINMIN)
            {
                eqParam.dGain = GAINMIN;
            }
            else if (eqParam.dGain > GAINMAX)
            {
                eqParam.dGain = GAINMAX;
            }

            if (eqParam.dGain <= 0.0)
            {
                m_coef.Reset();
                return;
            }

            #region GAININDEX 0 - 35

            // The frequency is not taken from the caller but looked up from gain in half-dB steps
            // and written back into eqParam. For example gain 0.5 gives index 0, gain 18 gives
            // index 35, the last entry. Convert.ToInt32 rounds to even, so gains between steps map
            // to the nearest half-dB, and gains that round below the first step use index 0.
            eqParam.dFreq = g_tbHEQFreq[Math.Max(Convert.ToInt32(eqParam.dGain * 2) - 1, 0)];

            #endregion

            double w, tan;
            double amp;
            double dTmp;

            // Unlike the other filters, this uses the full angle 2 * pi * f / FS. amp adds 1.6 dB
            // to the gain, so an 18 dB setting scales dTmp by 10^(19.6/20) ≈ 9.55.
            w = 2.0 * Math.PI * eqParam.dFreq / CONSTVALUE.FS;
            tan = (Math.Sin(w) - 1.0) / Math.Cos(w);
            amp = Math.Pow(10.0, (eqParam.dGain + 1.6) / 20.0);
            dTmp = (1.0 - tan) * amp;

            m_coef.a0 = (1.0 + tan + dTmp) / 2.0;
            m_coef.a1 = (1.0 + tan - dTmp) / 2.0;
            m_coef.a2 = 0.0;
            m_coef.b1 = -tan;
            m_coef.b2 = 0.0;
        }


        /// <summary>
        /// 36 entries, one for each half-dB step from 0.5 to 18 dB. Each value is lower than the
        /// one before it.
        /// </summary>
        private static readonly double[] g_tbHEQFreq = { 21989.0, 21248.0, 20736.0, 20345.0, 20034.0, 19779.0, 
															19566.0, 19387.0, 19234.0, 19103.0, 18989.0, 18891.0, 
															18806.0, 18731.0, 18666.0, 18608.0, 18558.0, 18514.0, 
															18474.0, 18440.0, 18409.0, 18382.0, 18358.0, 18337.0, 
															18318.0, 18301.0, 18287.0, 18273.0, 18262.0, 18251.0, 
															18242.0, 18234.0, 18226.0, 18220.0, 18214.0, 18209.0 };

        #endregion
    }
}
