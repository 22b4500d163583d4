/*
 * Exposes a bindable flag that tells whether one layer number equals
 * DataStatic.GetInitialFaderLayer for the selected console. PropertyChanged for
 * IsCurrentFaderLayer is raised when DataStatic.InitialFaderLayerChanged fires and after a
 * non-processor console unit is selected. CreateDataSource keeps the latest instance for each
 * layer number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.LANVEMEX.Data;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.DataBindingHelper
{
    public class InitialFaderLayerDataSource : INotifyPropertyChanged
    {
        private int m_nFaderLayerNo;
        /// <summary>
        /// Only UnitViewPanel_SelectionChanged sets this. Until then, the comparison uses the
        /// type's default console ID.
        /// </summary>
        private ConsoleIDType m_nCurrentConsoleID;

        public event PropertyChangedEventHandler PropertyChanged;

        public InitialFaderLayerDataSource(int nFaderLayerNo)
        {
            m_nFaderLayerNo = nFaderLayerNo;

            DataStatic.InitialFaderLayerChanged += new EventHandler(InitialFaderLayerDataSource_InitialFaderLayerChanged);
        }

        public bool IsCurrentFaderLayer
        {
            get
            {
                // The value is read fresh on every get, so nothing cached can go stale between
                // notifications.
                if (DataStatic.GetInitialFaderLayer(m_nCurrentConsoleID) != m_nFaderLayerNo)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// This handler has no try/catch, unlike the selection handler, so an exception thrown by a
        /// subscriber goes back to whatever raised InitialFaderLayerChanged.
        /// </summary>
        private void InitialFaderLayerDataSource_InitialFaderLayerChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentFaderLayer"));
            }
        }

        /// <summary>
        /// Console UnitView Panel SelectionChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UnitViewPanel_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                IUnitManager unitMgr = e.OriginalSource as IUnitManager;

                if (unitMgr != null && !unitMgr.IsProcessor)
                {
                    // The console is stored before the notification, so bindings that read
                    // IsCurrentFaderLayer again already see the new console.
                    m_nCurrentConsoleID = unitMgr.GetLANVEMEXConsoleUnit().ConsoleID;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentFaderLayer"));
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private static Dictionary<int, InitialFaderLayerDataSource> m_dicDataSource = new Dictionary<int, InitialFaderLayerDataSource>();

        public static InitialFaderLayerDataSource CreateDataSource(int nFaderLayerNo)
        {
            m_dicDataSource[nFaderLayerNo] = new InitialFaderLayerDataSource(nFaderLayerNo);
            return m_dicDataSource[nFaderLayerNo];
        }
    }
}
