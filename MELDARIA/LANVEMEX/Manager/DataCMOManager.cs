/*
 * Runs the console-operation TCP link for one console: it watches the database for changed console
 * status tables and turns pending changes into outgoing frames. Database change events and timer
 * callbacks only queue a command or post OnRequestSendorQuery to the GUI dispatcher, so the
 * decision to send happens there. In that decision, pending updates go before pending queries, and
 * an empty header-only live check goes out when nothing is pending. Each frame starts the ack-wait
 * and live-check timers. Any received data stops the ack wait, and a missed ack closes the client.
 * On connect, the four status tables are flagged for query and their query commands are queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System.IO;
using System.Data.Common;
using System.Windows.Threading;
using System.Windows;

namespace MELDARIA.LANVEMEX.Manager
{
    public class DataCMOManager : DataCMManager
    {
        #region Structure/Enum
        /// <summary>
        /// Keys for the three one-shot entries in the base timer holder; each callback stops its
        /// own entry, and the Process methods start them again.
        /// </summary>
        private enum TIMEOUT
        {
            WAITACK = 1,
            CHECKING = 2,
            LIVECHECK = 3,
        }
        #endregion
        #region Define

        /// <summary>
        /// Fixed frame header: 'U', the console ID as ASCII digits, '0', then a one-byte item
        /// count.
        /// </summary>
        private const int g_nHeaderLength = 4;
        /// <summary>
        /// Interval passed to the timer for the ack wait; when it runs out, OnReceiveTimeout closes
        /// the client.
        /// </summary>
        private const int g_nWaitAck = 20000;
        /// <summary>
        /// Interval passed to the timer for re-checking the queues after each frame and after
        /// connect.
        /// </summary>
        private const int g_nIntervalLiveCheck = 5000;
        #endregion
        #region Constructor / Destructor
        public DataCMOManager(ConsoleIDType nConsoleID, IPAddress ipaTarget)
            : base(nConsoleID, DataConst.M_TCPPORT_CONSOLE_OPERATION)
        {
            try
            {
                m_ipaTarget = ipaTarget;
                // Registers each timer key with its callback once, before any Start call can use
                // it.
                m_thTimeout.RegisterTimer((DataCMOManager.TIMEOUT.WAITACK), OnReceiveTimeout);
                m_thTimeout.RegisterTimer((DataCMOManager.TIMEOUT.CHECKING), OnQueryTimeout);
                m_thTimeout.RegisterTimer((DataCMOManager.TIMEOUT.LIVECHECK), OnLiveCheck);

                // Subscribes to changes of the console send flag; DeleteResource removes the
                // subscription.
                DataDynamic.ConsoleSendFlagUpdated += new EventHandler<RowUpdatedEventArgs>(DataCMOManager_SendFlagUpdated);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Property
        /// <summary>
        /// Holds pending update commands, with no duplicates; they are only markers, because
        /// ProcessSend rebuilds all four update tables no matter which one is queued.
        /// </summary>
        private Queue<DataCMOCommand> m_queMustSend = new Queue<DataCMOCommand>();
        /// <summary>
        /// Holds the query commands queued on connect; it is cleared in one step before
        /// ProcessQuery builds every query table.
        /// </summary>
        private Queue<DataCMOCommand> m_queMustQuery = new Queue<DataCMOCommand>();
        private Dictionary<DataCMOCommand, RowUpdatedEventArgs> m_dicEventArgs = new Dictionary<DataCMOCommand, RowUpdatedEventArgs>();
        /// <summary>
        /// Holds element IDs from the last update table that produced data; each table that
        /// produces data overwrites the previous value.
        /// </summary>
        private List<int> m_lstSendEID;
        private string m_sSendTableName;
        private string m_sQueryTableName;
        /// <summary>
        /// Maps a changed table name to the update command that sends it.
        /// </summary>
        static readonly Dictionary<string, DataCMOCommand> m_dicSendCommand = new Dictionary<string, DataCMOCommand>();
        /// <summary>
        /// Maps a table name to its query command.
        /// </summary>
        static readonly Dictionary<string, DataCMOCommand> m_dicQueryCommand = new Dictionary<string, DataCMOCommand>();
        /// <summary>
        /// Maps each command back to its database table; the fader table serves both QueryChannel
        /// and UpdateFaderPos, and the function-key table serves both function-key commands.
        /// </summary>
        static readonly Dictionary<DataCMOCommand, DataDynamic.TableName> m_dicDBTableName = new Dictionary<DataCMOCommand, DataDynamic.TableName>();
        #endregion

        #region Method
        static DataCMOManager()
        {
            m_dicSendCommand[DataDynamic.TableName.DBStatusConsoleFader.ToString()] = DataCMOCommand.UpdateFaderPos;
            m_dicSendCommand[DataDynamic.TableName.DBStatusConsoleChOn.ToString()] = DataCMOCommand.UpdateChannelOn;
            m_dicSendCommand[DataDynamic.TableName.DBStatusConsoleMonitor.ToString()] = DataCMOCommand.UpdateMonitor;
            m_dicSendCommand[DataDynamic.TableName.DBStatusConsoleFuncKey.ToString()] = DataCMOCommand.UpdateFuncKey;

            m_dicQueryCommand[DataDynamic.TableName.DBStatusConsoleFader.ToString()] = DataCMOCommand.QueryChannel;
            m_dicQueryCommand[DataDynamic.TableName.DBStatusConsoleFuncKey.ToString()] = DataCMOCommand.QueryFuncKey;
            m_dicQueryCommand[DataDynamic.TableName.DBStatusConsoleLock.ToString()] = DataCMOCommand.QueryLock;
            m_dicQueryCommand[DataDynamic.TableName.DBStatusConsoleFaderLayer.ToString()] = DataCMOCommand.QueryFaderLayer;

            m_dicDBTableName[DataCMOCommand.QueryChannel] = DataDynamic.TableName.DBStatusConsoleFader;
            m_dicDBTableName[DataCMOCommand.QueryFuncKey] = DataDynamic.TableName.DBStatusConsoleFuncKey;
            m_dicDBTableName[DataCMOCommand.QueryLock] = DataDynamic.TableName.DBStatusConsoleLock;
            m_dicDBTableName[DataCMOCommand.QueryFaderLayer] = DataDynamic.TableName.DBStatusConsoleFaderLayer;

            m_dicDBTableName[DataCMOCommand.UpdateFaderPos] = DataDynamic.TableName.DBStatusConsoleFader;
            m_dicDBTableName[DataCMOCommand.UpdateChannelOn] = DataDynamic.TableName.DBStatusConsoleChOn;
            m_dicDBTableName[DataCMOCommand.UpdateMonitor] = DataDynamic.TableName.DBStatusConsoleMonitor;
            m_dicDBTableName[DataCMOCommand.UpdateFuncKey] = DataDynamic.TableName.DBStatusConsoleFuncKey;
        }

        protected override void DeleteResource()
        {
            try
            {
                base.DeleteResource();

                // Removing a new delegate works because delegates to the same instance method
                // compare equal.
                DataDynamic.ConsoleSendFlagUpdated -= new EventHandler<RowUpdatedEventArgs>(DataCMOManager_SendFlagUpdated);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public event EventHandler<NotifyDataCMOEventArgs> NotifyConnectEvent;
        public event EventHandler<NotifyDataCMOEventArgs> NotifyDisconnectEvent;
        public event EventHandler<NotifyDataCMOEventArgs> NotifyCloseEvent;

        /// <summary>
        /// Sends take priority. With updates pending and no ack outstanding, the queue is emptied
        /// and one frame goes out. Queries run only when no updates are pending and neither the ack
        /// wait nor the check timer is running. With both queues empty, a live check goes out if no
        /// ack is outstanding. If the conditions block, the queue is kept for the next call, which
        /// comes from a timer or a database event.
        /// </summary>
        private void OnRequestSendorQuery()
        {
            try
            {
                if (this.m_queMustSend.Count > 0)
                {
                    if (this.m_thTimeout != null
                        && !this.m_thTimeout.IsEnabled(DataCMOManager.TIMEOUT.WAITACK))
                    {
                        m_queMustSend.Clear();
                        ProcessSend();
                    }
                }
                else if (this.m_queMustQuery.Count > 0)
                {
                    if (this.m_thTimeout != null
                        && !this.m_thTimeout.IsEnabled(DataCMOManager.TIMEOUT.WAITACK)
                        && !this.m_thTimeout.IsEnabled(DataCMOManager.TIMEOUT.CHECKING))
                    {
                        m_queMustQuery.Clear();
                        ProcessQuery();
                    }
                }
                else if (this.m_thTimeout != null
                        && !this.m_thTimeout.IsEnabled(DataCMOManager.TIMEOUT.WAITACK))
                {
                    ProcessLiveCheck();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void DataCMOManager_SendFlagUpdated(object sender, RowUpdatedEventArgs e)
        {

            try
            {
                // A TABLENAME value that isn't a string becomes null; ContainsKey then throws, and
                // the handler logs it.
                string sTableName = e.Row["TABLENAME"] as string;
                if (m_dicSendCommand.ContainsKey(sTableName)
                    && !m_queMustSend.Contains(m_dicSendCommand[sTableName]))
                {
                    this.m_queMustSend.Enqueue(m_dicSendCommand[sTableName]);
                }

                // The dispatch is posted even for tables with no mapping, so every flag change
                // re-runs the send decision on the GUI dispatcher.
                this.DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void OnReceiveTimeout(object sender, EventArgs e)
        {
            try
            {
                this.m_thTimeout.Stop(DataCMOManager.TIMEOUT.WAITACK);

                // No reply within the wait period ends the connection; reconnect and notify
                // handling are left to the base class callbacks.
                this.Client.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void OnQueryTimeout(object sender, EventArgs e)
        {
            try
            {
                this.m_thTimeout.Stop(DataCMOManager.TIMEOUT.CHECKING);

                // This entry stops and re-posts the send decision; that is the only path by which
                // a blocked query gets retried through this timer.
                this.DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void OnLiveCheck(object sender, EventArgs e)
        {
            try
            {
                // LIVECHECK is one-shot, and each frame sent restarts it, so while connected this
                // callback keeps feeding the send decision.
                this.m_thTimeout.Stop(DataCMOManager.TIMEOUT.LIVECHECK);

                this.DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        protected override void NotifyOnConnect(bool bSuccess)
        {
            if (bSuccess)
            {
                if (this.NotifyConnectEvent != null)
                    this.NotifyConnectEvent(this, new NotifyDataCMOEventArgs(this));

                // Starts the periodic re-check at once, so a live check goes out even if the query
                // pass produces no data.
                this.m_thTimeout.Start(DataCMOManager.TIMEOUT.LIVECHECK, g_nIntervalLiveCheck);

                // Query flags are set only for rows of this console's unit ID.
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                dicWhere["CONSOLEUNITID"] = this.ConsoleID;

                // Sets the table's query flag and queues its command; the flag must be set first
                // so that CreateQueryEditData finds rows to send.
                Action<DataDynamic.TableName, DataCMOCommand> action =
                    (name, command) =>
                    {
                        DataDynamic.SetConsoleQueryFlag(name.ToString(), dicWhere);
                        m_queMustQuery.Enqueue(command);
                    };
                action(DataDynamic.TableName.DBStatusConsoleFader, DataCMOCommand.QueryChannel);
                action(DataDynamic.TableName.DBStatusConsoleFuncKey, DataCMOCommand.QueryFuncKey);
                action(DataDynamic.TableName.DBStatusConsoleLock, DataCMOCommand.QueryLock);
                action(DataDynamic.TableName.DBStatusConsoleFaderLayer, DataCMOCommand.QueryFaderLayer);

                this.DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
            else
            {
                if (this.NotifyCloseEvent != null)
                    this.NotifyCloseEvent(this, new NotifyDataCMOEventArgs(this));
            }
        }

        protected override void NotifyOnDisconnect()
        {
            try
            {
                // Once the timer holder is null, no disconnect event is raised; a throwing
                // subscriber makes this manager release its resources.
                if (this.m_thTimeout == null)
                    return;

                if (this.NotifyDisconnectEvent != null)
                    this.NotifyDisconnectEvent(this, new NotifyDataCMOEventArgs(this));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                this.DeleteResource();
            }
        }

        protected override void NotifyOnClose()
        {
            try
            {
                // Same guard as on disconnect: no close event is raised without the timer holder,
                // and a failure releases resources.
                if (this.m_thTimeout == null)
                    return;

                if (this.NotifyCloseEvent != null)
                    this.NotifyCloseEvent(this, new NotifyDataCMOEventArgs(this));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                this.DeleteResource();
            }
        }

        protected override void NotifyOnReceive(FIFOQueue fq)
        {
            try
            {
                // Every received frame counts as the ack; its contents aren't checked here.
                if (this.m_thTimeout.IsEnabled(DataCMOManager.TIMEOUT.WAITACK))
                    this.m_thTimeout.Stop(DataCMOManager.TIMEOUT.WAITACK);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                this.DeleteResource();
            }
        }

        /// <summary>
        /// Appends one table's rows to the shared stream and returns how many items were written;
        /// it returns 0 for commands without a table mapping or when the table produced nothing.
        /// </summary>
        private int CreateSendData(DataCMOCommand command, MemoryStream ms)
        {
            int iCount = 0;
            if (m_dicDBTableName.ContainsKey(command))
            {
                List<int> nlEID = DataDynamic.GetDB(this.UnitID).CreateSendData(ms, this.ConsoleID, m_dicDBTableName[command], (byte)command);
                if (nlEID != null
                    && nlEID.Count > 0)
                {
                    this.m_lstSendEID = nlEID;
                    this.m_sSendTableName = m_dicDBTableName[command].ToString();
                    iCount = nlEID.Count;
                }
            }
            return iCount;
        }

        /// <summary>
        /// Appends the four update tables in a fixed order into one stream; the sum is the item
        /// count written into the header.
        /// </summary>
        private int CreateSendData(MemoryStream ms)
        {
            int iCount = 0;

            iCount += CreateSendData(DataCMOCommand.UpdateFaderPos, ms);
            iCount += CreateSendData(DataCMOCommand.UpdateChannelOn, ms);
            iCount += CreateSendData(DataCMOCommand.UpdateMonitor, ms);
            iCount += CreateSendData(DataCMOCommand.UpdateFuncKey, ms);


            return iCount;
        }

        private void ProcessSend()
        {
            // The capacity is only a starting size; the stream grows if more data is written.
            MemoryStream ms = new MemoryStream(1020);
            int nCount = CreateSendData(ms);
            if (nCount > 0)
            {
                int nLength = Convert.ToInt32(ms.Length);
                // The frame is the header plus the body; for example, console ID 3 and two items
                // give 'U','3','0',0x02 followed by the stream bytes.
                byte[] nData = new byte[g_nHeaderLength + nLength];
                BinaryWriter bw = new BinaryWriter(new MemoryStream(nData));
                bw.Write(Encoding.ASCII.GetBytes("U"));
                bw.Write(Encoding.ASCII.GetBytes(Convert.ToInt32(this.ConsoleID).ToString()));
                bw.Write(Encoding.ASCII.GetBytes("0"));
                // A count above 255 makes Convert.ToByte throw, and OnRequestSendorQuery then logs
                // the error.
                bw.Write(Convert.ToByte(nCount));

                bw.Write(ms.ToArray());
                bw.Close();

                //Send
                this.Client.BeginSend(nData);
                // The ack-wait and live-check timers are restarted only while entry 1 of the
                // disconnect timer isn't running.
                if (!this.m_thTimeoutDisconnect.IsEnabled(1))
                {
                    this.m_thTimeout.Start(DataCMOManager.TIMEOUT.WAITACK, g_nWaitAck);
                    this.m_thTimeout.Start(DataCMOManager.TIMEOUT.LIVECHECK, g_nIntervalLiveCheck);
                }
            }
            else
            {
                // With nothing to send, the decision is posted again; the send queue was already
                // cleared, so the next pass moves on to queries or a live check.
                this.DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
        }

        /// <summary>
        /// Like the update builder, but the database returns the item count directly, and only the
        /// last table that produced items is recorded in m_sQueryTableName.
        /// </summary>
        private int CreateQueryData(DataCMOCommand command, MemoryStream ms)
        {
            int iCount = 0;
            if (m_dicDBTableName.ContainsKey(command))
            {
                iCount = DataDynamic.GetDB(this.UnitID).CreateQueryEditData(ms, this.ConsoleID, m_dicDBTableName[command], (byte)command);
                if (iCount > 0)
                    this.m_sQueryTableName = m_dicDBTableName[command].ToString();
            }

            return iCount;
        }

        private int CreateQueryData(MemoryStream ms)
        {
            int iCount = 0;
            iCount += CreateQueryData(DataCMOCommand.QueryChannel, ms);
            iCount += CreateQueryData(DataCMOCommand.QueryFuncKey, ms);
            iCount += CreateQueryData(DataCMOCommand.QueryLock, ms);
            iCount += CreateQueryData(DataCMOCommand.QueryFaderLayer, ms);
            return iCount;
        }

        /// <summary>
        /// Same frame layout and timer handling as ProcessSend, with the query tables as the body.
        /// </summary>
        private void ProcessQuery()
        {
            MemoryStream ms = new MemoryStream(1020);
            int nCount = CreateQueryData(ms);
            if (nCount > 0)
            {
                int nLength = Convert.ToInt32(ms.Length);
                byte[] nData = new byte[g_nHeaderLength + nLength];
                BinaryWriter bw = new BinaryWriter(new MemoryStream(nData));
                bw.Write(Encoding.ASCII.GetBytes("U"));
                bw.Write(Encoding.ASCII.GetBytes(Convert.ToInt32(this.ConsoleID).ToString()));
                bw.Write(Encoding.ASCII.GetBytes("0"));
                bw.Write(Convert.ToByte(nCount));
                bw.Write(ms.ToArray());
                bw.Close();
                //Send
                this.Client.BeginSend(nData);
                if (!this.m_thTimeoutDisconnect.IsEnabled(1))
                {
                    this.m_thTimeout.Start(DataCMOManager.TIMEOUT.WAITACK, g_nWaitAck);
                    this.m_thTimeout.Start(DataCMOManager.TIMEOUT.LIVECHECK, g_nIntervalLiveCheck);
                }
            }
            else
            {
                this.DispatcherForGUI.BeginInvoke(DispatcherPriority.Normal, new Action(OnRequestSendorQuery));
            }
        }

        /// <summary>
        /// A header-only frame with count 0; sending it also starts the ack wait, so a silent peer
        /// is closed after the wait period.
        /// </summary>
        private void ProcessLiveCheck()
        {
            byte[] nData = new byte[g_nHeaderLength];

            BinaryWriter bw = new BinaryWriter(new MemoryStream(nData));
            bw.Write(Encoding.ASCII.GetBytes("U"));
            bw.Write(Encoding.ASCII.GetBytes(Convert.ToInt32(this.ConsoleID).ToString()));
            bw.Write(Encoding.ASCII.GetBytes("0"));
            bw.Write(Convert.ToByte(0));
            bw.Close();
            //Send

            this.Client.BeginSend(nData);
            if (!this.m_thTimeoutDisconnect.IsEnabled(1))
            {
                this.m_thTimeout.Start(DataCMOManager.TIMEOUT.WAITACK, g_nWaitAck);
                this.m_thTimeout.Start(DataCMOManager.TIMEOUT.LIVECHECK, g_nIntervalLiveCheck);
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the manager that raised a connect, disconnect or close event, so handlers can tell
    /// which console link changed.
    /// </summary>
    public class NotifyDataCMOEventArgs : EventArgs
    {
        public NotifyDataCMOEventArgs(DataCMOManager state)
        {
            DataCMOState = state;
        }

        public DataCMOManager DataCMOState{ private set; get;}
    }
}
