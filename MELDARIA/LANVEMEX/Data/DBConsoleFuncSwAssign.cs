/*
 * Keeps one unit's console function switch assignments, one row per console and switch number, in
 * a table on the connection. Initialize fills every key with no function; Load rebuilds the table
 * from a file through DBConsoleFuncSwAssignEnt and Attach, while Save writes it back as a new file
 * table. The rows count as data shared across units: CloneSetup copies a reference unit's
 * assignment key by key and HasSameUnitGlobalData checks that the two agree. Get and Set address a
 * single row, and each Set flags the row for sending in the unit's database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールファンクションスイッチ割当テーブル: コンソール・スイッチ番号ごとの機能、パラメータ、位置。
    /// 行は DBConsoleFuncSwAssignEnt で入出力する。
    /// </summary>
    public class DBConsoleFuncSwAssign : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
    {
        /// <summary>
        /// Column order shared by the table definition and both statement formats; Initialize and
        /// Attach pass their values in this order.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {
            "CONSOLEUNITID", "SWNO", "FUNCTION", "PARAMETER", "POSITION"
        };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        private static List<DataParamType> m_lstEditParam;

        static DBConsoleFuncSwAssign()
        {
            m_lstEditParam = new List<DataParamType>();
            m_lstEditParam.Add(new DataParamType("CONSOLEUNITID", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("SWNO", true, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("FUNCTION", false, TypeCode.Byte));
            m_lstEditParam.Add(new DataParamType("PARAMETER", false, TypeCode.UInt32));
            m_lstEditParam.Add(new DataParamType("POSITION", false, TypeCode.UInt32));
        }

        public DBConsoleFuncSwAssign(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.UnitID = nUnitID;
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// 全コンソールの全スイッチを未割当(CFSFunction.None)で作る。
        /// </summary>
        public void Initialize()
        {
            // Clearing first makes Initialize rebuild the table instead of adding duplicate keys.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                foreach (int nSwNo in DataConst.ConsoleFuncSwEnumeration())
                {
                    // Each console and switch pair gets one row with no function and PARAMETER and
                    // POSITION both 0.
                    cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nConsoleID), nSwNo,
                        Convert.ToInt32(CFSFunction.None), 0, 0);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public override void Attach(object obj)
        {
            // Objects of any other type are ignored without error.
            DBConsoleFuncSwAssignEnt ent = obj as DBConsoleFuncSwAssignEnt;
            if (ent != null)
            {
                DbCommand cmd = Connection.CreateCommand();
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, ent.CONSOLEUNITID, ent.SWNO, ent.FUNCTION,
                    ent.PARAMETER, ent.POSITION);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 行は DBConsoleFuncSwAssignEnt を通すので、POSITION の無い古いファイルは 0 になる。
        /// </summary>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            Delete();
            DataRow[] rows = DBHelper.GetAllValues(Select(cmdFile), TableName);
            foreach (DataRow row in rows)
            {
                // Unlike a plain row copy, each file row is rebuilt as an entity with the file
                // version and then inserted, so the file's columns need not match the current
                // list.
                Attach(new DBConsoleFuncSwAssignEnt(UnitID, row, nFileVersion));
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
            return typeof(DBConsoleFuncSwAssignEnt);
        }

        /// <summary>
        /// ユニット共通データ: コンソール・スイッチごとに参照ユニットの割当に合わせる。
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            // The reference unit's table is looked up by this table's own name, so both units must
            // hold a table of that name.
            DBTableBase tbl = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            foreach (Dictionary<string, object> dicWhere in DBConsoleName.ConsoleSwitchKeyEnumeration(1))
            {
                CloneSetup(tbl, dicWhere);
            }
        }

        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            DBTableBase tbl = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            // True only when every key agrees; an empty key enumeration gives true, because All on
            // an empty sequence returns true.
            return DBConsoleName.ConsoleSwitchKeyEnumeration(1).All(dicWhere => HasSameUnitGlobalData(tbl, dicWhere));
        }

        /// <summary>
        /// 割当のカラム。CONSOLEUNITID と SWNO は行を決めるので含めない。
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration()
        {
            yield return "FUNCTION";
            yield return "PARAMETER";
            yield return "POSITION";
        }

        /// <summary>
        /// 行が無ければ未割当を返す。
        /// </summary>
        public ConsoleFuncSwAssign GetConsoleConsoleFuncSwAssign(ConsoleIDType nConsoleID, int nSwNo)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = Convert.ToInt32(nConsoleID);
            dicWhere["SWNO"] = nSwNo;
            // The keys name the three columns read back from the matching row; their values are
            // not used.
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam["FUNCTION"] = 0;
            dicParam["PARAMETER"] = 0;
            dicParam["POSITION"] = 0;
            DataTable dt = GetSelectedValues(dicParam, dicWhere);
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                // Only the first matching row is used, with FUNCTION cast from its stored int back
                // to CFSFunction.
                return new ConsoleFuncSwAssign((CFSFunction)Convert.ToInt32(dr["FUNCTION"]),
                                               Convert.ToInt32(dr["PARAMETER"]),
                                               Convert.ToInt32(dr["POSITION"]));
            }
            return new ConsoleFuncSwAssign(CFSFunction.None, 0, 0);
        }

        public void SetConsoleFuncSwAssign(ConsoleIDType nConsoleID, int nSwNo, ConsoleFuncSwAssign cfsa)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = Convert.ToInt32(nConsoleID);
            dicWhere["SWNO"] = nSwNo;
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            // The function is stored as its int value, which is the form
            // GetConsoleConsoleFuncSwAssign casts back from.
            dicParam["FUNCTION"] = Convert.ToInt32(cfsa.Function);
            dicParam["PARAMETER"] = cfsa.Parameter;
            dicParam["POSITION"] = cfsa.Position;
            // Each matching row is updated and then flagged for sending; when no row matches,
            // nothing is written and nothing is flagged.
            foreach (int nRID in GetInt32Value("RID", dicWhere))
            {
                SetInt32Values(dicParam, nRID);
                DataStatic.GetDB(this.UnitID).SetSendFlag(TableName, nRID);
            }
        }

        /// <summary>
        /// コンソールのどれかのスイッチに機能が割り当てられているか。
        /// </summary>
        public bool HasSomeAssign(ConsoleIDType nConsoleID)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = Convert.ToInt32(nConsoleID);
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            // Only FUNCTION is read for every switch row of the console.
            dicParam["FUNCTION"] = 0;
            DataTable dt = GetSelectedValues(dicParam, dicWhere);
            if (dt != null)
            {
                // Counts rows whose FUNCTION is not None: a console with all switches unassigned
                // gives 0 rows and false, as does a null table.
                string sNoneSelect = string.Format("FUNCTION <> {0}", (int)CFSFunction.None);
                return dt.Select(sNoneSelect).Length > 0;
            }
            return false;
        }
    }
}
