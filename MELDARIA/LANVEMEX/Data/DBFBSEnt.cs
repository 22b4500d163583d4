/*
 * Holds one bus filter slot as fixed-width fields and converts it from a DBFBSParam or a table
 * row, and to and from a binary stream. Write and Read use the same field order: seven single
 * bytes, then a 4-byte FREQ and a 2-byte GAIN, 13 bytes per record in BinaryWriter's little-endian
 * form, so the two must change together.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	[Serializable]
	public class DBFBSEnt : DBEntity
	{
		#region コンストラクタ
		public DBFBSEnt()
		{
		}

		/// <summary>
		/// The casts narrow the parameter's int fields, so CH, OFFSET, BOXNO, EORDER, MODE and
		/// QINDEX must fit 0 to 255 and GAIN must fit Int16.
		/// </summary>
		public DBFBSEnt(
			UnitIDType nUnitID,
			int nChannel,
			int nOffset,
			DBFBSParam param )
		{
			UNITID = (Byte)nUnitID;
			CH = (Byte)nChannel;
			OFFSET = (Byte)nOffset;
			BOXNO = (Byte)param.m_nBoxNo;
			EORDER = (Byte)param.m_nEOrder;
			MODE = (Byte)param.m_nMode;
			FREQ = param.m_nFreq;
			GAIN = (Int16)param.m_nGain;
			QINDEX = (Byte)param.m_nQIndex;
		}

		public DBFBSEnt( UnitIDType nUnitID, DataRow dtRow, uint nFileVersion )
		{
			try
			{
				// UNITID comes from the argument, not from the row; a missing column or a DBNull
				// value throws and is logged before it propagates.
				UNITID = (Byte)Convert.ToInt64( nUnitID );
				CH = (Byte)Convert.ToInt64( dtRow[ "CH" ] );
				OFFSET = (Byte)Convert.ToInt64( dtRow[ "OFFSET" ] );
				BOXNO = (Byte)Convert.ToInt64( dtRow[ "BOXNO" ] );
				EORDER = (Byte)Convert.ToInt64( dtRow[ "EORDER" ] );
				MODE = (Byte)Convert.ToInt64( dtRow[ "MODE" ] );
				QINDEX = (Byte)Convert.ToInt64( dtRow[ "QINDEX" ] );
				FREQ = (Int32)Convert.ToInt64( dtRow[ "FREQ" ] );
				GAIN = (Int16)Convert.ToInt64( dtRow[ "GAIN" ] );
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
				throw ex;
			}
		}
		#endregion
        //-------------------------------------------
        #region メンバ変数
        /// <summary>
        /// インストゥルメントのオフセット
        /// </summary>
        public Byte UNITID;

		/// <summary>
		/// チャンネル
		/// </summary>
		public Byte CH;

		/// <summary>
		/// オフセット
		/// </summary>
		public Byte OFFSET;

		/// <summary>
		/// フィルタブロック
		/// </summary>
		public Byte BOXNO;

		/// <summary>
		/// EORDER
		/// </summary>
		public Byte EORDER;

		/// <summary>
		/// Mode
		/// </summary>
		public Byte MODE;

		/// <summary>
		/// QIndex
		/// </summary>
		public Byte QINDEX;

		/// <summary>
		/// Freq ( *0.001Hz )
		/// </summary>
		public Int32 FREQ;

		/// <summary>
		/// Gain ( dB )
		/// </summary>
		public Int16 GAIN;
		#endregion
		//-------------------------------------------
		#region IDBEntity Members
		public override void Read( System.IO.Stream ms, UInt32 nFileVersion )
		{
			// The reader is not disposed, so the stream stays open and positioned after this
			// record, ready for the next one.
			System.IO.BinaryReader br = new System.IO.BinaryReader( ms );

			UNITID = br.ReadByte();
			CH = br.ReadByte();
			OFFSET = br.ReadByte();
			BOXNO = br.ReadByte();
			EORDER = br.ReadByte();
			MODE = br.ReadByte();
			QINDEX = br.ReadByte();
			FREQ = br.ReadInt32();
			GAIN = br.ReadInt16();
		}

		public override void Import( System.IO.Stream ms, UInt32 nFileVersion, UnitIDType nDstUnitID )
		{
			Read( ms, nFileVersion );

			// 書いた後読んだものなので、nUnitIDで上書き
			UNITID = (Byte)nDstUnitID;
		}

		public override void Write( System.IO.Stream ms )
		{
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter( ms );

			// Must stay in exactly the order Read uses; moving one field shifts every field after
			// it.
			bw.Write( UNITID );
			bw.Write( CH );
			bw.Write( OFFSET );
			bw.Write( BOXNO );
			bw.Write( EORDER );
			bw.Write( MODE );
			bw.Write( QINDEX );
			bw.Write( FREQ );
			bw.Write( GAIN );
		}
		#endregion
	}
}
