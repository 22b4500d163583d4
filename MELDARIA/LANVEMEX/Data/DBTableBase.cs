/*
 * The abstract base gives table-backed classes shared SQLite access through one connection. It
 * builds CREATE, UPDATE, DELETE and REPLACE text from table and column names, and it reads values
 * through DBHelper with adapters made by Select. It writes values by filling a DataSet through an
 * adapter from Update, changing the rows and calling the adapter's Update. Adapters from Update
 * are announced to notify subscribers when created and again when disposed. Binary streams hold a
 * row count followed by entity records built by reflection from the type GetDataType returns, and
 * the edit-parameter helpers read key fields, then value fields, from a BinaryReader to find or
 * change a row.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Subclasses supply the table name and unit at construction and override GetDataType, Attach,
    /// CommonParamEnumeration and the other virtual hooks to give the shared load, save, import and
    /// clone paths their table-specific behaviour.
    /// </summary>
    public abstract class DBTableBase
    {
        /// <summary>
        /// Handler list shared by the event accessors and by RegisterNotify/UnregisterNotify;
        /// Update invokes it with true when it hands out an adapter, and UpdateAdapter_Disposed
        /// invokes it with false when that adapter is disposed.
        /// </summary>
        private EventHandler<NotifyDataAdapterEventArgs> m_notifyDataAdapter;

        /// <summary>
        /// Stored as the general type, but every command is created through Connection, which needs
        /// a SQLiteConnection; with any other kind, Connection yields null and the first
        /// CreateCommand call throws NullReferenceException.
        /// </summary>
        private DbConnection m_cnn;

        /// <summary>
        /// Only stores its arguments; nothing is opened, created or checked here, so CreateTable or
        /// another command must run before the table is used.
        /// </summary>
        public DBTableBase(DbConnection cnn, string sTableName, UnitIDType nUnitID)
        {
            m_cnn = cnn;
            TableName = sTableName;
            UnitID = nUnitID;
        }

        public string TableName {
            get;
            set;
        }

        /// <summary>
        /// Used by Save as the unit passed to each entity constructor and printed by HasSameValue
        /// when it traces a difference.
        /// </summary>
        protected UnitIDType UnitID {
            get;
            set;
        }

        /// <summary>
        /// The "as" cast gives null instead of throwing when the stored connection is not SQLite.
        /// </summary>
        protected SQLiteConnection Connection {
            get {
                return m_cnn as SQLiteConnection;
            }
        }

        public event EventHandler<NotifyDataAdapterEventArgs> NotifyDataAdapterEvent {
            // Synchronized accessors lock on this instance while the delegate is combined or
            // removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                m_notifyDataAdapter += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_notifyDataAdapter -= value;
            }
        }

        /// <summary>
        /// Runs when an adapter handed out by Update is disposed. It unhooks itself first, so the
        /// adapter no longer refers back to this table, and then tells subscribers with false. Any
        /// exception from a subscriber is logged and swallowed so that disposal carries on.
        /// </summary>
        private void UpdateAdapter_Disposed(object sender, EventArgs e)
        {
            try {
                SQLiteDataAdapter adapter = sender as SQLiteDataAdapter;
                // A sender that is not a SQLiteDataAdapter is ignored.
                if (adapter != null) {
                    adapter.Disposed -= UpdateAdapter_Disposed;
                    if (m_notifyDataAdapter != null) {
                        m_notifyDataAdapter(this, new NotifyDataAdapterEventArgs(adapter, false));
                    }
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Default key column used in every WHERE clause and parameter name built here; overriding
        /// it changes those, but GetInitializeTable, CreateSendParam and GetEditParamRID still use
        /// "RID" literally.
        /// </summary>
        protected virtual string GetPrimaryKey()
        {
            return "RID";
        }

        /// <summary>
        /// sTableFormat is a column definition list such as the output of GetInitializeTable;
        /// TableName "T" with "[RID] INTEGER PRIMARY KEY,[A] INTEGER" gives "CREATE TABLE IF NOT
        /// EXISTS T ([RID] INTEGER PRIMARY KEY,[A] INTEGER)". An existing table is left as it is,
        /// so a changed column list is not applied to it.
        /// </summary>
        protected void CreateTable(string sTableFormat)
        {
            var cmd = Connection.CreateCommand();

            // Table name and definitions are spliced into the SQL text unchanged, so they must
            // already be valid SQLite.
            string sTableMsg = string.Format("CREATE TABLE IF NOT EXISTS {0} ({1})",
                                          TableName,
                                          sTableFormat);
            cmd.CommandText = sTableMsg;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds to the same handler list the event uses, so handlers added either way are notified
        /// alike.
        /// </summary>
        public void RegisterNotify(EventHandler<NotifyDataAdapterEventArgs> handler)
        {
            m_notifyDataAdapter += handler;
        }

        public void UnregisterNotify(EventHandler<NotifyDataAdapterEventArgs> handler)
        {
            m_notifyDataAdapter -= handler;
        }

        /// <summary>
        /// Returns an adapter whose select command is a fresh command on this connection with no
        /// text yet; the read methods below hand it straight to DBHelper. Adapters from Select are
        /// never announced to subscribers.
        /// </summary>
        protected SQLiteDataAdapter Select()
        {
            return new SQLiteDataAdapter {
                SelectCommand = Connection.CreateCommand()
            };
        }

        protected SQLiteDataAdapter Select(SQLiteCommand cmdSel)
        {
            return new SQLiteDataAdapter {
                SelectCommand = cmdSel
            };
        }

        /// <summary>
        /// Subscribers are notified and the Disposed hook attached only if at least one handler
        /// exists at the moment the adapter is made, so a handler added later gets no false
        /// notification for this adapter.
        /// </summary>
        protected SQLiteDataAdapter Update(SQLiteCommand cmdSel, SQLiteCommand cmdUpd)
        {
            var adapt = new SQLiteDataAdapter();

            adapt.SelectCommand = cmdSel;
            adapt.UpdateCommand = cmdUpd;

            if (m_notifyDataAdapter != null) {
                m_notifyDataAdapter(this, new NotifyDataAdapterEventArgs(adapt, true));
                adapt.Disposed += UpdateAdapter_Disposed;
            }

            return adapt;
        }

        /// <summary>
        /// These four wrappers forward to DBHelper, adding this table's key column name from
        /// GetPrimaryKey as the last argument.
        /// </summary>
        public string CreateSelectMsgInt32Value(string sTableName, string sParam, int nPrimaryKey)
        {
            return DBHelper.CreateSelectMsgInt32Value(sTableName, sParam, nPrimaryKey, GetPrimaryKey());
        }

        public string CreateSelectMsgInt32Value(string sTableName, string sParam, Dictionary<string, object> dicWhere)
        {
            return DBHelper.CreateSelectMsgInt32Value(sTableName, sParam, dicWhere, GetPrimaryKey());
        }

        public string CreateSelectMsgInt32Values(string sTableName, Dictionary<string, object> dicParam, int nPrimaryKey)
        {
            return DBHelper.CreateSelectMsgInt32Values(sTableName, dicParam, nPrimaryKey, GetPrimaryKey());
        }

        public string CreateSelectMsgInt32Values(string sTableName, Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere)
        {
            return DBHelper.CreateSelectMsgInt32Values(sTableName, dicParam, dicWhere, GetPrimaryKey());
        }

        /// <summary>
        /// Reads one column of the row whose key equals nPrimaryKey from this table; nDefaultValue
        /// is passed through to DBHelper unchanged.
        /// </summary>
        public int GetInt32Value(string sParam, int nDefaultValue, int nPrimaryKey)
        {
            return DBHelper.GetInt32Value(Select(),
                                          TableName,
                                          sParam,
                                          nDefaultValue,
                                          nPrimaryKey,
                                          GetPrimaryKey());
        }

        /// <summary>
        /// Overload that matches rows by every name/value pair in dicWhere and returns an array.
        /// </summary>
        public int[] GetInt32Value(string sParam, Dictionary<string, object> dicWhere)
        {
            return DBHelper.GetInt32Value(Select(),
                                          TableName,
                                          sParam,
                                          dicWhere,
                                          GetPrimaryKey());
        }

        public int[] GetInt32Values(Dictionary<string, object> dicParam, int nPrimaryKey)
        {
            return DBHelper.GetInt32Values(Select(),
                                           TableName,
                                           dicParam,
                                           nPrimaryKey,
                                           GetPrimaryKey());
        }

        /// <summary>
        /// Takes an explicit table name, so any table on the same connection can be read; the
        /// parameterless-name overloads below pass TableName.
        /// </summary>
        public DataTable GetSelectedValues(string sTableName, Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere)
        {
            return DBHelper.GetSelectedValues(Select(),
                                              sTableName,
                                              dicParam,
                                              dicWhere,
                                              GetPrimaryKey());
        }

        public DataTable GetAllValues(UnitIDType nUnitID, string sTableName)
        {
            return DBHelper.GetAllValues(Select(),
                                         sTableName,
                                         nUnitID);
        }

        /// <summary>
        /// sCommandText is the full SQL to run; sTableName is passed along with it to DBHelper.
        /// </summary>
        public DataTable GetDataTable(string sTableName, string sCommandText)
        {
            return DBHelper.GetDataTable(Select(),
                                         sTableName,
                                         sCommandText);
        }

        public DataTable GetSelectedValues(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere)
        {
            return GetSelectedValues(TableName,
                                     dicParam,
                                     dicWhere);
        }

        public DataTable GetAllValues(UnitIDType nUnitID)
        {
            return GetAllValues(nUnitID,
                                TableName);
        }

        private string CreateUpdateMsgInt32Value(string sTableName, string sParam)
        {
            var sb = new StringBuilder(64);

            sb.Append(string.Format("UPDATE {0} SET {1}=@{1}", sTableName, sParam));
            sb.Append(string.Format(" WHERE {0}=@{0}", GetPrimaryKey()));

            return sb.ToString();
        }

        private string CreateUpdateMsgInt32Value(string sTableName, string sParam, Dictionary<string, object> dicWhere)
        {
            var sb = new StringBuilder(1024);

            sb.Append(string.Format("UPDATE {0} SET {1}=@{1}", sTableName, sParam));
            sb.Append(" WHERE ");
            foreach (KeyValuePair<string, object> pair in dicWhere) {
                sb.Append(string.Format("{0}=@{0} AND ", pair.Key));
            }
            // Drops the trailing " AND " of five characters; with no pairs it would cut into
            // "WHERE" instead, so dicWhere needs at least one entry.
            sb.Remove(sb.Length - 5, 5);

            return sb.ToString();
        }

        private string CreateUpdateMsgInt32Values(string sTableName, Dictionary<string, object> dicParam)
        {
            var sb = new StringBuilder(1024);

            sb.Append(string.Format("UPDATE {0} SET ", sTableName));
            foreach (KeyValuePair<string, object> pair in dicParam) {
                sb.Append(string.Format("{0}=@{0}, ", pair.Key));
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(string.Format(" WHERE {0}=@{0}", GetPrimaryKey()));

            return sb.ToString();
        }

        public void SetInt32Value(string sParam, int nValue, int nPrimaryKey)
        {
            SetInt32Value(TableName, sParam, nValue, nPrimaryKey);
        }

        /// <summary>
        /// Selects the row by key, fills a DataSet, assigns the new value to the first row and lets
        /// the adapter send the UPDATE for the changed row. A row with that key must exist, because
        /// Rows[0] throws IndexOutOfRangeException on an empty result.
        /// </summary>
        private void SetInt32Value(string sTableName, string sParam, int nValue,
                                   int nPrimaryKey)
        {
            var cmdSel = Connection.CreateCommand();
            cmdSel.CommandText = CreateSelectMsgInt32Value(sTableName, sParam, nPrimaryKey);

            var cmdUpd = Connection.CreateCommand();
            cmdUpd.CommandText = CreateUpdateMsgInt32Value(sTableName, sParam);

            // Disposing the adapter at the end of the block fires UpdateAdapter_Disposed when the
            // adapter was announced.
            using (var adapt = Update(cmdSel, cmdUpd)) {
                SQLiteParameter cmdID = new SQLiteParameter("@" + GetPrimaryKey(),
                                                            DbType.Int32);
                cmdID.SourceColumn = GetPrimaryKey();
                // Reading the key from the Original version makes the WHERE clause match the row
                // as it was loaded, even if the key column were changed in memory.
                cmdID.SourceVersion = DataRowVersion.Original;
                adapt.UpdateCommand.Parameters.Add(cmdID);

                // Without a SourceVersion the value parameter reads the Current version, which
                // holds the value just assigned.
                SQLiteParameter pm = new SQLiteParameter("@" + sParam, DbType.Int32);
                pm.SourceColumn = sParam;
                adapt.UpdateCommand.Parameters.Add(pm);

                DataSet ds = new DataSet();
                // Naming the filled table sTableName is what lets the next line find it in
                // ds.Tables.
                adapt.Fill(ds, sTableName);

                DataTable table = ds.Tables[sTableName];
                var row = table.Rows[0];
                row[sParam] = nValue;
                adapt.Update(table);
            }
        }

        public int[] SetInt32Value(string sParam, int nValue,
                                   Dictionary<string, object> dicWhere)
        {
            return SetInt32Value(TableName, sParam, nValue, dicWhere);
        }

        /// <summary>
        /// Rows are chosen by every condition in dicWhere, but the UPDATE text is key-based, so
        /// each loaded row is written back through its own key value. An empty result sends nothing
        /// and returns an empty array.
        /// </summary>
        private int[] SetInt32Value(string sTableName, string sParam, int nValue,
                                    Dictionary<string, object> dicWhere)
        {
            var cmdSel = Connection.CreateCommand();
            cmdSel.CommandText = CreateSelectMsgInt32Value(sTableName, sParam, dicWhere);

            var cmdUpd = Connection.CreateCommand();
            cmdUpd.CommandText = CreateUpdateMsgInt32Value(sTableName, sParam);

            using (var adapt = Update(cmdSel, cmdUpd)) {
                SQLiteParameter cmdID = new SQLiteParameter("@" + GetPrimaryKey(),
                                                            DbType.Int32);
                cmdID.SourceColumn = GetPrimaryKey();
                cmdID.SourceVersion = DataRowVersion.Original;
                adapt.UpdateCommand.Parameters.Add(cmdID);

                SQLiteParameter pm = new SQLiteParameter("@" + sParam, DbType.Int32);
                pm.SourceColumn = sParam;
                adapt.UpdateCommand.Parameters.Add(pm);

                DataSet ds = new DataSet();
                adapt.Fill(ds, sTableName);

                DataTable table = ds.Tables[sTableName];
                if (table.Rows.Count > 0) {
                    foreach (DataRow row in table.Rows) {
                        row[sParam] = nValue;
                    }
                }
                // Only rows whose state changed are sent; every loaded row was assigned above.
                adapt.Update(table);

                // Collects the key of each loaded row after the update; matched rows with RID 3
                // and 7 give [3, 7]. The selected columns must include the key column, or the
                // lookup throws.
                List<int> lstPrimaryKey = new List<int>();
                foreach (DataRow row in table.Rows) {
                    int nPrimaryKey = Convert.ToInt32(row[GetPrimaryKey()]);
                    lstPrimaryKey.Add(nPrimaryKey);
                }
                return lstPrimaryKey.ToArray();
            }
        }

        public void SetInt32Values(Dictionary<string, object> dicParam, int nPrimaryKey)
        {
            SetInt32Values(TableName, dicParam, nPrimaryKey);
        }

        /// <summary>
        /// Same flow as the single-value version, with one parameter and one assignment per
        /// dicParam entry; every loaded row receives all of dicParam's values.
        /// </summary>
        private void SetInt32Values(string sTableName, Dictionary<string, object> dicParam, int nPrimaryKey)
        {
            var cmdSel = Connection.CreateCommand();
            cmdSel.CommandText = CreateSelectMsgInt32Values(sTableName, dicParam, nPrimaryKey);

            var cmdUpd = Connection.CreateCommand();
            cmdUpd.CommandText = CreateUpdateMsgInt32Values(sTableName, dicParam);

            using (var adapt = Update(cmdSel, cmdUpd)) {
                SQLiteParameter cmdID = new SQLiteParameter("@" + GetPrimaryKey(),
                                                            DbType.Int32);
                cmdID.SourceColumn = GetPrimaryKey();
                cmdID.SourceVersion = DataRowVersion.Original;
                adapt.UpdateCommand.Parameters.Add(cmdID);

                foreach (KeyValuePair<string, object> pair in dicParam) {
                    // No DbType is set here, unlike the single-value methods, so the parameter
                    // type is left to the provider.
                    SQLiteParameter pm = new SQLiteParameter("@" + pair.Key);
                    pm.SourceColumn = pair.Key;
                    adapt.UpdateCommand.Parameters.Add(pm);
                }

                DataSet ds = new DataSet();
                adapt.Fill(ds, sTableName);

                DataTable table = ds.Tables[sTableName];
                if (table.Rows.Count > 0) {
                    foreach (DataRow row in table.Rows) {
                        foreach (KeyValuePair<string, object> pair in dicParam) {
                            row[pair.Key] = pair.Value;
                        }
                    }
                }
                adapt.Update(table);
            }
        }

        /// <summary>
        /// Virtual entry point used by SetData; ApplyEditParam calls the private overload directly,
        /// so an override here does not affect that path.
        /// </summary>
        public virtual int[] SetInt32Values(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere)
        {
            return SetInt32Values(TableName,
                                  dicParam,
                                  dicWhere);
        }

        /// <summary>
        /// Multi-column form of the condition-based update: it selects by dicWhere, assigns every
        /// dicParams value to each loaded row, writes them back by key and returns the keys of all
        /// loaded rows.
        /// </summary>
        private int[] SetInt32Values(string sTableName, Dictionary<string, object> dicParams, Dictionary<string, object> dicWhere)
        {
            var cmdSel = Connection.CreateCommand();
            cmdSel.CommandText = CreateSelectMsgInt32Values(sTableName, dicParams, dicWhere);

            var cmdUpd = Connection.CreateCommand();
            cmdUpd.CommandText = CreateUpdateMsgInt32Values(sTableName, dicParams);

            using (var adapt = Update(cmdSel, cmdUpd)) {
                SQLiteParameter cmdID = new SQLiteParameter("@" + GetPrimaryKey(),
                                                            DbType.Int32);
                cmdID.SourceColumn = GetPrimaryKey();
                cmdID.SourceVersion = DataRowVersion.Original;
                adapt.UpdateCommand.Parameters.Add(cmdID);

                foreach (KeyValuePair<string, object> pair in dicParams) {
                    SQLiteParameter pm = new SQLiteParameter("@" + pair.Key);
                    pm.SourceColumn = pair.Key;
                    adapt.UpdateCommand.Parameters.Add(pm);
                }

                DataSet ds = new DataSet();
                adapt.Fill(ds, sTableName);

                DataTable table = ds.Tables[sTableName];
                if (table.Rows.Count > 0) {
                    foreach (DataRow row in table.Rows) {
                        foreach (KeyValuePair<string, object> pair in dicParams) {
                            row[pair.Key] = pair.Value;
                        }
                    }
                }

                adapt.Update(table);

                List<int> lstPrimaryKey = new List<int>();
                foreach (DataRow row in table.Rows) {
                    int nPrimaryKey = Convert.ToInt32(row[GetPrimaryKey()]);
                    lstPrimaryKey.Add(nPrimaryKey);
                }
                return lstPrimaryKey.ToArray();
            }
        }

        private SQLiteDataAdapter CreateUpdateCommand(SQLiteCommand cmdSel, string sTableName, DataTable dtSource)
        {
            string sCmdUpd = string.Format("UPDATE {0} SET ", sTableName);
            var sb = new StringBuilder(sCmdUpd, 1024);

            foreach (DataColumn col in dtSource.Columns) {
                string sColumnName = col.Caption;
                if (sColumnName != GetPrimaryKey()) {
                    sb.Append(string.Format("{0}=@{0}, ", sColumnName));
                }
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append(string.Format(" WHERE {0}=@{0}", GetPrimaryKey()));

            var cmdUpd = Connection.CreateCommand();
            cmdUpd.CommandText = sb.ToString();

            var adapt = Update(cmdSel, cmdUpd);

            // Every column, the key included, gets a parameter so the SET list and the WHERE
            // clause both find their values; only the key reads the Original version.
            foreach (DataColumn col in dtSource.Columns) {
                string sColumnName = col.Caption;
                SQLiteParameter cmd = new SQLiteParameter("@" + sColumnName);
                cmd.SourceColumn = sColumnName;

                if (sColumnName == GetPrimaryKey()) {
                    cmd.SourceVersion = DataRowVersion.Original;
                }

                adapt.UpdateCommand.Parameters.Add(cmd);
            }

            return adapt;
        }

        /// <summary>
        /// Loads the target rows with sSelectText and copies each dtSource row onto the target row
        /// at the same position, column by column by ordinal. The target must have at least as many
        /// rows as the source, and the columns must line up in the same order. Extra target rows
        /// are left unchanged.
        /// </summary>
        private void SetDataTable(string sTableName, string sSelectText, DataTable dtSource)
        {
            try {
                var cmdSel = Connection.CreateCommand();
                cmdSel.CommandText = sSelectText;

                using (var adapt = CreateUpdateCommand(cmdSel, sTableName, dtSource)) {
                    DataSet ds = new DataSet();
                    adapt.Fill(ds, sTableName);

                    DataTable dtTarget = ds.Tables[sTableName];

                    for (int i = 0; i < dtSource.Rows.Count; i++) {
                        DataRow drSource = dtSource.Rows[i];
                        DataRow drTarget = dtTarget.Rows[i];
                        // The target row's width drives the copy, so a source row with fewer
                        // columns throws on drSource[j].
                        int nLength = drTarget.ItemArray.Length;
                        for (int j = 0; j < nLength; j++) {
                            drTarget[j] = drSource[j];
                        }
                    }

                    adapt.Update(dtTarget);
                }
            } catch (Exception ex) {
                // Errors are logged before being passed on to the caller.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes by parameterized conditions joined with AND; a null dicWhere deletes every row
        /// of sTableName. A non-null dictionary must hold at least one pair, because removing the
        /// trailing " AND " would otherwise cut into "WHERE".
        /// </summary>
        public void DeleteRecords(string sTableName, Dictionary<string, object> dicWhere)
        {
            var cmd = Connection.CreateCommand();
            StringBuilder sb = new StringBuilder("DELETE FROM ", 1024);
            sb.Append(string.Format("{0}", sTableName));
            if (dicWhere != null) {
                sb.Append(" WHERE ");
                foreach (KeyValuePair<string, object> pair in dicWhere) {
                    sb.Append(string.Format("{0}=@{0} AND ", pair.Key));
                    // Enum values are turned into Int64 so the stored number is compared, not the
                    // enum object.
                    object value = (pair.Value is Enum) ? (object)Convert.ToInt64(pair.Value) : pair.Value;
                    cmd.Parameters.AddWithValue("@" + pair.Key, value);
                }
                sb.Remove(sb.Length - 5, 5);
            }
            cmd.CommandText = sb.ToString();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every row of this table.
        /// </summary>
        public virtual void Delete()
        {
            Delete(TableName);
        }

        /// <summary>
        /// Deletes only the rows whose CONSOLEUNITID equals nConsoleID, through the parameterized
        /// DeleteRecords.
        /// </summary>
        public virtual void Delete(ConsoleIDType nConsoleID)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            DeleteRecords(TableName, dicWhere);
        }

        /// <summary>
        /// Empty hook for subclasses that load from a memory area.
        /// </summary>
        public virtual void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
        {
        }

        protected void Delete(string sTableName)
        {
            var cmd = Connection.CreateCommand();
            cmd.CommandText = string.Format("DELETE FROM {0}", sTableName);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The D format writes the console id into the SQL text as a decimal integer, or as its
        /// underlying number for an enum, instead of passing it as a parameter.
        /// </summary>
        public void Delete(ConsoleIDType nConsoleID, string sTableName)
        {
            var cmd = Connection.CreateCommand();
            cmd.CommandText = string.Format("DELETE FROM {0} WHERE CONSOLEUNITID={1:D}", sTableName, nConsoleID);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Must be overridden before CreateData, Load, Import or Save are used; the base version
        /// throws NotSupportedException.
        /// </summary>
        public virtual Type GetDataType()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses reflection to call the entity type's (UnitIDType, DataRow, uint) constructor. If no
        /// such constructor exists, GetConstructor returns null and Invoke throws; the type name is
        /// traced, the error logged and rethrown. A constructed object that is not a DBEntity comes
        /// back as null, which Save skips.
        /// </summary>
        protected DBEntity CreateData(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            Type t = GetDataType();
            ConstructorInfo ci = null;
            try {
                ci = t.GetConstructor(new Type[] { typeof(UnitIDType), typeof(DataRow), typeof(uint) });
                return ci.Invoke(new object[] { nUnitID, dtRow, nFileVersion }) as DBEntity;
            } catch (Exception ex) {
                Trace.TraceError("Type:{0}", t.ToString());
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same reflection path with the parameterless constructor; used by Load, Import and the
        /// array overload.
        /// </summary>
        protected DBEntity CreateData()
        {
            Type t = GetDataType();
            ConstructorInfo ci = null;
            try {
                ci = t.GetConstructor(new Type[] { });
                return ci.Invoke(null) as DBEntity;
            } catch (Exception ex) {
                Trace.TraceError("Type:{0}", t.ToString());
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Each slot gets its own new instance; zero gives an empty array and a negative count
        /// throws OverflowException when the array is created.
        /// </summary>
        protected DBEntity[] CreateData(int nDataNum)
        {
            DBEntity[] data = new DBEntity[nDataNum];
            for (int i = 0; i < nDataNum; i++) {
                data[i] = CreateData();
            }
            return data;
        }

        /// <summary>
        /// Empty hook; Load and Import pass each entity read from the stream here so a subclass can
        /// keep it.
        /// </summary>
        public virtual void Attach(object obj)
        {
        }

        /// <summary>
        /// Stream layout is a four-byte little-endian count followed by that many entity records,
        /// each read by the entity itself from ms. The reader is never disposed, which leaves ms
        /// open for the caller. It returns true whenever no exception escapes.
        /// </summary>
        public virtual bool Load(Stream ms, uint nFileVersion)
        {
            var br = new BinaryReader(ms);
            int nNumber = br.ReadInt32();
            for (int i = 0; i < nNumber; i++) {
                DBEntity entity = CreateData();
                if (entity != null) {
                    entity.Read(ms, nFileVersion);
                    Attach(entity);
                }
            }
            return true;
        }

        /// <summary>
        /// Same layout as Load, but each entity runs its Import with nDstUnitID instead of Read.
        /// </summary>
        public virtual bool Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            var br = new BinaryReader(ms);
            int nNumber = br.ReadInt32();
            for (int i = 0; i < nNumber; i++) {
                DBEntity entity = CreateData();
                if (entity != null) {
                    entity.Import(ms, nFileVersion, nDstUnitID);
                    Attach(entity);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the row count of SELECT * on this table, then one record per row built by
        /// CreateData with this table's UnitID. BitConverter uses machine byte order, which on
        /// little-endian hosts matches the ReadInt32 in Load.
        /// </summary>
        public virtual void Save(Stream ms, uint nFileVersion)
        {
            string sSelectMsg = string.Format("SELECT * FROM {0}", TableName);

            var avExcitationConfigures = GetDataTable(TableName, sSelectMsg);

            var ri = avExcitationConfigures.Rows;
            var data = BitConverter.GetBytes(ri.Count);
            ms.Write(data, 0, data.Length);

            foreach (DataRow dr in avExcitationConfigures.Rows) {
                var entity = CreateData(UnitID, dr, nFileVersion);
                if (entity != null) {
                    entity.Write(ms);
                }
            }
        }

        /// <summary>
        /// The memory area is padded to at least two digits: table "T" with area 3 gives "T03", and
        /// area 123 gives "T123".
        /// </summary>
        public string GetTableName(int nMemoryArea)
        {
            return TableName + nMemoryArea.ToString("D2");
        }

        /// <summary>
        /// Names become bracketed INTEGER columns after the RID key: {"A","B"} gives "[RID] INTEGER
        /// PRIMARY KEY,[A] INTEGER,[B] INTEGER", ready for CreateTable.
        /// </summary>
        public static string GetInitializeTable(string[] aryRecords)
        {
            var sb = new StringBuilder("[RID] INTEGER PRIMARY KEY", 1024);
            foreach (var item in aryRecords) {
                sb.Append(string.Format(",[{0}] INTEGER", item));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same as GetInitializeTable, but with an optional CONSOLEUNITID column placed directly
        /// after RID.
        /// </summary>
        public static string GetConsoleInitializeTable(string[] aryRecords, bool bWithConsoleID)
        {
            var sb = new StringBuilder("[RID] INTEGER PRIMARY KEY", 1024);

            if (bWithConsoleID) {
                sb.Append(",[CONSOLEUNITID] INTEGER");
            }

            foreach (var item in aryRecords) {
                sb.Append(string.Format(",[{0}] INTEGER", item));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Finishes a composite-format template whose {0} is the table name and whose {1}..{n} are
        /// filled by the caller's string.Format. With the header "REPLACE INTO {0} (" and {"A","B"}
        /// the result is "REPLACE INTO {0} (A,B) VALUES({1},{2})". bWithID adds one placeholder for
        /// the CONSOLEUNITID column already in the header. It expects at least one name, since each
        /// comma replacement targets the last character only.
        /// </summary>
        public static string SubGetInsertTable(string[] aryRecords, bool bWithID, StringBuilder sb)
        {
            foreach (var item in aryRecords) {
                sb.Append(string.Format("{0},", item));
            }

            // Only the final character is searched, so just the trailing comma becomes the closing
            // parenthesis.
            sb.Replace(',', ')', sb.Length - 1, 1);
            sb.Append(" VALUES(");
            int nNumber = aryRecords.Length;
            if (bWithID) {
                nNumber++;
            }
            // Placeholders start at 1 because {0} is reserved for the table name.
            for (int args = 1; args <= nNumber; args++) {
                sb.Append("{");
                sb.Append(string.Format("{0}", args));
                sb.Append("},");
            }
            sb.Replace(',', ')', sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// SQLite's REPLACE INTO removes a row that conflicts on a unique key before inserting, so
        /// re-saving a row with the same key overwrites it.
        /// </summary>
        public static string GetInsertTable(string[] aryRecords)
        {
            var sb = new StringBuilder(1024);
            sb.Append("REPLACE INTO {0} (");

            return SubGetInsertTable(aryRecords, false, sb);
        }

        /// <summary>
        /// With a console id the statement is a plain INSERT, so a unique-key conflict raises an
        /// error instead of replacing the row.
        /// </summary>
        public static string GetInsertTableForConsole(string[] aryRecords, bool bWithConsoleID)
        {
            var sb = new StringBuilder(1024);
            if (bWithConsoleID) {
                sb.Append("INSERT INTO {0} (CONSOLEUNITID,");
            } else {
                sb.Append("REPLACE INTO {0} (");
            }

            return SubGetInsertTable(aryRecords, bWithConsoleID, sb);
        }

        /// <summary>
        /// Pairs with GetReplaceBody: the single {1} takes the whole value list, so {"A","B"} gives
        /// "REPLACE INTO {0} (A,B) VALUES({1})".
        /// </summary>
        public static string GetReplaceHeader(string[] aryRecords)
        {
            StringBuilder sb = new StringBuilder(1024);

            sb.Append("REPLACE INTO {0} (");
            foreach (var item in aryRecords) {
                sb.Append(string.Format("{0},", item));
            }
            sb.Replace(',', ')', sb.Length - 1, 1);
            sb.Append(" VALUES({1})");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the comma-separated value list for GetReplaceHeader, in the same order as
        /// aryRecords, from columns read by name. An empty array throws, because the final Remove
        /// would start at -1.
        /// </summary>
        public static string GetReplaceBody(string[] aryRecords, DataRow drRow)
        {
            StringBuilder sb = new StringBuilder(1024);

            foreach (var item in aryRecords) {
                long nValue = Convert.ToInt64(drRow[item]);
                // Both branches print the same decimal digits: 7 gives "7" and 4294967295 gives
                // "4294967295". The UInt32 branch limits large values to the uint range, so
                // anything above 4294967295 throws OverflowException.
                if (nValue <= int.MaxValue) {
                    sb.Append(string.Format("{0},", Convert.ToInt32(nValue)));
                } else {
                    sb.Append(string.Format("{0},", Convert.ToUInt32(nValue)));
                }
            }
            sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// Reads the row whose RID is nRID and writes each listed parameter to bw in list order, at
        /// the width set by its TypeCode. Multi-byte values go through EndianHelper.Change, and
        /// TypeCodes outside these five write nothing. Values are narrowed by unchecked casts, so
        /// 300 sent as Byte writes 44. With bOnlyQuery only key parameters are written. The select
        /// must return a row, or Rows[0] throws.
        /// </summary>
        protected void CreateSendParam(int nRID, BinaryWriter bw, List<DataParamType> lstEditParam, bool bOnlyQuery)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["RID"] = nRID;
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (DataParamType data in lstEditParam) {
                if (bOnlyQuery && (data.IsKeyParam == false)) {
                    continue;
                }
                // Only the keys choose which columns are read; the 0 is never used by this method.
                dicParam[data.Name] = 0;
            }
            DataTable table = GetSelectedValues(TableName,
                                                dicParam,
                                                dicWhere);
            if (table != null) {

                DataRow dr = table.Rows[0];
                foreach (DataParamType data in lstEditParam) {
                    if (bOnlyQuery && (data.IsKeyParam == false)) {
                        continue;
                    }
                    long nValue = Convert.ToInt64(dr[data.Name]);
                    switch (data.TypeCode) {
                        case TypeCode.Byte:
                            bw.Write((byte)nValue);
                            break;

                        case TypeCode.Int16:
                            bw.Write(EndianHelper.Change((short)nValue));
                            break;

                        case TypeCode.UInt16:
                            bw.Write(EndianHelper.Change((ushort)nValue));
                            break;

                        case TypeCode.Int32:
                            bw.Write(EndianHelper.Change((int)nValue));
                            break;

                        case TypeCode.UInt32:
                            bw.Write(EndianHelper.Change((uint)nValue));
                            break;
                    }
                }
            }
        }

        protected virtual bool IsValidSameValueCheck()
        {
            return true;
        }

        /// <summary>
        /// Compares each non-key parameter's incoming value in dicParam with the stored value after
        /// both are narrowed to the parameter's width. An incoming 65536 and a stored 0 both become
        /// 0 as UInt16 and count as equal. The flag is set at the first difference, which is traced
        /// before the loop stops. The method returns true only when no compared value differs, and
        /// also when nothing was selected. dicParam must hold every non-key name, or the lookup
        /// throws KeyNotFoundException.
        /// </summary>
        protected bool HasSameValue(List<DataParamType> lstEditParam, Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere)
        {
            bool bHasSameValue = false;
            DataTable dtSaved = GetSelectedValues(TableName,
                                                  dicParam,
                                                  dicWhere);
            if (dtSaved != null) {

                // A non-null table must contain a matching row, or Rows[0] throws.
                DataRow dr = dtSaved.Rows[0];
                foreach (DataParamType data in lstEditParam) {
                    if (data.IsKeyParam == false) {
                        long nValue1 = Convert.ToInt64(dicParam[data.Name]);
                        long nValue2 = Convert.ToInt64(dr[data.Name]);
                        switch (data.TypeCode) {
                            case TypeCode.Byte:
                                if ((byte)nValue1 != (byte)nValue2) {
                                    bHasSameValue = true;
                                }
                                break;
                            case TypeCode.Int16:
                                if ((short)nValue1 != (short)nValue2) {
                                    bHasSameValue = true;
                                }
                                break;
                            case TypeCode.UInt16:
                                if ((ushort)nValue1 != (ushort)nValue2) {
                                    bHasSameValue = true;
                                }
                                break;
                            case TypeCode.Int32:
                                if ((int)nValue1 != (int)nValue2) {
                                    bHasSameValue = true;
                                }
                                break;
                            case TypeCode.UInt32:
                                if ((uint)nValue1 != (uint)nValue2) {
                                    bHasSameValue = true;
                                }
                                break;
                        }
                        // Traces the unit, each WHERE condition and the differing pair so the row
                        // can be found later.
                        if (bHasSameValue) {
                            TraceHelper.WriteLineWithTime(string.Format("----- Not Same -----"), false);
                            TraceHelper.WriteLineWithTime(string.Format("UnitID={0}", UnitID), false);
                            foreach (KeyValuePair<string, object> pair in dicWhere) {
                                TraceHelper.WriteLineWithTime(string.Format("{0} : {1}", pair.Key, pair.Value), false);
                            }
                            TraceHelper.WriteLineWithTime(string.Format("{0} : {1} != {2}", data.Name, nValue1, nValue2), false);
                            TraceHelper.WriteLineWithTime(string.Format("--------------------\n"), false);
                            break;
                        }
                    }
                }
            }
            if (bHasSameValue == false) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The stream holds every key field first, in list order, then every non-key field, in list
        /// order, not interleaved. List [K Byte key, A Int16, B Byte] reads 1 byte for K, then 2
        /// for A and 1 for B, four bytes in all, matching GetEditParamLength. Fields with other
        /// TypeCodes consume no bytes. The row is written only when HasSameValue reports a
        /// difference.
        /// </summary>
        protected void ApplyEditParam(BinaryReader br, List<DataParamType> lstEditParam, UnitIDType nUnitID)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            foreach (DataParamType data in lstEditParam) {
                if (data.IsKeyParam) {
                    switch (data.TypeCode) {
                        case TypeCode.Byte:
                            dicWhere[data.Name] = br.ReadByte();
                            break;

                        case TypeCode.Int16:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadInt16());
                            break;

                        case TypeCode.UInt16:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadUInt16());
                            break;

                        case TypeCode.Int32:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadInt32());
                            break;

                        case TypeCode.UInt32:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadUInt32());
                            break;
                    }
                }
            }
            {
                Dictionary<string, object> dicParam = new Dictionary<string, object>();
                foreach (DataParamType data in lstEditParam) {
                    if (data.IsKeyParam == false) {
                        switch (data.TypeCode) {
                            case TypeCode.Byte:
                                dicParam[data.Name] = br.ReadByte();
                                break;

                            case TypeCode.Int16:
                                dicParam[data.Name] = EndianHelper.Change(br.ReadInt16());
                                break;

                            case TypeCode.UInt16:
                                dicParam[data.Name] = EndianHelper.Change(br.ReadUInt16());
                                break;

                            case TypeCode.Int32:
                                dicParam[data.Name] = EndianHelper.Change(br.ReadInt32());
                                break;

                            case TypeCode.UInt32:
                                dicParam[data.Name] = EndianHelper.Change(br.ReadUInt32());
                                break;
                        }
                    }
                }

                if (HasSameValue(lstEditParam, dicParam, dicWhere) == false) {
                    // Calls the private overload, so virtual overrides of SetInt32Values are
                    // bypassed; the debug hook runs only after a write.
                    SetInt32Values(TableName, dicParam, dicWhere);
                    DebugForceWriteParams(dicWhere, dicParam);
                }
            }
        }

        protected virtual void DebugWriteParams(Dictionary<string, object> dicWhere, Dictionary<string, object> dicParam)
        {
        }

        /// <summary>
        /// Empty hook that receives the conditions and values just written by ApplyEditParam.
        /// </summary>
        protected virtual void DebugForceWriteParams(Dictionary<string, object> dicWhere, Dictionary<string, object> dicParam)
        {
        }

        /// <summary>
        /// Byte width of one edit record: Byte counts 1, Int16 and UInt16 count 2, Int32 and UInt32
        /// count 4, and other TypeCodes count 0, matching what the readers and writers here
        /// consume.
        /// </summary>
        protected static int GetEditParamLength(List<DataParamType> lstEditParam)
        {
            int nLength = 0;
            foreach (DataParamType data in lstEditParam) {
                switch (data.TypeCode) {
                    case TypeCode.Byte:
                        nLength++;
                        break;

                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        nLength += 2;
                        break;

                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                        nLength += 4;
                        break;
                }
            }
            return nLength;
        }

        /// <summary>
        /// Reads only the key fields from the front of the stream, leaving the reader positioned at
        /// the first non-key field, and looks up the matching RID. It returns the first RID when
        /// several rows match, and -1 when none do.
        /// </summary>
        protected int GetEditParamRID(BinaryReader br, List<DataParamType> lstEditParam)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            foreach (DataParamType data in lstEditParam) {
                if (data.IsKeyParam) {
                    switch (data.TypeCode) {
                        case TypeCode.Byte:
                            dicWhere[data.Name] = br.ReadByte();
                            break;

                        case TypeCode.Int16:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadInt16());
                            break;

                        case TypeCode.UInt16:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadUInt16());
                            break;

                        case TypeCode.Int32:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadInt32());
                            break;

                        case TypeCode.UInt32:
                            dicWhere[data.Name] = EndianHelper.Change(br.ReadUInt32());
                            break;
                    }
                }
            }

            int[] anRID = GetInt32Value("RID",
                                        dicWhere);
            if (anRID.Length > 0) {
                return anRID[0];
            }
            return -1;
        }

        /// <summary>
        /// Default yields a single empty name; subclasses list the columns that GetData reads and
        /// that CloneSetup and HasSameUnitGlobalData compare.
        /// </summary>
        public virtual IEnumerable<string> CommonParamEnumeration()
        {
            yield return "";
        }

        /// <summary>
        /// The conditions are copied into a new dictionary, and any column that is also a condition
        /// is left out of the read. With several matching rows each later row overwrites the
        /// earlier values, so the last row wins. A null dicOptWhere passes a null condition set on
        /// to GetSelectedValues.
        /// </summary>
        public virtual Dictionary<string, long> GetData(Dictionary<string, object> dicOptWhere)
        {
            Dictionary<string, long> dicCommon = new Dictionary<string, long>();

            Dictionary<string, object> dicWhere = null;
            if (dicOptWhere != null) {
                dicWhere = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> pair in dicOptWhere) {
                    dicWhere[pair.Key] = pair.Value;
                }
            }

            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            foreach (var s in CommonParamEnumeration()) {
                if ((dicOptWhere == null) || (dicOptWhere.ContainsKey(s) == false)) {
                    dicParam[s] = 0;
                }
            }

            DataTable dt = GetSelectedValues(dicParam, dicWhere);

            if (dt != null) {
                foreach (DataRow dr in dt.Rows) {
                    foreach (KeyValuePair<string, object> pair in dicParam) {
                        // The uint cast before widening to long maps negatives into the unsigned
                        // range: a stored -1 becomes 4294967295.
                        dicCommon[pair.Key] = (uint)(Convert.ToInt64(dr[pair.Key]));
                    }
                }
            }

            return dicCommon;
        }

        /// <summary>
        /// Copies the optional conditions, then goes through the virtual SetInt32Values so subclass
        /// overrides apply.
        /// </summary>
        public virtual void SetData(Dictionary<string, object> dicParam, Dictionary<string, object> dicOptWhere)
        {
            Dictionary<string, object> dicWhere = null;
            if (dicOptWhere != null) {
                dicWhere = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> pair in dicOptWhere) {
                    dicWhere[pair.Key] = pair.Value;
                }
            }

            SetInt32Values(dicParam,
                           dicWhere);
        }

        /// <summary>
        /// Reads the common values of dbRef and of this table under the same conditions, and copies
        /// over each value that exists on both sides but differs. Reference {A:5, B:2} against this
        /// table's {A:5, B:3} gives {B:2}, written through SetData. Names present on one side only
        /// are ignored, and nothing is written when all shared values match.
        /// </summary>
        protected void CloneSetup(DBTableBase dbRef, Dictionary<string, object> dicWhere)
        {
            Dictionary<string, long> dicCommonRef = new Dictionary<string, long>();
            Dictionary<string, long> dicCommon = new Dictionary<string, long>();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();

            dicCommonRef = dbRef.GetData(dicWhere);
            dicCommon = GetData(dicWhere);

            foreach (KeyValuePair<string, long> pairRef in dicCommonRef) {
                bool foundKey = false;
                foundKey = dicCommon.ContainsKey(pairRef.Key);
                dicCommonRef.ContainsKey(pairRef.Key);

                if (foundKey) {
                    if (foundKey && (dicCommon[pairRef.Key] != dicCommonRef[pairRef.Key])) {
                        dicParam[pairRef.Key] = dicCommonRef[pairRef.Key];
                    }
                }
            }
            if (dicParam.Count > 0) {
                SetData(dicParam, dicWhere);
            }
        }

        /// <summary>
        /// Same comparison as CloneSetup without writing: false at the first shared name whose
        /// values differ, otherwise true, including when the two sides share no names.
        /// </summary>
        protected bool HasSameUnitGlobalData(DBTableBase dbRef, Dictionary<string, object> dicWhere)
        {
            Dictionary<string, long> dicCommonRef = new Dictionary<string, long>();
            Dictionary<string, long> dicCommon = new Dictionary<string, long>();
            Dictionary<string, object> dicParam = new Dictionary<string, object>();

            dicCommonRef = dbRef.GetData(dicWhere);
            dicCommon = GetData(dicWhere);

            foreach (KeyValuePair<string, long> pairRef in dicCommonRef) {
                bool foundKey = false;
                foundKey = dicCommon.ContainsKey(pairRef.Key);
                dicCommonRef.ContainsKey(pairRef.Key);

                if (foundKey) {
                    if (foundKey && (dicCommon[pairRef.Key] != dicCommonRef[pairRef.Key])) {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
