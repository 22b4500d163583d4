/*
 * A WPF user control that draws one processing box in a channel flow view and serves as the base
 * class for the concrete box types, which override its serialize, paste and paste-check hooks.
 * Mouse input on the control raises three bubbling routed events (select, mouse enter and mouse
 * leave) for ancestors to handle. A left press sets a flag, and QueryCursor then starts a copy
 * drag once the pointer leaves the box's area. Drops, the right-click menu, copying and clearing
 * are gated by the IsEnable rules, which use BoxType, the connector card and the protection level.
 * For the even channel of a stereo pair, the control hides its own button and draws a
 * rotated-gradient Border on the canvas, and the highlight methods repaint that Border instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using MELDARIA.LANVEMEX.Command;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// BoxButton.xaml の相互作用ロジック
    /// </summary>
    public partial class BoxButton : UserControl
    {
        #region event

        /// <summary>
        /// BOXBUTTON 選択済み 時に発生する イベント定義
        /// </summary>
        public static readonly RoutedEvent BoxButtonSelectEvent = EventManager.RegisterRoutedEvent("BoxButtonSelect", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BoxButton));
        /// <summary>
        /// BOXBUTTON 選択済み 時に発生する FBS メータ反映 用の イベント定義
        /// </summary>
        public static readonly RoutedEvent BoxButtonMouseEnterEvent = EventManager.RegisterRoutedEvent("BoxButtonMouseEnter", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BoxButton));
        /// <summary>
        /// BOXBUTTON 選択済み 時に発生する FBS メータ反映 用の イベント定義
        /// </summary>
        public static readonly RoutedEvent BoxButtonMouseLeaveEvent = EventManager.RegisterRoutedEvent("BoxButtonMouseLeave", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BoxButton));

        #region ProtectionLevel DependencyProperty Wrapper

        /// <summary>
        /// ボックス保護 プロパティ DependencyProperty of ProtectionLevel
        /// </summary>
        public static readonly DependencyProperty ProtectionLevelProperty = DependencyProperty.Register(
            "ProtectionLevel",
            typeof(ProtectionLevel),
            typeof(BoxButton),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnProtectionLevelChanged)));

        /// <summary>
        /// CLR wrapper only; bindings and styles call SetValue directly and skip this setter, so
        /// the lock-mark logic lives in the change callback, not here.
        /// </summary>
        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        }

        /// <summary>
        /// Static property-changed callback; d is the instance whose value changed, and any
        /// exception from the update is logged here rather than thrown back into the property
        /// system.
        /// </summary>
        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var obj = d as BoxButton;
                if (obj != null)
                {
                    // Dispatches to the virtual instance method so derived boxes can extend what
                    // happens on a protection change.
                    obj.OnProtectionLevelChanged();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ProtectionLevel DependencyProperty Changedイベントハンドラ
        /// </summary>
        protected virtual void OnProtectionLevelChanged()
        {
            // ステレオ偶数chでは 何もしない
            if (IsStereo && IsEven)
            {
                // For the even side of a stereo pair the lock mark's visibility is left untouched.
                return;
            }

            // ロックマークの表示／非表示
            this.m_lockMark.Visibility = IsEnableEdit() ? Visibility.Collapsed : Visibility.Visible;
        }


        /// <summary>
        /// True when the box's level compares at or below the logged-on user's level, by the enums'
        /// underlying values; equal levels pass. OnProtectionLevelChanged uses the result for the
        /// lock mark and IsEnableClearBox uses it for clearing.
        /// </summary>
        protected bool IsEnableEdit()
        {
            if(ProtectionLevel <= DataDynamic.UserLogonLevel)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        #endregion ProtectionLevel DependencyProperty Wrapper

        #endregion event

        #region field
        public Popup m_popup;
        /// <summary>
        /// Set by the preview left press and cleared by the preview release and by every mouse
        /// leave of the control or the stereo Border; BoxButton_QueryCursor starts a drag only
        /// while it is true.
        /// </summary>
        private bool m_bMouseDown;
        #endregion field

        #region constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nBoxType"></param>
        public BoxButton(UnitIDType nUnitID, BOXTYPE nBoxType, ChannelAreaInfo cai, int nOrder)
        {
            // Failures are logged and then rethrown, so a box that cannot be built still reaches
            // the caller as an exception.
            try
            {
                // Must run before anything else here because m_BoxButton, m_rectCover, m_lockMark
                // and m_Canvas are created by the XAML load.
                InitializeComponent();

                UnitID = nUnitID;

                // Created before IsCover is set and before any handler can fire, since nearly
                // every property reads through ButtonEntity.
                ButtonEntity = new BoxButtonEntity(nBoxType,nUnitID,cai,nOrder);

                // Attached to the inner button, not the UserControl; the handler is virtual and
                // empty in this class.
                m_BoxButton.MouseDoubleClick += new MouseButtonEventHandler(BoxButton_MouseDoubleClick);

                this.MouseEnter += new MouseEventHandler(BoxButton_MouseEnter);
                this.MouseLeave += new MouseEventHandler(BoxButton_MouseLeave);
                // QueryCursor is raised repeatedly as the pointer moves, which is how a drag is
                // detected without MouseMove.
                this.QueryCursor += new QueryCursorEventHandler(BoxButton_QueryCursor);

                // プレビューイベントで拾わないと Scroll などのコンテンツを上手く選択 出来ないことが判明
                this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(BoxButton_PreviewMouseLeftButtonDown);
                this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(BoxButton_PreviewMouseLeftButtonUp);

                // The bubbling press runs after the preview handler has already raised select, so
                // this raises it again only if the box is still not active.
                this.MouseLeftButtonDown += new MouseButtonEventHandler(BoxButton_MouseLeftButtonDown);
                this.MouseRightButtonDown += new MouseButtonEventHandler(BoxButton_MouseRightButtonDown);

                this.DragEnter += new DragEventHandler(BoxButton_DragEnter);
                this.DragLeave += new DragEventHandler(BoxButton_DragLeave);
                this.DragOver += new DragEventHandler(BoxButton_DragOver);
                this.Drop += new DragEventHandler(BoxButton_Drop);

                // Without AllowDrop none of the four drag handlers above would be called.
                this.AllowDrop = true;
                // Set last because the setter reads BoxType and the virtual IsMeterBox, both of
                // which need ButtonEntity and, for IsMeterBox, the derived override.
                this.IsCover = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                throw ex;
            }
        }


        /// <summary>
        /// デストラクタ
        /// </summary>
        ~BoxButton()
        {

        }

        #endregion constructor

        #region property

        /// <summary>
        /// 所属ユニットID を取得
        /// </summary>
        public UnitIDType UnitID { get; private set; }

        /// <summary>
        /// BoxButtonEntity を取得
        /// </summary>
        public BoxButtonEntity ButtonEntity { get; set; }

        public IBoxButtonWindowManager WindowManager { get; set; }

        /// <summary>
        /// CHAREA を取得
        /// </summary>
        public CHAREA ChArea
        {
            // These pass-through properties read ButtonEntity each time and would throw if it were
            // replaced with null through its public setter.
            get { return ButtonEntity.ChArea; }
        }

        /// <summary>
        /// Channel を取得
        /// </summary>
        public int Channel
        {
            get { return ButtonEntity.Channel; }
        }

        /// <summary>
        /// Order を取得
        /// </summary>
        public int Order
        {
            get { return ButtonEntity.Order; }
        }

        /// <summary>
        /// BoxTypeを取得
        /// </summary>
        public BOXTYPE BoxType
        {
            get
            {
                return ButtonEntity.BoxType;
            }
            set
            {
                // Writes the entity only; the cover, lock mark and template are not refreshed
                // here.
                ButtonEntity.BoxType = value;
            }
        }



        /// <summary>
        /// 偶Ch であるか？
        /// </summary>
        public bool IsEven
        {
            get { return ButtonEntity.IsEven; }
        }

        /// <summary>
        /// ステレオ表示されているか？
        /// </summary>
        public bool IsStereo
        {
            get { return ButtonEntity.IsStereo; }
        }

        /// <summary>
        /// MeterBox か判定する
        /// </summary>
        public virtual bool IsMeterBox
        {
            // Derived meter boxes can override this; it suppresses the cover and switches the
            // active background to ActiveMeterBackground.
            get { return false; }
        }


        /// <summary>
        /// アクティブであるか
        /// </summary>
        public bool IsActive
        {
            get
            {
                return ButtonEntity.IsActive;
            }
        }


        /// <summary>
        /// The getter reports the entity's stored flag; the setter also shows or collapses
        /// m_rectCover.
        /// </summary>
        public bool IsCover
        {
            get
            {
                return ButtonEntity.IsCover;
            }
            set
            {
                // For NONE (empty) boxes and meter boxes the setter does nothing at all.
                // ButtonEntity.IsCover keeps its old value and the cover rectangle keeps its XAML
                // default of Collapsed.
                if (BoxType != BOXTYPE.NONE && !IsMeterBox)
                {
                    ButtonEntity.IsCover = value;

                    if (ButtonEntity.IsCover)
                    {
                        m_rectCover.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_rectCover.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion property+



        #region event callback

        /// <summary>
        /// ボックスボタンを選択したら呼び出されるイベント
        /// </summary>
        public event RoutedEventHandler BoxButtonSelect
        {
            // Routing through AddHandler lets a CLR-style subscription receive the bubbling routed
            // event, and ancestors can handle the same event by its RoutedEvent field.
            add { this.AddHandler(BoxButtonSelectEvent, value); }
            remove { this.RemoveHandler(BoxButtonSelectEvent, value); }
        }

        /// <summary>
        /// ステレオボックスボタンの奇数で マウスが乗ったら 呼び出されるイベント
        /// </summary>
        public event RoutedEventHandler BoxButtonMouseEnter
        {
            add { this.AddHandler(BoxButtonMouseEnterEvent, value); }
            remove { this.RemoveHandler(BoxButtonMouseEnterEvent, value); }
        }
        /// <summary>
        /// ステレオボックスボタンの奇数で マウスが離れたら 呼び出されるイベント
        /// </summary>
        public event RoutedEventHandler BoxButtonMouseLeave
        {
            add { this.AddHandler(BoxButtonMouseLeaveEvent, value); }
            remove { this.RemoveHandler(BoxButtonMouseLeaveEvent, value); }
        }


        #endregion event callback


        #region callback function

        /// <summary>
        /// ボックスボタンでダブルクリックしたら呼び出されます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void BoxButton_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// カバーボタンをクリックしたら呼び出されます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_rectCover_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selects the box when the cover rectangle is pressed; RaiseBoxButtonSelectEvent makes
            // this a no-op when the box is already active.
            try
            {
                RaiseBoxButtonSelectEvent();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// プレビュー左ボタン押したら Scroll などのコンテンツの選択可否が判定できるので、
        /// そこで選択制御を処理する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The flag is set before selecting so the following QueryCursor calls can begin a
                // drag.
                m_bMouseDown = true;

                RaiseBoxButtonSelectEvent();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// プレビュー左ボタンアップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clearing on release stops later cursor queries from starting a drag without a
                // new press.
                m_bMouseDown = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        /// <summary>
        /// マウスを押したら呼び出されます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 選択状態アニメーションが 非アクティブな場合
                if (!IsActive)
                {
                    this.RaiseEvent(new RoutedEventArgs(BoxButtonSelectEvent));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Left press on the even-side stereo Border; it selects the same way as the main button.
        /// </summary>
        private void stereoborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                RaiseBoxButtonSelectEvent();

                // ステレオ偶数の場合、偶数側でボックスボタンが 選択済みになっていたとしても、MouseEnter が必ず発生する なぜなら、
                // このボタン部分が ぽっかりと 穴が開いているため MouseLeave が発してされるからである。
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// マウスエンターされたら 呼び出されます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxButton_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Raised for any stereo box; the even-side Border also raises the same event from
                // stereoborder_MouseEnter.
                if (IsStereo)
                {
                    // 奇数側 時のみ
                    this.RaiseEvent(new RoutedEventArgs(BoxButtonMouseEnterEvent));
                }

                // Only the border colour changes on hover; the background is left to
                // SetBoxButtonActiveExpression.
                SetBoxButtonMouseOverActive(true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// マウスリーブされたら 呼び出されます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxButton_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (IsStereo)
                {
                    // 奇数側 時のみ
                    this.RaiseEvent(new RoutedEventArgs(BoxButtonMouseLeaveEvent));
                }

                SetBoxButtonMouseOverActive(false);

                // Leaving drops the pressed state, so re-entering with the button still held does
                // not start a drag.
                m_bMouseDown = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Attached to the even-side Border in CreateStereoEvenBox; it raises the enter event only
        /// when this box is the even channel.
        /// </summary>
        private void stereoborder_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (IsEven)
                {
                    // 偶数側 時のみ
                    this.RaiseEvent(new RoutedEventArgs(BoxButtonMouseEnterEvent));
                }

                SetBoxButtonMouseOverActive(true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Mirror of stereoborder_MouseEnter, and like BoxButton_MouseLeave it also clears the
        /// pressed flag.
        /// </summary>
        private void stereoborder_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (IsEven)
                {
                    // 偶数側 時のみ
                    this.RaiseEvent(new RoutedEventArgs(BoxButtonMouseLeaveEvent));
                }

                SetBoxButtonMouseOverActive(false);

                m_bMouseDown = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// QueryCursorイベント
        /// ※　WPFが用意しているドラッグ イベントを仕様すると、ドラッグソースとして この エレメント以外が選択されているため、拾うことができないことが判明した。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxButton_QueryCursor(object sender, QueryCursorEventArgs e)
        {
            try
            {
                // Only a press that began on this control arms the drag check; plain hovering
                // never drags.
                if (m_bMouseDown)
                {
                    // Coordinates are relative to this control, matching the fixed bounds tested
                    // in IsOutOfThisBoxButton.
                    Point pt = e.GetPosition(this);

                    if (IsOutOfThisBoxButton(pt))
                    {
                        DoBoxButtonDrag();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Right-click selects first, then builds a new menu each time so the entries reflect the
        /// current box.
        /// </summary>
        private void BoxButton_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 右クリックで選択
                RaiseBoxButtonSelectEvent();

                // 右クリックコンテキストメニュー 作成可能な時に
                if (IsEnableContextMenuBox())
                {
                    // The menu is assigned on button down, before WPF opens the control's
                    // ContextMenu; when the box is not eligible, this.ContextMenu is left as it
                    // was.
                    ContextMenu contextmenu = new ContextMenu();

                    // Item をポップアップ時に生成する
                    Func<ItemCollection, RoutedUICommand, object, string, MenuItem> AddItemPop = (items, command, objParameter, sHeader) =>
                    {
                        MenuItem item = new MenuItem();

                        if (command != null)
                        {
                            // Using this box as CommandTarget routes CanExecute and Executed from
                            // the box, not from the menu's focus.
                            item.Command = command;
                            item.CommandTarget = this;
                        }

                        if (objParameter != null)
                        {
                            // Tag carries the protection level for the BoxProtection items; the
                            // other items leave it empty.
                            item.Tag = objParameter;
                        }

                        if (sHeader != null)
                        {
                            item.Header = sHeader;
                        }

                        // The item itself is passed as the parameter, so a command handler can
                        // read its Tag, for example ProtectionLevel.Mid for the Mid entry.
                        item.CommandParameter = item;

                        items.Add(item);

                        return item;
                    };


                    // Copy and Paste get no header, so the MenuItem takes its text from the
                    // RoutedUICommand.
                    AddItemPop(contextmenu.Items, ApplicationCommands.Copy, null, null);
                    AddItemPop(contextmenu.Items, ApplicationCommands.Paste, null, null);
                    AddItemPop(contextmenu.Items, LANVEMEXAppCommands.BoxButtonClear, null, global::MELDARIA.LANVEMEX.Data.Properties.Resources.EDIT_CLEAR);
                    contextmenu.Items.Add(new Separator());
                    // A header-only parent with no command; the four protection choices below
                    // become its submenu.
                    MenuItem menuprotectlevel = AddItemPop(contextmenu.Items, null, null, global::MELDARIA.LANVEMEX.Data.Properties.Resources.M_BOXPROTECT);
                    AddItemPop(menuprotectlevel.Items, LANVEMEXAppCommands.BoxProtection, ProtectionLevel.None, global::MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_Off);
                    AddItemPop(menuprotectlevel.Items, LANVEMEXAppCommands.BoxProtection, ProtectionLevel.Low, global::MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_Low);
                    AddItemPop(menuprotectlevel.Items, LANVEMEXAppCommands.BoxProtection, ProtectionLevel.Mid, global::MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_Mid);
                    AddItemPop(menuprotectlevel.Items, LANVEMEXAppCommands.BoxProtection, ProtectionLevel.High, global::MELDARIA.LANVEMEX.Data.Properties.Resources.M_BP_High);

                    this.ContextMenu = contextmenu;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void BoxButton_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Only refuses here; the effect offered for an acceptable payload is set on each
                // DragOver.
                if (!IsEnablePaste(e.Data))
                {
                    e.Effects = DragDropEffects.None;
                }

                // Marking handled keeps ancestors from overriding the effect chosen for this box.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Applies the same check as DragEnter when the pointer leaves.
        /// </summary>
        private void BoxButton_DragLeave(object sender, DragEventArgs e)
        {
            try
            {
                if (!IsEnablePaste(e.Data))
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
        /// Decides the final effect each time the pointer moves: Copy when this box's IsEnablePaste
        /// accepts the payload, otherwise None.
        /// </summary>
        private void BoxButton_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (IsEnablePaste(e.Data))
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
        private void BoxButton_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // ドロップ時に QueryCursorイベント が発生しないように
                // サブスクライブ解除する
                this.QueryCursor -= new QueryCursorEventHandler(BoxButton_QueryCursor);

                // The paste is attempted only for payloads IsEnablePaste accepts, and QueryCursor
                // is re-subscribed in finally even when the paste throws.
                if (IsEnablePaste(e.Data))
                {
                    // Cursors.Wait is passed to a disposable ChangeCursor scope that encloses the
                    // whole paste.
                    using (new ChangeCursor(Cursors.Wait))
                    {
                        // Select is raised only after a successful paste; in this base class
                        // PasteBoxData returns false, so nothing is selected.
                        if (PasteBoxData(e.Data))
                        {
                            RaiseBoxButtonSelectEvent();
                        }
                    }
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
            finally
            {
                // ここで イベント解除を戻す
                this.QueryCursor += new QueryCursorEventHandler(BoxButton_QueryCursor);
            }
        }


        #endregion callback function


        #region function

        public virtual void SetStereoSize(bool bStereo)
        {
            ButtonEntity.IsStereo = bStereo;

            if (bStereo)
            {
                // FindResource throws when the key cannot be found, which would propagate to the
                // caller.
                ControlTemplate controltemplate = this.FindResource("ControlTemplate_NoneBox") as ControlTemplate;

                if (m_BoxButton.Template != controltemplate)
                {
                    if (IsEven)
                    {
                        CreateStereoEvenBox();
                    }
                }
            }
        }

        /// <summary>
        /// Stereoの偶数チャンネルで使う 仮想のボックスボタンを生成する
        /// </summary>
        public void CreateStereoEvenBox()
        {

            // Builds the even-side Border and registers it under m_bdStereoEven so later lookups
            // can find it by name.
            Border even = new Border();

            // A new NameScope on m_Canvas replaces any scope it had, so m_Canvas.FindName in the
            // highlight methods resolves to the most recently created Border.
            NameScope thisScope = new NameScope();
            thisScope.RegisterName("m_bdStereoEven", even);
            NameScope.SetNameScope(m_Canvas, thisScope);


            // Cloned so the rotation below changes a private copy rather than the brush returned
            // by ColorAttribute.
            var brush_StereoEven = ColorAttribute.GetAttribute(BoxButtonParts.NormalBackground).Clone();
            even.Background = brush_StereoEven;

            // グラディエーションブラシを回転させる
            RotateTransform rotatetransform = new RotateTransform();
            // RelativeTransform works in brush-relative units, so (0.5, 0.5) is the brush's centre
            // and 180 degrees flips the gradient end to end.
            rotatetransform.CenterX = 0.5d;
            rotatetransform.CenterY = 0.5d;
            rotatetransform.Angle = 180;
            brush_StereoEven.RelativeTransform = rotatetransform;

            even.CornerRadius = new CornerRadius(2);
            // Left, right and bottom edges are drawn but not the top.
            even.BorderThickness = new Thickness(1, 0, 1, 1);
            even.BorderBrush = ColorAttribute.GetAttribute(BoxButtonParts.NormalBorder);
            even.Width = 55;
            even.Height = 72;

            // At left 10 and top -12 with width 55 and height 72, the Border spans X 10 to 65 and
            // Y -12 to 60, the same rectangle IsOutOfThisBoxButton uses for the even side.
            Canvas.SetLeft(even, 10);
            Canvas.SetTop(even, -12);
            // A negative Z index draws it behind canvas children with higher Z values.
            Canvas.SetZIndex(even, -3);

            even.MouseLeftButtonDown += new MouseButtonEventHandler(stereoborder_MouseLeftButtonDown);
            even.MouseEnter += new MouseEventHandler(stereoborder_MouseEnter);
            even.MouseLeave += new MouseEventHandler(stereoborder_MouseLeave);

            DropShadowEffect dropshadowobj = new DropShadowEffect();
            dropshadowobj.Opacity = 0.5;
            dropshadowobj.ShadowDepth = 3;
            even.Effect = dropshadowobj;

            m_Canvas.Children.Add(even);

            // With the original button collapsed, only the Border shows and receives the mouse for
            // the even side.
            m_BoxButton.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Stores the active state, then paints either the main button or the even-side Border.
        /// When the Border is missing the state is still stored but nothing is repainted.
        /// </summary>
        public void SetBoxButtonActiveExpression(bool bActive)
        {
            ButtonEntity.IsActive = bActive;

            // True for mono boxes and for the odd side of a stereo pair; only the even side takes
            // the Border branch.
            if (!IsStereo || !IsEven)
            {
                if (bActive)
                {
                    if (!IsMeterBox)
                    {
                        m_BoxButton.Background = ColorAttribute.GetAttribute(BoxButtonParts.ActiveBackground);
                    }
                    else
                    {
                        m_BoxButton.Background = ColorAttribute.GetAttribute(BoxButtonParts.ActiveMeterBackground);
                    }
                }
                else
                {
                    m_BoxButton.Background = ColorAttribute.GetAttribute(BoxButtonParts.NormalBackground);
                }
            }
            else
            {
                Border stereoeven = m_Canvas.FindName("m_bdStereoEven") as Border;

                if (stereoeven != null)
                {
                    if (bActive)
                    {
                        if (!IsMeterBox)
                        {
                            stereoeven.Background = ColorAttribute.GetAttribute(BoxButtonParts.ActiveBackground);
                        }
                        else
                        {
                            stereoeven.Background = ColorAttribute.GetAttribute(BoxButtonParts.ActiveMeterBackground);
                        }
                    }
                    else
                    {
                        // Restores the rotated normal background built in CreateStereoEvenBox; the
                        // active backgrounds are applied without rotation.
                        var brush_StereoEven = ColorAttribute.GetAttribute(BoxButtonParts.NormalBackground).Clone();
                        stereoeven.Background = brush_StereoEven;


                        RotateTransform rotatetransform = new RotateTransform();
                        rotatetransform.CenterX = 0.5d;
                        rotatetransform.CenterY = 0.5d;
                        rotatetransform.Angle = 180;
                        brush_StereoEven.RelativeTransform = rotatetransform;
                    }
                }
            }

        }


        /// <summary>
        /// Hover highlight: swaps only the border brush, on the main button or on the even-side
        /// Border, using the same mono-or-odd test as SetBoxButtonActiveExpression.
        /// </summary>
        public void SetBoxButtonMouseOverActive(bool bActive)
        {
            if (!IsStereo || !IsEven)
            {
                if (bActive)
                {
                    m_BoxButton.BorderBrush = ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder);
                }
                else
                {
                    m_BoxButton.BorderBrush = ColorAttribute.GetAttribute(BoxButtonParts.NormalBorder);
                }
            }
            else
            {
                Border stereoeven = m_Canvas.FindName("m_bdStereoEven") as Border;

                if (stereoeven != null)
                {
                    if (bActive)
                    {
                        stereoeven.BorderBrush = ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder);
                    }
                    else
                    {
                        stereoeven.BorderBrush = ColorAttribute.GetAttribute(BoxButtonParts.NormalBorder);
                    }
                }
            }
        }



        /// <summary>
        /// 状態をアクティブに変更する
        /// </summary>
        private void RaiseBoxButtonSelectEvent()
        {
            // IsActive changes only through SetBoxButtonActiveExpression, so until that is called
            // each press raises select again.
            if (!IsActive)
            {
                this.RaiseEvent(new RoutedEventArgs(BoxButtonSelectEvent));
            }
        }


        /// <summary>
        /// BoxButton Dragを開始する
        /// </summary>
        private void DoBoxButtonDrag()
        {
            try
            {
                // Boxes that cannot copy never start a drag even though the pointer has left them.
                if (this.IsEnableCopyPasteBox())
                {
                    // DoDragDrop blocks until the drag ends, and the payload comes from this box's
                    // own GetDataObject.
                    DragDrop.DoDragDrop(this, this.GetDataObject(), DragDropEffects.Copy);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion function

        /// <summary>
        /// DropData などに 使用できる DataObject を生成して返す。
        /// </summary>
        /// <returns></returns>
        public DataObject GetDataObject()
        {
            // The payload is stored under a format chosen by DataConst from BoxType; when
            // SerializeData returns null an empty DataObject is returned.
            DataObject ret = new DataObject();

            object obj = SerializeData();

            if (obj != null)
            {
                ret.SetData(DataConst.GetBoxButtonDataFormats(BoxType), obj);
            }

            return ret;
        }

        /// <summary>
        /// 派生クラスごとにシリアライズを可能にする
        /// </summary>
        /// <returns></returns>
        public virtual object SerializeData()
        {
            // Derived boxes return their settings here; the base null means GetDataObject and
            // CopyBoxData carry no box data.
            return null;
        }

        /// <summary>
        /// シリアライズ情報より、派生クラスに設定を行う
        /// </summary>
        /// <param name="objData"></param>
        public virtual bool PasteBoxData(IDataObject objData)
        {
            // Returning true makes a drop also select the box; the base never does.
            return false;
        }

        /// <summary>
        /// 派生クラスごとにボックスのデータをクリアする
        /// </summary>
        public virtual void ClearBoxData()
        {
        }


        /// <summary>
        /// クリップボードにコピー
        /// </summary>
        public void CopyBoxData()
        {
            // With a null result the clipboard is left untouched.
            object obj = SerializeData();

            if (obj != null)
            {
                Clipboard.SetData(DataConst.GetBoxButtonDataFormats(BoxType), obj);
            }
        }




        /// <summary>
        /// 派生クラスごとに対応したリソースを貼り付け可能か判定
        /// </summary>
        /// <param name="objData"></param>
        /// <returns></returns>
        public virtual bool IsEnablePaste(IDataObject objData)
        {
            // The base refuses every payload, so drags over a plain BoxButton show no drop effect.
            return false;
        }

        /// <summary>
        /// 対応したフローコードのみ(off-line)なら 真
        /// </summary>
        /// <returns></returns>
        public virtual bool IsOnLineFBSBox()
        {
            // A true result blocks the context menu, and with it copy, drag and clear.
            return false;
        }

        /// <summary>
        /// ボックスボタン上から コンテキストメニューを作成可能か判定
        /// </summary>
        /// <returns></returns>
        public bool IsEnableContextMenuBox()
        {
            if (IsOnLineFBSBox())
            {
                return false;
            }

            // The switch answers for connectors and most box types; anything that breaks out of it
            // is decided by the crossover check at the end.
            switch (BoxType)
            {
                case BOXTYPE.NONE:
                    // 何も対応してはいけない
                    break;

                // An IN_CONNECTOR that is not a ConnectorBox, or that has a card not listed here,
                // falls through to false.
                case BOXTYPE.IN_CONNECTOR:
                    // 全てのカード
                    ConnectorBox connectorbox = this as ConnectorBox;
                    if (connectorbox != null)
                    {
                        switch (connectorbox.LANVEMEXCard)
                        {
                            // D_923AE is refused explicitly, while the five other listed cards get
                            // a menu.
                            case LANVEMEXCard.D_2000_AD1: return true;
                            case LANVEMEXCard.D_921: return true;
                            case LANVEMEXCard.D_922: return true;
                            case LANVEMEXCard.D_923AE: return false;
                            case LANVEMEXCard.D_936R: return true;
                            case LANVEMEXCard.D_937SP: return true;
                        }
                    }
                    break;

                // Every case from here down to OUT_MUTE falls through to the same true.
                case BOXTYPE.IN_TRIM:
                case BOXTYPE.IN_FILTER:
                case BOXTYPE.IN_COMP:
                case BOXTYPE.IN_AUTOMIX:
                case BOXTYPE.IN_FADER:

                case BOXTYPE.BUS_DELAY:
                case BOXTYPE.BUS_SUBINMIX:
                case BOXTYPE.BUS_FBS:
                case BOXTYPE.BUS_FADER:

                case BOXTYPE.OUT_FADER:
                case BOXTYPE.NCM_FILTER:
                case BOXTYPE.CMB_FILTER:
                case BOXTYPE.OUT_COMP:
                case BOXTYPE.NCM_DELAY:
                case BOXTYPE.OUT_MUTE:

                    return true;


            }

            // Besides the crossover boxes, any BOXTYPE not listed above, including NONE, gets no
            // menu. A new box type must be added to the list to get copy, paste, clear or protection.
            return DataConst.IsXoverBox(BoxType);
        }

        /// <summary>
        ///  BoxButton上から コピーアンドペースト可能か判定
        /// </summary>
        /// <returns></returns>
        public bool IsEnableCopyPasteBox()
        {
            if (!IsEnableContextMenuBox())
            {
                return false;
            }

            // Among connectors, only D-936R and D-937SP cards can be copied or dragged. A
            // non-ConnectorBox IN_CONNECTOR has already been refused by IsEnableContextMenuBox.
            if (BoxType == BOXTYPE.IN_CONNECTOR)
            {
                ConnectorBox connectorbox = this as ConnectorBox;
                if (connectorbox != null)
                {
                    // D_936R and D_937SP break out of the switch to reach true; every other card,
                    // listed or not, returns false.
                    switch (connectorbox.LANVEMEXCard)
                    {
                        case LANVEMEXCard.D_2000_AD1: return false;
                        case LANVEMEXCard.D_921: return false;
                        case LANVEMEXCard.D_922: return false;

                        case LANVEMEXCard.D_923AE: return false;

                        case LANVEMEXCard.D_936R: break;
                        case LANVEMEXCard.D_937SP: break;

                        // A card value not named above also refuses copy and drag.
                        default: return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// ボックスのデータをクリア可能か判定
        /// </summary>
        /// <returns></returns>
        public bool IsEnableClearBox()
        {
            // Clearing also needs edit permission, unlike copy and paste. Among connectors it is
            // allowed for D-2000AD1, D-921, D-922, D-936R and D-937SP cards.
            if (!IsEnableEdit()) return false;
            // Online boxes and types without a menu are refused here before the card check.
            if (!IsEnableContextMenuBox()) return false;

            if (BoxType == BOXTYPE.IN_CONNECTOR)
            {
                ConnectorBox connectorbox = this as ConnectorBox;
                if (connectorbox != null)
                {
                    switch (connectorbox.LANVEMEXCard)
                    {
                        // Breaking here means clearing is allowed for that card; only D_923AE and
                        // unlisted cards are refused.
                        case LANVEMEXCard.D_2000_AD1: break;
                        case LANVEMEXCard.D_921: break;
                        case LANVEMEXCard.D_922: break;

                        case LANVEMEXCard.D_923AE: return false;

                        case LANVEMEXCard.D_936R: break;
                        case LANVEMEXCard.D_937SP: break;

                        default: return false;
                    }
                }
            }

            return true;
        }



        /// <summary>
        /// MouseMove Pt がBoxButtonの位置の外か判定する
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private bool IsOutOfThisBoxButton(Point pt)
        {
            // Tests the point against a fixed box rectangle in control coordinates, and a point on
            // an edge counts as outside. X must lie strictly between 10 and 65 in every mode. Y
            // must lie between 5 and 60 for mono, 5 and 127 for the odd side of a pair, and -12
            // and 60 for the even side. For example, (30, 70) is outside a mono box and starts a
            // drag, but is inside the odd side of a stereo pair.
            bool bRet = false;

            if (!IsStereo)
            {
                // モノの場合 外れたと判断する 領域
                if (pt.X <= 10 || pt.X >= 65
                    || pt.Y <= 5 || pt.Y >= 60)
                {
                    bRet = true;
                }
            }
            else if (!IsEven)
            {
                // ステレオ奇数 外れたと判断する 領域
                if (pt.X <= 10 || pt.X >= 65
                    || pt.Y <= 5 || pt.Y >= 127)
                {
                    bRet = true;
                }
            }
            else
            {
                // ステレオ偶数 外れたと判断する 領域
                if (pt.X <= 10 || pt.X >= 65
                    || pt.Y <= -12 || pt.Y >= 60)
                {
                    bRet = true;
                }
            }

            return bRet;
        }
    }
}
