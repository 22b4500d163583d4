/*
 * Keeps a unit's table of console position assignments, storing for each console and position the
 * target unit, channel area, channel and level-meter position. Initialize seeds one empty row for
 * every console and position pair. The get, set and delete methods then read or overwrite those
 * rows through the base class's keyed helpers. The live table carries a UNITID column that the
 * file table lacks, so Save writes with a second column list, and Load fills UNITID from the
 * table's own unit. CloneSetup and HasSameUnitGlobalData copy or compare the per-pair settings
 * against another unit's table. DBConsoleChAssignEnt serializes one row and includes the meter
 * byte only for file versions above 2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Data.SQLite;
using MELDARIA.WPFHelper;
using System.Xml.Serialization;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールχ割当テーブルを表す。
    /// </summary>
    public class DBConsoleChAssign : DBTableBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData, IConsoleSetup
    {
        /// <summary>
        /// テーブルを生成するための書式。
        /// </summary>
        private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY," +
            "[UNITID] INTEGER," +
            "[CONSOLEUNITID] INTEGER," +
            "[POSITION] INTEGER," +
            "[TARGETUNITID] INTEGER," +	// 割当て先ユニットID
            "[CHAREA] INTEGER," +		// チャンネルエリア
            "[CH] INTEGER," +			// チャンネル
            "[METERPOS] INTEGER";		// レベルメータ位置

        /// <summary>
        /// 1レコード挿入するための書式。
        /// </summary>
        private const string sInsertRecordFormat = "INSERT INTO {0} (UNITID, CONSOLEUNITID, POSITION, TARGETUNITID, CHAREA, CH, METERPOS) " +
            "VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7})";

        /// <summary>
        /// テーブルを生成するための書式
        /// </summary>
		private const string sCreateTableFormat2 = "[RID] INTEGER PRIMARY KEY," +
			"[CONSOLEUNITID] INTEGER," +
			"[POSITION] INTEGER," +
			"[TARGETUNITID] INTEGER," +	// 割当て先ユニットID
			"[CHAREA] INTEGER," +		// チャンネルエリア
			"[CH] INTEGER," +			// チャンネル
			"[METERPOS] INTEGER";                 //レベルメータ位置

 		/// <summary>
		/// ファイルに1レコード挿入するための書式
		/// </summary>
		private const string sReplaceRecordFormat = "INSERT INTO {0} (CONSOLEUNITID, POSITION, TARGETUNITID, CHAREA, CH, METERPOS) " +
			"VALUES({1}, {2}, {3}, {4}, {5}, {6})";

        /// <summary>
        /// コンストラクタ。
        /// 指定した接続に、コンソールチャンネル割当テーブルを生成する。
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sTableName"></param>
        public DBConsoleChAssign(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // The live table uses the column list with UNITID. sCreateTableFormat2, which lacks
            // it, is used only for the file table in Save.
            CreateTable(sCreateTableFormat);
        }

        /// <summary>
        /// データを初期化する。
        /// </summary>
        public void Initialize()
        {
            // Adds one row per console ID and position, tagged with this table's UnitID.
            // TARGETUNITID 0, CHAREA None, CH 0 and METERPOS None mark the row as unassigned.
            DbCommand cmdUpdate = Connection.CreateCommand();
            foreach (ConsoleIDType cit in DataConst.ConsoleIDEnumeration())
            {
                foreach (int nPosition in DataConst.ConsoleAllPositionEnumeration())
                {
                    cmdUpdate.CommandText = String.Format(sInsertRecordFormat, TableName, ((int)UnitID), ((int)cit), nPosition,
                        0, ((int)CHAREA.None), 0, ((int)LEVELAREA.None));
                    cmdUpdate.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 指定したコンソールの接続ユニットIDの値を削除する。
        /// </summary>
        /// <param name="dicWhere"></param>
        private void SubDeleteConsole(Dictionary<string, Object> dicWhere)
        {
            // Zeroes the four assignment columns of the matching rows through an update. The
            // console and position columns are left as they are.
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["TARGETUNITID"] = 0;
            dicValue["CHAREA"] = 0;
            dicValue["CH"] = 0;
            dicValue["METERPOS"] = 0;
            SetInt32Values(dicValue, dicWhere);
        }

        /// <summary>
        /// 指定したコンソールの設定を削除する。
        /// </summary>
        /// <param name="nConsoleID"></param>
        public void DeleteConsole(ConsoleIDType nConsoleID)
        {
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            SubDeleteConsole(dicWhere);
        }

        /// <summary>
        /// すべてのコンソールの接続情報を削除する。
        /// </summary>
        public void DeleteConsole()
        {
            // Passes null in place of a condition; per the summary, this clears every console.
            SubDeleteConsole(null);
        }

        /// <summary>
        /// データベースレコードをテーブルに追加する。
        /// </summary>
        /// <param name="obj"></param>
        public override void Attach(object obj)
        {
            // Other object types are ignored. UNITID is taken from the entity as it is.
            DBConsoleChAssignEnt ent = obj as DBConsoleChAssignEnt;
            if (ent != null)
            {
                DbCommand cmdUpdate = Connection.CreateCommand();
                cmdUpdate.CommandText = string.Format(sInsertRecordFormat, TableName, ent.UNITID, ent.CONSOLEUNITID,
                    ent.POSITION, ent.TARGETUNITID, ent.CHAREA, ent.CH, ent.METERPOS);
                cmdUpdate.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ファイルから設定値を読み込む。
        /// </summary>
        /// <param name="cmdFile"></param>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            Delete();
            DbCommand cmdUpdate = Connection.CreateCommand();
            DataRow[] drs = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow dr in drs)
            {
                // The record is built with this table's UnitID, so the live rows belong to this
                // unit whatever the file held. For file versions 2 and below, METERPOS becomes 0.
                DBConsoleChAssignEnt ent = new DBConsoleChAssignEnt(UnitID, dr, nFileVersion);
                cmdUpdate.CommandText = string.Format(sInsertRecordFormat, TableName, ent.UNITID, ent.CONSOLEUNITID,
                    ent.POSITION, ent.TARGETUNITID, ent.CHAREA, ent.CH, ent.METERPOS);
                cmdUpdate.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ファイルに設定値を書き込む。
        /// </summary>
        /// <param name="cmdFile"></param>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // The file table uses the column list without UNITID. CREATE TABLE fails if the file
            // already has a table with this name.
            string sCommandText = string.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat2);
            cmdFile.CommandText = sCommandText;
            cmdFile.ExecuteNonQuery();

            DataTable dt = GetAllValues(UnitID);
			if (dt != null)
			{
				foreach (object objRow in dt.Rows)
				{
					DataRow dr = objRow as DataRow;
					if (dr != null)
					{
                        // The entity is built with nFileVersion, so METERPOS is copied only when
                        // the version is above 2 and is written as 0 otherwise.
                        DBConsoleChAssignEnt ent = new DBConsoleChAssignEnt(UnitID, dr, nFileVersion);
						cmdFile.CommandText = String.Format(sReplaceRecordFormat, TableName, ent.CONSOLEUNITID,
                            ent.POSITION, ent.TARGETUNITID, ent.CHAREA, ent.CH, ent.METERPOS);
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}

        /// <summary>
        /// Writes a 4-byte record count in BitConverter's machine byte order, followed by each
        /// record's own bytes. Records are ordered by console, then by position.
        /// </summary>
        public override void Save(Stream ms, uint nFileVersion)
        {
            string sSQL = string.Format("SELECT * FROM {0}", TableName);
            DataTable dtSource = GetDataTable(TableName, sSQL);
            if (dtSource != null)
            {
                // A record is kept only when a console and position pair from the enumerations
                // matches a row, and the count is taken from the kept records, so rows outside
                // those pairs are neither counted nor written.
                List<DBEntity> lstEnt = new List<DBEntity>();
                // Returns a record for the first row matching the pair, or null when none matches.
                // Further rows for the same pair are not written.
                Func<ConsoleIDType, int, DBEntity> func = (ConsoleIDType nConsoleID, int nPosition) =>
                {
                    string sWhere = string.Format("CONSOLEUNITID = {0} AND POSITION = {1}", (int)nConsoleID, nPosition);
                    DataRow[] drs = dtSource.Select(sWhere);
                    foreach (DataRow dr in drs)
                    {
                        DBEntity ent = CreateData(UnitID, dr, nFileVersion);
                        return ent;
                    }
                    return null;
                };

                foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                {
                    foreach (int nPosition in DataConst.ConsoleAllPositionEnumeration())
                    {
                        DBEntity ent = func(nConsoleID, nPosition);
                        if (ent != null)
                            lstEnt.Add(ent);
                    }
                }
                // For example, two consoles with three positions each, and a row for every pair,
                // give a count of 6 followed by six records.
                byte[] bCount = BitConverter.GetBytes(lstEnt.Count);
                ms.Write(bCount, 0, bCount.Length);
                foreach (DBEntity entWrite in lstEnt)
                    entWrite.Write(ms);
            }
        }

        /// <summary>
        /// 指定したチャンネルエリアの割当を返す。
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nPosition"></param>
        /// <param name="nTargetUnitID"></param>
        /// <returns></returns>
        public ConsoleChAssign GetConsoleChAssign(ConsoleIDType nConsoleID, int nPosition, UnitIDType nTargetUnitID)
        {
            // Matches console, position and target unit together. The target in the result is the
            // argument, not a value read back from the row.
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            dicWhere["POSITION"] = nPosition;
            dicWhere["TARGETUNITID"] = nTargetUnitID;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["CHAREA"] = Convert.ToInt32(CHAREA.None);
            dicValue["CH"] = 0;
            dicValue["METERPOS"] = Convert.ToInt32(LEVELAREA.None);
            DataTable dt = GetSelectedValues(dicValue, dicWhere);
            if (dt != null)
            {
                // Noneを含まない割当を取出す。
                string sNoneSelect = string.Format("CHAREA <> {0}", (int)CHAREA.None);
                // The first assigned row found is returned. With none, the result keeps the given
                // target but carries CHAREA None, channel 0 and meter None.
                DataRow[] drs = dt.Select(sNoneSelect);
                foreach (DataRow dr in drs)
                {
                    CHAREA nChArea = (CHAREA)Convert.ToInt32(dr["CHAREA"]);
                    int nChannel = Convert.ToInt32(dr["CH"]);
                    LEVELAREA nMeterPos = (LEVELAREA)Convert.ToInt32(dr["METERPOS"]);
                    ConsoleChAssign cca = new ConsoleChAssign(nTargetUnitID, ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel), nMeterPos);
                    return cca;
                }
            }
            return new ConsoleChAssign(nTargetUnitID, ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0), LEVELAREA.None);
        }

        /// <summary>
        /// 指定したコンソール・ポジションに割り当てられているチャンネルエリア情報を返す。
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nPosition"></param>
        /// <returns></returns>
        public ConsoleChAssign GetConsoleChAssign(ConsoleIDType nConsoleID, int nPosition)
        {
            // Unlike the three-argument overload, this one reads the target unit from the row, and
            // the target must not be NONE.
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            dicWhere["POSITION"] = nPosition;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["TARGETUNITID"] = 0;
            dicValue["CHAREA"] = Convert.ToInt32(CHAREA.None);
            dicValue["CH"] = 0;
            dicValue["METERPOS"] = Convert.ToInt32(LEVELAREA.None);
            DataTable dt = GetSelectedValues(dicValue, dicWhere);
            if (dt != null)
            {
                // Noneを含まない割当を取出す。
                string sNoneSelect = string.Format("CHAREA <> {0}", (int)CHAREA.None);
                DataRow[] drs = dt.Select(sNoneSelect);
                foreach (DataRow dr in drs)
                {
                    UnitIDType nTargetUnitID = (UnitIDType)Convert.ToInt32(dr["TARGETUNITID"]);
                    CHAREA nChArea = (CHAREA)Convert.ToInt32(dr["CHAREA"]);
                    // Both checks must pass. A row with an area but target NONE is skipped, and
                    // the search goes on.
                    if ((nTargetUnitID != UnitIDType.NONE) && (nChArea != CHAREA.None))
                    {
                        int nChannel = Convert.ToInt32(dr["CH"]);
                        LEVELAREA nMeterPos = (LEVELAREA)Convert.ToInt32(dr["METERPOS"]);
                        ConsoleChAssign cca = new ConsoleChAssign(nTargetUnitID, ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel), nMeterPos);
                        return cca;
                    }
                }
            }
            // Default result when no usable row exists: target NONE, CHAREA None, channel 0, meter
            // None.
            return new ConsoleChAssign(UnitIDType.NONE, ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0), LEVELAREA.None);
        }

        /// <summary>
        /// 指定したコンソール・ポジションのチャンネル割当を更新する。
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nPosition"></param>
        /// <param name="cca"></param>
        public void SetConsoleChAssign(ConsoleIDType nConsoleID, int nPosition, ConsoleChAssign cca)
        {
            // Overwrites all four assignment columns of the matching row. The private
            // DeleteConsoleChannelSetting uses this to write an empty assignment.
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            dicWhere["POSITION"] = nPosition;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["TARGETUNITID"] = Convert.ToInt32(cca.TargetUnitID);
            dicValue["CHAREA"] = Convert.ToInt32(cca.ChAreaInfo.ChArea);
            dicValue["CH"] = cca.ChAreaInfo.Channel;
            dicValue["METERPOS"] = Convert.ToInt32(cca.MeterArea);
            SetInt32Values(dicValue, dicWhere);
        }

        /// <summary>
        /// 指定したユニットのセットアップをコピーする。
        /// </summary>
        /// <param name="nRefUnitID"></param>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            // The reference table is found by the same table name in the other unit's database.
            DBTableBase tbl = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            foreach (ConsoleIDType cit in DataConst.ConsoleIDEnumeration())
            {
                // The one dictionary is reused. Each pass overwrites CONSOLEUNITID and POSITION,
                // so every call sees exactly one pair.
                dicWhere["CONSOLEUNITID"] = cit;
                foreach (int nPosition in DataConst.ConsoleAllPositionEnumeration())
                {
                    dicWhere["POSITION"] = nPosition;
                    CloneSetup(tbl, dicWhere);
                }
            }
        }

        /// <summary>
        /// 指定したユニットの設定と内容が同じかどうかを返す。
        /// </summary>
        /// <param name="nRefUnitID"></param>
        /// <returns></returns>
        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            // Returns false at the first pair that differs, and true only after every pair has
            // matched.
            DBTableBase tbl = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            foreach (ConsoleIDType cit in DataConst.ConsoleIDEnumeration())
            {
                dicWhere["CONSOLEUNITID"] = cit;
                foreach (int nPosition in DataConst.ConsoleAllPositionEnumeration())
                {
                    dicWhere["POSITION"] = nPosition;
                    if (!HasSameUnitGlobalData(tbl, dicWhere))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 指定したコンソールの割当情報を削除する。
        /// </summary>
        /// <param name="lstResult"></param>
        private void DeleteConsoleChannelSetting(List<KeyValuePair<ConsoleIDType, int>> lstResult)
        {
            // One empty assignment is written to each listed pair: target NONE, CHAREA None,
            // channel 0 and meter None.
            ConsoleChAssign cca = new ConsoleChAssign(UnitIDType.NONE, ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0), LEVELAREA.None);
            foreach (KeyValuePair<ConsoleIDType, int> kvp in lstResult)
            {
                SetConsoleChAssign(kvp.Key, kvp.Value, cca);
            }
        }

        /// <summary>
        /// 指定したユニットに割当たられているコンソールの設定が不正であれば削除する。
        /// </summary>
        /// <param name="nTargetUnitID"></param>
        /// <returns></returns>
        public List<KeyValuePair<ConsoleIDType, int>> DeleteConsoleChannelSetting(UnitIDType nTargetUnitID)
        {
            // Collects the console and position of every assigned row that points at nTargetUnitID
            // and whose channel area the target unit's configuration rejects. Those pairs are then
            // cleared, and the list is returned; it is empty when nothing was cleared.
            List<KeyValuePair<ConsoleIDType, int>> lstResult = new List<KeyValuePair<ConsoleIDType, int>>();
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["TARGETUNITID"] = nTargetUnitID;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["CONSOLEUNITID"] = 0;
            dicValue["POSITION"] = 0;
            dicValue["CHAREA"] = Convert.ToInt32(CHAREA.None);
            dicValue["CH"] = 0;
            DataTable dt = GetSelectedValues(dicValue, dicWhere);
            if (dt != null)
            {
                // Noneを含まない割当を取出す
                string sNoneSelect = string.Format("CHAREA <> {0}", (int)CHAREA.None);
                DataRow[] drs = dt.Select(sNoneSelect);
                foreach (DataRow dr in drs)
                {
                    CHAREA nChArea = (CHAREA)Convert.ToInt32(dr["CHAREA"]);
                    int nChannel = Convert.ToInt32(dr["CH"]);
                    ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel);
                    // Validity is decided by the target unit's configuration, not by this table.
                    if (!DataConfig.GetDB(nTargetUnitID).IsEnableChannelAreaInfo(cai))
                    {
                        ConsoleIDType nConsoleID = (ConsoleIDType)Convert.ToInt32(dr["CONSOLEUNITID"]);
                        int nPosition = Convert.ToInt32(dr["POSITION"]);
                        lstResult.Add(new KeyValuePair<ConsoleIDType, int>(nConsoleID, nPosition));
                    }
                }
                // Clearing happens only after the scan has finished, over the collected pairs,
                // since drs already holds the rows that were read.
                DeleteConsoleChannelSetting(lstResult);
            }
            return lstResult;
        }

        /// <summary>
        /// 指定したコンソールのチャネル割当から一つでも割り当てられているものがあればtrueを返し、
        /// なければfalseを返す。
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <returns></returns>
        public bool HasSomeAssign(ConsoleIDType nConsoleID, UnitIDType nProcessorID)
        {
            // Returns true as soon as one row for this console and target has an area other than
            // None. CH and METERPOS are not considered.
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            dicWhere["TARGETUNITID"] = nProcessorID;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["CHAREA"] = Convert.ToInt32(CHAREA.None);
            DataTable dt = GetSelectedValues(dicValue, dicWhere);
            if (dt != null)
            {
                // Noneを含まない割当を取出す
                string sNoneSelect = string.Format("CHAREA <> {0}", (int)CHAREA.None);
                DataRow [] drs = dt.Select(sNoneSelect);
                if (drs.Length > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Names the four assignment columns as the common parameters. CONSOLEUNITID and POSITION,
        /// which CloneSetup and HasSameUnitGlobalData put in their row condition, are left out.
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration()
        {
            yield return "TARGETUNITID";
            yield return "CHAREA";
            yield return "CH";
            yield return "METERPOS";
        }

        public override Type GetDataType()
        {
            return typeof(DBConsoleChAssignEnt);
        }
    }

    /// <summary>
    /// コンソールχ割当データベースレコードを表す。
    /// </summary>
    public class DBConsoleChAssignEnt : DBEntity
    {
         /// <summary>
        /// 構成変更ユニットID。
        /// </summary>
        public Byte UNITID;

        /// <summary>
        /// コンソールユニットID。
        /// </summary>
        public Byte CONSOLEUNITID;

        /// <summary>
        /// ポジション。
        /// </summary>
        public Byte POSITION;

        /// <summary>
        /// 割当て先ユニットID。
        /// </summary>
        public Byte TARGETUNITID;

        /// <summary>
        /// チャンネルエリア。
        /// </summary>
        public Byte CHAREA;

        /// <summary>
        /// チャンネル。
        /// </summary>
        public Byte CH;

        /// <summary>
        /// レベルメータ位置
        /// </summary>
        public Byte METERPOS;

        public DBConsoleChAssignEnt()
        {

        }

        /// <summary>
        /// Delegates to Load; any conversion failure is logged and rethrown.
        /// </summary>
        public DBConsoleChAssignEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                Load(nUnitID, dtRow, nFileVersion);
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// UNITID comes from the argument, and the other columns are read from the row and narrowed
        /// to bytes. For file version 2 and below, METERPOS is set to 0 without touching the row.
        /// </summary>
        private void Load(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            UNITID = (Byte)Convert.ToInt64(nUnitID);
            CONSOLEUNITID = (Byte)Convert.ToInt64(dtRow["CONSOLEUNITID"]);
            POSITION = (Byte)Convert.ToInt64(dtRow["POSITION"]);
            TARGETUNITID = (Byte)Convert.ToInt64(dtRow["TARGETUNITID"]);
            CHAREA = (Byte)Convert.ToInt64(dtRow["CHAREA"]);
            CH = (Byte)Convert.ToInt64(dtRow["CH"]);
            if (nFileVersion > 2)
            {
                METERPOS = (Byte)Convert.ToInt64(dtRow["METERPOS"]);
            }
            else
            {
                METERPOS = 0;
            }
        }

        /// <summary>
        /// Reads seven bytes for file versions above 2 and six otherwise. The order must match
        /// Write.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            // Not disposed, so the caller's stream stays open for the following records.
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            CONSOLEUNITID = br.ReadByte();
            POSITION = br.ReadByte();
            TARGETUNITID = br.ReadByte();
            CHAREA = br.ReadByte();
            CH = br.ReadByte();
            if (nFileVersion > 2)
            {
                METERPOS = br.ReadByte();
            }
            else
            {
                METERPOS = 0;
            }
        }

        /// <summary>
        /// After reading, the unit ID from the stream is replaced with nDstUnitID.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            UNITID = (Byte)nDstUnitID;
        }

        /// <summary>
        /// Always writes all seven bytes, including METERPOS, whatever version the record was read
        /// from. Save(Stream) writes these records right after its count.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(CONSOLEUNITID);
            bw.Write(POSITION);
            bw.Write(TARGETUNITID);
            bw.Write(CHAREA);
            bw.Write(CH);
            bw.Write(METERPOS);
        }
    }
}
