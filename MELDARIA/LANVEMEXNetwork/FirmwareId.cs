namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// Index of a firmware version in DataConnectManager.GetVertionNo; the unit's LCP version is
    /// the first one, which the other callers read as GetVertionNo(0).
    /// </summary>
    public enum FirmwareId
    {
        LCP = 0
    }
}
