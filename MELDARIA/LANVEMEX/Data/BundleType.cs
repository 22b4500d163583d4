namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// マルチキャスト・コネクトタイプ
    /// </summary>
    public enum BundleType
    {
        /// <summary>　個別</summary>
        Each,
        /// <summary>　ユニキャスト</summary>
        Unicast,
        /// <summary>　マルチキャスト</summary>
        Multicast
    }
}
