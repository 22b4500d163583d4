/*
 * Shows every level-status object of one level area in a single meter panel. It keeps the area and
 * a shared collection, and on each read it queries the collection for that area's objects. When
 * the panel loads, ViewLoaded hands those objects to it through IBindLevelStatusObjects. Detach
 * unsubscribes from collection changes and releases the collection.
 */
using System;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Controls;
using System.Windows;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.MeterPanel;

namespace MELDARIA.LANVEMEX.Manager
{
    public class LevelMonitorAllManager : WindowManagerBase, IWindowManager
    {
        #region Constructure/Destructure
        /// <summary>
        /// The constructor subscribes to CollectionChanged on this collection, and Detach
        /// unsubscribes; it may be null, and then no subscription is made.
        /// </summary>
        private LevelStatusObjCollection m_lstLevelObj = null;
        public LevelMonitorAllManager(LEVELAREA nLevelArea, LevelStatusObjCollection lstLevelStatusObj)
        {
            try
            {
                LevelArea = nLevelArea;
                m_lstLevelObj = lstLevelStatusObj;
                if (m_lstLevelObj != null)
                {
                    m_lstLevelObj.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(m_lstLevelObj_CollectionChanged);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Property

        public LEVELAREA LevelArea
        {
            private set;
            get;
        }

        public CHAREA ChArea
        {
            get
            {
                // Derived from the level area through DataConst.GetRelationChArea, not stored.
                return DataConst.GetRelationChArea(LevelArea);
            }
        }

        public LevelStatusObj[] LevelStatusObjects
        {
            get
            {
                // Queries again on each read; it throws if the collection is null, whether because
                // it was never supplied or after Detach.
                return m_lstLevelObj.QueryLevelStatusObj(LevelArea);
            }
        }

        /// <summary>
        /// BoxName for MultiBoxView
        /// </summary>
        public string BoxName
        {
            get
            {
                // The single-argument format returns the area's enum name.
                return string.Format(LevelArea.ToString());
            }
        }

        #endregion

        #region Method

        private void m_lstLevelObj_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Views that don't implement IBindLevelStatusObjects are left unbound; errors are
                // logged and don't stop the load.
                IBindLevelStatusObjects view = e.OriginalSource as IBindLevelStatusObjects;
                if (view != null)
                {
                    view.BindObjects(LevelStatusObjects);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Unlike the other managers shown here, this only unsubscribes and drops the reference; it
        /// doesn't call Detach on the collection itself.
        /// </summary>
        public void Detach()
        {
            if (m_lstLevelObj != null)
            {
                m_lstLevelObj.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(m_lstLevelObj_CollectionChanged);
                m_lstLevelObj = null;
            }
        }
        #endregion

        #region IWindowManager 成員

        public UserControl CreateView()
        {
            // The panel gets the level area directly, and the objects to display come later, in
            // ViewLoaded.
            UserControl view = new LevelMonitorAllPanel(LevelArea);

            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;

            return view;
        }

        #endregion
    }
}
