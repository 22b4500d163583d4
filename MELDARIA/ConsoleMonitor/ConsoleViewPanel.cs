/*
 * Lays out a console's fader and encoder modules and binds each one to the channel info and fader
 * status of one layer for this console. The displayed layer comes from FaderLayer, which a caller
 * binds through BindFaderLayer. Each source-side change starts timer 1, and when it fires
 * OnFaderLayerChange rebinds all modules to FaderLayer and raises LevelMonitorFaderLayerChanged.
 * In setting mode, entered through ChangeConsoleMode, the layer radio buttons appear and the
 * modules follow the checked layer, raising FaderLayerOnPanelChanged. A channel-setting request
 * from a module calls the delegate given to the constructor and, when it returns true, rebinds
 * only that module.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MELDARIA.WPFHelper;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// ConsoleViewPanel.xaml 的互動邏輯
    /// </summary>
    public partial class ConsoleViewPanel : UserControl
    {
        #region Attribute

        private TimerHelper m_thFaderLayerChange = new TimerHelper();
        /// <summary>
        /// Holds the fader modules first and then the encoder modules, in the order
        /// InitialSetupCtrls creates them; every bind loop walks this list.
        /// </summary>
        private List<IConsoleModule> m_listConsoleModule = new List<IConsoleModule>();
        /// <summary>
        /// Keyed by module position; the constructor fills every position with an unassigned entry,
        /// and each bind replaces it with the info just looked up, null included.
        /// </summary>
        private Dictionary<int, LANVEMEX.Data.ConsoleChInfo> m_dicConsoleChInfo = new Dictionary<int, LANVEMEX.Data.ConsoleChInfo>();

        /// <summary>
        /// 設定念頭頻道用之委派函數
        /// </summary>
        private Func<int,LANVEMEX.Data.UnitIDType,bool> m_dlgConsoleChannelSetting;

        /// <summary>
        /// 是否作動中
        /// </summary>
        private bool m_bActive;

        #endregion

        #region Property

        /// <summary>
        /// 對應之角色主機識別碼
        /// </summary>
        public LANVEMEX.Data.ConsoleIDType ConsoleID { get; private set; }

        /// <summary>
        /// 角色或頻道模式時，按下Layer切換按鈕時可能觸發事件時，
        /// 面板目前所處之模式
        /// </summary>
        public int SelectedSettingLayer
        {
            // IsChecked is a nullable bool, hence the comparison with true; the first checked
            // button among layers 2 to 4 wins, and anything else, including layer 1 or no button
            // checked, gives 1.
            get
            {
                if (this.m_rbtnLayer2.IsChecked == true)
                    return 2;
                if (this.m_rbtnLayer3.IsChecked == true)
                    return 3;
                if (this.m_rbtnLayer4.IsChecked == true)
                    return 4;
                return 1;
            }
        }

        /// <summary>
        /// 面板目前實際切換至之模式
        /// 註： 角色切換亦會改變此數值
        /// </summary>
        public int FaderLayer
        {
            get
            {
                return (int)this.GetValue(FaderLayerProperty);
            }
            set
            {
                this.SetValue(FaderLayerProperty, value);
            }
        }
        /// <summary>
        /// Defaults to 0; ChangeConsoleMode maps 0 and any other value outside 2 to 4 to the layer
        /// 1 button.
        /// </summary>
        public static readonly DependencyProperty FaderLayerProperty = DependencyProperty.Register(
            name: "FaderLayer",
            propertyType: typeof(int),
            ownerType: typeof(ConsoleViewPanel));

        #endregion

        #region Event - LevelMonitorFaderLayerChanged

        public static readonly RoutedEvent LevelMonitorFaderLayerChangedEvent
            = EventManager.RegisterRoutedEvent(
                "LevelMonitorFaderLayerChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ConsoleViewPanel));

        /// <summary>
        /// 當界面中模式切換事件
        /// </summary>
        public event RoutedEventHandler LevelMonitorFaderLayerChanged
        {
            add { this.AddHandler(LevelMonitorFaderLayerChangedEvent, value); }
            remove { this.RemoveHandler(LevelMonitorFaderLayerChangedEvent, value); }
        }
        #endregion

        #region Event - FaderLayerOnPanelChanged

        public static readonly RoutedEvent FaderLayerOnPanelChangedEvent
            = EventManager.RegisterRoutedEvent(
                "FaderLayerOnPanelChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ConsoleViewPanel));

        /// <summary>
        /// 當界面右上角之LAYER按鈕被切換之事件
        /// （左側面板之推桿及旋鈕對應為可能性之一）
        /// 註： 可能為角色或頻道設定
        /// </summary>
        public event RoutedEventHandler FaderLayerOnPanelChanged
        {
            add { this.AddHandler(FaderLayerOnPanelChangedEvent, value); }
            remove { this.RemoveHandler(FaderLayerOnPanelChangedEvent, value); }
        }
        #endregion

        /// <summary>
        /// 建構式
        /// </summary>
        /// <param name="nConsoleID">角色主機識別碼</param>
        /// <param name="dlgConsoleChannelSetting">設定念頭頻道用之執行函數</param>
        public ConsoleViewPanel(LANVEMEX.Data.ConsoleIDType nConsoleID, Func<int, LANVEMEX.Data.UnitIDType, bool> dlgConsoleChannelSetting)
        {
            try
            {
                InitializeComponent();

                // Modules are created before ConsoleID is set because they need only their
                // position.
                InitialSetupCtrls();

                this.ConsoleID = nConsoleID;
                this.m_dlgConsoleChannelSetting = dlgConsoleChannelSetting;

                // One assignment with no target unit, no channel area and no meter position seeds
                // a placeholder entry for every module position, so the dictionary has a key for
                // each position before any layer is bound.
                LANVEMEX.Data.ConsoleChAssign cca = new LANVEMEX.Data.ConsoleChAssign(
                    nTargetUnitID: LANVEMEX.Data.UnitIDType.NONE,
                    cai: LANVEMEX.Data.ChannelAreaInfo.GetChannelAreaInfo(LANVEMEX.Data.CHAREA.None, 0),
                    nMeterPos: LANVEMEX.Data.LEVELAREA.None);
                foreach (int nModulePos in LANVEMEX.Data.DataConst.ConsoleModuleEnumeration())
                {
                    this.m_dicConsoleChInfo[nModulePos] = 
                        LANVEMEX.Data.DataStatic.CreateConsoleChInfo(cca, this.ConsoleID, nModulePos);
                }

                this.m_bActive = true;

                this.TargetUpdated += ConsoleViewPanel_TargetUpdated;
                // Timer 1 drives the delayed rebind; it is only started from
                // ConsoleViewPanel_TargetUpdated.
                this.m_thFaderLayerChange.RegisterTimer(1, OnFaderLayerChange);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 右上方按鈕面板清單被點擊時之事件處理函數
        /// 主要在於角色之模式切換，切換時可能影響到
        /// </summary>
        private void rbtnLayerSelect_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked bubbles up from any RadioButton inside this panel; each one rebinds to
                // the layer now checked, while FaderLayer itself stays unchanged.
                RadioButton rbtn = e.OriginalSource as RadioButton;
                if (rbtn != null)
                {
                    this.BindConsoleFaderObjects(this.SelectedSettingLayer);

                    // This panel is passed as the source so that a handler can read its
                    // SelectedSettingLayer and ConsoleID.
                    this.RaiseEvent(new RoutedEventArgs(
                        FaderLayerOnPanelChangedEvent,
                        this));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當監聽頻道設定按鈕被點擊時之事件處理函數
        /// </summary>
        private void ConsoleButton_ConsoleChannelSetting(object sender, RoutedEventArgs e)
        {
            try
            {
                // Expects OriginalSource to hold the module position that ConsoleButtonLabelCtrl
                // passes with ConsoleChannelSetting; Convert.ToInt32 throws for anything else, and
                // that error is logged. Marking it handled stops the event from bubbling past this
                // panel.
                int nModulePos = Convert.ToInt32(e.OriginalSource);
                this.CreateConsoleChannelSettingWindow(nModulePos);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當要切換Layer（角色切換或點擊左上Layer按鈕，依模式）
        /// 時，設定延遲切換處理函數
        /// </summary>
        public void OnFaderLayerChange(object sender, EventArgs e)
        {
            try
            {
                // Timer 1 is stopped first so that one Start leads to one rebind even if the timer
                // would tick again.
                this.m_thFaderLayerChange.Stop(1);
                // Reads FaderLayer when the timer fires, so the rebind uses the value the binding
                // pushed most recently.
                this.BindConsoleFaderObjects(this.FaderLayer);
                this.RaiseEvent(new RoutedEventArgs(
                    LevelMonitorFaderLayerChangedEvent));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當DataGrid目標（綁定來源）被更新時之事件處理函數
        /// </summary>
        private void ConsoleViewPanel_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Only FaderLayer updates start the timer, and other notifying bindings on this
                // panel are ignored; the rebind runs after a delay of 300 on timer 1 instead of
                // here.
                if (e.Property.Name == FaderLayerProperty.Name)
                {
                    this.m_thFaderLayerChange.Start(1, 300);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 初始化控制項
        /// </summary>
        private void InitialSetupCtrls()
        {
            // Clears the panels so that only the modules created here are shown.
            this.m_panelFader.Children.Clear();
            this.m_panelRE_Upper.Children.Clear();
            this.m_panelRE_Lower.Children.Clear();

            FaderModule moduleFader;
            foreach (int nPos in LANVEMEX.Data.DataConst.ConsoleFaderPosEnumeration())
            {
                moduleFader = new FaderModule(nPos);
                this.m_listConsoleModule.Add(moduleFader);
                this.m_panelFader.Children.Add(moduleFader);
            }
            REModule moduleRE;
            foreach (int nPos in LANVEMEX.Data.DataConst.ConsoleEncoderPosEnumeration())
            {
                moduleRE = new REModule(nPos);
                this.m_listConsoleModule.Add(moduleRE);
                // Encoder positions up to 16 go to the upper row and higher ones to the lower row;
                // for example, 16 is upper and 17 is lower.
                if (nPos <= 16)
                    this.m_panelRE_Upper.Children.Add(moduleRE);
                else
                    this.m_panelRE_Lower.Children.Add(moduleRE);
            }
        }

        /// <summary>
        /// 切換顯示模式
        /// </summary>
        /// <param name="bSettingMode">是否為設定模式</param>
        public void ChangeConsoleMode(bool bSettingMode)
        {
            // The black background and visible layer buttons mark setting mode; RefreshConsole
            // reads m_stackLayer's visibility to decide which layer to bind.
            if (bSettingMode)
            {
                this.m_gridPanel.Background = Brushes.Black;
                this.m_stackLayer.Visibility = Visibility.Visible;
            }
            else
            {
                this.m_gridPanel.Background = Brushes.Transparent;
                this.m_stackLayer.Visibility = Visibility.Collapsed;
            }

            foreach (IConsoleModule module in this.m_listConsoleModule)
                module.IsSettingMode = bSettingMode;
            
            if (bSettingMode)
            {
                // Checks the radio button for the current FaderLayer so setting starts from the
                // live layer. If this changes which button is checked, rbtnLayerSelect_Checked
                // rebinds and raises FaderLayerOnPanelChanged before RefreshConsole rebinds again.
                switch (this.FaderLayer)
                {
                    case 2:
                        this.m_rbtnLayer2.IsChecked = true;
                        break;
                    case 3:
                        this.m_rbtnLayer3.IsChecked = true;
                        break;
                    case 4:
                        this.m_rbtnLayer4.IsChecked = true;
                        break;
                    default:
                        this.m_rbtnLayer1.IsChecked = true;
                        break;
                }
            }
            this.RefreshConsole();
        }

        /// <summary>
        /// Both lookups map a module position and a layer to a console position through
        /// DataConst.GetConsolePosition and read the info for this console; this overload also
        /// passes a target unit.
        /// </summary>
        private LANVEMEX.Data.ConsoleChInfo GetConsoleChInfo(LANVEMEX.Data.UnitIDType nTargetUnitID, int nModulePos, int nLayer)
        {
            return LANVEMEX.Data.DataStatic.GetConsoleChInfo(
                this.ConsoleID,
                LANVEMEX.Data.DataConst.GetConsolePosition(nModulePos, nLayer),
                nTargetUnitID);
        }

        private LANVEMEX.Data.ConsoleChInfo GetConsoleChInfo(int nModulePos, int nLayer)
        {
            return LANVEMEX.Data.DataStatic.GetConsoleChInfo(
                this.ConsoleID,
                LANVEMEX.Data.DataConst.GetConsolePosition(nModulePos, nLayer));
        }

        /// <summary>
        /// Fader status is read from the dynamic data store for the same console position.
        /// </summary>
        private LANVEMEX.Data.ConsoleFaderStatusObj GetConsoleFaderStatusObj(int nModulePos, int nLayer)
        {
            return LANVEMEX.Data.DataDynamic.GetConsoleFaderStatusObj(
                this.ConsoleID,
                LANVEMEX.Data.DataConst.GetConsolePosition(nModulePos, nLayer));
        }

        private void BindConsoleFaderObjects(IConsoleModule module, int nFaderLayerNo)
        {
            LANVEMEX.Data.ConsoleChInfo cci = this.GetConsoleChInfo(module.ModulePos, nFaderLayerNo);

            this.BindConsoleFaderObjects(cci, module, nFaderLayerNo);
        }

        /// <summary>
        /// The dictionary entry is replaced even when the lookup returned null, but the module is
        /// rebound only when the status, the info and its assignment are all present; otherwise it
        /// keeps its previous binding.
        /// </summary>
        private void BindConsoleFaderObjects(LANVEMEX.Data.ConsoleChInfo cci, IConsoleModule module, int nFaderLayerNo)
        {
            this.m_dicConsoleChInfo[module.ModulePos] = cci;
            LANVEMEX.Data.ConsoleFaderStatusObj cfso = this.GetConsoleFaderStatusObj(module.ModulePos, nFaderLayerNo);

            if (cfso != null && cci != null && cci.CCA != null)
            {
                module.BindConsoleFaderObj(cci, cfso);
            }
        }

        private void BindConsoleFaderObjects(int nFaderLayerNo)
        {
            // While inactive nothing is rebound; RefreshConsole, layer selection and the timer all
            // pass through this check.
            if (this.m_bActive)
                foreach (IConsoleModule module in this.m_listConsoleModule)
                {
                    this.BindConsoleFaderObjects(module, nFaderLayerNo);
                }
        }

        private void CreateConsoleChannelSettingWindow(int nModulePos)
        {
            // The setting window works on the layer checked on the panel, not on FaderLayer.
            int nConsolePos = LANVEMEX.Data.DataConst.GetConsolePosition(nModulePos, this.SelectedSettingLayer);
            LANVEMEX.Data.ConsoleChInfo cci = LANVEMEX.Data.DataStatic.GetConsoleChInfo(
                    this.ConsoleID,
                    nConsolePos);

            LANVEMEX.Data.UnitIDType nCurrentUnitID = LANVEMEX.Data.UnitIDType.NONE;
            // With no info or no assignment, the delegate is told that the position currently has
            // no unit (NONE).
            if (cci != null && cci.CCA != null)
                nCurrentUnitID = cci.CCA.TargetUnitID;

            // The delegate receives the console position and the current unit; only a true return
            // triggers a rebind.
            bool bOK = this.m_dlgConsoleChannelSetting(
                nConsolePos,
                nCurrentUnitID);

            if (bOK)
            {
                // Reads the info again after the delegate returns so that the new assignment is
                // picked up, then rebinds only the module at this position.
                cci = this.GetConsoleChInfo(
                    nModulePos,
                    this.SelectedSettingLayer);
                if (cci != null)
                {
                    Func<IConsoleModule> findModule = () =>
                    {
                        foreach (IConsoleModule module in this.m_listConsoleModule)
                            if (module.ModulePos == nModulePos)
                                return module;

                        return null;
                    };

                    this.BindConsoleFaderObjects(
                        cci,
                        findModule(),
                        this.SelectedSettingLayer);
                }
            }
        }

        /// <summary>
        /// 監聽面板綁定切換Layer
        /// </summary>
        /// <param name="bindPath">欲綁定之屬性路徑</param>
        /// <param name="bindSource">欲綁定之來源</param>
        public void BindFaderLayer(string bindPath, object bindSource)
        {
            // TwoWay with NotifyOnTargetUpdated means source changes raise TargetUpdated on this
            // panel, which schedules the delayed rebind; calling this again replaces the earlier
            // binding.
            Binding bind = new Binding(bindPath);
            bind.Source = bindSource;
            bind.Mode = BindingMode.TwoWay;
            bind.NotifyOnTargetUpdated = true;
            this.SetBinding(FaderLayerProperty, bind);
        }

        /// <summary>
        /// 重新顯示當前角色與模式下對應之物件
        /// </summary>
        public void RefreshConsole()
        {
            // Visible layer buttons mean setting mode, which shows the checked layer; otherwise
            // the live FaderLayer is shown.
            if (this.m_stackLayer.Visibility == Visibility.Visible)
                this.BindConsoleFaderObjects(this.SelectedSettingLayer);
            else
                this.BindConsoleFaderObjects(this.FaderLayer);
        }

        public void Activate()
        {
            // Pairs with Inactivate: the flag re-enables layer rebinds, and the handler resumes
            // listening to FaderLayer updates.
            this.m_bActive = true;
            this.TargetUpdated += ConsoleViewPanel_TargetUpdated;
        }

        public void Inactivate()
        {
            // Stops layer rebinds and FaderLayer listening; a timer that has already started still
            // calls OnFaderLayerChange, which then raises LevelMonitorFaderLayerChanged but binds
            // nothing.
            this.m_bActive = false;
            this.TargetUpdated -= ConsoleViewPanel_TargetUpdated;
        }
    }
}
