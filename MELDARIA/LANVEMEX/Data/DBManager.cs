/*
 * Defines event arguments that carry a SQLite data adapter with a created flag, and a table of
 * protection levels with one row per security target. Initialize seeds a zero level for each
 * target. GetProtectedLevel and SetProtectedLevel read and update rows by target, while Load and
 * Save move the whole table between the live connection and a file database. CloneSetup and
 * HasSameUnitGlobalData work target by target against the same-named table of another unit.
 * DBSecurityEnt is a three-byte binary record for one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// データベースイベント通知用　新規アダプタ作成時発行イベント
    /// </summary>
    public class NotifyDataAdapterEventArgs : EventArgs
    {
        public NotifyDataAdapterEventArgs(SQLiteDataAdapter adpt, bool bCreated)
        {
            this.DataAdapter = adpt;
            this.IsCreated = bCreated;
        }
        public SQLiteDataAdapter DataAdapter { get; private set; }
        public bool IsCreated { get; private set; }
    }

    /// <summary>
    /// スペシャルテーブル対応クラス(変更不可データ)
    /// </summary>
    public class DBSecurity : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
    {
        #region フィールド関連

        /// <summary>
        /// Column order for both the insert format (table name as argument 0, then TARGET and
        /// PROTECTLEVEL) and the replace bodies built from data rows.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {
		    "TARGET", "PROTECTLEVEL"
        };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        /// <summary>
        /// Built from the same header as sReplaceRecordFormat1; Load uses the first and Save the
        /// second.
        /// </summary>
        private static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        /// <summary>
        /// Nothing is added to this list here, so GetEditParams returns an empty list shared by all
        /// instances.
        /// </summary>
        private static List<DataParamType> m_lstEditParam = new List<DataParamType>();

        #endregion

        #region コンストラクタ

        public DBSecurity(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.UnitID = nUnitID;
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        #endregion

        #region パブリックメソッド

        public void Initialize()
        {
            // Inserts one level-0 row per target; existing rows are not removed here.
            DbCommand cmd = Connection.CreateCommand();
            foreach (SecurityTarget nTarget in DataConst.SecurityTargetEnumeration())
            {
                cmd.CommandText = String.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nTarget), 0);
                cmd.ExecuteNonQuery();
            }
        }

        public override void Attach(object obj)
        {
            DBSecurityEnt ent = obj as DBSecurityEnt;
            if (ent != null)
            {
                DbCommand cmd = Connection.CreateCommand();
                // The entity's byte target and level are formatted as numbers into the insert
                // statement, and objects of other types are ignored.
                cmd.CommandText = String.Format(sInsertRecordFormat,
                                                TableName,
                                                ent.TARGET,
                                                ent.PROTECTLEVEL);
                cmd.ExecuteNonQuery();
            }
        }

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Existing rows are cleared first, so the file's rows fully replace the table.
            Delete();

            DbCommand cmd = Connection.CreateCommand();
            DataRow[]    rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow row in rows)
            {
                // Each file row becomes a replace statement built from the column list, so only
                // TARGET and PROTECTLEVEL are copied.
                cmd.CommandText = String.Format(sReplaceRecordFormat1, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                cmd.ExecuteNonQuery();
            }
        }

        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // Fails if the file database already holds this table, since the CREATE TABLE
            // statement has no existence check.
            String sCreateTable = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            DataTable dtTarget = GetAllValues(UnitID, TableName);
            // If no table data comes back, the file keeps an empty table.
            if (null != dtTarget)
            {
                foreach (DataRow row in dtTarget.Rows)
                {
                    cmdFile.CommandText = String.Format(sReplaceRecordFormat2, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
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
            return typeof(DBSecurityEnt);
        }

        public int GetProtectedLevel(SecurityTarget nTarget)
        {
            Dictionary<string, object> where = new Dictionary<string, object>();
            where["TARGET"] = Convert.ToInt32(nTarget);

            Dictionary<string, object> wanted = new Dictionary<string, object>();
            wanted["PROTECTLEVEL"] = 0;

            // Returns the first matching row's level, or 0 when the target has no row.
            DataTable dt = GetSelectedValues(wanted, where);
            if (null != dt && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["PROTECTLEVEL"]);
            }

            return 0;
        }

        public void SetProtectedLevel(SecurityTarget nTarget, int nProtectedLevel)
        {
            Dictionary<string, object> where = new Dictionary<string, object>();
            where["TARGET"] = Convert.ToInt32(nTarget);//SecurityTargetの順番にデータはDBに積んである。

            Dictionary<string, object> values = new Dictionary<string, object>();
            values["PROTECTLEVEL"] = nProtectedLevel;

            // Every row matching the target is updated, so duplicate rows stay in step.
            foreach (int rid in GetInt32Value("RID", where))
            {
                SetInt32Values(values, rid);
            }
        }

        public void CloneSetup(UnitIDType nRefUnitID)
        {
            // Finds the same-named table of the reference unit and copies from it one target at a
            // time.
            DBTableBase refTable = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);

            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (SecurityTarget nTarget in DataConst.SecurityTargetEnumeration())
            {
                dicParam["TARGET"] = Convert.ToInt32(nTarget);
                CloneSetup(refTable, dicParam);
            }
        }

        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            DBTableBase refTable = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);

            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (SecurityTarget nTarget in DataConst.SecurityTargetEnumeration())
            {
                dicParam["TARGET"] = Convert.ToInt32(nTarget);
                // Stops at the first target whose data differs; the result is true only if every
                // target matches.
                if (!HasSameUnitGlobalData(refTable, dicParam))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// テーブルが持つ共通の設定値カラム名を列挙する(Aprsファイル：ユニットByメモリG共通)
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration()
        {
            // Both columns are reported as common settings.
            foreach (string nColumn in aryCreateTableFormat)
            {
                yield return nColumn;
            }
        }
        #endregion
    }

    /// <summary>
    /// スペシャルテーブル対応クラス(変更不可データ)用エンティティ
    /// </summary>
    internal class DBSecurityEnt : DBEntity
    {
        public byte UNITID;
        public byte TARGET;
        public byte PROTECTLEVEL;

        public DBSecurityEnt() { }

        public DBSecurityEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            // Conversion failures are logged and then rethrown.
            try
            {
                UNITID = (byte)Convert.ToInt64(nUnitID);
                TARGET = (byte)Convert.ToInt64(dtRow["TARGET"]);
                PROTECTLEVEL = (byte)Convert.ToInt64(dtRow["PROTECTLEVEL"]);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public override void Read(Stream ms, uint nFileVersion)
        {
            // Reads three bytes in the same order Write emits them.
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            TARGET = br.ReadByte();
            PROTECTLEVEL = br.ReadByte();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            // After reading, the stored unit id is replaced with the destination unit.
            this.Read(ms, nFileVersion);
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter bwFix = new BinaryWriter(ms);
            bwFix.Write(UNITID);
            bwFix.Write(TARGET);
            bwFix.Write(PROTECTLEVEL);
        }
    }
}
