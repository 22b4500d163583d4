namespace MELDARIA.DynamicsCtrl.Logic
{
    /// <summary>
    /// Contract for views and boxes that attach to one channel's compressor/leveler object.
    /// </summary>
    public interface IBindCompLevelerObject
    {
        void BindObject(CompLevelerObj objCompLeveler);
    }

    /// <summary>
    /// Contract for views that show the compressor/leveler objects of a whole channel area.
    /// </summary>
    public interface IBindCompLevelerObjects
    {
        void BindObjects(CompLevelerObj[] objects);
    }
}
