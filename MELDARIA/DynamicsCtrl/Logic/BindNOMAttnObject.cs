/*
 * Passes one array of NOMAttnObj to every element under a starting element that implements
 * IBindNOMAttnObjects.
 */
using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl.Logic
{
    public class BindNOMAttnObject
    {
        public static void Bind(NOMAttnObj[] objects, FrameworkElement startElement)
        {
            List<FrameworkElement> ls = WPFTreeHelper.EnumElements(startElement, typeof(IBindNOMAttnObjects));
            foreach (FrameworkElement fe in ls)
            {
                IBindNOMAttnObjects bind = fe as IBindNOMAttnObjects;
                // The cast can yield null, so elements that do not implement the interface are
                // skipped.
                if (bind != null)
                {
                    bind.BindObjects(objects);
                }
            }
		}
	}
}
