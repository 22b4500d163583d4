/*
 * Pairs an identifier of any type with the version numbers given for it, kept in the order they
 * were passed.
 */
namespace MELDARIA.NetworkConfig
{
    /// <summary>
    /// ファームウェアバージョン一覧の一行 (ユニット: FIRM/DSP/BOOT、コンソール: MAIN/SUB)
    /// </summary>
    public class FirmVersionInfo
    {
        public FirmVersionInfo(object oID, params int[] aryVersion)
        {
            ID = oID;
            Versions = aryVersion;
        }

        public object ID { get; private set; }
        public int[] Versions { get; private set; }
    }
}
