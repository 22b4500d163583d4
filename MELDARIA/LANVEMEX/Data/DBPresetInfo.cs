/*
 * Keeps one unit's preset table, with one row per memory number holding a 20-column encoded name,
 * a crossfade value and a power-on memory value. Initialize writes a row for every memory number
 * with the default name "Memory N". Attach inserts a row from a DBPresetEnt, and Load and Save
 * copy all rows between the live connection and a database file. The name and crossfade setters
 * find rows by MEMORYNO, write new values by RID, and raise that RID's send flag in every unit's
 * static database. CloneSetup and HasSameUnitGlobalData compare every memory number against the
 * same table in another unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Windows;

using System.Data.SQLite;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBPresetInfo : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
    {
        #region コンストラクタ
        public DBPresetInfo(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(GetInitializeTable(aryCreateTableFormat));
        }
        #endregion

        #region プリセットテーブルのテーブル文字列
        /// <summary>
        /// This column order drives table creation, the insert and replace formats, GetReplaceBody
        /// and CommonParamEnumeration. The argument lists in Initialize and Attach must follow it:
        /// MEMORYNO, NAME1 to NAME20, CROSSFADE, POWERONMEMORY, 23 columns in all.
        /// </summary>
        static readonly string[] aryCreateTableFormat =
        {
            "MEMORYNO",
            "NAME1",
            "NAME2",
            "NAME3",
            "NAME4",
            "NAME5",
            "NAME6",
            "NAME7",
            "NAME8",
            "NAME9",
            "NAME10",
            "NAME11",
            "NAME12",
            "NAME13",
            "NAME14",
            "NAME15",
            "NAME16",
            "NAME17",
            "NAME18",
            "NAME19",
            "NAME20",
            "CROSSFADE",
            "POWERONMEMORY",
        };
        #endregion

        #region プリセットテーブルのインサート/リプレース文字列
        /// <summary>
        /// Static field initializers run in textual order, so aryCreateTableFormat must stay
        /// declared above these three or they would be built from a null array.
        /// </summary>
        static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        #endregion

        #region プリセット名のテーブルの名称文字列
        /// <summary>
        /// Holds only the 20 name columns and is used wherever a name moves between the ushort
        /// array and a row; its order decides which array index maps to which column.
        /// </summary>
        public static readonly string[] aryNameTag =
        {
            "NAME1",
            "NAME2",
            "NAME3",
            "NAME4",
            "NAME5",
            "NAME6",
            "NAME7",
            "NAME8",
            "NAME9",
            "NAME10",
            "NAME11",
            "NAME12",
            "NAME13",
            "NAME14",
            "NAME15",
            "NAME16",
            "NAME17",
            "NAME18",
            "NAME19",
            "NAME20",
        };
        #endregion

        #region パラメータ編集
        /// <summary>
        /// Shared by every instance and filled once by the static constructor; MEMORYNO is the only
        /// entry whose second argument is true.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;
        static DBPresetInfo()
        {
            m_lstEditParam = new List<DataParamType>();

            m_lstEditParam.Add(new DataParamType("MEMORYNO", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("NAME1", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME2", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME3", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME4", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME5", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME6", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME7", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME8", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME9", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME10", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME11", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME12", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME13", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME14", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME15", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME16", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME17", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME18", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME19", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("NAME20", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("CROSSFADE", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("POWERONMEMORY", false, TypeCode.Byte));
        }
        #endregion

        #region テーブルの初期設定
        /// <summary>テーブルの初期設定</summary>
        public void Initialize()
        {
            DbCommand cmdDB = Connection.CreateCommand();

            // Writes one row for each memory number that DataConst.MemoryEnumeration yields.
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                // The default name is formatted and then encoded, so memory 3 gets "Memory 3". The
                // indexing below needs the encoded array to hold at least 20 codes.
                string sName = string.Format("Memory {0}", nMemoryNo);
                ushort[] aryData = DBName.GetNameArray(sName);

                // Arguments follow the column order: table name, memory number, the 20 name codes,
                // then 0 for CROSSFADE and 0 for POWERONMEMORY.
                cmdDB.CommandText = string.Format(sInsertRecordFormat,
                                                    TableName,
                                                    nMemoryNo,
                                                    aryData[0],
                                                    aryData[1],
                                                    aryData[2],
                                                    aryData[3],
                                                    aryData[4],
                                                    aryData[5],
                                                    aryData[6],
                                                    aryData[7],
                                                    aryData[8],
                                                    aryData[9],
                                                    aryData[10],
                                                    aryData[11],
                                                    aryData[12],
                                                    aryData[13],
                                                    aryData[14],
                                                    aryData[15],
                                                    aryData[16],
                                                    aryData[17],
                                                    aryData[18],
                                                    aryData[19],
                                                    0,
                                                    0
                                                    );

                cmdDB.ExecuteNonQuery();
            }
        }
        #endregion

        #region データエンティティ生成
        /// <summary>生成メソッド</summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override void Attach(object obj)
        {
            // An object of any other type is ignored without error.
            DBPresetEnt ent = obj as DBPresetEnt;
            if (ent != null)
            {
                ushort[] aryData = ent.NAMEDATA;

                DbCommand cmdDB = Connection.CreateCommand();

                // Same column order as Initialize, but the crossfade and power-on values come from
                // the entity.
                cmdDB.CommandText = string.Format(sInsertRecordFormat,
                                                    TableName,
                                                    ent.MEMORYNO,
                                                    aryData[0],
                                                    aryData[1],
                                                    aryData[2],
                                                    aryData[3],
                                                    aryData[4],
                                                    aryData[5],
                                                    aryData[6],
                                                    aryData[7],
                                                    aryData[8],
                                                    aryData[9],
                                                    aryData[10],
                                                    aryData[11],
                                                    aryData[12],
                                                    aryData[13],
                                                    aryData[14],
                                                    aryData[15],
                                                    aryData[16],
                                                    aryData[17],
                                                    aryData[18],
                                                    aryData[19],
                                                    ent.CROSSFADE,
                                                    ent.POWERONMEMORY
                                                    );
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

            DbCommand cmdDB = Connection.CreateCommand();

            // Each file row is rebuilt through GetReplaceBody from the same column list, so only
            // those 23 columns are carried across.
            DataRow[] data = DBHelper.GetAllValues(Select(cmdFile), TableName);

            foreach (DataRow dr in data)
            {
                cmdDB.CommandText = string.Format(sReplaceRecordFormat1,
                                                    TableName,
                                                    GetReplaceBody(aryCreateTableFormat, dr)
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
                                                GetInitializeTable(aryCreateTableFormat)
                                                );

            // This is a plain CREATE TABLE, so the file must not already hold a table with this
            // name.
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            // データを全部取ってくる
            DataTable dtData = GetAllValues(UnitID);

            if (dtData != null)
            {
                // 取ってきたデータをファイルにブチ込む
                foreach (DataRow dr in dtData.Rows)
                {
                    DataRow dtRow = dr as DataRow;

                    if (dtRow != null)
                    {
                        // Rows are written with a replace statement built from the same column
                        // list, so the file table has the layout Load reads back.
                        cmdFile.CommandText = string.Format(sReplaceRecordFormat2,
                                                            TableName,
                                                            GetReplaceBody(aryCreateTableFormat, dtRow)
                                                            );
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }
        #endregion

        #region プリセット名
        /// <summary>
        /// プリセット名の取得
        /// </summary>
        /// <param name="nMemoryNo">メモリーナンバー</param>
        /// <returns>プリセット名</returns>
        public string GetName(int nMemoryNo)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            Dictionary<string, object> dicQueryArg = new Dictionary<string, object>();
            dicQueryArg["MEMORYNO"] = nMemoryNo;

            // dicSelectArg names the 20 name columns to fetch, and dicQueryArg restricts the rows
            // to MEMORYNO equal to nMemoryNo.
            Dictionary<string, object> dicSelectArg = new Dictionary<string, object>();

            foreach (string sTag in DBPresetInfo.aryNameTag)
            {
                dicSelectArg[sTag] = 0;
            }

            DataTable dt = GetSelectedValues(dicSelectArg, dicQueryArg);

            if (dt != null && dt.Rows.Count > 0)
            {
                // Only the first matching row is decoded.
                DataRow dr = dt.Rows[0];

                ushort[] aryData = new ushort[DBPresetInfo.aryNameTag.Length];
                for (int i = 0; i < DBPresetInfo.aryNameTag.Length; i++)
                {
                    aryData[i] = Convert.ToUInt16(dr[DBPresetInfo.aryNameTag[i]]);
                }
                return DBName.GetNameString(aryData);
            }

            // A memory number with no row yields an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// プリセット名の設定
        /// </summary>
        /// <param name="nMemoryNo">メモリーナンバー</param>
        /// <param name="sName">プリセット名</param>
        public void SetName(int nMemoryNo, string sName)
        {
            Dictionary<string, object> dicQueryArg = new Dictionary<string, object>();
            dicQueryArg["MEMORYNO"] = nMemoryNo;

            Dictionary<string, object> dicSetArg = new Dictionary<string, object>();

            // GetNameArray must return at least 20 codes, one for each name column.
            ushort[] aryNameData = DBName.GetNameArray(sName);

            for (int i = 0; i < DBPresetInfo.aryNameTag.Length; i++)
            {
                dicSetArg[DBPresetInfo.aryNameTag[i]] = aryNameData[i];
            }

            // Every row with this memory number is found by RID and each one is written; when
            // there are none, nothing is written or flagged.
            int[] aryRID = GetInt32Value("RID", dicQueryArg);

            foreach (int nRID in aryRID)
            {
                SetInt32Values(dicSetArg, nRID);
                // The send flag is raised for this RID in the static database of every unit, not
                // only this table's unit.
                foreach (UnitIDType nID in DataConst.UnitIDEnumeration())
                {
                    DataStatic.GetDB(nID).SetSendFlag(TableName, nRID);
                }
            }
        }

        /// <summary>プリセット名（全部）</summary>
        /// <returns>プリセット名</returns>
        public Dictionary<int, string> GetNames()
        {
            Dictionary<int, string> dicPreset = new Dictionary<int, string>();

            // Issues one query per memory number.
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                dicPreset[nMemoryNo] = GetName(nMemoryNo);
            }

            return dicPreset;
        }

        /// <summary>プリセット名（全部）</summary>
        /// <param name="dicNames">プリセット名</param>
        public void SetNames(Dictionary<int, string> dicNames)
        {
            // Only memory numbers present as keys are written, and each goes through SetName with
            // its own flagging.
            foreach (var pair in dicNames)
            {
                SetName(pair.Key, pair.Value);
            }
        }
        #endregion

        #region クロスフェード時間の取得
        /// <summary>
        /// クロスフェード時間を取得
        /// </summary>
        /// <param name="nMemoryNo">メモリーナンバー</param>
        /// <returns>クロスフェード時間</returns>
        public int GetCrossFadeTime(int nMemoryNo)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();

            Dictionary<string, object> dicQueryArg = new Dictionary<string, object>();
            dicQueryArg["MEMORYNO"] = nMemoryNo;

            Dictionary<string, object> dicSelectArg = new Dictionary<string, object>();
            dicSelectArg["CROSSFADE"] = 0;

            DataTable dt = GetSelectedValues(dicSelectArg, dicQueryArg);

            if (dt != null && dt.Rows.Count > 0)
            {
                // Returns the first matching row's CROSSFADE. A memory number with no row gives 0,
                // which cannot be told apart from a stored 0.
                return Convert.ToInt32(dt.Rows[0]["CROSSFADE"]);
            }

            return 0;
        }

        /// <summary>
        /// クロスフェード時間を設定
        /// </summary>
        /// <param name="nMemoryNo">メモリーナンバー</param>
        /// <param name="nTime">クロスフェード時間</param>
        public void SetCrossFadeTime(int nMemoryNo, int nTime)
        {
            Dictionary<string, object> dicQueryArg = new Dictionary<string, object>();
            Dictionary<string, object> dicSetArg = new Dictionary<string, object>();

            dicQueryArg["MEMORYNO"] = nMemoryNo;
            dicSetArg["CROSSFADE"] = nTime;

            // Same pattern as SetName: every row for the memory number is written by RID and
            // flagged in every unit's static database.
            int[] aryRID = GetInt32Value("RID", dicQueryArg);

            foreach (int nRID in aryRID)
            {
                SetInt32Values(dicSetArg, nRID);
                foreach (UnitIDType nID in DataConst.UnitIDEnumeration())
                {
                    DataStatic.GetDB(nID).SetSendFlag(TableName, nRID);
                }
            }
        }

        /// <summary>クロスフェード時間取得</summary>
        /// <returns>クロスフェード時間</returns>
        public Dictionary<int, int> GetCrossFadeTimes()
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();

            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                dic[nMemoryNo] = GetCrossFadeTime(nMemoryNo);
            }

            return dic;
        }

        /// <summary>全てのクロスフェード時間を設定</summary>
        /// <param name="dicTimes">クロスフェード時間</param>
        public void SetCrossFadeTimes(Dictionary<int, int> dicTimes)
        {
            foreach (var pair in dicTimes)
            {
                SetCrossFadeTime(pair.Key, pair.Value);
            }
        }
        #endregion

        #region その他

        /// <summary>
        /// 指定されたユニットのデータベースからクローン設定を行う
        /// </summary>
        /// <param name="nRefUnitID">取得元のユニットＩＤ</param>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            // The reference is this same table in another unit's static database.
            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);

            Dictionary<string, object> dicQuery = new Dictionary<string, object>();

            // One dictionary is reused, with its MEMORYNO entry overwritten on each pass, and the
            // base CloneSetup receives it for each memory number in turn.
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                dicQuery["MEMORYNO"] = nMemoryNo;
                CloneSetup(dbRef, dicQuery);
            }
        }

        /// <summary>
        /// ユニット間で同一のデータになっているか確認する
        /// ユニット共通設定の項目かを判定して確認する
        /// </summary>
        /// <param name="nRefUnitID">比較先のユニットＩＤ</param>
        /// <returns>同じであるならtrue</returns>
        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);

            Dictionary<string, object> dicQuery = new Dictionary<string, object>();

            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                dicQuery["MEMORYNO"] = nMemoryNo;

                // Stops at the first memory number whose data differs. It returns true only when
                // every memory number compares equal, which includes an empty enumeration.
                if (!HasSameUnitGlobalData(dbRef, dicQuery))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        #region ヘルパー
        /// <summary>
        /// Yields all 23 columns, including the key MEMORYNO.
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration()
        {
            foreach (string s in aryCreateTableFormat)
            {
                yield return s;
            }
        }
        #endregion

        #region パラメータ編集

        /// <summary>
        /// Returns the static list itself, so a change made by a caller is seen by every instance.
        /// </summary>
        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        #endregion

        #region Override
        public override Type GetDataType()
        {
            return typeof(DBPresetEnt);
        }
        #endregion
    }
}
