/*
 * Keeps a channel's frequency response on a fixed log-frequency grid. Each EQ stage's coefficients
 * are evaluated at every grid point, and its amplitude, phase and group delay are summed into
 * three arrays, so a stage is taken off again by subtracting the same values. A measured response
 * is stored as raw points and put on the grid lazily, on the first read after it changes. Reads
 * add the EQ sum, the gridded import and the calibration level or time adjustment, and the curve
 * methods map the result to screen points. SubFqQuals and AddFqQuals fire around each change made
 * through Apply or Clear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Frequency response of a channel on the grid of CONSTVALUE.tbFineFreq (20 Hz to 20 kHz in
    /// 1/48 octave steps): the sum of the EQ stages applied to it (amplitude in dB, phase in
    /// degrees, group delay in samples) and, for the response view, a measured response imported
    /// from a file, with its calibration level and time adjustment.
    /// Add and Sub take a stage's coefficients with the mode that EQCoef.Apply passes: 0 a biquad
    /// y = a0·x + a1·x[-1] + a2·x[-2] + b1·y[-1] + b2·y[-2], 1 a plain gain a0, 2 a delay of a1
    /// samples.
    /// </summary>
    public class FqQuals : INotifyPropertyChanged
    {
        /// <summary>
        /// One entry per grid point, 481 for the 480 steps of tbFineFreq, with the cos and sin of
        /// ωT and 2ωT cached, so evaluating a stage needs no cos or sin calls.
        /// </summary>
        private static readonly WAVEPARA[] g_aryWave = CreateWave();

        /// <summary>
        /// EQ sum per grid point: amplitude in dB, unwrapped phase in degrees and group delay in
        /// samples, each entry the running total of every stage added and not yet subtracted.
        /// </summary>
        private double[] m_aryAmpl;
        private double[] m_aryPhase;
        private double[] m_aryDelay;

        // imported measured response: raw points (frequency, real, imaginary) and the same put on
        // the grid by CalcAmplitude
        private List<double[]> m_lstImport;
        private bool m_bSmooth;
        /// <summary>
        /// False whenever the raw points or the smoothing flag have changed since the last
        /// CalcAmplitude; PrepareImport uses it to recompute before a read.
        /// </summary>
        private bool m_bImportCalculated;
        private double[] m_aryImpAmpl;
        private double[] m_aryImpPhase;
        private double[] m_aryImpDelay;
        private double m_dCalibrationLevel;
        private double m_dTimeAdjustment;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler AddFqQuals;
        public event EventHandler SubFqQuals;

        public FqQuals()
        {
            int nNum = g_aryWave.Length;
            m_aryAmpl = new double[nNum];
            m_aryPhase = new double[nNum];
            m_aryDelay = new double[nNum];
            m_aryImpAmpl = new double[nNum];
            m_aryImpPhase = new double[nNum];
            m_aryImpDelay = new double[nNum];
            m_lstImport = new List<double[]>();
        }

        private static WAVEPARA[] CreateWave()
        {
            WAVEPARA[] aryWave = new WAVEPARA[CONSTVALUE.tbFineFreq.Length];
            for (int i = 0; i < aryWave.Length; i++)
            {
                double dFreq = CONSTVALUE.tbFineFreq[i] / 10.0;
                // ωT in radians per sample, e.g. 1000 Hz gives 2π·1000/48000 ≈ 0.1309.
                double wt = 2.0 * Math.PI * dFreq / CONSTVALUE.FS;
                aryWave[i].dFreq = dFreq;
                aryWave[i].coswt = Math.Cos(wt);
                aryWave[i].sinwt = Math.Sin(wt);
                aryWave[i].cos2wt = Math.Cos(2.0 * wt);
                aryWave[i].sin2wt = Math.Sin(2.0 * wt);
            }
            return aryWave;
        }

        #region EQ stages

        /// <summary>
        /// Adding in dB and degrees multiplies the stage into the response; a later Sub with the
        /// same coefficients and mode takes it off again up to rounding, so a changed stage is
        /// updated by Sub of its old coefficients, then Add of the new ones.
        /// </summary>
        public void Add(COEF coef, int nMode)
        {
            Apply(coef, nMode, 1.0);
        }

        public void Sub(COEF coef, int nMode)
        {
            Apply(coef, nMode, -1.0);
        }

        /// <summary>Adds the EQ response of another channel (the synthesis of lines).</summary>
        public void Add(FqQuals fqQuals)
        {
            Apply(fqQuals, 1.0);
        }

        public void Sub(FqQuals fqQuals)
        {
            Apply(fqQuals, -1.0);
        }

        /// <summary>
        /// Element-wise sum of the other channel's EQ arrays only; its imported response is not
        /// included and no Sub/Add events fire.
        /// </summary>
        private void Apply(FqQuals fqQuals, double dSign)
        {
            for (int i = 0; i < m_aryAmpl.Length; i++)
            {
                m_aryAmpl[i] += dSign * fqQuals.m_aryAmpl[i];
                m_aryPhase[i] += dSign * fqQuals.m_aryPhase[i];
                m_aryDelay[i] += dSign * fqQuals.m_aryDelay[i];
            }
        }

        private void Apply(COEF coef, int nMode, double dSign)
        {
            // followers (a synthesis of lines) take the old response off before the change and add
            // the new one after it
            OnSubFqQuals(EventArgs.Empty);
            for (int i = 0; i < g_aryWave.Length; i++)
            {
                WAVEPARA wp = g_aryWave[i];
                double dAmpl, dPhase, dDelay;
                switch (nMode)
                {
                    case 1:
                        // gain: the sign of a0 is the polarity
                        dAmpl = 20.0 * Math.Log10(Math.Abs(coef.a0));
                        dPhase = (coef.a0 < 0.0) ? 180.0 : 0.0;
                        dDelay = 0.0;
                        break;
                    case 2:
                        // delay of a1 samples
                        dAmpl = 0.0;
                        // Linear phase of a delay, left unwrapped: 48 samples at 1000 Hz give
                        // -360·48·1000/48000 = -360 degrees.
                        dPhase = -coef.a1 * 360.0 * wp.dFreq / CONSTVALUE.FS;
                        dDelay = coef.a1;
                        break;
                    default:
                        // Numerator a0 + a1·e^-jω + a2·e^-2jω and denominator 1 - b1·e^-jω -
                        // b2·e^-2jω, split into real and imaginary parts; the minus on b1 and b2
                        // comes from the feedback terms being added in the difference equation.
                        double dNRe = coef.a0 + coef.a1 * wp.coswt + coef.a2 * wp.cos2wt;
                        double dNIm = -(coef.a1 * wp.sinwt + coef.a2 * wp.sin2wt);
                        double dDRe = 1.0 - coef.b1 * wp.coswt - coef.b2 * wp.cos2wt;
                        double dDIm = coef.b1 * wp.sinwt + coef.b2 * wp.sin2wt;
                        // derivative terms sum(k·p_k·e^-jkw) for the group delay of each polynomial
                        double dNdRe = coef.a1 * wp.coswt + 2.0 * coef.a2 * wp.cos2wt;
                        double dNdIm = -(coef.a1 * wp.sinwt + 2.0 * coef.a2 * wp.sin2wt);
                        double dDdRe = -coef.b1 * wp.coswt - 2.0 * coef.b2 * wp.cos2wt;
                        double dDdIm = coef.b1 * wp.sinwt + 2.0 * coef.b2 * wp.sin2wt;
                        double dN2 = dNRe * dNRe + dNIm * dNIm;
                        double dD2 = dDRe * dDRe + dDIm * dDIm;

                        dAmpl = 10.0 * Math.Log10(dN2 / dD2);
                        // The difference of the two arguments is not wrapped here, so the summed
                        // phase may leave ±180; reads wrap it.
                        dPhase = (Math.Atan2(dNIm, dNRe) - Math.Atan2(dDIm, dDRe)) * 180.0 / Math.PI;
                        // Each polynomial's group delay is Re(P'·conj P)/|P|², and the numerator's
                        // minus the denominator's is the stage's delay in samples. Check: a1 = 1
                        // with all else zero is N = e^-jω, which gives 1.
                        dDelay = (dNdRe * dNRe + dNdIm * dNIm) / dN2 - (dDdRe * dDRe + dDdIm * dDIm) / dD2;
                        break;
                }
                m_aryAmpl[i] += dSign * dAmpl;
                m_aryPhase[i] += dSign * dPhase;
                m_aryDelay[i] += dSign * dDelay;
            }
            OnAddFqQuals(EventArgs.Empty);
        }

        /// <summary>Clears the EQ response; an imported response stays.</summary>
        public void Clear()
        {
            // Firing the events around the clear lets followers take off the old sum and add the
            // now-zero one.
            OnSubFqQuals(EventArgs.Empty);
            Array.Clear(m_aryAmpl, 0, m_aryAmpl.Length);
            Array.Clear(m_aryPhase, 0, m_aryPhase.Length);
            Array.Clear(m_aryDelay, 0, m_aryDelay.Length);
            OnAddFqQuals(EventArgs.Empty);
        }

        public void AllClear()
        {
            Clear();
            ClearFile();
        }

        #endregion

        #region Imported response

        /// <summary>Drops the imported response.</summary>
        public void ClearFile()
        {
            m_lstImport.Clear();
            m_bSmooth = false;
            m_bImportCalculated = false;
        }

        /// <summary>Drops the imported response and the EQ sum; the caller applies the EQ again.</summary>
        public void ReleaseImportData()
        {
            AllClear();
        }

        public void ImportAmplPhase(double dFreq, double dGain, double dPhase)
        {
            // dB and degrees become a complex point; e.g. 6.02 dB at 90 degrees gives magnitude ≈
            // 2, so real ≈ 0 and imaginary ≈ 2.
            double dMag = Math.Pow(10.0, dGain / 20.0);
            double dRad = dPhase * Math.PI / 180.0;
            ImportRealImage(dFreq, dMag * Math.Cos(dRad), dMag * Math.Sin(dRad));
        }

        public void ImportRealImage(double dFreq, double dReal, double dImage)
        {
            // Points may arrive in any order and with repeats, since CalcAmplitude sorts them;
            // marking the import stale makes the next read regrid it.
            m_lstImport.Add(new double[] { dFreq, dReal, dImage });
            m_bImportCalculated = false;
        }

        /// <summary>Smooths the imported real and imaginary parts over 1/6 octave when put on the grid.</summary>
        public void SmoothRealImage()
        {
            m_bSmooth = true;
            m_bImportCalculated = false;
        }

        private bool HasImportData()
        {
            return m_lstImport.Count > 0;
        }

        /// <summary>
        /// Puts the imported points on the grid (linear in log frequency) and computes their
        /// amplitude, phase and group delay.
        /// </summary>
        public void CalcAmplitude()
        {
            int nNum = g_aryWave.Length;
            Array.Clear(m_aryImpAmpl, 0, nNum);
            Array.Clear(m_aryImpPhase, 0, nNum);
            Array.Clear(m_aryImpDelay, 0, nNum);
            // Set even when there are no usable points, so the cleared arrays are not recomputed
            // on every read.
            m_bImportCalculated = true;
            if (m_lstImport.Count == 0)
            {
                return;
            }

            // Points at 0 Hz or below are dropped because the interpolation takes logarithms of
            // frequency; OrderBy is stable, so equal frequencies keep their import order.
            List<double[]> lstSorted = m_lstImport.Where(d => d[0] > 0).OrderBy(d => d[0]).ToList();
            if (lstSorted.Count == 0)
            {
                return;
            }
            double[] aryRe = new double[nNum];
            double[] aryIm = new double[nNum];
            int j = 0;
            for (int i = 0; i < nNum; i++)
            {
                double dFreq = g_aryWave[i].dFreq;
                // j advances while the next point still lies below the grid frequency, leaving p0
                // as the last point below it; the grid ascends, so j never has to move back.
                while (j < lstSorted.Count - 1 && lstSorted[j + 1][0] < dFreq)
                {
                    j++;
                }
                double[] p0 = lstSorted[j];
                double[] p1 = (j < lstSorted.Count - 1) ? lstSorted[j + 1] : p0;
                double dRatio = 0.0;
                // The ratio stays 0 below the first point, past the last one (where p1 is p0) and
                // for two points at the same frequency, which holds the end values. E.g. p0 at 100
                // Hz, p1 at 200 Hz and a grid point at 141.4 Hz give log(1.414)/log(2) ≈ 0.5.
                if (p1[0] != p0[0] && dFreq > p0[0])
                {
                    dRatio = Math.Min(1.0, Math.Log(dFreq / p0[0]) / Math.Log(p1[0] / p0[0]));
                }
                aryRe[i] = p0[1] + (p1[1] - p0[1]) * dRatio;
                aryIm[i] = p0[2] + (p1[2] - p0[2]) * dRatio;
            }

            if (m_bSmooth)
            {
                const int nHalf = 4; // 4 grid steps of 1/48 octave on each side
                // Each grid point becomes the mean of itself and up to four neighbours on each
                // side, nine points spanning 8/48 = 1/6 octave; at the ends the window is cut
                // short, e.g. index 0 averages indices 0 to 4.
                double[] aryReS = new double[nNum];
                double[] aryImS = new double[nNum];
                for (int i = 0; i < nNum; i++)
                {
                    int nFrom = Math.Max(0, i - nHalf);
                    int nTo = Math.Min(nNum - 1, i + nHalf);
                    for (int k = nFrom; k <= nTo; k++)
                    {
                        aryReS[i] += aryRe[k];
                        aryImS[i] += aryIm[k];
                    }
                    aryReS[i] /= (nTo - nFrom + 1);
                    aryImS[i] /= (nTo - nFrom + 1);
                }
                aryRe = aryReS;
                aryIm = aryImS;
            }

            double dPrevPhase = 0.0;
            for (int i = 0; i < nNum; i++)
            {
                double dMag2 = aryRe[i] * aryRe[i] + aryIm[i] * aryIm[i];
                // A magnitude of zero would make log10 infinite, so it is shown as -120 dB.
                m_aryImpAmpl[i] = (dMag2 > 0.0) ? 10.0 * Math.Log10(dMag2) : -120.0;
                double dPhase = Math.Atan2(aryIm[i], aryRe[i]) * 180.0 / Math.PI;
                // unwrap against the previous grid point so the group delay has no jumps
                if (i > 0)
                {
                    while (dPhase - dPrevPhase > 180.0) dPhase -= 360.0;
                    while (dPhase - dPrevPhase < -180.0) dPhase += 360.0;
                }
                m_aryImpPhase[i] = dPhase;
                dPrevPhase = dPhase;
            }
            for (int i = 0; i < nNum; i++)
            {
                // Central difference in degrees per Hz, one-sided at the two ends; dividing by 360
                // gives seconds and multiplying by FS gives samples. E.g. a phase that falls 360
                // degrees over 1000 Hz is 1 ms, or 48 samples.
                int i0 = (i > 0) ? i - 1 : i;
                int i1 = (i < nNum - 1) ? i + 1 : i;
                double dDf = g_aryWave[i1].dFreq - g_aryWave[i0].dFreq;
                // group delay in samples: -dphase/dw
                m_aryImpDelay[i] = -(m_aryImpPhase[i1] - m_aryImpPhase[i0]) / 360.0 / dDf * CONSTVALUE.FS;
            }
        }

        /// <summary>Highest amplitude of the imported response with the EQ, before calibration.</summary>
        public double GetMaxAmplitude()
        {
            // Regrids a stale import first; with no import the result is the peak of the EQ sum
            // alone.
            PrepareImport();
            double dMax = double.MinValue;
            for (int i = 0; i < m_aryAmpl.Length; i++)
            {
                dMax = Math.Max(dMax, m_aryAmpl[i] + (HasImportData() ? m_aryImpAmpl[i] : 0.0));
            }
            return dMax;
        }

        /// <summary>Level in dB added to the imported response; returns 1 when it changed, else 0.</summary>
        public int SetCalibrationLevel(double dLevel)
        {
            // The level takes effect only when values are read, in GetAmplitude, so nothing is
            // recomputed here.
            if (m_dCalibrationLevel == dLevel)
            {
                return 0;
            }
            m_dCalibrationLevel = dLevel;
            return 1;
        }

        /// <summary>
        /// Receive delay in samples taken off the imported response; returns 1 when it changed,
        /// else 0.
        /// </summary>
        public int SetTimeAdjustment(double dTime)
        {
            // Applied when values are read: GetPhase adds T·360·f/FS degrees, undoing the linear
            // phase of a T-sample delay, and GetDelay subtracts T samples.
            if (m_dTimeAdjustment == dTime)
            {
                return 0;
            }
            m_dTimeAdjustment = dTime;
            return 1;
        }

        private void PrepareImport()
        {
            if (!m_bImportCalculated)
            {
                CalcAmplitude();
            }
        }

        #endregion

        #region Values

        public int GetFreqPos(double dFreq)
        {
            int nPos = 0;
            // Walks to the last grid point at or below dFreq, then steps up if the next point is
            // nearer on a log scale. E.g. for points at 100 and 102 Hz, 101.5 Hz gives 102/101.5 ≈
            // 1.005 < 1.015, so the upper index; below the grid the result is 0, above it the last
            // index.
            while (nPos < g_aryWave.Length - 1 && g_aryWave[nPos + 1].dFreq <= dFreq)
            {
                nPos++;
            }
            if (nPos < g_aryWave.Length - 1 &&
                (g_aryWave[nPos + 1].dFreq / dFreq) < (dFreq / g_aryWave[nPos].dFreq))
            {
                nPos++;
            }
            return nPos;
        }

        public double GetAmplitude(int nPos)
        {
            return GetAmplitude(nPos, true);
        }

        public double GetAmplitude(double dFreq)
        {
            // Interpolated on log frequency between grid points, and clamped to the first or last
            // grid value outside the grid.
            return Interpolate(dFreq, n => GetAmplitude(n, true));
        }

        public double GetPhase(double dFreq)
        {
            // The unwrapped phase is interpolated first and wrapped after, so no interpolation
            // runs across a ±180 jump.
            return Wrap(Interpolate(dFreq, n => GetPhase(n, true)));
        }

        public double GetDelay(double dFreq)
        {
            return Interpolate(dFreq, n => GetDelay(n, true));
        }

        private double GetAmplitude(int nPos, bool bWithEQ)
        {
            double dValue = bWithEQ ? m_aryAmpl[nPos] : 0.0;
            if (HasImportData())
            {
                PrepareImport();
                dValue += m_aryImpAmpl[nPos] + m_dCalibrationLevel;
            }
            return dValue;
        }

        private double GetPhase(int nPos, bool bWithEQ)
        {
            double dValue = bWithEQ ? m_aryPhase[nPos] : 0.0;
            if (HasImportData())
            {
                PrepareImport();
                // E.g. T = 48 samples at 1000 Hz adds 48·360·1000/48000 = 360 degrees.
                dValue += m_aryImpPhase[nPos] + m_dTimeAdjustment * 360.0 * g_aryWave[nPos].dFreq / CONSTVALUE.FS;
            }
            return dValue;
        }

        /// <summary>Group delay in ms.</summary>
        private double GetDelay(int nPos, bool bWithEQ)
        {
            double dValue = bWithEQ ? m_aryDelay[nPos] : 0.0;
            if (HasImportData())
            {
                PrepareImport();
                dValue += m_aryImpDelay[nPos] - m_dTimeAdjustment;
            }
            // Samples to ms: 48 samples give 48·1000/48000 = 1 ms.
            return dValue * 1000.0 / CONSTVALUE.FS;
        }

        private double Interpolate(double dFreq, Func<int, double> dlgValue)
        {
            if (dFreq <= g_aryWave[0].dFreq)
            {
                return dlgValue(0);
            }
            int nLast = g_aryWave.Length - 1;
            if (dFreq >= g_aryWave[nLast].dFreq)
            {
                return dlgValue(nLast);
            }
            int nPos = 0;
            // The checks above keep nPos + 1 in range; the loop stops with grid[nPos] < dFreq ≤
            // grid[nPos + 1].
            while (g_aryWave[nPos + 1].dFreq < dFreq)
            {
                nPos++;
            }
            double dRatio = Math.Log(dFreq / g_aryWave[nPos].dFreq) / Math.Log(g_aryWave[nPos + 1].dFreq / g_aryWave[nPos].dFreq);
            double dValue0 = dlgValue(nPos);
            return dValue0 + (dlgValue(nPos + 1) - dValue0) * dRatio;
        }

        private static double Wrap(double dPhase)
        {
            // IEEERemainder gives -180 to 180, and -180 is then moved to +180, so the result lies
            // in (-180, 180]; e.g. 370 gives 10 and -190 gives 170.
            dPhase = Math.IEEERemainder(dPhase, 360.0);
            if (dPhase <= -180.0)
            {
                dPhase += 360.0;
            }
            return dPhase;
        }

        /// <summary>
        /// First grid frequency between nPosLPF and nPosHPF where this (high-pass side) channel's
        /// amplitude reaches the other (low-pass side) channel's, or -1 when they do not cross there.
        /// </summary>
        public double GetCrossFreq(FqQuals fqLPF, int nPosLPF, int nPosHPF)
        {
            // The result is also -1 when this channel already reaches the other at nPosLPF, so
            // only an upward crossing inside the range counts; both amplitudes include EQ, import
            // and calibration.
            if (nPosLPF >= nPosHPF)
            {
                return -1.0;
            }
            if (GetAmplitude(nPosLPF) >= fqLPF.GetAmplitude(nPosLPF))
            {
                return -1.0;
            }
            for (int nPos = nPosLPF + 1; nPos <= nPosHPF; nPos++)
            {
                if (GetAmplitude(nPos) >= fqLPF.GetAmplitude(nPos))
                {
                    return g_aryWave[nPos].dFreq;
                }
            }
            return -1.0;
        }

        #endregion

        #region Curves

        public Point[] GetAmplitudeCurve(Func<double, double, Point> dlgGetGraphPoint, bool bWithEQ)
        {
            return GetCurve(dlgGetGraphPoint, n => GetAmplitude(n, bWithEQ));
        }

        public Point[] GetPhaseCurve(Func<double, double, Point> dlgGetGraphPoint, bool bWithEQ)
        {
            // Each point is wrapped on its own, so the curve can jump between +180 and -180 at
            // neighbouring grid points.
            return GetCurve(dlgGetGraphPoint, n => Wrap(GetPhase(n, bWithEQ)));
        }

        public Point[] GetDelayCurve(Func<double, double, Point> dlgGetGraphPoint, bool bWithEQ)
        {
            return GetCurve(dlgGetGraphPoint, n => GetDelay(n, bWithEQ));
        }

        private Point[] GetCurve(Func<double, double, Point> dlgGetGraphPoint, Func<int, double> dlgValue)
        {
            Point[] aryPoint = new Point[g_aryWave.Length];
            for (int i = 0; i < aryPoint.Length; i++)
            {
                // dlgGetGraphPoint maps a frequency and a value to window coordinates; the result
                // holds one point per grid entry, in ascending frequency.
                aryPoint[i] = dlgGetGraphPoint(g_aryWave[i].dFreq, dlgValue(i));
            }
            return aryPoint;
        }

        #endregion

        #region Events

        public void NotifyPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                // Apply, Clear and the import methods never raise this; only an explicit call
                // does.
                PropertyChanged(this, new PropertyChangedEventArgs("FqQuals"));
            }
        }

        public void OnAddFqQuals(EventArgs e)
        {
            if (AddFqQuals != null)
            {
                AddFqQuals(this, e);
            }
        }

        /// <summary>
        /// Fired before a change, with AddFqQuals after it, so a follower summing several channels
        /// can subtract this one's old response and add the new one.
        /// </summary>
        public void OnSubFqQuals(EventArgs e)
        {
            if (SubFqQuals != null)
            {
                SubFqQuals(this, e);
            }
        }

        #endregion
    }
}
