/*
 * Declares one direction enum whose values 0 to 3 are set explicitly.
 */
namespace MELDARIA.NetworkConfig
{
    public enum DIRECTION
    {
        NONE = 0,
        PCtoSP = 1,
        SPtoPC = 2,
        MIXED = 3
    }
}
