/*
 * Parses DataEdit frames from a FIFOQueue in two stages that may span several calls. The first
 * stage is a 5-byte header holding direction 'D', a command byte, an ack/nak character and a
 * 16-bit content length. The second is a content field made of a count byte and that many
 * fixed-size records, with the record size per command taken from a static table. m_bWaitContents
 * carries the parser between the stages when the content has not fully arrived. The parsed header
 * fields and records are exposed as properties, which are meaningful once Parsing returns true.
 */
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.AudioModuleCtrl.Logic;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.LANVEMEX.Command;
using MELDARIA.FBSCtrl.Logic;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using System.IO;
using System;
using System.Collections.Generic;


namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// DataEditプロトコル電文解析クラス
    /// </summary>
    public class ParseDataEditMessage
    {
        /// <summary>
        /// コマンドごとのデータ領域の長さ
        /// </summary>
        static Dictionary<DataEditCommand, int> m_dicCommandLength;
        /// <summary>
        /// コンテンツフィールドを待っている状態か
        /// </summary>
        bool m_bWaitContents;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ParseDataEditMessage()
        {
            // Each instance starts by expecting a header.
            m_bWaitContents = false;
        }

        /// <summary>
        /// Builds the record size in bytes for each command, shared by all instances. A size of 0
        /// yields empty records, so only the count is meaningful. For example, 0x0D gives
        /// QueryFilter 13-byte records, and 0x2A gives QueryName 42-byte records.
        /// </summary>
        static ParseDataEditMessage()
        {
            // Any command value absent from this table makes Parsing throw a Format Error once
            // content is present.
            m_dicCommandLength = new Dictionary<DataEditCommand, int>();
            m_dicCommandLength[DataEditCommand.QueryAlive] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdatePresetNo] = 0x00000001;
            m_dicCommandLength[DataEditCommand.ExecuteStore] = 0x00000001;
            m_dicCommandLength[DataEditCommand.FBSControl] = 0x00000002;
            m_dicCommandLength[DataEditCommand.ExecuteStaticStore] = 0x00000000;
            m_dicCommandLength[DataEditCommand.DisableEdit] = 0x00000000;
            m_dicCommandLength[DataEditCommand.QueryMonitorSel] = 0x00000004;
            m_dicCommandLength[DataEditCommand.UpdateMonitorSel] = 0x00000000;
            m_dicCommandLength[DataEditCommand.ClearAllMonitor] = 0x00000001;
            m_dicCommandLength[DataEditCommand.ExecuteMuteAll] = 0x00000001;
            m_dicCommandLength[DataEditCommand.SendEditStatus] = 0x00000000;
            m_dicCommandLength[DataEditCommand.ExecuteTrash] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryFader] = 0x00000008;
            m_dicCommandLength[DataEditCommand.QueryTrim] = 0x00000004;
            m_dicCommandLength[DataEditCommand.QueryFilter] = 0x0000000D;
            m_dicCommandLength[DataEditCommand.QueryFBS] = 0x0000000A;
            m_dicCommandLength[DataEditCommand.QueryXGD] = 0x00000007;
            m_dicCommandLength[DataEditCommand.QueryDelay] = 0x00000005;
            m_dicCommandLength[DataEditCommand.QueryCL] = 0x00000011;
            m_dicCommandLength[DataEditCommand.QueryAutomix] = 0x00000013;
            m_dicCommandLength[DataEditCommand.QueryNOMAttn] = 0x00000002;
            m_dicCommandLength[DataEditCommand.QueryMatrix] = 0x00000008;
            m_dicCommandLength[DataEditCommand.QuerySelector] = 0x00000003;
            m_dicCommandLength[DataEditCommand.QueryModule] = 0x0000000B;
            m_dicCommandLength[DataEditCommand.QueryFBSMode] = 0x00000003;
            m_dicCommandLength[DataEditCommand.QuerySubInFader] = 0x00000004;
            m_dicCommandLength[DataEditCommand.QueryMute] = 0x00000003;
            m_dicCommandLength[DataEditCommand.UpdateFader] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateTrim] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateFilter] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateFBS] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateXGD] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateDelay] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateCL] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateAutomix] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateNOMAttn] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateMatrix] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateSelector] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateModule] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateFBSMode] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateSubInFader] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateMute] = 0x00000000;
            m_dicCommandLength[DataEditCommand.QueryName] = 0x0000002A;
            m_dicCommandLength[DataEditCommand.QueryPresetInfo] = 0x0000002B;
            m_dicCommandLength[DataEditCommand.QueryContactClosure] = 0x00000009;
            m_dicCommandLength[DataEditCommand.QueryFaderModuleAssign] = 0x00000004;
            m_dicCommandLength[DataEditCommand.QueryCobraBundle] = 0x00000003;
            m_dicCommandLength[DataEditCommand.QuerySyncMode] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryAuxComm] = 0x00000004;
            m_dicCommandLength[DataEditCommand.QueryPowerOnMemory] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryInitialFaderLayer] = 0x00000002;
            m_dicCommandLength[DataEditCommand.UpdateName] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdatePresetInfo] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateContactClosure] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateFaderModuleAssign] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateCobraBundle] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateSyncMode] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateAuxComm] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdatePowerOnMemory] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateInitialFaderLayer] = 0x00000000;
            m_dicCommandLength[DataEditCommand.QueryPCConnection] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryEditStatus] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryPresetNo] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryVersionNo] = 0x0000000C;
            m_dicCommandLength[DataEditCommand.QuerySlotStatus] = 0x00000008;
            m_dicCommandLength[DataEditCommand.QueryFBSExecStatus] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryConsoleIP] = 0x00000006;
            m_dicCommandLength[DataEditCommand.QueryCobraNetIF] = 0x00000001;
            m_dicCommandLength[DataEditCommand.QueryMuteAll] = 0x00000001;
            m_dicCommandLength[DataEditCommand.UpdatePCConnection] = 0x00000000;
            m_dicCommandLength[DataEditCommand.UpdateConsoleIP] = 0x00000000;
        }


        /// <summary>
        /// Direction属性データ取得
        /// </summary>
        public char Direction{ get; private set;}
        /// <summary>
        /// Commandフィールド取得
        /// </summary>
        public DataEditCommand Command{ get; private set;}
        /// <summary>
        /// AckNakフィールド取得
        /// </summary>
        public char AckNak{ get; private set;}
        /// <summary>
        /// コンテンツフィールドのデータ長
        /// </summary>
        public int ContentsLength{ get; private set;}
        /// <summary>
        /// データ数フィールド取得
        /// </summary>
        public int DataNum{ get; private set;}
        /// <summary>
        /// コンテンツフィールドから切り出したパラメータ領域データ
        /// </summary>
        public List<byte[]> Data { get; private set; }

        /// <summary>
        /// FIFOQueueの内容を解析する
        /// Command実行のためのメッセージが作成できた場合はtrueで戻る
        /// そうでない場合はFalseで戻る
        /// </summary>
        /// <param name="fq">読み出し元バッファ</param>
        /// <returns>Command実行 OK = True、NG = False</returns>
        public bool Parsing(FIFOQueue fq)
        {
            // False means more bytes are needed; call again with the same queue after more data
            // arrives.
            bool bRet = false;

            // Nothing is consumed until all 5 header bytes are available, so a partial header
            // stays in the queue.
            if(m_bWaitContents == false && fq.GetCount() >= 5)
            {
                // Header layout: byte 0 is the direction, byte 1 the command, byte 2 ack/nak, and
                // bytes 3–4 the content length.
                byte[] abyRcv = fq.Read(5);

                //DorC
                string strDorC = System.Text.Encoding.ASCII.GetString(abyRcv, 0, 1);
                Direction = strDorC[0];
                if(Direction != 'D')
                {
                    // The 5 header bytes have already been read, so the queue is positioned after
                    // the rejected header when this throws.
                    throw new Exception("Format Error");
                }

                //Command
                Command = (DataEditCommand)abyRcv[1];

                //AckNak
                string strAckNak = System.Text.Encoding.ASCII.GetString(abyRcv, 2, 1);
                AckNak = strAckNak[0];
                if(AckNak != 'A')
                {
                    // A non-'A' reply is only logged; parsing continues and the message can still
                    // return true.
                    LoggingHelper.ErrorLog(string.Format("Command={0} this.AckNak != 'A'", Command));
                }

                //ContentsLength
                ContentsLength = EndianHelper.Change(BitConverter.ToInt16(abyRcv, 3));


                // BitConverter.ToInt16 gives a signed value, and EndianHelper.Change adjusts its
                // byte order. Any result below 1 completes the message with no content, so Data
                // and DataNum keep their values from the previous message.
                if(ContentsLength < 1)
                {
                    //何もせず終了
                    bRet = true;
                }
                else
                {
                    //ヘッダーは最低受信しているはずだが、
                    //ContentsLengthの受信が0以下はあり得ないはず
                    m_bWaitContents = true;
                }
            }

            // This can run in the same call that read the header, if the content is already
            // queued, or in a later call using the saved ContentsLength.
            if(m_bWaitContents == true && fq.GetCount() >= ContentsLength)
            {
                byte[] abyRcv = fq.Read(ContentsLength);
                // The flag is cleared before validation, so a Format Error thrown below still
                // leaves the parser expecting a new header.
                m_bWaitContents = false;

                //コンテンツフィールドから切り出したパラメータ領域データ
                System.IO.BinaryReader br = new BinaryReader(new MemoryStream(abyRcv));

                // A fresh list per message keeps earlier results intact for callers holding the
                // old reference.
                Data = new List<byte[]>();
                //Data Num
                int nData = br.ReadByte();

                //コマンドごとに定められたデータ数
                int nRead;
                // The record size depends on the command from the header just parsed.
                if(!m_dicCommandLength.TryGetValue(Command, out nRead))
                {
                    throw new Exception("Format Error");
                }

                //パラメータ領域がコンテンツフィールドに収まっているか
                if((long)nData * nRead > abyRcv.Length - 1)
                {
                    // Thrown when count × record size exceeds the bytes after the count byte, with
                    // the product taken in long to avoid overflow. For example, QueryFader uses
                    // 8-byte records, so a count of 2 needs 16 bytes and a ContentsLength of at
                    // least 17.
                    throw new Exception("Format Error");
                }
         
                // Bytes beyond count × record size are left unread in the reader and discarded
                // with it.
                for(int i=0; i<nData; i++)
                {
                   Data.Add(br.ReadBytes(nRead));
                }

                // DataNum equals Data.Count, since exactly nData records were added.
                DataNum = nData;

                bRet = true;
            }
            return bRet;
        }
    }
}
