/*
 * Manages crossover windows and box buttons for one box type. Channel lists are queried from the
 * shared collection by BoxType each time they are needed, and CreateView and CreateBoxButton
 * return null when that list is empty. When a box button loads, ViewLoaded points a graph min/max
 * helper and an active-channel tracker at the control's bind targets, then binds the channel list.
 * ViewUnloaded detaches the tracker so that the next load creates a new one. Detach releases the
 * collection and drops both helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;
using MELDARIA.XoverCtrl;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// XoverManager
    /// </summary>
    public class XoverManager : WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        // Reference
        private XoverChnlObjCollection m_lstEQChnlData;
        /// <summary>
        /// Created once in the constructor and reused for every load; its bind target is searched
        /// again on each ViewLoaded.
        /// </summary>
        private GraphMinMax m_grpMinMax;
        /// <summary>
        /// Created lazily in ViewLoaded and detached and cleared in ViewUnloaded, so each
        /// load/unload cycle has its own tracker.
        /// </summary>
        private ActiveEQChnlObject m_eqChnlActive;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nBoxType">BoxType</param>
        /// <param name="lstEQChnlData">referenced XoverChnlObjCollection</param>
        public XoverManager(BOXTYPE nBoxType,XoverChnlObjCollection lstEQChnlData)
            
        {
            try
            {
                BoxType = nBoxType;
                m_lstEQChnlData = lstEQChnlData;
                m_grpMinMax = new GraphMinMax();
            }
            catch(Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// BoxType
        /// </summary>
        public BOXTYPE BoxType
        {
            get;
            private set;
        }

        public string BoxName
        {
            get
            {
                return string.Format("Xover (Audio Out)");
            }
        }

        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement target = e.OriginalSource as FrameworkElement;

                if (target != null)
                {
                    m_grpMinMax.SearchBindTarget(target);

                    // A second load with no unload in between reuses the existing tracker and only
                    // re-searches its bind target.
                    if (m_eqChnlActive == null)
                    {
                        m_eqChnlActive = new ActiveEQChnlObject();
                    }

                    m_eqChnlActive.SearchBindTarget(target);

                    // The list is re-queried on each load, so the binding reflects the
                    // collection's current contents for this BoxType.
                    List<XoverChnlObj> lstEQChnl = m_lstEQChnlData.QueryEQChnlList(BoxType);

                    BindXoverChnlObject.Bind(lstEQChnl, target);
                }
            }
            catch(Exception error)
            {
                LoggingHelper.ErrorLog(error);
            }
        }

        protected override void ViewUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The base class unload runs first, then the tracker is detached; an error in
                // either is logged and swallowed.
                base.ViewUnloaded(sender, e);

                if (m_eqChnlActive != null)
                {
                    m_eqChnlActive.Detach();
                    m_eqChnlActive = null;
                }
            }
            catch (Exception error)
            {
                LoggingHelper.ErrorLog(error);
            }
        }

        public void Detach()
        {
            if (m_lstEQChnlData != null)
            {
                m_lstEQChnlData.Detach();
                m_lstEQChnlData = null;
            }

            // After Detach the helpers and collection are gone, so no view or box button should be
            // created or loaded afterwards.
            m_grpMinMax = null;
            m_eqChnlActive = null;
        }

        public UserControl CreateView()
        {
            List<XoverChnlObj> lstEQChnl = m_lstEQChnlData.QueryEQChnlList(BoxType);

            // A null or empty list gives a null view, so callers must handle a null return.
            if (lstEQChnl == null || lstEQChnl.Count < 1)
            {
                return null;
            }

            return new XoverView(lstEQChnl);
        }

        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            List<XoverChnlObj> lstEQChnl = m_lstEQChnlData.QueryEQChnlList(BoxType);

            if (lstEQChnl == null || lstEQChnl.Count < 1)
            {
                return null;
            }
          
             // The box receives a delegate rather than a list, so each call to it re-queries the
             // current channel list for BoxType.
             Func<List<XoverChnlObj>> func=()=>{
                    return m_lstEQChnlData.QueryEQChnlList(BoxType);
            };

            UserControl uc = new XoverBox(nUnitID,
                 BoxType, func, cai, nOrder);

            // Handlers are hooked only here, so only box buttons trigger the graph and channel
            // binding in ViewLoaded.
            uc.Loaded += new RoutedEventHandler(ViewLoaded);
            uc.Unloaded += new RoutedEventHandler(ViewUnloaded);

            return uc;
        }

        /// <summary>
        /// 获取Xover数据集合
        /// </summary>
        /// <returns></returns>
        private List<XoverChnlObj> XoverChnlList()
        {
            // Performs the same query by BoxType as the other members.
            return m_lstEQChnlData.QueryEQChnlList(BoxType);
        }
    }
}
