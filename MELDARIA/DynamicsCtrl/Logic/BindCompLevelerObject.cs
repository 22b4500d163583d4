using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl.Logic
{
    public class BindCompLevelerObject
    {
        /// <summary>
        /// Passes the object to every element under startElement that implements
        /// IBindCompLevelerObject.
        /// </summary>
        public static void Bind(CompLevelerObj obj, FrameworkElement startElement)
        {
            List<FrameworkElement> ls = WPFTreeHelper.EnumElements(startElement, typeof(IBindCompLevelerObject));
            foreach (FrameworkElement fe in ls)
            {
                IBindCompLevelerObject bind = fe as IBindCompLevelerObject;
                if (bind != null)
                {
                    bind.BindObject(obj);
                }
            }
        }

        /// <summary>
        /// Passes the same array to every element under startElement that implements
        /// IBindCompLevelerObjects.
        /// </summary>
        public static void Bind(CompLevelerObj[] objects, FrameworkElement startElement)
        {
            List<FrameworkElement> ls = WPFTreeHelper.EnumElements(startElement, typeof(IBindCompLevelerObjects));
            foreach (FrameworkElement fe in ls)
            {
                IBindCompLevelerObjects bind = fe as IBindCompLevelerObjects;
                if (bind != null)
                {
                    bind.BindObjects(objects);
                }
            }
        }
    }
}
