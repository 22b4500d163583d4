/*
 * Represents one row of the DBFBSMode parameter table, selected by channel, holding the
 * dynamic-mode switch and a ratio for an FBS bus. Reads and writes go through the ParamBaseObj
 * value helpers. The property setters write to the table and then raise PropertyChanged for the
 * value and its text form. OnNotifyDataChanged raises the same four notifications when
 * FBSModeObjCollection sees the row updated.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// FBS MODE 설정 모듈 클래스
    /// </summary>
    public class FBSModeObj : ParamBaseObj
    {
        #region Public constant

        public static readonly string TableName = DataParam.TableName.DBFBSMode.ToString();
        /// <summary>
        /// Indexed directly by the stored RATIO, so RATIO 3 shows "3 : 9". The table has ten
        /// entries, so only RATIO 0 to 9 map to a string.
        /// </summary>
        public static readonly string[] tbRatioString = { "0 : 12", "1 : 11", "2 : 10", "3 : 9", "4 : 8", "5 : 7", "6 : 6", "7 : 5", "8 : 4", "9 : 3"};
        #endregion

        #region Public constructor

        public FBSModeObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {
        }

        #endregion

        #region Public property

        public bool IsEnabled
        {
            get
            {
                // Any nonzero ENABLED counts as enabled; FBSModeObjCollection returns only enabled
                // rows from its queries.
                if (GetInt32Value("ENABLED", 0) != 0) return true;
                return false;
            }
        }

        public bool IsDynamicModeOn
        {
            get
            {
                return GetDynamicModeOn();
            }

            set
            {
                SetDynamicModeOn(value);
                this.NotifyPropertyChange("IsDynamicModeOn");
                this.NotifyPropertyChange("IsDynamicModeOnString");
            }
        }

        public string IsDynamicModeOnString
        {
            get
            {
                if (IsDynamicModeOn == false)
                    return "OFF";
                return "ON";
            }
        }

        public int Ratio
        {
            get
            {
                return GetRatio();
            }
            set
            {
                SetRatio(value);
                this.NotifyPropertyChange("Ratio");
                this.NotifyPropertyChange("RatioString");
            }
        }

        public string RatioString
        {
            get
            {
                return GetRatioString();
            }

        }
        #endregion

        #region Public method

        /// <summary>
        /// Overrided. DB 테이블명 반환
        /// </summary>
        protected override string GetTableName()
        {
            return TableName;
        }

        /// <summary>
        /// Overrided. Node 데이터 변경 통지시 처리
        /// </summary>
        /// <param name="state">Rows Updating State</param>
        public override void OnNotifyDataChanged(object state)
        {
            // Raised for every tracked property, since the updated row may have changed either
            // field.
            this.NotifyPropertyChange("IsDynamicModeOn");
            this.NotifyPropertyChange("IsDynamicModeOnString");

            this.NotifyPropertyChange("Ratio");
            this.NotifyPropertyChange("RatioString");
        }

        /// <summary>
        /// Overrided. 해당 영역 반환
        /// </summary>
        protected override CHAREA GetChArea()
        {
            return CHAREA.AudioBus;
        }

        /// <summary>
        /// Overrided. 해당 BOX Type 반환
        /// </summary>
        protected override BOXTYPE GetBoxType()
        {
            return BOXTYPE.BUS_FBS;
        }

        /// <summary>
        /// Overrided. 해당 Grouping 순서 번호 반환
        /// </summary>
        public override int GetGroupingNo()
        {
            return 0;
        }

        /// <summary>
        /// Overrided. 해당 WHERE문 필드 Collection 반환
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            Dictionary<string, object> objWhereObj = new Dictionary<string, object>();
            // The where set holds only CH, unlike FBSPointObj, which adds EORDER.
            objWhereObj["CH"] = Channel;
            return objWhereObj;
        }

        public bool GetDynamicModeOn()
        {
            if (GetInt32Value("DYNAMICMODE", 0) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void SetDynamicModeOn(bool bDynamicModeOn)
        {
            // Stored as 1 or 0; GetDynamicModeOn treats any nonzero value as on.
            SetInt32Value("DYNAMICMODE", bDynamicModeOn ? 1 : 0);
        }

        public int GetRatio()
        {
            return GetInt32Value("RATIO", 0);
        }

        public void SetRatio(int nRatio)
        {
            SetInt32Value("RATIO", nRatio);
        }

        public string GetRatioString()
        {
            // A RATIO below 0 or above 9 would throw IndexOutOfRangeException here and from the
            // RatioString getter.
            return tbRatioString[GetRatio()];
        }

        public void ClearData()
        {
            // Calls the set methods rather than the properties, so no PropertyChanged is raised
            // here; afterwards RatioString reads "7 : 5".
            SetDynamicModeOn(false);
            SetRatio(7);
        }
        public void Paste(object objClipBoardData)
        {
            // Clipboard data of any other type is ignored. Both fields go to the table in a single
            // batch write, and no notification is raised here.
            DBFBSModeEnt ent = objClipBoardData as DBFBSModeEnt;
            if (ent != null)
            {
                Dictionary<string, object> objDbParamValues = new Dictionary<string, object>();
                objDbParamValues["DYNAMICMODE"] = ent.DYNAMICMODE;
                objDbParamValues["RATIO"] = ent.RATIO;
                SetInt32Values(objDbParamValues);

            }
        }
        #endregion
    }
}
