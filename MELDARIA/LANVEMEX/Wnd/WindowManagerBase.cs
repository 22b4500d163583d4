/*
 * Hands out views for subclasses that also implement IWindowManager: CreateAnotherView gets a
 * UserControl from CreateView and hooks its Loaded and Unloaded events to this manager. When a
 * view unloads, ViewUnloaded removes both handlers from that control, and any exception there is
 * logged, not thrown.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.LANVEMEX.Wnd
{
    public abstract class WindowManagerBase : FrameworkElement
    {
        public WindowManagerBase() : base() 
        {
        }

        protected virtual void ViewLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void ViewUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a source that is a Control has its handlers removed; any other source is
                // left as it is.
                Control _ctrl = e.OriginalSource as Control;

                if (_ctrl != null)
                {
                    _ctrl.Loaded -= ViewLoaded;
                    _ctrl.Unloaded -= ViewUnloaded;
                }
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Releases what the manager holds; subclasses that hold objects override it.
        /// </summary>
        public virtual void Detach()
        {
        }

        public virtual UserControl CreateAnotherView()
        {
            // Null is returned if the subclass lacks IWindowManager or CreateView gives null, and
            // then no handlers are attached.
            IWindowManager _wm = this as IWindowManager;

            if (_wm != null)
            {
                UserControl _view = _wm.CreateView();

                if (_view != null)
                {
                    _view.Loaded += ViewLoaded;
                    _view.Unloaded += ViewUnloaded;

                    return _view;
                }
            }

            return null;
        }
    }

    public interface IWindowManager
    {
        string BoxName { get; }

        UserControl CreateView();
        void Detach();
    }
}
