/*
 * Keeps the attenuation of each of the four automix groups, per memory area, and moves it between
 * an in-memory cache, the working SQLite table, project files and a binary stream. The cache
 * m_dicParam maps a memory area to a four-slot array indexed by group number minus one. Most
 * operations return early for an area that has no array yet, so RecreateNOMAttnParam, reached
 * through Initialize or the file Load, must run before an area can be stored or saved, and Attach
 * needs it to avoid throwing. Store copies table rows into the cache, the flag-taking Load writes
 * cached values back into the table, and HasSameValue compares an incoming row against the cache.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data.Common;
using System.Data.SQLite;

using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    internal class DBNOMAttn : DBParamBase, IRequireInitialize
    {
        /// <summary>
        /// Each array has exactly four slots, one per group from GroupNoEnumeration; a group number
        /// outside 1 to 4 makes GetNOMAttnParam and SetNOMAttnParam throw IndexOutOfRangeException.
        /// </summary>
        private Dictionary<int, DBNOMAttnParam[]> m_dicParam = new Dictionary<int, DBNOMAttnParam[]>();

        #region Private Member

        /// <summary>
        /// This column order fixes the order of the created table's columns and of the values
        /// passed after the table name to sInsertRecordFormat.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {"AUTOMIXGROUP", "ATTN" };

        private static readonly string  sInsertRecordFormat   = DBTableBase.GetInsertTable(aryCreateTableFormat);

        #endregion

        #region Constructor
        public DBNOMAttn(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        #endregion

        #region Differentiate from base

        /// <summary>
        /// Rebuilds cache and table from defaults: every memory area gets four groups at
        /// attenuation 10, then only memory area 1's rows are inserted, so MemoryEnumeration must
        /// yield 1 or the lookup throws KeyNotFoundException.
        /// </summary>
        public void Initialize()
        {
            //1) Clear:
            Delete();

            //2) Insert                                     

            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                RecreateNOMAttnParam(nMemoryArea);
            }

            SaveToDbCommand(1, Connection.CreateCommand());
        }

        public override void Delete()
        {
            // The cache is emptied along with the table, so after Delete every area-guarded method
            // returns early until an area is recreated.
            m_dicParam.Clear();

            Delete(TableName);
        }

        /// <summary>
        /// Counts the groups instead of returning a literal, so the result, 4, follows
        /// GroupNoEnumeration; Save(Stream) writes it as each memory area's record count.
        /// </summary>
        protected override int GetParamCount()
        {
            int iCount = 0;

            foreach (int nGroup in GroupNoEnumeration())
            {
                ++iCount;
            }

            return iCount;
        }

        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            // Objects of any other type are ignored; a matching entity replaces the cached slot
            // for its group, which requires the memory area to exist already.
            DBNOMAttnEnt ent = obj as DBNOMAttnEnt;
            if (ent != null)
            {
                SetNOMAttnParam(nMemoryArea, ent.AUTOMIXGROUP, new DBNOMAttnParam(ent));
            }
        }

        /// <summary>
        /// Pushes each group's cached attenuation into the table row whose AUTOMIXGROUP matches,
        /// issuing one update per group.
        /// </summary>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            Dictionary<string, object> dicWhere = new Dictionary<string, object>();

            Dictionary<string, object> dicParam = new Dictionary<string, object>();

            foreach (int nGroup in GroupNoEnumeration())
            {
                DBNOMAttnParam parAttn = GetNOMAttnParam(nMemoryArea, nGroup);

                // Both dictionaries are reused across iterations; each pass overwrites both keys
                // before the update, so nothing carries over from the previous group.
                dicWhere["AUTOMIXGROUP"] = nGroup;
                dicParam["ATTN"] = parAttn.m_nAttn;

                SetInt32Values(dicParam, dicWhere);
            }
        }

        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            // Select() with no filter returns every row; each row overwrites its group's slot, and
            // groups missing from the table keep their current cached value.
            DataRow[] rows = dtSource.Select();

            int nGroup;

            foreach (DataRow row in rows)
            {
                nGroup = Convert.ToInt32(row["AUTOMIXGROUP"]);

                SetNOMAttnParam(nMemoryArea, nGroup, new DBNOMAttnParam(row));
            }
        }

        /// <summary>
        /// TableNameで 設定値を_currentに上書きロードする
        /// </summary>
        public override void Store(int nMemoryArea)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            string query = string.Format("SELECT * FROM {0}", TableName);

            // The query selects every row of the working table, and LoadFromDataTable copies them
            // into this area's cache.
            LoadFromDataTable(nMemoryArea, GetDataTable(TableName, query));
        }

        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // Resetting to defaults first means groups absent from the file's table end up at
            // attenuation 10 instead of keeping values from an earlier load.
            RecreateNOMAttnParam(nMemoryArea);

            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName));
        }

        /// <summary>
        /// Issues one INSERT per group, four in all, reusing the given command by replacing its
        /// text each time.
        /// </summary>
        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            foreach (int nGroup in GroupNoEnumeration())
            {
                DBNOMAttnParam parAttn = GetNOMAttnParam(nMemoryArea, nGroup);

                cmd.CommandText = string.Format(sInsertRecordFormat,
                                                TableName, 
                                                nGroup, 
                                                parAttn.m_nAttn);                       

                cmd.ExecuteNonQuery();
            }
        }

        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            if (!m_dicParam.ContainsKey(nMemoryArea))
                return;

            //1) Create table:

            cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})",
                                                            TableName,
                                                            DBTableBase.GetInitializeTable(aryCreateTableFormat));

            cmdFile.ExecuteNonQuery();

            //2) Insert                                     

            SaveToDbCommand(nMemoryArea, cmdFile);
        }

        public override void Save(Stream ms, uint nFileVersion)
        {
            // Per memory area the stream gets a 4-byte count from BitConverter in the machine's
            // byte order, then one 3-byte entity per group: 4 + 4 × 3 = 16 bytes per area, with
            // the area number itself not written.
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                byte[] bytes = BitConverter.GetBytes(GetParamCount());
                ms.Write(bytes, 0, bytes.Length);

                foreach (int nGroup in GroupNoEnumeration())
                {
                    DBNOMAttnParam parAttn = GetNOMAttnParam(nMemoryArea, nGroup);

                    DBNOMAttnEnt entity = new DBNOMAttnEnt(UnitID, nGroup, parAttn);
                    entity.Write(ms);
                }
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            // Returns the shared static list itself, so a change a caller makes to it affects
            // every instance.
            return m_lstEditParam;
        }

        public override int[] GetEnabledRID()
        {
            List<int> list = new List<int>();

            // Passes no where dictionary and copies every returned RID into the result without
            // filtering.
            int[] aryRID = GetInt32Value("RID", null);

            foreach (int nRID in aryRID)
            {
                {
                    list.Add(nRID);
                }
            }

            return list.ToArray();
        }

        public override System.Type GetDataType()
        {
            return typeof(DBNOMAttnEnt);
        }

        #endregion Differentiate from base

        #region Private Member

        private DBNOMAttnParam GetNOMAttnParam(int nMemoryArea, int nGroup)
        {
            // Group numbers are 1-based while the array is 0-based: group 1 is slot 0 and group 4
            // is slot 3.
            return m_dicParam[nMemoryArea][nGroup - 1];
        }

        private void SetNOMAttnParam(int nMemoryArea, int nGroup, DBNOMAttnParam param)
        {
            m_dicParam[nMemoryArea][nGroup - 1] = param;
        }

        private void RecreateNOMAttnParam(int nMemoryArea)
        {
            // Replaces any existing array for the area, discarding its previous values.
            m_dicParam[nMemoryArea] = new DBNOMAttnParam[4];

            foreach (int nGroup in GroupNoEnumeration())
            {
                m_dicParam[nMemoryArea][nGroup - 1] = new DBNOMAttnParam();
            }
        }

        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            int nMemoryArea = nCurrentMemoryNo;

            int nGroup = Convert.ToInt32(dicWhere["AUTOMIXGROUP"]);

            DBNOMAttnParam param = GetNOMAttnParam(nMemoryArea, nGroup);

            // A null slot counts as Same, so only a present parameter with a different ATTN yields
            // DiffUnsafeArea; an unknown memory area throws KeyNotFoundException before this
            // check.
            if (null == param)
            {
                return ParamIdentify.Same;
            }

            if (!param.Verify(dicParam)) return ParamIdentify.DiffUnsafeArea;

            return ParamIdentify.Same;
        }

        /// <summary>
        /// Filled once by the static constructor: AUTOMIXGROUP is marked true and ATTN false,
        /// matching Load and HasSameValue, which put AUTOMIXGROUP in the where dictionary and ATTN
        /// among the values.
        /// </summary>
        private static List<DataParamType> m_lstEditParam = new List<DataParamType>();

        static DBNOMAttn()
        {
            m_lstEditParam.Add(new DataParamType("AUTOMIXGROUP", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("ATTN", false, TypeCode.Byte));
        }

        public static IEnumerable<int> GroupNoEnumeration()
        {
            // Fixed range 1 to 4; the array length in RecreateNOMAttnParam must stay equal to this
            // upper bound.
            for (int nGroup = 1; nGroup <= 4; ++nGroup)
            {
                yield return nGroup;
            }
        }

        #endregion
    }

    /// <summary>
    /// One group's cached attenuation; the parameterless constructor sets 10, the others take the
    /// ATTN column of a row or the field of an entity.
    /// </summary>
    public class DBNOMAttnParam
    {
        #region Parameter

        public int m_nAttn;

        #endregion Parameter

        #region Constructor

        public DBNOMAttnParam()
        {
            m_nAttn = 10;
        }

        public DBNOMAttnParam(DataRow dr)
        {
            m_nAttn = Convert.ToInt32(dr["ATTN"]);
        }

        public DBNOMAttnParam(DBNOMAttnEnt entity)
        {
            // The byte widens to Int64 and narrows to int without change, so the value stays in 0
            // to 255.
            m_nAttn = (int)Convert.ToInt64(entity.ATTN);
        }

        #endregion Constructor

        /// <summary>
        /// メモリーワーク⇔カレント間のパラメータ検証時に使用
        /// </summary>
        /// <param name="dicParam"></param>
        /// <returns>true: 同じ。false:違う</returns>
        public bool Verify(Dictionary<string, object> dicParam)
        {
            // Only ATTN is compared; a dictionary without an ATTN key throws KeyNotFoundException.
            if (m_nAttn != Convert.ToInt32(dicParam["ATTN"]))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Three-byte binary record used by Save(Stream): unit ID, group and attenuation, one byte
    /// each, written and read in that order.
    /// </summary>
    public class DBNOMAttnEnt : DBEntity 
    {
        #region Parameter

        public byte UNITID;
        public byte AUTOMIXGROUP;
        public byte ATTN;

        #endregion Parameter

        #region Constructor

        public DBNOMAttnEnt() { }

        public DBNOMAttnEnt(UnitIDType nUnitID, int nGroup, DBNOMAttnParam param)
        {
            UNITID = (byte)nUnitID;
            AUTOMIXGROUP = (byte)nGroup;
            // The cast keeps only the low 8 bits in an unchecked context, so an attenuation of 300
            // would be stored as 44.
            ATTN = (byte)param.m_nAttn;
        }

        public DBNOMAttnEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                UNITID = (byte)Convert.ToInt64(nUnitID);
                AUTOMIXGROUP = (byte)Convert.ToInt64(dtRow["AUTOMIXGROUP"]);
                ATTN = (byte)Convert.ToInt64(dtRow["ATTN"]);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion Constructor

        #region Differentiate from base

        /// <summary>
        /// Reads the three bytes in the same order Write emits them; a stream that ends early makes
        /// ReadByte throw EndOfStreamException.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader reader = new BinaryReader(ms);

            UNITID = (byte)reader.ReadByte();
            AUTOMIXGROUP = (byte)reader.ReadByte();
            ATTN = (byte)reader.ReadByte();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // Overwrites the unit ID read from the stream so the imported record belongs to the
            // destination unit.
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);

            writer.Write(UNITID);
            writer.Write(AUTOMIXGROUP);
            writer.Write(ATTN);
        }
        #endregion Differentiate from base
    }
}
