/*
 * Holds one console knob row as four bytes and moves it between a DataRow and a binary stream.
 * Read and Write use the same field order, and Import reads a record and then assigns it to a
 * different unit.
 */
using System;
using System.IO;
using System.Data;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ConsoleKnob   parameter
    /// </summary>
    public class DBConsoleKnobEnt : DBEntity
    {
        
        public byte UNITID;
        public byte CONSOLEUNITID;
       public byte POSITION;
        public byte KNOBCOLOR;

        public DBConsoleKnobEnt()
        {
        }

        /// <param name="nUnitID"></param>
        /// <param name="dtRow"></param>
        /// <param name="nFileVersion"></param>
        /// <exception cref="System.Exception"></exception>
        public DBConsoleKnobEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                this.UNITID = (byte)Convert.ToInt64(nUnitID);
                // Each column is converted to Int64 and then narrowed to byte, which in an
                // unchecked context keeps only the low 8 bits, so 300 would become 44. A DBNull
                // column makes Convert throw, and that exception is logged and rethrown.
                this.CONSOLEUNITID = (byte)Convert.ToInt64(dtRow["CONSOLEUNITID"]);
                this.POSITION = (byte)Convert.ToInt64(dtRow["POSITION"]);
                this.KNOBCOLOR = (byte)Convert.ToInt64(dtRow["KNOBCOLOR"]);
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
            this.CONSOLEUNITID = br.ReadByte();
            this.POSITION = br.ReadByte();
            this.KNOBCOLOR = br.ReadByte();
        }

        public override void Import(System.IO.Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            this.Read(ms, nFileVersion);
            // Only the unit read from the stream is replaced by the destination unit; the other
            // three bytes are kept.
            this.UNITID = (byte)nDstUnitID;
        }

        public override void Write(System.IO.Stream ms)
        {
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
            // Record layout is UNITID, CONSOLEUNITID, POSITION, KNOBCOLOR, one byte each, matching
            // Read.
            bw.Write(this.UNITID);
            bw.Write(this.CONSOLEUNITID);
            bw.Write(this.POSITION);
            bw.Write(this.KNOBCOLOR);
        }
    }
}
