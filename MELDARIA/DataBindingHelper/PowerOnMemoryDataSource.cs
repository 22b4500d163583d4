/*
 * Exposes a bindable flag that tells whether a given memory number is the power-on memory returned
 * by DataStatic.GetPowerOnMemoryNo. It reads that number again on every get. It raises
 * PropertyChanged for IsCurrentMemory when DataStatic.PowerOnMemoryChanged fires.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using System.Windows;

namespace MELDARIA.DataBindingHelper
{
    public class PowerOnMemoryDataSource : INotifyPropertyChanged
    {
        private int m_nMyMemoryNo;
        public event PropertyChangedEventHandler PropertyChanged;

        public PowerOnMemoryDataSource(int nMyMemoryNo)
        {
            m_nMyMemoryNo = nMyMemoryNo;
            DataStatic.PowerOnMemoryChanged += new EventHandler(PowerOnMemoryDataSource_PowerOnMemoryChanged);
        }
        public bool IsCurrentMemory
        {
            get
            {
                // Example: for memory 3, this is true only while GetPowerOnMemoryNo returns 3.
                if (DataStatic.GetPowerOnMemoryNo() != m_nMyMemoryNo)
                    return false;

                return true;
            }
        }

        void PowerOnMemoryDataSource_PowerOnMemoryChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentMemory"));
            }
        }

        private static Dictionary<int, PowerOnMemoryDataSource> m_dicDataSource = new Dictionary<int, PowerOnMemoryDataSource>();
        public static PowerOnMemoryDataSource CreateDataSource(int nMemoryNo)
        {
            // This overwrites any instance already stored for the number, and the returned object
            // is the one just created.
            m_dicDataSource[nMemoryNo] = new PowerOnMemoryDataSource(nMemoryNo);
            return m_dicDataSource[nMemoryNo];
        }
    }
}
