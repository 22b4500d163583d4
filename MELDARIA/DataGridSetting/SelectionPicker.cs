/*
 * Implements a drop-down picker: a template button toggles a popup whose child is a
 * SelectionGroupBox built in the constructor, and the group box's choice becomes the nullable
 * integer SelectedData. OnApplyTemplate wires the template's button and popup, hosts the group
 * box, and uses DataType to pick the group box style and the property path shown on the button.
 * IsDropDownOpen and the popup's IsOpen are kept in step from both sides. SelectedData is pushed
 * into the group box by coercion and read back from its SelectedDataChanged event, and each change
 * is raised as the direct routed event SelectedDataChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Converters;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// Main class SelectionPicker.
    /// It is a user control that will display a popup with SelectionGroupBox.
    /// </summary>
    [TemplatePart(Name = ElementButton, Type = typeof(ButtonBase))]      // The button that opens the drop down popup.
    [TemplatePart(Name = ElementPopup, Type = typeof(Popup))]            // The popup that displays the SelectionGroupBox.
    public partial class SelectionPicker : UserControl
    {
        #region Constructors
        /// <summary>
        /// These names must match the button and popup parts in the control template. If a part is
        /// missing, its field stays null and the behaviour tied to it is skipped.
        /// </summary>
        private const string ElementButton = "PART_Button";
        private const string ElementPopup = "PART_Popup";
        #endregion

        #region Fields
        /// <summary>
        /// Created once in the constructor and re-hosted in the popup of each applied template.
        /// Coercion of SelectedData reads it, so it must exist before any value is set.
        /// </summary>
        private SelectionGroupBox m_GroupBox;
        private ButtonBase m_dropDownButton;
        private Popup m_popUp;
        /// <summary>
        /// Set when a click that closes the popup lands on the drop-down button, so that the
        /// button's following Click does not reopen it at once. It is cleared by that Click or when
        /// the mouse leaves the button.
        /// </summary>
        private bool m_disablePopupReopen;
        /// <summary>
        /// Records the SelectedData value each time the drop-down opens.
        /// </summary>
        private Int32? m_originalSelectedData;
        #endregion

        #region Static Constructor
        static SelectionPicker()
        {
            // Lets a theme style keyed by this type apply to the control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionPicker), new FrameworkPropertyMetadata(typeof(SelectionPicker)));
            // The picker itself takes no keyboard focus. With Once navigation, Tab enters its
            // content a single time and then moves on out of it.
            UIElement.FocusableProperty.OverrideMetadata(typeof(SelectionPicker), new FrameworkPropertyMetadata(false));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(SelectionPicker), new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));
        }
        #endregion

        #region constructor

        public SelectionPicker()
        {
            try
            {
                // The group box is built after the XAML content and before any template is applied
                // or any value is coerced, since both of those rely on it. Failures are logged and
                // rethrown.
                InitializeComponent();
                InitializeSelectionGroupBox();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion

        #region DataType Property

        /// <summary>
        /// Chooses the group box style and button text path used by CreatePopupContent, and the
        /// refresh that PopUp_Opened performs. It is read when the template is applied and on every
        /// open.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty =
           DependencyProperty.Register(
               "DataType",
               typeof(Type),
               typeof(SelectionPicker));

        public Type DataType
        {
            get { return (Type)GetValue(SelectionPicker.DataTypeProperty); }
            set { SetValue(SelectionPicker.DataTypeProperty, value); }
        }

        #endregion

        #region IsDropDownOpen Property

        /// <summary>
        /// Public open state. The change callback forwards it to the popup, and the popup's Opened
        /// and Closed handlers write it back, so either side can start a change.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(
                "IsDropDownOpen",
                typeof(Boolean),
                typeof(SelectionPicker),
                new PropertyMetadata(OnIsDropDownOpenChanged));

        public Boolean IsDropDownOpen
        {
            get { return (Boolean)GetValue(SelectionPicker.IsDropDownOpenProperty); }

            set { SetValue(SelectionPicker.IsDropDownOpenProperty, value); }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cc = d as SelectionPicker;
            bool isDropDownOpen = (bool)e.NewValue;

            // Comparing with IsOpen first keeps the two-way sync from looping: when the popup
            // opened by itself, IsOpen already matches and nothing is set. Before a template
            // exists there is no popup, so the value is only stored and OnApplyTemplate applies it
            // later.
            if (cc.m_popUp != null && cc.m_popUp.IsOpen != isDropDownOpen)
            {
                cc.m_popUp.IsOpen = isDropDownOpen;
                if (isDropDownOpen)
                {
                    cc.m_originalSelectedData = cc.SelectedData;
                }
            }
        }

        #endregion

        #region SelectedData Property

        /// <summary>
        /// Null means nothing is selected. Every assigned value passes through CoerceSelectedData
        /// before it is stored, and a real change then reaches OnSelectedDataChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedDataProperty =
            DependencyProperty.Register(
                "SelectedData",
                typeof(Int32?),
                typeof(SelectionPicker),
                 new FrameworkPropertyMetadata(
                     OnSelectedDataChanged,
                     new CoerceValueCallback(CoerceSelectedData)));

        public Int32? SelectedData
        {
            get { return (Int32?)GetValue(SelectionPicker.SelectedDataProperty); }
            set { SetValue(SelectionPicker.SelectedDataProperty, value); }
        }

        private static void OnSelectedDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cc = d as SelectionPicker;

            Collection<Int32> addedData = new Collection<Int32>();
            Collection<Int32> removedData = new Collection<Int32>();

            Int32? newValue = (Int32?)e.NewValue;
            Int32? oldValue = (Int32?)e.OldValue;

            // The one-element lists match the SelectionChangedEventArgs shape, and a null side
            // leaves its list empty. Example: a change from 3 to null gives removed [3] and added
            // [].
            if (newValue != null)
            {
                addedData.Add(newValue.Value);
            }

            if (oldValue != null)
            {
                removedData.Add(oldValue.Value);
            }

            // Raised with SelectedDataChangedEvent as its identity, so handlers attached through
            // the SelectedDataChanged event receive these arguments.
            cc.OnSelectedDataChanged(new SelectionGroupBoxChangedEventArgs(SelectedDataChangedEvent, removedData, addedData));
        }

        private static object CoerceSelectedData(DependencyObject d, object value)
        {
            var cc = d as SelectionPicker;

            // Hands the value to the group box and stores whatever the group box then reports, so
            // both controls hold the same value. This runs on every assignment, which is why the
            // group box field must already exist.
            cc.m_GroupBox.SelectedData = (Int32?)value;

            return cc.m_GroupBox.SelectedData;
        }

        #endregion

        #region SelectedDataChanged Event

        /// <summary>
        /// With direct routing, only handlers on this picker are called; the event does not bubble
        /// to ancestors.
        /// </summary>
        public static readonly RoutedEvent SelectedDataChangedEvent =
            EventManager.RegisterRoutedEvent(
                "SelectedDataChanged",
                RoutingStrategy.Direct,
                typeof(EventHandler<SelectionChangedEventArgs>),
                typeof(SelectionPicker));

        /// <summary>
        /// Handlers are kept by the routed event system, so RaiseEvent in OnSelectedDataChanged
        /// invokes them rather than a delegate field.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectedDataChanged
        {
            add { AddHandler(SelectedDataChangedEvent, value); }
            remove { RemoveHandler(SelectedDataChangedEvent, value); }
        }

        #endregion

        #region SelectionGroupBoxClosed Event
        public event RoutedEventHandler SelectionGroupBoxClosed;

        /// <summary>
        /// Exceptions from subscribers are logged here instead of escaping into the popup's Closed
        /// handling.
        /// </summary>
        protected virtual void OnSelectionGroupBoxClosed(RoutedEventArgs e)
        {
            try
            {
                if (SelectionGroupBoxClosed != null)
                    this.SelectionGroupBoxClosed(this, e);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region SelectionGroupBoxOpened Event

        public event RoutedEventHandler SelectionGroupBoxOpened;

        /// <summary>
        /// Exceptions from subscribers are logged, so a failing subscriber cannot break the Opened
        /// handler that calls this.
        /// </summary>
        protected virtual void OnSelectionGroupBoxOpened(RoutedEventArgs e)
        {
            try
            {
                if (SelectionGroupBoxOpened != null)
                    this.SelectionGroupBoxOpened(this, e);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region SelectedDataChanged Event

        /// <summary>
        /// RaiseEvent sets this picker as the source and calls handlers in order. An exception from
        /// one handler stops the remaining ones and is logged here.
        /// </summary>
        protected virtual void OnSelectedDataChanged(SelectionChangedEventArgs e)
        {
            try
            {
                this.RaiseEvent(e);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region DataValidationError Event

        public event EventHandler<SelectionPickerDataValidationErrorEventArgs> DataValidationError;

        /// <summary>
        /// A handler may set ThrowException on the arguments. This method itself only invokes the
        /// subscribers and logs their exceptions.
        /// </summary>
        protected virtual void OnDataValidationError(SelectionPickerDataValidationErrorEventArgs e)
        {
            try
            {
                if (DataValidationError != null)
                    this.DataValidationError(this, e);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region PopUp MouseEvent

        /// <summary>
        /// With StaysOpen false, the popup also receives clicks made outside it. This hit-tests the
        /// drop-down button at the click position. A hit means the same click will close the popup
        /// and then reach the button, so the flag stops TogglePopUp from reopening it.
        /// </summary>
        private void PopUp_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Popup popUp = sender as Popup;

                if (popUp != null && !popUp.StaysOpen && m_dropDownButton != null)
                {
                    var visual = m_dropDownButton.InputHitTest(e.GetPosition(m_dropDownButton));

                    if (visual != null)
                    {
                        m_disablePopupReopen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs after the popup has opened by any means. Setting IsDropDownOpen here updates the
        /// public state, and the change callback then does nothing more because IsOpen already
        /// matches.
        /// </summary>
        private void PopUp_Opened(object sender, EventArgs e)
        {
            try
            {
                if (IsDropDownOpen == false)
                {
                    IsDropDownOpen = true;
                }

                // 璅惪CHAREA跾SelectionPicker.cs腔IsDropDownOpen腔場宎
                if (m_GroupBox != null)
                {
                    // For area and position pickers, the radio buttons' IsEnabled bindings are
                    // re-read from their sources, so availability reflects the data at the moment
                    // of opening.
                    if (this.DataType.Equals(typeof(CHAREA)) || this.DataType.Equals(typeof(LMPOS)))
                    {
                        var radioButtonList = WPFTreeHelper.EnumVisualElements<RadioButton>(null, m_GroupBox);

                        foreach (var radioButton in radioButtonList)
                        {
                            var bindingExpression = radioButton.GetBindingExpression(UIElement.IsEnabledProperty);
                            if (bindingExpression != null)
                            {
                                bindingExpression.UpdateTarget();
                            }
                        }
                    }
                    else if (this.DataType.Equals(typeof(Int32))) // 旱倗喝厒僅
                    {
                        // For channel pickers, the channel buttons are rebuilt on every open from
                        // the current DataContext, replacing whatever the template's wrap panel
                        // held. If the template has no panel of that name, nothing is rebuilt.
                        WrapPanel wrapPanelChannel = m_GroupBox.Template.FindName("m_wrapChannel", m_GroupBox) as WrapPanel;
                        if (wrapPanelChannel != null)
                        {
                            wrapPanelChannel.Children.Clear();

                            IList<RadioButton> channelRadioButtonList = GetChannelRadioButtonList();
                            foreach (RadioButton RadioButton in channelRadioButtonList)
                            {
                                wrapPanelChannel.Children.Add(RadioButton);
                            }
                        }
                    }

                    // Workaround to set the focus to first button when SelectionGroupBox is visible
                    m_GroupBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }

                // Subscribers are notified last, after state, content and focus have all been
                // updated.
                OnSelectionGroupBoxOpened(new RoutedEventArgs());
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void PopUp_Closed(object sender, EventArgs e)
        {
            try
            {
                // Brings the public state back in line when the popup closed by itself, for
                // example through an outside click.
                if (IsDropDownOpen == true)
                {
                    IsDropDownOpen = false;
                }

                // Workaround to set the focus to the SelectionPicker so that we can click the drop down arrow again after the SelectionGroupBox is closed.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

                OnSelectionGroupBoxClosed(new RoutedEventArgs());
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region SelectionGroupBox Events

        /// <summary>
        /// Mouse-up and Click from the group box's radio buttons both close the drop-down, so a
        /// press closes it by either route.
        /// </summary>
        private void SelectionGroupBox_RadioButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.IsDropDownOpen = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void SelectionGroupBox_RadioButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.IsDropDownOpen = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void SelectionGroupBox_SelectedDataChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // There are three cases. A different new value replaces a non-null SelectedData;
                // an empty added list clears it; a value arriving while SelectedData is null sets
                // it. A value equal to the current one changes nothing, which ends the round trip
                // started when coercion pushed a value into the group box. Entries must be boxed
                // Int32 for the casts. Example: SelectedData 3 with added [5] gives 5.
                if (e.AddedItems.Count > 0)
                {
                    if (this.SelectedData != null)
                    {
                        if (!this.SelectedData.Value.Equals(e.AddedItems[0]))
                        {
                            this.SelectedData = (Int32)e.AddedItems[0];
                            return;
                        }
                    }
                }
                if (e.AddedItems.Count == 0)
                {
                    this.SelectedData = null;
                }
                else if (!this.SelectedData.HasValue && e.AddedItems.Count > 0)
                {
                    this.SelectedData = (Int32)e.AddedItems[0];
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region DropDownButton Events

        /// <summary>
        /// TogglePopUp decides whether this click opens the popup, closes it, or is swallowed.
        /// </summary>
        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.TogglePopUp();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void DropDownButton_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Leaving the button ends the click sequence that set the flag, so a later click
                // opens the popup normally.
                m_disablePopupReopen = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Runs only while the button has no content, so the picker is set up at most once per
        /// content state. DataType selects a group box style resource and the path bound to the
        /// button's content. Example: typeof(CHAREA) uses style SelectionGroupBox_CHAREA and shows
        /// CHAREAString.
        /// </summary>
        private void CreatePopupContent()
        {
            if (m_dropDownButton.Content == null)
            {
                string Source = String.Empty;
                string PathString = String.Empty;

                if (DataType.Equals(typeof(UnitIDType)))
                {
                    Source = "SelectionGroupBox_UnitIDType";
                    PathString = "UnitIDString";
                }
                else if (DataType.Equals(typeof(CHAREA)))
                {
                    Source = "SelectionGroupBox_CHAREA";
                    PathString = "CHAREAString";
                }
                else if (DataType.Equals(typeof(Int32)))
                {
                    Source = "SelectionGroupBox_Channel";
                    PathString = "ChannelString";
                }
                else if (DataType.Equals(typeof(LMPOS)))
                {
                    Source = "SelectionGroupBox_LMPos";
                    PathString = "LMPosString";
                }
                else if (DataType.Equals(typeof(KnobColor)))
                {
                    Source = "SelectionGroupBox_KnobColor";
                    PathString = "KnobColorString";
                }

                m_GroupBox.Style = this.FindResource(Source) as Style;

                // A binding without a Source resolves its path against the button's DataContext.
                Binding bindContent = new Binding(PathString);

                this.m_dropDownButton.SetBinding(ContentControl.ContentProperty, bindContent);
            }
        }
        public override void OnApplyTemplate()
        {
            // Handlers and the group box are first detached from the previous template's parts.
            // This keeps a re-applied template from getting duplicate handlers and frees the group
            // box, which can have only one parent, to move to the new popup.
            if (m_popUp != null)
            {
                // RemoveHandler matches by method and target, so a new delegate instance removes
                // the one added earlier.
                m_popUp.RemoveHandler(Popup.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(PopUp_PreviewMouseLeftButtonDown));
                m_popUp.Opened -= PopUp_Opened;
                m_popUp.Closed -= PopUp_Closed;
                m_popUp.Child = null;
            }

            if (m_dropDownButton != null)
            {
                m_dropDownButton.Click -= DropDownButton_Click;
                m_dropDownButton.RemoveHandler(ButtonBase.MouseLeaveEvent, new MouseEventHandler(DropDownButton_MouseLeave));
            }

            base.OnApplyTemplate();

            // 瓚durava肮桶distance選le 笝笝笝笝 餳fm_dropDownButton睿m_popUp腔儂呴瞰滲杅捅罐”≯
            m_popUp = this.GetTemplateChild(ElementPopup) as Popup;

            if (m_popUp != null)
            {
                m_popUp.AddHandler(Popup.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(PopUp_PreviewMouseLeftButtonDown));
                m_popUp.Opened += PopUp_Opened;
                m_popUp.Closed += PopUp_Closed;
                // If IsDropDownOpen was set before the popup existed, the popup opens now to match
                // it.
                m_popUp.Child = m_GroupBox;

                if (IsDropDownOpen)
                {
                    m_popUp.IsOpen = true;
                }
            }

            m_dropDownButton = this.GetTemplateChild(ElementButton) as ButtonBase;

            if (m_dropDownButton != null)
            {
                m_dropDownButton.Click += DropDownButton_Click;
                // Passing true for handledEventsToo clears the flag even when another handler has
                // marked MouseLeave as handled.
                m_dropDownButton.AddHandler(ButtonBase.MouseLeaveEvent, new MouseEventHandler(DropDownButton_MouseLeave), true);

                CreatePopupContent();
            }
        }

        /// <summary>
        /// Returns the selected number, or an empty string when nothing is selected.
        /// </summary>
        public override String ToString()
        {
            if (SelectedData != null)
            {
                return SelectedData.Value.ToString();
            }

            return String.Empty;
        }

        /// <summary>
        /// Example: the popup is open and the user clicks the button. The preview handler sets the
        /// flag, the popup closes and PopUp_Closed sets IsDropDownOpen to false. Click then arrives
        /// here with the drop-down closed and the flag set, so the flag is cleared and the popup
        /// stays closed.
        /// </summary>
        private void TogglePopUp()
        {
            if (IsDropDownOpen)
            {
                IsDropDownOpen = false;
            }
            else
            {
                if (m_disablePopupReopen)
                {
                    m_disablePopupReopen = false;
                }
                else
                {
                    IsDropDownOpen = true;
                }
            }
        }

        /// <summary>
        /// Subscribes to the group box's radio-button and selection events, so presses close the
        /// drop-down and its selection flows back into SelectedData.
        /// </summary>
        private void InitializeSelectionGroupBox()
        {
            m_GroupBox = new SelectionGroupBox();
            m_GroupBox.RadioButtonMouseUp += SelectionGroupBox_RadioButtonMouseUp;
            m_GroupBox.RadioButtonClick += SelectionGroupBox_RadioButtonClick;
            m_GroupBox.SelectedDataChanged += SelectionGroupBox_SelectedDataChanged;
            m_GroupBox.HorizontalAlignment = HorizontalAlignment.Left;
            m_GroupBox.VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Builds one radio button for each channel in the DataContext's channel area, taken from
        /// the unit's channel enumeration. A channel that already has the same assignment in this
        /// layer gets a disabled button. A DataContext of another type, or an area of None, yields
        /// an empty list.
        /// </summary>
        private IList<RadioButton> GetChannelRadioButtonList()
        {
            IList<RadioButton> channelRadioButtonList = new ObservableCollection<RadioButton>();

            ConsoleChAssignViewModel ccavm = this.DataContext as ConsoleChAssignViewModel;

            if (ccavm != null && ccavm.ChannelArea != CHAREA.None)
            {
                int position = DataConst.GetConsoleModulePosition(ccavm.PosNo);//the column index
                IEnumerable<int> chList = DataConfig.GetDB(ccavm.UnitID).ChannelEnumeration(ccavm.ChannelArea);

                foreach (var item in chList)
                {
                    var cai = ChannelAreaInfo.GetChannelAreaInfo(ccavm.ChannelArea, item);
                    var haveTheSameAssign = ccavm.m_dlgHaveTheSameAssignInThisLayer(ccavm.ConsoleID, ccavm.PosNo, ccavm.UnitID, cai);
                    var cdo = new ChannelDataObj(ccavm.UnitID, cai);

                    System.Windows.Controls.ToolTip tooltip = new ToolTip();
                    ChannelLabel dl = new ChannelLabel(cdo);
                    tooltip.Content = dl;

                    ChannelItemObj cio = new ChannelItemObj(item, !haveTheSameAssign, tooltip);

                    RadioButton ch_radioButton = new RadioButton();
                    ch_radioButton.Content = cio.ChannelAccessKey;
                    ch_radioButton.IsEnabled = cio.IsEnabled;
                    ch_radioButton.ToolTip = cio.ToolTip;

                    // IsChecked is bound two-way to Channel through a converter whose parameter is
                    // this button's own channel, so checking the button writes that channel back.
                    Binding binding = new Binding("Channel");
                    binding.Mode = BindingMode.TwoWay;
                    binding.Converter = new ChannelRadioButtonIsCheckedConverter();
                    binding.ConverterParameter = cio.Channel;

                    ch_radioButton.SetBinding(RadioButton.IsCheckedProperty, binding);
                    ch_radioButton.Width = 65;
                    channelRadioButtonList.Add(ch_radioButton);
                }
            }

            return channelRadioButtonList;
        }
    }
}

/// <summary>
/// Selection-change arguments raised for the picker's SelectedDataChanged event. Handlers of the
/// generic EventHandler type are called directly, and any other handler type is left to the base
/// implementation.
/// </summary>
internal class SelectionGroupBoxChangedEventArgs : System.Windows.Controls.SelectionChangedEventArgs
{
    #region Instance Constructor
    public SelectionGroupBoxChangedEventArgs(System.Windows.RoutedEvent eventId, System.Collections.IList removedItems, System.Collections.IList addedItems)
        : base(eventId, removedItems, addedItems)
    {

    }
    #endregion

    #region Instance Methods
    protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
    {
        // If the handler is of the expected type...
        EventHandler<System.Windows.Controls.SelectionChangedEventArgs> handler = genericHandler as EventHandler<System.Windows.Controls.SelectionChangedEventArgs>;
        if (handler != null)
        {
            // ...call it directly for better performance.
            handler(genericTarget, this);
        }
        else
        {
            // ...otherwise, call the base class implementation.
            base.InvokeEventHandler(genericHandler, genericTarget);
        }
    }
    #endregion
}
