/*
 * Creates and seeds a per-console table of channel enable flags with the columns CH and ENABLED,
 * built from one shared column list through DBTableBase helpers. Initialize calls the base Delete
 * for the console and table, then inserts one row for every position from
 * DataConst.ConsoleAllPositionEnumeration, each with ENABLED set to 0. The send, query and apply
 * parameter lists are all null, and ResetStatusData leaves the data unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    #region Status Console
    // Console Channel Enabled Data Table
    public class DBStatusConsoleChEnabled : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus
    {
        private static readonly string[] aryCreateTableFormat = { "CH", "ENABLED" };
        /// <summary>
        /// Insert template built once from the same column list as the table; Initialize fills it
        /// with the table name, console ID, position and enabled value, in that order.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTableForConsole(aryCreateTableFormat, true);
        
        #region Constructor
        public DBStatusConsoleChEnabled(DbConnection cnn, string sTableName, UnitIDType nUnitID)
        : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetConsoleInitializeTable(aryCreateTableFormat, true));
        }
        #endregion
        #region IRequireConsoleInitialize member
        public void Initialize(ConsoleIDType nConsoleID)
        {
            Initialize(nConsoleID, this.TableName);
        }
        public void Initialize(ConsoleIDType nConsoleID, string sTableName)
        {
            try
            {
                // Delete runs before any insert, and one command object is reused for every
                // position with only its text changed. An exception from Delete or from any insert
                // is logged and then rethrown.
                Delete(nConsoleID, sTableName);

                DbCommand dbExec = Connection.CreateCommand();
                foreach (int n in DataConst.ConsoleAllPositionEnumeration())
                {
                    dbExec.CommandText = String.Format(sInsertRecordFormat, sTableName,
                        Convert.ToInt32(nConsoleID), n, 0);
                    
                    dbExec.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion
            // Send Signal Parameters
        public override List<DataParamType> GetSendParams()
        {
            return null;
        }
            // Query Signal Parameters
        public override List<DataParamType> GetQueryParams() 
        { 
            return null; 
        }
            // Apply Signal Parameters
        public override List<DataParamType> GetApplyParams()
        {
            return null;
        }

        public void ResetStatusData(ConsoleIDType nConsoleID)
        {
            //nothing to do
        }

    }
    #endregion
}
