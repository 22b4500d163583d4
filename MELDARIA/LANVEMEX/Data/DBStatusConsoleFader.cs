/*
 * Holds per-console fader status rows, one for each console position, with a column for the fader
 * value to send and one for the value received back. The constructor creates the table, and
 * Initialize replaces one console's rows with a zeroed row per position. The static parameter
 * lists tell the base class which columns take part in sending, querying and applying.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;
using System.Data.SQLite;


using MELDARIA.WPFHelper;


namespace MELDARIA.LANVEMEX.Data
{
    public class DBStatusConsoleFader : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus
    {
        private static readonly string[] aryCreateTableFormat = { "CH", "FADER", "RCVFADER" };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTableForConsole(aryCreateTableFormat, true);

        public DBStatusConsoleFader(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {   
            CreateTable(DBTableBase.GetConsoleInitializeTable(aryCreateTableFormat, true));
        }

        public void Initialize(ConsoleIDType nConsoleID)
        {
            Initialize(nConsoleID, TableName);
        }

        public void Initialize(ConsoleIDType nConsoleID, string sTableName)
        {
            try
            {
                // Rows of the console are removed first so that repeated calls start from an empty
                // set; if an insert fails, the rows already inserted stay, and the error is logged
                // and rethrown.
                Delete(nConsoleID, sTableName);
                // One command object serves every insert, and only its text changes per position.
                DbCommand cmd = Connection.CreateCommand();
                foreach (int nCH in DataConst.ConsoleAllPositionEnumeration())
                {
                    // After the table name come the console ID as an integer, the position number
                    // and zeros for the remaining placeholders, so every fader value starts at 0.
                    cmd.CommandText = String.Format(sInsertRecordFormat, sTableName, Convert.ToInt32(nConsoleID), nCH, 0, 0, 0);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private static readonly List<DataParamType> m_lstSendParam;
        private static readonly List<DataParamType> m_lstQueryParam;
        private static readonly List<DataParamType> m_lstApplyParam;
        /// <summary>
        /// CH is flagged true in all three lists, and RCVFADER is also flagged true in the query
        /// list; sending uses FADER while querying and applying use RCVFADER, so outgoing and
        /// received values live in separate columns.
        /// </summary>
        static DBStatusConsoleFader()
        {
            m_lstSendParam = new List<DataParamType>();
            m_lstQueryParam = new List<DataParamType>();
            m_lstApplyParam = new List<DataParamType>();
            m_lstSendParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("FADER", false, TypeCode.Int16));
            m_lstQueryParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("RCVFADER", true, TypeCode.Int16));
            m_lstApplyParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstApplyParam.Add(new DataParamType("RCVFADER", false, TypeCode.Int16));
        }
        /// <summary>
        /// Each getter hands out the shared static list itself, so a caller that modifies it
        /// modifies it for every instance.
        /// </summary>
        public override List<DataParamType> GetSendParams()
        {
            return m_lstSendParam;
        }

        public override List<DataParamType> GetQueryParams()
        {
            return m_lstQueryParam;
        }

        public override List<DataParamType> GetApplyParams()
        {
            return m_lstApplyParam;
        }

        public void ResetStatusData(ConsoleIDType nConsoleID)
        {
        }
    }
}
