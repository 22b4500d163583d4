/*
 * Runs the application's main WPF window: it routes menu commands, keyboard and drag-drop input,
 * and events from child panels to the LANVEMEXDocument singleton and the MainWindowDirector
 * singleton, which hold the data and the views. The constructor subscribes to document and data
 * events, and Window_Loaded builds the side panels, registers the routed handlers it keeps in
 * m_dicHandler, and binds the menus. Commands come in Executed/CanExecute pairs: CanExecute checks
 * connection state, whether a valid processor exists, whether an edit is pending, and the user's
 * protection level, while Executed opens a dialog, applies its results and sets IsModified.
 * Opening, importing, syncing or deleting units rebuilds the director's unit-manager list and then
 * calls ChangeActiveUnit, which redraws the main view, the unit selection, the menus and the flow
 * view. Most handlers log their exceptions and go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Net;
using MELDARIA.NetworkConfig;
using MELDARIA.LANVEMEX.Command;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.LANVEMEXNetwork;
using MELDARIA.DataBindingHelper;
using MELDARIA.ConsoleMonitor;
using MELDARIA.UnitView;
using MELDARIA.MemoryView;
using MELDARIA.PresetHelper;
using MELDARIA.FlowView;
using MELDARIA.MonitorView;
using MELDARIA.IPConfigHelper;
using MELDARIA.WPFHelper;
using System.Threading;
using MELDARIA.LANVEMEXUnitConfig;
using MELDARIA.SettingWindow;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.DataGridSetting;
using MELDARIA.LANVEMEX.Converters;

namespace MELDARIA.D2000GUI
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{

        /// <summary>
        /// Holds one timer for each console function switch number, registered in the constructor
        /// with OnTimerFuncSwOff. cmdBindChangeFaderLayer_Executed turns a switch on and starts its
        /// timer. When the timer fires, the switch is turned off again, so choosing a fader layer
        /// from the menu acts like a short press of the matching console switch.
        /// </summary>
        TimerHelper m_thFuncSwOff = new TimerHelper();


        /// <summary>
        /// The three side panels are created in Window_Loaded, not in the constructor, so they are
        /// null until the window has loaded. m_OtherPanelArea_SizeChanged reads the first two
        /// panels' Height to size the third.
        /// </summary>
        UnitViewPanel m_UnitViewPanel;
        MemoryViewPanel m_MemoryViewPanel;
        MonitorViewPanel m_MonitorViewPanel;

        /// <summary>
        /// Keeps each routed handler that Window_Loaded adds, keyed by its routed event.
        /// Window_Closing removes exactly these delegates. cmdBulkRx_Executed looks up the
        /// SelectionChanged entry to detach it while a bulk receive runs and attach it again
        /// afterwards.
        /// </summary>
        Dictionary<RoutedEvent, Delegate> m_dicHandler = new Dictionary<RoutedEvent, Delegate>();

        /// <summary>
        /// True only while the bulk-receive sync dialog in cmdBulkRx_Executed is open; its finally
        /// block clears it. While it is set, FlowViewPanel_TabSelectionChanged and
        /// RefreshMainWindow skip their GC.Collect calls, which would otherwise run once for each
        /// view rebuilt during the receive.
        /// </summary>
        bool m_bInBulkRx;



        /// <summary>
        /// MainWindow Creator
        /// </summary>
        public MainWindow()
        {
            // Subscribes to document, data and window events. Panels, routed handlers and menus
            // are set up later in Window_Loaded. Clipboard and most menu command bindings are
            // added there or are not in this class.
            try
            {
                // Must run before anything here touches named elements such as m_dockMainView or
                // the menu items, because it creates them.
                this.InitializeComponent();


                // Creates the document with this window as its owner. Other handlers fetch it
                // again with LANVEMEXDocument.GetDocument() rather than keeping this local.
                LANVEMEXDocument doc = LANVEMEXDocument.CreateDocument(this);
                // Unit and console connect-status changes both redraw the main window, but only
                // when the affected unit is the active one. MainViewRefreshed redraws every time.
                doc.NotifyUnitConnectStatusEvent += new EventHandler<NotifyUnitConnectStatusEventArgs>(MainWindow_NotifyUnitConnectEvent);
                doc.NotifyConsoleConnectStatusEvent += new EventHandler<NotifyConsoleConnectStatusEventArgs>(MainWindow_NotifyConsoleConnectStatusEvent);
                doc.MainViewRefreshed += new EventHandler(LANVEMEXDocument_MainViewRefreshed);

                // Each unit's static store raises UnitStatusChanged. The handler re-raises the
                // name and word-sync property changes on every unit manager, not only on the unit
                // that changed.
                foreach(UnitIDType e in DataConst.UnitIDEnumeration())
                {
                    DataStatic.GetDB(e).UnitStatusChanged += new EventHandler(MainWindow_UnitStatusChanged);
                }
                // One off-timer per function switch number. The same number is later the key
                // passed to Start and Stop, and OnTimerFuncSwOff reads it back from the firing
                // timer's Tag.
                foreach(int nFuncSw in DataConst.ConsoleFuncSwEnumeration())
                {
                    this.m_thFuncSwOff.RegisterTimer(nFuncSw, new EventHandler(OnTimerFuncSwOff));
                }
                // Monitor-destination changes bubble up from MonitorViewPanel. This handler is
                // added directly, not through m_dicHandler, so Window_Closing does not remove it.
                this.AddHandler(MonitorViewPanel.MonitorDestinationChangedEvent, new RoutedEventHandler(MainWindow_MonitorDestinationChanged));

                {
                    // The startup file-open command is bound in the constructor. Its handler only
                    // queues the open on the dispatcher, so the file loads after the current work
                    // on the UI thread is done.
                    CommandBinding cmb = new CommandBinding(LANVEMEXAppCommands.FileOpenAtStartup);
                    cmb.Executed += new ExecutedRoutedEventHandler(cmdFileOpenAtStartup_Executed);
                    this.CommandBindings.Add(cmb);

                    // PreviewKeyDown tunnels from the window down, so Ctrl+arrow is seen even when
                    // a child control has focus. The handler leaves Handled false, so the child
                    // still gets the key.
                    this.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);

                    // Activating and deactivating this window switches the All Mute view's window
                    // to and from Topmost, so that view stays above other windows only while the
                    // application is in front.
                    this.Activated += new EventHandler(MainWindow_Activated);
                    this.Deactivated += new EventHandler(MainWindow_Deactivated);

                    // A static event: when any contents window is activated or deactivated, the
                    // All Mute view's Topmost follows it too. The All Mute view then stays on top
                    // whether the main window or a floating contents window has focus.
                    MainViewManagerBase.NotifyContentsWindowActivateChangedEvent += new EventHandler<NotifyContentsWindowActivateChangedEventArgs>(ContentsWindows_ActivateChanged);

                }


            }
            catch (Exception ex)
            {
                // The error is logged and then thrown again, so a failure during setup still stops
                // the window from being created.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }




        }

        /// <summary>
        /// Clears the docked main view and the director's contents, then updates the user-level
        /// header, which DeleteContents may have changed. It is called after File New, before
        /// another file is opened, and when the last processor is deleted, so the window shows no
        /// unit until managers are registered again.
        /// </summary>
        public virtual void DeleteContents()
        {

            m_dockMainView.Children.Clear();
            MainWindowDirector.Instance.DeleteContents();
            RefreshUserLogOnLevelIndicator();
            // Forces a full collection right after the views are dropped. It runs on the UI thread
            // and blocks it until it finishes.
            GC.Collect();
        }

        /// <summary>
        /// The property has the same name as its type. Each MainWindowDirector.Member call in this
        /// class therefore compiles whether the member is static or an instance member, and
        /// instance members are reached through the singleton Instance.
        /// </summary>
        MainWindowDirector MainWindowDirector
        {
            get { return MainWindowDirector.Instance; }
        }

        /// <summary>
        /// Set by ConsoleLevelMonitor_FaderLayerOnPanelChanged from the console panel's chosen
        /// layer and passed to ConsoleChAssignWindow by cmdBindConsoleSetting_Executed. Until the
        /// panel first reports a change it holds the enum's default value.
        /// </summary>
        FaderLayer SelectedSettingLayer
        {
            get;
            set;
        }

        /// <summary>
        /// ウィンドウの開始処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            // Steps in order: restore the window's placement and state, build the three side
            // panels, register the routed handlers, subscribe to data events, add clipboard
            // command bindings, and set up the menus. An exception is only logged, so a failure
            // partway leaves the later steps undone.
            try
            {
                //初期設定Window Location
                ViewSettings.GetInstance().GetRefWindowLocation(ViewKind.LANVEMEX, this);
                // Window location is restored first, then the state, so a maximized state applies
                // to the restored bounds.
                this.WindowState = ViewSettings.GetInstance().GetWindowState(ViewKind.LANVEMEX);

                // The unit panel gets the director's unit-manager list. Its UnitSelectionChanged
                // event leads to ChangeActiveUnit through UnitViewPanel_SelectionChanged.
                m_UnitViewPanel = new UnitViewPanel();
                m_UnitViewPanel.BindingUnitManagerCollection(MainWindowDirector.m_lstUnitManager);
                m_UnitViewPanel.UnitSelectionChanged += new RoutedEventHandler(UnitViewPanel_SelectionChanged);
                m_OtherPanelArea.Children.Add(m_UnitViewPanel);

                m_MemoryViewPanel = new MemoryViewPanel();
                // Memory recall and store are bound on the memory panel itself, so its own
                // controls find handlers when the command routes up from inside the panel.
                m_MemoryViewPanel.AddCommandBindings(LANVEMEXAppCommands.MemoryRecall, new ExecutedRoutedEventHandler(cmdBindMemoryRecall_Executed), new CanExecuteRoutedEventHandler(cmdBindMemoryRecall_CanExecute));
                m_MemoryViewPanel.AddCommandBindings(LANVEMEXAppCommands.MemoryStore, new ExecutedRoutedEventHandler(cmdBindMemoryStore_Executed), new CanExecuteRoutedEventHandler(cmdBindMemoryStore_CanExecute));
                m_OtherPanelArea.Children.Add(m_MemoryViewPanel);

                // The monitor panel starts hidden. RefreshMainWindow shows it only when the active
                // unit's related processor is online and the document is connected.
                m_MonitorViewPanel = new MonitorViewPanel();
                m_MonitorViewPanel.Visibility = Visibility.Collapsed;
                // Each size change recomputes the monitor panel's height from the space the unit
                // and memory panels leave.
                m_OtherPanelArea.SizeChanged += new SizeChangedEventHandler(m_OtherPanelArea_SizeChanged);
                m_OtherPanelArea.Children.Add(m_MonitorViewPanel);

                // The handlers are stored before they are added, so Window_Closing and
                // cmdBulkRx_Executed can remove these exact delegates later.
                this.m_dicHandler[BoxButton.BoxButtonSelectEvent] = new RoutedEventHandler(BoxButton_Select);
                // SelectionChanged bubbles from every Selector in the window: list boxes, combo
                // boxes and tab controls. The handler filters for the flow view's TabControl named
                // m_tab.
                this.m_dicHandler[Selector.SelectionChangedEvent] = new SelectionChangedEventHandler(FlowViewPanel_TabSelectionChanged);
                this.m_dicHandler[FlowView.FlowView.ChannelFlowDirectSelectEvent] = new RoutedEventHandler(FlowView_ChannelFlowDirectSelectionChanged);
                this.m_dicHandler[ConsoleViewPanel.LevelMonitorFaderLayerChangedEvent] = new RoutedEventHandler(ConsoleLevelMonitor_FaderLayerChanged);
                this.m_dicHandler[ConsoleViewPanel.FaderLayerOnPanelChangedEvent] = new RoutedEventHandler(ConsoleLevelMonitor_FaderLayerOnPanelChanged);
                // Added with AddHandler on the window, so each event is caught while it bubbles
                // from any descendant.
                foreach (KeyValuePair<RoutedEvent, Delegate> pair in m_dicHandler)
                {
                    this.AddHandler(pair.Key, pair.Value);
                }

                // Static data events. Both kinds of connection change switch the director's
                // console mode, and a monitor selection change moves the box selection to the
                // monitored channel.
                DataDynamic.ConnectStateChanged += new EventHandler<NotifyUnitConnectStatusEventArgs>(this.MainView_ConnectStateChanged);
                DataDynamic.ConsoleConnectStateChanged += new EventHandler<NotifyConsoleConnectStatusEventArgs>(this.MainView_ConsoleConnectStateChanged);
                DataDynamic.MonitorSelectChanged += new EventHandler<NotifyMonitorSelectChangedEventArgs>(Notify_MonitorSelectChanged);

                {
                    // Cut is always disabled by its CanExecute. Copy, Paste and Clear act on the
                    // director's active box button, not on the control that has focus.
                    CommandBinding cmb = new CommandBinding(ApplicationCommands.Cut, new ExecutedRoutedEventHandler(bindingCut_Executed), new CanExecuteRoutedEventHandler(bindingCut_CanExecute));
                    this.CommandBindings.Add(cmb);
                    cmb = new CommandBinding(ApplicationCommands.Copy, new ExecutedRoutedEventHandler(bindingCopy_Executed), new CanExecuteRoutedEventHandler(bindingCopy_CanExecute));
                    this.CommandBindings.Add(cmb);
                    cmb = new CommandBinding(ApplicationCommands.Paste, new ExecutedRoutedEventHandler(bindingPaste_Executed), new CanExecuteRoutedEventHandler(bindingPaste_CanExecute));
                    this.CommandBindings.Add(cmb);
                    cmb = new CommandBinding(LANVEMEXAppCommands.BoxButtonClear, new ExecutedRoutedEventHandler(bindingClear_Executed), new CanExecuteRoutedEventHandler(bindingClear_CanExecute));
                    this.CommandBindings.Add(cmb);
                }
                // Must run after m_UnitViewPanel is created, because the fader-layer data sources
                // built there subscribe to its UnitSelectionChanged.
                InitialSetupMenuItems();

            }
            catch (Exception ex)
            {
                // Logged only; the window still opens with whatever setup was finished.
                LoggingHelper.ErrorLog(ex);
            }

		}


        /// <summary>
        /// Closing is refused, through e.Cancel, if the user cancels the pending-edit question or
        /// the document refuses to close. Only after both pass is the document closed, the window
        /// location stored and the routed handlers removed. A refused close leaves everything
        /// attached.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {

                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // QueryEditEnd(false) asks what to do with a pending edit. A Cancel answer keeps
                // the window open.
                if(doc.QueryEditEnd(false) == EditEndResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                if (!doc.CanClose())
                {
                    e.Cancel = true;
                    return;
                }
		        // Closed before the location is saved; an exception here skips saving the location
		        // and removing the handlers, but the window still closes because e.Cancel stays
		        // false.
		        doc.Close();

                //Locationの記録
                ViewSettings.GetInstance().ChangeSetWindowLocation(ViewKind.LANVEMEX, this);

                // Removes the same delegates that Window_Loaded added from m_dicHandler.
                foreach (KeyValuePair<RoutedEvent, Delegate> pair in m_dicHandler)
                {
                    this.RemoveHandler(pair.Key, pair.Value);
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Called for activation changes of any contents window; IsActivate carries the new state
        /// straight into the All Mute view's Topmost.
        /// </summary>
        void ContentsWindows_ActivateChanged(object sender, NotifyContentsWindowActivateChangedEventArgs e)
        {
            try
            {
                // The same routine the main window's own Activated and Deactivated handlers use.
                SetTopmostWindow(ViewKind.AllMuteView, e.IsActivate);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        void MainWindow_Activated(object sender, EventArgs e)
        {
            try
            {
                SetTopmostWindow(ViewKind.AllMuteView, true);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        void MainWindow_Deactivated(object sender, EventArgs e)
        {
            try
            {
                SetTopmostWindow(ViewKind.AllMuteView, false);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Does nothing until the document has a valid processor. Otherwise it finds the view's
        /// content control and uses its parent window if that is a ContentsWindow, or the control
        /// itself if it is one. When neither applies, no Topmost change is made. Topmost is written
        /// only when it differs, to avoid needless window updates.
        /// </summary>
        void SetTopmostWindow(ViewKind viewkind, bool bTopmost)
        {
            LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
            if (!doc.HasValidProcessor)
            {
                return;
            }

            ContentControl ctcMainViewWindow = MainWindowDirector.GetMainViewContentControl(viewkind);
            if (ctcMainViewWindow != null)
            {
                // A content control hosted in a floating ContentsWindow has that window as its
                // Parent.
                ContentsWindow cwdMainView = ctcMainViewWindow.Parent as ContentsWindow;
                if (cwdMainView == null)
                {
                    cwdMainView = ctcMainViewWindow as ContentsWindow;
                }
                if (cwdMainView != null)
                {
                    if (cwdMainView.Topmost != bTopmost)
                    {
                        cwdMainView.Topmost = bTopmost;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the Copy cursor only when exactly one existing file is dragged. Handled stops
        /// other handlers from changing the effect.
        /// </summary>
        void Window_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (IsDragSourceSingleFile(e) != null)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Opens the dropped file when IsDragSourceSingleFile accepts it. The open is queued on the
        /// dispatcher, so the drop handler returns to the drag source before OpenFile shows any
        /// dialog.
        /// </summary>
        void Window_Drop(object sender, DragEventArgs e)
        {
            try
            {
                string sFilePath = IsDragSourceSingleFile(e);
                if (sFilePath != null)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke((Action<string>)OpenFileAsync, DispatcherPriority.Normal, sFilePath);
                }
            }
            catch (InvalidFileFormatException ex)
            {
                MessageBox.Show(this, ex.Message, Properties.Resources.LANVEMEXSeries, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Starts each drag with no effect; DragOver then decides, so a drag the window cannot use
        /// never shows a Copy cursor.
        /// </summary>
        void Window_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Redraws the main window only when the unit whose connection changed is the active one. A
        /// wait cursor is shown while looking it up and redrawing.
        /// </summary>
        void MainWindow_NotifyUnitConnectEvent(object sender, NotifyUnitConnectStatusEventArgs e)
        {

            try
            {
                using (new ChangeCursor(Cursors.Wait))
                {
                    // The lookup returns null for a unit with no manager; the condition below then
                    // skips the redraw.
                    IUnitManager manUnitAbout = MainWindowDirector.GetUnitManagerFromID(e.UnitID);


                    if (manUnitAbout != null && MainWindowDirector.ActiveUnitManager == manUnitAbout)
                    {
                        RefreshMainWindow();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Same as the unit version, keyed by console ID. GetUnitManagerFromID is called with the
        /// console ID type here.
        /// </summary>
        void MainWindow_NotifyConsoleConnectStatusEvent(object sender, NotifyConsoleConnectStatusEventArgs e)
        {

            try
            {
                using (new ChangeCursor(Cursors.Wait))
                {
                    IUnitManager manUnitAbout = MainWindowDirector.GetUnitManagerFromID(e.ConsoleID);

                    if (manUnitAbout != null && MainWindowDirector.ActiveUnitManager == manUnitAbout)
                    {
                        RefreshMainWindow();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Whichever unit raised the event, every manager's UnitName and WordSyncMode change
        /// notifications are raised, so all bound displays read those values again.
        /// </summary>
        void MainWindow_UnitStatusChanged(object sender, EventArgs e)
        {

            try
            {
                foreach(IUnitManager manUnit in MainWindowDirector.m_lstUnitManager)
                {
                    // Managers in the list can be null and are skipped.
                    if(manUnit != null)
                    {
                        manUnit.LANVEMEXUnitInfo.NotifyPropertyChange("UnitName");
                        manUnit.LANVEMEXUnitInfo.NotifyPropertyChange("WordSyncMode");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }





#region "Timer"
        /// <summary>
        /// Fires once for each press started by cmdBindChangeFaderLayer_Executed. It stops its own
        /// timer so it does not repeat, then turns the active console's switch back off.
        /// </summary>
        public void OnTimerFuncSwOff(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer Timer = sender as DispatcherTimer;
                if (Timer != null)
                {
                    // Tag holds the function switch number used when the timer was registered, so
                    // the right timer is stopped.
                    this.m_thFuncSwOff.Stop(Timer.Tag);
                }

                IUnitManager manUnit = MainWindowDirector.ActiveUnitManager;
                // Only consoles have function switches. With a processor active the timer is
                // stopped and nothing else happens.
                if(!manUnit.IsProcessor)
                {
                    ConsoleFuncSwStatusObj funcsw = DataDynamic.GetConsoleFuncSwStatusObj(manUnit.GetLANVEMEXConsoleUnit().ConsoleID, (int)Timer.Tag);
                    // Off; cmdBindChangeFaderLayer_Executed set it to 0x01 when the timer was
                    // started.
                    funcsw.FuncSWOn = 0x00;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

#endregion "Timer"





#region DataSyncCommand

        /// <summary>1台以上の新規SP作成</summary>
        void DataSyncWnd_NotifyReceivedStaticEvent(object sender, NotifyDataSyncEventArgs e)
        {
            // Runs when new static data has arrived. Each console ID is brought into line with its
            // enabled flag: an ID that is enabled but has no console unit is created, initialized
            // and registered; an ID that is disabled but still has a unit is deleted from the
            // document and the director. Then the first unit manager becomes active with full
            // initialization.
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                doc.GetDataSyncList();
                using (new ChangeCursor(Cursors.Wait))
                {
                    //無効になった筐体はその時点で削除する。
                    foreach(ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                    {
                        bool bEnable = DataStatic.IsEnableConsoleID(nConsoleID);
                        LANVEMEXConsoleUnit cun = doc.GetConsole(nConsoleID);


                        // Example: a console ID that is enabled and already has a unit falls
                        // through both branches and is left unchanged.
                        if (bEnable && cun == null)
                        {
                            cun = doc.CreateConsole(nConsoleID);
                            if (cun != null)
                            {
                                cun.Initialize();
                                MainWindowDirector.SetupUnitManagerList(cun);
                            }

                        }
                        else if (!bEnable && cun != null)
                        {
                            // The document deletes the console first; the director then drops its
                            // manager, found by the same ID.
                            doc.DeleteConsole(nConsoleID);

                            //MainView等の整合性を維持できないので、いったんControlを削除する。
                            MainWindowDirector.DeleteUnit(MainWindowDirector.GetUnitManagerFromID(nConsoleID));
                        }
                    }

                    // Chosen after all additions and deletions, so the active unit always exists
                    // in the rebuilt list.
                    IUnitManager manActive = MainWindowDirector.GetFristUnitManager();
                    ChangeActiveUnit(manActive, true);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>1台のSP削除</summary>
        void DataSyncWnd_NotifyDoDeleteUnitEvent(object sender, NotifyDataSyncEventArgs e)
        {
            // Deletes the processor named by the sync manager. The unit panel's notifications are
            // off during the deletion, so removing items does not raise selection changes that
            // would call ChangeActiveUnit halfway through.
            try
            {
                m_UnitViewPanel.IsNotifyDisabled = true;
                // DataSyncState must be a DataCommManager; any other type throws, which is logged,
                // and the finally block still turns notifications back on.
                DeleteProcessorUnit(((DataCommManager)e.DataSyncState).UnitID);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                m_UnitViewPanel.IsNotifyDisabled = false;
            }

        }


        /// <summary>複数台のSP通信</summary>
        void DataSyncWnd_NotifyBulkReceivedEvent(object sender, NotifyDataSyncEventArgs e)
        {
            // Rebuilds the document and the director after a multi-unit receive. Notifications
            // from the unit panel are off for the whole rebuild, and the active-unit change is
            // queued to run after it.
            try
            {
                m_UnitViewPanel.IsNotifyDisabled = true;

                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                List<DataSyncManager> lstDataSyncManager = doc.GetDataSyncList();
                using (new ChangeCursor(Cursors.Wait))
                {
                    foreach (DataSyncManager dsm in lstDataSyncManager)
                    {
                        if (dsm != null && dsm.CreatedUnit != null)
                        {
                            // Every newly created processor is attached before SyncMultiDevices
                            // runs, so the sync sees all received units together.
                            doc.AttachProcessor(dsm.CreatedUnit);
                        }
                    }
                    doc.SyncMultiDevices();

                    // Lists every unit that took part in the sync. If that changes the shared unit
                    // data, the document is marked modified.
                    List<UnitIDType> lstUnitIDSyncedGlobalData = new List<UnitIDType>();
                    foreach(DataSyncManager dsm in lstDataSyncManager)
                    {
                        lstUnitIDSyncedGlobalData.Add(dsm.UnitID);
                    }
                    if(DataStatic.SyncUnitGlobalData(lstUnitIDSyncedGlobalData))
                    {
                        doc.IsModified = true;
                    }
                    // Console channel settings tied to each received unit are deleted. This must
                    // run before the consoles are created again further down.
                    foreach (DataSyncManager dsm in lstDataSyncManager)
                    {
                        if (dsm != null)
                        {
                            DataStatic.DeleteConsoleChannelSetting(dsm.UnitID);
                        }
                    }

                    // Only processors created by the receive are registered with the director
                    // here. Placeholders and consoles are registered below.
                    foreach (DataSyncManager dsm in lstDataSyncManager)
                    {
                        if (dsm != null)
                        {
                            //MainWindow側に通知する。
                            if (dsm.CreatedUnit != null)
                            {
                                MainWindowDirector.SetupUnitManagerList(dsm.CreatedUnit);
                            }
                        }
                    }

                    //無効になった筐体
                    foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                    {
                        bool bNew = false;
                        foreach (DataSyncManager dsm in lstDataSyncManager)
                        {
                            if (dsm != null && dsm.UnitID == nUnitID)
                            {
                                bNew = true;
                                break;
                            }
                        }

                        if (!bNew && DataStatic.IsExistingUnitID(nUnitID))
                        {
                            D2KSPUnit unitSP = doc.CreateProcessor(nUnitID);
                            if (unitSP != null)
                            {
                                unitSP.Initialize();
                                MainWindowDirector.SetupUnitManagerList(unitSP);
                            }

                            // The manager is looked up even when CreateProcessor returned null, so
                            // an earlier manager for that ID is flagged as well.
                            IUnitManager manUnit = MainWindowDirector.GetUnitManagerFromID(nUnitID);
                            if (manUnit != null)
                            {
                                manUnit.LANVEMEXUnitInfo.EmptyUnit = true;
                            }
                        }
                    }

                    // Every enabled console ID gets CreateConsole, whether or not a unit already
                    // exists; only a non-null result is initialized and registered.
                    foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                    {
                        bool bEnable = DataStatic.IsEnableConsoleID(nConsoleID);


                        if (bEnable)
                        {
                            LANVEMEXConsoleUnit cun = doc.CreateConsole(nConsoleID);
                            if (cun != null)
                            {
                                cun.Initialize();
                                MainWindowDirector.SetupUnitManagerList(cun);
                            }

                        }
                    }

                    // Queued so the switch to the first unit runs after this handler and its
                    // finally block return. ChangeActiveUnitAsync turns the unit panel's
                    // notifications off again for its own work.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(ChangeActiveUnitAsync), DispatcherPriority.Normal, new object[] { });


                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                m_UnitViewPanel.IsNotifyDisabled = false;
            }

        }


        /// <summary>
        /// Runs from the dispatcher after a bulk receive. It activates the first unit manager with
        /// full initialization while the unit panel's notifications are off, so selecting that unit
        /// in the panel does not trigger a second activation.
        /// </summary>
        void ChangeActiveUnitAsync()
        {
            try
            {
                m_UnitViewPanel.IsNotifyDisabled = true;

                IUnitManager manActive = MainWindowDirector.GetFristUnitManager();
                ChangeActiveUnit(manActive, true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                m_UnitViewPanel.IsNotifyDisabled = false;
            }
        }



#endregion DataSyncCommand



#region Controlイベント

        /// <summary>
        /// UnitViewPanel Selection Change処理を行います。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UnitViewPanel_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the unit manager the user chose. bInit is false because the panel
            // already shows that selection, so ChangeActiveUnit skips AttachUnitManagers and does
            // not select it in the panel again.
            try
            {
                using(new ChangeCursor(Cursors.Wait))
                {
                    IUnitManager manUnit = e.OriginalSource as IUnitManager;
                    if (manUnit != null)
                    {
                        ChangeActiveUnit(manUnit, false);
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// モニタ先の変更をMainViewに反映します。
        /// </summary>
        void MainWindow_MonitorDestinationChanged(object sender, RoutedEventArgs e)
        {
            // The director applies the new monitor destination to the main view.
            try
            {
                MainWindowDirector.MonitorDestinationChange();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Fits the monitor panel into the space the unit and memory panels leave, down to zero. At
        /// a total height of 696 or more it gets a fixed 155. Both branches set Height.
        /// </summary>
        void m_OtherPanelArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (m_OtherPanelArea.ActualHeight < 696)
                {
                    // Example: total 600, unit panel 250, memory panel 200 gives 600 - 450 - 1 =
                    // 149. If the two panels are taller than the area, the result is negative and
                    // is clamped to 0 on the next line. A panel without an explicit Height adds
                    // NaN, and NaN makes the monitor height automatic.
                    double dMonitorHeight = m_OtherPanelArea.ActualHeight - (m_UnitViewPanel.Height + m_MemoryViewPanel.Height) - 1;
                    if (dMonitorHeight < 0) { dMonitorHeight = 0; }
                    m_MonitorViewPanel.Height = dMonitorHeight;
                }
                else
                {
                    m_MonitorViewPanel.Height = 155;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }




        }




        /// <summary>
        /// Every SelectionChanged that bubbles to the window lands here. Only a change in the
        /// TabControl named m_tab whose selected tab's Tag is a FlowPanelType switches the
        /// director's active flow panel.
        /// </summary>
        void FlowViewPanel_TabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                TabControl tbcCurrent = e.OriginalSource as TabControl;
                if (tbcCurrent != null && tbcCurrent.Name == "m_tab")
                {
                    TabItem tbiSelected = tbcCurrent.SelectedItem as TabItem;
                    // Tabs without a FlowPanelType tag return at once, before the GC.Collect
                    // below.
                    if (!(tbiSelected.Tag is FlowPanelType))
                    {
                        return;
                    }
                    using (new ChangeCursor(Cursors.Wait))
                    {
                        MainWindowDirector.ChangeActiveFlowPanel((FlowPanelType)tbiSelected.Tag);
                    }

                }

                // Collects after any SelectionChanged that reaches here, not only tab changes,
                // except while a bulk receive is in progress.
                if(!m_bInBulkRx)
                {
                    GC.Collect();
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// The routed event's OriginalSource carries the inner SelectionChangedEventArgs from the
        /// flow view's list box named m_ListBox. The selected ChannelFlow's area and channel become
        /// the target box, unless they already match the active box button, which avoids
        /// reselecting the same box.
        /// </summary>
        void FlowView_ChannelFlowDirectSelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectionChangedEventArgs selectevent = e.OriginalSource as SelectionChangedEventArgs;
                if(selectevent !=  null)
                {
                    ListBox lbx = selectevent.OriginalSource as ListBox;
                    if(lbx != null && lbx.Name == "m_ListBox")
                    {
                        ChannelFlow chflowSelected = lbx.SelectedItem as ChannelFlow;
                        if(chflowSelected != null)
                        {
                            using(new ChangeCursor(Cursors.Wait))
                            {
                                // The active copy/paste box button gives the current area and
                                // channel to compare with.
                                BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                                if (chflowSelected.ActiveObject.ChArea != btn.ButtonEntity.ChArea
                                    || chflowSelected.ActiveObject.Channel != btn.ButtonEntity.Channel)
                                {
                                    MainWindowDirector.ChangeTargetBoxSelect(chflowSelected.ActiveObject.ChArea, chflowSelected.ActiveObject.Channel);
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// A box button click makes that button's entity the director's active target box.
        /// </summary>
        void BoxButton_Select(object sender, RoutedEventArgs e)
        {
            try
            {
                BoxButton btn = e.OriginalSource as BoxButton;
                if (btn != null)
                {
                    BoxButtonEntity btnEntity = btn.ButtonEntity;
                    MainWindowDirector.ChangeActiveTargetBox(btnEntity);

                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// モニタ先チャンネルが変更された場合に変更先の情報をMainViewに表示する 
        /// </summary>
        void Notify_MonitorSelectChanged(object sender, NotifyMonitorSelectChangedEventArgs e)
        {
            // Runs only in processor view. When the director moves the box selection to the
            // monitored channel and reports true, the unit panel is synced to the director's
            // active unit, which that move may have changed.
            try
            {
                if (MainWindowDirector.IsProcessorView)
                {
                    bool bRes = MainWindowDirector.ChangeTargetBoxSelect(e.UnitID, e.ChArea, e.Channel);
                    if (bRes)
                    {
                        ChangeUnitViewSelect(MainWindowDirector.ActiveUnitManager);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// The level monitor's fader layer changed, so the director reapplies the console layer.
        /// </summary>
        void ConsoleLevelMonitor_FaderLayerChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowDirector.ChangeLevelMonitorConsoleFaderLayer();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// Keeps the console panel's chosen setting layer, for cmdBindConsoleSetting_Executed to
        /// pass to the channel-assign window.
        /// </summary>
        void ConsoleLevelMonitor_FaderLayerOnPanelChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ConsoleViewPanel cvpModel = e.OriginalSource as ConsoleViewPanel;
                if (cvpModel != null)
                {
                    SelectedSettingLayer = (FaderLayer)cvpModel.SelectedSettingLayer;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Unit and console connection changes both lead to ChangeConsoleMode, which lets the
        /// director work out the mode from the current states.
        /// </summary>
        void MainView_ConnectStateChanged(object sender, NotifyUnitConnectStatusEventArgs e)
        {
            try
            {
                MainWindowDirector.ChangeConsoleMode();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        void MainView_ConsoleConnectStateChanged(object sender, NotifyConsoleConnectStatusEventArgs e)
        {
            try
            {
                MainWindowDirector.ChangeConsoleMode();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// The document asked for a redraw of the main views.
        /// </summary>
        void LANVEMEXDocument_MainViewRefreshed(object sender, EventArgs e)
        {
            try
            {
                RefreshMainWindow();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }



#endregion Controlイベント




#region StdCommands

#region Keyイベント

        /// <summary>
        /// キーダウン時イベント処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">KeyEventArgs</param>
        void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl with any arrow key moves the director's target box in that direction. Modifiers
            // are tested with a bit mask, so Ctrl+Shift+arrow also counts.
            try
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                {
                    if (e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down)
                    {
                        // Writes a trace line to the console for each Ctrl+arrow.
                        System.Console.WriteLine("Control +  " + e.Key.ToString());
                        MainWindowDirector.ChangeTargetBoxSelect(e.Key);
                    }
                }
                // The key is left unhandled, so focused controls still handle the arrow keys
                // themselves.
                e.Handled = false;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }


#endregion Keyイベント




#region Fileメニュー

        /// <summary>
        /// close処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Makes the same edit-end and CanClose checks as Window_Closing before closing.
                // Either refusal returns, and the window stays open.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(doc.QueryEditEnd(false) == EditEndResult.Cancel)
                {
                    return;
                }
                if (!doc.CanClose())
                {
                    return;
                }
                // Window_Closing checks again; what was answered here is not asked twice.
                this.Close();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanClose処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindClose_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Close is never disabled.
            e.CanExecute = true;
        }

        /// <summary>
        /// New処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A Cancel answer to the edit-end question stops everything. Otherwise, if the
                // document can close, it is closed and a new one is made. Then logon runs, because
                // the user level belongs to the new document's static data. DeleteContents comes
                // last and clears the old views.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (doc.QueryEditEnd(false) != EditEndResult.Cancel)
                {
                    if (doc.CanClose())
                    {
                        doc.Close();
                        doc.New();
                        UserLogon(doc);
                        DeleteContents();
                    }
                    else
                    {
                        // Marks the command handled when the document refused to close.
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanNew処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Set to true first, so if GetDocument throws, the command stays enabled. New is
                // blocked while connected or waiting for a connection.
                e.CanExecute = true;
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(doc.Connected || doc.WaitConnecting)
                {
                    e.CanExecute = false;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ファイルオープン.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The dialog returns null when cancelled. OpenFile asks the edit-end and CanClose
                // questions again before it closes the current document.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(doc.QueryEditEnd(false) != EditEndResult.Cancel)
                {
                    string sFilePath = doc.FileOpenWithDialog();
                    if (sFilePath != null)
                    {
                        OpenFile(sFilePath);
                    }
                }
            }
            catch (InvalidFileFormatException ex)
            {
                // A file in an unknown format gets an informational message rather than only a log
                // entry.
                MessageBox.Show(this, ex.Message, Properties.Resources.LANVEMEXSeries, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanFileOpen.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindOpen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Open follows the same rule as New: enabled only while neither connected nor
                // waiting for a connection.
                e.CanExecute = true;
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(doc.Connected || doc.WaitConnecting)
                {
                    e.CanExecute = false;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Save処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // FileSave runs without an edit-end question; a pending edit is saved however the
                // document handles it.
                doc.FileSave();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// CanSave処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Save and Save As are both enabled only when the document has a valid processor.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (!doc.HasValidProcessor)
                {
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// 名前を付けて保存.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindSaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Save As opens the document's own file dialog; a cancel there is handled inside
                // FileSaveWithDialog.
                doc.FileSaveWithDialog();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanSave As.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindSaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (!doc.HasValidProcessor)
                {
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ImportUit処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindImportUnit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The imported unit goes to the next free unit ID. ImportFile uses that ID to
                // decide which of the loaded processors is registered with the director again.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(doc.QueryEditEnd(false) != EditEndResult.Cancel)
                {
                    string sFilePath = doc.FileImportWithDialog();
                    if (sFilePath != null)
                    {
                        ImportFile(sFilePath, DataStatic.GetNextCreateUnitID());
                    }
                }
            }
            catch (InvalidFileFormatException ex)
            {
                MessageBox.Show(this, ex.Message, Properties.Resources.LANVEMEXSeries, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// CanImport処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindImportUnit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Each failing check sets false and returns. Import needs processor view, a free unit
            // ID, enough user level for unit configuration, an idle connection, no pending edit,
            // and an active unit manager.
            try
            {
                //無効である。
                if (!MainWindowDirector.IsProcessorView)
                {
                    e.CanExecute = false;
                    return;
                }
                // Example: when every unit ID is already taken, this returns UnitIDType.NONE and
                // import is disabled.
                UnitIDType nUnitID = DataStatic.GetNextCreateUnitID();
                //物理的な制約がある。
                if (nUnitID == UnitIDType.NONE)
                {
                    e.CanExecute = false;
                    return;
                }

                // Protection check used by several commands: with user levels on, a protected
                // level above the logged-on level blocks the command. Example: UnitConfig
                // protected at High with the user logged on as None blocks it; with user levels
                // off the check is skipped.
                if (DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.UnitConfig) > (int)DataDynamic.UserLogonLevel)
                {
                    e.CanExecute = false;
                    return;
                }


                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(!doc.Connected && !doc.WaitConnecting && !DataParam.IsEditing())
                {
                    e.CanExecute = MainWindowDirector.ActiveUnitManager != null ? true : false;

                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Cut.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void bindingCut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BoxButton btn = e.OriginalSource as BoxButton;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can Cut.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void bindingCut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut is always disabled, so its Executed handler is never reached through this
            // binding.
            e.CanExecute = false;

        }

        /// <summary>
        /// Flow Copy.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void bindingCopy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Copies the data of the director's active box button; with no active button
                // nothing happens.
                BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                if (btn != null)
                {
                    btn.CopyBoxData();
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }


        }

        /// <summary>
        /// Flow Can Copy.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void bindingCopy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // While the contents view is in its hidden-scene state, copy, paste and clear are
                // all disabled.
                if (MainWindowDirector.IsContentsViewHideScene)
                {
                    e.CanExecute = false;
                    return;
                }

                BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                // Enabled only when there is an active button and that button allows copying.
                e.CanExecute = btn != null && btn.IsEnableCopyPasteBox();


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Flow Paste.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void bindingPaste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Pastes whatever the clipboard holds into the active box. The button decides how
                // to read the data object, and the wait cursor covers the time that takes.
                BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                if (btn != null)
                {
                    using (new ChangeCursor(Cursors.Wait))
                    {
                        btn.PasteBoxData(Clipboard.GetDataObject());
                    }
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Flow Can Paste.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void bindingPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (MainWindowDirector.IsContentsViewHideScene)
                {
                    e.CanExecute = false;
                    return;
                }

                // With no active button, CanExecute keeps its initial false. Otherwise the button
                // checks whether the current clipboard contents can be pasted.
                BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                if (btn != null)
                {
                    e.CanExecute = btn.IsEnablePaste(Clipboard.GetDataObject());
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Flow Clear - BoxButton Clear操作
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void bindingClear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Clears the data of the active box, with the wait cursor shown.
                BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                if (btn != null)
                {
                    using (new ChangeCursor(Cursors.Wait))
                    {
                        btn.ClearBoxData();
                    }
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Flow Can Clear.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void bindingClear_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Starts false and becomes true only when the scene is visible and the active
                // button allows clearing.
                e.CanExecute = false;
                if (!MainWindowDirector.IsContentsViewHideScene)
                {
                    BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                    if (btn != null)
                    {
                        e.CanExecute = btn.IsEnableClearBox();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Box Protection設定を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void bindingBoxProtection_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The command parameter is the menu item that was picked, and its Tag holds the
                // protection level. Convert.ToInt32 accepts the Tag whether it holds a number or
                // its text. The new level is stored for the active processor's area, channel and
                // order, and the document is marked modified.
                BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                if (btn != null && BoxProtectionManager.IsEditableBox(btn.ChArea, btn.Order))
                {
                    MenuItem mniLevel = e.Parameter as MenuItem;
                    if (mniLevel != null)
                    {
                        ProtectionLevel eLevel = (ProtectionLevel)Convert.ToInt32(mniLevel.Tag);
                        D2KSPUnit unitSP = MainWindowDirector.ActiveUnitManager.GetD2KSPUnit();
                        if (unitSP != null)
                        {
                            BoxProtectionManager.SetProtectionLevel(unitSP.UnitID, btn.ChArea, btn.Channel, btn.Order, eLevel);
                            LANVEMEXDocument.GetDocument().IsModified = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can Box Protection設定。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void bindingBoxProtection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Disabled unless the scene is visible, the active box is editable, and a
                // processor is active. CheckMenu is given the menu item on every query. Example: a
                // user logged on as High may pick any level. A user logged on as None may pick
                // only levels below High, and only while the box itself is below High. Other logon
                // levels leave the item disabled.
                e.CanExecute = false;
                if (!MainWindowDirector.IsContentsViewHideScene)
                {
                    BoxButton btn = MainWindowDirector.GetActiveBoxButtonForCopyPaste();
                    if (btn != null && BoxProtectionManager.IsEditableBox(btn.ChArea, btn.Order))
                    {
                        MenuItem mniLevel = e.Parameter as MenuItem;
                        if (mniLevel != null)
                        {
                            D2KSPUnit unitSP = MainWindowDirector.ActiveUnitManager.GetD2KSPUnit();
                            if (unitSP != null)
                            {
                                BoxProtectionManager.CheckMenu(unitSP.UnitID, btn.ChArea, btn.Channel, btn.Order, mniLevel);
                                switch (DataDynamic.UserLogonLevel)
                                {
                                    case ProtectionLevel.High:
                                        e.CanExecute = true;
                                        break;
                                    case ProtectionLevel.None:
                                        if ((int)(ProtectionLevel)mniLevel.Tag < (int)ProtectionLevel.High
                                            && (int)BoxProtectionManager.GetProtectionLevel(unitSP.UnitID, btn.ChArea, btn.Channel, btn.Order) < (int)ProtectionLevel.High)
                                        {
                                            e.CanExecute = true;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }



#endregion Fileメニュー




#region VIEWメニュー

        //Contents View - Show
        void cmdViewVisible_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The parameter must be a ViewKind; anything else throws on the cast and is
                // logged. After the director changes the view's visibility, the main window is
                // redrawn so the docked layout matches.
                ViewKind eKind = (ViewKind)e.Parameter;
                MainWindowDirector.ChangeSetVisible(eKind);
                RefreshMainWindow();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        //Contents View - Show
        void cmdViewVisible_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Starts false. Needs a valid processor; the level monitor also needs the active
                // unit online, and the contents view must not be in its hidden-scene state.
                ViewKind eKind = (ViewKind)e.Parameter;
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                e.CanExecute = false;
                if (!doc.HasValidProcessor)
                {
                    return;
                }

                //Console Level Monitor
                if (eKind == ViewKind.ConsoleLevelMonitor)
                {
                    if (!MainWindowDirector.IsActiveUnitOnline)
                    {
                        return;
                    }
                }
                //Contents(HideScene)
                if (eKind == ViewKind.Contents)
                {
                    if (MainWindowDirector.IsContentsViewHideScene)
                    {
                        return;
                    }
                }


                e.CanExecute = true;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        //Contents View - Floating
        void cmdViewFloating_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // false asks the director to float the view; cmdViewDocking_Executed passes true
                // to dock it.
                ViewKind eKind = (ViewKind)e.Parameter;
                MainWindowDirector.ChangeSetDockingFloating(eKind, false);
                RefreshMainWindow();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        //Contents View - Floating
        void cmdViewFloating_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Floating is always allowed, except for the contents view in its hidden-scene
                // state.
                e.CanExecute = true;

                ViewKind eKind = (ViewKind)e.Parameter;
                if (eKind == ViewKind.Contents)
                {
                    if (MainWindowDirector.IsContentsViewHideScene)
                    {
                        e.CanExecute = false;
                        return;
                    }
                }



            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        //Contents View - Docking
        void cmdViewDocking_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // true asks the director to dock the view back into the main window, which is then
                // redrawn.
                ViewKind eKind = (ViewKind)e.Parameter;
                MainWindowDirector.ChangeSetDockingFloating(eKind, true);
                RefreshMainWindow();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        //Contents View - Docking
        void cmdViewDocking_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Same rule as floating: only the contents view in its hidden-scene state is
                // blocked.
                e.CanExecute = true;

                ViewKind eKind = (ViewKind)e.Parameter;
                if (eKind == ViewKind.Contents)
                {
                    if (MainWindowDirector.IsContentsViewHideScene)
                    {
                        e.CanExecute = false;
                        return;
                    }
                }



            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }



        //Console Level Monitor Splitter
        void cmdViewSplitter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The director changes the splitter state of the given view, then the main window
                // is redrawn.
                ViewKind eKind = (ViewKind)e.Parameter;
                MainWindowDirector.ChangeLevelMonitorSplitterState(eKind);
                RefreshMainWindow();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        //Console Level Monitor Splitter
        void cmdViewSplitter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The splitter command is never disabled.
                e.CanExecute = true;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }


        //All Mute View - Show
        void cmdAllMuteViewVisible_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Always changes the All Mute view's visibility, whatever the command parameter
                // holds.
                MainWindowDirector.ChangeSetVisible(ViewKind.AllMuteView);
                RefreshMainWindow();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        //All Mute View - Show
        void cmdAllMuteViewVisible_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Here the parameter is read as a ViewKind, and only AllMuteView adds the online
                // check. Like the other view commands it needs a valid processor.
                ViewKind eKind = (ViewKind)e.Parameter;
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                e.CanExecute = false;
                if (!doc.HasValidProcessor)
                {

                    return;
                }

                //ALL MUTE VIEW
                if (eKind == ViewKind.AllMuteView)
                {
                    if (!MainWindowDirector.IsActiveUnitOnline)
                    {
                        return;
                    }
                }


                e.CanExecute = true;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }



        //All Mute
        void cmdBindAllMute_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                //ALL MUTE View非表示でも登録する。
                AllMuteStatusObj stt = DataDynamic.GetAllMuteStatusObj();
                // Flips the shared all-mute flag. Menu items bound to IsAllMuteOn in
                // InitialSetupMenuItems follow the new value.
                if(stt != null)
                {
                    stt.IsAllMuteOn = !stt.IsAllMuteOn;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        //CanAllMute
        void cmdBindAllMute_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // All mute works only while connected; waiting for a connection is not enough.
                e.CanExecute = false;

                if (LANVEMEXDocument.GetDocument().Connected)
                {
                    e.CanExecute = true;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        //Routing Monitor View - Show
        void cmdRoutingMonitorViewVisible_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Changes the routing monitor view's visibility and redraws the main window.
                MainWindowDirector.ChangeSetVisible(ViewKind.RoutingMonitorView);
                RefreshMainWindow();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }
        //Routing Monitor View - Show
        void cmdRoutingMonitorViewVisible_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Needs only a valid processor.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                e.CanExecute = false;
                if (!doc.HasValidProcessor)
                {
                    return;
                }

                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

#endregion VIEWメニュー




#region UNITメニュー

        /// <summary>
        /// NEW UNIT処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindUnitNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // CreateUnit gets this window as owner and returns null when no unit was created;
                // the wait cursor starts only after that. A processor or a console is registered
                // with the director, and the new manager becomes active with full initialization.
                IUnitManager manUnitCreated = null;
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                ID2KUnit unitnew = doc.CreateUnit(this);


                using (new ChangeCursor(Cursors.Wait))
                {
                    if (unitnew != null)
                    {
                        if (unitnew.IsProcessor)
                        {
                            D2KSPUnit unitSP = unitnew as D2KSPUnit;
                            if (unitSP != null)
                            {
                                manUnitCreated = MainWindowDirector.SetupUnitManagerList(unitSP);
                            }
                        }
                        else
                        {
                            LANVEMEXConsoleUnit unitCun = unitnew as LANVEMEXConsoleUnit;
                            if (unitCun != null)
                            {
                                manUnitCreated = MainWindowDirector.SetupUnitManagerList(unitCun);
                            }
                        }
                    }
                    if (manUnitCreated != null)
                    {
                        // bInit true makes the new unit selected in the unit panel as well.
                        ChangeActiveUnit(manUnitCreated, true);

                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// CanNew Unit処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindUnitNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // New Unit is blocked while connected, waiting, or editing. It is also blocked
                // once both counts have reached 4: example, 4 processors and 3 consoles leaves it
                // enabled, 4 and 4 disables it. The protection check runs last and can only
                // disable.
                bool bResult = true;
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(doc.Connected || doc.WaitConnecting || DataParam.IsEditing())
                {
                    bResult = false;
                }
                else if(doc.GetValidProcessorCount() >= 4
                    && doc.GetValidConsoleCount() >= 4)
                {
                    bResult = false;
                }


                if (DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.UnitConfig) > (int)DataDynamic.UserLogonLevel)
                {
                    bResult = false;
                }
                e.CanExecute = bResult;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Counts the processor managers in the director's list, not the document's processors.
        /// DeleteProcessorUnit calls it before and after a deletion.
        /// </summary>
        private int Get2008SPCount()
        {
            int nCount = 0;
            foreach (IUnitManager mum in MainWindowDirector.m_lstUnitManager)
            {
                if (mum.IsProcessor)
                {
                    nCount++;
                }
            }
            return nCount;
        }

        /// <summary>
        /// delete Unit処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindUnitDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The active unit's kind picks the branch. The confirmation message shows the
                // numeric unit or console ID; Cancel leaves everything unchanged.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (MainWindowDirector.ActiveUnitManager.IsProcessor)
                {
                    D2KSPUnit unitSP = MainWindowDirector.ActiveUnitManager.GetD2KSPUnit();
                    if(unitSP != null)
                    {
                        MessageBoxResult ret = MessageBox.Show(this, String.Format(Properties.Resources.DEL_CONFIRM, Convert.ToInt32(unitSP.UnitID)), Properties.Resources.LANVEMEXSeries, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                        if (ret == MessageBoxResult.OK)
                        {
                            // Processors go through DeleteProcessorUnit, which also handles
                            // deleting the last processor.
                            DeleteProcessorUnit(unitSP.UnitID);

                        }
                    }


                }
                else
                {
                    LANVEMEXConsoleUnit unitCun = MainWindowDirector.ActiveUnitManager.GetLANVEMEXConsoleUnit();
                    if(unitCun != null)
                    {
                        MessageBoxResult ret = MessageBox.Show(this, String.Format(Properties.Resources.DEL_CONFIRM, Convert.ToInt32(unitCun.ConsoleID)), Properties.Resources.LANVEMEXSeries, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                        if (ret == MessageBoxResult.OK)
                        {
                            // A console is removed from the document first, then its manager from
                            // the director.
                            doc.DeleteConsole(unitCun.ConsoleID);


                            //MainView等の整合性を維持できないので、いったんControlを削除する。
                            MainWindowDirector.DeleteUnit(MainWindowDirector.ActiveUnitManager);
                        }


                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanDelete Unit処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindUnitDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Delete needs a valid processor, an idle connection and no pending edit. The
                // protection check afterwards can only turn it off.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(doc.HasValidProcessor && !doc.Connected && !doc.WaitConnecting && !DataParam.IsEditing())
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
                if(DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.UnitConfig) > (int)DataDynamic.UserLogonLevel)
                {
                    e.CanExecute = false;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Unit Config処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindUnitConfig_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The outer finally turns the unit panel's notifications back on even when
                // ReconfigUnit returns false or something throws. In that case turning them on
                // again changes nothing.
                try
                {
                    if (MainWindowDirector.ActiveUnitManager != null)
                    {
                        D2KSPUnit unitSP = MainWindowDirector.ActiveUnitManager.GetD2KSPUnit();
                        // ReconfigUnit runs the configuration dialog for the active processor and
                        // returns true only when the configuration changed.
                        if (LANVEMEXDocument.GetDocument().ReconfigUnit(this, unitSP))
                        {
                            using (new ChangeCursor(Cursors.Wait))
                            {
                                m_UnitViewPanel.IsNotifyDisabled = true;

                                // Registers the reconfigured processor again, then every enabled
                                // console that has a unit, so the director's list matches the new
                                // configuration before the processor becomes active.
                                IUnitManager manUnitCreated = MainWindowDirector.SetupUnitManagerList(unitSP);
                                foreach(ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                                {
                                    if(DataStatic.IsEnableConsoleID(nConsoleID))
                                    {
                                        LANVEMEXConsoleUnit unitCun = LANVEMEXDocument.GetDocument().GetConsole(nConsoleID);
                                        if(unitCun != null)
                                        {
                                            MainWindowDirector.SetupUnitManagerList(unitCun);
                                        }
                                    }
                                }
                                if (manUnitCreated != null)
                                {
                                    ChangeActiveUnit(manUnitCreated, true);
                                }

                                //Memoryを更新する
                                LANVEMEXDocument.GetDocument().ChangeMemory(DataStatic.CurrentMemoryNo, false, false, true);

                            }
                        }



                    }



                }
                catch (Exception ex)
                {
                    LoggingHelper.ErrorLog(ex);
                }
            }
            finally
            {
                m_UnitViewPanel.IsNotifyDisabled = false;
            }

        }

        /// <summary>
        /// CanUnit Config処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindUnitConfig_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                //無効である。
                if (!MainWindowDirector.IsProcessorView)
                {
                    e.CanExecute = false;
                    return;
                }

                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (!doc.Connected && !doc.WaitConnecting && !DataParam.IsEditing())
                {
                    // Needs an active unit manager even when everything else allows it.
                    e.CanExecute = MainWindowDirector.ActiveUnitManager != null ? true : false;

                }
                else
                {
                    e.CanExecute = false;
                }

                if (MainWindowDirector.ActiveUnitManager !=  null && MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo.EmptyUnit)
                {
                    e.CanExecute = false;
                }
                if (DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.UnitConfig) > (int)DataDynamic.UserLogonLevel)
                {
                    e.CanExecute = false;
                }



            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Slot info処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindSlotInfo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens the slot status dialog modally, owned by this window.
                SlotStatusDlg ssd = new SlotStatusDlg();
                ssd.Owner = this;

                ssd.ShowDialog();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanSlot info処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindSlotInfo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                //無効である。
                if (!MainWindowDirector.IsProcessorView)
                {
                    e.CanExecute = false;
                    return;
                }

                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (doc.Connected)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Name Setting処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindNameSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A processor's dialog is given its ID, current name and name table. On OK the
                // unit name is applied only if the dialog returned one, the table is always
                // written back, and the document is marked modified.
                if (MainWindowDirector.ActiveUnitManager != null)
                {
                    if (MainWindowDirector.ActiveUnitManager.IsProcessor)
                    {
                        D2KSPUnit spdView = MainWindowDirector.ActiveUnitManager.GetD2KSPUnit();
                        NameSetting nsNameSetting = new NameSetting(spdView.UnitID, MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo.UnitName, spdView.GetNames());
                        nsNameSetting.Owner = this;

                        if (nsNameSetting.ShowDialog() == true)
                        {
                            if (nsNameSetting.ResultUnitName != null)
                            {
                                ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                                if (psiProcessorInfo != null)
                                {
                                    psiProcessorInfo.UnitName = nsNameSetting.ResultUnitName;
                                }
                            }
                            spdView.SetNames(nsNameSetting.Result);
                            LANVEMEXDocument.GetDocument().IsModified = true;
                        }

                    }
                    else
                    {
                        // A console has only a unit name, so the dialog is built with the name
                        // alone.
                        LANVEMEXConsoleUnit cun = MainWindowDirector.ActiveUnitManager.GetLANVEMEXConsoleUnit();
                        NameSetting nsNameSetting = new NameSetting(MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo.UnitName);
                        nsNameSetting.Owner = this;
                        if (nsNameSetting.ShowDialog() == true)
                        {
                            if (nsNameSetting.ResultUnitName != null)
                            {
                                ConsoleInfo cinConsoleInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ConsoleInfo;
                                if (cinConsoleInfo != null)
                                {
                                    cinConsoleInfo.UnitName = nsNameSetting.ResultUnitName;
                                }
                            }
                            LANVEMEXDocument.GetDocument().IsModified = true;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can Name Setting処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindNameSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Blocked when the Name protection level is above the logged-on level. Otherwise
                // it needs an active unit that is not an EmptyUnit placeholder.
                if (DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.Name) > (int)DataDynamic.UserLogonLevel)
                {
                    e.CanExecute = false;
                }
                else
                {
                    e.CanExecute = MainWindowDirector.ActiveUnitManager != null ? true : false;
                    if (MainWindowDirector.ActiveUnitManager != null && MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo.EmptyUnit)
                    {
                        e.CanExecute = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

#endregion UNITメニュー




#region MEMORYメニュー

        /// <summary>
        /// MEMORY RECALL 処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindMemoryRecall_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The parameter is the memory number from the menu item or the memory panel. After
                // recalling, the sender's layout is updated at once, so the panel shows the new
                // memory without waiting for the next layout pass.
                LANVEMEXDocument.GetDocument().ChangeMemory(Convert.ToInt32(e.Parameter), true, false, true);
                UIElement uie = sender as UIElement;
                if (uie != null)
                {
                    uie.UpdateLayout();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }


        }

        /// <summary>
        /// CAN MEMORY RECALL 処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindMemoryRecall_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                bool bRet = true;


                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Recalling the memory that is already current is disabled unless an edit is
                // pending. Example: current memory 3 and parameter 3 with no edit gives false; the
                // same with a pending edit gives true.
                if(!doc.HasValidProcessor)
                {
                    bRet = false;
                }
                else if(e.Parameter != null && DataStatic.CurrentMemoryNo == Convert.ToInt32(e.Parameter) && !DataParam.IsEditing())
                {
                    bRet = false;
                }

                e.CanExecute = bRet;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// 現在のメモリを設定した選択したプリセット番号に保存します。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindMemoryStore_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Stores into the memory number carried by the command parameter.
                LANVEMEXDocument.GetDocument().StoreToMemory(Convert.ToInt32(e.Parameter), true);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 現在のメモリが選ばれているか、プリセットがされていないと実行不可。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindMemoryStore_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                bool bRet = true;

                // Same current-memory rule as recall, plus the Store protection level.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (!doc.HasValidProcessor)
                {
                    bRet = false;
                }
                else if (e.Parameter != null && DataStatic.CurrentMemoryNo == Convert.ToInt32(e.Parameter) && !DataParam.IsEditing())
                {
                    bRet = false;
                }

                if (DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.Store) > (int)DataDynamic.UserLogonLevel)
                {
                    bRet = false;
                }

                e.CanExecute = bRet;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// メモリ名称の設定を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindMemorySettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // bEnable reflects the Name protection level, and bEditable is false while
                // connected or waiting. The dialog is given both, so it decides what may be
                // changed. On OK the names are stored, the document is marked modified, and the
                // edit mode is updated.
                bool bEnable = true;
                if(DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.Name) > (int)DataDynamic.UserLogonLevel)
                {
                    bEnable = false;
                }

                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                bool bEditable = !(doc.Connected || doc.WaitConnecting);
                PresetSettings psInstance = new PresetSettings(DataStatic.GetMemoryNames(), bEnable, bEditable);
                psInstance.Owner = this;
                if ((bool)psInstance.ShowDialog())
                {
                    DataStatic.SetMemoryNames(psInstance.NameResult);

                    LANVEMEXDocument.GetDocument().IsModified = true;
                    DataParam.EditModeChange();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Can メモリ名称の設定。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindMemorySettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Needs only a valid processor.
                e.CanExecute = LANVEMEXDocument.GetDocument().HasValidProcessor;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Stores the power-on memory number; 0 is the None item that InitialSetupMenuItems adds
        /// first.
        /// </summary>
        void cmdBindPrimaryMemory_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                int nNo = Convert.ToInt32(e.Parameter);
                DataStatic.SetPowerOnMemoryNo(nNo);
                LANVEMEXDocument.GetDocument().IsModified = true;



            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// The tooltip belongs to the parent Primary Memory menu and is cleared on every query.
        /// With change-safe on, the tooltip explains the limit, and both 0 and any memory holding
        /// change-safe presets are disabled.
        /// </summary>
        void cmdBindPrimaryMemory_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                m_menuPrimaryMemory.ToolTip = null;
                if (!LANVEMEXDocument.GetDocument().HasValidProcessor)
                {
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;

                bool bChangeSafeEnable = DataStatic.IsChangeSafeEnabled();
                if(bChangeSafeEnable == true)
                {
                    ToolTip ttCannotUse = new ToolTip();
                    ttCannotUse.Content = Properties.Resources.MES_CHANGESAFE_PRIMARYMEMORY;
                    m_menuPrimaryMemory.ToolTip = ttCannotUse;

                    int nMemoryNo = Convert.ToInt32(e.Parameter);
                    if( nMemoryNo == 0 || (DataStatic.HasChangeSafePresets(nMemoryNo)))
                    {
                        e.CanExecute = false;
                    }
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

#endregion MEMORYメニュー




#region COMMUNICATIONメニュー

        /// <summary>
        /// Connect.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindConnect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Connecting uses the shared BeginConnect flow with a plain Connect sync.
                BeginConnect(DataSyncType.Connect);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CAN Connect.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindConnect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                e.CanExecute = false;
                // Connect needs an idle connection and a valid processor, and, when change-safe is
                // on, no pending edit. Any processor flagged EmptyUnit disables it, whatever the
                // other checks gave.
                if(!doc.Connected && !doc.WaitConnecting && doc.HasValidProcessor)
                {
                    if(!doc.IsChangeSafeEnabled || !DataParam.IsEditing())
                    {
                        e.CanExecute = true;
                    }
                }

                foreach(IUnitManager manUnit in MainWindowDirector.m_lstUnitManager)
                {
                    ProcessorInfo psiProcessorInfo = manUnit.LANVEMEXUnitInfo as ProcessorInfo;
                    if(psiProcessorInfo != null && psiProcessorInfo.EmptyUnit)
                    {
                        e.CanExecute = false;
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Disconnect.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindDisconnect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // The pending-edit question is asked with the current connection state. Nocare and
                // Trash end the connection through the document's pending path with
                // EndConnectAsync as callback; Store ends it at once. Cancel matches no case, so
                // nothing happens.
                switch(doc.QueryEditEnd(doc.Connected))
                {
                    case EditEndResult.Nocare:
                    case EditEndResult.Trash:
                        doc.PrepareToPendingEndConnect(new Action(EndConnectAsync));
                        
                        break;
                    case EditEndResult.Store:
                        doc.EndConnect();
                        break;
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CAN Disconnect.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindDisconnect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Disconnect is enabled while connected and also while still waiting for a
                // connection.
                if (doc.Connected || doc.WaitConnecting)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// BulkTx Connecting.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBulkTx_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Connection state is prepared first. PrepareIPSetting returns null to abort, and
                // then nothing else runs. The connecting dialog builds one DataConnectManager for
                // each unit and address it contacts.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                doc.PrepareConnect(false);
                List<UnitIDType> lstIPSettingTarget = doc.PrepareIPSetting();
                if(lstIPSettingTarget == null)
                {
                    return;
                }

                ConnectingCommDlg sddInstance = new ConnectingCommDlg(
                        lstIPSettingTarget,
                        LANVEMEXAppCommands.BulkTx,
                        delegate(UnitIDType nUnitID, IPAddress ipaTarget)
                        {
                            return new DataConnectManager(nUnitID, ipaTarget);
                        });
                sddInstance.Owner = this;
                if (sddInstance.ShowDialog() == true)
                {
                    // Starts a bulk-transmit sync for the connections the dialog opened. The sync
                    // window gets the document's force direction and a callback that writes the
                    // chosen direction back to it. If it is not closed with true, the connection
                    // is ended.
                    List<DataSyncManager> lstDataSyncManager = doc.BeginDataSync(sddInstance.DataConnectList, DataSyncType.BulkTx);

                    DataSyncWnd wndInstance = new DataSyncWnd(lstDataSyncManager, doc.ForceDirection, ChangeSetOnReconnectForceDirection);
                    wndInstance.Owner = this;

                    if (wndInstance.ShowDialog() != true)
                    {
                        doc.EndConnect();
                    }



                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CAN BulkTx Connecting.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBulkTx_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Bulk transmit needs an idle connection and a valid processor, and no processor
                // flagged EmptyUnit.
                if(!doc.Connected && !doc.WaitConnecting && LANVEMEXDocument.GetDocument().HasValidProcessor)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }

                foreach (IUnitManager manUnit in MainWindowDirector.m_lstUnitManager)
                {
                    ProcessorInfo psiProcessorInfo = manUnit.LANVEMEXUnitInfo as ProcessorInfo;
                    if (psiProcessorInfo != null && psiProcessorInfo.EmptyUnit)
                    {
                        e.CanExecute = false;
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// BulkRx Connecting.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBulkRx_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // wndInstance and bSelectionHandlerRemoved live outside the try, so the finally block
            // knows what to undo. The parameter is a document only when cmdIPSetting_Executed runs
            // this command with the document; then the target addresses are filled in from stored
            // processor addresses. From the menu the parameter is null and the dialog starts with
            // no targets.
            DataSyncWnd wndInstance = null;
            bool bSelectionHandlerRemoved = false;
            try
            {
                LANVEMEXDocument doc = e.Parameter as LANVEMEXDocument;
                Dictionary<UnitIDType, IPAddress> dicTargetIPAddress = new Dictionary<UnitIDType, IPAddress>();
                if(doc != null)
                {
                    foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                    {
                        IPAddress ipaProcessor = DataStatic.GetProcessorIPAddress(nUnitID);
                        if (ipaProcessor != null)
                        {
                            dicTargetIPAddress[nUnitID] = ipaProcessor;
                        }
                    }
                }
                BulkReceive brcInstance = new BulkReceive(dicTargetIPAddress, delegate(UnitIDType nUnitID, IPAddress ipaTarget)
                {
                    return new DataConnectManager(nUnitID, ipaTarget);
                });
                brcInstance.Owner = this;

                // The rest runs only when the receive dialog closes with true.
                if (brcInstance.ShowDialog() == true)
                {
                    // Fetched again because the parameter may have been null.
                    doc = LANVEMEXDocument.GetDocument();
                    //bulkrxの場合、静的データの読み込みが発生するので、dynamicに退避する
                    doc.PrepareConnect(true);
                    List<DataSyncManager> lstDataSyncManager = new List<DataSyncManager>();
                    foreach(UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                    {
                        // Only units that have both a target address and an open connection from
                        // the dialog are synced.
                        if(brcInstance.TargetIPAddress.ContainsKey(nUnitID) && brcInstance.DataConnectList.ContainsKey(nUnitID))
                        {
                            IUnitManager manView = MainWindowDirector.GetUnitManagerFromID(nUnitID);
                            if (manView != null)
                            {
                                // The address goes to the unit's manager when one exists,
                                // otherwise straight into static data.
                                manView.LANVEMEXUnitInfo.IPAddress = brcInstance.TargetIPAddress[nUnitID];
                            }
                            else
                            {
                                DataStatic.SetProcessorIPAddress(nUnitID, brcInstance.TargetIPAddress[nUnitID]);
                            }

                            // Each sync manager carries the document's file version and starts
                            // connecting as soon as it is created.
                            DataSyncManager dsm = new DataSyncManager(brcInstance.DataConnectList[nUnitID], DataSyncType.BulkRx, doc.FileVersion);
                            lstDataSyncManager.Add(dsm);
                            dsm.BeginConnect();

                        }

                    }

                    doc.PrepareBulkRx(lstDataSyncManager);

                    // The sync window opens only when at least one target address was entered.
                    if (brcInstance.TargetIPAddress.Count > 0)
                    {
                        wndInstance = new DataSyncWnd(lstDataSyncManager, doc.ForceDirection, ChangeSetOnReconnectForceDirection);
                        wndInstance.NotifyBulkReceivedEvent += new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyBulkReceivedEvent);

                        wndInstance.Owner = this;

                        // Tab selection changes raised while units are rebuilt would switch flow
                        // panels and collect garbage. The handler is detached for the window's
                        // lifetime, and the flag records that the finally block must attach it
                        // again.
                        this.RemoveHandler(Selector.SelectionChangedEvent, m_dicHandler[Selector.SelectionChangedEvent]);
                        bSelectionHandlerRemoved = true;
                        m_bInBulkRx = true;
                        // On false the connection is ended first. Both results then finish loading
                        // for each processor and for all data, and ask for logon, because the
                        // received static data may have changed the user-level setting. A null
                        // result takes the second branch.
                        if (wndInstance.ShowDialog() == false)
                        {
                            doc.EndConnect();
                            foreach (D2KSPUnit unitSP in doc.ProcessorEnumeration())
                            {
                                DataStatic.GetDB(unitSP.UnitID).OnCompleteLoading();
                            }
                            DataStatic.OnCompleteLoadingAll();
                            UserLogon(doc);

                        }
                        else
                        {
                            foreach (D2KSPUnit unitSP in doc.ProcessorEnumeration())
                            {
                                DataStatic.GetDB(unitSP.UnitID).OnCompleteLoading();
                            }
                            DataStatic.OnCompleteLoadingAll();
                            UserLogon(doc);

                            // If the received data changed the shared unit data, the connection is
                            // ended and a second sync is queued.
                            if (wndInstance.IsUnitGlobalDataChanged)
                            {
                                doc.EndConnect();
                                //ウィンドウが閉じられて静的データが更新されてから同期を開始するため。
                                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<DataSyncType>(BeginConnectAsync), DataSyncType.SyncGlobalUnitData);
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                // Runs on success, failure and early exit: clears the bulk flag, attaches the
                // selection handler again only if it was detached, and unsubscribes the
                // bulk-received handler.
                m_bInBulkRx = false;
                if (bSelectionHandlerRemoved)
                {
                    this.AddHandler(Selector.SelectionChangedEvent, m_dicHandler[Selector.SelectionChangedEvent]);
                }
                if (wndInstance != null)
                {
                    wndInstance.NotifyBulkReceivedEvent -= new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyBulkReceivedEvent);
                }
            }




        }

        /// <summary>
        /// CAN BulkRx Connecting.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBulkRx_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {

                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Bulk receive is only for an empty document: no valid processor and an idle
                // connection.
                if(!doc.HasValidProcessor && !doc.Connected && !doc.WaitConnecting)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }




        /// <summary>
        /// Auto Connect enable.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdAutoConnect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Toggles auto-connect, which OpenFile checks after loading, and marks the
                // document modified.
                if (doc.AutoConnect)
                {
                    doc.AutoConnect = false;
                }
                else
                {
                    doc.AutoConnect = true;
                }
                doc.IsModified = true;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CAN Auto Connect enable.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdAutoConnectx_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Auto-connect can be changed only while idle and with a valid processor.
                if (!doc.Connected && !doc.WaitConnecting && doc.HasValidProcessor)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Firmware.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdFirmware_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens the firmware version dialog modally.
                FirmVersion fmvInstance = new FirmVersion();
                fmvInstance.Owner = this;
                fmvInstance.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CAN Firmware.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdFirmware_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Firmware needs an actual connection.
                if (LANVEMEXDocument.GetDocument().Connected)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

#region IPSetting

        /// <summary>
        /// プロセッサーＩＰアドレスのクリア。
        /// </summary>
        /// <param name="ipaOldAddress">対象となるＩＰアドレス</param>
        void ClearProcessorIPAddress(IPAddress ipaOldAddress)
        {
            // Makes sure no processor keeps the given address before cmdIPSetting_Executed assigns
            // it to another unit. Any match is overwritten with an all-zero address. Example: unit
            // A holds address X and the dialog gives X to unit B, so A's entry is zeroed and B
            // then receives X.
            byte[] arrNAddressOfZeroClear = {0,0,0,0};
            IPAddress ipaAddressOfZeroClear = new IPAddress(arrNAddressOfZeroClear);

            //Viewに存在する場合はその同期アドレスを変更
            foreach(IUnitManager manUnit in MainWindowDirector.m_lstUnitManager)
            {
                // Managers are checked first, then the static entry for every unit ID, because
                // units without a manager keep their address only in static data.
                ProcessorInfo psiModel = manUnit.LANVEMEXUnitInfo as ProcessorInfo;
                if(psiModel != null && psiModel.IPAddress != null && psiModel.IPAddress.Equals(ipaOldAddress))
                {
                    psiModel.IPAddress = ipaAddressOfZeroClear;
                }
            }
            //Viewに存在しない場合はDataで同期アドレスを変更
            foreach(UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                IPAddress ipaProcessor = DataStatic.GetProcessorIPAddress(nUnitID);
                if(ipaProcessor != null && ipaProcessor.Equals(ipaOldAddress))
                {
                    DataStatic.SetProcessorIPAddress(nUnitID, ipaAddressOfZeroClear);
                }
            }

        }

        /// <summary>
        /// コンソールＩＰアドレスのクリア。
        /// </summary>
        /// <param name="ipaOldAddress">対象となるＩＰアドレス</param>
        void ClearConsoleIPAddress(IPAddress ipaOldAddress)
        {
            // The console counterpart of ClearProcessorIPAddress: every console manager and every
            // console ID whose address equals the given one is zeroed.
            byte[] arrNAddressOfZeroClear = { 0, 0, 0, 0 };
            IPAddress ipaAddressOfZeroClear = new IPAddress(arrNAddressOfZeroClear);

            //Viewに存在する場合はその同期アドレスを変更
            foreach (IUnitManager manUnit in MainWindowDirector.m_lstUnitManager)
            {
                ConsoleInfo cioModel = manUnit.LANVEMEXUnitInfo as ConsoleInfo;
                if (cioModel != null && cioModel.IPAddress != null && cioModel.IPAddress.Equals(ipaOldAddress))
                {
                    cioModel.IPAddress = ipaAddressOfZeroClear;
                }
            }
            //Viewに存在しない場合はDataで同期アドレスを変更
            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                IPAddress ipaConsole = DataStatic.GetConsoleIPAddress(nConsoleID);
                if (ipaConsole != null && ipaConsole.Equals(ipaOldAddress))
                {
                    DataStatic.SetConsoleIPAddress(nConsoleID, ipaAddressOfZeroClear);
                }
            }

        }

        /// <summary>
        /// IP Setting.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdIPSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Four pages share a before and an after settings collection. The TCP/IP page fills
            // the before collection, and the version, ID and console ID pages compare it with the
            // after collection. The sheet gets a fixed size of 574 by 464.
            try
            {
                PropertySheet dialog = new PropertySheet();
                dialog.Width = 574;
                dialog.Height = 464;
                TCPIPSettingCollection colIPSettingBefore = new TCPIPSettingCollection();
                TCPIPSettingCollection colIPSettingAfter = new TCPIPSettingCollection();
                TCPIPSetting settingTCPIP = new TCPIPSetting(colIPSettingBefore);
                VersionCheck settingVersionCheck = new VersionCheck(colIPSettingBefore, colIPSettingAfter);
                IDSetting settingID = new IDSetting(colIPSettingBefore, colIPSettingAfter);
                ConsoleIDSetting settingConsoleID = new ConsoleIDSetting(colIPSettingBefore, colIPSettingAfter);

                dialog.Add(settingTCPIP);
                dialog.Add(settingVersionCheck);
                dialog.Add(settingID);
                dialog.Add(settingConsoleID);


                // A newly built sheet has no owner, so this window always becomes its owner.
                if (dialog.Owner == null)
                {
                    dialog.Owner = this;
                }

                if (dialog.ShowDialog() == true)
                {
                    LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                    // Each entry in the after collection is matched by its system name against a
                    // model label to tell processor entries from console entries. Any other label
                    // is ignored.
                    foreach(TCPIPSettingInfo data in colIPSettingAfter)
                    {
                        if (data.SystemName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2008SP)) == 0)
                        {
                            // The address is first cleared from every other processor, then set on
                            // this unit's manager, or in static data when the unit has no manager.
                            ClearProcessorIPAddress(data.HostAddress);
                            UnitIDType nUnitID = (UnitIDType)data.UnitID;
                            IUnitManager manUnit = MainWindowDirector.GetUnitManagerFromID(nUnitID);
                            if(manUnit != null)
                            {
                                manUnit.LANVEMEXUnitInfo.IPAddress = data.HostAddress;
                            }
                            else
                            {
                                DataStatic.SetProcessorIPAddress(nUnitID, data.HostAddress);
                            }
                        }
                        else if(data.SystemName.CompareTo(LabeledEnumAttribute.GetLabel(MODELNAME.D_2012C)) == 0)
                        {
                            ClearConsoleIPAddress(data.HostAddress);
                            // UnitID is reused as a console ID for console entries.
                            ConsoleIDType nConsoleID = (ConsoleIDType)data.UnitID;
                            IUnitManager manUnit = MainWindowDirector.GetUnitManagerFromID(nConsoleID);
                            if(manUnit != null)
                            {
                                manUnit.LANVEMEXUnitInfo.IPAddress = data.HostAddress;
                            }
                            else
                            {
                                DataStatic.SetConsoleIPAddress(nConsoleID, data.HostAddress);
                            }

                        }
                    }
                    doc.IsModified = true;

                    // A RoutedCommand passed as parameter is run afterwards with the document as
                    // its parameter. cmdBulkRx_Executed checks for that document to fill in its
                    // target addresses.
                    if(e.Parameter != null)
                    {
                        RoutedCommand rotCommand = e.Parameter as RoutedCommand;
                        if(rotCommand != null)
                        {
                            rotCommand.Execute(doc, null);
                        }
                    }


                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Can IP Setting.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdIPSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Enabled only while idle and when IPConfig finds at least one local address.
                bool bLocal = false;
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if(!doc.Connected && !doc.WaitConnecting)
                {
                    IPAddress[] ianAddresses = IPConfig.EnumLocalAddress();
                    if (ianAddresses.Length > 0)
                    {
                        bLocal = true;
                    }
                }
                e.CanExecute = bLocal;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

#endregion IPSetting


        /// <summary>
        /// Security Setting処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdSecuritySetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                // The dialog is loaded with the current user-level switch and the protection
                // levels for unit configuration, names, memory store and change-safe. bEditable is
                // false while connected or waiting.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                bool bEditable = !(doc.Connected || doc.WaitConnecting);

                MELDARIA.SettingWindow.SecuritySetting securitySetting = new MELDARIA.SettingWindow.SecuritySetting(bEditable);
                securitySetting.IsUserLevelOn = DataStatic.IsUserLevelOn();
                securitySetting.UnitConfig = DataStatic.GetProtectedLevel(SecurityTarget.UnitConfig);
                securitySetting.NameSetting = DataStatic.GetProtectedLevel(SecurityTarget.Name);
                securitySetting.MemoryStore = DataStatic.GetProtectedLevel(SecurityTarget.Store);
                securitySetting.ChangeSafe = DataStatic.GetProtectedLevel(SecurityTarget.ChangeSafe);
                securitySetting.Owner = this;
                securitySetting.ShowDialog();
                // On OK every value is written back. A null passcode keeps the stored passcode.
                // The header is then refreshed, because the user-level switch may have changed.
                if ((bool)securitySetting.DialogResult)
                {
                    LANVEMEXDocument.GetDocument().IsModified = true;

                    DataStatic.SetUserLevelOn(securitySetting.IsUserLevelOn);
                    if (securitySetting.PasscodeData != null)
                    {
                        DataStatic.SetPasscodeData(securitySetting.PasscodeData);
                    }
                    DataStatic.SetProtectedLevel(SecurityTarget.UnitConfig, securitySetting.UnitConfig);
                    DataStatic.SetProtectedLevel(SecurityTarget.Name, securitySetting.NameSetting);
                    DataStatic.SetProtectedLevel(SecurityTarget.Store, securitySetting.MemoryStore);
                    DataStatic.SetProtectedLevel(SecurityTarget.ChangeSafe, securitySetting.ChangeSafe);
                    RefreshUserLogOnLevelIndicator();

                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can Security Setting処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdSecuritySetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Needs only a valid processor.
                e.CanExecute = LANVEMEXDocument.GetDocument().HasValidProcessor;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ChangeSafe Setting処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdChangeSafeSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Only processors have change-safe channels. The dialog is read-only while
                // connected or waiting, or when the ChangeSafe protection level is above the
                // logged-on level.
                if (MainWindowDirector.ActiveUnitManager != null && MainWindowDirector.ActiveUnitManager.IsProcessor)
                {

                    D2KSPUnit spdModel = MainWindowDirector.ActiveUnitManager.GetD2KSPUnit();

                    LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                    bool bEditable = !(doc.Connected || doc.WaitConnecting);
                    if(DataStatic.IsUserLevelOn() && (int)DataStatic.GetProtectedLevel(SecurityTarget.ChangeSafe) > (int)DataDynamic.UserLogonLevel)
                    {
                        bEditable = false;
                    }

                    ChangeSafeSetting cssChangeSafeChannel = new ChangeSafeSetting(spdModel.UnitID, spdModel.GetChangeSafeCh(), bEditable);
                    cssChangeSafeChannel.Owner = this;
                    if ((bool)cssChangeSafeChannel.ShowDialog())
                    {
                        // Change-safe is enabled or disabled only when the use flag actually
                        // changed.
                        if (cssChangeSafeChannel.OriginalUse != cssChangeSafeChannel.ResultUse)
                        {
                            DataStatic.EnableChangeSafe(cssChangeSafeChannel.ResultUse);
                        }

                        // While in use, the power-on memory is written only if it changed, and
                        // channels and presets are always written. Turning it off clears every
                        // change-safe setting instead. Either way the document is marked modified
                        // and the edit mode updated.
                        if (cssChangeSafeChannel.ResultUse)
                        {
                            if(cssChangeSafeChannel.OriginalPrimaryMemory != cssChangeSafeChannel.ResultPrimaryMemory)
                            {
                                DataStatic.SetPowerOnMemoryNo(cssChangeSafeChannel.ResultPrimaryMemory);
                            }
                            spdModel.SetChangeSafeCh(cssChangeSafeChannel.ResultChannel);
                            DataStatic.SetChangeSafePreset(cssChangeSafeChannel.ResultMemory);
                        }
                        else
                        {
                            DataStatic.ClearAllChangeSafeSettings();
                        }

                        LANVEMEXDocument.GetDocument().IsModified = true;

                        DataParam.EditModeChange();

                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can ChangeSafe Setting処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdChangeSafeSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Needs only a valid processor.
                e.CanExecute = LANVEMEXDocument.GetDocument().HasValidProcessor;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Console Monitor Link- Console Select Monitor Link.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdConsoleSelMoniLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ConsoleSelMoniLinkSetting cslSettingInstance = new ConsoleSelMoniLinkSetting();
                cslSettingInstance.Owner = this;
                // GetValueOrDefault treats a null dialog result like Cancel.
                if (cslSettingInstance.ShowDialog().GetValueOrDefault())
                {
                    LANVEMEXDocument.GetDocument().IsModified = true;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanConsole Monitor Link- Console Select Monitor Link。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdConsoleSelMoniLink_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // The link setting needs at least one valid processor and one valid console.
                if (doc.HasValidProcessor && doc.HasValidConsole)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// cmdContactInput処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdContactInput_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool argument selects the contact direction: false here for input, true in
                // cmdContactOutput_Executed for output. Only a processor opens the window.
                ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                if(psiProcessorInfo != null)
                {
                    UnitIDType nUnitID = psiProcessorInfo.UnitID;
                    ContactClosureCtrlWindow ccsInstance = new ContactClosureCtrlWindow(nUnitID, false, Properties.Resources.CC_INPUT_SETTING);
                    ccsInstance.Owner = this;
                    ccsInstance.ShowDialog();
                    if((bool)ccsInstance.DialogResult)
                    {
                        LANVEMEXDocument.GetDocument().IsModified = true;
                    }

                            
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can cmdContactInput処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdContactInput_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Enabled when any control slot of the active processor holds a control module.
                // The loop keeps going after a match, but the result is the same.
                bool bEnable = false;
                if (MainWindowDirector.ActiveUnitManager != null)
                {
                    ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                    if (psiProcessorInfo != null)
                    {
                        UnitIDType nUnitID = psiProcessorInfo.UnitID;
                        foreach(PhysicalNo ePhysicalNo in DataConst.ControlSlotEnumeration())
                        {
                            if(DataConfig.GetDB(nUnitID).IsControlModule(ePhysicalNo))
                            {
                                bEnable = true;

                            }
                        }
                    }
                }
                e.CanExecute = bEnable;


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// cmdContactOutput処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdContactOutput_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Output settings on OK are also copied for the console switches before the
                // document is marked modified.
                ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                if(psiProcessorInfo != null)
                {
                    UnitIDType nUnitID = psiProcessorInfo.UnitID;
                    ContactClosureCtrlWindow ccsInstance = new ContactClosureCtrlWindow(nUnitID, true, Properties.Resources.CC_OUTPUT_SETTING);
                    ccsInstance.Owner = this;
                    ccsInstance.ShowDialog();
                    if((bool)ccsInstance.DialogResult)
                    {
                        DataStatic.CloneContactClosureSetupForConsoleSwitch(nUnitID);


                        LANVEMEXDocument.GetDocument().IsModified = true;

                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can cmdContactOutput処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdContactOutput_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Same rule as contact input.
                bool bEnable = false;
                if (MainWindowDirector.ActiveUnitManager != null)
                {
                    ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                    if (psiProcessorInfo != null)
                    {
                        UnitIDType nUnitID = psiProcessorInfo.UnitID;
                        foreach (PhysicalNo ePhysicalNo in DataConst.ControlSlotEnumeration())
                        {
                            if (DataConfig.GetDB(nUnitID).IsControlModule(ePhysicalNo))
                            {
                                bEnable = true;

                            }
                        }
                    }
                }
                e.CanExecute = bEnable;


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// cmdContactVCA処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdContactVCA_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens the fader-module assign window for the active processor and marks the
                // document modified on OK.
                ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                if(psiProcessorInfo != null)
                {
                    UnitIDType nUnitID = psiProcessorInfo.UnitID;
                    FaderModuleAssignCtrlWindow srdInstance = new FaderModuleAssignCtrlWindow(nUnitID, Properties.Resources.VCA_SETTING);
                    srdInstance.Owner = this;

                    srdInstance.ShowDialog();
                    if ((bool)srdInstance.DialogResult)
                    {
                        LANVEMEXDocument.GetDocument().IsModified = true;

                    }
                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Can cmdContactVCA処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdContactVCA_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Same slot scan as contact closure, but only VCA control modules count.
                bool bEnable = false;
                if (MainWindowDirector.ActiveUnitManager != null)
                {
                    ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                    if (psiProcessorInfo != null)
                    {
                        UnitIDType nUnitID = psiProcessorInfo.UnitID;
                        foreach (PhysicalNo ePhysicalNo in DataConst.ControlSlotEnumeration())
                        {
                            if (DataConfig.GetDB(nUnitID).IsVCAControlModule(ePhysicalNo))
                            {
                                bEnable = true;

                            }
                        }
                    }
                }
                e.CanExecute = bEnable;


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Cobra Bundle
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdCobraBundleSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Reads the active processor's bundle numbers and the latency and resolution.
                // Latency and resolution come from static calls on the type, not from the unit's
                // store dsc. On OK the bundles and priorities go to the unit, and latency and
                // resolution through the type-level setter.
                ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                if (psiProcessorInfo != null)
                {
                    DataStatic dsc = DataStatic.GetDB(psiProcessorInfo.UnitID);
                    Dictionary<PhysicalNo, int> dicBundleOrigin = dsc.GetCobraBundleNo();
                    int nLatency = DataStatic.GetCobraLatency();
                    int nResolution = DataStatic.GetCobraResolution();
                    dsc.GetCobraPriority();
                    LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                    bool bEditable = !(doc.Connected || doc.WaitConnecting);

                    CobraBundleSetting cbsInstance = new CobraBundleSetting(psiProcessorInfo.UnitID, dicBundleOrigin, nLatency, nResolution, bEditable);
                    cbsInstance.Owner = this;
                    if ((bool)cbsInstance.ShowDialog())
                    {
                        doc.IsModified = true;
                        dsc.SetCobraBundleNo(cbsInstance.BundleNoResult);
                        dsc.SetCobraPriority(cbsInstance.PriorityResult);

                        DataStatic.SetCobraLatencyResolution(cbsInstance.LatencyResult, cbsInstance.ResolutionResult);
                    }

                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Cobra Bundle Can
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdCobraBundleSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            
            try
            {
                // Enabled only for a processor whose configuration uses the module checked by
                // IsUsingCobraNetModule.
                bool bEnable = false;
                if (MainWindowDirector.ActiveUnitManager != null)
                {
                    ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                    if (psiProcessorInfo != null && DataConfig.GetDB(psiProcessorInfo.UnitID).IsUsingCobraNetModule())
                    {
                        bEnable = true;
                    }
                }


                e.CanExecute = bEnable;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Cobra Bundle Setting(All Unit)
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdCobraBundleAllSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                // The dialog handles every processor itself and is read-only while connected or
                // waiting. OK only marks the document modified.
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                bool bEditable = !(doc.Connected || doc.WaitConnecting);

                CobraAllSPSetting csaInstance = new CobraAllSPSetting(bEditable);
                csaInstance.Owner = this;

                if ((bool)csaInstance.ShowDialog())
                {
                    doc.IsModified = true;
                }



            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Cobra Bundle Setting(ALL Unit) Can
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdCobraBundleAllSetting_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Decided by DataConfig alone, with no connection check.
                e.CanExecute = DataConfig.IsEnableCobraNetMatrix();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }



        /// <summary>
        /// cmdSyncModeSetting
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdSyncModeSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                if (psiProcessorInfo != null)
                {
                    // The choices depend on the unit: Internal and External normally, or only the
                    // CobraNet mode when IsUsingCobraNetModule is true. On OK the result goes to
                    // the unit's info and the document is marked modified.
                    WordSyncMode eCurrentValue = psiProcessorInfo.WordSyncMode;

                    bool bDante = false;
                    if (DataConfig.GetDB(psiProcessorInfo.UnitID).IsUsingCobraNetModule())
                    {
                        bDante = true;
                    }
                    List<WordSyncMode> colSyncMode = new List<WordSyncMode>();
                    if (!bDante)
                    {
                        colSyncMode.Add(WordSyncMode.Internal);
                        colSyncMode.Add(WordSyncMode.External);
                    }
                    else
                    {
                        colSyncMode.Add(WordSyncMode.CobraNet);
                    }

                    SyncModeSetting smsInstance = new SyncModeSetting(eCurrentValue, colSyncMode);
                    smsInstance.Owner = this;
                    if ((bool)smsInstance.ShowDialog())
                    {
                        LANVEMEXDocument.GetDocument().IsModified = true;
                        psiProcessorInfo.WordSyncMode = smsInstance.Result;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// cmdSyncModeSetting
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdSyncModeSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Needs an idle connection and a processor that is not an EmptyUnit placeholder. A
                // unit using that module is disabled too, the unit's own comment says it cannot be
                // changed.
                bool bEnable = false;
                if (MainWindowDirector.ActiveUnitManager != null)
                {
                    LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                    if (!(doc.Connected || doc.WaitConnecting))
                    {
                        ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                        if (psiProcessorInfo != null && !psiProcessorInfo.EmptyUnit)
                        {
                            bEnable = true;
                            if (DataConfig.GetDB(psiProcessorInfo.UnitID).IsUsingCobraNetModule())
                            {
                                //変更できない
                                bEnable = false;
                            }
                        }
                    }
                }
                e.CanExecute = bEnable;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }




        /// <summary>
        /// Aux Comm Setting
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdAuxCommSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {


                ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                if (psiProcessorInfo != null)
                {
                    DataStatic dsc = DataStatic.GetDB(psiProcessorInfo.UnitID);

                    // Reads the unit's serial speed, TCP port, TCP flag and fine-gain flag to fill
                    // the dialog.
                    int nSpeed = dsc.GetCommSpeed();
                    int nDefaultTcpPortNo = dsc.GetTcpPortNo();
                    bool bTCPIP = dsc.IsUsingTCPIP();
                    bool bUseFineGain = dsc.IsUsingFineGain();

                    bool bLimit = false;
                    LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                    if(doc.Connected || doc.WaitConnecting)
                    {
                        //Connected状態の場合はＴＣＰの値を表示しないように。
                        bLimit = true;
                    }


                    AuxCommSetting acsInstance = new AuxCommSetting(nSpeed, nDefaultTcpPortNo, bTCPIP, bUseFineGain, bLimit);
                    acsInstance.Owner = this;
                    // Results apply only on OK and only when not limited, so while connected the
                    // dialog changes nothing. The TCP choice decides which value is stored: the
                    // port for TCP, otherwise the serial speed.
                    if (acsInstance.ShowDialog().GetValueOrDefault() && !bLimit)
                    {
                        LANVEMEXDocument.GetDocument().IsModified = true;
                        dsc.SetUsingTCPIP(acsInstance.UseTCPResult);
                        if (!acsInstance.UseTCPResult)
                        {
                            dsc.SetCommSpeed(acsInstance.SpeedResult);
                        }
                        else
                        {
                            dsc.SetTcpPortNo(acsInstance.TCPPortNoResult);
                        }
                        dsc.SetUsingFineGain(acsInstance.UseFineGainResult);
                    }

                }


            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Can Aux Comm Setting
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdAuxCommSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Any processor that is not an EmptyUnit placeholder may open the dialog, even
                // while connected; in that case it opens limited.
                bool bEnable = false;
                if (MainWindowDirector.ActiveUnitManager != null)
                {
                    ProcessorInfo psiProcessorInfo = MainWindowDirector.ActiveUnitManager.LANVEMEXUnitInfo as ProcessorInfo;
                    if (psiProcessorInfo != null && !psiProcessorInfo.EmptyUnit)
                    {
                        bEnable = true;
                    }
                }
                e.CanExecute = bEnable;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }






        /// <summary>
        /// FaderLayer Change処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindChangeFaderLayer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IUnitManager manUnit = MainWindowDirector.ActiveUnitManager;
                //上位でCan実行を防いでいます。
                if (manUnit != null && !manUnit.IsProcessor)
                {
                    ConsoleIDType eConsoleID = manUnit.GetLANVEMEXConsoleUnit().ConsoleID;

                    // Turns the layer number into the console's function switch number and sets
                    // that switch on. The switch's timer is then started with 300; when it fires,
                    // OnTimerFuncSwOff turns the switch off again, just as a press and release on
                    // the console would.
                    int nFaderLayer = Convert.ToInt32(e.Parameter);
                    int nFuncSw = DataStatic.GetFunctionSWNoFromFaderLayer(eConsoleID, nFaderLayer);
                    ConsoleFuncSwStatusObj funcsw = DataDynamic.GetConsoleFuncSwStatusObj(eConsoleID, nFuncSw);
                    if(funcsw != null)
                    {
                        funcsw.FuncSWOn = 0x01;
                        m_thFuncSwOff.Start(nFuncSw, 300);
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// CanFaderLayer Change処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindChangeFaderLayer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Only an online console qualifies. Example: a layer the console's function
                // switches can call gives true, but a lit key-lock LED on the console makes it
                // false.
                bool bResult = false;


                IUnitManager manUnit = MainWindowDirector.ActiveUnitManager;
                if (manUnit == null || manUnit.IsProcessor)
                {
                    e.CanExecute = false;
                    return;
                }


                ConsoleIDType eConsoleID = manUnit.GetLANVEMEXConsoleUnit().ConsoleID;

                if(DataDynamic.GetConnectState(eConsoleID) != ConnectState.Online)
                {
                    e.CanExecute = false;
                    return;
                }



                if (e.Parameter != null)
                {
                    if (DataStatic.IsEnableFaderLayerCallFromFunctionSW(eConsoleID, (FaderLayer)Convert.ToInt32(e.Parameter)))
                    {
                        bResult = true;
                    }
                    ConsoleStatusObj current = DataDynamic.GetConsoleStatusObj(eConsoleID);
                    if (current != null)
                    {
                        if (current.KeyLockLEDOn)
                        {
                            bResult = false;
                        }
                    }
                }

                e.CanExecute = bResult;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        void cmdBindPrimaryFaderLayer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IUnitManager manUnit = MainWindowDirector.ActiveUnitManager;
                if (manUnit != null && !manUnit.IsProcessor)
                {
                    // The parameter is the layer number; it becomes the console's initial fader
                    // layer and the document is marked modified.
                    int nNo = Convert.ToInt32(e.Parameter);
                    DataStatic.SetInitialFaderLayer(manUnit.GetLANVEMEXConsoleUnit().ConsoleID, nNo);
                    LANVEMEXDocument.GetDocument().IsModified = true;
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        void cmdBindPrimaryFaderLayer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Needs a valid processor and a console as active unit. The layers allowed are
                // decided below.
                bool bResult = false;

                if (!LANVEMEXDocument.GetDocument().HasValidProcessor)
                {
                    e.CanExecute = false;
                    return;
                }

                IUnitManager manUnit = MainWindowDirector.ActiveUnitManager;
                if (manUnit == null || manUnit.IsProcessor)
                {
                    e.CanExecute = false;
                    return;
                }
                if (e.Parameter != null)
                {
                    FaderLayer eFaderLayer = (FaderLayer)Convert.ToInt32(e.Parameter);
                    // Layer 1 can always be the initial layer; others only if a function switch can
                    // call them.
                    if(eFaderLayer == FaderLayer.Layer1)
                    {
                        bResult = true;
                    }
                    if (DataStatic.IsEnableFaderLayerCallFromFunctionSW(manUnit.GetLANVEMEXConsoleUnit().ConsoleID, eFaderLayer))
                    {
                        bResult = true;
                    }
                }

                e.CanExecute = bResult;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }




        /// <summary>
        /// Console Setting
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdBindConsoleSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The channel-assign window gets the console and the layer last chosen on the
                // console panel. On OK the document is marked modified and the director redraws
                // the console.
                IUnitManager manUnit = MainWindowDirector.ActiveUnitManager;
                //上位でCan実行を防いでいます。
                if (manUnit != null && !manUnit.IsProcessor)
                {
                    ConsoleIDType eConsoleID = manUnit.GetLANVEMEXConsoleUnit().ConsoleID;

                    ConsoleChAssignWindow ccaWindow = new ConsoleChAssignWindow(eConsoleID, SelectedSettingLayer);
                    if(ccaWindow != null)
                    {
                        ccaWindow.Owner = this;

                        if ((bool)ccaWindow.ShowDialog())
                        {
                            LANVEMEXDocument.GetDocument().IsModified = true;


                            //通知する
                            MainWindowDirector.RefreshConsole();
                        }

                    }


                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Console Setting
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        void cmdBindConsoleSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Console settings need an active console and an idle connection.
                bool bResult = true;
                IUnitManager manUnit = MainWindowDirector.ActiveUnitManager;
                if (manUnit == null || manUnit.IsProcessor)
                {
                    e.CanExecute = false;
                    return;
                }
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (doc.Connected || doc.WaitConnecting)
                {
                    bResult = false;
                }

                e.CanExecute = bResult;

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// Version.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdVersion_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The version dialog gets SaveErrorLog as a callback, so its log-saving action
                // runs with this window's connection checks.
                VersionDlg vddInstance = new VersionDlg(SaveErrorLog);
                vddInstance.Owner = this;
                vddInstance.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Does nothing while connected or waiting. Otherwise it asks for a folder and saves the
        /// log there; cancelling the folder dialog saves nothing.
        /// </summary>
        private void SaveErrorLog()
        {
            LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
            if (!doc.Connected && !doc.WaitConnecting)
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Save Log-File";
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // "保存ボタンがクリックされたとき" の処理
                    LoggingHelper.SaveLog(dialog.SelectedPath);
                }

            }

        }

#endregion COMMUNICATIONメニュー

#endregion StdCommands

        /// <summary>
        /// コマンドライン起動時のファイルオープン処理を行います。
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">ExecutedRoutedEventArgs</param>
        void cmdFileOpenAtStartup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The parameter is the file path given at startup. Opening is queued on the
                // dispatcher, and OpenFileAsync logs any error.
                string file = e.Parameter as string;
                if (file != null)
                {
                    if (file != null)
                    {
                        Dispatcher.CurrentDispatcher.BeginInvoke((Action<string>)OpenFileAsync, DispatcherPriority.Normal, file);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


#region "データ通信処理"



        /// <summary>
        /// DataConnectManagerの生成
        /// </summary>
        /// <param name="nUnitID">生成対象プロセッサ</param>
        /// <param name="ipaTarget">接続先アドレス</param>
        /// <returns>DataConnectManager</returns>
        DataConnectManager CreateDataConnect(UnitIDType nUnitID, IPAddress ipaTarget)
        {
            // Builds a connection manager for one unit and address, the same way the inline
            // delegates passed to the connecting dialogs do.
            return new DataConnectManager(nUnitID, ipaTarget);
        }


        /// <summary>非同期始動</summary>
        void BeginConnectAsync(DataSyncType nSyncType)
        {
            // Entry point for queued connects. BeginConnect has no catch of its own, so errors
            // from a queued call are logged here.
            try
            {
                BeginConnect(nSyncType);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Connecting開始を行います。
        /// </summary>
        /// <param name="nSyncType">DataSyncType</param>
        void BeginConnect(DataSyncType nSyncType)
        {
            // Runs one connection: prepare, open the connecting dialog, start a sync of the given
            // type, then show the sync window. Delete, bulk-received and static-data handlers are
            // subscribed for the window's lifetime and removed in the finally block, whether it
            // succeeds, fails or returns early. Exceptions go to the caller.
            DataSyncWnd wndInstance = null;
            List<DataSyncManager> lstDataSyncManager = null;
            try
            {


                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                doc.PrepareConnect(false);
                List<UnitIDType> lstIPSettingTarget = doc.PrepareIPSetting();
                // Null from PrepareIPSetting aborts before any dialog opens; the finally block
                // then has nothing to undo.
                if (lstIPSettingTarget == null)
                {
                    return;
                }

                ConnectingCommDlg sddInstance = new ConnectingCommDlg(
                    lstIPSettingTarget,
                    LANVEMEXAppCommands.Connect,
                    delegate(UnitIDType nUnitID, IPAddress ipaTarget)
                    {
                        return new DataConnectManager(nUnitID, ipaTarget);
                    });
                sddInstance.Owner = this;
                if (sddInstance.ShowDialog() == true)
                {
                    lstDataSyncManager = doc.BeginDataSync(sddInstance.DataConnectList, nSyncType);
                    // Each sync manager can ask for a unit to be deleted during the sync;
                    // DataSyncWnd_NotifyDoDeleteUnitEvent does that.
                    foreach(DataSyncManager dsm in lstDataSyncManager)
                    {
                        dsm.NotifyDoDeleteUnitEvent += new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyDoDeleteUnitEvent);
                    }

                    wndInstance = new DataSyncWnd(lstDataSyncManager, doc.ForceDirection, ChangeSetOnReconnectForceDirection);
                    wndInstance.NotifyBulkReceivedEvent += new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyBulkReceivedEvent);
                    wndInstance.NotifyReceivedStaticEvent += new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyReceivedStaticEvent);

                    wndInstance.Owner = this;
                    bool bResult = true;

                    // The document's own handlers run when the sync window loads and when it
                    // closes.
                    wndInstance.Loaded += new RoutedEventHandler(doc.DataSyncWnd_Loaded);
                    wndInstance.Closed += new EventHandler(doc.DataSyncWnd_Closed);


                    if (wndInstance.ShowDialog() == true)
                    {
                        if (wndInstance != null)
                        {
                            wndInstance.NotifyBulkReceivedEvent -= new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyBulkReceivedEvent);
                        }

                        // When the shared unit data changed, the connection ends and a
                        // SyncGlobalUnitData connect is queued. That runs the whole flow again
                        // after this window has closed and static data is updated.
                        if (wndInstance.IsUnitGlobalDataChanged)
                        {
                            doc.EndConnect();
                            //ウィンドウが閉じられて静的データが更新されてから同期を開始するため。
                            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<DataSyncType>(BeginConnectAsync), DataSyncType.SyncGlobalUnitData);
                        }
                    }
                    else
                    {
                        bResult = false;
                    }

                    // Any result other than true ends the connection.
                    if (!bResult)
                    {
                        doc.EndConnect();
                    }
                }






            }
            finally
            {
                if (lstDataSyncManager != null)
                {
                    foreach (DataSyncManager dsm in lstDataSyncManager)
                    {
                        dsm.NotifyDoDeleteUnitEvent -= new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyDoDeleteUnitEvent);
                    }
                }
                if (wndInstance != null)
                {
                    wndInstance.NotifyBulkReceivedEvent -= new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyBulkReceivedEvent);
                    wndInstance.NotifyReceivedStaticEvent -= new EventHandler<NotifyDataSyncEventArgs>(DataSyncWnd_NotifyReceivedStaticEvent);

                }
            }

        }

        /// <summary>
        /// 非同期切断完了始動
        /// </summary>
	    void EndConnectAsync()
        {
            // Callback passed to PrepareToPendingEndConnect, so the document can end the
            // connection when it is ready.
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                doc.EndConnect();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

#endregion "データ通信処理"

#region "メニュー初期化"
        /// <summary>
        /// Binds each view menu item's check mark one-way to its view's settings. Visible items
        /// bind to Visible, splitter items to Splitter, and the others to DockState. Then it adds
        /// the numbered memory and fader-layer items with their bindings, binds auto-connect, and
        /// sets every header from resources.
        /// </summary>
        void InitialSetupMenuItems()
        {
            foreach (Object objItem in m_menuContentsView.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if (currentItem != null)
                {
                    Binding bdgViewPARAM;

                    if (currentItem.Command == LANVEMEXAppCommands.ViewVisible)
                    {
                        bdgViewPARAM = new Binding("Visible");
                    }
                    else
                    {
                        bdgViewPARAM = new Binding("DockState");
                    }
                    bdgViewPARAM.Mode = BindingMode.OneWay;
                    bdgViewPARAM.Source = ViewSettings.GetInstance().GetViewPARAM(ViewKind.Contents);

                    if (currentItem.Command == LANVEMEXAppCommands.ViewFloating)
                    {
                        // Floating and docking items both bind DockState; the reversing converter
                        // makes the floating item checked when DockState is false.
                        bdgViewPARAM.Converter = new BooleanReverseConverter();
                    }

                    currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgViewPARAM);
                }
            }


            // Console Level Monitor
            foreach (Object objItem in m_menuLevelMonitorView.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if (currentItem != null)
                {
                    Binding bdgViewPARAM;
                    if (currentItem.Command == LANVEMEXAppCommands.ViewVisible)
                    {
                        bdgViewPARAM = new Binding("Visible");
                    }
                    else if (currentItem.Command == LANVEMEXAppCommands.ViewSplitter)
                    {
                        bdgViewPARAM = new Binding("Splitter");
                    }
                    else
                    {
                        bdgViewPARAM = new Binding("DockState");
                    }

                    bdgViewPARAM.Mode = BindingMode.OneWay;
                    bdgViewPARAM.Source = ViewSettings.GetInstance().GetViewPARAM(ViewKind.ConsoleLevelMonitor);
                    
                    if (currentItem.Command == LANVEMEXAppCommands.ViewFloating)
                    {
                        bdgViewPARAM.Converter = new BooleanReverseConverter();
                    }
                    currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgViewPARAM);

                }

            }

            // ALL MUTE VIEW
            foreach (Object objItem in m_menuAllMuteView.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if (currentItem != null)
                {
                    Binding bdgViewPARAM;

                    // The All Mute menu holds two kinds of item: the show item follows the view's
                    // visibility, and every other item follows the live all-mute flag.
                    if (currentItem.Command == LANVEMEXAppCommands.AllMuteViewVisible)
                    {
                        bdgViewPARAM = new Binding("Visible");
                        bdgViewPARAM.Mode = BindingMode.OneWay;
                        bdgViewPARAM.Source = ViewSettings.GetInstance().GetViewPARAM(ViewKind.AllMuteView);
                    }
                    else
                    {
                        bdgViewPARAM = new Binding("IsAllMuteOn");
                        bdgViewPARAM.Mode = BindingMode.OneWay;
                        bdgViewPARAM.Source = DataDynamic.GetAllMuteStatusObj();

                    }

                    currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgViewPARAM);

                }
            }

            // Routing Monitor View
            foreach (Object objItem in m_menuRoutingMonitorView.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if (currentItem != null)
                {
                    Binding bdgViewPARAM;
                    // Only the show item of the routing monitor menu is bound; other items keep
                    // their check state unbound.
                    if (currentItem.Command == LANVEMEXAppCommands.RoutingMonitorViewVisible)
                    {
                        bdgViewPARAM = new Binding("Visible");
                        bdgViewPARAM.Mode = BindingMode.OneWay;
                        bdgViewPARAM.Source = ViewSettings.GetInstance().GetViewPARAM(ViewKind.RoutingMonitorView);
                        currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgViewPARAM);
                    }
                }
            }



            // The memory and fader layer menus hold one item a memory or layer; its
            // CommandParameter is the number that the command's handler reads. Power-on memory 0 is none.
            m_menuPrimaryMemory.Items.Add(new MenuItem() { Header = MELDARIA.LANVEMEX.Data.Properties.Resources.None, Command = LANVEMEXAppCommands.PrimaryMemory, CommandParameter = 0 });
            // Example: memory number n gets three items, recall n, store n and power-on n, each
            // with n as its CommandParameter.
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                m_menuMemoryChange.Items.Add(new MenuItem() { Header = nMemoryNo.ToString(), Command = LANVEMEXAppCommands.MemoryRecall, CommandParameter = nMemoryNo });
                m_menuMemoryStore.Items.Add(new MenuItem() { Header = nMemoryNo.ToString(), Command = LANVEMEXAppCommands.MemoryStore, CommandParameter = nMemoryNo });
                m_menuPrimaryMemory.Items.Add(new MenuItem() { Header = nMemoryNo.ToString(), Command = LANVEMEXAppCommands.PrimaryMemory, CommandParameter = nMemoryNo });
            }
            foreach (FaderLayer nLayer in DataConst.ConsoleFaderLayerEnumeration())
            {
                // The layer's number becomes the parameter; the fader-layer command handlers turn
                // it back into a FaderLayer.
                int nLayerNo = Convert.ToInt32(nLayer);
                m_menuFaderLayerChange.Items.Add(new MenuItem() { Header = nLayer.ToString(), Command = LANVEMEXAppCommands.ChangeFaderLayer, CommandParameter = nLayerNo });
                m_menuPrimaryFaderLayer.Items.Add(new MenuItem() { Header = nLayer.ToString(), Command = LANVEMEXAppCommands.PrimaryFaderLayer, CommandParameter = nLayerNo });
            }

            // MEMORY　change
            foreach(Object objItem in m_menuMemoryChange.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if(currentItem != null)
                {
                    Binding bdgViewPARAM;
                    bdgViewPARAM = new Binding("IsCurrentMemory");
                    bdgViewPARAM.Mode = BindingMode.OneWay;
                    // Each recall item gets its own data source for its number, so only the
                    // current memory shows a check.
                    bdgViewPARAM.Source = CurrentMemoryDataSource.CreateDataSource(Convert.ToInt32(currentItem.CommandParameter));
                    currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgViewPARAM);

                }

            }

            // MEMORY Primary Memory
            foreach (Object objItem in m_menuPrimaryMemory.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if (currentItem != null)
                {
                    Binding bdgViewPARAM;
                    bdgViewPARAM = new Binding("IsCurrentMemory");
                    bdgViewPARAM.Mode = BindingMode.OneWay;
                    bdgViewPARAM.Source = PowerOnMemoryDataSource.CreateDataSource(Convert.ToInt32(currentItem.CommandParameter));
                    currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgViewPARAM);

                }

            }

            //FaderLayer Change
            foreach (Object objItem in m_menuFaderLayerChange.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if (currentItem != null)
                {
                    CurrentFaderLayerDataSource objCFDS = CurrentFaderLayerDataSource.CreateDataSource(
                        Convert.ToInt32(currentItem.CommandParameter));
                    // The data source follows unit panel selections, so the check mark follows the
                    // newly active console. This is why Window_Loaded creates m_UnitViewPanel
                    // before calling this method.
                    m_UnitViewPanel.UnitSelectionChanged += new RoutedEventHandler(objCFDS.UnitViewPanel_SelectionChanged);

                    Binding bdgCFDS;
                    bdgCFDS = new Binding("IsCurrentFaderLayer");
                    bdgCFDS.Mode = BindingMode.OneWay;
                    bdgCFDS.Source = objCFDS;

                    currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgCFDS);

                }
            }

            //PrimaryFaderLayer
            foreach (Object objItem in m_menuPrimaryFaderLayer.Items)
            {
                MenuItem currentItem = objItem as MenuItem;
                if (currentItem != null)
                {
                    InitialFaderLayerDataSource objCFDS = InitialFaderLayerDataSource.CreateDataSource(
                        Convert.ToInt32(currentItem.CommandParameter));
                    // Same pattern for the initial layer, with its own data source.
                    m_UnitViewPanel.UnitSelectionChanged += new RoutedEventHandler(objCFDS.UnitViewPanel_SelectionChanged);

                    Binding bdgCFDS;
                    bdgCFDS = new Binding("IsCurrentFaderLayer");
                    bdgCFDS.Mode = BindingMode.OneWay;
                    bdgCFDS.Source = objCFDS;

                    currentItem.SetBinding(MenuItem.IsCheckedProperty, bdgCFDS);

                }
            }


            //AutoConnect
            Binding bdgAutoConenct = new Binding("IsAutoConnect");
            // The auto-connect check mark follows the document's setting through its own status
            // source.
            bdgAutoConenct.Mode = BindingMode.OneWay;
            bdgAutoConenct.Source = new AutoConnectStatusSource();
            m_menuAutoConnect.SetBinding(MenuItem.IsCheckedProperty, bdgAutoConenct);





            // Headers come from resources here, so each label is set from code rather than kept
            // from markup.
            m_menuFile.Header = MELDARIA.D2000GUI.Properties.Resources.M_FILE;
            m_menuNew.Header = MELDARIA.D2000GUI.Properties.Resources.M_NEW;
            m_menuOpen.Header = MELDARIA.D2000GUI.Properties.Resources.M_OPEN;
            m_menuSave.Header = MELDARIA.D2000GUI.Properties.Resources.M_SAVE;
            m_menuSaveAs.Header = MELDARIA.D2000GUI.Properties.Resources.M_SAVEAS;
            m_menuImportUnit.Header = MELDARIA.D2000GUI.Properties.Resources.M_IMPORT;
            m_menuExit.Header = MELDARIA.D2000GUI.Properties.Resources.M_EXIT;

            m_menuEdit.Header = MELDARIA.D2000GUI.Properties.Resources.M_EDIT;
            m_menuCopy.Header = MELDARIA.D2000GUI.Properties.Resources.M_COPY;
            m_menuPaste.Header = MELDARIA.D2000GUI.Properties.Resources.M_PASTE;
            m_menuClear.Header = MELDARIA.D2000GUI.Properties.Resources.M_CLEAR;
            m_menuBoxProtect.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.M_BOXPROTECT;
            m_menuBPOff.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_Off;
            m_menuBPLow.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_Low;
            m_menuBPMid.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_Mid;
            m_menuBPHigh.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_High;
            m_menuView.Header = MELDARIA.D2000GUI.Properties.Resources.M_VIEW;
            m_menuContentsView.Header = MELDARIA.D2000GUI.Properties.Resources.M_CONTENTSVIEW;
            m_menuShowHide_C.Header = MELDARIA.D2000GUI.Properties.Resources.M_SHOWHIDE;
            m_menuFloating_C.Header = MELDARIA.D2000GUI.Properties.Resources.M_FLOATING;
            m_menuDocking_C.Header = MELDARIA.D2000GUI.Properties.Resources.M_DOCKING;
            m_menuLevelMonitorView.Header = MELDARIA.D2000GUI.Properties.Resources.M_LEVELMONITORVIEW;
            m_menuShowHide_L.Header = MELDARIA.D2000GUI.Properties.Resources.M_SHOWHIDE;
            m_menuFloating_L.Header = MELDARIA.D2000GUI.Properties.Resources.M_FLOATING;
            m_menuDocking_L.Header = MELDARIA.D2000GUI.Properties.Resources.M_DOCKING;
            m_menuSplitter_L.Header = MELDARIA.D2000GUI.Properties.Resources.M_SPLITTER;
            m_menuAllMuteView.Header = MELDARIA.D2000GUI.Properties.Resources.M_ALLMUTEVIEW;
            m_menuShowHide_A.Header = MELDARIA.D2000GUI.Properties.Resources.M_SHOWHIDE;
            m_menuAllMute.Header = MELDARIA.D2000GUI.Properties.Resources.M_ALLMUTE;
            m_menuRoutingMonitorView.Header = MELDARIA.D2000GUI.Properties.Resources.M_ROUTINGMONITORVIEW;
            m_menuShowHide_R.Header = MELDARIA.D2000GUI.Properties.Resources.M_SHOWHIDE;

            m_menuUnit.Header = MELDARIA.D2000GUI.Properties.Resources.M_UNIT;
            m_menuUnitNew.Header = MELDARIA.D2000GUI.Properties.Resources.M_UNITNEW;
            m_menuUnitDelete.Header = MELDARIA.D2000GUI.Properties.Resources.M_UNITDELETE;
            m_menuUnitConfig.Header = MELDARIA.D2000GUI.Properties.Resources.M_UNITCONFIG;
            m_menuSlotInfo.Header = MELDARIA.D2000GUI.Properties.Resources.M_UNITSLOT;
            m_menuNames.Header = MELDARIA.D2000GUI.Properties.Resources.M_UNITNAME;
            m_menuMemory.Header = MELDARIA.D2000GUI.Properties.Resources.M_MEMORY;
            m_menuMemoryChange.Header = MELDARIA.D2000GUI.Properties.Resources.M_MEMCHANGE;
            m_menuMemoryStore.Header = MELDARIA.D2000GUI.Properties.Resources.M_MEMSTORE;
            m_menuMemorySettings.Header = MELDARIA.D2000GUI.Properties.Resources.M_MEMSETTINGS;
            m_menuPrimaryMemory.Header = MELDARIA.D2000GUI.Properties.Resources.M_MEMPOWERON;

            m_menuCommunication.Header = MELDARIA.D2000GUI.Properties.Resources.M_COMMUNICATION;
            m_menuConnect.Header = MELDARIA.D2000GUI.Properties.Resources.M_CONNECT;
            m_menuDisconnect.Header = MELDARIA.D2000GUI.Properties.Resources.M_DISCONNECT;
            m_menuBulkTx.Header = MELDARIA.D2000GUI.Properties.Resources.M_BULKTX;
            m_menuBuleRx.Header = MELDARIA.D2000GUI.Properties.Resources.M_BULKRX;
            m_menuAutoConnect.Header = MELDARIA.D2000GUI.Properties.Resources.M_AUTOCONNECT;
            m_menuFirmware.Header = MELDARIA.D2000GUI.Properties.Resources.M_FIRMWARE;

            m_menuCommSetting.Header = MELDARIA.D2000GUI.Properties.Resources.M_COMMSETTING;
            m_menuOption.Header = MELDARIA.D2000GUI.Properties.Resources.M_OPTION;
            m_menuSecuritySetting.Header = MELDARIA.D2000GUI.Properties.Resources.M_SECURITYSETTING;
            m_menuChangeSafeSetting.Header = MELDARIA.D2000GUI.Properties.Resources.M_CHANGESAFE;
            m_menuConsoleSelMoniLink.Header = MELDARIA.D2000GUI.Properties.Resources.M_CONSOLESELMONI;
            m_menuContactInput.Header = MELDARIA.D2000GUI.Properties.Resources.M_CONTACTINPUT;
            m_menuContactOutput.Header = MELDARIA.D2000GUI.Properties.Resources.M_CONTACTOUTPUT;
            m_menuVCA.Header = MELDARIA.D2000GUI.Properties.Resources.M_VCA;
            m_menuCobraNetBundleSetting.Header = MELDARIA.D2000GUI.Properties.Resources.M_COBRABUNDLE_SETTING;
            m_menuCobraNetBundle.Header = MELDARIA.D2000GUI.Properties.Resources.M_COBRABUNDLE;
            m_menuCobraNetAllBundle.Header = MELDARIA.D2000GUI.Properties.Resources.M_COBRABUNDLE_ALL;
            m_menuWordclock.Header = MELDARIA.D2000GUI.Properties.Resources.M_WORDCLOCK;
            m_menuExternalCtrlPort.Header = MELDARIA.D2000GUI.Properties.Resources.M_EXTERNALCONTROLPORT;
            m_menuFaderLayerChange.Header = MELDARIA.D2000GUI.Properties.Resources.M_FADERLAYER;
            m_menuPrimaryFaderLayer.Header = MELDARIA.D2000GUI.Properties.Resources.M_FADERLAYERPRIMARY;
            m_menuConsoleSetting.Header = MELDARIA.D2000GUI.Properties.Resources.M_CONSOLESETTING;

            m_menuHelp.Header = MELDARIA.D2000GUI.Properties.Resources.M_HELP;
            m_menuVersion.Header = MELDARIA.D2000GUI.Properties.Resources.M_VERSION;

            {
                //ユーザーレベル表示の初期化
                ToolTip tltUserLevel = new ToolTip();
                tltUserLevel.Content = Properties.Resources.USERLEVEL;
                m_frameUserLevel.ToolTip = tltUserLevel;
                // Shows the current logon level in the header straight away.
                RefreshUserLogOnLevelIndicator();
            }
        }

#endregion メニュー初期化

        /// <summary>
        /// メニューの表示態様を変更します。
        /// </summary>
        void ChangeMenuItems()
        {
            // Processor items are shown by default. They are hidden, and the console items shown,
            // only when there is a valid processor and the director is not in processor view.
            // Example: with no valid processor, processor items stay visible and console items
            // stay hidden. The fader-layer separator is always hidden.
            Visibility vCom = Visibility.Visible;
            Visibility vCon = Visibility.Collapsed;
            if(LANVEMEXDocument.GetDocument().HasValidProcessor)
            {
                if(!MainWindowDirector.IsProcessorView)
                {
                    vCom = Visibility.Collapsed;
                    vCon = Visibility.Visible;
                }
            }

            m_menuContentsView.Visibility = vCom;
            m_separatorSplitter_L.Visibility = vCom;
            m_menuSplitter_L.Visibility = vCom;
            m_separaterUnit.Visibility = vCom;
            m_menuUnitConfig.Visibility = vCom;
            m_menuSlotInfo.Visibility = vCom;
            m_menuSecuritySetting.Visibility = vCom;
            m_menuChangeSafeSetting.Visibility = vCom;
            m_menuContactInput.Visibility = vCom;
            m_menuContactOutput.Visibility = vCom;
            m_menuVCA.Visibility = vCom;
            m_menuCobraNetBundleSetting.Visibility = vCom;
            m_menuWordclock.Visibility = vCom;
            m_menuExternalCtrlPort.Visibility = vCom;


            m_separatorFaderLayer.Visibility = Visibility.Collapsed;
            m_menuFaderLayerChange.Visibility = vCon;
            m_menuPrimaryFaderLayer.Visibility = vCon;
            m_menuConsoleSetting.Visibility = vCon;
        }

        /// <summary>
        /// Dispatcher target for drop and startup opens; since nothing above it catches, errors
        /// here are logged.
        /// </summary>
        void OpenFileAsync(string sFilePath)
        {
            try
            {
                OpenFile(sFilePath);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }


        /// <summary>
        /// With user levels on, the logon dialog decides the level. A false result lowers the
        /// document's grade and sets None; any other result sets High. The header is refreshed in
        /// both cases.
        /// </summary>
        void UserLogon(LANVEMEXDocument doc)
        {
            //IsUserLevelOn は 静的データなので、通信後に呼び出す

            if (DataStatic.IsUserLevelOn())
            {
                LogonDialog logonDialog = new LogonDialog();
                logonDialog.PasscodeData = DataStatic.GetPasscodeData();
                logonDialog.Owner = this;
                logonDialog.ShowDialog();
                if (logonDialog.DialogResult == false)
                {
                    doc.UserGradeDown();
                    DataDynamic.UserLogonLevel = ProtectionLevel.None;
                }
                else
                {
                    DataDynamic.UserLogonLevel = ProtectionLevel.High;
                }
            }
            else
            {
                // Without user level no logon is asked and every setting is open.
                DataDynamic.UserLogonLevel = ProtectionLevel.High;
            }
            RefreshUserLogOnLevelIndicator();
        }



        /// <summary>
        /// ファイルオープンを行います。
        /// </summary>
        /// <param name="sFilePath">ファイルパス</param>
        void OpenFile(string sFilePath)
        {
            // Steps: ask about the pending edit and whether the document can close, close it,
            // clear the views, load the file, then ask for logon. If loading fails, the window is
            // left empty. Then every existing unit ID is registered, consoles too, and the first
            // unit becomes active. Auto-connect is queued last.
            LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
            if(doc.QueryEditEnd(false) == EditEndResult.Cancel)
            {
                return;
            }
            if (!doc.CanClose())
            {
                return;
            }
            doc.Close();
            DeleteContents();
            if(!doc.OpenFile(sFilePath))
            {
                return;
            }
            UserLogon(doc);

            using(new ChangeCursor(Cursors.Wait))
            {
                if (doc.HasValidProcessor)
                {
                    // A unit ID listed in static data but with no loaded processor gets an
                    // initialized placeholder flagged EmptyUnit, so the unit shows in the panel
                    // but its configuration stays blocked.
                    foreach (UnitIDType e in DataConst.UnitIDEnumeration())
                    {
                        if (DataStatic.IsExistingUnitID(e))
                        {
                            D2KSPUnit unitSP = null;
                            foreach (D2KSPUnit unitSPIn in doc.ProcessorEnumeration())
                            {
                                if (unitSPIn.UnitID == e)
                                {
                                    unitSP = unitSPIn;
                                    break;
                                }
                            }
                            if (unitSP != null)
                            {
                                MainWindowDirector.SetupUnitManagerList(unitSP);
                            }
                            else
                            {
                                unitSP = doc.CreateProcessor(e);
                                unitSP.Initialize();
                                MainWindowDirector.SetupUnitManagerList(unitSP);
                                IUnitManager manUnit = MainWindowDirector.GetUnitManagerFromID(e);
                                if (manUnit != null)
                                {
                                    manUnit.LANVEMEXUnitInfo.EmptyUnit = true;
                                }
                            }

                            
                        }
                    }

                    // Only enabled console IDs that loaded a console unit are registered.
                    foreach(ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                    {
                        if (DataStatic.IsEnableConsoleID(nConsoleID))
                        {
                            LANVEMEXConsoleUnit unitCun = doc.GetConsole(nConsoleID);
                            if(unitCun != null)
                            {
                                MainWindowDirector.SetupUnitManagerList(unitCun);
                            }
                        }
                    }

                    // Activation happens only when at least one manager was registered.
                    if (MainWindowDirector.m_lstUnitManager.Count > 0)
                    {
                        IUnitManager manActive = MainWindowDirector.GetFristUnitManager();
                        ChangeActiveUnit(manActive, true);
                    }
                }

            }



            //自動接続
            if (doc.AutoConnect)
            {
                // Queued, so connecting starts after the open has finished. It depends only on the
                // file's auto-connect setting, even when the file has no valid processor.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<DataSyncType>(BeginConnectAsync), DataSyncType.Connect);
            }

        }

        /// <summary>
        /// ファイルインポートを行います。
        /// </summary>
        /// <param name="sFilePath">ファイルパス</param>
        /// <param name="nDstUnitID">インポート先ユニット</param>
        void ImportFile(string sFilePath, UnitIDType nDstUnitID)
        {
            // Unlike OpenFile, the current document is neither closed nor cleared; the file is
            // merged into it. Of the processors already loaded, only the destination unit is
            // registered again. Missing units get EmptyUnit placeholders, every enabled console is
            // registered again, and the first unit becomes active.
            LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
            if(doc.QueryEditEnd(false) == EditEndResult.Cancel)
            {
                return;
            }

            if (!doc.ImportFile(sFilePath))
            {
                return;
            }
            using(new ChangeCursor(Cursors.Wait))
            {
                //これ以降の操作はオープンと同様
                if (doc.HasValidProcessor)
                {
                    foreach (UnitIDType e in DataConst.UnitIDEnumeration())
                    {
                        if (DataStatic.IsExistingUnitID(e))
                        {
                            D2KSPUnit unitSP = null;
                            foreach (D2KSPUnit unitSPIn in doc.ProcessorEnumeration())
                            {
                                if (unitSPIn.UnitID == e)
                                {
                                    unitSP = unitSPIn;
                                    break;
                                }
                            }
                            if (unitSP != null)
                            {
                                if (e == nDstUnitID)
                                {
                                    MainWindowDirector.SetupUnitManagerList(unitSP);
                                }
                            }
                            else
                            {
                                unitSP = doc.CreateProcessor(e);
                                unitSP.Initialize();
                                MainWindowDirector.SetupUnitManagerList(unitSP);
                                IUnitManager manUnit = MainWindowDirector.GetUnitManagerFromID(e);
                                if (manUnit != null)
                                {
                                    manUnit.LANVEMEXUnitInfo.EmptyUnit = true;
                                }

                            }
                        }
                    }

                    foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                    {
                        if (DataStatic.IsEnableConsoleID(nConsoleID))
                        {
                            LANVEMEXConsoleUnit unitCun = doc.GetConsole(nConsoleID);
                            if (unitCun != null)
                            {
                                MainWindowDirector.SetupUnitManagerList(unitCun);
                            }
                        }
                    }

                    if (MainWindowDirector.m_lstUnitManager.Count > 0)
                    {
                        IUnitManager manActive = MainWindowDirector.GetFristUnitManager();
                        ChangeActiveUnit(manActive, true);
                    }
                }
            }

        }


        /// <summary>
        /// Deletes one processor. When fewer than two processor managers are listed, meaning the
        /// last one is going, every console is deleted from the document first. Example: with three
        /// processor managers only the processor is removed. With one, its consoles go too, the
        /// console entries are cleared from the dynamic store returned by GetDB(0), and the
        /// contents are cleared.
        /// </summary>
        void DeleteProcessorUnit(UnitIDType nUnitID)
        {
            LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();


            if (Get2008SPCount() < 2)
            {
                foreach(IUnitManager mum in MainWindowDirector.m_lstUnitManager)
                {
                    if(!mum.IsProcessor)
                    {
                        doc.DeleteConsole(mum.GetLANVEMEXConsoleUnit().ConsoleID);
                    }
                }
            }
            doc.DeleteProcessor(nUnitID);


            //MainView等の整合性を維持できないので、いったんControlを削除する。
            if (Get2008SPCount() > 1)
            {
                IUnitManager manUnit = null;
                // Finds the manager of the deleted unit by ID; when none matches, DeleteUnit gets
                // null.
                foreach (IUnitManager mum in MainWindowDirector.m_lstUnitManager)
                {
                    if (mum.IsProcessor && mum.GetD2KSPUnit().UnitID == nUnitID)
                    {
                        manUnit = mum;
                        break;
                    }
                }
                MainWindowDirector.DeleteUnit(manUnit);
            }
            else
            {
                foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                {
                    DataDynamic.GetDB(0).Delete(nConsoleID);
                }
                DeleteContents();
            }
        }


        /// <summary>
        /// Returns the path when exactly one existing file is dragged, otherwise null. DragOver
        /// uses it for the effect and Drop for the path.
        /// </summary>
        string IsDragSourceSingleFile(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) == true)
            {
                string[] filenames = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (filenames.Length == 1 && System.IO.File.Exists(filenames[0]))
                {
                    return filenames[0];
                }

            }
            return null;
        }

        /// <summary>
        /// ActiveUnitを更新します。
        /// </summary>
        /// <param name="manUnit"></param>
        /// <param name="bInit"></param>
        void ChangeActiveUnit(IUnitManager manUnit, bool bInit)
        {
            // Order: make the unit active, attach the unit managers on initialization, and redraw.
            // When the change started in code, the unit panel is then synced, followed by the
            // menus and the flow view. bInit is false only when the user chose the unit in the
            // panel itself.
            MainWindowDirector.ChangeActiveUnit(manUnit);
            if (bInit)
            {
                MainWindowDirector.AttachUnitManagers();
            }
            RefreshMainWindow();
            
            //Control側からの操作は選択状態の反映が必要
            if(bInit)
            {
                ChangeUnitViewSelect(manUnit);
            }
            ChangeMenuItems();
            //Mainwindowの表示を初期化する。
            MainWindowDirector.InitFlowView();
        }

        /// <summary>
        /// Unit 選択
        /// </summary>
        public void ChangeUnitViewSelect(IUnitManager manUnit)
        {
            // Public, so code outside this class can move the unit panel's selection; within this
            // class, ChangeActiveUnit and the monitor-selection handler use it.
            m_UnitViewPanel.SelectUnitItem(manUnit);
        }


        /// <summary>
        /// フローパネル等の更新
        /// </summary>
        void RefreshMainWindow()
        {
            // Passed by ref, so the director may put a different panel in m_dockMainView. After
            // the floating windows and the active target are refreshed, the monitor panel is shown
            // and pointed at the related processor only when that processor is online and the
            // document is connected.
            MainWindowDirector.ReplaceDockPanelChildren(ref m_dockMainView);
            MainWindowDirector.RefreshMainViewFloatingWindow();
            MainWindowDirector.RefreshActiveTarget();
            if (MainWindowDirector.ActiveUnitManager != null)
            {
                UnitIDType nUnitID = GetRelationalMonitorUnitID(MainWindowDirector.ActiveUnitManager);
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                if (DataDynamic.GetDB(nUnitID).GetConnectState() == ConnectState.Online
                    && doc.Connected)
                {
                    m_MonitorViewPanel.Visibility = Visibility.Visible;
                    m_MonitorViewPanel.SetupActiveUnit(nUnitID, MainWindowDirector.IsProcessorView);
                }
                else
                {
                    m_MonitorViewPanel.Visibility = Visibility.Collapsed;
                }
                // Skipped during a bulk receive, as in FlowViewPanel_TabSelectionChanged.
                if (!m_bInBulkRx)
                {
                    GC.Collect();
                }
            }
        }


        /// <summary>
        /// Active Unit ManagerからControl Destination SPIDを割り出します。
        /// </summary>
        /// <param name="manUnit">IUnitManager</param>
        /// <returns>プロセッサーID</returns>
        UnitIDType GetRelationalMonitorUnitID(IUnitManager manUnit)
        {
            // A processor monitors itself. A console monitors the processor its link group points
            // to, cast straight to a unit ID. Any other info type returns UnitIDType.NONE.
            UnitIDType nUnitID = UnitIDType.NONE;
            if (manUnit.IsProcessor)
            {
                ProcessorInfo psiProcessorInfo = manUnit.LANVEMEXUnitInfo as ProcessorInfo;
                if (psiProcessorInfo != null)
                {
                    nUnitID = psiProcessorInfo.UnitID;
                }
            }
            else
            {
                ConsoleInfo cioConsoleInfo = manUnit.LANVEMEXUnitInfo as ConsoleInfo;
                if (cioConsoleInfo != null)
                {
                    //リンクしている１台に
                    nUnitID = (UnitIDType)cioConsoleInfo.ConsoleLinkGroup;
                }
            }
            return nUnitID;
        }

        void RefreshUserLogOnLevelIndicator()
        {
            // Only High and None change the header; any other level leaves the old text.
            switch (DataDynamic.UserLogonLevel)
            {
                default:
                    break;
                case ProtectionLevel.High:
                    m_menuUserLevel.Header = Properties.Resources.Logon_Administrator;
                    break;
                case ProtectionLevel.None:
                    m_menuUserLevel.Header = Properties.Resources.Logon_Operator;
                    break;
            }
        }

        /// <summary>
        /// Passed to each DataSyncWnd, so the direction chosen in the sync window is stored on the
        /// document and used for the next reconnect.
        /// </summary>
        private void ChangeSetOnReconnectForceDirection(DIRECTION nForceDirection)
        {
            LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
            doc.ForceDirection = nForceDirection;
        }

	}
}
