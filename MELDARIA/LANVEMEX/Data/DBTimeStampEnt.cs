/*
 * Serializes one timestamp record as a unit-ID byte followed by eight timestamp bytes, nine bytes
 * in all, through Read, Write and Import; DBParamTimeStamp builds it from its in-memory parameter
 * or from a table row.
 */
using System;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// タイムスタンプ用エンティティ
    /// </summary>
    public class DBTimeStampEnt : DBEntity
    {
        // UNITID
        public byte UNITID;
        public byte[] aryTS = new byte[8];    // タイムスタンプ

        public DBTimeStampEnt() { } // Stream.Writeのためにpublicにしておく。

        public DBTimeStampEnt(UnitIDType nUnitID, DBTimeStampParam param)
        {
            // データベースに合うように型変換
            this.UNITID = Convert.ToByte(nUnitID);
            aryTS = new byte[8];
            if (aryTS != null)
            {
                param.m_aryTS.CopyTo(aryTS, 0);
            }
        }


        public DBTimeStampEnt(UnitIDType nUnitID, System.Data.DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // データベースに合うように型変換
                this.UNITID = Convert.ToByte(nUnitID);
                aryTS = DBParamTimeStamp.GetBytes(dtRow);

            }
            catch (Exception ex)
            {
                // The failure is logged before it is rethrown to the caller.
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }


        /// <summary>
        /// ストリームから読み込む
        /// </summary>
        /// <param name="ms"></param>
        public override void Read(Stream ms, uint nFileVersion)
        {
            var br = new BinaryReader(ms);

            UNITID = br.ReadByte();
            // ReadBytes may return fewer than eight bytes at the end of the stream, which leaves a
            // shorter array.
            aryTS = br.ReadBytes(aryTS.Length);
        }

        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            // The unit ID read from the stream is replaced with the destination unit.
            this.UNITID = (byte)nDstUnitID;
        }

        public override void Write(Stream ms)
        {
            var bw = new BinaryWriter(ms);
            bw.Write(UNITID);
            bw.Write(aryTS);
        }
    }
}
