/*
 * Holds a sub-input channel's link-enable flag, fader on/off state and fader level in two forms:
 * an in-memory parameter object and a serializable entity of bytes and a short. Parameters can be
 * built from a DataRow or an entity. An entity can be built from parameters, a DataRow or a
 * stream. Verify compares the fader settings with a value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBSubInFaderParam
    {
        public bool m_bEnabled;			//チャンネルリンク許可
        public bool		m_bFaderOn;		//フェーダON
        public int		m_nFader;		//fader

        /// <summary>
        /// New parameters start with the fader on at level -2048.
        /// </summary>
        public DBSubInFaderParam(bool bEnabled)
        {
            m_bEnabled = bEnabled;
            m_nFader = -2048;
            m_bFaderOn = true;
        }
        public DBSubInFaderParam(DataRow dr)
        {
            // Any non-zero stored value counts as true.
            m_bEnabled = (Convert.ToInt32(dr["ENABLED"]) == 0) ? false : true;
            m_bFaderOn = (Convert.ToInt32(dr["FADERON"]) == 0) ? false : true;
            m_nFader = Convert.ToInt32(dr["FADER"]);

        }
        public DBSubInFaderParam(DBSubInFaderEnt entity)
        {
            m_bEnabled = (entity.ENABLED == 0) ? false : true;
            m_bFaderOn = (entity.FADERON == 0) ? false : true;
            // FADER is a short, so the value always fits an int.
            m_nFader = (int)Convert.ToInt64(entity.FADER);
        }

        /// <summary>
        /// Compares only FADERON and FADER, so ENABLED is not checked. Both keys must be present,
        /// or the lookup throws KeyNotFoundException. For example, FADERON=1 and FADER=-2048 match
        /// a newly constructed parameter.
        /// </summary>
        public bool Verify(Dictionary<string, object> dicParam)
        {
            if (m_bFaderOn != (Convert.ToInt32(dicParam["FADERON"]) != 0)) { return false; }
            if (m_nFader != Convert.ToInt32(dicParam["FADER"])) { return false; }
            return true;
        }


    }

    [System.Serializable]
    public class DBSubInFaderEnt : DBEntity
    {
        public byte		UNITID;		//機番
        public byte		CH;			//マイク入力チャンネル番号
        public byte     ENABLED;
        public byte     FADERON;
        /// <summary>
        /// Stored in 16 bits, so the int fader from a parameter object is narrowed on the way in.
        /// </summary>
        public short    FADER;

        public DBSubInFaderEnt()
        { }

        public DBSubInFaderEnt(UnitIDType nUnitID, int nChannel, DBSubInFaderParam param)
        {
            this.UNITID = (byte)nUnitID;
            this.CH = (byte)nChannel;
            this.ENABLED = (byte)(param.m_bEnabled ? 1 : 0);
            this.FADERON = (byte)(param.m_bFaderOn ? 1 : 0);
            // The cast keeps the low 16 bits. -2048 fits unchanged.
            this.FADER = (short)param.m_nFader;
        }


        public DBSubInFaderEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // Conversion errors are logged and rethrown.
                this.UNITID = (byte)Convert.ToInt64(nUnitID);
                this.CH = (byte)Convert.ToInt64(dtRow["CH"]);
                this.ENABLED = (byte)Convert.ToInt64(dtRow["ENABLED"]);
                this.FADERON = (byte)Convert.ToInt64(dtRow["FADERON"]);
                this.FADER = (short)Convert.ToInt64(dtRow["FADER"]);
            }
            catch (System.Exception e)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        /// <summary>
        /// Reads 6 bytes in Write's order: four single bytes, then a little-endian Int16.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader reader = new BinaryReader(ms);
            UNITID = reader.ReadByte();
            CH = reader.ReadByte();
            ENABLED = reader.ReadByte();
            FADERON = reader.ReadByte();
            FADER = reader.ReadInt16();

        }
        /// <summary>
        /// Keeps the channel and fader settings but assigns the record to the destination unit.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion , UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(UNITID);
            writer.Write(CH);
            writer.Write(ENABLED);
            writer.Write(FADERON);
            // BinaryWriter writes the short as two little-endian bytes, giving a 6-byte record.
            writer.Write(FADER);
        }
    }
}
