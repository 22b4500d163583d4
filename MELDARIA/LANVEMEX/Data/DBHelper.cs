/*
 * Builds SELECT text from table and column names and dictionaries and runs it through a caller's
 * DbDataAdapter, reading the result into a fresh DataSet each time. Each query call overwrites the
 * adapter's SelectCommand text, so the adapter holds only the last query. Values are written into
 * the SQL text by string.Format rather than passed as parameters. The value and table readers log
 * errors and return a default, null or an empty array. GetAllValues returning rows and both
 * GetDataTable overloads let the exception reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
  public class DBHelper
  {
    public static string CreateSelectMsgInt32Value(string sTableName, string sParam, int nPrimaryKey, string sPrimaryKey)
    {
      return string.Format("SELECT {0}, {3} FROM {1} WHERE {3}={2}", sParam, sTableName, nPrimaryKey, sPrimaryKey);
    }

    /// <summary>
    /// Joins each dicWhere pair as key=value followed by " AND ", then cuts the last five
    /// characters to drop the trailing separator. With sParam GROUPA, key RID and {MEMORYNO:3} on
    /// table T, this yields "SELECT GROUPA, RID FROM T WHERE MEMORYNO=3".
    /// </summary>
    public static string CreateSelectMsgInt32Value(string sTableName, string sParam, Dictionary<string, object> dicWhere, string sPrimaryKey)
    {
      StringBuilder stringBuilder = new StringBuilder(1024);
      stringBuilder.Append(string.Format("SELECT {0}, {2} FROM {1}", sParam, sTableName, sPrimaryKey));
      if (dicWhere != null && dicWhere.Count > 0)
      {
        stringBuilder.Append(" WHERE ");
        foreach (KeyValuePair<string, object> keyValuePair in dicWhere)
          stringBuilder.Append(string.Format("{0}={1:D} AND ", keyValuePair.Key, keyValuePair.Value));
        stringBuilder.Remove(stringBuilder.Length - 5, 5);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Lists each dicParam key and then the primary key column, so the key is returned too. An
    /// empty or null dicParam selects every column.
    /// </summary>
    public static string CreateSelectMsgInt32Values(string sTableName, Dictionary<string, object> dicParam, int nPrimaryKey, string sPrimaryKey)
    {
      StringBuilder stringBuilder = new StringBuilder("SELECT ", 1024);
      if (dicParam != null && dicParam.Count > 0)
      {
        foreach (KeyValuePair<string, object> keyValuePair in dicParam)
          stringBuilder.Append(string.Format("{0}, ", keyValuePair.Key));
        stringBuilder.Append(string.Format("{2} FROM {0} WHERE {2}={1}", sTableName, nPrimaryKey, sPrimaryKey));
      }
      else
        stringBuilder.Append(string.Format("* FROM {0} WHERE {2}={1}", sTableName, nPrimaryKey, sPrimaryKey));
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Uses the same column rule as the key overload and builds the WHERE clause as in the
    /// single-column form. A null or empty dicWhere gives no WHERE, so every row comes back.
    /// </summary>
    public static string CreateSelectMsgInt32Values(string sTableName, Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, string sPrimaryKey)
    {
      StringBuilder stringBuilder = new StringBuilder("SELECT ", 1024);
      if (dicParam != null && dicParam.Count > 0)
      {
        foreach (KeyValuePair<string, object> keyValuePair in dicParam)
          stringBuilder.Append(string.Format("{0}, ", keyValuePair.Key));
        stringBuilder.Append(string.Format("{1} FROM {0}", sTableName, sPrimaryKey));
      }
      else
        stringBuilder.Append(string.Format("* FROM {0}", sTableName));
      if (dicWhere != null && dicWhere.Count > 0)
      {
        stringBuilder.Append(" WHERE ");
        foreach (KeyValuePair<string, object> keyValuePair in dicWhere)
          stringBuilder.Append(string.Format("{0}={1:D} AND ", keyValuePair.Key, keyValuePair.Value));
        stringBuilder.Remove(stringBuilder.Length - 5, 5);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns the column from the first row found. No row, or any error (which is logged), yields
    /// nDefaultValue.
    /// </summary>
    public static int GetInt32Value(DbDataAdapter dadpt, string sTableName, string sParam, int nDefaultValue, int nPrimaryKey, string sPrimaryKey)
    {
      try
      {
        dadpt.SelectCommand.CommandText = DBHelper.CreateSelectMsgInt32Value(sTableName, sParam, nPrimaryKey, sPrimaryKey);
        DataSet dataSet = new DataSet();
        dadpt.Fill(dataSet, sTableName);
        DataTable table = dataSet.Tables[sTableName];
        if (table.Rows.Count > 0)
          return (int) Convert.ToInt64(table.Rows[0][sParam]);
      }
      catch (Exception ex)
      {
        LoggingHelper.ErrorLog(ex);
      }
      return nDefaultValue;
    }

    /// <summary>
    /// Returns one entry per returned row, in result order. No rows, or an error before the array
    /// is made, gives an empty array; an error partway through filling leaves the remaining entries
    /// at 0.
    /// </summary>
    public static int[] GetInt32Value(DbDataAdapter dadpt, string sTableName, string sParam, Dictionary<string, object> dicWhere, string sPrimaryKey)
    {
      int[] numArray = new int[0];
      DataSet dataSet;
      try
      {
        dadpt.SelectCommand.CommandText = DBHelper.CreateSelectMsgInt32Value(sTableName, sParam, dicWhere, sPrimaryKey);
        dataSet = new DataSet();
        dadpt.Fill(dataSet, sTableName);
        DataTable table = dataSet.Tables[sTableName];
        if (table.Rows.Count > 0)
        {
          numArray = new int[table.Rows.Count];
          int index = 0;
          foreach (DataRow row in (InternalDataCollectionBase) table.Rows)
          {
            numArray[index] = (int) Convert.ToInt64(row[sParam]);
            ++index;
          }
        }
      }
      catch (Exception ex)
      {
        LoggingHelper.ErrorLog(ex);
      }
      return numArray;
    }

    /// <summary>
    /// Results follow dicParam's enumeration order. When no row matches, the dictionary's own
    /// values are returned as defaults, so {A:5} gives [5]; an error leaves zeros. A null dicParam
    /// throws before the try block.
    /// </summary>
    public static int[] GetInt32Values(DbDataAdapter dadpt, string sTableName, Dictionary<string, object> dicParam, int nPrimaryKey, string sPrimaryKey)
    {
      int[] numArray = new int[dicParam.Count];
      try
      {
        dadpt.SelectCommand.CommandText = DBHelper.CreateSelectMsgInt32Values(sTableName, dicParam, nPrimaryKey, sPrimaryKey);
        DataSet dataSet = new DataSet();
        dadpt.Fill(dataSet, sTableName);
        DataTable table = dataSet.Tables[sTableName];
        int num = 0;
        if (table.Rows.Count > 0)
        {
          foreach (KeyValuePair<string, object> keyValuePair in dicParam)
          {
            numArray[num] = (int) Convert.ToInt64(table.Rows[0][keyValuePair.Key]);
            ++num;
          }
        }
        else
        {
          foreach (KeyValuePair<string, object> keyValuePair in dicParam)
          {
            numArray[num] = (int) Convert.ToInt64(keyValuePair.Value);
            ++num;
          }
        }
      }
      catch (Exception ex)
      {
        LoggingHelper.ErrorLog(ex);
      }
      return numArray;
    }

    /// <summary>
    /// Returns the whole result table, which may have no rows; on error it logs and returns null.
    /// </summary>
    public static DataTable GetSelectedValues(DbDataAdapter dadpt, string sTableName, Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, string sPrimaryKey)
    {
      try
      {
        dadpt.SelectCommand.CommandText = DBHelper.CreateSelectMsgInt32Values(sTableName, dicParam, dicWhere, sPrimaryKey);
        DataSet dataSet = new DataSet();
        dadpt.Fill(dataSet, sTableName);
        return dataSet.Tables[sTableName];
      }
      catch (Exception ex)
      {
        LoggingHelper.ErrorLog(ex);
      }
      return null;
    }

    /// <summary>
    /// Reads the whole table; nUnitID does not enter the query.
    /// </summary>
    public static DataTable GetAllValues(DbDataAdapter dadpt, string sTableName, UnitIDType nUnitID)
    {
      try
      {
        dadpt.SelectCommand.CommandText = string.Format("SELECT * FROM {0}", sTableName);
        DataSet dataSet = new DataSet();
        dadpt.Fill(dataSet, sTableName);
        return dataSet.Tables[sTableName];
      }
      catch (Exception ex)
      {
        LoggingHelper.ErrorLog(ex);
      }
      return null;
    }

    /// <summary>
    /// Copies the rows into a new array, which is empty when the table has none. Errors are not
    /// logged here but rethrown.
    /// </summary>
    public static DataRow[] GetAllValues(DbDataAdapter dadpt, string sTableName)
    {
      DataRow[] dataRowArray = new DataRow[0];
      try
      {
        dadpt.SelectCommand.CommandText = string.Format("SELECT * FROM {0}", sTableName);
        DataSet dataSet = new DataSet();
        dadpt.Fill(dataSet, sTableName);
        DataTable table = dataSet.Tables[sTableName];
        if (table.Rows.Count > 0)
        {
          dataRowArray = new DataRow[table.Rows.Count];
          table.Rows.CopyTo(dataRowArray, 0);
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return dataRowArray;
    }

    public static DataTable GetDataTable(DbDataAdapter dadpt, string sTableName)
    {
      try
      {
        dadpt.SelectCommand.CommandText = string.Format("SELECT * FROM {0}", sTableName);
        DataSet dataSet = new DataSet();
        dadpt.Fill(dataSet, sTableName);
        return dataSet.Tables[sTableName];
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Runs the caller's text as given, with no error handling; sTableName only names the result
    /// table in the DataSet.
    /// </summary>
    public static DataTable GetDataTable(DbDataAdapter dadpt, string sTableName, string sCommandText)
    {
      dadpt.SelectCommand.CommandText = sCommandText;
      DataSet dataSet = new DataSet();
      dadpt.Fill(dataSet, sTableName);
      return dataSet.Tables[sTableName];
    }
  }
}
