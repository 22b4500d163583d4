/*
 * Supplies a LevelerAllView for one channel area. When a view loads, every leveler object of that
 * area in the shared collection is bound to the view, and this query is repeated on each load.
 * Detach detaches the collection and drops it, and after that CompLevelerObjects throws because
 * the collection is null. View loading and unloading go through the base class's ViewLoaded and
 * ViewUnloaded handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.DynamicsCtrl;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    public class LevelerAllManager : WindowManagerBase, IWindowManager
    {
        private CompLevelerObjCollection m_lstCompLevelerObj;

        public CHAREA ChArea { get; private set; }

        /// <summary>
        /// Queried anew on every access, so it reflects the collection's current contents for this
        /// area.
        /// </summary>
        public CompLevelerObj[] CompLevelerObjects { get { return m_lstCompLevelerObj.QueryCompLevelerObj(ChArea); } }

        public string BoxName
        {
            get
            {
                return string.Format("Leveler All");
            }
        }

        public LevelerAllManager(CHAREA nChArea, CompLevelerObjCollection lstCompLevelerObj)
        {
            try
            {
                this.ChArea = nChArea;
                this.m_lstCompLevelerObj = lstCompLevelerObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Binds to e.OriginalSource, the element that raised Loaded. A source that is not a
        /// FrameworkElement is skipped, and errors are logged rather than rethrown.
        /// </summary>
        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement hostElement = e.OriginalSource as FrameworkElement;
                if (hostElement != null)
                {
                    BindCompLevelerObject.Bind(this.CompLevelerObjects, hostElement);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Detaches the collection passed in to the constructor itself, not a copy held by this
        /// manager.
        /// </summary>
        public void Detach()
        {
            if (this.m_lstCompLevelerObj != null)
            {
                this.m_lstCompLevelerObj.Detach();
                this.m_lstCompLevelerObj = null;
            }
        }

        /// <summary>
        /// Every call returns a new view with its own load and unload handlers.
        /// </summary>
        public UserControl CreateView()
        {
            UserControl view = new LevelerAllView();
            view.Loaded += new RoutedEventHandler(this.ViewLoaded);
            view.Unloaded += new RoutedEventHandler(this.ViewUnloaded);

            return view;
        }
    }
}
