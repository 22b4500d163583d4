/*
 * Contracts for controls accepting level status objects as a flat or two-dimensional array.
 */
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MeterPanel
{
    public interface IBindLevelStatusObjects
    {
        void BindObjects(LevelStatusObj[] objects);
    }

    public interface IBindLevelStatusStereoObjects
    {
        void BindObjects(LevelStatusObj[,] objects);
    }
}
