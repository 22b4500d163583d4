/*
 * Contract for types that bind their own controls to an FBSChnlObjCollection's controls.
 */
namespace MELDARIA.FBSCtrl.Logic
{
    public interface IBindFBSChnlObjects
    {
        /// <summary>
        /// 绑定Obj里的control到指定FBSChnlObjCollection中的control
        /// </summary>
        void BindObjects(FBSChnlObjCollection objects);
    }
}
