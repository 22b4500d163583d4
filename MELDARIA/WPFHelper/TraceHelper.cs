using System;
using System.Diagnostics;

namespace MELDARIA.WPFHelper
{
    /// <summary>Debug trace lines stamped with the time.</summary>
    public static class TraceHelper
    {
        private static readonly object m_objLock = new object();
        private static ConsoleTraceListener m_listenerConsole;

        /// <summary>
        /// Writes the message to the trace listeners, after the time of day, or after the date and
        /// time when bWithDate is true.
        /// </summary>
        public static void WriteLineWithTime(string sMessage, bool bWithDate)
        {
            string sFormat = bWithDate ? "{0:yyyy/MM/dd HH:mm:ss.fff} {1}" : "{0:HH:mm:ss.fff} {1}";
            Trace.WriteLine(string.Format(sFormat, DateTime.Now, sMessage));
        }

        /// <summary>Sends the trace output to the console as well (once).</summary>
        public static void EnableDebugConsole()
        {
            lock (m_objLock)
            {
                if (m_listenerConsole == null)
                {
                    m_listenerConsole = new ConsoleTraceListener();
                    Trace.Listeners.Add(m_listenerConsole);
                }
            }
        }
    }
}
