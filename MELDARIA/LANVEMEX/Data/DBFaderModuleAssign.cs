/*
 * Maps each control slot's module positions to a channel area and a channel in a table for one
 * unit. Initialize writes one unassigned row per slot and module number, Attach inserts a row from
 * a DBFaderModuleAssignEnt, and Load/Save copy every row between a project file and the table.
 * GetChannelAreaInfo and SetChannelAreaInfo find a row by PHYSICALNO and TARGETPOSITION, and the
 * setter also flags each changed row for sending.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// フェーダーモジュール割当テーブル: 物理番号(スロット)とモジュール内位置ごとに割り当てたチャンネルエリア。
    /// 行はコントロールスロットごとにモジュール 1..20(VCA IN 12, VCA OUT 8)を未割当(CHAREA None, CH 0)で作る。
    /// </summary>
    public class DBFaderModuleAssign : DBStaticBase, IRequireInitialize, IRequireFileIO
    {
        /// <summary>
        /// The first two columns form the row key; CHAREA and CH hold the assignment.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = { "PHYSICALNO", "TARGETPOSITION", "CHAREA", "CH" };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        /// <summary>
        /// Same order as the columns, with PHYSICALNO and TARGETPOSITION flagged true and the
        /// assignment columns flagged false.
        /// </summary>
        private static List<DataParamType> m_lstEditParam;

        static DBFaderModuleAssign()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("PHYSICALNO", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("TARGETPOSITION", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CHAREA", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("CH", false, TypeCode.Byte));
        }

        public DBFaderModuleAssign(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.UnitID = nUnitID;
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        public void Initialize()
        {
            // The table is cleared first so running Initialize again does not duplicate rows.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            foreach (PhysicalNo nPhysicalNo in DataConst.ControlSlotEnumeration())
            {
                // Module numbers start at 1 and run inclusively through M_VCAFADERNUM +
                // M_VCAROTENCNUM.
                for (int nModuleNo = 1; nModuleNo <= DataConst.M_VCAFADERNUM + DataConst.M_VCAROTENCNUM; nModuleNo++)
                {
                    cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nPhysicalNo), nModuleNo, Convert.ToInt32(CHAREA.None), 0);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public override void Attach(object obj)
        {
            DBFaderModuleAssignEnt ent = obj as DBFaderModuleAssignEnt;
            if (ent != null)
            {
                // Objects of any other type are ignored; each call creates its own command.
                DbCommand cmd = Connection.CreateCommand();
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, ent.PHYSICALNO, ent.TARGETPOSITION, ent.CHAREA, ent.CH);
                cmd.ExecuteNonQuery();
            }
        }

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Delete comes first, so after loading the table holds exactly the file's rows.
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
            // Creates the table in the file, then copies each row with a replace statement; a null
            // GetAllValues result leaves only the empty table.
            cmdFile.CommandText = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.ExecuteNonQuery();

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
            return typeof(DBFaderModuleAssignEnt);
        }

        /// <summary>
        /// The channel argument is stored as TARGETPOSITION, the module position within the slot.
        /// </summary>
        private static Dictionary<string, object> GetWhere(PhysicalNo nPhysicalNo, int nChannel)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["PHYSICALNO"] = Convert.ToInt32(nPhysicalNo);
            dicWhere["TARGETPOSITION"] = nChannel;
            return dicWhere;
        }

        public ChannelAreaInfo GetChannelAreaInfo(PhysicalNo nPhysicalNo, int nChannel)
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["CHAREA"] = 0;
            dicParam["CH"] = 0;
            DataTable dt = GetSelectedValues(dicParam, GetWhere(nPhysicalNo, nChannel));
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                return ChannelAreaInfo.GetChannelAreaInfo((CHAREA)Convert.ToInt32(dr["CHAREA"]), Convert.ToInt32(dr["CH"]));
            }
            // No matching row gives the unassigned value, CHAREA None with channel 0, the same as
            // Initialize writes.
            return ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0);
        }

        public void SetChannelAreaInfo(PhysicalNo nPhysicalNo, int nChannel, ChannelAreaInfo cai)
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["CHAREA"] = Convert.ToInt32(cai.ChArea);
            dicParam["CH"] = cai.Channel;
            // Every row matching the key is updated and flagged for sending; with no match nothing
            // changes.
            foreach (int nRID in GetInt32Value("RID", GetWhere(nPhysicalNo, nChannel)))
            {
                SetInt32Values(dicParam, nRID);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, nRID);
            }
        }
    }
}
