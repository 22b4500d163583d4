namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Automix Group
    /// </summary>
    public enum AUTOMIXGROUP
    {
        /// <summary>AMグループ選択</summary>
        [LabeledEnum("A")]
        A,

        /// <summary>AMグループ選択</summary>
        [LabeledEnum("B")]
        B,

        /// <summary>AMグループ選択</summary>
        [LabeledEnum("C")]
        C,

        /// <summary>AMグループ選択</summary>
        [LabeledEnum("D")]
        D
    }
}
