/*
 * Keeps one configuration object per unit ID in a static map, built once when the type is first
 * used, and gives typed access to its tables: slot cards, channels, input and output monitor
 * routing, stereo, filter counts, the audio bus count and a timestamp. Each table is found by type
 * through a static type-to-name map and then by name in m_dicDBParam. Load, Import and
 * LoadFromFile fill the tables from a stream or an SQLite file, and they treat file versions 3 and
 * below, which keep one combined monitor table, apart from later versions. Static helpers read
 * single tables straight from a file, and the Is... queries work out capabilities from which card
 * sits in each slot.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Data.SQLite;

using WPF = MELDARIA.WPFHelper;


namespace MELDARIA.LANVEMEX.Data
{
    public class DataConfig : DataBase
    {
        /// <summary>
        /// Holds one DataConfig per unit ID from DataConst.UnitIDEnumeration; GetDB and the static
        /// Is... checks read it, and IDs outside that enumeration have no entry.
        /// </summary>
        private static System.Collections.Generic.Dictionary<UnitIDType, DataConfig> m_dicDB = new System.Collections.Generic.Dictionary<UnitIDType, DataConfig>();
        /// <summary>
        /// Maps each table type to the name it is registered under, for example DBFilterNum to
        /// "DBFilterConfig"; it is filled only from the current table list, so DBMonitorCfg has no
        /// entry.
        /// </summary>
        private static System.Collections.Generic.Dictionary<Type, string> m_dicTableName = new System.Collections.Generic.Dictionary<Type, string>();

        /// <summary>
        /// Registers the current table set, in which input and output monitor routing are separate
        /// tables.
        /// </summary>
        public DataConfig(UnitIDType nUnitID) : base(nUnitID, null)
        {
            foreach (var t in TableTypeEnumeration())
            {
                InitTable(t.Key, t.Value, nUnitID);
            }
        }

        /// <summary>
        /// Chooses the table set from nFileVersion: above 3 it matches the one-argument
        /// constructor, otherwise a single DBMonitorCfg table replaces the two monitor tables.
        /// CreateBackupFile uses this to build a throwaway instance in the target format.
        /// </summary>
        public DataConfig(UnitIDType nUnitID, uint nFileVersion) : base(nUnitID, null)
        {
            if (nFileVersion > 3)
            {
                foreach (var t in TableTypeEnumeration())
                {
                    InitTable(t.Key, t.Value, nUnitID);
                }
            }
            else
            {
                foreach (var t in TableTypeEnumerationFileVer3())
                {
                    InitTable(t.Key, t.Value, nUnitID);
                }
            }
        }

        /// <summary>
        /// Runs once before first use; the field initializers have already created both maps, so
        /// these loops only fill them.
        /// </summary>
        static DataConfig()
        {
            foreach (var nUnitID in DataConst.UnitIDEnumeration())
            {
                m_dicDB[nUnitID] = new DataConfig(nUnitID);
            }
            foreach (KeyValuePair<Type, string> t in TableTypeEnumeration())
            {
                m_dicTableName[t.Key] = t.Value;
            }
        }

        /// <summary>
        /// Each private accessor turns a type into its table name through m_dicTableName and casts
        /// the entry from m_dicDBParam, so the cast gives null if the entry has another type.
        /// </summary>
        private DBGlobalTimeStamp DBTimeStamp
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBGlobalTimeStamp)]] as DBGlobalTimeStamp; }
        }
        private DBSlot DBSlot
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBSlot)]] as DBSlot; }
        }
        private DBChannel DBChannel
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBChannel)]] as DBChannel; }
        }
        private DBInputMonitorCfg DBInputMonitorCfg
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBInputMonitorCfg)]] as DBInputMonitorCfg; }
        }
        private DBOutputMonitorCfg DBOutputMonitorCfg
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBOutputMonitorCfg)]] as DBOutputMonitorCfg; }
        }
        private DBStereo DBStereo
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBStereo)]] as DBStereo; }
        }
        private DBFilterNum DBFilterConfig
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBFilterNum)]] as DBFilterNum; }
        }
        private DBAudioBus DBAudioBus
        {
            get { return m_dicDBParam[m_dicTableName[typeof(DBAudioBus)]] as DBAudioBus; }
        }

        /// <summary>
        ///  モジュール保存のDBファイルを読み込む
        /// </summary>
        public void Load(Stream ms, UInt32 nFileVersion)
        {
            // m_bInLoading stays set until OnCompleteLoading has run; an exception from any table
            // skips both, which leaves the flag set.
            m_bInLoading = true;
            if (nFileVersion > 3)
            {
                foreach (DBTableBase p in m_dicDBParam.Values)
                {
                    p.Load(ms, nFileVersion);
                }
            }
            else
            {
                // Files of version 3 and below hold one combined monitor table. When the input
                // monitor table comes up, that section is read into a temporary DBMonitorCfg that
                // is then dropped, and both monitor tables are reset through Initialize instead of
                // being read; the remaining tables load their own parts.
                foreach (DBTableBase p in m_dicDBParam.Values)
                {
                    IRequireInitialize dbInit = null;
                    if (p.GetType() == typeof(DBInputMonitorCfg))
                    {
                        DBMonitorCfg dbMonitor = new DBMonitorCfg(Connection, "DBMonitorCfg", UnitID);
                        dbMonitor.Load(ms, nFileVersion);
                        dbInit = p as IRequireInitialize;
                    }
                    else if (p.GetType() == typeof(DBOutputMonitorCfg))
                    {
                        dbInit = p as IRequireInitialize;
                    }
                    // A monitor table that does not implement IRequireInitialize gets a null cast
                    // here and falls through to a normal Load.
                    if (dbInit == null)
                    {
                        p.Load(ms, nFileVersion);
                    }
                    else
                    {
                        dbInit.Initialize();
                    }
                }
            }
            OnCompleteLoading();
            m_bInLoading = false;
        }

        public void LoadFromFile(String sFilePath, UInt32 nFileVersion)
        {
            // All reads share one command bound to a single transaction, which is committed only
            // after every table has loaded; an exception disposes the transaction uncommitted.
            using (var connection = new SQLiteConnection(string.Format("Data Source={0}", sFilePath)))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    var command = connection.CreateCommand();
                    command.Transaction = transaction;

                    if (nFileVersion > 3)
                    {
                        foreach (DBTableBase p in m_dicDBParam.Values)
                        {
                            // Tables that do not implement IRequireFileIO are skipped and left
                            // untouched.
                            var fileIO = p as IRequireFileIO;
                            if (fileIO != null)
                            {
                                fileIO.Load(command, nFileVersion);
                            }
                        }
                    }
                    else
                    {
                        foreach (DBTableBase p in m_dicDBParam.Values)
                        {
                            IRequireFileIO fileIO = p as IRequireFileIO;
                            if (fileIO != null)
                            {
                                IRequireInitialize dbInit = null;
                                if (p.GetType() == typeof(DBInputMonitorCfg))
                                {
                                    // The temporary monitor table is built on this instance's
                                    // Connection, while the command it reads through belongs to
                                    // the file's connection.
                                    DBMonitorCfg dbMonitor = new DBMonitorCfg(Connection, "DBMonitorCfg", UnitID);
                                    dbMonitor.Load(command, nFileVersion);
                                    dbInit = p as IRequireInitialize;
                                }
                                else if (p.GetType() == typeof(DBOutputMonitorCfg))
                                {
                                    dbInit = p as IRequireInitialize;
                                }
                                if (dbInit == null)
                                {
                                    fileIO.Load(command, nFileVersion);
                                }
                                else
                                {
                                    dbInit.Initialize();
                                }
                            }
                        }
                    }

                    transaction.Commit();
                }
            }
        }

        public void Import(Stream ms, UInt32 nFileVersion)
        {
            // Mirrors Load, except that each table's Import also receives this instance's UnitID;
            // the same handling of version 3 monitor tables applies.
            m_bInLoading = true;
            if (nFileVersion > 3)
            {
                foreach (DBTableBase p in m_dicDBParam.Values)
                {
                    p.Import(ms, nFileVersion, UnitID);
                }
            }
            else
            {
                foreach (DBTableBase p in m_dicDBParam.Values)
                {
                    IRequireInitialize dbInit = null;
                    if (p.GetType() == typeof(DBInputMonitorCfg))
                    {
                        DBMonitorCfg dbMonitor = new DBMonitorCfg(Connection, "DBMonitorCfg", UnitID);
                        dbMonitor.Import(ms, nFileVersion, UnitID);
                        dbInit = p as IRequireInitialize;
                    }
                    else if (p.GetType() == typeof(DBOutputMonitorCfg))
                    {
                        dbInit = p as IRequireInitialize;
                    }
                    if (dbInit == null)
                    {
                        p.Import(ms, nFileVersion, UnitID);
                    }
                    else
                    {
                        dbInit.Initialize();
                    }
                }
            }
            OnCompleteLoading();
            m_bInLoading = false;
        }

        public static DataConfig CreateBackupFile(UnitIDType nUnitID, Stream fs, String sFilePath, UInt32 nFileVersion, UInt32 nReceivedFileVersion)
        {
            // The table set follows nFileVersion while the read branch follows
            // nReceivedFileVersion, so a file received in one format is read into the target
            // format's tables and written out through Save at nFileVersion. The instance is
            // returned but never added to m_dicDB.
            var dbTemp = new DataConfig(nUnitID, nFileVersion);
            // sFilePath is used as a prefix with no separator added, so it must end in one for
            // config.db to be found inside that folder.
            dbTemp.LoadFromFile(sFilePath + "config.db", nReceivedFileVersion);

            dbTemp.Save(fs, nFileVersion);

            return dbTemp;
        }

        public static long GetTimeStampValue(UnitIDType nUnitID, String sFilePath)
        {
            long ret = 0;

            // Opens the file without a transaction and reads through a standalone
            // DBGlobalTimeStamp, leaving the cached instances untouched.
            using (var connection = new SQLiteConnection(string.Format("Data Source={0}", sFilePath)))
            {
                connection.Open();

                var dbtemp = new DBGlobalTimeStamp(connection, m_dicTableName[typeof(DBGlobalTimeStamp)], nUnitID);
                ret = dbtemp.GetTimeStamp();
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when the file's slots hold at least one input card and at least one
        /// output card; other cards count for neither. For example, D_921 in one slot and D_971 in
        /// another give true, while two D_921 cards alone give false.
        /// </summary>
        public static bool CheckSlotConfig(UnitIDType nUnitID, String sFilePath)
        {
            var dic = GetPhysicalInfo(nUnitID, sFilePath);

            bool input_flag = false;
            bool output_flag = false;

            foreach (var pair in dic)
            {
                switch (pair.Value)
                {
                    case LANVEMEXCard.D_2000_AD1:
                    case LANVEMEXCard.D_921:
                    case LANVEMEXCard.D_922:
                    case LANVEMEXCard.D_923AE:
                    case LANVEMEXCard.D_936R:
                    case LANVEMEXCard.D_937SP:
                    case LANVEMEXCard.D_2012C:
                    case LANVEMEXCard.CobraNetIn:
                        input_flag = true;
                        break;
                    case LANVEMEXCard.D_2000_DA1:
                    case LANVEMEXCard.D_971:
                    case LANVEMEXCard.D_972AE:
                    case LANVEMEXCard.D_961SP:
                    case LANVEMEXCard.CobraNetOut:
                        output_flag = true;
                        break;
                    default:
                        break;
                }
            }

            if (input_flag && output_flag) return true;
            return false;
        }

        public static bool IsExistingUnitID(UnitIDType nProcessorID)
        {
            return m_dicDB.ContainsKey(nProcessorID);
        }

        /// <summary>
        /// Returns null instead of throwing for unit IDs with no cached configuration.
        /// </summary>
        public static DataConfig GetDB(UnitIDType nUnitID)
        {
            if (!m_dicDB.ContainsKey(nUnitID))
            {
                return null;
            }
            return m_dicDB[nUnitID];
        }

        /// <summary>
        /// The AudioBus area counts buses from DBAudioBus; every other area counts channels in
        /// DBChannel.
        /// </summary>
        public int GetChannelNum(CHAREA nChArea)
        {
            if (nChArea == CHAREA.AudioBus)
            {
                return DBAudioBus.GetBusNum();
            }
            return DBChannel.GetChannelNum(nChArea);
        }

        /// <summary>
        /// Unlike GetChannelNum(CHAREA.AudioBus), this asks DBChannel for the AudioBus area rather
        /// than asking DBAudioBus.
        /// </summary>
        public int GetSubInChannelNum()
        {
            return DBChannel.GetChannelNum(CHAREA.AudioBus);
        }

        /// <summary>
        /// Builds a fresh snapshot on each call that covers every position in
        /// DataConst.PhysicalEnumeration; indexing it with any other position throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<PhysicalNo, LANVEMEXCard> GetPhysicalInfo()
        {
            var dic = new Dictionary<PhysicalNo, LANVEMEXCard>();

            foreach (var nIndex in DataConst.PhysicalEnumeration())
            {
                dic[nIndex] = DBSlot.GetPhysicalInfo(nIndex);
            }
            return dic;
        }

        /// <summary>
        /// Reads the same snapshot from an SQLite file through a standalone DBSlot and closes the
        /// connection before returning.
        /// </summary>
        public static Dictionary<PhysicalNo, LANVEMEXCard> GetPhysicalInfo(UnitIDType nUnitID, String sFilePath)
        {
            var dic = new Dictionary<PhysicalNo, LANVEMEXCard>();

            using (var connection = new SQLiteConnection(string.Format("Data Source={0}", sFilePath)))
            {
                connection.Open();
                var dbtemp = new DBSlot(connection, m_dicTableName[typeof(DBSlot)], nUnitID);
                foreach (var nIndex in DataConst.PhysicalEnumeration())
                {
                    dic[nIndex] = dbtemp.GetPhysicalInfo(nIndex);
                }
            }
            return dic;
        }

        /// <summary>
        /// Writes only the positions present in dicCards; the other positions keep their cards.
        /// </summary>
        public void SetPhysicalInfo(Dictionary<PhysicalNo, LANVEMEXCard> dicCards)
        {
            foreach (var pair in dicCards)
            {
                DBSlot.SetPhysicalInfo(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Collects the channel info for every attribute in
        /// ChannelAttribute.ChannelAttributeEnumeration.
        /// </summary>
        public ChannelInfoCollection GetChannelInfo()
        {
            var dic = new ChannelInfoCollection();

            foreach (var nIndex in ChannelAttribute.ChannelAttributeEnumeration())
            {
                dic[nIndex] = DBChannel.GetChannelInfo(nIndex);
            }

            return dic;
        }

        public void SetChannelInfo(ChannelInfoCollection dicChannelInfo)
        {
            foreach (var pair in dicChannelInfo)
            {
                DBChannel.SetChannelInfo(pair.Key, pair.Value);
            }
        }

        public ChannelInfo GetChannelInfo(ChannelAttribute ca)
        {
            return DBChannel.GetChannelInfo(ca);
        }

        public ChannelAttribute GetChannelAttribute(ChannelAreaInfo cai)
        {
            return DBChannel.GetChannelAttribute(cai);
        }

        /// <summary>
        /// Gives one entry per unit ID, taken from the output table when bIsOut is true and from
        /// the input table otherwise.
        /// </summary>
        public Dictionary<UnitIDType, ChannelAttribute> GetMonitorCfg(bool bIsOut)
        {
            var dic = new Dictionary<UnitIDType, ChannelAttribute>();

            foreach (var nIndex in DataConst.UnitIDEnumeration())
            {
                if (bIsOut == false)
                {
                    dic[nIndex] = DBInputMonitorCfg.GetMonitorCfg(nIndex);
                }
                else
                {
                    dic[nIndex] = DBOutputMonitorCfg.GetMonitorCfg(nIndex);
                }
            }

            return dic;
        }

        public void SetMonitorCfg(bool bIsOut, Dictionary<UnitIDType, ChannelAttribute> dicMonitorCfg)
        {
            var dicUsing = new Dictionary<ChannelAttribute, bool>();

            foreach (var pair in dicMonitorCfg)
            {
                ChannelAttribute ca = pair.Value;
                // A channel may be routed to only one unit. The first entry in the dictionary's
                // enumeration order that uses a channel keeps it, and any later entry with an
                // equal attribute is stored as unassigned (NoAssign, 0). For example, if two units
                // name the same channel, the first keeps it and the second is cleared. Entries
                // already at NoAssign are stored unchanged and never block others.
                if (pair.Value.PhysicalNo != PhysicalNo.NoAssign)
                {
                    if (!dicUsing.ContainsKey(pair.Value))
                    {
                        dicUsing[pair.Value] = true;
                    }
                    else
                    {
                        ca = ChannelAttribute.GetAttribute(PhysicalNo.NoAssign, 0);
                    }
                }

                if (!bIsOut)
                {
                    DBInputMonitorCfg.SetMonitorCfg(pair.Key, ca);
                }
                else
                {
                    DBOutputMonitorCfg.SetMonitorCfg(pair.Key, ca);
                }
            }
        }

        public Dictionary<ChannelAreaInfo, int> GetFilterNumInfo(IEnumerable<ChannelAreaInfo> enumChannelAreaInfos)
        {
            return DBFilterConfig.GetFilterNum(enumChannelAreaInfos);
        }

        public void SetFilterNumInfo(Dictionary<ChannelAreaInfo, int> dicFilterNum)
        {
            DBFilterConfig.SetFilterNum(dicFilterNum);
        }

        public int GetFilterNum(ChannelAreaInfo cai)
        {
            // Wraps the single key in an array and indexes the result, so it relies on
            // GetFilterNum returning an entry for cai.
            return DBFilterConfig.GetFilterNum(new ChannelAreaInfo[] { cai })[cai];
        }

        public void SetBusChNum(int nBusNum)
        {
            DBAudioBus.SetBusNum(nBusNum);
        }

        public PhysicalNo GetSlotNo(CHAREA nChArea, int nChannel)
        {
            return DBChannel.GetSlotNo(nChArea, nChannel);
        }

        public Dictionary<ChannelAreaInfo, bool> GetStereoCfg(IEnumerable<ChannelAreaInfo> enumChannelAreaInfos)
        {
            return DBStereo.GetStereoCfg(enumChannelAreaInfos);
        }

        public void SetStereoCfg(Dictionary<ChannelAreaInfo, bool> dicStereoCfg)
        {
            DBStereo.SetStereoCfg(dicStereoCfg);
        }

        public bool IsUsingStereo(CHAREA nChArea, int nChannel)
        {
            return DBStereo.IsUsingStereo(nChArea, nChannel);
        }

        public LANVEMEXCard GetLANVEMEXCard(PhysicalNo nPhysicalNo)
        {
            // NoAssign maps to Blank without consulting DBSlot.
            if (nPhysicalNo == PhysicalNo.NoAssign)
            {
                return LANVEMEXCard.Blank;
            }

            return DBSlot.GetPhysicalInfo(nPhysicalNo);
        }

        public int GetContactPinNum(PhysicalNo nPhysicalNo, bool bOutput)
        {
            // Reads the whole slot snapshot, so nPhysicalNo must be in
            // DataConst.PhysicalEnumeration or the indexer throws.
            var cards = GetPhysicalInfo();

            var nCard = cards[nPhysicalNo];

            int nPinNum = 0;
            // D_981 and D_984VC give 8 pins in either direction, D_983 gives 24 input pins and 16
            // output pins, and any other card gives 0.
            switch (nCard)
            {
                case LANVEMEXCard.D_981:
                case LANVEMEXCard.D_984VC:
                    nPinNum = 8;
                    break;

                case LANVEMEXCard.D_983:
                    if (!bOutput)
                    {
                        nPinNum = 24;
                    }
                    else
                    {
                        nPinNum = 16;
                    }
                    break;

                default:
                    break;
            }

            return nPinNum;
        }

        public int GetContactPinNum(CONTACTAREA nContactArea)
        {
            if (nContactArea == CONTACTAREA.None)
            {
                return 0;
            }

            var cards = GetPhysicalInfo();

            // The two Slot8 areas select Slot8 and every other area selects Slot7; both Output
            // areas select the output count. For example, Output_Slot8 with a D_983 in Slot8
            // yields 16.
            PhysicalNo nPhysicalNoKey = PhysicalNo.Slot7;

            if ((nContactArea == CONTACTAREA.Input_Slot8) || (nContactArea == CONTACTAREA.Output_Slot8))
            {
                nPhysicalNoKey = PhysicalNo.Slot8;
            }

            var nCard = cards[nPhysicalNoKey];

            bool bOutput = false;
            if ((nContactArea == CONTACTAREA.Output_Slot7) || (nContactArea == CONTACTAREA.Output_Slot8))
            {
                bOutput = true;
            }

            return GetContactPinNum(nPhysicalNoKey, bOutput);
        }

        /// <summary>
        /// Scans units in DataConst.UnitIDEnumeration order and returns the first whose
        /// configuration uses CobraNet, or UnitIDType.NONE if none does.
        /// </summary>
        public static UnitIDType GetUnitIDTypeUsingCobraNetAtFirst()
        {
            foreach (var nUnitID in DataConst.UnitIDEnumeration())
            {
                DataConfig db = GetDB(nUnitID);
                if ((db != null) && db.IsUsingCobraNetModule())
                {
                    return nUnitID;
                }
            }

            return UnitIDType.NONE;
        }

        /// <summary>
        /// Checks the card at any position; IsUsingControlModule instead scans only
        /// DataConst.ControlSlotEnumeration.
        /// </summary>
        public bool IsControlModule(PhysicalNo nPhysicalNo)
        {
            var cards = GetPhysicalInfo();

            var nCard = cards[nPhysicalNo];

            switch (nCard)
            {
                case LANVEMEXCard.D_981:
                case LANVEMEXCard.D_983:
                case LANVEMEXCard.D_984VC:
                    return true;
            }

            return false;
        }

        public bool IsVCAControlModule(PhysicalNo nPhysicalNo)
        {
            var cards = GetPhysicalInfo();

            var nCard = cards[nPhysicalNo];

            switch (nCard)
            {
                case LANVEMEXCard.D_984VC:
                    return true;
            }

            return false;
        }

        public bool IsEnableCHAREA(CHAREA nChArea)
        {
            if (nChArea == CHAREA.None) return false;
            if (GetChannelNum(nChArea) == 0) return false;
            return true;
        }

        public bool IsEnableChannelAreaInfo(ChannelAreaInfo cai)
        {
            if (!IsEnableCHAREA(cai.ChArea)) return false;
            var nChannelNum = GetChannelNum(cai.ChArea);

            // Channels are numbered from 1, so with 8 channels the valid range is 1 to 8, and 0 or
            // 9 is rejected.
            if ((cai.Channel <= 0) || (nChannelNum < cai.Channel)) return false;

            return true;
        }

        public bool IsUsingStereoInputModule()
        {
            // Checks only the positions in DataConst.SlotEnumeration; D_936R and D_937SP count as
            // stereo input cards, the same as in IsStereoInputModule.
            foreach (var nPhysicalNo in DataConst.SlotEnumeration())
            {
                LANVEMEXCard nCard = GetLANVEMEXCard(nPhysicalNo);

                if ((nCard == LANVEMEXCard.D_936R) || (nCard == LANVEMEXCard.D_937SP))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsAnyUsingStereoInputModule()
        {
            foreach (var nUnitID in DataConst.UnitIDEnumeration())
            {
                DataConfig db = GetDB(nUnitID);
                if ((db != null) && db.IsUsingStereoInputModule())
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsStereoInputModule(PhysicalNo nPhysicalNo)
        {
            var nCard = GetLANVEMEXCard(nPhysicalNo);

            if ((nCard == LANVEMEXCard.D_936R) || (nCard == LANVEMEXCard.D_937SP))
            {
                return true;
            }

            return false;
        }

        public bool IsUsingControlModule()
        {
            foreach (var nPhysicalNo in DataConst.ControlSlotEnumeration())
            {
                LANVEMEXCard nCard = GetLANVEMEXCard(nPhysicalNo);

                if ((nCard == LANVEMEXCard.D_981) || (nCard == LANVEMEXCard.D_983) || (nCard == LANVEMEXCard.D_984VC))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsUsingCobraNetModule()
        {
            // A CobraNet position counts as used when channel 0 at that position is assigned to
            // any channel area.
            foreach (var nPhysicalNo in DataConst.CobraNetEnumeration())
            {
                var ch = GetChannelInfo(ChannelAttribute.GetAttribute(nPhysicalNo, 0));
                if (ch.ChArea != CHAREA.None)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsEnableCobraNetMatrix()
        {
            // Collects the units that have an assigned channel 0 at any of the given positions,
            // stored as keys set to true, and stops checking a unit at its first hit; units
            // without a cached configuration are skipped.
            Func<IEnumerable<PhysicalNo>, Dictionary<UnitIDType, bool>> UsingCobraNet = (enumurator) =>
            {
                var ret = new Dictionary<UnitIDType, bool>();
                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {
                    DataConfig db = GetDB(nUnitID);
                    if (db == null) continue;
                    foreach (PhysicalNo nPhysicalNo in enumurator)
                    {
                        var ch = db.GetChannelInfo(ChannelAttribute.GetAttribute(nPhysicalNo, 0));
                        if (ch.ChArea != CHAREA.None)
                        {
                            ret[nUnitID] = true;
                            break;
                        }
                    }
                }
                return ret;
            };

            var UsingCobraNetRx = UsingCobraNet(DataConst.CobraNetRxEnumeration());
            var UsingCobraNetTx = UsingCobraNet(DataConst.CobraNetTxEnumeration());

            // Returns true only when some unit receives and a different unit transmits. For
            // example, one unit with both Rx and Tx gives false, while one unit with Rx and
            // another with Tx gives true.
            foreach (UnitIDType nSrcUnitID in DataConst.UnitIDEnumeration())
            {
                if (UsingCobraNetRx.ContainsKey(nSrcUnitID))
                {
                    foreach (UnitIDType nDestUnitID in DataConst.UnitIDEnumeration())
                    {
                        if ((nSrcUnitID != nDestUnitID) && UsingCobraNetTx.ContainsKey(nDestUnitID))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public bool IsUsingMonitorOutput(UnitIDType nTargetUnitID)
        {
            // Builds the full output monitor map and tests only the target unit; a missing unit or
            // a NoAssign entry counts as not used.
            var dicOutput = GetMonitorCfg(true);
            if (dicOutput.ContainsKey(nTargetUnitID) && (dicOutput[nTargetUnitID].PhysicalNo != PhysicalNo.NoAssign))
            {
                return true;
            }
            return false;
        }

        public static bool IsMatrixSafeGroupVisible()
        {
            // Reads an integer through ProfileHelper, passing the executable's name without
            // extension together with MatrixSettings and SafeGroupVisible and a default of 0; any
            // nonzero value means visible.
            var executeFileName = Path.GetFileNameWithoutExtension(WPF.ProfileHelper.GetAppPath());
            var val = WPF.ProfileHelper.GetProfileInt(executeFileName, "MatrixSettings", "SafeGroupVisible", 0);
            return (val == 0) ? false : true;
        }

        public long GetTimeStampValue()
        {
            var timeStamp = m_dicDBParam[m_dicTableName[typeof(DBGlobalTimeStamp)]] as DBGlobalTimeStamp;
            if (timeStamp != null)
            {
                return timeStamp.GetTimeStamp();
            }
            // Returns -2 when the timestamp entry is not a DBGlobalTimeStamp.
            return -2;
        }

        public void SetTimeStampValue(System.DateTime dtUpdate)
        {
            var timeStamp = m_dicDBParam[m_dicTableName[typeof(DBGlobalTimeStamp)]] as DBGlobalTimeStamp;
            if (timeStamp != null)
            {
                // Stores the time as a UTC Windows file time; when the entry is not a
                // DBGlobalTimeStamp, nothing is written and no error is raised.
                timeStamp.SetTimeStamp(dtUpdate.ToFileTimeUtc());
            }
        }

        public IEnumerable<int> ChannelEnumeration(CHAREA nChArea)
        {
            // Runs lazily, so the count is read when enumeration starts; it yields 1 through that
            // count, or nothing when the count is 0 or less.
            var nChannelNum = GetChannelNum(nChArea);
            for (var nIndex = 1; nIndex <= nChannelNum; ++nIndex)
            {
                yield return nIndex;
            }
            yield break;
        }

        /// <summary>
        /// Lists the current tables in the order InitTable receives them; the names differ from the
        /// type names for DBGlobalTimeStamp and DBFilterNum, so lookups must go through
        /// m_dicTableName.
        /// </summary>
        private static IEnumerable<KeyValuePair<Type, string>> TableTypeEnumeration()
        {
            yield return new KeyValuePair<Type, string>(typeof(DBGlobalTimeStamp), "DBTimeStamp");
            yield return new KeyValuePair<Type, string>(typeof(DBSlot), "DBSlot");
            yield return new KeyValuePair<Type, string>(typeof(DBChannel), "DBChannel");
            yield return new KeyValuePair<Type, string>(typeof(DBInputMonitorCfg), "DBInputMonitorCfg");
            yield return new KeyValuePair<Type, string>(typeof(DBOutputMonitorCfg), "DBOutputMonitorCfg");
            yield return new KeyValuePair<Type, string>(typeof(DBStereo), "DBStereo");
            yield return new KeyValuePair<Type, string>(typeof(DBFilterNum), "DBFilterConfig");
            yield return new KeyValuePair<Type, string>(typeof(DBAudioBus), "DBAudioBus");
            yield break;
        }

        /// <summary>
        /// Lists the tables for file versions 3 and below, where one DBMonitorCfg replaces the
        /// separate input and output monitor tables.
        /// </summary>
        private static IEnumerable<KeyValuePair<Type, string>> TableTypeEnumerationFileVer3()
        {
            yield return new KeyValuePair<Type, string>(typeof(DBGlobalTimeStamp), "DBTimeStamp");
            yield return new KeyValuePair<Type, string>(typeof(DBSlot), "DBSlot");
            yield return new KeyValuePair<Type, string>(typeof(DBChannel), "DBChannel");
            yield return new KeyValuePair<Type, string>(typeof(DBMonitorCfg), "DBMonitorCfg");
            yield return new KeyValuePair<Type, string>(typeof(DBStereo), "DBStereo");
            yield return new KeyValuePair<Type, string>(typeof(DBFilterNum), "DBFilterConfig");
            yield return new KeyValuePair<Type, string>(typeof(DBAudioBus), "DBAudioBus");
            yield break;
        }
    }
}
