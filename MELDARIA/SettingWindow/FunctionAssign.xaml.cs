/*
 * Edits one function assignment (its function, parameter, position and name) held in a
 * FunctionInfo, as a WPF user control. The constructor binds three int dependency properties and
 * the buttons and name box to FunctionInfo. Changing the function resets the parameter, position
 * and name through InitFunctionInfo and updates which buttons show. Changing the parameter renames
 * MemoryChange and FaderLayer entries. The buttons open popup menus that get the current value and
 * a FunctionInfo setter to write the choice back. m_bDefault stays true until construction ends,
 * so the first binding transfers do not reset the stored values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// FunctionAssign.xaml の相互作用ロジック
    /// </summary>
    public partial class FunctionAssign : UserControl
    {
        /// <summary>
        /// コントロールが属するコンソールID
        /// </summary>
        public ConsoleIDType ConsoleID { get; private set; }
        /// <summary>
        /// CFSFunction情報
        /// </summary>
        public FunctionInfo FunctionInfo { get; private set; }

        /// <summary>
        /// Stays true while the constructor sets up the bindings. While it is true,
        /// OnFunctionTypeChanged and OnParameterTypeChanged skip reinitialization, so the first
        /// transfer of saved values does not replace the parameter, position and name with
        /// defaults.
        /// </summary>
        private bool m_bDefault = true;
        /// <summary>
        /// 他のコンソールで設定された重複有効Functionが存在するかどうか
        /// </summary>
        private Func<CFSFunction, bool> m_dlgIsEnableOverlapFunctionOnThisConsole;
        /// <summary>
        /// 特定のFadrerLayerに対して他機能から呼び出されているかどうか
        /// </summary>
        private Func<ConsoleIDType, int, int, bool> m_dlgIsEnableFaderLayerCallFromOtherFunctionSW;

        /// <summary>
        /// Registers the three int dependency properties, each with its own change callback. Any
        /// exception is logged, not rethrown.
        /// </summary>
        static FunctionAssign()
        {
            try
            {
                FrameworkPropertyMetadata md1 = new FrameworkPropertyMetadata(new
                     PropertyChangedCallback(OnFunctionTypeChanged));
                FunctionTypeProperty = DependencyProperty.Register("FunctionType",
                    typeof(int), typeof(FunctionAssign), md1);
                FrameworkPropertyMetadata md2 = new FrameworkPropertyMetadata(new
                     PropertyChangedCallback(OnParameterTypeChanged));
                ParameterTypeProperty = DependencyProperty.Register("ParameterType",
                    typeof(int), typeof(FunctionAssign), md2);
                FrameworkPropertyMetadata md3 = new FrameworkPropertyMetadata(new
                     PropertyChangedCallback(OnPositionTypeChanged));
                PositionTypeProperty = DependencyProperty.Register("PositionType",
                    typeof(int), typeof(FunctionAssign), md3);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="fi"></param>
        /// <param name="dlgIsEnableOverlapFunctionOnThisConsole"></param>
        /// <param name="dlgIsEnableFaderLayerCallFromOtherFunctionSW"></param>
        public FunctionAssign(ConsoleIDType nConsoleID, FunctionInfo fi, Func<CFSFunction, bool> dlgIsEnableOverlapFunctionOnThisConsole, Func<ConsoleIDType, int, int, bool> dlgIsEnableFaderLayerCallFromOtherFunctionSW)
        {
            // Must run before the bindings below, because m_btnFunction, m_btnParameter,
            // m_btnPosition and m_edtName are set up from the XAML here.
            InitializeComponent();

            this.ConsoleID = nConsoleID;
            this.FunctionInfo = fi;
            m_dlgIsEnableOverlapFunctionOnThisConsole = dlgIsEnableOverlapFunctionOnThisConsole;
            m_dlgIsEnableFaderLayerCallFromOtherFunctionSW = dlgIsEnableFaderLayerCallFromOtherFunctionSW;

            // 各コントロールにバインド開始
            // 自分のデータコンテキストはFunctionInfoにして
            this.DataContext = FunctionInfo;

            // FunctionTypeProperty is an int, so the CFSFunction value goes through
            // CFSFunctionToInt32Converter. Any later change of Function then calls
            // OnFunctionTypeChanged.
            Binding bindFT = new Binding("Function");
            bindFT.Source = this.FunctionInfo;
            bindFT.Converter = new CFSFunctionToInt32Converter();
            this.SetBinding(FunctionTypeProperty, bindFT);

            // Parameter and Position are bound without a converter; changes to them call
            // OnParameterTypeChanged and OnPositionTypeChanged.
            Binding bindPT = new Binding("Parameter");
            bindPT.Source = this.FunctionInfo;
            this.SetBinding(ParameterTypeProperty, bindPT);

            Binding bindST = new Binding("Position");
            bindST.Source = this.FunctionInfo;
            this.SetBinding(PositionTypeProperty, bindST);

            Binding bindFB = new Binding("FunctionText");
            bindFB.Source = this.FunctionInfo;
            // NotifyOnTargetUpdated makes the binding raise TargetUpdated on the target whenever
            // it pushes a new source value. m_edtName_TargetUpdated is the handler in this class
            // for that event on the name box.
            bindFB.NotifyOnTargetUpdated = true;
            m_btnFunction.SetBinding(Button.ContentProperty, bindFB);

            Binding bindPB = new Binding("ParameterText");
            bindPB.Source = this.FunctionInfo;
            bindPB.NotifyOnTargetUpdated = true;
            m_btnParameter.SetBinding(Button.ContentProperty, bindPB);

            Binding bindSB = new Binding("PositionText");
            bindSB.Source = this.FunctionInfo;
            bindSB.NotifyOnTargetUpdated = true;
            m_btnPosition.SetBinding(Button.ContentProperty, bindSB);

            Binding bindNB = new Binding("Name");
            bindNB.Source = this.FunctionInfo;
            bindNB.NotifyOnTargetUpdated = true;
            m_edtName.SetBinding(TextBox.TextProperty, bindNB);
            // 各コントロールにバインド終了

            ShowOrHideControls();

            // From here on, a change of Function resets the dependent values, and a change of
            // Parameter renames MemoryChange and FaderLayer entries.
            m_bDefault = false;
        }

        /// <summary>
        /// One handler for all three buttons. It may first refuse the change, then opens the menu
        /// that fits the button clicked.
        /// </summary>
        void m_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (btn != null)
                {
                    if (btn == m_btnFunction || btn == m_btnParameter)
                    {
                        // The guard covers only the Function and Parameter buttons, and only when
                        // the current function is FaderLayer; the Position button never goes
                        // through it.
                        if(FunctionInfo.Function == CFSFunction.FaderLayer) // FaderLayerがフェーダー呼び出し
                        {
                            // フェーダーレイヤを呼び出すか
                            bool isUseFaderLayer = DataStatic.IsUseFaderLayerRecallInMemorySetting(this.ConsoleID, FunctionInfo.Parameter);
                            // 他を呼び出しているか
                            bool isUseFaderLayerCallOtherFunction = m_dlgIsEnableFaderLayerCallFromOtherFunctionSW(this.ConsoleID, FunctionInfo.Parameter, FunctionInfo.No);
                            // The change is blocked only when a memory setting recalls this fader
                            // layer and no other function switch also calls it. For example, if
                            // another switch calls the same layer, the delegate returns true and
                            // the menu opens as usual.
                            if (isUseFaderLayer && !isUseFaderLayerCallOtherFunction)
                            {
                                string strErr = Properties.Resources.MES_UNCHANGEABLE_FADERLAYERRECALL;
                                MessageBox.Show(strErr, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }
                    }

                    if (btn == m_btnFunction)
                    {
                        // The menu gets the current function and FunctionInfo.SetFunctionType to
                        // write the choice back. It also gets the overlap delegate, so it can
                        // consult other consoles' assignments.
                        SetupButtonContextMenu(m_btnFunction, new CFSFunctionTypeMenu(
                            FunctionInfo.Function, FunctionInfo.SetFunctionType, ConsoleID, m_dlgIsEnableOverlapFunctionOnThisConsole));
                    }
                    else if (btn == m_btnParameter)
                    {
                        SetupButtonContextMenu(m_btnParameter, new CFSParameterMenu(FunctionInfo.Function,
                            FunctionInfo.Parameter, FunctionInfo.SetParameter, ConsoleID));
                    }
                    else if (btn == m_btnPosition)
                    {
                        SetupButtonContextMenu(m_btnPosition, new CFSPositionMenu(
                            FunctionInfo.Function, FunctionInfo.Position, FunctionInfo.SetPosition, ConsoleID));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region イベント処理
        /// <summary>
        /// During construction only the control visibility is refreshed. After that, a function
        /// change first resets parameter, position and name, and then refreshes visibility.
        /// </summary>
        private static void OnFunctionTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FunctionAssign c = d as FunctionAssign;
            if (c != null)
            {
                if (!c.m_bDefault)
                {
                    c.InitFunctionInfo();
                }
                // 利用可能な機能名に変更されていた場合，コントロールの表示・非表示も変更
                c.ShowOrHideControls();
            }
        }

        private static void OnParameterTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FunctionAssign c = d as FunctionAssign;
            if (c != null)
            {
                // Only MemoryChange and FaderLayer carry the parameter in their name, so other functions keep
                // their name when the parameter changes.
                if (c.FunctionInfo.Function == CFSFunction.MemoryChange || c.FunctionInfo.Function == CFSFunction.FaderLayer)
                {
                    // InitFunctionInfo also ends by calling InitFunctionInfoName, so a function
                    // change renames the entry without relying on this path.
                    if (!c.m_bDefault)
                    {
                        // 名前を変更
                        c.InitFunctionInfoName();
                    }
                }
            }
        }

        private static void OnPositionTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                FunctionAssign c = d as FunctionAssign;
                if (c != null)
                {
                    CFSFunction nFunction = c.FunctionInfo.Function;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        /// <summary>
        /// コントロールが対象とするFUNCTION種別(CFSFUNCTION)
        /// </summary>
        public int FunctionType
        {
            get
            {
                // The value is read back as a boxed int and unboxed through Convert.ToInt32.
                return Convert.ToInt32(this.GetValue(FunctionTypeProperty));
            }
            set
            {
                this.SetValue(FunctionTypeProperty, value);
            }
        }
        /// <summary>
        /// パラメータ値
        /// </summary>
        public int ParameterType
        {
            get
            {
                return Convert.ToInt32(this.GetValue(ParameterTypeProperty));
            }
            set
            {
                this.SetValue(ParameterTypeProperty, value);
            }
        }
        /// <summary>
        /// 転送情報
        /// </summary>
        public int PositionType
        {
            get
            {
                return Convert.ToInt32(this.GetValue(PositionTypeProperty));
            }
            set
            {
                this.SetValue(PositionTypeProperty, value);
            }
        }

        /// <summary>
        /// FunctionType,ParameterType,PositionTypeの各依存プロパティへの登録
        /// </summary>
        public static readonly DependencyProperty FunctionTypeProperty;
        public static readonly DependencyProperty ParameterTypeProperty;
        public static readonly DependencyProperty PositionTypeProperty;

        /// <summary>
        /// The menu is opened in code just below the button, not by right-click. Clearing
        /// btn.ContextMenu after IsOpen detaches the menu from the button, so a later right-click
        /// on the button has no menu to show.
        /// </summary>
        private void SetupButtonContextMenu(Button btn, ContextMenu menu)
        {
            btn.ContextMenu = menu;
            btn.ContextMenu.FontSize = 11;
            btn.ContextMenu.PlacementTarget = btn;
            btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            btn.ContextMenu.IsOpen = true;
            btn.ContextMenu = null;
        }

        /// <summary>
        /// UIElement の表示化
        /// </summary>
        /// <param name="element"></param>
        /// <param name="objParent"></param>
        private static void ShowUIElement(FrameworkElement element, object objParent)
        {
            // It toggles the element's parent panel, not the element itself, and only when that
            // wrapper is not visible. IsVisible is also false while an ancestor is hidden.
            // objParent is only checked to be a Panel; it is not compared with the wrapper's real
            // parent.
            Panel wrap = element.Parent as Panel;
            if(wrap != null)
            {
                if(!wrap.IsVisible)
                {
                    Panel parent = objParent as Panel;
                    if(parent != null)
                    {
                        wrap.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// UIElement の非表示化
        /// </summary>
        /// <param name="element"></param>
        private static void HideUIElement(FrameworkElement element)
        {
            // Hidden, not Collapsed, keeps the wrapper's layout space, so the other controls do
            // not shift when a button disappears.
            Panel wrap = element.Parent as Panel;
            if (wrap != null)
            {
                Panel parent = wrap.Parent as Panel;
                if (parent != null)
                {
                    wrap.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 機能に併せて表示・非表示を切り替える
        /// </summary>
        private void ShowOrHideControls()
        {
            // Both optional buttons are hidden first and then shown again only if the current
            // function allows them. So switching to a function without a parameter or position
            // leaves those buttons hidden.
            HideUIElement(m_btnParameter);
            HideUIElement(m_btnPosition);
            if (FunctionInfo.IsSelectableParameter())
            {
                ShowUIElement(m_btnParameter, this.Content);
            }
            if (FunctionInfo.IsSelectablePosition())
            {
                ShowUIElement(m_btnPosition, this.Content);
            }
        }
        /// <summary>
        /// FunctionInfoを初期化する
        /// </summary>
        public void InitFunctionInfo()
        {
            // MemoryChange and FaderLayer take a number starting at 1; every other function takes parameter 0.
            switch (this.FunctionInfo.Function)
            {
                case CFSFunction.MemoryChange:
                    this.FunctionInfo.Parameter = 1;
                    break;
                case CFSFunction.FaderLayer:
                    this.FunctionInfo.Parameter = 1;
                    break;
                default:
                    this.FunctionInfo.Parameter = 0;
                    break;
            }

            // For FUNCTIONCLEAR, if no unit has a CFL48 or CFX96 card, nNo stays -1 and Position
            // keeps its previous value.
            int nNo = -1;
            switch (this.FunctionInfo.Function)
            {
                case CFSFunction.FUNCTIONCLEAR:
                    {
                        // 見つからなければ-1を返す
                        Func<Dictionary<PhysicalNo, LANVEMEXCard>, int> slotPhysicalNo = (dicLANVEMEXCard) =>
                        {
                            // CFL48Vや，CFX96Vの場所を見つけて，物理番号を求める
                            foreach (var id in DataConst.SlotEnumeration())
                            {
                                // The dictionary indexer throws KeyNotFoundException if a slot
                                // from SlotEnumeration is missing from the unit's physical info;
                                // the exception propagates out of InitFunctionInfo.
                                var c = dicLANVEMEXCard[id];
                                // The first matching slot in enumeration order wins, even if the
                                // unit has more than one CFL48 or CFX96 card.
                                if (c == LANVEMEXCard.CFL48 || c == LANVEMEXCard.CFX96)
                                {
                                    return (int)id;
                                }
                            }
                            return -1;
                        };

                        // Units are searched in enumeration order and the first one with a match
                        // decides. Position counts across all units: for example, slot 3 on unit 2
                        // gives 3 + (2 - 1) * 8 = 11, and slot 3 on unit 1 gives 3.
                        foreach (UnitIDType unitNo in DataConst.UnitIDEnumeration())
                        {
                            var physicalDic = DataConfig.GetDB(unitNo).GetPhysicalInfo();
                            nNo = slotPhysicalNo(physicalDic);
                            // 見つけて発見した場合
                            if(nNo != -1)
                            {
                                // 物理番号の全台通しを使って，Positionを決める
                                this.FunctionInfo.Position = nNo + (((int)unitNo - 1) * 8);
                                break;
                            }
                        }
                    }
                    break;
                default:
                    this.FunctionInfo.Position = 1;
                    break;
            }
            // The name is built last because, for MemoryChange and FaderLayer, it includes the
            // Parameter just reset above. For example, a new MemoryChange becomes its function
            // string followed by 1.
            InitFunctionInfoName();
        }

        /// <summary>
        /// FunctionInfoの名前を初期化
        /// </summary>
        public void InitFunctionInfoName()
        {
            switch (this.FunctionInfo.Function)
            {
                case CFSFunction.MemoryChange:
                case CFSFunction.FaderLayer:
                    // The parameter is appended as a number to the function string, so parameter 3
                    // gives the function string followed by 3.
                    this.FunctionInfo.Name = DataConst.GetCFSFunctionString(this.FunctionInfo.Function) + this.FunctionInfo.Parameter;
                    break;
                default:
                    this.FunctionInfo.Name = DataConst.GetCFSFunctionString(this.FunctionInfo.Function);
                    break;
            }
        }

        private void m_edtName_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Runs when the Name binding writes a new value into the box, such as after a
                // function change. Selecting all lets the user's first keystroke replace the
                // generated name.
                m_edtName.SelectAll();
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_edtName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selecting again on focus loss keeps the whole name highlighted when the user
                // comes back to the box.
                m_edtName.SelectAll();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
