/*
 * Contracts for controls that accept either an array or a single contact status object.
 */
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MeterPanel
{
    public interface IBindContactStatusObjects
    {
        void BindObjects(ContactStatusObj[] objects);
    }

    public interface IBindContactStatusObject
    {
        void BindObject(ContactStatusObj objContactStatus);
    }
}
