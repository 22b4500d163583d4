/*
 * Holds ContactMonitorCtrl's bound-array field and static helpers that hand contact status data to
 * every element below a starting element that implements the matching binding interface. One
 * overload gives a single object to IBindContactStatusObject elements, and the other gives an
 * array to IBindContactStatusObjects elements; in both cases the elements come from
 * WPFTreeHelper.EnumElements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.MeterPanel
{
    /// <summary>
    /// ContactMonitorCtrl.xaml の相互作用ロジック
    /// </summary>
    public partial class ContactMonitorCtrl : IBindContactStatusObjects
    {
        #region Members
        /// <summary>
        /// Set by BindObjects on its first non-empty array and not cleared anywhere here, which
        /// blocks any rebinding.
        /// </summary>
        private ContactStatusObj[] m_aryContactObj = null;
        #endregion
    }

    public class BindContactStatusObject
    {
        /// <summary>
        /// Every matching element receives the same object instance, so they all show one contact.
        /// </summary>
        public static void Bind(ContactStatusObj objContactStatus, FrameworkElement startElement)
        {
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IBindContactStatusObject));

            IBindContactStatusObject element;
            foreach (FrameworkElement tmp in elements)
            {
                element = tmp as IBindContactStatusObject;
                if (element != null)
                {
                    element.BindObject(objContactStatus);
                }
            }
        }

        public static void Bind(ContactStatusObj[] objects, FrameworkElement startElement)
        {
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IBindContactStatusObjects));

            IBindContactStatusObjects element;
            foreach (FrameworkElement tmp in elements)
            {
                element = tmp as IBindContactStatusObjects;
                if (element != null)
                {
                    element.BindObjects(objects);
                }
            }
        }
    }
}
