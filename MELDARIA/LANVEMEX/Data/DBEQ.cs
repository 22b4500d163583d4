/*
 * Holds EQ and crossover filter slots for input and output channels in an in-memory cache per
 * memory area, and moves them between that cache, a working table and project files. The cache
 * maps a memory area to a channel area and then to a [channel - 1, offset] array of DBEQParam.
 * Store reads the working table into one area, and Load(int, bool, bool) writes an area back; the
 * file Load and Save methods rebuild or dump whole areas. NewFilter, New, ChangeFilter, Free and
 * Sort edit slots in every memory area at once: a box claims the first empty slots in offset
 * order, and freeing puts a blank parameter back. A memory area must already be cached, through
 * Initialize or file Load, before these slot methods touch it.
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
    /// EQ: 入力・出力チャンネルごとに M_FILTERMAXNUM 個のフィルタ枠(OFFSET)を持ち、枠ごとに
    /// 割り当てたボックス(BOXNO、空きは NONE)とバンドの設定を持つ。メモリ領域ごと。
    /// </summary>
    class DBEQ : DBParamBase, IRequireInitialize, IDBFilter, IRequireFree, IRequireNewXover, IRequireSort
    {
        /// <summary>
        /// Column order used both for table creation and for the insert arguments in
        /// SaveToDbCommand; the first three columns are the slot key.
        /// </summary>
        private static readonly string[] aryCreateTableFormat =
        {
            "CHAREA", "CH", "OFFSET", "BOXNO", "GROUPINGNO", "CHOFFSET", "COMBINATIONNUM", "EORDER",
            "FILTERTYPE", "EQON", "FREQ", "GAIN", "QINDEX", "ALPHAINDEX",
        };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// The two areas that are cached and stored; CHAREA.None never gets slots.
        /// </summary>
        private static readonly CHAREA[] aryChArea = { CHAREA.Input, CHAREA.Output };

        /// <summary>
        /// 空き枠・新しいバンドの初期値(周波数は 0.0001Hz 単位で 1000Hz)。
        /// </summary>
        private const int FREQ_DEFAULT = 10000000;

        /// <summary>
        /// Only the key columns and the band settings are editable; BOXNO, GROUPINGNO, CHOFFSET,
        /// COMBINATIONNUM and EORDER are left out.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;

        /// <summary>
        /// Cache: memory area, then channel area, then slots indexed [channel - 1, offset]; channel
        /// 1 at offset 0 is [0, 0].
        /// </summary>
        private Dictionary<int, Dictionary<CHAREA, DBEQParam[,]>> m_dicParam = new Dictionary<int, Dictionary<CHAREA, DBEQParam[,]>>();

        static DBEQ()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("OFFSET", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("FILTERTYPE", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("EQON", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("FREQ", false, TypeCode.Int32));
            m_lstEditParam.Add(new DataParamType("GAIN", false, TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("QINDEX", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("ALPHAINDEX", false, TypeCode.Byte));
        }

        public DBEQ(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// Offsets 0 through M_FILTERMAXNUM - 1, the second index of each cached array.
        /// </summary>
        public static IEnumerable<int> OffsetEnumeration()
        {
            for (int nOffset = 0; nOffset < DataConst.M_FILTERMAXNUM; ++nOffset)
            {
                yield return nOffset;
            }
        }

        /// <summary>
        /// EQ ボックスのあるチャンネルエリア。入力フィルタは入力、その他のフィルタ・クロスオーバーは出力。
        /// EQ ボックスでなければ None。
        /// </summary>
        private static CHAREA GetChArea(BOXTYPE nBoxType)
        {
            switch (nBoxType)
            {
                case BOXTYPE.IN_FILTER:
                    return CHAREA.Input;
                case BOXTYPE.NCM_FILTER:
                case BOXTYPE.NCM_PREFILTER:
                case BOXTYPE.NCM_POSTFILTER:
                case BOXTYPE.CMB_FILTER:
                case BOXTYPE.CMB_PREFILTER:
                case BOXTYPE.CMB_POSTFILTER:
                    return CHAREA.Output;
            }
            return DataConst.IsXoverBox(nBoxType) ? CHAREA.Output : CHAREA.None;
        }

        /// <summary>
        /// Each call returns a new instance, so blank slots never share one object.
        /// </summary>
        private static DBEQParam NewBlankParam()
        {
            return new DBEQParam(BOXTYPE.NONE, 0, 0, FREQ_DEFAULT, 0, true);
        }

        public void Initialize()
        {
            Delete();
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                RecreateEQParam(nMemoryArea);
            }
            // Only memory area 1 is written to the working table, which therefore starts with one
            // blank row per slot.
            SaveToDbCommand(1, Connection.CreateCommand());
        }

        /// <summary>
        /// Clears the cache as well as the table, so every memory area must be rebuilt before the
        /// slot methods run again.
        /// </summary>
        public override void Delete()
        {
            m_dicParam.Clear();
            Delete(TableName);
        }

        private void RecreateEQParam(int nMemoryArea)
        {
            // Replaces any existing entry for the area with fresh blank slots, sized as the area's
            // maximum channel count times M_FILTERMAXNUM.
            m_dicParam[nMemoryArea] = new Dictionary<CHAREA, DBEQParam[,]>();
            foreach (CHAREA nChArea in aryChArea)
            {
                DBEQParam[,] aryParam = new DBEQParam[DataConst.GetMaxChannel(nChArea), DataConst.M_FILTERMAXNUM];
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    foreach (int nOffset in OffsetEnumeration())
                    {
                        aryParam[nChannel - 1, nOffset] = NewBlankParam();
                    }
                }
                m_dicParam[nMemoryArea][nChArea] = aryParam;
            }
        }

        private DBEQParam GetEQParam(int nMemoryArea, CHAREA nChArea, int nChannel, int nOffset)
        {
            // Returns null when the area or channel area is not cached. A channel outside 1 to the
            // maximum, or an offset outside the slot range, throws IndexOutOfRangeException.
            if (!m_dicParam.ContainsKey(nMemoryArea) || !m_dicParam[nMemoryArea].ContainsKey(nChArea)) { return null; }
            return m_dicParam[nMemoryArea][nChArea][nChannel - 1, nOffset];
        }

        private void SetEQParam(int nMemoryArea, CHAREA nChArea, int nChannel, int nOffset, DBEQParam param)
        {
            // Unlike GetEQParam this has no check: an uncached memory area throws
            // KeyNotFoundException.
            m_dicParam[nMemoryArea][nChArea][nChannel - 1, nOffset] = param;
        }

        /// <summary>
        /// Slot count of one memory area: the channels of both areas times M_FILTERMAXNUM. For
        /// example, 4 input and 6 output channels with 8 slots give 80. Save(Stream) writes this
        /// value as each area's record count.
        /// </summary>
        protected override int GetParamCount()
        {
            int nCount = 0;
            foreach (CHAREA nChArea in aryChArea)
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    nCount += DataConst.M_FILTERMAXNUM;
                }
            }
            return nCount;
        }

        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            DBEQEnt ent = obj as DBEQEnt;
            if (ent != null)
            {
                // Only the cache changes; nothing is written to the table here.
                SetEQParam(nMemoryArea, (CHAREA)ent.CHAREA, ent.CH, ent.OFFSET, new DBEQParam(ent));
            }
        }

        /// <summary>
        /// 変換(DBXoverGainDelay.DoConvert)用に、読み込んだエンティティをメモリ領域のテーブル名で保管する。
        /// </summary>
        protected override void StoreForConvert(string sTableName, DBEntity[] aryDBEnt)
        {
            // A later call with the same table name replaces the earlier array.
            m_dicStoredForConvert[sTableName] = aryDBEnt;
        }

        /// <summary>
        /// メモリ領域の値を作業テーブルに書く。bReloadAll でなければ空き枠は書かない。
        /// </summary>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            // An uncached area writes nothing.
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            // Both dictionaries are reused across slots; every key is overwritten before each
            // SetInt32Values call.
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            foreach (CHAREA nChArea in aryChArea)
            {
                dicWhere["CHAREA"] = Convert.ToInt32(nChArea);
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    dicWhere["CH"] = nChannel;
                    foreach (int nOffset in OffsetEnumeration())
                    {
                        DBEQParam param = GetEQParam(nMemoryArea, nChArea, nChannel, nOffset);
                        // Without bReloadAll an empty cached slot is skipped, so its row keeps
                        // whatever the working table already holds.
                        if (!bReloadAll && param.m_nBoxNo == BOXTYPE.NONE)
                        {
                            continue;
                        }
                        dicWhere["OFFSET"] = nOffset;
                        dicParams["BOXNO"] = Convert.ToInt32(param.m_nBoxNo);
                        dicParams["GROUPINGNO"] = param.m_nGroupingNo;
                        dicParams["CHOFFSET"] = param.m_nChOffset;
                        dicParams["COMBINATIONNUM"] = param.m_nCombinationNum;
                        dicParams["EORDER"] = param.m_nEOrder;
                        dicParams["FILTERTYPE"] = param.m_nFilterType;
                        // The bool is stored as 1 or 0.
                        dicParams["EQON"] = param.m_bEQOn ? 1 : 0;
                        dicParams["FREQ"] = param.m_nFreq;
                        dicParams["GAIN"] = param.m_nGain;
                        dicParams["QINDEX"] = param.m_nQIndex;
                        dicParams["ALPHAINDEX"] = param.m_nAlphIndex;
                        SetInt32Values(dicParams, dicWhere);
                    }
                }
            }
        }

        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource, bool bIgnoreEnabled)
        {
            // Rows whose CHAREA is not cached are skipped, and a slot with no matching row keeps
            // its cached value.
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            // Without bIgnoreEnabled, only rows with BOXNO above 0 are copied.
            DataRow[] drs = bIgnoreEnabled ? dtSource.Select() : dtSource.Select("BOXNO > 0");
            foreach (DataRow dr in drs)
            {
                CHAREA nChArea = (CHAREA)Convert.ToInt32(dr["CHAREA"]);
                if (m_dicParam[nMemoryArea].ContainsKey(nChArea))
                {
                    SetEQParam(nMemoryArea, nChArea, Convert.ToInt32(dr["CH"]), Convert.ToInt32(dr["OFFSET"]), new DBEQParam(dr));
                }
            }
        }

        public override void Store(int nMemoryArea)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }
            // Uses the BOXNO filter, so a row whose BOXNO is 0 leaves its cached slot as it was.
            LoadFromDataTable(nMemoryArea, GetDataTable(TableName, string.Format("SELECT * FROM {0}", TableName)), false);
        }

        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // Blank slots come first, so any slot missing from the file ends up empty; then every
            // file row is copied whatever its BOXNO.
            RecreateEQParam(nMemoryArea);
            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName), true);
        }

        /// <summary>
        /// Inserts one row per slot of both areas, in area, channel and offset order. The area must
        /// be cached; otherwise GetEQParam returns null and reading param throws
        /// NullReferenceException.
        /// </summary>
        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            foreach (CHAREA nChArea in aryChArea)
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    foreach (int nOffset in OffsetEnumeration())
                    {
                        DBEQParam param = GetEQParam(nMemoryArea, nChArea, nChannel, nOffset);
                        cmd.CommandText = string.Format(sInsertRecordFormat, TableName,
                            Convert.ToInt32(nChArea), nChannel, nOffset,
                            Convert.ToInt32(param.m_nBoxNo), param.m_nGroupingNo, param.m_nChOffset,
                            param.m_nCombinationNum, param.m_nEOrder, param.m_nFilterType,
                            param.m_bEQOn ? 1 : 0, param.m_nFreq, param.m_nGain, param.m_nQIndex,
                            param.m_nAlphIndex);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            // An uncached area writes nothing to the file, not even the table definition.
            if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

            cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        public override void Save(Stream ms, uint nFileVersion)
        {
            // For each cached area this writes the slot count from GetParamCount as 4 bytes from
            // BitConverter, in machine byte order, then one DBEQEnt record per slot in channel
            // area, channel and offset order. The memory area number itself is not written; the
            // areas are told apart only by their order in m_dicParam.Keys.
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                byte[] bytes = BitConverter.GetBytes(GetParamCount());
                ms.Write(bytes, 0, bytes.Length);

                foreach (CHAREA nChArea in aryChArea)
                {
                    foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                    {
                        foreach (int nOffset in OffsetEnumeration())
                        {
                            new DBEQEnt(UnitID, nChArea, nChannel, nOffset, GetEQParam(nMemoryArea, nChArea, nChannel, nOffset)).Write(ms);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// チャンネルの空き枠に、ボックスの要素を EORDER 0 から順に割り当てる。空きが足りなければ残りは捨てる。
        /// </summary>
        public void NewFilter(int nChannel, BOXTYPE nBoxType, int nElementNum)
        {
            CHAREA nChArea = GetChArea(nBoxType);
            // Box types with no EQ area are ignored.
            if (nChArea == CHAREA.None) { return; }
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                // EORDER 0 through nElementNum - 1 are placed in each memory area separately, so
                // areas with different occupancy can give the box different offsets.
                AddElements(nMemoryArea, nChArea, nChannel, nBoxType, 0, nElementNum);
            }
        }

        /// <summary>
        /// Walks the offsets in order and gives the next EORDER to each empty slot until
        /// nLastEOrder is reached. For example, with four slots, slots 0 and 2 in use, first 1 and
        /// last 3, EORDER 1 goes to offset 1 and EORDER 2 to offset 3. Elements beyond the free
        /// slots are dropped.
        /// </summary>
        private void AddElements(int nMemoryArea, CHAREA nChArea, int nChannel, BOXTYPE nBoxType, int nFirstEOrder, int nLastEOrder)
        {
            int nEOrder = nFirstEOrder;
            foreach (int nOffset in OffsetEnumeration())
            {
                if (nEOrder >= nLastEOrder) { break; }
                if (GetEQParam(nMemoryArea, nChArea, nChannel, nOffset).m_nBoxNo == BOXTYPE.NONE)
                {
                    SetEQParam(nMemoryArea, nChArea, nChannel, nOffset, new DBEQParam(nBoxType, nEOrder, 0, FREQ_DEFAULT, 0, true));
                    nEOrder++;
                }
            }
        }

        /// <summary>
        /// クロスオーバーの段をチャンネルの空き枠に割り当てる。HPF は EORDER 0, 1、LPF は EORDER 2, 3
        /// (XoverChnlObj が EORDER % 4 で振り分ける)で、どの段も組合せの CHOFFSET・COMBINATIONNUM を持つ。
        /// </summary>
        public void New(XoverCombination xc)
        {
            if (!DataConst.IsXoverBox(xc.BoxType)) { return; }
            // Wanted stage count per pair: index 0 is for HPF (stages 0 and 1), index 1 is for LPF
            // (stages 2 and 3).
            int[] aryStageNum = { xc.HPFNum, xc.LPFNum };
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                // Built per memory area, so no DBEQParam instance is shared between areas. Both
                // HPF stages use HPFFreq and both LPF stages use LPFFreq.
                DBEQParam[] aryStage =
                {
                    new DBEQParam(xc.BoxType, xc.ChOffset, xc.CombinationNum, 0, xc.HPFType, xc.HPFFreq, xc.HPFQ, xc.HPFAlpha, true),
                    new DBEQParam(xc.BoxType, xc.ChOffset, xc.CombinationNum, 1, xc.HPFType2, xc.HPFFreq, xc.HPFQ2, xc.HPFAlpha2, true),
                    new DBEQParam(xc.BoxType, xc.ChOffset, xc.CombinationNum, 2, xc.LPFType, xc.LPFFreq, xc.LPFQ, xc.LPFAlpha, true),
                    new DBEQParam(xc.BoxType, xc.ChOffset, xc.CombinationNum, 3, xc.LPFType2, xc.LPFFreq, xc.LPFQ2, xc.LPFAlpha2, true),
                };
                int nStage = 0;
                foreach (int nOffset in OffsetEnumeration())
                {
                    // Skips stages beyond the wanted count of their pair: stage s is wanted when s
                    // % 2 < aryStageNum[s / 2]. With HPFNum 1 and LPFNum 2, stages 0, 2 and 3 are
                    // placed and stage 1 is skipped. Counts above 2 still give at most two stages
                    // per pair.
                    while (nStage < aryStage.Length && nStage % 2 >= aryStageNum[nStage / 2]) { nStage++; }
                    // All wanted stages are placed, so the remaining slots are left as they are.
                    if (nStage >= aryStage.Length) { break; }
                    // A used slot is passed over without using up a stage, so stages fill empty
                    // slots in offset order; stages left without a slot are dropped.
                    if (GetEQParam(nMemoryArea, CHAREA.Output, xc.Channel, nOffset).m_nBoxNo == BOXTYPE.NONE)
                    {
                        SetEQParam(nMemoryArea, CHAREA.Output, xc.Channel, nOffset, aryStage[nStage++]);
                    }
                }
            }
        }

        /// <summary>
        /// ボックスの要素数を変える。増えれば空き枠に足し、減れば EORDER が新しい数以上の要素を空きに戻す。
        /// </summary>
        public void ChangeFilter(int nChannel, BOXTYPE nBoxType, int nOldFilterNum, int nNewFilterNum)
        {
            CHAREA nChArea = GetChArea(nBoxType);
            if (nChArea == CHAREA.None) { return; }
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                // Growing adds EORDER nOldFilterNum through nNewFilterNum - 1. Any other case,
                // equal counts included, frees this box's elements whose EORDER is at least
                // nNewFilterNum; e.g. going from 3 to 1 frees EORDER 1 and 2. Freed slots stay
                // where they are, leaving gaps.
                if (nNewFilterNum > nOldFilterNum)
                {
                    AddElements(nMemoryArea, nChArea, nChannel, nBoxType, nOldFilterNum, nNewFilterNum);
                }
                else
                {
                    foreach (int nOffset in OffsetEnumeration())
                    {
                        DBEQParam param = GetEQParam(nMemoryArea, nChArea, nChannel, nOffset);
                        if (param.m_nBoxNo == nBoxType && param.m_nEOrder >= nNewFilterNum)
                        {
                            SetEQParam(nMemoryArea, nChArea, nChannel, nOffset, NewBlankParam());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 出力チャンネルの枠を、使っている枠をボックス番号・EORDER 順に前へ、空き枠を後ろへ並べ替える。
        /// </summary>
        public void Sort(int nChannel)
        {
            // Only the output area is sorted; input channels keep their slot order.
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                List<DBEQParam> lstUsed = new List<DBEQParam>();
                foreach (int nOffset in OffsetEnumeration())
                {
                    DBEQParam param = GetEQParam(nMemoryArea, CHAREA.Output, nChannel, nOffset);
                    if (param.m_nBoxNo != BOXTYPE.NONE)
                    {
                        lstUsed.Add(param);
                    }
                }
                // Orders by box number, then by EORDER. For example, used slots [A1, empty, B0,
                // A0], with A before B, become [A0, A1, B0, blank].
                lstUsed.Sort((a, b) => (a.m_nBoxNo != b.m_nBoxNo) ? a.m_nBoxNo.CompareTo(b.m_nBoxNo) : a.m_nEOrder.CompareTo(b.m_nEOrder));
                foreach (int nOffset in OffsetEnumeration())
                {
                    // Used entries fill the offsets from 0, and every remaining offset gets a new
                    // blank.
                    SetEQParam(nMemoryArea, CHAREA.Output, nChannel, nOffset, (nOffset < lstUsed.Count) ? lstUsed[nOffset] : NewBlankParam());
                }
            }
        }

        public void Free(CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            // Does nothing unless nBoxType's EQ area is nChArea. For example, Free(CHAREA.Input,
            // ch, CMB_FILTER) is ignored because CMB_FILTER belongs to Output; otherwise every
            // slot of that box type in the channel is blanked in all memory areas.
            if (GetChArea(nBoxType) != nChArea || nChArea == CHAREA.None) { return; }
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                foreach (int nOffset in OffsetEnumeration())
                {
                    if (GetEQParam(nMemoryArea, nChArea, nChannel, nOffset).m_nBoxNo == nBoxType)
                    {
                        SetEQParam(nMemoryArea, nChArea, nChannel, nOffset, NewBlankParam());
                    }
                }
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        /// <summary>
        /// Returns the RID of each working-table row whose BOXNO is above 0, or an empty array when
        /// the query gives null or no used rows.
        /// </summary>
        public override int[] GetEnabledRID()
        {
            List<int> lstRID = new List<int>();
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            dicParams["BOXNO"] = 0;
            DataTable dt = GetSelectedValues(dicParams, null);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Select("BOXNO > 0"))
                {
                    lstRID.Add(Convert.ToInt32(dr["RID"]));
                }
            }
            return lstRID.ToArray();
        }

        public override Type GetDataType()
        {
            return typeof(DBEQEnt);
        }

        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            // Compares the incoming values with the cached slot of the current memory. A missing
            // area or channel area counts as Same, and a failed Verify gives DiffUnsafeArea.
            DBEQParam param = GetEQParam(nCurrentMemoryNo, (CHAREA)Convert.ToInt32(dicWhere["CHAREA"]),
                                         Convert.ToInt32(dicWhere["CH"]), Convert.ToInt32(dicWhere["OFFSET"]));
            if (param == null)
            {
                return ParamIdentify.Same;
            }
            if (!param.Verify(dicParam))
            {
                return ParamIdentify.DiffUnsafeArea;
            }
            return ParamIdentify.Same;
        }
    }
}
