/*
 * Keeps the per-channel FBS mode settings of the audio buses (enabled flag, dynamic mode, ratio)
 * for each memory area and moves them between that cache, the live table, project files and binary
 * streams. Store copies the table into an area, Load copies an area back into the table, and the
 * file and stream overloads save or rebuild areas. Channel configuration decides which channels
 * are enabled, and DBFBSModeEnt is the five-byte record form used for streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Data.Common;
using System.Data.SQLite;

using System.IO;

using MELDARIA.WPFHelper;


namespace MELDARIA.LANVEMEX.Data
{
    internal class DBFBSMode : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged, IRequireNewFree
    {
        private static readonly string[] aryCreateTableFormat = { "CH", "ENABLED", "DYNAMICMODE", "RATIO" };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Maps a memory area number to an array in which slot 0 holds channel 1; every indexing
        /// method assumes the area key exists and the channel lies within the maximum audio bus
        /// range.
        /// </summary>
        private Dictionary<int, DBFBSModeParam[]> m_dicParam = new Dictionary<int, DBFBSModeParam[]>();

        public DBFBSMode(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// Rebuilds defaults for every memory area from the channel configuration, then writes only
        /// memory area 1 into the table, so the live table starts out matching area 1.
        /// </summary>
        public void Initialize()
        {
            Delete();
            foreach (int i in DataConst.MemoryEnumeration())
            {
                RecreateFBSModeParam(i);
            }
            SaveToDbCommand(1, Connection.CreateCommand());
        }

        /// <summary>
        /// Clears the cache together with the table, so afterwards Load, Store and Save return at
        /// once for any area until RecreateFBSModeParam runs again.
        /// </summary>
        public override void Delete()
        {
            m_dicParam.Clear();
            Delete(TableName);
        }

        /// <summary>
        /// Counts channel areas by walking the enumeration; the stream save writes this count
        /// before each area.
        /// </summary>
        protected override int GetParamCount()
        {
            int num = 0;
            foreach (ChannelAreaInfo cai in ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.AudioBus))
            {
                ++num;
            }
            return num;
        }

        /// <summary>
        /// Objects that are not a DBFBSModeEnt are ignored; the entity's CH selects the slot, so CH
        /// must be at least 1 and the area must already be cached.
        /// </summary>
        public override void Attach(int nMemoryArea, DbCommand cmd, Object obj)
        {
            DBFBSModeEnt dBFBSModeEnt = obj as DBFBSModeEnt;
            if (dBFBSModeEnt == null)
            {
                return;
            }

            this.SetFBSModeParam(nMemoryArea, dBFBSModeEnt.CH, new DBFBSModeParam(dBFBSModeEnt));
        }

        /// <summary>
        /// Pushes the cached area into the table with one SetInt32Values call per channel, using CH
        /// as the condition; the two flag arguments play no part here.
        /// </summary>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            Dictionary<string, Object> dicWhere = new Dictionary<string, object>();
            Dictionary<string, Object> dicParam = new Dictionary<string, object>();
            DBFBSModeParam param;
            foreach (int i in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                param = GetFBSModeParam(nMemoryArea, i);
                dicWhere["CH"] = i;
                dicParam["ENABLED"] = param.m_bEnabled ? 1 : 0;
                dicParam["DYNAMICMODE"] = param.m_nDynamicMode;
                dicParam["RATIO"] = param.m_nRatio;
                SetInt32Values(dicParam, dicWhere);
            }
        }

        /// <summary>
        /// Each row of the source replaces the cached settings of the channel named in its CH
        /// column.
        /// </summary>
        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            DataRow[] drs = dtSource.Select();
            int nCH;
            foreach (DataRow dr in drs)
            {
                nCH = Convert.ToInt32(dr["CH"]);
                SetFBSModeParam(nMemoryArea, nCH, new DBFBSModeParam(dr));
            }
        }

        /// <summary>
        /// Reads the whole live table back into the cache for this area, the reverse of Load.
        /// </summary>
        public override void Store(int nMemoryArea)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            string sSQL = String.Format("SELECT * FROM {0}", TableName);
            this.LoadFromDataTable(nMemoryArea, GetDataTable(TableName, sSQL));
        }

        /// <summary>
        /// Unlike the other overloads, this one creates the area first, so loading a file works for
        /// areas that were never cached; defaults from the channel configuration are then
        /// overwritten by the file's rows.
        /// </summary>
        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            RecreateFBSModeParam(nMemoryArea);
            this.LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName));
        }

        /// <summary>
        /// Inserts one row per channel of the maximum audio bus range, with no area check, so
        /// callers must make sure the area is cached.
        /// </summary>
        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            DBFBSModeParam FBSModeParam;
            foreach (int nCH in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                FBSModeParam = GetFBSModeParam(nMemoryArea, nCH);
                cmd.CommandText = String.Format(sInsertRecordFormat, 
                    TableName,
                    nCH, 
                    FBSModeParam.m_bEnabled ? 1 : 0, 
                    FBSModeParam.m_nDynamicMode, 
                    FBSModeParam.m_nRatio);
                cmd.ExecuteNonQuery();
            }
        }

        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            // The table is created in the target file before the inserts, so the file must not
            // already contain a table of this name.
            cmdFile.CommandText = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();
            this.SaveToDbCommand(nMemoryArea, cmdFile);
        }

        /// <summary>
        /// For each cached area, writes a 4-byte count from GetParamCount followed by one 5-byte
        /// record per channel; areas follow the dictionary's key order and carry no area number of
        /// their own.
        /// </summary>
        public override void Save(Stream ms, UInt32 nFileVersion)
        {
            byte[] b;
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                b = BitConverter.GetBytes(this.GetParamCount());
                ms.Write(b, 0, b.Length);
                foreach (int nCH in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
                {
                    DBFBSModeParam FBSModeParam = GetFBSModeParam(nMemoryArea, nCH);
                    DBFBSModeEnt FBSModeEntity = new DBFBSModeEnt(UnitID, nCH, FBSModeParam);
                    FBSModeEntity.Write(ms);
                }
            }
        }

        /// <summary>
        /// A channel is enabled only when it lies within the configured channel count and has at
        /// least one filter; for example, with 8 channels configured, channel 10 is freed even if
        /// it has filters. Either way the channel gets fresh settings in every memory area, so an
        /// enabled channel's dynamic mode and ratio return to 0 and 7.
        /// </summary>
        public void ChannelInfoChanged()
        {
            int j;
            int n = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.AudioBus);
            int m;
            foreach (ChannelAreaInfo cai in ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.AudioBus))
            {
                j = 0;
                if (cai.Channel <= n)
                {
                    m = DataConfig.GetDB(UnitID).GetFilterNum(cai);
                    if (m > 0)
                    {
                        j = 1;
                    }
                }

                if (j == 1)
                {
                    New(cai.Channel);
                }
                else
                {
                    Free(cai.Channel);
                }
            }
        }

        public void New(int nChannel)
        {
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                SetFBSModeParam(nMemoryArea, nChannel, new DBFBSModeParam(true));
            }
        }

        public void Free(int nChannel)
        {
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                SetFBSModeParam(nMemoryArea, nChannel, new DBFBSModeParam(false));
            }
        }

        /// <summary>
        /// Only dynamic mode and ratio are editable, and these are the two values Verify compares.
        /// </summary>
        private static readonly List<DataParamType> m_lstEditParam;
        static DBFBSMode()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("DYNAMICMODE", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("RATIO", false, TypeCode.Byte));
        }
        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override int[] GetEnabledRID()
        {
            List<int> lstRID = new List<int>();

            // Passes no conditions, so every RID in the table is returned whatever its ENABLED
            // value.
            int[] arrRID = GetInt32Value("RID", (Dictionary<string, Object>)null);
            foreach (int i in arrRID)
            {
                lstRID.Add(i);
            }

            return lstRID.ToArray();
        }

        public override Type GetDataType()
        {
            return typeof(DBFBSModeEnt);
        }

        /// <summary>
        /// An uncached area throws KeyNotFoundException, and channel 0 or a channel beyond the
        /// array throws IndexOutOfRangeException.
        /// </summary>
        private DBFBSModeParam GetFBSModeParam(int nMemoryArea, int nChannel)
        {
            return m_dicParam[nMemoryArea][nChannel - 1];
        }

        private void SetFBSModeParam(int nMemoryArea, int nChannel, DBFBSModeParam param)
        {
            m_dicParam[nMemoryArea][nChannel - 1] = param;
        }

        /// <summary>
        /// Allocates the array at maximum size and fills each channel from the enumeration using
        /// the same enable rule as ChannelInfoChanged; any slot the enumeration does not reach
        /// stays null.
        /// </summary>
        private void RecreateFBSModeParam(int nMemoryArea)
        {
            m_dicParam[nMemoryArea] = new DBFBSModeParam[DataConst.GetMaxChannel(CHAREA.AudioBus)];    
            int nChannels = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.AudioBus);
            bool bUse;
            int count;
            foreach (ChannelAreaInfo cai in ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.AudioBus))
            {
                bUse = false;
                if (cai.Channel <= nChannels)
                {
                    count = DataConfig.GetDB(UnitID).GetFilterNum(cai);
                    if (count > 0)
                    {
                        bUse = true;
                    }
                }

                m_dicParam[nMemoryArea][cai.Channel - 1] = new DBFBSModeParam(bUse);
            }
        }

        /// <summary>
        /// Compares the incoming values with the cached ones for the channel named in dicWhere. A
        /// null slot counts as Same, and a differing dynamic mode or ratio gives DiffUnsafeArea;
        /// ENABLED is never compared.
        /// </summary>
        protected override ParamIdentify HasSameValue(Dictionary<string, Object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            int nMemoryA = nCurrentMemoryNo;
            int nCh = Convert.ToInt32(dicWhere["CH"]);
            DBFBSModeParam fbsModeParam = GetFBSModeParam(nMemoryA, nCh);
            if (fbsModeParam == null)
            {
                return ParamIdentify.Same;
            }

            if (fbsModeParam.Verify(dicParam) == false)
            {
                return ParamIdentify.DiffUnsafeArea;
            }

            return ParamIdentify.Same;
        }

    }

    public class DBFBSModeParam
    {
        public bool m_bEnabled;
        public int m_nDynamicMode;
        public int m_nRatio;
        /// <summary>
        /// Dynamic mode defaults to 0 and ratio to 7, and only the enabled flag is chosen by the
        /// caller.
        /// </summary>
        public DBFBSModeParam(bool bEnabled)
        {
            m_bEnabled = bEnabled;
            m_nDynamicMode = 0;
            m_nRatio = 7;
        }
        public DBFBSModeParam(DataRow dr)
        {
            // Any nonzero ENABLED reads as true.
            m_bEnabled = (Convert.ToInt32(dr["ENABLED"]) == 0 ? false : true);
            m_nDynamicMode = Convert.ToInt32(dr["DYNAMICMODE"]);
            m_nRatio = Convert.ToInt32(dr["RATIO"]);
        }
        public DBFBSModeParam(DBFBSModeEnt entity)
        {
            m_bEnabled = (entity.ENABLED == 0 ? false : true);
            m_nDynamicMode = (int)(Convert.ToInt64(entity.DYNAMICMODE));
            m_nRatio = (int)(Convert.ToInt64(entity.RATIO));
        }

        /// <summary>
        /// Both keys must be present in dicParam or the indexer throws; returns false at the first
        /// mismatch.
        /// </summary>
        public bool Verify(Dictionary<string, Object> dicParam)
        {
            if (m_nDynamicMode != Convert.ToInt32(dicParam["DYNAMICMODE"]))
            {
                return false;
            }

            if (m_nRatio != Convert.ToInt32(dicParam["RATIO"]))
            {
                return false;
            }
            
            return true;
        }
    }

    [Serializable()]
    public class DBFBSModeEnt : DBEntity
    {
        /// <summary>
        /// All five fields are single bytes, so one record occupies exactly five bytes in a stream.
        /// </summary>
        public Byte UNITID;
        public Byte CH;
        public Byte ENABLED;
        public Byte DYNAMICMODE;
        public Byte RATIO;
        public DBFBSModeEnt()
        {
        }
        public DBFBSModeEnt(UnitIDType nUnitID, int nChannel, DBFBSModeParam param)
        {
            UNITID = (Byte)nUnitID;
            CH = (Byte)nChannel;
            ENABLED = (Byte)(param.m_bEnabled ? 1 : 0);
            DYNAMICMODE = (Byte)(param.m_nDynamicMode);
            RATIO = (Byte)(param.m_nRatio);
        }
        public DBFBSModeEnt(UnitIDType nUnitID, DataRow dtRow, UInt32 nFileVersion)
        {
            try
            {
                UNITID = (Byte)(Convert.ToInt64(nUnitID));
                CH = (Byte)(Convert.ToInt64(dtRow["CH"]));
                ENABLED = (Byte)(Convert.ToInt64(dtRow["ENABLED"]));
                DYNAMICMODE = (Byte)(Convert.ToInt64(dtRow["DYNAMICMODE"]));
                RATIO = (Byte)(Convert.ToInt64(dtRow["RATIO"]));                
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        /// <summary>
        /// The field order must match Write. The reader is not disposed, because disposing a
        /// BinaryReader closes the stream that the following records still need.
        /// </summary>
        public override void Read(Stream ms, UInt32 nFileVersion)
        {
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            CH = br.ReadByte();
            ENABLED = br.ReadByte();
            DYNAMICMODE = br.ReadByte();
            RATIO = br.ReadByte();
        }

        /// <summary>
        /// Reads the record as stored, then replaces its unit ID so that the data lands on the
        /// destination unit.
        /// </summary>
        public override void Import(Stream ms, UInt32 nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            UNITID = (Byte)(nDstUnitID);
        }

        public override void Write(Stream ms)
        {
            // The writer is left undisposed for the same reason as the reader in Read, and no
            // header precedes the five fields.
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(CH);
            bw.Write(ENABLED);
            bw.Write(DYNAMICMODE);
            bw.Write(RATIO);
        }
    }

}
