/*
 * Parses status messages from a byte queue that may receive a message in pieces. Each message is a
 * 4-byte header (a direction byte that must be 'U', a command byte and a 2-byte contents length)
 * followed by the contents, whose first byte is an item count and whose items have a fixed length
 * per command, taken from a static table. Parsing keeps a flag between calls, so it can read the
 * header in one call and the contents in a later one once enough bytes have queued. After it
 * returns true, Direction, Command, ContentsLength, DataNum and Data describe the message just
 * read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using System.IO;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    ///  DataMonitor Statusメッセージ解析
    /// </summary>
    public class ParseDataStatusMessage
    {
        /// <summary>
        /// 待ち受けContents長
        /// </summary>
        private bool m_bWaitContents;

        /// <summary>
        /// コマンドContents長辞書
        /// </summary>
        private static Dictionary<DataStatusCommand, int> m_dicCommandLength;

        /// <summary>
        ///  ctor
        /// </summary>
        public ParseDataStatusMessage()
        {
            // A new parser starts by expecting a header.
            m_bWaitContents = false;            
        }

        /// <summary>
        /// The length table is built once and shared by all instances; each value is the byte
        /// length of one item of that command, and commands mapped to 0 produce empty items.
        /// </summary>
        static ParseDataStatusMessage()
        {
            m_dicCommandLength = new Dictionary<DataStatusCommand,int>();
            // 項目無し
            m_dicCommandLength[DataStatusCommand.QueryAlive] = 0;
            // 1byte長
            m_dicCommandLength[DataStatusCommand.ChangePresetNo] = 1;
            m_dicCommandLength[DataStatusCommand.StorePresetNo] = 1;
            // 2byte長
            m_dicCommandLength[DataStatusCommand.NotifyFBSExecuted] = 2;
            // 6byte長
            m_dicCommandLength[DataStatusCommand.LevelStatus] = 6;
            // その他
            m_dicCommandLength[DataStatusCommand.CompRDStatus] = 14;
            m_dicCommandLength[DataStatusCommand.GateStatus] = 10;
            m_dicCommandLength[DataStatusCommand.VCAFaderStatus] = 4;
            m_dicCommandLength[DataStatusCommand.ModuleSyncStatus] = 5;
            m_dicCommandLength[DataStatusCommand.UnitStatus] = 18;
            m_dicCommandLength[DataStatusCommand.MonitorSelectStatus] = 3;
            m_dicCommandLength[DataStatusCommand.UnitConnectionStatus] = 2;
            m_dicCommandLength[DataStatusCommand.NotifyStoredStatic] = 8;
            m_dicCommandLength[DataStatusCommand.ChangeFader] = 2;
            m_dicCommandLength[DataStatusCommand.ChangeTrim] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeFilter] = 3;
            m_dicCommandLength[DataStatusCommand.ChangeFBS] = 2;
            m_dicCommandLength[DataStatusCommand.ChangeXGD] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeDelay] = 2;
            m_dicCommandLength[DataStatusCommand.ChangeCL] = 2;
            m_dicCommandLength[DataStatusCommand.ChangeAutomix] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeNOMAttn] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeMatrix] = 4;
            m_dicCommandLength[DataStatusCommand.ChangeSelector] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeModule] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeFBSMode] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeSubInFader] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeMute] = 2;
            m_dicCommandLength[DataStatusCommand.ChangeName] = 2;
            m_dicCommandLength[DataStatusCommand.ChangePresetInfo] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeContactClosure] = 3;
            m_dicCommandLength[DataStatusCommand.ChangeFaderModuleAssign] = 2;
            m_dicCommandLength[DataStatusCommand.ChangeCobraBundle] = 1;
            m_dicCommandLength[DataStatusCommand.ChangeSyncMode] = 0;
            // 可変長
            m_dicCommandLength[DataStatusCommand.ChangeAuxComm] = 0;
        }

        #region プロパティ

        /// <summary>
        /// <para>方向</para>
        /// 0: コンソール→監視ＰＣ
        /// 1: 監視ＰＣ→コンソール
        /// </summary>
        public char Direction
        {
            get;
            private set;
        }

        /// <summary>
        /// コマンド
        /// </summary>
        public DataStatusCommand Command
        {
            get;
            private set;
        }

        /// <summary>
        /// 引数長
        /// </summary>
        public int ContentsLength
        {
            get;
            private set;
        }

        /// <summary>
        /// 引数数
        /// </summary>
        public int DataNum
        {
            get;
            private set;
        }

        /// <summary>
        /// 内容
        /// </summary>
        public List<byte[]> Data
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// 解析処理
        /// </summary>
        /// <param name="fq">FIFOQueue</param>
        /// <returns>解析結果</returns>
        /// <exception cref="System.Exception">形式なしエラー</exception>
        public bool Parsing(FIFOQueue fq)
        {
            bool bRes = false;

            // Header phase: nothing is consumed until all 4 header bytes are queued, so a partial
            // header stays in the queue and the call returns false.
            if (m_bWaitContents == false)
            {
                // コマンド情報が一通り届いているか
                if (fq.GetCount() >= 4)
                {
                    // Exactly 4 bytes are taken, leaving any contents in the queue for the step
                    // below.
                    byte[] bDataHeader = fq.Read(4);

                    // 方向情報
                    string strDir = Encoding.ASCII.GetString(bDataHeader, 0, 1);
                    this.Direction = strDir[0];

                    // Only 'U' is accepted, whatever the property's summary lists; any other byte
                    // clears the queue, dropping everything buffered, and throws so the caller
                    // starts again from an empty queue.
                    if (this.Direction != 'U')
                    {
                        // 方向が決められたフォーマットで送信されていない場合はフォーマットエラーとしてQueueはクリアする
                        fq.Clear();
                        throw (new Exception("Format Error"));
                    }

                    // コマンド情報
                    this.Command = (DataStatusCommand)bDataHeader[1];

                    // 引数部長
                    ContentsLength = EndianHelper.Change(BitConverter.ToInt16(bDataHeader, 2));

                    // 引数部情報が足りていないので引数部情報を待ち受けるモード
                    if (ContentsLength < 1)
                    {
                        // A length of 0 or less ends the message at once: a header of 'U', a
                        // command and a zero length returns true with Data and DataNum still
                        // holding the previous message's values.
                        bRes = true;
                    }
                    else
                    {
                        // Setting the flag lets the contents block below run in this same call if
                        // the bytes are already queued, and makes later calls skip the header.
                        m_bWaitContents = true;
                    }
                }
            }

            // 引数部情報待ち受けしている
            if (m_bWaitContents)
            {
                // 引数部情報が全部届いている
                if (fq.GetCount() >= ContentsLength)
                {
                    // 内容アクセス用
                    byte[] bDataContents = fq.Read(ContentsLength);
                    // Reaching here needs all ContentsLength bytes queued; otherwise nothing is
                    // read, the flag stays set, false is returned and a later call resumes with
                    // the same length. The flag is cleared before decoding so that, even if
                    // decoding throws, the next call reads a fresh header.
                    m_bWaitContents = false;

                    MemoryStream ms = new MemoryStream(bDataContents);
                    BinaryReader br = new BinaryReader(ms);

                    // 内容
                    this.Data = new List<byte[]>();

                    // 何類あるか
                    int nChannelNum = br.ReadByte();
                    // コマンドで定義される１類あたりの長さ取得
                    int nLength = m_dicCommandLength[this.Command];

                    // 類の数分読み込む
                    for (int i = 0; i < nChannelNum; i++)
                    {
                        // If the contents run short, BinaryReader.ReadBytes returns a shorter or
                        // empty array rather than throwing; bytes past count times length were
                        // consumed from the queue but are ignored.
                        this.Data.Add(br.ReadBytes(nLength));
                    }

                    DataNum = nChannelNum;

                    bRes = true;
                }
            }

            // True means a whole message was consumed; false means more bytes are needed.
            return bRes;
        }
    }
}
