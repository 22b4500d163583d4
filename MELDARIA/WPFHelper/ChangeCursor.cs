using System;
using System.Windows.Input;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Shows the given cursor over the whole program until disposed (a using block around long
    /// work); then the cursor before it comes back.
    /// </summary>
    public class ChangeCursor : IDisposable
    {
        private readonly Cursor m_cursorPrev;
        private bool m_bDisposed;

        public ChangeCursor(Cursor cursor)
        {
            m_cursorPrev = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor;
        }

        public void Dispose()
        {
            if (!m_bDisposed)
            {
                m_bDisposed = true;
                Mouse.OverrideCursor = m_cursorPrev;
            }
        }
    }
}
