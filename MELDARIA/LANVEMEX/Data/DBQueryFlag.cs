/*
 * Records a QUERYFLAG for rows of other tables, keyed by that table's name (TABLENAME) and the
 * row's id there (EID). Create seeds one entry per RID of a named table, with the flag at 0. The
 * SetQueryFlag overloads fetch matching rows through a data adapter, edit the first one and write
 * it back. GetQueryEID lists the EIDs whose flag is 1. Errors inside SetQueryFlag are logged and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;


namespace MELDARIA.LANVEMEX.Data
{
    public class DBQueryFlag : DBTableBase
    {
        /// <summary>
        /// One row per TABLENAME and EID pair. QUERYFLAG holds 0 or 1 as written by this class.
        /// </summary>
        private const string sCreateTableFormat =
                "[RID] INTEGER PRIMARY KEY," +
                "[TABLENAME] TEXT," +
                "[EID] INTEGER," +
                "[QUERYFLAG] INTEGER";

        private const string sInsertRecordFormat = "INSERT INTO {0} (TABLENAME, EID, QUERYFLAG) " +
                                            "VALUES(@TABLENAME, {1}, 0)";
        public DBQueryFlag(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(sCreateTableFormat);
        }
        public List<int> GetQueryEID(string sTableName)
        {
            
            var cmd=Connection.CreateCommand();
            // The searched table name is a bound parameter, while this instance's own table name
            // is formatted into the text.
            cmd.CommandText = string.Format("SELECT EID FROM {0} WHERE TABLENAME=@TABLENAME AND QUERYFLAG=1",TableName);
            cmd.Parameters.AddWithValue("@TABLENAME", sTableName);
            
            var adp = this.Select(cmd);
            
            var dataSet = new DataSet();
            adp.Fill(dataSet);

            // Each matching EID becomes one list entry, and no matches give an empty list.
            var dt = dataSet.Tables[0];
            var ary = new List<int>();

            foreach (DataRow dr in dt.Rows)
            {
                ary.Add(Convert.ToInt32(dr[0]));
            }
            return ary;

        }
        /// <summary>
        /// Sets or clears the flag for one element of the named table.
        /// </summary>
        public void SetQueryFlag(string sTableName, bool bOn, int nElementID)
        {

            try
            {

                var cmdQuery = Connection.CreateCommand();
                // nElementID is an int, so formatting it into the SQL text gives a plain number.
                cmdQuery.CommandText = string.Format("SELECT QUERYFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=@TABLENAME AND EID={1}", TableName, nElementID);


                var cmdUpdate = Connection.CreateCommand();
                cmdUpdate.CommandText = string.Format("UPDATE {0} SET QUERYFLAG=@QUERYFLAG WHERE TABLENAME=@TABLENAME AND RID=@RID", TableName);
                using (var adp = this.Update(cmdQuery, cmdUpdate))
                {
                    // The select needs @TABLENAME to fetch the row to edit. Only its Value matters
                    // for a select.
                    DbParameter nameParam = new SQLiteParameter("@TABLENAME", DbType.String);
                    nameParam.SourceColumn = "TABLENAME";
                    nameParam.Value = sTableName;
                    nameParam.SourceVersion = DataRowVersion.Original;
                    adp.SelectCommand.Parameters.Add(nameParam);

                    // The update's @TABLENAME carries a fixed value rather than a column binding.
                    DbParameter updateNameParam = new SQLiteParameter("@TABLENAME", DbType.String);
                    updateNameParam.Value = sTableName;
                    adp.UpdateCommand.Parameters.Add(updateNameParam);

                    // @RID takes the fetched row's original RID, so the update targets exactly the
                    // row that was read.
                    DbParameter ridParam = new SQLiteParameter("@RID", DbType.Int32);
                    ridParam.SourceColumn = "RID";
                    ridParam.SourceVersion = DataRowVersion.Original;
                    adp.UpdateCommand.Parameters.Add(ridParam);

                    // @QUERYFLAG takes the row's current value, which is the one changed below.
                    DbParameter queryParam = new SQLiteParameter("@QUERYFLAG", DbType.Int32);
                    queryParam.SourceColumn = "QUERYFLAG";
                    adp.UpdateCommand.Parameters.Add(queryParam);
                    DataSet ds = new DataSet();
                    adp.Fill(ds, TableName);
                    var dt = ds.Tables[TableName];
                    // Only the first fetched row is changed. If nothing matches, Rows[0] throws,
                    // and the exception is logged and rethrown.
                    dt.Rows[0]["QUERYFLAG"] = bOn ? 1 : 0;
                    // The adapter runs the update command for each modified row, here at most one.
                    adp.Update(dt);
                }
            }
            catch (System.Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// クエリフラグをセット
        /// </summary>
        /// <param name="sTableName"></param>
        /// <param name="bOn">指定したテーブル＆ＷＨＥＲＥ条件のビット操作を行う。</param>
        /// <param name="dicWhere"></param>
        public void SetQueryFlag(string sTableName, bool bOn, Dictionary<string, object> dicWhere)
        {
            try
            {
                var sb = new StringBuilder(256);

                var cmdQuery = Connection.CreateCommand();
                sb.Append(string.Format("SELECT QUERYFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=@TABLENAME", TableName));


                foreach (var kv in dicWhere)
                {
                    // Each entry adds a literal condition. For example, {EID: 5} gives "... WHERE
                    // TABLENAME=@TABLENAME AND EID=5".
                    sb.Append(string.Format(" AND {0}={1:D}", kv.Key, kv.Value));
                }
                cmdQuery.CommandText = sb.ToString();


                sb = new StringBuilder(256);
                var cmdUpdate = Connection.CreateCommand();
                // The update repeats the same literal conditions, so when it runs it changes every
                // row that matches them, not only the one edited below.
                sb.Append(string.Format("UPDATE {0} SET QUERYFLAG=@QUERYFLAG WHERE TABLENAME=@TABLENAME", TableName));
                foreach (var kv in dicWhere)
                {
                    sb.Append(string.Format(" AND {0}={1:D}", kv.Key, kv.Value));
                }
                cmdUpdate.CommandText = sb.ToString();
                using (var adp = this.Update(cmdQuery, cmdUpdate))
                {
                    DbParameter selectNameParam = new SQLiteParameter("@TABLENAME", DbType.String);
                    selectNameParam.Value = sTableName;
                    adp.SelectCommand.Parameters.Add(selectNameParam);

                    DbParameter updateNameParam = new SQLiteParameter("@TABLENAME", DbType.String);
                    updateNameParam.Value = sTableName;
                    adp.UpdateCommand.Parameters.Add(updateNameParam);

                    // Each key also gets a parameter, named after it and bound to its column, on
                    // the update command.
                    foreach (var kv in dicWhere)
                    {
                        DbParameter selectParam = new SQLiteParameter("@" + kv.Key, DbType.Int32);
                        selectParam.SourceColumn = kv.Key;
                        adp.UpdateCommand.Parameters.Add(selectParam);
                    }
                    // If QUERYFLAG is itself a key, the loop above already added @QUERYFLAG bound
                    // to that column, so a second one is not added.
                    if (dicWhere.ContainsKey("QUERYFLAG") == false)
                    {
                        DbParameter queryParam = new SQLiteParameter("@QUERYFLAG", DbType.Int32);
                        queryParam.SourceColumn = "QUERYFLAG";
                        adp.UpdateCommand.Parameters.Add(queryParam);
                    }

                    DataSet dataSet = new DataSet();
                    adp.Fill(dataSet, TableName);
                    var dt = dataSet.Tables[TableName];
                    // Unlike the element-id overload, this one does nothing when no row matches.
                    if (dt.Rows.Count > 0)
                    {
                        dt.Rows[0]["QUERYFLAG"] = bOn ? 1 : 0;
                        adp.Update(dt);
                    }
                }
            }
            catch (System.Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }

        }
        /// <summary>
        /// 新規作成時やテーブル追加時、すべてのクエリフラグがセットされる。
        /// </summary>
        /// <param name="sTableName"></param>
        public void Create(string sTableName)
        {
            var cmdQuery = Connection.CreateCommand();
            // RIDs are read from the table named by the argument, not from this instance's table.
            cmdQuery.CommandText = string.Format("SELECT RID FROM {0}", sTableName);
            var adp = this.Select(cmdQuery);
               var dt = new DataSet();
            adp.Fill(dt);

            var cmdUpdateQuery = Connection.CreateCommand();
            // The parameter is added once and reused by every insert, because only the command
            // text changes.
            cmdUpdateQuery.Parameters.AddWithValue("@TABLENAME", sTableName);
            var table = dt.Tables[0];
            if (table.Rows.Count > 0)
            {
                foreach (var drRow in table.Rows)
                {
                    DataRow dr = drRow as DataRow;
                    if (dr != null)
                    {
                        // Each source RID becomes an EID with its flag at 0.
                        cmdUpdateQuery.CommandText = string.Format(sInsertRecordFormat,
                          TableName, Convert.ToInt32(dr["RID"]));

                        cmdUpdateQuery.ExecuteNonQuery();

                    }
                }
            }



        }

    }
}
