/*
 * Lists the console layers one to four, with zero meaning no layer.
 */
namespace MELDARIA.PresetHelper
{
    public enum PresetConsoleLayer
    {
        None = 0,
        Layer1 = 1,
        Layer2 = 2,
        Layer3 = 3,
        Layer4 = 4
    }
}
