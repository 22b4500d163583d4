/*
 * Backs the NOM view, which shows all automix objects and all NOM attenuation objects together.
 * Each property queries its collection for the full set on every read. When the view loads,
 * ViewLoaded binds the automix set through IBindAutomixObjects and binds the attenuation set to
 * the view element. Detach detaches and drops each collection on its own.
 */
using System;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Controls;
using System.Windows;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.DynamicsCtrl;
using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.LANVEMEX.Manager
{
    public class NOMAllManager : WindowManagerBase, IWindowManager
    {
        #region Constructure/Destructure
        /// <summary>
        /// Source of the automix objects; Detach detaches it and sets it to null.
        /// </summary>
        private AutomixObjCollection m_lstAutomixObj = null;
        /// <summary>
        /// Source of the NOM attenuation objects, released in Detach separately from the automix
        /// collection.
        /// </summary>
        private NOMAttnObjCollection m_lstNOMAttnObj = null;
        public NOMAllManager(AutomixObjCollection lstAutomixObj, NOMAttnObjCollection lstNOMAttnObj)
        {
            try
            {
                this.m_lstAutomixObj = lstAutomixObj;
                this.m_lstNOMAttnObj = lstNOMAttnObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Property

        public AutomixObj[] AutomixObjects
        {
            get
            {
                // Returns all automix objects, queried on each read; it throws if the collection
                // is null.
                return m_lstAutomixObj.QueryAutomixObj();
            }
        }

        public NOMAttnObj[] NOMAttnObjects
        {
            get
            {
                // Returns all NOM attenuation objects, queried on each read; it throws if the
                // collection is null.
                return m_lstNOMAttnObj.QueryNOMAttnObj();
            }
        }

        /// <summary>
        /// BoxName for MultiBoxView
        /// </summary>
        public string BoxName
        {
            get
            {
                return string.Format("NOM");
            }
        }
        #endregion

        #region Method

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The two bindings are independent, so a view gets the automix binding only if it
                // implements the interface, and the attenuation binding whenever it is a
                // FrameworkElement.
                IBindAutomixObjects view = e.OriginalSource as IBindAutomixObjects;
                if (view != null)
                {
                    view.BindObjects(AutomixObjects);
                }

                FrameworkElement fe = e.OriginalSource as FrameworkElement;
                if (fe != null)
                {
                    // Passes every attenuation object to the static binder along with the loaded
                    // element.
                    BindNOMAttnObject.Bind(NOMAttnObjects, fe);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Each collection is checked for null separately, so a manager built with only one of them
        /// can still be detached.
        /// </summary>
        public void Detach()
        {
            if (m_lstAutomixObj != null)
            {
                m_lstAutomixObj.Detach();
                m_lstAutomixObj = null;
            }
            if (m_lstNOMAttnObj != null)
            {
                m_lstNOMAttnObj.Detach();
                m_lstNOMAttnObj = null;
            }
        }
        #endregion

        #region IWindowManager 成員

        public UserControl CreateView()
        {
            // The view is created empty; both object sets are bound to it only when it loads.
            UserControl view = new NOMAllView();

            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;

            return view;
        }

        #endregion
    }
}
