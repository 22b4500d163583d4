/*
 * Carries one slot row (unit, physical slot and card code) as three bytes. It moves that row
 * between a DataRow, a binary stream and another unit.
 */
using System;
using System.Data;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Slot情報構造体
    /// </summary>
    public class DBSlotEnt : DBEntity
    {

        public byte UNITID;		//機番
        public byte PHYSICALNO;	//物理スロット番号

        public byte D2KCARD;

        public DBSlotEnt()
        { }
        /// <summary>
        /// Each value passes through Int64 and then a byte cast, which in the default unchecked
        /// context keeps the low 8 bits, so 300 becomes 44. Conversion errors are logged and
        /// rethrown.
        /// </summary>
        public DBSlotEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                this.UNITID = (byte)Convert.ToInt64(nUnitID);
                this.PHYSICALNO = (byte)Convert.ToInt64(dtRow["PHYSICALNO"]);
                this.D2KCARD = (byte)Convert.ToInt64(dtRow["D2KCARD"]);
            }
            catch (System.Exception e)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        /// <summary>
        /// Reads three bytes in the order Write emits them. The file version is not consulted.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader reader = new BinaryReader(ms);
            UNITID = reader.ReadByte();
            PHYSICALNO = reader.ReadByte();
            D2KCARD = reader.ReadByte();

        }
        /// <summary>
        /// Keeps the slot and card but assigns the record to the destination unit.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            UNITID = (byte)nDstUnitID;
        }
        /// <summary>
        /// Writes 3 bytes: UNITID, PHYSICALNO, D2KCARD.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(UNITID);
            writer.Write(PHYSICALNO);
            writer.Write(D2KCARD);
        }
    }

}
