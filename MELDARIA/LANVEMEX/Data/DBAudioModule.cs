using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Data base attached parameter for AudioModule
    /// </summary>
    class DBAudioModule : DBParamBase, IRequireInitialize, IAudioModule
    {
        /// <summary>
        /// Each Record Format String of Create Table
        /// </summary>
        private static readonly string[] aryCreateTableFormat =
        {
            "PHYSICALNO",
            "PHANTOM1",
            "PAD1",
            "PHANTOM2",
            "PAD2",
            "PHANTOM3",
            "PAD3",
            "PHANTOM4",
            "PAD4",
            "LINESEL",
            "MODESEL"
        };

        /// <summary>
        /// Each Table Record Insert String
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Dictionary : <see cref="DBAudioModuleParam"/> of the memory area.
        /// </summary>
        Dictionary<int, Dictionary<PhysicalNo, DBAudioModuleParam>> m_dicParam = new Dictionary<int, Dictionary<PhysicalNo, DBAudioModuleParam>>();

        /// <summary>
        /// List of <see cref="DataParamType"/> that can be edited.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cnn">Database Connection</param>
        /// <param name="sTableName">Target BaseTable Name</param>
        /// <param name="nUnitID">Unit ID</param>
        public DBAudioModule(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {
            // The column list is shared with Save to a file, so a field added here must also be
            // added to Save, both Load overloads, DBAudioModuleParam and DBAudioModuleEnt.
            CreateTable(GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        static DBAudioModule()
        {
            // The entries are in the same order as aryCreateTableFormat; only PHYSICALNO is
            // flagged true, which marks it as the row key, matching its use as the WHERE column in
            // Load.
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("PHYSICALNO", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PHANTOM1", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PAD1", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PHANTOM2", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PAD2", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PHANTOM3", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PAD3", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PHANTOM4", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PAD4", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("LINESEL", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("MODESEL", false, TypeCode.Byte));
        }

        /// <summary>
        /// Initialize this entry.
        /// </summary>
        public void Initialize()
        {
            // Delete clears both the table and the dictionary, so every memory area must be
            // rebuilt before any lookup, or GetAudioModuleParam returns null for all slots.
            Delete();

            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
                RecreateAudioModuleParam(nMemoryArea);

            // Only memory area 1 is written into the working table; the other areas stay in the
            // dictionary alone until Load copies one of them in.
            SaveToDbCommand(1, Connection.CreateCommand());
        }

        /// <summary>
        /// Delete this entry.
        /// </summary>
        public override void Delete()
        {
            base.Delete(TableName);
            m_dicParam.Clear();
        }

        /// <summary>
        /// Gets the count of the parameter/Entrie to be stored.
        /// </summary>
        /// <returns></returns>
        protected override int GetParamCount()
        {
            // The count is the number of slots that SlotEnumeration yields, and Save(Stream)
            // writes exactly one entity per slot after it, so a reader can use it as the record
            // count.
            int nCount = 0;

            foreach (PhysicalNo physicalNo in DataConst.SlotEnumeration())
            {
                nCount++;
            }

            return nCount;
        }

        /// <summary>
        /// Sets to entry from entity.
        /// </summary>
        /// <param name="nMemoryArea">Memorie's determination</param>
        /// <param name="cmd">Command object for update Database which The parameter of</param>
        /// <param name="obj">Parameter entity</param>
        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            // Objects of any other type are ignored without error.
            DBAudioModuleEnt audioModule = obj as DBAudioModuleEnt;
            if (audioModule != null)
            {
                //IF D-937SP MODESEL is 1.
                if (DataConfig.GetDB((UnitIDType)audioModule.UNITID).GetLANVEMEXCard((PhysicalNo)audioModule.PHYSICALNO) == LANVEMEXCard.D_937SP)
                    audioModule.MODESEL = 1;

                // This indexes m_dicParam[nMemoryArea] directly, so the area must already have
                // been created, or a KeyNotFoundException is thrown.
                SetAudioModuleParam(nMemoryArea, (PhysicalNo)audioModule.PHYSICALNO, new DBAudioModuleParam(audioModule));
            }
        }

        /// <summary>
        /// Sets to Dictionary from <see cref="DataTable"/> of SourceData.
        /// </summary>
        /// <param name="nMemoryArea">Memorie's determination</param>
        /// <param name="dtSource"><see cref="DataTable"/> of Source data</param>
        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource)
        {
            // An area that was never created is skipped without error; this guard also keeps
            // SetAudioModuleParam from throwing.
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            // Rows replace the slot entries one by one; a slot missing from the table keeps its
            // previous value, and a PHYSICALNO outside the slot list adds an extra entry.
            foreach (DataRow row in dtSource.Select())
            {
                var physicalNo = (PhysicalNo)Convert.ToInt32(row["PHYSICALNO"]);
                SetAudioModuleParam(nMemoryArea, physicalNo, new DBAudioModuleParam(row));
            }
        }

        /// <summary>
        /// Sets to Dictionary from <see cref="DataTable"/> of SourceData.
        /// </summary>
        /// <param name="nMemoryArea">Memorie's determination</param>
        /// <param name="dtSource"><see cref="DataTable"/> of Source data</param>
        /// <param name="dbConfig"><see cref="DataConfig"/> reference to compare with D-937SP</param>
        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource, DataConfig dbConfig)
        {
            // This overload differs from the one above only in forcing MODESEL to 1 for D-937SP
            // slots, using the card layout of the given configuration rather than the current
            // unit.
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            foreach (DataRow row in dtSource.Select())
            {
                var physicalNo  = (PhysicalNo)Convert.ToInt32(row["PHYSICALNO"]);
                var param       = new DBAudioModuleParam(row);

                //IF D-937SP MODESEL is 1.
                if (dbConfig.GetLANVEMEXCard(physicalNo) == LANVEMEXCard.D_937SP)
                    param.m_nModeSel = 1;

                SetAudioModuleParam(nMemoryArea, physicalNo, param);
            }
        }

        /// <summary>
        /// Writes <see cref="DBAudioModuleParam"/> of memory area specifed with parameter to the table.
        /// </summary>
        /// <param name="nMemoryArea">The number of memory area to write</param>
        /// <param name="bReloadAll">Whether to overwrite all.</param>
        /// <param name="bIsChangeSafeEnabled">Whether safe mode is enabled.</param>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            // Despite the name, this copies the in-memory area into the working table, one UPDATE
            // per slot keyed on PHYSICALNO; bReloadAll and bIsChangeSafeEnabled are not read here.
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            // Both dictionaries are reused for every slot; each key is overwritten on every pass,
            // so no value carries over from the previous slot.
            var dicWhere = new Dictionary<string, object>();
            var dicParam = new Dictionary<string, object>();

            foreach (PhysicalNo physicalNo in DataConst.SlotEnumeration())
            {
                // If the slot has no entry, audioModule is null and the field reads below throw.
                var audioModule = GetAudioModuleParam(nMemoryArea, physicalNo);

                dicWhere["PHYSICALNO"]  = Convert.ToInt32(physicalNo);
                dicParam["LINESEL"]     = audioModule.m_nLineSel;
                dicParam["MODESEL"]     = audioModule.m_nModeSel;
                // Element n maps to column n+1, for example m_nPhantom[2] to PHANTOM3.
                for (int nElement = 0; nElement < 4; nElement++)
                {
                    dicParam["PHANTOM" + (nElement + 1).ToString()] = audioModule.m_nPhantom[nElement];
                    dicParam["PAD" + (nElement + 1).ToString()]     = audioModule.m_nPad[nElement];
                }

                SetInt32Values(dicParam, dicWhere);
            }
        }

        /// <summary>
        /// Reads the table into <see cref="DBAudioModuleParam"/> of memory area specifed with parameter.
        /// </summary>
        /// <param name="nMemoryArea">The number of memory area to read into</param>
        public override void Store(int nMemoryArea)
        {
            // This reads the working table back into the area, the reverse of Load(int, bool,
            // bool).
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            string sSQL = string.Format("SELECT * FROM {0}", TableName);
            LoadFromDataTable(nMemoryArea, GetDataTable(TableName, sSQL));
        }

        /// <summary>
        /// Loads from <see cref="SQLiteCommand"/>.
        /// </summary>
        /// <param name="nMemoryArea">The number of memory area to load.</param>
        /// <param name="cmdFile">SQLiteCommand which has File connection.</param>
        /// <param name="dbConfig"><see cref="DataConfig"/></param>
        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // The area is reset to card defaults first, so slots absent from the file keep
            // defaults instead of stale values; this also creates the area that LoadFromDataTable
            // requires.
            RecreateAudioModuleParam(nMemoryArea);
            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName), dbConfig);
        }

        /// <summary>
        /// Saves to <see cref="DbCommand"/>.
        /// </summary>
        /// <param name="nMemoryArea">The number of memory area to load.</param>
        /// <param name="cmd"><see cref="DbCommand"/> which save to</param>
        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            // This inserts rather than updates, so the target table must not already hold rows for
            // these slots.
            foreach (PhysicalNo physicalNo in DataConst.SlotEnumeration())
            {
                // A missing area or slot gives null here and the field reads throw.
                DBAudioModuleParam audioModule = GetAudioModuleParam(nMemoryArea, physicalNo);
                // The arguments follow the column order of aryCreateTableFormat, with the table
                // name as format item 0.
                cmd.CommandText = string.Format(sInsertRecordFormat
                                              , TableName
                                              ,(int)physicalNo
                                              , audioModule.m_nPhantom[0]
                                              , audioModule.m_nPad[0]
                                              , audioModule.m_nPhantom[1]
                                              , audioModule.m_nPad[1]
                                              , audioModule.m_nPhantom[2]
                                              , audioModule.m_nPad[2]
                                              , audioModule.m_nPhantom[3]
                                              , audioModule.m_nPad[3]
                                              , audioModule.m_nLineSel
                                              , audioModule.m_nModeSel);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Save to the Memory FromData.
        /// </summary>
        /// <param name="nMemoryArea">The number of memory area to load.</param>
        /// <param name="cmdFile">SqliteCommand which has connection to the File Database</param>
        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            // The table is created in the file before the insert; if it already exists there,
            // ExecuteNonQuery throws.
            cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName, GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        /// <summary>
        /// Saves to stream.
        /// </summary>
        /// <param name="ms">Target stream</param>
        /// <param name="nFileVersion">Target file version</param>
        public override void Save(Stream ms, uint nFileVersion)
        {
            // Each area is written as a 4-byte slot count followed by one fixed 12-byte entity per
            // slot; the area number itself is not written, so a reader has to know the order of
            // the areas.
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                byte[] ary = BitConverter.GetBytes(GetParamCount());
                ms.Write(ary, 0, ary.Length);

                foreach (PhysicalNo physicalNo in DataConst.SlotEnumeration())
                {
                    // The entity casts each value to byte, so any value above 255 is truncated in
                    // the stream.
                    var entity = new DBAudioModuleEnt(UnitID, physicalNo, GetAudioModuleParam(nMemoryArea, physicalNo));
                    entity.Write(ms);
                }
            }
        }

        /// <summary>
        /// Slot added event.
        /// </summary>
        /// <param name="nPhysicalNo">Slot physical number.</param>
        /// <param name="dcInfo">The type of LANVEMEX Card</param>
        public void NewSlot(PhysicalNo nPhysicalNo, LANVEMEXCard dcInfo)
        {
            // Only LINESEL and MODESEL are reset to the card's defaults in every area; phantom and
            // pad values are kept.
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                int nLineSel = 0;
                int nModeSel = 0;

                // These defaults must match RecreateAudioModuleParam: D-936R gives LINESEL 15,
                // D-937SP gives LINESEL 1 and MODESEL 1, and any other card gives 0 and 0.
                switch (dcInfo)
                {
                case LANVEMEXCard.D_936R:
                    {
                        nLineSel = 15;
                    }
                    break;
                case LANVEMEXCard.D_937SP:
                    {
                        nLineSel = 1;
                        nModeSel = 1;
                    }
                    break;
                }


                var param = GetAudioModuleParam(nMemoryArea, nPhysicalNo);
                if (param != null)
                {
                    param.m_nLineSel = nLineSel;
                    param.m_nModeSel = nModeSel;
                }
            }
        }

        /// <summary>
        /// Slot removed event.
        /// </summary>
        /// <param name="nPhysicalNo">Slot physical number.</param>
        public void FreeSlot(PhysicalNo nPhysicalNo)
        {
            // Every setting of the slot is reset to zero in all areas, including LINESEL and
            // MODESEL, rather than to card defaults.
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                SetAudioModuleParam(nMemoryArea, nPhysicalNo, new DBAudioModuleParam(0, 0));
            }
        }

        /// <summary>
        /// Returns the edited <see cref="DataParamType"/>s.
        /// </summary>
        /// <returns>List of edited <see cref="DataParamType"/></returns>
        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        /// <summary>
        /// Returns the collection of Enabled Physical No.
        /// </summary>
        /// <returns> The collection of Enabled Physical No </returns>
        public override int[] GetEnabledRID()
        {
            List<int> lstInt32Value = new List<int>();
            // Every RID in the table is returned, with no filter on enablement in this method.
            int[] nPhysicalNo = GetInt32Value("RID", null);
            foreach (int nRID in nPhysicalNo)
                lstInt32Value.Add(nRID);

            return lstInt32Value.ToArray();
        }

        /// <summary>
        /// Returns the type of the Entity.
        /// </summary>
        /// <returns></returns>
        public override Type GetDataType()
        {
            return typeof(DBAudioModuleEnt);
        }

        /// <summary>
        /// Sets stereo link parameter at the <param name="nChannel">channel</param>
        /// </summary>
        /// <param name="nChArea">The type of channel.</param>
        /// <param name="nChannel">The channel of 'nChArea' </param>
        public override void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            // Only odd input channels act as the source of a link; their settings are copied to
            // the partner element of the same slot.
            if (nChArea == CHAREA.Input && (nChannel & 0x01) == 0x01)
            {
                var chInfo = DataConfig.GetDB(UnitID).GetChannelAttribute(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));

                foreach (int nMemoryArea in DataConst.MemoryEnumeration())
                {
                    var audioModule = GetAudioModuleParam(nMemoryArea, chInfo.PhysicalNo);
                    if (audioModule != null)
                    {
                        // OffsetNo 0 copies element 0 to element 1; any other offset copies
                        // element 2 to element 3, so a slot holds two stereo pairs.
                        if (chInfo.OffsetNo == 0)
                        {
                            audioModule.m_nPhantom[1] = audioModule.m_nPhantom[0];
                            audioModule.m_nPad[1]     = audioModule.m_nPad[0];
                        }
                        else
                        {
                            audioModule.m_nPhantom[3] = audioModule.m_nPhantom[2];
                            audioModule.m_nPad[3]     = audioModule.m_nPad[2];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if it can check whether the value is identical to the protected area.
        /// </summary>
        /// <returns>TRUE : OK, FALSE : NG</returns>
        protected override bool IsValidSameValueCheck()
        {
            return true;
        }

        /// <summary>
        /// Gets AudioModuleParam at <paramref name="nMemoryArea"/> and <paramref name="nPhysicalNo"/>.
        /// </summary>
        /// <param name="nMemoryArea">MemoryArea No.</param>
        /// <param name="nPhysicalNo">Slot No.</param>
        /// <returns></returns>
        private DBAudioModuleParam GetAudioModuleParam(int nMemoryArea, PhysicalNo nPhysicalNo)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return null;

            // Missing area or slot gives null rather than an exception, and callers must check the
            // result.
            if (!m_dicParam[nMemoryArea].ContainsKey(nPhysicalNo))
                return null;

            return m_dicParam[nMemoryArea][nPhysicalNo];
        }

        /// <summary>
        /// Sets AudioModuleParam at <paramref name="nMemoryArea"/> and <paramref name="nPhysicalNo"/>.
        /// </summary>
        /// <param name="nMemoryArea">MemoryArea No.</param>
        /// <param name="nPhysicalNo">Slot No.</param>
        /// <param name="param">Target parameter</param>
        private void SetAudioModuleParam(int nMemoryArea, PhysicalNo nPhysicalNo, DBAudioModuleParam param)
        {
            // The area's inner dictionary must already exist; an existing slot entry is replaced.
            m_dicParam[nMemoryArea][nPhysicalNo] = param;
        }

        /// <summary>
        /// Re-Create and ReSet default parameter of AudioModuleParam to <paramref name="nMemoryArea"/>.
        /// </summary>
        /// <param name="nMemoryArea">MemoryArea No.</param>
        private void RecreateAudioModuleParam(int nMemoryArea)
        {
            // Replacing the inner dictionary discards every earlier value of this area.
            m_dicParam[nMemoryArea] = new Dictionary<PhysicalNo, DBAudioModuleParam>();
            foreach (PhysicalNo physicalNo in DataConst.SlotEnumeration())
            {
                int nLineSel = 0;
                int nModeSel = 0;

                switch (DataConfig.GetDB(UnitID).GetLANVEMEXCard(physicalNo))
                {
                case LANVEMEXCard.D_936R:
                    {
                        nLineSel = 15;
                    }
                    break;
                case LANVEMEXCard.D_937SP:
                    {
                        nLineSel = 1;
                        nModeSel = 1;
                    }
                    break;
                }

                // Phantom and pad start at zero; only the two selector values depend on the card
                // type.
                m_dicParam[nMemoryArea][physicalNo] = new DBAudioModuleParam(nLineSel, nModeSel);
            }
        }

        /// <summary>
        /// Determines the Parameter has same value to saved parameter.
        /// </summary>
        /// <param name="dicParam">The parameter to be stored</param>
        /// <param name="dicWhere">Target Parameter</param>
        /// <param name="nCurrentMemoryNo">The MemoryNo to compare with.</param>
        /// <returns><see cref="ParamIdentify"/></returns>
        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            int nMemoryArea         = nCurrentMemoryNo;
            PhysicalNo physicalNo   = (PhysicalNo)Convert.ToInt32(dicWhere["PHYSICALNO"]);

            DBAudioModuleParam param = GetAudioModuleParam(nMemoryArea, physicalNo);
            // A slot with no parameters counts as unchanged.
            if (param == null)
                return ParamIdentify.Same;

            // Any field mismatch is reported as a difference in the unsafe area.
            if (!param.Verify(dicParam))
                return ParamIdentify.DiffUnsafeArea;

            return ParamIdentify.Same;
        }
    } // class DBAudioModule

    /// <summary>
    /// The Parameter of DBAudioModule.
    /// </summary>
    public class DBAudioModuleParam
    {
        public int[] m_nPhantom;
        public int[] m_nPad;
        public int m_nLineSel;
        public int m_nModeSel;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="nLineSel">LINESEL parameter</param>
        /// <param name="nModeSel">MODESEL parameter</param>
        public DBAudioModuleParam(int nLineSel, int nModeSel)
        {
            m_nPhantom = new int[4];
            m_nPad = new int[4];
            m_nLineSel = nLineSel;
            m_nModeSel = nModeSel;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dr">DataRow</param>
        public DBAudioModuleParam(DataRow dr)
        {
            m_nPhantom = new int[4];
            m_nPad = new int[4];
            for (int nElement = 0; nElement < 4; nElement++)
            {
                // The value is read as Int64 and then cast to int, because SQLite integer columns
                // come back as Int64.
                m_nPhantom[nElement] = (int)Convert.ToInt64(dr["PHANTOM" + (nElement + 1).ToString()]);
                m_nPad[nElement] = (int)Convert.ToInt64(dr["PAD" + (nElement + 1).ToString()]);
            }

            m_nLineSel = Convert.ToInt32(dr["LINESEL"]);
            m_nModeSel = Convert.ToInt32(dr["MODESEL"]);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entity">Source entity</param>
        public DBAudioModuleParam(DBAudioModuleEnt entity)
        {
            m_nPhantom = new int[4];
            m_nPad = new int[4];
            m_nPhantom[0] = entity.PHANTOM1;
            m_nPad[0] = entity.PAD1;
            m_nPhantom[1] = entity.PHANTOM2;
            m_nPad[1] = entity.PAD2;
            m_nPhantom[2] = entity.PHANTOM3;
            m_nPad[2] = entity.PAD3;
            m_nPhantom[3] = entity.PHANTOM4;
            m_nPad[3] = entity.PAD4;

            m_nLineSel = entity.LINESEL;
            m_nModeSel = entity.MODESEL;
        }

        /// <summary>
        /// Method to check whether the parameter matches.
        /// </summary>
        /// <param name="dicParam">The parameter to be stored</param>
        /// <returns>True:Matched, False:Mismatch</returns>
        public bool Verify(Dictionary<string, object> dicParam)
        {
            // All ten fields must match; the dictionary must hold every key, or the lookup throws.
            if (m_nPhantom[0] != Convert.ToInt32(dicParam["PHANTOM1"])) return false;
            if (m_nPhantom[1] != Convert.ToInt32(dicParam["PHANTOM2"])) return false;
            if (m_nPhantom[2] != Convert.ToInt32(dicParam["PHANTOM3"])) return false;
            if (m_nPhantom[3] != Convert.ToInt32(dicParam["PHANTOM4"])) return false;
            if (m_nPad[0] != Convert.ToInt32(dicParam["PAD1"])) return false;
            if (m_nPad[1] != Convert.ToInt32(dicParam["PAD2"])) return false;
            if (m_nPad[2] != Convert.ToInt32(dicParam["PAD3"])) return false;
            if (m_nPad[3] != Convert.ToInt32(dicParam["PAD4"])) return false;
            if (m_nLineSel != Convert.ToInt32(dicParam["LINESEL"])) return false;
            if (m_nModeSel != Convert.ToInt32(dicParam["MODESEL"])) return false;

            return true;
        }
    } // DBAudioModuleParam

    /// <summary>
    /// Entity of DBAduioModule
    /// </summary>
    [Serializable]
    public class DBAudioModuleEnt : DBEntity
    {
        public byte UNITID;
        public byte PHYSICALNO;
        public byte PHANTOM1;
        public byte PAD1;
        public byte PHANTOM2;
        public byte PAD2;
        public byte PHANTOM3;
        public byte PAD3;
        public byte PHANTOM4;
        public byte PAD4;
        public byte LINESEL;
        public byte MODESEL;

        /// <summary>
        /// Constructor
        /// </summary>
        public DBAudioModuleEnt() : base()
        {
            ;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nUnitID">The UnitID of Target</param>
        /// <param name="nPhysicalNo">The PhysicalNo of Target</param>
        /// <param name="param"><see cref="DBAudioModuleParam"/></param>
        public DBAudioModuleEnt(UnitIDType nUnitID, PhysicalNo nPhysicalNo, DBAudioModuleParam param) : base()
        {
            // Every value is cast to byte, so numbers outside 0 to 255 wrap; for example, 256
            // becomes 0.
            UNITID = (byte)nUnitID;
            PHYSICALNO = (byte)nPhysicalNo;

            PHANTOM1 = (byte)param.m_nPhantom[0];
            PAD1 = (byte)param.m_nPad[0];
            PHANTOM2 = (byte)param.m_nPhantom[1];
            PAD2 = (byte)param.m_nPad[1];
            PHANTOM3 = (byte)param.m_nPhantom[2];
            PAD3 = (byte)param.m_nPad[2];
            PHANTOM4 = (byte)param.m_nPhantom[3];
            PAD4 = (byte)param.m_nPad[3];

            LINESEL = (byte)param.m_nLineSel;
            MODESEL = (byte)param.m_nModeSel;

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nUnitID">The UnitID of Target</param>
        /// <param name="dtRow">The DataRow of Source</param>
        public DBAudioModuleEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion) : base()
        {
            try
            {
                UNITID = (byte)Convert.ToInt64(nUnitID);
                PHYSICALNO = (byte)Convert.ToInt64(dtRow["PHYSICALNO"]);

                PHANTOM1 = (byte)Convert.ToInt64(dtRow["PHANTOM1"]);
                PAD1 = (byte)Convert.ToInt64(dtRow["PAD1"]);
                PHANTOM2 = (byte)Convert.ToInt64(dtRow["PHANTOM2"]);
                PAD2 = (byte)Convert.ToInt64(dtRow["PAD2"]);
                PHANTOM3 = (byte)Convert.ToInt64(dtRow["PHANTOM3"]);
                PAD3 = (byte)Convert.ToInt64(dtRow["PAD3"]);
                PHANTOM4 = (byte)Convert.ToInt64(dtRow["PHANTOM4"]);
                PAD4 = (byte)Convert.ToInt64(dtRow["PAD4"]);

                LINESEL = (byte)Convert.ToInt64(dtRow["LINESEL"]);
                MODESEL = (byte)Convert.ToInt64(dtRow["MODESEL"]);
            }
            catch (Exception e)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(e);
                // Rethrowing with "throw e" resets the stack trace to this point.
                throw e;
            }
        }

        /// <summary>
        /// Converts from stream to stored entity. 
        /// </summary>
        /// <param name="ms">Base stream</param>
        /// <param name="nFileVersion">Target file version</param>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader br = new BinaryReader(ms);
            // The read order must match Write exactly; the record is 12 bytes long and
            // nFileVersion is not used.
            this.UNITID = br.ReadByte();
            this.PHYSICALNO = br.ReadByte();

            this.PHANTOM1 = br.ReadByte();
            this.PAD1 = br.ReadByte();
            this.PHANTOM2 = br.ReadByte();
            this.PAD2 = br.ReadByte();
            this.PHANTOM3 = br.ReadByte();
            this.PAD3 = br.ReadByte();
            this.PHANTOM4 = br.ReadByte();
            this.PAD4 = br.ReadByte();

            this.LINESEL = br.ReadByte();
            this.MODESEL = br.ReadByte();
        }

        /// <summary>
        /// Gets data to import.
        /// </summary>
        /// <param name="ms">Source data stream</param>
        /// <param name="nFileVersion">Target file version</param>
        /// <param name="nDstUnitID">Destination UnitID</param>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // The imported record's unit id is replaced by the destination unit.
            UNITID = (byte)nDstUnitID;
        }

        /// <summary>
        /// Writes to stream. 
        /// </summary>
        /// <param name="ms">Target stream</param>
        public override void Write(Stream ms)
        {
            // The writer is not disposed, so the stream stays open for the following records.
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(PHYSICALNO);
            bw.Write(PHANTOM1);
            bw.Write(PAD1);
            bw.Write(PHANTOM2);
            bw.Write(PAD2);
            bw.Write(PHANTOM3);
            bw.Write(PAD3);
            bw.Write(PHANTOM4);
            bw.Write(PAD4);
            bw.Write(LINESEL);
            bw.Write(MODESEL);
        }

    } // DBAudioModuleEnt
}
