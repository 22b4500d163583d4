namespace MELDARIA.DynamicsCtrl.Logic
{
    /// <summary>
    /// Contract for views that show the NOM attenuation objects of the automix groups.
    /// </summary>
    public interface IBindNOMAttnObjects
    {
        void BindObjects(NOMAttnObj[] objects);
    }
}
