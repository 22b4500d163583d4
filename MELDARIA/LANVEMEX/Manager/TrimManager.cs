/*
 * Manages the Trim window and box button for one channel. The Trim object is not stored; it is
 * looked up in the shared TrimObjCollection by Channel each time TrimObject is read. CreateView
 * and CreateBoxButton both build a control and subscribe it to ViewLoaded and the base
 * ViewUnloaded. On Loaded, the current Trim object is bound to the control that raised the event.
 * Detach releases the collection, which TrimObject reads through.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.FaderCtrl;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// Trim視窗管理
    /// </summary>
    public class TrimManager : WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        private TrimObjCollection m_lstTrimObj;

        /// <summary>
        /// 建構式
        /// </summary>
        public TrimManager(int nChannel, TrimObjCollection lstTrimObj)
        {
            try
            {
                this.Channel = nChannel;
                m_lstTrimObj = lstTrimObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Channel
        /// </summary>
        public int Channel
        {
            get;
            private set;
        }

        /// <summary>
        /// TrimObj
        /// </summary>
        public TrimObj TrimObject
        {
            // Because this reads the collection on each access, a binding made at Loaded uses
            // whatever entry the collection holds for this channel at that moment.
            get { return m_lstTrimObj.QueryTrimObj(this.Channel); }
        }

        /// <summary>
        /// Manager名稱
        /// </summary>
        public string BoxName
        {
            // With no format arguments this is the fixed text "Trim".
            get { return string.Format("Trim"); }
        }

        protected override void ViewLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Binding targets the element that raised Loaded, so the same handler serves both
                // the full view and the box button.
                FrameworkElement source = e.OriginalSource as FrameworkElement;
                if (source != null)
                {
                    // Loaded can fire again when a control re-enters the visual tree, and each
                    // time the binding is applied again with the current Trim object.
                    BindTrimObject.Bind(this.TrimObject, source);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 分離
        /// </summary>
        public void Detach()
        {
            if (m_lstTrimObj != null)
            {
                // The collection is detached and the reference cleared, so a second call does
                // nothing.
                m_lstTrimObj.Detach();
                m_lstTrimObj = null;
            }
        }

        /// <summary>
        /// 建立View
        /// </summary>
        public UserControl CreateView()
        {
            UserControl uc = new SingleTrimCtrl();
            uc.Loaded += ViewLoaded;
            uc.Unloaded += ViewUnloaded;
            return uc;
        }
    
        /// <summary>
        /// 建立Box按鈕
        /// </summary>
        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            // The box button gets the same Loaded and Unloaded handlers as the full view, so it is
            // bound to the same Trim object.
            UserControl uc = new TrimBox(nUnitID, cai, nOrder);
            uc.Loaded += ViewLoaded;
            uc.Unloaded += ViewUnloaded;
            return uc;
        }
    }
}
