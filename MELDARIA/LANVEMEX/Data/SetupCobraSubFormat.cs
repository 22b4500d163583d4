/*
 * Keeps LATENCY and RESOLUTION values for a unit in one table and copies them between the live
 * connection and a saved SQLite file. Initialize and Attach add rows through a REPLACE statement
 * that leaves out RID. Load clears the table and re-adds every row read from the file, and Save
 * recreates the same schema in the file and copies each row out through DBCobraSubFormatEnt. The
 * getters read the first row found, while the setters write every row and raise that row's send
 * flag in each unit's database. CloneSetup and HasSameUnitGlobalData compare these values with
 * another unit's copy of the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    // Cobra Sub Format Data Table
    public class DBCobraSubFormat : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
    {
        /// <summary>
        /// RID is an INTEGER PRIMARY KEY, so SQLite fills it in whenever an insert leaves it out.
        /// </summary>
        private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY,[LATENCY] INTEGER,[RESOLUTION] INTEGER";
        /// <summary>
        /// RID is not listed, so each execution gets a new RID and REPLACE has no key to collide
        /// on; every call adds a row instead of overwriting an existing one.
        /// </summary>
        private const string sInsertRecordFormat = "REPLACE INTO {0} (LATENCY, RESOLUTION) VALUES({1}, {2})";
        private static List<DataParamType> m_lstEditParam;

        #region Costructor
        public DBCobraSubFormat(DbConnection cnn, string sTableName, UnitIDType nUnitID)
        : base(cnn, sTableName, nUnitID)
        {
            CreateTable(sCreateTableFormat);
        }
        static DBCobraSubFormat()
        {
            // Built once per type; GetEditParams hands this same list instance to every caller.
            m_lstEditParam = new List<DataParamType>();
			m_lstEditParam.Add(new DataParamType("LATENCY", false, TypeCode.Byte));
			m_lstEditParam.Add(new DataParamType("RESOLUTION", false, TypeCode.Byte));
        }
        #endregion

        #region IRequireInitialize member

        public void Initialize()
        {
            DbCommand dbExec = Connection.CreateCommand();
            // Seeds one row with both values at 0; a second call adds a second row, because the
            // insert template never supplies RID.
            dbExec.CommandText = String.Format(sInsertRecordFormat, TableName, 0, 0);
            dbExec.ExecuteNonQuery();
        }

        #endregion

        public override void Attach(object obj)
        {
            // Objects of any other type are ignored without error.
            DBCobraSubFormatEnt data = obj as DBCobraSubFormatEnt;
            if (data != null)
            {
                DbCommand dbExec = Connection.CreateCommand();
                dbExec.CommandText = String.Format(sInsertRecordFormat, TableName, data.LATENCY, data.RESOLUTION);
                dbExec.ExecuteNonQuery();
            }
        }

        #region IRequireFileIO member

        #region Load
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // The table is cleared before the file's rows are added, so afterwards it holds only
            // what the file had.
            Delete(); 

            DbCommand dbExec = Connection.CreateCommand();
            DataRow[] drFileData = DBHelper.GetAllValues(Select(cmdFile), this.TableName);
            DBCobraSubFormatEnt ent;
            foreach (DataRow dr in drFileData)
            {
                // Each row passes through the entity, so its values are narrowed to bytes before
                // they are written back.
                ent = new DBCobraSubFormatEnt(UnitID, dr, nFileVersion);
                dbExec.CommandText = String.Format(sInsertRecordFormat, TableName, ent.LATENCY, ent.RESOLUTION);
                dbExec.ExecuteNonQuery();
            }
        }

        #endregion

        #region Save
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // The file table gets the same column definition as the live table.
            string sCreateTable = String.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat);
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            // Rows are read for this unit's ID; if the table comes back null, the file keeps only
            // the empty CREATE TABLE.
            DataTable dt = GetAllValues(UnitID);
            DBCobraSubFormatEnt ent;
            if (dt != null)
            {
                DataRow dr;
                foreach (object a in dt.Rows)
                {
                    dr = a as DataRow;
                    if (dr != null)
                    {
                        // Converting through the entity narrows each value to a byte; for example,
                        // 300 is stored as 44 under the default unchecked cast.
                        ent = new DBCobraSubFormatEnt(UnitID, dr, nFileVersion);
                        cmdFile.CommandText = String.Format(sInsertRecordFormat, TableName,
                            ent.LATENCY, ent.RESOLUTION);
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion

        #endregion
        #region Parameter Accessors

        /// <summary>
        /// The dictionary key names the column to read, and no condition is passed. The loop
        /// returns on the first row, so when there are several rows only the first is seen; with no
        /// table or no rows the result is 0.
        /// </summary>
        private int GetCobraValue(string sParamName)
        {
            Dictionary<string, object> value = new Dictionary<string, object>();

            value[sParamName] = 0;

            DataTable dt = this.GetSelectedValues(value, null);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    return Convert.ToInt32(dr[sParamName]);
                }
            }

            return 0;
        }
        private void SetCobraValue(string sParamName, int nParam)
        {
            // A null condition returns the RIDs of every row, so every row receives the new value.
            int[] anRID = GetInt32Value("RID", null);
            foreach (int nRID in anRID)
            {
                this.SetInt32Value(sParamName, nParam, nRID);

                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {
                    // Every unit's database is flagged for this table and RID, not only this
                    // unit's database.
                    DataStatic.GetDB(nUnitID).SetSendFlag(TableName, nRID);
                }
            }

        }

        public int GetCobraLatency()
        {
            return GetCobraValue("LATENCY");
        }
        public void SetCobraLatency(int nParam)
        {
            SetCobraValue("LATENCY", nParam);
        }
        public int GetCobraResolution()
        {
            return GetCobraValue("RESOLUTION");
        }
        public void SetCobraResolution(int nParam)
        {
            SetCobraValue("RESOLUTION", nParam);
        }
        #endregion

        /// <summary>
        /// クローン機の値をセットアップします
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            Dictionary<string, long> dicRef = new Dictionary<string, long>();
            Dictionary<string, long> dicMine = new Dictionary<string, long>();

            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);

            // Both sides are read with no condition, as maps from column name to long.
            dicRef = dbRef.GetData(null);
            dicMine = this.GetData(null);

            // 送信対象であるパラメータ
            Dictionary<string, object> dicNeedSend = new Dictionary<string, object>();

            // Only keys present on both sides are compared, and a key found only in the reference
            // is skipped. For example, reference LATENCY 3, RESOLUTION 1 against own LATENCY 2,
            // RESOLUTION 1 gives a send set holding only LATENCY 3.
            foreach (KeyValuePair<string, long> kv in dicRef)
            {
                bool fMine = false;

                fMine = dicMine.ContainsKey(kv.Key);

                if (fMine)
                {
                    if (fMine && dicMine[kv.Key] != dicRef[kv.Key])
                    {
                        dicNeedSend[kv.Key] = dicRef[kv.Key];
                    }
                }
            }

            // Only the differing values are passed to SetData; when nothing differs, an empty map
            // is still passed.
            this.SetData(dicNeedSend, null);
        }

        /// <summary>
        /// 指定されたUNIT機と自機にて、共通のグローバルパラメータに同じデータがあるか調べます
        /// </summary>
        /// <param name="nRefUnitID">比較対象Unit機</param>
        /// <returns>同じ時はtrue、違うときはfalse</returns>
        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            Dictionary<string, long> dicRef = new Dictionary<string, long>();
            Dictionary<string, long> dicMine = new Dictionary<string, long>();

            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);

            dicRef = dbRef.GetData(null);
            dicMine = this.GetData(null);

            // Returns false at the first shared key whose values differ. Keys missing on this side
            // are ignored, so an empty reference map gives true.
            foreach (KeyValuePair<string, long> kv in dicRef)
            {
                bool fMine = false;

                fMine = dicMine.ContainsKey(kv.Key);

                if (fMine)
                {
                    if (fMine && dicMine[kv.Key] != dicRef[kv.Key])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override List<DataParamType> GetEditParams()
        {
            // The shared static list is returned, so any change a caller makes is seen by all
            // instances.
            return DBCobraSubFormat.m_lstEditParam;
        }

        public override Type GetDataType()
        {
            return typeof(DBCobraSubFormatEnt);
        }

        /// <summary>
        /// 各データベースがもつ、共通の項目の一覧を列举します
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration() // DBCobraSubFormat
        {
            // Only the two value columns are listed; RID is not.
            yield return "LATENCY";
            yield return "RESOLUTION";
        }
	}
    /// <summary>
    /// Holds one row as three bytes, used both for file conversion and for the binary stream
    /// format.
    /// </summary>
    internal class DBCobraSubFormatEnt : DBEntity
    {
        public byte UNITID;
        public byte LATENCY;
        public byte RESOLUTION;

        #region Constructor
        public DBCobraSubFormatEnt() { }
        public DBCobraSubFormatEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                Load(nUnitID, dtRow, nFileVersion);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        private void Load(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            // Each value goes through Int64 and then an unchecked byte cast, which keeps only the
            // low eight bits.
            UNITID = (byte)Convert.ToInt64(nUnitID);
            LATENCY = (byte)Convert.ToInt64(dtRow["LATENCY"]);
            RESOLUTION = (byte)Convert.ToInt64(dtRow["RESOLUTION"]);
        }

        #endregion

        /// <summary>
        /// Reads three bytes in the order UNITID, LATENCY, RESOLUTION, which must match Write.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader reader = new BinaryReader(ms);
            UNITID = reader.ReadByte();
            LATENCY = reader.ReadByte();
            RESOLUTION = reader.ReadByte();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // The unit byte read from the stream is replaced with the destination unit, so
            // imported data belongs to that unit.
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);
            // Writes exactly three bytes, in the same order that Read expects.
            writer.Write(UNITID);
            writer.Write(LATENCY);
            writer.Write(RESOLUTION);
        }
    }
}
