namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// サンプリング周波数
    /// </summary>
    public enum AE_FS
    {
        /// <summary>なし</summary>
        [LabeledEnum("----")]
        FS_NON = 0,

        /// <summary>32[kHz]</summary>
        [LabeledEnum("32k")]
        FS_32 = 1,

        /// <summary>44.1[kHz]</summary>
        [LabeledEnum("44.1k")]
        FS_441 = 2,

        /// <summary>48[kHz]</summary>
        [LabeledEnum("48k")]
        FS_48 = 3,

        /// <summary>88.2[kHz]</summary>
        [LabeledEnum("88.2k")]
        FS_882 = 4,

        /// <summary>96[kHz]</summary>
        [LabeledEnum("96k")]
        FS_96 = 5
    }

    /// <summary>
    /// AE のステータス
    /// </summary>
    public enum AE_STATUS
    {
        /// <summary>初期値</summary>
        [LabeledEnum("----")]
        STATUS_INI = 0,

        /// <summary>Word Clock に Lock</summary>
        [LabeledEnum("Lock")]
        STATUS_LOCK = 1,

        /// <summary>Word Clock に Unlock</summary>
        [LabeledEnum("Unlock")]
        STATUS_UNLOCK = 2,

        /// <summary>Audio以外の形式</summary>
        [LabeledEnum("Non Audio")]
        STATUS_NONAUDIO = 3,

        /// <summary>PCM以外（Data or Dolby-Digital）</summary>
        [LabeledEnum("Non PCM")]
        STATUS_NONPCM = 4,

        /// <summary>DTS-CD</summary>
        [LabeledEnum("DTS-CD")]
        STATUS_DTSCD = 5
    }
}
