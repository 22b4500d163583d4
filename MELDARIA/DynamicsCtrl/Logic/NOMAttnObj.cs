/*
 * Holds the automix attenuation record for one automix group (A to D), showing the group and a 0
 * to 20 attenuation as notifying properties. The group also keys the record, because GetWhereObj
 * selects by AUTOMIXGROUP. Channel area, channel and grouping number are fixed at None, 0 and 0,
 * and the box type is fixed at IN_AUTOMIX. After a reload, only the attenuation notices are
 * raised.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.DynamicsCtrl.Logic.Properties;

namespace MELDARIA.DynamicsCtrl.Logic
{
    /// <summary>
    /// class NOMAttnObj
    /// </summary>
    public class NOMAttnObj : ParamBaseObj
    {
        /// <summary>
        /// Table enum entry; its name string is cached in TableName for GetTableName.
        /// </summary>
        private const DataParam.TableName TableType = DataParam.TableName.DBNOMAttn;
        public static readonly string TableName = TableType.ToString();

        #region Constructors
        /// <summary>
        /// コンストラクタ。NOMAttnObjを生成
        /// </summary>
        /// <param name="nUnitID">ユニット ID。</param>
        /// <param name="nRID">レコード ID。</param>
        public NOMAttnObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {
        }
        #endregion Constructors

        #region Properties
        #region Group
        /// <summary>
        /// A、B、C、D
        /// </summary>
        public enum AutomixGroup
        {
            /// <summary>
            /// A is 0 through D is 3, matching the AUTOMIXGROUP column integer.
            /// </summary>
            A, B, C, D,
        }

        /// <summary>
        /// Automix Group
        /// </summary>
        public AutomixGroup Group
        {
            get
            {
                // Plain cast with no range check; a stored integer outside 0..3 yields an unnamed
                // value, which GroupText prints as digits.
                return (AutomixGroup)this.GetInt32Value("AUTOMIXGROUP", 0);
            }
            set
            {
                // Written without clamping; also changes the key that GetWhereObj returns.
                this.SetInt32Value("AUTOMIXGROUP", (int)value);
                NotifyPropertyChange("Group");
                NotifyPropertyChange("GroupText");
            }
        }
        public string GroupText
        {
            get { return Group.ToString(); }
        }
        #endregion //Group

        #region Attn
        /// <summary>
        /// Attn(0dB-20dB)
        /// Enum　0dB-20dB
        /// </summary>
        public int Attn
        {
            get
            {
                return this.GetInt32Value("ATTN", 0);
            }
            set
            {
                // Clamps to 0..20, so -3 stores 0 and 25 stores 20.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 20)
                {
                    value = 20;
                }
                this.SetInt32Value("ATTN", value);
                NotifyPropertyChange("Attn");
                NotifyPropertyChange("AttnText");
            }
        }
        public string AttnText
        {
            get { return string.Format("{0}", Attn);}
        }
        #endregion //Attn
        #endregion Properties

        #region ParamBaseObj
        /// <summary>
        /// Overridable method. CHAREAを取得。
        /// </summary>
        /// <returns>CHAREA。</returns>
        protected override CHAREA GetChArea()
        {
            // Fixed values: this record is not tied to a channel area or channel.
            return CHAREA.None;
        }

        /// <summary>
        /// Overridable method. ChannelをRIDを取得。
        /// </summary>
        /// <returns>0。</returns>
        protected override int GetChannel()
        {
            return 0;
        }

        /// <summary>
        /// BOXTYPEを取得します。
        /// </summary>
        /// <returns>BOXTYPE。</returns>
        protected override BOXTYPE GetBoxType()
        {
            // Always reports the input automix box, whatever the group.
            return BOXTYPE.IN_AUTOMIX;
        }

        /// <summary>
        /// Box毎のグルーピング番号を取得します。
        /// </summary>
        /// <returns>0。</returns>
        public override int GetGroupingNo()
        {
            return 0;
        }

        /// <summary>
        /// Overridable method. Table名を取得。
        /// </summary>
        /// <returns>Table名。</returns>
        protected override string GetTableName()
        {
            return TableName;
        }

        /// <summary>
        /// 表示データをDBから取得後の処理
        /// </summary>
        /// <param name="state"></param>
        public override void OnNotifyDataChanged(object state)
        {
            // Only Attn is refreshed here; Group and GroupText get no notice after a reload.
            NotifyPropertyChange("Attn");
            NotifyPropertyChange("AttnText");
        }

        /// <summary>
        /// WHERE 句に使用するパラメータ群を取得します。
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            // New dictionary on each call, keyed by the current Group value (the enum itself, not
            // its integer).
            Dictionary<string, object> where = new Dictionary<string, object>();
            where["AUTOMIXGROUP"] = this.Group;

            return where;
        }
        #endregion //ParamBaseObj
    }

}
