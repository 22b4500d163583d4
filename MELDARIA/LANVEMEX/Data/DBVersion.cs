/*
 * Holds one row per unit with the unit's ENABLED flag and its firmware, DSP and boot version
 * numbers, all stored as UInt32. The constructor creates the table, and Initialize replaces the
 * unit's row with one whose four values are zero.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBVersion : DBStatusBase, IPermanent
    {
        private static readonly string[] aryCreateTableFormat = { "ENABLED",
                                                                  "FIRMVER",
                                                                  "DSPVER",
                                                                  "BOOTVER",
        };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat, true);

        private static List<DataParamType> m_lstStatusParam;

        public DBVersion(DbConnection cnn, string sTableName)
            : base(cnn, sTableName)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat, true), false);
        }
       
        public void Initialize(UnitIDType nUnitID)
        {
            Initialize(nUnitID, TableName);
        }


        public void Initialize(UnitIDType nUnitID, string sTableName)
        {
            // The unit's old row is removed first, so repeated calls leave a single row.
            Delete(nUnitID, sTableName);

            DbCommand cmd = CreateCommand();

            // The format is filled with the table name, the unit ID and then ENABLED, FIRMVER,
            // DSPVER and BOOTVER, all set to 0.
            cmd.CommandText = string.Format(sInsertRecordFormat, sTableName, Convert.ToInt32(nUnitID), 0, 0, 0, 0);
            cmd.ExecuteNonQuery();
        }


        static DBVersion()
        {
            m_lstStatusParam = new List<DataParamType>();
            // ENABLED is the only parameter given false for the second argument.
            m_lstStatusParam.Add(new DataParamType("ENABLED", false, TypeCode.UInt32));
            m_lstStatusParam.Add(new DataParamType("FIRMVER", true, TypeCode.UInt32));
            m_lstStatusParam.Add(new DataParamType("DSPVER", true, TypeCode.UInt32));
            m_lstStatusParam.Add(new DataParamType("BOOTVER", true, TypeCode.UInt32));

        }

        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }
    }
}
