namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Which ranges GraphMinMax.Bind binds besides the graph type.
    /// </summary>
    public enum GraphMinMaxMode
    {
        HORIZONTAL,
        VERTICAL,
        BOTH,
        /// <summary>Only the graph type is bound.</summary>
        GraphTypeMode,
    }
}
