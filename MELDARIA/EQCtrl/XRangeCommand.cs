namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Steps of the frequency range that GraphMinMax.FuncXRange carries out.
    /// </summary>
    public enum XRangeCommand
    {
        INC_FREQ_MIN,
        DEC_FREQ_MIN,
        INC_FREQ_MAX,
        DEC_FREQ_MAX,
    }
}
