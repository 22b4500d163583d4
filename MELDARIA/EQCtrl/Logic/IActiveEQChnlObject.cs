using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// 可以被ActiveEQObject绑定的元素
    /// </summary>
    public interface IActiveEQChnlObject
    {
        // 绑定ActiveEQ对象
        void BindActiveEQChnlObject(ActiveEQChnlObject eqChnlObject);
    }
}
