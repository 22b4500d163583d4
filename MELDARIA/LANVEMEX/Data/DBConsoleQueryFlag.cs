/*
 * Keeps, per console and per source table, one row for each element ID with a 0/1 query flag, in a
 * SQLite table named at construction. Create seeds rows with the flag at 0 for every RID of a
 * given source table whose CONSOLEUNITID matches the console. SetQueryFlag turns flags on or off
 * through a data adapter built from a select command and an update command, and GetQueryEID reads
 * back the EIDs whose flag is 1. Create must run before SetQueryFlag can find rows to change, and
 * DeleteConsole hands the console ID to the base class Delete.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data;
using System.Data.SQLite;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// コンソール側の問い合わせフラグ
	/// </summary>
	public class DBConsoleQueryFlag : DBTableBase ,IConsoleSetup
	{
		/// <summary>
		/// Column layout passed to CreateTable: RID is the row key, and CONSOLEUNITID together with
		/// TABLENAME scopes each EID.
		/// </summary>
		private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY,[CONSOLEUNITID] INTEGER,[TABLENAME] TEXT,[EID] INTEGER,[QUERYFLAG] INTEGER";
		/// <summary>
		/// Every new row starts with QUERYFLAG 0, and the source table name is placed between
		/// double quotes in the statement.
		/// </summary>
		private const string sInsertRecordFormat = "INSERT INTO {0} (CONSOLEUNITID, TABLENAME, EID, QUERYFLAG) VALUES({1}, \"{2}\", {3}, 0)";

		public DBConsoleQueryFlag(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			// テーブル作成
			CreateTable(sCreateTableFormat);
		}

		/// <summary>
		/// コンソールが問い合わせる EID リストを返す
		/// </summary>
		/// <param name="nConsoleID"></param>
		/// <returns></returns>
		public List<int> GetQueryEID(ConsoleIDType nConsoleID, string sTableName)
		{
			SQLiteCommand cmd = Connection.CreateCommand();
			// Only rows flagged 1 for this console and source table are returned, and the console
			// ID is converted to its integer value for the query text.
			cmd.CommandText = string.Format("SELECT EID FROM {0} WHERE CONSOLEUNITID={1} AND TABLENAME=\"{2}\" AND QUERYFLAG=1"
				, TableName
				, Convert.ToInt32(nConsoleID)
				, sTableName
				);
			SQLiteDataAdapter adp = Select(cmd);
			DataSet ds = new DataSet();
			adp.Fill(ds);
			DataTable tbl = ds.Tables[0];
			List<int> lst = new List<int>();
			// Column 0 is EID, the only selected column, so an empty result gives an empty list
			// rather than null.
			foreach (DataRow row in tbl.Rows)
			{
				lst.Add(Convert.ToInt32(row[0]));
			}
			return lst;
		}

		/// <summary>
		/// Flips the flag of the first row whose TABLENAME and EID match, without filtering on the
		/// console.
		/// </summary>
		public void SetQueryFlag(string sTableName, bool bOn, int nElementID)
		{
			try
			{
				// Mono では SQLiteCommandBuilder が使えないので、
				// SQLite への直接コマンドにする。
				SQLiteCommand cmdSelect = Connection.CreateCommand();
				cmdSelect.CommandText = string.Format(
					"SELECT QUERYFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=@TABLENAME AND EID={1}",
					TableName,
					nElementID
					);


				SQLiteCommand cmdUpdate = Connection.CreateCommand();
				cmdUpdate.CommandText = string.Format(
					"UPDATE {0} SET QUERYFLAG=@QUERYFLAG WHERE TABLENAME=\"{1}\" AND RID=@RID",
					TableName,
					sTableName
					);

				using (SQLiteDataAdapter adp = Update(cmdSelect, cmdUpdate))
				{
					// @TABLENAME gets its value directly for the select, while @RID takes the
					// changed row's original RID and @QUERYFLAG its current value, so the
					// adapter's UPDATE targets that row by key.
					DbParameter param = new SQLiteParameter("@TABLENAME", DbType.String);
					param.SourceColumn = "TABLENAME";
					param.Value = sTableName;
					param.SourceVersion = DataRowVersion.Original;
					adp.SelectCommand.Parameters.Add(param);

					param = new SQLiteParameter("@RID", DbType.Int32);
					param.SourceColumn = "RID";
					param.SourceVersion = DataRowVersion.Original;
					adp.UpdateCommand.Parameters.Add(param);

					param = new SQLiteParameter("@QUERYFLAG", DbType.Int32);
					param.SourceColumn = "QUERYFLAG";
					adp.UpdateCommand.Parameters.Add(param);

					DataSet ds = new DataSet();
					adp.Fill(ds, TableName);
					DataTable tbl = ds.Tables[TableName];

					// Only the first matching row is changed; with no match, Rows[0] throws, and
					// the catch logs the exception and rethrows it.
					tbl.Rows[0]["QUERYFLAG"] = bOn ? 1 : 0;

					adp.Update(tbl);
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}
		/// <summary>
		/// Filter variant where each key/value pair becomes "AND key=value" in both the select and
		/// the update, with the values written through the D specifier as decimal integers or enum
		/// numbers.
		/// </summary>
		public void SetQueryFlag(string sTableName, bool bOn, Dictionary<string, object> dicWhere)
		{
			try
			{
				StringBuilder cmdSb = new StringBuilder(256);
				// Mono では SQLiteCommandBuilder が使えないので、
				// SQLite への直接コマンドにする。
				SQLiteCommand cmdSelect = Connection.CreateCommand();
				cmdSb.Append(string.Format(
					"SELECT QUERYFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=\"{1}\"",
					TableName,
					sTableName
					));

				// Example: the pairs CONSOLEUNITID 2 and EID 5 give ... WHERE TABLENAME="T" AND
				// CONSOLEUNITID=2 AND EID=5.
				foreach (KeyValuePair<string, object> pair in dicWhere)
				{
					cmdSb.Append(string.Format(" AND {0}={1:D}",
						pair.Key,
						pair.Value
						));
				}
				cmdSelect.CommandText = cmdSb.ToString();
				cmdSb = new StringBuilder(256);

				SQLiteCommand cmdUpdate = Connection.CreateCommand();
				cmdSb.Append(string.Format(
					"UPDATE {0} SET QUERYFLAG=@QUERYFLAG WHERE TABLENAME=\"{1}\"",
					TableName,
					sTableName
					));
				foreach (KeyValuePair<string, object> pair in dicWhere)
				{
					cmdSb.Append(string.Format(" AND {0}={1:D}",
						pair.Key,
						pair.Value
						));
				}
				cmdUpdate.CommandText = cmdSb.ToString();

				using (SQLiteDataAdapter adp = Update(cmdSelect, cmdUpdate))
				{
					DbParameter param;
					// Adds one update parameter per key, sourced from the column of the same name.
					// @QUERYFLAG is added only when no key already supplies it, so two parameters
					// never share that name.
					foreach (KeyValuePair<string, object> pair in dicWhere)
					{
						param = new SQLiteParameter("@" + pair.Key, DbType.Int32);
						param.SourceColumn = pair.Key;
						adp.UpdateCommand.Parameters.Add(param);
					}
					if (!dicWhere.ContainsKey("QUERYFLAG"))
					{
						param = new SQLiteParameter("@QUERYFLAG", DbType.Int32);
						param.SourceColumn = "QUERYFLAG";
						adp.UpdateCommand.Parameters.Add(param);
					}

					DataSet ds = new DataSet();
					adp.Fill(ds, TableName);
					DataTable tbl = ds.Tables[TableName];
					// Unlike the EID overload, an empty result is skipped here; otherwise only the
					// first matching row is updated.
					if(tbl.Rows.Count > 0)
					{
						tbl.Rows[0]["QUERYFLAG"] = bOn ? 1 : 0;

						adp.Update(tbl);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		#region IConsoleSetup メンバ

		/// <summary>
		/// Seeds one unflagged row for each RID in the source table sTableName that belongs to this
		/// console, and that RID is stored as the EID. Each call inserts new rows, so repeating it
		/// for the same console and table adds a second set.
		/// </summary>
		public void Create(ConsoleIDType nConsoleID, string sTableName)
		{
			// マスターから EID を取得する
			SQLiteCommand cmd = Connection.CreateCommand();
			// ターゲットとなる Rid を取得する
			cmd.CommandText = string.Format("SELECT RID FROM {0} WHERE CONSOLEUNITID={1}",
					sTableName,
					Convert.ToInt32(nConsoleID));
			SQLiteDataAdapter adp = Select(cmd);
			// データセットを作成する
			DataSet ds = new DataSet();
			// データを取得する
			adp.Fill(ds);
			// One command is reused for every insert, with only its text changing.
			cmd = Connection.CreateCommand();
			// すべてのデータにたいして処理をする
			DataTable table = ds.Tables[0];
			if (table.Rows.Count > 0)
			{
				foreach (DataRow row in table.Rows)
				{
					cmd.CommandText = string.Format(
						sInsertRecordFormat,
						TableName,
						Convert.ToInt32(nConsoleID),
						sTableName,
						Convert.ToInt32(row[0])
					);
					cmd.ExecuteNonQuery();
				}
			}
		}

		public void DeleteConsole(ConsoleIDType nConsoleID)
		{
			Delete(nConsoleID);
		}

		/// <summary>
		/// This parameterless overload does nothing.
		/// </summary>
		public void DeleteConsole()
		{
		}
		#endregion
	}
}
