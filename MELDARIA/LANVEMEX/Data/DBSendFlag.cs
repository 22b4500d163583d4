/*
 * Keeps a send flag for each element of other tables in one table that has a name column, an
 * element id column and a flag column. Create adds a row with flag 0 for every RID found in a
 * named table. The two SetSendFlag overloads find rows through a data adapter, change the first
 * matching row's flag and write it back. GetSendEID returns the element ids whose flag is 1 for a
 * given table name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// This class provides database access to the TABLESENDFLAG to keep the send flag for each element.
    /// </summary>
    public class DBSendFlag : DBTableBase
    {
        /// <summary>
        /// An INTEGER PRIMARY KEY column in SQLite is the rowid, so inserts leave RID out and
        /// SQLite assigns it.
        /// </summary>
        private const string sCreateTableFormat    = "[RID] INTEGER PRIMARY KEY,[TABLENAME] TEXT,[EID] INTEGER,[SENDFLAG] INTEGER";
        private const string sInsertRecordFormat   = "INSERT INTO {0} (TABLENAME, EID, SENDFLAG) VALUES(@TABLENAME, {1}, 0)";

        /// <summary>
        /// Contructor.
        /// </summary>
        /// <param name="cnn">The SQLiteConnection instance.</param>
        /// <param name="sTableName">The database tablename.</param>
        /// <param name="nUnitID">The UnitID.</param>
        public DBSendFlag( DbConnection cnn, string sTableName, UnitIDType nUnitID ) : base( cnn, sTableName, nUnitID )
        {
            CreateTable( sCreateTableFormat );
        }

        /// <summary>
        /// Returns the first selected column, EID, of every row for sTableName whose flag is 1. The
        /// list is empty when no row matches.
        /// </summary>
        public List<int> GetSendEID( string sTableName )
        {
            SQLiteCommand cmd = Connection.CreateCommand();
            cmd.CommandText = string.Format( "SELECT EID, RID FROM {0} WHERE TABLENAME=@TABLENAME AND SENDFLAG=1", TableName );
            cmd.Parameters.AddWithValue( "@TABLENAME", sTableName );

            SQLiteDataAdapter da = Select( cmd );
            DataSet ds = new DataSet();
            da.Fill( ds );
            DataTable dt = ds.Tables[0];

            List<int> lstEID = new List<int>();
            foreach ( var row in dt.Rows ) {
                lstEID.Add( Convert.ToInt32( ( row as DataRow )[0] ) );
            }
            return lstEID;
        }

        /// <summary>
        /// Looks up the row by table name and element id and sets its flag. If no row matches,
        /// Rows[0] throws, and the exception is logged and rethrown. If several rows match, only
        /// the first one is changed.
        /// </summary>
        public void SetSendFlag( string sTableName, bool bOn, int nElementID )
        {
            try {
                SQLiteCommand cmdSelect = Connection.CreateCommand();
                cmdSelect.CommandText = string.Format( "SELECT SENDFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=@TABLENAME AND EID={1}",
                                                        TableName, nElementID );
                cmdSelect.Parameters.AddWithValue( "@TABLENAME", sTableName );

                SQLiteCommand cmdUpdate = Connection.CreateCommand();
                cmdUpdate.CommandText = string.Format( "UPDATE {0} SET SENDFLAG=@SENDFLAG WHERE TABLENAME=@TABLENAME AND RID=@RID", TableName );
                cmdUpdate.Parameters.AddWithValue( "@TABLENAME", sTableName );

                using (SQLiteDataAdapter da = Update( cmdSelect, cmdUpdate ))
                {
                    // make parameter
                    DbParameter prm = new SQLiteParameter("@RID", DbType.Int32);
                    prm.SourceColumn = "RID";
                    // @RID reads the row's Original value, so the UPDATE's WHERE clause matches
                    // the row exactly as it was read.
                    prm.SourceVersion = DataRowVersion.Original;
                    da.UpdateCommand.Parameters.Add(prm);

                    // make parameter
                    prm = new SQLiteParameter("@SENDFLAG", DbType.Int32);
                    prm.SourceColumn = "SENDFLAG";
                    da.UpdateCommand.Parameters.Add(prm);

                    // edit
                    DataSet ds = new DataSet();
                    da.Fill(ds, TableName);             // Fill with RIDParam
                    DataTable dt = ds.Tables[TableName];
                    DataRow row = dt.Rows[0];
                    row["SENDFLAG"] = bOn ? 1 : 0;

                    // update
                    da.Update(dt);
                }
            } catch ( Exception e ) {
                LoggingHelper.ErrorLog( e );
                throw e;
            }
        }

        /// <summary>
        /// Each dictionary pair is added as "AND key=value" to both the SELECT and the UPDATE text.
        /// A null dictionary matches every row for sTableName.
        /// </summary>
        public void SetSendFlag( string sTableName, bool bOn, Dictionary<string, object> dicWhere )
        {
            try {
                StringBuilder sbSQL = new StringBuilder( 256 );

                SQLiteCommand cmdSelect = Connection.CreateCommand();

                sbSQL.Append( string.Format( "SELECT SENDFLAG, RID, EID, TABLENAME FROM {0} WHERE TABLENAME=@TABLENAME",
                                                                     TableName ) );
                if ( dicWhere != null ) {
                    foreach ( var pair in dicWhere ) {
                        sbSQL.Append( string.Format( " AND {0}={1:D}", pair.Key, pair.Value ) );
                    }
                }
                cmdSelect.CommandText = sbSQL.ToString();
                cmdSelect.Parameters.AddWithValue( "@TABLENAME", sTableName );

                sbSQL = new StringBuilder( 256 );

                SQLiteCommand cmdUpdate = Connection.CreateCommand();
                sbSQL.Append( string.Format( "UPDATE {0} SET SENDFLAG=@SENDFLAG WHERE TABLENAME=@TABLENAME", TableName ) );
                if (dicWhere != null) {
                    foreach (var pair in dicWhere) {
                        sbSQL.Append( string.Format( " AND {0}={1:D}", pair.Key, pair.Value ) );
                    }
                }
                cmdUpdate.CommandText = sbSQL.ToString();
                cmdUpdate.Parameters.AddWithValue( "@TABLENAME", sTableName );

                using (SQLiteDataAdapter da = Update( cmdSelect, cmdUpdate )) {
                    if ( dicWhere != null ) {
                        foreach ( var pair in dicWhere ) {
                            DbParameter prm1 = new SQLiteParameter( "@" + pair.Key, DbType.Int32 );
                            prm1.SourceColumn = pair.Key;
                            da.UpdateCommand.Parameters.Add( prm1 );
                        }
                    }

                    // When the dictionary already has a SENDFLAG key, the loop above has already
                    // added @SENDFLAG, so it is not added a second time.
                    if ( dicWhere == null || !dicWhere.ContainsKey( "SENDFLAG" ) ) {
                        DbParameter prm2 = new SQLiteParameter( "@SENDFLAG", DbType.Int32 );
                        prm2.SourceColumn = "SENDFLAG";
                        da.UpdateCommand.Parameters.Add( prm2 );
                    }

                    // edit
                    DataSet ds = new DataSet();
                    da.Fill( ds, TableName );             // Fill with RIDParam
                    DataTable dt = ds.Tables[TableName];
                    // When no row matches, nothing changes and no exception is raised, unlike the
                    // element id overload.
                    if ( dt.Rows.Count > 0 ) {
                        DataRow row = dt.Rows[0];
                        row["SENDFLAG"] = bOn ? 1 : 0;

                        // update
                        da.Update( dt );
                    }
                }
            } catch ( Exception e ) {
                LoggingHelper.ErrorLog( e );
                throw e;
            }
        }

        /// <summary>
        /// Make a whole data in specific table.
        /// </summary>
        /// <param name="sTableName"></param>
        public void Create(string sTableName)
        {
            // Every RID of sTableName becomes one new row here, with EID set to that RID and the
            // flag at 0. Nothing checks for existing rows, so calling this again adds a second
            // set.
            SQLiteCommand cmdTemp = Connection.CreateCommand();
            cmdTemp.CommandText = string.Format("SELECT RID FROM {0}", sTableName);
            SQLiteDataAdapter da = Select(cmdTemp);
            DataSet ds = new DataSet();
            da.Fill(ds);
            SQLiteCommand cmdInsert = Connection.CreateCommand();
            cmdInsert.Parameters.AddWithValue("@TABLENAME", sTableName);

            DataTable tbl = ds.Tables[0];
            if (tbl.Rows.Count > 0)
            {
                foreach (var row in tbl.Rows)
                {
                    cmdInsert.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32((row as DataRow)[0]));
                    cmdInsert.ExecuteNonQuery();
                }
            }
        }
    }
}
