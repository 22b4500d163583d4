namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// エンファシス
    /// </summary>
    public enum EMPHASIS
    {
        /// <summary>エンファシスなし</summary>
        [LabeledEnum("Non")]
        NON,

        /// <summary>エンファシスを検出している状態</summary>
        [LabeledEnum("Detect")]
        DETECT
    }
}
