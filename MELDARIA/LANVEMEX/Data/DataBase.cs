/*
 * Owns one SQLite connection and a name-keyed registry of table objects built by reflection.
 * Lifecycle calls such as Initialize, Save, Delete and SaveToFile fan out to every registered
 * table. The typed get and set methods forward to the table registered under the given name. The
 * connection is opened in the constructor, so tables created later share it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data {
	public abstract class DataBase {
		protected Dictionary<string, DBTableBase> m_dicDBParam;
		protected bool m_bInLoading = false;

		protected DataBase(UnitIDType nUnitID, string sFilePath) {
			try {
				UnitID = nUnitID;
				m_dicDBParam = new Dictionary<string, DBTableBase>();
				// A null path opens an in-memory database instead of a file.
				Connection = new SQLiteConnection(string.Format("Data Source={0}", sFilePath ?? ":memory:"));
				Connection.Open();
			} catch(Exception e) {
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}
		protected UnitIDType UnitID { get; private set; }
		protected SQLiteConnection Connection { get; set; }
		/// <summary>
		/// Registers a table only if the type has a constructor taking (SQLiteConnection, string,
		/// UnitIDType) and the result is a DBTableBase. Otherwise it is silently skipped. A
		/// repeated name replaces the earlier entry.
		/// </summary>
		protected void InitTable(Type type, string sTableName, UnitIDType nUnitID) {
			Type[] types = new Type[]
					{
						typeof(SQLiteConnection),
						typeof(string),
						typeof(UnitIDType)
					};
			ConstructorInfo info = type.GetConstructor(types);
			if(info != null) {
				object[] objs = new object[]
						{
							Connection,
							sTableName,
							nUnitID
						};
				DBTableBase dbTable = info.Invoke(objs) as DBTableBase;
				if(dbTable != null) {
					m_dicDBParam[sTableName] = dbTable;
				}
			}
		}

		public virtual void Initialize(DateTime dtUpdate) {
			foreach(DBTableBase dbTable in m_dicDBParam.Values) {
				// Tables implementing IRequireInitialize2 receive the update time. Only those that
				// lack it fall back to the parameterless IRequireInitialize.
				IRequireInitialize2 ri2 = dbTable as IRequireInitialize2;
				if(ri2 != null)
					ri2.Initialize(dtUpdate);
				else {
					IRequireInitialize ri = dbTable as IRequireInitialize;
					if(ri != null)
						ri.Initialize();
				}
			}
			OnCompleteInitializing();
		}
		public virtual void Save(Stream ms, uint nFileVersion) {
			foreach(DBTableBase dbTable in m_dicDBParam.Values) {
				dbTable.Save(ms, nFileVersion);
			}
		}
		public SQLiteCommand CreateCommand() {
			return Connection.CreateCommand();
		}

		/// <summary>
		/// These forwarders index the registry directly, so an unregistered table name throws
		/// KeyNotFoundException.
		/// </summary>
		public Int32 GetInt32Value(String sTableName, String sParam, Int32 nDefaultValue, Int32 nElementID) {
			return m_dicDBParam[sTableName].GetInt32Value(sParam, nDefaultValue, nElementID);
		}
		public Int32[] GetInt32Value(String sTableName, String sParam, Dictionary<string, object> dicWhere) {
			return m_dicDBParam[sTableName].GetInt32Value(sParam, dicWhere);
		}
		public Int32[] GetInt32Values(String sTableName, Dictionary<string, object> dicParam, Int32 nElementID) {
			return m_dicDBParam[sTableName].GetInt32Values(dicParam, nElementID);
		}
		public DataTable GetSelectedValues(string sTableName,
			Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere) {
			return m_dicDBParam[sTableName].GetSelectedValues(dicParam, dicWhere);
		}
		public DataTable GetAllValues(string sTableName, UnitIDType nUnitID) {
			return m_dicDBParam[sTableName].GetAllValues(nUnitID);
		}
		public void SetInt32Value(String sTableName, String sParam, Int32 nValue, Int32 nElementID) {
			m_dicDBParam[sTableName].SetInt32Value(sParam, nValue, nElementID);
		}
		public Int32[] SetInt32Value(String sTableName, String sParam, Int32 nValue, Dictionary<string, object> dicWhere) {
			return m_dicDBParam[sTableName].SetInt32Value(sParam, nValue, dicWhere);
		}
		public void SetInt32Values(String sTableName, Dictionary<string, object> dicParam, Int32 nElementID) {
			m_dicDBParam[sTableName].SetInt32Values(dicParam, nElementID);
		}
		public Int32[] SetInt32Values(String sTableName, Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere) {
			return m_dicDBParam[sTableName].SetInt32Values(dicParam, dicWhere);
		}
		/// <summary>
		/// Returns null both for an unknown name and for a table not assignable to the requested
		/// type.
		/// </summary>
		public object GetDBInterface(string sTableName, Type type) {
			if (!m_dicDBParam.ContainsKey(sTableName))
				return null;
			if (type.IsInstanceOfType(m_dicDBParam[sTableName]))
				return m_dicDBParam[sTableName];
			return null;
		}
		public virtual void Delete() {
			foreach (DBTableBase dbTable in m_dicDBParam.Values) {
				dbTable.Delete();
			}
		}
		public virtual void Delete(ConsoleIDType nConsoleID) {
			foreach (DBTableBase dbTable in m_dicDBParam.Values) {
				dbTable.Delete(nConsoleID);
			}
		}
		/// <summary>
		/// Any existing file is removed first, so the output holds only what this call writes. All
		/// IRequireFileIO tables write through one command in one transaction, committed once after
		/// the last table. Tables without that interface are not written.
		/// </summary>
		public void SaveToFile(string sFilePath, uint nFileVersion) {
			if (File.Exists(sFilePath)) {
				File.Delete(sFilePath);
			}
			using (SQLiteConnection cnn = new SQLiteConnection(string.Format("Data Source={0}" , sFilePath))) {
				cnn.Open();
				using (SQLiteTransaction tr = cnn.BeginTransaction()) {
					SQLiteCommand cmd = cnn.CreateCommand();
					cmd.Transaction = tr;
					foreach (DBTableBase dbTable in m_dicDBParam.Values) {
						IRequireFileIO fi = dbTable as IRequireFileIO;
						if (fi != null)
							fi.Save(cmd, nFileVersion);
					}
					tr.Commit();
				}
			}
		}
		public virtual void OnCompleteLoading() { }
		public virtual void OnCompleteInitializing() { }
		public DBTableBase GetDBTable(string sTableName) { return m_dicDBParam[sTableName]; }
		/// <summary>
		/// Unknown table names are ignored here, unlike the forwarders above.
		/// </summary>
		public void RegisterNotify(String sTableName, EventHandler<NotifyDataAdapterEventArgs> handler) {
			if(m_dicDBParam.ContainsKey(sTableName))
				m_dicDBParam[sTableName].RegisterNotify(handler);
		}
		public void UnregisterNotify(String sTableName, EventHandler<NotifyDataAdapterEventArgs> handler) {
			if(m_dicDBParam.ContainsKey(sTableName))
				m_dicDBParam[sTableName].UnregisterNotify(handler);
		}
	}
}
