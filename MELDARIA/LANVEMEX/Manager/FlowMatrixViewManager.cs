/*
 * Builds one composite view for a processor: a FlowManager for each channel-section panel type and
 * a MatrixManager for each matrix panel type, put together into a FlowMatrixView that is built
 * once and cached. Attach rebuilds all of this only when handed a different ProcessorManager.
 * Detach releases the flow managers, drops the matrix references and closes the cached view.
 * SetBoxButtonActiveNonActive moves the selection from one target box to another by changing the
 * active state, the selected strip and the row covers. Most public methods read the dictionaries
 * directly, so they need Attach to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    public class FlowMatrixViewManager : MainViewManagerBase, IMainViewManager
    {
        private Dictionary<FlowPanelType, FlowManager> m_dicFlowManager = null;
        private Dictionary<FlowPanelType, MatrixManager> m_dicMatrixManager = null;
        private MELDARIA.FlowView.FlowMatrixView m_FlowMatrixView = null;

        public ProcessorManager ProcessorManager { get; private set; }
        /// <summary>
        /// Null when there is no manager or when its unit info is not a ProcessorInfo.
        /// </summary>
        public ProcessorInfo ProcessorInfo { get { return this.ProcessorManager == null ? null : this.ProcessorManager.LANVEMEXUnitInfo as ProcessorInfo; } }
        /// <summary>
        /// Returns 0 when no processor manager is attached.
        /// </summary>
        public UnitIDType UnitID { get { return this.ProcessorManager == null ? 0 : this.ProcessorInfo.UnitID; } }


        public FlowMatrixViewManager()
        {
        }

        /// <summary>
        /// Ignores anything that is not a ProcessorManager, and ignores the manager already
        /// attached. Otherwise it detaches everything first, which also closes any cached view.
        /// </summary>
        public override void Attach(IUnitManager manUnit)
        {
            if ((manUnit is ProcessorManager) && (!manUnit.Equals(this.ProcessorManager)))
            {
                Detach();

                this.ProcessorManager = manUnit as ProcessorManager;

                m_dicFlowManager = new Dictionary<FlowPanelType, FlowManager>();
                foreach (FlowPanelType flowPanelType in DataConst.FlowPanelTypeChannelSectionEnumeration())
                {
                    // Each FlowManager gets the processor's GetListWindowManager as its
                    // per-channel window factory.
                    this.m_dicFlowManager[flowPanelType] = new FlowManager(this.UnitID, flowPanelType, this.ProcessorManager.GetListWindowManager);
                }

                m_dicMatrixManager = new Dictionary<FlowPanelType, MatrixManager>();
                // The output matrix goes to the output matrix panel; every other matrix type goes
                // to the input matrix panel, and a later one overwrites an earlier one.
                foreach (MatrixManager man in this.ProcessorManager.Unit.MatrixManagers)
                {
                    if (man.MatrixType == MATRIXTYPE.Output)
                        this.m_dicMatrixManager[FlowPanelType.OutputMatrix] = man;
                    else
                        this.m_dicMatrixManager[FlowPanelType.InputMatrix] = man;
                }
            }
        }

        /// <summary>
        /// Flow managers are detached, while matrix managers are only forgotten, not detached.
        /// </summary>
        public override void Detach()
        {
            if (this.ProcessorManager != null)
            {
                this.ProcessorManager = null;
            }
            if (m_dicFlowManager != null)
            {
                foreach (FlowManager flow in this.m_dicFlowManager.Values)
                {
                    flow.Detach();
                }
                this.m_dicFlowManager.Clear();
                this.m_dicFlowManager = null;
            }
            if (this.m_dicMatrixManager != null)
            {
                this.m_dicMatrixManager.Clear();
                this.m_dicMatrixManager = null;
            }
            DisposeViewControl();
        }

        /// <summary>
        /// Closes and forgets the view, so the next CreateView builds a fresh one.
        /// </summary>
        public override void DisposeViewControl()
        {
            if (m_FlowMatrixView != null)
            {
                this.m_FlowMatrixView.Close();
                this.m_FlowMatrixView = null;
            }
        }

        /// <summary>
        /// Needs Attach first, because the flow dictionary is null otherwise. Missing flow panels
        /// are skipped, but a matrix panel type with no manager makes the indexer below throw
        /// KeyNotFoundException.
        /// </summary>
        public override ContentControl CreateView()
        {
            if (this.m_FlowMatrixView == null)
            {
                Dictionary<FlowPanelType, MELDARIA.FlowView.FlowView> dicFlowView = new Dictionary<FlowPanelType, MELDARIA.FlowView.FlowView>();
                foreach (FlowPanelType flowPanelType in DataConst.FlowPanelTypeChannelSectionEnumeration())
                {
                    if (this.m_dicFlowManager.ContainsKey(flowPanelType) == true)
                        dicFlowView[flowPanelType] = this.m_dicFlowManager[flowPanelType].CreateView() as MELDARIA.FlowView.FlowView;
                }
                
                Dictionary<FlowPanelType, UserControl> dicMatrixView = new Dictionary<FlowPanelType, UserControl>();
                foreach (FlowPanelType flowPanelType in DataConst.FlowPanelTypeMatrixSectionEnumeration())
                {
                    dicMatrixView[flowPanelType] = this.m_dicMatrixManager[flowPanelType].CreateView() as UserControl;
                }

                this.m_FlowMatrixView = new MELDARIA.FlowView.FlowMatrixView(this.UnitID, dicFlowView, dicMatrixView);
                this.m_FlowMatrixView.BindingUnitInfo(this.ProcessorInfo);
            }

            return this.m_FlowMatrixView;
        }

        /// <summary>
        /// Returns null for a panel type that has no manager.
        /// </summary>
        private MELDARIA.LANVEMEX.Manager.FlowManager GetFlowManager(FlowPanelType nTypeFlow)
        {
            if (this.m_dicFlowManager.ContainsKey(nTypeFlow) == true)
                return this.m_dicFlowManager[nTypeFlow];
            else
            {
                return null;
            }
        }


        public MELDARIA.FlowView.BoxButton GetBoxButton(TargetBox boxTarget)
        {
            if (boxTarget != null)
            {
                FlowManager flowTarget = this.GetFlowManager(boxTarget.FlowPanelType);
                if (flowTarget != null)
                    return flowTarget.GetChannelBoxButton(boxTarget.ChAreaInfo, boxTarget.Order);
            }
            return null;
        }

        /// <summary>
        /// Does nothing until a view exists. When the same target is passed as both new and
        /// previous (compared with !=), the previous one is not deactivated, so the box isn't
        /// switched off and back on. For example, moving from order 3 on one panel to order 5 on
        /// another covers row 3 there and uncovers row 5 here; meter targets leave covers alone.
        /// </summary>
        public void SetBoxButtonActiveNonActive(TargetBox boxNewTarget, TargetBox boxPreTarget)
        {
            if (m_FlowMatrixView == null)
                return;

            if (boxPreTarget != null)
            {
                FlowManager flowPreTarget = this.GetFlowManager(boxPreTarget.FlowPanelType);
                if (flowPreTarget != null)
                {
                    if (boxNewTarget != boxPreTarget)
                    {
                        flowPreTarget.SetBoxButtonActive(boxPreTarget, false);
                        if (false == boxPreTarget.IsMeter)
                            flowPreTarget.SetBoxButtonRectCoverOnTheSameLine(boxPreTarget.Order, true);
                    }
                }
            }

            if (boxNewTarget != null)
            {
                FlowManager flowTarget = this.GetFlowManager(boxNewTarget.FlowPanelType);
                if (flowTarget != null)
                {
                    MELDARIA.FlowView.ChannelFlow cf = flowTarget.SetBoxButtonActive(boxNewTarget, true);
                    // cf is null when the target matched no button, and it is passed to
                    // SelectChannelFlow as is.
                    this.m_FlowMatrixView.SelectChannelFlow(cf);
                    if (false == boxNewTarget.IsMeter)
                        flowTarget.SetBoxButtonRectCoverOnTheSameLine(boxNewTarget.Order, false);
                }
            }
        }

        /// <summary>
        /// Applies to every flow panel; needs Attach first, because the dictionary is null
        /// otherwise.
        /// </summary>
        public void ShowMeterBox(bool bShow)
        {
            foreach (FlowManager flow in this.m_dicFlowManager.Values)
            {
                flow.ShowMeterBox(bShow);
            }
        }

        public void MonitorDestinationChange()
        {
            foreach (FlowManager flow in this.m_dicFlowManager.Values)
            {
                flow.MonitorDestinationChange();
            }
        }

        public void SetAllBoxButtonRectCover(bool bSet)
        {
            foreach (FlowManager flow in this.m_dicFlowManager.Values)
            {
                flow.SetAllBoxButtonRectCover(bSet);
            }
        }

        /// <summary>
        /// Builds the view on demand, so a tab can be selected before the view is first shown.
        /// </summary>
        public void SelectFlowViewTab(FlowPanelType nTypeFlow)
        {
            if (this.m_FlowMatrixView == null)
                CreateView();
            m_FlowMatrixView.SelectFlowViewTab(nTypeFlow);
        }

        /// <summary>
        /// With no view built, reports the input panel as the selected one.
        /// </summary>
        public FlowPanelType GetSelectedFlowViewTab()
        {
            if (this.m_FlowMatrixView != null)
                return m_FlowMatrixView.SelectedFlowPanelType;
            return FlowPanelType.Input;
        }
    }
}
