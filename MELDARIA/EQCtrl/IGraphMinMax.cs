namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// An element that GraphMinMax.SearchBindTarget binds to its ranges.
    /// </summary>
    public interface IGraphMinMax
    {
        void BindMinMax(GraphMinMax gmm);
    }
}
