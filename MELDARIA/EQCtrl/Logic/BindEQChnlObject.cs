/*
 * Binds the channel object to the first element in startElement's tree, as returned by
 * WPFTreeHelper.EnumElements, that implements IBindEQChnlObject, and returns false when no element
 * does.
 */
using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    public class BindEQChnlObject
    {
        static public bool Bind(EQChnlObj objEQChnl, FrameworkElement startElement)
        {
            List<FrameworkElement> lstChild = WPFTreeHelper.EnumElements(startElement, typeof(IBindEQChnlObject));
            foreach (var item in lstChild)
            {
                if (item is IBindEQChnlObject)
                {
                    (item as IBindEQChnlObject).BindObject(objEQChnl);
                    // Only the first match is bound, and later elements stay unbound.
                    return true;
                }
            }
            return false;
        }
    }
}
