using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// One DispatcherTimer a key. A key (an enum value, a number, a command) is registered once with
    /// its handler, then started with an interval and stopped. The timer repeats until stopped; the
    /// handler gets the DispatcherTimer as sender, its Tag holding the key.
    /// </summary>
    public class TimerHelper
    {
        private readonly Dictionary<object, DispatcherTimer> m_dicTimer = new Dictionary<object, DispatcherTimer>();
        private readonly object m_objLock = new object();

        /// <summary>Creates the timer of the key on the calling thread's dispatcher.</summary>
        public void RegisterTimer(object key, EventHandler handler)
        {
            lock (m_objLock)
            {
                DispatcherTimer timer;
                if (m_dicTimer.TryGetValue(key, out timer))
                {
                    timer.Stop();
                }
                timer = new DispatcherTimer();
                timer.Tag = key;
                timer.Tick += handler;
                m_dicTimer[key] = timer;
            }
        }

        /// <summary>(Re)starts the timer of the key with the interval in milliseconds.</summary>
        public void Start(object key, int nMilliseconds)
        {
            DispatcherTimer timer = GetTimer(key);
            if (timer != null)
            {
                timer.Stop();
                timer.Interval = TimeSpan.FromMilliseconds(nMilliseconds);
                timer.Start();
            }
        }

        public void Stop(object key)
        {
            DispatcherTimer timer = GetTimer(key);
            if (timer != null)
            {
                timer.Stop();
            }
        }

        public void StopAll()
        {
            lock (m_objLock)
            {
                foreach (DispatcherTimer timer in m_dicTimer.Values)
                {
                    timer.Stop();
                }
            }
        }

        /// <summary>true while the timer of the key runs.</summary>
        public bool IsEnabled(object key)
        {
            DispatcherTimer timer = GetTimer(key);
            return timer != null && timer.IsEnabled;
        }

        /// <summary>Stops every timer and forgets the keys.</summary>
        public void Close()
        {
            lock (m_objLock)
            {
                foreach (DispatcherTimer timer in m_dicTimer.Values)
                {
                    timer.Stop();
                }
                m_dicTimer.Clear();
            }
        }

        private DispatcherTimer GetTimer(object key)
        {
            lock (m_objLock)
            {
                DispatcherTimer timer;
                m_dicTimer.TryGetValue(key, out timer);
                return timer;
            }
        }
    }
}
