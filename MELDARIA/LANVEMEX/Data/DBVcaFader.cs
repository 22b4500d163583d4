/*
 * Keeps one status row per channel of each flow channel area, holding the VCA gain in tenths of a
 * dB, and gives the base status class its three columns through GetStatusParams. The constructor
 * creates the table. Initialize rebuilds the rows at -2048. ResetStatusData writes -2048 back into
 * VCAFADER without touching the rows' area and channel values.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// VCA fader status per channel of every flow area: the VCA gain in tenths of a dB
    /// (VCAFADER, -2048 = -∞), as the unit reports it. VCAFaderStatusObj reads the rows.
    /// </summary>
    class DBVcaFader : DBStatusBase, IRequireInitialize, IDynamicStatus
    {
        /// <summary>
        /// The value Initialize and ResetStatusData both write, so a fresh table and a reset table
        /// read the same.
        /// </summary>
        private const int VCAFADER_MIN = -2048;

        private static readonly string[] aryCreateTableFormat = new string[] { "CHAREA", "CH", "VCAFADER" };
        /// <summary>
        /// Built once from the same column list as the table, so Initialize passes the table name
        /// and then CHAREA, CH and VCAFADER in that order.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        private static List<DataParamType> m_lstStatusParam = new List<DataParamType>()
            {
                new DataParamType("CHAREA", true, TypeCode.Byte),
                new DataParamType("CH", true, TypeCode.Byte),
                new DataParamType("VCAFADER", false, TypeCode.Int16),
            };

        public DBVcaFader(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        public void Initialize()
        {
            // Delete runs before the loop so that a repeated Initialize starts from an empty table
            // and still ends with one row per channel.
            Delete();

            DbCommand cmd = this.Connection.CreateCommand();
            // One command is reused and only its text changes per row, so the row count is the sum
            // of MaxChannelEnumeration over the flow areas.
            foreach (CHAREA nChArea in DataConst.FlowChAreaEnumeration())
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nChArea), nChannel, VCAFADER_MIN);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }

        /// <summary>
        /// Every VCA fader back to -∞.
        /// </summary>
        public void ResetStatusData()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["VCAFADER"] = VCAFADER_MIN;
            // Only VCAFADER is in the dictionary, so every row keeps its CHAREA and CH and takes
            // -2048.
            SetInt32Values(dicParam, null);
        }
    }
}
