/*
 * Builds and owns the channel strips (ChannelFlow) for one unit and one flow panel type. The
 * constructor creates one ChannelFlow for each configured channel of each channel area in that
 * panel. It also builds the FlowView over that list, handles activating box buttons and their
 * stereo partners, and sets the meter visibility and row cover on the buttons. The list keeps the
 * order it was built in, and stereo pairing relies on that order because a partner sits at the
 * neighbouring index. Closing the view detaches and nulls the list, and Detach only detaches and
 * empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    public class FlowManager : MainViewManagerBase, IMainViewManager
    {
        /// <summary>
        /// Filled in constructor order: channel areas in enumeration order, and within each area,
        /// channels in enumeration order.
        /// </summary>
        private IList<MELDARIA.FlowView.ChannelFlow> m_lstChannelFlow;
        /// <summary>
        /// Factory that returns the windows for one channel and panel; it is called once per
        /// channel while the list is built and is cleared in Detach.
        /// </summary>
        private Func<ChannelAreaInfo, FlowPanelType, List<MELDARIA.LANVEMEX.Wnd.WindowManagerBase>> m_dlgListWindowManager;

        public UnitIDType UnitID { get; private set; }

        public FlowPanelType FlowPanelType { get; private set; }

        public IList<MELDARIA.FlowView.ChannelFlow> ChannelFlowList { get { return m_lstChannelFlow; } }

        public FlowManager(UnitIDType nUnitID, FlowPanelType nFlowPanelType, Func<ChannelAreaInfo, FlowPanelType, List<MELDARIA.LANVEMEX.Wnd.WindowManagerBase>> dlgListWindowManager)
        {
            try
            {
                this.UnitID = nUnitID;
                this.FlowPanelType = nFlowPanelType;
                this.m_dlgListWindowManager = dlgListWindowManager;

                // An ObservableCollection, so the Clear calls in Detach and view_Closed raise a
                // collection Reset to any observer.
                this.m_lstChannelFlow = new System.Collections.ObjectModel.ObservableCollection<MELDARIA.FlowView.ChannelFlow>();
                foreach (CHAREA eChArea in DataConst.FlowChAreaEnumeration(this.FlowPanelType))
                {
                    SetupChannelFlowList(eChArea);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private void SetupChannelFlowList(CHAREA nChArea)
        {
            // Channel count for this area, taken from this unit's config database.
            int nChNum = DataConfig.GetDB(this.UnitID).GetChannelNum(nChArea);

            // Keeps only infos of this area with Channel <= nChNum; for example, with nChNum = 8
            // an info with Channel 9 is dropped.
            Predicate<ChannelAreaInfo> funcChAreaPredicate
                = cai => {
                    if ((cai.ChArea == nChArea) && (cai.Channel <= nChNum)) 
                        return true;
                    return false;
                };

            // Reads the document on every call, so labels see the current state. It is false only
            // when the document is neither connected nor waiting to connect.
            Func<bool> dlgIsDocConnecting = () => {
                    LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                    if ((!doc.Connected) && (!doc.WaitConnecting))
                        return false;
                    return true;
                };

            foreach (ChannelAreaInfo cai in ChannelAreaInfo.ChannelAreaInfoEnumeration(funcChAreaPredicate))
            {
                // Each channel gets its own window list from the factory.
                List<WindowManagerBase> listWindow = this.m_dlgListWindowManager(cai, this.FlowPanelType);
                // One data object is shared by the label and the flow, so both show the same
                // channel.
                MELDARIA.FlowView.ChannelDataObj dataObj = new MELDARIA.FlowView.ChannelDataObj(this.UnitID, cai);
                MELDARIA.FlowView.ChannelLabel lblChannel = new MELDARIA.FlowView.ChannelLabel(dataObj);
                lblChannel.ChangeSafeGroupChanged += new RoutedEventHandler(lblChannel_ChangeSafeGroupChanged);
                lblChannel.SetupIsDocConnectingDelegate(dlgIsDocConnecting);

                MELDARIA.FlowView.ChannelFlow view = new MELDARIA.FlowView.ChannelFlow(this.FlowPanelType, dataObj, listWindow, lblChannel);
                this.m_lstChannelFlow.Add(view);
            }
        }

        /// <summary>
        /// Every call builds a new FlowView over the same list. The hover callback passes a
        /// button's mouse-over state on to the button at the same order in the stereo partner
        /// strip.
        /// </summary>
        public override ContentControl CreateView()
        {
            Action<MELDARIA.FlowView.BoxButton, bool> dlgOnBBMouseOver 
                = (MELDARIA.FlowView.BoxButton bb, bool bActive) =>
                {
                    MELDARIA.FlowView.BoxButton bbStereoPair = GetStereoPairBoxButton(bb);
                    if (bbStereoPair != null)
                        bbStereoPair.SetBoxButtonMouseOverActive(bActive);
                };

            MELDARIA.FlowView.FlowView flowView = null;
            flowView = new MELDARIA.FlowView.FlowView(this.FlowPanelType, this.m_lstChannelFlow, dlgOnBBMouseOver);
            // Loaded rebinds the strips and Closed tears them down; view_Closed removes both
            // handlers again.
            flowView.Loaded += new RoutedEventHandler(view_Loaded);
            flowView.Closed += new EventHandler(view_Closed);
            return flowView;
        }

        /// <summary>
        /// Only strips with an ActiveObject are rebound; the rest are skipped, and errors are
        /// logged.
        /// </summary>
        void view_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (MELDARIA.FlowView.ChannelFlow view_flow in this.ChannelFlowList)
                {
                    if (view_flow.ActiveObject != null)
                    {
                        view_flow.BindObject(view_flow.ActiveObject);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Removing with new delegate instances works because delegates compare equal by target and
        /// method. After this the list is null, so ChannelFlowList returns null and a later
        /// CreateView passes a null list to FlowView.
        /// </summary>
        void view_Closed(object sender, EventArgs e)
        {
            try
            {
                MELDARIA.FlowView.FlowView view = sender as MELDARIA.FlowView.FlowView;
                if (view != null)
                {
                    view.Loaded -= new RoutedEventHandler(view_Loaded);
                    view.Closed -= new EventHandler(view_Closed);
                }

                if (this.m_lstChannelFlow != null)
                {
                    foreach (MELDARIA.FlowView.ChannelFlow cf in this.m_lstChannelFlow)
                    {
                        cf.Detach();
                    }
                    this.m_lstChannelFlow.Clear();
                    this.m_lstChannelFlow = null;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Any safe-group change on any label marks the current document modified; a null document
        /// is ignored.
        /// </summary>
        void lblChannel_ChangeSafeGroupChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument document = LANVEMEXDocument.GetDocument();
                if (document != null)
                    document.IsModified = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Unlike view_Closed, this empties the list but keeps the instance, so ChannelFlowList
        /// stays non-null.
        /// </summary>
        public override void Detach()
        {
            if (this.m_lstChannelFlow != null)
            {
                foreach (MELDARIA.FlowView.ChannelFlow flow in this.m_lstChannelFlow)
                {
                    flow.Detach();
                }
                this.m_lstChannelFlow.Clear();
            }
            this.m_dlgListWindowManager = null;
        }

        /// <summary>
        /// Applies the same active state to the target button and, for a stereo button, to its
        /// partner. The containing strip is returned only when activating; deactivating, or a
        /// target that matches no button, returns null.
        /// </summary>
        public MELDARIA.FlowView.ChannelFlow SetBoxButtonActive(TargetBox boxTarget, bool bActive)
        {
            MELDARIA.FlowView.BoxButton bb = null;

            if (boxTarget != null)
            {
                bb = GetChannelBoxButton(boxTarget.ChAreaInfo, boxTarget.Order);
                if (bb != null)
                {
                    bb.SetBoxButtonActiveExpression(bActive);

                    MELDARIA.FlowView.ChannelFlow cf = GetBoxButtonIncludingChannelFlow(bb);

                    if (bb.IsStereo)
                    {
                        MELDARIA.FlowView.BoxButton bbStereoPair = GetStereoPairBoxButton(bb);
                        if (bbStereoPair != null)
                            bbStereoPair.SetBoxButtonActiveExpression(bActive);
                    }

                    if (true == bActive)
                        return cf;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the button at nOrder in the first strip whose active object's ChAreaInfo equals
        /// the given one and which has such a button; otherwise returns null.
        /// </summary>
        public MELDARIA.FlowView.BoxButton GetChannelBoxButton(ChannelAreaInfo ChAreaInfo, int nOrder)
        {
            MELDARIA.FlowView.BoxButton bb = null;
            foreach (MELDARIA.FlowView.ChannelFlow cf in this.ChannelFlowList)
            {
                if ((cf.ActiveObject != null) && (cf.ActiveObject.ChAreaInfo == ChAreaInfo))
                {
                    bb = cf.GetBoxButton(nOrder);
                    if (bb != null)
                        break;
                }
            }
            return bb;
        }

        /// <summary>
        /// The partner is the strip right after for a button whose IsEven is false, and the strip
        /// right before otherwise, at the same order. For example, a button in strip 4 gives strip
        /// 5 if odd and strip 3 if even.
        /// </summary>
        private MELDARIA.FlowView.BoxButton GetStereoPairBoxButton(MELDARIA.FlowView.BoxButton button)
        {
            MELDARIA.FlowView.BoxButton bbFP = null;
            if (button != null)
            {
                int nChOrder = SearchChannelFlowIndex(button);
                if (button.ButtonEntity.IsEven == false)
                    nChOrder += 1;
                else
                    nChOrder -= 1;

                // Bounds check: an even button in strip 0 gives -1, and an odd button in the last
                // strip gives Count, so both return null.
                if ((nChOrder >= 0) && (nChOrder < this.ChannelFlowList.Count))
                {
                    MELDARIA.FlowView.ChannelFlow cf = this.ChannelFlowList[nChOrder];
                    if (cf != null)
                    {
                        bbFP = cf.GetBoxButton(button.Order);
                    }
                }
            }
            return bbFP;
        }

        /// <summary>
        /// Finds the strip whose button at this order is this very button, comparing with ==.
        /// </summary>
        private MELDARIA.FlowView.ChannelFlow GetBoxButtonIncludingChannelFlow(MELDARIA.FlowView.BoxButton bb)
        {
            foreach (MELDARIA.FlowView.ChannelFlow cf in this.ChannelFlowList)
            {
                MELDARIA.FlowView.BoxButton bbTmp = cf.GetBoxButton(bb.Order);
                if (bbTmp == bb)
                {
                    return cf;
                }
            }
            return null;
        }

        /// <summary>
        /// The index starts at -1 and is incremented before each test, so the first strip counts as
        /// 0; -1 means not found.
        /// </summary>
        private int SearchChannelFlowIndex(MELDARIA.FlowView.BoxButton bb)
        {
            int nIndex = -1;
            foreach (MELDARIA.FlowView.ChannelFlow cf in this.ChannelFlowList)
            {
                nIndex++;
                MELDARIA.FlowView.BoxButton bbTmp = cf.GetBoxButton(bb.Order);
                if (bbTmp == bb)
                {
                    return nIndex;
                }
            }
            return -1;
        }

        public void ShowMeterBox(bool bShow)
        {
            Visibility eAttrVisibility = Visibility.Visible;
            if (bShow == false)
            {
                // Hidden rather than Collapsed, so the meter boxes keep their layout space in WPF.
                eAttrVisibility = Visibility.Hidden;
            }
            foreach (MELDARIA.FlowView.ChannelFlow flow in this.m_lstChannelFlow)
            {
                flow.ChangeMeterBoxVisibility(eAttrVisibility);
            }
        }

        public void MonitorDestinationChange()
        {
            foreach (MELDARIA.FlowView.ChannelFlow flow in this.m_lstChannelFlow)
            {
                flow.MonitorDestinationChange();
            }
        }

        /// <summary>
        /// Sets the cover on one row: the button at nOrder in every strip that has one.
        /// </summary>
        public void SetBoxButtonRectCoverOnTheSameLine(int nOrder, bool bSet)
        {
            foreach (MELDARIA.FlowView.ChannelFlow flow in this.m_lstChannelFlow)
            {
                MELDARIA.FlowView.BoxButton bb = flow.GetBoxButton(nOrder);
                if (bb != null)
                {
                    bb.IsCover = bSet;
                }
            }
        }

        public void SetAllBoxButtonRectCover(bool bSet)
        {
            // Covers orders 0 through max-1 for this panel type; strips missing a button at some
            // order are skipped.
            int nBoxButtonOrder = DataConst.GetBoxButtonOrderMax(this.FlowPanelType);
            foreach (MELDARIA.FlowView.ChannelFlow flow in this.m_lstChannelFlow)
            {
                for (int order = 0; order < nBoxButtonOrder; order++)
                {
                    MELDARIA.FlowView.BoxButton bb = flow.GetBoxButton(order);
                    if (bb != null)
                    {
                        bb.IsCover = bSet;
                    }
                }
            }
        }
    }
}
