/*
 * Keeps a per-console "send flag" table in SQLite, with one row per console unit, source table
 * name and element ID (EID). Create fills it from another table's RIDs with the flag cleared. The
 * SetSendFlag overloads set the flag through a select/update adapter pair, and GetSendEID reads
 * back the EIDs whose flag is set. All queries pass the source table name through the @TABLENAME
 * parameter and format this table's own name into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Text;
using System.Windows.Threading;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data {
	public class DBConsoleSendFlag : DBTableBase, IConsoleSetup {
		/// <summary>
		/// Column definitions handed to the base CreateTable. RID is the SQLite row key, and
		/// SENDFLAG is stored as 0 or 1.
		/// </summary>
		private const string sCreateTableFormat =
@"[RID] INTEGER PRIMARY KEY,[CONSOLEUNITID] INTEGER,[TABLENAME] TEXT,[EID] INTEGER,[SENDFLAG] INTEGER";
		private const string sInsertRecordFormat = "INSERT INTO {0} (CONSOLEUNITID, TABLENAME, EID, SENDFLAG) VALUES({1}, @TABLENAME, {3}, 0)";
		public DBConsoleSendFlag(DbConnection cnn, string sTableName, UnitIDType nUnitID)
		: base(cnn, sTableName, nUnitID) {
			CreateTable(sCreateTableFormat);
		}

		/// <summary>
		/// Returns the EIDs of the rows for this console and source table whose SENDFLAG is 1. The
		/// result is an empty list when none match.
		/// </summary>
		public List<Int32> GetSendEID(ConsoleIDType nConsoleID, string sTableName) {
			SQLiteCommand cmd = Connection.CreateCommand();
			cmd.CommandText = string.Format("SELECT EID, RID FROM {0} WHERE CONSOLEUNITID={1} AND TABLENAME=@TABLENAME AND SENDFLAG=1",
				TableName, Convert.ToInt32(nConsoleID));
			cmd.Parameters.Add(new SQLiteParameter("@TABLENAME", sTableName));
			SQLiteDataAdapter da = Select(cmd);
			DataSet dset = new System.Data.DataSet();
			da.Fill(dset);
			DataTable dt = dset.Tables[0];
			List<int> res = new List<int>();
			foreach (DataRow dr in dt.Rows) {
				// Column 0 is EID, as ordered in the SELECT. RID is read but not returned.
				res.Add(Convert.ToInt32(dr[0]));
			}
			return res;
		}
		/// <summary>
		/// Finds the rows for the given source table and EID, sets SENDFLAG on the first one
		/// returned, and writes it back through the adapter.
		/// </summary>
		public void SetSendFlag(string sTableName, bool bOn, int nElementID) {
			try {
				SQLiteCommand cmdSel = Connection.CreateCommand();
				cmdSel.CommandText = string.Format("SELECT SENDFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=@TABLENAME AND EID={1}",
								TableName, nElementID);
				cmdSel.Parameters.Add(new SQLiteParameter("@TABLENAME", sTableName));
				SQLiteCommand cmdUpd = Connection.CreateCommand();
				cmdUpd.CommandText = string.Format("UPDATE {0} SET SENDFLAG=@SENDFLAG WHERE TABLENAME=@TABLENAME AND RID=@RID",
					TableName);
				cmdUpd.Parameters.Add(new SQLiteParameter("@TABLENAME", sTableName));

				using (SQLiteDataAdapter da = Update(cmdSel, cmdUpd)) {
					// The WHERE clause is bound to the row's original RID, so the update hits
					// exactly the row that was read.
					DbParameter updW = new SQLiteParameter("@RID", DbType.Int32);
					updW.SourceColumn = "RID";
					updW.SourceVersion = DataRowVersion.Original;
					da.UpdateCommand.Parameters.Add(updW);
					DbParameter updS = new SQLiteParameter("@SENDFLAG", DbType.Int32);
					updS.SourceColumn = "SENDFLAG";
					da.UpdateCommand.Parameters.Add(updS);
					DataSet dSet = new DataSet();
					da.Fill(dSet, TableName);
					DataTable dt = dSet.Tables[TableName];
					dt.Rows[0]["SENDFLAG"] = bOn ? 1 : 0;
					// Update writes back only rows whose state is Modified, which here means the
					// single changed row.
					da.Update(dt);
				}
			}
			catch (Exception e) {
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		public void SetSendFlag(string sTableName, bool bOn, Dictionary<string, object> dicWhere) {
			try {
				StringBuilder sbrSel = new StringBuilder(256);
				SQLiteCommand cmdSel = Connection.CreateCommand();
				sbrSel.Append(string.Format("SELECT SENDFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=@TABLENAME",
					TableName));
				if (dicWhere != null) {
					foreach (KeyValuePair<string, object> kvp in dicWhere) {
						sbrSel.Append(string.Format(" AND {0}={1:D}", kvp.Key, kvp.Value));
					}
				}
				cmdSel.CommandText = sbrSel.ToString();
				cmdSel.Parameters.Add(new SQLiteParameter("@TABLENAME", sTableName));
				// The builder is replaced so the UPDATE text is built from scratch with the same
				// filter.
				sbrSel = new StringBuilder(256);
				SQLiteCommand cmdUpd = Connection.CreateCommand();
				sbrSel.Append(string.Format("UPDATE {0} SET SENDFLAG=@SENDFLAG WHERE TABLENAME=@TABLENAME",
					TableName));
				if (dicWhere != null) {
					foreach (KeyValuePair<string, object> kvp in dicWhere) {
						sbrSel.Append(string.Format(" AND {0}={1:D}", kvp.Key, kvp.Value));
					}
				}
				cmdUpd.CommandText = sbrSel.ToString();
				cmdUpd.Parameters.Add(new SQLiteParameter("@TABLENAME", sTableName));
				using (SQLiteDataAdapter da = Update(cmdSel, cmdUpd)) {
					if (dicWhere != null) {
						foreach (KeyValuePair<string, object> kvp in dicWhere) {
							// Adds an @key parameter bound to the same-named column for each
							// filter entry.
							DbParameter updW = new SQLiteParameter("@" + kvp.Key, DbType.Int32);
							updW.SourceColumn = kvp.Key;
							da.UpdateCommand.Parameters.Add(updW);
						}
						// When SENDFLAG is itself a filter key, the loop above has already added
						// @SENDFLAG, so it is not added a second time.
						if(!dicWhere.ContainsKey("SENDFLAG")) {
							DbParameter updS = new SQLiteParameter("@SENDFLAG", DbType.Int32);
							updS.SourceColumn = "SENDFLAG";
							da.UpdateCommand.Parameters.Add(updS);
						}
					}
					else {
						DbParameter updS = new SQLiteParameter("@SENDFLAG", DbType.Int32);
						updS.SourceColumn = "SENDFLAG";
						da.UpdateCommand.Parameters.Add(updS);
					}
					DataSet dSet = new DataSet();
					da.Fill(dSet, TableName);
					DataTable dt = dSet.Tables[TableName];
					// With no match nothing is written. Because the UPDATE is keyed by the filter
					// and not by RID, one modified row updates every row that matches the filter.
					if (dt.Rows.Count > 0) {
						dt.Rows[0]["SENDFLAG"] = bOn ? 1 : 0;
						da.Update(dt);
					}
				}
			}
			catch (Exception e) {
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		/// <summary>
		/// Reads every RID in table sTableName for this console and inserts one row per RID into
		/// this table, using that RID as EID. A source with no rows inserts nothing.
		/// </summary>
		public void Create(ConsoleIDType nConsoleID, string sTableName) {
			SQLiteCommand cmdSel = Connection.CreateCommand();
			cmdSel.CommandText = string.Format("SELECT RID FROM {0} WHERE CONSOLEUNITID={1}", sTableName, Convert.ToInt32(nConsoleID));
			SQLiteDataAdapter da = Select(cmdSel);
			DataSet dset = new System.Data.DataSet();
			da.Fill(dset);

			SQLiteCommand cmdIns = Connection.CreateCommand();
			// The @TABLENAME parameter is added once. The single command is reused with new text
			// for each inserted row.
			cmdIns.Parameters.Add(new SQLiteParameter("@TABLENAME", sTableName));
			DataTable dt = dset.Tables[0];
			if (dt.Rows.Count > 0) {
				foreach (DataRow dr in dt.Rows) {
					cmdIns.CommandText = string.Format(sInsertRecordFormat,
						TableName, Convert.ToInt32(nConsoleID), sTableName, Convert.ToInt32(dr[0]));
					cmdIns.ExecuteNonQuery();
				}
			}
		}

		public void DeleteConsole(ConsoleIDType nConsoleID) {
			// Delegates to the base class's per-console Delete.
			Delete(nConsoleID);
		}
		public void DeleteConsole() {
		}
	}
}
