/*
 * Wraps the DELAY and DELAYON fields of a crossover gain/delay record as a point, and exposes them
 * through IDelayObj so delay controls can drive it. Writes go through SetDataDelay, which skips
 * unchanged values, recalculates the DelayCoef built in CreateEQCoef, and raises the delay and EQ
 * change notifications. IncDelay and DecDelay clamp the result to 0..GetMaxDelayTap(). Frequency,
 * EOrder and filter on/off return fixed values because the point has no filter shape. Paste writes
 * both stored fields at once from a DBXoverGainDelayEnt.
 */
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.DelayCtrl.Logic;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// implement class for XOVCHGDLY Object
    ///  IDelayObj Interface to support TNWDelayCtrl init as master control
    /// </summary>
    public class XoverDelayObj : EQPointObj,IDelayObj
    {
        /// <summary>
        /// Identical to XoverGainObj.TableName, which is why XoverChnlObj keeps gain and delay
        /// points in one list.
        /// </summary>
        public static readonly string TableName = DataParam.TableName.DBXoverGainDelay.ToString();
        private const DataParam.TableName TableType = DataParam.TableName.DBXoverGainDelay;
        /// <summary>
        /// The same object as the base m_eqCoef, held with its concrete type so CalcCoef can pass
        /// the delay value.
        /// </summary>
        protected DelayCoef m_coefDelay;
        /// <summary>
        /// constructor
        /// </summary>
        public XoverDelayObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {
        }

        /// <summary>
        /// IsEnabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Delay
        /// </summary>
        public int Delay
        {
            get
            {
                // The raw stored DELAY value, with 0 as the fallback passed to GetInt32Value.
                return GetDelayData();
            }
            set
            {
                // The setter drops SetDataDelay's result, and assigning the current value does
                // nothing.
                SetDataDelay(value);
            }
        }

        /// <summary>
        /// DelayText
        /// </summary>
        public string DelayText
        {
            get
            {
                // DelayText is always shown in milliseconds, while DistanceText uses the unit
                // currently chosen in the DelaySettings singleton.
                return DelayHelper.GetDelayString(Delay, DELAYUNIT.ms);
            }
        }
        /// <summary>
        /// DistanceText
        /// </summary>
        public string DistanceText
        {
            get
            {
                return DelayHelper.GetDelayString(Delay, DelaySettings.GetInstance().DelayUnit);
            }
        }
        /// <summary>
        /// IsDelayOn
        /// </summary>
        public bool IsDelayOn
        {
            get
            {
                // Any non-zero stored value counts as on.
                if (GetInt32Value(TableOutParam.DELAYON, 0) == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                // Stores 1 for on and 0 for off, then notifies both the flag and its text.
                SetInt32Value(TableOutParam.DELAYON, (int)((value) ? 1 : 0));
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_DELAYON);
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_DELAYONOFFTEXT);
            }
        }
        /// <summary>
        /// DelayOnOffText
        /// </summary>
        public string DelayOnOffText
        {
            get
            {
                if (!this.IsDelayOn)
                {
                    return "Off";
                }
                else
                {
                    return "On";
                }
            }
        }
        /// <summary>
        /// DelayNameObj
        /// </summary>
        public NameBaseObj DelayNameObj
        {
            get
            {
                // Delay controls see the point's own base name object.
                return NameObj;
            }
        }
        /// <summary>
        /// IsDelayStereo
        /// </summary>
        public bool IsDelayStereo
        {
            get
            {
                return IsStereo;
            }
        }
        /// <summary>
        /// CreateEQCoef
        /// </summary>
        protected override void CreateEQCoef()
        {
            // Both fields must be set here, because CalcCoef uses the typed field and the base
            // class uses m_eqCoef.
            m_coefDelay = new DelayCoef();
            m_eqCoef = m_coefDelay;
        }
        /// <summary>
        /// CalcCoef
        /// </summary>
        protected override void CalcCoef()
        {
            // Only the delay amount feeds the coefficient, and DELAYON is not passed.
            m_coefDelay.Calc(Delay);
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
            return FILTERKIND.Delay;
        }

        /// <summary>
        /// GetFilterType
        /// </summary>
        /// <returns></returns>
        protected override int GetFilterType()
        {
            // The filter type is the numeric value of FILTERKIND.Delay.
            return System.Convert.ToInt32(GetFilterKind());
        }

        /// <summary>
        /// GetFreq
        /// </summary>
        /// <returns></returns>
        protected override double GetFreq()
        {
            return 20.0;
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
        /// OnNotifyDataChanged
        /// </summary>
        /// <param name="state"></param>
        public override void OnNotifyDataChanged(object state)
        {
            // Unlike XoverGainObj, this override does not call the base handler. It recalculates
            // and then refreshes the delay texts and the EQ value.
            Recalc();
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_DELAYTEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_DISTANCETEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_DELAYONOFFTEXT);
            NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_EQVALUE);
        }

        /// <summary>
        /// GetDelayData
        /// </summary>
        /// <returns></returns>
        protected int GetDelayData()
        {
            return GetInt32Value(TableOutParam.DELAY, 0);
        }

        /// <summary>
        /// SetDataDelay
        /// </summary>
        /// <param name="nNewDelaytap"></param>
        /// <returns></returns>
        protected bool SetDataDelay(int nNewDelaytap)
        {
            // Writes only when the value differs, returning false with no recalculation or
            // notification otherwise. No range check happens here.
            if (GetDelayData() != nNewDelaytap)
            {
                SetInt32Value(TableOutParam.DELAY, nNewDelaytap);
                Recalc();
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_DELAYTEXT);
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_DISTANCETEXT);
                NotifyPropertyChange(NOTIFYECOBJPROPERTYNAMES_EQVALUE);
                return true;
            }
            return false;
        }

        /// <summary>
        /// IncDelay
        /// </summary>
        /// <param name="nDelta"></param>
        /// <returns></returns>
        public bool IncDelay(int nDelta)
        {
            // Caps at the maximum. For example, 65200 + 100 = 65300 becomes 65279.
            int nValue = GetDelayData();
            nValue += nDelta;
            if (nValue > GetMaxDelayTap())
            {
                nValue = GetMaxDelayTap();
            }
            // Returns false when the clamped value equals the current one, for example when the
            // delay is already at the maximum.
            if (GetDelayData() != nValue)
            {
                SetDataDelay(nValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// DecDelay
        /// </summary>
        /// <param name="nDelta"></param>
        /// <returns></returns>
        public bool DecDelay(int nDelta)
        {
            // Floors at zero. For example, 30 - 50 becomes 0.
            int nValue = GetDelayData();
            nValue -= nDelta;
            if (nValue < 0)
            {
                nValue = 0;
            }
            if (GetDelayData() != nValue)
            {
                SetDataDelay(nValue);
                return true;
            }
            return false;
        }
        /// <summary>
        /// GetMaxDelayTap
        /// </summary>
        /// <returns></returns>
        public int GetMaxDelayTap()
        {
            return 65279;
        }

        /// <summary>
        /// GetFilterOnOff
        /// </summary>
        /// <returns></returns>
        protected override bool GetFilterOnOff()
        {
            return true;
        }
       
        /// <summary>
        /// ClearData
        /// </summary>
        public override void ClearData()
        {
            //Crossover Delay point
            Delay = 0;
            // Each assignment goes through its setter, so the coefficient and the notifications
            // follow the usual paths.
            IsDelayOn = false;
        }
        /// <summary>
        /// Paste
        /// </summary>
        /// <param name="objClipBoardData"></param>
        public override void Paste(object objClipBoardData)
        {
            // Data of any other type is ignored. Both fields are written in one SetInt32Values
            // call, and this method itself does not recalculate or notify.
            DBXoverGainDelayEnt objMatrixClipBoardData = objClipBoardData as DBXoverGainDelayEnt;
            if (objMatrixClipBoardData != null)
            {
                Dictionary<string, object> dicValues = new Dictionary<string, object>();
                //Cross-Over Delay
                dicValues[TableOutParam.DELAY] = objMatrixClipBoardData.DELAY;
                dicValues[TableOutParam.DELAYON] = objMatrixClipBoardData.DELAYON;
                this.SetInt32Values(dicValues);
            }
        }
        /// <summary>
        /// The explicit IDelayObj members below only forward to the matching base members and are
        /// visible only through the interface.
        /// </summary>
        void IDelayObj.NotifyPropertyChange(string sProptyName)
        {
            NotifyPropertyChange(sProptyName);
        }

        DBEntity IDelayObj.GetDBEntity()
        {
            return GetDBEntity();
        }

        UnitIDType IDelayObj.UnitID
        {
            get { return UnitID; }
        }

        BOXTYPE IDelayObj.BoxType
        {
            get { return BoxType; }
        }
    }
}
