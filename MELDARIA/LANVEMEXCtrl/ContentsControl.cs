/*
 * Hosts content views as tabs. Each TabItem carries its ContentsItem in Tag, so the selected
 * content type can be read back and a tab can be selected by type. A Dock button above the tabs
 * raises the bubbling DockAction event for the owner to handle. ActivateChannel pushes the current
 * target into every tab view that implements IActivatePanel or IActivateMeterPanel. It gets that
 * target from the delegates given at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// コンテンツビューのタブ1つ分: コンテンツの種類、見出し、画面。
    /// </summary>
    public class ContentsItem
    {
        public ContentsItem(ContentsType nContentsType, string strHeader, UserControl ucView)
        {
            ContentsType = nContentsType;
            Header = strHeader;
            View = ucView;
        }

        public ContentsType ContentsType { get; private set; }

        public string Header { get; private set; }

        public UserControl View { get; private set; }
    }

    /// <summary>
    /// コンテンツビュー/レベルモニタ: ContentsItem をタブで並べる。ドッキング切替ボタンで DockAction を発行する。
    /// </summary>
    public class ContentsControl : UserControl
    {
        /// <summary>
        /// ドッキング/フローティングの切替を求めるイベント
        /// </summary>
        public static readonly RoutedEvent DockActionEvent = EventManager.RegisterRoutedEvent("DockAction", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContentsControl));

        private readonly TabControl m_tab = new TabControl();

        /// <summary>対象チャンネル(コンテンツビュー)</summary>
        private readonly Func<ChannelAreaInfo> m_dlgGetTargetChannelAreaInfo;

        /// <summary>対象レベルエリア(レベルモニタ)</summary>
        private readonly Func<LevelAreaInfo> m_dlgGetTargetLevelAreaInfo;

        public ContentsControl(ViewKind nViewKind
                             , Func<ChannelAreaInfo> dlgGetTargetChannelAreaInfo
                             , Func<LevelAreaInfo> dlgGetTargetLevelAreaInfo)
        {
            ViewKind = nViewKind;
            m_dlgGetTargetChannelAreaInfo = dlgGetTargetChannelAreaInfo;
            m_dlgGetTargetLevelAreaInfo = dlgGetTargetLevelAreaInfo;

            Button btnDock = new Button();
            btnDock.Content = "Dock";
            // Raised from this control, with this as source, so handlers higher in the visual tree
            // receive it.
            btnDock.Click += (sender, e) => RaiseEvent(new RoutedEventArgs(DockActionEvent, this));
            DockPanel.SetDock(btnDock, Dock.Top);
            btnDock.HorizontalAlignment = HorizontalAlignment.Right;

            DockPanel dock = new DockPanel();
            dock.Children.Add(btnDock);
            // Added last, so the tab control fills the space below the button, because DockPanel
            // fills its last child by default.
            dock.Children.Add(m_tab);
            this.Content = dock;
        }

        public event RoutedEventHandler DockAction
        {
            add { AddHandler(DockActionEvent, value); }
            remove { RemoveHandler(DockActionEvent, value); }
        }

        public ViewKind ViewKind { get; private set; }

        /// <summary>
        /// 選択中のタブのコンテンツ種類。設定すると、その種類のタブを選ぶ(無ければ変えない)。
        /// </summary>
        public ContentsType ActiveContentsType
        {
            get
            {
                // SelectedItem is null when there are no tabs; OnlyOneType is returned in that
                // case.
                TabItem item = m_tab.SelectedItem as TabItem;
                if (item != null)
                {
                    // The cast holds only for tabs made by CreateTabItem, whose Tag is a
                    // ContentsItem.
                    return ((ContentsItem)item.Tag).ContentsType;
                }
                return ContentsType.OnlyOneType;
            }
            set
            {
                // With duplicate types, the first matching tab wins.
                foreach (TabItem item in m_tab.Items)
                {
                    if (((ContentsItem)item.Tag).ContentsType == value)
                    {
                        m_tab.SelectedItem = item;
                        return;
                    }
                }
            }
        }

        public void AddContentsItem(ContentsItem item)
        {
            m_tab.Items.Add(CreateTabItem(item));
        }

        public void ClearContentsTabItems()
        {
            m_tab.Items.Clear();
        }

        public void ReplaceContentsItem(int nIndex, ContentsItem item)
        {
            // Captured before the swap because replacing the selected TabItem can move the
            // selection. Restoring by index selects the new tab. An invalid nIndex throws from the
            // Items indexer.
            bool bSelected = m_tab.SelectedIndex == nIndex;
            m_tab.Items[nIndex] = CreateTabItem(item);
            if (bSelected)
            {
                m_tab.SelectedIndex = nIndex;
            }
        }

        /// <summary>
        /// 各タブの画面に対象チャンネル(レベルモニタでは対象レベルエリア)をアクティブにさせる。
        /// </summary>
        public void ActivateChannel()
        {
            foreach (TabItem item in m_tab.Items)
            {
                // A view may implement both interfaces and then receives both targets. A null
                // delegate skips that kind of activation.
                IActivatePanel panel = item.Content as IActivatePanel;
                if (panel != null && m_dlgGetTargetChannelAreaInfo != null)
                {
                    // The delegate is called once per tab, so each view gets the target current at
                    // that moment.
                    panel.ChangeActivePanel(m_dlgGetTargetChannelAreaInfo());
                }
                IActivateMeterPanel meter = item.Content as IActivateMeterPanel;
                if (meter != null && m_dlgGetTargetLevelAreaInfo != null)
                {
                    meter.ChangeActivePanel(m_dlgGetTargetLevelAreaInfo());
                }
            }
        }

        private static TabItem CreateTabItem(ContentsItem item)
        {
            TabItem tabItem = new TabItem();
            tabItem.Header = item.Header;
            tabItem.Content = item.View;
            // ActiveContentsType casts this Tag back to ContentsItem.
            tabItem.Tag = item;
            return tabItem;
        }
    }
}
