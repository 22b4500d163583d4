
namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// 绑定EQChnl对象的依赖属性
    /// </summary>
    public interface IBindEQChnlObject
    {
        // 绑定EQChnl对象
        void BindObject(EQChnlObj objEQChnl);
    }
}
