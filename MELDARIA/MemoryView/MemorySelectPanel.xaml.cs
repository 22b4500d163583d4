/*
 * A list of memories that re-raises user actions as two bubbling routed events and highlights one
 * chosen memory. A selection change in the inner ListBox m_MemoryList becomes SelectionChanged,
 * and a double-click or Enter on a selected item becomes MemoryChanged. Both events carry the
 * ListBox as their source. Separately, the control keeps a 1-based current memory number, which is
 * set only through SetCurrentMemory. SetCurrentMemory moves the list selection and restyles the
 * item containers it can reach. It finds each container's template border and its data-template
 * name text with FindName and the recursive FindVisualChild.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using MELDARIA.WPFHelper;

namespace MELDARIA.MemoryView
{
    /// <summary>
    /// MemorySelectPanel.xaml 的互動邏輯
    /// </summary>
    public partial class MemorySelectPanel : UserControl
    {
        /// <summary>
        /// Bubbling lets any ancestor element handle these with a plain RoutedEventHandler, as the
        /// host panel does by subscribing to the CLR wrappers below.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MemorySelectPanel));
        public static readonly RoutedEvent MemoryChangedEvent = EventManager.RegisterRoutedEvent("MemoryChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MemorySelectPanel));

        /// <summary>
        /// The CLR event wrapper maps += and -= onto AddHandler and RemoveHandler, so code and XAML
        /// subscribers share the same routed handler store.
        /// </summary>
        public event RoutedEventHandler SelectionChanged      // 當前記憶體變更
        {
            add { base.AddHandler(SelectionChangedEvent, value); }
            remove { base.RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RoutedEventHandler MemoryChanged       // 按下 Change 鈕
        {
            add { base.AddHandler(MemoryChangedEvent, value); }
            remove { base.RemoveHandler(MemoryChangedEvent, value); }
        }

        /// <summary>
        /// A 1-based memory number that starts at 1 and changes only in SetCurrentMemory. A user
        /// clicking a different list item does not change it, so GetCurrentMemory reports the last
        /// applied memory, not the clicked one.
        /// </summary>
        private int m_nCurMemSel;    // 紀錄當前的記憶體

        public MemorySelectPanel()
        {
            try
            {
                InitializeComponent();

                m_nCurMemSel = 1;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // SelectionChanged is raised once on load, with the list as source, so listeners
                // can sync with whatever selection the list starts with, even before the user
                // selects anything.
                this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, m_MemoryList));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_MemoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox list = sender as ListBox;

                if (list != null)
                {
                    // ContainerFromIndex gives null when nothing is selected (index -1) or when
                    // the selected item has no generated container, and in that case no event is
                    // raised.
                    ListBoxItem item = list.ItemContainerGenerator.ContainerFromIndex(list.SelectedIndex) as ListBoxItem;

                    if (item != null)
                    {
                        this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, list));
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_MemoryList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The same guard as for selection means a double-click only raises MemoryChanged
                // when a selected item has a live container.
                ListBox list = sender as ListBox;

                if (list != null)
                {
                    ListBoxItem item = list.ItemContainerGenerator.ContainerFromIndex(list.SelectedIndex) as ListBoxItem;

                    if (item != null)
                    {
                        this.RaiseEvent(new RoutedEventArgs(MemoryChangedEvent, list));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_MemoryList_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only the Enter key acts; all other keys pass through untouched.
                if (e.Key == Key.Enter)
                {
                    ListBox list = sender as ListBox;

                    if (list != null)
                    {
                        ListBoxItem item = list.ItemContainerGenerator.ContainerFromIndex(list.SelectedIndex) as ListBoxItem;

                        if (item != null)
                        {
                            this.RaiseEvent(new RoutedEventArgs(MemoryChangedEvent, list));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public int GetCurrentMemory()
        {
            return m_nCurMemSel;
        }

        public void SetCurrentMemory(int nMemoryNo)
        {
            m_nCurMemSel = nMemoryNo;

            // The 1-based number becomes a 0-based index, so memory 3 selects index 2. Changing
            // SelectedIndex also raises the ListBox's own SelectionChanged.
            this.m_MemoryList.SelectedIndex = this.m_nCurMemSel - 1;            // 更換當前 Memory 位置
            
            // Set List Background color. & XAML DataTemplate
            for (int i = 0; i < m_MemoryList.Items.Count; i++)
            {
                // This first pass resets every realized container to the default brush and normal
                // weight, so the old highlight is cleared before the second pass marks the new
                // one. Containers that don't exist yet return null and are skipped.
                ListBoxItem item = this.m_MemoryList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                if (item != null)
                {
                    // 背景
                    Border itemBD = item.Template.FindName("itemBD", item) as Border;

                    if (itemBD != null)
                    {
                        // FindResource searches resources upward from this control by key.
                        itemBD.Background = this.FindResource("MemoryItemDefaultBrush") as Brush;
                    }

                    // 粗體
                    ContentPresenter cp = FindVisualChild<ContentPresenter>(item);
                    // The name TextBlock lives inside the item's DataTemplate, so it is found by
                    // locating the item's ContentPresenter and asking the template for
                    // "MemoryName" in that presenter's name scope.
                    DataTemplate dt = cp.ContentTemplate;
                    TextBlock tb = dt.FindName("MemoryName", cp) as TextBlock;
                    if (tb != null)
                    {
                        tb.FontWeight = FontWeights.Normal;
                    }
                }
            }

            // In the second pass, only the container at the new selected index gets the crimson
            // brush and ultra-bold name. If that index has no container, nothing is highlighted.
            ListBoxItem l_MemoryItem = this.m_MemoryList.ItemContainerGenerator.ContainerFromIndex(this.m_MemoryList.SelectedIndex) as ListBoxItem;

            if (l_MemoryItem != null)
            {
                //背景
                Border itemBD = l_MemoryItem.Template.FindName("itemBD", l_MemoryItem) as Border;

                if (itemBD != null)
                {
                    itemBD.Background = this.FindResource("D2000_CrimsonRed") as Brush;
                }

                //粗體
                ContentPresenter cp = FindVisualChild<ContentPresenter>(l_MemoryItem);
                DataTemplate dt = cp.ContentTemplate;
                TextBlock tb = dt.FindName("MemoryName", cp) as TextBlock;
                if (tb != null)
                {
                    tb.FontWeight = FontWeights.UltraBold;
                }
            }
        }
        
        /// <summary>
        /// 搜尋某物件的子視覺元素搜尋實作
        /// </summary>
        /// <typeparam name="childItem">目標子物件型別。  </typeparam>
        /// <param name="obj">目標父物件型別。  </param>
        /// <returns>回傳找到的第一個型別物件在此次搜尋的子物件樹中，若未找到，回傳 null。  </returns>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            // A depth-first pre-order search: each child is tested before its own descendants, in
            // GetChild order. The first match wins, and null comes back when no descendant
            // matches, including for a leaf.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }
    }
}
