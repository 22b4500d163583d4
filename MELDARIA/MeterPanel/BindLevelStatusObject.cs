/*
 * Pushes one two-dimensional level-status array to every element below a starting element that
 * implements IBindLevelStatusStereoObjects, as returned by WPFTreeHelper.EnumElements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.MeterPanel
{
    public class BindLevelStatusObject
    {
        #region Method
        public static void Bind(LevelStatusObj[,] objects, FrameworkElement startElement)
        {
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IBindLevelStatusStereoObjects));

            IBindLevelStatusStereoObjects element;
            foreach (FrameworkElement tmp in elements)
            {
                // The cast is checked again, so an element that does not implement the interface
                // is skipped instead of throwing.
                element = tmp as IBindLevelStatusStereoObjects;
                if (element != null)
                {
                    element.BindObjects(objects);
                }
            }
        }
        #endregion Method
    }
}
