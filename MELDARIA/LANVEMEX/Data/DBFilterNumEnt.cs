/*
 * Entity for one filter-number row: unit, channel area, channel and filter number, each a byte.
 * When built from a data row, it takes the unit from the caller. Read and Write move the four
 * bytes in the same order, and Import reads them and then replaces the unit with the destination
 * unit.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// 絞り数テーブルエンティティ
	/// </summary>
	public class DBFilterNumEnt : DBEntity
	{
		#region メンバ変数
		public byte UNITID;
		public byte CHAREA;
		public byte CH;
		public byte FILTERNUM;
		#endregion

		#region コンストラクタ
		public DBFilterNumEnt()
		{
		}

		/// <summary>
		/// Casts keep only the low 8 bits, e.g. FILTERNUM 256 becomes 0. nFileVersion is not read,
		/// and errors are logged and rethrown.
		/// </summary>
		public DBFilterNumEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try
			{
				UNITID = (byte)Convert.ToInt64(nUnitID);
				this.CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
				this.CH = (byte)Convert.ToInt64(dtRow["CH"]);
				this.FILTERNUM = (byte)Convert.ToInt64(dtRow["FILTERNUM"]);
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}
		#endregion

		#region IRequireFileIO メンバ

		/// <summary>
		/// ファイル読み込み
		/// </summary>
		/// <param name="ms">データベースファイル</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public override void Read(Stream ms, uint nFileVersion)
		{
			// Reads exactly 4 bytes; if the stream ends early, ReadByte throws
			// EndOfStreamException.
			BinaryReader br = new BinaryReader(ms);
			UNITID = br.ReadByte();
			this.CHAREA = br.ReadByte();
			this.CH = br.ReadByte();
			this.FILTERNUM = br.ReadByte();
		}

		/// <summary>
		/// インポート
		/// </summary>
		/// <param name="ms">データベースファイル</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		/// <param name="nDstUnitID">インポート先のユニットID</param>
		public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			Read(ms, nFileVersion);
			UNITID = (byte)nDstUnitID;
		}

		/// <summary>
		/// ファイル書き出し
		/// </summary>
		/// <param name="ms">データベースファイル</param>
		public override void Write(Stream ms)
		{
			// The order must stay in step with Read: unit, area, channel, filter number.
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(this.CHAREA);
			bw.Write(this.CH);
			bw.Write(this.FILTERNUM);
		}
		#endregion
	}
}
