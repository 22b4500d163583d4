/*
 * Shows unit managers in a list box, one row per manager with its unit ID and name, and turns the
 * list box's selection changes into the panel's own bubbling UnitSelectionChanged routed event.
 * Callers supply the items with BindingUnitManagerCollection. They can select one from code with
 * SelectUnitItem, setting IsNotifyDisabled around that call when no event should follow.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Manager;

namespace MELDARIA.UnitView
{
    /// <summary>
    /// ユニット(プロセッサ、コンソール)の一覧。選択を変えると UnitSelectionChanged を、
    /// 選ばれたユニットのマネージャを OriginalSource にして通知する。
    /// </summary>
    public class UnitViewPanel : UserControl
    {
        public static readonly RoutedEvent UnitSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "UnitSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UnitViewPanel));

        private readonly ListBox m_lbxUnit = new ListBox();

        public UnitViewPanel()
        {
            this.Height = 150;

            // 1行: "ID  名前"
            FrameworkElementFactory fefPanel = new FrameworkElementFactory(typeof(StackPanel));
            fefPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory fefID = new FrameworkElementFactory(typeof(TextBlock));
            // Both bindings resolve against each item, so every item needs a LANVEMEXUnitInfo
            // property that has UnitIDText and UnitName.
            fefID.SetBinding(TextBlock.TextProperty, new Binding("LANVEMEXUnitInfo.UnitIDText"));
            fefID.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 8, 0));
            FrameworkElementFactory fefName = new FrameworkElementFactory(typeof(TextBlock));
            fefName.SetBinding(TextBlock.TextProperty, new Binding("LANVEMEXUnitInfo.UnitName"));
            fefPanel.AppendChild(fefID);
            fefPanel.AppendChild(fefName);
            m_lbxUnit.ItemTemplate = new DataTemplate { VisualTree = fefPanel };

            m_lbxUnit.SelectionChanged += new SelectionChangedEventHandler(m_lbxUnit_SelectionChanged);
            this.Content = m_lbxUnit;
        }

        /// <summary>
        /// true の間は選択変更を通知しない(プログラムからの選択用)。
        /// </summary>
        public bool IsNotifyDisabled { get; set; }

        public event RoutedEventHandler UnitSelectionChanged
        {
            add { AddHandler(UnitSelectionChangedEvent, value); }
            remove { RemoveHandler(UnitSelectionChangedEvent, value); }
        }

        /// <summary>
        /// 表示するユニットマネージャの一覧を結び付ける。一覧の変更はそのまま表示に反映される。
        /// </summary>
        public void BindingUnitManagerCollection(IEnumerable<IUnitManager> colUnitManager)
        {
            m_lbxUnit.ItemsSource = colUnitManager;
        }

        /// <summary>
        /// ユニットを選択状態にする。
        /// </summary>
        public void SelectUnitItem(IUnitManager manUnit)
        {
            // Setting SelectedItem raises the list box's SelectionChanged, which reaches the
            // handler below just as a user's click would.
            m_lbxUnit.SelectedItem = manUnit;
        }

        void m_lbxUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so the list box's own SelectionChanged stops here and parents see
            // only UnitSelectionChanged.
            e.Handled = true;
            IUnitManager manUnit = m_lbxUnit.SelectedItem as IUnitManager;
            // A cleared selection, or an item that is not an IUnitManager, gives null and raises
            // nothing.
            if (IsNotifyDisabled || manUnit == null)
            {
                return;
            }
            RaiseEvent(new RoutedEventArgs(UnitSelectionChangedEvent, manUnit));
        }
    }
}
