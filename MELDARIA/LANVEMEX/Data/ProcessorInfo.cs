/*
 * Presents processors and consoles to the UI as unit descriptions that raise property-change
 * notifications. UnitInfo sets the common surface: ID text, name, IP address and its display text,
 * connection state, and Dispose. ProcessorInfo reads its name, IP address and sync mode from
 * DataStatic by UnitID, and takes its live status from a UnitStatusObj that DataDynamic supplies.
 * ConsoleInfo does the same by ConsoleID using a ConsoleStatusObj. Each subclass subscribes to its
 * status object's DataChanged in the constructor and turns that event into property notifications.
 * Dispose removes that subscription again.
 */
using System;
using System.ComponentModel;
using System.Net;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// This is the shared base for both unit kinds, so one list or binding can hold processors and
    /// consoles together. Subclasses raise their notifications through NotifyPropertyChange.
    /// </summary>
    public abstract class UnitInfo : INotifyPropertyChanged, IDisposable
    {
        public abstract string UnitIDText { get; }
        public abstract string UnitName { get; set; }
        public abstract IPAddress IPAddress { get; set; }
        public abstract string IPAddressText { get; }

        public UnitInfo()
        {
            EmptyUnit = false;
        }

        public ConnectStateObj ConnectStateObj { get; set; }
        public bool EmptyUnit { get; set; }

        public virtual void Dispose()
        {
        }

        public void NotifyPropertyChange(string sPropertyName)
        {
            PropertyChangedEventHandler eventPropertyChanged = PropertyChanged;
            if (eventPropertyChanged != null)
            {
                eventPropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class ProcessorInfo : UnitInfo
    {
        private UnitIDType m_nUnitID;
        /// <summary>
        /// This field is null when the database returned no status object, or after Dispose. Every
        /// status getter below checks it and returns a fixed fallback value in that case.
        /// </summary>
        protected UnitStatusObj m_objStatus = null;

        public ProcessorInfo(UnitIDType uid)
        {
            try
            {
                UnitID = uid;
                // Subscribing here means the status object holds a reference to this object until
                // Dispose removes the handler.
                m_objStatus = DataDynamic.GetDB(UnitID).GetUnitStatusObj();
                if (m_objStatus != null)
                    m_objStatus.DataChanged += new EventHandler(objStatus_DataChanged);
                ConnectStateObj = DataDynamic.GetDB(UnitID).GetConnectStateObj();
            }
            catch (Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public override void Dispose()
        {
            if (m_objStatus != null)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method. Clearing the field afterwards makes a second Dispose do nothing.
                m_objStatus.DataChanged -= new EventHandler(objStatus_DataChanged);
                m_objStatus = null;
            }
        }

        public UnitIDType UnitID
        {
            get
            {
                return m_nUnitID;
            }

            set
            {
                m_nUnitID = value;

                // Both names are raised so that bindings on the text form update together with the
                // ID itself.
                NotifyPropertyChange("UnitID");
                NotifyPropertyChange("UnitIDText");
            }
        }

        public override string UnitIDText
        {
            get
            {
                return UnitID.ToString();
            }
        }

        public override string UnitName
        {
            get
            {
                // The name is not cached; every read goes to DataStatic. That is why the setter
                // must raise UnitName itself for bindings to read it again.
                return DataStatic.GetDB(UnitID).GetUnitName();
            }

            set
            {
                DataStatic.GetDB(UnitID).SetUnitName(value);
                NotifyPropertyChange("UnitName");
            }
        }

        public string TypeName
        {
            get
            {
                return LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP);
            }
        }

        public override IPAddress IPAddress
        {
            get
            {
                return DataStatic.GetProcessorIPAddress(UnitID);
            }

            set
            {
                DataStatic.SetProcessorIPAddress(UnitID, value);
                NotifyPropertyChange("IPAddress");
                NotifyPropertyChange("IPAddressText");
            }
        }

        public override string IPAddressText
        {
            get
            {
                if (IPAddress != null && BitConverter.ToUInt32(IPAddress.GetAddressBytes(), 0) != 0)
                {
                    return IPAddress.ToString();
                }
                else
                {
                    return Properties.Resources.NOIPSETTING;
                }
            }
        }

        public bool IsRunningFan
        {
            get
            {
                if (m_objStatus == null)
                {
                    return false;
                }
                return m_objStatus.IsRunningFan;
            }
        }

        public int CobraNETIFStatus
        {
            get
            {
                if (m_objStatus == null)
                {
                    return 0;
                }
                return m_objStatus.CobraNETIFStatus;
            }
        }

        public bool IsSynchronizing
        {
            get
            {
                // Without a status object the processor reports itself as still synchronizing,
                // while the fan and interface getters return false and 0.
                if (m_objStatus == null)
                {
                    return true;
                }
                return m_objStatus.IsSynchronizing;
            }
        }

        public WordSyncMode WordSyncMode
        {
            get
            {
                // The sync mode is stored as an int and cast back to the enum. A stored value
                // outside the enum still casts without error.
                return (WordSyncMode)DataStatic.GetDB(UnitID).GetSyncMode();
            }

            set
            {
                DataStatic.GetDB(UnitID).SetSyncMode(Convert.ToInt32(value));
                NotifyPropertyChange("WordSyncMode");
            }
        }

        #region data event
        /// <summary>
        /// One DataChanged event is turned into notifications for the three status properties.
        /// Exceptions thrown by property-change subscribers are logged here and do not reach the
        /// status object that raised the event.
        /// </summary>
        void objStatus_DataChanged(object sender, EventArgs e)
        {
            try
            {

                NotifyPropertyChange("IsSynchronizing");
                NotifyPropertyChange("CobraNETIFStatus");
                NotifyPropertyChange("IsRunningFan");
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
    }

    public class ConsoleInfo : UnitInfo
    {
        private ConsoleIDType m_nConsoleID;
        private ConsoleStatusObj m_objConsoleStatus = null;

        public ConsoleInfo(ConsoleIDType cid)
        {
            try
            {
                ConsoleID = cid;

                ConsoleStatusObj objConsoleStatus = DataDynamic.GetConsoleStatusObj(ConsoleID);
                // A console without a status object is rejected. The catch below logs the
                // exception and throws it again, so every ConsoleInfo that is successfully built
                // starts with a status object.
                if (objConsoleStatus == null)
                {
                    throw new Exception(string.Format("GetConsoleStatusObj({0}) == null", ConsoleID));
                }
                m_objConsoleStatus = objConsoleStatus;
                m_objConsoleStatus.DataChanged += new EventHandler(objConsoleStatus_DataChanged);
                ConnectStateObj = DataDynamic.GetConnectStateObj(ConsoleID);
            }
            catch (Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public override void Dispose()
        {
            if (m_objConsoleStatus != null)
            {
                m_objConsoleStatus.DataChanged -= new EventHandler(objConsoleStatus_DataChanged);
                m_objConsoleStatus = null;
            }
        }

        public ConsoleIDType ConsoleID
        {
            get
            {
                return m_nConsoleID;
            }

            set
            {
                m_nConsoleID = value;

                NotifyPropertyChange("ConsoleID");
                NotifyPropertyChange("ConsoleIDText");
            }
        }

        public override string UnitIDText
        {
            get
            {
                return ConsoleID.ToString();
            }
        }

        public override string UnitName
        {
            get
            {
                return DataStatic.GetConsoleName(ConsoleID);
            }

            set
            {
                DataStatic.SetConsoleName(ConsoleID, value);
                NotifyPropertyChange("UnitName");
            }
        }

        public string TypeName
        {
            get
            {
                return LabeledEnumAttribute.GetLabel(MODELNAME.D_2012C);
            }
        }

        public override IPAddress IPAddress
        {
            get
            {
                return DataStatic.GetConsoleIPAddress(ConsoleID);
            }

            set
            {
                DataStatic.SetConsoleIPAddress(ConsoleID, value);
                NotifyPropertyChange("IPAddress");
                NotifyPropertyChange("IPAddressText");
            }
        }

        public override string IPAddressText
        {
            get
            {
                if (IPAddress != null && BitConverter.ToUInt32(IPAddress.GetAddressBytes(), 0) != 0)
                {
                    return IPAddress.ToString();
                }
                else
                {
                    return Properties.Resources.NOIPSETTING;
                }
            }
        }

        public ConsoleLink ConsoleLinkGroup
        {
            get
            {
                // This reinterprets the numeric ConsoleID as a ConsoleLink value; no lookup is
                // done.
                return (ConsoleLink)ConsoleID;
            }
        }

        public int FaderLayer
        {
            get
            {
                if (m_objConsoleStatus != null)
                {
                    return m_objConsoleStatus.FaderLayer;
                }
                // The getter returns 1 once Dispose has cleared the status object, and from then
                // on the setter does nothing.
                return 1;
            }

            set
            {
                if (m_objConsoleStatus != null)
                {
                    m_objConsoleStatus.FaderLayer = value;
                }
            }
        }

        public ConsoleStatusObj ConsoleStatusObj
        {
            get
            {
                return m_objConsoleStatus;
            }
        }

        /// <summary>
        /// This event is raised after the property notifications on every status change, with null
        /// event args, so handlers must not read e.
        /// </summary>
        public event EventHandler NotifyStatusChangedEvent;
        #region ConsoleStatusObj.DataChanged
        void objConsoleStatus_DataChanged(object sender, EventArgs e)
        {
            try
            {
                NotifyPropertyChange("IsSynchronizing");
                NotifyPropertyChange("FaderLayer");
                NotifyPropertyChange("KeyLock");
                NotifyPropertyChange("KeyLockLEDOn");

                EventHandler eventStatusChanged = NotifyStatusChangedEvent;
                if (eventStatusChanged != null)
                {
                    eventStatusChanged(this, null);
                }

            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
    }
}
