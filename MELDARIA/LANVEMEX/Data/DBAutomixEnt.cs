/*
 * Flat per-channel record of automix settings, stored as bytes and 16-bit integers, used to move
 * channel data between `DBAutomixParam`, table rows and binary streams. `Write` and `Read` use the
 * same field order and widths, giving a fixed 22-byte record: 15 single-byte fields and 4 `Int16`
 * fields. `Import` reads a record and then changes its unit number to the destination unit.
 */
using System;
using System.IO;
using System.Data;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    [Serializable]
    public class DBAutomixEnt : DBEntity
    {
        #region Construct
        public DBAutomixEnt() { }
        /// <summary>
        /// The int fields of the parameter are narrowed by casts. In the default unchecked context,
        /// out-of-range values wrap instead of failing; for example, 256 becomes byte 0 and -1
        /// becomes 255.
        /// </summary>
        public DBAutomixEnt(UnitIDType nUnitID, int nChannel, DBAutomixParam param)
        {
            UNITID = (byte)nUnitID;
            CH = (byte)nChannel;
            ENABLED = (byte)(param.m_bEnabled ? 1 : 0);
            GROUPINGNO = (byte)param.m_nGroupingNo;
            AUTOMIXGROUP = (byte)param.m_nAutomixGroup;

            G_THRESH = (Int16)param.m_nGThresh;
            G_HYSTERESIS = (Int16)param.m_nGHysteresis;
            G_DEPTH = (Int16)param.m_nGDepth;
            G_HOLD = (byte)param.m_nGHold;
            G_ATTACK = (byte)param.m_nGAttack;
            G_RELEASE = (byte)param.m_nGRelease;
            G_ON = (byte)(param.m_bGOn ? 1 : 0);
            NOM_ON = (byte)(param.m_bNOMOn ? 1 : 0);

            D_PRIORITY = (byte)param.m_nDPriority;
            D_DEPTH = (Int16)param.m_nDDepth;
            D_ATTACK = (byte)param.m_nDAttack;
            D_RELEASE = (byte)param.m_nDRelease;
            D_ON = (byte)(param.m_bDOn ? 1 : 0);
        }

        public DBAutomixEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                UNITID = (Byte)nUnitID;
                // Each column is read as `Int64` and then cast down, so a large stored value wraps
                // the same way as in the constructor above.
                CH = (byte)Convert.ToInt64(dtRow["CH"]);
                ENABLED = (byte)Convert.ToInt64(dtRow["ENABLED"]);
                GROUPINGNO = (byte)Convert.ToInt64(dtRow["GROUPINGNO"]);
                AUTOMIXGROUP = (byte)Convert.ToInt64(dtRow["AUTOMIXGROUP"]);
                G_THRESH = (Int16)Convert.ToInt64(dtRow["G_THRESH"]);
                G_HYSTERESIS = (Int16)Convert.ToInt64(dtRow["G_HYSTERESIS"]);
                G_DEPTH = (Int16)Convert.ToInt64(dtRow["G_DEPTH"]);
                G_HOLD = (byte)Convert.ToInt64(dtRow["G_HOLD"]);
                G_ATTACK = (byte)Convert.ToInt64(dtRow["G_ATTACK"]);
                G_RELEASE = (byte)Convert.ToInt64(dtRow["G_RELEASE"]);
                G_ON = (byte)Convert.ToInt64(dtRow["G_ON"]);
                NOM_ON = (byte)Convert.ToInt64(dtRow["NOM_ON"]);
                D_PRIORITY = (byte)Convert.ToInt64(dtRow["D_PRIORITY"]);
                D_DEPTH = (Int16)Convert.ToInt64(dtRow["D_DEPTH"]);
                D_ATTACK = (byte)Convert.ToInt64(dtRow["D_ATTACK"]);
                D_RELEASE = (byte)Convert.ToInt64(dtRow["D_RELEASE"]);
                D_ON = (byte)Convert.ToInt64(dtRow["D_ON"]);
            }
            catch (Exception ex)
            {
                // The error is logged before it is thrown again, so a bad row is both recorded and
                // reported to the caller.
                LoggingHelper.ErrorLog(ex);
                throw ex;   // Helper Layer rethrow
            }
        }
        #endregion

        #region file I/O
        public override void Read(Stream ms, uint nFileVersion)
        {
            // The reader is not disposed, because disposing it would also close the caller's
            // stream, which still holds the following records.
            BinaryReader reader = new BinaryReader(ms);
            UNITID = reader.ReadByte();
            CH = reader.ReadByte();
            ENABLED = reader.ReadByte();
            GROUPINGNO = reader.ReadByte();
            AUTOMIXGROUP = reader.ReadByte();
            G_THRESH = reader.ReadInt16();
            G_HYSTERESIS = reader.ReadInt16();
            G_DEPTH = reader.ReadInt16();
            G_HOLD = reader.ReadByte();
            G_ATTACK = reader.ReadByte();
            G_RELEASE = reader.ReadByte();
            G_ON = reader.ReadByte();
            NOM_ON = reader.ReadByte();
            D_PRIORITY = reader.ReadByte();
            D_DEPTH = reader.ReadInt16();
            D_ATTACK = reader.ReadByte();
            D_RELEASE = reader.ReadByte();
            D_ON = reader.ReadByte();
        }

        /// <summary>
        /// Reads the record as stored, then replaces UNITID so the imported channel belongs to the
        /// destination unit.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            UNITID = (byte)nDstUnitID;
        }

        /// <summary>
        /// Order and widths must stay identical to `Read`. `BinaryWriter` writes each `Int16` as
        /// two little-endian bytes and each byte as one, giving 22 bytes per record.
        /// </summary>
        public override void Write(System.IO.Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(UNITID);
            writer.Write(CH);
            writer.Write(ENABLED);
            writer.Write(GROUPINGNO);
            writer.Write(AUTOMIXGROUP);
            writer.Write(G_THRESH);
            writer.Write(G_HYSTERESIS);
            writer.Write(G_DEPTH);
            writer.Write(G_HOLD);
            writer.Write(G_ATTACK);
            writer.Write(G_RELEASE);
            writer.Write(G_ON);
            writer.Write(NOM_ON);
            writer.Write(D_PRIORITY);
            writer.Write(D_DEPTH);
            writer.Write(D_ATTACK);
            writer.Write(D_RELEASE);
            writer.Write(D_ON);
        }
        #endregion

        #region Attribute
        public byte UNITID;
        public byte CH;
        public byte ENABLED;
        public byte GROUPINGNO;
        public byte AUTOMIXGROUP;
        public Int16 G_THRESH;
        public Int16 G_HYSTERESIS;
        public Int16 G_DEPTH;
        public byte G_HOLD;
        public byte G_ATTACK;
        public byte G_RELEASE;
        public byte G_ON;
        public byte NOM_ON;
        public byte D_PRIORITY;
        public Int16 D_DEPTH;
        public byte D_ATTACK;
        public byte D_RELEASE;
        public byte D_ON;
        #endregion

    }
}
