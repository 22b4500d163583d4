namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// シャーシのモデル名
    /// </summary>
    public enum MODELNAME
    {
        /// <summary>D-2008SP</summary>
        [LabeledEnum("D-2008SP")]
        D_2008SP = 0,
    
        /// <summary>D-2012C</summary>
        [LabeledEnum("D-2012C")]
        D_2012C = 1,
        // Members other files name; this version has no member of the same meaning.
        D2000T,
        D2008HA,
        IOSERVER,
    }
}
