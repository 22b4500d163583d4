namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ChangeSafe グループ
    /// </summary>
    public enum ChangeSafeGroup
    {
        /// <summary>なし</summary>
        None = 0,

        /// <summary>グループ a</summary>
        a = 1,

        /// <summary>グループ b</summary>
        b = 2,

        /// <summary>グループ c</summary>
        c = 3,

        /// <summary>グループ d</summary>
        d = 4
    }
}
