/*
 * Holds one bindable flag, IsEnableMonitorClear, for a single unit, and raises PropertyChanged for
 * it on every assignment. The constructor sets the flag to false, so an object always starts with
 * clearing disabled. Any exception thrown during construction is logged and not rethrown.
 */
using System;
using System.ComponentModel;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class MonitorSelectModeStateObj : INotifyPropertyChanged
    {
        protected UnitIDType UnitID
        {
            get;
            private set;
        }

        public MonitorSelectModeStateObj(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;

                IsEnableMonitorClear = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private bool m_bSelecting;

        public bool IsEnableMonitorClear
        {
            get { return m_bSelecting; }
            set
            {
                m_bSelecting = value;
                // The event is raised even when the new value equals the old one.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this , new PropertyChangedEventArgs("IsEnableMonitorClear"));
                }
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
    }
}
