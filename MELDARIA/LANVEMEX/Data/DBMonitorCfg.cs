/*
 * Stores, for each unit, a monitor setting made of a physical channel number and an offset, with
 * one setting per target unit and per direction, and moves these settings between the live
 * database and a file. The constructor creates the live table, and Initialize then fills one zero
 * row for every direction and target unit pair. GetMonitorCfg and SetMonitorCfg read and update
 * the row chosen by that pair. Save writes the rows returned by GetAllValues(UnitID) to a file
 * table that has no UNITID column, and Load copies file rows back while stamping this object's
 * UnitID on each one. DBMonitorCfgEnt carries one row in a stream as five bytes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Collections.Generic;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// 相手PROCESSORごとに、設定データモニターする物理ch、オフセット
	/// </summary>
	public class DBMonitorCfg : DBTableBase, IRequireInitialize, IRequireFileIO
	{

		#region メンバ変数
		/// <summary>
		/// This is the live table layout. RID is an SQLite INTEGER PRIMARY KEY, so an insert that
		/// leaves RID out gets a new row id.
		/// </summary>
		const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY,[UNITID] INTEGER,[INOUT] INTEGER,[TARGETUNITID] INTEGER,[PHYSICALNO] INTEGER,[OFFSETNO] INTEGER";

		/// <summary>
		/// RID is left out so SQLite assigns it. {0} is the table name, and {1} to {5} follow the
		/// column order UNITID, INOUT, TARGETUNITID, PHYSICALNO, OFFSETNO.
		/// </summary>
		const string sInsertRecordFormat = "INSERT INTO {0} (UNITID, INOUT, TARGETUNITID, PHYSICALNO, OFFSETNO) VALUES({1}, {2}, {3}, {4}, {5})";
		#endregion

		// ファイルI/Oで扱う列ヘッダー
		const string sCreateTableFormat2 = "[RID] INTEGER PRIMARY KEY,[INOUT] INTEGER,[TARGETUNITID] INTEGER,[PHYSICALNO] INTEGER,[OFFSETNO] INTEGER";

		/// <summary>
		/// Only Save uses this format, on a file table that has no UNITID column. Because RID is
		/// left out, each REPLACE adds a new row instead of overwriting an existing one.
		/// </summary>
		const string sReplaceRecordFormat = "REPLACE INTO {0} (INOUT, TARGETUNITID, PHYSICALNO, OFFSETNO) VALUES({1}, {2}, {3}, {4})";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="cnn"></param>
		/// <param name="sTableName"></param>
		/// <param name="nUnitID"></param>
		public DBMonitorCfg(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			// The live layout is created here, and it keeps UNITID, unlike the file layout that
			// Save uses.
			CreateTable(sCreateTableFormat);
		}

		/// <summary>
		/// テーブル初期化 (IRequireInitializeの実装)
		/// </summary>
		public void Initialize()
		{
			// One command object serves every insert; only its text changes from row to row.
			DbCommand cmdFile = Connection.CreateCommand();
			// The first pass writes INOUT 0 rows. With N unit IDs the two loops leave 2×N rows
			// (for example, 4 units give 8 rows), each with PHYSICALNO and OFFSETNO set to 0.
			foreach (UnitIDType nTargetUnitID in DataConst.UnitIDEnumeration())
			{
				cmdFile.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(UnitID), 0, Convert.ToInt32(nTargetUnitID), 0, 0);
				cmdFile.ExecuteNonQuery();
			}
			foreach (UnitIDType nTargetUnitID in DataConst.UnitIDEnumeration())
			{
				// The second pass repeats the same target units with INOUT 1, so GetMonitorCfg
				// finds a row for either direction.
				cmdFile.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(UnitID), 1, Convert.ToInt32(nTargetUnitID), 0, 0);
				cmdFile.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// DBへのインサート実行 (DBTableBaseのvirtualメソッドの実装)
		/// </summary>
		/// <param name="obj"></param>
		public override void Attach(object obj)
		{
			// An object of any other type is ignored without an error.
			DBMonitorCfgEnt ent = obj as DBMonitorCfgEnt;
			if (ent != null)
			{
				DbCommand cmdFile = Connection.CreateCommand();
				// The entity's own UNITID is written, so an entity that went through Import lands
				// under the destination unit.
				cmdFile.CommandText = string.Format(sInsertRecordFormat, TableName, ent.UNITID, ent.INOUT, ent.TARGETUNITID, ent.PHYSICALNO, ent.OFFSETNO);
				cmdFile.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// テーブルデータのロード (IRequireFileIOの実装)
		/// </summary>
		/// <param name="cmdFile"></param>
		public void Load(SQLiteCommand cmdFile, uint nFileVersion)
		{
			Delete();
			DataRow[] aryDataRow = DBHelper.GetAllValues(Select(cmdFile), TableName);
			DbCommand tableCmdFile = Connection.CreateCommand();
			foreach (DataRow drTarget in aryDataRow)
			{
				// File rows carry no UNITID, so every copied row is given this object's UnitID.
				// RID is not copied and is reassigned when the row is inserted.
				tableCmdFile.CommandText = string.Format(sInsertRecordFormat, TableName,
														  Convert.ToInt32(UnitID),
														  Convert.ToInt32(drTarget["INOUT"]),
														  Convert.ToInt32(drTarget["TARGETUNITID"]),
														  Convert.ToInt32(drTarget["PHYSICALNO"]),
														  Convert.ToInt32(drTarget["OFFSETNO"]));
				tableCmdFile.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// テーブルデータのセーブ (IRequireFileIOの実装)
		/// </summary>
		/// <param name="cmdFile"></param>
		/// <param name="nFileVersion"></param>
		public void Save(DbCommand cmdFile, uint nFileVersion)
		{
			// A plain CREATE TABLE fails in SQLite if the table already exists, so this table can
			// be saved only once into a given file.
			string sql = string.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat2);
			cmdFile.CommandText = sql;
			cmdFile.ExecuteNonQuery();

			// Only rows returned for this UnitID are saved. A null result leaves an empty table in
			// the file.
			DataTable dt = GetAllValues(UnitID);
			if (dt != null)
			{
				foreach (object row in dt.Rows)
				{
					DataRow dr = row as DataRow;
					if (dr != null)
					{
						cmdFile.CommandText = string.Format(sReplaceRecordFormat, TableName,
															 Convert.ToInt32(dr["INOUT"]),
															 Convert.ToInt32(dr["TARGETUNITID"]),
															 Convert.ToInt32(dr["PHYSICALNO"]),
															 Convert.ToInt32(dr["OFFSETNO"]));
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}

		public override Type GetDataType()
		{
			return typeof(DBMonitorCfgEnt);
		}

		/// <summary>
		/// 設定データモニタcfg取得
		/// </summary>
		/// <param name="bIsOut"></param>
		/// <param name="nTargetUnitID"></param>
		/// <returns></returns>
		public ChannelAttribute GetMonitorCfg(bool bIsOut, UnitIDType nTargetUnitID)
		{
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			// INOUT is 1 for the out direction and 0 for in, which is the same coding Initialize
			// uses for its two passes.
			dicWhereParams["INOUT"] = bIsOut ? 1 : 0;
			dicWhereParams["TARGETUNITID"] = nTargetUnitID;

			Dictionary<string, object> dicSelect = new Dictionary<string, object>();
			dicSelect["PHYSICALNO"] = 0;
			dicSelect["OFFSETNO"] = 0;

			DataTable dt = GetSelectedValues(dicSelect, dicWhereParams);
			if (dt != null)
			{
				// These defaults are returned when no row matches, or when no matching row holds a
				// PHYSICALNO defined in PhysicalNo.
				PhysicalNo nPhysicalNo = PhysicalNo.NoAssign;
				int nOffset = 0;
				foreach (object row in dt.Rows)
				{
					DataRow dr = row as DataRow;
					if (dr != null)
					{
						int nPNo = Convert.ToInt32(dr["PHYSICALNO"]);
						// A row whose PHYSICALNO is not a member of PhysicalNo is skipped. The
						// first row whose value is a member wins, and its OFFSETNO is taken with
						// it.
						if (Enum.IsDefined(typeof(PhysicalNo), nPNo))
						{
							nPhysicalNo = (PhysicalNo)nPNo;
							nOffset = Convert.ToInt32(dr["OFFSETNO"]);
							break;
						}
					}
				}
				return ChannelAttribute.GetAttribute(nPhysicalNo, nOffset);
			}
			else
			{
				// データベースエラー？
				return ChannelAttribute.GetAttribute(PhysicalNo.NoAssign, 0);
			}
		}

		/// <summary>
		/// 設定データモニタcfg設定
		/// </summary>
		/// <param name="bIsOut"></param>
		/// <param name="nTargetUnitID"></param>
		/// <param name="ca"></param>
		public void SetMonitorCfg(bool bIsOut, UnitIDType nTargetUnitID, ChannelAttribute ca)
		{
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			dicWhereParams["INOUT"] = bIsOut ? 1 : 0;
			dicWhereParams["TARGETUNITID"] = nTargetUnitID;

			Dictionary<string, object> dicSelect = new Dictionary<string, object>();
			// The channel is stored as the integer value of its PhysicalNo, together with its
			// OffsetNo, on the row matching the direction and target unit.
			dicSelect["PHYSICALNO"] = Convert.ToInt32(ca.PhysicalNo);
			dicSelect["OFFSETNO"] = ca.OffsetNo;
			SetInt32Values(dicSelect, dicWhereParams);
		}
	}

	/// <summary>
	/// Holds one monitor row in memory. Read and Write use the same field order, five single bytes,
	/// so a record written by Write reads back field for field.
	/// </summary>
	public class DBMonitorCfgEnt : DBEntity
	{

		#region 構造体メンバ変数

		public byte UNITID;
		public byte INOUT;
		public byte TARGETUNITID;
		public byte PHYSICALNO;
		public byte OFFSETNO;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DBMonitorCfgEnt()
		{
		}

		/// <summary>
		/// DataRowによるコンストラクタ
		/// </summary>
		/// <param name="dtRow"></param>
		public DBMonitorCfgEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try
			{
				// UNITID comes from nUnitID, and no UNITID column is read from the row, which
				// matches the file layout in sCreateTableFormat2.
				UNITID = (byte)Convert.ToInt64(nUnitID);
				INOUT = (byte)Convert.ToInt64(dtRow["INOUT"]);
				TARGETUNITID = (byte)Convert.ToInt64(dtRow["TARGETUNITID"]);
				PHYSICALNO = (byte)Convert.ToInt64(dtRow["PHYSICALNO"]);
				OFFSETNO = (byte)Convert.ToInt64(dtRow["OFFSETNO"]);
			}
			catch (Exception ex)
			{
				// A conversion error is logged and then thrown again to the caller.
				MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		/// <summary>
		/// 読み出し
		/// </summary>
		/// <param name="ms"></param>
		public override void Read(Stream ms, uint nFileVersion)
		{
			System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
			// The order UNITID, INOUT, TARGETUNITID, PHYSICALNO, OFFSETNO must match Write
			// exactly.
			UNITID = br.ReadByte();
			INOUT = br.ReadByte();
			TARGETUNITID = br.ReadByte();
			PHYSICALNO = br.ReadByte();
			OFFSETNO = br.ReadByte();
		}

		public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			// After the normal read, UNITID is replaced with the destination unit, so a later
			// Attach inserts the row under that unit.
			Read(ms, nFileVersion);

			//import時は、UnitIDを書き換え
			UNITID = (byte)nDstUnitID;
		}

		/// <summary>
		/// 書き込み
		/// </summary>
		/// <param name="ms"></param>
		public override void Write(Stream ms)
		{
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(INOUT);
			bw.Write(TARGETUNITID);
			bw.Write(PHYSICALNO);
			bw.Write(OFFSETNO);
		}
	}
}
