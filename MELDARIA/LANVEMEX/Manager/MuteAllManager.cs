/*
 * Supplies the mute-all window for one channel area. CreateView wraps a MuteAllPanel in a
 * MuteAllView and hooks the panel's Loaded and Unloaded events. When the panel loads, ViewLoaded
 * queries that area's mute objects from the shared collection and hands them to the panel. Detach
 * detaches and drops the collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.FaderCtrl;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// MuteAllManager
    /// </summary>
    public class MuteAllManager : WindowManagerBase, IWindowManager
    {
        // Reference
        private MuteObjCollection m_lstMuteObj;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="lstMuteObj"></param>
        public MuteAllManager(CHAREA nChArea, MuteObjCollection lstMuteObj)
        {
            try
            {
                ChArea = nChArea;
                m_lstMuteObj = lstMuteObj;
            }
            catch(Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Channel Area
        /// </summary>
        public CHAREA ChArea
        {
            get;
            private set;
        }

        /// <summary>
        /// MuteObj
        /// </summary>
        public MuteObj[] MuteObjects
        {
            get
            {
                // Queried from the collection on every read, not cached.
                return m_lstMuteObj.QueryMuteObj(ChArea);
            }
        }

        public string BoxName
        {
            get
            {
                // The text is concatenated before string.Format runs, so Format receives no
                // arguments and returns "Mute (<area type string>)" unchanged.
                return string.Format("Mute (" + DataConst.GetChannelTypeString(ChArea) + ")");
            }
        }

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a source that implements IBindMuteObjects receives the objects; any other
                // source is ignored. Errors are logged and swallowed.
                IBindMuteObjects target = e.OriginalSource as IBindMuteObjects;

                if (target != null)
                {
                    target.BindObjects(MuteObjects);
                }
            }
            catch (Exception error)
            {
                LoggingHelper.ErrorLog(error);
            }
        }

        /// <summary>
        /// Safe to call twice, because the second call finds the reference already null.
        /// </summary>
        public void Detach()
        {
            if (m_lstMuteObj != null)
            {
                m_lstMuteObj.Detach();
                m_lstMuteObj = null;
            }
        }

        public UserControl CreateView()
        {
            UserControl uc = new MuteAllPanel(ChArea);

            // The handlers go on the inner panel rather than the wrapping view, so binding happens
            // when the panel itself loads.
            uc.Loaded += new RoutedEventHandler(ViewLoaded);
            uc.Unloaded += new RoutedEventHandler(ViewUnloaded);
    
            MuteAllView wnd = new MuteAllView(ChArea,uc);

            return wnd;
        }
    }
}
