/*
 * Supplies the "Ducker" window's view and hands it the automix objects taken from a shared
 * collection. CreateView builds a DuckerAllView and hooks its Loaded and Unloaded events. When the
 * view loads, it is bound to the collection's current query result if it implements
 * IBindAutomixObjects. Detach releases the collection, so it must come after any view has loaded
 * and bound.
 */
using System;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.DynamicsCtrl;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    public class DuckerAllManager : WindowManagerBase,IWindowManager
    {
        AutomixObjCollection m_lstAutomixObj;

        public DuckerAllManager(AutomixObjCollection lstAutomixObj)
        {
            try
            {
                m_lstAutomixObj = lstAutomixObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public AutomixObj[] AutomixObjects
        {
            get
            {
                // Each read queries the collection again rather than returning a cached array.
                return m_lstAutomixObj.QueryAutomixObj();
            }
        }

        #region IWindowManager Members

        public string BoxName
        {
            get 
            {
                return (String.Format("Ducker"));
            }
        }

        protected override void ViewLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // OriginalSource is the loaded element, and a view that lacks the interface is
                // simply left unbound.
                IBindAutomixObjects bao = e.OriginalSource as IBindAutomixObjects;
                if (bao != null)
                {
                    bao.BindObjects(this.AutomixObjects);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so a failed bind does not escape the
                // Loaded handler.
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void Detach()
        {
            if (m_lstAutomixObj != null)
            {
                m_lstAutomixObj.Detach();
                // Clearing the field makes a second Detach call do nothing.
                m_lstAutomixObj = null;
            }
        }

        public UserControl CreateView()
        {
            UserControl uc = new DuckerAllView();

            uc.Loaded += new System.Windows.RoutedEventHandler(ViewLoaded);
            uc.Unloaded += new System.Windows.RoutedEventHandler(ViewUnloaded);

            return uc;
        }

        #endregion
    }
}
