/*
 * Stores, for each console, an enabled flag and a main and a sub application version, filled from
 * version packets received from consoles. Initialize replaces a console's row with zeros.
 * ApplyStatusData overrides the base decoding: it packs bytes 1 to 3 of the packet into a version
 * chosen by byte 0, then updates the row for that console. The send and query parameter lists are
 * empty, so the base CreateSendData and CreateQueryData write nothing for this table.
 */
using System;
using System.Collections.Generic;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data {
	//----------------------------------------------
	// DBConsoleVersion
	//----------------------------------------------
	public class DBConsoleVersion : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus {
		//-------------------------------------------
		// private constants
		//-------------------------------------------
		private static readonly string[] aryCreateTableFormat = new string[] {
			"ENABLED",
			"MAINAPPVER",
			"SUBAPPVER",
		};
		/// <summary>
		/// Built from the column names. It is formatted with the table name, the console id and
		/// three zeros.
		/// </summary>
		private static readonly string	sInsertRecordFormat = GetInsertTableForConsole( aryCreateTableFormat, true );
		//-------------------------------------------
		// constructor
		//-------------------------------------------
		public DBConsoleVersion( System.Data.Common.DbConnection cnn, string sTableName, UnitIDType nUnitID )
		: base( cnn, sTableName, nUnitID ) {
			// The table is created at construction, before any console row is initialized.
			CreateTable( GetConsoleInitializeTable( aryCreateTableFormat, true ) );
		}
		//-------------------------------------------
		// public methods
		//-------------------------------------------
		#region IRequireConsoleInitialize members
		public void Initialize( ConsoleIDType nConsoleID ) {
			Initialize( nConsoleID, TableName );
		}
		public void Initialize( ConsoleIDType nConsoleID, string sTableName ) {
			// The console's rows are deleted before one zeroed row is inserted for it.
			Delete( nConsoleID, sTableName );
			var cmdDB = this.Connection.CreateCommand();
			cmdDB.CommandText = string.Format( sInsertRecordFormat,
				sTableName,
				Convert.ToInt32( nConsoleID ),
				0, 0, 0
			);
			cmdDB.ExecuteNonQuery();
		}
		#endregion
		//-------------------------------------------
		#region DBConsoleStatusBase overrides
		public override void ApplyStatusData( byte[] aryData, ConsoleIDType nConsoleID ) {
			var aryApplyParams = this.GetApplyParams();
			UInt32 nMainAppVer = 0;
			UInt32 nSubAppVer = 0;
			// Byte 0 selects main (0x00) or sub (0x40). aryData[0] is read before any length
			// check, so an empty array throws here.
			switch ( aryData[0] ) {
				case 0x00:
					// 00h/B:機能追加内容, 00h/B:バージョン m/M, 01h/B:バージョン n/N, 02h/B:バージョン o/O
					if ( 4 <= aryData.Length ) {
						// Bytes 1 to 3 fill the top three bytes and the low byte stays zero. For
						// example, 00 03 01 02 gives 0x03010200.
						nMainAppVer |= aryData[1];
						nMainAppVer <<= 8;
						nMainAppVer |= aryData[2];
						nMainAppVer <<= 8;
						nMainAppVer |= aryData[3];
						nMainAppVer <<= 8;
						// When the top byte of the main version is 3 or more, the sub version is
						// set to 0x02000000, otherwise to 0x01000000. A sub value is stored even
						// when no 0x40 packet arrives.
						if ( 0x03000000 <= nMainAppVer )
							nSubAppVer = 0x02000000;
						else
							nSubAppVer = 0x01000000;
					}
					break;
				case 0x40:
					// 40h/B:機能追加内容, 40h/B:バージョン m/M, 41h/B:バージョン n/N, 42h/B:バージョン o/O
					if ( 4 <= aryData.Length ) {
						// Same packing as the main version. For example, 40 01 00 05 gives
						// 0x01000500.
						nSubAppVer |= aryData[1];
						nSubAppVer <<= 8;
						nSubAppVer |= aryData[2];
						nSubAppVer <<= 8;
						nSubAppVer |= aryData[3];
						nSubAppVer <<= 8;
					}
					break;
			}
			// Zero means nothing was decoded. Short packets, other leading bytes and all-zero
			// version bytes leave the row unchanged.
			if ( 0x00000000 < nMainAppVer ) {
				{
					Dictionary<string, object> dicWhere = new Dictionary<string, object>();
					dicWhere["CONSOLEUNITID"] = nConsoleID;
					Dictionary<string, object> dicEdit = new Dictionary<string, object>();
					// ENABLED is set to 1 with every version update.
					dicEdit["ENABLED"] = 1;
					dicEdit["MAINAPPVER"] = nMainAppVer;
					TraceHelper.WriteLineWithTime( string.Format( "ConsoleID={0:X}", nConsoleID ), false );
					TraceHelper.WriteLineWithTime( string.Format( "MainAppVersion={0:X}\n", nMainAppVer ), false );
					this.SetInt32Values( dicEdit, dicWhere );
				}
			}
			if ( 0x00000000 < nSubAppVer ) {
				{
					Dictionary<string, object> dicWhere = new Dictionary<string, object>();
					dicWhere["CONSOLEUNITID"] = nConsoleID;
					Dictionary<string, object> dicEdit = new Dictionary<string, object>();
					dicEdit["ENABLED"] = 1;
					dicEdit["SUBAPPVER"] = nSubAppVer;
					TraceHelper.WriteLineWithTime( string.Format( "ConsoleID={0:X}", nConsoleID ), false );
					TraceHelper.WriteLineWithTime( string.Format( "SubAppVersion={0:X}\n", nSubAppVer ), false );
					this.SetInt32Values( dicEdit, dicWhere );
				}
			}
		}
		public void ResetStatusData( ConsoleIDType nConsoleID ) {
		}
		/// <summary>
		/// The empty list makes CreateSendData return no EIDs for this table.
		/// </summary>
		public override List<DataParamType> GetSendParams() {
			return m_lstSendParam;
		}
		public override List<DataParamType> GetQueryParams() {
			return m_lstQueryParam;
		}
		public override List<DataParamType> GetApplyParams() {
			// ステータスをクエリプロトコルで受信するため
			return m_lstQueryParam;
		}
		#endregion
		//-------------------------------------------
		// private fields
		//-------------------------------------------
		static List<DataParamType> m_lstSendParam = new List<DataParamType> {
		};
		//-------------------------------------------
		static List<DataParamType> m_lstQueryParam = new List<DataParamType> {
		};
	}
}
