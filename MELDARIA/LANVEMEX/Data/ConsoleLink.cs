namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールリンクのグループ
    /// </summary>
    public enum ConsoleLink
    {
        /// <summary>グループ1</summary>
        Group1 = 1,

        /// <summary>グループ2</summary>
        Group2 = 2,

        /// <summary>グループ3</summary>
        Group3 = 3,

        /// <summary>グループ4</summary>
        Group4 = 4
    }
}
