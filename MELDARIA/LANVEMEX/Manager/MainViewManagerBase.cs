/*
 * Hosts a view's UserControl in a floating ContentsWindow and keeps the saved view settings in
 * step with that window's lifetime. CreateContentsWindow moves the control out of any
 * ContentsWindow that already holds it, places it in a new window tagged with its ViewKind, and
 * attaches four handlers. On Loaded a saved maximized state is restored, and Activated and
 * Deactivated are reported through a static event. On Closing the window's location is saved and
 * an undocked view is marked hidden. DisposeContentsWindow removes the handlers before closing, so
 * a window it closes skips the Closing logic. The virtual members are empty defaults for derived
 * managers.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// 主視窗編輯管理員
    /// </summary>
    public abstract class MainViewManagerBase : FrameworkElement
    {
        /// <summary>
        /// 視窗作用狀態變更事件
        /// </summary>
        public static event System.EventHandler<NotifyContentsWindowActivateChangedEventArgs> NotifyContentsWindowActivateChangedEvent;

        /// <summary>
        /// Contents Window 視窗關閉事件
        /// </summary>
        protected void ContentsWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                Window wnd = sender as Window;
                if (wnd != null)
                {
                    // Every handler this class attached is removed first, so the closing window
                    // sends no later Activated or Deactivated notifications to this manager.
                    wnd.Closing -= ContentsWindow_Closing;
                    wnd.Loaded -= ContentsWindow_Loaded;
                    wnd.Activated -= ContentsWindow_Activated;
                    wnd.Deactivated -= ContentsWindow_Deactivated;

                    // 記錄View至檔案
                    if (wnd.Tag is ViewKind)
                    {
                        // The handlers identify the view only by the ViewKind stored in Tag, so a
                        // window with any other Tag keeps its settings unchanged.
                        ViewKind viewKind = (ViewKind)wnd.Tag;
                        // The location is recorded for every tagged window, whether or not it is
                        // docked, before the visibility flags are read.
                        ViewSettings.GetInstance().ChangeSetWindowLocation(viewKind, wnd);
                        bool isVisible = ViewSettings.GetInstance().GetVisible(viewKind);
                        bool isDocked = ViewSettings.GetInstance().GetDockState(viewKind);

                        // Only a view that is visible and floating is switched to hidden. For
                        // example, closing an undocked Trim window stores visible = false, while a
                        // docked view keeps its flag.
                        if (isVisible && !isDocked)
                        {
                            ViewSettings.GetInstance().ChangeSetVisible(viewKind, false);
                        }
                    }

                    // Clearing Content detaches the hosted control so it can be given a new parent
                    // later, because a WPF element can have only one parent.
                    wnd.Content = null;
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ContentWindow Loaded 事件
        /// </summary>
        protected void ContentsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Window wnd = sender as Window;
                if (wnd != null && wnd.Tag is ViewKind)
                {
                    ViewKind viewKind = (ViewKind)wnd.Tag;
                    // Only Maximized is applied; a Normal or Minimized saved state leaves the
                    // window as it was created.
                    WindowState state = ViewSettings.GetInstance().GetWindowState(viewKind);

                    // 此條件為了解决單EndPoint時, Dock/Undock All運算問題, 會造成還原時狀態錯誤
                    if (state == WindowState.Maximized)
                    {
                        wnd.WindowState = state;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ContentWindow Activated 事件
        /// </summary>
        protected void ContentsWindow_Activated(object sender, System.EventArgs e)
        {
            try
            {
                Window wnd = sender as Window;
                if (wnd != null && wnd.Tag is ViewKind)
                {
                    // The event is static, so subscribers get activation changes from every
                    // manager instance, with this manager as sender and true meaning activated.
                    NotifyContentsWindowActivateChangedEvent(this, new NotifyContentsWindowActivateChangedEventArgs((ViewKind)wnd.Tag, true));
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// ContentWindow Deactivated 事件
        /// </summary>
        protected void ContentsWindow_Deactivated(object sender, System.EventArgs e)
        {
            try
            {
                Window wnd = sender as Window;
                if (wnd != null && wnd.Tag is ViewKind)
                {
                    // Sends the same notification as activation, with false to mark that the
                    // window lost focus.
                    NotifyContentsWindowActivateChangedEvent(this, new NotifyContentsWindowActivateChangedEventArgs((ViewKind)wnd.Tag, false));
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

		/// <summary>
        /// 附加Unit(繼承前設定)
        /// </summary>
        public virtual void Attach(IUnitManager manUnit) 
		{
		}

        /// <summary>
        /// 分離Unit(繼承前設定)
        /// </summary>
        public virtual void Detach()
        {
        }

        /// <summary>
        /// 釋放視圖控制項
        /// </summary>
        public virtual void DisposeViewControl()
        {
        }

        /// <summary>
        /// 建立視圖
        /// </summary>
        public virtual ContentControl CreateView() 
		{
			// The base implementation creates nothing; a caller has to handle a null view.
			return null;
		}

        /// <summary>
        /// 建立視窗
        /// </summary>
        public virtual ContentControl CreateWindow()
        {
            return null;
        }

        /// <summary>
        /// 關閉ContentsWindow
        /// </summary>
        public void DisposeContentsWindow(LANVEMEXCtrl.ViewKind viewkind, UserControl ucContent)
        {
            // Only a control whose direct parent is a ContentsWindow is handled; otherwise nothing
            // is closed and no location is saved.
            ContentsWindow wnd = ucContent.Parent as ContentsWindow;
            if (wnd != null)
            {
                // The control is detached before Close, so it survives the window and can be
                // placed elsewhere.
                wnd.Content = null;
                ViewSettings.GetInstance().ChangeSetWindowLocation(viewkind, wnd);
                // The handlers are removed before Close, so ContentsWindow_Closing does not run.
                // That is why the location is saved directly above and the visible flag is left
                // unchanged here.
                wnd.Closing -= this.ContentsWindow_Closing;
                wnd.Loaded -= this.ContentsWindow_Loaded;
                wnd.Activated -= this.ContentsWindow_Activated;
                wnd.Deactivated -= this.ContentsWindow_Deactivated;
                wnd.Close();
            }
        }

        /// <summary>
        /// 建立ContentsWindow
        /// </summary>
        protected MELDARIA.LANVEMEXCtrl.ContentsWindow CreateContentsWindow(LANVEMEXCtrl.ViewKind viewkind, UserControl ucContent)
        {
            // If the control still sits in an earlier ContentsWindow, that window is emptied and
            // closed with its handlers removed. Its location is not saved, so the control can be
            // moved into the new window.
            ContentsWindow wnd = ucContent.Parent as ContentsWindow;
            if (wnd != null)
            {
                wnd.Content = null;
                wnd.Closing -= this.ContentsWindow_Closing;
                wnd.Loaded -= this.ContentsWindow_Loaded;
                wnd.Activated -= this.ContentsWindow_Activated;
                wnd.Deactivated -= this.ContentsWindow_Deactivated;
                wnd.Close();
            }

            // The ViewKind passed to the constructor is what later reaches the handlers through
            // Tag checks; the window is returned without being shown.
            ContentsWindow _cntsWnd = new ContentsWindow(viewkind);
            _cntsWnd.SetContent(ucContent);
            // These four subscriptions pair with the removals in the Closing handler and in
            // DisposeContentsWindow.
            _cntsWnd.Closing += this.ContentsWindow_Closing;
            _cntsWnd.Loaded += this.ContentsWindow_Loaded;
            _cntsWnd.Activated += this.ContentsWindow_Activated;
            _cntsWnd.Deactivated += this.ContentsWindow_Deactivated;
            return _cntsWnd;
        }
    }
}
