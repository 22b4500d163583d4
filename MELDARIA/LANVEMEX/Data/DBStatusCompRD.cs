/*
 * Keeps per-channel level and reduction readings for the input and output channel areas. The table
 * holds one row per CHAREA and channel pair and is filled by Initialize. Parsed status records
 * reach the overridden SetInt32Values, which turns the raw 32-bit float patterns into whole-dB
 * integers and passes them to the unit's CompRDStatusObj rather than writing them to the table.
 * ResetStatusData pushes fixed values to every channel's object.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	class DBStatusCompRD : DBStatusBase, IRequireInitialize, IDynamicStatus
	{
		private static readonly string[] aryCreateTableFormat =
		{
			"CHAREA",
			"CH"
		};
		/// <summary>
		/// Built once from the column list, then filled with the table name, the area as an int and
		/// the channel number.
		/// </summary>
		private static readonly string sInsertRecordFormat = GetInsertTable( aryCreateTableFormat );

		public DBStatusCompRD( DbConnection cnn, string sTableName, UnitIDType nUnitID )
		: base( cnn, sTableName, nUnitID )
		{
			// テーブル作成
			CreateTable( GetInitializeTable( aryCreateTableFormat ) );
		}

		public void Initialize()
		{
			// Delete runs before one row is inserted per channel of each area.
			Delete();
			DbCommand cmd = Connection.CreateCommand();
			// A single command is reused, with its CommandText replaced for each insert.
			Action<CHAREA> initializeAction = nChArea =>
			{
				foreach( int nChannel in DataConst.MaxChannelEnumeration( nChArea ) )
				{
					cmd.CommandText = string.Format( sInsertRecordFormat, TableName, Convert.ToInt32(nChArea), nChannel );
					cmd.ExecuteNonQuery();
				}
			};
			initializeAction(CHAREA.Input);
			initializeAction(CHAREA.Output);
		}

		/// <summary>
		/// Shared by all instances and filled once by the static constructor; it gives a 14-byte
		/// record laid out as CHAREA(1), CH(1), PEAKLEVEL(4), RMSLEVEL(4), REDUCTION(4), with the
		/// keys first as the parser requires.
		/// </summary>
		private static List<DataParamType> m_lstStatusParam = new List<DataParamType>();
		public override List<DataParamType> GetStatusParams()
		{
			return m_lstStatusParam;
		}

		static DBStatusCompRD()
		{
			m_lstStatusParam.Add( new DataParamType( "CHAREA", true, TypeCode.Byte ) );
			m_lstStatusParam.Add( new DataParamType( "CH", true, TypeCode.Byte ) );
			m_lstStatusParam.Add( new DataParamType( "PEAKLEVEL", false, TypeCode.UInt32 ) );
			m_lstStatusParam.Add( new DataParamType( "RMSLEVEL", false, TypeCode.UInt32 ) );
			m_lstStatusParam.Add( new DataParamType( "REDUCTION", false, TypeCode.UInt32 ) );
		}

		public override int[] SetInt32Values( Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere )
		{
			// This method returns an empty RID array on every path that does not throw.
			int[] nRIDs=new int[0];

			try
			{
				#region 引数チェック
				// If any expected key or value is missing, the method returns without updating
				// anything.
				if ( !dicWhere.ContainsKey( "CHAREA" ) ) { return nRIDs; }
				if ( !dicWhere.ContainsKey( "CH" ) ) { return nRIDs; }
				if ( !dicParam.ContainsKey( "PEAKLEVEL" ) ) { return nRIDs; }
				if ( !dicParam.ContainsKey( "RMSLEVEL" ) ) { return nRIDs; }
				if ( !dicParam.ContainsKey( "REDUCTION" ) ) { return nRIDs; }
				#endregion

				CHAREA nChArea = (CHAREA)Convert.ToInt32(dicWhere["CHAREA"]);
				int nCh = Convert.ToInt32(dicWhere["CH"]);
				ChannelAreaInfo ChInfo = ChannelAreaInfo.GetChannelAreaInfo( nChArea, nCh );
				// A channel with no status object is ignored.
				CompRDStatusObj statusObj = DataDynamic.GetDB( UnitID ).GetCompRDStatusObj( ChInfo );
				if (statusObj != null)
				{
					#region ピークレベル
					// 取得した値は送信のみでモニター用なので、送信したビット表現を正確に格納するため独自のビット表現に対応
					float fPeakLevel = ConvetNetInt32ToLocalSingle(dicParam["PEAKLEVEL"]);
					// The floor is -70, which matches the threshold: 1e-9 × 100 = 1e-7 gives 10 ×
					// log10 = -70. For example, 1.0 gives 10 × log10(100) = 20, and 0.01 gives 0.
					int nPeakDbPow = -70;
					if( fPeakLevel >= 1e-9 )	// 極小値 0.000000001
						nPeakDbPow = Convert.ToInt32( 10 * Math.Log10( (double)(fPeakLevel * 100f) ) );
					#endregion

					#region RMSレベル
					// 取得した値は送信のみでモニター用なので、送信したビット表現を正確に格納するため独自のビット表現に対応
					float fRmsLevel = ConvetNetInt32ToLocalSingle(dicParam["RMSLEVEL"]);
					int nRmsDbPow = -70;
					if( fRmsLevel >= 1e-9 )	// 極小値 0.000000001
						nRmsDbPow = Convert.ToInt32( 10 * Math.Log10( (double)(fRmsLevel * 100f) ) );
					#endregion

					#region 圧縮・減衰量
					// 取得した値は送信のみでモニター用なので、送信したビット表現を正確に格納するため独自のビット表現に対応
					float fReductionLevel = ConvetNetInt32ToLocalSingle(dicParam["REDUCTION"]);
					// Uses 20 × log10 with a -60 floor, which equals 20 × log10(0.001); for
					// example, 0.5 gives -6.02, rounded to -6.
					int nReductionDbPow = -60;
					if (fReductionLevel >= 0.001)	// 極小値
						nReductionDbPow = Convert.ToInt32(20 * Math.Log10((double)fReductionLevel));
					#endregion

					// ステータス更新
					statusObj.Update( nPeakDbPow, nRmsDbPow, nReductionDbPow );
				}
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
				throw ex;
			}
			return nRIDs;
		}

		public void ResetStatusData()
		{
			DbCommand cmd = Connection.CreateCommand();
			Action<CHAREA> resetAction = nChArea =>
			{
				foreach( int nChannel in DataConst.MaxChannelEnumeration( nChArea ) )
				{
					ChannelAreaInfo ChInfo = ChannelAreaInfo.GetChannelAreaInfo( nChArea, nChannel );
					CompRDStatusObj statusObj = DataDynamic.GetDB( UnitID ).GetCompRDStatusObj( ChInfo );
					if (statusObj != null)
					{
						// Sets each existing channel object to -50, -50, 0 directly; the table is
						// left unchanged.
						statusObj.Update( (int)-50, (int)-50, 0 );
					}
				}
			};
			resetAction(CHAREA.Input);
			resetAction(CHAREA.Output);
		}
	}
}
