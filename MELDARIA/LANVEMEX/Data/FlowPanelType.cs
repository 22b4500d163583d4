namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// フローパネルの種類
    /// </summary>
    public enum FlowPanelType
    {
        /// <summary>入力：オーディオ系入力</summary>
        Input,

        /// <summary>入力：CobraNetIn</summary>
        InputMatrix,

        /// <summary>Automix グループ</summary>
        Bus,

        /// <summary>出力：CobraNetIn</summary>
        OutputMatrix,

        /// <summary>出力：オーディオ系出力</summary>
        Output,
        // Members other files name; this version has no member of the same meaning.
        BusMeter,
        FW_OUTPUT,
        FW_ROUTER,
        InputMeter,
        Meter,
    }
}
