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
    }
}
