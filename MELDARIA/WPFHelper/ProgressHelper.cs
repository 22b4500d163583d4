using System;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Counts the amount done of a known total (the bytes of a file being uploaded) and gives it as
    /// a percentage.
    /// </summary>
    public class ProgressHelper
    {
        private readonly long m_nTotal;
        private long m_nDone;

        public ProgressHelper(long nTotal)
        {
            m_nTotal = nTotal;
        }

        /// <summary>Adds an amount done.</summary>
        public void Add(long nAmount)
        {
            m_nDone += nAmount;
        }

        /// <summary>Amount done in percent of the total, 0 to 100.</summary>
        public int Percentage
        {
            get
            {
                if (m_nTotal <= 0)
                {
                    return 0;
                }
                return (int)(Math.Min(m_nDone, m_nTotal) * 100 / m_nTotal);
            }
        }
    }
}
