/*
 * Keeps automix settings for every input channel in each memory area, in memory and in a database
 * table. `m_dicParam` maps each memory area to an array holding one `DBAutomixParam` per input
 * channel, shared by all methods. `Load(area, …)` writes that array into table rows keyed by CH,
 * and `Store` reads enabled rows back into it. The file overloads rebuild an area from another
 * command's table or copy it into one. `ChannelInfoChanged` enables or resets channels when the
 * unit's input count changes. `SetStereoLink` copies an odd channel onto the next even one.
 * `HasSameValue` compares incoming values with the held ones.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    class DBAutomix : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged
    {
        #region constructor
        /// <summary>
        /// Creates the table from the column list in `aryCreateTableFormat` as soon as the object
        /// exists, before any memory area has been built.
        /// </summary>
        public DBAutomix(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(GetInitializeTable(aryCreateTableFormat));
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Delete every parameter array and re-create paramter count is MAX
        /// </summary>
        public void Initialize()
        {
            // Clears both the dictionary and the table first, so the rows inserted below are the
            // only ones present after initialization.
            Delete();
            // Every memory area gets a fresh array of default parameters, enabled only up to the
            // unit's configured input count.
            foreach (int nMemoryArea in DataConst.MemoryEnumeration()) { RecreateAutomixParam(nMemoryArea); }
            // Only memory area 1 is written to the table. It must be one of the areas just
            // rebuilt, or `GetAutomixParam` returns null and the field reads fail.
            SaveToDbCommand(1, Connection.CreateCommand());
        }

        /// <summary>
        /// Delete table data
        /// Delete Dictionary data
        /// </summary>
        public override void Delete()
        {
            // The dictionary is emptied before the table. After this, every method that checks
            // `ContainsKey` does nothing until `RecreateAutomixParam` runs again.
            m_dicParam.Clear();
            Delete(TableName);
        }
        #endregion

        #region private attribute
        // CREATE TABLE
        private static readonly string[] aryCreateTableFormat = new string[] {
                "CH", "ENABLED", "GROUPINGNO", "AUTOMIXGROUP",
                "G_THRESH", "G_HYSTERESIS", "G_DEPTH", "G_HOLD", "G_ATTACK", "G_RELEASE", "G_ON", "NOM_ON",
                "D_PRIORITY", "D_DEPTH", "D_ATTACK", "D_RELEASE", "D_ON"
        };
        /// <summary>
        /// Insert template built from the same column list. `SaveToDbCommand` fills slot 0 with the
        /// table name, then passes the values in exactly the column order of
        /// `aryCreateTableFormat`, so both lists must change together.
        /// </summary>
        private static readonly string sInsertRecordFormat = GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Key is the memory area number; the array is indexed by channel minus one. For example,
        /// channel 1 is at index 0 and channel 16 at index 15.
        /// </summary>
        private Dictionary<int, DBAutomixParam[]> m_dicParam = new Dictionary<int, DBAutomixParam[]>();
        #endregion

        #region othermethod
        protected override int GetParamCount()
        {
            // Counts the input channels by walking the same enumeration the other loops use, so
            // the count written to the stream matches the number of records that follow it.
            int nCount = 0;
            foreach (int i in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                ++nCount;
            }
            return nCount;
        }

        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            // Objects that are not `DBAutomixEnt` are ignored. An entity replaces that channel's
            // parameter object rather than changing it in place.
            DBAutomixEnt ent = obj as DBAutomixEnt;
            if (ent != null)
            {
                SetAutomixParam(nMemoryArea, ent.CH, new DBAutomixParam(ent));
            }
        }

        /// <summary>
        /// write dictionary data of the memory area into the table
        /// </summary>
        /// <param name="nMemoryArea"></param>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            // Areas never built or loaded are skipped, so no rows are touched for them.
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            // Both dictionaries are reused for every channel. Each key is overwritten on each
            // pass, so no value carries over from the previous channel.
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            DBAutomixParam param;

            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                param = GetAutomixParam(nMemoryArea, nChannel);
                // When `bReloadAll` is false, disabled channels keep whatever their row already
                // holds. Only enabled channels are written, one UPDATE per channel matched on CH.
                if (bReloadAll || param.m_bEnabled)
                {
                    dicWhere["CH"] = nChannel;
                    dicParam["ENABLED"] = param.m_bEnabled ? 1 : 0;
                    dicParam["GROUPINGNO"] = param.m_nGroupingNo;
                    dicParam["AUTOMIXGROUP"] = param.m_nAutomixGroup;
                    dicParam["G_THRESH"] = param.m_nGThresh;
                    dicParam["G_HYSTERESIS"] = param.m_nGHysteresis;
                    dicParam["G_DEPTH"] = param.m_nGDepth;
                    dicParam["G_HOLD"] = param.m_nGHold;
                    dicParam["G_ATTACK"] = param.m_nGAttack;
                    dicParam["G_RELEASE"] = param.m_nGRelease;
                    dicParam["G_ON"] = param.m_bGOn ? 1 : 0;
                    dicParam["NOM_ON"] = param.m_bNOMOn ? 1 : 0;
                    dicParam["D_PRIORITY"] = param.m_nDPriority;
                    dicParam["D_DEPTH"] = param.m_nDDepth;
                    dicParam["D_ATTACK"] = param.m_nDAttack;
                    dicParam["D_RELEASE"] = param.m_nDRelease;
                    dicParam["D_ON"] = param.m_bDOn ? 1 : 0;
                    SetInt32Values(dicParam, dicWhere);
                }
            }
        }

        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource, bool bIgnoreEnabled)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            DataRow[] rows;
            // With `bIgnoreEnabled` false, rows with ENABLED = 0 are left out. The matching
            // channels keep their current in-memory parameters instead of taking the table's
            // values.
            if(!bIgnoreEnabled)
            {
                rows = dtSource.Select("ENABLED = 1");
            }
            else
            {
                rows = dtSource.Select();
            }

            int nChannel;
            foreach (DataRow dr in rows)
            {
                // CH in the row picks the array slot. A row whose CH is outside 1 to the maximum
                // input channel count would index past the array.
                nChannel = Convert.ToInt32(dr["CH"]);
                SetAutomixParam(nMemoryArea, nChannel, new DBAutomixParam(dr));
            }
        }

        public override void Store(int nMemoryArea)
        {
            if(!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            string sSelectTable = string.Format("SELECT * FROM {0}", TableName);
            DataTable dtRst = GetDataTable(TableName, sSelectTable);
            // Reads the whole table but applies only enabled rows. This is the reverse of `Load`,
            // which writes only enabled channels unless a full reload is asked for.
            LoadFromDataTable(nMemoryArea, dtRst, false);
        }

        public override void Load(int nMemoryArea, System.Data.SQLite.SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // Defaults are built first, so channels missing from the source table end up with the
            // default values.
            RecreateAutomixParam(nMemoryArea);
            // Every row is applied here, disabled ones included, so the area mirrors the source
            // table exactly for the channels it contains.
            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName), true);
        }

        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            DBAutomixParam param;
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                param = GetAutomixParam(nMemoryArea, nChannel);
                // One INSERT per input channel. Booleans become 1 or 0 to match how `Load` and the
                // `DataRow` constructor read them back.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, nChannel,
                                                param.m_bEnabled ? 1 : 0, param.m_nGroupingNo, param.m_nAutomixGroup,
                                                param.m_nGThresh, param.m_nGHysteresis, param.m_nGDepth, param.m_nGHold, param.m_nGAttack, param.m_nGRelease, (param.m_bGOn ? 1 : 0), (param.m_bNOMOn ? 1 : 0),
                                                param.m_nDPriority, param.m_nDDepth, param.m_nDAttack, param.m_nDRelease, (param.m_bDOn ? 1 : 0));
                cmd.ExecuteNonQuery();
            }
        }

        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            // Creates the table in the target database first, so the inserts that follow have a
            // table to go into.
            cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName, GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        public void ChannelInfoChanged()
        {
            // Channels numbered up to the configured count are enabled and keep their other
            // settings. Higher channels are replaced with disabled defaults in every memory area.
            // For example, with a count of 8, channel 8 stays and channel 9 is reset.
            int nAvailableCount = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.Input);
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                if (nChannel <= nAvailableCount)
                {
                    New(CHAREA.Input, nChannel);
                }
                else
                {
                    Free(CHAREA.Input, nChannel);
                }
            }
        }
        #endregion

        #region Save/Load
        /// <summary>
        /// Writes each memory area in the dictionary as a 4-byte `Int32` record count followed by
        /// that many 22-byte channel records from `DBAutomixEnt.Write`. Areas follow the
        /// dictionary's key enumeration.
        /// </summary>
        public override void Save(System.IO.Stream ms, uint nFileVersion)
        {
            byte[] aryInt32;
            DBAutomixParam param;
            DBAutomixEnt ent;
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                //param count
                aryInt32 = BitConverter.GetBytes(GetParamCount());
                ms.Write(aryInt32, 0, aryInt32.Length);
                foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Input))
                {
                    //this channel stream
                    param = GetAutomixParam(nMemoryArea, nChannel);
                    ent = new DBAutomixEnt(UnitID, nChannel, param);
                    ent.Write(ms);
                }
            }
        }
        #endregion

        #region InputParameter change
        /// <summary>
        /// Sets only the enabled flag, leaving the channel's other settings untouched in every
        /// memory area. The channel area argument is not used.
        /// </summary>
        private void New(CHAREA nChArea, int nChannel)
        {
            DBAutomixParam param;
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                param = GetAutomixParam(nMemoryArea, nChannel);
                param.m_bEnabled = true;
            }
        }

        private void Free(CHAREA nChArea, int nChannel)
        {
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                // Each memory area gets its own new default object, so later edits to one area do
                // not affect another.
                SetAutomixParam(nMemoryArea, nChannel, new DBAutomixParam(false));
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// Static and shared by all instances. It lists the columns offered for editing with their
        /// storage types, and ENABLED and GROUPINGNO are not among them.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;
        static DBAutomix()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("AUTOMIXGROUP", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("G_THRESH", false, TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("G_HYSTERESIS", false, TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("G_DEPTH", false, TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("G_HOLD", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("G_ATTACK", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("G_RELEASE", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("G_ON", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("NOM_ON", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("D_PRIORITY", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("D_DEPTH", false, TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("D_ATTACK", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("D_RELEASE", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("D_ON", false, TypeCode.Byte));
        }
        public override List<DataParamType> GetEditParams()
        {
            // Returns the shared list itself, so changes made by a caller affect every
            // `DBAutomix`.
            return m_lstEditParam;
        }

        public override int[] GetEnabledRID()
        {
            List<int> lst = new List<int>();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["ENABLED"] = 1;
            // Asks the base class for the RID column of rows where ENABLED equals 1, then copies
            // the result into a new array.
            int[] arySelectID = GetInt32Value("RID", dicParam);
            foreach (int nRIDValue in arySelectID)
            {
                lst.Add(nRIDValue);
            }
            return lst.ToArray();
        }

        public override Type GetDataType()
        {
            return typeof(DBAutomixEnt);
        }

        public override void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            if (nChArea == CHAREA.Input)
            {
                // Acts only on odd channels, pairing each with the next even channel. For example,
                // channel 3 (3 & 1 = 1) copies into 4, while a call for channel 4 changes nothing.
                if ((nChannel & 0x1) == 0x1)
                {
                    DBAutomixParam paramOdd;
                    DBAutomixParam paramEven;
                    foreach (int nMemoryArea in DataConst.MemoryEnumeration())
                    {
                        paramOdd = GetAutomixParam(nMemoryArea, nChannel);
                        // The copy happens only in memory areas where the odd channel is enabled.
                        // Because `CopyTo` includes the enabled flag, the even channel becomes
                        // enabled too.
                        if (paramOdd != null && paramOdd.m_bEnabled)
                        {
                            paramEven = GetAutomixParam(nMemoryArea, nChannel + 1);
                            paramOdd.CopyTo(paramEven);
                        }
                    }
                }
            }
        }
        #endregion

        #region private method
        private DBAutomixParam GetAutomixParam(int nMemoryArea, int nChannel)
        {
            // Returns null for an area that has not been built. Callers that read fields without
            // checking will throw in that case.
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return null; }

            return m_dicParam[nMemoryArea][nChannel - 1];
        }

        private void SetAutomixParam(int nMemoryArea, int nChannel, DBAutomixParam param)
        {
            m_dicParam[nMemoryArea][nChannel - 1] = param;
        }

        private void RecreateAutomixParam(int nMemoryArea)
        {
            // Replaces any array already held for the area, so earlier settings for it are
            // discarded.
            m_dicParam[nMemoryArea] = new DBAutomixParam[DataConst.GetMaxChannel(CHAREA.Input)];

            int nAvailableCount = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.Input);
            bool bEnabled = false;
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                if (nChannel <= nAvailableCount) { bEnabled = true; }
                else { bEnabled = false; }
                m_dicParam[nMemoryArea][nChannel - 1] = new DBAutomixParam(bEnabled);
            }
        }

        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            int nMemoryArea = nCurrentMemoryNo;
            int nChannel = Convert.ToInt32(dicWhere["CH"]);

            // Get current param
            DBAutomixParam paramCurrent = GetAutomixParam(nMemoryArea, nChannel);

            // When the area is not held in memory, the values are reported as unchanged.
            if (paramCurrent == null) { return ParamIdentify.Same; }

            // Any difference in the fields `Verify` compares is reported as `DiffUnsafeArea`.
            // ENABLED and GROUPINGNO are not compared, so changes to them alone still count as the
            // same.
            if (!paramCurrent.Verify(dicParam)) { return ParamIdentify.DiffUnsafeArea; }

            return ParamIdentify.Same;
        }
        #endregion
    }
}
