/*
 * Static helpers for an EQ graph whose frequency axis is logarithmic and whose gain axis is
 * linear: they map values to pixels and back, list grid and label frequencies, and snap or step
 * frequencies and gains. Several frequency routines scale to integers and use
 * CONSTVALUE.tbFineFreq, read as an ascending table in tenths whose first and last entries bound
 * the range. No fields are written.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;

namespace MELDARIA.EQCtrl.Logic
{
    public class EQFunc
    {
        public enum FREQRESOLUTION
        {
            FR_OCT,
            FR_3CL,
            FR_6CL,
        }

        /// <summary>
        /// One entry per FREQRESOLUTION, in declaration order as the trailing comments mark.
        /// </summary>
        public static readonly EQMAXMIN[] tbMaxMin = 
        {
		    new EQMAXMIN(-120, 120, 1, 20),	// FR_OCT
            new EQMAXMIN(-180, 180, 10, 30),	// FR_3CL
            new EQMAXMIN(-120, 120, 1, 20),	// FR_6CL
	    };




        /// <summary>
        /// X is placed by its log10 distance from dMinX and Y linearly down from dMaxY; the *1000
        /// and /1000 cancel. Example: X 20..20000 on a rect 1000 wide at Left 0 gives logstart
        /// 1.301 and logsize 3, so X 200 lands at 1000*1/3 = 333.3; Y -12..12 on a rect 240 high
        /// puts Y 0 at 240*12/24 = 120.
        /// </summary>
        public static Point GetGraphPoint(double dX, double dY,
            double dMinX, double dMaxX, double dMinY, double dMaxY, Rect rcGraph)
        {
            double dGraphWidth = rcGraph.Right - rcGraph.Left;
            double dGraphHeight = rcGraph.Bottom - rcGraph.Top;

            double dy = dMaxY;
            double dyd = dy - dY;

            double dRatioY = (dGraphHeight * 1000) / (dMaxY - dMinY);

            double logsize;
            double logstart;

            // Non-positive values have no logarithm, so -99999999 is used in its place.
            if (dMinX > 0) logstart = Math.Log10(dMinX);
            else logstart = -99999999.0;

            if (dMaxX > 0) logsize = Math.Log10(dMaxX) - logstart;
            else logsize = -99999999.0;

            if (dX > 0) dX = Math.Log10(dX);
            else dX = -99999999.0;

            double dRatioX = (dGraphWidth * 1000) / logsize;

            double dx = dRatioX * (dX - logstart) / 1000;
            double dyd2 = dRatioY * (dyd) / 1000;

            // A Y below -99999999 is drawn at the bottom edge.
            if (dY < -99999999.0) dyd2 = rcGraph.Height; // min exception

            return new Point(dx + rcGraph.Left, dyd2 + rcGraph.Top);            
        }

        /// <summary>
        /// Inverse of GetGraphPoint, clamped to the ranges; dMinX and dMaxX must be positive. With
        /// the example above, pixel (333.3, 120) gives X = 20*10^(333.3*3/1000) = 200 and Y = 12 -
        /// 120*24/240 = 0.
        /// </summary>
        public static void GetPos(ref double dX, ref double dY,
            Point point, double dMinX, double dMaxX, double dMinY, double dMaxY, Rect rcGraph)
        {
            double dGraphWidth = rcGraph.Right - rcGraph.Left;
            double dGraphHeight = rcGraph.Bottom - rcGraph.Top;

            double dxLog = (point.X - rcGraph.Left) * (Math.Log10(dMaxX) - Math.Log10(dMinX));
            dX = dMinX * Math.Pow(10, dxLog / dGraphWidth);
            if (dX < dMinX) dX = dMinX;
            else if (dX > dMaxX) dX = dMaxX;

            double dy = (point.Y - rcGraph.Top) * (dMaxY - dMinY);
            dY = dMaxY - dy / dGraphHeight;
            if (dY < dMinY) dY = dMinY;
            else if (dY > dMaxY) dY = dMaxY;
        }

        /// <summary>
        /// Only the ratio of the two frequencies is returned, e.g. 2 for 100 and 200; the range and
        /// rectangle arguments are not used.
        /// </summary>
        public static double GetPointWidth(double dFreq1, double dFreq2,
            double dMinX, double dMaxX, Rect rcGraph)
        {
            return dFreq2 / dFreq1;
        }


        /// <summary>
        /// The step starts at the power of ten nearest log10(dMinFreq) and grows tenfold at each
        /// decade; a minimum off the step grid starts at the next multiple. Example: 20..20000
        /// yields 20, 30 … 90, 100, 200 … 1000, 2000 … 10000, 20000.
        /// </summary>
        public static List<double> GetFreqGridGuide(double dMinFreq, double dMaxFreq)
        {
            List<double> lstFreq = new List<double>();

            double dvalue = Math.Pow(10, Convert.ToInt32(Math.Log10(dMinFreq)));
            double dmin = dMinFreq;
            double dmax = dMaxFreq;

            double dSt;
            if (dmin / dvalue == Convert.ToInt32(dmin / dvalue))
                dSt = dmin;
            else
                dSt = (Convert.ToInt32(dmin / dvalue) + 1) * dvalue;
            for (double dsten = dSt; dsten <= dmax; dsten += dvalue)
            {
                // The step is raised before the value is added, so the values after a decade use
                // the larger step.
                if (dsten == dvalue * 10)
                {
                    dvalue *= 10;
                }
                lstFreq.Add(dsten);
            }

            return lstFreq;
        }
        /// <summary>
        /// Same walk as GetFreqGridGuide, keeping only values at 1, 2 or 5 times the current step:
        /// 20, 50, 100, 200, 500 … 20000 for the range 20..20000.
        /// </summary>
        public static List<double> GetFreqTextGuide(double dMinFreq, double dMaxFreq)
        {
            List<double> lstFreq = new List<double>();

            double dvalue = Math.Pow(10, Convert.ToInt32(Math.Log10(dMinFreq)));
            double dmin = dMinFreq;
            double dmax = dMaxFreq;

            double dSt;
            if (dmin / dvalue == Convert.ToInt32(dmin / dvalue))
                dSt = dmin;
            else
                dSt = (Convert.ToInt32(dmin / dvalue) + 1) * dvalue;
            for (double dsten = dSt; dsten <= dmax; dsten += dvalue)
            {
                if (dsten == dvalue * 10)
                {
                    dvalue *= 10;
                }
                // Because the step was just raised, 100 counts as 1×100 and is kept.
                switch (Convert.ToInt32(dsten / dvalue))
                {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 5:
                        break;
                    default:
                        continue;
                } 
                lstFreq.Add(dsten);
            }

            return lstFreq;
        }

        //スライダが実際に移動したときの通知が1分解能で動くので、その時。
        public static double RoundFreq(double dFreq, FREQRESOLUTION nFR)
        {
            double dRatio = 10;     // 10倍
            int nRoundFreq;

            switch (nFR)
            {
                #region 3CL
                // Keeps 0.1 steps below 100, then truncates to whole units below 1000, to tens
                // below 10000 and to hundreds above: 1234.56 becomes 12346, then 12300, and
                // returns 1230.
                case FREQRESOLUTION.FR_3CL:
                    nRoundFreq = Convert.ToInt32(dFreq * dRatio);
                    if (nRoundFreq >= 1000 * 1)
                    {
                        if (nRoundFreq < 1000 * 10)
                            nRoundFreq = nRoundFreq / 10 * 10;
                        else if (nRoundFreq < 1000 * 100)
                            nRoundFreq = nRoundFreq / 100 * 100;
                        else
                            nRoundFreq = nRoundFreq / 1000 * 1000;
                    }
                    break;
                #endregion


                #region 6CL
                // Works in ten-thousandths: keeps 0.0001 steps below 100, then truncates to 0.001,
                // 0.01 or 0.1 by decade; 1234.56789 becomes 12345679, then 12345600, returning
                // 1234.56. Above about 214748 the product exceeds Int32 and Convert.ToInt32
                // throws.
                case FREQRESOLUTION.FR_6CL:
                    dRatio = 100 * 100;
                    nRoundFreq = Convert.ToInt32(dFreq * dRatio);
                    if (nRoundFreq >= 100 * 100 * 100)
                    {
                        if (nRoundFreq < 100 * 100 * 1000)
                            nRoundFreq = nRoundFreq / 10 * 10;
                        else if (nRoundFreq < 100 * 100 * 10000)
                            nRoundFreq = nRoundFreq / 100 * 100;
                        else
                            nRoundFreq = nRoundFreq / 1000 * 1000;
                    }
                    break;
                #endregion


                #region OCT 
                // Snaps down to the largest tbFineFreq entry not above the value in tenths, and
                // clamps to the first or last entry outside the table.
                default:
                    nRoundFreq = Convert.ToInt32(dFreq * dRatio);
                    int nIndex;
                    if (nRoundFreq <= CONSTVALUE.tbFineFreq[0])
                        nIndex = 0;
                    else if (nRoundFreq >= CONSTVALUE.tbFineFreq[CONSTVALUE.tbFineFreq.Length - 1])
                        nIndex = CONSTVALUE.tbFineFreq.Length - 1;
                    else
                    {
                        nIndex = CONSTVALUE.tbFineFreq.Length - 1;
                        while (CONSTVALUE.tbFineFreq[nIndex--] >= nRoundFreq) ;
                        nIndex += 2;
                        if (CONSTVALUE.tbFineFreq[nIndex] != nRoundFreq)
                        {
                            nIndex--;
                        }
                        if (nIndex < 0) nIndex = 0;
                    }

                    nRoundFreq = CONSTVALUE.tbFineFreq[nIndex];
                    break;
                #endregion
            }

            return (Convert.ToDouble(nRoundFreq) / dRatio);
        }

        //スライダが実際に移動したときの通知が1分解能で動くので、その時。
        static public double RoundFreq(double dFreq)
        {
            return RoundFreq(dFreq, FREQRESOLUTION.FR_6CL);
        }

        /// <summary>
        /// The fine step grows with the decade: dRatio/10 below 100, dRatio below 1000, dRatio*10
        /// below 10000 and dRatio*100 above. With dRatio 1, 99.5 becomes 99.6 and 2000 becomes
        /// 2010. The coarse step moves to the next table entry.
        /// </summary>
        static public double IncFreq(double dFreq, bool bFineStep, double dRatio)
        {
            if (bFineStep)
            {
                if (dFreq < 100)
                    dFreq = ((dFreq * 10) + dRatio) / 10;
                else if (dFreq < 1000)
                    dFreq = dFreq + dRatio;
                else if (dFreq < 10000)
                    dFreq = ((dFreq / 10) + dRatio) * 10;
                else
                    dFreq = ((dFreq / 100) + dRatio) * 100;
            }
            else
            {
                int nIndex = CONSTVALUE.tbFineFreq.Length - 1;
                // Whole tenths, truncated: 1234.56 gives 12345.
                long nFreq = (long)(dFreq * 100) / 10;
                if (nFreq < CONSTVALUE.tbFineFreq.Max())
                {
                    nIndex = 0;
                    while (CONSTVALUE.tbFineFreq[nIndex++] <= nFreq) ;
                    if (nIndex > CONSTVALUE.tbFineFreq.Length - 1)
                        nIndex = CONSTVALUE.tbFineFreq.Length - 1;
                    else if (CONSTVALUE.tbFineFreq[nIndex] != nFreq)
                        nIndex--;
                }
                dFreq = (double)(CONSTVALUE.tbFineFreq[nIndex]) / 10;
            }
            return dFreq;
        }
        static public double IncFreq(double dFreq, bool bFineStep)
        {
            return IncFreq(dFreq, bFineStep, 1);
        }
        /// <summary>
        /// 横方向のARROWキューの周波数DEC/INC（横倍細）用
        /// </summary>
        static public double IncFreq(double dFreq)
        {
            return IncFreq(dFreq, true);
        }

        /// <summary>
        /// 横方向のARROWキューの周波数DEC/INC（横倍細無）用
        /// </summary>
        static public double DecFreq(double dFreq, bool bFineStep, double dRatio)
        {
            // Boundaries are inclusive here, unlike IncFreq, so a decade value steps with the
            // finer size below it: with dRatio 1, 100 becomes 99.9 and 1000 becomes 999.
            if (bFineStep)
            {
                if (dFreq <= 100)
                    dFreq = ((dFreq * 10) - dRatio) / 10;
                else if (dFreq <= 1000)
                    dFreq = dFreq - dRatio;
                else if (dFreq <= 10000)
                    dFreq = ((dFreq / 10) - dRatio) * 10;
                else
                    dFreq = ((dFreq / 100) - dRatio) * 100;
            }
            else
            {
                int nIndex = 0;
                long nFreq = (long)(dFreq * 100) / 10;
                if (nFreq > CONSTVALUE.tbFineFreq.Min())
                {
                    nIndex = (CONSTVALUE.tbFineFreq.Length - 1);
                    while (CONSTVALUE.tbFineFreq[nIndex--] >= nFreq) ;
                    if (nIndex < 0)
                        nIndex = 0;
                    else if (CONSTVALUE.tbFineFreq[nIndex] != nFreq)
                        nIndex++;
                }
                dFreq = (double)(CONSTVALUE.tbFineFreq[nIndex]) / 10;
            }
            return dFreq;
        }
        static public double DecFreq(double dFreq, bool bFineStep)
        {
            return DecFreq(dFreq, bFineStep, 1);
        }
        /// <summary>
        /// 横方向のARROWキューの周波数DEC/INC（横倍細）用
        /// </summary>
        static public double DecFreq(double dFreq)
        {
            return DecFreq(dFreq, true);
        }

        /// <summary>
        /// Rounds to the nearest multiple of dStep: with 0.1, 3.14 is 31 steps, giving 3.1. Halves
        /// round to even, so 0.25 gives 0.2.
        /// </summary>
        static public double RoundGain(double dGain, double dStep)
        {
            int i = Convert.ToInt32(dGain * (1 / dStep));
            return i / (1 / dStep);
        }
        static public double RoundGain(double dGain)
        {
            return RoundGain(dGain, 0.1);
        }
        /// <summary>
        /// Adds one step without snapping to the grid: 1.2 with step 0.5 gives (2.4 + 1) / 2 = 1.7.
        /// </summary>
        static public double IncGain(double dGain, double dGainStep)
        {
            double dSteps = (dGain * (1 / dGainStep)) + 1;
            return (dSteps / (1 / dGainStep));
        }
        static public double DecGain(double dGain, double dGainStep)
        {
            double dSteps = (dGain * (1 / dGainStep)) - 1;
            return (dSteps / (1 / dGainStep));
        }
    }
}
