/*
 * Holds one input-monitor row as four bytes: owning unit, target unit, physical position and
 * offset. It is filled from a DataRow, where the unit ID comes as a separate argument because the
 * row has no unit column, or from a stream. The stream format is four bytes in the fixed order
 * UNITID, TARGETUNITID, PHYSICALNO, OFFSETNO, and Read, Import and Write must keep that order in
 * step.
 */
using System;
using System.Data;
using System.IO;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 入力モニター切り替えの行データクラス
    /// </summary>
    [System.CLSCompliantAttribute(true)]
    public class DBInputMonitorCfgEnt : DBEntity
    {
        #region member
        /// <summary>ユニット番号</summary>
        public byte UNITID;
        
        /// <summary>ターゲットユニット番号</summary>
        public byte TARGETUNITID;

        /// <summary>物理位置番号</summary>
        public byte PHYSICALNO;

        /// <summary>物理位置番号のオフセット番号</summary>
        public byte OFFSETNO;
        #endregion member

        /// <summary>
        /// 入力モニター切り替え設定を初期化
        /// </summary>
        public DBInputMonitorCfgEnt() { }

        /// <summary>
        /// データベースの行データから入力モニター切り替え設定を初期化
        /// </summary>
        /// <param name="nUnitID">ユニットID</param>
        /// <param name="dtRow">指定行データ</param>
        /// <param name="nFileVersion">バージョン番号</param>
        public DBInputMonitorCfgEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                // Each value is narrowed to a byte by a cast that is unchecked by default, so a
                // stored 300 becomes 44. Any conversion failure is logged and then rethrown, so no
                // half-filled entity is returned.
                UNITID = (byte)Convert.ToInt64(nUnitID);
                TARGETUNITID = (byte)Convert.ToInt64(dtRow["TARGETUNITID"]);
                PHYSICALNO = (byte)Convert.ToInt64(dtRow["PHYSICALNO"]);
                OFFSETNO = (byte)Convert.ToInt64(dtRow["OFFSETNO"]);
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        #region Entity Store/Restore
        /// <summary>
        /// ファイル読み込み(リフレクション使用時は未定義で可)
        /// </summary>
        /// <param name="ms">読み込み対象ストリーム</param>
        /// <param name="nFileVersion">バージョン番号</param>
        public override void Read(Stream ms, uint nFileVersion)
        {
            // The reader is not disposed, so the stream stays open for the caller. Exactly four
            // bytes are consumed, and EndOfStreamException is thrown if fewer remain.
            System.IO.BinaryReader bread = new BinaryReader(ms);
            UNITID = bread.ReadByte();
            TARGETUNITID = bread.ReadByte();
            PHYSICALNO = bread.ReadByte();
            OFFSETNO = bread.ReadByte();
        }

        /// <summary>
        /// データインポート(リフレクション使用時は未定義で可)
        /// </summary>
        /// <param name="ms">読み込み対象ストリーム</param>
        /// <param name="nFileVersion">バージョン番号</param>
        /// <param name="nDstUnitID">拡張ユニットID</param>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            // ユニット共通ファイルのため、インポート時はユニットIDのバイトを置き換えるのみ
            Read(ms, nFileVersion);
            // Only the unit byte is replaced; target unit, position and offset are kept as read
            // from the stream.
            UNITID = (byte)nDstUnitID;
        }

        /// <summary>
        /// ファイル書き込み(リフレクション使用時は未定義で可)
        /// </summary>
        /// <param name="ms">書き込み対象ストリーム</param>
        public override void Write(Stream ms)
        {
            // Writes exactly the four bytes that Read consumes, in the same order, and leaves the
            // stream open.
            BinaryWriter bwrite = new BinaryWriter(ms);
            bwrite.Write(UNITID);
            bwrite.Write(TARGETUNITID);
            bwrite.Write(PHYSICALNO);
            bwrite.Write(OFFSETNO);
        }
        #endregion Entity Store/Restore
    }
}
