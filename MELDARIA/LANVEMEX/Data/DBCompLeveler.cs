/*
 * Keeps per-channel compressor and leveler settings for input and output channels, one set for
 * each memory number, and moves them between memory, the working database table, project files and
 * binary streams. Settings live in a nested dictionary (memory number, then channel area, then a
 * zero-based channel array) that every path reads and writes through the Get/Set helpers. Table
 * rows flow into memory through LoadFromDataTable, and memory flows back through UPDATE-style
 * writes, INSERT statements or fixed-size binary records built by DBCompLevelerEnt. The in-memory
 * arrays must exist before anything indexes them, so Initialize, or the file Load that recreates a
 * memory area, has to run first. Channel-count changes enable or reset slots in every memory area
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Owns the compressor/leveler table for one unit; the column list, the INSERT format and the
    /// in-memory arrays must all agree on column order.
    /// </summary>
    class DBCompLeveler : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged
    {
        /// <summary>
        /// Column order for both the CREATE TABLE text and the INSERT format; SaveToDbCommand
        /// passes its values positionally in this same order, so adding or moving a column means
        /// changing that argument list too.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {
            "CHAREA",
            "CH",
            "ENABLED",
            "GROUPINGNO",
            "TYPENO",
            "C_THRESH",
            "C_RATIO",
            "C_KNEETYPE",
            "C_ATTACK",
            "C_RELEASE",
            "C_GAIN",
            "L_TGTLEVEL",
            "L_MAXGAIN",
            "L_ATTACK",
            "L_RELEASE",
            "BOXON",
        };
        /// <summary>
        /// Filled by SaveToDbCommand with the table name first and then one value per column of
        /// aryCreateTableFormat.
        /// </summary>
        private static readonly string sInsertRecordFormat  = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Shared by every instance, built once in the static constructor and returned as-is by
        /// GetEditParams.
        /// </summary>
        static List<DataParamType> m_lstEditParam;

        /// <summary>
        /// Memory number to channel area to settings array; array index is channel minus one, so
        /// channel 1 is element 0.
        /// </summary>
        Dictionary<int, Dictionary<CHAREA, DBCompLevelerParam[]>> m_dicParam    = new Dictionary<int,Dictionary<CHAREA,DBCompLevelerParam[]>>();

        /// <summary>
        /// Runs the table creation as part of construction, so the table exists before Initialize
        /// or any Load touches it.
        /// </summary>
        public DBCompLeveler(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// Builds the editable parameter list; CHAREA and CH are flagged true and the value columns
        /// false, with their byte or 16-bit types, while ENABLED and GROUPINGNO are not listed.
        /// </summary>
        static DBCompLeveler()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CHAREA"   , true,    TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH"       , true,    TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("TYPENO"   , false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("C_THRESH" , false,   TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("C_RATIO"  , false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("C_KNEETYPE", false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("C_ATTACK" , false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("C_RELEASE", false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("C_GAIN"   , false,   TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("L_TGTLEVEL", false,   TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("L_MAXGAIN", false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("L_ATTACK" , false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("L_RELEASE", false,   TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("BOXON"    , false,   TypeCode.Byte));
        }

        #region IRequireInitialize メンバ
        /// <summary>
        /// Resets to defaults: clears the dictionary and the table, rebuilds every memory area from
        /// the configured channel counts, then writes rows into the table.
        /// </summary>
        public void Initialize()
        {
            Delete();
            foreach (int nMatrix in DataConst.MemoryEnumeration())
            {
                RecreateCompLevelerParam(nMatrix);
            }
            // Only memory 1 is written into the table; the other memory areas stay in the
            // dictionary only.
            SaveToDbCommand(1, Connection.CreateCommand());
        }
        #endregion

        /// <summary>
        /// Clears the cached settings before the table so no stale memory area survives a reset.
        /// </summary>
        public override void Delete()
        {
            m_dicParam.Clear();
            Delete(this.TableName);
        }

        /// <summary>
        /// Counts every channel slot the input and output areas can hold, not only the configured
        /// ones; with maxima of 16 and 8 the result is 24, and Save(Stream) writes this count
        /// before each memory's records.
        /// </summary>
        protected override int GetParamCount()
        {
            int nCount  = 0;
            Action<CHAREA> action = delegate(CHAREA nChArea)
            {
                foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
                {
                    nCount++;
                }
            };
            action(CHAREA.Input);
            action(CHAREA.Output);

            return nCount;
        }

        /// <summary>
        /// Places one binary-read entity into its CHAREA/CH slot of the given memory area; objects
        /// of any other type are ignored.
        /// </summary>
        public override void Attach(int nMemoryArea, System.Data.Common.DbCommand cmd, object obj)
        {
            DBCompLevelerEnt entity     = obj as DBCompLevelerEnt;
            if (entity != null)
            {
                SetCompLevelerParam(nMemoryArea, (CHAREA)(entity.CHAREA), entity.CH,
                    new DBCompLevelerParam(entity));
            }
        }

        /// <summary>
        /// Pushes the in-memory settings for one memory area into the working table, updating each
        /// row matched by CHAREA and CH; returns early if that memory area was never created.
        /// </summary>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;
            Dictionary<string, object> dicWhere     = new Dictionary<string, object>();
            Dictionary<string, object> dicParam     = new Dictionary<string, object>();
            foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
            {
                dicWhere["CHAREA"]  = nChArea;
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    DBCompLevelerParam param = GetCompLevelerParam(nMemoryArea, nChArea, nChannel);
                    // Without bReloadAll only enabled channels are written, so rows of disabled
                    // channels keep whatever values the table already holds.
                    if (bReloadAll || param.m_bEnabled)
                    {
                        dicWhere["CH"]  = nChannel;
                        dicParam["ENABLED"]     = param.m_bEnabled ? 1 : 0;
                        dicParam["GROUPINGNO"]  = param.m_nGroupingNo;
                        dicParam["TYPENO"]      = param.m_nTypeNo;
                        dicParam["C_THRESH"]    = param.m_nCThresh;
                        dicParam["C_RATIO"]     = param.m_nCRatio;
                        dicParam["C_KNEETYPE"]  = param.m_nCKneeType;
                        dicParam["C_ATTACK"]    = param.m_nCAttack;
                        dicParam["C_RELEASE"]   = param.m_nCRelease;
                        dicParam["C_GAIN"]      = param.m_nCGain;
                        dicParam["L_TGTLEVEL"]  = param.m_nLTargetLevel;
                        dicParam["L_MAXGAIN"]   = param.m_nLMaxGain;
                        dicParam["L_ATTACK"]    = param.m_nLAttack;
                        dicParam["L_RELEASE"]   = param.m_nLRelease;
                        dicParam["BOXON"]       = param.m_bBoxOn ? 1 : 0;
                        SetInt32Values(dicParam, dicWhere);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces in-memory slots with rows from dtSource, area by area; only areas already
        /// present for this memory are read, and each row's CH picks the slot it overwrites.
        /// </summary>
        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource, bool bIgnoreEnabled)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;
            foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
            {
                string sWhere   = string.Format("CHAREA = {0}",
                    Convert.ToInt32(nChArea));
                // When enabled rows are required, slots for disabled rows are left untouched
                // rather than reset.
                if (!bIgnoreEnabled) sWhere += " AND ENABLED = 1";

                DataRow[] dr    = dtSource.Select(sWhere);

                foreach (DataRow row in dr)
                {
                    int nChannel    = Convert.ToInt32(row["CH"]);
                    SetCompLevelerParam(nMemoryArea, nChArea, nChannel,
                        new DBCompLevelerParam(row));
                }
            }
        }

        /// <summary>
        /// Reads the whole working table back into the given memory area, taking only rows with
        /// ENABLED = 1.
        /// </summary>
        public override void Store(int nMemoryArea)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;
            string sSelect  = string.Format("SELECT * FROM {0}", this.TableName);
            DataTable dt    = GetDataTable(TableName, sSelect);

            LoadFromDataTable(nMemoryArea, dt, false);
        }

        /// <summary>
        /// Loads one memory area from a project file: the area is first rebuilt with defaults, then
        /// every file row, enabled or not, overwrites its slot.
        /// </summary>
        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // Rebuilding first means channels missing from the file end up with defaults instead
            // of values from the previous memory contents.
            RecreateCompLevelerParam(nMemoryArea);
            DataTable dt    = DBHelper.GetDataTable(Select(cmdFile), TableName);

            LoadFromDataTable(nMemoryArea, dt, true);
        }

        /// <summary>
        /// Issues one INSERT per channel slot of every area in the given memory, reusing the same
        /// command; enabled and box flags become 1 or 0.
        /// </summary>
        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
            {
                foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
                {
                    DBCompLevelerParam param    = GetCompLevelerParam(nMemoryArea, nChArea, nCh);
                    cmd.CommandText = string.Format(
                        sInsertRecordFormat,
                        TableName,
                        Convert.ToInt32(nChArea),
                        nCh,
                        param.m_bEnabled ? 1 : 0,
                        param.m_nGroupingNo,
                        param.m_nTypeNo,
                        param.m_nCThresh,
                        param.m_nCRatio,
                        param.m_nCKneeType,
                        param.m_nCAttack,
                        param.m_nCRelease,
                        param.m_nCGain,
                        param.m_nLTargetLevel,
                        param.m_nLMaxGain,
                        param.m_nLAttack,
                        param.m_nLRelease,
                        param.m_bBoxOn ? 1 : 0);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Creates the table in the target file with the same column layout, then fills it through
        /// SaveToDbCommand; nothing happens for an unknown memory area.
        /// </summary>
        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return;

            cmdFile.CommandText =
            string.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();
            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        /// <summary>
        /// Writes, for each memory area, a 4-byte channel count followed by one 20-byte entity
        /// record per channel slot of each area.
        /// </summary>
        public override void Save(Stream ms, uint nFileVersion)
        {
            foreach (int nMemoryNo in m_dicParam.Keys)
            {
                // BitConverter uses the machine's byte order; the count matches the records
                // written only while both Input and Output arrays are present, as
                // RecreateCompLevelerParam guarantees.
                byte[] aryCountBytes  = BitConverter.GetBytes(GetParamCount());
                ms.Write(aryCountBytes, 0, aryCountBytes.Length);

                foreach (CHAREA nChArea in m_dicParam[nMemoryNo].Keys)
                {
                    foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
                    {
                        DBCompLevelerParam param    = GetCompLevelerParam(nMemoryNo, nChArea, nCh);

                        DBCompLevelerEnt  entity    =
                            new DBCompLevelerEnt(UnitID, nChArea, nCh, param);
                        entity.Write(ms);
                    }
                }
            }
        }

        #region IRequireChannelInfoChanged メンバ

        /// <summary>
        /// Applies new configured channel counts: channels up to the count are enabled in every
        /// memory, and channels above it are reset to disabled defaults.
        /// </summary>
        public void ChannelInfoChanged()
        {
            // Memory 1's area keys stand in for the area list of all memories, so memory 1 must
            // exist when this is called.
            foreach (CHAREA nChArea in m_dicParam[1].Keys)
            {
                int nChNum  = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);
                foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
                {
                    if (nCh <= nChNum)
                    {
                        this.New(nChArea, nCh);
                    }
                    else
                    {
                        Free(nChArea, nCh);
                    }
                }
            }
        }

        /// <summary>
        /// Sets only the enabled flag in every memory area; the channel's other settings are kept
        /// as they were.
        /// </summary>
        public void New(CHAREA nChArea, int nChannel)
        {
            foreach (int nMem in DataConst.MemoryEnumeration())
            {
                DBCompLevelerParam param    =
                    GetCompLevelerParam(nMem, nChArea, nChannel);
                param.m_bEnabled            = true;
            }
        }

        /// <summary>
        /// Replaces the channel in every memory area with a fresh disabled default, discarding all
        /// its settings.
        /// </summary>
        public void Free(CHAREA nChArea, int nChannel)
        {
            foreach (int nMem in DataConst.MemoryEnumeration())
            {
                SetCompLevelerParam(nMem, nChArea, nChannel, new DBCompLevelerParam(false));
            }
        }

        #endregion

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        /// <summary>
        /// Queries RID values of rows with ENABLED = 1 and returns them as a new array.
        /// </summary>
        public override int[] GetEnabledRID()
        {
            List<int> lstEnabledRid = new List<int>();
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["ENABLED"] = 1;

            int[] aryRid = GetInt32Value("RID", dicWhere);
            foreach (int nRid in aryRid)
            {
                lstEnabledRid.Add(nRid);
            }
            return lstEnabledRid.ToArray();
        }

        /// <summary>
        /// Tells callers which entity type to build when reading this table's binary records.
        /// </summary>
        public override Type GetDataType()
        {
            return typeof(DBCompLevelerEnt);
        }

        /// <summary>
        /// Copies an odd channel's settings onto the next channel in every memory area where the
        /// odd channel is enabled; other channel areas are ignored.
        /// </summary>
        public override void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            switch (nChArea)
            {
                case CHAREA.Input:
                case CHAREA.Output:
                    // Only odd channels start a stereo pair: channel 3 copies into channel 4,
                    // while a call for channel 4 does nothing.
                    if ((nChannel & 0x01) == 0x01)
                    {
                        foreach(int nMem in DataConst.MemoryEnumeration())
                        {
                            DBCompLevelerParam source   = GetCompLevelerParam(nMem, nChArea, nChannel);
                            if (source != null && source.m_bEnabled)
                            {
                                DBCompLevelerParam dest = GetCompLevelerParam(nMem, nChArea, nChannel + 1);
                                source.CopyTo(dest);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null when the memory area or channel area has not been created; the channel is
        /// one-based and must be within the area's maximum.
        /// </summary>
        private DBCompLevelerParam GetCompLevelerParam(int nMemoryArea, CHAREA nChArea, int nChannel)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) return null;
            if (!m_dicParam[nMemoryArea].ContainsKey(nChArea)) return null;
            return m_dicParam[nMemoryArea][nChArea][nChannel - 1];
        }

        /// <summary>
        /// Unlike the getter, this does no existence checks, so the memory area and channel area
        /// must already exist.
        /// </summary>
        private void SetCompLevelerParam(int nMemoryArea, CHAREA nChArea, int nChannel, DBCompLevelerParam param)
        {
            m_dicParam[nMemoryArea][nChArea][nChannel - 1]  = param;
        }

        /// <summary>
        /// Discards any existing settings for this memory area and builds fresh default arrays for
        /// both input and output.
        /// </summary>
        private void RecreateCompLevelerParam(int nMemoryArea)
        {
            m_dicParam[nMemoryArea] = new Dictionary<CHAREA, DBCompLevelerParam[]>();
            CreateCompLevelerParam(nMemoryArea, CHAREA.Input);
            CreateCompLevelerParam(nMemoryArea, CHAREA.Output);
        }

        /// <summary>
        /// Sizes the array to the area's maximum channels and fills every slot with defaults,
        /// enabled only up to the configured channel count.
        /// </summary>
        private void CreateCompLevelerParam(int nMemoryArea, CHAREA nChArea)
        {
            int nChNum  = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);
            if (!m_dicParam[nMemoryArea].ContainsKey(nChArea))
            {
                m_dicParam[nMemoryArea][nChArea] = new DBCompLevelerParam[DataConst.GetMaxChannel(nChArea)];
            }
            bool bEnabled = false;
            foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
            {
                // With 8 configured channels and a maximum of 16, channels 1 to 8 are enabled and
                // 9 to 16 disabled.
                if (nCh <= nChNum)
                {
                    bEnabled    = true;
                }
                else
                {
                    bEnabled    = false;
                }
                m_dicParam[nMemoryArea][nChArea][nCh - 1] = new DBCompLevelerParam(bEnabled);
            }
        }

        /// <summary>
        /// Compares values read for one channel with the in-memory settings of the current memory
        /// number, using CHAREA and CH from dicWhere to find the slot.
        /// </summary>
        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            int nMemoryArea     = nCurrentMemoryNo;
            CHAREA  nChArea     = (CHAREA)(Convert.ToInt32(dicWhere["CHAREA"]));
            int nCh             = Convert.ToInt32(dicWhere["CH"]);
            DBCompLevelerParam dest = GetCompLevelerParam(nMemoryArea, nChArea, nCh);
            // A slot that cannot be found counts as the same, so it never reports a difference.
            if (dest == null)
                return ParamIdentify.Same;

            // Any value mismatch found by Verify is reported as DiffUnsafeArea.
            return dest.Verify(dicParam) ? ParamIdentify.Same : ParamIdentify.DiffUnsafeArea;
        }
    }


    /// <summary>
    /// Settings of one channel held in memory, as plain ints and flags; the table and the binary
    /// entity store the same values in narrower types.
    /// </summary>
    public class DBCompLevelerParam
    {
        public bool m_bEnabled;
        public int  m_nGroupingNo;
        public int  m_nTypeNo;
        public int  m_nCThresh;
        public int  m_nCRatio;
        public int  m_nCKneeType;
        public int  m_nCAttack;
        public int  m_nCRelease;
        public int  m_nCGain;
        public int  m_nLTargetLevel;
        public int  m_nLMaxGain;
        public int  m_nLAttack;
        public int  m_nLRelease;
        public bool m_bBoxOn;
        /// <summary>
        /// Defaults used for new and freed channels; every value is zero except the attack, release
        /// and maximum-gain fields.
        /// </summary>
        public DBCompLevelerParam(bool bEnabled)
        {
            m_bEnabled          = bEnabled;
            m_nGroupingNo       = 0;
            m_nTypeNo           = 0;
            m_nCThresh          = 0;
            m_nCRatio           = 0;
            m_nCKneeType        = 0;
            m_nCAttack          = 9;
            m_nCRelease         = 10;
            m_nCGain            = 0;
            m_nLTargetLevel     = 0;
            m_nLMaxGain         = 6;
            m_nLAttack          = 10;
            m_nLRelease         = 4;
            m_bBoxOn            = false;
        }

        /// <summary>
        /// Reads a table row; the two flags are true for any non-zero value.
        /// </summary>
        public DBCompLevelerParam(DataRow dr)
        {
            m_bEnabled          = Convert.ToInt32(dr["ENABLED"]) == 0 ? false : true;
            m_nGroupingNo       = Convert.ToInt32(dr["GROUPINGNO"]);
            m_nTypeNo           = Convert.ToInt32(dr["TYPENO"]);
            m_nCThresh          = Convert.ToInt32(dr["C_THRESH"]);
            m_nCRatio           = Convert.ToInt32(dr["C_RATIO"]);
            m_nCKneeType        = Convert.ToInt32(dr["C_KNEETYPE"]);
            m_nCAttack          = Convert.ToInt32(dr["C_ATTACK"]);
            m_nCRelease         = Convert.ToInt32(dr["C_RELEASE"]);
            m_nCGain            = Convert.ToInt32(dr["C_GAIN"]);
            m_nLTargetLevel     = Convert.ToInt32(dr["L_TGTLEVEL"]);
            m_nLMaxGain         = Convert.ToInt32(dr["L_MAXGAIN"]);
            m_nLAttack          = Convert.ToInt32(dr["L_ATTACK"]);
            m_nLRelease         = Convert.ToInt32(dr["L_RELEASE"]);
            m_bBoxOn            = Convert.ToInt32(dr["BOXON"]) == 0 ? false : true;
        }

        /// <summary>
        /// Widens the entity's byte and short fields back to ints; ENABLED and BOXON become true
        /// for any non-zero value.
        /// </summary>
        public DBCompLevelerParam(DBCompLevelerEnt entity)
        {
            m_bEnabled          = entity.ENABLED == 0 ? false : true;
            m_nGroupingNo       = (int)Convert.ToInt64(entity.GROUPINGNO);
            m_nTypeNo           = (int)Convert.ToInt64(entity.TYPENO);
            m_nCThresh          = (int)Convert.ToInt64(entity.C_THRESH);
            m_nCRatio           = (int)Convert.ToInt64(entity.C_RATIO);
            m_nCKneeType        = (int)Convert.ToInt64(entity.C_KNEETYPE);
            m_nCAttack          = (int)Convert.ToInt64(entity.C_ATTACK);
            m_nCRelease         = (int)Convert.ToInt64(entity.C_RELEASE);
            m_nCGain            = (int)Convert.ToInt64(entity.C_GAIN);
            m_nLTargetLevel     = (int)Convert.ToInt64(entity.L_TGTLEVEL);
            m_nLMaxGain         = (int)Convert.ToInt64(entity.L_MAXGAIN);
            m_nLAttack          = (int)Convert.ToInt64(entity.L_ATTACK);
            m_nLRelease         = (int)Convert.ToInt64(entity.L_RELEASE);
            m_bBoxOn            = (int)Convert.ToInt64(entity.BOXON) == 0 ? false : true;
        }

        /// <summary>
        /// Overwrites every field of the target, including its enabled flag, so the target becomes
        /// an exact copy.
        /// </summary>
        public void CopyTo(DBCompLevelerParam param)
        {
            param.m_bEnabled        = this.m_bEnabled;
            param.m_nGroupingNo     = this.m_nGroupingNo;
            param.m_nTypeNo         = this.m_nTypeNo;
            param.m_nCThresh        = this.m_nCThresh;
            param.m_nCRatio         = this.m_nCRatio;
            param.m_nCKneeType      = this.m_nCKneeType;
            param.m_nCAttack        = this.m_nCAttack;
            param.m_nCRelease       = this.m_nCRelease;
            param.m_nCGain          = this.m_nCGain;
            param.m_nLTargetLevel   = this.m_nLTargetLevel;
            param.m_nLMaxGain       = this.m_nLMaxGain;
            param.m_nLAttack        = this.m_nLAttack;
            param.m_nLRelease       = this.m_nLRelease;
            param.m_bBoxOn          = this.m_bBoxOn;
        }

        /// <summary>
        /// True when all compared values match the dictionary; ENABLED and GROUPINGNO are not
        /// compared, so differences in them alone still give true.
        /// </summary>
        public bool Verify(Dictionary<string, object> dicParam)
        {
            if (m_nTypeNo   != Convert.ToInt32(dicParam["TYPENO"]))     return false;

            if (m_nCThresh  != Convert.ToInt32(dicParam["C_THRESH"]))   return false;
            if (m_nCRatio   != Convert.ToInt32(dicParam["C_RATIO"]))    return false;
            if (m_nCKneeType != Convert.ToInt32(dicParam["C_KNEETYPE"])) return false;
            if (m_nCAttack  != Convert.ToInt32(dicParam["C_ATTACK"]))   return false;
            if (m_nCRelease != Convert.ToInt32(dicParam["C_RELEASE"]))  return false;
            if (m_nCGain    != Convert.ToInt32(dicParam["C_GAIN"]))     return false;

            if (m_nLTargetLevel != Convert.ToInt32(dicParam["L_TGTLEVEL"])) return false;
            if (m_nLMaxGain != Convert.ToInt32(dicParam["L_MAXGAIN"]))  return false;
            if (m_nLAttack  != Convert.ToInt32(dicParam["L_ATTACK"]))   return false;
            if (m_nLRelease != Convert.ToInt32(dicParam["L_RELEASE"]))  return false;
            if (m_bBoxOn    != (Convert.ToInt32(dicParam["BOXON"]) == 0 ? false : true)) return false;

            return true;
        }
    }

    /// <summary>
    /// Fixed-layout record of one channel; Read and Write use the same field order and sizes, 20
    /// bytes in all.
    /// </summary>
    [Serializable]
    public class DBCompLevelerEnt : DBEntity
    {
        public Byte     UNITID;
        public Byte     CHAREA;
        public Byte     CH;
        public Byte     ENABLED;
        public Byte     GROUPINGNO;
        public Byte     TYPENO;
        public short    C_THRESH;
        public Byte     C_RATIO;
        public Byte     C_KNEETYPE;
        public Byte     C_ATTACK;
        public Byte     C_RELEASE;
        public short    C_GAIN;
        public short    L_TGTLEVEL;
        public Byte     L_MAXGAIN;
        public Byte     L_ATTACK;
        public Byte     L_RELEASE;
        public Byte     BOXON;

        public DBCompLevelerEnt() { }

        /// <summary>
        /// Narrows the int settings to byte or short fields, so values must fit those ranges to
        /// come back unchanged.
        /// </summary>
        public DBCompLevelerEnt(UnitIDType nUnitID, CHAREA nChArea, int nChannel, DBCompLevelerParam param)
        {
            UNITID          = (Byte)nUnitID;
            CHAREA          = (Byte)nChArea;
            CH              = (Byte)nChannel;
            ENABLED         = (Byte)(param.m_bEnabled ? 1 : 0);
            GROUPINGNO      = (Byte)param.m_nGroupingNo;
            TYPENO          = (Byte)param.m_nTypeNo;
            C_THRESH        = (short)param.m_nCThresh;
            C_RATIO         = (Byte)param.m_nCRatio;
            C_KNEETYPE      = (Byte)param.m_nCKneeType;
            C_ATTACK        = (Byte)param.m_nCAttack;
            C_RELEASE       = (Byte)param.m_nCRelease;
            C_GAIN          = (short)param.m_nCGain;
            L_TGTLEVEL      = (short)param.m_nLTargetLevel;
            L_MAXGAIN       = (Byte)param.m_nLMaxGain;
            L_ATTACK        = (Byte)param.m_nLAttack;
            L_RELEASE       = (Byte)param.m_nLRelease;
            BOXON           = (Byte)(param.m_bBoxOn ? 1 : 0);
        }

        /// <summary>
        /// Builds the record from a table row for the given unit; a conversion error is logged and
        /// passed on to the caller.
        /// </summary>
        public DBCompLevelerEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                UNITID          = (Byte)Convert.ToInt64(nUnitID);
                CHAREA          = (Byte)Convert.ToInt64(dtRow["CHAREA"]);
                CH              = (Byte)Convert.ToInt64(dtRow["CH"]);
                ENABLED         = (Byte)Convert.ToInt64(dtRow["ENABLED"]);
                GROUPINGNO      = (Byte)Convert.ToInt64(dtRow["GROUPINGNO"]);
                TYPENO          = (Byte)Convert.ToInt64(dtRow["TYPENO"]);
                C_THRESH        = (short)Convert.ToInt64(dtRow["C_THRESH"]);
                C_RATIO         = (Byte)Convert.ToInt64(dtRow["C_RATIO"]);
                C_KNEETYPE      = (Byte)Convert.ToInt64(dtRow["C_KNEETYPE"]);
                C_ATTACK        = (Byte)Convert.ToInt64(dtRow["C_ATTACK"]);
                C_RELEASE       = (Byte)Convert.ToInt64(dtRow["C_RELEASE"]);
                C_GAIN          = (short)Convert.ToInt64(dtRow["C_GAIN"]);
                L_TGTLEVEL      = (short)Convert.ToInt64(dtRow["L_TGTLEVEL"]);
                L_MAXGAIN       = (Byte)Convert.ToInt64(dtRow["L_MAXGAIN"]);
                L_ATTACK        = (Byte)Convert.ToInt64(dtRow["L_ATTACK"]);
                L_RELEASE       = (Byte)Convert.ToInt64(dtRow["L_RELEASE"]);
                BOXON           = (Byte)Convert.ToInt64(dtRow["BOXON"]);
            }
            catch (Exception e)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Reads fields in exactly the order Write emits them; the file version is not used, and
        /// the reader is not disposed, so the stream stays open for the next record.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader br = new BinaryReader(ms);
            UNITID          = br.ReadByte();
            CHAREA          = br.ReadByte();
            CH              = br.ReadByte();
            ENABLED         = br.ReadByte();
            GROUPINGNO      = br.ReadByte();
            TYPENO          = br.ReadByte();
            C_THRESH        = br.ReadInt16();
            C_RATIO         = br.ReadByte();
            C_KNEETYPE      = br.ReadByte();
            C_ATTACK        = br.ReadByte();
            C_RELEASE       = br.ReadByte();
            C_GAIN          = br.ReadInt16();
            L_TGTLEVEL      = br.ReadInt16();
            L_MAXGAIN       = br.ReadByte();
            L_ATTACK        = br.ReadByte();
            L_RELEASE       = br.ReadByte();
            BOXON           = br.ReadByte();
        }

        /// <summary>
        /// Reads the record as usual, then replaces the stored unit id with the destination unit.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            UNITID          = (Byte)nDstUnitID;
        }

        /// <summary>
        /// Writes the 20-byte record; the three short fields take two bytes each in little-endian
        /// order, as BinaryWriter does.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(CHAREA);
            bw.Write(CH);
            bw.Write(ENABLED);
            bw.Write(GROUPINGNO);
            bw.Write(TYPENO);
            bw.Write(C_THRESH);
            bw.Write(C_RATIO);
            bw.Write(C_KNEETYPE);
            bw.Write(C_ATTACK);
            bw.Write(C_RELEASE);
            bw.Write(C_GAIN);
            bw.Write(L_TGTLEVEL);
            bw.Write(L_MAXGAIN);
            bw.Write(L_ATTACK);
            bw.Write(L_RELEASE);
            bw.Write(BOXON);
        }
    }
}
