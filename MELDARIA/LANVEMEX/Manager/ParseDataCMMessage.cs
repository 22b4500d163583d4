/*
 * Parses a framed message from a FIFOQueue in two stages that can span calls. The first stage is a
 * 4-byte header holding 'D', a one-digit console ID and, in its fourth byte, a count of 4-byte
 * blocks; the second is that many blocks, decoded as uint values. The m_bWaitContents flag carries
 * state between calls: once a header is read but its contents have not all arrived, later Parsing
 * calls skip the header and wait only for the contents. Parsing returns true when a whole message
 * is parsed, and ConsoleID, ContentsLength and Data then describe it.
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
    /// DataMonitor CMメッセージ解析
    /// </summary>
    public class ParseDataCMMessage
    {
        /// <summary>
        /// ヘッダ長
        /// </summary>
        public const int g_nHeaderLength = 4;

        /// <summary>
        /// ブロック長
        /// </summary>
        public const int g_nBlockLength = 4;

        /// <summary>
        /// 待ち受けContents長
        /// </summary>
        private bool m_bWaitContents;

        /// <summary>
        ///  ctor
        /// </summary>
        public ParseDataCMMessage()
        {
            // Starts in header mode, so the first Parsing call expects a header.
            m_bWaitContents = false;
        }

        static ParseDataCMMessage()
        {

        }

        #region プロパティ

        /// <summary>
        /// Console ID
        /// </summary>
        public ConsoleIDType ConsoleID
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
        /// 内容
        /// </summary>
        public List<uint> Data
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

            if (m_bWaitContents == false)
            {
                // コマンド情報が一通り届いているか
                if (fq.GetCount() >= 4)
                {
                    byte[] bDataHeader = fq.Read(4);

                    // 'D'の文字
                    string strDir = Encoding.ASCII.GetString(bDataHeader, 0, 1);
                    // Header byte 0 must be 'D', or an exception is thrown.
                    if (strDir[0] != 'D')
                    {
                        throw (new Exception("Format Error"));
                    }

                    // 続いて数字が入るフォーマット
                    string strID = Encoding.ASCII.GetString(bDataHeader, 1, 1);
                    int nID;
                    // Byte 1 must be a single ASCII digit, so the ID is 0 to 9 before the cast to
                    // ConsoleIDType; byte 2 is not examined.
                    if (!int.TryParse(strID, out nID))
                    {
                        throw (new Exception("Format Error"));
                    }
                    ConsoleID = (ConsoleIDType)nID;

                    //ブロック数
                    ContentsLength = bDataHeader[3] * 4;

                    // 引数部情報が足りていないので引数部情報を待ち受けるモード
                    if (ContentsLength < 1)
                    {
                        // Byte 3 is the block count, so ContentsLength is 0 to 1020 bytes; for
                        // example, byte 3 = 3 gives 12 bytes. A zero count completes the message
                        // here and leaves Data as it was.
                        bRes = true;
                    }
                    else
                    {
                        // The block below runs in this same call, so if the contents are already
                        // queued the message finishes now; otherwise a later call resumes there.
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

                    MemoryStream ms = new MemoryStream(bDataContents);
                    BinaryReader br = new BinaryReader(ms);

                    // 内容
                    this.Data = new List<uint>();

                    // 連結 
                    for(int i=0; i<ContentsLength / 4; i++)
                    {
                        // Each 4-byte block becomes one uint in the machine's byte order; with 12
                        // bytes, i runs 0 to 2 and reads offsets 0, 4 and 8.
                        Data.Add(BitConverter.ToUInt32(bDataContents, i * 4));
                    }

                    // Back to header mode for the next message.
                    m_bWaitContents = false;
                    bRes = true;
                }
            }

            return bRes;
        }
    }
}
