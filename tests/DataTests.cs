/*
 * Tests the per-unit DataConfig, DataStatic and DataParam databases by running them through the
 * same steps the application takes. Each test builds fresh units, saves a unit to a temp file as
 * an int unit ID followed by the three databases, then deletes and reloads it or imports it under
 * another ID. NewUnit is the shared setup. It empties and re-initializes all three databases with
 * one timestamp, assigns one input channel, then runs ApplyChannelInfo and CompleteLoading in that
 * order. The databases are static per unit, so each test rebuilds the units it reads instead of
 * trusting earlier state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELDARIA.LANVEMEX.Data;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The data layer: a project created, edited, saved to a file and opened again, a unit
    /// imported from another project file, and the rules the tables rest on (binary export and
    /// import, time stamps, send and query flags). The file is written and read the way
    /// D2KSPUnit.Save/Load/Import do it for LANVEMEXDocument (unit ID, then DataConfig, DataStatic
    /// and DataParam of the unit). Unit ID2 is the project's unit; ID1 receives the import.
    /// The collection is the unit config one, whose tests initialize every unit.
    /// </summary>
    [Collection("Unit config DB")]
    public class DataTests
    {
        /// <summary>
        /// Every edit, save and flag check below targets this unit unless a test names another.
        /// </summary>
        private const UnitIDType Unit = UnitIDType.ID2;
        /// <summary>
        /// Input channel 1's area info is the key for SetName and GetName, and it matches the input
        /// pair NewUnit assigns.
        /// </summary>
        private static readonly ChannelAreaInfo In1 = ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Input, 1);

        private static void NewUnit(UnitIDType nUnitID)
        {
            // what LANVEMEXDocument.Close and CreateUnit do for a new unit
            DataConfig.GetDB(nUnitID).Delete();
            DataStatic.GetDB(nUnitID).Delete();
            DataParam.GetDB(nUnitID).Delete();
            // One timestamp is taken and passed to all three Initialize calls, so the databases
            // start with the same stamp.
            DateTime dtNow = DateTime.UtcNow;
            DataConfig.GetDB(nUnitID).Initialize(dtNow);
            DataStatic.GetDB(nUnitID).Initialize(dtNow);
            DataParam.GetDB(nUnitID).Initialize(dtNow);
            // one input pair on the first fader key, so that input 1's parameters are in use
            ChannelAttribute ca = DataConfig.GetDB(nUnitID).GetChannelInfo().Keys.First();
            DataConfig.GetDB(nUnitID).SetChannelInfo(new ChannelInfoCollection { { ca, new ChannelInfo(CHAREA.Input, 1) } });
            // A channel assignment alone is not applied: ApplyChannelInfo must run next to update
            // the parameter and dynamic tables and reload the work area. CompleteLoading runs
            // last.
            ApplyChannelInfo(nUnitID, dtNow);
            CompleteLoading(nUnitID);
        }

        /// <summary>ApplyUnitConfig: D2KSPUnit.OnChannelInfoChanged, then the work area is loaded.</summary>
        internal static void ApplyChannelInfo(UnitIDType nUnitID, DateTime dtNow)
        {
            // The parameter tables get the new channel assignment with the caller's stamp before
            // the dynamic tables are told. Load then fills the work area from the current memory.
            DataParam.GetDB(nUnitID).ChannelInfoChanged(dtNow);
            DataDynamic.GetDB(nUnitID).ChannelInfoChanged();
            DataParam.GetDB(nUnitID).Load(DataStatic.CurrentMemoryNo, true, false);
        }

        /// <summary>
        /// CreateUnit's end, as OpenFile's (D2KSPUnit.InitializeDataDynamic between the two is left
        /// out: nothing here reads the dynamic tables).
        /// </summary>
        internal static void CompleteLoading(UnitIDType nUnitID)
        {
            // The per-unit completion runs before the all-units one. The MemoryNoChanged test
            // expects that event somewhere along NewUnit, which ends here.
            DataStatic.GetDB(nUnitID).OnCompleteLoading();
            DataStatic.OnCompleteLoadingAll();
        }

        /// <summary>
        /// Only deletes, so callers must rebuild units with NewUnit afterwards. The import test
        /// does this, and its finally block rebuilds every unit.
        /// </summary>
        private static void CloseProject()
        {
            // what LANVEMEXDocument.Close does to every unit's databases
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                DataConfig.GetDB(nUnitID).Delete();
                DataStatic.GetDB(nUnitID).Delete();
                DataParam.GetDB(nUnitID).Delete();
            }
        }

        /// <summary>
        /// Resets only the static database and leaves config and parameters as they are, which is
        /// all the timestamp, name, send and query tests read.
        /// </summary>
        private static void NewStatic(UnitIDType nUnitID)
        {
            DataStatic.GetDB(nUnitID).Delete();
            DataStatic.GetDB(nUnitID).Initialize(DateTime.UtcNow);
        }

        private static string SaveProject(UnitIDType nUnitID)
        {
            // GetTempFileName creates an empty file, and FileMode.Create truncates it. The caller
            // must delete it.
            string sPath = Path.GetTempFileName();
            using (FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write))
            {
                // Layout: a 4-byte unit ID, then config, static and param in that order. Every
                // reader below must consume them in the same order.
                new BinaryWriter(fs).Write(Convert.ToInt32(nUnitID));
                DataConfig.GetDB(nUnitID).Save(fs, DataConst.FileVersion);
                DataStatic.GetDB(nUnitID).Save(fs, DataConst.FileVersion);
                DataParam.GetDB(nUnitID).Save(fs, DataConst.FileVersion);
            }
            return sPath;
        }

        private static int GetMatrixInfo(UnitIDType nUnitID)
        {
            // The where clause selects the matrix row from input 1 to the audio bus at offset 0.
            // The [0] takes the first matching value.
            var dicWhere = new Dictionary<string, object> { { "CHAREA", CHAREA.Input }, { "BUSAREA", CHAREA.AudioBus }, { "CH", 1 }, { "OFFSET", 0 } };
            return DataParam.GetDB(nUnitID).GetInt32Value(DataParam.TableName.DBMatrix.ToString(), "MATRIXINFO", dicWhere)[0];
        }

        private static void SetMatrixInfo(UnitIDType nUnitID, int nValue)
        {
            var dicWhere = new Dictionary<string, object> { { "CHAREA", CHAREA.Input }, { "BUSAREA", CHAREA.AudioBus }, { "CH", 1 }, { "OFFSET", 0 } };
            var dicParam = new Dictionary<string, object> { { "MATRIXINFO", nValue } };
            // Writes MATRIXINFO into the same row GetMatrixInfo reads, in the work area only until
            // a Store or StoreAll.
            DataParam.GetDB(nUnitID).SetInt32Values(DataParam.TableName.DBMatrix.ToString(), dicParam, dicWhere);
        }

        // ---- jobs ----

        [Fact]
        public void ProjectIsSavedClosedAndOpenedWithTheSameValues()
        {
            // the tables all units share (memories, consoles) are kept in the first unit
            NewUnit(UnitIDType.ID1);
            // Both units are rebuilt, so ID1, which holds the shared tables, and the tested unit
            // start clean.
            NewUnit(Unit);
            DataStatic ds = DataStatic.GetDB(Unit);
            ds.SetUnitName("Stage A");
            ds.SetName(In1, "Vocal");
            ds.SetChangeSafeGroupMatrix(CHAREA.Input, CHAREA.AudioBus, 1, 0, 2, ChangeSafeGroup.録音);
            SetMatrixInfo(Unit, 0x01000100);
            // Store writes the work area into a memory number, as the table export test shows.
            // Without this, the saved memory would not hold the edits the reload checks.
            DataParam.StoreAll(DataStatic.CurrentMemoryNo, DateTime.UtcNow.ToFileTimeUtc());
            string sPath = SaveProject(Unit);
            try
            {
                // close: the document deletes the unit's databases
                DataConfig.GetDB(Unit).Delete();
                ds.Delete();
                DataParam.GetDB(Unit).Delete();
                // After Delete the name reads back empty, which proves the values checked later
                // come from the file.
                Assert.Equal(string.Empty, ds.GetUnitName());

                using (FileStream fs = new FileStream(sPath, FileMode.Open, FileAccess.Read))
                {
                    Assert.Equal((int)Unit, new BinaryReader(fs).ReadInt32());
                    DataConfig.GetDB(Unit).Load(fs, DataConst.FileVersion);
                    ds.Load(fs, DataConst.FileVersion);
                    DataParam.GetDB(Unit).Load(fs, DataConst.FileVersion);
                    // Position equal to Length shows that the three loads consumed the whole file,
                    // so the write order and read order agree.
                    Assert.Equal(fs.Length, fs.Position);
                }

                Assert.Equal("Stage A", ds.GetUnitName());
                Assert.Equal("Vocal", ds.GetName(In1));
                Assert.Equal(ChangeSafeGroup.録音, ds.GetChangeSafeGroupMatrix(CHAREA.Input, CHAREA.AudioBus, 1, 0, 2));
                Assert.Equal(0x01000100, GetMatrixInfo(Unit));
            }
            finally
            {
                File.Delete(sPath);
            }
        }

        [Fact]
        public void ImportedUnitTakesTheOtherProjectsValuesUnderItsOwnID()
        {
            // the other project: processors ID2 and ID3 and console ID1; its first unit is saved
            CloseProject();
            NewUnit(Unit);
            NewUnit(UnitIDType.ID3);
            // Console ID1 is enabled only in the other project. The later asserts show it is not
            // carried into this project by the import.
            DataStatic.SetEnableConsoleID(ConsoleIDType.ID1, true);
            DataStatic.GetDB(Unit).SetUnitName("Imported");
            DataStatic.GetDB(Unit).SetName(In1, "Choir");
            SetMatrixInfo(Unit, 0x00000004);
            DataParam.StoreAll(DataStatic.CurrentMemoryNo, DateTime.UtcNow.ToFileTimeUtc());
            string sPath = SaveProject(Unit);
            try
            {
                // this project: processor ID2 and console ID2
                CloseProject();
                NewUnit(Unit);
                DataStatic.SetEnableConsoleID(ConsoleIDType.ID2, true);
                // With only ID2 existing, the next free ID is ID1, so it becomes the import
                // destination.
                Assert.Equal(UnitIDType.ID1, DataStatic.GetNextCreateUnitID());
                using (FileStream fs = new FileStream(sPath, FileMode.Open, FileAccess.Read))
                {
                    // The unit ID in the file is read and dropped, so the data lands under ID1
                    // even though ID2 was written.
                    new BinaryReader(fs).ReadInt32();
                    // D2KSPUnit.Import: the destination unit's databases are emptied, then read
                    DataConfig.GetDB(UnitIDType.ID1).Delete();
                    DataStatic.GetDB(UnitIDType.ID1).Delete();
                    DataParam.GetDB(UnitIDType.ID1).Delete();
                    DataConfig.GetDB(UnitIDType.ID1).Import(fs, DataConst.FileVersion);
                    DataStatic.GetDB(UnitIDType.ID1).Import(fs, DataConst.FileVersion);
                    DataParam.GetDB(UnitIDType.ID1).Import(fs, DataConst.FileVersion);
                }
                // LANVEMEXDocument.ImportFile: the unit is enabled, then takes this project's shared settings
                DataStatic.SetEnableProcessorID(UnitIDType.ID1, true);
                // The imported unit takes this project's shared setup from Unit, which
                // HasSameUnitGlobalData checks below. Load then fills ID1's work area, so the
                // matrix value reads 4.
                DataStatic.GetDB(UnitIDType.ID1).CloneSetupCertainly(Unit);
                DataParam.GetDB(UnitIDType.ID1).Load(DataStatic.CurrentMemoryNo, true, false);

                Assert.Equal("Imported", DataStatic.GetDB(UnitIDType.ID1).GetUnitName());
                Assert.Equal("Choir", DataStatic.GetDB(UnitIDType.ID1).GetName(In1));
                Assert.Equal(4, GetMatrixInfo(UnitIDType.ID1));
                Assert.True(DataStatic.GetDB(UnitIDType.ID1).HasSameUnitGlobalData(Unit));
                Assert.True(DataStatic.IsEnableConsoleID(ConsoleIDType.ID2));
                Assert.False(DataStatic.IsEnableConsoleID(ConsoleIDType.ID1));
                // Only ID1 and ID2 exist afterwards; ID3 from the other project is not brought in.
                Assert.Equal(new[] { UnitIDType.ID1, UnitIDType.ID2 }, DataConst.UnitIDEnumeration().Where(DataStatic.IsExistingUnitID).ToArray());
            }
            finally
            {
                File.Delete(sPath);
                // Every unit is rebuilt even when an assert fails, so later tests in the
                // collection start from initialized databases.
                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {
                    NewUnit(nUnitID);
                }
            }
        }

        [Fact]
        public void NewUnitTellsTheMemoryViewTheCurrentMemory()
        {
            // MemoryViewPanel takes DataStatic.CurrentMemoryNo when MemoryNoChanged is raised
            int nNotified = -1;
            // nNotified starts at -1 and is overwritten with CurrentMemoryNo only if the event is
            // raised during NewUnit.
            EventHandler handler = delegate { nNotified = DataStatic.CurrentMemoryNo; };
            DataStatic.MemoryNoChanged += handler;
            try
            {
                NewUnit(Unit);
            }
            finally
            {
                // The event is static, so the handler is removed in finally to keep it from
                // outliving the test.
                DataStatic.MemoryNoChanged -= handler;
            }
            Assert.Equal(DataStatic.CurrentMemoryNo, nNotified);
        }

        // ---- rules ----

        [Fact]
        public void TableBinaryExportHoldsEveryMemoryAreaAndImportReadsItBack()
        {
            NewUnit(Unit);
            SetMatrixInfo(Unit, 0x7F);
            // Example: 0x7F is stored into memory 3 only. Memory 1 keeps its initialized value, so
            // the loads below read 0 and then 0x7F.
            DataParam.GetDB(Unit).Store(3, DateTime.UtcNow.ToFileTimeUtc());
            DBTableBase dbMatrix = DataParam.GetDB(Unit).GetDBTable(DataParam.TableName.DBMatrix.ToString());

            MemoryStream ms = new MemoryStream();
            dbMatrix.Save(ms, DataConst.FileVersion);
            ((IRequireInitialize)dbMatrix).Initialize();
            ms.Position = 0;
            // Import takes the destination unit ID in addition to the stream and file version.
            dbMatrix.Import(ms, DataConst.FileVersion, Unit);
            // The import must read exactly the bytes the save wrote, or the following data would
            // be misread.
            Assert.Equal(ms.Length, ms.Position);

            dbMatrix.Load(1, true, false);
            Assert.Equal(0, GetMatrixInfo(Unit));
            dbMatrix.Load(3, true, false);
            Assert.Equal(0x7F, GetMatrixInfo(Unit));
        }

        [Fact]
        public void TableBinaryImportRejectsANegativeRecordCount()
        {
            DBTableBase dbMatrix = DataParam.GetDB(Unit).GetDBTable(DataParam.TableName.DBMatrix.ToString());
            // The stream holds only the four bytes of -1, read as the record count. The test
            // expects Load to throw InvalidDataException on it.
            MemoryStream ms = new MemoryStream(BitConverter.GetBytes(-1));
            Assert.Throws<InvalidDataException>(() => dbMatrix.Load(ms, DataConst.FileVersion));
        }

        [Fact]
        public void EditStampsTheUnitNowAndAGivenStampIsKept()
        {
            NewStatic(Unit);
            DataStatic ds = DataStatic.GetDB(Unit);
            DateTime dtGiven = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // The overload with an explicit time stores that time's FILETIME value as the unit
            // stamp.
            ds.SetUnitName("Given", dtGiven);
            Assert.Equal(dtGiven.ToFileTimeUtc(), ds.GetTimeStampValue());

            // The time is captured before an edit that gives no stamp, so the stamp the edit sets
            // must be at least this value.
            long nBefore = DateTime.UtcNow.ToFileTimeUtc();
            ds.SetName(In1, "Now");
            Assert.True(ds.GetTimeStampValue() >= nBefore);

            // an unchanged name stamps nothing
            ds.SetUnitName("Given", dtGiven);
            ds.SetName(In1, "Now");
            Assert.Equal(dtGiven.ToFileTimeUtc(), ds.GetTimeStampValue());
        }

        [Fact]
        public void EditedRowIsFlaggedForSendingAndTheSentRecordAppliesOnAnotherUnit()
        {
            NewStatic(Unit);
            NewStatic(UnitIDType.ID1);
            DataStatic ds = DataStatic.GetDB(Unit);
            string sTable = DataStatic.TableName.DBName.ToString();
            // A freshly initialized table has no records flagged for sending.
            Assert.Empty(ds.GetSendEID(sTable));

            ds.SetName(In1, "Bass");
            List<int> lstEID = ds.GetSendEID(sTable);
            // A single name edit flags exactly one record ID.
            Assert.Single(lstEID);

            // the edit message: the flagged record is written and unflagged
            MemoryStream ms = new MemoryStream(new byte[256], 0, 256, true, true);
            // The 256-byte stream is fixed-size and publicly visible, so GetBuffer works below.
            // CreateSendEditData returns the IDs it wrote and clears their send flags.
            Assert.Equal(lstEID, ds.CreateSendEditData(ms, DataStatic.TableName.DBName));
            Assert.Empty(ds.GetSendEID(sTable));

            // Position equals the number of bytes written, so the copy holds exactly the one
            // record.
            byte[] aryRecord = new byte[ms.Position];
            Array.Copy(ms.GetBuffer(), aryRecord, aryRecord.Length);
            DataStatic.GetDB(UnitIDType.ID1).ApplyEditData(new List<byte[]> { aryRecord }, DataStatic.TableName.DBName);
            Assert.Equal("Bass", DataStatic.GetDB(UnitIDType.ID1).GetName(In1));
            // ID1 is reset so its "Bass" name does not leak into other tests.
            NewStatic(UnitIDType.ID1);
        }

        [Fact]
        public void QueryFlagIsSetAndResetPerRecord()
        {
            NewStatic(Unit);
            DataStatic ds = DataStatic.GetDB(Unit);
            string sTable = DataStatic.TableName.DBName.ToString();
            // Query flags are kept per table and record ID. Resetting one ID leaves the others
            // flagged, as the asserts show.
            ds.SetQueryFlag(sTable, 1);
            ds.SetQueryFlag(sTable, 2);
            Assert.Equal(new List<int> { 1, 2 }, ds.GetQueryEID(sTable));
            ds.ResetQueryFlag(sTable, 1);
            Assert.Equal(new List<int> { 2 }, ds.GetQueryEID(sTable));
        }
    }
}
