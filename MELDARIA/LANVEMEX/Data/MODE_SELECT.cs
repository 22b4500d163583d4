namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// モードセレクト
    /// </summary>
    public enum MODE_SELECT
    {
        /// <summary>モードミックス</summary>
        [LabeledEnum("MIX ALL")]
        MODE_MIX = 0,

        /// <summary>モードセレクト</summary>
        [LabeledEnum("SELECT")]
        MODE_SELECT = 1
    }
}
