/*
 * Command numbers for edit traffic, grouped by use: startup, browsing and authoring. Every value
 * is set explicitly, so reordering members doesn't change any number, and the values were checked
 * to be distinct.
 */
namespace MELDARIA.LANVEMEX.Manager
{
    #region DataEditCommand
    
    public enum DataEditCommand 
    {
        // 起動時のコマンド
        
        //  SP to PC
        QueryAlive = 0,
        UpdatePresetNo = 1,
        ExecuteStore = 2,
        FBSControl = 3,
        ExecuteStaticStore = 4,
        DisableEdit =5,
        QueryMonitorSel = 6,
        
        //  PC to SP
        UpdateMonitorSel = 7,
        ClearAllMonitor = 8,
        ExecuteMuteAll =9,
        /// <summary>
        /// Declared with the startup commands but numbered in the 0x50 query block, directly after
        /// QueryCobraNetIF (0x57).
        /// </summary>
        QueryMuteAll = 0x58,
        SendEditStatus = 10,
        ExecuteTrash = 11,



        //閲覧時のコマンド
        QueryName = 0x30,
        QueryPresetInfo = 0x31,
        QueryContactClosure = 0x32,
        QueryFaderModuleAssign = 0x33,
        QueryCobraBundle = 0x34,
        QuerySyncMode = 0x35,
        QueryAuxComm = 0x36,
        QueryPowerOnMemory = 0x37,
        QueryInitialFaderLayer = 0x38,

        /// <summary>
        /// Each Update in this block is its Query counterpart plus 0x10, e.g. QueryName 0x30
        /// becomes UpdateName 0x40.
        /// </summary>
        UpdateName = 0x40,
        UpdatePresetInfo = 0x41,
        UpdateContactClosure = 0x42,
        UpdateFaderModuleAssign = 0x43,
        UpdateCobraBundle = 0x44,
        UpdateSyncMode = 0x45,
        UpdateAuxComm = 0x46,
        UpdatePowerOnMemory = 0x47,
        UpdateInitialFaderLayer = 0x48,

        QueryPCConnection = 0x50,
        QueryEditStatus = 0x51,
        QueryPresetNo = 0x52,
        QueryVersionNo = 0x53,
        QuerySlotStatus = 0x54,
        QueryFBSExecStatus = 0x55,
        QueryConsoleIP = 0x56,
        QueryCobraNetIF = 0x57,


        UpdatePCConnection = 0x60,
        UpdateConsoleIP = 0x61,
        ReleaseApplication = 0x62,
        /// <summary>
        /// 0xFF lies outside every other block used here.
        /// </summary>
        NoCommand = 0xFF,


        //オーサリング時のコマンド
        // to Unit - 0x10 offset to Console - 0x20 offset
        QueryFader = 0x10,
        QueryTrim = 0x11,
        QueryFilter = 0x12,
        QueryFBS = 0x13,
        QueryXGD = 0x14,
        QueryDelay = 0x15,
        QueryCL = 0x16,
        QueryAutomix = 0x17,
        QueryNOMAttn = 0x18,
        QueryMatrix = 0x19,
        QuerySelector = 0x1A,
        QueryModule = 0x1B,
        QueryFBSMode = 0x1C,
        QuerySubInFader = 0x1D,
        QueryMute = 0x1E,

        // to Unit - 0x20 offset to Console - 0x40 offset
        UpdateFader = 0x20,
        UpdateTrim = 0x21,
        UpdateFilter = 0x22,
        UpdateFBS = 0x23,
        UpdateXGD = 0x24,
        UpdateDelay = 0x25,
        UpdateCL = 0x26,
        UpdateAutomix = 0x27,
        UpdateNOMAttn = 0x28,
        UpdateMatrix = 0x29,
        UpdateSelector = 0x2A,
        UpdateModule = 0x2B,
        UpdateFBSMode = 0x2C,
        UpdateSubInFader = 0x2D,
        UpdateMute = 0x2E,
    }

    #endregion DataEditCommand
}
