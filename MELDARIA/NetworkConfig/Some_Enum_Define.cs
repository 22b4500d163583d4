/*
 * Declares two status enums whose integer values are set explicitly and hold no logic.
 */
using System;

namespace MELDARIA.NetworkConfig
{
    public enum StatusType
    {
        Unit = 0,
        Memory = 1
    }

    // enum SyncStatus
    public enum SyncStatus
    {
        Idle = 0,
        CheckedSlot = 1,
        NeedToSync = 2,
        NoNeedToSync = 3,
        FinalizingSync = 4,
        CompleteBulkRX = 5,
        CompleteSync = 6,
        Connecting = 7,
        /// <summary>
        /// Succeed is 8, the highest SyncStatus value.
        /// </summary>
        Succeed = 8
    }
}
