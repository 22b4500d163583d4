/*
 * Wraps the gain and polarity fields of a crossover gain/delay record as a point with a fixed
 * frequency of 0 and no adjustable frequency. Gain is clamped to the AttnCoef range, rounded to
 * 0.1 steps and stored as an integer in tenths. Polarity is stored as 0 for normal and 1 for
 * inverse. Both setters skip unchanged values, recalculate the AttnCoef built in CreateEQCoef, and
 * raise change notifications. Paste copies the raw gain and polarity integers from a
 * DBXoverGainDelayEnt.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl.Logic.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// implement class for XOVCHDIV Object
    /// </summary>
    public class XoverGainObj : EQPointObj
    {
        /// <summary>
        /// Shares its string with XoverDelayObj.TableName, which is how XoverChnlObj groups both
        /// point kinds together.
        /// </summary>
        public static readonly string TableName = DataParam.TableName.DBXoverGainDelay.ToString();
        private const DataParam.TableName TableType = DataParam.TableName.DBXoverGainDelay;
        protected AttnCoef m_coefAttn;
        /// <summary>
        /// constructor
        /// </summary>
        public XoverGainObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {       
        }
        /// <summary>
        /// IsPolarityInverse
        /// </summary>
        public bool IsPolarityInverse 
        {
            get
            {
                return IsInverse();
            }
            set
            {
                // Goes through SetXoverPolarityInvert, so the coefficient is recalculated and the
                // polarity change is notified.
                SetXoverPolarityInvert(value);
            }
        }
        /// <summary>
        /// PolarityText
        /// </summary>
        public string PolarityText
        {
            get
            {
                // Text comes from localized resources, with normal for stored value 0 and inverse
                // for anything else.
                if (IsInverse() == false)
                {
                    return Resources.IDS_NORMAL;
                }
                else
                {
                    return Resources.IDS_INVERSE;
                }
            }
        }
        /// <summary>
        /// OnNotifyDataChanged
        /// </summary>
        /// <param name="state"></param>
        public override void OnNotifyDataChanged(object state)
        {
            try
            {
                // The base handling runs first, then the polarity notifications. Any exception is
                // logged and swallowed, so a notification failure does not propagate to the
                // caller.
                base.OnNotifyDataChanged(state);
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_POLARITYIVERT);
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_POLARITYTEXT);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// CreateEQCoef
        /// </summary>
        protected override void CreateEQCoef()
        {
            // Both fields must be set here, because CalcCoef uses the typed field and the base
            // class uses m_eqCoef.
            m_coefAttn = new AttnCoef();
            m_eqCoef = m_coefAttn;
        }
        /// <summary>
        /// CalcCoef
        /// </summary>
        protected override void CalcCoef()
        {
            // The second argument carries polarity: 1 when inverted, 0 when normal.
            if (IsInverse() == true)
            {
                m_coefAttn.Calc(Gain, 1);
            }
            else
            {
                m_coefAttn.Calc(Gain, 0);
            }        
        }
        /// <summary>
        /// GetChArea
        /// </summary>
        /// <returns></returns>
        protected override CHAREA GetChArea()
        {
            return CHAREA.Output;
        }
        /// <summary>
        /// GetEOrder
        /// </summary>
        /// <returns></returns>
        public override int GetEOrder()
        {
            return 0;
        }
        /// <summary>
        /// GetFilterKind
        /// </summary>
        /// <returns></returns>
        protected override FILTERKIND GetFilterKind()
        {
            return FILTERKIND.Gain;
        }
        /// <summary>
        /// GetFilterType
        /// </summary>
        /// <returns></returns>
        protected override int GetFilterType()
        {
            // The filter type is the numeric value of FILTERKIND.Gain.
            return System.Convert.ToInt32(GetFilterKind());
        }
        /// <summary>
        /// GetGainData
        /// </summary>
        /// <returns></returns>
        protected override int GetGainData()
        {
            // Raw tenths as stored, with 0 as the fallback passed to GetInt32Value.
            return GetInt32Value(TableMixedOutParam.GAIN, 0);
        }
        /// <summary>
        /// SetGain
        /// </summary>
        /// <param name="dGain"></param>
        /// <returns></returns>
        public override bool SetGain(double dGain)
        {
            // Clamps to the AttnCoef range before rounding, so out-of-range input ends at the
            // nearest limit and not at a rejection.
            bool bSetData = false;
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

            // An unchanged gain returns false without recalculating or notifying.
            if (GetGain() == dGain)
            {//check value whether need to reset
                return false;
            }

            if (SetDataGain(dGain))
            {
                bSetData = true;
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_GAINTEXT);
            }
            // Recalc runs even when SetDataGain found the stored integer already equal, while the
            // EQ value is notified only for a real write.
            Recalc();
            if (bSetData)
            {
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_EQVALUE);
            }
            return bSetData;
        }
        /// <summary>
        /// GetTableName
        /// </summary>
        /// <returns></returns>
        protected override string GetTableName()
        {
            return TableName;
        }
        /// <summary>
        /// SetDataGain
        /// </summary>
        /// <param name="dGain"></param>
        /// <returns></returns>
        protected override bool SetDataGain(double dGain)
        {
            // Converts to tenths. For example, 3.1 × 10 = 31.000000000000004, which
            // Convert.ToInt32 rounds to 31, so floating-point noise does not change the stored
            // value.
            int nset = System.Convert.ToInt32(dGain * 10.0);
            if (GetGainData() != nset)
            {
                SetInt32Value(TableMixedOutParam.GAIN, nset);
                return true;
            }
            return false;
        }
        /// <summary>
        /// GetMinGain
        /// </summary>
        /// <returns></returns>
        public override double GetMinGain()
        {
            return AttnCoef.g_nMinChdivGain;
        }
        /// <summary>
        /// GetMaxGain
        /// </summary>
        /// <returns></returns>
        public override double GetMaxGain()
        {
            return AttnCoef.g_nMaxChdivGain;
        }
        /// <summary>
        /// GetGainIncrements
        /// </summary>
        /// <returns></returns>
        public override double GetGainIncrements()
        {
            // A 0.1 step matches the tenths stored by SetDataGain.
            return 0.1;
        }
        /// <summary>
        /// IsInverse
        /// </summary>
        /// <returns></returns>
        public bool IsInverse()
        {
            // Any non-zero stored polarity counts as inverted.
            if (GetPolarityData() == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// SetXoverPolarityInvert
        /// </summary>
        /// <param name="bInverse"></param>
        /// <returns></returns>
        public bool SetXoverPolarityInvert(bool bInverse)
        {
            // Order matters: the stored value is saved before Recalc so CalcCoef reads the new
            // polarity. The method returns true even when nothing changed.
            if (IsInverse() != bInverse)
            {
                //save new polarity state
                SetDataPolarity(bInverse);
                //recalc coef
                Recalc();
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_POLARITYIVERT);
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_POLARITYTEXT);
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_EQVALUE);
            }

            return true;
        }
        /// <summary>
        /// GetPolarityData
        /// </summary>
        /// <returns></returns>
        protected int GetPolarityData()
        {
            return GetInt32Value(TableOutParam.POLARITY, 0);
        }
        /// <summary>
        /// SetDataPolarity
        /// </summary>
        /// <param name="bInverse"></param>
        protected void SetDataPolarity(bool bInverse)
        {
            int nPolarityInverse;
            if (bInverse)
            {
                nPolarityInverse = 1;
            }
            else
            {
                nPolarityInverse = 0;
            }

            // Skips the write when the stored value already matches.
            if (GetPolarityData() != nPolarityInverse)
            {
                SetInt32Value(TableOutParam.POLARITY, nPolarityInverse);
            }
        }
        /// <summary>
        /// IsSelectableFreq
        /// </summary>
        /// <returns></returns>
        public override bool IsSelectableFreq()
        {
            // Together with GetFreq returning 0, this makes the gain point a gain-only control.
            return false;
        }

        /// <summary>
        /// IsSelectableGain
        /// </summary>
        /// <returns></returns>
        public override bool IsSelectableGain()
        {
            return true;
        }

        protected override double GetFreq()
        {
            return 0;
        }
        protected override bool GetFilterOnOff()
        {
            return true;
        }

        /// <summary>
        /// GetGainText
        /// </summary>
        /// <returns></returns>
        public override string GetGainText()
        {
            // One decimal place, matching the 0.1 step.
            return String.Format("{0:F1}", Gain);
        }

        /// <summary>
        /// ClearData
        /// </summary>
        public override void ClearData()
        {
            // Resets to gain 0 and normal polarity through the setters, so recalculation and
            // notifications happen only for values that actually change.
            SetGain(0);
            SetXoverPolarityInvert(false);
        }
        /// <summary>
        /// Paste
        /// </summary>
        /// <param name="objClipBoardData"></param>
        public override void Paste(object objClipBoardData)
        {
            // Data of any other type is ignored. Gain and polarity are written together as raw
            // integers, and this method itself does not recalculate or notify.
            DBXoverGainDelayEnt objMatrixClipBoardData = objClipBoardData as DBXoverGainDelayEnt;
            if (objMatrixClipBoardData != null)
            {
                Dictionary<string, object> dicValues = new Dictionary<string, object>();
                //Cross-Over Gain
                dicValues[TableMixedOutParam.GAIN] = objMatrixClipBoardData.GAIN;
                dicValues[TableMixedOutParam.POLARITY] = objMatrixClipBoardData.POLARITY;
                this.SetInt32Values(dicValues);
            }
        }
    }
}
