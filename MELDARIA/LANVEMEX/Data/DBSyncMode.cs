/*
 * Manages a single-column table holding one synchronisation mode that applies to all channels,
 * together with its binary entity. Initialize seeds one row with mode 0 and Attach inserts a row
 * from an entity. Load and Save copy rows between the live table and an export file, and
 * GetSyncMode and SetSyncMode read and write the value. SetSyncMode also flags each row it writes
 * for sending, through the static data of the same unit. DBSyncModeEnt serialises a unit id and
 * the mode as two bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.Common;
using System.Data;
using System.Data.SQLite;
using System.Security.Cryptography;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 同期モードテーブル
    /// </summary>
    public class DBSyncMode : DBStaticBase, IRequireInitialize, IRequireFileIO
    {
        /// <summary>
        /// Column order fixes how the values in the insert and replace statements line up.
        /// </summary>
        static readonly string[] aryCreateTableFormat = 
		{   
            "SYNCMODE",                // 同期モード
		};

        static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        static List<DataParamType> m_lstEditParam = null;

        public DBSyncMode(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {
            this.CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        static DBSyncMode()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("SYNCMODE", false, TypeCode.Byte));
        }

        /// <summary>
        /// テーブルを初期化する
        /// </summary>
        public void Initialize()
        {
            var cmd = Connection.CreateCommand();
            // Seeds one row with mode 0, which GetSyncMode then reads until SetSyncMode changes
            // it.
            cmd.CommandText = string.Format(sInsertRecordFormat, TableName, 0);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// データをDB追加する
        /// </summary>
        public override void Attach(object obj)
        {
            var ent = obj as DBSyncModeEnt;
            if (ent != null)
            {
                var cmd = Connection.CreateCommand();
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName,
                    ent.SYNCMODE);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ファイルから復元(インポート)する
        /// </summary>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Existing rows are removed before the file's rows are written, so the table ends up
            // holding only the file's rows.
            Delete();

            var cmdDb = Connection.CreateCommand();
            var rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow row in rows)
            {
                // Each row is written with a replace statement built from its column values in
                // aryCreateTableFormat order.
                cmdDb.CommandText = string.Format(
                    sReplaceRecordFormat1, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                cmdDb.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ファイルへ保存(エクスポート)する
        /// </summary>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            var sCreateTable = string.Format(
                "CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            // Rows come from the live table for this unit; a null result leaves the export with an
            // empty table.
            var dtbl = GetAllValues(UnitID);
            if (dtbl != null)
            {
                foreach (var obj in dtbl.Rows)
                {
                    var dr = obj as DataRow;
                    if (dr == null) continue;

                    cmdFile.CommandText = string.Format(
                        sReplaceRecordFormat2, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, dr));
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
            return typeof(DBSyncModeEnt);
        }

        /// <summary>
        /// 全チャンネル共通の同期モードを取得
        /// </summary>
        public int GetSyncMode()
        {
            var dicColumnValue = new Dictionary<string, object>();
            dicColumnValue["SYNCMODE"] = 0;
            // No filter is passed, so the first row read decides the result; an empty table gives
            // 0.
            var dtbl = GetSelectedValues(dicColumnValue, null);
            if (dtbl != null && dtbl.Rows.Count > 0)
            {
                return Convert.ToInt32(dtbl.Rows[0]["SYNCMODE"]);
            }
            return 0;
        }

        /// <summary>
        /// 全チャンネル共通の同期モードを設定
        /// </summary>
        public void SetSyncMode(int nSyncMode)
        {
            var dicColumnValue = new Dictionary<string, object>();
            dicColumnValue["SYNCMODE"] = nSyncMode;
            // Every row receives the mode and is marked for sending by its RID; with no rows
            // nothing changes.
            var rids = GetInt32Value("RID", null);
            foreach(var rid in rids)
            {
                SetInt32Values(dicColumnValue, rid);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, rid);
            }
        }
    }

    class DBSyncModeEnt : DBEntity
    {
        public byte UNITID;
        public byte SYNCMODE;

        public DBSyncModeEnt()
        {
        }

        public DBSyncModeEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // Both values are narrowed to a byte for the two-byte binary form.
                this.UNITID = (byte)Convert.ToInt64(nUnitID);
                this.SYNCMODE = (byte)Convert.ToInt64(dtRow["SYNCMODE"]);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Binary layout is two bytes in order, unit id then mode; Write produces the same order.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            var br = new BinaryReader(ms);

            this.UNITID = br.ReadByte();
            this.SYNCMODE = br.ReadByte();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            this.Read(ms, nFileVersion);
            // Keeps the mode from the stream but rebinds the entry to the destination unit.
            this.UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            var bw = new BinaryWriter(ms);
            bw.Write(this.UNITID);
            bw.Write(this.SYNCMODE);
        }
    }
}
