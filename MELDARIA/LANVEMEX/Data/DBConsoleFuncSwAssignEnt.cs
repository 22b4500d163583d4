/*
 * Holds one console function-switch assignment and moves it between a DataRow from a saved
 * database and a binary stream. The row constructor calls Load, and Read, Import and Write handle
 * the binary form. Older file versions have no POSITION value, or only one byte of it, and Read
 * rewrites some old positions into the newer numbering. Write takes no version, so it always emits
 * the newest layout.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBConsoleFuncSwAssignEnt : DBEntity
	{
		public Byte UNITID;
		public Byte CONSOLEUNITID;
		public Byte SWNO;
		public Byte FUNCTION;
		public uint PARAMETER;
		public uint POSITION;

		public DBConsoleFuncSwAssignEnt() : base()
		{
		}
		// value取得用（これはすでに作成されたファイルの読み込みに利用されるので、バージョンの見直しは必要）
		public DBConsoleFuncSwAssignEnt(MELDARIA.LANVEMEX.Data.UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			// Any conversion failure is logged and then rethrown, so the caller still sees it.
			try
			{
				Load(nUnitID, dtRow, nFileVersion);
			}
			catch (Exception e)
			{
				MELDARIA.WPFHelper.LoggingHelper.ErrorLog(e);
				throw e;
			}
		}
		void Load(MELDARIA.LANVEMEX.Data.UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			// UNITID comes from the caller rather than the row.
			this.UNITID = (byte)Convert.ToInt64(nUnitID);
			this.CONSOLEUNITID = (Byte)Convert.ToInt64(dtRow["CONSOLEUNITID"]);
			this.SWNO = (Byte)Convert.ToInt64(dtRow["SWNO"]);
			this.FUNCTION = (Byte)Convert.ToInt64(dtRow["FUNCTION"]);
			this.PARAMETER = (uint)Convert.ToInt64(dtRow["PARAMETER"]);
			// Files at version 2 or lower have no POSITION column, so the position defaults to 0.
			if (nFileVersion > 2)
			{
				this.POSITION = (uint)Convert.ToInt64(dtRow["POSITION"]);
			}
			else
			{
				this.POSITION = 0U;
			}
			return;
		}
		public override void Read(System.IO.Stream ms, uint nFileVersion)
		{
			System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
			this.UNITID = br.ReadByte();
			this.CONSOLEUNITID = br.ReadByte();
			this.SWNO = br.ReadByte();
			this.FUNCTION = br.ReadByte();
			this.PARAMETER = br.ReadUInt32();
			// POSITION is absent up to version 2, one byte for versions 3 to 7, and four bytes
			// from version 8, matching what Write emits.
			if (nFileVersion > 2)
			{
				if (nFileVersion >= 8)
				{
					this.POSITION = br.ReadUInt32();
				}
				else
				{
					this.POSITION = br.ReadByte();
				}
			}
			else
			{
				this.POSITION = 0U;
			}
			// convert position
			if(nFileVersion < 9)
			{
				uint sw_card = POSITION & 0x000000FF;
				uint sw_panel = POSITION >> 16;
				if(sw_panel > 0 && sw_card == 0)
				{
					POSITION = ((sw_panel-1) << 16) | (sw_card + 8);
				}
			}

		}
		public override void Import(System.IO.Stream ms, uint nFileVersion, MELDARIA.LANVEMEX.Data.UnitIDType nDstUnitID)
		{
			this.Read(ms, nFileVersion);
			// Reading first and then overwriting UNITID lets a record saved for one unit be
			// imported into another.
			this.UNITID = (byte)nDstUnitID;
		}
		public override void Write(System.IO.Stream ms)
		{
			// The layout is four single bytes followed by two 32-bit values, 12 bytes in all,
			// which is the version 8 and later layout Read expects.
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(CONSOLEUNITID);
			bw.Write(SWNO);
			bw.Write(FUNCTION);
			bw.Write(PARAMETER);
			bw.Write(POSITION);
		}
	}
}
