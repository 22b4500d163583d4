namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 入力ゲイン
    /// </summary>
    public enum MODULE_PAD
    {
        /// <summary>+4dB　適性レベルPAD</summary>
        [LabeledEnum("LINE\n +4dB")]
        PAD_4dB,

        /// <summary>-10dB　適性レベルPAD</summary>
        [LabeledEnum("LINE\n-10dB")]
        PAD_10dB,

        /// <summary>-36dB　適性レベルPAD</summary>
        [LabeledEnum("MIC\n-36dB")]
        PAD_36dB,

        /// <summary>-50dB　適性レベルPAD</summary>
        [LabeledEnum("MIC\n-50dB")]
        PAD_50dB
    }
}
