/*
 * Connects one fader view to the FaderObj for a single channel area and channel. The constructor
 * stores the area, channel and shared collection, and FaderObject looks the object up from them on
 * each read. CreateView and CreateBoxButton build a panel or box control and hook the same Loaded
 * and Unloaded handlers. When a control loads, ViewLoaded binds the looked-up FaderObj to it.
 * Detach releases the collection, so views must be created and loaded before it is called.
 */
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FaderCtrl;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Wnd;
using System.Windows.Controls;
using System.Windows;
using System;
namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// [Fader]
    /// </summary>
    public class FaderManager : 
        WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        /// <summary>
        /// Fader管理オブジェクト集合
        /// </summary>
        private FaderObjCollection m_lstFaderObj;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nChArea">CHAREA</param>
        /// <param name="nChannel">Channel</param>
        /// <param name="lstFaderObj">Fader管理オブジェクト集合</param>
        public FaderManager(CHAREA nChArea, int nChannel, FaderObjCollection lstFaderObj)
        {
            try
            {
                ChArea = nChArea;
                Channel = nChannel;
                m_lstFaderObj = lstFaderObj;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Chエリア
        /// </summary>
        public CHAREA ChArea
        {
            get;
            private set;
        }

        /// <summary>
        /// Ch
        /// </summary>
        public int Channel
        {
            get;
            private set;
        }

        /// <summary>
        /// FaderObject取得
        /// </summary>
        public FaderObj FaderObject
        {
            get
            {
                // Not cached: each read asks the collection again using the current ChArea and
                // Channel. It needs m_lstFaderObj, which Detach sets to null, so read it only
                // before Detach.
                return m_lstFaderObj.QueryFaderObj(ChArea, Channel);
            }
        }

        #region IBoxButtonWindowManager メンバ
        public string BoxName
        {
            get
            {
                return String.Format("Fader");
            }
        }

        /// <summary>
        /// The handler is shared by panel and box views. Binding happens only when the event's
        /// original source implements IBindFaderObject; other sources are ignored.
        /// </summary>
        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //紐づけ
                IBindFaderObject item = e.OriginalSource as IBindFaderObject;
                if (item != null)
                {
                    item.BindObject(FaderObject);
                }
            }
            catch (Exception err)
            {
                // Errors are logged and swallowed so a failed bind does not interrupt loading the
                // view.
                LoggingHelper.ErrorLog(err);
            }
        }
        #endregion

        #region IWindowManager メンバ

        public void Detach()
        {
            // The null check makes a second Detach a no-op. After the first call, both the
            // collection and this manager's reference to it are gone.
            if (m_lstFaderObj != null)
            {
                m_lstFaderObj.Detach();
                m_lstFaderObj = null;
            }
        }

        public UserControl CreateView()
        {
            UserControl view = new FaderCtrlPanel();
            // Subscribing before returning ensures the bind runs as soon as WPF loads the control.
            view.Loaded += ViewLoaded;
            view.Unloaded += ViewUnloaded;
            return view;
        }

        #endregion

        #region IBoxButtonWindowManager メンバ

        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            // FaderObject is read here to get BoxType, so this call also needs a collection that
            // has not been detached.
            UserControl view = new FaderBox(nUnitID, FaderObject.BoxType, cai, nOrder);
            view.Loaded += ViewLoaded;
            view.Unloaded += ViewUnloaded;
            return view;
        }

        #endregion
    }
}
