/*
 * Holds one fader-module assignment as five byte fields: unit, physical number, target position,
 * channel area and channel. It can be filled from a data row, with the unit given by the caller,
 * or from a stream. Write emits the same five bytes in the order Read consumes them, so the two
 * stay in step.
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
	/// アサイン先テーブルエンティティ
	/// </summary>
	public class DBFaderModuleAssignEnt : DBEntity
	{
		#region メンバ変数
		/// <summary>
		/// Every field is a single byte, so one record takes 5 bytes in the stream.
		/// </summary>
		public byte UNITID;
		public byte PHYSICALNO;
		public byte TARGETPOSITION;
		public byte CHAREA;
		public byte CH;
		#endregion
		#region コンストラクタ
		public DBFaderModuleAssignEnt()
		{
		}

		/// <summary>
		/// Casts to byte in the default unchecked context keep only the low 8 bits, e.g. 300
		/// becomes 44. nFileVersion is not read, and conversion errors are logged and rethrown.
		/// </summary>
		public DBFaderModuleAssignEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try
			{
				UNITID = (byte)Convert.ToInt64(nUnitID);
				this.PHYSICALNO = (byte)Convert.ToInt64(dtRow["PHYSICALNO"]);
				this.TARGETPOSITION = (byte)Convert.ToInt64(dtRow["TARGETPOSITION"]);
				this.CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
				this.CH = (byte)Convert.ToInt64(dtRow["CH"]);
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
			BinaryReader br = new BinaryReader(ms);
			UNITID = br.ReadByte();
			this.PHYSICALNO = br.ReadByte();
			this.TARGETPOSITION = br.ReadByte();
			this.CHAREA = br.ReadByte();
			this.CH = br.ReadByte();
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
			// Replaces the unit read from the stream with the destination unit, so a record can be
			// moved to another unit.
			UNITID = (byte)nDstUnitID;
		}

		/// <summary>
		/// ファイル書き出し
		/// </summary>
		/// <param name="ms">データベースファイル</param>
		public override void Write(Stream ms)
		{
			// The byte order here must match Read; the writer stays over the caller's stream.
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(this.PHYSICALNO);
			bw.Write(this.TARGETPOSITION);
			bw.Write(this.CHAREA);
			bw.Write(this.CH);
		}
		#endregion
	}
}
