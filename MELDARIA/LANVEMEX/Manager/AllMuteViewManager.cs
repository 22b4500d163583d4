/*
 * Manages the single all-mute panel and the tool window that hosts it. Instance hands out one
 * shared manager, but only while the document reports a valid processor. CreateWindow builds the
 * panel on demand and wraps it in a topmost tool window, reusing the panel and its window while
 * they exist. Detach and DisposeViewControl close that window and dispose the panel, so the next
 * CreateWindow starts fresh.
 */
namespace MELDARIA.LANVEMEX.Manager {
    using System.Windows;
    using System.Windows.Controls;
    using MELDARIA.LANVEMEX.Data;
    using MELDARIA.LANVEMEX.Wnd;
    using MELDARIA.LANVEMEXCtrl;
    using MELDARIA.MonitorView;
    using MELDARIA.WPFHelper;

    /// <summary>
    /// コンソール全体の MainView表示を管理するクラス
    /// </summary>
    public class AllMuteViewManager : MainViewManagerBase, IMainViewManager {

        /// <summary>
        /// singleton method
        /// </summary>
        public static AllMuteViewManager Instance {
            get {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // Returns null without creating the manager while no valid processor is present,
                // so every caller must check for null. Once created, the same instance is returned
                // on later valid reads.
                if (!doc.HasValidProcessor) {
                    return null;
                } 

                if (m_Instance == null) {
                    m_Instance = new AllMuteViewManager();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        private AllMuteViewManager() {
        }

        /// <summary>
        /// 親ウィンドウ界のViewを閉じる
        /// </summary>
        public override void Detach() {
            DisposeViewControl();
        }

        public override void DisposeViewControl() {
            if (m_panelAllMute != null) {                
                var window = m_panelAllMute.Parent as ContentsWindow;
                if (window != null) {
                    // Clearing Content first releases the panel from the window before the window
                    // closes and the panel is disposed.
                    window.Content = null;
                    window.Close();
                }
                m_panelAllMute.Dispose();
                m_panelAllMute = null;
            }  
        }

        /// <summary>
        /// 各Viewが画面（Window）を生成する。
        /// </summary>
        /// <returns>create success => window</returns>
        public override ContentControl CreateWindow() {
            if (m_panelAllMute == null) {
                m_panelAllMute = new AllMutePanel();
            }

            // A WPF element can have only one logical parent, so a panel that is already hosted
            // hands back its existing window instead of being placed in a second one.
            if (m_panelAllMute.Parent != null) {
                return m_panelAllMute.Parent as ContentControl;
            }

            ContentsWindow window = CreateContentsWindow(ViewKind.AllMuteView, m_panelAllMute);
            window.WindowStyle = System.Windows.WindowStyle.ToolWindow;
            window.Topmost = true;            
            return window;
        }

        private AllMutePanel m_panelAllMute;
        private static AllMuteViewManager m_Instance;
    }


}
