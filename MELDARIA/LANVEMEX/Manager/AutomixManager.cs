/*
 * Manages the automix (gate) window for one channel by keeping a channel number and a shared
 * AutomixObjCollection, looking up that channel's AutomixObj from the collection whenever it is
 * needed, and binding it to views as they load. Box buttons made here hook their Loaded and
 * Unloaded events to the base class handlers, so ViewLoaded runs for each box when WPF loads it.
 * Detach releases the collection, after which AutomixObject and BoxName can no longer read through
 * it.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FlowView;
using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.LANVEMEX.Manager
{
    public class AutomixManager : MELDARIA.LANVEMEX.Wnd.WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        private AutomixObjCollection m_lstAutomixObj;

        public AutomixManager(int nChannel, AutomixObjCollection lstAutomixObj)
        {
            try
            {
                this.Channel = nChannel;
                m_lstAutomixObj = lstAutomixObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Area=Channel区分として利用.
        ///  Input/Mix/Matrix
        /// </summary>
        public int Channel { get; private set; }

        /// <summary>
        /// Not cached: every read queries the collection by Channel, so BoxName and each binding
        /// get whatever object the collection returns for that channel at that moment.
        /// </summary>
        public AutomixObj AutomixObject
        {
            get { return m_lstAutomixObj.QueryAutomixObj(this.Channel); }
        }
        
        #region "IWindowManager methods"
        public string BoxName
        {
            get
            {
                return string.Format(@"GATE ({0} {1})",
                    DataConst.GetChannelTypeString(AutomixObject.ChArea), AutomixObject.Channel);
            }
        }

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // OriginalSource is the element whose Loaded event fired, such as an AutomixBox
                // from CreateBoxButton; a source that is not a FrameworkElement is skipped.
                FrameworkElement fe = e.OriginalSource as FrameworkElement;
                if (fe != null)
                {
                    BindAutomixObject.Bind(AutomixObject, fe);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a binding failure does not escape the
                // Loaded event.
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void Detach()
        {
            // The null check turns a second call into a no-op.
            if (m_lstAutomixObj != null)
            {
                m_lstAutomixObj.Detach();
                m_lstAutomixObj = null;
            }
        }

        public System.Windows.Controls.UserControl CreateView()
        {
            return new MELDARIA.DynamicsCtrl.AutomixView();
        }
        #endregion

        #region "IBoxButtonWindowManager methods"
        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            UserControl myBox = new AutomixBox(nUnitID,cai, nOrder);

            // These handlers make the box bind to this channel's AutomixObj as soon as WPF loads
            // it.
            myBox.Loaded += new RoutedEventHandler(this.ViewLoaded);
            myBox.Unloaded += new RoutedEventHandler(this.ViewUnloaded);

            return myBox;
        }
        #endregion 
    }
}
