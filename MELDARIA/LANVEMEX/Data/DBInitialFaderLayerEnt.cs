/*
 * Holds one initial fader layer record for a unit and console, built from a saved DataRow or read
 * from and written to a fixed three-byte layout. The byte layout ignores the file version. Import
 * reads a record and then moves it to the destination unit.
 */
using System;
using System.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBInitialFaderLayerEnt : DBEntity
	{
		public Byte UNITID;
		public Byte CONSOLEUNITID;
		public Byte INITIALFADERLAYER;

		public DBInitialFaderLayerEnt() : base() { }
		// value取得用（これはすでに作成されたファイルの読み込みに利用されるので、バージョンの見直しは必要）
		public DBInitialFaderLayerEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion) : base()
		{
			try
			{
				// UNITID comes from the caller and not from the row.
				UNITID = (Byte)Convert.ToInt64(nUnitID);
				CONSOLEUNITID = (Byte)Convert.ToInt64(dtRow[Dc.CONSOLEUNITID]);
				INITIALFADERLAYER = (Byte)Convert.ToInt64(dtRow[Dc.INITIALFADERLAYER]);
			}
			catch (Exception e)
			{
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}
		// dat読み込み用
		public override void Read(System.IO.Stream ms, uint nFileVersion)
		{
			System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
			UNITID = br.ReadByte();
			CONSOLEUNITID = br.ReadByte();
			// The fields are read in the same order that Write writes them.
			INITIALFADERLAYER = br.ReadByte();
		}

		public override void Import(System.IO.Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			this.Read(ms, nFileVersion);
			UNITID = (byte)nDstUnitID;
		}

		// dat書き込み用
		public override void Write(System.IO.Stream ms)
		{
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(CONSOLEUNITID);
			bw.Write(INITIALFADERLAYER);
		}
	}

}
