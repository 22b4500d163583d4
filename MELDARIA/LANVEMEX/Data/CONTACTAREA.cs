namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンタクト入力ID
    /// </summary>
    public enum CONTACTAREA
    {
        /// <summary>なし</summary>
        None = 0,

        /// <summary>Slot7 入力</summary>
        Input_Slot7,

        /// <summary>Slot8 入力</summary>
        Input_Slot8,

        /// <summary>Slot7 出力</summary>
        Output_Slot7,

        /// <summary>Slot8 出力</summary>
        Output_Slot8,
    }
}
