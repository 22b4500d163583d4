/*
 * Finds each element under a starting element that WPFTreeHelper.EnumElements returns for
 * IGraphLineInfo, and hands every GraphLineInfo in this list to each one through
 * BindGraphLineInfo.
 */
using System.Collections.Generic;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl
{
    public class GraphLineInfoCollection : List<GraphLineInfo>
    {
        public void SearchBindTarget(FrameworkElement startElement)
        {
            List<FrameworkElement> elements = WPFTreeHelper.EnumElements(startElement, typeof(IGraphLineInfo));
            IGraphLineInfo lineInfoObj;
            foreach (FrameworkElement element in elements)
            {
                lineInfoObj = element as IGraphLineInfo;
                // The as-cast skips any enumerated element that is not an IGraphLineInfo.
                if (lineInfoObj != null)
                {
                    foreach (GraphLineInfo lineInfo in this)
                    {
                        lineInfoObj.BindGraphLineInfo(lineInfo);
                    }
                }                
            }
        }
    }
}
