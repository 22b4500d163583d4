/*
 * Keeps matrix checkbox data for each memory area in an in-memory cache and copies it between that
 * cache, a working table, a file database and a binary stream. Each cache entry is found by a key
 * packed from input area, bus area, channel and bus offset. Every loop walks the combinations from
 * MatrixEnumeration, so all of them visit the same combinations in the same order. Initialize or a
 * file Load must build a memory area's dictionary before Attach, SaveToDbCommand or the stream
 * Save use it, because those index it directly. Store pulls edited rows from the working table
 * into the cache, the bReloadAll Load pushes the cache out to that table, and ChannelInfoChanged
 * re-derives the enabled flags from the configured channel counts.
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
    /// マトリクス: 入力エリア・バスエリア・チャンネル・オフセット(バス4本単位)ごとに、4ロケーション分の
    /// チェックボックス情報を MATRIXINFO に1バイトずつ持つ(ロケーション0が最上位バイト)。メモリ領域ごと。
    /// </summary>
    class DBMatrix : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged
    {
        /// <summary>
        /// Column order sets the argument order of sInsertRecordFormat: SaveToDbCommand passes the
        /// table name, then the four key values, ENABLED and MATRIXINFO in exactly this sequence.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = { "CHAREA", "BUSAREA", "CH", "OFFSET", "ENABLED", "MATRIXINFO" };
        private static readonly string sInsertRecordFormat = GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Built once in the static constructor and returned by GetEditParams; ENABLED is not among
        /// these parameters.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;

        /// <summary>
        /// マトリクスを持つ入力エリアとバスエリアの組合せ。
        /// </summary>
        private static readonly CHAREA[][] aryAreaPair =
        {
            new CHAREA[] { CHAREA.Input, CHAREA.AudioBus },
            new CHAREA[] { CHAREA.COBRAInput, CHAREA.AudioBus },
            new CHAREA[] { CHAREA.Output, CHAREA.AudioBus },
            new CHAREA[] { CHAREA.Output, CHAREA.ExtInBus },
            new CHAREA[] { CHAREA.Output, CHAREA.CobraBus },
            new CHAREA[] { CHAREA.COBRAOutput, CHAREA.AudioBus },
            new CHAREA[] { CHAREA.COBRAOutput, CHAREA.ExtInBus },
        };

        /// <summary>
        /// メモリ領域ごとの行(キーは GetKey)。
        /// </summary>
        private Dictionary<int, Dictionary<long, DBMatrixParam>> m_dicParam = new Dictionary<int, Dictionary<long, DBMatrixParam>>();

        static DBMatrix()
        {
            m_lstEditParam = new List<DataParamType>();
            // The four locating columns are flagged true and MATRIXINFO false; MATRIXINFO is typed
            // UInt32 so all four location bytes fit.
            m_lstEditParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("BUSAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("OFFSET", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("MATRIXINFO", false, TypeCode.UInt32));
        }

        public DBMatrix(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// MATRIXINFO の4ロケーション(0..3)。
        /// </summary>
        public static IEnumerable<int> MatrixLocationEnumeration()
        {
            for (int nLocation = 0; nLocation < 4; nLocation++)
            {
                yield return nLocation;
            }
        }

        /// <summary>
        /// 行の MATRIXINFO。符号無し32ビットとして保存されていても、負の値でも同じビットを返す。
        /// </summary>
        public static uint GetMatrixInfoValue(DataRow dr)
        {
            // Convert.ToInt64 accepts a stored value whether it is signed or unsigned, and the
            // unchecked cast keeps the low 32 bits, so a stored -1 and a stored 4294967295 both
            // give 0xFFFFFFFF.
            return unchecked((uint)Convert.ToInt64(dr["MATRIXINFO"]));
        }

        private static long GetKey(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset)
        {
            // The bus area starts at bit 24 and the channel at bit 8, so keys stay distinct only
            // while the offset is below 256 and the channel below 65536. For example, channel 5
            // with offset 2 gives low bits (5 << 8) | 2 = 1282, with the area codes above them.
            return ((long)Convert.ToInt32(nChArea) << 32) | ((long)Convert.ToInt32(nBusArea) << 24) | ((long)nChannel << 8) | (long)nOffset;
        }

        /// <summary>
        /// 全組合せを順に列挙する(入力エリア・バスエリアの組、チャンネル、オフセット)。
        /// </summary>
        private static IEnumerable<int[]> MatrixEnumeration()
        {
            foreach (CHAREA[] pair in aryAreaPair)
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(pair[0]))
                {
                    foreach (int nBusChannel in DataConst.MaxChannelEnumeration(pair[1]))
                    {
                        // Only bus channels with (n & 3) == 1 start a group of four. Bus channels
                        // 1, 5 and 9 give offsets (n - 1) / 4 = 0, 1 and 2, and each row covers
                        // four bus channels.
                        if ((nBusChannel & 3) == 1)
                        {
                            // Each item is [input area, bus area, channel, offset] as ints;
                            // callers cast the first two back to CHAREA.
                            yield return new int[] { Convert.ToInt32(pair[0]), Convert.ToInt32(pair[1]), nChannel, (nBusChannel - 1) / 4 };
                        }
                    }
                }
            }
        }

        private bool IsEnabled(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset)
        {
            DataConfig dbConfig = DataConfig.GetDB(UnitID);
            // A row is enabled when its channel is within the input area's configured count and
            // the first bus channel of its group is within the bus count. With 6 bus channels,
            // offsets 0 and 1 are enabled (1 and 5 are at most 6) but offset 2 is not (9 > 6).
            return (nChannel <= dbConfig.GetChannelNum(nChArea)) && (nOffset * 4 + 1 <= dbConfig.GetChannelNum(nBusArea));
        }

        public void Initialize()
        {
            // Delete also empties the cache, so every memory area is rebuilt below before any
            // lookup.
            Delete();
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                // Each area starts with default entries whose enabled flag follows the current
                // channel configuration.
                RecreateMatrixParam(nMemoryArea);
            }
            // Only the default memory area is written into the working table, one INSERT per
            // combination. This needs the dictionaries built by the loop above.
            SaveToDbCommand(DataConst.MEMORYNO_DEFAULT, Connection.CreateCommand());
        }

        public override void Delete()
        {
            // With the cache empty, Store, the bReloadAll Load and the file Save return early
            // until Initialize or a file Load rebuilds a memory area.
            m_dicParam.Clear();
            Delete(TableName);
        }

        private void RecreateMatrixParam(int nMemoryArea)
        {
            // Replaces any earlier entries for this memory area with fresh defaults.
            m_dicParam[nMemoryArea] = new Dictionary<long, DBMatrixParam>();
            foreach (int[] m in MatrixEnumeration())
            {
                m_dicParam[nMemoryArea][GetKey((CHAREA)m[0], (CHAREA)m[1], m[2], m[3])] =
                    new DBMatrixParam(IsEnabled((CHAREA)m[0], (CHAREA)m[1], m[2], m[3]));
            }
        }

        protected override int GetParamCount()
        {
            int nCount = 0;
            foreach (int[] m in MatrixEnumeration())
            {
                nCount++;
            }
            return nCount;
        }

        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            DBMatrixEnt ent = obj as DBMatrixEnt;
            if (ent != null)
            {
                // The memory area's dictionary must already exist; the entry for this key is
                // replaced as a whole.
                m_dicParam[nMemoryArea][GetKey((CHAREA)ent.CHAREA, (CHAREA)ent.BUSAREA, ent.CH, ent.OFFSET)] = new DBMatrixParam(ent);
            }
        }

        /// <summary>
        /// メモリ領域の値を作業テーブルに書く。bReloadAll でなければ無効な行は書かない。
        /// </summary>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            // A memory area that was never created has nothing to write.
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            // Both dictionaries are reused across iterations; each written row sets every key, so
            // no value carries over from the previous row.
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (int[] m in MatrixEnumeration())
            {
                DBMatrixParam param = m_dicParam[nMemoryArea][GetKey((CHAREA)m[0], (CHAREA)m[1], m[2], m[3])];
                // Without bReloadAll, disabled rows keep whatever the working table already holds.
                if (bReloadAll || param.m_bEnabled)
                {
                    dicWhere["CHAREA"] = m[0];
                    dicWhere["BUSAREA"] = m[1];
                    dicWhere["CH"] = m[2];
                    dicWhere["OFFSET"] = m[3];
                    dicParam["ENABLED"] = param.m_bEnabled ? 1 : 0;
                    dicParam["MATRIXINFO"] = param.m_nMatrixInfo;
                    SetInt32Values(dicParam, dicWhere);
                }
            }
        }

        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource, bool bIgnoreEnabled)
        {
            // Store reads only enabled rows, so values in disabled rows of the table are not
            // taken; file loads take every row.
            DataRow[] aryRows = bIgnoreEnabled ? dtSource.Select() : dtSource.Select("ENABLED = 1");
            foreach (DataRow dr in aryRows)
            {
                long nKey = GetKey((CHAREA)Convert.ToInt32(dr["CHAREA"]), (CHAREA)Convert.ToInt32(dr["BUSAREA"]),
                                   Convert.ToInt32(dr["CH"]), Convert.ToInt32(dr["OFFSET"]));
                // Rows whose combination is not in the enumeration are ignored rather than added,
                // so the cache keeps one entry per enumerated combination.
                if (m_dicParam[nMemoryArea].ContainsKey(nKey))
                {
                    m_dicParam[nMemoryArea][nKey] = new DBMatrixParam(dr);
                }
            }
        }

        public override void Store(int nMemoryArea)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }
            // Pulls the whole working table back into this memory area's cache; disabled rows in
            // the table are not copied.
            LoadFromDataTable(nMemoryArea, GetDataTable(TableName, string.Format("SELECT * FROM {0}", TableName)), false);
        }

        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // Defaults are rebuilt first, so combinations missing from the file keep their default
            // values and enabled flag.
            RecreateMatrixParam(nMemoryArea);
            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName), true);
        }

        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            foreach (int[] m in MatrixEnumeration())
            {
                DBMatrixParam param = m_dicParam[nMemoryArea][GetKey((CHAREA)m[0], (CHAREA)m[1], m[2], m[3])];
                // Writes one INSERT per combination in enumeration order; every key must be
                // present in the memory area's dictionary.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, m[0], m[1], m[2], m[3],
                                                param.m_bEnabled ? 1 : 0, param.m_nMatrixInfo);
                cmd.ExecuteNonQuery();
            }
        }

        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            // The table is created in the file first, with the same columns as the working table.
            cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName, GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        public override void Save(Stream ms, uint nFileVersion)
        {
            foreach (int nMemoryNo in m_dicParam.Keys)
            {
                // Each memory area's block starts with the combination count as a 4-byte int in
                // platform byte order. It matches the number of entities written below because
                // both come from MatrixEnumeration.
                byte[] aryParamLength = BitConverter.GetBytes(GetParamCount());
                ms.Write(aryParamLength, 0, aryParamLength.Length);

                foreach (int[] m in MatrixEnumeration())
                {
                    DBMatrixParam param = m_dicParam[nMemoryNo][GetKey((CHAREA)m[0], (CHAREA)m[1], m[2], m[3])];
                    new DBMatrixEnt(UnitID, (CHAREA)m[0], (CHAREA)m[1], m[2], m[3], param).Write(ms);
                }
            }
        }

        /// <summary>
        /// 設定したチャンネル数の範囲の行を有効に(値はそのまま)、範囲外の行を無効の初期値にする。
        /// </summary>
        public void ChannelInfoChanged()
        {
            foreach (int nMemoryNo in m_dicParam.Keys)
            {
                foreach (int[] m in MatrixEnumeration())
                {
                    long nKey = GetKey((CHAREA)m[0], (CHAREA)m[1], m[2], m[3]);
                    // Rows in range are switched on but keep their MATRIXINFO. Rows out of range
                    // are reset to a fresh disabled default, so lowering a channel count discards
                    // those rows' values.
                    if (IsEnabled((CHAREA)m[0], (CHAREA)m[1], m[2], m[3]))
                    {
                        // The existing entry is changed in place; no new object is stored.
                        m_dicParam[nMemoryNo][nKey].m_bEnabled = true;
                    }
                    else
                    {
                        m_dicParam[nMemoryNo][nKey] = new DBMatrixParam(false);
                    }
                }
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override int[] GetEnabledRID()
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["ENABLED"] = 1;
            // Queries the working table, not the cache.
            return GetInt32Value("RID", dicWhere);
        }

        public override Type GetDataType()
        {
            return typeof(DBMatrixEnt);
        }

        /// <summary>
        /// 4ロケーション全部(32ビット)を比べる。メモリ領域に無い行は同じとみなす。
        /// </summary>
        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            // An unknown memory area or combination counts as Same, so only rows known to the
            // cache can report a difference.
            if (!m_dicParam.ContainsKey(nCurrentMemoryNo)) { return ParamIdentify.Same; }
            long nKey = GetKey((CHAREA)Convert.ToInt32(dicWhere["CHAREA"]), (CHAREA)Convert.ToInt32(dicWhere["BUSAREA"]),
                               Convert.ToInt32(dicWhere["CH"]), Convert.ToInt32(dicWhere["OFFSET"]));
            if (!m_dicParam[nCurrentMemoryNo].ContainsKey(nKey)) { return ParamIdentify.Same; }
            // A mismatch reported by Verify is classed as DiffUnsafeArea.
            if (!m_dicParam[nCurrentMemoryNo][nKey].Verify(dicParam, 3)) { return ParamIdentify.DiffUnsafeArea; }
            return ParamIdentify.Same;
        }
    }
}
