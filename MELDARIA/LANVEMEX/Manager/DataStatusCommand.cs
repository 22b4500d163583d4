/*
 * Command numbers for status traffic: closure-driven events, dynamic status, and change notices
 * whose numbers match edit commands. Every value is set explicitly and distinct.
 */
namespace MELDARIA.LANVEMEX.Manager
{
    #region DataStatusCommand
    
    public enum DataStatusCommand 
    {
        //クロージャ駆動の機能
        QueryAlive = 0,
        ChangePresetNo = 1,
        StorePresetNo = 2,
        NotifyStoredStatic = 3,
        NotifyFBSExecuted = 4,
           
        //動的な機能
        LevelStatus = 0x10,
        CompRDStatus = 0x11,
        GateStatus = 0x12,
        VCAFaderStatus = 0x13,
        ModuleSyncStatus = 0x14,
        UnitStatus = 0x15,
        MonitorSelectStatus = 0x16, 
        UnitConnectionStatus = 0x17,

        //エディットコマンドのオウム返し
        
        // to Unit - 0x20 offset to Console - 0x40 offset
        ChangeFader = 0x20,
        ChangeTrim = 0x21,
        ChangeFilter = 0x22,
        ChangeFBS = 0x23,
        ChangeXGD = 0x24,
        ChangeDelay = 0x25,
        ChangeCL = 0x26,
        ChangeAutomix = 0x27,
        ChangeNOMAttn = 0x28,
        ChangeMatrix = 0x29,
        ChangeSelector = 0x2A,
        ChangeModule = 0x2B,
        ChangeFBSMode = 0x2C,
        ChangeSubInFader = 0x2D,
        ChangeMute = 0x2E,
        
        /// <summary>
        /// These use the numbers of DataEditCommand QueryName through QueryAuxComm (0x30–0x36), not
        /// of the Update commands at 0x40.
        /// </summary>
        ChangeName = 0x30,
        ChangePresetInfo = 0x31,
        ChangeContactClosure = 0x32,
        ChangeFaderModuleAssign = 0x33,
        ChangeCobraBundle = 0x34,
        ChangeSyncMode = 0x35,
        ChangeAuxComm = 0x36,
    }
    #endregion DataStatusCommand
}
