/*
 * Keeps one stereo flag per channel in a table keyed by channel area and channel, where 0 means
 * off and any other number means on. The constructor creates the table, and Initialize fills it
 * with one off-row per channel for seven channel areas. Load replaces the contents with rows read
 * through a file command, and Save writes a CREATE TABLE plus one REPLACE per row into another
 * database. IsUsingStereo and SetUseStereo read and write a single channel, and GetStereoCfg and
 * SetStereoCfg handle many channels at once; all four match rows on CHAREA and CH through
 * base-class helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// DBStereoテーブル操作用クラスです。
	/// </summary>
	public class DBStereo : DBTableBase, IRequireInitialize, IRequireFileIO
	{
		#region 新規作成

		/// <summary>作成用定義文字列</summary>
		private const string sCreateTableFormat =
			  "[RID] INTEGER PRIMARY KEY," +
			  "[CHAREA] INTEGER," +
			  "[CH] INTEGER," +
			  "[STEREO] INTEGER";

		#endregion

		#region コマンド定義

		/// <summary>挿入用定義文字列</summary>
		private const string sInsertRecordFormat =
			"INSERT INTO {0} (CHAREA, CH, STEREO) VALUES({1}, {2}, {3})";

		/// <summary>上書き用定義文字列</summary>
		private const string sReplaceRecordFormat =
			"REPLACE INTO {0} (CHAREA, CH, STEREO) VALUES({1}, {2}, {3})";

		#endregion

		#region 生成

		/// <summary>生成</summary>
		/// <param name="cnn">DBアクセス用</param>
		/// <param name="sTableName">テーブル名</param>
		public DBStereo(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			// テーブル作成
			CreateTable(sCreateTableFormat);
		}

		#endregion

		#region IRequireInitialize メンバ

		/// <summary>装置初期化処理</summary>
		public void Initialize()
		{
			// Every channel of each area gets a row with stereo off. The table is emptied first,
			// so a second call does not add duplicate rows.
			this.Delete();

			// One command object serves every insert below; only its CommandText changes per row.
			DbCommand cmd = Connection.CreateCommand();

			Action<CHAREA> func = (nChArea) => {

					// Each channel number yielded for the area becomes one row with STEREO 0, and
					// the area is written as its integer value.
					foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea)) {
						
						cmd.CommandText = String.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nChArea), nCh, 0);
						cmd.ExecuteNonQuery();
					}
			};

			// RID is an INTEGER PRIMARY KEY that the insert leaves out, so SQLite assigns it,
			// following the order in which the areas are filled here.
			func(CHAREA.Input);
			func(CHAREA.Output);
			func(CHAREA.COBRAInput);
			func(CHAREA.COBRAOutput);
			func(CHAREA.AudioBus);
			func(CHAREA.ExtInBus);
			func(CHAREA.CobraBus);
		}

		#endregion

		#region DBTableBase オーバーライド

		/// <summary>各データをInsert</summary>
		/// <param name="obj">追加エンティティ</param>
		public override void Attach(object obj)
		{
			// Any object that is not a DBStereoEnt is ignored and no row is written.
			DBStereoEnt ent = obj as DBStereoEnt;
			if (ent != null) {
				DbCommand cmd = Connection.CreateCommand();
				// The entity's byte fields are formatted directly into the SQL text as numbers.
				cmd.CommandText = String.Format(sInsertRecordFormat, TableName, ent.CHAREA, ent.CH, ent.STEREO);
				cmd.ExecuteNonQuery();
			}
		}

		#endregion

		#region IRequireFileIO メンバ

		/// <summary>
		/// IO情報を読み込む
		/// </summary>
		/// <param name="cmdFile">SqliteCommandオブジェクト</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public void Load(SQLiteCommand cmdFile, uint nFileVersion)
		{
			// Clearing first means the table ends up holding only the rows read from the file.
			this.Delete();

			// DBロード
			DataRow[] arrRows = DBHelper.GetAllValues(Select(cmdFile), TableName);

			// DB登録
			DbCommand cmd = Connection.CreateCommand();
			// Only the three value columns are copied, so the file's RID values are dropped and
			// new ones are assigned; a non-numeric cell makes Convert.ToInt32 throw.
			foreach (DataRow dr in arrRows) {
				cmd.CommandText = String.Format(sInsertRecordFormat, TableName, Convert.ToInt32(dr["CHAREA"]), Convert.ToInt32(dr["CH"]), Convert.ToInt32(dr["STEREO"]));
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// テーブル情報をSqliteDBデータベースに保存する
		/// </summary>
		/// <param name="cmdFile">SqliteCommandオブジェクト</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public void Save(DbCommand cmdFile, uint nFileVersion)
		{
			// テーブル作成
			string sCreateTable = String.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat);
			// The same column definition as the live table is used, so saved and loaded tables
			// share one layout; SQLite rejects this CREATE if the target already holds a table of
			// this name.
			cmdFile.CommandText = sCreateTable;
			cmdFile.ExecuteNonQuery();

			// テーブルからデータ取得は自分のクラス内で
			DataTable dtSource = GetAllValues(UnitID);
			// A null result leaves the newly created table empty.
			if (dtSource != null) {

				// Rows are enumerated as object and cast, so any item that is not a DataRow is
				// skipped; with no RID given and no other unique column, each REPLACE adds a new
				// row.
				foreach (object _dr in dtSource.Rows) {
					DataRow dr = _dr as DataRow;
					if (dr != null) {
						cmdFile.CommandText = String.Format(sReplaceRecordFormat, TableName, Convert.ToInt32(dr["CHAREA"]), Convert.ToInt32(dr["CH"]), Convert.ToInt32(dr["STEREO"]));
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}

		#endregion

		#region 必要なデータ生成

		/// <summary>指定したチャンネルのステレオを有効化しているか</summary>
		/// <param name="nChArea">チャンネルエリア</param>
		/// <param name="nChannel">対象チャンネル</param>
		/// <returns>ステレオ設定値</returns>
		/// <remarks>もともと使わないで、一個で使っていたのでトランザクションは汚さないで、
		/// このメソッド自分で、読み書きします。</remarks>
		public bool IsUsingStereo(CHAREA nChArea, int nChannel)
		{
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			dicWhere["CHAREA"] = nChArea;
			dicWhere["CH"] = nChannel;

			// Only the first value counts; for example, STEREO 2 gives true, 0 gives false, and no
			// matching row gives false.
			int[] arrValues = GetInt32Value("STEREO", dicWhere);
			if (arrValues.Length > 0) {

				// 0以外は全て表示（念の為を考慮して0以外の数値は全部True）
				if (arrValues[0] == 0)
					return false;

				return true;
			}

			// 見つからない場合はステレオ無効とする
			return false;
		}

		/// <summary>指定したチャンネルのステレオを有効化を設定する</summary>
		/// <param name="nChArea">チャンネルエリア</param>
		/// <param name="nChannel">対象チャンネル</param>
		/// <param name="bUsingStereo">ステレオ設定</param>
		/// <remarks>もともと使わないで、一個で使っていたのでトランザクションは汚さないで、
		/// このメソッド自分で、読み書きします。</remarks>
		public void SetUseStereo(CHAREA nChArea, int nChannel, bool bUsingStereo)
		{
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			dicWhere["CHAREA"] = nChArea;
			dicWhere["CH"] = nChannel;

			// true is stored as 1 and false as 0.
			SetInt32Value("STEREO", ((bUsingStereo) ? 1 : 0), dicWhere);
		}

		/// <summary>指定したステレオ基準値とDB上の有効化設定を返す。</summary>
		/// <param name="enumStereoConfigs">ステレオ設定基準値</param>
		/// <returns>指定したステレオ基準値とDB上の有効化設定を返す。</returns>
		/// <remarks>DB上の有効化設定は、該当する値が見つからない場合はfalseを入れます。</remarks>
		public Dictionary<ChannelAreaInfo, bool> GetStereoCfg(IEnumerable<ChannelAreaInfo> enumStereoConfigs)
		{
			// The result gets one entry per distinct key in the input; a key that appears twice
			// overwrites its own entry.
			Dictionary<ChannelAreaInfo, bool> dic = new Dictionary<ChannelAreaInfo, bool>();

			// DB上にあるIDを取得
			Dictionary<string, object> dicWhereKey = new Dictionary<string, object>();
			dicWhereKey["CHAREA"] = 0;
			dicWhereKey["CH"] = 0;
			dicWhereKey["STEREO"] = 0;

			// The table is read once and each lookup below filters it in memory, rather than
			// sending one query per channel.
			DataTable dtSource = GetSelectedValues(dicWhereKey, null);
			// If the read returns null, the dictionary comes back empty instead of holding false
			// for every config.
			if (dtSource != null) {

				// CHAREAとCHからSELECTを発行して、
				// 見つからない場合はfalseを格納する
				string sWhere;
				DataRow[] arrRow;
				foreach (ChannelAreaInfo config in enumStereoConfigs) {

					// For example, an area whose value is 1 and channel 3 give "CHAREA = 1 AND CH
					// = 3"; only the first matching row is used.
					sWhere = String.Format("CHAREA = {0} AND CH = {1}", Convert.ToInt32(config.ChArea), Convert.ToInt32(config.Channel));
					arrRow = dtSource.Select(sWhere);
					if (arrRow.Length > 0) {
						int nVal = Convert.ToInt32(arrRow[0]["STEREO"]);
						dic[config] = (nVal == 0) ? false : true;
					}
					else {
						dic[config] = false;
					}
				}
			}

			return dic;
		}

		/// <summary>指定したステレオ設定をDBに適用する</summary>
		/// <param name="dicStereoCfg">設定するステレオ設定値</param>
		public void SetStereoCfg(Dictionary<ChannelAreaInfo, bool> dicStereoCfg)
		{
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();

			// The condition dictionary is reused, and both keys are overwritten on each pass, so
			// nothing carries over from the previous channel.
			foreach (ChannelAreaInfo ca in dicStereoCfg.Keys) {
				dicWhere["CHAREA"] = ca.ChArea;
				dicWhere["CH"] = ca.Channel;

				SetInt32Value("STEREO", ((dicStereoCfg[ca]) ? 1 : 0), dicWhere);
			}
		}

		#endregion

		#region 変換I/O部

		/// <summary>対象となるトータルエンティティ型を返却する</summary>
		/// <returns>トータルエンティティクラスの型</returns>
		public override Type GetDataType()
		{
			return typeof(DBStereoEnt);
		}
		#endregion
	}
}
