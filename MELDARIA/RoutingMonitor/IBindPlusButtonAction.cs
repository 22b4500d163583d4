/*
 * Lets one toggle button drive the plus buttons of many panels. Bind collects the elements of
 * IBindPlusButtonAction type under a start element through WPFTreeHelper.EnumElements and hands
 * the button to each one's BindObject.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using MELDARIA.WPFHelper;

namespace MELDARIA.RoutingMonitor
{
    public interface IBindPlusButtonAction
    {
        void BindObject(ToggleButton btnSource);
    }

    public class BindPlusButtonAction
    {
        public static void Bind(ToggleButton objButton, FrameworkElement startElement)
        {
            List<FrameworkElement> list = WPFTreeHelper.EnumElements(startElement, typeof(IBindPlusButtonAction));

            foreach (FrameworkElement elem in list)
            {
                IBindPlusButtonAction bindable = elem as IBindPlusButtonAction;
                if (bindable != null)
                {
                    bindable.BindObject(objButton);
                }
            }
        }
    }
}
