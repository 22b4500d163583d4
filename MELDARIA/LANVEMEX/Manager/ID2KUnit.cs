/*
 * Lets a unit report whether it is a processor; LANVEMEXConsoleUnit always reports false.
 */
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager
{
    public interface ID2KUnit
    {
        bool IsProcessor { get; }
    }
}
