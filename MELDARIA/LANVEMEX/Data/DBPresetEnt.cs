/*
 * Holds one preset memory record: unit ID, memory number, 20 name codes, and crossfade and
 * power-on memory values. It moves the record between a DataRow and a binary stream. Write always
 * emits 46 bytes: 1 + 1 bytes, twenty 2-byte UInt16 name codes (40 bytes), then two 2-byte Int16
 * values (4 bytes). Read follows that layout for file version 6 and later, but reads the name as
 * 20 characters for older files. Import reads a record and then forces the unit ID to the
 * destination unit.
 */
using System;
using System.Data;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    class DBPresetEnt : DBEntity
    {
        public byte UNITID = 0;
        public byte MEMORYNO = 0;
        /// <summary>
        /// Always 20 entries; Load, Read and Write each index or emit exactly that many.
        /// </summary>
        public ushort[] NAMEDATA = new ushort[20];
        public short CROSSFADE = 0;
        public short POWERONMEMORY = 0;


        public DBPresetEnt() { }

        public DBPresetEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                Load(nUnitID, dtRow, nFileVersion);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private void Load(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            // バイナリにはユニットＩＤというパラメータもあるため
            // 必要なユニットＩＤをここでセットする
            UNITID = (byte)Convert.ToInt64(nUnitID);

            MEMORYNO = (byte)Convert.ToInt64(dtRow["MEMORYNO"]);

            // The bound is DBPresetInfo.aryNameTag.Length, which has 20 entries and so matches the
            // NAMEDATA size.
            for (int i = 0; i < DBPresetInfo.aryNameTag.Length; i++)
            {
                NAMEDATA[i] = Convert.ToUInt16(dtRow[DBPresetInfo.aryNameTag[i]]);
            }

            CROSSFADE = (short)Convert.ToInt64(dtRow["CROSSFADE"]);
            POWERONMEMORY = (short)Convert.ToInt64(dtRow["POWERONMEMORY"]);
        }

        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader reader = new BinaryReader(ms);

            UNITID = reader.ReadByte();
            MEMORYNO = reader.ReadByte();

            if (nFileVersion >= 6)
            {
                /* 名前列の文字コードをバイナリデータと同じにする*/
                for (int i = 0; i < 20; i++)
                {
                    // BinaryReader reads each code as a little-endian UInt16, two bytes each, 40
                    // bytes for the whole name.
                    NAMEDATA[i] = reader.ReadUInt16();
                }
            }
            else
            {
                /* 名前列の文字コードをバイナリデータと同じにするため、UInt16として読み込む*/
                char[] cArray = reader.ReadChars(20);
                // ReadChars decodes with the reader's encoding, UTF-8 by default, so the bytes
                // consumed depend on the characters; each char's code value becomes the stored
                // UInt16.
                for (int i = 0; i < 20; i++)
                {
                    NAMEDATA[i] = (UInt16)cArray[i];

                }
            }

            CROSSFADE = reader.ReadInt16();
            POWERONMEMORY = reader.ReadInt16();
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            // The unit ID read from the stream is replaced, so the record belongs to nDstUnitID
            // afterwards.
            Read(ms, nFileVersion);

            // バイナリにはユニットＩＤというパラメータもあるため
            // 必要なユニットＩＤをここでセットする
            UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            BinaryWriter writer = new BinaryWriter(ms);

            writer.Write(UNITID);
            writer.Write(MEMORYNO);

            // All of NAMEDATA is written, so the output always has the version-6 name layout,
            // whatever version the record was read from.
            foreach (var n in NAMEDATA)
            {
                writer.Write(n);
            }

            writer.Write(CROSSFADE);
            writer.Write(POWERONMEMORY);
        }
    }
}
