/*
 * Keeps fader settings for every channel slot in seven channel areas, one copy per memory area,
 * and moves them between that in-memory store, a shared database table, SQLite files and a binary
 * stream. Each slot also has a numeric ID with an edit flag, so edits can be tracked and weighed
 * against a preset's change-safe groups. Recall paths such as Store and the file Load fill memory
 * from table rows. Load writes a memory area back to the table, and the Save overloads export it.
 * Grouping methods query the table for enabled channels that share a grouping number and adjust
 * their fader and trim together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// フェーダパラメータクラス
    /// </summary>
    internal class DBFader : DBParamBase, IRequireInitialize, IRequireChannelInfoChanged, ISupportGrouping, IRequireChangeSafe
    {
        /// <summary>
        /// Maps a key packed by GetParamKey to a sequential ID, numbered from 1 in the constructor;
        /// GetParamFromKey searches this map in reverse to recover the area and channel.
        /// </summary>
        private Dictionary<int, int> m_dicRID;  // Key : ParamKey, Value : RID

        //　テーブル作成時のフォーマット
        private static readonly string[] aryCreateTableFormat = {
                                                "CHAREA", 
                                                "CH", 
                                                "ENABLED",
                                                "GROUPINGNO",
                                                "FADER", 
                                                "FADERON",
                                                "GRTRIM", 
                                                 };

        // INSERTレコードのコマンド
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        // 編集可能パラメータのリスト
        private static List<DataParamType> m_lstEditParam;

        // メモリ番号をキーにしたフェーダパラメータ
        private Dictionary<int, Dictionary<CHAREA, DBFaderParam[]>> m_dicParam = new Dictionary<int, Dictionary<CHAREA, DBFaderParam[]>>();

        // メモリ番号をキーにした編集フラグ
        private Dictionary<int, bool> m_dicEdited = new Dictionary<int, bool>();

        /// <summary>
        /// Builds the editable-parameter list once for all instances. GetEditParams hands out this
        /// same list object, so any change a caller makes to it is seen by every instance. CHAREA
        /// and CH are the only entries flagged true.
        /// </summary>
        static DBFader()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("GROUPINGNO", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("FADERON", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("FADER", false, TypeCode.Int16));
            m_lstEditParam.Add(new DataParamType("GRTRIM", false, TypeCode.Int16));
        }

        /// <summary>
        /// Creating an instance also creates the backing table with the seven columns listed above.
        /// </summary>
        public DBFader(DbConnection cnn, string sTableName, UnitIDType nUnitID) :
            base(cnn, sTableName, nUnitID)
        {
            // テーブル作成
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));

            // RIDキー作成
            m_dicRID = new Dictionary<int, int>();
            // IDs are assigned in the fixed CHAREA order below, one per channel slot up to each
            // area's maximum, not its configured count. For example, if Input allowed 4 slots,
            // Input channels 1 to 4 would get IDs 1 to 4 and COBRAInput channel 1 would get 5.
            // Every ID starts out not edited.
            int nRID = 1;

            // Each key is registered exactly once here; later lookups through m_dicRID and
            // m_dicEdited throw for any key or ID not created at this point.
            Action<CHAREA> funcMakeParamKey = nChArea =>
            {
                // CHAREA毎のキー作成
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    m_dicRID[GetParamKey(nChArea, nChannel)] = nRID;
                    m_dicEdited[nRID] = false;
                    nRID++;
                }
            };

            // The order of these calls fixes the ID numbering, so it must stay in step with the
            // CHAREA order used by GetParamCount and RecreateFaderParam.
            funcMakeParamKey(CHAREA.Input);
            funcMakeParamKey(CHAREA.COBRAInput);
			funcMakeParamKey(CHAREA.AudioBus);
            funcMakeParamKey(CHAREA.ExtInBus);
			funcMakeParamKey(CHAREA.CobraBus);
            funcMakeParamKey(CHAREA.Output);
            funcMakeParamKey(CHAREA.COBRAOutput);


        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // 消去
            Delete();

            // パラメータを作りなおし
            foreach (int nMemoryArea in DataConst.MemoryEnumeration())
            {
                // Every memory area is rebuilt with default values, and enabled flags follow the
                // current configured channel counts.
                RecreateFaderParam(nMemoryArea);
            }

            // Only memory area 1 is written into the emptied table, so after initialization the
            // table mirrors the defaults of that area.
            SaveToDbCommand(1, this.Connection.CreateCommand());
        }

        /// <summary>
        /// Clears the in-memory copies for all memory areas together with the table rows, so any
        /// call that needs a memory area fails or returns early until RecreateFaderParam runs
        /// again.
        /// </summary>
        public override void Delete()
        {
            m_dicParam.Clear();
            Delete(TableName);        
        }

        /// <summary>
        /// 現在のパラメータ数を返します。
        /// </summary>
        /// <returns></returns>
        protected override int GetParamCount()
        {
            // Counts the channel slots across the same seven areas the constructor numbers, so the
            // result equals the number of IDs in m_dicRID.
            int nCount = 0;

            Action<CHAREA> funcGetCount = (nChArea) =>
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    nCount++;
                }
            };

            funcGetCount(CHAREA.Input);
            funcGetCount(CHAREA.COBRAInput);
            funcGetCount(CHAREA.AudioBus);
            funcGetCount(CHAREA.ExtInBus);
            funcGetCount(CHAREA.CobraBus);
            funcGetCount(CHAREA.Output);
            funcGetCount(CHAREA.COBRAOutput);

            return nCount;
        }

        /// <summary>
        /// フェーダー数には 1 / 3, 1 / 6 分周の残骸が残っています。
        /// D2000 Control からのメモリリコールでは拡張子が .bak の
        /// バックアップファイルが D2000 の SYS 内に存在するため、
        /// それを使用したメモリリコールを行います。
        /// </summary>
        /// <param name="arySource">全ファイルのフェーダ－情報</param>
        /// <param name="nDataNum">メモリリコールに使用するファイルのフェーダ数</param>
        /// <returns>必要なフェーダ－数分の配列</returns>
        protected override DBEntity[] PickupEntity(DBEntity[] arySource, int nDataNum)
        {
            // A source holding more entries than this class has slots is thinned by taking every
            // n-th entry. For example, with 100 slots and nDataNum 300, nDivisionNum is 3, and
            // entries 0, 3, 6 and so on fill a third-length array. A source holding the same or
            // fewer entries is returned unchanged.
            if (nDataNum > GetParamCount())
            {
                // Integer division, so 250 entries over 100 slots gives a step of 2.
                int nDivisionNum = nDataNum / GetParamCount();
                DBEntity[] entDivArea = new DBEntity[arySource.Length / nDivisionNum];
                int nCount = 0;
                foreach (DBEntity entData in arySource)
                {
                    if (nCount % nDivisionNum == 0)
                    {
                        entDivArea[nCount / nDivisionNum] = entData;
                    }
                    nCount++;
                }

                return entDivArea;
            }
            else
            {
                return arySource;
            }
        }

        /// <summary>
        /// Entities of any other type are ignored. A matching one replaces the slot named by its
        /// CHAREA and CH byte fields, so that memory area and area array must already exist.
        /// </summary>
        public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
        {
            DBFaderEnt ent = obj as DBFaderEnt;
            if (ent != null)
            {
                SetFaderParam(nMemoryArea, (CHAREA)ent.CHAREA, ent.CH, new DBFaderParam(ent));
            }
        }

        /// <summary>
        /// パラメータ変更通知
        /// 呼ばれる時は確実に値が変わっているので比較する必要はありません。
        /// </summary>
        /// <param name="nRID">変更されたパラメータのID</param>
        /// <returns>編集開始ならtrue</returns>
        public bool OnDataChanged(int nRID)
        {
            // 編集始めだったらtrueを返す
            if (!m_dicEdited[nRID])
            {
                // Only the first change since the last clear returns true, so callers can react
                // once per edit session. An ID that the constructor never registered throws.
                m_dicEdited[nRID] = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// いづれかのパラメータが編集状態になっているかどうか調べます。
        /// </summary>
        /// <returns></returns>
        public bool IsEditing()
        {
            // Reports true as soon as any one ID is flagged as edited, and false for an instance
            // with no edits.
            foreach (var pair in m_dicEdited)
            {
                if (pair.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if any edited ID belongs to a change-safe group that the new preset lacks
        /// or marks false, meaning that edit would not be protected when switching. For example, an
        /// edited channel in group G counts as protected only when the preset maps G to true.
        /// </summary>
        public bool IsDBEditingUnsafeArea(int nNewPresetNo)
        {
            Dictionary<ChangeSafeGroup, bool> dicCSP = DataStatic.GetChangeSafePresets(nNewPresetNo);
            foreach (var pair in m_dicEdited)
            {
                if (pair.Value)
                {
                    CHAREA nChArea = CHAREA.None;
                    int nChannel = 0;
                    GetParamFromKey(pair.Key, ref nChArea, ref nChannel);
                    var ret = DataStatic.GetDB(UnitID).GetChangeSafeGroupCh(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));
                    if (!dicCSP.ContainsKey(ret) || !dicCSP[ret])
                    {
                        return true;
                    }                   
                }
            }

            return false;
        }

        /// <summary>
        /// 編集フラグをクリアします。
        /// </summary>
        public void ClearEditFlag()
        {
            // Resets the flag of every registered ID, not just those flagged, so it also restores
            // any entry set to false elsewhere.
            foreach (var pair in m_dicRID)
            {
                m_dicEdited[pair.Value] = false;
            }
        }

        /// <summary>
        /// 指定のメモリエリアのパラメータからDBに反映させる。
        /// </summary>
        /// <param name="nMemoryArea"></param>
        public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
            // Copies one memory area into the table. A memory area that was never built does
            // nothing and leaves the edit flags untouched.
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            // Change-safe state is read from the preset with the same number as the memory area.
            Dictionary<ChangeSafeGroup, bool> dicCSP = DataStatic.GetChangeSafePresets(nMemoryArea);

            // Both dictionaries are reused across channels. Every key is overwritten on each pass,
            // so no value from an earlier channel carries over.
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
            {
                dicParams["CHAREA"] = nChArea;

                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    var value = GetFaderParam
                        (nMemoryArea, nChArea, nChannel);

                    // Disabled channels are always written. An enabled channel is skipped only
                    // when change-safe is on and the preset marks its group true, so its current
                    // table values survive the recall.
                    bool bIsMustBeLoaded = false;
                    if (value.m_bEnabled)
                    {
                        var ret = DataStatic.GetDB(UnitID).GetChangeSafeGroupCh(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));
                        if (!bIsChangeSafeEnabled || !dicCSP.ContainsKey(ret) || !dicCSP[ret])
                        {
                            bIsMustBeLoaded = true;
                        }
                    }
                    else
                    {
                        bIsMustBeLoaded = true;
                    }

                    if (bIsMustBeLoaded)
                    {
                        dicParams["CH"] = nChannel;
                        // The ID lookup throws if the area and channel pair was not registered in
                        // the constructor.
                        int nRID = m_dicRID[GetParamKey(nChArea, nChannel)];
                        dicWhere["ENABLED"] = value.m_bEnabled ? 1 : 0;
                        dicWhere["GROUPINGNO"] = value.m_nGroupingNo;
                        dicWhere["FADER"] = value.m_nFader;
                        dicWhere["FADERON"] = value.m_bFaderOn ? 1 : 0;
                        dicWhere["GRTRIM"] = value.m_nGrTrim;

                        // dicWhere carries the five value columns and dicParams carries the CHAREA
                        // and CH of the channel.
                        SetInt32Values(dicWhere, dicParams);

                        // 編集フラグをクリア
                        m_dicEdited[nRID] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites memory-area slots from table rows, one area at a time, and finds each slot
        /// from the row's CH value. With bIgnoreEnabled false, only rows with ENABLED = 1 are
        /// taken, so disabled slots keep what memory already held. The memory area must already
        /// exist, because m_dicParam is indexed directly.
        /// </summary>
        private void LoadFromDataTable(int nMemoryArea, DataTable dtSource, bool bIgnoreEnabled)
        {
            string sSelect;

            foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
            {
                sSelect = string.Format("CHAREA = {0}", Convert.ToInt32(nChArea));
                if (!bIgnoreEnabled)
                {
                    sSelect += " AND ENABLED = 1";
                }
                DataRow[] rows = dtSource.Select(sSelect);
                foreach (DataRow row in rows)
                {
                    int nChannel = Convert.ToInt32(row["CH"]);

                    SetFaderParam(nMemoryArea, nChArea, nChannel,
                        new DBFaderParam(row));
                }
            }
        }

        /// <summary>
        /// 指定のメモリエリアにパラメータを保存する
        /// </summary>
        /// <param name="nMemoryArea"></param>
        public override void Store(int nMemoryArea)
        {
            // Despite the direction of its name, this reads the whole table and copies its enabled
            // rows into the memory area. An area that was never built is skipped.
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            // DB上のフェーダ情報                         
            string sCommand = string.Format("SELECT * FROM {0}", TableName);
            // Every row of the table is read, and LoadFromDataTable then filters the rows by area
            // and enabled state.
            DataTable dtSource = GetDataTable(TableName, sCommand);

            // Because disabled rows are filtered out, slots for unused channels keep their earlier
            // memory values.
            LoadFromDataTable(nMemoryArea, dtSource, false);

            // 編集フラグをクリア
            ClearEditFlag();
        }

        /// <summary>
        /// 引数のSqliteコマンドオブジェクトより
        /// DataTableを生成しDBFaderスタックに保存する。（ロードトランザクション）
        /// </summary>
        /// <param name="nMemoryArea">対象属性</param>
        /// <param name="cmdFile">Sqliteコマンド</param>
        /// <returns></returns>
        public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
        {
            // フェーダパラメータを作りなおし
            RecreateFaderParam(nMemoryArea);

            // Rows read from the file overwrite the defaults just rebuilt, including disabled
            // rows, so the file decides every slot it contains. Slots missing from the file keep
            // their default values.
            LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName), true);
        }

        /// <summary>
        /// Inserts one row per channel slot, up to each area's maximum. Disabled slots are inserted
        /// too, with ENABLED 0. The memory area must exist, or the indexer throws.
        /// </summary>
        protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
        {
            foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
            {
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    DBFaderParam fp = GetFaderParam(nMemoryArea, nChArea, nChannel);

                    // The values fill the insert format in column order: table name, then CHAREA,
                    // CH, ENABLED, GROUPINGNO, FADER, FADERON, GRTRIM, with booleans written as 1
                    // or 0.
                    cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nChArea), nChannel, fp.m_bEnabled ? 1 : 0, fp.m_nGroupingNo, fp.m_nFader, fp.m_bFaderOn ? 1 : 0, fp.m_nGrTrim);
                    cmd.ExecuteNonQuery();
                }
            }
      
        }

        /// <summary>
        /// DBFaderインスタンスのスタックをデータベースに保存する。
        /// オブジェクトのインスタンスは外部より作成されます。
        /// </summary>
        /// <param name="cmdFile"> ファイル書き出し用のSQLite3コマンドオブジェクト </param>
        public override void Save(int nMemoryArea, DbCommand cmdFile)
        {
            // Returns before creating anything if the memory area was never built, so the target
            // file then gets no table for this class.
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return;
            }

            // テーブル作成
            cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName,
                DBTableBase.GetInitializeTable(aryCreateTableFormat));
            // The table is created in the target with the same columns the constructor uses, and
            // the rows are then inserted through the same command object.
            cmdFile.ExecuteNonQuery();

            SaveToDbCommand(nMemoryArea, cmdFile);      
        }

        /// <summary>
        /// 現在の設定をバイナリフォーマットで書き出す
        /// </summary>
        /// <param name="sw"></param>
        public override void Save(System.IO.Stream ms, uint nFileVersion)
        {
            // For each memory area, writes a 4-byte slot count followed by one entity record per
            // slot. Each record is 10 bytes, six single bytes and two Int16 values. For example,
            // 200 slots give 4 + 2000 bytes per area.
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                // GetParamCount counts the same slots the loops below write, so the prefix matches
                // the number of records that follow.
                byte[] aryTemp = BitConverter.GetBytes(GetParamCount());
                ms.Write(aryTemp, 0, aryTemp.Length);


                foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
                {
                    foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                    {
                        DBFaderParam fp = GetFaderParam(nMemoryArea, nChArea, nChannel);

                        DBFaderEnt ent = new DBFaderEnt(UnitID, nChArea, nChannel, fp);
                        ent.Write(ms);
                    }
                }
            }
        }

        /// <summary>
        /// CH情報変更のお知らせ
        /// 各メモリエリアのCH情報をフェーダパラメータに反映させます。
        /// </summary>
        public void ChannelInfoChanged()
        {
            // メモリエリア１のみ現在の情報をみてもよい
            foreach (CHAREA nChArea in m_dicParam[1].Keys)
            {
                // Only memory area 1 is inspected to find the areas, so that area must exist.
                // Channels up to the configured count are enabled in every memory area. Channels
                // above it are reset through Free, which discards their stored values.
                int nMaxChannel = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);
                foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                {
                    if (nChannel <= nMaxChannel)
                    {
                        New(nChArea, nChannel);
                    }
                    else
                    {
                        Free(nChArea, nChannel);
                    }
                }
            }
        }

        /// <summary>
        /// チャンネルを使用状態にします。
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        public void New(CHAREA nChArea, int nChannel)
        {
            // Turns on the enabled flag in each memory area and leaves the stored fader values as
            // they are. The slot must already hold an object, or this throws.
            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                DBFaderParam value = GetFaderParam(nMemoryArea, nChArea, nChannel);
                value.m_bEnabled = true;
            }
        }

        /// <summary>
        /// チャンネルを未使用状態にします。
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        public void Free(CHAREA nChArea, int nChannel)
        {
            // Starts from 0 and switches to -2048 for the four listed areas. These are the same
            // initial values RecreateFaderParam gives, so a freed slot matches a freshly built
            // one.
            int nInitValue = 0;
            switch (nChArea)
            {
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    nInitValue = -2048;
                    break;
            }

            foreach (int nMemoryArea in m_dicParam.Keys)
            {
                // A new object is placed in each memory area rather than editing the old one, so
                // the grouping number and trim go back to 0 and the fader is switched on.
                SetFaderParam(nMemoryArea, nChArea, nChannel, new DBFaderParam(nInitValue, false));
            }
        }


        /// <summary>
        /// 編集可能パラメータリストを返す
        /// </summary>
        /// <returns></returns>
        public override List<DataParamType> GetEditParams()
        {
            // Returns the shared static list, not a copy.
            return m_lstEditParam;
        }

        /// <summary>
        /// 有効なIDの一覧を返す。
        /// </summary>
        /// <returns></returns>
        public override int[] GetEnabledRID()
        {
            List<int> lst = new List<int>();

            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["ENABLED"] = 1;
            // Reads the RID column of table rows with ENABLED = 1. It relies on those RIDs
            // matching the IDs numbered in the constructor, because GetParamFromKey maps them back
            // to channels.
            int[] aryRET = GetInt32Value("RID", dicWhere);
            foreach (int nTemp in aryRET)
            {
                lst.Add(nTemp);
            }

            return lst.ToArray();
        }

        /// <summary>
        /// 指定したプリセットの状態より、チェンジセーフエリアに所有するIDのリストを返す。
        /// </summary>
        /// <param name="nPresetNo">プリセット番号</param>
        /// <returns>リスト</returns>
        public int[] GetRIDAtChangeSafeArea(Dictionary<ChangeSafeGroup, bool> dicCSP)
        {
            // Keeps the enabled IDs whose change-safe group the given map marks true. IDs whose
            // group is missing from the map are left out, which is the reverse of the test in
            // IsDBEditingUnsafeArea.
            int[] aryRID = GetEnabledRID();
            List<int> lst = new List<int>();

            foreach (int nRID in aryRID)
            {
                CHAREA nChArea = CHAREA.None;
                int nChannel = 0;
                GetParamFromKey(nRID, ref nChArea, ref nChannel);
                var ret = DataStatic.GetDB(UnitID).GetChangeSafeGroupCh(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));              
                if (dicCSP.ContainsKey(ret) && dicCSP[ret])
                {                    
                    lst.Add(nRID);
                }
            }

            return lst.ToArray();
        }

        /// <summary>
        /// このクラスで使用しているEntityの型を返します。
        /// </summary>
        /// <returns></returns>
        public override Type GetDataType()
        {
            return typeof(DBFaderEnt);
        }


        /// <summary>
        /// Returns the grouping numbers of enabled rows in one area, with duplicates and zeros
        /// included, and the callers below filter them.
        /// </summary>
        private int[] QueryGroupingNo(CHAREA nChArea)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] = nChArea;
            dicWhere["ENABLED"] = 1;

            return GetInt32Value("GROUPINGNO", dicWhere);
        }

        /// <summary>
        /// 指定したCHAREAにおいて使用されていないグルーピング番号を返す。
        /// </summary>
        /// <param name="nChArea"></param>
        /// <returns></returns>
        public int GetNewGroupingNo(CHAREA nChArea)
        {
            // Flags each positive number that is in use, then returns the lowest free number from
            // 1 upward. For example, with numbers 1, 2 and 4 in use, it returns 3.
            int[] aryGroupingNo = QueryGroupingNo(nChArea);
            bool[] aryFlag = new bool[256];
            foreach (int nGroupingNo in aryGroupingNo)
            {
                if (nGroupingNo > 0)
                {
                    aryFlag[nGroupingNo] = true;
                }
            }

            // FindIndex starts at index 1, so 0 is never offered. It returns -1 when all of 1 to
            // 255 are taken.
            return Array.FindIndex<bool>(aryFlag, 1, (bFlag) => { return !bFlag; });       
        }


        /// <summary>
        /// 指定したCHAREAで使用されているグルーピング番号リスト（ユニーク）を返す
        /// </summary>
        /// <param name="nChArea"></param>
        /// <returns></returns>
        public List<int> GetGroupingNoList(CHAREA nChArea)
        {
            // Zero is left out, and a linear Contains check removes duplicates while keeping the
            // first-seen order.
            int[] aryGroupingNo = QueryGroupingNo(nChArea);
            List<int> lstReturn = new List<int>();
            foreach (int nGroupingNo in aryGroupingNo)
            {
                if (nGroupingNo > 0 && !lstReturn.Contains(nGroupingNo))
                {
                    lstReturn.Add(nGroupingNo);
                }
            }

            return lstReturn;
        }

        /// <summary>
        /// 指定したグルーピングの参照値を返す。
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nGroupingNo"></param>
        /// <returns>引数で指定されたグループに存在する FADER が最大のChのパラメータ</returns>
        public Dictionary<string, object> GetGroupingReference(CHAREA nChArea, int nGroupingNo)
        {
            // Returns an empty dictionary when no enabled row in the area has the grouping number,
            // so callers must check for the keys before reading them.
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();

            dicWhere["CHAREA"] = nChArea;
            dicWhere["ENABLED"] = 1;
            dicWhere["GROUPINGNO"] = nGroupingNo;

            Dictionary<string, object> dicRetArgs = new Dictionary<string, object>();
            dicRetArgs["FADER"] = 0;
            dicRetArgs["FADERON"] = 0;
            DataTable tblResult = GetSelectedValues(dicRetArgs, dicWhere);

            if (tblResult == null || tblResult.Rows.Count < 1)
            {
                return dicParams;
            }

            // The DataTable expression compares each row against the column-wide maximum. When
            // several rows tie, the first match supplies both FADER and FADERON.
            string sSelect = string.Format("FADER = MAX(FADER)");
            DataRow[] drSelect = tblResult.Select(sSelect);
            if (drSelect.Length > 0)
            {
                dicParams["FADER"] = drSelect[0]["FADER"];
                dicParams["FADERON"] = drSelect[0]["FADERON"];
            }


            return dicParams;
        }


        /// <summary>
        /// 指定したグルーピングでパラメータを変更する
        /// </summary>
        /// <param name="nChArea">CHAREA</param>
        /// <param name="nGroupingNo">グルーピング番号</param>
        /// <param name="dicNewParam">変更後の値が入ったDCITIONARY</param>
        public void SetGroupingAdjust(CHAREA nChArea, int nGroupingNo, Dictionary<string, object> dicNewParam)
        {
            // Moves every enabled channel in the group to the same new fader and moves its trim by
            // the opposite amount.
            int nNewFader = Convert.ToInt32(dicNewParam["FADER"]);

            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] = nChArea;
            dicWhere["ENABLED"] = 1;
            dicWhere["GROUPINGNO"] = nGroupingNo;

            Dictionary<string, object> dicRetArgs = new Dictionary<string, object>();
            dicRetArgs["FADER"]  = 0;
            dicRetArgs["GRTRIM"] = 0;
            DataTable tblResult = GetSelectedValues(dicRetArgs, dicWhere);

            if (tblResult != null)
            {
                foreach (object objDataRow in tblResult.Rows)
                {
                    DataRow drRow = objDataRow as DataRow;
                    if (drRow != null)
                    {
                        int nSrcFader = Convert.ToInt32(drRow["FADER"]);
                        // Source faders at or below -700 are treated as -700 before the difference
                        // is taken.
                        if (nSrcFader <= -700)
                        {
                            nSrcFader = -700;
                        }

                        int nSrcGrTrim = Convert.ToInt32(drRow["GRTRIM"]);
                        // For example, a source fader of -750 is clamped to -700. With a new fader
                        // of -600 and a trim of 10, the new trim is 10 + (-700 - (-600)) = -90.
                        int nNewGrTrim = nSrcGrTrim + (nSrcFader - nNewFader);

                        // A result at or below -800 becomes -2048, and one above 100 is capped at
                        // 100, so the trim stays in -799 to 100 or equals -2048.
                        if (nNewGrTrim <= -800)
                        {
                            nNewGrTrim = -2048;
                        }
                        else if (nNewGrTrim > 100)
                        {
                            nNewGrTrim = 100;
                        }

                        // The request dictionary is reused as the value set for the write, and
                        // both keys are overwritten for each row.
                        dicRetArgs["FADER"] = nNewFader;
                        dicRetArgs["GRTRIM"] = nNewGrTrim;

                        // Each row is written back by its RID, one call per group member.
                        DataParam.GetDB(UnitID).SetInt32Values(TableName, dicRetArgs, Convert.ToInt32(drRow["RID"]), true);
                    }
                }                
            }
        }

        /// <summary>
        /// 指定したチャンネルをステレオリンクします。
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        public override void SetStereoLink(CHAREA nChArea, int nChannel)
        {
            // Only odd channels act. Each one is copied onto the next even channel in every memory
            // area where it is enabled. The copy includes the enabled flag, the grouping number
            // and the trim.
            if ((nChannel & 1) == 1)
            {
                foreach (int nMemoryArea in DataConst.MemoryEnumeration())
                {
                    DBFaderParam param = GetFaderParam(nMemoryArea, nChArea, nChannel);
                    if (param != null && param.m_bEnabled)
                    {
                        DBFaderParam paramLink = GetFaderParam(nMemoryArea, nChArea, nChannel + 1);
                        param.CopyTo(paramLink);
                    }
                }
            }
        }


        /// <summary>
        /// フェーダパラメータクラスを取得します。
        /// </summary>
        /// <param name="nMemoryArea"></param>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private DBFaderParam GetFaderParam(int nMemoryArea, CHAREA nChArea, int nChannel)
        {
            // Returns null when the memory area or the channel area has not been built, but a
            // channel outside the array still throws.
            if (!m_dicParam.ContainsKey(nMemoryArea))
            {
                return null;
            }
            if (!m_dicParam[nMemoryArea].ContainsKey(nChArea))
            {
                return null;
            }

            // Channels are 1-based, so channel 1 uses array index 0.
            return m_dicParam[nMemoryArea][nChArea][nChannel - 1];
        }

        /// <summary>
        /// 指定したチャンネルのパラメータを設定します。
        /// </summary>
        /// <param name="nChAreaID"></param>
        /// <param name="nChannel"></param>
        /// <param name="param"></param>
        private void SetFaderParam(int nMemoryArea, CHAREA nChArea, int nChannel, DBFaderParam param)
        {
            // Unlike GetFaderParam, this does no existence checks and throws for a memory area or
            // area that was not built.
            m_dicParam[nMemoryArea][nChArea][nChannel - 1] = param;
        }

        /// <summary>
        /// フェーダパラメータを再定義します。
        /// </summary>
        private void RecreateFaderParam(int nMemoryArea)
        {
            // 作っている場所が最初に呼ばれている前提
            m_dicParam[nMemoryArea] = new Dictionary<CHAREA, DBFaderParam[]>();

            // INPUTフェーダ
            CreateFaderParam(nMemoryArea, CHAREA.Input, -2048);
            // Uses the same CHAREA order as the constructor's ID numbering. Input, COBRAInput,
            // ExtInBus and CobraBus start at -2048, and the other areas start at 0.
            CreateFaderParam(nMemoryArea, CHAREA.COBRAInput, -2048);

            // OUTPUT
            CreateFaderParam(nMemoryArea, CHAREA.AudioBus, 0);
            CreateFaderParam(nMemoryArea, CHAREA.ExtInBus, -2048);
            CreateFaderParam(nMemoryArea, CHAREA.CobraBus, -2048);


            CreateFaderParam(nMemoryArea, CHAREA.Output, 0);
            CreateFaderParam(nMemoryArea, CHAREA.COBRAOutput, 0);
        }

        /// <summary>
        /// Sizes the array to the area's maximum and enables only slots up to the configured count.
        /// For example, with a maximum of 64 and 48 configured, channels 1 to 48 are enabled and 49
        /// to 64 are disabled.
        /// </summary>
        private void CreateFaderParam(int nMemoryArea, CHAREA nChArea, int nInitValue)
        {
            int nChannelNum = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);

            // The array is created only when missing. After RecreateFaderParam installs a fresh
            // dictionary it is always missing, and each slot is then replaced with a new object.
            if (!m_dicParam[nMemoryArea].ContainsKey(nChArea))
            {
                m_dicParam[nMemoryArea][nChArea] = new DBFaderParam[DataConst.GetMaxChannel(nChArea)];
            }
            bool bEnabled = false;

            foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
            {
                if (nChannel <= nChannelNum)
                {
                    bEnabled = true;
                }
                else
                {
                    bEnabled = false;
                }

                m_dicParam[nMemoryArea][nChArea][nChannel - 1] = new DBFaderParam(nInitValue, bEnabled);
            }
        }

        /// <summary>
        /// 状態が同一かどうかチェックする機能   
        /// </summary>
        /// <returns></returns>       
        protected override bool IsValidSameValueCheck()
        {
            // Always reports true, so HasSameValue is always consulted.
            return true;
        }

        /// <summary>
        /// CHAREAとチャンネルより、チェック機能で使用されるキーを返します。
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private int GetParamKey(CHAREA nChArea, int nChannel)
        {
            // Puts the area in the upper 16 bits and the channel in the lower 16. For example,
            // area value 2 and channel 5 give 0x00020005, which is 131077.
            return (Convert.ToInt32(nChArea) & 0xFFFF) << 16 | (nChannel & 0xFFFF);
        }

        /// <summary>
        /// キーからnChArea,nChannel を取得する
        /// </summary>
        /// <param name="nKeyID"></param>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        private void GetParamFromKey(int nRID, ref CHAREA nChArea, ref int nChannel)
        {
            // Scans the map linearly for the ID. If the ID is not found, the ref arguments keep
            // the values the caller passed in, CHAREA.None and 0 at the call sites shown.
            foreach (var pair in m_dicRID)
            {
                if (pair.Value == nRID)
                {
                    nChArea = (CHAREA)((pair.Key >> 16) & 0xFFFF);
                    nChannel = pair.Key & 0xFFFF;
                    break;
                }
            }
        }

        /// <summary>
        /// Decides whether an incoming value set matches the current state, with a different test
        /// for change-safe and non-change-safe channels. dicWhere must hold CHAREA and CH.
        /// </summary>
        protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
        {
            int nMemoryArea = nCurrentMemoryNo;
            CHAREA nChArea = (CHAREA)Convert.ToInt32(dicWhere["CHAREA"]);
            int nChannel = Convert.ToInt32(dicWhere["CH"]);

            Dictionary<ChangeSafeGroup, bool> dicCSP = DataStatic.GetChangeSafePresets(nMemoryArea);
            var ret = DataStatic.GetDB(UnitID).GetChangeSafeGroupCh(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));
            // For a channel in a group the preset marks safe, the base comparison over the
            // editable parameters decides, and a mismatch reports DiffSafeArea.
            if (dicCSP.ContainsKey(ret) && dicCSP[ret])
            {   // キーとなるパラメータがチェンジセーフエリアならビルトイン
                if (!HasSameValue(GetEditParams(), dicParam, dicWhere) )
                {
                    return ParamIdentify.DiffSafeArea;
                }
            }
            else
            {  // 非チェンジセーフエリアなら中身見て判断する
                // For a channel outside a safe group, the comparison uses the in-memory copy of
                // the current memory area. If that copy cannot be found, the result is Same.
                DBFaderParam curParam = GetFaderParam(nMemoryArea, nChArea, nChannel);
                if (curParam != null)
                {
                    Action<string, object, object> funcTraceLog = (sName, valueLeft, valueRight) =>
                        {
                            TraceHelper.WriteLineWithTime(string.Format("----- Not Same -----"), false);
                            TraceHelper.WriteLineWithTime(string.Format("UnitID={0}", UnitID), false);
                            foreach (var pair in dicWhere)
                            {
                                TraceHelper.WriteLineWithTime(string.Format("{0} : {1}", pair.Key, pair.Value), false);
                            }
                            TraceHelper.WriteLineWithTime(string.Format("{0} : {1} != {2}", sName, valueLeft, valueRight), false);
                            TraceHelper.WriteLineWithTime(string.Format("--------------------\n"), false);
                        };

                    // Verify stops at the first field that differs and passes it to the trace
                    // delegate, which logs the unit, the identifying keys and that field.
                    if (!curParam.Verify(dicParam, funcTraceLog))
                    {
                        return ParamIdentify.DiffUnsafeArea;
                    }
                }
            }

            return ParamIdentify.Same;
        }
    }
}
