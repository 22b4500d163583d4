/*
 * Names numeric codes for data-sync commands, each value set explicitly so that reordering members
 * keeps existing numbers.
 */
using System.Windows;

namespace MELDARIA.NetworkConfig
{
    /// <summary>
    /// Codes group by high hex digit: 0x0 queries and unit ID, 0x1 sync begin/end, 0x3 config data,
    /// 0x4 and 0x5 store data, 0x6 console ID.
    /// </summary>
    public enum DataSyncCommand
    {
        QueryAlive = 0x00,
        QueryUnitID = 0x01,
        UpdateUnitID = 0x02,
        QueryPresetNo = 0x03,
        QueryVersionNo = 0x04,
        QuerySlotStatus = 0x05,
        BeginDataSync = 0x10,
        EndDataSync = 0x11,
        QueryTimeStamp = 0x20,
        ReadyConfigData = 0x30,
        NotifyReceiveConfigData = 0x31,
        NotifySendConfigData = 0x32,
        ReadyStoreDataForSQLite = 0x40,
        NotifyReceiveStoreDataForSQLite = 0x41,
        NotifySendStoreData = 0x42,
        ReadyStoreDataForDeviceSQL = 0x50,
        NotifyReceiveStoreDataForDeviceSQL = 0x51,
        SearchID = 0x60,
        GetConsoleID = 0x61,
        SetConsoleID = 0x62,
        /// <summary>
        /// 0xFF is the largest value a byte holds, set apart from the groups.
        /// </summary>
        EnableControl = 0xFF,
    }
}
