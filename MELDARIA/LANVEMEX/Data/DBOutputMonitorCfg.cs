/*
 * Keeps monitor routing rows, each holding a target unit, a physical number and an offset, in a
 * table whose RID column is an INTEGER PRIMARY KEY that SQLite fills in on insert. Initialize
 * seeds one row per unit ID with both values 0. GetMonitorCfg turns a row into a ChannelAttribute,
 * and SetMonitorCfg writes one back. Load copies the rows of a file table into the live connection
 * after Delete, and Save creates the table in a file and writes the rows there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBOutputMonitorCfg : DBTableBase, IRequireInitialize, IRequireFileIO
    {
        /************************/
        /* DB Configuration     */
        /************************/
        private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY,[TARGETUNITID] INTEGER,[PHYSICALNO] INTEGER,[OFFSETNO] INTEGER";

        /// <summary>
        /// RID is left out of the column list so SQLite assigns it, which keeps each inserted row
        /// distinct.
        /// </summary>
        private const string sInsertRecordFormat = "INSERT INTO {0} (TARGETUNITID, PHYSICALNO, OFFSETNO) VALUES({1}, {2}, {3})";

        private const string sCreateTableFormat2 = "[RID] INTEGER PRIMARY KEY,[TARGETUNITID] INTEGER,[PHYSICALNO] INTEGER,[OFFSETNO] INTEGER";
        /// <summary>
        /// With RID omitted nothing can conflict on the key, so in SQLite this REPLACE adds a new
        /// row just as an INSERT would.
        /// </summary>
        private const string sReplaceRecordFormat = "REPLACE INTO {0} (TARGETUNITID, PHYSICALNO, OFFSETNO) VALUES({1}, {2}, {3})";
        /// <param name="cnn"></param>
        /// <param name="sTableName"></param>
        /// <param name="nUnitID"></param>
        public DBOutputMonitorCfg(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // The table is created on construction, before Initialize or Attach can insert into
            // it.
            this.CreateTable(DBOutputMonitorCfg.sCreateTableFormat);
        }


        /// <summary>
        /// Inserts one row per unit ID from UnitIDEnumeration, with PHYSICALNO and OFFSETNO both 0.
        /// The unit enum is converted to Int32 so that its number, not its name, is formatted.
        /// </summary>
        public void Initialize()
        {
            DbCommand cmd = this.Connection.CreateCommand();
            foreach (var nUnitID in DataConst.UnitIDEnumeration())
            {
                cmd.CommandText = string.Format(
                    DBOutputMonitorCfg.sInsertRecordFormat,
                    this.TableName,
                    Convert.ToInt32(nUnitID),
                    0,
                    0);
                cmd.ExecuteNonQuery();
            }
        }

        /// <param name="obj"></param>
        public override void Attach(Object obj)
        {
            // Only a DBOutputMonitorCfgEnt is inserted; other objects and null are ignored. The
            // entity's UNITID does not go into the table.
            DBOutputMonitorCfgEnt data = obj as DBOutputMonitorCfgEnt;
            if (data != null)
            {
                DbCommand cmd = this.Connection.CreateCommand();
                cmd.CommandText = string.Format(
                    DBOutputMonitorCfg.sInsertRecordFormat,
                    this.TableName,
                    data.TARGETUNITID,
                    data.PHYSICALNO,
                    data.OFFSETNO);
                cmd.ExecuteNonQuery();
            }
        }

        #region IDataManager Implement

        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Delete runs first, then each file row is inserted with a fresh RID, since RID is not
            // copied from the file.
            this.Delete();

            DataRow[] dataRows = DBHelper.GetAllValues((DbDataAdapter)this.Select(cmdFile), this.TableName);

            DbCommand cmd = this.Connection.CreateCommand();
            foreach (var row in dataRows)
            {
                cmd.CommandText = string.Format(
                    DBOutputMonitorCfg.sInsertRecordFormat,
                    this.TableName,
                    Convert.ToInt32(row["TARGETUNITID"]),
                    Convert.ToInt32(row["PHYSICALNO"]),
                    Convert.ToInt32(row["OFFSETNO"]) );
                cmd.ExecuteNonQuery();
            }
        }

        /// <param name="cmdFile"></param>
        /// <param name="nFileVersion"></param>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // CREATE TABLE has no IF NOT EXISTS, so the file must not already hold this table; the
            // rows are written only once it has been created.
            string sCreateTable = string.Format("CREATE TABLE {0} ({1})", this.TableName, DBOutputMonitorCfg.sCreateTableFormat);
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            DataTable dtResult = this.GetAllValues(this.UnitID);
            if (dtResult != null)
            {
                foreach (var value in dtResult.Rows)
                {
                    var row = value as DataRow;
                    if (row != null)
                    {
                        cmdFile.CommandText = string.Format(
                            DBOutputMonitorCfg.sReplaceRecordFormat,
                            this.TableName,
                            Convert.ToInt32(row["TARGETUNITID"]),
                            Convert.ToInt32(row["PHYSICALNO"]),
                            Convert.ToInt32(row["OFFSETNO"]));
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }


        public override System.Type GetDataType()
        {
            return typeof(DBOutputMonitorCfgEnt);
        }

        #endregion

        /// <param name="nTargetUnitID"></param>
        /// <returns></returns>
        public ChannelAttribute GetMonitorCfg(UnitIDType nTargetUnitID)
        {
            // Queries PHYSICALNO and OFFSETNO for the target unit and takes the first row whose
            // PHYSICALNO is a defined PhysicalNo member; rows holding any other number are
            // skipped.
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["TARGETUNITID"] = nTargetUnitID;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["PHYSICALNO"] = 0;
            dicValue["OFFSETNO"] = 0;
            DataTable dt = this.GetSelectedValues(dicValue, dicWhere);
            if (dt != null)
            {
                // These defaults apply when no row has a defined PHYSICALNO: NoAssign with offset
                // 0, the same result as the null case below.
                PhysicalNo eTmp = PhysicalNo.NoAssign;
                int nTmp = 0;
                foreach (var objRow in dt.Rows)
                {
                    DataRow row = objRow as DataRow;
                    if (row != null)
                    {
                        int nPhysicalNo = Convert.ToInt32(row["PHYSICALNO"]);
                        if (Enum.IsDefined(typeof(PhysicalNo), nPhysicalNo))
                        {
                            eTmp = (PhysicalNo)nPhysicalNo;
                            nTmp = Convert.ToInt32(row["OFFSETNO"]);
                            break;
                        }
                    }
                }
                return ChannelAttribute.GetAttribute(eTmp, nTmp);
            }
            return ChannelAttribute.GetAttribute(PhysicalNo.NoAssign, 0);
        }

        /// <param name="nTargetUnitID"></param>
        /// <param name="ca"></param>
        /// <exception cref="System.Exception"></exception>
        public void SetMonitorCfg(UnitIDType nTargetUnitID, ChannelAttribute ca)
        {
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["TARGETUNITID"] = nTargetUnitID;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            // Writes the physical number as its Int32 value, and the offset unchanged, on the rows
            // for the target unit.
            dicValue["PHYSICALNO"] = (int)ca.PhysicalNo;
            dicValue["OFFSETNO"] = ca.OffsetNo;
            this.SetInt32Values(dicValue, dicWhere);
        }
    }
}
