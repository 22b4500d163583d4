/*
 * Serializes status-table rows into binary records and applies received binary records back to the
 * table. A subclass supplies the record layout through GetStatusParams, where each entry gives a
 * column name, a key flag and a TypeCode that fixes the field width. CreateStatusData and
 * CreateQueryData look up each requested RID and append its fields to a caller-owned MemoryStream
 * until the stream's capacity is reached. The ApplyStatusData overloads read records back: key
 * fields go into a where dictionary, the other fields into an update dictionary, and
 * SetInt32Values receives both. Writing follows list order, but parsing reads all key fields
 * before any other field, so the two layouts match only when keys come first in the list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MELDARIA.LANVEMEX.Data
{
	public abstract class DBStatusBase: DBTableBase
	{
		public DBStatusBase( System.Data.Common.DbConnection cnn, string sTableName, UnitIDType nUnitID )
		: base( cnn, sTableName, nUnitID )
		{

		}
		/// <summary>
		/// The order of the returned entries is the byte order of every record, and each entry's
		/// TypeCode sets its width for both writing and reading.
		/// </summary>
		public abstract List<DataParamType> GetStatusParams();
		// 有効 ID リストの取得
		// 補　足：
		//		INTEGER型でない場合は、継承先でoverrideする
		//		通信対象でない場合は　null を返却する
		public virtual int[] GetEnabledRID()
		{
			// The base returns null; DBSelector overrides this with an empty array instead.
			return null;
		}

		// ステータスパラメータの作成
		protected virtual void CreateStatusParam( int nRID, System.IO.BinaryWriter bw, List<DataParamType> lstStatusParam, bool bOnlyQuery )
		{
			// Selects the single row whose RID column equals nRID.
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			dicWhere[ "RID" ] = nRID;

			// ステータスの値を得る
			Dictionary<string, object> dicParam = new Dictionary<string, object>();
			foreach ( DataParamType dptItem in lstStatusParam )
			{
				// クエリの場合はキーパラメータのみ
				if ( !bOnlyQuery || dptItem.IsKeyParam )
				{
					// Builds the list of columns to select; with bOnlyQuery set, only key columns
					// are listed, so a query record carries just the keys.
					dicParam[ dptItem.Name ] = 0;
				}
			}
			System.Data.DataTable dt = GetSelectedValues( dicParam, dicWhere );

			// When no row matches, nothing is written and the stream position does not move, but
			// both callers still add the RID to their result lists.
			if ( dt != null && dt.Rows.Count > 0 )
			{
				System.Data.DataRow Row = dt.Rows[0];

				// ステータスの値をそれぞれのバイト数で格納する
				foreach ( DataParamType dptItem in lstStatusParam )
				{
					// クエリの場合はキーパラメータのみ
					if ( !bOnlyQuery || dptItem.IsKeyParam )
					{
						// Every value is widened to Int64 and then cast to the field width, which
						// truncates in an unchecked context, e.g. 0x1_0000_0005 written as UInt32
						// becomes 5.
						Int64 dbItem = Convert.ToInt64( Row[dptItem.Name] );
						// A TypeCode outside these five writes nothing, and GetStatusParamLength
						// counts it as zero bytes.
						switch ( dptItem.TypeCode )
						{
							case System.TypeCode.Byte:		bw.Write( (byte)dbItem ); break;
							case System.TypeCode.Int16:		bw.Write( WPFHelper.EndianHelper.Change( (Int16)dbItem ) ); break;
							case System.TypeCode.UInt16:	bw.Write( WPFHelper.EndianHelper.Change( (UInt16)dbItem ) ); break;
							case System.TypeCode.Int32:		bw.Write( WPFHelper.EndianHelper.Change( (Int32)dbItem ) ); break;
							case System.TypeCode.UInt32:	bw.Write( WPFHelper.EndianHelper.Change( (UInt32)dbItem ) ); break;
						}
					}
				}
			}
		}
		// ステータス本体作成
		public List<int> CreateStatusData( System.IO.MemoryStream ms, List<int> lstSendEID )
		{
			List<int> lstSendStatus = new List<int>();
			List<DataParamType> lstStatusParam = GetStatusParams();
			if( lstStatusParam.Count > 0 )
			{
				// The writer is not disposed, so the caller's stream stays open after this method.
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter( ms );
				long nItemLength = GetStatusParamLength( lstStatusParam );
				foreach ( int nRID in lstSendEID  )
				{
					// ステータスのデータが範囲外の場合は作成を中断する
					if ( ms.Position + nItemLength <= ms.Capacity )
					{
						CreateStatusParam( nRID, bw, lstStatusParam, false );
						lstSendStatus.Add( nRID );
					}
				}
			}
			return lstSendStatus;
		}

		// クエリ本体作成
		public List<int> CreateQueryData( System.IO.MemoryStream ms, List<int> lstQueryEID )
		{
			List<int> lstSendStatus = new List<int>();
			List<DataParamType> lstStatusParam = GetStatusParams();
			if( lstStatusParam.Count > 0 )
			{
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter( ms );
				long nItemLength = GetStatusParamLength( lstStatusParam );
				// Remaining space is reduced by the full record length per RID even though only
				// key fields are written, e.g. 14 bytes reserved for the 2 key bytes in
				// DBStatusCompRD.
				long nRemainLength = ms.Capacity - ms.Position;
				foreach ( int nRID in lstQueryEID  )
				{
					// クエリのデータが範囲内の場合は作成する
					if ( nRemainLength >= nItemLength )
					{
						CreateStatusParam( nRID, bw, lstStatusParam, true );
						lstSendStatus.Add( nRID );
						nRemainLength -= nItemLength;
					}
				}
			}
			return lstSendStatus;
		}

		// ステータスパラメータ解析
		protected void ApplyStatusParam( System.IO.BinaryReader br, List<DataParamType> lstStatusParam )
		{
			// An empty where dictionary is passed so that the key fields read from the stream
			// become the whole filter.
			ApplyStatusParam( br, lstStatusParam, new Dictionary<string,object>() );
		}
		protected void ApplyStatusParam( System.IO.BinaryReader br, List<DataParamType> lstStatusParam, ConsoleIDType nConsoleID )
		{
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			// Seeds the filter with the console id; the key fields read from the stream are added
			// beside it.
			dicWhere[ "CONSOLEUNITID" ] = Convert.ToInt32( nConsoleID );
			ApplyStatusParam( br, lstStatusParam, dicWhere );
		}

		protected void ApplyStatusParam( System.IO.BinaryReader br, List<DataParamType> lstStatusParam, Dictionary<string, object> dicWhere )
		{
			try
			{
				// Where 検索値の取得
				if ( dicWhere != null )
				{
					foreach ( DataParamType dptItem in lstStatusParam )
					{
						// キーパラメータ
						if ( dptItem.IsKeyParam )
						{
							switch ( dptItem.TypeCode )
							{
								case System.TypeCode.Byte:		dicWhere[ dptItem.Name ] = br.ReadByte();							break;
								case System.TypeCode.Int16:		dicWhere[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadInt16());	break;
								case System.TypeCode.UInt16:	dicWhere[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadUInt16());	break;
								case System.TypeCode.Int32:		dicWhere[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadInt32());	break;
								case System.TypeCode.UInt32:	dicWhere[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadUInt32());	break;
							}
						}
					}
				}

				// Update 値の取得
				Dictionary<string, object> dicUpdate = new Dictionary<string, object>();
				foreach ( DataParamType dptItem in lstStatusParam )
				{
					// キーパラメータ以外
					if ( !dptItem.IsKeyParam )
					{
						switch ( dptItem.TypeCode )
						{
							case System.TypeCode.Byte:		dicUpdate[ dptItem.Name ] = br.ReadByte();							break;
							case System.TypeCode.Int16:		dicUpdate[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadInt16());	break;
							case System.TypeCode.UInt16:	dicUpdate[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadUInt16());	break;
							case System.TypeCode.Int32:		dicUpdate[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadInt32());	break;
							case System.TypeCode.UInt32:	dicUpdate[ dptItem.Name ] = WPFHelper.EndianHelper.Change(br.ReadUInt32());	break;
						}
					}
				}

				// 更新
				SetInt32Values( dicUpdate, dicWhere );
			}
			catch ( Exception ex )
			{
				// Logs the error and rethrows it, so the caller still sees the failure.
				WPFHelper.LoggingHelper.ErrorLog( ex );
				throw ex;
			}
		}

		// ステータス解析
		public void ApplyStatusData( List<byte[]> lstData )
		{
			List<DataParamType> lstStatusParam = GetStatusParams();
			foreach ( byte[] aryData in lstData )
			{
				// Empty arrays are skipped, and each non-empty array is parsed as exactly one
				// record.
				if ( aryData.Length > 0 )
				{
					System.IO.BinaryReader br = new System.IO.BinaryReader( new System.IO.MemoryStream( aryData ) );
					ApplyStatusParam( br, lstStatusParam );
				}
			}
		}

		// ステータス解析
		public void ApplyStatusData( byte[] aryData, ConsoleIDType nConsoleID )
		{
			List<DataParamType> lstStatusParam = GetStatusParams();
			// The first byte of the array is skipped and not used; an empty array makes the
			// MemoryStream constructor throw.
			System.IO.BinaryReader br = new System.IO.BinaryReader( new System.IO.MemoryStream( aryData, 1, aryData.Length - 1 ) );
			ApplyStatusParam( br, lstStatusParam, nConsoleID );
		}

		// ステータスパラメータの長さ取得
		private static int GetStatusParamLength( List<DataParamType> lstStatusParam )
		{
			// Sums the field widths, e.g. DBStatusCompRD's Byte, Byte and three UInt32 fields give
			// 1+1+4+4+4 = 14.
			int nLength = 0;
			foreach ( DataParamType dptItem in lstStatusParam )
			{
				switch ( dptItem.TypeCode )
				{
					case System.TypeCode.Byte:		nLength += 1; break;
					case System.TypeCode.Int16:
					case System.TypeCode.UInt16:	nLength += 2; break;
					case System.TypeCode.Int32:
					case System.TypeCode.UInt32:	nLength += 4; break;
				}
			}
			return nLength;
		}

		// 変更されたステータス解析
		public List<int> ParseChangedStatusData( List<byte[]> lstData )
		{
			List<int> lstReceivedStatus = new List<int>();
			List<DataParamType> lstEditParam = GetStatusParams();
			if ( lstEditParam != null )
			{
				foreach ( byte[] aryData in lstData )
				{
					if ( aryData.Length > 0 )
					{
						System.IO.BinaryReader br = new System.IO.BinaryReader( new System.IO.MemoryStream( aryData ) );
						// Only non-negative RIDs returned by GetEditParamRID are collected; arrays
						// that give a negative value are dropped.
						int nUpdateRID = GetEditParamRID( br, lstEditParam );
						if ( nUpdateRID >= 0 )
						{
							lstReceivedStatus.Add( nUpdateRID );
						}
					}
				}
			}
			return lstReceivedStatus;
		}
		/// <summary>
		/// Reinterprets the 32-bit pattern as an IEEE single, e.g. 0x3F800000 gives 1.0f; GetBytes
		/// and ToSingle both use machine byte order, so the result does not depend on the platform.
		/// </summary>
		public static float ConvetNetInt32ToLocalSingle(object obj)
		{
			uint nSpacePower = Convert.ToUInt32(obj);
			byte[] aryBytes = BitConverter.GetBytes(nSpacePower);
			return BitConverter.ToSingle(aryBytes, 0);
		}
	}
}
