using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// FBSControl 설정 바인딩 처리 클래스
    /// </summary>
    public class BindFBSControlObject
    {
        /// <summary>
        /// 출력 대상 FBSControl 모듈 바인딩 처리
        /// </summary>
        /// <param name="objFBSControl">FBSControl 모듈 객체</param>
        /// <param name="startElement">Framework Element 개체(상위 Element)</param>
        public static bool Bind(FBSControlObj objFBSControl, FrameworkElement startElement)
        {
            // Tree 구조의 하위 class enum
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IBindFBSControlObject));
            // Only the first matching element is bound; false means no element implements
            // IBindFBSControlObject.
            foreach (FrameworkElement obj in elements)
            {
                IBindFBSControlObject target = obj as IBindFBSControlObject;
                if (target != null)
                {
                    target.BindObject(objFBSControl);
                    return true;
                }
            }
            return false;
        }
    }
}
