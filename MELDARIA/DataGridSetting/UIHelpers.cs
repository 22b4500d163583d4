/*
 * Provides static visual-tree helpers: climbing from an element to its nearest ancestor of a given
 * type, finding the parent of both visuals and content elements, pushing binding values back to
 * their sources across a subtree, and finding the typed element under a point.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MELDARIA.DataGridSetting
{
    public static class UIHelpers
    {
        /// <summary>
        /// Starts from the parent rather than the child itself and recurses upward until a match or
        /// the root is reached; it returns null if there is no match.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            DependencyObject parentObject = GetParentObject(child);

            if (parentObject == null) return null;

            T parent = parentObject as T;

            if (parent != null) return parent;

            return TryFindParent<T>(parentObject);
        }

        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null) return null;

            //handle content elements separately
            ContentElement contentElement = child as ContentElement;

            // Content elements such as text runs are not visuals, and VisualTreeHelper.GetParent
            // accepts only visuals. So their content parent is tried first, then their logical
            // parent.
            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);

                if (parent != null) return parent;

                FrameworkContentElement frameworkContentElement = contentElement as FrameworkContentElement;

                return frameworkContentElement != null ? frameworkContentElement.Parent : null;
            }

            //if it's not a ContentElement, rely on VisualTreeHelper
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// For obj and every visual descendant, depth first, each listed property that has a
        /// binding expression writes its current value back to its source.
        /// </summary>
        public static void UpdateBindingSources(DependencyObject obj,
            params DependencyProperty[] properties)
        {
            foreach (DependencyProperty prop in properties)
            {
                BindingExpression be =
                  BindingOperations.GetBindingExpression(obj, prop);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }

            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject subObj = VisualTreeHelper.GetChild(obj, i);
                UpdateBindingSources(subObj, properties);
            }
        }

        public static T TryFindFromPoint<T>(UIElement reference, Point point)
            where T : DependencyObject
        {
            var element = reference.InputHitTest(point) as DependencyObject;

            if (element == null) return default(T);
            // A hit element that is already a T is returned as it is; otherwise its ancestors are
            // searched.
            if (element is T) return (T)element;

            return TryFindParent<T>(element);
        }
    }
}
