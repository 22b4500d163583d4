// MonitorViewPanel.xaml 的互動邏輯

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

// self lib
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.MonitorView
{
    /// <summary>
    /// MonitorViewPanel.xaml 的互動邏輯
    /// </summary>
    public partial class MonitorViewPanel : UserControl
    {
        #region Constructor and Destructor

        public MonitorViewPanel()
        {
            try
            {
                // The meters and the Clear button have no data source here. BindMonitorObject
                // supplies their DataContexts once a destination radio button is checked.
                InitializeComponent();

                // Add tips content
                ToolTip tip = new ToolTip();
                tip.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.MON_DESTINATION;
                m_tbDestination.ToolTip = tip;

                // Both meters use the same property name and arguments. Only the DataContexts
                // assigned later tell the left channel from the right.
                m_ctrlMeter_L.BindParameter("Level", 96, 0);
                m_ctrlMeter_R.BindParameter("Level", 96, 0);
                
                Binding clearButtonBinding = new Binding("IsEnableMonitorClear");
                // With OneWay, the button's enabled state follows IsEnableMonitorClear on the data
                // object and is never written back.
                clearButtonBinding.Mode = BindingMode.OneWay;
                clearButtonBinding.NotifyOnTargetUpdated = true;
                // Grid.IsEnabledProperty is the shared UIElement.IsEnabledProperty, so it applies
                // to the button.
                m_btnClear.SetBinding(Grid.IsEnabledProperty, clearButtonBinding);
            }
            catch (Exception exp)
            {
                // The error is logged and the panel is left partly built.
                LoggingHelper.ErrorLog(exp);
            }
        }

        #endregion Constructor and Destructor


        #region Private Properties

        /// <summary>
        /// Set only by SetupActiveUnit, and read by InitializeMonitorRadioButton to decide which
        /// destinations can be chosen.
        /// </summary>
        public UnitIDType ActiveUnitID { get; private set; }

        /// <summary>
        /// Buttons are tested in order from ID1 to ID4, and the first checked one wins. NONE is
        /// returned when none is checked, for example before SetupActiveUnit has run.
        /// </summary>
        public MonitorIDType MonitorDestinationID
        {
            get
            {
                if (m_rbID1.IsChecked == true)
                {
                    return MonitorIDType.ID1;
                }
                else if (m_rbID2.IsChecked == true)
                {
                    return MonitorIDType.ID2;
                }
                else if (m_rbID3.IsChecked == true)
                {
                    return MonitorIDType.ID3;
                }
                else if (m_rbID4.IsChecked == true)
                {
                    return MonitorIDType.ID4;
                }
                return MonitorIDType.NONE;
            }
        }

        public bool IsProcessor { get; private set; }

        #endregion Private Properties


        #region Routed Events

        public event RoutedEventHandler MonitorDestinationChanged
        {
            add { AddHandler(MonitorDestinationChangedEvent, value); }
            remove { RemoveHandler(MonitorDestinationChangedEvent, value); }
        }

        // Using a RoutedEvent
        public static readonly RoutedEvent MonitorDestinationChangedEvent = EventManager.RegisterRoutedEvent(
            "MonitorDestinationChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(MonitorViewPanel));
        #endregion Routed Events


        #region Control Event

        /// <summary>
        /// The order of steps matters. The meters are rebound to the new destination first, then
        /// DataDynamic is told of the selection, and only then are listeners notified, so they see
        /// consistent state.
        /// </summary>
        private void m_rbID_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BindMonitorObject();

                DataDynamic.SetMonitorIDType(MonitorDestinationID);

                RaiseEvent(new RoutedEventArgs(MonitorViewPanel.MonitorDestinationChangedEvent, this));
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        /// <summary>
        /// Clears the monitor select mode for whichever destination is checked at the time of the
        /// click.
        /// </summary>
        private void m_btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new ChangeCursor(Cursors.Wait))
                {
                    DataDynamic.ExitMonitorSelectMode(MonitorDestinationID);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        #endregion Control Event


        #region Public Method

        /// <summary>
        /// Stores the unit and the processor flag before rebuilding the radio buttons, because
        /// InitializeMonitorRadioButton reads both.
        /// </summary>
        public void SetupActiveUnit(UnitIDType nUnitID, bool bProcessor)
        {
            ActiveUnitID = nUnitID;
            IsProcessor = bProcessor;

            InitializeMonitorRadioButton();
        }

        #endregion Public Method


        #region Bind Data

        /// <summary>
        /// Bind Monitor object
        /// </summary>
        private void BindMonitorObject()
        {
            // The left and right meters use the console monitor bus with separate level sources.
            LevelAreaInfo levelLInfo = LevelAreaInfo.GetLevelAreaInfo(LEVELAREA.ConsoleMonitorBus, DataConst.MONITOR_LEVELSRC_L);
            LevelAreaInfo levelRInfo = LevelAreaInfo.GetLevelAreaInfo(LEVELAREA.ConsoleMonitorBus, DataConst.MONITOR_LEVELSRC_R);

            // The enum cast depends on numeric values: ID2 selects the unit whose UnitIDType has
            // the same underlying number. The comparison in InitializeMonitorRadioButton uses the
            // same correspondence.
            UnitIDType idMonitor = (UnitIDType)MonitorDestinationID;
            LevelStatusObj levelLObj = DataDynamic.GetDB(idMonitor).GetLevelStatusObj(levelLInfo);
            LevelStatusObj levelRObj = DataDynamic.GetDB(idMonitor).GetLevelStatusObj(levelRInfo);
            
            // If either level object is missing, the previous DataContexts stay in place, so the
            // meters and the Clear button keep showing the old destination.
            if ((levelLObj != null) && (levelRObj != null))
            {
                m_ctrlMeter_L.DataContext = levelLObj;
                m_ctrlMeter_R.DataContext = levelRObj;
                m_btnClear.DataContext = DataDynamic.GetMoniterClearBtnStateObj(MonitorDestinationID);
            }
        }

        /// <summary>
        /// NONE or any unlisted value returns null, and every caller checks for that.
        /// </summary>
        private RadioButton GetMonitorRadioButton(MonitorIDType nMonitorID)
        {
            switch (nMonitorID)
            {
                case MonitorIDType.ID1:
                    return m_rbID1;
                case MonitorIDType.ID2:
                    return m_rbID2;
                case MonitorIDType.ID3:
                    return m_rbID3;
                case MonitorIDType.ID4:
                    return m_rbID4;
            }
            return null;
        }

        /// <summary>
        /// Each destination button is enabled if its number equals the active unit's number, or if
        /// the unit is a processor configured to use that monitor output. The first enabled button
        /// becomes the fallback choice. For example, a non-processor on unit ID2 enables only ID2
        /// and selects it.
        /// </summary>
        private void InitializeMonitorRadioButton()
        {
            MonitorIDType idMonitorBtnChecked = MonitorIDType.NONE;

            // Set monitor radio button
            foreach (MonitorIDType monitorID in DataConst.MonitorIDEnumeration())
            {
                RadioButton monitorBtn = GetMonitorRadioButton(monitorID);
                if (monitorBtn != null)
                {
                    bool bEnabled = false;
                    if ((int)monitorID == (int)ActiveUnitID) bEnabled = true;
                    if (IsProcessor && (DataConfig.GetDB(ActiveUnitID).IsUsingMonitorOutput((UnitIDType)monitorID) == true)) bEnabled = true;
                    if ((bEnabled == true) && (idMonitorBtnChecked == MonitorIDType.NONE)) idMonitorBtnChecked = monitorID;
                    monitorBtn.IsEnabled = bEnabled;
                }
            }

            RadioButton monitorBtnSelecting = GetMonitorRadioButton(MonitorDestinationID);
            // The current destination is kept if its button is still enabled, so rerunning setup
            // does not change the user's choice.
            if ((monitorBtnSelecting != null) && (monitorBtnSelecting.IsEnabled == true)) idMonitorBtnChecked = MonitorDestinationID;

            RadioButton monitorBtnChecked = GetMonitorRadioButton(idMonitorBtnChecked);
            // If no button is enabled, nothing is checked here. Setting IsChecked to a value it
            // already has raises no Checked event, so an unchanged choice is not bound again.
            if (monitorBtnChecked != null)
                monitorBtnChecked.IsChecked = true;
        }

        #endregion Bind Data
    }
}
