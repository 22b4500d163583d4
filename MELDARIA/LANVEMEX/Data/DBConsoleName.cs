/*
 * Keeps one name row per console (SWNO 0) and one row per function switch for the current unit,
 * each name stored as one UInt16 word per NAME column. Initialize fills blank rows, Attach inserts
 * a row from a DBConsoleNameEnt, and Load/Save copy every row between a project file and the
 * working table with replace statements. GetName and SetName convert between strings and word
 * arrays through DBName and find a row by CONSOLEUNITID and SWNO; SetName also flags each changed
 * row for sending. CloneSetup and HasSameUnitGlobalData copy or compare the name columns against
 * the same table of another unit, row by row. DBConsoleNameEnt carries one row and reads or writes
 * it as a fixed binary record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソール名テーブル: コンソールごとにコンソール名(SWNO 0)とファンクションスイッチ名(SWNO 1..)。
    /// 名前の格納は DBName と同じ(1文字1ワード、NAME1..NAME20)。
    /// </summary>
    public class DBConsoleName : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
    {
        /// <summary>
        /// Column list shared by table creation, insert and replace; the first two columns are the
        /// row key, and InsertName fills the format arguments in this order after the table name.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {
            "CONSOLEUNITID", "SWNO",
            "NAME1", "NAME2", "NAME3", "NAME4", "NAME5", "NAME6", "NAME7", "NAME8", "NAME9", "NAME10",
            "NAME11", "NAME12", "NAME13", "NAME14", "NAME15", "NAME16", "NAME17", "NAME18", "NAME19", "NAME20",
        };
        /// <summary>
        /// Format strings are built once from the column list; callers pass the table name as
        /// argument 0 and the column values after it.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        /// <summary>
        /// Shared by all instances: the two key columns as bytes, flagged true, and each name tag
        /// as a UInt16, flagged false.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;

        static DBConsoleName()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CONSOLEUNITID", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("SWNO", true, TypeCode.Byte));
            foreach (string sTag in DBName.aryNameTag)
            {
                m_lstEditParam.Add(new DataParamType(sTag, false, TypeCode.UInt16));
            }
        }

        public DBConsoleName(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.UnitID = nUnitID;
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// Inserts one row with the given key and name words. aryArgs has one slot per column plus
        /// one for the table name, so aryData can hold at most 20 words; a longer array throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void InsertName(DbCommand cmd, int nConsoleID, int nSwNo, ushort[] aryData)
        {
            object[] aryArgs = new object[aryCreateTableFormat.Length + 1];
            aryArgs[0] = TableName;
            aryArgs[1] = nConsoleID;
            aryArgs[2] = nSwNo;
            for (int i = 0; i < aryData.Length; i++)
            {
                aryArgs[3 + i] = aryData[i];
            }
            cmd.CommandText = string.Format(sInsertRecordFormat, aryArgs);
            cmd.ExecuteNonQuery();
        }

        public void Initialize()
        {
            // Rows are cleared first so running Initialize again does not add a second set; then
            // each console gets an SWNO 0 row plus one row per function switch number, all holding
            // the word array of an empty name.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                InsertName(cmd, Convert.ToInt32(nConsoleID), 0, DBName.GetNameArray(string.Empty));
                foreach (int nSwNo in DataConst.ConsoleFuncSwEnumeration())
                {
                    InsertName(cmd, Convert.ToInt32(nConsoleID), nSwNo, DBName.GetNameArray(string.Empty));
                }
            }
        }

        public override void Attach(object obj)
        {
            DBConsoleNameEnt ent = obj as DBConsoleNameEnt;
            if (ent != null)
            {
                // Objects of any other type are ignored; each call creates its own command.
                InsertName(Connection.CreateCommand(), ent.CONSOLEUNITID, ent.SWNO, ent.NAME);
            }
        }

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // After Delete, each row read through Select(cmdFile) is written with the replace
            // format, so the working table ends up holding exactly the file's rows.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            DataRow[] rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow row in rows)
            {
                cmd.CommandText = String.Format(sReplaceRecordFormat, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                cmd.ExecuteNonQuery();
            }
        }

        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // Creates the table in the file first, then writes one replace statement per row of
            // this unit; if GetAllValues returns null, the file gets only the empty table.
            cmdFile.CommandText = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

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
            return typeof(DBConsoleNameEnt);
        }

        /// <summary>
        /// ユニット共通データ: コンソール名(SWNO 0)とスイッチ名(SWNO 1..)を行ごとに参照ユニットに合わせる。
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            DBTableBase tbl = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            // For each console and SWNO 0 through M_CONSOLEFUNCSWNUM, the base CloneSetup copies
            // the columns named by CommonParamEnumeration from the matching row of the reference
            // unit's table of the same name.
            foreach (Dictionary<string, object> dicWhere in ConsoleSwitchKeyEnumeration(0))
            {
                CloneSetup(tbl, dicWhere);
            }
        }

        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            DBTableBase tbl = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            // All stops at the first key whose row differs, and gives true when there are no
            // consoles to check.
            return ConsoleSwitchKeyEnumeration(0).All(dicWhere => HasSameUnitGlobalData(tbl, dicWhere));
        }

        /// <summary>
        /// コンソール・スイッチごとの行の条件(CONSOLEUNITID, SWNO nFirstSwNo..)。
        /// </summary>
        internal static IEnumerable<Dictionary<string, object>> ConsoleSwitchKeyEnumeration(int nFirstSwNo)
        {
            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                // SWNO runs inclusively up to M_CONSOLEFUNCSWNUM, so with nFirstSwNo 0 each
                // console yields M_CONSOLEFUNCSWNUM + 1 keys, e.g. 9 for a limit of 8. Each key is
                // a new dictionary, so callers can keep it.
                for (int nSwNo = nFirstSwNo; nSwNo <= DataConst.M_CONSOLEFUNCSWNUM; nSwNo++)
                {
                    yield return new Dictionary<string, object> { { "CONSOLEUNITID", Convert.ToInt32(nConsoleID) }, { "SWNO", nSwNo } };
                }
            }
        }

        /// <summary>
        /// 名前のカラム。CONSOLEUNITID と SWNO は行を決めるので含めない。
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration()
        {
            return DBName.aryNameTag;
        }

        /// <summary>
        /// Reads the first row matching the console and switch, turns each name column into a word
        /// in tag order and decodes the words with DBName.GetNameString. An empty string comes back
        /// when the query returns null or no row matches.
        /// </summary>
        public string GetName(ConsoleIDType nConsoleID, int nSwNo)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = Convert.ToInt32(nConsoleID);
            dicWhere["SWNO"] = nSwNo;
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (string sTag in DBName.aryNameTag)
            {
                // The keys name the columns requested from GetSelectedValues.
                dicParam[sTag] = 0;
            }
            DataTable dt = GetSelectedValues(dicParam, dicWhere);
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                ushort[] aryData = new ushort[DBName.aryNameTag.Length];
                for (int i = 0; i < aryData.Length; i++)
                {
                    aryData[i] = Convert.ToUInt16(dr[DBName.aryNameTag[i]]);
                }
                return DBName.GetNameString(aryData);
            }
            return string.Empty;
        }

        /// <summary>
        /// Encodes sName with DBName.GetNameArray and writes the words to the NAME columns in tag
        /// order on every row matching the key. Each such row is flagged for sending in this unit's
        /// database; if no row matches, nothing changes.
        /// </summary>
        public void SetName(ConsoleIDType nConsoleID, int nSwNo, string sName)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = Convert.ToInt32(nConsoleID);
            dicWhere["SWNO"] = nSwNo;
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            ushort[] aryData = DBName.GetNameArray(sName);
            for (int i = 0; i < aryData.Length; i++)
            {
                dicParam[DBName.aryNameTag[i]] = aryData[i];
            }
            foreach (int nRID in GetInt32Value("RID", dicWhere))
            {
                SetInt32Values(dicParam, nRID);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, nRID);
            }
        }

        /// <summary>
        /// SWNO 0 is the console's own name row.
        /// </summary>
        public string GetConsoleName(ConsoleIDType nConsoleID)
        {
            return GetName(nConsoleID, 0);
        }

        public void SetConsoleName(ConsoleIDType nConsoleID, string sName)
        {
            SetName(nConsoleID, 0, sName);
        }
    }

    /// <summary>
    /// コンソール名テーブル1行: UNITID, CONSOLEUNITID, SWNO の各1バイトと20ワードの名前。
    /// </summary>
    internal class DBConsoleNameEnt : DBEntity
    {
        public byte UNITID;
        public byte CONSOLEUNITID;
        public byte SWNO;
        /// <summary>
        /// Sized from the name tags, so Read and Write move one UInt16 per tag.
        /// </summary>
        public ushort[] NAME = new ushort[DBName.aryNameTag.Length];

        public DBConsoleNameEnt() { }

        public DBConsoleNameEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // The (byte) casts are unchecked in the default context, so a value above 255
                // keeps only its low 8 bits, e.g. 300 becomes 44.
                UNITID = (byte)Convert.ToInt64(nUnitID);
                CONSOLEUNITID = (byte)Convert.ToInt64(dtRow["CONSOLEUNITID"]);
                SWNO = (byte)Convert.ToInt64(dtRow["SWNO"]);
                for (int i = 0; i < NAME.Length; i++)
                {
                    NAME[i] = (ushort)Convert.ToInt64(dtRow[DBName.aryNameTag[i]]);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged before they are rethrown to the caller.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reads three single bytes and then the name words as little-endian UInt16, in the same
        /// order Write uses, so a record takes 3 bytes plus 2 per name tag. The reader is not
        /// disposed, which leaves ms open.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            CONSOLEUNITID = br.ReadByte();
            SWNO = br.ReadByte();
            for (int i = 0; i < NAME.Length; i++)
            {
                NAME[i] = br.ReadUInt16();
            }
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // After reading, the stored unit id is replaced by the destination unit, so the
            // imported row belongs to nDstUnitID.
            UNITID = (byte)nDstUnitID;
        }

        /// <summary>
        /// Mirror of Read. The writer is not disposed, which leaves ms open.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(CONSOLEUNITID);
            bw.Write(SWNO);
            foreach (ushort w in NAME)
            {
                bw.Write(w);
            }
        }
    }
}
