/*
 * Holds one row of the connecting dialog. LocalID and IPAddress are fixed when the row is made,
 * while Status, RemoteID and Version are set later and raise PropertyChanged so bound views
 * refresh. ConnectingCommCollection is the observable list of such rows.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.NetworkConfig;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// 接続中ダイアログの一行 (このPCでのID、状態、接続先、ユニット側ID、バージョン)
    /// </summary>
    public class ConnectingCommInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// A new row shows Searching until Status is set.
        /// </summary>
        ConnectingCommStatus m_nStatus = ConnectingCommStatus.Searching;
        int m_nRemoteID;
        uint m_nVersion;

        public event PropertyChangedEventHandler PropertyChanged;

        public ConnectingCommInfo(UnitIDType nUnitID, IPAddress ipaTarget)
        {
            LocalID = nUnitID;
            IPAddress = ipaTarget;
        }

        public UnitIDType LocalID { get; private set; }
        public IPAddress IPAddress { get; private set; }

        public ConnectingCommStatus Status
        {
            get { return m_nStatus; }
            // Each setter raises PropertyChanged even when the new value equals the old one.
            set { m_nStatus = value; OnPropertyChanged("Status"); }
        }

        public int RemoteID
        {
            get { return m_nRemoteID; }
            set { m_nRemoteID = value; OnPropertyChanged("RemoteID"); }
        }

        public uint Version
        {
            get { return m_nVersion; }
            set { m_nVersion = value; OnPropertyChanged("Version"); }
        }

        void OnPropertyChanged(string sName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
        }
    }

    public class ConnectingCommCollection : ObservableCollection<ConnectingCommInfo>
    {
    }
}
