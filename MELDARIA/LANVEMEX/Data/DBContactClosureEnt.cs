/*
 * Holds one contact-closure row as ten bytes and converts it from a database row or a binary
 * stream, and back. Read and Write use one fixed field order, UNITID first and SELECTION last. For
 * file versions below 6 no processor value is read and PROCESSORID is set to 1. Import reads like
 * Read, then moves the record to the destination unit.
 */
using System;
using System.Data;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBContactClosureEnt : DBEntity
    {
        public byte UNITID;
        public byte PROCESSORID;
        public byte PHYSICALNO;
        public byte INOUT;
        public byte CH;
        public byte FUNCTION;
        public byte PARAMETER;
        public byte CONTROL;
        public byte POSITION;
        public byte SELECTION;

        public DBContactClosureEnt()
        {
        }
        /// <summary>
        /// A conversion failure is logged and then rethrown to the caller.
        /// </summary>
        public DBContactClosureEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                Load(nUnitID, dtRow, nFileVersion);
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        void Load(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            // The unit comes from the argument, never from the row.
            UNITID = (byte)Convert.ToInt64(nUnitID);
            if (nFileVersion >= 6)
            {
                // From version 6 on, a missing or unconvertible PROCESSORID falls back to 1
                // instead of failing, while the remaining columns throw on a bad value.
                try
                {
                    PROCESSORID = (byte)Convert.ToInt64(dtRow["PROCESSORID"]);
                }
                catch (Exception)
                {
                    PROCESSORID = 1;
                }
            }
            else
            {
                PROCESSORID = 1;
            }
            PHYSICALNO = (byte)Convert.ToInt64(dtRow["PHYSICALNO"]);
            INOUT = (byte)Convert.ToInt64(dtRow["INOUT"]);
            CH = (byte)Convert.ToInt64(dtRow["CH"]);
            FUNCTION = (byte)Convert.ToInt64(dtRow["FUNCTION"]);
            PARAMETER = (byte)Convert.ToInt64(dtRow["PARAMETER"]);
            CONTROL = (byte)Convert.ToInt64(dtRow["CONTROL"]);
            POSITION = (byte)Convert.ToInt64(dtRow["POSITION"]);
            SELECTION = (byte)Convert.ToInt64(dtRow["SELECTION"]);
        }

        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader br = new BinaryReader(ms);
            UNITID = br.ReadByte();
            // Version 6 and later records are ten bytes with PROCESSORID second; older ones are
            // nine bytes.
            if (nFileVersion >= 6)
            {
                PROCESSORID = br.ReadByte();
            }
            else
            {
                PROCESSORID = 1;
            }
            PHYSICALNO = br.ReadByte();
            INOUT = br.ReadByte();
            CH = br.ReadByte();
            FUNCTION = br.ReadByte();
            PARAMETER = br.ReadByte();
            CONTROL = br.ReadByte();
            POSITION = br.ReadByte();
            SELECTION = br.ReadByte();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // Overwrites the unit read from the stream, so the record lands in the destination
            // unit.
            UNITID = (byte)nDstUnitID;
        }

        /// <summary>
        /// Always writes the ten-byte version 6 layout, including PROCESSORID.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(PROCESSORID);
            bw.Write(PHYSICALNO);
            bw.Write(INOUT);
            bw.Write(CH);
            bw.Write(FUNCTION);
            bw.Write(PARAMETER);
            bw.Write(CONTROL);
            bw.Write(POSITION);
            bw.Write(SELECTION);
        }
    }
}
