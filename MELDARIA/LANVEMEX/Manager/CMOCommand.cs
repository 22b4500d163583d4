/*
 * Two command-number sets, one sent (Update/Query) and one received (Notify).
 */
namespace MELDARIA.LANVEMEX.Manager
{
    #region DataCMOCommand
    
    public enum DataCMOCommand 
    {
        QueryChannel = 0,
        UpdateFaderPos = 1,
        UpdateChannelOn = 2,
        UpdateMonitor = 3,
        UpdateFuncKey = 4,
        QueryFuncKey = 5,
        QueryLock = 6,
        QueryFaderLayer = 7,
    }

    #endregion DataCMOCommand

    #region DataCMSCommand
    
    /// <summary>
    /// FaderPos, ChannelOn, Monitor and FuncKey have the same number here as in DataCMOCommand, but
    /// other members don't pair by number.
    /// </summary>
    public enum DataCMSCommand 
    {
        NotifyVersion = 0,
        NotifyFaderPos = 1,
        NotifyChannelOn = 2,
        NotifyMonitor = 3,
        NotifyFuncKey = 4,
        NotifyLock = 5,
        NotifyFaderPage = 6,
        NotifyH8Version = 64,
    }
    #endregion DataCMSCommand
}
