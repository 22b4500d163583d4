namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// MODE column of an FBS point. BYPASS is 0 because EQCoef.Calc resets (passes through) a band
    /// whose filter mode is 0.
    /// </summary>
    public enum FILTERMODE
    {
        BYPASS = 0,
        AUTO = 1,
        MANUAL = 2,
    }
}
