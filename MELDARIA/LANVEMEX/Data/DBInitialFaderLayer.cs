/*
 * Keeps, for one unit, a table with one initial fader layer per console unit. The constructor
 * creates the table, and Initialize inserts a row for each console ID with layer 0. Attach inserts
 * a row from an entity. Load clears the table and copies rows in from a file database, and Save
 * creates the table in the file database and copies this unit's rows out. Reads and writes go by
 * CONSOLEUNITID, and writes mark the changed row for sending. CloneSetup and HasSameUnitGlobalData
 * work console by console against the same-named table of another unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Linq;
using System.Windows;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBInitialFaderLayer : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
	{
		/// <summary>
		/// These column names drive the create, insert and replace statements and the common
		/// parameter list, so their order must match the values passed to the insert format.
		/// </summary>
		static readonly string[] aryCreateTableFormat = new string[] { Dc.CONSOLEUNITID, Dc.INITIALFADERLAYER, };
		static readonly String sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
		static readonly String sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
		static readonly String sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

		static List<DataParamType> m_lstEditParam = new List<DataParamType>
		{
			new DataParamType(Dc.CONSOLEUNITID,		true, TypeCode.Byte),
			new DataParamType(Dc.INITIALFADERLAYER,	false, TypeCode.Byte),
		};

		public DBInitialFaderLayer(DbConnection cnn, String sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
		{
			// テーブル作成
			CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));

		}
		public void Initialize()
		{
			DbCommand cmd = this.Connection.CreateCommand();
			foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
			{
				// After the table name, the arguments are the console ID and a starting layer of
				// 0.
				cmd.CommandText = String.Format(sInsertRecordFormat, this.TableName, Convert.ToInt32(nConsoleID), 0);
				cmd.ExecuteNonQuery();
			}
		}

		#region 入力

		public override void Attach(object obj)
		{
			// Objects of any other type are ignored without error.
			DBInitialFaderLayerEnt dbEnt = obj as DBInitialFaderLayerEnt;
			if (dbEnt != null)
			{
				DbCommand cmd = this.Connection.CreateCommand();
				cmd.CommandText = String.Format(sInsertRecordFormat, this.TableName, dbEnt.CONSOLEUNITID, dbEnt.INITIALFADERLAYER);
				cmd.ExecuteNonQuery();
			}
		}

		#endregion


		#region IRequireFileIO 実装

		// ファイルからデータベースへの書き込み
		public void Load(SQLiteCommand cmdFile, UInt32 nFileVersion)
		{
			// 読み込み前にテーブルの初期化（各テーブル毎の初期化情報はできるだけ保持しない主義）
			Delete();

			// 読込み
			DbCommand cmdWrite = this.Connection.CreateCommand();
			// The rows are read through the file command, so the source is the file database and
			// not this connection.
			DataRow[] dtRows = DBHelper.GetAllValues(this.Select(cmdFile), this.TableName);
			foreach (DataRow dtRow in dtRows)
			{
				cmdWrite.CommandText = String.Format(sReplaceRecordFormat1, this.TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, dtRow));
				cmdWrite.ExecuteNonQuery();
			}
		}
		// データベースからファイルへの書き込み
		public void Save(DbCommand cmdFile, UInt32 nFileVersion)
		{
			// テーブルの作成
			String sCreateTable = String.Format("CREATE TABLE {0} ({1})", this.TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
			// The table is created in the file database before any row is written to it.
			cmdFile.CommandText = sCreateTable;
			cmdFile.ExecuteNonQuery();

			// 読込み

			DataTable dtTable = this.GetAllValues(this.UnitID);
			if (dtTable != null)
			{
				foreach (Object dt in dtTable.Rows)
				{
					DataRow dtRow = dt as DataRow;
					if (dtRow != null)
					{
						cmdFile.CommandText = String.Format(sReplaceRecordFormat2, this.TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, dtRow));
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}



		#endregion


		public int GetInitialFaderLayer(ConsoleIDType nConsoleID)
		{
			var dk = new Dictionary<string, object>();
			dk[Dc.CONSOLEUNITID] = nConsoleID;
			var dv = new Dictionary<string, object>();
			dv[Dc.INITIALFADERLAYER] = 0;
			DataTable tbl = GetSelectedValues(dv, dk);
			if (tbl != null)
			{
				foreach (Object o in tbl.Rows)
				{
					DataRow dr = o as DataRow;
					if (dr != null)
					{
						int nInitialFaderLayer = Convert.ToInt32(dr[Dc.INITIALFADERLAYER]);
						return nInitialFaderLayer;
					}
				}
			}
			// If no row exists for the console, 0 is returned, the same value Initialize stores.
			return 0;	// initial value
		}
		public void SetInitialFaderLayer(ConsoleIDType nConsoleID, int nInitialFaderLayer)
		{
			var dk1 = new Dictionary<string, object>();
			dk1[Dc.CONSOLEUNITID] = nConsoleID;
			var dv = new Dictionary<string, object>();
			dv[Dc.INITIALFADERLAYER] = 0;
			DataTable tbl = GetSelectedValues(dv, dk1);
			// Every row matching the console is updated by its RID and flagged for sending, so
			// duplicates stay equal.
			foreach (Object o in tbl.Rows)
			{
				DataRow dr = o as DataRow;
				if (dr != null)
				{
					int nRID = Convert.ToInt32(dr[Dc.RID]);
					SetInt32Value(Dc.INITIALFADERLAYER, nInitialFaderLayer, nRID);
					// 送信対象に設定
					DataStatic.GetDB(this.UnitID).SetSendFlag(this.TableName, nRID);
				}
			}

		}


		#region IUnitGlobalData 実装

		public void CloneSetup(UnitIDType nRefUnitID)
		{
			DBTableBase refTbl = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);

			Dictionary<String, Object> dkEq = new Dictionary<string, object>();
			// One dictionary is reused, and the console key is overwritten on each pass.
			foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
			{
				dkEq[Dc.CONSOLEUNITID] = nConsoleID;
				this.CloneSetup(refTbl, dkEq);
			}
		}

		public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
		{
			DBTableBase refTbl = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);

			Dictionary<String, Object> dkEq = new Dictionary<string, object>();
			foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
			{
				dkEq[Dc.CONSOLEUNITID] = nConsoleID;
				// The check stops at the first console whose data differs.
				if (!this.HasSameUnitGlobalData(refTbl, dkEq)) return false;
			}
			return true;
		}

		#endregion

		public override IEnumerable<String> CommonParamEnumeration()
		{
			foreach (String t in aryCreateTableFormat)
			{
				yield return t;
			}
		}
		public override List<DataParamType> GetEditParams() { return m_lstEditParam; }

		public override Type GetDataType() { return typeof(DBInitialFaderLayerEnt); }
	}
}
