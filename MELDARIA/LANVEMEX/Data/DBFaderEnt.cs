/*
 * Defines the fader values for one channel in two forms. A mutable class holds them in memory as
 * ints and booleans, and a serializable entity stores them as bytes and 16-bit integers for binary
 * streams and table rows. The class can be built from a table row, an entity, or initial values.
 * It can copy itself onto another slot and check itself against a dictionary of incoming values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using MELDARIA.WPFHelper;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ENABLED and FADERON are held as booleans here and stored as 1 or 0 in rows and entities.
    /// </summary>
    public class DBFaderParam
    {
        public bool m_bEnabled;
        public int m_nGroupingNo;

        /// <summary>
        /// フェーダ ON / OFF
        /// </summary>
        public bool m_bFaderOn;

        /// <summary>
        /// 値は -700 から +100 の範囲ではすが、生データのまま保存。
        /// int型 だと値が入っていない時 -2048 になるはずだが、
        /// 微調整されて -845 だったり、-700 開始 から 1 ずつ増やされて-701 みたいな値が入っている。
        /// LANVEMEX の設計がこうなっているので鰤鰤を合わせるという考えで int 型のままです
        /// </summary>
        public int m_nFader;

        /// <summary>
        /// 値は -800 から +100 の範囲ですが、生データのまま保存。
        /// int型 だと値が入っていない時 -2048 になるはずだが、
        /// 微調整されて -845 だったり、-700 開始 から 1 ずつ増やされて-701 みたいな値が入っている。
        /// LANVEMEX の設計がこうなっているので鰤鰤を合わせるという考えで int 型のままです
        /// </summary>
        public int m_nGrTrim;


        /// <summary>
        /// 初期値の入力フェーダーをセット
        /// </summary>
        public DBFaderParam(int nInitValue, bool bEnabled)
        {
            // The grouping number and trim keep their default of 0, and the fader starts switched
            // on.
            m_bEnabled = bEnabled;            
            m_nFader = nInitValue;
            m_bFaderOn = true;
        }

        /// <summary>
        /// 値の入求めます。
        /// </summary>
        /// <param name="row"></param>
        public DBFaderParam(DataRow dr)
        {
            // Any nonzero value counts as true for both flags.
            m_bEnabled = Convert.ToInt32(dr["ENABLED"]) == 0 ? false : true;
            m_nGroupingNo = Convert.ToInt32(dr["GROUPINGNO"]);
            m_bFaderOn = Convert.ToInt32(dr["FADERON"]) == 0 ? false : true;
            m_nFader = Convert.ToInt32(dr["FADER"]);
            m_nGrTrim = Convert.ToInt32(dr["GRTRIM"]);
        }

        /// <summary>
        /// The entity's byte and Int16 fields widen to int without loss.
        /// </summary>
        public DBFaderParam(DBFaderEnt entity)
        {
            m_bEnabled = entity.ENABLED == 0 ? false : true;
            m_nGroupingNo = (int)Convert.ToInt64(entity.GROUPINGNO);
            m_bFaderOn = entity.FADERON == 0 ? false : true;
            m_nFader = (int)Convert.ToInt64(entity.FADER);
            m_nGrTrim = (int)Convert.ToInt64(entity.GRTRIM);
        }

        /// <summary>
        /// 他の DBFaderParamに保持するデータを全てコピーします。
        /// </summary>
        /// <param name="param"></param>
        public void CopyTo(DBFaderParam param)
        {
            // Overwrites every field of the target, including its enabled flag, so the target ends
            // up with the same enabled state as the source.
            param.m_bEnabled = this.m_bEnabled;
            param.m_nGroupingNo = this.m_nGroupingNo;
            param.m_bFaderOn = this.m_bFaderOn;
            param.m_nFader = this.m_nFader;
            param.m_nGrTrim = this.m_nGrTrim;
        }

        /// <summary>
        /// Checks GROUPINGNO, FADERON, FADER and GRTRIM in that order and returns false at the
        /// first mismatch, which is the only one reported to the delegate. dicParam must hold all
        /// four keys.
        /// </summary>
        public bool Verify(Dictionary<string, object> dicParam, Action<string, object, object> dlgTrace)
        {
            if (m_nGroupingNo != Convert.ToInt32(dicParam["GROUPINGNO"]))
            {
                dlgTrace.Invoke("GROUPINGNO", m_nGroupingNo, Convert.ToInt32(dicParam["GROUPINGNO"]));
                return false;
            }

            // The incoming FADERON is reduced to 0 or 1 before comparing, so a stored value of 2
            // still matches a fader that is on.
            if (Convert.ToInt32(m_bFaderOn) !=
                (Convert.ToInt32(dicParam["FADERON"]) == 0 ? 0 : 1))
            {
                dlgTrace.Invoke("FADERON", m_bFaderOn, 
                  Convert.ToInt32(dicParam["FADERON"]) == 0 ? false : true );
                return false;
            }

            //--- チェンジセーフ非対象 ------
            if (m_nFader != Convert.ToInt32(dicParam["FADER"]))
            {
                dlgTrace.Invoke("FADER", m_nFader, Convert.ToInt32(dicParam["FADER"]));
                return false;
            }

            if (m_nGrTrim != Convert.ToInt32(dicParam["GRTRIM"]))
            {
                dlgTrace.Invoke("GRTRIM", m_nGrTrim, Convert.ToInt32(dicParam["GRTRIM"]));
                return false;
            }

            return true;
        }

    }

    /// <summary>
    /// The fields are written as six bytes followed by two Int16 values, 10 bytes per record, and
    /// Read expects the same order.
    /// </summary>
    [Serializable]
    public class DBFaderEnt : DBEntity
    {
        /// <summary>
        /// Narrowing casts into these fields drop the high bits. For example, channel 300 would
        /// become 44 in CH.
        /// </summary>
        public byte UNITID;
        public byte CHAREA;
        public byte CH;
        public byte ENABLED;
        public byte GROUPINGNO;
        public byte FADERON;
        public Int16 FADER;
        public Int16 GRTRIM;

        public DBFaderEnt()
        {
        }

        /// <summary>
        /// Converts an in-memory value set for one channel into an entity. The booleans become 1 or
        /// 0, and the ints are cast to byte or Int16.
        /// </summary>
        public DBFaderEnt(UnitIDType nUnitID, CHAREA nChArea, int nChannel, DBFaderParam param)
        {
            UNITID = (byte)nUnitID;
            CHAREA = (byte)nChArea;
            CH = (byte)nChannel;
            ENABLED = (byte)(param.m_bEnabled ? 1 : 0);
            GROUPINGNO = (byte)param.m_nGroupingNo;
            FADERON = (byte)(param.m_bFaderOn ? 1 : 0);
            FADER = (Int16)param.m_nFader;
            GRTRIM = (Int16)param.m_nGrTrim;
        }

        /// <summary>
        /// Reads each column through Int64 and then narrows it. Any conversion error is logged and
        /// thrown again to the caller.
        /// </summary>
        public DBFaderEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                this.UNITID = (byte)(Convert.ToInt64(nUnitID));
                this.CHAREA = (byte)Convert.ToInt64(dtRow["CHAREA"]);
                this.CH = (byte)Convert.ToInt64(dtRow["CH"]);
                this.ENABLED = (byte)Convert.ToInt64(dtRow["ENABLED"]);
                this.GROUPINGNO = (byte)Convert.ToInt64(dtRow["GROUPINGNO"]);
                this.FADERON = (byte)Convert.ToInt64(dtRow["FADERON"]);
                this.FADER = (Int16)Convert.ToInt64(dtRow["FADER"]);
                this.GRTRIM = (Int16)Convert.ToInt64(dtRow["GRTRIM"]);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Field order must match Write exactly. A short stream makes BinaryReader throw partway
        /// through the record.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            BinaryReader binReader = new BinaryReader(ms);
            this.UNITID = binReader.ReadByte();
            this.CHAREA = binReader.ReadByte();
            this.CH = binReader.ReadByte();
            this.ENABLED = binReader.ReadByte();
            this.GROUPINGNO = binReader.ReadByte();
            this.FADERON = binReader.ReadByte();
            this.FADER = (Int16)binReader.ReadInt16();
            this.GRTRIM = (Int16)binReader.ReadInt16();            
        }

        /// <summary>
        /// Reads the record normally and then replaces the stored unit with the destination unit.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            Read(ms, nFileVersion);
            this.UNITID = (byte)nDstUnitID;
        }

        /// <summary>
        /// Writes the same fields in the same order that Read consumes them, with FADER and GRTRIM
        /// as two bytes each.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter BinReader = new BinaryWriter(ms);
            BinReader.Write(UNITID);
            BinReader.Write(CHAREA);
            BinReader.Write(CH);
            BinReader.Write(ENABLED);
            BinReader.Write(GROUPINGNO);
            BinReader.Write(FADERON);
            BinReader.Write(FADER);
            BinReader.Write(GRTRIM);
        }

    }
}
