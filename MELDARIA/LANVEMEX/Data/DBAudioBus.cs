/*
 * Keeps a small table of bus numbers, each row an RID key plus BUSNUM, and moves it between the
 * live connection and a database file. Initialize seeds one row with BUSNUM 8, and Attach inserts
 * a row from a DBAudioBusEnt. Load empties the table and copies every file row in; Save creates
 * the table in the file and copies every row out. GetBusNum and SetBusNum read and write BUSNUM
 * through the base class, and GetDataType names DBAudioBusEnt as the entity type.
 */
using System;
using System.Windows;
using System.Data.Common;
using System.Data;
using System.Data.OleDb;

using System.Data.SQLite;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    class DBAudioBus : DBTableBase, IRequireInitialize, IRequireFileIO
    {
        #region コンストラクタ
        public DBAudioBus(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(sCreateTableFormat);
        }
        #endregion
        #region テーブルのクリエイト文字列
        /// <summary>
        /// RID is the INTEGER PRIMARY KEY and never appears in the insert statement, so each insert
        /// leaves the key for the database to assign.
        /// </summary>
        private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY," +
                                                    "[BUSNUM] INTEGER";
        /// <summary>
        /// {0} is the table name and {1} the bus number, formatted directly into the SQL text.
        /// </summary>
        private const string sInsertRecordFormat = "REPLACE INTO {0} (BUSNUM) VALUES({1})";

        #endregion

        #region テーブルの初期設定
        /// <summary>テーブルの初期設定</summary>
        public void Initialize()
        {
            DbCommand cmdDB = Connection.CreateCommand();

            cmdDB.CommandText = string.Format(sInsertRecordFormat, TableName, 8);

            cmdDB.ExecuteNonQuery();
        }
        #endregion

        #region データエンティティ生成
        /// <summary>生成メソッド</summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override void Attach(object obj)
        {
            DBAudioBusEnt ent = obj as DBAudioBusEnt;
            if (ent != null)
            {
                DbCommand cmdDB = Connection.CreateCommand();

                // Only BUSNUM is written; the entity's UNITID is not stored in this table.
                cmdDB.CommandText = string.Format(sInsertRecordFormat, TableName, ent.BUSNUM);
                cmdDB.ExecuteNonQuery();
            }
        }
        #endregion

        #region DBファイル入出力

        /// <summary>データベースファイルに入力</summary>
        /// <param name="cmdFile"></param>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // テーブルのデータの削除
            Delete();

            // Select(cmdFile) reads this table from the file. Only BUSNUM goes into each insert,
            // so the file's RID values are not carried over.
            DataRow[] data = DBHelper.GetAllValues(Select(cmdFile), TableName);

            // One command object is reused, with its text replaced for each row.
            DbCommand cmdDB = Connection.CreateCommand();

            foreach (DataRow dr in data)
            {
                cmdDB.CommandText = string.Format(
                                                sInsertRecordFormat,
                                                TableName,
                                                Convert.ToInt32(dr["BUSNUM"])
                                                );
                cmdDB.ExecuteNonQuery();
            }
        }

        /// <summary>データベースファイルに出力</summary>
        /// <param name="cmdFile"></param>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // テーブルのクリエイト
            string sCreateTable = string.Format("CREATE TABLE {0} ({1})",
                                                TableName,
                                                sCreateTableFormat
                                                );

            // This is a plain CREATE TABLE, so the statement fails if the target file already
            // holds a table with this name.
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            // データを全部取ってくる            
            DataTable dtData = GetAllValues(UnitID);

            // When GetAllValues returns null, the file keeps the empty table just created.
            if (dtData != null)
            {
                // 取ってきたデータをファイルにブチ込む
                foreach (DataRow dr in dtData.Rows)
                {
                    DataRow dtRow = dr as DataRow;

                    if (dtRow != null)
                    {
                        cmdFile.CommandText = string.Format(
                                                        sInsertRecordFormat,
                                                        TableName,
                                                        Convert.ToInt32(dtRow["BUSNUM"])
                                                        );
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }
        #endregion

        #region インターフェースメソッド

        /// <summary>
        ///  系統ＩＤを取得
        /// </summary>
        /// <returns>系統ＩＤ</returns>
        public int GetBusNum()
        {
            // Only the first returned BUSNUM is used, and 0 comes back when the table has none.
            int[] aryBus = GetInt32Value("BUSNUM", null);

            if ((aryBus != null) && (0 < aryBus.Length))
            {
                return aryBus[0];
            }
            return 0;
        }

        /// <summary>
        /// 系統ＩＤを設定
        /// </summary>
        /// <param name="nBusNum">系統ＩＤ</param>
        public void SetBusNum(int nBusNum)
        {
            // Passes no filter, the same null filter GetBusNum reads with.
            SetInt32Value("BUSNUM", nBusNum, null);
        }
        #endregion
        #region Override
        public override Type GetDataType()
        {
            return typeof(DBAudioBusEnt);
        }
        #endregion
    }
}
