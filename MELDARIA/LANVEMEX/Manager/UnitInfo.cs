/*
 * Row models for a unit list. UnitInfo holds the shared connect-status field and the
 * PropertyChanged plumbing, while ProcessorInfo and ConsoleInfo each key their data by an ID.
 * Names, IP addresses and the processor sync mode are not cached: their getters and setters go to
 * DataStatic.GetDB(), and the setters raise PropertyChanged for every name that depends on the
 * change. Each subclass also fetches a status object from DataDynamic.GetDB() in its constructor
 * and subscribes to its DataChanged event to re-notify status-backed properties. It unsubscribes
 * in Dispose, so the status object keeps a reference to the row until Dispose is called.
 */
using System;
using System.ComponentModel;
using System.Net;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// UnitListControl 用 Unit情報クラス基底定義
    /// </summary>
    public abstract class UnitInfo : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        ///  接続状態取得用メンバー
        /// </summary>
        protected int m_nConnectStatus;
        /// <summary>
        /// ステータスオブジェクト用データクラス
        /// </summary>
        protected UnitStatusObj m_objStatus;

        /// <summary>
        /// 空のコンストラクタを定義
        /// </summary>
        public UnitInfo()
        { }

        /// <summary>
        /// ユニット名
        /// </summary>
        public virtual string UnitName { get; set; }

        /// <summary>
        /// ユニットID
        /// </summary>
        public virtual string UnitIDText
        {
            // The base class has no ID, so it returns null. Both subclasses override it with their
            // ID's ToString.
            get { return null; }
        }
        /// <summary>
        /// IPアドレス
        /// </summary>
        public virtual IPAddress IPAddress { get; set; }

        /// <summary>
        /// IPアドレス文字列
        /// </summary>
        public virtual string IPAddressText { get; set; }

        /// <summary>
        /// 接続状態
        /// </summary>
        public virtual int ConnectStatus
        {
            // The base accessors store the value without any notification. ProcessorInfo and
            // ConsoleInfo override them to raise PropertyChanged.
            get { return m_nConnectStatus; }
            set { m_nConnectStatus = value; }
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public virtual void Dispose()
        {
            // Only the reference is dropped here. Both subclasses override Dispose without calling
            // this method, and ConsoleInfo keeps its status in its own field.
            if (m_objStatus != null)
            {
                m_objStatus = null;
            }
        }

        #region PropertyChangeEvent

        /// <summary>
        /// バインドのための通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティの通知
        /// </summary>
        /// <param name="sPropertyName"></param>
        public void NotifyPropertyChange(string sPropertyName)
        {
            // Checking for subscribers first avoids invoking a null event when no binding is
            // attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion
    }
    /// <summary>
    /// UnitListControl 用 Processor情報クラス
    /// </summary>
    public class ProcessorInfo : UnitInfo
    {
        #region MemberValue
        /// <summary>
        /// ユニットID取得用プロパティ
        /// </summary>
        private UnitIDType m_nUnitID;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uid">ユニットID</param>
        public ProcessorInfo(UnitIDType uid)
        {
            try
            {
                // Setting UnitID through the property raises UnitID and UnitIDText notifications.
                // Nothing can have subscribed yet inside the constructor.
                UnitID = uid;
                // A null status object is tolerated here. However, IsRunningFan and
                // IsSynchronizing later read it without a check, so they need this lookup to have
                // returned an object.
                m_objStatus = DataDynamic.GetDB().GetUnitStatusObj(UnitID);
                if (m_objStatus != null)
                {
                    // The handler is a method of this instance, so the status object holds this
                    // ProcessorInfo until Dispose removes the handler.
                    m_objStatus.DataChanged += new EventHandler(objStatus_DataChanged);
                }
            }
            catch (Exception eErr)
            {
                LoggingHelper.ErrorLog(eErr);
                throw eErr;
            }
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public override void Dispose()
        {
            if (m_objStatus != null)
            {
                // A new delegate for the same method on the same instance compares equal, so this
                // removes the handler added in the constructor.
                m_objStatus.DataChanged -= new EventHandler(objStatus_DataChanged);
                m_objStatus = null;
            }
        }
        #endregion

        #region MemberProperty
        /// <summary>
        /// ユニットID
        /// </summary>
        public UnitIDType UnitID 
        { 
            get { return m_nUnitID; }
            // UnitIDText is built from UnitID, so both names are notified together.
            set { m_nUnitID = value; NotifyPropertyChange("UnitID"); NotifyPropertyChange("UnitIDText"); }
        }

        /// <summary>
        /// ユニットID
        /// </summary>
        public override string UnitIDText
        {
            get { return UnitID.ToString(); }
        }

        /// <summary>
        /// ユニット名
        /// </summary>
        public override string UnitName 
        {
            get { return DataStatic.GetDB().GetUnitName(UnitID); }
            // The name is written to the static database by ID and read back by the getter, so the
            // notification makes bindings re-read the stored value.
            set { DataStatic.GetDB().SetUnitName(UnitID, value); NotifyPropertyChange("UnitName"); }
        }

        /// <summary>
        /// Model Name
        /// </summary>
        public string TypeName
        {
            get { return LabeledEnumAttribute.GetLabel(MODELNAME.PROCESSOR); }
        }


        /// <summary>
        /// IPアドレス
        /// </summary>
        public override IPAddress IPAddress 
        {
            get { return DataStatic.GetDB().GetProcessorIPAddress(UnitID); }
            set 
            { 
                // IPAddressText is built from this value, so both names are notified after the
                // write.
                DataStatic.GetDB().SetProcessorIPAddress(UnitID, value);
                NotifyPropertyChange("IPAddress");
                NotifyPropertyChange("IPAddressText");
            }
        }

        /// <summary>
        /// IPアドレス文字列
        /// </summary>
        public override string IPAddressText
        {
            get 
            {
                // スレーブ時のIPアドレスは0.0.0.0なので表示しない
                bool b = (BitConverter.ToUInt32(IPAddress.GetAddressBytes(), 0) != 0);
                return b ? IPAddress.ToString() : MELDARIA.LANVEMEXUnitConfig.Properties.Resources.NOIPSETTING;
            }

        }

        /// <summary>
        /// 接続状態
        /// </summary>
        public override int ConnectStatus
        {
            get { return m_nConnectStatus; }
            // IsRunningFan is notified along with the connect status, so bindings re-read the fan
            // state whenever the connection changes.
            set { m_nConnectStatus = value; NotifyPropertyChange("ConnectStatus"); NotifyPropertyChange("IsRunningFan"); }
        }

        /// <summary>
        /// ファンのステータス
        /// </summary>
        public bool IsRunningFan
        {
            get { return m_objStatus.IsRunningFan; }
        }

        /// <summary>
        /// 同期のステータス
        /// </summary>
        public bool IsSynchronizing
        {
            get { return m_objStatus.IsSynchronizing; }
        }

        /// <summary>
        /// 同期モード
        /// </summary>
        public WordSyncMode WordSyncMode 
        { 
            // The database stores the sync mode as an int. The getter casts it to WordSyncMode and
            // the setter converts back with Convert.ToInt32, so the enum's underlying numbers
            // round-trip.
            get { return (WordSyncMode)DataStatic.GetDB().GetSyncMode(UnitID); } 
            set { DataStatic.GetDB().SetSyncMode(UnitID, Convert.ToInt32(value)); NotifyPropertyChange("WordSyncMode"); }
        }

        #endregion

        #region EventObserver
        /// <summary>
        /// 各ステータス通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void objStatus_DataChanged(object sender, EventArgs e)
        {
            try
            {
                // Only the two status-backed properties are re-notified here. ConnectStatus
                // notifications come from its setter, not from this event.
                NotifyPropertyChange("IsSynchronizing");
                NotifyPropertyChange("IsRunningFan");
            }
            catch (Exception eErr)
            {
                // Exceptions from bindings reacting to these notifications are logged and not
                // passed back to the status object that raised DataChanged.
                LoggingHelper.ErrorLog(eErr);
            }
        }
        #endregion

    }
    /// <summary>
    /// UnitListControl 用 Console情報定義
    /// </summary>
    public class ConsoleInfo : UnitInfo
    {
        #region MemberValue
        /// <summary>
        /// 他Sourceへの通知定義
        /// </summary>
        public event EventHandler NotifyStatusChangedEvent;
        /// <summary>
        /// コンソールID
        /// </summary>
        private ConsoleIDType m_nConsoleID;
        /// <summary>
        /// ステータスオブジェクト用データクラス
        /// </summary>
        private ConsoleStatusObj m_objConsoleStatus;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cid">コンソールID</param>
        public ConsoleInfo(ConsoleIDType cid)
        {
            try
            {
                ConsoleID = cid;
                // Same lookup as in ProcessorInfo, but stored in m_objConsoleStatus, so the base
                // m_objStatus stays null for consoles.
                m_objConsoleStatus = DataDynamic.GetDB().GetConsoleStatusObj(ConsoleID);
                if (m_objConsoleStatus != null)
                {
                    m_objConsoleStatus.DataChanged += new EventHandler(objConsoleStatus_DataChanged);
                }
            }
            catch (Exception eErr)
            {
                LoggingHelper.ErrorLog(eErr);
                throw eErr;
            }
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public override void Dispose()
        {
            if (m_objConsoleStatus != null)
            {
                m_objConsoleStatus.DataChanged -= new EventHandler(objConsoleStatus_DataChanged);
                m_objConsoleStatus = null;
            }
        }
        #endregion

        #region MemberProperty
        /// <summary>
        /// コンソールID
        /// </summary>
        public ConsoleIDType ConsoleID 
        {
            get { return m_nConsoleID; }
            set { m_nConsoleID = value; NotifyPropertyChange("ConsoleID"); NotifyPropertyChange("ConsoleIDText"); }
        }

        /// <summary>
        /// コンソールID
        /// </summary>
        public override string UnitIDText
        {
            // The console ID fills the shared UnitIDText, so code working through UnitInfo gets an
            // ID text from either subclass.
            get { return ConsoleID.ToString(); }
        }
        /// <summary>
        /// ユニット名
        /// </summary>
        public override string UnitName
        {
            get { return DataStatic.GetDB().GetConsoleName(ConsoleID); }
            set { DataStatic.GetDB().SetConsoleName(ConsoleID, value); NotifyPropertyChange("UnitName"); }
        }

        /// <summary>
        /// Model Name
        /// </summary>
        public string TypeName
        {
            get { return LabeledEnumAttribute.GetLabel(MODELNAME.CONSOLE); }
        }


        /// <summary>
        /// IPアドレス
        /// </summary>
        public override IPAddress IPAddress
        {
            get { return DataStatic.GetDB().GetConsoleIPAddress(ConsoleID); }
            set
            {
                DataStatic.GetDB().SetConsoleIPAddress(ConsoleID, value);
                NotifyPropertyChange("IPAddress");
                NotifyPropertyChange("IPAddressText");
            }
        }

        /// <summary>
        /// IPアドレス文字列
        /// </summary>
        public override string IPAddressText
        {
            get
            {
                // スレーブ時のIPアドレスは0.0.0.0なので表示しない
                bool b = (BitConverter.ToUInt32(IPAddress.GetAddressBytes(), 0) != 0);
                return b ? IPAddress.ToString() : MELDARIA.LANVEMEXUnitConfig.Properties.Resources.NOIPSETTING;
            }
        }

        /// <summary>
        /// 接続状態
        /// </summary>
        public override int ConnectStatus
        {
            get { return m_nConnectStatus; }
            // Unlike ProcessorInfo, only ConnectStatus itself is notified.
            set { m_nConnectStatus = value; NotifyPropertyChange("ConnectStatus"); }
        }

        /// <summary>
        /// コンソールリンクグループ
        /// </summary>
        public ConsoleLink ConsoleLinkGroup
        {
            get
            {
                // Always returns ConsoleLink.Link, whatever the console ID.
                return ConsoleLink.Link;
            }
        }

        /// <summary>
        /// Fdr.
        /// </summary>
        public int FaderLayer
        {
            // Reads and writes go straight to the status object, and this property raises no
            // notification itself. It is re-notified only from objConsoleStatus_DataChanged.
            get { return m_objConsoleStatus.FaderLayer; }
            set { m_objConsoleStatus.FaderLayer = value; }
        }

        /// <summary>
        /// Console Status
        /// </summary>
        public ConsoleStatusObj ConsoleStatusObj
        {
            get { return m_objConsoleStatus; }
        }
        #endregion

        #region EventObserver
        /// <summary>
        /// 各ステータス変更時通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void objConsoleStatus_DataChanged(object sender, EventArgs e)
        {
            try
            {
                // All the listed names are notified on any status change, since DataChanged
                // carries no information about which value changed.
                NotifyPropertyChange("IsSynchronizing");
                NotifyPropertyChange("FaderLayer");
                NotifyPropertyChange("KeyLock");
                NotifyPropertyChange("KeyLockLEDOn");

                if (NotifyStatusChangedEvent != null)
                {
                    // After the property notifications, NotifyStatusChangedEvent is raised with
                    // this ConsoleInfo as sender and null event args, so handlers cannot rely on
                    // the args.
                    NotifyStatusChangedEvent(this, null);
                }
            }
            catch (Exception eErr)
            {
                LoggingHelper.ErrorLog(eErr);
            }
        }
        #endregion
    }
}
