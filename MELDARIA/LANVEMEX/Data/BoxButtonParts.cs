namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ボタンスタイル：パーツ
    /// </summary>
    public enum BoxButtonParts
    {
        /// <summary>背景：通常</summary>
        NormalBackground,

        /// <summary>背景：アクティブ</summary>
        ActiveBackground,

        /// <summary>枠線：通常</summary>
        NormalBorder,

        /// <summary>枠線：アクティブ</summary>
        ActiveBorder,

        /// <summary>アクティブボタンのメーター部のボックス背景</summary>
        ActiveMeterBackground,
    }
}
