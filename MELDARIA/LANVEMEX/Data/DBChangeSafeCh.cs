/*
 * Keeps one row per channel for a unit, in columns CHAREA, CH and SAVED, where SAVED holds a
 * ChangeSafeGroup as an integer. The constructor creates the table. Initialize fills it with None
 * for every channel area, and Load replaces its rows from an imported SQLite file, while Save
 * writes this unit's rows into a file. GetChangeSafeGroup and SetChangeSafeGroup read and write
 * SAVED for one channel, and the setter also flags each changed row for sending. SetStereoLink
 * copies the group of an odd channel onto the channel after it. DBChangeSafeChEnt is the four-byte
 * record used by the binary Read, Write and Import.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Data.Common;
using System.IO;

using MELDARIA.WPFHelper;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// セーフのステレオリンクをUnitIDごとで管理するテーブル
    /// </summary>
    public class DBChangeSafeCh : DBStaticBase , IRequireInitialize, IRequireFileIO
    {
        // テーブル作成時のフォーマット文字列
        static readonly string[] aryCreateTableFormat = { "CHAREA", "CH", "SAVED"};
        // Insert文のフォーマット文字列
        static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        // Replace文のフォーマット文字列
        static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        /// <summary>
        /// Built the same way as sReplaceRecordFormat1. Save formats with this one, while Load
        /// formats with the first.
        /// </summary>
        static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        // 機除パラメータリスト
        static List<DataParamType> m_lstEditParam = new List<DataParamType>();

        //------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cnn">単位制御装置データベースコネクション</param>
        /// <param name="sTableName">テーブル名</param>
        //------------------------------------------------------------
        public DBChangeSafeCh(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // 単位制御装置IDの設定
            this.UnitID = nUnitID;

            // テーブルを作成
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        //------------------------------------------------------------
        /// <summary>
        /// 初期化
        /// </summary>
        //------------------------------------------------------------
        public void Initialize()
        {
            // One command object is reused, and each pass overwrites CommandText before running
            // it. Every channel area gets a row with SAVED set to None, so later lookups by CHAREA
            // and CH find a row to read or update.
            DbCommand dbCmd = Connection.CreateCommand();
            foreach(var cai in ChannelAreaInfo.ChannelAreaInfoEnumeration())
            {
                dbCmd.CommandText = String.Format(sInsertRecordFormat, TableName,Convert.ToInt32(cai.ChArea),
                    cai.Channel,(Int32)ChangeSafeGroup.None);
                dbCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Only a DBChangeSafeChEnt is written, and any other object is ignored. The insert takes
        /// CHAREA, CH and SAVED; the entity's UNITID is not part of the format.
        /// </summary>
        public override void Attach(object obj)
        {
            DBChangeSafeChEnt ent = obj as DBChangeSafeChEnt;
            if (ent != null)
            {
                DbCommand dbCmd = Connection.CreateCommand();
                dbCmd.CommandText = String.Format(sInsertRecordFormat, TableName, ent.CHAREA, ent.CH, ent.SAVED);
                dbCmd.ExecuteNonQuery();
            }
        }
        //////////////////////////////////////////////////////////////
        #region 基底クラスをオーバーライド

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Clears the current rows first, so the file's data replaces the table rather than
            // being merged into it.
            Delete();
            //取込んだデータベースより設定を読込む
            DbCommand dbCmd = Connection.CreateCommand();
            // Reads every row of the table with this same name from the imported file, through the
            // file's command.
            DataRow[] rowData = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow row in rowData)
            {
                // Each file row is written back as a replace. The column values are taken from the
                // row in the order CHAREA, CH, SAVED.
                dbCmd.CommandText = String.Format(sReplaceRecordFormat1, TableName, DBTableBase.GetReplaceBody(DBChangeSafeCh.aryCreateTableFormat, row));
                dbCmd.ExecuteNonQuery();
            }
        }
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            //取込んだデータベースへ設定を書込む
            String sCreateTable = String.Format("CREATE TABLE {0} ({1})", TableName,DBTableBase.GetInitializeTable(DBChangeSafeCh.aryCreateTableFormat));
            // A plain CREATE TABLE makes SQLite raise an error if the target file already holds a
            // table with this name.
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();
            //UnitIDのテーブルを取得
            DataTable dtAllChangeSafeCh = GetAllValues(UnitID, TableName);
            //設定をテーブルに登録
            if (dtAllChangeSafeCh != null)
            {
                // The rows are enumerated as objects, and anything that is not a DataRow is
                // skipped.
                foreach (Object obj in dtAllChangeSafeCh.Rows)
                {
                    DataRow row = obj as DataRow;
                    if (row != null)
                    {
                        cmdFile.CommandText = String.Format(sReplaceRecordFormat2, TableName, DBTableBase.GetReplaceBody(DBChangeSafeCh.aryCreateTableFormat, row));
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }
        #endregion
        //////////////////////////////////////////////////////////////
        #region 汎用メモリ展開


        //------------------------------------------------------------
        /// <summary>
        /// セーフグループを取得
        /// </summary>
        /// <param name="cai">CHAREA CH　情報</param>
        /// <returns>セーフグループ 無かったらChangeSafeGroup.None</returns>
        //------------------------------------------------------------
        public ChangeSafeGroup GetChangeSafeGroup(ChannelAreaInfo cai)
        {
            //引数取得
            Dictionary<String, Object> dicWhereParam = new Dictionary<string, object>();
            // CHAREA and CH together select the single channel whose group is read.
            dicWhereParam["CHAREA"] = cai.ChArea;
            dicWhereParam["CH"] = cai.Channel;
            Dictionary<String, Object> dicInsertParam = new Dictionary<string, object>();
            // The SAVED key names the column that is read back from the first matching row below.
            dicInsertParam["SAVED"] = 0;
            DataTable dtChSettings = GetSelectedValues(TableName, dicInsertParam, dicWhereParam);
            //条件チェック
            if (dtChSettings != null && dtChSettings.Rows.Count > 0)
            {
                // If several rows match, only the first one is used.
                DataRow row = dtChSettings.Rows[0];

                // Stored values 1 to 4 map to their group. Any other value, including 0, falls
                // through to None; for example, a stored 7 returns None.
                switch (Convert.ToInt32(row["SAVED"]))
                {
                    case (int)ChangeSafeGroup.セーフI:
                        return ChangeSafeGroup.セーフI;
                    case (int)ChangeSafeGroup.セーフII:
                        return ChangeSafeGroup.セーフII;
                    case (int)ChangeSafeGroup.録音:
                        return ChangeSafeGroup.録音;
                    case (int)ChangeSafeGroup.ベーシック:
                        return ChangeSafeGroup.ベーシック;
                    default: break;
                }
            }
            return ChangeSafeGroup.None;
        }
        /// <summary>
        /// Finds every row ID whose CHAREA and CH match, writes the group number into SAVED, and
        /// flags that row for sending on this unit's DataStatic. If no row matches, nothing is
        /// written or flagged.
        /// </summary>
        public void SetChangeSafeGroup(ChannelAreaInfo cai, ChangeSafeGroup nGroup)
        {
            Dictionary<String, Object> dicWhereParam = new Dictionary<string, object>();
            dicWhereParam["CHAREA"] = cai.ChArea;
            dicWhereParam["CH"] = cai.Channel;
            Dictionary<String, Object> dicInsertParam = new Dictionary<string, object>();
            dicInsertParam["SAVED"] = Convert.ToInt32(nGroup);
            int[] ids = GetInt32Value("RID", dicWhereParam);
            foreach (int nRid in ids)
            {
                SetInt32Values(dicInsertParam, nRid);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, nRid);
            }
        }
        //------------------------------------------------------
        /// <summary>
        /// テーブルのクリア(ChangeSafeGroup.None)
        /// </summary>
        //------------------------------------------------------
        public void Clear()
        {
            // Writes None into SAVED with a null row ID, not once per row ID as SetChangeSafeGroup
            // does. No send flag is set here.
            Dictionary<String, Object> values = new Dictionary<string, object>();
            values["SAVED"] = Convert.ToInt32(ChangeSafeGroup.None);
            SetInt32Values(values, null);
        }

        #endregion
        //////////////////////////////////////////////////////////////
        #region DatgReceiveProc用インターフェース

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }
        /// <summary>
        /// Tells the receive path to build DBChangeSafeChEnt records for this table.
        /// </summary>
        public override Type GetDataType()
        {
            return typeof(DBChangeSafeChEnt);
        }

        #endregion
        //////////////////////////////////////////////////////////////
        #region 業務ロジック

        public void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            // Lch の場合は Rch を操作
            if ((nChannel & 0x01) == 0x01)
            {
                // 組み合わせ [130.L-130.R] [140.L-140.R]
                ChangeSafeGroup nGroup    = GetChangeSafeGroup(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));
                // The odd channel is the one whose group is copied to the channel after it. For
                // example, nChannel 5 has bit 0 set, so channel 5's group is read and written to
                // channel 6. For nChannel 6 the bit is clear, so nothing changes.
                SetChangeSafeGroup(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel+1), nGroup);
            }

        }

        #endregion
    }

    /// <summary>
    /// A single table row as four bytes: unit, channel area, channel and saved group. The fields
    /// are read and written in that order.
    /// </summary>
    internal class DBChangeSafeChEnt : DBEntity
    {
        #region メンバ

        public byte UNITID;
        public byte CHAREA;
        public byte CH;
        public byte SAVED;
        #endregion
        public DBChangeSafeChEnt()
        { 
        }

        //------------------------------------------------------------
        /// <summary>
        /// DBからのデータをもとにインスタンスを作成
        /// </summary>
        /// <param name="nUnitID">作成対象のUnitID</param>
        /// <param name="dtRow">DataTableのひとつの行データ</param>
        //------------------------------------------------------------
        public DBChangeSafeChEnt(UnitIDType nUnitID,DataRow dtRow,uint nFileVersion)
        {
            try
            {
                // Each value is converted through Int64 and then cast down to a byte.
                UNITID = (byte)Convert.ToInt64(nUnitID);
                this.CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
                CH = (byte)Convert.ToInt64(dtRow["CH"]);
                SAVED = (byte)Convert.ToInt64(dtRow["SAVED"]);
            }
            catch (Exception ex)
            {
                // The error is logged and thrown again, so a caller building entities from rows
                // still sees the failure.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        public override void Read(Stream ms, uint nFileVersion)
        {
            // The field order must match Write, one byte each. The reader is not disposed, so the
            // stream stays open for the caller.
            BinaryReader br = new BinaryReader(ms);
            this.UNITID = br.ReadByte();
            this.CHAREA = br.ReadByte();
            this.CH = br.ReadByte();
            this.SAVED = br.ReadByte();
        }

        public override void Import(Stream ms, uint nFileVersion,UnitIDType nDstUnitID)
        {
            this.Read(ms,nFileVersion);
            // The unit read from the stream is replaced with the destination unit. This lets a
            // record read from one unit's data be applied to another unit.
            this.UNITID = (byte)nDstUnitID;
        }
        public override void Write(Stream ms)
        {
            // Writes exactly four bytes per record, in the order Read expects. The writer is not
            // disposed, so the stream stays open.
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(this.UNITID);
            bw.Write(this.CHAREA);
            bw.Write(this.CH);
            bw.Write(this.SAVED);
        }

    }
}
