/*
 * DBEQParam is an int-based working copy of one EQ band's settings. It is built from explicit
 * values, a database row or a DBEQEnt, and Verify compares it with column-keyed dictionaries.
 * DBEQEnt is the packed record of the same band plus its unit, channel area, channel and offset.
 * It is filled from a DBEQParam or a DataRow, and it is read from or written to a binary stream in
 * one fixed field order. Going from DBEQParam to DBEQEnt narrows each int to byte, or to short for
 * gain, so only in-range values survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// EQ Band Space Parameter
    /// </summary>
    public class DBEQParam
    {
        public BOXTYPE m_nBoxNo;

        public int m_nGroupingNo;

        public int m_nChOffset;

        public int m_nCombinationNum;

        public int m_nEOrder;

        public int m_nFilterType;

        public bool m_bEQOn;

        public int m_nFreq;

        public int m_nGain;

        /// <summary>
        /// Q Index
        /// </summary>
        public int m_nQIndex;

        public int m_nAlphIndex;

        public DBEQParam()
        {
        }

        /// <summary>
        /// Leaves grouping number, channel offset, combination number, gain and alpha index at 0.
        /// </summary>
        public DBEQParam(
            BOXTYPE nBoxNo,
            int nEOrder,
            int nFilterType,
            int nFreq,
            int nQIndex,
            bool bEQOn)
        {
            this.m_nBoxNo = nBoxNo;
            this.m_nEOrder = nEOrder;
            this.m_nFilterType = nFilterType;
            this.m_nFreq = nFreq;
            this.m_nQIndex = nQIndex;
            this.m_bEQOn = bEQOn;
        }

        /// <summary>
        /// Sets every setting except grouping number and gain, which stay 0.
        /// </summary>
        public DBEQParam(
            BOXTYPE nBoxNo,
            int nChOffset,
            int nCombinationNum,
            int nEOrder,
            int nFilterType,
            int nFreq,
            int nQIndex,
            int nAlphaIndex,
            bool bEQOn)
        {
            this.m_nBoxNo = nBoxNo;
            this.m_nChOffset = nChOffset;
            this.m_nCombinationNum = nCombinationNum;
            this.m_nEOrder = nEOrder;
            this.m_nFilterType = nFilterType;
            this.m_nFreq = nFreq;
            this.m_nQIndex = nQIndex;
            this.m_nAlphIndex = nAlphaIndex;
            this.m_bEQOn = bEQOn;
        }

        /// <summary>
        /// Expects all eleven columns named here; a missing column makes the DataRow indexer throw.
        /// EQON counts as on for any nonzero value, so 1 and 2 both enable the band.
        /// </summary>
        public DBEQParam(DataRow dr)
        {
            this.m_nBoxNo = (BOXTYPE)Convert.ToInt32(dr["BOXNO"]);
            this.m_nGroupingNo = Convert.ToInt32(dr["GROUPINGNO"]);
            this.m_nChOffset = Convert.ToInt32(dr["CHOFFSET"]);
            this.m_nCombinationNum = Convert.ToInt32(dr["COMBINATIONNUM"]);
            this.m_nEOrder = Convert.ToInt32(dr["EORDER"]);
            this.m_nFilterType = Convert.ToInt32(dr["FILTERTYPE"]);
            this.m_bEQOn = (Convert.ToInt32(dr["EQON"]) == 0 ? false : true);
            this.m_nFreq = Convert.ToInt32(dr["FREQ"]);
            this.m_nGain = Convert.ToInt32(dr["GAIN"]);
            this.m_nQIndex = Convert.ToInt32(dr["QINDEX"]);
            this.m_nAlphIndex = Convert.ToInt32(dr["ALPHAINDEX"]);
        }

        /// <summary>
        /// Widens the entity's bytes and its short back to int. GAIN keeps its sign, so a stored
        /// -120 comes back as -120.
        /// </summary>
        public DBEQParam(DBEQEnt entity)
        {
            this.m_nBoxNo = (BOXTYPE)Convert.ToInt64(entity.BOXNO);
            this.m_nGroupingNo = (int)Convert.ToInt64(entity.GROUPINGNO);
            this.m_nChOffset = (int)Convert.ToInt64(entity.CHOFFSET);
            this.m_nCombinationNum = (int)Convert.ToInt64(entity.COMBINATIONNUM);
            this.m_nEOrder = (int)Convert.ToInt64(entity.EORDER);
            this.m_nFilterType = (int)Convert.ToInt64(entity.FILTERTYPE);
            this.m_bEQOn = (entity.EQON == 0 ? false : true);

            this.m_nFreq = (int)Convert.ToInt64(entity.FREQ);
            this.m_nGain = (int)Convert.ToInt64(entity.GAIN);
            this.m_nQIndex = (int)Convert.ToInt64(entity.QINDEX);
            this.m_nAlphIndex = (int)Convert.ToInt64(entity.ALPHAINDEX);
        }

        /// <summary>
        /// Copies only the band settings; the target's box number, channel offset, combination
        /// number and order stay as they were.
        /// </summary>
        public void CopyTo(DBEQParam param)
        {
            param.m_nGroupingNo = this.m_nGroupingNo;
            param.m_nFilterType = this.m_nFilterType;
            param.m_bEQOn = this.m_bEQOn;
            param.m_nFreq = this.m_nFreq;
            param.m_nGain = this.m_nGain;
            param.m_nQIndex = this.m_nQIndex;
            param.m_nAlphIndex = this.m_nAlphIndex;
        }

        /// <summary>
        /// Compares filter type, on state, frequency, gain, Q index and alpha index with the
        /// dictionary, and returns false at the first difference. A missing key throws
        /// KeyNotFoundException. EQON is compared as on or off, so a stored 2 matches m_bEQOn true.
        /// </summary>
        public bool Verify(Dictionary<string, Object> dicParam)
        {
            if (this.m_nFilterType != Convert.ToInt32(dicParam["FILTERTYPE"]))
            {
                return false;
            }
            if (this.m_bEQOn != (Convert.ToInt32(dicParam["EQON"]) == 0 ? false : true))
            {
                return false;
            }
            if (this.m_nFreq != Convert.ToInt32(dicParam["FREQ"]))
            {
                return false;
            }
            if (this.m_nGain != Convert.ToInt32(dicParam["GAIN"]))
            {
                return false;
            }
            if (this.m_nQIndex != Convert.ToInt32(dicParam["QINDEX"]))
            {
                return false;
            }
            if (this.m_nAlphIndex != Convert.ToInt32(dicParam["ALPHAINDEX"]))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// EQ Band   parameter
    /// </summary>
    [Serializable]
    public class DBEQEnt : DBEntity
    {
        public byte UNITID;
        public byte CHAREA;
        public byte CH;
        public byte OFFSET;
        public byte BOXNO;
        public byte GROUPINGNO;
        public byte CHOFFSET;
        public byte COMBINATIONNUM;
        public byte EORDER;
        public byte FILTERTYPE;
        public byte EQON;
        /// <summary>
        /// FREQ is the only 4-byte field and GAIN the only 2-byte one; every other field is a
        /// single byte, which makes a 19-byte record.
        /// </summary>
        public int FREQ;
        public short GAIN;
        /// <summary>
        /// Q Index
        /// </summary>
        public byte QINDEX;
        public byte ALPHAINDEX;

        public DBEQEnt()
        {
        }

        /// <summary>
        /// Narrowing casts keep the low bits of out-of-range values, so a gain of 40000 becomes
        /// -25536. FREQ stays whole because it is an int.
        /// </summary>
        public DBEQEnt(UnitIDType nUnitID, CHAREA nChArea, int nChannel, int nOffset, DBEQParam param)
        {
            this.UNITID = (byte)nUnitID;
            this.CHAREA = (byte)nChArea;
            this.CH = (byte)nChannel;
            this.OFFSET = (byte)nOffset;
            this.BOXNO = (byte)param.m_nBoxNo;
            this.GROUPINGNO = (byte)param.m_nGroupingNo;
            this.CHOFFSET = (byte)param.m_nChOffset;
            this.COMBINATIONNUM = (byte)param.m_nCombinationNum;
            this.EORDER = (byte)param.m_nEOrder;
            this.FILTERTYPE = (byte)param.m_nFilterType;
            this.EQON = (byte)(param.m_bEQOn ? 1 : 0);
            this.FREQ = param.m_nFreq;
            this.GAIN = (short)param.m_nGain;
            this.QINDEX = (byte)param.m_nQIndex;
            this.ALPHAINDEX = (byte)param.m_nAlphIndex;
        }

        /// <exception cref="System.Exception"></exception>
        public DBEQEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // Every column passes through Int64 before it is narrowed. Failures such as a
                // missing or DBNull column are logged and rethrown.
                this.UNITID = (byte)Convert.ToInt64(nUnitID);
                this.CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
                this.CH = (byte)Convert.ToInt64(dtRow["CH"]);
                this.OFFSET = (byte)Convert.ToInt64(dtRow["OFFSET"]);
                this.BOXNO = (byte)Convert.ToInt64(dtRow["BOXNO"]);
                this.GROUPINGNO = (byte)Convert.ToInt64(dtRow["GROUPINGNO"]);
                this.CHOFFSET = (byte)Convert.ToInt64(dtRow["CHOFFSET"]);
                this.COMBINATIONNUM = (byte)Convert.ToInt64(dtRow["COMBINATIONNUM"]);
                this.EORDER = (byte)Convert.ToInt64(dtRow["EORDER"]);
                this.FILTERTYPE = (byte)Convert.ToInt64(dtRow["FILTERTYPE"]);
                this.EQON = (byte)Convert.ToInt64(dtRow["EQON"]);
                this.FREQ = (int)Convert.ToInt64(dtRow["FREQ"]);
                this.GAIN = (short)Convert.ToInt64(dtRow["GAIN"]);
                this.QINDEX = (byte)Convert.ToInt64(dtRow["QINDEX"]);
                this.ALPHAINDEX = (byte)Convert.ToInt64(dtRow["ALPHAINDEX"]);

            }
            catch (Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public override void Read(System.IO.Stream ms, uint nFileVersion)
        {

            // Reads the fields in exactly the order Write emits them. The record carries no length
            // or version field, and the layout is the same for every nFileVersion.
            System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
            this.UNITID = br.ReadByte();
            this.CHAREA = br.ReadByte();
            this.CH = br.ReadByte();
            this.OFFSET = br.ReadByte();
            this.BOXNO = br.ReadByte();
            this.GROUPINGNO = br.ReadByte();
            this.CHOFFSET = br.ReadByte();
            this.COMBINATIONNUM = br.ReadByte();
            this.EORDER = br.ReadByte();
            this.FILTERTYPE = br.ReadByte();
            this.EQON = br.ReadByte();
            this.FREQ = br.ReadInt32();
            this.GAIN = br.ReadInt16();
            this.QINDEX = br.ReadByte();
            this.ALPHAINDEX = br.ReadByte();
        }

        public override void Import(System.IO.Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            this.Read(ms, nFileVersion);
            // Keeps everything read from the stream but moves the band to the destination unit.
            this.UNITID = (byte)nDstUnitID;
        }

        public override void Write(System.IO.Stream ms)
        {
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
            // Field order is UNITID, CHAREA, CH, OFFSET, BOXNO, GROUPINGNO, CHOFFSET,
            // COMBINATIONNUM, EORDER, FILTERTYPE, EQON, then FREQ as Int32, GAIN as Int16, QINDEX
            // and ALPHAINDEX. BinaryWriter writes the multi-byte values little-endian.
            bw.Write(this.UNITID);
            bw.Write(this.CHAREA);
            bw.Write(this.CH);
            bw.Write(this.OFFSET);
            bw.Write(this.BOXNO);
            bw.Write(this.GROUPINGNO);
            bw.Write(this.CHOFFSET);
            bw.Write(this.COMBINATIONNUM);
            bw.Write(this.EORDER);
            bw.Write(this.FILTERTYPE);
            bw.Write(this.EQON);
            bw.Write(this.FREQ);
            bw.Write(this.GAIN);
            bw.Write(this.QINDEX);
            bw.Write(this.ALPHAINDEX);

        }
    }
}
