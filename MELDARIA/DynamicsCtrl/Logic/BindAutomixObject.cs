/*
 * Hands one automix object to every matching element of a visual subtree found by WPFTreeHelper.
 */
using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl.Logic
{
    public class BindAutomixObject
    {
        /// <summary>
        /// Passes the object to every element under startElement that implements IBindAutomixObject.
        /// </summary>
        public static void Bind(AutomixObj obj, FrameworkElement startElement)
        {
            List<FrameworkElement> ls = WPFTreeHelper.EnumElements(startElement, typeof(IBindAutomixObject));
            foreach (FrameworkElement fe in ls)
            {
                // The cast repeats the type filter, so an enumerated element without the interface
                // is skipped.
                IBindAutomixObject bind = fe as IBindAutomixObject;
                if (bind != null)
                {
                    bind.BindObject(obj);
                }
            }
        }
    }
}
