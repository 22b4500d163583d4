/*
 * Wraps one row of the mute table for a unit, identified by unit ID and RID, and exposes its
 * MUTEON column as a bool (IsMutingOn) and as display text (IsMutingOnString). Reads and writes go
 * through the base class's GetInt32Value, SetInt32Value and SetInt32Values. Both the IsMutingOn
 * setter and OnNotifyDataChanged raise change notifications for the pair of properties, so a bound
 * view refreshes whether the change comes from this object or from a database update. Paste copies
 * only the mute state from a DBMuteEnt clipboard entry.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;
using MELDARIA.LANVEMEX.Data;

#endregion


namespace MELDARIA.FaderCtrl.Logic
{
    public class MuteObj : ParamBaseObj
    {
        #region Constructor

        public MuteObj(UnitIDType nUnitID, int nRID):base(nUnitID,nRID)
        {
        }

        #endregion



        #region props
        public bool IsEnabled
        {
            get {
                // ENABLED is read with 0 as the default, and any nonzero value counts as enabled.
                if (GetInt32Value("ENABLED", 0) != 0)
                {
                    return true;
                }
                return false;
                }
        }

        public bool IsMutingOn
        {
            get { return GetMute(); }
            set
            {
                SetMute(value);
                

                //屬性變更
                NotifyPropertyChange("IsMutingOn");
                // IsMutingOnString is derived from the same column, so it must also be notified or
                // its bound text would stay stale.
                NotifyPropertyChange("IsMutingOnString");
            }
        }

        public string IsMutingOnString
        {
            get { 
                // Returns "Mute" when the mute flag is set and "--" otherwise.
                if (GetMute())
                {
                    return "Mute";
                }
                return "--";
            }
        }
        
        #endregion

        /// <summary>
        /// The table name is the text of the DBMute enum member.
        /// </summary>
        public static readonly string TableName = DataParam.TableName.DBMute.ToString();

        #region overrides
        protected override string GetTableName()
        {
            return TableName;
        }

        /// <summary>
        /// Called when [notify data changed].
        /// </summary>
        /// <param name="state">The state.</param>
        public override void OnNotifyDataChanged(object state)
        {
            //屬性變更
            NotifyPropertyChange("IsMutingOn");
            NotifyPropertyChange("IsMutingOnString");
        }

        /// <summary>
        /// 取得 Channel 的群組代號。(防止 F2 去調整另一群組的設備。)
        /// 不存在、Trim fader、Unknow Channel Area 則回傳 0。
        /// </summary>
        /// <returns></returns>
        public override int GetGroupingNo()
        {
            // Mute objects always report grouping number 0.
            return 0;
        }

        /// <summary>
        /// Determines whether [is using stereo].
        /// </summary>
        /// <returns></returns>
        public override bool IsUsingStereo()
        {
            return false;
        }

        protected override MELDARIA.LANVEMEX.Data.BOXTYPE GetBoxType()
        {
            return MELDARIA.LANVEMEX.Data.BOXTYPE.OUT_MUTE;
        }

        /// <summary>
        /// The row is selected by unit, channel area and channel rather than by RID.
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            Dictionary<string, object> wheres = new Dictionary<string, object>();
            wheres["UNITID"] = UnitID;
            wheres["CHAREA"] = ChArea;
            wheres["CH"] = Channel;
            return wheres;
        }


        #endregion



        #region Methods


        public bool GetMute()
        {
            // Reads MUTEON with 0 as the default; any nonzero value counts as muted.
            if (GetInt32Value("MUTEON", 0) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void SetMute(bool bOn)
        {
            // Stores true as 1 and false as 0. This method raises no property notification itself;
            // IsMutingOn's setter does that.
            SetInt32Value("MUTEON", bOn ? 1 : 0);
        }

        public void ClearData()
        {
            // Clearing only resets the mute flag to 0.
            SetMute(false);
        }


        public void Paste(object objClipBoardData)
        {
            // Null input or data that is not a DBMuteEnt is ignored without error.
            DBMuteEnt dbMute = objClipBoardData as DBMuteEnt;
            if (dbMute != null)
            {
                Dictionary<string, object> wheres = new Dictionary<string, object>();
                wheres["MUTEON"] = dbMute.MUTEON;


                // Only MUTEON is copied. No property-change notification is raised here.
                SetInt32Values(wheres);
            }
        }

        #endregion
    }
}
