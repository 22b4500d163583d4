/*
 * Manages per-channel input trim settings (enabled flag, grouping number, gain, polarity). They
 * are cached in `m_dicParam` as one array per memory area, with channel n at index n-1.
 * `Initialize`, `Load` from file, and `Attach` fill the cache. `Store` refreshes it from the live
 * table, while `Load(area, bool, bool)` pushes it back as per-channel updates. `Save` writes it to
 * a file database or, through `DBTrimEnt`, to a binary stream. Most per-area methods return early
 * until `RecreateTrimParam` has created that area.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBTrim
        : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged
    {
        /// <summary>
        /// Table column order; `SaveToDbCommand` passes its format arguments in exactly this order
        /// after the table name.
        /// </summary>
        private static readonly string[] aryCreateTableFormat
            = { "CH", "ENABLED", "GROUPINGNO", "GAIN", "POLARITY" };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        /// <summary>
        /// Lists `CH`, `POLARITY` and `GAIN` only; `CH` alone is flagged true.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;

        /// <summary>
        /// Key is the memory area, value is an array sized `GetMaxChannel(CHAREA.Input)` indexed by
        /// channel-1; only `RecreateTrimParam` creates entries.
        /// </summary>
        private Dictionary<int, DBTrimParam[]> m_dicParam
            = new Dictionary<int, DBTrimParam[]>();

        public DBTrim(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        static DBTrim()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("POLARITY", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("GAIN", false, TypeCode.Int16));
        }

        #region //IRequireInitialize用

        public void Initialize()
        {
            // `Delete` empties the cache, so every area must be rebuilt afterwards before anything
            // can be read or saved.
            Delete();

            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                RecreateTrimParam(nMemoryArea);
            }

            // Only memory area 1 is written into the live table, using a fresh command on this
            // connection.
            SaveToDbCommand(1, Connection.CreateCommand());
        }

        #endregion

        public override void Delete()
        {
            // After clearing, `Load`, `Store` and `Save(area, cmd)` return early for every area
            // until `RecreateTrimParam` runs again.
            m_dicParam.Clear();
            Delete(TableName);
        }

        /// <summary>
        /// Counts by walking the channel enumeration, so the result matches the number of records
        /// `Save(Stream)` writes per area.
        /// </summary>
        protected override int GetParamCount()
        {
            int nCount = 0;

            foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                nCount++;
            }

            return nCount;
        }

        #region //TAKE

        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            // Objects that are not `DBTrimEnt` are ignored; `entity.CH` is 1-based and replaces
            // that channel's slot, and an area missing from `m_dicParam` makes the dictionary
            // indexer throw `KeyNotFoundException`.
            DBTrimEnt entity = obj as DBTrimEnt;

            if (entity != null)
                SetTrimParam(nMemoryArea, entity.CH, new DBTrimParam(entity));
        }

        #endregion

        #region //DBから

        /// <summary>
        /// パラメタを再取得する
        /// </summary>
        /// <param name="nMemoryArea"></param>
        /// <param name="bReloadAll"></param>
        /// <param name="bIsChangeSafeEnabled"></param>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            // Despite the name, this copies the cache into the table: one `SetInt32Values` update
            // per channel with `CH` as the only condition.
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;

            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();

            DBTrimParam param;
            foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                param = GetTrimParam(nMemoryArea, nCh);

                // Both dictionaries are reused across iterations; each pass overwrites the same
                // keys, so no values from the previous channel remain.
                dicWhere["CH"] = nCh;

                // Booleans are stored as 1/0 integers in the table.
                dicParam["ENABLED"] = (param.m_bEnabled) ? 1 : 0;
                dicParam["GROUPINGNO"] = param.m_nGroupingNo;
                dicParam["GAIN"] = param.m_nGain;
                dicParam["POLARITY"] = (param.m_bPolarityOn) ? 1 : 0;

                SetInt32Values(dicParam, dicWhere);
            }
        }

        /// <summary>
        /// Each row's `CH` chooses the slot it replaces. Channels with no row keep their current
        /// values, and a `CH` outside 1..max channels throws `IndexOutOfRangeException`.
        /// </summary>
        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;

            DataRow[] drs = dtSource.Select();

            int nCh;
            foreach (DataRow dr in drs)
            {
                //chの読込
                nCh = Convert.ToInt32(dr["CH"]);

                //読込
                SetTrimParam(nMemoryArea, nCh, new DBTrimParam(dr));
            }
        }

        public override void Store(int nMemoryArea)
        {
            // Reads the entire table, not just one channel, and overwrites the cached entries for
            // this area.
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;

            //必要項目すべて
            string sqlQuery = string.Format("SELECT * FROM {0}", TableName);

            this.LoadFromDataTable(
                nMemoryArea
                , GetDataTable(TableName, sqlQuery));
        }

        #endregion

        #region //ファイルから

        /// <summary>
        /// DB用のDataTableをここでコンバートしていると(CONFIG.NEWはDBを再作成していない)、
        /// 外部モジュール版コンフィグファイルから作られた外部モジュール用DBの
        /// CHの位置が、内部用のコンフィグファイル編集モードの編集並びに影響するため、
        /// Loadメソッドでコンバートできるよう、メソッドを改めている。
        /// </summary>
        /// <param name="nMemoryArea"></param>
        /// <param name="cmdFile"></param>
        /// <param name="dbConfig"></param>
        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // Rebuilding first means channels absent from the file keep defaults: enabled up to
            // the current channel count, all other fields zero.
            RecreateTrimParam(nMemoryArea);

            this.LoadFromDataTable(
                nMemoryArea
                , DBHelper.GetDataTable(Select(cmdFile), TableName));
        }


        #endregion

        /// <summary>
        /// Issues one INSERT per channel, reusing the same command object and replacing its text
        /// each time; the caller owns the command and any transaction.
        /// </summary>
        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            DBTrimParam param;
            foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                param = GetTrimParam(nMemoryArea, nCh);

                cmd.CommandText = string.Format(
                    sInsertRecordFormat
                    , TableName
                    , nCh
                    , (param.m_bEnabled) ? 1 : 0
                    , param.m_nGroupingNo
                    , param.m_nGain
                    , (param.m_bPolarityOn) ? 1 : 0);

                cmd.ExecuteNonQuery();
            }
        }

        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;

            // A plain `CREATE TABLE` fails in SQLite if the table already exists, so the target
            // file database must not contain this table yet.
            cmdFile.CommandText = string.Format(
                "CREATE TABLE {0} ({1})",
                TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            this.SaveToDbCommand(
                nMemoryArea, cmdFile);
        }

        /// <summary>
        /// The stream layout repeats per area in dictionary key order: a 4-byte `Int32` count from
        /// `BitConverter` in machine byte order, then one 7-byte `DBTrimEnt` per channel. For
        /// example, 8 channels give 4 + 8×7 = 60 bytes per area.
        /// </summary>
        public override void Save(Stream ms, uint nFileVersion)
        {
            byte[] byDest;

            DBTrimParam param;
            DBTrimEnt entity;
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                //[1]:DataNum
                byDest = BitConverter.GetBytes(this.GetParamCount());
                ms.Write(byDest, 0, byDest.Length);

                foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
                {
                    param = GetTrimParam(nMemoryArea, nCh);

                    entity = new DBTrimEnt(UnitID, nCh, param);
                    entity.Write(ms);
                }
            }
        }

        #region //コンフィグ版用
        //チャンネルの増減に呼ばれるメソッド
        public void ChannelInfoChanged()
        {
            // Example: if the configured input count is 4, channels 1–4 get `New` and keep their
            // gain, grouping and polarity. Channels 5..max get `Free` and are reset to disabled
            // with zero values.
            int nChNum = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.Input);

            foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                if (nCh <= nChNum)
                    this.New(nCh);
                else
                    this.Free(nCh);
            }
        }

        /// <summary>
        /// 新規チャンネルを追加時に呼ばれるメソッド
        /// </summary>
        /// <param name="nChannel"></param>
        public void New(int nChannel)
        {
            // Only sets the enabled flag; `GetTrimParam` returns null for an area missing from the
            // cache, which makes the assignment throw `NullReferenceException`.
            DBTrimParam param;
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                param = GetTrimParam(nMemoryArea, nChannel);

                param.m_bEnabled = true;
            }
        }

        /// <summary>
        /// チャンネルを未使用にしたときに呼ばれるメソッド
        /// </summary>
        /// <param name="nChannel"></param>
        public void Free(int nChannel)
        {
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                // A fresh `DBTrimParam(false)` replaces the slot, so grouping, gain and polarity
                // return to 0.
                SetTrimParam(nMemoryArea, nChannel, new DBTrimParam(false));
            }
        }
        #endregion

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override int[] GetEnabledRID()
        {
            // Reads from the table, not the cache, so the result reflects the last write to the
            // table rather than unsaved cache changes.
            List<int> lstResault = new List<int>();

            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["ENABLED"] = 1;

            int[] nRIDs = base.GetInt32Value("RID", dicWhere);
            foreach (int nRID in nRIDs)
            {
                lstResault.Add(nRID);
            }

            return lstResault.ToArray();
        }

        public override Type GetDataType()
        {
            return typeof(DBTrimEnt);
        }

        public override void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            // Acts only on odd input channels (1, 3, 5, …): for example, channel 3 copies its
            // grouping, gain and polarity to channel 4 in every area where channel 3 is enabled.
            // Channel 4's enabled flag is left as it is.
            if (nChArea == CHAREA.Input && (nChannel & 1) == 1)
            {
                DBTrimParam param;
                DBTrimParam paramOther;

                foreach (int nMemoryArea in DataConst.MemoryEnumeration())
                {
                    param = GetTrimParam(nMemoryArea, nChannel);

                    if (param != null && param.m_bEnabled)
                    {
                        paramOther = GetTrimParam(nMemoryArea, nChannel + 1);

                        paramOther.m_nGroupingNo = param.m_nGroupingNo;
                        paramOther.m_nGain = param.m_nGain;
                        paramOther.m_bPolarityOn = param.m_bPolarityOn;
                    }
                }
            }
        }        

        #region //TrimParam操作

        /// <summary>
        /// Channel numbers are 1-based; null means the memory area has not been created.
        /// </summary>
        DBTrimParam GetTrimParam(int nMemoryArea, int nChannel)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return null;

            return this.m_dicParam[nMemoryArea][nChannel - 1];
        }

        /// <summary>
        /// No area check here: an unknown area throws `KeyNotFoundException` from the dictionary
        /// indexer.
        /// </summary>
        void SetTrimParam(int nMemoryArea, int nChannel, DBTrimParam param)
        {
            this.m_dicParam[nMemoryArea][nChannel - 1] = param;
        }

        #endregion

        #region //Memoryの初期化
        /// <summary>
        /// Memoryの初期化
        /// </summary>
        /// <param name="nMemoryArea"></param>
        private void RecreateTrimParam(int nMemoryArea)
        {
            // Replaces any existing array for the area. Example: with max 8 and a configured count
            // of 6, channels 1–6 are enabled and 7–8 disabled, all with zero grouping, gain and
            // polarity.
            this.m_dicParam[nMemoryArea] = new DBTrimParam[DataConst.GetMaxChannel(CHAREA.Input)];

            //チャンネル分
            int nChNum = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.Input);

            bool bEnabled = false;
            foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                if (nCh <= nChNum)
                    bEnabled = true;
                else
                    bEnabled = false;

                this.m_dicParam[nMemoryArea][nCh - 1] = new DBTrimParam(bEnabled);
            }
        }

        #endregion

        #region //DataParamCheckerへ
        /// <summary>
        /// An area not in the cache counts as `Same`; otherwise only `GAIN` and `POLARITY` are
        /// compared through `Verify`, and a mismatch reports `DiffUnsafeArea`. `dicWhere` must
        /// contain `CH`.
        /// </summary>
        protected override ParamIdentify HasSameValue(
            Dictionary<string, object> dicParam,
            Dictionary<string, object> dicWhere,
            int nCurrentMemoryNo)
        {
            int nMemoryNo = nCurrentMemoryNo;
            int nCh = Convert.ToInt32(dicWhere["CH"]);

            DBTrimParam param = GetTrimParam(nMemoryNo, nCh);

            if (param == null)
                return ParamIdentify.Same;

            if (!param.Verify(dicParam))
                return ParamIdentify.DiffUnsafeArea;

            return ParamIdentify.Same;
        }
        #endregion
    }

    /// <summary>
    /// In-memory form of one channel's trim; fields left unset by the bool constructor default to
    /// 0/false.
    /// </summary>
    public class DBTrimParam
    {
        public bool m_bEnabled;

        public int m_nGroupingNo;
        public int m_nGain;
        public bool m_bPolarityOn;

        public DBTrimParam(bool bEnabled)
        {
            m_bEnabled = bEnabled;
        }

        public DBTrimParam(DataRow dr)
        {
            // Any nonzero column value reads as true.
            m_bEnabled = (Convert.ToInt32(dr["ENABLED"]) == 0) ? false : true;
            m_nGroupingNo = Convert.ToInt32(dr["GROUPINGNO"]);
            m_nGain = Convert.ToInt32(dr["GAIN"]);
            m_bPolarityOn = (Convert.ToInt32(dr["POLARITY"]) == 0) ? false : true;
        }

        public DBTrimParam(DBTrimEnt entity)
        {
            m_bEnabled = (entity.ENABLED == 0) ? false : true;
            m_nGroupingNo = (int)Convert.ToInt64(entity.GROUPINGNO);
            m_nGain = (int)Convert.ToInt64(entity.GAIN);
            m_bPolarityOn = (entity.POLARITY == 0) ? false : true;
        }

        /// <summary>
        /// Expects `GAIN` and `POLARITY` keys in `dicParam`; a missing key throws
        /// `KeyNotFoundException`.
        /// </summary>
        public bool Verify(Dictionary<string, object> dicParam)
        {
            if (this.m_nGain != Convert.ToInt32(dicParam["GAIN"]))
                return false;

            if (m_bPolarityOn != (Convert.ToInt32(dicParam["POLARITY"]) == 0) ? false : true)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Binary record of exactly 7 bytes; `Read` and `Write` must keep the same field order and
    /// types.
    /// </summary>
    [Serializable]
    public class DBTrimEnt : DBEntity
    {
        public byte UNITID;
        public byte CH;
        public byte ENABLED;
        public byte GROUPINGNO;
        public Int16 GAIN;
        public byte POLARITY;

        #region //コンストラクタ
        public DBTrimEnt() { }

        /// <summary>
        /// The narrowing casts wrap out-of-range values in an unchecked context; for example, a
        /// gain of 40000 becomes -25536 as `Int16`.
        /// </summary>
        public DBTrimEnt(UnitIDType nUnitID, int nChannel, DBTrimParam param)
        {
            this.UNITID = (byte)nUnitID;
            this.CH = (byte)nChannel;
            this.ENABLED = (byte)((param.m_bEnabled) ? 1 : 0);
            this.GROUPINGNO = (byte)param.m_nGroupingNo;
            this.GAIN = (Int16)param.m_nGain;
            this.POLARITY = (byte)((param.m_bPolarityOn) ? 1 : 0);
        }

        public DBTrimEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                this.UNITID = (byte)Convert.ToInt64(nUnitID);
                this.CH = (byte)Convert.ToInt64(dtRow["CH"]);
                this.ENABLED = (byte)Convert.ToInt64(dtRow["ENABLED"]);
                this.GROUPINGNO = (byte)Convert.ToInt64(dtRow["GROUPINGNO"]);
                this.GAIN = (Int16)Convert.ToInt64(dtRow["GAIN"]);

                // Polarity values other than 0 or 1 are stored as 0; any conversion failure is
                // logged and then rethrown.
                byte byWork = (byte)Convert.ToInt64(dtRow["POLARITY"]);
                if (byWork == 0 || byWork == 1)
                    this.POLARITY = byWork;
                else
                    this.POLARITY = 0;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        public override void Read(Stream ms, uint nFileVersion)
        {
            // The reader is not disposed, so `ms` stays open and positioned for the next record.
            BinaryReader br = new BinaryReader(ms);

            this.UNITID = br.ReadByte();
            this.CH = br.ReadByte();
            this.ENABLED = br.ReadByte();
            this.GROUPINGNO = br.ReadByte();
            this.GAIN = br.ReadInt16();
            this.POLARITY = br.ReadByte();
        }



        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            // Reads the record as written, then rebinds it to the destination unit by replacing
            // `UNITID`.
            Read(ms, nFileVersion);

            this.UNITID = (byte)nDstUnitID;
        }


        public override void Write(Stream ms)
        {
            // `BinaryWriter` writes `GAIN` in little-endian order; the writer is not disposed, so
            // the caller's stream stays open.
            BinaryWriter bw = new BinaryWriter(ms);

            bw.Write(this.UNITID);
            bw.Write(this.CH);
            bw.Write(this.ENABLED);
            bw.Write(this.GROUPINGNO);
            bw.Write(this.GAIN);
            bw.Write(this.POLARITY);
        }
    }
}
