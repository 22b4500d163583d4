/*
 * Encodes and decodes data-sync messages in a text framing. A message holds one ASCII direction
 * character and the command as two hex digits. Received messages then carry one ack/nak character,
 * followed by each data byte as two hex digits, ending with CR LF. The byte-array constructor
 * decodes a complete message at once, while Parsing decodes incrementally from a FIFO queue.
 * Parsing keeps its header/data state and partial buffer between calls, so a message split across
 * reads completes later. CreateMessage builds the outgoing form, which has no ack/nak character.
 */
namespace MELDARIA.NetworkConfig {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using MELDARIA.WPFHelper;

    public class ParseDataSyncMessage {
        // 正在等待校验数据
        private bool m_bWaitContents;

        // Data Buffer
        private List<byte> m_lstData;

        /// <summary>
        /// Constructor
        /// </summary>
        public ParseDataSyncMessage() {
            // Starts in the header state; the data buffer is created lazily once data pairs
            // arrive.
            m_bWaitContents = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aryReceiveData">param</param>
        public ParseDataSyncMessage(byte[] aryReceiveData) {
            try {
                // Layout: byte 0 is the direction, bytes 1–2 are the command in hex, byte 3 is
                // ack/nak, and from byte 4 on come hex pairs.
                string sTemp = Encoding.ASCII.GetString(aryReceiveData, 0, 1);
                Direction = sTemp[0];

                string sCommand = Encoding.ASCII.GetString(aryReceiveData, 1, 2);
                // Two hex digits are parsed base 16 and cast to the enum; for example, "1A"
                // becomes 26.
                Command = (DataSyncCommand)Convert.ToInt32(sCommand, 16);

                string sAckNak = Encoding.ASCII.GetString(aryReceiveData, 3, 1);
                AckNak = sAckNak[0];

                // 接收到的数据
                List<byte> lstReceive = new List<byte>();

                // 解析校验数据
                for(int i = 4; i < aryReceiveData.Length - 2; i+=2) {
                    // The loop stops two bytes before the end, so a trailing CR LF is skipped even
                    // without the break. For example, "D01A1F\r\n" has length 8: i=4 reads "1F",
                    // giving 0x1F, and i=6 fails 6<6, so Data is {0x1F}. A non-hex pair throws,
                    // and the exception is logged and rethrown.
                    string s = Encoding.ASCII.GetString(aryReceiveData, i, 2);
                    // 结束位
                    if(s == "\r\n") {
                        break;
                    }

                    lstReceive.Add(Convert.ToByte(s, 16));
                }

                Data = lstReceive.ToArray();
            }
            catch (Exception e) {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Data Direction
        /// </summary>
        public char Direction {
            get;
            private set;
        }

        /// <summary>
        /// Command
        /// </summary>
        public DataSyncCommand Command {
            get;
            private set;
        }

        /// <summary>
        /// Ack/Nak
        /// </summary>
        public char AckNak {
            get;
            private set;
        }

        /// <summary>
        /// Received Data
        /// </summary>
        public byte[] Data {
            get;
            private set;
        }

        /// <summary>
        /// 解析接收到的数据
        /// </summary>
        /// <param name="fq">接收数据队列</param>
        public bool Parsing(FIFOQueue fq) {

            if(!m_bWaitContents) {
                // 数据大小不足，继续等待
                if(fq.GetCount() < 4) {
                    return false;
                }

                byte[] aryBuf = fq.Read(4);
                string sTemp = Encoding.ASCII.GetString(aryBuf, 0, 1);
                Direction = sTemp[0];
                // Only 'D' is accepted. Any other character throws after the 4 header bytes have
                // already been removed from the queue.
                if(Direction != 'D') {
                    throw new Exception("Format Error");
                }

                string sCommand = Encoding.ASCII.GetString(aryBuf, 1, 2);
                Command = (DataSyncCommand)Convert.ToInt32(sCommand, 16);

                string sAckNak = Encoding.ASCII.GetString(aryBuf, 3, 1);
                AckNak = sAckNak[0];

                // Later calls skip the header and go straight to collecting data pairs.
                m_bWaitContents = true;
            }

            if(m_bWaitContents) {
                if(fq.GetCount() < 2) {
                    return false;
                }

                // Pairs are consumed until CR LF arrives or fewer than 2 bytes remain. An odd
                // leftover byte stays queued for the next call.
                while(fq.GetCount() >= 2) {
                    byte[] aryBuf = fq.Read(2);
                    string s = Encoding.ASCII.GetString(aryBuf, 0, 2);

                    if(m_lstData == null) {
                        m_lstData = new List<byte>();
                    }

                    // 结束位
                    if(s == "\r\n") {
                        // The message is complete: Data is published, the buffer is reset and the
                        // state returns to header. Any bytes after CR LF stay in the queue for the
                        // next message.
                        Data = m_lstData.ToArray();
                        m_lstData = null;

                        m_bWaitContents = false;
                        return true;
                    }

                    m_lstData.Add(Convert.ToByte(s, 16));
                }
            }

            // False means the message is not complete yet; data collected so far stays in
            // m_lstData.
            return false;
        }

        /// <summary>
        /// 生成新的信息
        /// </summary>
        /// <param name="cDirection">方向</param>
        /// <param name="nCommand">命令</param>
        /// <param name="aryData">数据内容</param>
        public static byte[] CreateMessage(char cDirection, DataSyncCommand nCommand, byte[] aryData) {
            StringBuilder sbBuilder = new StringBuilder(1024);
            // 方向和命令 
            sbBuilder.Append(string.Format("{0}{1:X2}", cDirection, Convert.ToByte(nCommand)));

            // With null data, the message is just the direction, the command and CR LF.
            if(aryData != null) {
                // 数据
                foreach(byte b in aryData) {
                    // Each byte becomes two uppercase hex digits; for example, 0x0F gives "0F" and
                    // 255 gives "FF".
                    sbBuilder.Append(string.Format("{0:X2}", b));
                }
            }
            // close
            sbBuilder.Append("\r\n");

            return Encoding.ASCII.GetBytes(sbBuilder.ToString());
        }
    }
}
