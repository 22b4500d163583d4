/*
 * Keeps the sub-in fader settings of every audio bus channel: enabled flag, fader position and
 * on/off. They live both in a database table of live values and in an in-memory cache with one
 * array per memory area. Store copies the table into a memory area, Load writes a memory area back
 * to the table, and the file and stream methods export or import the cached areas.
 * ChannelInfoChanged, New and Free follow the configured sub-in channel count: channels up to that
 * count are enabled and the rest are reset. Arrays are indexed by channel minus one, so channels
 * are numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Data.Common;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// サブイン・フェーダー
    /// </summary>
    class DBSubInFader : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged
    {
        /// <summary>
        /// Column order here fixes the order of the values passed to the insert format in
        /// SaveToDbCommand.
        /// </summary>
        static readonly string[] aryCreateTableFormat = 
        {
            "CH",           // チャンネル
            "ENABLED",      // 使用/未使用 
            "FADER",        // フェーダー位置 -750～120/-65.0～+12.0 dB
            "FADERON",      // ON/OFF         
        };

        static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Shared static list returned as is by GetEditParams, so a change made by a caller affects
        /// every instance.
        /// </summary>
        static List<DataParamType> m_lstEditParam = null;

        /// <summary>
        /// Maps a memory area number to an array of length
        /// DataConst.GetMaxChannel(CHAREA.AudioBus); methods that check the key return quietly for
        /// areas without an array, while SetSubInFaderParam throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, DBSubInFaderParam[]> m_dicParam = new Dictionary<int, DBSubInFaderParam[]>();

        public DBSubInFader(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        static DBSubInFader()
        {
            m_lstEditParam = new List<DataParamType>();

            m_lstEditParam.Add(new DataParamType("CH",      true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("FADERON", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("FADER",   false, TypeCode.Int16));
        }

        /// <summary>
        /// テーブルを初期化
        /// </summary>
        public void Initialize()
        {
            // Clears both the cache and the table before rebuilding, so nothing from earlier
            // settings survives.
            Delete();

            foreach (var nMemoryArea in DataConst.MemoryEnumeration())
            {
                RecreateSubInFaderParam(nMemoryArea);
            }

            // Only memory area 1 is written into the live table, so area 1 must be among
            // DataConst.MemoryEnumeration.
            SaveToDbCommand(
                1, Connection.CreateCommand());
        }

        public override void Delete()
        {
            m_dicParam.Clear();
            Delete(TableName);
        }

        /// <summary>
        /// Counts the audio bus channels; the stream writer puts this count before each area's
        /// entries.
        /// </summary>
        protected override int GetParamCount()
        {
            var nCount = 0;

            foreach (var nChannel in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                ++nCount;
            }

            return nCount;
        }

        /// <summary>
        /// データをDB追加する
        /// </summary>
        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            // Objects of other types are ignored; CH selects the array slot, so it must lie
            // between 1 and the channel count.
            var ent = obj as DBSubInFaderEnt;
            if (ent != null)
            {
                this.SetSubInFaderParam(nMemoryArea, ent.CH, new DBSubInFaderParam(ent));
            }
        }
        
        /// <summary>
        /// パラメーターのロード
        /// </summary>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;
            var dicColumnWhere = new Dictionary<string, object>();
            var dicColumnValue = new Dictionary<string, object>();

            // Copies the cached area into the table one row at a time, matching on CH; the two
            // dictionaries are reused and overwritten for each channel.
            foreach (var nChannel in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                var param = this.GetSubInFaderParam(nMemoryArea, nChannel);

                dicColumnWhere["CH"] = nChannel;
                dicColumnValue["ENABLED"] = param.m_bEnabled ? 1 : 0;
                dicColumnValue["FADER"] = param.m_nFader;
                dicColumnValue["FADERON"]
                    = param.m_bFaderOn ? 1 : 0;
                SetInt32Values(dicColumnValue, dicColumnWhere);
            }
        }

        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;

            // A row whose CH is out of range throws IndexOutOfRangeException; channels absent from
            // the table keep their previous cached values.
            var rows = dtSource.Select();
            foreach (var row in rows)
            {
                var nChannel = Convert.ToInt32(row["CH"]);
                SetSubInFaderParam(nMemoryArea, nChannel, new DBSubInFaderParam(row));
            }
        }

        /// <summary>
        /// ユニットからメモリへ保存(ストア)
        /// </summary>
        public override void Store(int nMemoryArea)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;
            // Reads every row of the live table, so the memory area becomes a copy of the current
            // unit settings.
            var sCommandText = string.Format("SELECT * FROM {0}", TableName);
            LoadFromDataTable(nMemoryArea, this.GetDataTable(TableName, sCommandText));
        }

        /// <summary>
        /// ファイルから復元(インポート)する
        /// </summary>
        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // Resets the area to defaults first, so channels missing from the file get the enabled
            // state given by the current sub-in channel count and default values.
            RecreateSubInFaderParam(nMemoryArea);
            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName));
        }

        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            // One INSERT per channel, with values in the column order CH, ENABLED, FADER, FADERON
            // and the booleans written as 1 or 0.
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                var ent = GetSubInFaderParam(nMemoryArea, nChannel);
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName,
                    nChannel,
                    (ent.m_bEnabled ? 1 : 0), ent.m_nFader, 
                    ent.m_bFaderOn ? 1 : 0);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ファイルへ保存(エクスポート)する
        /// </summary>
        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;
            // CREATE TABLE without IF NOT EXISTS fails if the export file already has this table.
            cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName,
                DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        public override void Save(Stream ms, uint nFileVersion)
        {
            // Layout per area: a 4-byte channel count from BitConverter in machine byte order,
            // then one entry per channel; the memory area number is not written, and areas follow
            // the dictionary's key order.
            foreach (var nMemoryArea in m_dicParam.Keys)
            {
                byte[] bytes = BitConverter.GetBytes(GetParamCount());
                ms.Write(bytes, 0, bytes.Length);

                foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
                {
                    var param = GetSubInFaderParam(nMemoryArea, nChannel);
                    var ent = new DBSubInFaderEnt(this.UnitID, nChannel, param);
                    ent.Write(ms);
                }
            }
        }

        public void ChannelInfoChanged()
        {
            // Example with 4 sub-in channels and 8 bus channels: channels 1 to 4 are enabled and 5
            // to 8 are reset in every memory area.
            var nChannelNum = DataConfig.GetDB(UnitID).GetSubInChannelNum();
            foreach (var nChannel in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                if (nChannel <= nChannelNum)
                {
                    New(nChannel);
                }
                else
                {
                    Free(nChannel);
                }
            }
        }

        /// <summary>
        /// Only sets the flag, so fader values already in the cache are kept; every memory area
        /// must have an array.
        /// </summary>
        public void New(int nChannel)
        {    
            foreach (var nMemoryArea in DataConst.MemoryEnumeration())
            {
                var param = GetSubInFaderParam(nMemoryArea, nChannel);
                param.m_bEnabled = true;
            }
        }

        /// <summary>
        /// Replaces the entry with a disabled default, discarding its fader values in every memory
        /// area.
        /// </summary>
        public void Free(int nChannel)
        {    
            foreach (var nMemoryArea in DataConst.MemoryEnumeration())
            {
                SetSubInFaderParam(nMemoryArea, nChannel, new DBSubInFaderParam(false));
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        /// <summary>
        /// Collects the RID of every table row whose ENABLED column is 1.
        /// </summary>
        public override int[] GetEnabledRID()
        {
            var lstRID = new List<int>();

            var dicWhere = new Dictionary<string, object>();
            dicWhere["ENABLED"] = 1;     // 使用

            var rows = this.GetInt32Value("RID", dicWhere);

            foreach (var row in rows)
            {
                lstRID.Add(row);
            }

            return lstRID.ToArray();
        }

        #region IRequireStereoLink メンバ

        public override void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            // Only odd (left) audio bus channels act as the source, and each copies to the next
            // channel: channel 3 copies to 4.
            if (nChArea != CHAREA.AudioBus) return;
            if ((nChannel & 1) != 1) /* Lchを選択 */ return;

            foreach (var nMemoryArea in DataConst.MemoryEnumeration())
            {
                var param_p = GetSubInFaderParam(nMemoryArea, nChannel);
                // Copies the fader position and on state, not the enabled flag, and only in memory
                // areas where the left channel is enabled.
                if (param_p != null && param_p.m_bEnabled == true)
                {
                    var param_m = GetSubInFaderParam(nMemoryArea, nChannel + 1);
                    param_m.m_nFader = param_p.m_nFader;
                    param_m.m_bFaderOn = param_p.m_bFaderOn;
                }
            }
        }
	    #endregion
        
        #region 非公開メソッド

        private DBSubInFaderParam GetSubInFaderParam(int nMemoryArea, int nChannel)
        {
            // Returns null for an uncached area; channel 0, or a channel past the maximum, throws
            // IndexOutOfRangeException.
            if (!m_dicParam.ContainsKey(nMemoryArea)) return null;
            return this.m_dicParam[nMemoryArea][nChannel - 1];
        }

        private void SetSubInFaderParam(int nMemoryArea, int nChannel, DBSubInFaderParam param)
        {
            this.m_dicParam[nMemoryArea][nChannel - 1] = param;
        }

        private void RecreateSubInFaderParam(int nMemoryArea)
        {
            // A fresh array replaces any previous one, so earlier values for the area are lost.
            m_dicParam[nMemoryArea] = new DBSubInFaderParam[DataConst.GetMaxChannel(CHAREA.AudioBus)];
            var nChannelNum = DataConfig.GetDB(UnitID).GetSubInChannelNum();
            bool bChannelEnabled = false;

            foreach (var nChannel in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                if (nChannel <= nChannelNum)
                {
                    bChannelEnabled = true;
                }
                else
                {
                    bChannelEnabled = false;
                }
                m_dicParam[nMemoryArea][nChannel - 1] = new DBSubInFaderParam(bChannelEnabled);
            }
        }

        public override Type GetDataType()
        {
            return typeof(DBSubInFaderEnt);
        }

        /// <summary>
        /// Compares the requested values with the cached entry of the current memory area: a
        /// mismatch reports DiffUnsafeArea, while a match or an uncached area reports Same.
        /// </summary>
        protected override ParamIdentify HasSameValue(
            Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            var nMemoryArea = nCurrentMemoryNo;
            var nChannel = Convert.ToInt32(dicWhere["CH"]);

            var param = GetSubInFaderParam(nMemoryArea, nChannel);
            if (param == null) return ParamIdentify.Same;
            if (param.Verify(dicParam) == false) return ParamIdentify.DiffUnsafeArea;
            return ParamIdentify.Same;
        }
        #endregion
    }
}
