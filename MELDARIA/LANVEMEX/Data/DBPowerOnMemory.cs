/*
 * Holds a single power-on memory number in a one-column table and keeps it the same across units.
 * Initialize inserts one row holding 0, and GetPowerOnMemoryNo reads the first row.
 * SetPowerOnMemoryNo writes every row, then calls SetSendFlag for each changed row in the database
 * of every unit. Save writes the table to a file with the same column list, and Load copies file
 * rows back. CloneSetup and HasSameUnitGlobalData copy the whole table from another unit's copy or
 * compare it with that copy. DBPowerOnMemoryEnt carries a row in a stream as two bytes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBPowerOnMemory : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
	{

		#region 定数宣言

		/// <summary>
		/// This array is the column list. The insert, replace and table formats are all built from
		/// it, so adding a column here changes each of them.
		/// </summary>
		private static readonly string[] aryCreateTableFormat = {"POWERONMEMORY",
																};

		/// <summary>
		/// Static field initializers run in textual order, so these fields depend on
		/// aryCreateTableFormat being declared above them; placed below, they would read null.
		/// </summary>
		static readonly string sInsertRecordFormat = GetInsertTable(aryCreateTableFormat);
		static readonly string sReplaceRecordFormat1 = GetReplaceHeader(aryCreateTableFormat);
		static readonly string sReplaceRecordFormat2 = GetReplaceHeader(aryCreateTableFormat);

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="cnn"></param>
		/// <param name="sTableName"></param>
		/// <param name="nUnitID"></param>
		public DBPowerOnMemory(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			CreateTable(GetInitializeTable(aryCreateTableFormat));
		}

		/// <summary>
		/// パラメータ編集用静的リスト
		/// </summary>
		static private List<DataParamType> m_lstEditParam = new List<DataParamType>()
		{
			new DataParamType("POWERONMEMORY", false, TypeCode.Byte),	// パワーオンメモリ
		};

		/// <summary>
		/// テーブル初期化処理 (IRequireInitializeの実装)
		/// </summary>
		public void Initialize()
		{
			DbCommand cmdFile = Connection.CreateCommand();
			// Only one row, holding 0, is inserted, however many units exist.
			cmdFile.CommandText = string.Format(sInsertRecordFormat, TableName, 0);
			cmdFile.ExecuteNonQuery();
		}

		/// <summary>
		/// DBへのインサート実行 (DBTableBaseのvirtualメソッドの実装)
		/// </summary>
		/// <param name="obj"></param>
		public override void Attach(object obj)
		{
			DBPowerOnMemoryEnt ent = obj as DBPowerOnMemoryEnt;
			if (ent != null)
			{
				DbCommand cmdFile = Connection.CreateCommand();
				// Only POWERONMEMORY is written; the entity's UNITID is not part of the insert.
				cmdFile.CommandText = string.Format(sInsertRecordFormat, TableName, ent.POWERONMEMORY);
				cmdFile.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// テーブルデータのロード (IRequireFileIOの実装)
		/// </summary>
		/// <param name="cmdFile"></param>
		public void Load(SQLiteCommand cmdFile, uint nFileVersion)
		{
			// Any exception from Delete, the read or an insert is caught and dropped. Load then
			// returns normally, and the live table keeps whatever rows were written before the
			// exception.
			try
			{
				Delete();
				DbCommand tableCmdFile = Connection.CreateCommand();
				DataRow[] aryDataRow = DBHelper.GetAllValues(Select(cmdFile), TableName);
				foreach (DataRow drTarget in aryDataRow)
				{
					// Each file row is written through the replace header, with a body built from
					// that row's values for the columns in aryCreateTableFormat.
					tableCmdFile.CommandText = string.Format(sReplaceRecordFormat1, TableName, GetReplaceBody(aryCreateTableFormat, drTarget));
					tableCmdFile.ExecuteNonQuery();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// テーブルデータのセーブ (IRequireFileIOの実装)
		/// </summary>
		/// <param name="cmdFile"></param>
		/// <param name="nFileVersion"></param>
		public void Save(DbCommand cmdFile, uint nFileVersion)
		{
			// Unlike DBMonitorCfg, the file table here uses the same layout as the live table.
			string sql = string.Format("CREATE TABLE {0} ({1})", TableName, GetInitializeTable(aryCreateTableFormat));
			cmdFile.CommandText = sql;
			cmdFile.ExecuteNonQuery();

			DataTable dt = GetAllValues(UnitID);
			if (dt != null)
			{
				foreach (object row in dt.Rows)
				{
					DataRow dr = row as DataRow;
					if (dr != null)
					{
						cmdFile.CommandText = string.Format(sReplaceRecordFormat2, TableName, GetReplaceBody(aryCreateTableFormat, dr));
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// パワーオンメモリNoを取得
		/// </summary>
		/// <returns></returns>
		public int GetPowerOnMemoryNo()
		{
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			dicWhereParams["POWERONMEMORY"] = 0;

			// There are no where-conditions, and after Initialize the table holds one row, so the
			// first row's value is the setting.
			DataTable dt = GetSelectedValues(dicWhereParams, null);
			if ((dt != null) && (dt.Rows.Count > 0))
			{
				return Convert.ToInt32(dt.Rows[0]["POWERONMEMORY"]);
			}
			// A result of -1 means the query returned null or found no row. A stored value comes
			// from a byte column, so it is never negative.
			return -1;
		}

		/// <summary>
		/// パワーオンメモリNoをセット
		/// </summary>
		/// <param name="nPowerOnMemory"></param>
		public void SetPowerOnMemoryNo(int nPowerOnMemory)
		{
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			dicWhereParams["POWERONMEMORY"] = nPowerOnMemory;

			// Passing no where-conditions gives the RID of every row, so each row receives the new
			// number.
			int[] aryRID = GetInt32Value("RID", null);

			foreach (int nRID in aryRID)
			{
				SetInt32Values(dicWhereParams, nRID);

				//設定転送フラグメモリ上書き
				foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
				{
					// After each row is updated, SetSendFlag is called for this table and RID in
					// the database of every unit in UnitIDEnumeration, not only in this unit's
					// database.
					DataStatic.GetDB(nUnitID).SetSendFlag(TableName, nRID);
				}
			}
		}

		/// <summary>
		/// CloneSetup処理 (IUnitGlobalData の実装)
		/// </summary>
		/// <param name="nRefUnitID"></param>
		public void CloneSetup(UnitIDType nRefUnitID)
		{
			DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
			// With null conditions, the whole table is cloned rather than a filtered part of it.
			CloneSetup(dbRef, null);
		}

		/// <summary>
		/// ユニット共通データの比較 (IUnitGlobalData の実装)
		/// </summary>
		/// <param name="nRefUnitID"></param>
		/// <returns></returns>
		public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
		{
			DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
			// The tables are compared as a whole, with null conditions.
			return HasSameUnitGlobalData(dbRef, null);
		}

		/// <summary>
		/// タイプに固有でないパラメータの列挙子
		/// </summary>
		/// <returns></returns>
		override public IEnumerable<string> CommonParamEnumeration()
		{
			// Every column is yielded, so the only parameter counts as common to all types.
			foreach (string sTarget in aryCreateTableFormat)
			{
				yield return sTarget;
			}
		}

		/// <summary>
		/// パラメータ値の範囲取得
		/// </summary>
		/// <returns></returns>
		public override List<DataParamType> GetEditParams()
		{
			return m_lstEditParam;
		}

		public override Type GetDataType()
		{
			return typeof(DBPowerOnMemoryEnt);
		}
	}

	class DBPowerOnMemoryEnt : DBEntity
	{

		#region 構造体メンバ変数

		/// <summary>
		/// Read and Write use the order UNITID then POWERONMEMORY, which is two bytes per record.
		/// </summary>
		public byte UNITID;

		public byte POWERONMEMORY;

		#endregion
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DBPowerOnMemoryEnt()
		{
		}

		/// <summary>
		/// DataRowによるコンストラクタ
		/// </summary>
		/// <param name="dtRow"></param>
		public DBPowerOnMemoryEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try
			{
				UNITID = (byte)Convert.ToInt64(nUnitID);
				POWERONMEMORY = (byte)Convert.ToInt64(dtRow["POWERONMEMORY"]);
			}
			catch (Exception ex)
			{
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
			UNITID = br.ReadByte();
			POWERONMEMORY = br.ReadByte();
		}

		public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			// Import replaces UNITID after the read. Attach inserts only POWERONMEMORY, so the new
			// unit ID does not reach the table through Attach.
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
			bw.Write(POWERONMEMORY);
		}
	}

}
