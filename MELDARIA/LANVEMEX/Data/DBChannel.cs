/*
 * Keeps one unit's assignment table, which maps each physical position and offset to a channel
 * area and channel, and moves it between the live database and a settings file. Initialize seeds
 * one unassigned row per ChannelAttribute. GetChannelInfo, SetChannelInfo, GetChannelAttribute and
 * GetSlotNo then read and write single assignments through the base class's keyed select and
 * update helpers. Load and Save copy rows to and from an SQLite file using the same column list.
 * DBChannelEnt serializes one row as five bytes for stream transfer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using MELDARIA.WPFHelper;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// フェイダキー割当テーブルを表す。
    /// </summary>
    public class DBChannel : DBTableBase, IRequireInitialize, IRequireFileIO
    {
        /// <summary>
        /// テーブルを生成するための書式。
        /// </summary>
        private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY," + 
                                                    "[PHYSICALNO] INTEGER," + 
                                                    "[OFFSETNO] INTEGER," +
                                                    "[CHAREA] INTEGER," +
                                                    "[CH] INTEGER";
        /// <summary>
        /// 1レコード挿入するための書式。
        /// </summary>
        private const string sInsertRecordFormat = "REPLACE INTO {0} (PHYSICALNO, OFFSETNO, CHAREA, CH) " +
                                                    "VALUES({1}, {2}, {3}, {4})";

        /// <summary>
        /// コンストラクタ。
        /// 指定した接続にチャンネル割当テーブルを生成する。
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sTableName"></param>
        public DBChannel(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // The same column list is reused by Save, so the file table has the same columns as
            // the live one.
            CreateTable(sCreateTableFormat);
        }

        /// <summary>
        /// データを初期化する。
        /// </summary>
        public void Initialize()
        {
            // One command object is reused; only its text changes on each pass.
            DbCommand cmdUpdate = Connection.CreateCommand();
            foreach (ChannelAttribute ca in ChannelAttribute.ChannelAttributeEnumeration())
            {
                // Every position starts with CHAREA None and channel 0, the same pair
                // GetChannelInfo returns when nothing is assigned.
                cmdUpdate.CommandText = String.Format(sInsertRecordFormat, TableName, ((int)ca.PhysicalNo), ca.OffsetNo,
                                                        ((int)CHAREA.None), 0);
                cmdUpdate.ExecuteNonQuery();
            }
        }

		/// <summary>
		/// データベースレコードをテーブルに追加する。
		/// </summary>
		/// <param name="obj"></param>
		public override void Attach(object obj)
		{
            // Objects of any other type are ignored without error. UNITID is not written because
            // this table has no such column.
            DBChannelEnt ent = obj as DBChannelEnt;
			if (ent != null)
			{
				DbCommand cmdUpdate = Connection.CreateCommand();
				cmdUpdate.CommandText = string.Format(sInsertRecordFormat, TableName, ent.PHYSICALNO, ent.OFFSETNO,
					ent.CHAREA, ent.CH);
				cmdUpdate.ExecuteNonQuery();
			}
		}

        /// <summary>
        /// ファイルから設定値を読み込む。
        /// </summary>
        /// <param name="cmdFile"></param>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Delete runs before the copy, and rows from the file are then inserted one by one.
            // Each value goes through Convert.ToInt32 and is placed in the SQL text as a literal.
            Delete();
            DbCommand cmdUpdate = Connection.CreateCommand();
            DataRow[] drs = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow dr in drs)
            {
                cmdUpdate.CommandText = String.Format(sInsertRecordFormat, TableName, Convert.ToInt32(dr["PHYSICALNO"]),
                                            Convert.ToInt32(dr["OFFSETNO"]), Convert.ToInt32(dr["CHAREA"]), 
                                            Convert.ToInt32(dr["CH"]));
                cmdUpdate.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ファイルに設定値を書き込む。
        /// </summary>
        /// <param name="cmdFile"></param>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // CREATE TABLE has no IF NOT EXISTS, so the file must not already hold a table with
            // this name, or the call fails before any row is written.
            string sCommandText = string.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat);
            cmdFile.CommandText = sCommandText;
            cmdFile.ExecuteNonQuery();

            // Only rows returned for this table's UnitID are copied. A null result leaves the file
            // table empty.
            DataTable dt = GetAllValues(UnitID);
            if (dt != null)
            {
                foreach (object objRow in dt.Rows)
                {
                    DataRow dr = objRow as DataRow;
                    if (dr != null)
                    {
                        cmdFile.CommandText = String.Format(sInsertRecordFormat, TableName, Convert.ToInt32(dr["PHYSICALNO"]),
                                                Convert.ToInt32(dr["OFFSETNO"]), Convert.ToInt32(dr["CHAREA"]),
                                                Convert.ToInt32(dr["CH"]));
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// フェーダーキーアイテムに割り当てられているチャンネルエリア情報を返す。
        /// </summary>
        /// <param name="ca"></param>
        /// <returns></returns>
        public ChannelInfo GetChannelInfo(ChannelAttribute ca)
        {
            // dicWhere selects rows by physical position and offset, and dicValue names the
            // columns to fetch.
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["PHYSICALNO"] = ca.PhysicalNo;
            dicWhere["OFFSETNO"] = ca.OffsetNo;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["CHAREA"] = Convert.ToInt32(CHAREA.None);
            dicValue["CH"] = 0;
            DataTable dt = GetSelectedValues(dicValue, dicWhere);
            if (dt != null)
            {
                // Noneを含まない割当を取出す。
                string sNoneSelect = string.Format("CHAREA <> {0}", (int)CHAREA.None);
                // Only the first row of the filtered result is used if several assigned rows
                // match.
                DataRow[] drs = dt.Select(sNoneSelect);
                if (drs.Length > 0)
                {
                    CHAREA ChArea = (CHAREA)Convert.ToInt32(drs[0]["CHAREA"]);
                    int nChannel = Convert.ToInt32(drs[0]["CH"]);
                    return new ChannelInfo(ChArea, nChannel);
                }
            }
            // Reached when the query gives nothing or every matching row is unassigned.
            return new ChannelInfo(CHAREA.None, 0);
        }

        /// <summary>
        /// 指定したチャンネルエリアを割当けている物理ポジションとポジションオフセットを返す。
        /// </summary>
        /// <param name="cai"></param>
        /// <returns></returns>
        public ChannelAttribute GetChannelAttribute(ChannelAreaInfo cai)
        {
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CHAREA"] = cai.ChArea;
            // A channel is looked up by the odd member of its pair. Channel 4 gives ((4-1)/2)*2+1
            // = 3, channel 3 also gives 3, and channel 1 gives 1.
            dicWhere["CH"] = ((cai.Channel - 1) / 2)*2 + 1;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["PHYSICALNO"] = 0;
            dicValue["OFFSETNO"] = 0;
            DataTable dt = GetSelectedValues(dicValue, dicWhere);
            PhysicalNo pno = PhysicalNo.NoAssign;
            int nOffsetNo = 0;
            if (dt != null)
            {
                foreach (object objRow in dt.Rows)
                {
                    DataRow dr = objRow as DataRow;
                    if (dr != null)
                    {
                        int nPhysicalNo = Convert.ToInt32(dr["PHYSICALNO"]);
                        // Rows whose PHYSICALNO is not a defined PhysicalNo value are skipped, and
                        // the first valid row ends the search.
                        if(Enum.IsDefined(typeof(PhysicalNo), nPhysicalNo))
                        {
                            pno = (PhysicalNo)nPhysicalNo;
                            nOffsetNo = Convert.ToInt32(dr["OFFSETNO"]);
                            break;
                        }
                     }
                }
            }
            // With no valid row, this asks for the attribute of NoAssign with offset 0.
            return ChannelAttribute.GetAttribute(pno, nOffsetNo);
        }

        /// <summary>
        /// フェイダキー番号に割当てるチャンネルエリア情報を更新する。
        /// </summary>
        /// <param name="ca"></param>
        /// <param name="ci"></param>
        public void SetChannelInfo(ChannelAttribute ca, ChannelInfo ci)
        {
            // Updates the rows whose PHYSICALNO and OFFSETNO match. The channel is stored as
            // given, not rounded to its pair as the lookups do.
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["PHYSICALNO"] = ca.PhysicalNo;
            dicWhere["OFFSETNO"] = ca.OffsetNo;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["CHAREA"] = Convert.ToInt32(ci.ChArea);
            dicValue["CH"] = ci.Channel;
            SetInt32Values(dicValue, dicWhere);
        }

        /// <summary>
        /// 指定したチャンネルエリア・チャンネルに割り当てられている物理ポジションを返す。
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        public PhysicalNo GetSlotNo(CHAREA nChArea, int nChannel)
        {
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CHAREA"] = nChArea;
            // Same odd-channel rounding as GetChannelAttribute, so both channels of a pair map to
            // one position.
            dicWhere["CH"] = ((nChannel - 1) / 2) * 2 + 1;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["PHYSICALNO"] = 0;
            DataTable dt = GetSelectedValues(dicValue, dicWhere);
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                // The first row wins, and its value is converted to PhysicalNo with Enum.ToObject.
                return (PhysicalNo)Enum.ToObject(typeof(PhysicalNo), dt.Rows[0]["PHYSICALNO"]);
            }
            return PhysicalNo.NoAssign;
        }

        /// <summary>
        /// 指定したチャンネルエリアにメーターアサインされているchの数を返す
        /// </summary>
        /// <param name="nChArea"></param>
        /// <returns></returns>
        public int GetChannelNum(CHAREA nChArea)
        {
            int nCount = 0;
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CHAREA"] = nChArea;
            // Only the number of returned RIDs matters. Each one adds 2, so 3 matching rows give
            // 6, the same pairing that GetSlotNo and GetChannelAttribute use when they round a
            // channel to its odd member.
            int[] anRid = GetInt32Value("RID", dicWhere);
            foreach (int anCh in anRid)
            {
                nCount += 2;
            }
            return nCount;
        }

        public override Type GetDataType()
        {
            return typeof(DBChannelEnt);
        }
    }

    /// <summary>
    /// フェーダキー割当てレコードを表す。
    /// </summary>
    public class DBChannelEnt : DBEntity
    {
        /// <summary>
        /// 構成変更ユニットID。
        /// </summary>
        public Byte UNITID;

        /// <summary>
        /// 物理ポジション。
        /// </summary>
        public Byte PHYSICALNO;

        /// <summary>
        /// オフセット。
        /// </summary>
        public Byte OFFSETNO;

        /// <summary>
        /// チャンネルエリア。
        /// </summary>
        public Byte CHAREA;

        /// <summary>
        /// チャンネル。
        /// </summary>
        public Byte CH;

        public DBChannelEnt()
        {
           
        }

        /// <summary>
        /// Builds a record from a DataRow. UNITID comes from the argument, not the row, and every
        /// value is narrowed to a byte.
        /// </summary>
        public DBChannelEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                UNITID = (Byte)Convert.ToInt64(nUnitID);
                PHYSICALNO = (Byte)Convert.ToInt64(dtRow["PHYSICALNO"]);
                OFFSETNO = (Byte)Convert.ToInt64(dtRow["OFFSETNO"]);
                CHAREA = (Byte)Convert.ToInt64(dtRow["CHAREA"]);
                CH = (Byte)Convert.ToInt64(dtRow["CH"]);
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Reads five bytes in the order Write emits them; the layout does not depend on
        /// nFileVersion.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            // The reader is not disposed, so the caller's stream stays open for the next record.
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            PHYSICALNO = br.ReadByte();
            OFFSETNO = br.ReadByte();
            CHAREA = br.ReadByte();
            CH = br.ReadByte();
        }

        /// <summary>
        /// The unit ID read from the stream is overwritten, so the imported record belongs to
        /// nDstUnitID.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            UNITID = (Byte)nDstUnitID;
        }

        /// <summary>
        /// Writes the five bytes Read expects, in the order UNITID, PHYSICALNO, OFFSETNO, CHAREA,
        /// CH.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(PHYSICALNO);
            bw.Write(OFFSETNO);
            bw.Write(CHAREA);
            bw.Write(CH);
        }
    }
}
