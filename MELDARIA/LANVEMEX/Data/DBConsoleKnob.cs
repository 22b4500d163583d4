/*
 * Keeps one knob-colour row per console and fader position in a database table, and moves those
 * rows between the live connection, a SQLite file and a binary stream. The constructor creates the
 * table from the three column names, and Initialize seeds it with colour 0. The getters and
 * setters read or write KNOBCOLOR, filtered by CONSOLEUNITID and POSITION. Load copies the rows of
 * a file table into the connection, the DbCommand Save writes them to a file table, and the Stream
 * Save writes a row count followed by DBConsoleKnobEnt records. Cloning from another unit and
 * comparing with it walk the same console-by-fader grid as Initialize.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBConsoleKnob : DBTableBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData, IConsoleSetup
    {
        /************************/
        /* DB Configuration     */
        /************************/
        private static readonly string[] aryCreateTableFormat =
            {
                "CONSOLEUNITID"
               ,"POSITION"
               ,"KNOBCOLOR"
            };

        /// <summary>
        /// Insert template built once from the column list: {0} takes the table name and the later
        /// placeholders take the column values in array order.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Both replace headers are built from the same column list; Load uses the first and the
        /// DbCommand Save uses the second.
        /// </summary>
        private static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);
        private static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        /***********************************/
        /* Method for Localquery interface */
        /***********************************/

        private static List<DataParamType> m_lstEditParam = new List<DataParamType>
            {
                new DataParamType("CONSOLEUNITID", true, TypeCode.Byte),
                new DataParamType("POSITION", true, TypeCode.Byte),
                new DataParamType("KNOBCOLOR", false, TypeCode.Byte)
            };

        /// <summary>
        /// The table is created as soon as the object is built, so every other member can assume it
        /// exists on the connection.
        /// </summary>
        public DBConsoleKnob(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// Seeds one row per console ID and fader position, with KNOBCOLOR 0. With, say, 2 console
        /// IDs and 8 fader positions this runs 16 inserts through one reused command object whose
        /// text changes per row.
        /// </summary>
        public void Initialize()
        {
            DbCommand cmd = this.Connection.CreateCommand();
            foreach (var nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                foreach (var nPosition in DataConst.ConsoleFaderPosEnumeration())
                {
                    // The console ID is converted to Int32 so that string.Format writes the enum's
                    // number rather than its name.
                    cmd.CommandText = string.Format(
                        DBConsoleKnob.sInsertRecordFormat,
                        this.TableName,
                        Convert.ToInt32(nConsoleID),
                        nPosition,
                        0);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <exception cref="System.Exception"></exception>
        private void SubDeleteConsole(Dictionary<string, Object> dicWhere)
        {
            // Sets KNOBCOLOR to 0 on the rows the filter selects and leaves the rows in place, so
            // "delete" here clears the colour rather than removing records.
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["KNOBCOLOR"] = 0;
            this.SetInt32Values(dicValue, dicWhere);
        }

        /// <param name="nConsoleID"></param>
        public void DeleteConsole(ConsoleIDType nConsoleID)
        {
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            this.SubDeleteConsole(dicWhere);
        }

        /// <summary>
        /// Same colour reset, but with a null filter instead of one keyed by console ID.
        /// </summary>
        public void DeleteConsole()
        {
            this.SubDeleteConsole(null);
        }

        /// <summary>
        /// Inserts one row from a DBConsoleKnobEnt; any other object, or null, is ignored without
        /// error. The entity's UNITID is not part of the insert, only its three column values.
        /// </summary>
        public override void Attach(Object obj)
        {
            DBConsoleKnobEnt data = obj as DBConsoleKnobEnt;
            if (data != null)
            {
                DbCommand cmd = this.Connection.CreateCommand();
                cmd.CommandText = string.Format(
                    DBConsoleKnob.sInsertRecordFormat,
                    this.TableName,
                    data.CONSOLEUNITID,
                    data.POSITION,
                    data.KNOBCOLOR);
                cmd.ExecuteNonQuery();
            }
        }

        /// <param name="cmdFile">SQLiteCommand object</param>
        /// <param name="nFileVersion">file version</param>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {

            // Delete runs before any rows are copied in. The file's rows are then read through
            // Select(cmdFile) and written to this connection one statement per row, using the
            // replace header and a body built from the row's columns in aryCreateTableFormat
            // order.
            this.Delete();

            DbCommand cmd = this.Connection.CreateCommand();

            DataRow[] dtRows = DBHelper.GetAllValues((DbDataAdapter)this.Select(cmdFile), this.TableName);
            foreach (var row in dtRows)
            {
                cmd.CommandText = string.Format(
                    DBConsoleKnob.sReplaceRecordFormat1,
                    this.TableName,
                    DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                cmd.ExecuteNonQuery();
            }
        }

        /// <param name="cmdFile">SqlCommand object</param>
        /// <param name="nFileVersion">file version</param>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // CREATE TABLE has no IF NOT EXISTS, so the file must not already hold a table of this
            // name; the rows below are written only after it succeeds.
            string sCreateTable = string.Format("CREATE TABLE {0} ({1})", this.TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            // Rows come from GetAllValues for this object's UnitID; a null result leaves the new
            // file table empty.
            DataTable dtResult = this.GetAllValues(this.UnitID);

            if (dtResult != null)
            {
                foreach (var value in dtResult.Rows)
                {
                    var row = value as DataRow;
                    if (row != null)
                    {
                        cmdFile.CommandText = string.Format(
                            DBConsoleKnob.sReplaceRecordFormat2,
                            this.TableName,
                            DBTableBase.GetReplaceBody(aryCreateTableFormat, row));

                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <param name="ms"></param>
        /// <param name="nFileVersion"></param>
        public override void Save(System.IO.Stream ms, uint nFileVersion)
        {
            // Reads the whole table once into a DataTable, so each console and position lookup
            // below filters in memory instead of querying again.
            string sCMD = string.Format("SELECT * FROM {0}", this.TableName);
            DataTable dtSource = this.GetDataTable(this.TableName, sCMD);

            if (dtSource != null)
            {
                // Header: the table's total row count as a 4-byte Int32 from BitConverter, in the
                // machine's byte order, placed ahead of the records.
                byte[] bRowCount = BitConverter.GetBytes(dtSource.Rows.Count);
                ms.Write(bRowCount, 0, bRowCount.Length);
                // Returns an entity for the first row that matches the pair, or null when none
                // does. For example, console 2 and position 5 give the filter "CONSOLEUNITID = 2
                // AND POSITION = 5". CreateData builds the record with this object's UnitID.
                Func<ConsoleIDType, int, DBEntity> method = (nConsoleID, nPosition) =>
                {
                    string sFilter = string.Format(
                            "CONSOLEUNITID = {0} AND POSITION = {1}",
                            Convert.ToInt32(nConsoleID),
                            nPosition);
                    foreach (DataRow row in dtSource.Select(sFilter))
                    {
                        DBEntity data = this.CreateData(this.UnitID, row, nFileVersion);
                        return data;
                    }
                    return null;
                };
                // Records go out in console-then-position order over
                // ConsoleAllPositionEnumeration, not the fader set that Initialize uses. A pair
                // with no row is skipped, so each pair yields at most one record.
                foreach (var nConsoleID in DataConst.ConsoleIDEnumeration())
                {
                    foreach (var nPosition in DataConst.ConsoleAllPositionEnumeration())
                    {
                        DBEntity data = method(nConsoleID, nPosition);
                        if (data != null)
                        {
                            data.Write(ms);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the KNOBCOLOR of the first row the query gives for this console and position,
        /// cast to KnobColor; a null result or no rows yields KnobColor.Gray.
        /// </summary>
        public KnobColor GetConsoleKnobColor(ConsoleIDType nConsoleID, int nPosition)
        {
            Dictionary<string, Object> dicValue1 = new Dictionary<string, Object>();
            dicValue1["CONSOLEUNITID"] = nConsoleID;
            dicValue1["POSITION"] = nPosition;
            Dictionary<string, Object> dicValue2 = new Dictionary<string, Object>();
            dicValue2["KNOBCOLOR"] = (int)KnobColor.Gray;
            DataTable dt = this.GetSelectedValues(dicValue2, dicValue1);
            if (dt != null)
            {
                foreach (var objRow in dt.Rows)
                {
                    DataRow row = objRow as DataRow;
                    if (row != null)
                    {
                        return (KnobColor)Convert.ToInt32(row["KNOBCOLOR"]);
                    }
                }
            }
            return KnobColor.Gray;
        }

        /// <param name="nConsoleID"></param>
        /// <param name="nPosition"></param>
        /// <param name="color"></param>
        public void SetConsoleKnobColor(ConsoleIDType nConsoleID, int nPosition, KnobColor color)
        {
            // Stores the colour as its Int32 value on rows that match both the console and the
            // position.
            Dictionary<string, Object> dicValue1 = new Dictionary<string, Object>();
            dicValue1["CONSOLEUNITID"] = nConsoleID;
            dicValue1["POSITION"] = nPosition;
            Dictionary<string, Object> dicValue2 = new Dictionary<string, Object>();
            dicValue2["KNOBCOLOR"] = (int)color;
            this.SetInt32Values(dicValue2, dicValue1);
        }

        /// <param name="nConsoleID"></param>
        public void ClearConsoleKnobColor(ConsoleIDType nConsoleID)
        {
            // Writes KNOBCOLOR 0 on the console's rows at every position, with the same effect as
            // DeleteConsole(nConsoleID).
            Dictionary<string, Object> dicWhere = new Dictionary<string, Object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            Dictionary<string, Object> dicValue = new Dictionary<string, Object>();
            dicValue["KNOBCOLOR"] = 0;
            this.SetInt32Values(dicValue, dicWhere);
        }

        /// <summary>
        /// Copies setup from the table of the same name in unit nRefUnitID, one base CloneSetup
        /// call per console and fader position.
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            Dictionary<String, Object> dicValue = new Dictionary<string, object>();
            foreach (var nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                // A single dictionary is reused and its two keys are overwritten on each pass. The
                // base CloneSetup therefore receives the same instance every time and must read it
                // before returning.
                dicValue["CONSOLEUNITID"] = nConsoleID;
                foreach (var nPosition in DataConst.ConsoleFaderPosEnumeration())
                {
                    dicValue["POSITION"] = nPosition;
                    CloneSetup(dbRef, dicValue);
                }
            }
        }

        /// <summary>
        /// Returns false at the first console and position whose data differs from the reference
        /// unit's table. It returns true only when every pair on the console-by-fader grid matches.
        /// </summary>
        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
            Dictionary<String, Object> dicValue = new Dictionary<string, object>();
            foreach (var nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                dicValue["CONSOLEUNITID"] = nConsoleID;
                foreach (var nPosition in DataConst.ConsoleFaderPosEnumeration())
                {
                    dicValue["POSITION"] = nPosition;
                    if (HasSameUnitGlobalData(dbRef, dicValue) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Yields the three column names in table order.
        /// </summary>
        public override IEnumerable<string> CommonParamEnumeration()
        {
            foreach (var value in DBConsoleKnob.aryCreateTableFormat)
            {
                yield return value;
            }
        }

        /// <summary>
        /// Reports DBConsoleKnobEnt as this table's entity type: the class whose constructor reads
        /// these columns and whose Write produces the stream records.
        /// </summary>
        public override Type GetDataType()
        {
            return typeof(DBConsoleKnobEnt);
        }
    }
}
