/*
 * Holds the sync status of one unit or one memory area between the PC and a device, as a bindable
 * row for WPF lists. DataSyncStatusInfo stores the selection, connection status, direction, dates
 * and progress, and its setters raise PropertyChanged both for the value and for the derived
 * string properties that turn it into localized labels and percentages. The two
 * ObservableCollection subclasses build their rows once, asking DataSyncManager for one status per
 * manager or one per memory area. For the edit-data row, the editing state comes from DataParam
 * for the PC date and from a delegate attached later for the device date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELDARIA.NetworkConfig;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager
{
    public class DataSyncStatusInfo : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Label tables shared by all instances; filled once in the static constructor and only
        /// read afterwards, and lookups fall back to the None labels for values not listed.
        /// </summary>
        private static readonly Dictionary<CONNECTSTATUS, string> m_dicCONNECTSTATUSLabel = new Dictionary<CONNECTSTATUS, string>();
        private static readonly Dictionary<DIRECTION, string> m_dicDIRECTIONLabel = new Dictionary<DIRECTION, string>();
        static DataSyncStatusInfo()
        {
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.Checking] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_CHECKING;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.OK] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_OK;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.Different] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_DIFFERENT;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.UnitError] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_UNITERROR;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.VersionError] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_VERSIONERROR;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.ConfigError] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_CONFIGERROR;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.Updating] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_UPDATING;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.Restarting] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_RESTARTING;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.Reconfig] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_RECONFIG;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.Done] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_DONE;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.Disconnected] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_DISCONNECTED;
            m_dicCONNECTSTATUSLabel[CONNECTSTATUS.None] = MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_NONE;

            m_dicDIRECTIONLabel[DIRECTION.NONE] = MELDARIA.LANVEMEX.Data.Properties.Resources.DIRECTION_NONE;
            m_dicDIRECTIONLabel[DIRECTION.PCtoSP] = MELDARIA.LANVEMEX.Data.Properties.Resources.DIRECTION_PC_TO_SP;
            m_dicDIRECTIONLabel[DIRECTION.SPtoPC] = MELDARIA.LANVEMEX.Data.Properties.Resources.DIRECTION_SP_TO_PC;
            m_dicDIRECTIONLabel[DIRECTION.MIXED] = MELDARIA.LANVEMEX.Data.Properties.Resources.DIRECTION_MIXED;
        }
        /// <summary>
        /// ProgressRange is assigned last and its setter sets Progress back to 0, so a new row ends
        /// with Progress 0, not -1; ProgressString is still empty because the range is 0.
        /// DateDeviceTick always starts at 0, whatever dates are passed.
        /// </summary>
        public DataSyncStatusInfo(UnitIDType nUnitID, StatusType nStatusType, int nSelection,
            CONNECTSTATUS nConnectStatus, DIRECTION nDirection,
            long nDatePCTick, string sDatePC, string sDateDevice)
        {
            this.UnitID = nUnitID;
            this.StatusType = nStatusType;
            this.Selection = nSelection;
            this.ConnectStatus = nConnectStatus;
            this.Direction = nDirection;
            this.DatePCString = sDatePC;
            this.DatePCTick = nDatePCTick;
            this.DateDeviceTick = 0;
            this.DateDeviceString = sDateDevice;
            this.Progress = -1;
            this.ProgressRange = 0;
        }

        /// <summary>
        /// UnitID and StatusType raise no change notifications; StatusType also decides how
        /// SelectionString reads Selection.
        /// </summary>
        public UnitIDType UnitID { get; set; }

        public StatusType StatusType { get; set; }

        private int m_nSelection = 0;
        /// <summary>
        /// The setter also raises SelectionString, because that label is computed from this value.
        /// </summary>
        public int Selection
        {
            get { return m_nSelection; }
            set
            {
                m_nSelection = value;
                this.NotifyPropertyChange("Selection");
                this.NotifyPropertyChange("SelectionString");
            }
        }

        public string SelectionString
        {
            get
            {
                // Unit rows show the selection as a unit number; for other status types the value
                // is checked against the NAME and EDIT program IDs, and any other value is shown
                // as a memory number.
                if (this.StatusType == StatusType.Unit)
                {
                    return string.Format(MELDARIA.LANVEMEX.Data.Properties.Resources.COMM_UNIT, m_nSelection);
                }
                else
                {
                    if (m_nSelection == (int)DataParam.PROGRAM_ID.NAME)
                    {
                        return MELDARIA.LANVEMEX.Data.Properties.Resources.COMM_NAME;
                    }
                    else if (m_nSelection == (int)DataParam.PROGRAM_ID.EDIT)
                    {
                        return MELDARIA.LANVEMEX.Data.Properties.Resources.COMM_EDITDATA;
                    }
                    else
                    {
                        return string.Format(MELDARIA.LANVEMEX.Data.Properties.Resources.COMM_MEMORY, m_nSelection);
                    }
                }
            }
        }

        private CONNECTSTATUS m_nConnectStatus = CONNECTSTATUS.None;
        public CONNECTSTATUS ConnectStatus
        {
            get { return m_nConnectStatus; }
            set
            {
                m_nConnectStatus = value;

                // Restarting and Reconfig mark progress as full by writing the field directly, so
                // no Progress notification is raised, only ProgressString below.
                switch (m_nConnectStatus)
                {
                    case CONNECTSTATUS.Restarting:
                    case CONNECTSTATUS.Reconfig:
                        m_nProgress = m_nProgressRange;
                        break;
                }

                this.NotifyPropertyChange("ConnectStatus");
                this.NotifyPropertyChange("ConnectStatusString");

                // ProgressString depends on ConnectStatus, so it is refreshed on every status
                // change.
                this.NotifyPropertyChange("ProgressString");
            }
        }

        public string ConnectStatusString
        {
            get
            {
                return GetCONNECTSTATUSLabel(m_nConnectStatus);
            }
        }

        private DIRECTION m_nDirection = DIRECTION.NONE;
        public DIRECTION Direction
        {
            get { return m_nDirection; }
            set
            {
                m_nDirection = value;
                this.NotifyPropertyChange("Direction");
                this.NotifyPropertyChange("DirectionString");
            }
        }
        public string DirectionString
        {
            get
            {
                return GetDIRECTIONLabel(m_nDirection);
            }
        }

        /// <summary>
        /// Unlike Direction, changing this raises no PropertyChanged, so bound views are not
        /// refreshed by it.
        /// </summary>
        private DIRECTION m_nConfigDirection = DIRECTION.NONE;
        public DIRECTION ConfigDirection
        {
            get { return m_nConfigDirection; }
            set { m_nConfigDirection = value; }
        }

        public long DatePCTick { get; set; }

        /// <summary>
        /// Returns the same resource string for any tick passed in; nTick is not read.
        /// </summary>
        public string DebugForTickString(long nTick)
        {
            return MELDARIA.LANVEMEX.Data.Properties.Resources.MES_FACTORYSHIPMENT;
        }
        private string m_sDatePC;
        public string DatePCString
        {
            get
            {
                // For the edit-data row, the stored PC date is replaced by the editing label or a
                // hyphen, depending on DataParam.IsEditing at the time of the read.
                if (m_nSelection == (int)DataParam.PROGRAM_ID.EDIT)
                {
                    if (DataParam.IsEditing())
                    {
                        return MELDARIA.LANVEMEX.Data.Properties.Resources.MES_EDITING;
                    }
                    else
                    {
                        return MELDARIA.LANVEMEX.Data.Properties.Resources.SYNC_HYPHEN;
                    }
                }
                else
                {
                    return m_sDatePC;
                }
            }
            set
            {
                m_sDatePC = value;
                this.NotifyPropertyChange("DatePCString");
            }
        }

        public long DateDeviceTick { get; set; }

        private string m_sDateDevice;
        /// <summary>
        /// Set through AttachFuncEditingParam; while it is null, the edit-data row's device date
        /// always shows the hyphen.
        /// </summary>
        private Func<bool> IsEditingParam { get; set; }
        public string DateDeviceString
        {
            get
            {
                if (m_nSelection == (int)DataParam.PROGRAM_ID.EDIT)
                {
                    if (IsEditingParam != null && IsEditingParam())
                    {
                        return MELDARIA.LANVEMEX.Data.Properties.Resources.MES_EDITING;
                    }
                    else
                    {
                        return MELDARIA.LANVEMEX.Data.Properties.Resources.SYNC_HYPHEN;
                    }
                }
                else
                {
                    return m_sDateDevice;
                }
            }
            set
            {
                m_sDateDevice = value;
                this.NotifyPropertyChange("DateDeviceString");
            }
        }

        private int m_nProgress = -1;
        public int Progress
        {
            get { return m_nProgress; }
            set
            {
                m_nProgress = value;
                if ((m_nProgress != 0) && (m_nProgress == m_nProgressRange))
                {
                    this.NotifyPropertyChange("Progress");
                    this.NotifyPropertyChange("ProgressString");
                }
                else
                {
                    this.NotifyPropertyChange("Progress");
                    this.NotifyPropertyChange("ProgressString");
                }
            }
        }

        private int m_nProgressRange = 0;
        public int ProgressRange
        {
            get { return m_nProgressRange; }
            // Changing the range restarts progress at 0, and through the Progress setter it raises
            // Progress and ProgressString.
            set
            {
                m_nProgressRange = value;
                Progress = 0;
            }
        }

        public string ProgressString
        {
            get
            {
                // A progress of -1 or a range of 0 means there is nothing to show; the range check
                // also keeps the division below from dividing by zero.
                if ((m_nProgress == -1) || (ProgressRange == 0))
                {
                    return string.Empty;
                }
                else if ((ConnectStatus == CONNECTSTATUS.Restarting) || (ConnectStatus == CONNECTSTATUS.Reconfig))
                {
                    // Restarting and Reconfig always show 99%, even though the ConnectStatus
                    // setter set progress equal to the range.
                    return string.Format(@"{0}%", 99);
                }
                else
                {
                    double dbPer = m_nProgress;
                    double dbRange = ProgressRange;
                    // Convert.ToInt32 rounds halves to the even number: 3 of 8 gives 37.5 and
                    // shows 38%, while 1 of 8 gives 12.5 and shows 12%.
                    int nPer = Convert.ToInt32((dbPer * 100) / dbRange);
                    if (nPer == 100)
                    {
                        return string.Format(@"{0}%", nPer);
                    }
                    else
                    {
                        return string.Format(@"{0}%", nPer);
                    }
                }
            }
        }

        public void NotifyPropertyChange(string name)
        {
            // Raised only when something has subscribed; the name must match the property name
            // used by the bindings.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #region "CONNECTSTATUS Helper"
        private string GetCONNECTSTATUSLabel(CONNECTSTATUS nConnectStatus)
        {
            if (m_dicCONNECTSTATUSLabel.ContainsKey(nConnectStatus))
            {
                return m_dicCONNECTSTATUSLabel[nConnectStatus];
            }
            else
            {
                return MELDARIA.LANVEMEX.Data.Properties.Resources.CONNECTSTATUS_NONE;
            }
        }

        private string GetDIRECTIONLabel(DIRECTION nDirection)
        {
            if (m_dicDIRECTIONLabel.ContainsKey(nDirection))
            {
                return m_dicDIRECTIONLabel[nDirection];
            }
            else
            {
                return MELDARIA.LANVEMEX.Data.Properties.Resources.DIRECTION_NONE;
            }
        }
        #endregion

        /// <summary>
        /// Raises DateDeviceString right away, so views bound before the delegate was attached
        /// re-read the edit-data label.
        /// </summary>
        public void AttachFuncEditingParam(Func<bool> dlgIsEditingParam)
        {
            IsEditingParam = dlgIsEditingParam;
            NotifyPropertyChange("DateDeviceString");
        }

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    public class DataCommUnitStatusCollection : ObservableCollection<DataSyncStatusInfo>
    {
        /// <summary>
        /// One row per manager, in list order, each taken from that manager's
        /// GetDataUnitCommStatus; an empty list gives an empty collection.
        /// </summary>
        public DataCommUnitStatusCollection(List<DataSyncManager> lstCommManager)
        {
            this.Clear();
            foreach (DataSyncManager cm in lstCommManager)
            {
                this.Add(cm.GetDataUnitCommStatus());
            }
        }
    }

    public class DataCommMemoryStatusCollection : ObservableCollection<DataSyncStatusInfo>
    {
        public DataCommMemoryStatusCollection(DataSyncManager cm)
        {
            this.Clear();
            // プログラム No.
            foreach (int nMemory in NetworkConst.MemoryAreaEnumeration())
            {
                // Rows follow the order of NetworkConst.MemoryAreaEnumeration, one for each value
                // it yields, all from the same manager.
                this.Add(cm.GetDataMemoryCommStatus(nMemory));
            }
        }
    }
}
