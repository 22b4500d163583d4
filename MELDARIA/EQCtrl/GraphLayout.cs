using System;
using System.Windows.Controls;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Holds the graph window of an editor and gives it all of its own area.
    /// </summary>
    public class GraphLayout : Border
    {
        private GraphWnd m_wnd;

        public void SetGraphWnd(GraphWnd wnd)
        {
            Detach();
            m_wnd = wnd;
            Child = m_wnd;
        }

        public void Detach()
        {
            IDisposable disposable = m_wnd as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            m_wnd = null;
            Child = null;
        }
    }
}
