/*
 * Wraps the TOAIPCFG of each found unit in a TCPIPSettingInfo. The address setters write straight
 * into that configuration, while unit ID, version and status text live only in the wrapper.
 * TCPIPSettingCollection sorts its rows into caller-supplied valid and invalid collections by unit
 * ID, by repeated host address, and by whether the host shares the NIC's subnet. CheckConflict
 * checks two lists together for repeated addresses. The sorting methods only add to or remove from
 * the collections passed in and leave the source collection unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Net;
using MELDARIA.IPConfigHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// 一台分の通信設定 (検索結果 TOAIPCFG とユニットID・状態表示)
    /// </summary>
    public class TCPIPSettingInfo : INotifyPropertyChanged
    {
        string m_sStatus = "";
        int m_nUnitID;
        uint m_nVersionNo;

        public event PropertyChangedEventHandler PropertyChanged;

        public TCPIPSettingInfo(TOAIPCFG cfg)
        {
            meldariaIPCFG = cfg;
            // The version is taken once from the configuration; the VersionNo setter changes only
            // this field, not the TOAIPCFG.
            m_nVersionNo = cfg.VersionNo;
        }

        public TOAIPCFG meldariaIPCFG { get; private set; }

        public IPAddress HostAddress
        {
            get { return meldariaIPCFG.HostAddress; }
            // The address setters change the wrapped TOAIPCFG itself, so any holder of that same
            // object sees the new value.
            set { meldariaIPCFG.HostAddress = value; OnPropertyChanged("HostAddress"); }
        }

        public IPAddress SubnetMask
        {
            get { return meldariaIPCFG.SubnetMask; }
            set { meldariaIPCFG.SubnetMask = value; OnPropertyChanged("SubnetMask"); }
        }

        public IPAddress DefaultGW
        {
            get { return meldariaIPCFG.DefaultGW; }
            set { meldariaIPCFG.DefaultGW = value; OnPropertyChanged("DefaultGW"); }
        }

        public ulong MACAddress { get { return meldariaIPCFG.MACAddress; } }
        public IPAddress NICAddress { get { return meldariaIPCFG.NICAddress; } }
        public IPAddress NICIPv4Mask { get { return meldariaIPCFG.NICIPv4Mask; } }

        /// <summary>
        /// The model name travels with the configuration, so the later pages, which list the
        /// units anew from it, keep the name given to a unit added by address.
        /// </summary>
        public string SystemName { get { return meldariaIPCFG.ModelName; } }

        /// <summary>
        /// SystemName has no setter, so a rename goes through here; it writes ModelName and
        /// notifies bindings.
        /// </summary>
        public void SetSystemName(string sName)
        {
            meldariaIPCFG.ModelName = sName;
            OnPropertyChanged("SystemName");
        }

        public int UnitID
        {
            get { return m_nUnitID; }
            set { m_nUnitID = value; OnPropertyChanged("UnitID"); }
        }

        public uint VersionNo
        {
            get { return m_nVersionNo; }
            set { m_nVersionNo = value; OnPropertyChanged("VersionNo"); }
        }

        public string StatusString
        {
            get { return m_sStatus; }
            set { m_sStatus = value; OnPropertyChanged("StatusString"); }
        }

        /// <summary>
        /// アドレス指定で追加した(ブロードキャスト範囲外の)ユニット
        /// </summary>
        public bool IsWideArea { get; set; }

        void OnPropertyChanged(string sName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
        }
    }

    /// <summary>
    /// 通信設定の一覧 (有効・無効の振り分け)
    /// </summary>
    public class TCPIPSettingCollection : ObservableCollection<TCPIPSettingInfo>
    {
        /// <summary>
        /// 一覧の再描画を通知する
        /// </summary>
        public void NotifyChange()
        {
            // A Reset tells bound views to reread the whole list, for example after rows were
            // changed in place.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// IDが 1 以上で重複しないものを有効、それ以外を無効に振り分ける
        /// </summary>
        public void CheckDeviceID(TCPIPSettingCollection tscValid, TCPIPSettingCollection tscInvalid)
        {
            // Each row is compared with every row, itself included, so nSame is 1 for a unique ID.
            // For example, IDs 3, 3, 5 send both 3s to invalid and 5 to valid. An ID of 0 is
            // invalid even when it is unique. The work grows with the square of the row count.
            foreach (TCPIPSettingInfo tsi in this)
            {
                int nSame = 0;
                foreach (TCPIPSettingInfo other in this)
                {
                    if (other.UnitID == tsi.UnitID) nSame++;
                }
                if (tsi.UnitID > 0 && nSame == 1)
                {
                    tscValid.Add(tsi);
                }
                else
                {
                    tscInvalid.Add(tsi);
                }
            }
        }

        /// <summary>
        /// 同じIPアドレスのものを無効、それ以外を有効に振り分ける
        /// </summary>
        public void RemoveConflict(TCPIPSettingCollection tscValid, TCPIPSettingCollection tscInvalid)
        {
            foreach (TCPIPSettingInfo tsi in this)
            {
                int nSame = 0;
                foreach (TCPIPSettingInfo other in this)
                {
                    // object.Equals does not throw on a null HostAddress and compares IPAddress by
                    // value. So two rows with equal addresses held in different objects count as
                    // the same.
                    if (object.Equals(other.HostAddress, tsi.HostAddress)) nSame++;
                }
                if (nSame == 1)
                {
                    // The Contains checks keep a row from being added twice when the target
                    // collections already hold rows.
                    if (!tscValid.Contains(tsi)) tscValid.Add(tsi);
                }
                else
                {
                    if (!tscInvalid.Contains(tsi)) tscInvalid.Add(tsi);
                }
            }
        }

        /// <summary>
        /// 接続元NICと同じネットワークにないものを有効から無効へ移す
        /// </summary>
        /// <returns>すべて同じネットワークならtrue</returns>
        public bool CheckNetworkArea(TCPIPSettingCollection tscValid, TCPIPSettingCollection tscInvalid)
        {
            bool bResult = true;
            foreach (TCPIPSettingInfo tsi in this)
            {
                // Rows with no NIC address or mask, and rows added by address, are not checked and
                // stay where they are.
                if (tsi.NICAddress == null || tsi.NICIPv4Mask == null || tsi.IsWideArea) continue;

                long lHost = IPSettingDlg.GetValueOfIPAddress(tsi.HostAddress);
                long lNIC = IPSettingDlg.GetValueOfIPAddress(tsi.NICAddress);
                long lMask = IPSettingDlg.GetValueOfIPAddress(tsi.NICIPv4Mask);
                if ((lHost & lMask) != (lNIC & lMask))
                {
                    bResult = false;
                    // Only a row that was in the valid list moves to invalid; the result becomes
                    // false even when the row was not in the valid list.
                    if (tscValid.Remove(tsi) && !tscInvalid.Contains(tsi))
                    {
                        tscInvalid.Add(tsi);
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// 有効・無効の一覧の間でIPアドレスが重複していないか
        /// </summary>
        /// <returns>重複がなければtrue</returns>
        public static bool CheckConflict(TCPIPSettingCollection tscValid, TCPIPSettingCollection tscInvalid)
        {
            List<IPAddress> lst = new List<IPAddress>();
            // Valid addresses are read first, then invalid ones, so a repeat within either list or
            // across the two returns false at once. Null counts as an address, so two null hosts
            // also conflict.
            foreach (TCPIPSettingCollection tsc in new TCPIPSettingCollection[] { tscValid, tscInvalid })
            {
                foreach (TCPIPSettingInfo tsi in tsc)
                {
                    if (lst.Contains(tsi.HostAddress)) return false;
                    lst.Add(tsi.HostAddress);
                }
            }
            return true;
        }
    }
}
