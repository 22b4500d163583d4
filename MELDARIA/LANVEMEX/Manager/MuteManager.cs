/*
 * Binds the mute object of one channel, identified by channel area and channel number, to either a
 * single mute control or a mute box button. The mute object is queried from the shared collection
 * each time it is read. Both kinds of control hook the base class's load and unload handlers, so
 * binding happens in ViewLoaded through IBindMuteObject. Detach detaches the collection and drops
 * it.
 */
using System;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using System.Windows.Controls;
using MELDARIA.FlowView;
using MELDARIA.FaderCtrl;
using System.Windows;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    public class MuteManager : WindowManagerBase,
                                IWindowManager,
                                IBoxButtonWindowManager
    {
        #region Constructure/Destructure
        private MuteObjCollection m_lstMuteObj = null;

        public MuteManager(CHAREA nChArea, int nChannel, MuteObjCollection lstMuteObj)
        {
            try
            {
                ChArea = nChArea;
                Channel = nChannel;
                m_lstMuteObj = lstMuteObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Property

        public CHAREA ChArea { private set; get; }

        public int Channel { private set; get; }

        public MuteObj MuteObject
        {
            get
            {
                // Lookup by area and channel on each read; it throws after Detach because the
                // collection field is then null.
                return m_lstMuteObj.QueryMuteObj(ChArea, Channel);
            }
        }

        /// <summary>
        /// BoxName for MultiBoxView
        /// </summary>
        public string BoxName
        {
            get
            {
                // The caption is the fixed text "Mute", the same for every channel.
                return string.Format("Mute");
            }
        }
        #endregion

        #region Method

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only controls that implement IBindMuteObject are bound; any exception is logged
                // and not rethrown.
                IBindMuteObject view = e.OriginalSource as IBindMuteObject;
                if (view != null)
                {
                    view.BindObject(MuteObject);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// A second call is a no-op because the field is already null.
        /// </summary>
        public void Detach()
        {
            if (m_lstMuteObj != null)
            {
                m_lstMuteObj.Detach();
                m_lstMuteObj = null;
            }
        }
        #endregion

        #region IWindowManager 成員

        public UserControl CreateView()
        {
            UserControl view = new SingleMuteCtrl();

            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;

            return view;
        }

        #endregion

        #region IBoxButtonWindowManager 成員

        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            // The box receives the caller's unit ID and channel area info; its mute object is
            // bound later, when it loads.
            UserControl view = new MuteBox(nUnitID, cai, nOrder);

            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;

            return view;
        }

        #endregion
    }
}
