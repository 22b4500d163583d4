namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールIDの指定
    /// </summary>
    public enum ConsoleIDType
    {
        /// <summary>なし</summary>
        NONE = 0,

        /// <summary>ID:1</summary>
        ID1 = 1,

        /// <summary>ID:2</summary>
        ID2 = 2,

        /// <summary>ID:3</summary>
        ID3 = 3,

        /// <summary>ID:4</summary>
        ID4 = 4
    }
}
