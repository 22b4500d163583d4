/*
 * Holds one bus-number record and moves it between a DataRow and a binary stream as two bytes,
 * unit ID then bus number. Read and Write use that same two-byte layout. Import reads a record and
 * then replaces its unit ID with the destination unit.
 */
using System;
using System.Data;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBAudioBusEnt : DBEntity
    {
        public byte UNITID = 0;
        public byte BUSNUM = 0;

        public DBAudioBusEnt() { }

        public DBAudioBusEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // バイナリにはユニットＩＤというパラメータもあるため
                // 必要なユニットＩＤをここでセットする
                UNITID = (byte)Convert.ToInt64(nUnitID);
                // The stored BUSNUM passes through Int64 before the narrowing cast to byte, so any
                // integer column type is accepted.
                BUSNUM = (byte)Convert.ToInt64(dtRow["BUSNUM"]);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader reader = new BinaryReader(ms);

            UNITID = reader.ReadByte();
            BUSNUM = reader.ReadByte();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            // The unit ID read from the stream is overwritten, so imported data always lands on
            // nDstUnitID.
            Read(ms, nFileVersion);

            // バイナリにはユニットＩＤというパラメータもあるため
            // 必要なユニットＩＤをここでセットする
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);

            writer.Write(UNITID);
            writer.Write(BUSNUM);
        }
    }
}
