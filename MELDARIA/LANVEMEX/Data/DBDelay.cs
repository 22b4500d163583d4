/*
 * Keeps per-channel delay settings for the AudioBus and Output channel areas, one set per memory
 * number, in a nested dictionary keyed by memory number and channel area whose arrays are indexed
 * by channel minus one. RecreateDelayParam builds defaults, enabling channels up to the unit's
 * configured channel count. Store and LoadFromDataTable pull table rows into the dictionary, while
 * the three-argument Load writes dictionary values back into existing table rows. SaveToDbCommand
 * inserts one row per channel, and both Initialize (memory 1) and Save (file database) use it.
 * DBDelayEnt is the fixed-size binary record used for stream I/O and for conversion to and from
 * DBDelayParam.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Delayテーブル対応クラス
    /// </summary>
    internal class DBDelay : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged
    {
        #region フィールド関連

        /// <summary>
        /// Column names in table order. The insert format built from them takes the table name as
        /// argument 0 and then the values in this order, so the arguments in SaveToDbCommand must
        /// follow the same sequence.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {
		    "CHAREA", "CH", "ENABLED", "GROUPINGNO", "DELAY", "DELAYON"
        };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        // メモリーNo - CHAREA - CH - DelayParam　で管理する
        private Dictionary<int, Dictionary<CHAREA, DBDelayParam[]>> m_dicParam = new Dictionary<int, Dictionary<CHAREA, DBDelayParam[]>>();
        /// <summary>
        /// Shared by every instance and returned by reference from GetEditParams; it is filled once
        /// in the static constructor.
        /// </summary>
        private static List<DataParamType> m_lstEditParam = new List<DataParamType>();

        static DBDelay()
        {
            // CHAREA and CH are registered with true and the value columns DELAY and DELAYON with
            // false; ENABLED and GROUPINGNO are not offered at all.
            m_lstEditParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("DELAY", false, TypeCode.UInt16));
            m_lstEditParam.Add(new DataParamType("DELAYON", false, TypeCode.Byte));
        }

        #endregion

        #region コンストラクタ

        public DBDelay(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // Creates the table with the same column set that Save later writes into file
            // databases.
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        #endregion

        #region パブリックメソッド

        public void Initialize()
        {
            // Clearing first empties both the dictionary and the table, so every memory number is
            // rebuilt from defaults before fresh rows are inserted.
            Delete();
            foreach (int i in DataConst.MemoryEnumeration())
            {
                RecreateDelayParam(i);
            }

            //コミット
            SaveToDbCommand(1, Connection.CreateCommand());
        }

        public override void Delete()
        {
            // Drops every memory number's parameters as well as the table rows, so GetDelayParam
            // returns null until RecreateDelayParam or Initialize runs again.
            m_dicParam.Clear();
            Delete(TableName);
        }

        protected override int GetParamCount()
        {
            // Counts channels by enumerating them rather than reading a maximum. The result
            // matches the records Save(Stream) writes for a memory number built by
            // RecreateDelayParam; for example, 16 AudioBus plus 8 Output channels gives 24.
            int nCountInPort = 0;
            Action<CHAREA> calcPortInArea = (nChArea) =>
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    nCountInPort++;
                }
            };

            //出力と音響バスのみ
            calcPortInArea.Invoke(CHAREA.AudioBus);
            calcPortInArea.Invoke(CHAREA.Output);

            return nCountInPort;
        }

        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            // Objects that are not DBDelayEnt are ignored. The entity's byte channel area and
            // 1-based channel select the array slot to replace.
            DBDelayEnt ent = obj as DBDelayEnt;
            if (null != ent)
            {
                SetDelayParam(nMemoryArea, (CHAREA)ent.CHAREA, ent.CH, new DBDelayParam(ent));
            }
        }

        /// <summary>
        /// Copies the in-memory values of one memory number into the existing table rows, matching
        /// rows by channel area and channel. Rows are updated, never inserted, so the table must
        /// already hold them.
        /// </summary>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            // Unknown memory numbers are skipped rather than created.
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            // Both dictionaries are reused across iterations and each pass overwrites the same
            // keys, so every update matches one CHAREA/CH pair and sets all four value columns.
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            Dictionary<string, object> dicValue = new Dictionary<string, object>();
            foreach (CHAREA a in m_dicParam[nMemoryArea].Keys)
            {
                dicWhere["CHAREA"] = a;
                foreach (int ch in DataConst.MaxChannelEnumeration(a))
                {
                    DBDelayParam         param = GetDelayParam(nMemoryArea, a, ch);

                    dicWhere["CH"]       = ch;
                    // Booleans become 1 or 0 to match the integer columns.
                    dicValue["ENABLED"]    = param.m_bEnabled    ? 1 : 0;
                    dicValue["GROUPINGNO"] = param.m_nGroupingNo;
                    dicValue["DELAY"]    = param.m_nDelay;
                    dicValue["DELAYON"]  = param.m_bDelayOn  ? 1 : 0;

                    SetInt32Values(dicValue, dicWhere);
                }
            }
        }

        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            // Only areas present for this memory number are read, and channels without a matching
            // row keep their current objects.
            foreach (CHAREA a in m_dicParam[nMemoryArea].Keys)
            {
                // Filters the DataTable on the area's integer value.
                string where = string.Format("CHAREA = {0}", Convert.ToInt32(a));
                DataRow[] rows = dtSource.Select(where);
                foreach (DataRow dr in rows)
                {
                    int ch = Convert.ToInt32(dr["CH"]);
                    // Each matching row replaces the slot with a new object, so references held
                    // elsewhere to the old parameter no longer see later changes.
                    SetDelayParam(nMemoryArea, a, ch, new DBDelayParam(dr));
                }
            }
        }

        /// <summary>
        /// Reads every row of the live table back into the given memory number, the reverse
        /// direction of the three-argument Load.
        /// </summary>
        public override void Store(int nMemoryArea)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            String selectQ = String.Format("SELECT * FROM {0}", TableName);
            LoadFromDataTable(nMemoryArea, GetDataTable(TableName, selectQ));
        }

        /// <summary>
        /// Rebuilds defaults first, so channels with no row in the file database keep their default
        /// enabled state with zero delay and grouping.
        /// </summary>
        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            RecreateDelayParam(nMemoryArea);
            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName));
        }

        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            // Requires the memory number to exist in the dictionary; Save checks this before
            // calling.
            foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    DBDelayParam param = GetDelayParam(nMemoryArea, nChArea, nChannel);

                    // Writes one row per channel in enumeration order, with the area as its
                    // integer value and booleans stored as 1 or 0.
                    cmd.CommandText = String.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nChArea), nChannel, param.m_bEnabled ? 1 : 0, param.m_nGroupingNo, param.m_nDelay, param.m_bDelayOn ? 1 : 0);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            // Creates the table in the target file database before inserting. SQLite rejects
            // CREATE TABLE without an existence check, so the file must not already contain a
            // table of this name.
            cmdFile.CommandText = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        public override void Save(Stream ms, uint nFileVersion)
        {
            // For each memory number, writes a 4-byte count followed by 8-byte DBDelayEnt records
            // (six single bytes plus a two-byte delay).
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                byte[] b = BitConverter.GetBytes(GetParamCount());
                ms.Write(b, 0, b.Length);

                foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
                {
                    foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                    {
                        DBDelayParam      param = GetDelayParam(nMemoryArea, nChArea, nChannel);
                        // UnitID is stamped into each record so the unit it belongs to travels
                        // with the data.
                        DBDelayEnt entity = new DBDelayEnt(UnitID, nChArea, nChannel, param);
                        entity.Write(ms);
                    }
                }
            }
        }

        #region IRequireChannelInfoChanged メンバー

        /// <summary>
        /// Uses memory number 1's area list, then applies each change across every memory number
        /// via New and Free. With a configured count of 4, channels 1–4 are re-enabled with their
        /// values kept and higher channels are reset to disabled defaults.
        /// </summary>
        public void ChannelInfoChanged()
        {
            foreach (CHAREA a in m_dicParam[1].Keys)
            {
                int nDB = DataConfig.GetDB(UnitID).GetChannelNum(a);
                foreach (int ch in DataConst.MaxChannelEnumeration(a))
                {
                    if (ch <= nDB)
                    {
                        New(a, ch);
                    }
                    else
                    {
                        Free(a, ch);
                    }
                }
            }
        }

        public void New(CHAREA nChArea, int nChannel)
        {
            foreach (int i in DataConst.MemoryEnumeration())
            {
                DBDelayParam param = GetDelayParam(i, nChArea, nChannel);
                // Only the flag changes; the delay, grouping and switch values survive.
                param.m_bEnabled = true;
            }
        }

        public void Free(CHAREA nChArea, int nChannel)
        {
            foreach (int i in DataConst.MemoryEnumeration())
            {
                // Replaces the object rather than clearing the flag, so stored delay settings are
                // discarded.
                SetDelayParam(i, nChArea, nChannel, new DBDelayParam(false));
            }
        }

        #endregion

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override int[] GetEnabledRID()
        {
            // Collects the RIDs of table rows whose ENABLED column is 1, in the order
            // GetInt32Value yields them.
            List<int> rows = new List<int>();
            Dictionary<string, object> where = new Dictionary<string, object>();
            where["ENABLED"] = 1;
            foreach (int rid in GetInt32Value("RID", where))
            {
                rows.Add(rid);
            }

            return rows.ToArray();
        }

        public override Type GetDataType()
        {
            return typeof(DBDelayEnt);
        }

        public override void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            switch (nChArea)
            {
                case CHAREA.Output:
                case CHAREA.AudioBus:
                    // Only odd channels act: for channel 3 the values are copied into channel 4,
                    // while channel 4 does nothing. Other areas fall through with no effect.
                    if (1 == (nChannel & 1))
                    {
                        foreach (int i in DataConst.MemoryEnumeration())
                        {
                            DBDelayParam param = GetDelayParam(i, nChArea, nChannel);
                            // Copying happens per memory number and only where the odd channel is
                            // enabled; CopyTo also carries over the ENABLED flag.
                            if (null != param && param.m_bEnabled)
                            {
                                DBDelayParam newRightCh = GetDelayParam(i, nChArea, nChannel + 1);
                                param.CopyTo(newRightCh);
                            }
                        }
                    }
                    break;
            }
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// Returns null for an unknown memory number or area. Channels are 1-based, so channel 1
        /// reads index 0.
        /// </summary>
        private DBDelayParam GetDelayParam(int nMemoryArea, CHAREA nChArea, int nChannel)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return null;
            }
            if (!m_dicParam[nMemoryArea].ContainsKey(nChArea))
            {//存在してなくてもとりあえず返してみるかな。
                return null;
            }
            //内部Delay → 1～
            return m_dicParam[nMemoryArea][nChArea][nChannel - 1];
        }

        /// <summary>
        /// Unlike GetDelayParam it checks no keys, so the memory number and area must already
        /// exist.
        /// </summary>
        private void SetDelayParam(int nMemoryArea, CHAREA nChArea, int nChannel, DBDelayParam param)
        {
            //内部Delay → 1～
            m_dicParam[nMemoryArea][nChArea][nChannel - 1] = param;
        }

        private void RecreateDelayParam(int nMemoryArea)
        {
            // Replaces any existing entry, discarding earlier parameters for this memory number.
            m_dicParam[nMemoryArea] = new Dictionary<CHAREA, DBDelayParam[]>();

            //出力と音響バスのみ
            CreateDelayParam(nMemoryArea, CHAREA.AudioBus);
            CreateDelayParam(nMemoryArea, CHAREA.Output);
        }

        private void CreateDelayParam(int nMemoryArea, CHAREA nChArea)
        {
            // Channels up to the unit's configured count start enabled and the rest disabled. For
            // example, with a configured count of 6 and a maximum of 8, channels 1–6 are enabled
            // and 7–8 disabled. The array is sized to the area's maximum, so disabled channels
            // still have objects.
            int nMaxDB = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);
            if (!m_dicParam[nMemoryArea].ContainsKey(nChArea))
            {
                m_dicParam[nMemoryArea][nChArea] = new DBDelayParam[DataConst.GetMaxChannel(nChArea)];
            }

            bool enabled = false;
            //最大チャンネル分Delayパラメータクラスを設置
            foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
            {
                if (nChannel <= nMaxDB)
                {
                    enabled = true;
                }
                else
                {
                    enabled = false;
                }
                m_dicParam[nMemoryArea][nChArea][nChannel - 1] = new DBDelayParam(enabled);//内部Delay→ 1～
            }
        }

        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            // The where dictionary must carry CHAREA and CH. A missing parameter counts as the
            // same value.
            int nMemoryArea = nCurrentMemoryNo;
            CHAREA nChArea = (CHAREA)Convert.ToInt32(dicWhere["CHAREA"]);
            int nChannel = Convert.ToInt32(dicWhere["CH"]);
            DBDelayParam param = GetDelayParam(nMemoryArea, nChArea, nChannel);
            //該当なし。比較結果としてはkeepSafeとなる。
            if (null == param)
            {
                return ParamIdentify.Same;
            }

            // Verify compares only DELAYON and DELAY, so differences in ENABLED or GROUPINGNO
            // still report Same.
            if (!param.Verify(dicParam))
            {
                return ParamIdentify.DiffUnsafeArea;
            }
            return ParamIdentify.Same;
        }

        #endregion
    }

    /// <summary>
    /// Mutable per-channel settings held by reference in the dictionary, so changes made through
    /// GetDelayParam, New or SetStereoLink apply in place.
    /// </summary>
    public class DBDelayParam
    {
        public bool m_bEnabled;
        public int m_nGroupingNo;
        public bool m_bDelayOn;
        public uint m_nDelay;

        //CHを持たない場合のコンストラクタ
        public DBDelayParam(bool bEnabled)
        {
            // Other fields keep their defaults: grouping 0, switch off and delay 0.
            m_bEnabled = bEnabled;
        }

        public DBDelayParam(DataRow dr)
        {
            // Any nonzero ENABLED or DELAYON value becomes true.
            m_bEnabled = 0 != Convert.ToInt32(dr["ENABLED"]);
            m_nGroupingNo = Convert.ToInt32(dr["GROUPINGNO"]);
            m_bDelayOn = 0 != Convert.ToInt32(dr["DELAYON"]);
            m_nDelay = Convert.ToUInt32(dr["DELAY"]);
        }

        public DBDelayParam(DBDelayEnt entity)
        {
            m_bEnabled = 0 != entity.ENABLED;
            m_nGroupingNo = (int)Convert.ToInt64(entity.GROUPINGNO);
            m_bDelayOn = 0 != entity.DELAYON;
            // The delay is narrowed through ushort, matching the 16-bit DELAY field of the entity.
            m_nDelay = (ushort)Convert.ToInt64(entity.DELAY);
        }

        /// <summary>
        /// Copies all four fields into an existing object, so references to the target stay valid.
        /// </summary>
        public void CopyTo(DBDelayParam param)
        {
            param.m_bEnabled = m_bEnabled;
            param.m_nGroupingNo = m_nGroupingNo;
            param.m_bDelayOn = m_bDelayOn;
            param.m_nDelay = m_nDelay;
        }

        public bool Verify(Dictionary<string, object> dicParam)
        {
            if (m_bDelayOn != (0 != Convert.ToInt32(dicParam["DELAYON"])))
            {
                return false;
            }
            // The incoming DELAY is narrowed to ushort before comparing, so it is checked as a
            // 16-bit value like the stored one.
            if (m_nDelay != (ushort)Convert.ToInt64(dicParam["DELAY"]))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Delayのデータベース設定
    /// </summary>
    [Serializable]
    public class DBDelayEnt : DBEntity
    {
        /// <summary>
        /// Field order and widths here define the binary record: six bytes then a two-byte delay,
        /// eight bytes in total.
        /// </summary>
        public byte  UNITID;      //ユニットID : HAデータ受信時対象ユニット判定用
        public byte  CHAREA;      //CHエリア
        public byte  CH;          //CH番号
        public byte  ENABLED;     //パラメータ有効フラグ
        public byte  GROUPINGNO;  //グルーピング番号
        public byte  DELAYON;     //スイッチON/OFF
        public ushort DELAY;      //遅延時間

        public DBDelayEnt() { }

        public DBDelayEnt(UnitIDType nUnitID, CHAREA nChArea, int nChannel, DBDelayParam param)
        {
            UNITID      = (byte)nUnitID;
            CHAREA      = (byte)nChArea;
            // Channel and grouping are narrowed to byte, so values outside 0–255 do not keep their
            // value.
            CH          = (byte)nChannel;
            ENABLED     = (byte)(param.m_bEnabled ? 1 : 0);
            GROUPINGNO  = (byte)param.m_nGroupingNo;
            DELAYON     = (byte)(param.m_bDelayOn ? 1 : 0);
            DELAY       = (ushort)param.m_nDelay;
        }

        public DBDelayEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            // Conversion failures are logged before being rethrown to the caller.
            try
            {
                UNITID = (byte)Convert.ToInt64(nUnitID);
                CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
                CH     = (byte)Convert.ToInt64(dtRow["CH"]);
                ENABLED = (byte)Convert.ToInt64(dtRow["ENABLED"]);
                GROUPINGNO = (byte)Convert.ToInt64(dtRow["GROUPINGNO"]);
                DELAYON = (byte)Convert.ToInt64(dtRow["DELAYON"]);
                DELAY = (ushort)Convert.ToInt64(dtRow["DELAY"]);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public override void Read(Stream ms, uint nFileVersion)
        {
            // Reads the fields in the same order Write emits them, so changing one method requires
            // changing the other.
            BinaryReader br = new BinaryReader(ms);
            UNITID     = br.ReadByte();
            CHAREA     = br.ReadByte();
            CH         = br.ReadByte();
            ENABLED    = br.ReadByte();
            GROUPINGNO = br.ReadByte();
            DELAYON    = br.ReadByte();
            DELAY      = br.ReadUInt16();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            // Reads the record and then replaces the unit id with the destination unit, so
            // imported data belongs to the receiving unit.
            this.Read(ms, nFileVersion);
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter bwText = new BinaryWriter(ms);
            bwText.Write(UNITID);
            bwText.Write(CHAREA);
            bwText.Write(CH);
            bwText.Write(ENABLED);
            bwText.Write(GROUPINGNO);
            bwText.Write(DELAYON);
            // BinaryWriter writes the ushort DELAY as two little-endian bytes.
            bwText.Write(DELAY);
        }
    }
}
