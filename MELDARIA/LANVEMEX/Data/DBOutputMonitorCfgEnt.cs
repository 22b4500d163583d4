/*
 * Holds one monitor configuration row as four bytes and carries it between a DataRow and a binary
 * stream. Read and Write share one field order, and Import reassigns the record to another unit.
 */
using System;
using System.Data;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBOutputMonitorCfgEnt : DBEntity
    {
        public byte UNITID;
        public byte TARGETUNITID;
        public byte PHYSICALNO;
        public byte OFFSETNO;
        public DBOutputMonitorCfgEnt()
        {
        }

        /// <param name="nUnitID"></param>
        /// <param name="dtRow"></param>
        /// <param name="nFileVersion"></param>
        /// <exception cref="System.Exception"></exception>
        public DBOutputMonitorCfgEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                this.UNITID = (byte)Convert.ToInt64(nUnitID);
                // Each value goes through Int64 and is then narrowed to byte, keeping the low 8
                // bits, so values above 255 wrap. Conversion errors are logged and rethrown.
                this.TARGETUNITID = (byte)Convert.ToInt64(dtRow["TARGETUNITID"]);
                this.PHYSICALNO = (byte)Convert.ToInt64(dtRow["PHYSICALNO"]);
                this.OFFSETNO = (byte)Convert.ToInt64(dtRow["OFFSETNO"]);
            }
            catch (Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }

        }

        public override void Read(System.IO.Stream ms, uint nFileVersion)
        {
            System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
            this.UNITID = br.ReadByte();
            this.TARGETUNITID = br.ReadByte();
            this.PHYSICALNO = br.ReadByte();
            this.OFFSETNO = br.ReadByte();
        }

        public override void Import(System.IO.Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            this.Read(ms, nFileVersion);
            // Only UNITID is replaced; the target unit, physical number and offset read from the
            // stream are kept.
            this.UNITID = (byte)nDstUnitID;
        }

        public override void Write(System.IO.Stream ms)
        {
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
            // Four single-byte fields in the order Read expects: UNITID, TARGETUNITID, PHYSICALNO,
            // OFFSETNO.
            bw.Write(this.UNITID);
            bw.Write(this.TARGETUNITID);
            bw.Write(this.PHYSICALNO);
            bw.Write(this.OFFSETNO);
        }
    }
}
