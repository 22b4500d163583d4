/*
 * Stores a filter number for each unit, channel area and channel in a SQLite table. Initialize
 * inserts a zero row for every Input, Output and AudioBus channel of this unit, and Attach inserts
 * a row from a DBFilterNumEnt. Load calls Delete and then inserts the rows read from a file
 * database under this unit's ID. Save writes the unit's rows to a file table without a UNITID
 * column. GetFilterNum and SetFilterNum read and write FILTERNUM per channel through the base
 * class's keyed accessors, reporting 0 where no value is found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// 絞り数テーブルデータベース
	/// </summary>
	public class DBFilterNum : DBTableBase, IRequireInitialize, IRequireFileIO
	{
		private const string sCreateTableFormat = @"[RID] INTEGER PRIMARY KEY,[UNITID] INTEGER,[CHAREA] INTEGER,[CH] INTEGER,[FILTERNUM] INTEGER";
		private const string sInsertRecordFormat = "INSERT INTO {0} (UNITID, CHAREA, CH, FILTERNUM) VALUES({1}, {2}, {3}, {4})";
		/// <summary>
		/// The file layout has no UNITID column; Load supplies the unit instead.
		/// </summary>
		private const string sCreateTableFormat2 = @"[RID] INTEGER PRIMARY KEY,[CHAREA] INTEGER,[CH] INTEGER,[FILTERNUM] INTEGER";
		private const string sReplaceRecordFormat = "REPLACE INTO {0} (CHAREA, CH, FILTERNUM) VALUES({1}, {2}, {3})";

		#region コンストラクタ
		// コンストラクタ
		public DBFilterNum(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			// テーブル作成
			CreateTable(sCreateTableFormat);
		}
		#endregion
		#region 初期化
		/// <summary>
		/// データ初期化
		/// </summary>
		public void Initialize()
		{
			DbCommand cmd = Connection.CreateCommand();
			// Only the Input, Output and AudioBus areas get filter-number rows; every other area
			// is left out.
			Predicate<ChannelAreaInfo> pred = delegate(ChannelAreaInfo cai)
			{
				switch (cai.ChArea)
				{
					case CHAREA.Input:
					case CHAREA.Output:
					case CHAREA.AudioBus: return true;
					default: return false;
				}
			};
			foreach (ChannelAreaInfo cai in ChannelAreaInfo.ChannelAreaInfoEnumeration(pred))
			{
				// Every channel starts at filter number 0.
				cmd.CommandText = string.Format(sInsertRecordFormat,
						TableName,
						Convert.ToInt32(UnitID),
						Convert.ToInt32(cai.ChArea),
						cai.Channel,
						0);
				cmd.ExecuteNonQuery();
			}
		}
		#endregion

		#region DBTableBase property & function
		public override void Attach(object obj)
		{
			// Objects of any other type are ignored.
			DBFilterNumEnt ent = obj as DBFilterNumEnt;
			if (ent != null)
			{
				DbCommand cmd = Connection.CreateCommand();
				// Values come straight from the entity, including its own UNITID rather than this
				// table's unit.
				cmd.CommandText = string.Format(sInsertRecordFormat,
					TableName,
					ent.UNITID,
					ent.CHAREA,
					ent.CH,
					ent.FILTERNUM);
				cmd.ExecuteNonQuery();
			}
		}
		#endregion

		#region IRequireFileIO メンバ
		/// <summary>
		/// ファイル読み込み
		/// </summary>
		/// <param name="cmdFile">データベースファイル</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public void Load(SQLiteCommand cmdFile, uint nFileVersion)
		{
			// 全レコードを削除する
			Delete();
			// 全レコードを取得する
			DataRow[] rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
			// データを反映する
			DbCommand cmd = Connection.CreateCommand();
			foreach (DataRow row in rows)
			{
				// The file rows carry no unit, so each one is assigned to this table's UnitID.
				cmd.CommandText = string.Format(sInsertRecordFormat,
						TableName,
						Convert.ToInt32(UnitID),
						Convert.ToInt32(row["CHAREA"]),
						Convert.ToInt32(row["CH"]),
						Convert.ToInt32(row["FILTERNUM"]));
				cmd.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// ファイル書き込み
		/// </summary>
		/// <param name="cmdFile">データベースファイル</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public void Save(DbCommand cmdFile, uint nFileVersion)
		{
			// テーブルを再作成する
			string sCreateTableCmd = string.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat2);
			// Plain CREATE TABLE fails in SQLite if the table already exists, so the target file
			// must not yet hold a table of this name.
			cmdFile.CommandText = sCreateTableCmd;
			cmdFile.ExecuteNonQuery();
			// 全レコードを取得する
			DataTable dataTable = GetAllValues(UnitID);
			// A null result leaves only the empty file table.
			if (dataTable != null)
			{
				// レコードを書き込む
				foreach (object obj in dataTable.Rows)
				{
					DataRow row = obj as DataRow;
					if (row == null) continue;

					cmdFile.CommandText = string.Format(sReplaceRecordFormat,
							TableName,
							Convert.ToInt32(row["CHAREA"]),
							Convert.ToInt32(row["CH"]),
							Convert.ToInt32(row["FILTERNUM"])
							);
					cmdFile.ExecuteNonQuery();
				}
			}
		}
		#endregion
		#region 独自機能
		/// <summary>
		/// チャエリアチャンネル指定の絞り数初期値取得
		/// </summary>
		/// <param name="enumChannelAreaInfos"></param>
		/// <returns></returns>
		public Dictionary<ChannelAreaInfo, int> GetFilterNum(IEnumerable<ChannelAreaInfo> enumChannelAreaInfos)
		{
			Dictionary<ChannelAreaInfo, int> dicResult = new Dictionary<ChannelAreaInfo, int>();
			// This filter dictionary is reused across iterations, with CHAREA and CH overwritten
			// each time.
			Dictionary<string, object> dic = new Dictionary<string, object>();
			foreach (ChannelAreaInfo cai in enumChannelAreaInfos)
			{
				dic["CHAREA"] = cai.ChArea;
				dic["CH"] = cai.Channel;
				int[] filternum = GetInt32Value("FILTERNUM", dic);
				// Example: a channel whose lookup returns null or no values maps to 0; otherwise
				// it maps to the first FILTERNUM returned.
				if (filternum != null && filternum.Length > 0)
				{
					dicResult[cai] = filternum[0];
				}
				else
				{
					dicResult[cai] = 0;
				}
			}

			return dicResult;
		}

		/// <summary>
		/// チャエリアチャンネル指定の絞り数設定
		/// </summary>
		/// <param name="dicFilterNum"></param>
		public void SetFilterNum(Dictionary<ChannelAreaInfo, int> dicFilterNum)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			foreach (ChannelAreaInfo cai in dicFilterNum.Keys)
			{
				dic["CHAREA"] = cai.ChArea;
				dic["CH"] = cai.Channel;
				SetInt32Value("FILTERNUM", dicFilterNum[cai], dic);
			}
		}

		#endregion

		#region overrid members
		/// <summary>
		/// Names the entity type that represents one row of this table.
		/// </summary>
		public override Type GetDataType()
		{
			return typeof(DBFilterNumEnt);
		}

		#endregion
	}
}
