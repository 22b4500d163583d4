/*
 * Hosts the main display area for the active unit and the two content panels that go with it. For
 * a processor unit, RefleshMainView lazily builds a flow view, a contents panel, a level monitor
 * panel, a TargetBoxButtonManager and a DockingManager; for a console unit it builds a console
 * view. Tab, box button, fader layer, dock and connection events from those views are routed to
 * the target box button manager, which calls back into m_dlgCreateContent to rebuild the items
 * shown in a panel. Panels are either added to m_MainViewArea or floated in owned windows whose
 * locations are stored in ViewSettings when they close. m_unitActive must be set before a refresh,
 * and DeleteContents drops every built object so the next refresh builds them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;

using MELDARIA.FlowView;
using MELDARIA.ConsoleMonitor;
using MELDARIA.LANVEMEXCtrl;

using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;

namespace MELDARIA.D2000GUI
{
    /// <summary>
    /// MainView.xaml の相互作用ロジック
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// FlowView
        /// </summary>
        private FlowViewPanel m_FlowViewPanel;

        /// <summary>
        /// ConsoleView
        /// </summary>
        private ConsoleView m_ConsoleViewPanel;

        /// <summary>
        /// ContentsView
        /// </summary>
        private ContentsControl m_ctrlContents;

        /// <summary>
        /// LevelMonitor
        /// </summary>
        private ContentsControl m_ctrlLevelMonitor;

        /// <summary>
        /// Tracks the selected box buttons and the active flow panel type. It is created once in
        /// LayoutProcessorControls and kept until DeleteContents clears it; its ChangeContentsItem
        /// calls come back into m_dlgCreateContent to fill the panels.
        /// </summary>
        private TargetBoxButtonManager m_manTargetBoxButton;

        /// <summary>
        /// Places the content panels, docked into m_MainViewArea or floated, through delegates
        /// built in LayoutProcessorControls. ReplaceViewPanels forwards to it, so it must exist
        /// before that is called.
        /// </summary>
        private DockingManager m_manDock;

        /// <summary>
        /// 表示されているUnitのマネージャ
        /// </summary>
        public IUnitManager m_unitActive { get; set; }

        /// <summary>
        /// PROCESSOR表示中か
        /// </summary>
        public bool IsProcessorView
        {
            // True only when a unit is set and it reports IsProcessor. A null unit gives false,
            // which sends callers into their console branches.
            get
            {
                if (m_unitActive != null)
                {
                    if (m_unitActive.IsProcessor)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// コンテンツビュー等を非表示状態にするかどうか
        /// </summary>
        public bool IsContentsViewHideScene
        {
            // The contents panel is hidden whenever a processor is not shown, including when no
            // unit is set. In processor view it is hidden only while the manager reports a matrix
            // flow panel type; before the manager exists the result is false.
            get
            {
                if (!IsProcessorView)
                {
                    return true;
                }
                else if (m_manTargetBoxButton != null)
                {
                    if (m_manTargetBoxButton.IsActiveFlowPanelTypeMatrix)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the active unit's connection state from its unit info, and gives false when no
        /// unit is set. LayoutProcessorControls passes this to the DockingManager as a delegate, so
        /// the value is read at each call.
        /// </summary>
        public bool IsActiveUnitOnline
        {
            get
            {
                if (m_unitActive == null)
                {
                    return false;
                }
                // Any value other than Online counts as not online.
                ConnectState ConnectState = m_unitActive.LANVEMEXUnitInfo.ConnectStateObj.ConnectState;
                if (ConnectState == ConnectState.Online)
                {
                    return true;
                }
                return false;
            }
        }
       
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainView()
        {
            // The handler reads m_unitActive when the event fires, not when it is subscribed. If
            // construction fails, the exception is logged and then rethrown, so the caller still
            // sees the failure.
            try
            {
                InitializeComponent();
                DataDynamic.ConsoleConnectStateChanged += MainView_ConsoleConnectStateChanged;
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unit、コントロール類を全て削除する
        /// </summary>
        public void DeleteContents()
        {
            // The references are cleared before the floating windows are closed. Closing a window
            // raises FloatViewPanel_Closing, which stores that window's location and detaches its
            // content.
            m_unitActive = null;
            m_FlowViewPanel = null;
            m_ConsoleViewPanel = null;

            if (m_ctrlContents != null)
            {
                // A floated panel's parent is its Window. Detaching Content before Close frees the
                // panel from that window, because a WPF element can have only one logical parent.
                Window window = m_ctrlContents.Parent as Window;
                if (window != null)
                {
                    window.Content = null;
                    window.Close();
                }
                m_ctrlContents = null;
            }

            if (m_ctrlLevelMonitor != null)
            {
                Window window = m_ctrlLevelMonitor.Parent as Window;
                if (window != null)
                {
                    window.Content = null;
                    window.Close();
                }
                m_ctrlLevelMonitor = null;
            }

            m_manTargetBoxButton = null;
            m_manDock = null;

            // By this point both panels are null, so GetViewPanel returns null and ClearViewArea
            // only empties m_MainViewArea. The floating windows were already closed above.
            ClearViewArea();
        }

        /// <summary>
        /// FlowView Tabの選択イベント
        /// </summary>
        private void FlowViewPanel_TabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selection changes bubble up from nested selectors. Only the TabControl named
                // "m_tab" is acted on; any other source is ignored.
                TabControl tabControl = e.OriginalSource as TabControl;
                if(tabControl != null)
                {
                    if(tabControl.Name == "m_tab")
                    {
                        TabItem tabItem = tabControl.SelectedItem as TabItem;
                        FlowPanelType panelType;
                        // The selected tab's name maps to a flow panel type. An unrecognised name
                        // returns without changing anything.
                        if(tabItem.Name == "m_tabInput")
                        {
                            panelType = FlowPanelType.Input;
                        }
                        else if (tabItem.Name == "m_tabInputmatrix")
                        {
                            panelType = FlowPanelType.InputMatrix;
                        }
                        else if (tabItem.Name == "m_tabBus")
                        {
                            panelType = FlowPanelType.Bus;
                        }
                        else if (tabItem.Name == "m_tabOutputmatrix")
                        {
                            panelType = FlowPanelType.OutputMatrix;
                        }
                        else if (tabItem.Name == "m_tabOutput")
                        {
                            panelType = FlowPanelType.Output;
                        }
                        else
                        {
                            return;
                        }

                        // The wait cursor stays until the using block disposes it. Re-selecting
                        // the current type does nothing. The type is set before ChangeVisibleState
                        // so that IsContentsViewHideScene sees the new matrix state, and the
                        // contents are then rebuilt with a forced refresh.
                        using (var cc = new ChangeCursor(Cursors.Wait))
                        {
                            if (m_manTargetBoxButton.ActiveFlowPanelType != panelType)
                            {
                                m_manTargetBoxButton.ActiveFlowPanelType = panelType;
                                ChangeVisibleState(ViewKind.Contents);

                                ChangeContentsItemWithoutReflesh(ViewKind.Contents, true);
                            }
                        }
                    }
                }
                
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// FlowView BoxButtonの選択イベント
        /// </summary>
        private void BoxButton_Select(object sender, RoutedEventArgs e)
        {
            try
            {
                // The manager decides whether the click changes the selection. Meter boxes rebuild
                // the level monitor panel and other boxes rebuild the contents panel. The refresh
                // flag is false, so m_dlgCreateContent may keep or reuse the existing items.
                BoxButton boxbtn = e.OriginalSource as BoxButton;
                if (boxbtn != null)
                {
                    bool isChange = m_manTargetBoxButton.ChangeSelectedBoxButton(boxbtn);
                    if (isChange)
                    {
                        ViewKind changeVKind = ViewKind.Contents;
                        if (boxbtn.IsMeterBox)
                        {
                            changeVKind = ViewKind.ConsoleLevelMonitor;
                        }

                        ChangeContentsItemWithoutReflesh(changeVKind, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Console LevelMonitor Tabの選択イベント
        /// </summary>
        private void ConsoleLevelMonitor_FaderLayerChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilds the level monitor items. In console view m_dlgCreateContent reads the
                // console's current fader layer, so the new layer is picked up there.
                ChangeContentsItemWithoutReflesh(ViewKind.ConsoleLevelMonitor, false);
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ClosingはClose(),Window閉じる,操作からコールされる
        /// </summary>
        private void FloatViewPanel_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Runs for both a programmatic Close and a user close. Windows whose Tag is not a
                // ViewKind are left alone. For the rest, the location is saved under that kind and
                // the content is detached so the panel can be docked or floated again.
                Window windowView = sender as Window;
                if (windowView != null)
                {
                    if(windowView.Tag is ViewKind)
                    {
                        ViewSettings.GetInstance().ChangeSetWindowLocation((ViewKind)windowView.Tag, windowView);                    
                        windowView.Content = null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        
        /// <summary>
        /// Docking Actionイベントハンドラ
        /// </summary>
        private void DockActionHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // Flips the stored dock state for the panel's kind, then has the docking manager
                // re-place all panels according to the stored states.
                ContentsControl view = e.Source as ContentsControl;
                ViewKind vkind = view.ViewKind;

                if (view != null)
                {
                    bool isDock = ViewSettings.GetInstance().GetDockState(vkind);
                    if (isDock)
                    {
                        ViewSettings.GetInstance().ChangeSetDockState(vkind, false);
                    }
                    else
                    {
                        ViewSettings.GetInstance().ChangeSetDockState(vkind, true);
                    }
                    ReplaceViewPanels();
                }
                

            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ConsoleDBの状態変更イベント
        /// </summary>
        private void MainView_ConsoleConnectStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Each connection state change is reflected on the console view through
                // ChangeConsoleMode.
                ChangeConsoleMode();
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ビューを再構築する
        /// </summary>
        public void RefleshMainView()
        {
            // The main area and any floating windows are cleared first, and the layout is then
            // rebuilt for the unit now active. Processor controls are created only if missing, so
            // repeated refreshes reuse them.
            ClearViewArea();

            if (IsProcessorView)
            {
                ProcessorManager manActive = m_unitActive as ProcessorManager;
                if(manActive != null)
                {
                    LayoutProcessorControls(manActive);
                    manActive.ShowMeterBox();
                }
                // Forced rebuild of the contents items for the target box, so stale items from a
                // previous unit are replaced.
                ChangeContentsItemWithoutReflesh(ViewKind.Contents, true);
            }
            else
            {
                ConsoleManager manActive = m_unitActive as ConsoleManager;
                if (manActive != null)
                {
                    LayoutConsoleControls(manActive);
                }
            }
            // Visibility is set after layout so that GetViewPanel finds the panels. The level
            // monitor items are then rebuilt with a forced refresh.
            ChangeVisibleState(ViewKind.Contents);
            ChangeContentsItemWithoutReflesh(ViewKind.ConsoleLevelMonitor, true);

            // Placement runs last, so the docking manager positions panels that are already
            // filled.
            ReplaceViewPanels();
        }

        /// <summary>
        /// Memo(ProcessorのViewPanelを構築)
        /// </summary>
        private void LayoutProcessorControls(ProcessorManager manActive)
        {
            // These lambdas read m_manTargetBoxButton when called, not when built. That lets them
            // be handed to the panels before the manager is created below, and they return null
            // while no manager exists.
            Func<ChannelAreaInfo> dlgGetContentsTargetChannelAreaInfo = () =>   //DSP-273
            {                                                                   //DSP-273
                if (m_manTargetBoxButton != null)                              //DSP-273
                {                                                              //DSP-273
                    return m_manTargetBoxButton.ActiveTargetContentsChannelAreaInfo; //DSP-273
                }                                                              //DSP-273
                return null;                                                   //DSP-273
            };                                                                  //DSP-273

            Func<LevelAreaInfo> dlgGetLevelMonitorTargetLevelAreaInfo = () =>    //DSP-273
            {                                                                    //DSP-273
                if (m_manTargetBoxButton != null)                               //DSP-273
                {                                                               //DSP-273
                    return m_manTargetBoxButton.ActiveTargetMeterLevelAreaInfo;  //DSP-273
                }                                                               //DSP-273
                return null;                                                    //DSP-273
            };                                                                  //DSP-273

            // Each panel is built only once. Both panels share the same two lookup delegates and
            // the same dock handler, and the attached Dock value Bottom applies when the panel
            // sits in a DockPanel.
            if (m_ctrlContents == null)
            {
                m_ctrlContents = new ContentsControl(ViewKind.Contents
                                    , dlgGetContentsTargetChannelAreaInfo
                                    , dlgGetLevelMonitorTargetLevelAreaInfo
                                    );
                m_ctrlContents.DockAction += DockActionHandler;
                DockPanel.SetDock(m_ctrlContents, Dock.Bottom);
            }

            if (m_ctrlLevelMonitor == null)
            {
                m_ctrlLevelMonitor = new ContentsControl(ViewKind.ConsoleLevelMonitor
                                    , dlgGetContentsTargetChannelAreaInfo
                                    , dlgGetLevelMonitorTargetLevelAreaInfo
                                    );
                m_ctrlLevelMonitor.DockAction += DockActionHandler;
                DockPanel.SetDock(m_ctrlLevelMonitor, Dock.Bottom);
            }

            if (m_FlowViewPanel == null)
            {
                // The flow view comes from the processor manager's CreateView, and it is created
                // only while the field is null.
                m_FlowViewPanel = manActive.CreateView() as FlowViewPanel;
                m_FlowViewPanel.AddHandler(ChannelFlow.SelectedChannelPanelOpenEvent
                                    , new RoutedEventHandler((x, y) =>
                                    {
                                        return;
                                    })
                                    );
            }

            // The lambdas capture the field, not its current value, so they use whatever flow view
            // is held when the manager calls them.
            Func<BoxButton, BoxButton> dlgGetStereoPairBoxButton = (bbTarget) =>
            {
                return m_FlowViewPanel.GetStereoPairBoxButton(bbTarget);
            };

            Func<FlowPanelType, bool, BoxButton> dlgGetFirstChannelBoxButton = (typePanel, bMeter) =>
            {
                return m_FlowViewPanel.GetFirstChannelBoxButton(typePanel, bMeter);
            };

            if (m_manTargetBoxButton == null)
            {
                // The manager receives the flow view lookups and m_dlgCreateContent. Its
                // ChangeContentsItem therefore ends in m_dlgCreateContent on this view.
                m_manTargetBoxButton = new TargetBoxButtonManager(
                                    dlgGetStereoPairBoxButton
                                    , dlgGetFirstChannelBoxButton
                                    , m_dlgCreateContent
                                    );
            }

            // Only the contents and level monitor kinds are handled. True docks the panel into the
            // main area, and false floats it in its own window.
            Action<ViewKind, bool> dlgDockViewPanel = (viewkind, bDock) =>
            {
                if(viewkind == ViewKind.Contents || viewkind == ViewKind.ConsoleLevelMonitor)
                {
                    if(bDock)
                    {
                        DockViewPanel(viewkind);
                    }
                    else
                    {
                        FloatViewPanelWindow(viewkind);
                    }
                }
            };
            // Used by the docking manager to put the main view back. It adds the flow view in
            // processor view and the console view otherwise.
            Action dlgAddContentToMainView = () =>
            {
                if (IsProcessorView)
                {
                    m_MainViewArea.Children.Add(m_FlowViewPanel);
                }
                else
                {
                    m_MainViewArea.Children.Add(m_ConsoleViewPanel);
                }
            };
            Action dlgClearViewArea = () =>
            {
                ClearViewArea();
            };
            Func<bool> dlgIsActiveUnitOnline = () =>
                                                {
                                                    return IsActiveUnitOnline;
                                                };
            // Created once with the four callbacks. Later refreshes reuse it.
            if(m_manDock == null)
            {
                m_manDock = new DockingManager(dlgDockViewPanel, dlgAddContentToMainView
                                    , dlgClearViewArea, dlgIsActiveUnitOnline
                                    );
            }
        }

        /// <summary>
        /// Memo(ConsoleのViewPanelを構築)
        /// </summary>
        private void LayoutConsoleControls(ConsoleManager manConsole)
        {
            if(m_ConsoleViewPanel == null)
            {
                // The console view is created once, and its fader layer event is wired to rebuild
                // the level monitor. ChangeConsoleMode is applied right away so the new view
                // starts out matching the current connection state.
                m_ConsoleViewPanel = manConsole.CreateView() as ConsoleView;
                m_ConsoleViewPanel.AddHandler(ConsoleViewPanel.LevelMonitorFaderLayerChangedEvent, new RoutedEventHandler(ConsoleLevelMonitor_FaderLayerChanged));
                ChangeConsoleMode();
            }
        }

        /// <summary>
        /// MainAreaにあるViewを削除
        /// </summary>
        private void ClearViewArea()
        {
            // Removes everything docked in the main area. Floated panels are closed through
            // CloseViewPanelWindow, which also stores their window locations.
            m_MainViewArea.Children.Clear();
            CloseViewPanelWindow(ViewKind.Contents);
            CloseViewPanelWindow(ViewKind.ConsoleLevelMonitor);
        }

        /// <summary>
        /// FloatしているViewPanelをDockする
        /// </summary>
        private void DockViewPanel(ViewKind viewkind)
        {
            // The panel's window is closed first, which stores its location and detaches it, so
            // the panel has no parent when it is added to the main area.
            CloseViewPanelWindow(viewkind);

            UserControl ctrl = GetViewPanel(viewkind);
            if(ctrl != null)
            {
                m_MainViewArea.Children.Add(ctrl);
            }
        }

        /// <summary>
        /// FloatしているViewPanelをWindowで表示
        /// </summary>
        private void FloatViewPanelWindow(ViewKind viewkind)
        {
            // The window is owned by the main window, and its title comes from the kind name; for
            // example, ViewKind.Contents gives "ContentsView". Tag holds the kind, which
            // FloatViewPanel_Closing uses to store the location. The stored location is applied
            // before the content is set and the window is shown.
            Window windowView = new System.Windows.Window();
            windowView.Title = string.Format("{0}View",viewkind.ToString());
            windowView.Owner = System.Windows.Application.Current.MainWindow;
            windowView.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
            windowView.Background = Brushes.Black;
            windowView.Tag = viewkind;
            windowView.Closing += FloatViewPanel_Closing;
            ViewSettings.GetInstance().GetRefWindowLocation(viewkind, windowView);
            windowView.Content = GetViewPanel(viewkind);

            //App icon
            windowView.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/D2000GUI;component/D2000_2_2.ico", UriKind.RelativeOrAbsolute));
            // Shown without a taskbar entry and without blocking; the window stays open until it
            // is closed here or by the user.
            windowView.ShowInTaskbar = false;
            windowView.Show();
        }

        /// <summary>
        /// ViewPanelのWindowを閉じる
        /// </summary>
        /// <returns>ウィンドウが存在して閉じたさいにtureを返す。</returns>
        public bool CloseViewPanelWindow(ViewKind viewkind)
        {
            // Acts only when the panel exists and its parent is a Window. The location is stored
            // and the content detached before Close, and Close then raises FloatViewPanel_Closing,
            // which stores the location again. The result is true only when a window was closed.
            UserControl ctrl = GetViewPanel(viewkind);
            if (ctrl != null)
            {
                Window parentWindow = ctrl.Parent as Window;
                if(parentWindow != null)
                {
                    ViewSettings.GetInstance().ChangeSetWindowLocation(viewkind, parentWindow);
                    parentWindow.Content = null;
                    parentWindow.Close();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ViewPanelのWindowの可視状態を変更
        /// </summary>
        /// <returns>Windowが存在したらTure</returns>
        private bool ChangeViewPanelWindowVisibility(ViewKind viewkind, System.Windows.Visibility visible)
        {
            // Changes the floating window's visibility only. The result is false when the panel is
            // missing or docked.
            UserControl ctrl = GetViewPanel(viewkind);
            if (ctrl != null)
            {
                Window parentWindow = ctrl.Parent as Window;
                if (parentWindow != null)
                {
                    parentWindow.Visibility = visible;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ViewPanelがWindowで表示されているか
        /// </summary>
        public bool HasFloatingWindow(ViewKind viewkind)
        {
            // A panel counts as floating only when its logical parent is a Window. A docked panel
            // or a missing one gives false.
            UserControl ctrl = GetViewPanel(viewkind);
            if (ctrl != null)
            {
                Window parentWindow = ctrl.Parent as Window;
                if (parentWindow != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ViewKindで指定したViewPanelを取得
        /// </summary>
        private UserControl GetViewPanel(ViewKind viewkind)
        {
            // Only the contents and level monitor kinds map to panels. Any other kind, or a panel
            // not yet built, gives null, and callers skip their work on null.
            if(viewkind == ViewKind.Contents)
            {
                if(m_ctrlContents != null)
                {
                    return m_ctrlContents;
                }
            }
            else if(viewkind == ViewKind.ConsoleLevelMonitor)
            {
                if (m_ctrlLevelMonitor != null)
                {
                    return m_ctrlLevelMonitor;
                }
            }
            return null;
        }

        /// <summary>
        /// Memo(ViewKindによってVisibleの状態を変更する)
        /// </summary>
        public void ChangeVisibleState(ViewKind viewkind)
        {
            // Only the contents panel can be hidden, when IsContentsViewHideScene is true; the
            // level monitor is always made visible. Both the panel and any floating window holding
            // it are updated.
            bool bIsVisibile = true;
            if (viewkind == ViewKind.Contents
                && IsContentsViewHideScene
                )
            {
                bIsVisibile = false;
            }

            UserControl ctrl = GetViewPanel(viewkind);

            if (ctrl != null)
            {              
                if (bIsVisibile)
                {
                    ctrl.Visibility = Visibility.Visible;
                    ChangeViewPanelWindowVisibility(viewkind, Visibility.Visible);
                }
                else
                {
                    ctrl.Visibility = Visibility.Collapsed;
                    ChangeViewPanelWindowVisibility(viewkind, Visibility.Collapsed);
                }
            }
        }

        public void ChangeContentsItemWithoutReflesh(ViewKind viewkind, bool bContentsReflesh)
        {
            // Relies on m_manTargetBoxButton having been created in LayoutProcessorControls. The
            // manager eventually calls m_dlgCreateContent with the same kind and flag.
            m_manTargetBoxButton.ChangeContentsItem(viewkind, bContentsReflesh);
        }
        
        public void ReplaceViewPanels()
        {
            // Relies on m_manDock having been created in LayoutProcessorControls.
            m_manDock.RefleshViewPanelPlacement();
        }

        /// <summary>
        /// Memo(TargetBoxButtonManagerからのデリゲート)
        /// ContentsItemを作成し、Contentsに入れ替える
        /// </summary>
        private void m_dlgCreateContent(ViewKind viewkind, bool bReflesh)
        {
            // The level monitor works with meter boxes, so the flag selects the meter targets
            // below.
            bool bIsMeter = false;
            if (viewkind == ViewKind.ConsoleLevelMonitor)
            {
                bIsMeter = true;
            }

            // The target box decides what to show. The second box, fetched as Pre, is
            // compared with it to decide whether the existing items can be kept or reused.
            BoxButton targetBB = m_manTargetBoxButton.GetTargetBoxButton(TargetBoxType.Now
                                , bIsMeter);
            BoxButton firstBB = m_manTargetBoxButton.GetTargetBoxButton(TargetBoxType.Pre
                                , bIsMeter);

            // The panel's currently selected tab type is recorded in the manager before the items
            // are replaced. It is restored further down when the box type stays the same.
            ContentsControl ctrl = GetViewPanel(viewkind) as ContentsControl;

            if (!targetBB.IsMeterBox)
            {
                m_manTargetBoxButton.ActiveContentsType = ctrl.ActiveContentsType;
            }
            else
            {
                m_manTargetBoxButton.ActiveLevelMonitorContentsType = ctrl.ActiveContentsType;
            }

            //Processorの処理
            if(IsProcessorView)
            {
                // Contents panel: with the same box type and no forced refresh, a type that keeps
                // its contents is left as is. A replaceable type swaps only its first item, and
                // any other type is rebuilt in full.
                if (viewkind == ViewKind.Contents)
                {
                    if (targetBB.BoxType == firstBB.BoxType && !bReflesh)
                    {
                        if (!TargetBoxButtonManager.IsTheSameContentsViewBoxType(targetBB.BoxType))
                        {
                            if(TargetBoxButtonManager.IsCanReplaceContentsViewBoxType(targetBB.BoxType))
                            {
                                IBoxButtonWindowManager targetWindow = targetBB.WindowManager;
                                if(targetWindow != null)
                                {
                                    ContentsItem newContentsItem = ((ProcessorManager)m_unitActive).CreateCanReplaceContentsItem(targetBB.BoxType, targetWindow);

                                    // Only index 0 is replaced, so the panel's other tabs and its
                                    // selection are kept.
                                    ctrl.ReplaceContentsItem(0, newContentsItem);
                                }
                            }
                            else
                            {
                                IBoxButtonWindowManager targetWindow = targetBB.WindowManager;
                                if (targetWindow != null)
                                {
                                    ContentsItem[] contentsItems = ((ProcessorManager)m_unitActive).CreateBoxButtonContentsItems(targetBB.BoxType, targetWindow
                                                                        , m_manTargetBoxButton
                                                                        );

                                    #region Target ChannelAreaInfoを切り替える箇所
                                    if (contentsItems != null)
                                    {
                                        // All tabs are removed and then refilled in the order the
                                        // processor manager returned them. A null result leaves
                                        // the existing tabs in place.
                                        ctrl.ClearContentsTabItems();

                                        foreach (ContentsItem item in contentsItems)
                                        {
                                            ctrl.AddContentsItem(item);
                                        }
                                    }
                                    #endregion
                                }
                                //Contentsを0(ボックスの設定画面)に移動しておく
                                if(!bReflesh)
                                {
                                    // After a rebuild that was not forced, the panel goes back to
                                    // the box's own settings. A forced refresh keeps the current tab.
                                    ctrl.ActiveContentsType = ContentsType.OnlyOneType;
                                }
                            }                           
                        }
                    }
                    else
                    {
                        // A different box type or a forced refresh always rebuilds the items. The
                        // panel then resets to OnlyOneType, the box's own settings tab.
                        IBoxButtonWindowManager targetWindow = targetBB.WindowManager;
                        if (targetWindow != null)
                        {
                            ContentsItem[] contentsItems = ((ProcessorManager)m_unitActive).CreateBoxButtonContentsItems(targetBB.BoxType, targetWindow
                                                                , m_manTargetBoxButton
                                                                );

                            #region Target ChannelAreaInfoを切り替える箇所
                            if (contentsItems != null)
                            {
                                ctrl.ClearContentsTabItems();
                                foreach (ContentsItem item in contentsItems)
                                {
                                    ctrl.AddContentsItem(item);
                                }
                            }
                            #endregion
                        }
                        //Contentsを0(ボックスの設定画面)に移動しておく
                        ctrl.ActiveContentsType = ContentsType.OnlyOneType;
                    }
                }
                else//LevelMonitor
                {
                    #region Target ChannelAreaInfoを切り替える箇所
                    // The processor manager fills the list passed by ref. ToArray never returns
                    // null, so the panel is always cleared and refilled, and the active type is
                    // then derived from the box's channel area and box type.
                    List<ContentsItem> colContentsItems = new List<ContentsItem>();
                    ((ProcessorManager)m_unitActive).CreateLevelMonitorContentsItem(ref colContentsItems, m_manTargetBoxButton);
                    ContentsItem[] contentsItems = colContentsItems.ToArray();
                    #endregion

                    if (contentsItems != null)
                    {
                        ctrl.ClearContentsTabItems();

                        foreach (ContentsItem item in contentsItems)
                        {
                            ctrl.AddContentsItem(item);
                        }
                    }
                    ctrl.ActiveContentsType = DataConst.GetMeterContentsType(targetBB.ChArea
                                                    , targetBB.BoxType);
                }

                //同じ項目のTabIndexへ合わせたい場合(強制変更の場合Do NOT)
                if (targetBB.BoxType == firstBB.BoxType 
                    && TargetBoxButtonManager.IsTheSameContentsTabSelectionBoxType(targetBB.BoxType))
                {
                    if (!targetBB.IsMeterBox)
                    {
                        ctrl.ActiveContentsType = m_manTargetBoxButton.ActiveContentsType;
                    }
                    else
                    {
                        ctrl.ActiveContentsType = m_manTargetBoxButton.ActiveLevelMonitorContentsType;
                    }
                }

                //Fader種別の場合
                if (TargetBoxButtonManager.IsFaderBox(targetBB.BoxType))
                {
                    ctrl.ActiveContentsType = DataConst.GetFaderContentsType(targetBB.ChArea);
                }

                // Called once the active contents type is final, so the channel is activated
                // against the tab that will be shown.
                ctrl.ActivateChannel();
            }//ProcessorManagerの場合
            else
            {
                // Console view: only the level monitor is rebuilt, from the console's current
                // fader layer. Requests for the contents panel change nothing here.
                if (viewkind == ViewKind.ConsoleLevelMonitor)
                {
                    ConsoleManager manConsole = m_unitActive as ConsoleManager;
                    if (manConsole != null)
                    {
                        #region Target ChannelAreaInfoを切り替える箇所
                        List<ContentsItem> colContentsItems = new List<ContentsItem>();
                        manConsole.CreateLevelMonitorContentsItem(ref colContentsItems
                                                    , (FaderLayer)((ConsoleInfo)manConsole.LANVEMEXUnitInfo).FaderLayer);
                        ContentsItem[] contentsItems = colContentsItems.ToArray();
                        #endregion

                        if (contentsItems != null)
                        {
                            ctrl.ClearContentsTabItems();

                            foreach (ContentsItem item in contentsItems)
                            {
                                ctrl.AddContentsItem(item);
                            }
                        }
                    }
                }
            }//ConsoleManagerの場合
        }

        /// <summary>
        /// マトリクスのコピーペーストを行うBoxButtonを取得
        /// </summary>
        public BoxButton GetActiveBoxButtonForCopyPaste()
        {
            // The box stored as the non-meter Now target is the one used for matrix copy and
            // paste.
            return m_manTargetBoxButton.GetTargetBoxButton(TargetBoxType.Now, false);
        }

        /// <summary>
        /// Consoleの表示モード変更
        /// </summary>
        private void ChangeConsoleMode()
        {
            // The state is collapsed to online or offline. Any state of the shown console other
            // than Online, such as connecting, shows the console as offline.
            int nOffline = (int)ConnectState.Offline;
            // A null console, meaning a processor or no unit is shown, is treated as offline, as
            // is a console whose ID reports any state other than Online.
            ConsoleManager manConsole = m_unitActive as ConsoleManager;
            if (manConsole == null || DataDynamic.GetConnectState(manConsole.ConsoleID) != ConnectState.Online)
            {
                nOffline = (int)ConnectState.Offline;
            }
            else
            {
                nOffline = (int)ConnectState.Online;
            }
            // The console view is updated only if it has been created; before that the result is
            // dropped.
            bool bIsOffline = nOffline == (int)ConnectState.Offline;

            if (m_ConsoleViewPanel != null)
            {
                m_ConsoleViewPanel.ChangeConsoleMode(bIsOffline);
            }
        }
    }
}
