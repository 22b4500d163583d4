namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// An element that GraphLineInfoCollection.SearchBindTarget hands each line info to.
    /// </summary>
    public interface IGraphLineInfo
    {
        void BindGraphLineInfo(GraphLineInfo gli);
    }
}
