/*
 * Keeps, per unit, one row for each memory number with four on/off flags, GROUPA to GROUPD, that
 * ChangeSafeGroup values map onto. Initialize fills the rows with every flag off. Load and Save
 * copy the table between the live connection and a file connection. IsChangeSafeOn and
 * SetChangeSafe read and write one flag through the base class's select and update helpers, keyed
 * by MEMORYNO. CloneSetup and HasSameUnitGlobalData copy or compare the same table of another
 * unit, one memory number at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Data
{
  public class DBChangeSafePreset : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
  {
    /// <summary>
    /// Column names in the order used for table creation, insert and replace text and
    /// CommonParamEnumeration. Initialize and Attach pass their values in this same order after the
    /// table name, so a change here must be matched there.
    /// </summary>
    private static readonly string[] aryCreateTableFormat = new string[5]{ "MEMORYNO", "GROUPA", "GROUPB", "GROUPC", "GROUPD" };
    private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(DBChangeSafePreset.aryCreateTableFormat);
    private static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader(DBChangeSafePreset.aryCreateTableFormat);
    private static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(DBChangeSafePreset.aryCreateTableFormat);
    private static List<DataParamType> m_lstEditParam = new List<DataParamType>();

    public DBChangeSafePreset(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
    {
      this.CreateTable(DBTableBase.GetInitializeTable(DBChangeSafePreset.aryCreateTableFormat));
    }

    /// <summary>
    /// Writes one row per memory number from DataConst.MemoryEnumeration with all four groups at 0,
    /// so memory 3 gets MEMORYNO=3 and every flag off. One command object is reused and only its
    /// text changes on each pass.
    /// </summary>
    public void Initialize()
    {
      DbCommand dbCommand = ((DbConnection) this.Connection).CreateCommand();
      foreach (int num in DataConst.MemoryEnumeration())
      {
        dbCommand.CommandText = string.Format(DBChangeSafePreset.sInsertRecordFormat, this.TableName, num, 0, 0, 0, 0);
        dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Objects that are not DBChangeSafePresetEnt are ignored without error; the entity's byte
    /// fields are formatted straight into the insert text.
    /// </summary>
    public override void Attach(object obj)
    {
      DBChangeSafePresetEnt changeSafePresetEnt = obj as DBChangeSafePresetEnt;
      if (changeSafePresetEnt == null)
        return;
      DbCommand dbCommand = ((DbConnection) this.Connection).CreateCommand();
      dbCommand.CommandText = string.Format(DBChangeSafePreset.sInsertRecordFormat, this.TableName, changeSafePresetEnt.MEMORYNO, changeSafePresetEnt.GROUPA, changeSafePresetEnt.GROUPB, changeSafePresetEnt.GROUPC, changeSafePresetEnt.GROUPD);
      dbCommand.ExecuteNonQuery();
    }

    /// <summary>
    /// Delete runs before the file is read, so if reading the file's table throws, the live table
    /// is left empty. Each file row is written back as a replace built from the shared column list.
    /// </summary>
    public void Load(SQLiteCommand cmdFile, uint nFileVersion)
    {
      this.Delete();
      DbCommand dbCommand = ((DbConnection) this.Connection).CreateCommand();
      foreach (DataRow allValue in DBHelper.GetAllValues(this.Select(cmdFile), this.TableName))
      {
        dbCommand.CommandText = string.Format(DBChangeSafePreset.sReplaceRecordFormat1, this.TableName, DBTableBase.GetReplaceBody(DBChangeSafePreset.aryCreateTableFormat, allValue));
        dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// The target table is created with plain CREATE TABLE, so the file must not hold a table of
    /// that name yet or the first command throws. When GetAllValues returns null, the file keeps an
    /// empty table.
    /// </summary>
    public void Save(DbCommand cmdFile, uint nFileVersion)
    {
      cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", this.TableName, DBTableBase.GetInitializeTable(DBChangeSafePreset.aryCreateTableFormat));
      cmdFile.ExecuteNonQuery();
      DataTable allValues = this.GetAllValues(this.UnitID);
      if (allValues == null)
        return;
      foreach (object row in (InternalDataCollectionBase) allValues.Rows)
      {
        DataRow dataRow = row as DataRow;
        if (dataRow != null)
        {
          cmdFile.CommandText = string.Format(DBChangeSafePreset.sReplaceRecordFormat2, this.TableName, DBTableBase.GetReplaceBody(DBChangeSafePreset.aryCreateTableFormat, dataRow));
          cmdFile.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Maps the group to its column, then reads that column from the first row with the given
    /// MEMORYNO; any nonzero value counts as on. Groups outside the four cases, no matching row or
    /// a null result give false. With GROUPB=1 on memory 5, IsChangeSafeOn(5,
    /// ChangeSafeGroup.セーフII) returns true.
    /// </summary>
    public bool IsChangeSafeOn(int nMemoryNo, ChangeSafeGroup nGroup)
    {
      Dictionary<string, object> dicWhere = new Dictionary<string, object>();
      dicWhere["MEMORYNO"] = nMemoryNo;
      string sParamName;
      switch (nGroup)
      {
        case ChangeSafeGroup.セーフI:
          sParamName = "GROUPA";
          break;
        case ChangeSafeGroup.セーフII:
          sParamName = "GROUPB";
          break;
        case ChangeSafeGroup.録音:
          sParamName = "GROUPC";
          break;
        case ChangeSafeGroup.ベーシック:
          sParamName = "GROUPD";
          break;
        default:
          return false;
      }
      Dictionary<string, object> dicParam = new Dictionary<string, object>();
      dicParam[sParamName] = 0;
      DataTable selectedValues = this.GetSelectedValues(dicParam, dicWhere);
      if (selectedValues != null && selectedValues.Rows.Count > 0)
      {
        DataRow row = selectedValues.Rows[0];
        if (Convert.ToInt32(row[sParamName]) == 0)
          return false;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Writes 1 or 0 into the chosen column of every row whose MEMORYNO matches, found through
    /// their RID values. With no matching row, or a group outside the four cases, nothing is
    /// written.
    /// </summary>
    public void SetChangeSafe(int nMemoryNo, ChangeSafeGroup nGroup, bool bOn)
    {
      Dictionary<string, object> dicWhere = new Dictionary<string, object>();
      dicWhere["MEMORYNO"] = nMemoryNo;
      string key;
      switch (nGroup)
      {
        case ChangeSafeGroup.セーフI:
          key = "GROUPA";
          break;
        case ChangeSafeGroup.セーフII:
          key = "GROUPB";
          break;
        case ChangeSafeGroup.録音:
          key = "GROUPC";
          break;
        case ChangeSafeGroup.ベーシック:
          key = "GROUPD";
          break;
        default:
          return;
      }
      Dictionary<string, object> dicParam = new Dictionary<string, object>();
      dicParam[key] = bOn ? 1 : 0;
      foreach (int primaryKey in this.GetInt32Value("RID", dicWhere))
        this.SetInt32Values(dicParam, primaryKey);
    }

    /// <summary>
    /// Has an entry for every ChangeSafeGroup value except None, each filled by its own
    /// IsChangeSafeOn query.
    /// </summary>
    public Dictionary<ChangeSafeGroup, bool> GetChangeSafe(int nMemoryNo)
    {
      Dictionary<ChangeSafeGroup, bool> dictionary = new Dictionary<ChangeSafeGroup, bool>();
      ChangeSafeGroup[] changeSafeGroupArray = Enum.GetValues(typeof (ChangeSafeGroup)) as ChangeSafeGroup[];
      foreach (ChangeSafeGroup changeSafeGroup in changeSafeGroupArray)
      {
        if (changeSafeGroup != ChangeSafeGroup.None)
          dictionary[changeSafeGroup] = this.IsChangeSafeOn(nMemoryNo, changeSafeGroup);
      }
      return dictionary;
    }

    /// <summary>
    /// Applies each pair through the single-group setter, so keys outside the four groups are
    /// skipped.
    /// </summary>
    public void SetChangeSafe(int nMemoryNo, Dictionary<ChangeSafeGroup, bool> dicPresets)
    {
      foreach (KeyValuePair<ChangeSafeGroup, bool> keyValuePair in dicPresets)
        this.SetChangeSafe(nMemoryNo, keyValuePair.Key, keyValuePair.Value);
    }

    /// <summary>
    /// Writes 0 to all four group columns in one call, passing null where SetChangeSafe passes a
    /// RID. MEMORYNO is not touched.
    /// </summary>
    public void Clear()
    {
      Dictionary<string, object> dicParam = new Dictionary<string, object>();
      dicParam["GROUPA"] = 0;
      dicParam["GROUPB"] = 0;
      dicParam["GROUPC"] = 0;
      dicParam["GROUPD"] = 0;
      this.SetInt32Values(dicParam, null);
    }

    /// <summary>
    /// Looks up the same-named table in the other unit's database and copies memory number by
    /// memory number. The one filter dictionary is reused, with its MEMORYNO entry replaced on each
    /// pass.
    /// </summary>
    public void CloneSetup(UnitIDType nRefUnitID)
    {
      DBTableBase dbTable = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);
      Dictionary<string, object> whereParams = new Dictionary<string, object>();
      foreach (int num in DataConst.MemoryEnumeration())
      {
        whereParams["MEMORYNO"] = num;
        this.CloneSetup(dbTable, whereParams);
      }
    }

    /// <summary>
    /// Stops at the first memory number whose rows differ and returns false. Returns true only when
    /// every memory number matches, including when the enumeration yields none.
    /// </summary>
    public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
    {
      DBTableBase dbTable = DataStatic.GetDB(nRefUnitID).GetDBTable(this.TableName);
      Dictionary<string, object> whereParams = new Dictionary<string, object>();
      foreach (int num in DataConst.MemoryEnumeration())
      {
        whereParams["MEMORYNO"] = num;
        if (!this.HasSameUnitGlobalData(dbTable, whereParams))
          return false;
      }
      return true;
    }

    public override IEnumerable<string> CommonParamEnumeration()
    {
      foreach (string sParamName in DBChangeSafePreset.aryCreateTableFormat)
        yield return sParamName;
    }

    public override List<DataParamType> GetEditParams()
    {
      return DBChangeSafePreset.m_lstEditParam;
    }

    public override Type GetDataType()
    {
      return typeof (DBChangeSafePresetEnt);
    }
  }
}
