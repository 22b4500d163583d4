/*
 * Manages the driver-alignment crossover delay view for one box type. The constructor stores the
 * BOXTYPE and the shared XoverChnlObjCollection. CreateView asks the collection for that box
 * type's channel list and builds an XoverDelayView from it, returning null when the list is
 * missing or empty. When the view raises Loaded, the list is queried again and bound to the view.
 * Detach releases the collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.XoverCtrl;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// 驅動器設定面板-視窗管理
    /// </summary>
    public class XoverDelayManager : WindowManagerBase, IWindowManager
    {
        private XoverChnlObjCollection m_lstEQChnlData = null;

        /// <summary>
        /// 建構式
        /// </summary>
        public XoverDelayManager(BOXTYPE nBoxType, XoverChnlObjCollection lstEQChnlData)
        {
            try
            {
                this.BoxType = nBoxType;
                m_lstEQChnlData = lstEQChnlData;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 視窗Box型態
        /// </summary>
        public BOXTYPE BoxType
        {
            get;
            private set;
        }

        /// <summary>
        /// Manager名稱
        /// </summary>
        public string BoxName
        {
            // With no format arguments this is the fixed text "Driver Alignment".
            get { return string.Format("Driver Alignment"); }
        }

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement source = e.OriginalSource as FrameworkElement; 
                if (source != null)
                {
                    // The list is queried again rather than cached, so the binding uses the
                    // collection's current list for this box type.
                    var eqChnlList = this.m_lstEQChnlData.QueryEQChnlList(this.BoxType);

                    // 綁定XoverChnlObj
                    BindXoverChnlObject.Bind(eqChnlList, source);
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
            if (m_lstEQChnlData != null)
            {
                // The collection is detached and the reference cleared; a later call finds null
                // and does nothing.
                m_lstEQChnlData.Detach();
                m_lstEQChnlData = null;
            }
        }

        /// <summary>
        /// 建立View
        /// </summary>
        public UserControl CreateView()
        {
            var eqChnlList = this.m_lstEQChnlData.QueryEQChnlList(this.BoxType);
            // A missing or empty list produces no view at all, so callers must handle a null
            // result. For example, a box type with zero channels returns null.
            if (eqChnlList == null || eqChnlList.Count < 1)
            {
                return null;
            }

            // The view receives the list at construction, and the same list is bound again when
            // the view loads.
            UserControl uc = new XoverDelayView(eqChnlList);
            uc.Loaded += ViewLoaded;
            uc.Unloaded += ViewUnloaded;
            return uc;
        }
    }
}
