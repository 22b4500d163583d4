/*
 * Keeps a row holding a user-level on/off value and the passcode bytes, one byte per column, and
 * exposes them through IsUserLevelOn and PasscodeData. Reads use the first row of the table, while
 * writes update every row and set the send flag on each. Initialize leaves exactly one row, and
 * Attach and a file Load add rows to it. Load and Save copy the rows to and from a file database
 * with REPLACE statements, and the unit-global methods compare or copy the table against the same
 * table of another unit. DBPasscodeEnt carries a row as a binary record for stream I/O.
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
    /// パスコードテーブル: ユーザーレベル有効フラグとパスコード(M_PASSCODESIZE バイト)の1行。
    /// </summary>
    public class DBPasscode : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
    {
        /// <summary>
        /// Index 0 is USERLEVEL and indexes 1 to 16 are PASSCODE1 to PASSCODE16; the passcode
        /// accessors rely on this offset of one.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {
            "USERLEVEL",
            "PASSCODE1", "PASSCODE2", "PASSCODE3", "PASSCODE4", "PASSCODE5", "PASSCODE6", "PASSCODE7", "PASSCODE8",
            "PASSCODE9", "PASSCODE10", "PASSCODE11", "PASSCODE12", "PASSCODE13", "PASSCODE14", "PASSCODE15", "PASSCODE16",
        };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        private static List<DataParamType> m_lstEditParam;

        static DBPasscode()
        {
            m_lstEditParam = new List<DataParamType>();
            // RID leads the edit parameters, followed by all seventeen columns as single bytes.
            m_lstEditParam.Add(new DataParamType("RID", true, TypeCode.Byte));
            foreach (string sColumn in aryCreateTableFormat)
            {
                m_lstEditParam.Add(new DataParamType(sColumn, false, TypeCode.Byte));
            }
        }

        public DBPasscode(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.UnitID = nUnitID;
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        private void InsertRecord(byte[] aryValues)
        {
            // aryValues must hold one byte per column in column order; slot 0 of aryArgs holds the
            // table name.
            object[] aryArgs = new object[aryCreateTableFormat.Length + 1];
            aryArgs[0] = TableName;
            for (int i = 0; i < aryCreateTableFormat.Length; i++)
            {
                aryArgs[1 + i] = aryValues[i];
            }
            DbCommand cmd = Connection.CreateCommand();
            cmd.CommandText = string.Format(sInsertRecordFormat, aryArgs);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// ユーザーレベル無効、パスコード全0の1行を作る。
        /// </summary>
        public void Initialize()
        {
            Delete();
            // An all-zero array gives user level off and an all-zero passcode.
            InsertRecord(new byte[aryCreateTableFormat.Length]);
        }

        public override void Attach(object obj)
        {
            DBPasscodeEnt ent = obj as DBPasscodeEnt;
            if (ent != null)
            {
                byte[] aryValues = new byte[aryCreateTableFormat.Length];
                aryValues[0] = ent.USERLEVEL;
                // Copies M_PASSCODESIZE bytes after USERLEVEL. This fits only while M_PASSCODESIZE
                // is at most the sixteen passcode columns, and the entity's UNITID is not stored.
                Array.Copy(ent.PASSCODE, 0, aryValues, 1, DataConst.M_PASSCODESIZE);
                // Inserts a new row without clearing first, so existing rows stay.
                InsertRecord(aryValues);
            }
        }

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // The table is cleared first; each file row is then written with REPLACE.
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
            return typeof(DBPasscodeEnt);
        }

        /// <summary>
        /// ユニット共通データ: 1行をそのまま参照ユニットに合わせる。
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            // Looks up the table with the same name in the reference unit's store.
            CloneSetup(DataStatic.GetDB(nRefUnitID).GetDBTable(TableName), null);
        }

        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            return HasSameUnitGlobalData(DataStatic.GetDB(nRefUnitID).GetDBTable(TableName), null);
        }

        public override IEnumerable<string> CommonParamEnumeration()
        {
            // Every column counts as unit-common data, including the passcode bytes.
            return aryCreateTableFormat;
        }

        private DataRow GetRecord()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (string sColumn in aryCreateTableFormat)
            {
                dicParam[sColumn] = 0;
            }
            // With no where clause, the first row of the table is used; an empty table gives null.
            DataTable dt = GetSelectedValues(dicParam, null);
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        private void SetRecord(Dictionary<string, object> dicParam)
        {
            // An empty where dictionary matches every row, so each row is updated and flagged for
            // sending; on an empty table nothing happens.
            foreach (int nRID in GetInt32Value("RID", new Dictionary<string, object>()))
            {
                SetInt32Values(dicParam, nRID);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, nRID);
            }
        }

        public bool IsUserLevelOn
        {
            get
            {
                DataRow dr = GetRecord();
                // A missing row reads as off, and any nonzero value reads as on.
                return dr != null && Convert.ToInt32(dr["USERLEVEL"]) != 0;
            }
            set
            {
                Dictionary<string, object> dicParam = new Dictionary<string, object>();
                dicParam["USERLEVEL"] = value ? 1 : 0;
                SetRecord(dicParam);
            }
        }

        public byte[] PasscodeData
        {
            get
            {
                // Always returns M_PASSCODESIZE bytes; with no row they are all zero.
                byte[] aryData = new byte[DataConst.M_PASSCODESIZE];
                DataRow dr = GetRecord();
                if (dr != null)
                {
                    for (int i = 0; i < DataConst.M_PASSCODESIZE; i++)
                    {
                        aryData[i] = Convert.ToByte(dr[aryCreateTableFormat[1 + i]]);
                    }
                }
                return aryData;
            }
            set
            {
                Dictionary<string, object> dicParam = new Dictionary<string, object>();
                for (int i = 0; i < DataConst.M_PASSCODESIZE; i++)
                {
                    // Shorter input is padded with zeros and longer input is cut off, so a 4-byte
                    // value sets PASSCODE1 to PASSCODE4 and clears the rest.
                    dicParam[aryCreateTableFormat[1 + i]] = (i < value.Length) ? value[i] : (byte)0;
                }
                SetRecord(dicParam);
            }
        }
    }

    /// <summary>
    /// パスコードテーブル1行: UNITID, USERLEVEL, パスコード16バイト。
    /// </summary>
    internal class DBPasscodeEnt : DBEntity
    {
        public byte UNITID;
        public byte USERLEVEL;
        public byte[] PASSCODE = new byte[DataConst.M_PASSCODESIZE];

        public DBPasscodeEnt() { }

        public DBPasscodeEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                UNITID = (byte)Convert.ToInt64(nUnitID);
                USERLEVEL = (byte)Convert.ToInt64(dtRow["USERLEVEL"]);
                for (int i = 0; i < PASSCODE.Length; i++)
                {
                    // Column names are built as PASSCODE1 onward from the array index plus one.
                    PASSCODE[i] = (byte)Convert.ToInt64(dtRow["PASSCODE" + (i + 1)]);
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
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            USERLEVEL = br.ReadByte();
            // Replaces the PASSCODE array with the bytes read.
            PASSCODE = br.ReadBytes(DataConst.M_PASSCODESIZE);
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // The stored unit ID is replaced with the destination unit.
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(USERLEVEL);
            // Layout is UNITID, USERLEVEL, then the passcode bytes, the same order Read uses.
            bw.Write(PASSCODE);
        }
    }
}
