/*
 * Builds, in code, a bordered grid with a value text on the left and up/down repeat buttons on the
 * right. BindParameter binds the text and the numeric Value to separate paths, so the shown text
 * is not computed from Value. Each click, repeat or wheel step adds or subtracts SmallChange and
 * clamps the result to Minimum..Maximum. The new Value flows back to the source through the
 * two-way binding. Close detaches the handlers and clears the bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// 数値アップダウンコントロール: shows a formatted text of the bound object and steps its value
    /// up or down by SmallChange inside Minimum..Maximum (buttons or mouse wheel).
    /// </summary>
    public class NumericUpDownCtrl : UserControl
    {
        /// <summary>
        /// Two-way by default, so any binding on Value writes back; BindParameter also sets TwoWay
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDownCtrl),
                new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private TextBlock m_txtValue;
        private RepeatButton m_btnUp;
        private RepeatButton m_btnDown;

        public NumericUpDownCtrl()
        {
            // The range defaults to 0..100 with step 1 until SetValueMinMaxSmallChange is called.
            // The current Value is clamped only when it next changes.
            Minimum = 0;
            Maximum = 100;
            SmallChange = 1;

            m_txtValue = new TextBlock();
            m_txtValue.VerticalAlignment = VerticalAlignment.Center;
            m_txtValue.HorizontalAlignment = HorizontalAlignment.Right;
            m_txtValue.Margin = new Thickness(2, 0, 2, 0);

            m_btnUp = new RepeatButton();
            m_btnUp.Content = "\u25B2";
            m_btnUp.FontSize = 6;
            m_btnUp.Click += new RoutedEventHandler(m_btnUp_Click);
            m_btnDown = new RepeatButton();
            m_btnDown.Content = "\u25BC";
            m_btnDown.FontSize = 6;
            m_btnDown.Click += new RoutedEventHandler(m_btnDown_Click);

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // The Auto width keeps the button column at the arrows' size; the text column takes
            // the rest.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRowSpan(m_txtValue, 2);
            Grid.SetColumn(m_btnUp, 1);
            Grid.SetColumn(m_btnDown, 1);
            Grid.SetRow(m_btnDown, 1);
            grid.Children.Add(m_txtValue);
            grid.Children.Add(m_btnUp);
            grid.Children.Add(m_btnDown);

            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = System.Windows.Media.Brushes.Gray;
            border.Child = grid;
            this.Content = border;

            this.MouseWheel += new MouseWheelEventHandler(NumericUpDownCtrl_MouseWheel);
        }

        /// <summary>値</summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double SmallChange { get; private set; }

        /// <summary>
        /// Binds the value to sValuePath and the shown text to sTextPath of the DataContext.
        /// </summary>
        public void BindParameter(string sValuePath, string sTextPath)
        {
            Binding bindValue = new Binding(sValuePath);
            bindValue.Mode = BindingMode.TwoWay;
            this.SetBinding(ValueProperty, bindValue);
            // Uses the default mode, so the text changes only when the source reports a change on
            // sTextPath, not when Value changes.
            m_txtValue.SetBinding(TextBlock.TextProperty, new Binding(sTextPath));
        }

        public void SetValueMinMaxSmallChange(double dMin, double dMax, double dSmallChange)
        {
            Minimum = dMin;
            Maximum = dMax;
            SmallChange = dSmallChange;
        }

        public void SetToolTipText(string sText)
        {
            this.ToolTip = sText;
        }

        /// <summary>
        /// Releases the bindings and handlers when the owner closes.
        /// </summary>
        public void Close()
        {
            // Removal works because new delegates to the same instance method compare equal to the
            // ones added.
            m_btnUp.Click -= new RoutedEventHandler(m_btnUp_Click);
            m_btnDown.Click -= new RoutedEventHandler(m_btnDown_Click);
            this.MouseWheel -= new MouseWheelEventHandler(NumericUpDownCtrl_MouseWheel);
            BindingOperations.ClearAllBindings(m_txtValue);
            BindingOperations.ClearAllBindings(this);
        }

        private void ChangeValue(double dDelta)
        {
            // Clamp example: Value 99.5, SmallChange 1 and Maximum 100 give 100. If Minimum
            // exceeds Maximum, Math.Max wins and Value becomes Minimum.
            Value = Math.Max(Minimum, Math.Min(Maximum, Value + dDelta));
        }

        private void m_btnUp_Click(object sender, RoutedEventArgs e)
        {
            ChangeValue(SmallChange);
        }

        private void m_btnDown_Click(object sender, RoutedEventArgs e)
        {
            ChangeValue(-SmallChange);
        }

        private void NumericUpDownCtrl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The buttons need no such check, because disabling this control also disables its
            // children.
            if (!IsEnabled) return;
            // One step per event, whatever the delta's size; a delta of 240 still moves a single
            // SmallChange.
            ChangeValue(e.Delta > 0 ? SmallChange : -SmallChange);
            // Marked handled so a parent scroll viewer does not also scroll.
            e.Handled = true;
        }
    }
}
