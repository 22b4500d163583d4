/*
 * Holds one mute setting in two forms. DBMuteParam keeps ENABLED and MUTEON as booleans and can be
 * built from a DataRow or from an entity. DBMuteEnt is a 5-byte record of UNITID, CHAREA, CH,
 * ENABLED and MUTEON. Read and Write use the same field order, and Import reads a record and then
 * replaces its unit id with the destination unit.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
/*-------------------------------------------------*/
// 機　能 : Mute 実体
// 補　足 :
/*-------------------------------------------------*/
	public class DBMuteParam
	{
		public bool	m_bEnabled;
		public bool	m_bMuteOn;

		public DBMuteParam(
			bool bEnabled
			)
		{
			m_bEnabled = bEnabled;
			m_bMuteOn  = false;
		}

		// DataRow⇒パラメータ変換
		public DBMuteParam(					// To
			DataRow	dr						// From
			)
		{	
			// Any nonzero value counts as true, not only 1.
			m_bEnabled	= ( Convert.ToInt32( dr["ENABLED"] ) == 0 ) ? false : true ;
			m_bMuteOn	= ( Convert.ToInt32( dr["MUTEON" ] ) == 0 ) ? false : true ;
		}
		
		// エンティティ⇒パラメータ変換
		public DBMuteParam(					// To
			DBMuteEnt entity				// From
			)
		{
			m_bEnabled		= ( entity.ENABLED == 0) ? false : true ;
			m_bMuteOn		= ( entity.MUTEON  == 0) ? false : true ;
		}

		// 複写 
		public void CopyTo(
			DBMuteParam param
			)	
		{
			param.m_bEnabled  = m_bEnabled;
			param.m_bMuteOn   = m_bMuteOn;
		}

		// 判定 
		public bool Verify(
			Dictionary<string, object> dicParam
			)
		{
			// Only MUTEON is compared; ENABLED is ignored. A dictionary without "MUTEON" makes the
			// lookup throw.
			if( m_bMuteOn != ( Convert.ToInt32( dicParam[ "MUTEON" ] ) == 0 ? false : true ) ) {return false;}

			return true;
		}
	}

/*-------------------------------------------------*/
// 機　能：MUTE テーブル
// 補　足：
/*-------------------------------------------------*/
	[Serializable()]
	public class DBMuteEnt : DBEntity
	{	
		// 返却値
		public Byte	UNITID;
		public Byte	CHAREA;
		public Byte	CH;
		public Byte	ENABLED;
		public Byte	MUTEON;
		
		// コンストラクタ
		public DBMuteEnt()
		{
		}
		public DBMuteEnt(
			UnitIDType nUnitID,			// ユニットID
			CHAREA nChArea,
			int nChannel,
			DBMuteParam param
			)
		{
			// The byte casts truncate larger values in an unchecked context, e.g. a channel of 300
			// is stored as 44.
			UNITID  = (Byte)nUnitID;
			CHAREA  = (Byte)nChArea;
			CH		= (Byte)nChannel;
			ENABLED	= param.m_bEnabled ? ((byte)1) : ((byte)0);
			MUTEON	= param.m_bMuteOn ? ((byte)1) : ((byte)0) ;

		}

		// DataRow＝＞バッファ
		public DBMuteEnt(
			UnitIDType nUnitID,			// ユニットID
			DataRow  dtRow,						// 対象行
			uint nFileVersion					// ファイル用(未使用)
			)
		{
		  	try
		  	{
				UNITID = (Byte)(Convert.ToInt64( nUnitID ));
				CHAREA = (Byte)Convert.ToInt64(dtRow["CHAREA"]);
				CH = (Byte)Convert.ToInt64(dtRow["CH"]);
				ENABLED = (Byte)Convert.ToInt64(dtRow["ENABLED"]);
				MUTEON = (Byte)Convert.ToInt64(dtRow["MUTEON"]);
		    }
		  	catch (Exception ex)
			{
		   		LoggingHelper.ErrorLog(ex);
		   		throw ex;
		 	}
		}
		
		// object(MemoryStream=>バッファ)の内容をバッファへ変換
		public override void Read(
			Stream ms,							// 対象 object
			uint nFileVersion					// ファイル用(未使用)
			)
		{
			BinaryReader bw = new BinaryReader(ms);
			// The read order must stay the same as the write order in Write, one byte per field.
			this.UNITID		= bw.ReadByte();
			this.CHAREA		= bw.ReadByte();
			this.CH			= bw.ReadByte();
			this.ENABLED	= bw.ReadByte();
			this.MUTEON		= bw.ReadByte();
		}
		
		public override void Import(
			Stream ms,							// 対象 object
			uint nFileVersion,					// ファイル用(未使用)
			UnitIDType nDstUnitID		// 格納ユニットID
			)
		{
			Read( ms, nFileVersion );
			// After the read, the stored unit id is overwritten so the record belongs to the
			// destination unit.
			this.UNITID = (Byte) (Convert.ToInt64( nDstUnitID ));
		}
		
		// バッファの内容をStreamへ書き込み
		public override void Write(
			Stream ms							// 対象 object
			)
		{
			// The writer is not disposed, so the stream stays open for the records that follow.
			BinaryWriter bw = new BinaryWriter(ms);

			bw.Write(UNITID);
			bw.Write(CHAREA);
			bw.Write(CH);
			bw.Write(ENABLED);
			bw.Write(MUTEON);
		}
	}
}
