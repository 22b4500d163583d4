/*
 * Contract for objects that take a unit ID in Create.
 */
namespace MELDARIA.LANVEMEX.Data
{
    public interface IRequireCreate
    {
        void Create(UnitIDType nUnitID);
    }
}
