/*
 * Stores a fader layer number for each of four consoles against each preset memory number, and
 * copies those rows between the live connection and a saved SQLite file. One column list drives
 * the schema, the insert and replace statements, the file copy and the common parameter list.
 * Initialize adds a row of zeros for each memory number. Getters and setters match the row by
 * MEMORYNO and choose a column by console, and every write raises send flags in each unit's
 * database. CloneSetup and HasSameUnitGlobalData walk the memory numbers and hand each one to the
 * base class as a MEMORYNO condition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    // Fader Layer of Preset Data Table
    public class DBFaderLayerOfPreset : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
    {
        /// <summary>
        /// This order sets the column order of every statement built from the list, so insert
        /// arguments must follow it: memory number first, then consoles 1 to 4.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = { "MEMORYNO", "CONSOLE1LAYER", "CONSOLE2LAYER", "CONSOLE3LAYER", "CONSOLE4LAYER" };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        /// <summary>
        /// Both replace templates come from the same call; Load uses the first for the live table
        /// and Save uses the second for the file.
        /// </summary>
        private static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        private static List<DataParamType> m_lstEditParam;

        #region Costructor
        public DBFaderLayerOfPreset(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }
        static DBFaderLayerOfPreset()
        {
            m_lstEditParam = new List<DataParamType>();
			// MEMORYNO is the only entry flagged true; the four layer columns are flagged false.
			m_lstEditParam.Add(new DataParamType("MEMORYNO", true, TypeCode.Byte));
			m_lstEditParam.Add(new DataParamType("CONSOLE1LAYER", false, TypeCode.Byte));
			m_lstEditParam.Add(new DataParamType("CONSOLE2LAYER", false, TypeCode.Byte));
			m_lstEditParam.Add(new DataParamType("CONSOLE3LAYER", false, TypeCode.Byte));
			m_lstEditParam.Add(new DataParamType("CONSOLE4LAYER", false, TypeCode.Byte));
        }
        #endregion

        #region IRequireInitialize member

        public void Initialize()
        {
            DbCommand dbExec = Connection.CreateCommand();

            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                // The placeholders take the table name and then the five columns in array order,
                // so each memory starts with all four console layers at 0.
                dbExec.CommandText = String.Format(sInsertRecordFormat, TableName, nMemoryNo, 0, 0, 0, 0);
                dbExec.ExecuteNonQuery();
            }
        }

        #endregion

        public override void Attach(object obj)
        {
            // Any other object type is skipped without error.
            DBFaderLayerOfPresetEnt data = obj as DBFaderLayerOfPresetEnt;
            if (data != null)
            {
                DbCommand dbExec = Connection.CreateCommand();
                dbExec.CommandText = String.Format(sInsertRecordFormat, TableName, data.MEMORYNO, data.CONSOLE1LAYER,
                    data.CONSOLE2LAYER, data.CONSOLE3LAYER, data.CONSOLE4LAYER);
                dbExec.ExecuteNonQuery();
            }
        }

        #region IRequireFileIO member

        #region Load

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Clears the live table, so after loading it holds only the file's rows.
            Delete();

            DbCommand dbExec = Connection.CreateCommand();
            DataRow[] drFileData = DBHelper.GetAllValues(Select(cmdFile), this.TableName);
            foreach (DataRow dr in drFileData)
            {
                // Values are taken column by column in aryCreateTableFormat order, so a column not
                // named in the array is not copied.
                dbExec.CommandText = String.Format(sReplaceRecordFormat1, TableName,
                    DBTableBase.GetReplaceBody(aryCreateTableFormat, dr));
                dbExec.ExecuteNonQuery();
            }
        }

        #endregion

        #region Save

        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // The file table is created with the same definition used for the live table.
            string sCreateTable = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            // If the table comes back null, the file keeps only the empty table.
            DataTable dt = GetAllValues(UnitID);
            if (dt != null)
            {
                DataRow dr;
                foreach (object a in dt.Rows)
                {
                    dr = a as DataRow;
                    if (dr != null)
                    {
                        cmdFile.CommandText = String.Format(sReplaceRecordFormat2, TableName,
                            DBTableBase.GetReplaceBody(aryCreateTableFormat, dr));
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion

        #endregion

        public int GetFaderLayerNo(int nMemoryNo, ConsoleIDType nConsoleID)
        {
            Dictionary<string, object> cond = new Dictionary<string, object>();

            // The condition matches the row for this memory number, and the value map's single key
            // picks which console's column is read.
            cond["MEMORYNO"] = nMemoryNo;

            Dictionary<string, object> value = new Dictionary<string, object>();
            // For example, memory 5 with ID2 reads CONSOLE2LAYER from the row whose MEMORYNO is 5.
            switch (nConsoleID)
            {
                case ConsoleIDType.ID1:
                    value["CONSOLE1LAYER"] = 0;
                    break;
                case ConsoleIDType.ID2:
                    value["CONSOLE2LAYER"] = 0;
                    break;
                case ConsoleIDType.ID3:
                    value["CONSOLE3LAYER"] = 0;
                    break;
                case ConsoleIDType.ID4:
                    value["CONSOLE4LAYER"] = 0;
                    break;
            }

            DataTable dt = this.GetSelectedValues(value, cond);
            // Returns the first column of the first matching row. With no table, no rows or no
            // columns the result is 0, which is also the seeded value, so a missing row cannot be
            // told apart from layer 0.
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                if (dr.ItemArray.Length > 0)
                {
                    return Convert.ToInt32(dr[0]);
                }
            }

            return 0;
        }

        public void SetFaderLayerNo(int nMemoryNo, ConsoleIDType nConsoleID, int nFaderLayer)
        {
            Dictionary<string, object> cond = new Dictionary<string, object>();
            cond["MEMORYNO"] = nMemoryNo;

            Dictionary<string, object> value = new Dictionary<string, object>();
            switch (nConsoleID)
            {
                case ConsoleIDType.ID1:
                    value["CONSOLE1LAYER"] = nFaderLayer;
                    break;
                case ConsoleIDType.ID2:
                    value["CONSOLE2LAYER"] = nFaderLayer;
                    break;
                case ConsoleIDType.ID3:
                    value["CONSOLE3LAYER"] = nFaderLayer;
                    break;
                case ConsoleIDType.ID4:
                    value["CONSOLE4LAYER"] = nFaderLayer;
                    break;
            }

            // Every RID with this memory number gets the new value, and each RID is flagged in
            // every unit's database.
            int[] anRID = GetInt32Value("RID", cond);
            foreach (int nRID in anRID)
            {
                this.SetInt32Values(value, nRID);
                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {
                    DataStatic.GetDB(nUnitID).SetSendFlag(TableName, nRID);
                }
            }
        }

        public Dictionary<int, int> GetFaderLayerNo(ConsoleIDType nConsoleID)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();

            // Runs one query per memory number; every memory from MemoryEnumeration becomes a key,
            // holding 0 where no row is found.
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                dic[nMemoryNo] = GetFaderLayerNo(nMemoryNo, nConsoleID);
            }

            return dic;
        }

        public void SetFaderLayerNo(ConsoleIDType nConsoleID, Dictionary<int, int> dicLayerNo)
        {
            // Keys are memory numbers; each entry goes through the single-memory setter, so each
            // write also raises the send flags.
            foreach (KeyValuePair<int, int> kv in dicLayerNo)
            {
                SetFaderLayerNo(kv.Key, nConsoleID, kv.Value);
            }
        }


        /// <summary>
        /// クローン機の値をセットアップします
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);
            Dictionary<string, object> cond = new Dictionary<string, object>();

            // 各メモリーごとに、コピーするパラメータが異なるので
            // チェックをして、ちがうパラメータがあれば、それを送信する
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                // The same condition map is reused, and only its MEMORYNO entry changes on each
                // pass, so every base call sees a single memory number.
                cond["MEMORYNO"] = nMemoryNo;
                this.CloneSetup(dbRef, cond);
            }
        }

        /// <summary>
        /// 指定されたUNIT機と自機にて、共通のグローバルパラメータに同じデータがあるか調べます
        /// </summary>
        /// <param name="nRefUnitID">比較対象Unit機</param>
        /// <returns>同じ時はtrue、違うときはfalse</returns>
        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);
            Dictionary<string, object> cond = new Dictionary<string, object>();
            // Stops at the first memory number the base comparison reports as different and
            // returns false; it returns true only when none differs.
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                cond["MEMORYNO"] = nMemoryNo;
                if (!this.HasSameUnitGlobalData(dbRef, cond))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 各データベースがもつ、共通の項目の一覧を列举します
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration()
        {
            // Unlike the Cobra table, MEMORYNO is listed along with the four layer columns.
            foreach (string sParam in aryCreateTableFormat)
            {
                yield return sParam;
            }
            yield break;
        }

        public override List<DataParamType> GetEditParams()
        {
            return DBFaderLayerOfPreset.m_lstEditParam;
        }

        public override Type GetDataType()
        {
            return typeof(DBFaderLayerOfPresetEnt);
        }
	}

    /// <summary>
    /// Holds one row as six bytes for the binary stream format.
    /// </summary>
    internal class DBFaderLayerOfPresetEnt : DBEntity
    {
        public byte UNITID;
        public byte MEMORYNO;
        public byte CONSOLE1LAYER;
        public byte CONSOLE2LAYER;
        public byte CONSOLE3LAYER;
        public byte CONSOLE4LAYER;

        #region Constructor
        public DBFaderLayerOfPresetEnt() { }
        public DBFaderLayerOfPresetEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // Values go through Int64 and then an unchecked byte cast, which keeps the low
                // eight bits, so layer 260 becomes 4.
                UNITID = (byte)Convert.ToInt64(nUnitID);
                MEMORYNO = (byte)Convert.ToInt64(dtRow["MEMORYNO"]);
                CONSOLE1LAYER = (byte)Convert.ToInt64(dtRow["CONSOLE1LAYER"]);
                CONSOLE2LAYER = (byte)Convert.ToInt64(dtRow["CONSOLE2LAYER"]);
                CONSOLE3LAYER = (byte)Convert.ToInt64(dtRow["CONSOLE3LAYER"]);
                CONSOLE4LAYER = (byte)Convert.ToInt64(dtRow["CONSOLE4LAYER"]);
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so a missing column or a bad value still
                // fails the caller.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion

        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader reader = new BinaryReader(ms);
            // Reads six bytes in column order, which must match Write.
            UNITID = reader.ReadByte();
            MEMORYNO = reader.ReadByte();
            CONSOLE1LAYER = reader.ReadByte();
            CONSOLE2LAYER = reader.ReadByte();
            CONSOLE3LAYER = reader.ReadByte();
            CONSOLE4LAYER = reader.ReadByte();
        }
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // The unit byte from the stream is replaced with the destination unit.
            UNITID = (byte)nDstUnitID;
        }
        
        public override void Write(Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);
            // Writes UNITID and then the five columns, six bytes in all.
            writer.Write(UNITID);
            writer.Write(MEMORYNO);
            writer.Write(CONSOLE1LAYER);
            writer.Write(CONSOLE2LAYER);
            writer.Write(CONSOLE3LAYER);
            writer.Write(CONSOLE4LAYER);
        }
    }
}
