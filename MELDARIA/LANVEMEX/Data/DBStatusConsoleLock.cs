/*
 * Keeps a per-console lock status table. The constructor creates the table from a fixed column
 * list, Initialize replaces a console's row with a starting record, and the static parameter lists
 * tell the base class which columns are sent, applied and queried.
 */
using System;
using System.Collections.Generic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBStatusConsoleLock : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus
    {
        private static readonly string[] aryCreateTableFormat = new string[] { "KEYNO", "LED", "DUMMY", "REQLED", "REQDUMMY" };
        /// <summary>
        /// Built once from the same column array as the table, so the insert always matches the
        /// created columns.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTableForConsole(aryCreateTableFormat, true);

        private static List<DataParamType> m_lstSendParam = new List<DataParamType>();
        private static List<DataParamType> m_lstQueryParam = new List<DataParamType>();

        public DBStatusConsoleLock(System.Data.Common.DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // Runs on every construction, so each instance asks for its table with the shared
            // column layout.
            CreateTable(GetConsoleInitializeTable(aryCreateTableFormat, true));
        }

        static DBStatusConsoleLock()
        {
            m_lstSendParam.Add(new DataParamType("KEYNO", false, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("LED", false, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("DUMMY", false, TypeCode.Byte));

            // Queries read the KEYNO and REQ* columns, while sends use KEYNO, LED and DUMMY.
            m_lstQueryParam.Add(new DataParamType("KEYNO", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("REQLED", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("REQDUMMY", true, TypeCode.Byte));
        }

        public void Initialize(ConsoleIDType nConsoleID)
        {
            // Uses this instance's own table name.
            Initialize(nConsoleID, TableName);
        }

        public void Initialize(ConsoleIDType nConsoleID, string sTableName)
        {
            try
            {
                // Removing the console's row first means repeated initialization leaves one row
                // for the console rather than duplicates.
                Delete(nConsoleID, sTableName);
                System.Data.Common.DbCommand cmdInsert = Connection.CreateCommand();
                cmdInsert.CommandText = string.Format(sInsertRecordFormat, sTableName, //table name
                    Convert.ToInt32(nConsoleID),//keyno
                    1,
                    0,
                    0,
                    0,
                    0);
                cmdInsert.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so callers still see the failure.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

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
            // Apply shares the send list, so any change to that list affects both.
            return m_lstSendParam;
        }

        public void ResetStatusData(ConsoleIDType nConsoleID)
        {
        }
    }
}
