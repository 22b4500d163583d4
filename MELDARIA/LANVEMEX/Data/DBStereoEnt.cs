using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// ステレオ設定をバイナリ化して取り扱う型です。
	/// </summary>
	public class DBStereoEnt : DBEntity
	{
		/// <summary>
		/// The binary layout is four bytes in this order. Read and Write have to keep it.
		/// </summary>
		public byte UNITID;
		public byte CHAREA;
		public byte CH;
		public byte STEREO;

		public DBStereoEnt()
		{
			// 何もしない
		}

		/// <summary>Initializes a new instance of the <see cref="DBStereoEnt"/> class.</summary>
		/// <param name="nUnitID">The n unit ID.</param>
		/// <param name="dtRow">The DtRow.</param>
		/// <param name="nFileVersion">The n file version.</param>
		public DBStereoEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try {
				UNITID = (byte)(long)nUnitID;
				// Values outside 0 to 255 are cut to their low byte by the unchecked cast.
				this.CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
				CH = (byte)Convert.ToInt64(dtRow["CH"]);
				STEREO = (byte)Convert.ToInt64(dtRow["STEREO"]);
			}
			catch (Exception e) {
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		#region ByteAccess メンバ

		/// <summary>バイナリファイル読み込み</summary>
		/// <param name="ms">バイナリファイルストリーム</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public override void Read(System.IO.Stream ms, uint nFileVersion)
		{
			BinaryReader reader = new BinaryReader(ms);

			UNITID = reader.ReadByte();
			CHAREA = reader.ReadByte();
			CH = reader.ReadByte();
			STEREO = reader.ReadByte();
		}

		/// <summary>バイナリの読み込み処理</summary>
		/// <param name="ms">バイナリフォーマットのデータストリーム</param>
		/// <param name="nFileVersion">対象データのバージョン</param>
		/// <param name="nDstUnitID">対象データのバージョン</param>
		public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			this.Read(ms, nFileVersion);
			// The unit ID read from the stream is overwritten with the target unit.
			UNITID = (byte)nDstUnitID;
		}

		/// <summary>バイナリファイル書き込み</summary>
		/// <param name="ms">バイナリファイルストリーム</param>
		public override void Write(System.IO.Stream ms)
		{
			// The writer is left undisposed so the caller's stream stays open for the next
			// entries.
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write(UNITID);
			writer.Write(CHAREA);
			writer.Write(CH);
			writer.Write(STEREO);
		}

		#endregion
	}
}
