/*
 * Shows one row of channel flows as a list box with a name panel above it, and passes the user's
 * actions outward. Selection changes are raised again as the bubbling ChannelFlowDirectSelect
 * routed event. Mouse enter and leave on BoxButtons inside the control go to a delegate supplied
 * by the creator. Dragging onto the list, and keys pressed without Ctrl, are suppressed.
 * BindingUnitInfo may be called after construction to tint the border and add a unit label, and
 * Close undoes the constructor's wiring, clears the grid and raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// Interaction logic for FlowView.xaml
    /// </summary>
    public partial class FlowView : UserControl
    {
        /// <summary>
        /// FlowView の閉じるイベント
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// FlowView ユーザーコントロール内で選択されていたユニットの通知
        /// </summary>
        public static readonly RoutedEvent ChannelFlowDirectSelectEvent = EventManager.RegisterRoutedEvent("ChannelFlowDirectSelect", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ListBox));

        /// <summary>
        /// CLR wrapper so callers can subscribe with +=. Handlers are stored by this element's
        /// routed event system, not in a delegate field.
        /// </summary>
        public event RoutedEventHandler ChannelFlowDirectSelect
        {
            add { AddHandler(ChannelFlowDirectSelectEvent, value); }
            remove { RemoveHandler(ChannelFlowDirectSelectEvent, value); }
        }

        /// <summary>
        /// Keeps each routed event with the exact handler instance passed to AddHandler, so Close
        /// can give the same pairs to RemoveHandler.
        /// </summary>
        Dictionary<RoutedEvent, RoutedEventHandler> m_dicHandler = new Dictionary<RoutedEvent, RoutedEventHandler>();

        /// <summary>
        /// Set once in the constructor. It decides the name panel margin here and where
        /// BindingUnitInfo places the unit label.
        /// </summary>
        public MELDARIA.LANVEMEX.Data.FlowPanelType FlowPanelType { get; private set; }
        public FlowViewNamePanel m_panelFlowView;
        private Action<BoxButton, bool> m_dlgSetStereoPairBoxButtonMouseOverActive;

        public FlowView(FlowPanelType nFlowPanelType, IList<ChannelFlow> lstChannelFlow, Action<BoxButton, bool> dlgSetStereoPairBoxButtonMouseOverActive)
        {
            // Any failure is logged and then rethrown, so the caller still sees construction fail.
            try
            {
                InitializeComponent();

                //引数を設定
                this.m_ListBox.ItemsSource = lstChannelFlow;
                this.m_ListBox.Background = Brushes.Transparent;
                // Keeps SelectedItem in step with the current item of the collection view over
                // lstChannelFlow.
                this.m_ListBox.IsSynchronizedWithCurrentItem = true;

                this.m_ListBox.DragEnter += new DragEventHandler(m_ListBox_DragEnter);
                this.m_ListBox.SelectionChanged += new SelectionChangedEventHandler(m_ListBox_SelectionChanged);
                this.m_ListBox.PreviewKeyDown += new KeyEventHandler(m_ListBox_PreviewKeyDown);

                this.FlowPanelType = nFlowPanelType;
                // The name panel goes into the grid's first row, above the list box.
                this.m_panelFlowView = new FlowViewNamePanel(this.FlowPanelType);
                //暫定HED,SUB_IN時のYOFF調整
                if (this.FlowPanelType == FlowPanelType.Input || this.FlowPanelType == FlowPanelType.Bus)
                {
                    // Input and bus rows start with the 120-wide channel label, so the name panel
                    // shifts 120 to the right to sit over the boxes; output rows keep no margin.
                    this.m_panelFlowView.Margin = new Thickness(120, 0, 0, 0);
                }
                this.m_Grid.Children.Add(this.m_panelFlowView);

                // The handlers are attached to the FlowView itself, so enter and leave events from
                // any BoxButton routed through it are caught without wiring each button.
                this.m_dlgSetStereoPairBoxButtonMouseOverActive = dlgSetStereoPairBoxButtonMouseOverActive;
                m_dicHandler[BoxButton.BoxButtonMouseEnterEvent] = new RoutedEventHandler(BoxButton_Enter);
                m_dicHandler[BoxButton.BoxButtonMouseLeaveEvent] = new RoutedEventHandler(BoxButton_Leave);

                foreach (var item in m_dicHandler)
                {
                    this.AddHandler(item.Key, item.Value);
                }

            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 直接 listbox にドラック操作したのを stop
        /// </summary>
        private void m_ListBox_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Reporting no effect and marking the event handled refuses drops aimed directly
                // at the list box.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }


        //listbox 選択変更で発生
        private void m_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Every selection change becomes a ChannelFlowDirectSelect event raised from this
                // control, which bubbles up to its ancestors.
                this.RaiseEvent(new RoutedEventArgs(ChannelFlowDirectSelectEvent, e));
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                //押されているキーがコントロールであったならば操作を実行
                if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                {
                    // With Ctrl held, the key reaches the list box as usual. Any other key is
                    // marked handled in the preview phase, so the list box never processes it and
                    // plain navigation keys do not move the selection.
                    return;
                }
                //押されているキーがコントロールでなかったならば操作していない
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void BoxButton_Enter(object sender, RoutedEventArgs e)
        {
            try
            {
                // target is null when the original source is not a BoxButton, and it is passed on
                // as null.
                var target = e.OriginalSource as BoxButton;
                this.m_dlgSetStereoPairBoxButtonMouseOverActive(target, true);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void BoxButton_Leave(object sender, RoutedEventArgs e)
        {
            try
            {
                var target = e.OriginalSource as BoxButton;
                this.m_dlgSetStereoPairBoxButtonMouseOverActive(target, false);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Releases what the constructor set up. Removing with new delegates works because
        /// delegates to the same method on the same instance compare equal.
        /// </summary>
        public void Close()
        {
            foreach (var item in m_dicHandler)
            {
                this.RemoveHandler(item.Key, item.Value);
            }

            this.m_ListBox.ItemsSource = null;
            this.m_ListBox.DragEnter -= new DragEventHandler(m_ListBox_DragEnter);
            this.m_ListBox.SelectionChanged -= new SelectionChangedEventHandler(m_ListBox_SelectionChanged);
            this.m_ListBox.PreviewKeyDown -= new KeyEventHandler(m_ListBox_PreviewKeyDown);
            this.m_panelFlowView = null;
            // Removes every child of m_Grid, including the name panel and any unit label panels
            // added by BindingUnitInfo.
            this.m_Grid.Children.Clear();
            if (Closed != null)
            {
                // Raised with null EventArgs, so handlers must not dereference the second
                // argument.
                Closed(this, null);
            }

        }

        /// <summary>
        /// Only a ProcessorInfo has any effect; other UnitInfo types leave the view unchanged. Each
        /// call adds another label panel to m_Grid, and it stays until Close.
        /// </summary>
        public void BindingUnitInfo(UnitInfo infoUnit)
        {
            var infoProc = infoUnit as ProcessorInfo;
            if (infoProc != null)
            {
                this.m_ListBox.BorderBrush = ColorAttribute.GetAttribute(infoProc.UnitID);
                //方法1 Unit番号を表示
                var Unitlabel = new Label();
                Unitlabel.Content = infoProc.UnitID.ToString();
                // FindResource searches up the element tree and then the application resources,
                // and it throws if the key is missing. That exception is not caught here.
                Unitlabel.Foreground = this.FindResource("2012C_IndicationYellowBrush") as Brush;
                //方法２Unit名を表示
                var UnitNameText = new TextBlock();
                UnitNameText.TextAlignment = TextAlignment.Center;
                UnitNameText.VerticalAlignment = VerticalAlignment.Center;
                UnitNameText.Width = 85;
                UnitNameText.Foreground = Brushes.WhiteSmoke;
                UnitNameText.TextTrimming = TextTrimming.CharacterEllipsis;
                var bindUnitName = new Binding("UnitName");
                bindUnitName.Mode = BindingMode.OneWay;
                UnitNameText.SetBinding(TextBlock.TextProperty, bindUnitName);
                // The binding source is the passed UnitInfo, so the one-way binding follows later
                // UnitName changes if that object raises property change notification.
                UnitNameText.DataContext = infoUnit;
                //toollipにはユニット名を表示
                var bindTooltip = new Binding("Text");
                bindTooltip.RelativeSource = RelativeSource.Self;
                // The tooltip is bound to the TextBlock's own Text, so a name cut to an ellipsis
                // by the 85-wide box can still be read in full.
                UnitNameText.SetBinding(ToolTipProperty, bindTooltip);
                //親をstack panelにして並べて表示！
                var stackpanel = new StackPanel();
                stackpanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                //その他合成はGPIOがUnit01と同じ場所にあるので、少し移動
                if (this.FlowPanelType == FlowPanelType.Output)
                {
                    // Output rows start with boxes, so the label goes 610 to the right, past the
                    // box names and over the channel label column.
                    stackpanel.Margin = new Thickness(610, 0, 0, 0); //フェーダーを除いたListboxの幅(600)いったん
                }
                //その他合成以外は見栄えも悪いし左寄せする
                else
                {
                    stackpanel.HorizontalAlignment = HorizontalAlignment.Left;
                }
                stackpanel.Children.Add(Unitlabel);
                stackpanel.Children.Add(UnitNameText);

                this.m_Grid.Children.Add(stackpanel);
            }
        }
    }
}
