namespace MELDARIA.DynamicsCtrl.Logic
{
    /// <summary>
    /// Stored value of the BOXON column: 0 is off, 1 is on.
    /// </summary>
    public enum BoxOn
    {
        Off = 0,
        On = 1
    }
}
