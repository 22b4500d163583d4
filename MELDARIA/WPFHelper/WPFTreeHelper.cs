using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Finds the elements of a kind (a class or an interface they implement) in and under a start
    /// element, through both its logical and its visual children, each element once.
    /// </summary>
    public static class WPFTreeHelper
    {
        /// <summary>The start element and every element under it that is of the type.</summary>
        public static List<FrameworkElement> EnumElements(FrameworkElement startElement, Type type)
        {
            List<FrameworkElement> lstElement = new List<FrameworkElement>();
            if (startElement != null)
            {
                HashSet<DependencyObject> setVisited = new HashSet<DependencyObject>();
                if (type.IsInstanceOfType(startElement))
                {
                    lstElement.Add(startElement);
                }
                setVisited.Add(startElement);
                EnumChildren(lstElement, type, startElement, setVisited);
            }
            return lstElement;
        }

        /// <summary>Adds to the list every element under the parent that is of the type.</summary>
        public static void EnumChildren(List<FrameworkElement> lstElement, Type type, DependencyObject parent)
        {
            HashSet<DependencyObject> setVisited = new HashSet<DependencyObject>();
            setVisited.Add(parent);
            EnumChildren(lstElement, type, parent, setVisited);
        }

        /// <summary>
        /// Every element of type T in the visual tree under the parent, added to the given list
        /// (a new one when null).
        /// </summary>
        public static List<T> EnumVisualElements<T>(List<T> lstElement, DependencyObject parent) where T : DependencyObject
        {
            if (lstElement == null)
            {
                lstElement = new List<T>();
            }
            if (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D)
            {
                int nCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < nCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    if (child is T)
                    {
                        lstElement.Add((T)child);
                    }
                    EnumVisualElements(lstElement, child);
                }
            }
            return lstElement;
        }

        private static void EnumChildren(List<FrameworkElement> lstElement, Type type, DependencyObject parent, HashSet<DependencyObject> setVisited)
        {
            List<DependencyObject> lstChild = new List<DependencyObject>();
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject dep = child as DependencyObject;
                if (dep != null)
                {
                    lstChild.Add(dep);
                }
            }
            if (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D)
            {
                int nCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < nCount; i++)
                {
                    lstChild.Add(VisualTreeHelper.GetChild(parent, i));
                }
            }
            foreach (DependencyObject child in lstChild)
            {
                if (!setVisited.Add(child))
                {
                    continue;
                }
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null && type.IsInstanceOfType(fe))
                {
                    lstElement.Add(fe);
                }
                EnumChildren(lstElement, type, child, setVisited);
            }
        }
    }
}
