/*
 * Wraps one console unit for the rest of the program. The constructor builds a ConsoleInfo for the
 * unit's console ID, and that ConsoleInfo's status notifications are passed on through this
 * manager's own NotifyStatusChangedEvent. The manager also finds the level-monitor manager for a
 * fader layer, adds level-monitor items to a contents list, and builds its main view once through
 * a ConsoleViewManager that it creates on first use and keeps. Level-monitor lookups need
 * Initialize to have run on the wrapped unit, because that is where the unit's manager list is
 * created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// Wraps a LANVEMEXConsoleUnit and relays its ConsoleInfo status notifications to subscribers.
    /// </summary>
    public class ConsoleManager : INotifyPropertyChanged, IDisposable, IUnitManager
    {
        /// <summary>
        /// Backing delegate for the explicit add/remove accessors below;
        /// info_NotifyStatusChangedEvent is the only place that invokes it.
        /// </summary>
        private EventHandler NotifyStatusChangedEventHandler;
        public event EventHandler NotifyStatusChangedEvent
        {
            add
            {
                NotifyStatusChangedEventHandler += value;
            }
            remove
            {
                NotifyStatusChangedEventHandler -= value;
            }
        }
        /// <summary>
        /// Passes on the original sender (the ConsoleInfo) with null event args. An exception from
        /// any subscriber is logged and swallowed here, so it never reaches the ConsoleInfo that
        /// raised the event.
        /// </summary>
        private void info_NotifyStatusChangedEvent(object sender, EventArgs e)
        {
            try
            {
                if (NotifyStatusChangedEventHandler != null)
                    NotifyStatusChangedEventHandler(sender, null);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private LANVEMEXConsoleUnit Unit { get; set; }

        public UnitInfo LANVEMEXUnitInfo { get; set; }
        public bool IsProcessor { get { return false; } }

        /// <summary>
        /// Reads through to the wrapped unit on each access; the unit is set in the constructor and
        /// never replaced.
        /// </summary>
        public ConsoleIDType ConsoleID { get { return Unit.ConsoleID; } }


        /// <summary>
        /// The subscription comes before LANVEMEXUnitInfo is assigned, so the stored info is
        /// already wired up. Any failure, including a null unit when ConsoleID is read, is logged
        /// and then rethrown.
        /// </summary>
        public ConsoleManager(LANVEMEXConsoleUnit unit)
        {
            try
            {
                this.Unit = unit;
                ConsoleInfo info = new ConsoleInfo(unit.ConsoleID);
                info.NotifyStatusChangedEvent += new EventHandler(info_NotifyStatusChangedEvent);
                this.LANVEMEXUnitInfo = info;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public void Dispose()
        {
            // Disposes whatever LANVEMEXUnitInfo holds at the time; that is the constructor's
            // ConsoleInfo unless a caller replaced it through the public setter.
            if (this.LANVEMEXUnitInfo != null)
                this.LANVEMEXUnitInfo.Dispose();
        }

        /// <summary>
        /// Linear search that returns the first manager whose Layer matches, or null if none
        /// matches. The list comes from LANVEMEXConsoleUnit.Initialize and is null before that, so
        /// the foreach would throw.
        /// </summary>
        public ConsoleLevelMonitorManager GetConsoleLevelMonitorManager(FaderLayer nLayer)
        {
            List<ConsoleLevelMonitorManager> listManagers = this.Unit.ConsoleLevelMonitorManagers;
            foreach (ConsoleLevelMonitorManager man in listManagers)
            {
                if (man.Layer == nLayer)
                    return man;
            }
            return null;
        }

        private ConsoleViewManager m_manConsoleView;

        /// <summary>
        /// このコンソールのメインビュー(ConsoleView)を作成する。作成済みならそれを返す。
        /// </summary>
        public System.Windows.Controls.ContentControl CreateView()
        {
            // The view manager is created and attached once; later calls reuse it and only ask it
            // for a view again.
            if (m_manConsoleView == null)
            {
                m_manConsoleView = new ConsoleViewManager();
                m_manConsoleView.Attach(this);
            }
            return m_manConsoleView.CreateView();
        }

        /// <summary>
        /// レベルモニタの項目: 指定フェーダーレイヤのレベルモニタ。
        /// </summary>
        public void CreateLevelMonitorContentsItem(ref List<MELDARIA.LANVEMEXCtrl.ContentsItem> lstItem, FaderLayer nLayer)
        {
            // When no manager exists for the layer, nothing is added. The list is passed by ref
            // but only has items appended.
            ConsoleLevelMonitorManager manLevel = GetConsoleLevelMonitorManager(nLayer);
            if (manLevel != null)
            {
                lstItem.Add(new MELDARIA.LANVEMEXCtrl.ContentsItem(ContentsType.FaderLayer, manLevel.BoxName, manLevel.CreateAnotherView()));
            }
        }

        /// <summary>
        /// A console has no SP unit, so this always returns null; the console unit comes from
        /// GetLANVEMEXConsoleUnit instead.
        /// </summary>
        public D2KSPUnit GetD2KSPUnit() { return null; }
        public LANVEMEXConsoleUnit GetLANVEMEXConsoleUnit() { return Unit; }

        #region INotifyPropertyChanged メンバ

        protected void NotifyPropertyChange(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
