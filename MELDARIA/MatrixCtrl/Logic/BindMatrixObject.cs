/*
 * Walks the WPF element tree from a starting element and hands one shared matrix collection to
 * each element that WPFTreeHelper returns for the IBindMatrixObjects type.
 */
using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.MatrixCtrl.Logic
{
    public class BindMatrixObject
    {
        public static void Bind(MatrixObjCollection objects, FrameworkElement startElement)
        {
            // 생성자에서 초기화해야 할 것들을 할당해 준다.
            List<FrameworkElement> bindObjects = WPFTreeHelper.EnumElements(startElement, typeof(IBindMatrixObjects));
            foreach (FrameworkElement obj in bindObjects)
            {
                IBindMatrixObjects o = obj as IBindMatrixObjects;
                // Elements that do not implement the interface are skipped instead of failing the
                // cast.
                if (o != null)
                {
                    o.BindObjects(objects);
                }
            }
        }
    }
}
