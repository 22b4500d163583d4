/*
 * Holds one matrix setting record and moves it between typed values, DataRow columns, a
 * DBMatrixParam and a binary stream. The record is a unit, channel area, bus area, channel,
 * offset, enabled flag and a 32-bit matrix bit field. Read and Write share one fixed ten-byte
 * layout in field order, so the two must change together. Import reuses Read and then replaces the
 * unit.
 */
using System;
using System.IO;
using System.Data;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// D2DBｸﾗｽ
	/// </summary>
	#region クラス「DBMatrixEnt」
	public class DBMatrixEnt : DBEntity
	{
		// ﾌｨｰﾙﾄﾞ
		public byte		UNITID;						// ユニットID
		public byte		CHAREA;						// CHエリア
		public byte		BUSAREA;					// BUSエリア
		public byte		CH;							// CH
		public byte		OFFSET;						// オフセット		
		public byte		ENABLED;					// 有効なｺﾝﾎﾞｯｸｽの情報
		public int		MATRIXINFO;					// ﾁｪｯｸﾎﾞｯｸｽのﾋﾞｯﾄ情報

		// ◇コンストラクタ
		public DBMatrixEnt()
		{ }												//初期化時
		/// <summary>
		/// Each value is narrowed by an explicit cast, so in an unchecked context a channel of 300
		/// is stored as 44 and a matrix info of 0xFFFFFFFF as -1.
		/// </summary>
		public DBMatrixEnt(UnitIDType nUnitID, CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset, DBMatrixParam param)
		{
			UNITID					= (byte)Convert.ToInt64(nUnitID);
			CHAREA					= (byte)Convert.ToInt64(nChArea);
			BUSAREA					= (byte)Convert.ToInt64(nBusArea);
			CH						= (byte)Convert.ToInt64(nChannel);
			OFFSET					= (byte)Convert.ToInt64(nOffset);
			ENABLED					= (byte)Convert.ToInt64(param.m_bEnabled ? 1 : 0);
			MATRIXINFO				= (int)Convert.ToInt64(param.m_nMatrixInfo);
		}

		public DBMatrixEnt(UnitIDType nUnitID, CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset, bool bEnabled, uint nMatrixInfo)
		{
			UNITID					= (byte)Convert.ToInt64(nUnitID);
			CHAREA					= (byte)Convert.ToInt64(nChArea);
			BUSAREA					= (byte)Convert.ToInt64(nBusArea);
			CH						= (byte)Convert.ToInt64(nChannel);
			OFFSET					= (byte)Convert.ToInt64(nOffset);
			ENABLED					= (byte)Convert.ToInt64(bEnabled ? 1 : 0);
			MATRIXINFO				= (int)Convert.ToInt64(nMatrixInfo);
		}
		// ◆データ受け取り
		public DBMatrixEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try
			{
				// The unit comes from the caller, not the row, and MATRIXINFO goes through
				// DBMatrix.GetMatrixInfoValue rather than a direct column cast.
				UNITID  = (byte)Convert.ToInt64(nUnitID);
				CHAREA	= (byte)Convert.ToInt64(dtRow["CHAREA"]);
				BUSAREA	= (byte)Convert.ToInt64(dtRow["BUSAREA"]);
				CH		= (byte)Convert.ToInt64(dtRow["CH"]);
				OFFSET	= (byte)Convert.ToInt64(dtRow["OFFSET"]);
				ENABLED	= (byte)Convert.ToInt64(dtRow["ENABLED"]);
				
				MATRIXINFO	= (int)DBMatrix.GetMatrixInfoValue(dtRow);
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		/// <summary>
		/// ﾃﾞｰﾀ受け取り
		/// </summary>
		public override void Read(Stream ms, uint nFileVersion)
		{
			// Six bytes followed by a little-endian Int32; a stream shorter than ten bytes makes
			// BinaryReader throw EndOfStreamException.
			BinaryReader br = new BinaryReader(ms);
			UNITID    = br.ReadByte();
			CHAREA    = br.ReadByte();
			BUSAREA   = br.ReadByte();
			CH        = br.ReadByte();
			OFFSET    = br.ReadByte();
			ENABLED   = br.ReadByte();
			MATRIXINFO   = br.ReadInt32();
		}
	
		// ◆ﾃﾞｰﾀ取り込み
		public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			Read(ms, nFileVersion);
			// Must follow Read, which would otherwise overwrite the destination unit with the
			// stored one.
			UNITID  = (byte)nDstUnitID;
		}

		/// <summary>
		/// ﾃﾞｰﾀ書き込み
		/// </summary>
		public override void Write(Stream ms)
		{
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(CHAREA);
			bw.Write(BUSAREA);
			bw.Write(CH);
			bw.Write(OFFSET);
			bw.Write(ENABLED);
			bw.Write(MATRIXINFO);
		}
	}
	#endregion
}
