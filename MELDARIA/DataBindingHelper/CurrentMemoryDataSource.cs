/*
 * Exposes a bindable flag that tells whether a given memory number is DataStatic.CurrentMemoryNo.
 * The value is worked out on each read. PropertyChanged for IsCurrentMemory is raised whenever
 * DataStatic.MemoryNoChanged fires, so bindings update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using System.Windows;

namespace MELDARIA.DataBindingHelper
{
    public class CurrentMemoryDataSource : INotifyPropertyChanged
    {
        private int m_nMyMemoryNo;
        public event PropertyChangedEventHandler PropertyChanged;

        public CurrentMemoryDataSource(int nMyMemoryNo)
        {
            m_nMyMemoryNo = nMyMemoryNo;
            DataStatic.MemoryNoChanged += new EventHandler(CurrentMemoryDataSource_MemoryNoChanged);
        }
        public bool IsCurrentMemory
        {
            get
            {
                // Example: an instance made for memory 5 reports true only while CurrentMemoryNo
                // is 5.
                if (DataStatic.CurrentMemoryNo != m_nMyMemoryNo)
                    return false;

                return true;
            }
        }

        void CurrentMemoryDataSource_MemoryNoChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentMemory"));
            }
        }

        private static Dictionary<int, CurrentMemoryDataSource> m_dicDataSource = new Dictionary<int, CurrentMemoryDataSource>();
        public static CurrentMemoryDataSource CreateDataSource(int nMemoryNo)
        {
            // A second call with the same number replaces the stored instance and returns the new
            // one.
            m_dicDataSource[nMemoryNo] = new CurrentMemoryDataSource(nMemoryNo);
            return m_dicDataSource[nMemoryNo];
        }
    }
}
