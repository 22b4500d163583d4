using System;
using System.Collections.Generic;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Byte queue of the network classes: the receive thread writes what arrives, the parsers read
    /// whole headers and contents off the front. Every call locks, since the two run on different
    /// threads.
    /// </summary>
    public class FIFOQueue
    {
        private readonly Queue<byte> m_queData;
        private readonly object m_objLock = new object();

        /// <param name="nCapacity">initial size of the buffer in bytes</param>
        public FIFOQueue(int nCapacity)
        {
            m_queData = new Queue<byte>(nCapacity);
        }

        /// <summary>Appends the bytes at the end of the queue.</summary>
        public void Write(byte[] aryData)
        {
            lock (m_objLock)
            {
                foreach (byte by in aryData)
                {
                    m_queData.Enqueue(by);
                }
            }
        }

        /// <summary>Takes up to nCount bytes off the front of the queue.</summary>
        public byte[] Read(int nCount)
        {
            lock (m_objLock)
            {
                int nRead = Math.Min(nCount, m_queData.Count);
                byte[] aryData = new byte[nRead];
                for (int i = 0; i < nRead; i++)
                {
                    aryData[i] = m_queData.Dequeue();
                }
                return aryData;
            }
        }

        /// <summary>Number of bytes waiting to be read.</summary>
        public int GetCount()
        {
            lock (m_objLock)
            {
                return m_queData.Count;
            }
        }

        public void Clear()
        {
            lock (m_objLock)
            {
                m_queData.Clear();
            }
        }
    }
}
