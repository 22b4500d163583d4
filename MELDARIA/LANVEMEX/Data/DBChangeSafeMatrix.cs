/*
 * Keeps one unit's matrix safe-group rows in a table on the connection and moves them between that
 * table, a saved file and a byte stream. Initialize builds a zeroed row for every key of seven
 * fixed input/bus area pairings; Load and Save copy rows to and from a file table built from the
 * same column list; DBChangeSafeMatrixEnt reads and writes one record as a fixed binary layout.
 * GetChangeSafeGroup and SetChangeSafeGroup address one row by its four key columns, and each
 * write through SetChangeSafeGroup marks the row for sending in the unit's database. SetStereoLink
 * reuses that setter to copy a left channel's rows onto its right neighbour.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// マトリクスのセーフグループテーブル: 入力エリア・バスエリア・チャンネル・オフセット(バス4本単位)ごとに
    /// 4つのロケーションのセーフグループを1バイトずつ SAVED に持つ(ロケーション0が最上位バイト)。
    /// </summary>
    public class DBChangeSafeMatrix : DBStaticBase, IRequireInitialize, IRequireFileIO
    {
        /// <summary>
        /// Column order shared by the table definition and both statement formats, so Initialize
        /// and Attach must pass their values in this order.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = { "CHAREA", "BUSAREA", "CH", "OFFSET", "SAVED" };
        /// <summary>
        /// The insert format serves new rows; the replace format carries a whole row taken from an
        /// existing table.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        private static List<DataParamType> m_lstEditParam;

        static DBChangeSafeMatrix()
        {
            // The four key columns that Initialize varies to make each row are flagged true here,
            // and SAVED, the only value column, false.
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("BUSAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("OFFSET", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("SAVED", false, TypeCode.UInt32));
        }

        public DBChangeSafeMatrix(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.UnitID = nUnitID;
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// ChangeSafeGroupMatrixBaseObjCollection と同じ組合せ(入力エリア・バスエリア)で、
        /// バス4本ごとのオフセットに1行ずつ、グループ無し(0)で作る。
        /// </summary>
        public void Initialize()
        {
            // Clearing first makes Initialize rebuild the table instead of adding duplicate keys.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            Action<CHAREA, CHAREA> act = (nChArea, nBusArea) =>
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    foreach (int nBusChannel in DataConst.MaxChannelEnumeration(nBusArea))
                    {
                        // Only bus channels congruent to 1 modulo 4 make a row, one per block of
                        // four buses; with buses 1 to 8, bus 1 gives offset (1-1)/4 = 0 and bus 5
                        // gives (5-1)/4 = 1, so two rows per input channel.
                        if ((nBusChannel & 3) == 1)
                        {
                            cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nChArea),
                                Convert.ToInt32(nBusArea), nChannel, (nBusChannel - 1) / 4, 0);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            };
            // Only these seven pairings get rows; for any other pairing GetChangeSafeGroup returns
            // 0 and SetChangeSafeGroup finds no row and changes nothing.
            act(CHAREA.Input, CHAREA.AudioBus);
            act(CHAREA.COBRAInput, CHAREA.AudioBus);
            act(CHAREA.Output, CHAREA.AudioBus);
            act(CHAREA.Output, CHAREA.ExtInBus);
            act(CHAREA.Output, CHAREA.CobraBus);
            act(CHAREA.COBRAOutput, CHAREA.AudioBus);
            act(CHAREA.COBRAOutput, CHAREA.ExtInBus);
        }

        public override void Attach(object obj)
        {
            // Objects of any other type are ignored without error.
            DBChangeSafeMatrixEnt ent = obj as DBChangeSafeMatrixEnt;
            if (ent != null)
            {
                DbCommand cmd = Connection.CreateCommand();
                // The entity's UNITID is not written, as the table has no unit column.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, ent.CHAREA, ent.BUSAREA, ent.CH, ent.OFFSET, ent.SAVED);
                cmd.ExecuteNonQuery();
            }
        }

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Existing rows are removed, then each row read from the file table is written back
            // through the replace format.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            DataRow[] rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow row in rows)
            {
                cmd.CommandText = String.Format(sReplaceRecordFormat, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                cmd.ExecuteNonQuery();
            }
        }

        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // The file must not already hold a table of this name, or this CREATE statement fails.
            cmdFile.CommandText = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

            // A null result still leaves an empty table in the file.
            DataTable dt = GetAllValues(UnitID, TableName);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    cmdFile.CommandText = String.Format(sReplaceRecordFormat, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                    cmdFile.ExecuteNonQuery();
                }
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override Type GetDataType()
        {
            return typeof(DBChangeSafeMatrixEnt);
        }

        private static Dictionary<string, object> GetWhere(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] = Convert.ToInt32(nChArea);
            dicWhere["BUSAREA"] = Convert.ToInt32(nBusArea);
            dicWhere["CH"] = nChannel;
            dicWhere["OFFSET"] = nOffset;
            return dicWhere;
        }

        /// <summary>
        /// 4ロケーション分のセーフグループ(1バイトずつ)。行が無ければ 0。
        /// </summary>
        public int GetChangeSafeGroup(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset)
        {
            // Matching rows come back as an array; the first is used, and a missing row reads as
            // 0.
            int[] aryValue = GetInt32Value("SAVED", GetWhere(nChArea, nBusArea, nChannel, nOffset));
            if (aryValue.Length > 0)
            {
                return aryValue[0];
            }
            return 0;
        }

        public void SetChangeSafeGroup(CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset, int nGroup)
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["SAVED"] = nGroup;
            // Each matching row is updated and then flagged for sending; when no row matches,
            // nothing is written and nothing is flagged.
            foreach (int nRID in GetInt32Value("RID", GetWhere(nChArea, nBusArea, nChannel, nOffset)))
            {
                SetInt32Values(dicParam, nRID);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, nRID);
            }
        }

        /// <summary>
        /// 全行をグループ無しにする。
        /// </summary>
        public void Clear()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["SAVED"] = 0;
            // No row id is given, so the update is not limited to one row; unlike
            // SetChangeSafeGroup, no send flag is set here.
            SetInt32Values(dicParam, null);
        }

        /// <summary>
        /// 新たにステレオリンクされたチャンネル(奇数側=Lch)のセーフグループを、Rch(チャンネル+1)に写す。
        /// </summary>
        public void SetStereoLink(Dictionary<ChannelAreaInfo, bool> dicAfterStereoCfg, Dictionary<ChannelAreaInfo, bool> dicBeforeStereoCfg)
        {
            foreach (KeyValuePair<ChannelAreaInfo, bool> pair in dicAfterStereoCfg)
            {
                ChannelAreaInfo cai = pair.Key;
                // A channel missing from the earlier configuration counts as not linked.
                bool bBefore = dicBeforeStereoCfg.ContainsKey(cai) && dicBeforeStereoCfg[cai];
                // Acts only on a change from unlinked to linked on an odd channel: linking channel
                // 3 copies its rows to channel 4, while unlinking, or an even channel, copies
                // nothing.
                if (pair.Value && !bBefore && ((cai.Channel & 0x01) == 0x01))
                {
                    Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                    dicWhere["CHAREA"] = Convert.ToInt32(cai.ChArea);
                    dicWhere["CH"] = cai.Channel;
                    Dictionary<string, object> dicParam = new Dictionary<string, object>();
                    // The keys name the columns read back from each row matching CHAREA and CH;
                    // the rows themselves are read through dr below.
                    dicParam["BUSAREA"] = 0;
                    dicParam["OFFSET"] = 0;
                    dicParam["SAVED"] = 0;
                    DataTable dt = GetSelectedValues(dicParam, dicWhere);
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Each bus area and offset of the left channel is written to the same
                            // key on channel + 1; a right-channel row that does not exist is
                            // skipped by the setter, and each row written is flagged for sending.
                            SetChangeSafeGroup(cai.ChArea, (CHAREA)Convert.ToInt32(dr["BUSAREA"]), cai.Channel + 1,
                                Convert.ToInt32(dr["OFFSET"]), Convert.ToInt32(dr["SAVED"]));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// マトリクスセーフグループ1行: UNITID, CHAREA, BUSAREA, CH, OFFSET の各1バイトと SAVED の4バイト。
    /// </summary>
    internal class DBChangeSafeMatrixEnt : DBEntity
    {
        /// <summary>
        /// Binary layout of one record: five single bytes followed by a four-byte int, nine bytes
        /// in all; Read and Write must keep this order.
        /// </summary>
        public byte UNITID;
        public byte CHAREA;
        public byte BUSAREA;
        public byte CH;
        public byte OFFSET;
        public int SAVED;

        public DBChangeSafeMatrixEnt() { }

        public DBChangeSafeMatrixEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // Casting to byte keeps only the low eight bits in the default unchecked context,
                // so a stored 300 would come out as 44.
                UNITID = (byte)Convert.ToInt64(nUnitID);
                CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
                BUSAREA = (byte)Convert.ToInt64(dtRow["BUSAREA"]);
                CH = (byte)Convert.ToInt64(dtRow["CH"]);
                OFFSET = (byte)Convert.ToInt64(dtRow["OFFSET"]);
                SAVED = (int)Convert.ToInt64(dtRow["SAVED"]);
            }
            catch (Exception ex)
            {
                // The error is logged and then thrown again, so the caller's load stops at the bad
                // row.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public override void Read(Stream ms, uint nFileVersion)
        {
            // The reader is not disposed, since disposing it would close the shared stream that
            // later records are read from.
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            CHAREA = br.ReadByte();
            BUSAREA = br.ReadByte();
            CH = br.ReadByte();
            OFFSET = br.ReadByte();
            SAVED = br.ReadInt32();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // The record keeps its data but is moved to the destination unit, whose id replaces
            // the one read from the stream.
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(CHAREA);
            bw.Write(BUSAREA);
            bw.Write(CH);
            bw.Write(OFFSET);
            bw.Write(SAVED);
        }
    }
}
