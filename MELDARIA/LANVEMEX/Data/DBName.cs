/*
 * Stores the unit name and one name per channel in a table keyed by channel area and channel, with
 * each name spread over twenty word columns. GetNameArray and GetNameString convert between a
 * string and those twenty words. The get, set, insert and attach paths all go through them, so
 * names there are limited to twenty UTF-16 code units and end at the first zero word. Initialize
 * creates the empty rows; SetName only updates rows that already exist and flags each one for
 * sending. Load and Save copy the table to and from a file database with REPLACE statements, and
 * DBNameEnt carries one row as a fixed-size binary record for stream I/O.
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
    /// <summary>
    /// 名前テーブル: ユニット名(CHAREA None, CH 0)と各チャンネルの名前。
    /// 名前は1文字1ワードで NAME1..NAME20 に格納する。
    /// </summary>
    public class DBName : DBStaticBase, IRequireInitialize, IRequireFileIO
    {
        /// <summary>
        /// Public so DBNameEnt can size its NAME array and read the same column names; index i here
        /// is word i of the name.
        /// </summary>
        public static readonly string[] aryNameTag =
        {
            "NAME1", "NAME2", "NAME3", "NAME4", "NAME5", "NAME6", "NAME7", "NAME8", "NAME9", "NAME10",
            "NAME11", "NAME12", "NAME13", "NAME14", "NAME15", "NAME16", "NAME17", "NAME18", "NAME19", "NAME20",
        };

        /// <summary>
        /// Column order sets InsertName's argument layout: the table name, then CHAREA, CH and the
        /// twenty name words.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {
            "CHAREA", "CH",
            "NAME1", "NAME2", "NAME3", "NAME4", "NAME5", "NAME6", "NAME7", "NAME8", "NAME9", "NAME10",
            "NAME11", "NAME12", "NAME13", "NAME14", "NAME15", "NAME16", "NAME17", "NAME18", "NAME19", "NAME20",
        };
        private static readonly string sReplaceRecordFormat = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        private static List<DataParamType> m_lstEditParam;

        static DBName()
        {
            m_lstEditParam = new List<DataParamType>();
            // CHAREA and CH are flagged true and each name word false, typed UInt16 to hold one
            // UTF-16 code unit.
            m_lstEditParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            foreach (string sTag in aryNameTag)
            {
                m_lstEditParam.Add(new DataParamType(sTag, false, TypeCode.UInt16));
            }
        }

        public DBName(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.UnitID = nUnitID;
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// 名前文字列を名前ワード列(20ワード、余りは0)にする。21文字目以降は切り捨てる。
        /// </summary>
        public static ushort[] GetNameArray(string sName)
        {
            // The result is always twenty words, so callers can index every name column; a null
            // name gives all zeros.
            ushort[] aryData = new ushort[aryNameTag.Length];
            if (sName != null)
            {
                for (int i = 0; i < aryData.Length && i < sName.Length; i++)
                {
                    // Each char is stored as its UTF-16 code unit, so "Mic" becomes 77, 105, 99
                    // followed by seventeen zeros.
                    aryData[i] = sName[i];
                }
            }
            return aryData;
        }

        /// <summary>
        /// 名前ワード列を文字列にする。最初の0で終わる。
        /// </summary>
        public static string GetNameString(ushort[] aryData)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(aryData.Length);
            foreach (ushort w in aryData)
            {
                // Words after the first zero are ignored, so [65, 0, 66] reads back as "A".
                if (w == 0)
                {
                    break;
                }
                sb.Append((char)w);
            }
            return sb.ToString();
        }

        private void InsertName(DbCommand cmd, CHAREA nChArea, int nChannel, string sName)
        {
            ushort[] aryData = GetNameArray(sName);
            // Slot 0 holds the table name, slots 1 and 2 the row key, and slots 3 to 22 the name
            // words, matching the format built from aryCreateTableFormat.
            object[] aryArgs = new object[aryCreateTableFormat.Length + 1];
            aryArgs[0] = TableName;
            aryArgs[1] = Convert.ToInt32(nChArea);
            aryArgs[2] = nChannel;
            for (int i = 0; i < aryData.Length; i++)
            {
                aryArgs[3 + i] = aryData[i];
            }
            cmd.CommandText = string.Format(DBTableBase.GetInsertTable(aryCreateTableFormat), aryArgs);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// ユニット名の行と、全チャンネルエリアのチャンネルごとの行を空の名前で作る。
        /// </summary>
        public void Initialize()
        {
            // The table is cleared first, so the rows below are the only ones.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            // The unit name has its own row under CHAREA.None and channel 0.
            InsertName(cmd, CHAREA.None, 0, string.Empty);
            foreach (ChannelAreaInfo cai in ChannelAreaInfo.ChannelAreaInfoEnumeration())
            {
                // One empty-name row per channel area entry, all written through the same command.
                InsertName(cmd, cai.ChArea, cai.Channel, string.Empty);
            }
        }

        public override void Attach(object obj)
        {
            DBNameEnt ent = obj as DBNameEnt;
            if (ent != null)
            {
                // The entity's words pass through GetNameString and back, so anything after the
                // first zero word is stored as zero. The entity's UNITID is not used.
                InsertName(Connection.CreateCommand(), (CHAREA)ent.CHAREA, ent.CH, GetNameString(ent.NAME));
            }
        }

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            // Existing rows are cleared first; each file row is then written with REPLACE, copying
            // its column values as read.
            DataRow[] rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow row in rows)
            {
                cmd.CommandText = String.Format(sReplaceRecordFormat, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                cmd.ExecuteNonQuery();
            }
        }

        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            cmdFile.CommandText = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            // If no rows come back, the file gets only the empty table.
            DataTable dt = GetAllValues(UnitID, TableName);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    cmdFile.CommandText = String.Format(sReplaceRecordFormat, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                    cmdFile.ExecuteNonQuery();
                }
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override Type GetDataType()
        {
            return typeof(DBNameEnt);
        }

        private string GetName(CHAREA nChArea, int nChannel)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] = Convert.ToInt32(nChArea);
            dicWhere["CH"] = nChannel;
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            // dicParam lists the twenty name columns for the query.
            foreach (string sTag in aryNameTag)
            {
                dicParam[sTag] = 0;
            }
            DataTable dt = GetSelectedValues(dicParam, dicWhere);
            // Only the first matching row is read; no match gives an empty string.
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                ushort[] aryData = new ushort[aryNameTag.Length];
                for (int i = 0; i < aryNameTag.Length; i++)
                {
                    aryData[i] = Convert.ToUInt16(dr[aryNameTag[i]]);
                }
                return GetNameString(aryData);
            }
            return string.Empty;
        }

        /// <summary>
        /// 一致する全行を書き換え、送信フラグを立てる。行が無ければ何もしない。
        /// </summary>
        private void SetName(CHAREA nChArea, int nChannel, string sName)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] = Convert.ToInt32(nChArea);
            dicWhere["CH"] = nChannel;
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            ushort[] aryData = GetNameArray(sName);
            // All twenty words are written, so a shorter name clears the tail left by a longer
            // earlier one.
            for (int i = 0; i < aryNameTag.Length; i++)
            {
                dicParam[aryNameTag[i]] = aryData[i];
            }
            // Every row matching the area and channel is updated and flagged for sending; with no
            // match nothing changes.
            foreach (int nRID in GetInt32Value("RID", dicWhere))
            {
                SetInt32Values(dicParam, nRID);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, nRID);
            }
        }

        public string GetUnitName()
        {
            return GetName(CHAREA.None, 0);
        }

        public void SetUnitName(string sName)
        {
            SetName(CHAREA.None, 0, sName);
        }

        public string GetName(ChannelAreaInfo cai)
        {
            return GetName(cai.ChArea, cai.Channel);
        }

        public void SetName(ChannelAreaInfo cai, string sName)
        {
            SetName(cai.ChArea, cai.Channel, sName);
        }

        public Dictionary<ChannelAreaInfo, string> GetNames(IEnumerable<ChannelAreaInfo> enumChannelAreaInfos)
        {
            // Each entry is a separate table lookup; repeated inputs end up as one key.
            Dictionary<ChannelAreaInfo, string> dicNames = new Dictionary<ChannelAreaInfo, string>();
            foreach (ChannelAreaInfo cai in enumChannelAreaInfos)
            {
                dicNames[cai] = GetName(cai);
            }
            return dicNames;
        }

        public void SetNames(Dictionary<ChannelAreaInfo, string> dicNames)
        {
            // Names are written one at a time in the dictionary's enumeration order, each with its
            // own send flag.
            foreach (KeyValuePair<ChannelAreaInfo, string> pair in dicNames)
            {
                SetName(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>
    /// 名前テーブル1行: UNITID, CHAREA, CH の各1バイトと20ワードの名前。
    /// </summary>
    internal class DBNameEnt : DBEntity
    {
        public byte UNITID;
        public byte CHAREA;
        public byte CH;
        public ushort[] NAME = new ushort[DBName.aryNameTag.Length];

        public DBNameEnt() { }

        public DBNameEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // Each value goes through Convert.ToInt64 before being narrowed to byte or ushort.
                UNITID = (byte)Convert.ToInt64(nUnitID);
                CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
                CH = (byte)Convert.ToInt64(dtRow["CH"]);
                for (int i = 0; i < NAME.Length; i++)
                {
                    NAME[i] = (ushort)Convert.ToInt64(dtRow[DBName.aryNameTag[i]]);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then thrown again to the caller.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public override void Read(Stream ms, uint nFileVersion)
        {
            // The reader is not disposed, so ms stays open for the next record.
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            CHAREA = br.ReadByte();
            CH = br.ReadByte();
            for (int i = 0; i < NAME.Length; i++)
            {
                // Record layout is UNITID, CHAREA and CH as one byte each, then twenty
                // little-endian UInt16 values, 43 bytes in all.
                NAME[i] = br.ReadUInt16();
            }
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // The stored unit ID is replaced with the destination unit, so a record read from one
            // unit can be attached to another.
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            // Writes the same 43-byte layout that Read expects; the writer is left undisposed so
            // the stream stays open.
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(CHAREA);
            bw.Write(CH);
            foreach (ushort w in NAME)
            {
                bw.Write(w);
            }
        }
    }
}
