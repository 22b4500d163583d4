/*
 * Keeps one row per target unit that records which physical position and offset the unit's input
 * monitor is switched to. The table is created on the unit's connection as soon as the object is
 * built. Initialize seeds a zeroed row for every ID from DataConst.UnitIDEnumeration, and Attach
 * inserts a row taken from a DBInputMonitorCfgEnt. Load and Save copy rows between the live table
 * and a separate file database through the command passed in. GetMonitorCfg and SetMonitorCfg read
 * and write the PHYSICALNO/OFFSETNO pair of one target unit through the base class's select and
 * set helpers, converting it to or from a ChannelAttribute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 入力モニタ切り替え設定用テーブルクラス
    /// </summary>
    [System.CLSCompliantAttribute(true)]          
    public class DBInputMonitorCfg : DBTableBase, IRequireInitialize, IRequireFileIO
    {
        /// <summary>テーブル生成</summary>
        private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY,"
            + "[TARGETUNITID] INTEGER,"             
            + "[PHYSICALNO] INTEGER,"                   
            + "[OFFSETNO] INTEGER";

        /// <summary>0埋めレコード生成</summary>
        private const string sInsertRecordFormat = "INSERT INTO {0} "
            + "(TARGETUNITID, PHYSICALNO, OFFSETNO) "
            + "VALUES({1}, {2}, {3})";
        
        /// <summary>テーブル生成</summary>
        private const string sCreateTableFormat2 = "[RID] INTEGER PRIMARY KEY,"
            + "[TARGETUNITID] INTEGER,"
            + "[PHYSICALNO] INTEGER,"
            + "[OFFSETNO] INTEGER";

        /// <summary>レコード更新</summary>
        private const string sReplaceRecordFormat = "REPLACE INTO {0} "
            + "(TARGETUNITID, PHYSICALNO, OFFSETNO) "
            + "VALUES({1}, {2}, {3})";

        /// <summary>
        /// 入力モニタ切り替え設定用クラスコンストラクタ
        /// </summary>
        /// <param name="cnn">データベース接続クラスインスタンス</param>
        /// <param name="sTableName">テーブル名</param>
        /// <param name="nUnitID">ユニットID</param>
        public DBInputMonitorCfg(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // RID is declared INTEGER PRIMARY KEY and none of the insert or replace statements
            // below supply it, so SQLite assigns a new RID on every insert.
            CreateTable(sCreateTableFormat);
        }

        /// <summary>
        /// 入力モニタ切り替え設定用クラス初期化処理
        /// </summary>
        public void Initialize()
        {
            // コマンド生成
            DbCommand cmd = Connection.CreateCommand();

            // 全ユニット分の入力モニタ設定をDB格納
            foreach (UnitIDType nID in DataConst.UnitIDEnumeration())
            {
                // Values are formatted straight into the SQL text, and every unit starts with
                // PHYSICALNO 0 and OFFSETNO 0. TARGETUNITID has no unique constraint, so calling
                // this again adds further rows for the same units instead of replacing them.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nID), 0, 0);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// DBに設定情報登録
        /// </summary>
        /// <param name="obj">設定情報</param>
        public override void Attach(object obj)
        {
            // 名称の情報をデータベースパラメータに変換
            DBInputMonitorCfgEnt mngerEnt = obj as DBInputMonitorCfgEnt;
            // Null, or an object of any other type, is ignored without error and nothing is
            // inserted.
            if (mngerEnt != null)
            {
                // コマンド生成
                DbCommand cmdAdd = Connection.CreateCommand();

                // 値を登録
                cmdAdd.CommandText = string.Format(sInsertRecordFormat, TableName,
                    mngerEnt.TARGETUNITID, mngerEnt.PHYSICALNO, mngerEnt.OFFSETNO);
                // The byte fields are formatted as decimal numbers, so each stored value lies in 0
                // to 255.
                cmdAdd.ExecuteNonQuery();
            }
        }

        #region ファイルIO
        /// <summary>
        /// バイナリデータ：ファイル読み込み
        /// </summary>
        /// <param name="cmdFile">アンロード用データベース接続クラスインスタンス</param>
        /// <param name="nFileVersion">対象ファイルバージョン</param>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Delete is called before any file row is read or inserted, so its effect on the live
            // table stands even if the later select or an insert throws.
            Delete();

            // 全レコードを取得し、データベースに登録
            DataRow[] rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
            // A single command is reused for all rows, and only its text changes per row.
            DbCommand cmdInsert = Connection.CreateCommand();
            foreach (DataRow row in rows)
            {
                // The file's RID column is not copied, so the loaded rows receive fresh RIDs in
                // the live table.
                cmdInsert.CommandText = string.Format(sInsertRecordFormat, TableName,
                                                    Convert.ToInt32(row["TARGETUNITID"]),
                                                    Convert.ToInt32(row["PHYSICALNO"]),
                                                    Convert.ToInt32(row["OFFSETNO"]));
                cmdInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// バイナリデータ：ファイル書き込み
        /// </summary>
        /// <param name="cmdFile">アンロード用データベース接続クラスインスタンス</param>
        /// <param name="nFileVersion">対象ファイルバージョン</param>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // テーブル生成
            string sCommandText = string.Format("CREATE TABLE {0} ({1})",
                                                TableName, sCreateTableFormat);
            // CREATE TABLE fails if the file database already holds a table of this name, and then
            // no rows are written.
            cmdFile.CommandText = sCommandText;
            cmdFile.ExecuteNonQuery();

            // 全ユニット分の情報を取得
            DataTable dtbl = GetAllValues(UnitID);
            // When GetAllValues returns null, the file keeps only the empty table created above.
            if (dtbl != null)
            {
                DataRow row=null;
                foreach (System.Object obj in dtbl.Rows)
                {
                    row = obj as DataRow;
                    if (row != null)
                    {
                        // ユニット別の情報をデータベースに格納
                        cmdFile.CommandText = string.Format(sReplaceRecordFormat, TableName,
                                            Convert.ToInt32(row["TARGETUNITID"]),
                                            Convert.ToInt32(row["PHYSICALNO"]),
                                            Convert.ToInt32(row["OFFSETNO"]));

                        // With no RID given and no other unique column, REPLACE behaves as a plain
                        // insert here, so each live row adds exactly one row to the file table.
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }            
        }
        #endregion ファイルIO

        #region DBTableBase メンバ
        /// <summary>
        /// 指定されたテーブルの行データをDBEntityのサブクラスにして返却します。
        /// マッピング処理でDBEntityのサブクラスを返却する時、
        /// このメソッドの戻り値としてそのサブクラスのTypeオブジェクトを設定してください。
        /// </summary>
        /// <returns>行データクラスの型</returns>
        public override Type GetDataType()
        {
            // The base class's mapping builds rows of this table as this entity type.
            return typeof(DBInputMonitorCfgEnt);
        }
        #endregion DBTableBase メンバ

        #region custom method
        /// <summary>
        /// 入力モニタ設定を取得
        /// </summary>
        /// <param name="nTargetUnitID">入力モニタターゲットユニットID</param>
        /// <returns>入力モニタ設定</returns>
        public ChannelAttribute GetMonitorCfg(UnitIDType nTargetUnitID)
        {
            // 条件所得用データ生成
            Dictionary<string, Object> dicWhere = new Dictionary<string, object>();
            // Only rows whose TARGETUNITID equals the requested unit are selected.
            dicWhere["TARGETUNITID"] = nTargetUnitID;

            // 選択対象フィールド&データ抜き出し用データ生成
            Dictionary<string, Object> dicSelectFields = new Dictionary<string, object>();
            dicSelectFields["PHYSICALNO"] = 0;
            dicSelectFields["OFFSETNO"] = 0;

            // 選択
            DataTable dtbl = GetSelectedValues(dicSelectFields, dicWhere);
            // A null result skips the loop and falls through to the unassigned default at the end.
            if (dtbl != null)
            {
                // 未定義として初期化
                PhysicalNo nPhysicalNo = PhysicalNo.NoAssign;
                int nOffset = 0;

                // 物理位置番号は列挙型に含まれているか
                foreach (object obj in dtbl.Rows)
                {
                    DataRow dr = obj as DataRow;
                    if (dr != null)
                    {
                        int nPos = Convert.ToInt32(dr["PHYSICALNO"]);

                        // Rows whose PHYSICALNO is not a defined PhysicalNo value are skipped. The
                        // first row with a defined value supplies both the position and its
                        // offset. For example, with rows (99, 3) and (2, 5), where 99 is undefined
                        // and 2 is defined, the result is position 2 with offset 5.
                        if (Enum.IsDefined(typeof(PhysicalNo), nPos))
                        {
                            nPhysicalNo = (PhysicalNo)nPos;
                            nOffset = Convert.ToInt32(dr["OFFSETNO"]);
                            break;
                        }
                    }
                }

                // If no row had a defined position, this yields NoAssign with offset 0, the same
                // as the null case.
                return ChannelAttribute.GetAttribute(nPhysicalNo, nOffset);
            }

            // 未定義として返却
            return ChannelAttribute.GetAttribute(PhysicalNo.NoAssign, 0);
        }

        /// <summary>
        /// 入力モニタ設定を設定
        /// </summary>
        /// <param name="nTargetUnitID">入力モニタターゲットユニットID</param>
        /// <param name="ca">入力モニタ設定</param>
        public void SetMonitorCfg(UnitIDType nTargetUnitID, ChannelAttribute ca)
        {
            // 条件設定用データ生成
            Dictionary<string, Object> dicWhere = new Dictionary<string, object>();
            dicWhere["TARGETUNITID"] = nTargetUnitID;

            // 選択対象フィールド&データ抜き出し用データ生成
            Dictionary<string, Object> dicSelectFields = new Dictionary<string, object>();
            // The enum is stored as its integer value, and both columns are written on every row
            // that matches the target unit.
            dicSelectFields["PHYSICALNO"] = Convert.ToInt32(ca.PhysicalNo);
            dicSelectFields["OFFSETNO"] = ca.OffsetNo;
            // 選択
            SetInt32Values(dicSelectFields, dicWhere);
        }
        #endregion custom method
    }
}
