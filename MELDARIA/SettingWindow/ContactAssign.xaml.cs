/*
 * Edits the assignment of one contact on a card: its function, parameter, control, position and
 * selection, all held in ContactInfo. The constructor binds four ContactInfo values one way into
 * Int32 dependency properties and binds five text values to the Content of five buttons. When a
 * dependency property changes, its static callback raises a bubbling routed event for parent
 * elements, filtered by the current function. A Function change also resets the other fields
 * through InitContactInfo and recomputes which buttons are shown. Clicking a button builds a menu
 * that writes the chosen value back through a ContactInfo setter delegate. m_bDefault stays true
 * until the constructor ends, so FunctionType changes caused by the initial bindings do not reset
 * the stored values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

using MELDARIA.LANVEMEX.Data;

using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    ///  接点機能割当ユーザーコントロールクラス
    /// </summary>
    public partial class ContactAssign : UserControl
    {
        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nUnitID"></param>
        /// <param name="nPhysicalNo"></param>
        /// <param name="bOutput"></param>
        /// <param name="ci"></param>
        public ContactAssign(UnitIDType nUnitID, PhysicalNo nPhysicalNo, bool bOutput, ContactInfo ci)
        {
            // Must run first: the m_btn fields it creates are used by the button bindings and by
            // ShowOrHideControls further down.
            InitializeComponent();

            UnitID = nUnitID;
            PhysicalNo = nPhysicalNo;
            this.bOutput = bOutput;
            // ContactInfo is stored before any binding is built, since every binding below names
            // it as its explicit Source.
            ContactInfo = ci;

            // コンテクスト設定
            this.DataContext = ContactInfo;

            #region Bind to Model

            //*****************
            // モデルの更新値→ビューに伝達
            //*****************

            // Function
            Binding funcBind = new Binding("Function");
            funcBind.Source = ContactInfo;
            // 変換型を設定
            funcBind.Converter = new CCFunctionToInt32Converter();
            // No Mode is given, and the dependency property is not registered to bind two-way by
            // default, so this binding runs one way, from ContactInfo to the control.
            SetBinding(FunctionTypeProperty, funcBind);

            // Control
            Binding ctrlBind = new Binding("Control");
            ctrlBind.Source = ContactInfo;
            // Control, Position and Selection are bound with no converter, so their source values
            // go straight into the Int32 dependency properties.
            SetBinding(ControlTypeProperty, ctrlBind);

            // Position
            Binding posBind = new Binding("Position");
            posBind.Source = ContactInfo;
            SetBinding(PositionTypeProperty, posBind);

            //Selection
            Binding selBind = new Binding("Selection");
            selBind.Source = ContactInfo;
            SetBinding(SelectionTypeProperty, selBind);

            // ボタンの表示文字列の設定

            // Function
            Binding funcButtonBind = new Binding("FunctionText");
            funcButtonBind.Source = ContactInfo;
            // NotifyOnTargetUpdated makes the button raise TargetUpdated each time a new text is
            // moved into its Content.
            funcButtonBind.NotifyOnTargetUpdated = true;
            m_btnFunction.SetBinding(ContentProperty, funcButtonBind);

            // Parameter
            Binding paraButtonBind = new Binding("ParameterText");
            paraButtonBind.Source = ContactInfo;
            paraButtonBind.NotifyOnTargetUpdated = true;
            m_btnParameter.SetBinding(ContentProperty, paraButtonBind);

            // Control
            Binding ctrlButtonBind = new Binding("ControlText");
            ctrlButtonBind.Source = ContactInfo;
            ctrlButtonBind.NotifyOnTargetUpdated = true;
            m_btnControl.SetBinding(ContentProperty, ctrlButtonBind);

            // Position
            Binding posButtonBind = new Binding("PositionText");
            posButtonBind.Source = ContactInfo;
            posButtonBind.NotifyOnTargetUpdated = true;
            m_btnPosition.SetBinding(ContentProperty, posButtonBind);

            // Selection
            Binding selButtonBind = new Binding("SelectionText");
            selButtonBind.Source = ContactInfo;
            selButtonBind.NotifyOnTargetUpdated = true;
            m_btnSelection.SetBinding(ContentProperty, selButtonBind);

            #endregion

            // Sets the first visibility of the four optional buttons before the control is
            // displayed. The Function button is not part of this logic and stays visible.
            ShowOrHideControls();

            // Cleared only after every binding is in place. Any FunctionType change from the first
            // transfer therefore skips InitContactInfo and keeps the saved Parameter, Control,
            // Position and Selection.
            m_bDefault = false;
        }
        /// <summary>
        /// Runs once per type, before any instance exists, so the static event and property fields
        /// are set before the instance constructor calls SetBinding with them.
        /// </summary>
        static ContactAssign()
        {
            #region Dependency

            #region RoutedEvent

            // Bubble routing lets handlers on any ancestor element receive these events, with
            // Source set to the ContactAssign that raised them.
            FunctionChangedEvent =
                EventManager.RegisterRoutedEvent("FunctionChanged",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContactAssign));

            ControlChangedEvent =
                EventManager.RegisterRoutedEvent("ControlChanged",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContactAssign));

            PositionChangedEvent =
                EventManager.RegisterRoutedEvent("PositionChanged",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContactAssign));

            SelectionChangedEvent =
               EventManager.RegisterRoutedEvent("SelectionChanged",
               RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContactAssign));

            #endregion

            // Registration failures are only logged here, not rethrown, so the type initializer
            // still completes.
            try {

                #region DependencyProperty

                // FunctionそのものはDPに入れられないので、Int32 
                FrameworkPropertyMetadata fpFunction = new FrameworkPropertyMetadata(OnFunctionTypeChanged);
                FunctionTypeProperty = DependencyProperty.Register(
                    "FunctionType",
                    typeof(System.Int32),
                    typeof(ContactAssign),
                    fpFunction);

                FrameworkPropertyMetadata fpControl = new FrameworkPropertyMetadata(OnControlTypeChanged);
                ControlTypeProperty = DependencyProperty.Register(
                    "ControlType",
                    typeof(System.Int32),
                    typeof(ContactAssign),
                    fpControl);

                FrameworkPropertyMetadata fpPosition= new FrameworkPropertyMetadata(OnPositionTypeChanged);
                PositionTypeProperty = DependencyProperty.Register(
                    "PositionType",
                    typeof(System.Int32),
                    typeof(ContactAssign),
                    fpPosition);

                FrameworkPropertyMetadata fpSelection = new FrameworkPropertyMetadata(OnSelectionTypeChanged);
                SelectionTypeProperty = DependencyProperty.Register(
                    "SelectionType",
                    typeof(System.Int32),
                    typeof(ContactAssign),
                    fpSelection);
                #endregion

            }
            catch (Exception e) {
                LoggingHelper.ErrorLog(e);
            }

            #endregion
        }
        #endregion

        #region Fields
        // UnitID
        public UnitIDType UnitID { get; private set; }
        // PhysicalNo(No.～No.)
        public PhysicalNo PhysicalNo { get; private set; }
        // 入出力
        public bool bOutput { get; private set; }
        #endregion

        #region Properties
        // D2Kカード種別
        public LANVEMEXCard LANVEMEXCard
        {
            get {
                // Physical info is fetched again on every read. The dictionary indexer throws
                // KeyNotFoundException if this PhysicalNo has no entry.
                Dictionary<PhysicalNo, LANVEMEXCard> dicLANVEMEXCard = DataConfig.GetDB(UnitID).GetPhysicalInfo();
                LANVEMEXCard card = dicLANVEMEXCard[PhysicalNo];
                return card;
            }
        }

        // 接点情報クラス
        public ContactInfo ContactInfo { get; private set; }

        // ラストか
        public bool bLast
        {
             get {
                // bLast is true only for the final contact of a card: No 8 on either 8-contact
                // card, and on the 24-contact card No 24 for inputs or No 16 for outputs. Every
                // other card gives false.
                switch (LANVEMEXCard) {
                    case LANVEMEXCard.D_981:
                    case LANVEMEXCard.D_984VC:
                        if (ContactInfo.No == 8) {
                            return true;
                        }
                        break;
                    // Example: on a D_983 card, input contact 24 gives true, and output contact 24
                    // gives false because outputs end at 16.
                    case LANVEMEXCard.D_983:
                        if (!bOutput) {
                            if (ContactInfo.No == 24) {
                                return true;
                            }
                        }
                        else {
                            if (ContactInfo.No == 16) {
                                return true;
                            }
                        }
                        break;
                }
                return false;
            }
        }

        /* 各プロパティ→ビュー値送り用 */

        // Function
        public Int32 FunctionType
        {
            // GetValue returns a boxed Int32, and Convert.ToInt32 unboxes it to give the property
            // value.
            get { return Convert.ToInt32(GetValue(FunctionTypeProperty)); }
            set { SetValue(FunctionTypeProperty, value); }
        }

        // Control
        public Int32 ControlType
        {
            get { return Convert.ToInt32(GetValue(ControlTypeProperty)); }
            set { SetValue(ControlTypeProperty, value); }
        }

        // Position
        public Int32 PositionType
        {
            get { return Convert.ToInt32(GetValue(PositionTypeProperty)); }
            set { SetValue(PositionTypeProperty, value); }
        }

        // Selection
        public Int32 SelectionType
        {
            get { return Convert.ToInt32(GetValue(SelectionTypeProperty)); }
            set { SetValue(SelectionTypeProperty, value); }
        }
        #endregion

        #region Events
        // Function変更ハンドラ
        private static void OnFunctionTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try {
                ContactAssign dlg = d as ContactAssign;
                if (dlg != null)  {
                    // 初期化時以外
                    if (!dlg.m_bDefault) {
                        // ContactInfoの初期化
                        dlg.InitContactInfo();
                    }
                    // ルーテットイベント
                    dlg.RaiseEvent(
                        new RoutedEventArgs()
                        {
                            RoutedEvent = FunctionChangedEvent,
                            Source = dlg
                        }
                    );
                    // Visibility is recomputed after the event handlers have run, using the
                    // IsSelectable results for the new function.
                    dlg.ShowOrHideControls();
                }
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
            }
        }

        // Control変更ハンドラ
        private static void OnControlTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unlike the other three change handlers, this one has no try/catch, so an exception
            // from ContactInfo or from a ControlChanged handler reaches whoever set the value.
            ContactAssign dlg = d as ContactAssign;
            if (dlg != null)
            {
                // ControlChanged is raised only under OF_ConsoleSwitch; Control changes under other
                // functions do not bubble.
                if (dlg.ContactInfo.Function == CCFunction.OF_ConsoleSwitch)
                {
                    dlg.RaiseEvent(
                        new RoutedEventArgs()
                        {
                            RoutedEvent = ControlChangedEvent,
                            Source = dlg
                        }
                    );
                }
            }
        }

        // Position変更ハンドラ
        private static void OnPositionTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try {
                ContactAssign dlg = d as ContactAssign;
                if (dlg != null) {
                    // PositionChanged is raised only for the channel functions and OF_ConsoleSwitch;
                    // SelectionChanged below uses a smaller set.
                    if (dlg.ContactInfo.Function == CCFunction.IF_VolumeUp ||
                        dlg.ContactInfo.Function == CCFunction.IF_VolumeDown ||
                        dlg.ContactInfo.Function == CCFunction.IF_ChannelOnOff ||
                        dlg.ContactInfo.Function == CCFunction.OF_ChannelOnOff ||
                        dlg.ContactInfo.Function == CCFunction.OF_ConsoleSwitch) {
                        dlg.RaiseEvent(
                            new RoutedEventArgs() {
                                RoutedEvent = PositionChangedEvent,
                                Source = dlg
                            }
                        );
                    }
                }
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
            }
        }

        // Selection変更ハンドラ
        private static void OnSelectionTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try {
                ContactAssign dlg = d as ContactAssign;
                if (dlg != null) {
                    // Selection changes bubble only for IF_VolumeUp, IF_VolumeDown and
                    // OF_ConsoleSwitch.
                    if (dlg.ContactInfo.Function == CCFunction.IF_VolumeUp ||
                        dlg.ContactInfo.Function == CCFunction.IF_VolumeDown ||
                        dlg.ContactInfo.Function == CCFunction.OF_ConsoleSwitch) {
                        dlg.RaiseEvent(
                            new RoutedEventArgs() {
                                RoutedEvent = SelectionChangedEvent,
                                Source = dlg
                            }
                        );
                    }
                }
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
            }
        }
        #endregion

        #region EventHandler
        // ボタン押下時
        private void m_btn_Click(object sender, RoutedEventArgs e)
        {
            try {
                // One handler serves all five buttons and picks the menu by comparing the sender
                // reference with each button field.
                Button btn = sender as Button;

                if (btn != null) {
                    // Function
                    if (btn == m_btnFunction) {
                        // メニュー設定
                        SetupButtonContextMenu(m_btnFunction, new FunctionTypeMenu(
                            ContactInfo.Function,
                            ContactInfo.SetFunctionType,
                            bOutput,
                            bLast,
                            UnitID));
                    }
                    // Parameter
                    else if (btn == m_btnParameter) {
                        // メニュー設定
                        SetupButtonContextMenu(m_btnParameter, new ParameterMenu(
                            ContactInfo.Function,
                            ContactInfo.Parameter,
                            ContactInfo.SetParameter,
                            LANVEMEXCard));
                    }
                    // Control
                    else if (btn == m_btnControl) {
                        // メニュー設定
                        SetupButtonContextMenu(m_btnControl, new ControlMenu(
                            ContactInfo.Function,
                            ContactInfo.Control,
                            ContactInfo.SetControl));
                    }
                    // Position
                    else if (btn == m_btnPosition) {
                        // メニュー設定
                        SetupButtonContextMenu(m_btnPosition, new PositionMenu(
                            ContactInfo.Function,
                            ContactInfo.Position,
                            ContactInfo.SetPosition,
                            UnitID));
                    }
                    // Selection
                    else if (btn == m_btnSelection) {
                        // メニュー設定
                        SetupButtonContextMenu(m_btnSelection, new SelectionMenu(
                            ContactInfo.Function,
                            ContactInfo.Selection,
                            ContactInfo.SetSelection,
                            UnitID, (CHAREA)ContactInfo.Position));
                    }
                }
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
            }
        }
        #endregion

        #region Method
        // ボタン、切替メニュー間のバインディング設定
        private void SetupButtonContextMenu(Button btn, ContextMenu menu)
        {
            // メニュー設定
            btn.ContextMenu = menu;
            // PlacementTarget and Placement are set by hand because the menu is opened in code on
            // a left click, not by the usual right click.
            btn.ContextMenu.FontSize = 11;
            btn.ContextMenu.PlacementTarget = btn;
            btn.ContextMenu.Placement = PlacementMode.Bottom;
            btn.ContextMenu.IsOpen = true;
            // The button's ContextMenu is cleared right after the menu opens. The button holds no
            // menu between clicks, and each click builds a new one from the current ContactInfo.
            btn.ContextMenu = null;
        }

        // 表示処理
        private static void ShowUIElement(FrameworkElement element, object objParent)
        {
            // elementの親が表示されていなければ
            Panel spChild = element.Parent as Panel;
            // Acts on the element's parent Panel, not on the element itself. Nothing changes if
            // the parent is not a Panel, is already visible, or objParent is not a Panel.
            if (spChild != null) {
                // IsVisible is false while the control is not yet in a displayed tree, so during
                // construction this check passes whenever the parent is a Panel.
                if (spChild.IsVisible == false) {
                    // 親コントロールの表示なら
                    Panel spParent = objParent as Panel;
                    if (spParent != null) {
                        // 指定コントロールを表示する
                        spChild.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        // 非表示処理
        private static void HideUIElement(FrameworkElement element)
        {
            // UIElementの親が取得できたら
            Panel spChild = element.Parent as Panel;
            // The parent Panel is hidden only if it sits inside another Panel. With Hidden the
            // panel keeps its layout space, so the remaining buttons do not shift.
            if (spChild != null) {
                // 孫のコントロールの親が取得できたら
                Panel spParent = spChild.Parent as Panel;
                if (spParent != null) {
                    // コントロールを非表示にセットする。
                    // ※Collapsedと異なりコントロールは存在するが表示されなくなる。
                    spChild.Visibility = Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// 表示・非表示処理を行う
        /// </summary>
        private void ShowOrHideControls()
        {
            // 全コントロールを埋める
            HideUIElement(m_btnParameter);
            // All four are hidden first and then shown again case by case, so the result never
            // depends on what was visible before.
            HideUIElement(m_btnControl);
            HideUIElement(m_btnPosition);
            HideUIElement(m_btnSelection);

            // Parameter
            if (ContactInfo.IsSelectableParameter())
                ShowUIElement(m_btnParameter, this.Content);

            // Control
            if (ContactInfo.IsSelectableControl())
                ShowUIElement(m_btnControl, this.Content);

            // Position
            if (ContactInfo.IsSelectablePosition())
                ShowUIElement(m_btnPosition, this.Content);

            // Selection
            if (ContactInfo.IsSelectableSelection())
                ShowUIElement(m_btnSelection, this.Content);
        }

        /// <summary>
        /// 機能切替に伴い接点情報構造体を初期化する
        /// </summary>
        public void InitContactInfo()
        {
            // The Parameter default per function: 1 for IF_Memory, OF_Memory,
            // OF_ThroughOut and OF_ErrorStatus, 0 for the rest listed. A function not listed keeps its old
            // Parameter.
            switch (ContactInfo.Function) {
                case CCFunction.None:
                case CCFunction.IF_VolumeUp:
                case CCFunction.IF_VolumeDown:
                case CCFunction.IF_ChannelOnOff:
                    ContactInfo.Parameter = 0;
                    break;
                case CCFunction.IF_Memory:
                    ContactInfo.Parameter = 1;
                    break;
                case CCFunction.IF_ModuleCtrl:
                case CCFunction.IF_LEDCtrl:
                    ContactInfo.Parameter = 0;
                    break;
                case CCFunction.OF_Break:
                case CCFunction.OF_Make:
                case CCFunction.OF_ChannelOnOff:
                case CCFunction.OF_ModuleCtrl:
                case CCFunction.OF_LEDCtrl:
                case CCFunction.OF_ConsoleSwitch:
                    ContactInfo.Parameter = 0;
                    break;
                case CCFunction.OF_Memory:
                case CCFunction.OF_ThroughOut:
                case CCFunction.OF_ErrorStatus:
                    ContactInfo.Parameter = 1;
                    break;
            }
            // Control
            ContactInfo.Control = 0;
            // Position
            switch (ContactInfo.Function) {
                case CCFunction.IF_ModuleCtrl:
                case CCFunction.OF_ModuleCtrl:
                    {
                        // Position becomes the first slot in SlotEnumeration order that holds a
                        // stereo input module. If there is none, Position keeps its previous
                        // value. A slot missing from the dictionary throws.
                        Dictionary<PhysicalNo, LANVEMEXCard> dicLANVEMEXCard = DataConfig.GetDB(UnitID).GetPhysicalInfo();
                        foreach (var slot in DataConst.SlotEnumeration()) {
                            LANVEMEXCard card = dicLANVEMEXCard[slot];
                            if (card == LANVEMEXCard.D_936R || card == LANVEMEXCard.D_937SP) {
                                ContactInfo.Position = (int)slot;
                                // Example: if the SlotEnumeration order lists slots holding a
                                // D_936R and a D_937SP, Position becomes the first of these in
                                // that order.
                                break;
                            }
                        }
                    }
                    break;
                case CCFunction.IF_VolumeUp:
                case CCFunction.IF_VolumeDown:
                case CCFunction.IF_ChannelOnOff:
                case CCFunction.OF_ChannelOnOff:
                    // 存在するチャンネルエリアの最後を未保存時の初期値とする
                    foreach (var area in ChannelAreaInfo.ChannelAreaInfoEnumeration()) {
                        if (DataConfig.GetDB(UnitID).GetChannelNum(area.ChArea) != 0) {
                            ContactInfo.Position = (int)area.ChArea;
                        }
                    }
                    break;
                default:
                    // Every function not listed in the cases above, including None and
                    // OF_ConsoleSwitch, starts at Position 1.
                    ContactInfo.Position = 1;
                    break;
            }
            // Selection
            ContactInfo.Selection = 1;
        }

        /// <summary>
        ///  UnitIDの変更とか外部からの要因で呼び出すメソッド
        ///  UnitIDの変更に伴ってControlは無効化される(ordertです)
        /// </summary>
        /// <param name="nControl"></param>
        public void InitControlForConsoleSwitch(int nControl, bool bEnable)
        {
            // Uses the same setter as the Control menu and ignores its bool result. Button
            // visibility is left unchanged; only IsEnabled is set.
            ContactInfo.SetControl(nControl);
            m_btnControl.IsEnabled = bEnable;
        }
        #endregion

        #region Implement
        // Function
        public event RoutedEventHandler FunctionChanged
        {
            // These CLR event wrappers let handlers be attached with += or in XAML; the handlers
            // are stored with the element's routed event handlers.
            add { AddHandler(FunctionChangedEvent, value); }
            remove { RemoveHandler(FunctionChangedEvent, value); }
        }
        /// <summary>
        /// Assigned only in the static constructor.
        /// </summary>
        public static readonly RoutedEvent FunctionChangedEvent;

        // Control
        public event RoutedEventHandler ControlChanged
        {
            add { AddHandler(ControlChangedEvent, value); }
            remove { RemoveHandler(ControlChangedEvent, value); }
        }
        public static readonly RoutedEvent ControlChangedEvent;

        // Position
        public event RoutedEventHandler PositionChanged
        {
            add { AddHandler(PositionChangedEvent, value); }
            remove { RemoveHandler(PositionChangedEvent, value); }
        }
        public static readonly RoutedEvent PositionChangedEvent;

        // Selection
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
        public static readonly RoutedEvent SelectionChangedEvent;

        /* 各プロパティインスタンスのDP化 */

        // Function
        public static readonly DependencyProperty FunctionTypeProperty;

        // Control
        public static readonly DependencyProperty ControlTypeProperty;

        // Position
        public static readonly DependencyProperty PositionTypeProperty;

        // Selection
        public static readonly DependencyProperty SelectionTypeProperty;
        #endregion

        #region SomeFlags
        // インスタンスがデフォルトか
        private bool m_bDefault = true;
        #endregion

    }
}
