/*
 * Keeps one process-wide ViewSettings that holds a ViewPARAM for each ViewKind. The ViewPARAM for
 * a kind is built on its first request and then reused. Every getter and setter goes through
 * GetViewPARAM, so all of them work on that one object. A window can take its saved bounds with
 * GetRefWindowLocation and later store its current bounds and state with ChangeSetWindowLocation.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// 画面種別ごとの画面情報(ViewPARAM)を保持する。値は ViewPARAM が設定ファイルに書き込む。
    /// </summary>
    public class ViewSettings
    {
        private static ViewSettings m_Instance;

        /// <summary>
        /// Once a kind is stored here, later calls return the same object, so values set through
        /// the ChangeSet methods stay on it.
        /// </summary>
        private readonly Dictionary<ViewKind, ViewPARAM> m_dicViewPARAM = new Dictionary<ViewKind, ViewPARAM>();

        private ViewSettings()
        {
        }

        public static ViewSettings GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new ViewSettings();
            }
            return m_Instance;
        }

        /// <summary>
        /// 画面情報を得る。初めて求められた種別は設定ファイルから読み込む。
        /// </summary>
        public ViewPARAM GetViewPARAM(ViewKind nViewKind)
        {
            ViewPARAM param;
            // The rectangle below is passed to ViewPARAM only for a kind that is not yet in the
            // cache.
            if (!m_dicViewPARAM.TryGetValue(nViewKind, out param))
            {
                // 設定ファイルに値が無いときの位置と大きさ
                Rectangle rectInit = (nViewKind == ViewKind.LANVEMEX)
                    ? new Rectangle(0, 0, 1024, 768)
                    : new Rectangle(100, 100, 640, 480);
                // Stored before returning, so the next request for the same kind finds this object
                // and does not build a second one.
                param = new ViewPARAM(nViewKind, rectInit);
                m_dicViewPARAM[nViewKind] = param;
            }
            return param;
        }

        public bool GetVisible(ViewKind nViewKind)
        {
            return GetViewPARAM(nViewKind).Visible;
        }

        public void ChangeSetVisible(ViewKind nViewKind, bool bVisible)
        {
            GetViewPARAM(nViewKind).Visible = bVisible;
        }

        public bool GetDockState(ViewKind nViewKind)
        {
            return GetViewPARAM(nViewKind).DockState;
        }

        public void ChangeSetDockState(ViewKind nViewKind, bool bDock)
        {
            GetViewPARAM(nViewKind).DockState = bDock;
        }

        public WindowState GetWindowState(ViewKind nViewKind)
        {
            return GetViewPARAM(nViewKind).WindowState;
        }

        /// <summary>
        /// 保存されている位置と大きさをウィンドウに設定する。
        /// </summary>
        public void GetRefWindowLocation(ViewKind nViewKind, Window wnd)
        {
            ViewPARAM param = GetViewPARAM(nViewKind);
            wnd.Left = param.Left;
            wnd.Top = param.Top;
            wnd.Width = param.Width;
            wnd.Height = param.Height;
        }

        /// <summary>
        /// ウィンドウの位置・大きさ・状態を保存する。最小化・最大化中は通常表示時の位置を保存する。
        /// </summary>
        public void ChangeSetWindowLocation(ViewKind nViewKind, Window wnd)
        {
            ViewPARAM param = GetViewPARAM(nViewKind);
            // ActualWidth and ActualHeight give the rendered size even when Width or Height is
            // unset (NaN).
            Rect rect = (wnd.WindowState == WindowState.Normal)
                ? new Rect(wnd.Left, wnd.Top, wnd.ActualWidth, wnd.ActualHeight)
                : wnd.RestoreBounds;
            // RestoreBounds is Rect.Empty when the window has no restore bounds, for example
            // before it is shown. In that case the stored bounds are kept, but the window state
            // below is still recorded.
            if (!rect.IsEmpty)
            {
                // The cast truncates toward zero, so a left of 12.7 is stored as 12.
                param.Left = (int)rect.Left;
                param.Top = (int)rect.Top;
                param.Width = (int)rect.Width;
                param.Height = (int)rect.Height;
            }
            param.WindowState = wnd.WindowState;
        }
    }
}
