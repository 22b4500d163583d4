/*
 * Keeps a connection status byte for each UnitConnectionTarget value, counting from 0. Initialize
 * rebuilds one row per target with status 0. ResetStatusData sets STATUS to 0 through the unit's
 * DataDynamic database.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ユニット接続ステータスクラス
    /// </summary>
    public class DBStatusUnitConnection : DBStatusBase, IRequireInitialize, IDynamicStatus
    {
        /// <summary>
        /// TARGET is the key and STATUS the value, matching the parameter list below.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = new string[]{
                        "TARGET", "STATUS"};

        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        
        private static List<DataParamType> m_lstStatusParam = new List<DataParamType>();

        public DBStatusUnitConnection(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        static DBStatusUnitConnection()
        {
            m_lstStatusParam.Add(new DataParamType("TARGET", true, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("STATUS", false, TypeCode.Byte));

        }

        public void Initialize()
        {
            // Delegates with this instance's table name.
            Initialize(TableName);

        }
        /// <summary>
        /// ユニット接続ステータステーブル初期化
        /// </summary>
        public void Initialize(string     sTableName)
        {
            Delete();
            var cmd = Connection.CreateCommand();
            // Counts up from 0 and stops at the first integer the enum does not define. For
            // example, values 0, 1 and 2 give three rows, and a gap at 3 would stop the loop
            // before any later value.
            for (int nTarget = 0; Enum.IsDefined(typeof(UnitConnectionTarget), nTarget); nTarget++)
            {
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, nTarget, 0);
                cmd.ExecuteNonQuery();
            }
        }
        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }
        public void ResetStatusData()
        {
            // STATUS is set to 0 with no WHERE dictionary given.
            var dicParam = new Dictionary<string, object>() { { "STATUS", 0 } };

            DataDynamic.GetDB((UnitIDType)UnitID).SetInt32Values(TableName, dicParam, null);
        }

    }
    

}
