/*
 * Builds a console screen in a dock panel, with the function switch strip docked at the top and
 * the console panel filling the rest. Callers attach the strip and the panel and bind a status
 * object as the data context. They then attach or detach that object by setting mode and pass
 * activation on to the panel. Dispose inactivates the panel, detaches the status object and
 * empties the dock panel.
 */
using System;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// コンソールのメインビュー。上にファンクションスイッチ、その下にコンソールパネルを並べる。
    /// </summary>
    public class ConsoleView : UserControl, IDisposable
    {
        private readonly DockPanel m_dockMain = new DockPanel();
        private ConsoleViewPanel m_ConsoleViewPanel;
        private ConsoleStatusObj m_objConsoleStatus;

        public ConsoleView(ConsoleIDType nConsoleID)
        {
            this.Content = m_dockMain;
        }

        public void AttachFunctionCtrl(FunctionCtrl ctrl)
        {
            DockPanel.SetDock(ctrl, Dock.Top);
            // Inserted at index 0 so the strip is docked first even if the panel was attached
            // before it; the last child, the panel, fills the remaining space through the dock
            // panel's default last-child fill.
            m_dockMain.Children.Insert(0, ctrl);
        }

        public void AttachConsoleViewPanel(ConsoleViewPanel panel)
        {
            m_ConsoleViewPanel = panel;
            m_dockMain.Children.Add(panel);
        }

        /// <summary>
        /// コンソールの状態(フェーダーレイヤー、キーロック)を受け取り、画面へ反映させる。
        /// </summary>
        public void BindConsoleStatusObject(ConsoleStatusObj obj)
        {
            m_objConsoleStatus = obj;
            this.DataContext = obj;
        }

        /// <summary>
        /// 表示中: パネルのレイヤー追従を始める。
        /// </summary>
        public void Activate()
        {
            if (m_ConsoleViewPanel != null)
            {
                m_ConsoleViewPanel.Activate();
            }
        }

        public void Inactivate()
        {
            if (m_ConsoleViewPanel != null)
            {
                m_ConsoleViewPanel.Inactivate();
            }
        }

        /// <summary>
        /// 設定モード(オフライン)では装置の状態を受け取らず、オンラインでは受け取る。
        /// </summary>
        public void ChangeConsoleMode(bool bSettingMode)
        {
            if (m_objConsoleStatus == null)
            {
                return;
            }
            // Detaches in both modes, so only the online branch leaves the object attached.
            m_objConsoleStatus.Detach();
            if (!bSettingMode)
            {
                m_objConsoleStatus.Attach();
            }
        }

        public void Dispose()
        {
            Inactivate();
            if (m_objConsoleStatus != null)
            {
                m_objConsoleStatus.Detach();
                m_objConsoleStatus = null;
            }
            m_dockMain.Children.Clear();
            m_ConsoleViewPanel = null;
        }
    }
}
