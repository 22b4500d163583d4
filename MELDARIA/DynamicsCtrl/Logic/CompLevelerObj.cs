/*
 * Holds one compressor/leveler record and exposes its integer columns as clamped, notifying
 * properties for display binding. Each numeric setter clamps its value, writes the column through
 * SetInt32Value, and raises change notices for the value and its Text twin. Most Text getters turn
 * a stored index into a label from the static tables, e.g. C_RATIO 6 shows "2:1". TYPENO selects
 * compressor or leveler mode, and switching modes resets every parameter through SetDefault.
 * OnNotifyDataChanged refreshes only the properties of the active mode after a reload, and Paste
 * writes a whole copied record at once.
 */
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.DynamicsCtrl.Logic.Properties;

namespace MELDARIA.DynamicsCtrl.Logic
{
    /// <summary>
    /// クラスCompLevelerObj
    /// </summary>
    public class CompLevelerObj : ParamBaseObj
    {
        /// <summary>
        /// Table enum entry for this record; its name string is cached in TableName and returned by
        /// GetTableName.
        /// </summary>
        private const DataParam.TableName TableType = DataParam.TableName.DBCompLeveler;
        /// <summary>
        /// ToString on an enum member yields the member name, so this is "DBCompLeveler".
        /// </summary>
        public static readonly string TableName = TableType.ToString();
        /// <summary>
        /// Clamp bounds for CompThresh: a set of 25 stores 20 and a set of -30 stores -20.
        /// </summary>
        public const int MAX_COMP_THRESH = 20;
        public const int MIN_COMP_THRESH = -20;
        /// <summary>
        /// Clamp bounds for CompGain; the minimum -70 is also the value CompGainText shows as minus
        /// infinity.
        /// </summary>
        public const int MAX_COMP_GAIN = 10;
        public const int MIN_COMP_GAIN = -70;
        /// <summary>
        /// Clamp bounds for LevelerTargetLevel.
        /// </summary>
        public const int MAX_TARGET_LEVEL = 10;
        public const int MIN_TARGET_LEVEL = -20;
        /// <summary>
        /// Clamp bounds for LevelerMaxGain; the lower bound is 0, so this gain cannot go negative.
        /// </summary>
        public const int MAX_LEVELER_GAIN = 20;
        public const int MIN_LEVELER_GAIN = 0;

        /// <summary>
        /// Ratioパラメータ設定範囲
        /// </summary>
        public static readonly string[] tbRatio = {
                                        "1:1", "1.1:1", "1.2:1", "1.3:1", "1.5:1",
                                        "1.7:1", "2:1", "2.3:1", "2.6:1", "3:1",
                                        "4:1", "7:1", "8:1", "10:1", "12:1",
                                        "20:1", "Inf.:1"
                                 };
        // valueの配列tbRatio[i]の値
        public static readonly double[] tbRatioValue = {
                                        1, 1/1.1, 1/1.2, 1/1.3, 1/1.5,
                                        1/1.7, 1.0/2, 1/2.3, 1/2.6, 1.0/3,
                                        1.0/4, 0.14285714285714285, 0.125, 1.0/10, 1.0/12,
                                        0.05, 0
                                 };
        /// <summary>
        /// Knee Typeパラメータ設定範囲
        /// </summary>
        public static readonly string[] tbKneeType = {
                                    "Hard", "Soft1", "Soft2",
                             };
        /// <summary>
        /// Attack 設定範囲
        /// </summary>
        public static readonly string[] tbCompAttack = {
                                        "0.2", "0.5", "0.7", "1.0", "1.5",
                                        "2.0", "3.0", "5.0", "7.0", "10",
                                        "20", "50", "70", "100", "120",
                                        "150", "200", "250", "300", "500",
                                        "700","1000","2000","3000","5000"
                                 };

        /// <summary>
        /// Release 設定範囲
        /// </summary>
        public static readonly string[] tbCompRelease = {
                                        "10", "20","50", "70", "100",
                                        "120", "150", "200", "250", "300",
                                        "500", "700", "1000", "2000", "3000",
                                        "5000"
                                 };
        /// <summary>
        /// Leveler Attack 設定範囲
        /// </summary>
        public static readonly string[] tbLevelerAttack = {
                                        "10", "20", "50", "70", "100",                                        
                                        "120", "150", "200", "250", "300",
                                        "500","700","1000","1200","1500",
                                        "2000","2500","3000","5000","7000","10000"
                                 };

        /// <summary>
        /// Leveler Release 設定範囲
        /// </summary>
        public static readonly string[] tbLevelerRelease = {
                                        "100", "200", "500","700","1000",
                                        "1200", "1500", "2000","2500","3000", 
                                        "5000", "7000", "10000"
                                 };
        /// <summary>
        /// コンプ・リミッタの場合とリーダーの場合の選択
        /// </summary>
        public enum CompLevelerTypeNo
        {
            /// <summary>
            /// Comp is 0 and Leveler is 1, matching the integer stored in the TYPENO column.
            /// </summary>
            Comp,
            Leveler
        }

        #region Constructors
        /// <summary>
        /// コンストラクタ。CompLevelerを生成
        /// </summary>
        /// <param name="nUnitID">ユニット ID。</param>
        /// <param name="nRID">レコード ID。</param>
        public CompLevelerObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Read-only flag from the ENABLED column: 0 is false and every other integer is true.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (this.GetInt32Value("ENABLED", 0) == 0)
                {
                    return false;
                }
                return true;
            }
        }

        #region isTypeNo
        /// <summary>
        /// Compressor、 Levelerの選択
        /// </summary>
        public CompLevelerTypeNo TypeNo
        {
            // Reads TYPENO on every access, so it reflects the record directly with no cached
            // copy.
            get
            {
                return GetCompLevelerTypeNo();
            }
            set
            {
                // SetCompLevelerTypeNo returns true only when the stored type actually changes, so
                // setting the current type keeps all parameters and raises no notices.
                if (SetCompLevelerTypeNo(value))
                {
                    //コンプ・リミッタからリーダーへ、またはその逆であれば、デフォルトに設定
                    SetDefault();
                    NotifyPropertyChange("TypeNo");
                    NotifyPropertyChange("TypeNoText");
                }
            }
        }
        public string TypeNoText
        {
            // Gives "Comp" or "Leveler"; a stored integer matching neither member prints as its
            // digits.
            get { return TypeNo.ToString(); }
        }
        #endregion //isTypeNo

        #region Comp Threthold
        /// <summary>
        /// Thresthold(-20~20dB)
        /// Float -20~20
        /// </summary>
        public int CompThresh
        {
            get
            {
                return this.GetInt32Value("C_THRESH", 0);
            }
            set
            {
                // Clamps to MIN_COMP_THRESH..MAX_COMP_THRESH before writing, so out-of-range input
                // is stored at the nearest bound rather than rejected.
                if (value < MIN_COMP_THRESH)
                {
                    value = MIN_COMP_THRESH;
                }
                else if (value > MAX_COMP_THRESH)
                {
                    value = MAX_COMP_THRESH;
                }
                this.SetInt32Value("C_THRESH", value);
                NotifyPropertyChange("CompThresh");
                NotifyPropertyChange("CompThreshText");
            }
        }
        public string CompThreshText
        {
            // Plain integer text, e.g. -5 gives "-5".
            get { return string.Format("{0}", CompThresh); }
        }
        #endregion //Thresthold
        #region Comp Ratio
        /// <summary>
        /// Comp Ratio
        /// Enum　0~16
        /// </summary>
        public int CompRatio
        {
            // Stored value is an index into tbRatio (0..16), not the ratio itself.
            get
            {
                return this.GetInt32Value("C_RATIO", 0);
            }
            set
            {
                // Clamps to the 17 tbRatio entries: -1 stores 0 ("1:1") and 20 stores 16
                // ("Inf.:1").
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbRatio.Length)
                {
                    value = tbRatio.Length - 1;
                }
                this.SetInt32Value("C_RATIO", value);
                NotifyPropertyChange("CompRatio");
                NotifyPropertyChange("CompRatioText");
            }
        }

        public string CompRatioText
        {
            get
            {
                // Indexes tbRatio with the stored value; the setter's clamp keeps values written
                // through it inside the table.
                return tbRatio[CompRatio];
            }
        }

        #endregion //Comp Ratio
        #region CompKneeType
        /// <summary>
        /// Knee Type
        /// Enum 3
        /// </summary>
        public int CompKneeType
        {
            // Index into tbKneeType: 0 Hard, 1 Soft1, 2 Soft2.
            get
            {
                return this.GetInt32Value("C_KNEETYPE", 0);
            }
            set
            {
                // Clamps to 0..2, the three knee types; 5 stores 2.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbKneeType.Length)
                {
                    value = tbKneeType.Length - 1;
                }
                this.SetInt32Value("C_KNEETYPE", value);
                NotifyPropertyChange("CompKneeType");
                NotifyPropertyChange("CompKneeTypeText");
            }
        }
        public string CompKneeTypeText
        {
            get
            {
                return tbKneeType[CompKneeType];
            }
        }
        #endregion //CompKneeType
        #region CompAttack
        /// <summary>
        /// Attack
        /// </summary>
        public int CompAttack
        {
            // Index into the 25-entry tbCompAttack table; SetDefault uses 9, which displays "10".
            get
            {
                return this.GetInt32Value("C_ATTACK", 0);
            }
            set
            {
                // Clamps to 0..24, so 30 stores 24 ("5000").
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbCompAttack.Length)
                {
                    value = tbCompAttack.Length - 1;
                }
                this.SetInt32Value("C_ATTACK", value);
                NotifyPropertyChange("CompAttack");
                NotifyPropertyChange("CompAttackText");
            }
        }

        public string CompAttackText
        {
            get
            {
                return tbCompAttack[CompAttack];
            }
        }

        #endregion //CompAttack
        #region CompRelease
        /// <summary>
        /// Compressor Release
        /// </summary>
        public int CompRelease
        {
            // Index into the 16-entry tbCompRelease table; SetDefault uses 10, which displays
            // "500".
            get
            {
                return this.GetInt32Value("C_RELEASE", 0);
            }
            set
            {
                // Clamps to 0..15, so 20 stores 15 ("5000").
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbCompRelease.Length)
                {
                    value = tbCompRelease.Length - 1;
                }
                this.SetInt32Value("C_RELEASE", value);
                NotifyPropertyChange("CompRelease");
                NotifyPropertyChange("CompReleaseText");
            }
        }
        public string CompReleaseText
        {
            get
            {
                return tbCompRelease[CompRelease];
            }
        }
        #endregion //CompRelease
        #region CompGain
        /// <summary>
        /// Compressor Gain
        /// </summary>
        public int CompGain
        {
            // Unlike the table-backed fields, this is the gain value itself, ranging from -70 to
            // 10.
            get
            {
                return this.GetInt32Value("C_GAIN", 0);
            }
            set
            {
                // Clamps to -70..10, so -100 stores -70 and 15 stores 10.
                if (value < MIN_COMP_GAIN)
                {
                    value = MIN_COMP_GAIN;
                }
                else if (value > MAX_COMP_GAIN)
                {
                    value = MAX_COMP_GAIN;
                }
                this.SetInt32Value("C_GAIN", value);
                NotifyPropertyChange("CompGain");
                NotifyPropertyChange("CompGainText");
            }
        }
        public string CompGainText
        {
            get
            {
                // Any value at or below -70 shows as "-" plus the infinity resource string; -69
                // shows "-69".
                if (CompGain <= MIN_COMP_GAIN)
                {
                    return string.Format("-{0}", Resources.IDS_INFINITY);
                }
                return string.Format("{0}", CompGain);
            }
        }
        #endregion Comp Gain
        #region Leveler Target Level Level
        /// <summary>
        /// Target Level(-20~10dB)
        /// Float -20~10
        /// </summary>
        public int LevelerTargetLevel
        {
            // The target level value itself, clamped to -20..10 by the setter.
            get
            {
                return this.GetInt32Value("L_TGTLEVEL", 0);
            }
            set
            {
                // E.g. -25 stores -20 and 12 stores 10.
                if (value < MIN_TARGET_LEVEL)
                {
                    value = MIN_TARGET_LEVEL;
                }
                else if (value > MAX_TARGET_LEVEL)
                {
                    value = MAX_TARGET_LEVEL;
                }
                this.SetInt32Value("L_TGTLEVEL", value);
                NotifyPropertyChange("LevelerTargetLevel");
                NotifyPropertyChange("LevelerTargetLevelText");
            }
        }
        public string LevelerTargetLevelText
        {
            get { return string.Format("{0}", LevelerTargetLevel); }
        }
        #endregion Leveler Target Level
        #region Leveler MaxGain
        /// <summary>
        /// Max Gain(0~20dB)
        /// Float 0~20
        /// </summary>
        public int LevelerMaxGain
        {
            // The maximum gain value itself, clamped to 0..20; SetDefault uses 6.
            get
            {
                return this.GetInt32Value("L_MAXGAIN", 0);
            }
            set
            {
                // Negative input stores 0 and 25 stores 20.
                if (value < MIN_LEVELER_GAIN)
                {
                    value = MIN_LEVELER_GAIN;
                }
                else if (value > MAX_LEVELER_GAIN)
                {
                    value = MAX_LEVELER_GAIN;
                }
                this.SetInt32Value("L_MAXGAIN", value);
                NotifyPropertyChange("LevelerMaxGain");
                NotifyPropertyChange("LevelerMaxGainText");
            }
        }
        public string LevelerMaxGainText
        {
            get { return string.Format("{0}", LevelerMaxGain); }
        }
        #endregion Leveler MaxGain
        #region LevelerAttack
        /// <summary>
        /// Leveler Attack
        /// </summary>
        public int LevelerAttack
        {
            // Index into the 21-entry tbLevelerAttack table; SetDefault uses 10, which displays
            // "500".
            get
            {
                return this.GetInt32Value("L_ATTACK", 0);
            }
            set
            {
                // Clamps to 0..20, so 21 stores 20 ("10000").
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbLevelerAttack.Length)
                {
                    value = tbLevelerAttack.Length - 1;
                }
                this.SetInt32Value("L_ATTACK", value);
                NotifyPropertyChange("LevelerAttack");
                NotifyPropertyChange("LevelerAttackText");
            }
        }

        public string LevelerAttackText
        {
            get
            {
                return tbLevelerAttack[LevelerAttack];
            }
        }

        #endregion //LevelerAttack
        #region LevelerRelease
        /// <summary>
        /// Leveler Release
        /// </summary>
        public int LevelerRelease
        {
            // Index into the 13-entry tbLevelerRelease table; SetDefault uses 4, which displays
            // "1000".
            get
            {
                return this.GetInt32Value("L_RELEASE", 0);
            }
            set
            {
                // Clamps to 0..12, so 15 stores 12 ("10000").
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbLevelerRelease.Length)
                {
                    value = tbLevelerRelease.Length - 1;
                }
                this.SetInt32Value("L_RELEASE", value);
                NotifyPropertyChange("LevelerRelease");
                NotifyPropertyChange("LevelerReleaseText");
            }
        }
        public string LevelerReleaseText
        {
            get
            {
                return tbLevelerRelease[LevelerRelease];
            }
        }
        #endregion //LevelerRelease
        #region BoxOnOff
        /// <summary>
        /// 0:Off
        /// 1:On
        /// </summary>
        public bool IsBoxOn
        {
            get
            {
                // Only the BoxOn.Off integer reads as off; any other stored value reads as on.
                if (GetInt32Value("BOXON", 0) == (int)BoxOn.Off)
                {
                    return false;
                }
                return true;
            }
            set
            {
                // Always stores exactly the On or Off integer, never any other value.
                SetInt32Value("BOXON", value ? (int)BoxOn.On : (int)BoxOn.Off);
                NotifyPropertyChange("IsBoxOn");
                NotifyPropertyChange("BoxOnOffText");
            }
        }

        /// <summary>
        /// Fixed English labels, derived from IsBoxOn rather than from the column directly.
        /// </summary>
        public string BoxOnOffText
        {
            get
            {
                if (!IsBoxOn)
                {
                    return "Off";
                }
                return "On";
            }
        }
        #endregion //BoxOnOff
        #endregion Properties

        /// <summary>
        /// Overridable method. CHAREAでBOXTYPEの識別をしようにしてるが、
        /// 今後の拡張性から、BOXTYPEから識別するほうがスッキリするかもしれない
        /// </summary>
        /// <returns>InputならIN_COMP、
        /// OutputならOUT_COMP、それ以外はNONE</returns>
        protected override BOXTYPE GetBoxType()
        {
            // The box type follows the channel area; any area other than the two
            // compressor/leveler areas gives BOXTYPE.NONE.
            if (ChArea == CHAREA.Input)
            {
                return BOXTYPE.IN_COMP;
            }
            else if (ChArea == CHAREA.Output)
            {
                return BOXTYPE.OUT_COMP;
            }
            return BOXTYPE.NONE;
        }

        /// <summary>
        /// Overridable method. Table名を取得。
        /// </summary>
        /// <returns>Table名。</returns>
        protected override string GetTableName()
        {
            // Returns the cached name of the DBCompLeveler table entry.
            return TableName;
        }

        /// <summary>
        /// 表示データをDBから取得後の処理
        /// </summary>
        /// <param name="state"></param>
        public override void OnNotifyDataChanged(object state)
        {
            // Type notices go first, so bindings can see the mode before the mode-specific notices
            // below.
            NotifyPropertyChange("TypeNo");
            NotifyPropertyChange("TypeNoText");

            // Only the active mode's properties are refreshed; a stored TYPENO matching neither
            // member skips both branches, leaving just the type and box notices.
            if (TypeNo == CompLevelerTypeNo.Comp)
            {
                NotifyPropertyChange("CompThresh");
                NotifyPropertyChange("CompThreshText");
                NotifyPropertyChange("CompRatio");
                NotifyPropertyChange("CompRatioText");
                NotifyPropertyChange("CompKneeTypeText");
                NotifyPropertyChange("CompAttackText");
                NotifyPropertyChange("CompReleaseText");
                NotifyPropertyChange("CompGain");
                NotifyPropertyChange("CompGainText");
            }
            else if (TypeNo == CompLevelerTypeNo.Leveler)
            {
                NotifyPropertyChange("LevelerTargetLevel");
                NotifyPropertyChange("LevelerTargetLevelText");
                NotifyPropertyChange("LevelerMaxGain");
                NotifyPropertyChange("LevelerMaxGainText");
                NotifyPropertyChange("LevelerAttackText");
                NotifyPropertyChange("LevelerReleaseText");
            }
            // Box state is refreshed in either mode.
            NotifyPropertyChange("IsBoxOn");
            NotifyPropertyChange("BoxOnOffText");
        }

        /// <summary>
        /// WHERE 句に使用するパラメータ群を取得します。
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            // A new dictionary is built on each call; the record is keyed by channel area and
            // channel from the base object.
            Dictionary<string, object> where = new Dictionary<string, object>();
            where["CHAREA"] = this.ChArea;
            where["CH"] = this.Channel;

            return where;
        }

        /// <summary>
        /// Use SELECT
        /// コンプ・リミッタかリーダー化を返す
        /// </summary>
        /// <returns>CompLevelerTypeNo</returns>
        public CompLevelerTypeNo GetCompLevelerTypeNo()
        {
            // Plain cast of the stored integer: 0 gives Comp and 1 gives Leveler, with no range
            // check.
            return (CompLevelerTypeNo)GetInt32Value("TYPENO", 0);
        }

        /// <summary>
        /// Use UPDATE
        /// コンプ・リミッタかリーダーかを設定する
        /// </summary>
        /// <param name="nValue"></param>
        /// <returns>bool</returns>
        public bool SetCompLevelerTypeNo(CompLevelerTypeNo nValue)
        {
            // Compares before writing so an unchanged type causes no write; the return value tells
            // the TypeNo setter whether to reset.
            if (GetCompLevelerTypeNo() != nValue)
            {
                SetInt32Value("TYPENO", (int)nValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// デフォルトの設定
        /// </summary>
        public void SetDefault()
        {
            // Resets both compressor and leveler fields whatever the mode; each assignment goes
            // through its clamping setter, so every field raises its own notices. The index values
            // map to table labels: attack 9 is "10", release 10 is "500", leveler attack 10 is
            // "500", and leveler release 4 is "1000".
            this.CompThresh = 0;
            this.CompRatio = 0;
            this.CompKneeType = 0;
            this.CompAttack = 9;
            this.CompRelease = 10;
            this.CompGain = 0;
            this.LevelerTargetLevel = 0;
            this.LevelerMaxGain = 6;
            this.LevelerAttack = 10;
            this.LevelerRelease = 4;
            // The box is switched off as part of the reset.
            this.IsBoxOn = false;
        }
        /// <summary>
        /// クリップボードから設定する
        /// </summary>
        /// <param name="objClipBoardData"></param>
        public void Paste(object objClipBoardData)
        {
            // The as-cast yields null for any other object, so a clipboard holding something else
            // changes nothing.
            DBCompLevelerEnt clipboard = objClipBoardData as DBCompLevelerEnt;
            if (clipboard != null)
            {
                // All twelve columns, including TYPENO, are gathered and passed together to
                // SetInt32Values. This bypasses the property setters, so no clamping, no
                // SetDefault on a type change, and none of this object's property notices happen
                // here.
                Dictionary<string, object> updData = new Dictionary<string, object>();
                updData["TYPENO"] = clipboard.TYPENO;
                updData["C_THRESH"] = clipboard.C_THRESH;
                updData["C_RATIO"] = clipboard.C_RATIO;
                updData["C_KNEETYPE"] = clipboard.C_KNEETYPE;
                updData["C_ATTACK"] = clipboard.C_ATTACK;
                updData["C_RELEASE"] = clipboard.C_RELEASE;
                updData["C_GAIN"] = clipboard.C_GAIN;
                updData["L_TGTLEVEL"] = clipboard.L_TGTLEVEL;
                updData["L_MAXGAIN"] = clipboard.L_MAXGAIN;
                updData["L_ATTACK"] = clipboard.L_ATTACK;
                updData["L_RELEASE"] = clipboard.L_RELEASE;
                updData["BOXON"] = clipboard.BOXON;
                SetInt32Values(updData);
            }
        }
    }
}
