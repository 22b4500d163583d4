namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Steps of the vertical range and step that GraphMinMax.FuncYRange and FuncYStep carry out.
    /// </summary>
    public enum YRangeCommand
    {
        INC_TOP,
        DEC_TOP,
        INC_BOTTOM,
        DEC_BOTTOM,
        INC_YSTEP,
        DEC_YSTEP,
    }
}
