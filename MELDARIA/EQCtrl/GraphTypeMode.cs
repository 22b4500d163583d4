namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Kind of curve a graph shows; the integer value indexes GraphMinMax's per-type ranges and
    /// EQFunc.tbMaxMin.
    /// </summary>
    public enum GraphTypeMode
    {
        Amplitude = 0,
        Phase = 1,
        GroupDelay = 2,
    }
}
