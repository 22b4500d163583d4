namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ノブの色定義
    /// </summary>
    public enum KnobColor
    {
        /// <summary>灰色</summary>
        Gray,

        /// <summary>黄</summary>
        Yellow,

        /// <summary>赤</summary>
        Red
    }
}
