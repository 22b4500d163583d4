/*
 * Adapts one row of the DBFBS parameter table to the shared EQ point type, located by channel and
 * EORDER. The point always reports a PEQ filter and decodes FREQ, GAIN and QINDEX through the base
 * conversion helpers. The MODE column chooses between bypass, auto and manual behaviour: bypass
 * blocks frequency, gain and Q selection, and the mode also picks the ModeText label. Editing,
 * focus and visibility are all reported off, and a filter-type change is accepted without writing
 * anything. OnNotifyDataChanged recomputes the point and refreshes its text bindings when the row
 * changes.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// FBS POINT 설정 모듈 클래스
    /// </summary>
    public class FBSPointObj : EQPointObj
    {
        private const DataParam.TableName TableType = DataParam.TableName.DBFBS;
        
        #region Public constant

        public static readonly string TableName = DataParam.TableName.DBFBS.ToString();

        #endregion

        #region Public constructor

        public FBSPointObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {
        }

        #endregion

        #region Public property

        public string ModeText
        {
            get
            {
                // MODE AUTO shows "Auto" and MANUAL shows "Dynamic"; BYPASS and any other value
                // fall through to the dashes.
                switch (GetFilterMode())
                {
                    case (int)FILTERMODE.AUTO:
                        return "Auto";                    
                    case (int)FILTERMODE.MANUAL:
                        return "Dynamic";
                    default:
                        return "-----";
                }
            }
        }
        #endregion

        #region Public method

        /// <summary>
        /// Overrided. Node 데이터 변경 통지시 처리
        /// </summary>
        /// <param name="state">Rows Updating State</param>
        public override void OnNotifyDataChanged(object state)
        {
            try
            {
                // Recalc is called before the notifications, so the bindings re-read after it. Any
                // exception is logged and not rethrown.
                this.Recalc();
                this.NotifyPropertyChange("EQValue");
                this.NotifyPropertyChange("ModeText");
                this.NotifyPropertyChange("FreqText");
                this.NotifyPropertyChange("GainText");
                this.NotifyPropertyChange("QText");

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Overrided. 해당 영역 반환
        /// </summary>
        protected override CHAREA GetChArea()
        {
            return CHAREA.AudioBus;
        }

        /// <summary>
        /// Overrided. 해당 Grouping 순서 번호 반환
        /// </summary>
        public override int GetGroupingNo()
        {
            return 0;
        }

        /// <summary>
        /// Overrided. 필터 종류를 파라메터에 담여 반환한다.
        /// </summary>
        protected override int GetFilterTypeData()
        {
            // FBS points always report PEQ as their filter kind.
            return Convert.ToInt32(FILTERKIND.PEQ);
        }

        /// <summary>
        /// Overrided. 필터 ON/OFF를 파라메터에 담여 반환한다.
        /// </summary>
        protected override bool GetFilterOnOff()
        {
            // Always reported as off, whatever MODE holds.
            return false;
        }

        protected int GetFilterMode()
        {
            return GetInt32Value("MODE", 0);
        }

        /// <summary>
        /// Overrided. 주파수를 변경할 수 있는가
        /// </summary>
        public override bool IsSelectableFreq()
        {
            // Bypass blocks frequency selection; AUTO and MANUAL defer to the base EQ rules.
            if (GetFilterMode() == (int)FILTERMODE.BYPASS) return false;
            return base.IsSelectableFreq();
        }

        /// <summary>
        /// Overrided. 게인을 변경할 수 있는가
        /// </summary>
        public override bool IsSelectableGain()
        {
            if (GetFilterMode() == (int)FILTERMODE.BYPASS) return false;
            return base.IsSelectableGain();
        }

        /// <summary>
        /// Overrided. Q Value을 변경할 수 있는가
        /// </summary>
        public override bool IsSelectableQ()
        {
            if (GetFilterMode() == (int)FILTERMODE.BYPASS) return false;
            return base.IsSelectableQ();
        }

        /// <summary>
        /// Overrided. 파라메터를 편집할 수 있는가
        /// </summary>
        public override bool IsEnableEdit()
        {
            return false;
        }

        /// <summary>
        /// Overrided. DB 테이블명 반환
        /// </summary>
        protected override string GetTableName()
        {
            return TableName;
        }

        /// <summary>
        /// Overrided. 해당 WHERE문 필드 Collection 반환
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            Dictionary<string, object> objWhereObj = new Dictionary<string, object>();
            objWhereObj["CH"] = this.Channel;
            // EORDER separates the several points that share a channel, since CreateFBSChnlObj
            // builds one point per RID found for that CH.
            objWhereObj["EORDER"] = GetEOrder();
            return objWhereObj;
        }

        /// <summary>
        /// Overrided. 포커스 속성 정보를 반환
        /// </summary>
        public override bool IsFocusEnabled()
        {
            return false;
        }

        /// <summary>
        /// Overrided. 필터 종류를 변경한다.
        /// </summary>
        public override bool SetFilterType(int nFilterType)
        {
            // Reports success without changing anything, since the filter kind is fixed to PEQ.
            return true;
        }

        /// <summary>
        /// Overrided. 자리 정보를 반환
        /// </summary>
        public override void GetLocationInfo(ref CHAREA nChArea, ref int nChannel, ref BOXTYPE nBoxType)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["CH"] = 0;
            param["BOXNO"] = 0;

            // Reads CH and BOXNO of this row, with 0 as each default, by position in the order the
            // keys were added.
            int[] arrParams = GetInt32Values(param);
            nChannel = arrParams[0];
            nBoxType = (BOXTYPE)arrParams[1];
        }

        public override EQParam GetEQParam()
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["FREQ"] = 10000;
            param["GAIN"] = 0;
            param["QINDEX"] = 0;
            param["MODE"] = 0;

            // The array is read by position, so indexes 0 to 3 match FREQ, GAIN, QINDEX and MODE
            // in the order they were added. The numbers in the dictionary are the defaults passed
            // with each key.
            int[] arrParams = GetInt32Values(param);

            EQParam eqParam = new EQParam();
            // The filter kind is fixed to PEQ, matching GetFilterTypeData.
            eqParam.fkFilter = FILTERKIND.PEQ;
            eqParam.dFreq = GetFreq(arrParams[0]);
            eqParam.dGain = GetGain(arrParams[1]);
            eqParam.dQValue = GetQValue(FILTERKIND.PEQ, arrParams[2]);
            // MODE is passed through as the raw stored value, unlike the three converted fields.
            eqParam.nFilterMode = arrParams[3];
            return eqParam;
        }

        public override double GetGainIncrements()
        {
            // The increment setting comes from the shared EQSettings instance, so it is the same
            // for every point that reads it.
            return EQSettings.GetInstance().IsGainIncrements;
        }
        public override bool IsEnableOctaveDisp()
        {
            return true;
        }
        public override bool IsMovableToOtherBox()
        {
            return true;
        }
        public override bool IsWorking()
        {
            // A point counts as working only when its gain is nonzero, so a gain of exactly 0.0 is
            // treated as idle whatever its MODE.
            if (GetGain() == 0.0f)
                return false;
            return true;
        }

        public override bool IsVisible()
        {
            return false;
        }
        public override void ClearData()
        {
            // Resets the row to BYPASS, which also makes IsSelectableFreq, IsSelectableGain and
            // IsSelectableQ return false, and then writes the reset frequency, gain and Q index.
            SetInt32Value("MODE", (int)FILTERMODE.BYPASS);
            SetFreqGain(10000000.0, 0.0);
            SetQIndex(94);
        }
        public override void Paste(object objClipBoardData)
        {
            // Only DBFBSEnt data is pasted. The four fields go to the table in one batch write,
            // and other clipboard types are ignored.
            DBFBSEnt ent = objClipBoardData as DBFBSEnt;
            if (ent != null)
            {
                Dictionary<string, object> objDbParamValues = new Dictionary<string, object>();
                objDbParamValues["MODE"] = ent.MODE;
                objDbParamValues["FREQ"] = ent.FREQ;
                objDbParamValues["GAIN"] = ent.GAIN;
                objDbParamValues["QINDEX"] = ent.QINDEX;
                this.SetInt32Values(objDbParamValues);
            }
        }

        #endregion
    }
}
