/*
 * Keeps a 64-bit timestamp for each unit as eight single-byte columns, TS_O1 to TS_O8, in a
 * working SQLite table, and copies those rows to and from a file table. SetTimeStamp splits a
 * value into bytes with BitConverter and writes byte i to TS_O(i+1). GetTimeStamp reads the bytes
 * back in the same GetTSOrder sequence and rebuilds the value, so the two agree on one machine.
 * Initialize(DateTime) uses a failed SetTimeStamp to decide that a zeroed row must be inserted
 * first. Load replaces the working rows from a file, and Save writes them out in a layout without
 * UNITID.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// システムタイムスタンプ テーブル
    /// </summary>
    public class DBGlobalTimeStamp : DBTableBase, IRequireInitialize, IRequireInitialize2,
        IRequireFileIO
    {

        /// <summary>
        /// Working-table layout, which stores the unit in each row. The file layout below drops
        /// UNITID.
        /// </summary>
        private const string sCreateTableFormat =
            "[RID] INTEGER PRIMARY KEY," +
            "[UNITID] INTEGER," +
            "[TS_O8] INTEGER," +
            "[TS_O7] INTEGER," +
            "[TS_O6] INTEGER," +
            "[TS_O5] INTEGER," +
            "[TS_O4] INTEGER," +
            "[TS_O3] INTEGER," +
            "[TS_O2] INTEGER," +
            "[TS_O1] INTEGER";

        /// <summary>
        /// Columns run from TS_O8 down to TS_O1, so callers pass byte index 7 first and index 0
        /// last. Placeholder {1} is the unit id.
        /// </summary>
        private const string sInsertRecordFormat = "INSERT INTO {0} (UNITID, TS_O8, TS_O7, TS_O6, TS_O5, TS_O4, TS_O3, TS_O2, TS_O1) " +
                                          "VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9})";

        /// <summary>
        /// File-side layout written by Save. It has no UNITID column, so Load takes the unit from
        /// this instance.
        /// </summary>
        private const string sCreateTableFormat2 =
            "[RID] INTEGER PRIMARY KEY," +
            "[TS_O8] INTEGER," +
            "[TS_O7] INTEGER," +
            "[TS_O6] INTEGER," +
            "[TS_O5] INTEGER," +
            "[TS_O4] INTEGER," +
            "[TS_O3] INTEGER," +
            "[TS_O2] INTEGER," +
            "[TS_O1] INTEGER";

        /// <summary>
        /// REPLACE form of the insert for the file table, again with byte 7 first.
        /// </summary>
        private const string sReplaceRecordFormat = "REPLACE INTO {0} (TS_O8, TS_O7, TS_O6, TS_O5, TS_O4, TS_O3, TS_O2, TS_O1) " +
                                        "VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})";

        public DBGlobalTimeStamp(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(sCreateTableFormat);
        }

        /// <summary>
        /// ToFileTime gives the count of 100-nanosecond intervals since 1601 UTC. If the first
        /// write reports failure, a row of zeros is inserted and the write is made once more.
        /// </summary>
        public void Initialize(DateTime dtUpdate)
        {
            if (SetTimeStamp(dtUpdate.ToFileTime()) == false)
            {
                Initialize();
                SetTimeStamp(dtUpdate.ToFileTime());
            }
        }

        /// <summary>
        /// Inserts one row holding this unit and all eight bytes set to 0, which GetTimeStamp reads
        /// back as 0.
        /// </summary>
        public void Initialize()
        {

            var cmd = Connection.CreateCommand();
            cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(UnitID), 0, 0, 0, 0, 0, 0, 0, 0);
            cmd.ExecuteNonQuery();
        }
        public override void Attach(object obj)
        {
            // Objects of any other type are ignored without error.
            DBTimeStampEnt entity = obj as DBTimeStampEnt;
            if (entity != null)
            {
                var cmd = Connection.CreateCommand();
                // aryTS[7] lands in TS_O8 and aryTS[0] in TS_O1, the same order SetTimeStamp uses.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName
                    , entity.UNITID, entity.aryTS[7], entity.aryTS[6], entity.aryTS[5], entity.aryTS[4]
                    , entity.aryTS[3], entity.aryTS[2], entity.aryTS[1], entity.aryTS[0]);
                cmd.ExecuteNonQuery();

            }
        }
        /// <summary>
        /// This sequence fixes which column holds which byte: position i of a byte array maps to
        /// TS_O(i+1). GetBytes and SetTimeStamp both walk it, so changing the order changes every
        /// stored value.
        /// </summary>
        public static IEnumerable<string> GetTSOrder()
        {
            yield return "TS_O1";
            yield return "TS_O2";
            yield return "TS_O3";
            yield return "TS_O4";
            yield return "TS_O5";
            yield return "TS_O6";
            yield return "TS_O7";
            yield return "TS_O8";
        }
        public static byte[] GetBytes(DataRow drRow)
        {
            List<byte> aryByte = new List<byte>();
            foreach (string sKey in GetTSOrder())
            {
                // Convert.ToByte throws OverflowException if a stored value lies outside 0 to 255.
                aryByte.Add(Convert.ToByte(drRow[sKey]));

            }
            return aryByte.ToArray();
        }
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Existing working rows are removed first, so the file contents replace them instead
            // of adding to them.
            Delete();
            var cmd = Connection.CreateCommand();
            var drs = DBHelper.GetAllValues(this.Select(cmdFile), TableName);
            foreach (var drRow in drs)
            {
                byte[] aryByte = GetBytes(drRow);
                // Each loaded row is tagged with this instance's unit id, because the file table
                // carries none.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName
                   , Convert.ToInt32(UnitID), aryByte[7], aryByte[6], aryByte[5], aryByte[4],
                   aryByte[3], aryByte[2], aryByte[1], aryByte[0]);
                cmd.ExecuteNonQuery();
            }
        }

        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // A plain CREATE TABLE fails in SQLite if the table already exists in the target file.
            string sQuery = string.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat2);
            cmdFile.CommandText = sQuery;
            cmdFile.ExecuteNonQuery();

            // Only rows for this unit are written out.
            var dtRows = GetAllValues(UnitID);
            if (dtRows != null)
            {
                foreach (var drRow in dtRows.Rows)
                {
                    DataRow dr = drRow as DataRow;
                    if (dr != null)
                    {
                        byte[] aryByte = GetBytes(dr);
                        cmdFile.CommandText = string.Format(sReplaceRecordFormat, TableName
                            , aryByte[7], aryByte[6], aryByte[5], aryByte[4],
                            aryByte[3], aryByte[2], aryByte[1], aryByte[0]);
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// 機器情報から、タイムスタンプを取得
        /// </summary>
        /// <returns></returns>
        public Int64 GetTimeStamp()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (string sKey in GetTSOrder())
            {
                dicParam[sKey] = 0;
            }

            // The eight column names are passed, each mapped to 0.
            DataTable dt = GetSelectedValues(TableName, dicParam, null);
            if (dt != null)
            {
                foreach (var drRow in dt.Rows)
                {
                    DataRow dr = drRow as DataRow;
                    if (dr != null)
                    {
                        byte[] aryByte = GetBytes(dr);

                        // BitConverter uses the machine's byte order. On a little-endian machine
                        // TS_O1 is the least significant byte, so bytes 08,07,06,05,04,03,02,01 in
                        // TS_O1..TS_O8 order give 0x0102030405060708.
                        Int64 nTimestamp = BitConverter.ToInt64(aryByte, 0);
                        return nTimestamp;
                    }

                }
            }
            // -2 is returned when no row comes back.
            return -2;
        }
        /// <summary>
        /// 機器設定にタイムスタンプを設定する
        /// </summary>
        /// <param name="nLastUpdate"></param>
        /// <returns></returns>
        public bool SetTimeStamp(Int64 nLastUpdate)
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            // For example, on a little-endian machine 0x0102030405060708 yields TS_O1=0x08 up to
            // TS_O8=0x01.
            byte[] ary = BitConverter.GetBytes(nLastUpdate);
            int n = 0;
            foreach (var sKey in GetTSOrder())
            {
                dicParam[sKey] = ary[n];
                n++;
            }

            int[] aryTimestampLength = SetInt32Values(dicParam, null);
            // A null or empty result from SetInt32Values counts as failure. Initialize(DateTime)
            // relies on this to insert a missing row.
            if (aryTimestampLength == null || aryTimestampLength.Length <= 0) { return false; }

            return true;
        }

        /// <summary>
        /// データ型
        /// </summary>
        /// <returns></returns>
        public override Type GetDataType()
        {
            return typeof(DBTimeStampEnt);
        }


    }

}
