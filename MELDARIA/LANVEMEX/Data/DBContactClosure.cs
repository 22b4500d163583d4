/*
 * Stores contact-closure settings in a database table, one row per processor, physical slot,
 * direction (INOUT 0 input, 1 output) and channel, each row holding five byte-sized setting
 * columns. The constructor creates the table. Initialize or Initialize6 then fill it with default
 * rows through SubInitialize; Initialize6 leaves out processor ID1. Load rebuilds the rows from a
 * file database and, for file versions below 6, adds defaults for the other processors; Save
 * writes the rows into a new table in a file. GetContactClosureInfo and SetContactClosureInfo read
 * and write one channel, while CloneSetup and HasSameUnitGlobalData walk every channel key against
 * the same table of another unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Windows;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Event data carrying only whether editing is on; the flag is fixed by the constructor and has
    /// a private setter, so it cannot change after the event is raised.
    /// </summary>
    public class EditModeChangedEventArgs : EventArgs
    {
        public EditModeChangedEventArgs(bool bEditing)
        {
            IsEditing = bEditing;
        }

        public bool IsEditing { get; private set; }
    }

    public class DBContactClosure : DBStaticBase, IRequireInitialize, IRequireInitialize6, IRequireFileIO, IUnitGlobalData
    {
        //============================================================================
        // Global constants
        //============================================================================
        const string sReplaceRecordFormat1 = "INSERT INTO {0} (PROCESSORID, PHYSICALNO, INOUT, CH, FUNCTION, PARAMETER, CONTROL, POSITION, SELECTION) VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9})";

        /// <summary>
        /// Column order of the table, used to build the CREATE, INSERT and REPLACE text and
        /// returned by CommonParamEnumeration; every string.Format over the insert text passes the
        /// table name first, then values in exactly this order: processor, slot, direction,
        /// channel, then the five settings.
        /// </summary>
        static readonly string[] aryCreateTableFormat =
        {
            "PROCESSORID",
            "PHYSICALNO",
            "INOUT",
            "CH",
            "FUNCTION",
            "PARAMETER",
            "CONTROL",
            "POSITION",
            "SELECTION"
        };

        /// <summary>
        /// Formatted with the table name followed by the nine column values in the order of
        /// aryCreateTableFormat.
        /// </summary>
        static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
        /// <summary>
        /// Used only by Save, formatted with the table name and the value body that
        /// DBTableBase.GetReplaceBody builds from one row.
        /// </summary>
        static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(aryCreateTableFormat);

        /// <summary>
        /// The flag is true for exactly the four columns that GetContactClosureInfo and
        /// SetContactClosureInfo use as lookup conditions, and all nine columns are typed as Byte;
        /// the list is static and GetEditParams hands out this same instance, so a change made
        /// through it is seen by every table.
        /// </summary>
        static List<DataParamType> m_lstEditParam = new List<DataParamType>()
        {
            new DataParamType("PROCESSORID", true, TypeCode.Byte),
            new DataParamType("PHYSICALNO", true, TypeCode.Byte),
            new DataParamType("INOUT", true, TypeCode.Byte),
            new DataParamType("CH", true, TypeCode.Byte),
            new DataParamType("FUNCTION", false, TypeCode.Byte),
            new DataParamType("PARAMETER", false, TypeCode.Byte),
            new DataParamType("CONTROL", false, TypeCode.Byte),
            new DataParamType("POSITION", false, TypeCode.Byte),
            new DataParamType("SELECTION", false, TypeCode.Byte),
        };
        //============================================================================

        //============================================================================
        // Constructor
        //============================================================================
        public DBContactClosure(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {
            //============================================================================
            // Create a table to store the contact closure information in the database
            //============================================================================
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
            //============================================================================
        }
        //============================================================================

        //============================================================================
        // Implement IRequireInitialize interface
        //============================================================================
        public void Initialize()
        {
            // One command object is reused for every insert that SubInitialize issues.
            DbCommand cmd = Connection.CreateCommand();

            // Default rows are written for every processor ID, all inside this unit's table.
            foreach (UnitIDType nProcessorID in DataConst.UnitIDEnumeration())
            {
                SubInitialize(UnitID, nProcessorID, cmd);
            }
        }
        //============================================================================

        //============================================================================
        // Implement IRequireInitialize6 interface
        //============================================================================
        public void Initialize6()
        {
            DbCommand cmd = Connection.CreateCommand();

            foreach (UnitIDType nProcessorID in DataConst.UnitIDEnumeration())
            {
                // Processor ID1 is left out, so only the remaining processors get default rows;
                // Load does the same for files older than version 6, whose rows all come in with
                // PROCESSORID 1.
                if (nProcessorID == UnitIDType.ID1) continue;

                SubInitialize(UnitID, nProcessorID, cmd);
            }
        }

        /// <summary>
        /// Inserts one default row per slot and channel for a single processor, input channels
        /// first and then output channels, each statement executed at once on the shared command.
        /// </summary>
        void SubInitialize(UnitIDType nUnitID, UnitIDType nProcessorID, DbCommand cmd)
        {
            foreach (PhysicalNo nPhysicalNo in DataConst.ControlSlotEnumeration())
            {
                // Setup Input Contact Closures
                foreach (int nCH in DataConst.ContactClosureInputChannelEnumeration())
                {
                    // Input channels up to 8 get FUNCTION 1 with PARAMETER equal to the channel
                    // number, and higher channels get all five settings zero; for example input
                    // channel 3 is stored as FUNCTION 1, PARAMETER 3.
                    if (nCH <= 8)
                    {
                        // After the table name the arguments are processor, slot, INOUT 0,
                        // channel, FUNCTION, PARAMETER, CONTROL, POSITION, SELECTION.
                        cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nProcessorID), Convert.ToInt32(nPhysicalNo), 0, nCH, 1, nCH, 0, 0, 0);
                    }
                    else
                    {
                        cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nProcessorID), Convert.ToInt32(nPhysicalNo), 0, nCH, 0, 0, 0, 0, 0);
                    }
                    cmd.ExecuteNonQuery();
                }

                // Setup Output Contact Closures
                foreach (int nCH in DataConst.ContactClosureOutputChannelEnumeration())
                {
                    // Output channels up to 8 get FUNCTION 9 with PARAMETER equal to the channel,
                    // and higher channels get FUNCTION 7 with PARAMETER 0; for example output
                    // channel 10 is stored as FUNCTION 7, PARAMETER 0.
                    if (nCH <= 8)
                    {
                        cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nProcessorID), Convert.ToInt32(nPhysicalNo), 1, nCH, 9, nCH, 0, 0, 0);
                    }
                    else
                    {
                        cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nProcessorID), Convert.ToInt32(nPhysicalNo), 1, nCH, 7, 0, 0, 0, 0);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }
        //============================================================================

        //============================================================================
        // Attach a row
        //============================================================================
        public override void Attach(object obj)
        {
            // Only a DBContactClosureEnt is inserted; any other object, or null, makes the call do
            // nothing.
            var ent = obj as DBContactClosureEnt;
            if (ent != null)
            {
                // It is saved in a table called tableName
                DbCommand cmd = Connection.CreateCommand();
                // The entity's UNITID is not written, since the row belongs to this table; the
                // nine stored fields are written in column order.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, ent.PROCESSORID, ent.PHYSICALNO, ent.INOUT, ent.CH, ent.FUNCTION, ent.PARAMETER, ent.CONTROL, ent.POSITION, ent.SELECTION);
                cmd.ExecuteNonQuery();
            }
        }
        //============================================================================

        //============================================================================
        // Implement IRequireFileIO interface
        //============================================================================
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Delete runs before any file row is inserted, so the rows written afterwards come
            // only from the file and the version upgrade below.
            Delete();

            DbCommand cmd = Connection.CreateCommand();

            // Include "FileVersion" in the check
            DataRow[] dtRows = DBHelper.GetAllValues(Select(cmdFile), TableName);

            foreach (DataRow dtRow in dtRows)
            {
                // The entity converts each file row; for versions below 6 it sets PROCESSORID to
                // 1, and a value that cannot be converted is logged and rethrown, which stops the
                // load part way.
                DBContactClosureEnt ent = new DBContactClosureEnt(UnitID, dtRow, nFileVersion);
                cmd.CommandText = string.Format(sReplaceRecordFormat1,
                    TableName, ent.PROCESSORID, ent.PHYSICALNO, ent.INOUT, ent.CH, ent.FUNCTION, ent.PARAMETER, ent.CONTROL, ent.POSITION, ent.SELECTION);
                cmd.ExecuteNonQuery();
            }

            // Rows from files older than version 6 all carry PROCESSORID 1, so default rows are
            // added for every other processor to complete the table.
            if (nFileVersion < 6)
            {
                foreach (UnitIDType nProcessorID in DataConst.UnitIDEnumeration())
                {
                    if (nProcessorID == UnitIDType.ID1) continue;

                    SubInitialize(UnitID, nProcessorID, cmd);
                }
            }
        }

        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // Writes into a separate file database through cmdFile: first a new table with the
            // same columns, then one REPLACE per row; the CREATE fails if that table already
            // exists in the target.
            string sql = (string.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat)));
            cmdFile.CommandText = sql;
            cmdFile.ExecuteNonQuery();

            // Only rows returned for this unit's UnitID are written; a null table writes the empty
            // table alone.
            DataTable dt = GetAllValues(UnitID);
            if (dt != null)
            {
                foreach (var obj in dt.Rows)
                {
                    var row = obj as DataRow;
                    if (row != null)
                    {
                        // Building the entity converts every column of the row, so a value that
                        // cannot be converted throws, is logged, and ends Save before the row is
                        // written.
                        DBContactClosureEnt ent = new DBContactClosureEnt(UnitID, row, nFileVersion);
                        // The statement's values are taken straight from the row by
                        // GetReplaceBody, in column order.
                        cmdFile.CommandText = string.Format(sReplaceRecordFormat2, TableName, DBTableBase.GetReplaceBody(aryCreateTableFormat, row));
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }
        //============================================================================

        //============================================================================
        // Contact closure information access
        //============================================================================
        public ContactClosureInfo GetContactClosureInfo(UnitIDType nProcessorID, PhysicalNo nPhysicalNo, bool bOutput, int nChannel)
        {
            // The four key columns pick one channel; INOUT becomes 1 for an output and 0 for an
            // input.
            Dictionary<string, object> dicParamsConditions = new Dictionary<string, object>();
            dicParamsConditions["PROCESSORID"] = nProcessorID;
            dicParamsConditions["PHYSICALNO"] = nPhysicalNo;
            dicParamsConditions["INOUT"] = bOutput ? 1 : 0;
            dicParamsConditions["CH"] = nChannel;

            // Names the five setting columns read back from each matching row below.
            Dictionary<string, object> dicParamsValues = new Dictionary<string, object>();
            dicParamsValues["FUNCTION"] = 0;
            dicParamsValues["PARAMETER"] = 0;
            dicParamsValues["CONTROL"] = 0;
            dicParamsValues["POSITION"] = 0;
            dicParamsValues["SELECTION"] = 0;

            DataTable dt = this.GetSelectedValues(dicParamsValues, dicParamsConditions);
            if (dt != null)
            {
                // Only the first matching row is used; the method returns inside the loop.
                foreach (var obj in dt.Rows)
                {
                    DataRow row = obj as DataRow;
                    if (row != null)
                    {
                        // The stored byte is cast to CCFunction with no range check.
                        CCFunction function = (CCFunction)Convert.ToInt32(row["FUNCTION"]);
                        int nParameter = Convert.ToInt32(row["PARAMETER"]);
                        int nControl = Convert.ToInt32(row["CONTROL"]);
                        int nPosition = Convert.ToInt32(row["POSITION"]);
                        int nSelection = Convert.ToInt32(row["SELECTION"]);

                        ContactClosureInfo cci = new ContactClosureInfo(function, nParameter, nControl, nPosition, nSelection);
                        return cci;
                    }
                }
            }

            // When no row matches or the table is null, a CCFunction.None setting with all values
            // zero is returned, so the result is never null.
            return new ContactClosureInfo(CCFunction.None, 0, 0, 0, 0);
        }

        /// <summary>
        /// Updates every row that matches the channel key; if none matches nothing is written and
        /// no row is added.
        /// </summary>
        public void SetContactClosureInfo(UnitIDType nProcessorID, PhysicalNo nPhysicalNo, bool bOutput, int nChannel, ContactClosureInfo cci)
        {
            Dictionary<string, object> dicParamsConditions = new Dictionary<string, object>();
            dicParamsConditions["PROCESSORID"] = nProcessorID;
            dicParamsConditions["PHYSICALNO"] = nPhysicalNo;
            dicParamsConditions["INOUT"] = bOutput ? 1 : 0;
            dicParamsConditions["CH"] = nChannel;

            Dictionary<string, object> dicParamsValues = new Dictionary<string, object>();
            dicParamsValues["FUNCTION"] = Convert.ToInt32(cci.Function);
            dicParamsValues["PARAMETER"] = cci.Parameter;
            dicParamsValues["CONTROL"] = cci.Control;
            dicParamsValues["POSITION"] = cci.Position;
            dicParamsValues["SELECTION"] = cci.Selection;

            // Row ids are looked up first because both the update and the send flag work per RID.
            int[] aryRids = GetInt32Value("RID", dicParamsConditions);
            foreach (int nRid in aryRids)
            {
                SetInt32Values(dicParamsValues, nRid);

                // The send flag for the row is set in the database of every unit, not only this
                // one.
                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {
                    DataStatic db = DataStatic.GetDB(nUnitID);
                    db.SetSendFlag(TableName, nRid);
                }
            }
        }

        /// <summary>
        /// Walks every processor, slot and channel key, inputs then outputs, and passes each key to
        /// the base CloneSetup together with the reference unit's table.
        /// </summary>
        public void CloneSetup(UnitIDType nRefUnitID)
        {
            DBTableBase dtShared = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);

            Dictionary<string, object> dicSearchParam = new Dictionary<string, object>();
            
            // The one dictionary is reused; each key is reassigned before every call, and INOUT is
            // set before each channel loop, so no value from an earlier key is carried over.
            foreach (UnitIDType nProcessorID in DataConst.UnitIDEnumeration())
            {
                dicSearchParam["PROCESSORID"] = nProcessorID;

                foreach (PhysicalNo nPhysicalNo in DataConst.ControlSlotEnumeration())
                {
                    dicSearchParam["PHYSICALNO"] = nPhysicalNo;

                    dicSearchParam["INOUT"] = 0;
                    foreach (int nCH in DataConst.ContactClosureInputChannelEnumeration())
                    {
                        dicSearchParam["CH"] = nCH;

                        CloneSetup(dtShared, dicSearchParam);
                    }

                    dicSearchParam["INOUT"] = 1;
                    foreach (int nCH in DataConst.ContactClosureOutputChannelEnumeration())
                    {
                        dicSearchParam["CH"] = nCH;

                        CloneSetup(dtShared, dicSearchParam);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the same keys in the same order as CloneSetup, returns false at the first key
        /// where the base comparison fails, and true only when every key passes.
        /// </summary>
        public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
        {
            DBTableBase dtShared = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);

            Dictionary<string, object> dicSearchParam = new Dictionary<string, object>();

            foreach (UnitIDType nProcessorID in DataConst.UnitIDEnumeration())
            {
                dicSearchParam["PROCESSORID"] = nProcessorID;

                foreach (PhysicalNo nPhysicalNo in DataConst.ControlSlotEnumeration())
                {
                    dicSearchParam["PHYSICALNO"] = nPhysicalNo;

                    dicSearchParam["INOUT"] = 0;
                    foreach (int nCH in DataConst.ContactClosureInputChannelEnumeration())
                    {
                        dicSearchParam["CH"] = nCH;

                        if (!HasSameUnitGlobalData(dtShared, dicSearchParam))
                        {
                            return false;
                        }
                    }

                    dicSearchParam["INOUT"] = 1;
                    foreach (int nCH in DataConst.ContactClosureOutputChannelEnumeration())
                    {
                        dicSearchParam["CH"] = nCH;

                        if (!HasSameUnitGlobalData(dtShared, dicSearchParam))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Yields the nine column names in table order.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<string> CommonParamEnumeration()
        {
            for (int i = 0; i < aryCreateTableFormat.Length; i++)
            {
                yield return aryCreateTableFormat[i];
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override Type GetDataType()
        {
            return typeof(DBContactClosureEnt);
        }
    }
}
