/*
 * Names the parameter that fader strips and name labels display.
 */
namespace MELDARIA.FaderCtrl
{
    public enum FaderMode
    {
        Fader = 0,
        VCA = 1,
        GrTrim = 2,
    }
}
