namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// CobraNetセレクタの対象となるエリア選択項目
    /// </summary>
    public enum COBRASELAREA
    {
        /// <summary>なし</summary>
        None = 0,

        /// <summary>スロット入力ポート</summary>
        SlotInput,

        /// <summary>スロット出力ポート</summary>
        SlotOutput,

        /// <summary>CobraNet出力ポート</summary>
        CobraOutput,

        /// <summary>バス配線前</summary>
        BusPreFader,

        /// <summary>バス配線後</summary>
        BusPostFader,
        // Members other files name; this version has no member of the same meaning.
        BREAKOUT,
        CONTROL,
        INTERNAL,
    }
}
