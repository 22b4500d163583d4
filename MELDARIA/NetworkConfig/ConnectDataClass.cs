/*
 * Declares two connection status enums whose integer values are set explicitly; neither holds
 * state or logic.
 */
namespace MELDARIA.NetworkConfig
{
    public enum CONNECTSTATUS
    {
        Checking = 0,
        OK = 1,
        Different = 2,
        None = 3,
        UnitError = 4,
        VersionError = 5,
        ConfigError = 6,
        Updating = 7,
        Restarting = 8,
        Reconfig = 9,
        Done = 10,
        /// <summary>
        /// Disconnected is 11, the highest CONNECTSTATUS value, which runs without gaps from 0.
        /// </summary>
        Disconnected = 11
    };

    public enum ConnectingCommStatus
    {
        Searching = 0,
        OK = 1,
        NotFound = 2,
        DiffID = 3,
        UndefIP = 4,
        OlderVersion = 5,
        NewerVersion = 6
    }
}
