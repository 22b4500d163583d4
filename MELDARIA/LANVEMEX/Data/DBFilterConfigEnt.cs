/*
 * Holds one filter configuration entry of six single-byte fields and fills it from a table row or
 * a stream. Read and Write use the same order, UNITID, DSPNO, BLOCKNO, CHAREA, CH and OFFSET, so
 * each record is 6 bytes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// フィルタの設定
    /// </summary>
    public class DBFilterConfigEnt : DBEntity
    {
        #region コンストラクタ
        public DBFilterConfigEnt()
        {
        }

        public DBFilterConfigEnt( UnitIDType nUnitID, DataRow dtRow, uint nFileVersion )
        {
            try
            {
                // UNITID is taken from the argument rather than the row; any missing column or
                // DBNull value throws and is logged before it propagates.
                UNITID      = (Byte)Convert.ToInt64( nUnitID ); // UNITID
                DSPNO       = (Byte)Convert.ToInt64( dtRow[ "DSPNO" ] );
                BLOCKNO     = (Byte)Convert.ToInt64( dtRow[ "BLOCKNO" ] );
                CHAREA      = (Byte)Convert.ToInt64( dtRow[ "CHAREA" ] );
                CH          = (Byte)Convert.ToInt64( dtRow[ "CH" ] );
                OFFSET      = (Byte)Convert.ToInt64( dtRow[ "OFFSET" ] );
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
        /// DSPNO
        /// </summary>
        public Byte DSPNO;

        /// <summary>
        /// BLOCKNO
        /// </summary>
        public Byte BLOCKNO;

        /// <summary>
        /// CHAREA
        /// </summary>
        public Byte CHAREA;

        /// <summary>
        /// CH
        /// </summary>
        public Byte CH;

        /// <summary>
        /// OFFSET
        /// </summary>
        public Byte OFFSET;
        #endregion
		//-------------------------------------------
		#region IDBEntity Members
		public override void Read( System.IO.Stream ms, UInt32 nFileVersion )
        {
            // Not disposed, so the caller's stream stays open for further records.
            System.IO.BinaryReader br = new System.IO.BinaryReader( ms );

            UNITID      = br.ReadByte();
            DSPNO       = br.ReadByte();
            BLOCKNO     = br.ReadByte();
            CHAREA      = br.ReadByte();
            CH          = br.ReadByte();
            OFFSET      = br.ReadByte();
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

            // Must stay in the same order as Read; adding a field to one without the other shifts
            // every record that follows in the stream.
            bw.Write( UNITID );
            bw.Write( DSPNO );
            bw.Write( BLOCKNO );
            bw.Write( CHAREA );
            bw.Write( CH );
            bw.Write( OFFSET );
        }
		#endregion
	}
}
