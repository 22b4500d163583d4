/*
 * Wraps one row of the DBFBSControl table in the dynamic database, keyed by unit and RID, and
 * exposes its display channel, send channel and command values for WPF binding. The command
 * methods write SENDCH and COMMAND together to start the auto mode, clear the dynamic mode or
 * clear the auto mode. The Is...Enabled flags work out button states from the connection state,
 * the stored command and a ratio kept only in memory. FBSControlObjCollection calls
 * OnNotifyDataChanged when a matching row is updated and OnChangedConenctState when the connection
 * changes. Both re-raise PropertyChanged for the derived properties, which are computed on each
 * read.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System.Runtime.CompilerServices;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// FBSControl 설정 모듈 클래스
    /// </summary>
    public class FBSControlObj : INotifyPropertyChanged
    {
        #region Public constant

        public static readonly string TableName = DataDynamic.TableName.DBFBSControl.ToString();

        #endregion

        #region Private member

        /// <summary>
        /// Held only in this object and never written to the table, so it starts at 0 and keeps
        /// IsStartAutoModeEnabled false until a caller sets a positive value.
        /// </summary>
        private int m_nRatio;

        #endregion

        #region Public constructor

        public FBSControlObj(UnitIDType nUnitID, int nRID)
        {
            try
            {
                this.UnitID = nUnitID;
                this.RID = nRID;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion

        #region Public property

        public UnitIDType UnitID { get; private set; }

        public int RID { get; private set; }

        public CHAREA ChArea { get { return CHAREA.AudioBus; } }

        public int Channel
        {
            get
            {
                return GetInt32Value("DISPCH", 0);
            }

            set
            {
                SetInt32Value("DISPCH", value);
            }
        }

        public int SendChannel
        {
            get
            {
                return GetInt32Value("SENDCH", 0);
            }
        }

        public int Ratio
        {
            get
            {
                return m_nRatio;
            }

            set
            {
                m_nRatio = value;
                // Ratio feeds IsStartAutoModeEnabled, so the binding on that flag is told to
                // re-read it.
                NotifyPropertyChange("IsStartAutoModeEnabled");
            }
        }

        public int Command
        {
            get
            {
                return GetInt32Value("COMMAND", 0);
            }
        }


        public string AutoModeLabel
        {
            get
            {
                // Command 1 shows "Stop"; 0, 2 and every other value show "Start".
                if (Command == 1) return "Stop";
                return "Start";
            }
        }


        public bool IsStartAutoModeEnabled
        {
            get
            {
                // Example: online with Command 2 and Ratio 5 gives true. Command 3 or 4 (written
                // by ClearDynamic and ClearAuto) gives false, and so does Ratio 0.
                if (DataDynamic.GetDB(UnitID).GetConnectState() != ConnectState.Online ||
                    Command > 2 || Ratio <= 0)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsClearAutoModeEnabled
        {
            get
            {
                // Allowed only while online and with no command pending, that is, COMMAND equal to
                // 0.
                if (DataDynamic.GetDB(UnitID).GetConnectState() != ConnectState.Online ||
                    Command != 0)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsClearDynamicModeEnabled
        {
            get
            {
                if (DataDynamic.GetDB(UnitID).GetConnectState() != ConnectState.Online ||
                    Command != 0)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Public method

        protected virtual int GetInt32Value(string sParam, int nDefaultValue)
        {
            // Each read goes straight to the database and is not caught, so a failure reaches the
            // property getter.
            return DataDynamic.GetDB(UnitID).GetInt32Value(this.GetTableName(), sParam, nDefaultValue, RID);
        }
        protected virtual void SetInt32Value(string sParam, int nValue)
        {
            // Failures are logged and swallowed, so a setter such as Channel gives the caller no
            // sign that the write failed.
            try
            {
                DataDynamic.GetDB(UnitID).SetInt32Value(this.GetTableName(), sParam, nValue, RID);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void NotifyPropertyChange(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        /// <summary>
        /// DB 테이블명 반환
        /// </summary>
        protected string GetTableName()
        {
            return TableName;
        }

        /// <summary>
        /// 접속 상태 변경 통지시 처리
        /// </summary>
        /// <param name="csNew">접속 결과</param>
        public void OnChangedConenctState(ConnectState csNew)
        {
            if (csNew == ConnectState.Offline)
            {
                // Going offline resets SENDCH and COMMAND to 0 before the flags are re-read.
                ClearCommand();
            }
            this.NotifyPropertyChange("IsStartAutoModeEnabled");
            this.NotifyPropertyChange("IsClearAutoModeEnabled");
            this.NotifyPropertyChange("IsClearDynamicModeEnabled");
        }

        /// <summary>
        /// Node 데이터 변경 통지시 처리
        /// </summary>
        /// <param name="state">Rows Updating State</param>
        public void OnNotifyDataChanged(object state)
        {
            this.NotifyPropertyChange("AutoModeLabel");
            this.NotifyPropertyChange("IsStartAutoModeEnabled");
            this.NotifyPropertyChange("IsClearAutoModeEnabled");
            this.NotifyPropertyChange("IsClearDynamicModeEnabled");
        }

        /// <summary>
        /// Command 초기화
        /// </summary>
        public void ClearCommand()
        {
            Dictionary<string, object> objDbParamValues = new Dictionary<string, object>();
            objDbParamValues["SENDCH"] = 0;
            objDbParamValues["COMMAND"] = 0;
            DataDynamic.GetDB(UnitID).SetInt32Values(GetTableName(), objDbParamValues, null);
        }
        #endregion

        #region Command Method

        public void StartAutoMode()
        {
            Dictionary<string, object> objDbParamValues = new Dictionary<string, object>();
            objDbParamValues["SENDCH"] = Channel;
            // Toggles the command. When COMMAND is 1 the first test fails and the else branch
            // writes 2; for 0, 2, 3 or 4 it writes 1. SENDCH is set to the current display channel
            // in the same batch write.
            if (Command != 1)
            {
                objDbParamValues["COMMAND"] = 1;
                DataDynamic.GetDB(UnitID).SetInt32Values(GetTableName(), objDbParamValues, null);
            }
            else if (Command != 2)
            {
                objDbParamValues["COMMAND"] = 2;
                DataDynamic.GetDB(UnitID).SetInt32Values(GetTableName(), objDbParamValues, null);
            }
        }


        public void ClearDynamic()
        {
            Dictionary<string, object> objDbParamValues = new Dictionary<string, object>();
            objDbParamValues["SENDCH"] = Channel;
            // Command 3 here and 4 in ClearAuto both exceed 2. That disables StartAutoMode and
            // both clear buttons until COMMAND is set back, for example by ClearCommand.
            objDbParamValues["COMMAND"] = 3;
            DataDynamic.GetDB(UnitID).SetInt32Values(GetTableName(), objDbParamValues, null);
        }

        public void ClearAuto()
        {
            Dictionary<string, object> objDbParamValues = new Dictionary<string, object>();
            objDbParamValues["SENDCH"] = Channel;
            objDbParamValues["COMMAND"] = 4;
            DataDynamic.GetDB(UnitID).SetInt32Values(GetTableName(), objDbParamValues, null);
        }
        #endregion

        #region Event

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
