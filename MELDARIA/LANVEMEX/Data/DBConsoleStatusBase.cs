/*
 * Base class for console status tables that turn rows into binary records and apply received
 * records back to rows. Subclasses supply three parameter lists. CreateSendData and
 * CreateQueryData go through a list of record IDs and write, for each one, a command byte followed
 * by that row's parameters while the record fits in the stream's capacity. ApplyStatusData drops
 * the first byte of a received packet and passes the rest to ApplyStatusParam. ApplyStatusParam
 * reads the key parameters into a filter together with CONSOLEUNITID, reads the remaining
 * parameters as new values, and then updates the matching rows. Each parameter's width comes from
 * its TypeCode: 1, 2 or 4 bytes, with multi-byte values passed through EndianHelper.Change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Linq;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data {
	//-----------------------------------------------------
	// DBConsoleStatusBase
	//-----------------------------------------------------
	public abstract class DBConsoleStatusBase : DBTableBase {
		//----------------------------------------------
		// public abstract methods
		//----------------------------------------------
		public abstract List<DataParamType> GetSendParams();
		public abstract List<DataParamType> GetQueryParams();
		public abstract List<DataParamType> GetApplyParams();
		//----------------------------------------------
		// constructor
		//----------------------------------------------
		public DBConsoleStatusBase( DbConnection cnn, string sTableName, UnitIDType nUnitID )
		: base( cnn, sTableName, nUnitID ) {
		}
		//----------------------------------------------
		public virtual void ApplyStatusData( byte[] aryData, ConsoleIDType nConsoleID ) {
			// The reader starts at offset 1, so the first byte of aryData is never decoded as a
			// parameter. An empty array applies nothing.
			var lstApplyParam = GetApplyParams();
			if ( 0 < aryData.Length ) {
				ApplyStatusParam( new BinaryReader( new MemoryStream( aryData, 1, aryData.Length - 1 ) ), lstApplyParam, nConsoleID );
			}
		}
		//----------------------------------------------
		protected virtual void CreateStatusParam( int nRID, BinaryWriter bw, List<DataParamType> lstStatusParam, bool bOnlyQuery ) {
			var dicWhere = new Dictionary<string, object>();
			dicWhere["RID"] = nRID;
			var dicSelected = new Dictionary<string, object>();
			foreach ( var paramType in lstStatusParam ) {
				// When bOnlyQuery is true, only key parameters are selected and written, so a
				// query record carries just its key fields.
				if ( false == bOnlyQuery || paramType.IsKeyParam ) {
					dicSelected[paramType.Name] = 0;
				}
			}
			// The row is picked by RID. If there is no row, no parameter bytes are written.
			var dt = GetSelectedValues( dicSelected, dicWhere );
			if ( null != dt ) {
				if ( 0 < dt.Rows.Count ) {
					var row = dt.Rows[0];
					foreach ( var paramType in lstStatusParam ) {
						if ( false == bOnlyQuery || paramType.IsKeyParam ) {
							// Each value is read as Int64 and then narrowed to its declared type.
							// TypeCodes other than these five write nothing, which matches
							// GetStatusParamLength counting them as zero.
							Int64 nStatus = Convert.ToInt64( row[paramType.Name] );
							switch ( paramType.TypeCode ) {
								case TypeCode.Byte:		bw.Write( (byte)nStatus ); break;
								case TypeCode.Int16:	bw.Write( EndianHelper.Change( (Int16)nStatus ) ); break;
								case TypeCode.UInt16:	bw.Write( EndianHelper.Change( (UInt16)nStatus ) ); break;
								case TypeCode.Int32:	bw.Write( EndianHelper.Change( (Int32)nStatus ) ); break;
								case TypeCode.UInt32:	bw.Write( EndianHelper.Change( (UInt32)nStatus ) ); break;
							}
						}
					}
				}
			}
		}
		//----------------------------------------------
		public List<int> CreateSendData( MemoryStream ms, List<int> lstSendEID, byte bCommand ) {
			var lstResultEID = new List<int>();
			// With an empty parameter list nothing is written and an empty list is returned.
			var lstStatusParam = this.GetSendParams();
			if ( 0 < lstStatusParam.Count ) {
				var bw = new BinaryWriter( ms );
				// Example: parameters of Byte, UInt16 and UInt32 give 7 bytes, so each record is 8
				// bytes. A stream with capacity 64 at position 0 holds 8 records.
				var nStatusParamLength = GetStatusParamLength( lstStatusParam );
				foreach ( var nEID in lstSendEID ) {
					// Records are written while the whole record still fits in the stream's
					// capacity. Only EIDs actually written are returned, so the caller can resend
					// the rest. Each record is one command byte followed by the parameters.
					if ( ( ms.Position + 1 + nStatusParamLength ) <= ms.Capacity ) {
						// The command byte is written before the row lookup, so an RID with no row
						// still adds this byte and is still returned.
						bw.Write( bCommand );
						this.CreateStatusParam( nEID, bw, lstStatusParam, false );
						lstResultEID.Add( nEID );
					}
				}
			}
			return lstResultEID;
		}
		/// <summary>
		/// Works like CreateSendData, but uses the query parameters and writes only the key fields.
		/// </summary>
		public List<int> CreateQueryData( MemoryStream ms, List<int> lstSendEID, byte bCommand ) {
			var lstResultEID = new List<int>();
			var lstStatusParam = this.GetQueryParams();
			if ( 0 < lstStatusParam.Count ) {
				var bw = new BinaryWriter( ms );
				var nStatusParamLength = GetStatusParamLength( lstStatusParam );
				foreach ( var nEID in lstSendEID ) {
					if ( ( ms.Position + 1 + nStatusParamLength ) <= ms.Capacity ) {
						bw.Write( bCommand );
						this.CreateStatusParam( nEID, bw, lstStatusParam, true );
						lstResultEID.Add( nEID );
					}
				}
			}
			return lstResultEID;
		}
		//----------------------------------------------
		protected void ApplyStatusParam( BinaryReader br, List<DataParamType> lstStatusParam, ConsoleIDType nConsoleID ) {
			try {
				var dicWhere = new Dictionary<string, object>();
				// Every update is limited to the given console's rows.
				dicWhere["CONSOLEUNITID"] = nConsoleID;
				// All key parameters are read first, in list order, and all other parameters after
				// them. The incoming layout is therefore keys first, even when the list mixes
				// them.
				foreach ( var paramType in lstStatusParam ) {
					if ( paramType.IsKeyParam ) {
						switch ( paramType.TypeCode ) {
							case TypeCode.Byte:		dicWhere[paramType.Name] = br.ReadByte(); break;
							case TypeCode.Int16:	dicWhere[paramType.Name] = EndianHelper.Change( br.ReadInt16() ); break;
							case TypeCode.UInt16:	dicWhere[paramType.Name] = EndianHelper.Change( br.ReadUInt16() ); break;
							case TypeCode.Int32:	dicWhere[paramType.Name] = EndianHelper.Change( br.ReadInt32() ); break;
							case TypeCode.UInt32:	dicWhere[paramType.Name] = EndianHelper.Change( br.ReadUInt32() ); break;
						}
					}
				}
				var dicEdit = new Dictionary<string, object>();
				foreach ( var paramType in lstStatusParam ) {
					if ( false == paramType.IsKeyParam ) {
						switch ( paramType.TypeCode ) {
							case TypeCode.Byte:		dicEdit[paramType.Name] = br.ReadByte(); break;
							case TypeCode.Int16:	dicEdit[paramType.Name] = EndianHelper.Change( br.ReadInt16() ); break;
							case TypeCode.UInt16:	dicEdit[paramType.Name] = EndianHelper.Change( br.ReadUInt16() ); break;
							case TypeCode.Int32:	dicEdit[paramType.Name] = EndianHelper.Change( br.ReadInt32() ); break;
							case TypeCode.UInt32:	dicEdit[paramType.Name] = EndianHelper.Change( br.ReadUInt32() ); break;
						}
					}
				}
				// The decoded values are written with the key values as the filter.
				this.SetInt32Values( dicEdit, dicWhere );
			}
			catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex ); 
				// The error is logged, then passed on to the caller.
				throw ex;
			}
		}
		//----------------------------------------------
		private static int GetStatusParamLength( List<DataParamType> lstStatusParam ) {
			// Example: a list of Byte, UInt16 and UInt32 gives 1 + 2 + 4 = 7.
			int nCount = 0;
			foreach ( var paramType in lstStatusParam ) {
				switch ( paramType.TypeCode ) {
					case TypeCode.Byte:
						nCount += 1;
						break;
					case TypeCode.Int16:
					case TypeCode.UInt16:
						nCount += 2;
						break;
					case TypeCode.Int32:
					case TypeCode.UInt32:
						nCount += 4;
						break;
				}
			}
			return nCount;
		}
		//----------------------------------------------
		public static float ConvetNetInt32ToLocalSingle( object obj ) {
			// The UInt32 bits are reinterpreted as a float in machine byte order, with no
			// reordering. For example, 0x3F800000 gives 1.0f.
			UInt32 nDatanetOrder = Convert.ToUInt32( obj );
			Byte[] aryLocalOrder = BitConverter.GetBytes( nDatanetOrder );
			return BitConverter.ToSingle( aryLocalOrder, 0 );
		}
	}
}
