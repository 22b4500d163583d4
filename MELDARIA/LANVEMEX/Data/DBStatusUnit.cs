/*
 * Keeps a one-row status table of seven columns for a single unit. The constructor creates the
 * table from `aryCreateTableFormat`. `Initialize` clears it and inserts one row of defaults.
 * `ResetStatusData` writes the same defaults through the `DataDynamic` database for this unit.
 * `GetStatusParams` returns a typed column list that the static constructor builds once and every
 * instance shares.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;


namespace MELDARIA.LANVEMEX.Data
{
    public class DBStatusUnit
        : DBStatusBase, IRequireInitialize, IDynamicStatus
    {
        /// <summary>
        /// Column order matters here: `sInsertRecordFormat` is built from this array, and
        /// `Initialize` passes its values positionally in the same order after the table name.
        /// </summary>
        private static readonly string[] aryCreateTableFormat
            = { "SYNCLOCK", "FANSTATUS", "COBRANETIF", "SLOT7INPUTS", "SLOT7OUTPUTS", "SLOT8INPUTS", "SLOT8OUTPUTS" };
        private static readonly string sInsertRecordFormat
            = DBTableBase.GetInsertTable(aryCreateTableFormat);

        private static List<DataParamType> m_lstStatusParam;

        public DBStatusUnit(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }


        /// <summary>
        /// Runs once before first use of the type, so every `DBStatusUnit` returns the same list
        /// object from `GetStatusParams`.
        /// </summary>
        static DBStatusUnit()
        {
            m_lstStatusParam = new List<DataParamType>();
            m_lstStatusParam.Add(new DataParamType("SYNCLOCK", false, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("FANSTATUS", false, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("SLOT7INPUTS", false, TypeCode.Int32));
            m_lstStatusParam.Add(new DataParamType("SLOT7OUTPUTS", false, TypeCode.Int32));
            m_lstStatusParam.Add(new DataParamType("SLOT8INPUTS", false, TypeCode.Int32));
            m_lstStatusParam.Add(new DataParamType("SLOT8OUTPUTS", false, TypeCode.Int32));
        }

        #region //IRequireInitialize用

        public void Initialize()
        {
            this.Initialize(TableName);
        }

        public void Initialize(string sTableName)
        {
            // `Delete` runs before the insert, so the table is rewritten with the default row.
            Delete();

            DbCommand cmd = this.Connection.CreateCommand();
            // `TableName` fills `{0}` and each following argument fills one column in
            // `aryCreateTableFormat` order: `SYNCLOCK` and `FANSTATUS` start at 1, the rest at 0.
            cmd.CommandText = string.Format(
                sInsertRecordFormat
                , TableName
                , 1       //SYNCLOCK
                , 1       //FANSTATUS
                , 0       //COBRANETIF
                , 0       //SLOT7INPUTS
                , 0       //SLOT7OUTPUTS
                , 0       //SLOT8INPUTS
                , 0       //SLOT8OUTPUTS
                );
            cmd.ExecuteNonQuery();
        }

        #endregion

        #region //実装メソッド

        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }

        #endregion //実装メソッド

        /// <summary>
        /// Restores the same defaults `Initialize` inserts, but as an update through
        /// `SetInt32Values` with null as the where argument, without deleting or inserting rows.
        /// </summary>
        public void ResetStatusData()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();

            dicParam["SYNCLOCK"] = 1;
            dicParam["FANSTATUS"] = 1;
            dicParam["COBRANETIF"] = 0;
            dicParam["SLOT7INPUTS"] = 0;
            dicParam["SLOT7OUTPUTS"] = 0;
            dicParam["SLOT8INPUTS"] = 0;
            dicParam["SLOT8OUTPUTS"] = 0;

            DataDynamic.GetDB(UnitID).SetInt32Values(TableName, dicParam, null);
        }
    }
}
