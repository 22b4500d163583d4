/*
 * Base for parameter tables that live both as a database table and as per-memory-number state in a
 * derived class. Load and Import read a binary stream inside one transaction: after an optional
 * Initialize, each memory number's block is an Int32 count followed by that many entities, which
 * are read, capped by PickupEntity and passed to Attach. The edit-data methods pack and unpack
 * fixed-layout records described by GetEditParams for sending, querying, applying and verifying
 * changes, and HasSameValue leaves the comparison to the derived class. m_dicStoredForConvert is
 * static, so all derived tables share it until ClearStoredForConvert empties it.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    public abstract class DBParamBase : DBTableBase
    {
        /// <summary>
        /// Static, so there is one dictionary for every table instance. The base StoreForConvert
        /// never adds to it.
        /// </summary>
        protected static Dictionary<string, DBEntity[]> m_dicStoredForConvert = new Dictionary<string, DBEntity[]>();


        public abstract void Attach(int nMemoryArea, DbCommand cmd, object obj);

        public abstract void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig);

        public abstract void Save(int nMemoryArea, DbCommand cmdFile);

        public abstract void Store(int nMemoryArea);

        public abstract List<DataParamType> GetEditParams();

        public abstract int[] GetEnabledRID();

        protected abstract void SaveToDbCommand(int nMemoryArea, DbCommand cmd);

        protected abstract ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo);

        protected abstract int GetParamCount();

        /// <summary>
        /// Caps the entities kept at GetParamCount. A block of 70 with a parameter count of 64
        /// keeps the first 64, and a smaller or equal block is returned as is. The extra entities
        /// have already been read, so the stream position is not affected.
        /// </summary>
        protected virtual DBEntity[] PickupEntity(DBEntity[] arySource, int nDataNum)
        {
            if (nDataNum > GetParamCount())
            {
                nDataNum = GetParamCount();
                var arySave = new DBEntity[nDataNum];
                System.Array.Copy(arySource, arySave, nDataNum);
                return arySave;
            }
            else
            {
                return arySource;
            }
        }

        public DBParamBase(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID) { }

        /// <summary>
        /// A negative count is rejected. On a seekable stream, so is a count larger than the bytes
        /// left, which assumes each entity takes at least one byte and so bounds the array
        /// CreateData allocates. Non-seekable streams get only the sign check.
        /// </summary>
        private static int ReadEntityCount(BinaryReader br, Stream ms)
        {
            var nNumCount = br.ReadInt32();
            if (nNumCount < 0)
            {
                throw new InvalidDataException();
            }
            if (ms.CanSeek && nNumCount > ms.Length - ms.Position)
            {
                throw new EndOfStreamException();
            }
            return nNumCount;
        }

        /// <summary>
        /// Writes nothing here. Tables that persist to a stream override it.
        /// </summary>
        public override void Save(Stream ms, uint nFileVersion) { }

        public virtual void Paste(int nRID, object obj) { }

        public virtual void SetStereoLink(CHAREA nChArea, int nChannel) { }




        /// <summary>
        /// デフォルトの作業領域ファイルが取り込まれる前に作業領域をロードする際に発生する
        /// メモリ不足の回避用に使用する。
        /// </summary>
        /// <param name="nMemoryArea"></param>
        /// <param name="bChangeSafeEnabled"></param>
        public virtual void LoadWithCreateWorkArea(int nMemoryArea, bool bChangeSafeEnabled)
        {
            // If the RID lookup does not give 1, the in-memory state is inserted as rows.
            // Otherwise the existing rows are overwritten from memory with every channel reloaded.
            // The command here is not bound to a transaction.
            if (GetInt32Value("RID", 0, 1) != 1)
            {
                DbCommand cmd = this.Connection.CreateCommand();
                this.SaveToDbCommand(nMemoryArea, cmd);
            }
            else
            {
                this.Load(nMemoryArea, true, bChangeSafeEnabled);
            }
        }


        public override bool Load(Stream ms, uint nFileVersion)
        {
            // Everything written through cmdTemp joins the transaction. If a read or an Attach
            // throws before Commit, disposing the transaction rolls back the database changes, but
            // state already held in memory by the derived class stays.
            using (var transaction = Connection.BeginTransaction())
            {
                var cmdTemp = Connection.CreateCommand();
                cmdTemp.Transaction = transaction;

                // Initialize resets the derived table before reading, so stream data replaces
                // earlier state rather than merging with it.
                if (this is IRequireInitialize)
                {
                    var irq = this as IRequireInitialize;
                    irq.Initialize();
                }
                foreach (int nMemoryNo in DataConst.MemoryEnumeration())
                {
                    var sTableName = GetTableName(nMemoryNo);
                    // nameentityの場合は、件数(ブロック数)の32bitを読む。
                    var br = new BinaryReader(ms);
                    // The reader above is not disposed, because disposing a BinaryReader closes
                    // ms, and the entities and later blocks are still read from it.
                    var nNumCount = ReadEntityCount(br, ms);

                    var aryDBEnt = CreateData(nNumCount);
                    // Every entity in the block is read, including any that PickupEntity then
                    // drops, so the stream ends up at the start of the next block.
                    foreach (var dbEnt in aryDBEnt)
                    {
                        dbEnt.Read(ms, nFileVersion);
                    }
                    aryDBEnt = PickupEntity(aryDBEnt, nNumCount);
                    foreach (var dbEnt in aryDBEnt)
                    {
                        Attach(nMemoryNo, cmdTemp, dbEnt);
                    }

                    // The base implementation does nothing; derived tables may keep the entities
                    // under the memory number's table name.
                    StoreForConvert(sTableName, aryDBEnt);
                }
                transaction.Commit();
            }
            return true;
        }


        /// <summary>
        /// ストリームから読み込んだデータをインポート
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="nDstUnitID"></param>
        /// <returns></returns>
        public override bool Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            // Follows the same sequence as Load(Stream), except that entities are read through
            // Import, which also receives nDstUnitID.
            using (var transaction = Connection.BeginTransaction())
            {
                var cmdTemp = Connection.CreateCommand();
                cmdTemp.Transaction = transaction;

                if (this is IRequireInitialize)
                {
                    var irq = this as IRequireInitialize;
                    irq.Initialize();
                }
                foreach (int nMemoryNo in DataConst.MemoryEnumeration())
                {
                    var sTableName = GetTableName(nMemoryNo);
                    // nameentityの場合は、件数(ブロック数)の32bitを読む。
                    var br = new BinaryReader(ms);
                    var nNumCount = ReadEntityCount(br, ms);

                    var aryDBEnt = CreateData(nNumCount);
                    foreach (var dbEnt in aryDBEnt)
                    {
                        dbEnt.Import(ms, nFileVersion, nDstUnitID);
                    }
                    aryDBEnt = PickupEntity(aryDBEnt, nNumCount);
                    foreach (var dbEnt in aryDBEnt)
                    {
                        Attach(nMemoryNo, cmdTemp, dbEnt);
                    }

                    StoreForConvert(sTableName, aryDBEnt);
                }
                transaction.Commit();
            }
            return true;
        }


        /// <summary>
        /// Writes one edit record per EID while it fits within ms.Capacity and returns the EIDs
        /// written. All records have the same length, so once one does not fit, none of the later
        /// ones do. Tables with no edit parameters write nothing and return an empty list.
        /// </summary>
        public List<int> CreateSendEditData(MemoryStream ms, List<int> lstSendEID)
        {
            var lstSendedEid = new List<int>();

            var lstEditParam = GetEditParams();
            if (lstEditParam.Count > 0)
            {
                var bw = new BinaryWriter(ms);
                var lEditParamLength = GetEditParamLength(lstEditParam);
                foreach (var nEID in lstSendEID)
                {
                    if (ms.Position + lEditParamLength <= ms.Capacity)
                    {
                        CreateSendParam(nEID, bw, lstEditParam, false);
                        lstSendedEid.Add(nEID);
                    }
                }
            }

            return lstSendedEid;
        }


        /// <summary>
        /// Empty buffers are skipped, and each non-empty buffer is handed to ApplyEditParam as one
        /// record.
        /// </summary>
        public void ApplyEditData(List<byte[]> lstData, UnitIDType nUnitID)
        {
            var lstEditParam = GetEditParams();
            foreach (var by in lstData)
            {
                if (by.Length > 0)
                {
                    var br = new BinaryReader(new MemoryStream(by));
                    ApplyEditParam(br, lstEditParam, nUnitID);
                }
            }
        }


        /// <summary>
        /// Stops at the first record whose values differ and returns false. An empty list, or one
        /// holding only empty buffers, returns true.
        /// </summary>
        public bool VerifyEditData(List<byte[]> lstData, UnitIDType nUnitID, int nCurrentMemoryNo)
        {
            var lstEditParam = GetEditParams();
            foreach (var by in lstData)
            {
                if (by.Length > 0)
                {
                    var br = new BinaryReader(new MemoryStream(by));
                    if (!HasSameValue(br, lstEditParam, nUnitID, nCurrentMemoryNo))
                    {
                        return false;
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Reads all key fields first in GetEditParams order, then all non-key fields, so keys come
        /// before values on the wire even when the list mixes them. Multi-byte fields pass through
        /// EndianHelper.Change, and a type code outside these five is neither read nor stored. For
        /// DBMute, the bytes 01 05 01 give CHAREA 1 and CH 5 as keys and MUTEON 1 as the value,
        /// each stored as a byte.
        /// </summary>
        protected bool HasSameValue(BinaryReader br, List<DataParamType> lstEditParam, UnitIDType nUnitID, int nCurrentMemoryNo)
        {
            // 最初にキー項目にする値を表で定義された順番に取り出し。
            var dicWhere = new Dictionary<string, object>();
            foreach (var dpt in lstEditParam)
            {
                if (dpt.IsKeyParam)
                {
                    switch (dpt.TypeCode)
                    {
                        case System.TypeCode.Byte:
                            dicWhere[dpt.Name] = br.ReadByte();
                            break;
                        case System.TypeCode.Int16:
                            dicWhere[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadInt16());
                            break;
                        case System.TypeCode.UInt16:
                            dicWhere[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadUInt16());
                            break;
                        case System.TypeCode.Int32:
                            dicWhere[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadInt32());
                            break;
                        case System.TypeCode.UInt32:
                            dicWhere[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadUInt32());
                            break;
                    }
                }
            }
            // 次に非キー項目。
            var dicParam = new Dictionary<string, object>();
            foreach (var dpt in lstEditParam)
            {
                if (!dpt.IsKeyParam)
                {
                    switch (dpt.TypeCode)
                    {
                        case System.TypeCode.Byte:
                            dicParam[dpt.Name] = br.ReadByte();
                            break;
                        case System.TypeCode.Int16:
                            dicParam[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadInt16());
                            break;
                        case System.TypeCode.UInt16:
                            dicParam[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadUInt16());
                            break;
                        case System.TypeCode.Int32:
                            dicParam[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadInt32());
                            break;
                        case System.TypeCode.UInt32:
                            dicParam[dpt.Name] = MELDARIA.WPFHelper.EndianHelper.Change(br.ReadUInt32());
                            break;
                    }
                }
            }

            // 同じかどうか比較
            if (HasSameValue(dicParam, dicWhere, nCurrentMemoryNo) == ParamIdentify.Same)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Unlike CreateSendEditData, the space left is computed once as Capacity minus Position
        /// and reduced after each record. Records are written with CreateSendParam's last argument
        /// set to true.
        /// </summary>
        public List<int> CreateQueryEditData(MemoryStream ms, List<int> lstQueryEID)
        {
            var lstSendedEid = new List<int>();

            var lstEditParam = GetEditParams();
            if (lstEditParam.Count > 0)
            {
                var bw = new BinaryWriter(ms);
                var lEditParamLength = GetEditParamLength(lstEditParam);
                long lAvailableQuerySize = ms.Capacity - ms.Position;
                foreach (var nEID in lstQueryEID)
                {
                    if (lAvailableQuerySize >= lEditParamLength)
                    {
                        CreateSendParam(nEID, bw, lstEditParam, true);
                        lstSendedEid.Add(nEID);
                        lAvailableQuerySize -= lEditParamLength;
                    }
                }
            }
            return lstSendedEid;
        }



        /// <summary>
        /// Collects the RID that GetEditParamRID reads from each non-empty buffer and drops
        /// negative results.
        /// </summary>
        public List<int> ParseChangedEditData(List<byte[]> lstData)
        {
            var lstParsedEID = new List<int>();

            var lstEditParam = GetEditParams();
            foreach (var by in lstData)
            {
                if (by.Length > 0)
                {
                    var br = new BinaryReader(new MemoryStream(by));
                    var nEid = GetEditParamRID(br, lstEditParam);

                    if (nEid >= 0)
                    {
                        lstParsedEID.Add(nEid);
                    }
                }
            }
            return lstParsedEID;
        }

        /// <summary>
        /// Returns an entity built from the first row with this RID, using the current
        /// DataConst.FileVersion, or null when there is no table or no row.
        /// </summary>
        public DBEntity GetDBEntity(int nRID)
        {
            var sql = string.Format("SELECT * FROM {0} WHERE RID={1}", TableName, nRID);
            var dtRow = GetDataTable(TableName, sql);
            if (dtRow != null)
            {
                foreach (System.Data.DataRow dr in dtRow.Rows)
                {
                    return this.CreateData(UnitID, dr, DataConst.FileVersion);
                }
            }

            return null;
        }

        virtual protected void StoreForConvert(string sTableName, DBEntity[] aryDBEnt)
        {
        }

        /// <summary>
        /// Releases entities kept by derived StoreForConvert overrides; the static dictionary
        /// otherwise keeps them for as long as the program runs.
        /// </summary>
        public static void ClearStoredForConvert()
        {
            m_dicStoredForConvert.Clear();
        }

    }
}
