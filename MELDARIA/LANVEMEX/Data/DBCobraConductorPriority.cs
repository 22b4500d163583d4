/*
 * Keeps a unit's conductor priority in a table of RID and PRIORITY rows. Initialize writes a row
 * with priority 32, and GetCobraPriority reads the first row it gets. SetCobraPriority writes
 * every row and flags each one for sending through the unit's database. Load and Save pass every
 * row through DBCobraConductorPriorityEnt, so PRIORITY is cut to a byte on the way.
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
  public class DBCobraConductorPriority : DBStaticBase, IRequireInitialize, IRequireFileIO
  {
    private const string sCreateTableFormat = "[RID] INTEGER PRIMARY KEY,[PRIORITY] INTEGER";
    /// <summary>
    /// No RID is given, so SQLite assigns a new key and each run of this text adds a row rather
    /// than replacing one.
    /// </summary>
    private const string sInsertRecordFormat = "REPLACE INTO {0} (PRIORITY) VALUES({1})";
    private static List<DataParamType> m_lstEditParam;

    public DBCobraConductorPriority(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
    {
      this.CreateTable("[RID] INTEGER PRIMARY KEY,[PRIORITY] INTEGER");
    }

    /// <summary>
    /// Registers PRIORITY as the one editable parameter, typed as a byte.
    /// </summary>
    static DBCobraConductorPriority()
    {
      DBCobraConductorPriority.m_lstEditParam = new List<DataParamType>();
      DBCobraConductorPriority.m_lstEditParam.Add(new DataParamType("PRIORITY", false, TypeCode.Byte));
    }

    public void Initialize()
    {
      DbCommand dbCommand = ((DbConnection) this.Connection).CreateCommand();
      dbCommand.CommandText = string.Format("REPLACE INTO {0} (PRIORITY) VALUES({1})", this.TableName, 32);
      dbCommand.ExecuteNonQuery();
    }

    public override void Attach(object obj)
    {
      DBCobraConductorPriorityEnt conductorPriorityEnt = obj as DBCobraConductorPriorityEnt;
      if (conductorPriorityEnt == null)
        return;
      DbCommand dbCommand = ((DbConnection) this.Connection).CreateCommand();
      dbCommand.CommandText = string.Format("REPLACE INTO {0} (PRIORITY) VALUES({1})", this.TableName, conductorPriorityEnt.PRIORITY);
      dbCommand.ExecuteNonQuery();
    }

    /// <summary>
    /// The live table is cleared first. Each file row is then read into an entity and reinserted
    /// under a new RID, so the file's RID values are not kept.
    /// </summary>
    public void Load(SQLiteCommand cmdFile, uint nFileVersion)
    {
      this.Delete();
      DbCommand dbCommand = ((DbConnection) this.Connection).CreateCommand();
      DataRow[] allValues = DBHelper.GetAllValues(this.Select(cmdFile), this.TableName);
      DBCobraConductorPriorityEnt conductorPriorityEnt;
      foreach (DataRow dtRow in allValues)
      {
        conductorPriorityEnt = new DBCobraConductorPriorityEnt(this.UnitID, dtRow, nFileVersion);
        dbCommand.CommandText = string.Format("REPLACE INTO {0} (PRIORITY) VALUES({1})", this.TableName, conductorPriorityEnt.PRIORITY);
        dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Plain CREATE TABLE throws if the file already has this table; a null from GetAllValues
    /// leaves the new table empty.
    /// </summary>
    public void Save(DbCommand cmdFile, uint nFileVersion)
    {
      cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", this.TableName, "[RID] INTEGER PRIMARY KEY,[PRIORITY] INTEGER");
      cmdFile.ExecuteNonQuery();
      DataTable allValues = this.GetAllValues(this.UnitID);
      if (allValues == null)
        return;
      foreach (object row in (InternalDataCollectionBase) allValues.Rows)
      {
        DataRow dtRow = row as DataRow;
        if (dtRow != null)
        {
          DBCobraConductorPriorityEnt conductorPriorityEnt = new DBCobraConductorPriorityEnt(this.UnitID, dtRow, nFileVersion);
          cmdFile.CommandText = string.Format("REPLACE INTO {0} (PRIORITY) VALUES({1})", this.TableName, conductorPriorityEnt.PRIORITY);
          cmdFile.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Returns the column value of the first row returned, or 0 when the table is empty or the
    /// query result is null.
    /// </summary>
    private int GetCobraValue(string sParamName)
    {
      Dictionary<string, object> dicParam = new Dictionary<string, object>();
      dicParam[sParamName] = 0;
      DataTable selectedValues = this.GetSelectedValues(dicParam, null);
      if (selectedValues != null)
      {
        foreach (DataRow row in (InternalDataCollectionBase) selectedValues.Rows)
          return Convert.ToInt32(row[sParamName]);
      }
      return 0;
    }

    /// <summary>
    /// Updates every row, not just the first, and marks each updated RID through SetSendFlag of
    /// this unit's database.
    /// </summary>
    private void SetCobraValue(string sParamName, int nParam)
    {
      foreach (int primaryKey in this.GetInt32Value("RID", null))
      {
        this.SetInt32Value(sParamName, nParam, primaryKey);
        DataStatic.GetDB(this.UnitID).SetSendFlag(this.TableName, primaryKey);
      }
    }

    public int GetCobraPriority()
    {
      return this.GetCobraValue("PRIORITY");
    }

    public void SetCobraPriority(int nParam)
    {
      this.SetCobraValue("PRIORITY", nParam);
    }

    public override List<DataParamType> GetEditParams()
    {
      return DBCobraConductorPriority.m_lstEditParam;
    }

    public override Type GetDataType()
    {
      return typeof (DBCobraConductorPriorityEnt);
    }
  }
}
