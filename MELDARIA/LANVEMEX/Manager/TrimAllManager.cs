/*
 * Supplies the trim-all panel. Unlike the area-specific managers, it queries every trim object
 * with no area or channel filter. It binds those objects to the panel when the panel loads, and
 * Detach detaches and drops the collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.FaderCtrl;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// TrimAllManager
    /// </summary>
    public class TrimAllManager : WindowManagerBase, IWindowManager
    {
        // Reference
        private TrimObjCollection m_lstTrimObj;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lstTrimObj"></param>
        public TrimAllManager(TrimObjCollection lstTrimObj)
        {
            try
            {
                m_lstTrimObj = lstTrimObj;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// TrimObj
        /// </summary>
        public TrimObj[] TrimObjects
        {
            get
            {
                // Queried from the collection on every read.
                return m_lstTrimObj.QueryTrimObj();
            }
        }

        public string BoxName
        {
            get
            {
                // A fixed label; Format has no arguments, so the text is returned as written.
                return string.Format("Trim All");
            }
        }

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a FrameworkElement source is bound; errors are logged and not rethrown.
                FrameworkElement target = e.OriginalSource as FrameworkElement;

                if (target != null)
                {
                    BindTrimObject.Bind(TrimObjects, target);
                }
            }
            catch (Exception error)
            {
                LoggingHelper.ErrorLog(error);
            }
        }

        public void Detach()
        {
            // Safe to call twice, because the second call finds the reference already null.
            if (m_lstTrimObj != null)
            {
                m_lstTrimObj.Detach();
                m_lstTrimObj = null;
            }
        }

        public UserControl CreateView()
        {
            UserControl uc = new TrimAllPanel();

            // Without these handlers the panel would load with no trim objects bound.
            uc.Loaded += new RoutedEventHandler(ViewLoaded);
            uc.Unloaded += new RoutedEventHandler(ViewUnloaded);

            return uc;
        }
    }
}
