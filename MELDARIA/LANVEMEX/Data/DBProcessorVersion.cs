/*
 * Holds a unit's processor version status: an enabled flag and firmware, DSP and boot versions.
 * The constructor creates the table and Initialize clears it and inserts a zeroed row. The static
 * parameter list gives DBStatusBase each column's name, its flag and its UInt32 type.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data {
	//-----------------------------------------------------
	// DBProcessorVersion
	//-----------------------------------------------------
	public class DBProcessorVersion : DBStatusBase, IPermanent {
		//-----------------------------------------------------
		// private constants
		//-----------------------------------------------------
		private static readonly string[] aryCreateTableFormat = new string[] {
			"ENABLED",
			"FIRMVER",
			"DSPVER",
			"BOOTVER",
		};
		/// <summary>
		/// Built from the column names. It is formatted with a table name and four values, in the
		/// order ENABLED, FIRMVER, DSPVER, BOOTVER.
		/// </summary>
		private static readonly string	sInsertRecordFormat = GetInsertTable( aryCreateTableFormat );
		//-----------------------------------------------------
		// constructor
		//-----------------------------------------------------
		public DBProcessorVersion( DbConnection cnn, string sTableName, UnitIDType nUnitID )
		: base( cnn, sTableName, nUnitID ) {
			CreateTable( GetInitializeTable( aryCreateTableFormat ) );
		}
		//-----------------------------------------------------
		// IRequireInitialize members
		//-----------------------------------------------------
		public void Initialize() {
			Initialize( TableName );
		}
		public void Initialize( string sTableName ) {
			Delete();
			var cmdDB = this.Connection.CreateCommand();
			// The four zeros match the four columns of aryCreateTableFormat.
			cmdDB.CommandText = string.Format( sInsertRecordFormat, sTableName,
				0, 0, 0, 0
			);
			cmdDB.ExecuteNonQuery();
		}
		//-----------------------------------------------------
		// override members
		//-----------------------------------------------------
		static List<DataParamType> m_lstStatusParam = new List<DataParamType>();
		static DBProcessorVersion() {
			// All four columns are UInt32, so 4 bytes each. ENABLED is flagged false in the second
			// argument, and the three versions true.
			m_lstStatusParam.Add( new DataParamType( "ENABLED", false, TypeCode.UInt32 ) );
			m_lstStatusParam.Add( new DataParamType( "FIRMVER", true, TypeCode.UInt32 ) );
			m_lstStatusParam.Add( new DataParamType( "DSPVER", true, TypeCode.UInt32 ) );
			m_lstStatusParam.Add( new DataParamType( "BOOTVER", true, TypeCode.UInt32 ) );
		}
		public override List<DataParamType> GetStatusParams() {
			return m_lstStatusParam;
		}
	}
}
