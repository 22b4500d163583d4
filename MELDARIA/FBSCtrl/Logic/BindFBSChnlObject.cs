using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// 제어 대상 FBS 채널 바인딩 처리 클래스
    /// </summary>
    public class BindFBSChnlObject
    {
        /// <summary>
        /// 해당 FBS 채널 바인딩 처리
        /// </summary>
        /// <param name="objFBSChnl">FBS 채널 객체</param>
        /// <param name="startElement">Framework Element 개체(상위 Element)</param>
        public static bool Bind(FBSChnlObj objFBSChnl, FrameworkElement startElement)
        {
            // Tree 구조의 하위 class enum
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IBindFBSChnlObject));
            // Only the first matching element in enumeration order is bound; later matches are
            // left untouched, and false means no element implements IBindFBSChnlObject.
            foreach (FrameworkElement obj in elements)
            {
                IBindFBSChnlObject target = obj as IBindFBSChnlObject;
                if (target != null)
                {
                    target.BindObject(objFBSChnl);
                    return true;
                }
            }
            return false;
        }
    }
}
