/*
 * Drives a firmware update of a networked device over a line-based ASCII hex protocol, with the
 * firmware image itself sent by FTP. ParseMessage splits received frames into direction, command,
 * ack character and data bytes, and builds outgoing frames. FirmUpdateManagerFor2012C sends
 * commands, hands each reply to a handler chosen by its command code, and moves the shared
 * WaitMode on to the next step. The steps are: an update-mode query; the FTP upload, with alive
 * queries in between; a send-complete notice carrying check values; polling of check status and
 * then write status; waiting for the device to drop off; and a reconnect whose update-mode reply
 * finishes the run. Named timers in m_thTimeout drive polling, retries and failure detection,
 * ErrorCode keeps the first failure cause, and Abort disconnects at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using MELDARIA.WPFHelper;

namespace MELDARIA.FirmUpdate
{
    /// <summary>
    /// 受信電文の解析と送信電文の作成
    /// </summary>
    public class ParseMessage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aryReceiveData"></param>
        public ParseMessage(
            byte[] aryReceiveData
            )
        {
            // A frame holds one direction character, two hex digits of command, one ack/nak
            // character, then two hex digits per data byte, with the last two bytes left out of
            // the data loop. For example, "D10001" followed by CR LF (8 bytes) gives Direction
            // 'D', Command 0x10, AckNak '0' and Data {0x01}: the loop reads "01" at ii=4 and stops
            // at ii=6.
            try
            {
                string ssDirection = System.Text.Encoding.ASCII.GetString(
                    aryReceiveData, 0, 1);
                Direction = ssDirection[0];
                string ssCommand = System.Text.Encoding.ASCII.GetString(
                    aryReceiveData, 1, 2);
                // The cast accepts any two-digit value, so a code outside FirmUpdateCommand still
                // produces a Command, and NotifyOnReceive later ignores it because it has no
                // handler.
                Command = (FirmUpdateCommand)Convert.ToInt32(ssCommand, 16);
                string ssAckNak = System.Text.Encoding.ASCII.GetString(
                    aryReceiveData, 3, 1);
                AckNak = ssAckNak[0];
                List<byte> lstData = new List<byte>();
                // Stopping two bytes before the end keeps the trailing CR LF out of the data. A
                // frame of exactly four characters plus the terminator gives an empty Data array,
                // which the alive and send-complete handlers require.
                for (int ii = 4; ii < aryReceiveData.Length - 2; ii += 2)
                {
                    string ss = System.Text.Encoding.ASCII.GetString(
                        aryReceiveData, ii, 2);
                    lstData.Add(Convert.ToByte(ss, 16));
                }
                Data = lstData.ToArray();
            }
            catch (Exception ex)
            {
                // A frame shorter than four bytes, or one with non-hex digits, throws; the
                // exception is logged and passed on to the caller.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Directionプロパティ
        /// </summary>
        public Char Direction
        {
            get;
            private set;
        }
        /// <summary>
        /// Commandプロパティ
        /// </summary>
        public FirmUpdateCommand Command
        {
            get;
            private set;
        }
        /// <summary>
        /// AckNakプロパティ
        /// </summary>
        public Char AckNak
        {
            get;
            private set;
        }
        /// <summary>
        /// Dataプロパティ
        /// </summary>
        public Byte[] Data
        {
            get;
            private set;
        }
        /// <summary>
        /// 送信電文を作成する
        /// </summary>
        /// <param name="cDirection"></param>
        /// <param name="nCommand"></param>
        /// <param name="aryData"></param>
        public static byte[] CreateMessage(
            char cDirection, FirmUpdateCommand nCommand, byte[] aryData)
        {
            var ss = new StringBuilder(1024);
            // Outgoing frames carry no ack/nak character: the direction, two uppercase hex digits
            // for the command, two per data byte, then CR LF. CreateMessage('U', QueryAlive, null)
            // gives "U00" plus CR LF, five bytes; a 20-byte payload gives 3 + 40 + 2 = 45 bytes.
            ss.Append(string.Format("{0}{1:X2}", cDirection, Convert.ToByte(nCommand)));
            // A null data array is allowed and gives a frame that carries only the command.
            if (aryData != null)
            {
                foreach (var item in aryData)
                {
                    ss.Append(string.Format("{0:X2}", item));
                }
            }
            ss.Append("\r\n");
            // The whole frame is plain ASCII, so each character becomes one byte.
            return Encoding.ASCII.GetBytes(ss.ToString());
        }
    }
    /// <summary>
    /// ファーム更新の通信制御
    /// </summary>
    public class FirmUpdateManagerFor2012C
        : MELDARIA.LANVEMEX.Manager.DataCommManager
    {
        /// <summary>
        /// 転送するファームのファイル名
        /// </summary>
        private const string m_s2012FirmFileName = "firmware.bin";
        /// <summary>
        /// Maps each reply command code to its handler. NotifyOnReceive looks replies up here, and
        /// a full release in DeleteResource drops the map.
        /// </summary>
        private Dictionary<FirmUpdateCommand, Action<ParseMessage>> m_dicActions;
        /// <summary>
        /// Only Abort sets this, and nothing in this class clears it, so an instance aborts at most
        /// once. The FTP callbacks and NotifyOnDisconnect also read it to learn that the run was
        /// cancelled.
        /// </summary>
        private bool m_bAbort;
        /// <summary>
        /// Byte counter for the FTP upload. SendData creates it sized to the staged file,
        /// OnFTPSendProcess feeds it, and ProgressState reads its Percentage.
        /// </summary>
        private ProgressHelper m_ph;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ipaTarget"></param>
        /// <param name="nPortNo"></param>
        public FirmUpdateManagerFor2012C(
            IPAddress ipaTarget,
            int nPortNo
            )
            : base(ipaTarget, nPortNo)
        {
            // The manager starts in Idle with ErrorCode INPROGRESS. The failure paths below only
            // overwrite ErrorCode while it is still INPROGRESS, so the first cause recorded is the
            // one reported.
            try
            {
                this.WaitMode = WAITMODE.Idle;
                this.ErrorCode = ERRORCODE.INPROGRESS;

                // One handler per command the manager sends; replies are matched to the step only
                // through WaitMode checks inside each handler.
                m_dicActions = new Dictionary<FirmUpdateCommand, Action<ParseMessage>>();
                m_dicActions[FirmUpdateCommand.QueryAlive] 
                    = new Action<ParseMessage>(OnQueryAlive);
                m_dicActions[FirmUpdateCommand.QueryUpdateMode]
                    = new Action<ParseMessage>(OnQueryUpdateMode);
                m_dicActions[FirmUpdateCommand.NotifySendData] 
                    = new Action<ParseMessage>(OnNotifySendData);
                m_dicActions[FirmUpdateCommand.QueryCheckStatus] 
                    = new Action<ParseMessage>(OnQueryCheckStatus);
                m_dicActions[FirmUpdateCommand.QueryWriteStatus] 
                    = new Action<ParseMessage>(OnQueryWriteStatus);

                // Uploads are staged in a D2KDB subfolder of the user temp directory. The trailing
                // backslash lets SendData append the file name directly.
                this.TempPath = System.IO.Path.GetTempPath();
                this.TempPath = string.Format("{0}D2KDB\\", this.TempPath);

                if (!System.IO.Directory.Exists(this.TempPath))
                {
                    System.IO.Directory.CreateDirectory(this.TempPath);
                }
                // Each timer name is bound to its handler once here. Later code only starts and
                // stops the timers by name, passing a delay such as 20000 or 1000 to each Start.
                m_thTimeout.RegisterTimer(TIMEOUT.RECONNECT, OnReconnectTimeout);
                m_thTimeout.RegisterTimer(TIMEOUT.RECEIVE, OnReceiveTimeout);
                m_thTimeout.RegisterTimer(TIMEOUT.REQUEST, OnRequestTimeout);
                m_thTimeout.RegisterTimer(TIMEOUT.REBOOT, OnRebootTimeout);
                m_thTimeout.RegisterTimer(TIMEOUT.RECONFIRM, OnRecomfirmTimeout);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        /// <summary>
        /// 転送するファームのファイル名、内容と確認値
        /// </summary>
        protected virtual string FirmFileName
        {
            // Name under which the firmware is staged and uploaded. This property, FirmData and
            // FirmCheck are virtual, so a derived class can send a different image and check
            // string through the same sequence.
            get { return m_s2012FirmFileName; }
        }
        protected virtual byte[] FirmData
        {
            // Image read from the embedded resource _2012CFirm and written out by SendData.
            get { return Properties.Resources._2012CFirm; }
        }
        protected virtual string FirmCheck
        {
            // Space-separated hex text that Parsing turns into at least three numbers for the
            // NotifySendData payload.
            get { return Properties.Resources._2012CFirmChk; }
        }
        /// <summary>
        /// リソースを解放する
        /// </summary>
        protected override void DeleteResource()
        {
            // In Reboot and Reconnect nothing is released, because the connection is expected to
            // drop and the timers are still needed to reconnect. Any other mode does the full
            // release: base resources, the dispatch table and any leftover staged file. Errors are
            // logged and swallowed, so the timer handlers that call this keep running.
            try
            {
                switch (this.WaitMode)
                {
                    case WAITMODE.Reboot:
                        break;
                    case WAITMODE.Reconnect:
                        break;
                    default:
                        base.DeleteResource();
                        if (m_dicActions != null)
                        {
                            m_dicActions = null;
                        }
                        if (this.TempFileName != null)
                        {
                            System.IO.File.Delete(this.TempFileName);
                        }
                        break;
                }
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        public string PathForFactoryBin
        {
            get;
            set;
        }
        public string PathForUpdateBin
        {
            get;
            set;
        }
        /// <summary>
        /// Outcome of the run. It stays INPROGRESS until a failure sets its cause or
        /// FinalizeTransfer sets SUCCESS, and event handlers read it through the event args.
        /// </summary>
        public ERRORCODE ErrorCode
        {
            get;
            private set;
        }
        /// <summary>
        /// Current step of the update sequence. The reply handlers ignore replies that do not match
        /// it, and the timer handlers branch on it.
        /// </summary>
        public WAITMODE WaitMode
        {
            get;
            set;
        }
        /// <summary>
        /// Path of the staged firmware copy while that copy exists. It is cleared after a
        /// successful upload, so DeleteResource does not delete the file a second time.
        /// </summary>
        private string TempFileName { get; set; }
        private string TempPath { get; set; }
        /// <summary>
        /// プログレス状態
        /// </summary>
        public int ProgressState
        {
            // Reads the percentage from m_ph, which SendData creates when the upload starts.
            get { return m_ph.Percentage; }
        }

        /// <summary>
        /// Counts the "still busy" (0) status replies. It is reset to 0 when check polling starts
        /// and again when check status reports success, so during write polling it counts only
        /// write-status polls.
        /// </summary>
        public int CheckingCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Every event passes this manager in its args. Aborted is raised for failed connects,
        /// aborts and unexpected closes; Disconnected is raised only for a disconnect that did not
        /// follow Abort.
        /// </summary>
        public event EventHandler<NotifyFirmUpdateFor2012CEventArgs> NotifyConnectedEvent;
        public event EventHandler<NotifyFirmUpdateFor2012CEventArgs> NotifyProgressEvent;
        public event EventHandler<NotifyFirmUpdateFor2012CEventArgs> NotifyCompletedEvent;
        public event EventHandler<NotifyFirmUpdateFor2012CEventArgs> NotifyAbortedEvent;
        public event EventHandler<NotifyFirmUpdateFor2012CEventArgs> NotifyDisconnectedEvent;
        #region タイマーイベント
        /// <summary>
        /// 再接続タイムアウト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReconnectTimeout(
            object sender,
            EventArgs e
            )
        {
            // Fires during the reconnect after a reboot, including after a failed reconnect
            // attempt. In Reconnect mode DeleteResource keeps everything and a new connection is
            // begun. If the mode has moved on, resources are fully released and the run is
            // reported as aborted, with CONNECTERROR unless a cause is already set.
            try
            {
                var tm = sender as DispatcherTimer;
                if (tm != null)
                {
                    // The timer is stopped by its own tag, so each Start gives exactly one firing.
                    m_thTimeout.Stop(tm.Tag);

                    DeleteResource();
                    if (this.WaitMode != WAITMODE.Reconnect)
                    {
                        if (this.ErrorCode == ERRORCODE.INPROGRESS)
                        {
                            this.ErrorCode = ERRORCODE.CONNECTERROR;
                        }
                        if (this.NotifyAbortedEvent != null)
                        {
                            NotifyAbortedEvent(
                                this,
                                new NotifyFirmUpdateFor2012CEventArgs(this)
                                );
                        }
                    }
                    else
                    {
                        base.BeginConnect();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 受信タイムアウト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReceiveTimeout(
            object sender,
            EventArgs e
            )
        {
            // Runs when no reply arrived within the limit set when a command was sent.
            try
            {
                var tm = sender as DispatcherTimer;
                if (tm != null)
                {
                    m_thTimeout.Stop(tm.Tag);
                }

                // In Reboot, silence is the expected sign that the device has gone down to
                // restart. The reboot limit and alive polling stop, the mode becomes Reconnect,
                // and the connection is closed so the reconnect cycle can begin.
                if (this.WaitMode == WAITMODE.Reboot)
                {
                    m_thTimeout.Stop(TIMEOUT.REBOOT);
                    m_thTimeout.Stop(TIMEOUT.REQUEST);

                    this.WaitMode = WAITMODE.Reconnect;
                    base.Disconnect(true);
                    if (this.NotifyProgressEvent != null)
                    {
                        NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                    }
                }
                else
                {
                    // Outside Reboot, silence is a failure: NOREPLY is recorded unless a cause
                    // exists, and the run aborts once.
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.NOREPLY;
                    }
                    if (!m_bAbort)
                    {
                        Abort();
                    }
                }
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 要求タイムアウト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRequestTimeout(
            object sender, 
            EventArgs e
            )
        {
            // Sends the next command when a request delay elapses, chosen by WaitMode. While the
            // FTP upload runs the mode is QueryUpdateMode, so the default branch sends alive
            // queries. After write status reports success the mode is Reboot, and the default
            // branch polls alive with a 3000 receive limit.
            try
            {
                var tm = sender as DispatcherTimer;
                if (tm != null)
                {
                    m_thTimeout.Stop(tm.Tag);
                }
                switch(this.WaitMode)
                {
                    case WAITMODE.QueryCheckStatus:
                        QueryCheckStatus();
                        break;
                    // CompleteCheckStatus becomes write-status polling here, so the first
                    // QueryWriteStatus goes out one 1000 delay after the check succeeds.
                    case WAITMODE.CompleteCheckStatus:
                    case WAITMODE.QueryWriteStatus:
                        this.WaitMode = WAITMODE.QueryWriteStatus;
                        QueryWriteStatus();
                        break;
                    default:
                        QueryAlive();
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 起動タイムアウト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRebootTimeout(
            object sender,
            EventArgs e
            )
        {
            // Started with 10000 when write status reports success. If the device is still
            // answering alive queries when it fires, the reboot is taken as failed. Done and
            // OnReceiveTimeout stop this timer when the device drops off first.
            try
            {
                var tm = sender as DispatcherTimer;
                if (tm != null)
                {
                    m_thTimeout.Stop(tm.Tag);
                }
                this.WaitMode = WAITMODE.Idle;
                if (this.ErrorCode == ERRORCODE.INPROGRESS)
                {
                    this.ErrorCode = ERRORCODE.REBOOTERROR;
                }
                // Idle is set before Abort, so the disconnect that follows is not treated as the
                // expected reboot drop.
                Abort();
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 再確認タイムアウト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecomfirmTimeout(
            object sender,
            EventArgs e
            )
        {
            // Started by Done with 15000, alongside the 10000 reconnect timer. If no confirming
            // update-mode reply arrives before it fires, Idle is set so that DeleteResource does a
            // full release, and the run aborts with RECONFIRMERROR.
            try
            {
                var tm = sender as DispatcherTimer;
                if (tm != null)
                {
                    m_thTimeout.Stop(tm.Tag);
                }
                this.WaitMode = WAITMODE.Idle;
                DeleteResource();
                if (this.ErrorCode == ERRORCODE.INPROGRESS)
                {
                    this.ErrorCode = ERRORCODE.RECONFIRMERROR;
                }
                Abort();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        #region ファイル転送制御
        /// <summary>
        /// ライフチェックコマンド
        /// </summary>
        private void QueryAlive()
        {
            // The pending request timer is stopped first, so only the reply handler schedules the
            // next query. The receive limit is 20000 normally and 3000 in Reboot, so a device that
            // has stopped to restart is noticed quickly.
            m_thTimeout.Stop(TIMEOUT.REQUEST);
            if (this.WaitMode != WAITMODE.Reboot)
            {
                m_thTimeout.Start(TIMEOUT.RECEIVE, 20000);
            }
            else
            {
                m_thTimeout.Start(TIMEOUT.RECEIVE, 3000);
            }
            byte[] aryData = MELDARIA.FirmUpdate.ParseMessage.CreateMessage(
                'U',
                FirmUpdateCommand.QueryAlive,
                null
                );
            // Sending is asynchronous; the reply arrives later through NotifyOnReceive.
            Client.BeginSend(aryData, null);
        }
        /// <summary>
        /// 読み込みモード確認コマンド
        /// </summary>
        private void QueryUpdateMode()
        {
            // Sent on every successful connect. In Reconnect the mode is kept, so
            // OnQueryUpdateMode treats the reply as post-reboot confirmation instead of starting a
            // new upload.
            m_thTimeout.Stop(TIMEOUT.REQUEST);
            m_thTimeout.Start(TIMEOUT.RECEIVE, 20000);
            if (this.WaitMode != 
                MELDARIA.FirmUpdate.WAITMODE.Reconnect)
            {
                this.WaitMode = MELDARIA.FirmUpdate.WAITMODE.QueryUpdateMode;
            }
            byte[] aryData = MELDARIA.FirmUpdate.ParseMessage.CreateMessage(
                'U',
                MELDARIA.FirmUpdate.FirmUpdateCommand.QueryUpdateMode,
                null
                );
            Client.BeginSend(aryData, null);
        }
        /// <summary>
        /// 入力文字列を16進数文字配列に変換する。
        /// </summary>
        /// <param name="sParam">変換前文字列</param>
        /// <returns>変換後文字列配列</returns>
        private static uint[] Parsing(string sParam)
        {
            // Splits the text at single spaces and reads each piece as hex, with trailing CR and
            // LF dropped. For "1A2B 00FF 0003" plus CR LF the pieces give {0x1A2B, 0xFF, 0x3}. The
            // loop ends after the piece that has no following space. Any piece that is not hex,
            // including an empty one from two adjacent spaces or a trailing space, makes the
            // method return null.
            try
            {
                int ii = 0;
                int op = 0;
                int os = 0;
                List<uint> lst = new List<uint>();
                while (op != -1)
                {
                    op = sParam.IndexOf(' ', ii);
                    if (op == -1)
                    {
                        os = sParam.Length - ii;
                    }
                    else
                    {
                        os = op - ii;
                    }
                    var sDat = sParam.Substring(ii, os).TrimEnd(new char[] { '\r', '\n' });
                    var item = Convert.ToUInt32(sDat, 16);
                    lst.Add(item);
                    ii = op + 1;
                }
                return lst.ToArray();
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// データ送信完了通知
        /// </summary>
        private void NotifySendData()
        {
            // Sent when the upload has finished. The 20-byte payload leaves bytes 0 to 9 zero and
            // puts Value at 10 to 13, SigSum at 14 to 17 and Model, narrowed to 16 bits, at 18 to
            // 19. Each value passes through EndianHelper.Change before BitConverter.
            m_thTimeout.Stop(TIMEOUT.REQUEST);
            m_thTimeout.Start(TIMEOUT.RECEIVE, 20000);

            this.WaitMode = WAITMODE.NotifySendData;
            UInt32[] uint32 = Parsing(FirmCheck);
            byte[] aryBuf = new byte[20];
            byte[] Value = BitConverter.GetBytes(MELDARIA.WPFHelper.EndianHelper.Change(uint32[0]));
            byte[] SigSum = BitConverter.GetBytes(MELDARIA.WPFHelper.EndianHelper.Change(uint32[1]));
            // Convert.ToUInt16 throws OverflowException if the third parsed value is above 65535.
            byte[] Model = BitConverter.GetBytes(MELDARIA.WPFHelper.EndianHelper.Change(Convert.ToUInt16(uint32[2])));
            Array.Copy(Value, 0, aryBuf, 10, 4);
            Array.Copy(SigSum, 0, aryBuf, 14, 4);
            Array.Copy(Model, 0, aryBuf, 18, 2);
            byte[] aryData = MELDARIA.FirmUpdate.ParseMessage.CreateMessage(
                'U',
                MELDARIA.FirmUpdate.FirmUpdateCommand.NotifySendData,
                aryBuf
                ); 
            Client.BeginSend(aryData, null);
        }
        /// <summary>
        /// ファームの確認状態の確認コマンド
        /// </summary>
        private void QueryCheckStatus()
        {
            // One poll of check status; OnQueryCheckStatus either schedules the next poll or moves
            // to the next step.
            m_thTimeout.Stop(TIMEOUT.REQUEST);
            m_thTimeout.Start(TIMEOUT.RECEIVE, 20000);
            byte[] aryData = MELDARIA.FirmUpdate.ParseMessage.CreateMessage(
                'U',
                MELDARIA.FirmUpdate.FirmUpdateCommand.QueryCheckStatus,
                null
                );
            Client.BeginSend(aryData, null);
        }
        /// <summary>
        /// ファームの書込み状態の確認コマンド
        /// </summary>
        private void QueryWriteStatus()
        {
            // The mode is set here as well, so a poll sent again from OnRequestTimeout is still
            // matched by OnQueryWriteStatus.
            m_thTimeout.Stop(TIMEOUT.REQUEST);
            m_thTimeout.Start(TIMEOUT.RECEIVE, 20000);
            this.WaitMode = WAITMODE.QueryWriteStatus;
            byte[] aryData = MELDARIA.FirmUpdate.ParseMessage.CreateMessage(
                'U',
                MELDARIA.FirmUpdate.FirmUpdateCommand.QueryWriteStatus,
                null
                );
            Client.BeginSend(aryData, null);
        }
        /// <summary>
        /// 指定したファイルを読み込む
        /// </summary>
        /// <param name="sFilePath">ファイルパス</param>
        /// <returns>読み込んだデータ</returns>
        private byte[] OpenLocalFile(string sFilePath)
        {
            // Returns the whole file, or null when the path is null, the file is missing, or
            // reading throws.
            byte[] aryData = null;

            try
            {
                if ((sFilePath != null) && System.IO.File.Exists(sFilePath))
                {
                    using (var fst = new System.IO.FileStream(sFilePath, System.IO.FileMode.Open))
                    {
                        long nLength = fst.Length;
                        aryData = new byte[nLength];
                        fst.Read(aryData, 0, Convert.ToInt32(nLength));
                    }
                }
            }
            catch (Exception)
            {
            }
            return aryData;
        }
        /// <summary>
        /// 指定したデータをFTPサーバーに送る
        /// </summary>
        /// <param name="sFileName">送信先ファイル名</param>
        /// <param name="bData">送信データ</param>
        private void SendData(string sFileName, byte[] bData)
        {
            this.TempFileName = string.Format("{0}{1}", this.TempPath, sFileName);
            using (var stream = System.IO.File.Open(
                this.TempFileName,
                System.IO.FileMode.Create
                ))
            {
                stream.Write(bData, 0, bData.Length);
            }
            string sUrl = string.Format(
                "ftp://{0}/data/{1}",
                this.TargetIPAddress,
                sFileName);
            var fsRead = new System.IO.FileStream(
                this.TempFileName,
                System.IO.FileMode.Open,
                System.IO.FileAccess.Read
                );
            MELDARIA.WPFHelper.FTPClient.UploadFile(
                sUrl,
                fsRead,
                OnFTPSendResult,
                OnFTPSendProcess,
                false
                );

            // The progress counter is sized from the staged file length, so its percentage covers
            // the whole upload.
            m_ph = new ProgressHelper(fsRead.Length);
        }
        #endregion
        #region 通信結果ハンドラ
        /// <summary>
        /// ライフチェックの通信結果ハンドラ
        /// </summary>
        /// <param name="pm"></param>
        private void OnQueryAlive(ParseMessage pm)
        {
            // An alive reply must carry no data. Anything else records BADREPLY, aborts, and
            // throws out of NotifyOnReceive.
            m_thTimeout.Stop(TIMEOUT.RECEIVE);
            if (pm.Data.Length != 0)
            {
                if (this.ErrorCode == ERRORCODE.INPROGRESS)
                {
                    this.ErrorCode = ERRORCODE.BADREPLY;
                }
                Abort();
                throw new Exception("OnQueryAlive:pm.DataLength != 0");
            }
            else
            {
                // The next alive query is scheduled 15000 later normally, and 1000 later in
                // Reboot, so the device is polled until it stops answering.
                if (this.WaitMode != WAITMODE.Reboot)
                {
                    m_thTimeout.Start(TIMEOUT.REQUEST, 15000);
                }
                else
                {
                    m_thTimeout.Start(TIMEOUT.REQUEST, 1000);
                }
            }
        }
        /// <summary>
        /// 読み込みモードの通信結果ハンドラ
        /// </summary>
        /// <param name="pm"></param>
        private void OnQueryUpdateMode(ParseMessage pm)
        {
            // The reply must carry exactly one data byte; the value of that byte is not inspected
            // here.
            m_thTimeout.Stop(TIMEOUT.RECEIVE);
            if (pm.Data.Length != 1)
            {
                if (this.ErrorCode == ERRORCODE.INPROGRESS)
                {
                    this.ErrorCode = ERRORCODE.BADREPLY;
                }
                Abort();
                throw new Exception("OnQueryUpdateMode:pm.DataLength != 1");
            }
            else if (this.WaitMode == WAITMODE.Reconnect)
            {
                this.WaitMode = WAITMODE.Done;
                m_thTimeout.Stop(TIMEOUT.RECONFIRM);
                m_thTimeout.Stop(TIMEOUT.RECONNECT);
                FinalizeTransfer();
            }
            else if(this.WaitMode == WAITMODE.QueryUpdateMode)
            {
                m_thTimeout.Start(TIMEOUT.REQUEST, 15000);
                SendData(FirmFileName, FirmData);
            }
        }
        /// <summary>
        /// データ転送完了通知の通信結果ハンドラ
        /// </summary>
        /// <param name="pm"></param>
        private void OnNotifySendData(ParseMessage pm)
        {
            // Acted on only in NotifySendData mode. An empty reply starts check polling with
            // CheckingCount at 0, and the first QueryCheckStatus goes out one 1000 delay later.
            m_thTimeout.Stop(TIMEOUT.RECEIVE);
            if (this.WaitMode == WAITMODE.NotifySendData)
            {
                if (pm.Data.Length != 0)
                {
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.BADREPLY;
                    }
                    Abort();
                    throw new Exception("OnNotifySendData:pm.Length != 0");
                }
                else
                {
                    if (this.NotifyProgressEvent != null)
                    {
                        NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                    }

                    this.CheckingCount = 0;
                    this.WaitMode = WAITMODE.QueryCheckStatus;
                    m_thTimeout.Start(TIMEOUT.REQUEST, 1000);
                }
            }
        }
        /// <summary>
        /// チェック状態確認の通信結果ハンドラ
        /// </summary>
        /// <param name="pm"></param>
        private void OnQueryCheckStatus(ParseMessage pm)
        {
            m_thTimeout.Stop(TIMEOUT.RECEIVE);
            if (this.WaitMode == WAITMODE.QueryCheckStatus)
            {
                if (pm.Data.Length != 1)
                {
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.BADREPLY;
                    }
                    Abort();
                    throw new Exception("QueryCheckStatus:pm.Length != 1");
                }
                else
                {
                    // Status byte 0 means keep polling: CheckingCount rises and another poll is
                    // scheduled. Byte 1 moves to CompleteCheckStatus, which OnRequestTimeout turns
                    // into write-status polling. Byte 2 ends the run with CHECKERROR. For example,
                    // replies 0, 0, 1 raise progress with CheckingCount 1, 2, then 0.
                    switch (pm.Data[0])
                    {
                        case 0:
                            this.CheckingCount += 1;
                            if (this.NotifyProgressEvent != null)
                            {
                                NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                            }
                            m_thTimeout.Start(TIMEOUT.REQUEST, 1000);
                            break;
                        case 1:
                            this.WaitMode = WAITMODE.CompleteCheckStatus;
                            this.CheckingCount = 0;
                            if (this.NotifyProgressEvent != null)
                            {
                                NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                            }
                            m_thTimeout.Start(TIMEOUT.REQUEST, 1000);
                            break;
                        case 2:
                            if (this.ErrorCode == ERRORCODE.INPROGRESS)
                            {
                                this.ErrorCode = ERRORCODE.CHECKERROR;
                            }
                            Abort();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 書込み状態確認の通信結果ハンドラ
        /// </summary>
        /// <param name="pm"></param>
        private void OnQueryWriteStatus(ParseMessage pm)
        {
            m_thTimeout.Stop(TIMEOUT.RECEIVE);
            if (this.WaitMode == WAITMODE.QueryWriteStatus)
            {
                if (pm.Data.Length != 1)
                {
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.BADREPLY;
                    }
                    Abort();
                    throw new Exception("OnQueryWriteStatus:pm.Length != 1");
                }
                else
                {
                    // The bytes mean the same as for check status. On 1 the mode becomes Reboot
                    // and two timers start: a 1000 request timer that begins alive polling, and
                    // the 10000 reboot limit. On 2 the run ends with WRITEERROR.
                    switch (pm.Data[0])
                    {
                        case 0:
                            this.CheckingCount += 1;
                            if (this.NotifyProgressEvent != null)
                            {
                                NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                            }
                            m_thTimeout.Start(TIMEOUT.REQUEST, 1000);
                            break;
                        case 1:
                            this.WaitMode = WAITMODE.Reboot;
                            m_thTimeout.Start(TIMEOUT.REQUEST, 1000);
                            if (this.NotifyProgressEvent != null)
                            {
                                NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                            }
                            m_thTimeout.Start(TIMEOUT.REBOOT, 10000);
                            break;
                        case 2:
                            if (this.ErrorCode == ERRORCODE.INPROGRESS)
                            {
                                this.ErrorCode = ERRORCODE.WRITEERROR;
                            }
                            Abort();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// FTP送信結果ハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFTPSendResult(object sender, FTPResultEventArgs e)
        {
            // Once an abort has begun, the upload result is not acted on.
            try
            {
                if (m_bAbort)
                {
                    Abort();
                    return;
                }
                if (!e.IsSuccess)
                {
                    // A WebException whose message contains the FTP passive-mode reply "227
                    // Entering Passive Mode" is taken as a firewall block. FIREWALLERROR is set
                    // whatever the earlier cause, and the INPROGRESS check below then leaves it in
                    // place.
                    if (e.Error is System.Net.WebException)
                    {
                        System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(
                            "227 Entering Passive Mode");
                        System.Text.RegularExpressions.Match mc 
                            = rg.Match(e.Error.Message);
                        if (mc.Success)
                        {
                            this.ErrorCode = ERRORCODE.FIREWALLERROR;
                        }
                    }
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.FTPERROR;
                    }
                    Abort();
                }
                else
                {
                    // On success the staged copy is deleted and its path cleared before the device
                    // is told that the upload is complete.
                    if (this.TempFileName != null)
                    {
                        System.IO.File.Delete(this.TempFileName);
                        this.TempFileName = null;
                    }
                    NotifySendData();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// FTP送信経過ハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFTPSendProcess(object sender, FTPProcessEventArgs e)
        {
            // Each successful chunk adds e.DataSize to the counter and raises progress, so
            // listeners can read ProgressState. A failed chunk ends the run with FTPERROR.
            try
            {
                if (m_bAbort)
                {
                    Abort();
                    return;
                }
                if (!e.IsSuccess)
                {
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.FTPERROR;
                    }
                    Abort();
                }
                else
                {
                    m_ph.Add(e.DataSize);
                    if (this.NotifyProgressEvent != null)
                    {
                        NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        #region 通信イベントハンドラ
        /// <summary>
        /// 接続結果通知
        /// </summary>
        /// <param name="bSuccess"></param>
        protected override void NotifyOnConnect(bool bSuccess)
        {
            // The first connect and each post-reboot reconnect both start with QueryUpdateMode;
            // only the first one raises NotifyConnectedEvent.
            if (bSuccess)
            {
                if (m_thTimeout != null)
                {
                    m_thTimeout.Stop(TIMEOUT.RECONNECT);
                }
                QueryUpdateMode();
                if (this.WaitMode != MELDARIA.FirmUpdate.WAITMODE.Reconnect)
                {
                    if (this.NotifyConnectedEvent != null)
                    {
                        this.NotifyConnectedEvent(
                            this,
                            new NotifyFirmUpdateFor2012CEventArgs(this)
                            );
                    }
                }
            }
            else
            {
                // A failed first connect is reported as aborted with CONNECTERROR. While
                // reconnecting, a retry is scheduled 1000 later through OnReconnectTimeout.
                if (this.WaitMode != WAITMODE.Reconnect)
                {
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.CONNECTERROR;
                    }
                    if (this.NotifyAbortedEvent != null)
                    {
                        this.NotifyAbortedEvent(
                            this,
                            new NotifyFirmUpdateFor2012CEventArgs(this)
                            );
                    }
                }
                else
                {
                    m_thTimeout.Start(TIMEOUT.RECONNECT, 1000);
                }
            }
        }
        /// <summary>
        /// 切断通知
        /// </summary>
        protected override void NotifyOnDisconnect()
        {
            // Done first updates the mode and timers. A disconnect that followed Abort is then
            // reported as aborted, and any other disconnect as a plain disconnect.
            Done();
            if (!m_bAbort)
            {
                if (this.NotifyDisconnectedEvent != null)
                {
                    this.NotifyDisconnectedEvent(
                        this,
                        new NotifyFirmUpdateFor2012CEventArgs(this)
                        );
                }
            }
            else
            {
                if (this.NotifyAbortedEvent != null)
                {
                    this.NotifyAbortedEvent(
                        this,
                        new NotifyFirmUpdateFor2012CEventArgs(this)
                        );
                }
            }
        }
        /// <summary>
        /// クローズ通知
        /// </summary>
        protected override void NotifyOnClose()
        {
            Done();
            // The mode is checked after Done, so a close during Reboot, which Done has just turned
            // into Reconnect, is also treated as the expected drop.
            if (this.WaitMode != WAITMODE.Reconnect)
            {
                if (this.NotifyAbortedEvent != null)
                {
                    this.NotifyAbortedEvent(
                        this,
                        new NotifyFirmUpdateFor2012CEventArgs(this)
                        );
                }
            }
        }
        /// <summary>
        /// 受信通知
        /// </summary>
        /// <param name="fq"></param>
        protected override void NotifyOnReceive(FIFOQueue fq)
        {
            // All queued bytes are read and parsed as one frame.
            byte[] aryByte = fq.Read(fq.GetCount());
            var pm = new MELDARIA.FirmUpdate.ParseMessage(aryByte);
            // Frames whose direction is not 'D' are ignored, as are commands with no handler.
            // Exceptions from parsing, or from a handler that rejects a reply, pass on to the
            // caller.
            if (pm.Direction != 'D'){ return; }
            if (m_dicActions.ContainsKey(pm.Command))
            {
                m_dicActions[pm.Command](pm);
            }
        }
        /// <summary>
        /// 切断時の状態処理
        /// </summary>
        protected void Done()
        {
            // After a full release (any mode but Reboot and Reconnect) the timers are gone.
            if (m_thTimeout != null) m_thTimeout.Stop(TIMEOUT.RECEIVE);
            // In Reboot the drop is the expected restart: polling stops, the mode becomes
            // Reconnect, and a 10000 reconnect timer and a 15000 reconfirm limit start. In
            // Reconnect a further drop starts both timers again. In any other mode a drop while
            // still INPROGRESS becomes CONNECTRESET plus an abort; after success or an earlier
            // failure nothing more is done.
            switch (this.WaitMode)
            {
                case WAITMODE.Reboot:
                    m_thTimeout.Stop(TIMEOUT.REBOOT);
                    m_thTimeout.Stop(TIMEOUT.REQUEST);
                    this.WaitMode = WAITMODE.Reconnect;
                    if (this.NotifyProgressEvent != null)
                    {
                        NotifyProgressEvent(this, new NotifyFirmUpdateFor2012CEventArgs(this));
                    }
                    m_thTimeout.Start(TIMEOUT.RECONNECT, 10000);
                    m_thTimeout.Start(TIMEOUT.RECONFIRM, 15000);
                    break;
                case WAITMODE.Reconnect:
                    m_thTimeout.Start(TIMEOUT.RECONNECT, 10000);
                    m_thTimeout.Start(TIMEOUT.RECONFIRM, 15000);
                    break;
                default:
                    if (this.ErrorCode == ERRORCODE.INPROGRESS)
                    {
                        this.ErrorCode = ERRORCODE.CONNECTRESET;
                        Abort();
                    }
                    break;
            }
        }
        /// <summary>
        /// 中断する
        /// </summary>
        private void Abort()
        {
            // The m_bAbort check means repeated calls from timers, FTP callbacks and Done
            // disconnect only once. NotifyOnDisconnect reports the disconnect that follows as
            // aborted.
            if (!m_bAbort)
            {
                m_bAbort = true;
                Disconnect(true);
            }
        }
        /// <summary>
        /// ファイル転送を完了させる
        /// </summary>
        private void FinalizeTransfer()
        {
            // SUCCESS is set before the completed event so handlers see it. It is also set before
            // disconnecting, so Done's default case does not turn the drop into CONNECTRESET.
            this.ErrorCode = ERRORCODE.SUCCESS;
            if (this.NotifyCompletedEvent != null)
            {
                this.NotifyCompletedEvent(
                    this,
                    new NotifyFirmUpdateFor2012CEventArgs(this)
                    );
            }
            Disconnect(true);
        }
        #endregion
    }
}
