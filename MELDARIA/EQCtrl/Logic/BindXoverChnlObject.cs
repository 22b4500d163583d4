/*
 * Searches the visual tree under startElement for elements implementing IBindXoverChnlObjects and
 * hands the channel list to the first one found. It returns true once one is bound and false when
 * none exists.
 */
using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    public class BindXoverChnlObject
    {
        public static bool Bind(List<XoverChnlObj> objects, FrameworkElement startElement)
        {
            List<FrameworkElement> listFrameworkElement = WPFTreeHelper.EnumElements(startElement, typeof(IBindXoverChnlObjects));
            foreach (FrameworkElement element in listFrameworkElement)
            {
                if (element is IBindXoverChnlObjects)
                {
                    (element as IBindXoverChnlObjects).BindObjects(objects);
                    return true;
                }
            }

            return false;
        }
    }
}
