namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// スロット番号を示す。
    /// </summary>
    public enum PhysicalNo
    {
        /// <summary>
        /// NoAssign is 0, so each SlotN has the value N, from 1 to 8. ConsoleIn is 9, and the
        /// CobraNet ports are 10 to 13.
        /// </summary>
        NoAssign,
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5,
        Slot6,
        Slot7,
        Slot8,
        ConsoleIn,
        CobraRxA,
        CobraRxB,
        CobraTxA,
        CobraTxB,
    }


    public enum ProtectionLevel
    {
        /// <summary>
        /// The levels rise in value from 0 to 3, so a higher value means stronger protection.
        /// </summary>
        None,
        Low,
        Mid,
        High
    }

    public enum TYPENO
    {
        Comp,
        Leveler,
    }

    public enum StereoLink
    {
        MONO,
        STEREO
    }

    public enum WordSyncMode
    {
        Internal,   // 内部
        CobraNet,   // CobraNet
        External,   // 外部
    }


    /// <summary>
    /// クロスオーバー機能
    /// </summary>
    public enum XoverWay
    {
        XW_None,		// なし
        XW_Single,		// シングル
        /// <summary>
        /// From 2Way on, the value equals the number of ways. XW_Single is 1.
        /// </summary>
        XW_2Way,		// 2Way
        XW_3Way,		// 3Way
        XW_4Way,		// 4Way
    }

    /// <summary>
    /// RM1,RM3範囲区分
    /// </summary>
    public enum RMAREA
    {
        Input,
        Bus,
        Output,
    }

    /// <summary>
    /// SEL936（スロット8）の動作モード
    /// </summary>
    public enum Sel936Mode
    {
        MIXALL,
        SELECT,
    }

    public enum UnitIDType
    {
        /// <summary>
        /// NONE is 0, so IDn has the value n.
        /// </summary>
        NONE,
        ID1,
        ID2,
        ID3,
        ID4,
        // Members other files name; this version has no member of the same meaning.
        LANVEMEX_Console,
    }

    public enum TargetBoxType
    {
        //Before
        Pre,
        Now,
    }

    public enum UnitConnectionTarget
    {
        /// <summary>
        /// SP_IDn is n minus 1 and C_IDn is n plus 3, so the two groups of four stay contiguous in
        /// this order.
        /// </summary>
        SP_ID1,
        SP_ID2,
        SP_ID3,
        SP_ID4,
        C_ID1,
        C_ID2,
        C_ID3,
        C_ID4,
    }
}
