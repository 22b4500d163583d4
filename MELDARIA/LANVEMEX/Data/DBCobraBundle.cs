/*
 * Keeps a bundle number for each CobraNet physical number of one unit in a SQLite table, and moves
 * those rows between the live database and a project file. The constructor creates the live table,
 * which has a UNITID column. Initialize seeds one row per physical number with bundle 0. Load
 * replaces the rows with those read from the file, and Save writes a file table that has no UNITID
 * column. GetCobraBundleNo and SetCobraBundleNo read and write bundle numbers keyed by PhysicalNo,
 * and the setter also flags each changed row for sending. DBCobraBundleEnt carries one row between
 * DataRow, binary stream and SQL forms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data {
	//------------------------------------------------------
	// DBCobraBundle
	//------------------------------------------------------
	public class DBCobraBundle : DBStaticBase, IRequireInitialize, IRequireFileIO {
		//--------------------------------------------------
		// private constants
		//--------------------------------------------------
		private const string sCreateTableFormat = "" +
			"[RID] INTEGER PRIMARY KEY," +
			"[UNITID] INTEGER," +
			"[PHYSICALNO] INTEGER," +
			"[BUNDLENO] INTEGER";
		/// <summary>
		/// Placeholders are {0} table name, then UNITID, PHYSICALNO and BUNDLENO. Values are
		/// formatted directly into the SQL text, so callers pass numbers, such as enums cast to
		/// int.
		/// </summary>
		private const string sInsertRecordFormat = "INSERT INTO {0} (UNITID, PHYSICALNO, BUNDLENO) VALUES({1}, {2}, {3})";
		/// <summary>
		/// Columns of the table written to a file. They match the live table but leave out UNITID,
		/// which Load restores from this object's UnitID.
		/// </summary>
		private const string sCreateTableFormat2 = "" +
			"[RID] INTEGER PRIMARY KEY," +
			"[PHYSICALNO] INTEGER," +
			"[BUNDLENO] INTEGER";
		/// <summary>
		/// A plain INSERT into the file table, with {1} as PHYSICALNO and {2} as BUNDLENO.
		/// </summary>
		private const string sReplaceRecordFormat = "INSERT INTO {0} (PHYSICALNO, BUNDLENO) VALUES({1}, {2})";
		//--------------------------------------------------
		// private static fields
		//--------------------------------------------------
		private static List<DataParamType> m_lstEditParam = new List<DataParamType>();
		//--------------------------------------------------
		// constructor
		//--------------------------------------------------
		public DBCobraBundle( DbConnection cnn, string sTableName, UnitIDType nUnitID )
		: base( cnn, sTableName, nUnitID ) {
			// The live table is created at construction, before Initialize, Attach or Load insert
			// any rows.
			CreateTable( sCreateTableFormat );
		}
		//--------------------------------------------------
		// static constructor
		//--------------------------------------------------
		static DBCobraBundle() {
			// PHYSICALNO is flagged true in the second argument and BUNDLENO false.
			m_lstEditParam.Add( new DataParamType( "PHYSICALNO", true, TypeCode.Byte ) );
			m_lstEditParam.Add( new DataParamType( "BUNDLENO", false, TypeCode.UInt16 ) );
		}
		//------------------------------------------------------
		#region IRequireInitialize members
		/// <summary>
		/// ユニットIDが決定したときにコールされる。シミュレーションシステム管理リストから削除された時は呼ばれない。
		/// </summary>
		public void Initialize() {
			var cmdDB = this.Connection.CreateCommand();
			foreach ( var nPhysicalNo in DataConst.CobraNetEnumeration() ) {
				// Each physical number from DataConst.CobraNetEnumeration gets a row with bundle
				// 0. The casts put the numeric values, not enum names, into the SQL.
				cmdDB.CommandText = string.Format( sInsertRecordFormat, TableName, (int)UnitID, (int)nPhysicalNo, 0 );
				cmdDB.ExecuteNonQuery();
			}
		}
		#endregion
		#region IPermanent members
		public override void Attach( object obj ) {
			// An object that is not a DBCobraBundleEnt is ignored and nothing is inserted.
			DBCobraBundleEnt entity = obj as DBCobraBundleEnt;
			if ( null != entity ) {
				var cmdDB = this.Connection.CreateCommand();
				cmdDB.CommandText = string.Format( sInsertRecordFormat, TableName, entity.UNITID, entity.PHYSICALNO, entity.BUNDLENO );
				cmdDB.ExecuteNonQuery();
			}
		}
		#endregion
		#region DBStatic members
		public override List<DataParamType> GetEditParams() {
			return m_lstEditParam;
		}
		public override Type GetDataType() {
			return typeof( DBCobraBundleEnt );
		}
		#endregion
		//------------------------------------------------------
		#region IRequireFileIO members
		public void Load( SQLiteCommand cmdFile, UInt32 nFileVersion ) {
			// Delete runs before the file rows are inserted, so the file's rows take the place of
			// the current ones.
			this.Delete();
			var cmdDB = this.Connection.CreateCommand();
			var rows = DBHelper.GetAllValues( this.Select( cmdFile ), this.TableName );
			foreach ( var row in rows ) {
				// The entity takes UNITID from this object's UnitID, not from the file row,
				// because the file table has no UNITID column.
				var entity = new DBCobraBundleEnt( UnitID, row, nFileVersion );
				cmdDB.CommandText = string.Format( sInsertRecordFormat, TableName, entity.UNITID, entity.PHYSICALNO, entity.BUNDLENO );
				cmdDB.ExecuteNonQuery();
			}
		}
		public void Save( DbCommand cmdFile, UInt32 nFileVersion ) {
			// The file table is created on the file command each time Save runs, using the column
			// set without UNITID.
			string sSql = string.Format( "CREATE TABLE {0} ({1})", TableName, sCreateTableFormat2 );
			cmdFile.CommandText = sSql;
			cmdFile.ExecuteNonQuery();
			var dt = this.GetAllValues( UnitID );
			if ( null != dt ) {
				foreach ( var obj in dt.Rows ) {
					var row = obj as DataRow;
					if ( null != row ) {
						// The entity narrows PHYSICALNO to a byte and BUNDLENO to a UInt16 before
						// they are written.
						var entity = new DBCobraBundleEnt( UnitID, row, nFileVersion );
						cmdFile.CommandText = string.Format( sReplaceRecordFormat, TableName, entity.PHYSICALNO, entity.BUNDLENO );
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}
		#endregion
		//------------------------------------------------------
		public Dictionary<PhysicalNo, int> GetCobraBundleNo() {
			// Only physical numbers whose channel area is not CHAREA.None and that have a row are
			// put in the result. The others are missing from the dictionary, not set to 0.
			var dicResult = new Dictionary<PhysicalNo, int>();
			var dicSelected = new Dictionary<string, object>();
			// The keys name the columns to read, and the values are placeholders.
			dicSelected["PHYSICALNO"] = 0;
			dicSelected["BUNDLENO"] = 0;
			var dtRaw = GetSelectedValues( dicSelected, null );
			if ( null != dtRaw ) {
				foreach ( var nPhysicalNo in DataConst.CobraNetEnumeration() ) {
					var cbi = DataConfig.GetDB( UnitID ).GetChannelInfo( ChannelAttribute.GetAttribute( nPhysicalNo, 0 ) );
					if ( CHAREA.None != cbi.ChArea ) {
						string sFilter = string.Format( "PHYSICALNO = {0}", (int)nPhysicalNo );
						var rows = dtRaw.Select( sFilter );
						if ( 0 < rows.Length ) {
							// Only the first matching row is used. For example, a row with
							// PHYSICALNO 3 and BUNDLENO 5 gives dicResult[3] = 5.
							dicResult[nPhysicalNo] = Convert.ToInt32( rows[0]["BUNDLENO"] );
						}
					}
				}
			}
			return dicResult;
		}
		public void SetCobraBundleNo( Dictionary<PhysicalNo, int> dicResult ) {
			var dicSelected = new Dictionary<string, object>();
			var dicBundle = new Dictionary<string, object>();
			foreach ( var kv in dicResult ) {
				// Both dictionaries are reused, and each pass overwrites its single key, so every
				// lookup filters on one physical number.
				dicSelected["PHYSICALNO"] = kv.Key;
				dicBundle["BUNDLENO"] = kv.Value;
				var arySelectedRID = this.GetInt32Value( "RID", dicSelected );
				foreach ( var nRID in arySelectedRID ) {
					this.SetInt32Values( dicBundle, nRID );
					// Each updated RID is flagged for sending through this unit's DataStatic
					// database.
					DataStatic.GetDB( UnitID ).SetSendFlag( TableName, nRID );
				}
			}
		}
	}

	//------------------------------------------------------
	// DBCobraBundleEnt
	//------------------------------------------------------
	internal class DBCobraBundleEnt : DBEntity {
		//--------------------------------------------------
		// public fields
		//--------------------------------------------------
		public byte UNITID;
		/// <summary>
		/// The fields are 1, 1 and 2 bytes wide, which fixes the 4-byte record layout that Read and
		/// Write use.
		/// </summary>
		public byte PHYSICALNO;
		public UInt16 BUNDLENO;
		//--------------------------------------------------
		// constructor
		//--------------------------------------------------
		public DBCobraBundleEnt() {
		}
		public DBCobraBundleEnt( UnitIDType nUnitID, DataRow dtRow, UInt32 nFileVersion ) {
			try {
				Load( nUnitID, dtRow, nFileVersion );
			}
			catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex );
				// The error is logged, then passed on to the caller.
				throw ex;
			}
		}
		//--------------------------------------------------
		// private methods
		//--------------------------------------------------
		private void Load( UnitIDType nUnitID, DataRow dtRow, UInt32 nFileVersion ) {
			// The casts from Int64 keep only the low bits. For example, a PHYSICALNO of 300
			// becomes 44.
			UNITID = (byte)Convert.ToInt64( nUnitID );
			PHYSICALNO = (byte)Convert.ToInt64( dtRow["PHYSICALNO"] );
			BUNDLENO = (UInt16)Convert.ToInt64( dtRow["BUNDLENO"] );
		}
		//--------------------------------------------------
		// DBEntity overrides
		//--------------------------------------------------
		public override void Read( Stream ms, UInt32 nFileVersion ) {
			var br = new BinaryReader( ms );
			UNITID = br.ReadByte();
			PHYSICALNO = br.ReadByte();
			// BinaryReader reads little-endian. The read order has to match Write: UNITID,
			// PHYSICALNO, then BUNDLENO.
			BUNDLENO = br.ReadUInt16();
		}
		public override void Import( Stream ms, UInt32 nFileVersion, UnitIDType nDstUnitID ) {
			Read( ms, nFileVersion );
			// The stream's physical and bundle numbers are kept, but the unit id is replaced with
			// the destination unit, so records can be copied to another unit.
			UNITID = (byte)nDstUnitID;
		}
		public override void Write( Stream ms ) {
			var bw = new BinaryWriter( ms );
			// Each record takes 4 bytes: two single bytes, then BUNDLENO in little-endian order.
			bw.Write( UNITID );
			bw.Write( PHYSICALNO );
			bw.Write( BUNDLENO );
		}
	}
}
