using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// FBS_MODE 바인딩 처리 클래스
    /// </summary>
    public class BindFBSModeObject
    {
        /// <summary>
        /// 출력 대상 FBSMode Param Table 바인딩 처리
        /// </summary>
        public static bool Bind(FBSModeObj objFBSMode, FrameworkElement startElement)
        {
            // Tree 구조의 하위 class enum
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IBindFBSModeObject));
            // Only the first matching element is bound; false means no element implements
            // IBindFBSModeObject.
            foreach (FrameworkElement obj in elements)
            {
                IBindFBSModeObject target = obj as IBindFBSModeObject;
                if (target != null)
                {
                    target.BindObject(objFBSMode);
                    return true;
                }
            }
            return false;
        }
    }
}
