using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// implement class for Filter Object
    /// </summary>
    public class XoverFltObj : EQPointObj
    {
        public Func<int> m_dlgGetFilterType;
        public Func<string> m_dlgGetFilterName;
        public Action<int> m_dlgSetXoverType;
        public Func<int> m_dlgGetXoverType;
        public Func<double, double, bool> m_dlgSetFreqGain;
        public Func<bool> m_dlgIsSelectableQ;

        /// <summary>
        /// constructor
        /// </summary>
        public XoverFltObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {

        }

        /// <summary>
        /// Set FilterType
        /// </summary>
        /// <param name="nType"></param>
        /// <returns></returns>
        public bool SetDataType(int nType, int nQIndex, int nAlphaIndex)
        {
            // Any type below the crossover kinds (Thru to LPF12), and also any type above them,
            // falls back to Thru rather than clamping to the nearest end.
            if (System.Convert.ToInt32(nType) < System.Convert.ToInt32(FILTERKIND.Thru))
            {
                nType = System.Convert.ToInt32(FILTERKIND.Thru);
            }
            else if (System.Convert.ToInt32(nType) > System.Convert.ToInt32(FILTERKIND.LPF12))
            {
                nType = System.Convert.ToInt32(FILTERKIND.Thru);
            }

            // Type, Q index and alpha index go in one batch write so the coefficients are
            // recalculated once from a consistent set.
            Dictionary<string, object> dicValues = new Dictionary<string, object>();
            dicValues[TableCoefOutParam.FILTERTYPE] = nType;
            dicValues[TableCoefOutParam.QINDEX] = nQIndex;
            dicValues[TableCoefOutParam.ALPHAINDEX] = nAlphaIndex;

            this.SetInt32Values(dicValues);

            // Recalculation must follow the write, because the coefficients are derived from the
            // stored type, Q and alpha.
            Recalc();

            // Every display text that depends on the filter type is refreshed, since a type change
            // can alter all of them.
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_EQVALUE);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_FILTERTYPETEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_FREQTEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_GAINTEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_POLARITYTEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_QTEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_FILTERONOFFTEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_FILTERTYPE);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_ISFILTERON);
            return true;
        }

        /// <summary>
        /// GetMinFreq
        /// </summary>
        /// <param name="nFilterType"></param>
        /// <returns></returns>
        public override double GetMinFreq(int nFilterType)
        {
            return GetMinFreq();
        }

        /// <summary>
        /// GetMaxFreq
        /// </summary>
        /// <param name="nFilterType"></param>
        /// <returns></returns>
        public override double GetMaxFreq(int nFilterType)
        {
            return GetMaxFreq();
        }

        /// <summary>
        /// GetMinGain
        /// </summary>
        /// <returns></returns>
        public override double GetMinGain(int nFilterType)
        {
            return GetMinGain();
        }

        /// <summary>
        /// GetMaxGain
        /// </summary>
        /// <returns></returns>
        public override double GetMaxGain(int nFilterType)
        {
            return GetMaxGain();
        }

        /// <summary>
        /// GetMinQIndex
        /// </summary>
        /// <returns></returns>
        public override int GetMinQIndex(int nFilterType)
        {
            return GetMinQIndex();
        }

        /// <summary>
        /// GetMaxQIndex
        /// </summary>
        /// <returns></returns>
        public override int GetMaxQIndex(int nFilterType)
        {
            return GetMaxQIndex();
        }

        /// <summary>
        /// Get the lower limit of the minimum frequency can be adjusted
        /// </summary>
        /// <returns></returns>
        public override double GetMinFreq()
        {
            return m_dMinFreq;
        }

        /// <summary>
        /// Get the upper limit of the maximum frequency can be adjusted
        /// </summary>
        /// <returns></returns>
        public override double GetMaxFreq()
        {
            return m_dMaxFreq;
        }

        /// <summary>
        /// Get the minimum gain can be adjusted
        /// </summary>
        /// <returns></returns>
        public override double GetMinGain()
        {
            // Crossover filters have no gain to adjust, so the gain range is pinned to zero at
            // both ends.
            return 0.0;
        }

        /// <summary>
        /// Get the maximum gain can be adjusted
        /// </summary>
        /// <returns></returns>
        public override double GetMaxGain()
        {
            return 0.0;
        }

        /// <summary>
        /// Get the minimum q-index can be adjusted
        /// </summary>
        /// <returns></returns>
        public override int GetMinQIndex()
        {
            return 0;
        }

        /// <summary>
        /// Get the maximum q-index can be adjusted
        /// </summary>
        /// <returns></returns>
        public override int GetMaxQIndex()
        {
            // The Q index range is 0 to 50 regardless of filter type.
            return 50;
        }

        /// <summary>
        /// Determine whether the frequency can be adjusted
        /// </summary>
        /// <returns>
        /// true: can adjust
        /// false: can't adjust
        /// </returns>
        public override bool IsSelectableFreq()
        {
            return true;
        }

        /// <summary>
        /// Determine whether the gain can be adjusted
        /// </summary>
        /// <returns>
        /// true: can adjust
        /// false: can't adjust
        /// </returns>
        public override bool IsSelectableGain()
        {
            return false;
        }

        /// <summary>
        /// Determine whether the q can be adjusted
        /// </summary>
        /// <returns>
        /// true: can adjust
        /// false: can't adjust
        /// </returns>
        public override bool IsSelectableQ()
        {
            // The owner may decide Q selectability through the delegate; without one, the base
            // rule applies.
            if (m_dlgIsSelectableQ != null)
            {
                return m_dlgIsSelectableQ();
            }
            return base.IsSelectableQ();
        }

        /// <summary>
        /// set-frequency-gain using delegate
        /// </summary>
        /// <param name="dFreq"></param>
        /// <param name="dGain"></param>
        /// <returns></returns>
        public override bool SetFreqGain(double dFreq, double dGain)
        {
            // Edits are routed through the delegate so the owner can apply cross-filter rules;
            // with no delegate the edit is refused and false is returned.
            return m_dlgSetFreqGain != null && m_dlgSetFreqGain(dFreq, dGain);
        }

        /// <summary>
        /// Writes frequency and gain directly after clamping each to its range and rounding the
        /// gain; returns false when nothing changes.
        /// </summary>
        public bool SetFreqGainData(double dFreq, double dGain)
        {
            bool bSetData = false;
            if (dFreq < GetMinFreq())
            {
                dFreq = GetMinFreq();
            }
            else if (dFreq > GetMaxFreq())
            {
                dFreq = GetMaxFreq();
            }
            if (dGain < GetMinGain())
            {
                dGain = GetMinGain();
            }
            else if (dGain > GetMaxGain())
            {
                dGain = GetMaxGain();
            }
            double dincrements = GetGainIncrements();
            dGain = EQFunc.RoundGain(dGain, dincrements);

            // Skips the write when the clamped, rounded values already match, so no notification
            // fires.
            if (GetFreq() == dFreq && GetGain() == dGain)
            {
                return false;
            }


            if (SetDataFreq(dFreq))
            {
                bSetData = true;
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_FREQTEXT);
            }
            if (SetDataGain(dGain))
            {
                bSetData = true;
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_GAINTEXT);
            }
            // Recalculation runs even when neither write reported a change, but the value
            // notification is raised only on a change.
            Recalc();
            if (bSetData)
            {
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_EQVALUE);
            }
            return bSetData;
        }
        /// <summary>
        /// Get filter type
        /// </summary>
        /// <returns></returns>
        protected override int GetFilterType()
        {
            // Without a delegate the type reads as 0.
            if (m_dlgGetFilterType != null)
            {
                return m_dlgGetFilterType();
            }
            return 0;
        }

        /// <summary>
        /// Get filter name
        /// </summary>
        /// <returns></returns>
        public override string GetFilterName()
        {
            if (m_dlgGetFilterName != null)
            {
                return m_dlgGetFilterName();
            }
            return string.Empty;
        }

        /// <summary>
        /// Get filter type
        /// </summary>
        /// <returns></returns>
        public int GetXoverType()
        {
            if (m_dlgGetXoverType != null)
            {
                return m_dlgGetXoverType();
            }
            return 0;
        }

        /// <summary>
        /// Set filter type
        /// </summary>
        public void SetXoverType(int nXoverType)
        {
            if (m_dlgSetXoverType != null)
            {
                m_dlgSetXoverType(nXoverType);
            }
        }

        public override double RoundFreq(double dFreq, bool bFineStep)
        {
            return EQFunc.RoundFreq(dFreq, (bFineStep ? EQFunc.FREQRESOLUTION.FR_OCT : EQFunc.FREQRESOLUTION.FR_3CL));
        }

        /// <summary>
        /// RoundFreq
        /// </summary>
        /// <param name="dFreq"></param>
        /// <returns></returns>
        public override double RoundFreq(double dFreq)
        {
            return RoundFreq(dFreq, true);
        }

        /// <summary>
        /// adjustable frequency by step in fine
        /// </summary>
        /// <returns></returns>
        public override bool IsFreqIncrementsFine()
        {
            return true;
        }
        /// <summary>
        /// Clear data
        /// </summary>
        public override void ClearData()
        {
            DBEntity objDBEntity = GetDBEntity();
            if (objDBEntity != null)
            {
                DBEQEnt objDBEqEnt = objDBEntity as DBEQEnt;
                if (objDBEqEnt != null)
                {
                    int nXoverType;
                    // EORDER modulo 4 picks the slot: 0 and 1 are the high-pass pair and get xover
                    // type 4; 2 and 3 are the low-pass pair and get type 5.
                    int nIndex = (int)(objDBEqEnt.EORDER % 4);
                    if (nIndex == 0 || nIndex == 1)
                    {
                        nXoverType = 0;
                        SetXoverType(4);
                    }
                    else
                    {
                        nXoverType = 1;

                        SetXoverType(5);
                    }
                    //get init freq for xover
                    int nFreq = XoverCombination.tbXoverInitFreq[objDBEqEnt.COMBINATIONNUM - 1, (int)objDBEqEnt.CHOFFSET, nXoverType] / 10000;
                    //Set Freq
                    SetFreq(nFreq);
                    //Set Q-Index
                    SetQIndex(0);
                    //Set AlphaIndex
                    SetDataAlphaIndex(1);
                }
            }
        }
    }
}
