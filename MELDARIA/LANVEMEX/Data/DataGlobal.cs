/*
 * Abstract DataBase subclass whose constructor passes the unit ID and null to DataBase.
 */
using System.Data.SQLite;

using MELDARIA.WPFHelper;

using MELDARIA.LANVEMEX.Data.Properties;

namespace MELDARIA.LANVEMEX.Data
{
    public abstract class DataGlobal : DataBase
    {
        public DataGlobal(UnitIDType nUnitID, string sFilePath)
            : base(nUnitID, null)
        {}
    }
}
