/*
 * Declares two data sync enums without explicit values, so their numbers follow declaration order
 * from zero.
 */
namespace MELDARIA.NetworkConfig
{
    public enum DataSyncStatus
    {
        Prepared,
        Completed,
        Aborted,
    }

    public enum DataSyncType
    {
        Connect,
        BulkTx,
        BulkRx,
        SyncGlobalUnitData,
        TX_FOR_VER
    }
}
