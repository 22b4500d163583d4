///=============================================================================
///  Common structure library
///=============================================================================
using System;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Each value is stored as its integer in the SAVED column of DBChangeSafeCh, so 0 through 4
    /// are the only values that read back as a group. None (0) is also what GetChangeSafeGroup
    /// returns when no row matches or when the stored number is outside 1–4.
    /// </summary>
    public enum ChangeSafeGroup
    {
        /// <summary>未設定</summary>
        None = 0,
        //セーフI
        セーフI = 1,
        //セーフII
        セーフII = 2,
        //録音
        録音 = 3,
        //ベーシック
        ベーシック = 4

    }
    /// <summary>
    /// Pairs a console channel assignment with a knob colour. Equals and GetHashCode both use these
    /// two values, so two instances count as equal only when the assignment and the colour both
    /// match.
    /// </summary>
    public class ConsoleChInfo
    {
        public ConsoleChInfo(ConsoleChAssign cca, KnobColor nColor)
        {
            CCA = cca;
            Color = nColor;
        }

        public ConsoleChAssign CCA
        {
            get;
            set;
        }
        public KnobColor Color
        {
            get;
            set;
        }
        public override bool Equals(object obj)
        {
            ConsoleChInfo o = obj as ConsoleChInfo;
            if (o == null)
            {
                return false;
            }
            // This calls Equals on this instance's CCA, so that value must be non-null here. If
            // the other object's CCA is null, the result is false, because ConsoleChAssign.Equals
            // returns false when its cast yields null.
            if (!CCA.Equals(o.CCA))
            { 
                return false;
            }
            if (Color != o.Color)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // XORs the assignment's hash with the colour's integer value. Objects that are equal
            // under Equals have the same CCA and Color, so they get the same hash.
            return CCA.GetHashCode() ^ Convert.ToInt32(Color);
        }

        /// <summary>
        /// 作成したChannelAreaInfoがダイヤに登録されているか
        /// </summary>
        /// <return>登録されているか</return>
        public bool IsEnableChannelAreaInfo()
        {
            // A missing assignment counts as registered, and so does an area of CHAREA.None. Only
            // a real area is checked against the DataConfig of the assignment's target unit, and a
            // unit with no DataConfig gives false.
            if (CCA == null) { return true; }
            if (CCA.ChAreaInfo.ChArea == CHAREA.None) { return true; }
            
            DataConfig dc = DataConfig.GetDB(CCA.TargetUnitID);
            if (dc == null) { return false; }
            return dc.IsEnableChannelAreaInfo(CCA.ChAreaInfo);
            
        }



    }

    /// <summary>
    /// コンソールで操作したの情報
    /// Handel側でのデータ
    /// </summary>
    public class ConsoleChAssign
    {
        public ConsoleChAssign(UnitIDType nTargetUnitID, ChannelAreaInfo cai, LEVELAREA nMeterPos)
        {
            TargetUnitID = nTargetUnitID;
            ChAreaInfo = cai;
            MeterArea = nMeterPos;
        }

        public UnitIDType TargetUnitID
        {
            get;
            set;
        }

        /// <summary>CHAREA＆CHの情報</summary>
        public ChannelAreaInfo ChAreaInfo
        {
            get;
            set;
        }

        /// <summary>メーター表示位置</summary>
        public LEVELAREA MeterArea
        {
            get;
            set;
        }

        public override bool Equals(object obj)
        {
            ConsoleChAssign assign = obj as ConsoleChAssign;
            if (assign == null)
            {
                return false;
            }
            if (TargetUnitID != assign.TargetUnitID)
            {
                return false;
            }
            // Requires a non-null ChAreaInfo on this instance. The unit ID and meter area are
            // compared with != because they are value types.
            if (!ChAreaInfo.Equals(assign.ChAreaInfo))
            { 
                return false;
            }
            if (MeterArea != assign.MeterArea)
            { 
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // XORs the unit ID, the area hash and the meter area as integers. This uses the same
            // three fields that Equals compares.
            return Convert.ToInt32(TargetUnitID) ^ ChAreaInfo.GetHashCode() ^ Convert.ToInt32(MeterArea);
        }
    }

    public class ConsoleChInfoColelction : Dictionary<Int32, ConsoleChInfo>
    {
        public ConsoleChInfoColelction()
            : base()
        {

        }
    }
}
