/*
 * Common surface of unit managers; ConsoleManager answers false for IsProcessor and returns null
 * from GetD2KSPUnit.
 */
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager
{
    public interface IUnitManager
    {
        bool IsProcessor { get; }
        UnitInfo LANVEMEXUnitInfo { get; set; }
        D2KSPUnit GetD2KSPUnit();
        LANVEMEXConsoleUnit GetLANVEMEXConsoleUnit();
    }
}
