/*
 * Tracks, for one unit, which target box is active on each flow panel and which was active before
 * it. TargetBoxUnitChief keeps one TargetBoxFlowChief per channel-section flow panel, plus the
 * unit's active flow panel. Setting an active box first switches the active panel to that box's
 * panel, then forwards the box to that panel's chief. Lookups return the chief's Pre or Now box.
 * TargetMeterBoxUnitChief keeps a single Pre/Now pair for metering and stores a clone of the
 * previous Now box whenever a different box becomes active.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// TargetBox的Unit總管事
    /// </summary>
    public class TargetBoxUnitChief
    {
        /// <summary>
        /// UnitID
        /// </summary>
        private readonly UnitIDType m_UnitID;

        /// <summary>
        /// TargetBox的Flow管家集合
        /// </summary>
        private Dictionary<FlowPanelType, TargetBoxFlowChief> m_dicFlowChief;

        /// <summary>
        /// 建構式
        /// </summary>
        public TargetBoxUnitChief(UnitIDType nUnitID)
        {
            try
            {
                this.m_UnitID = nUnitID;

                // 初始化
                m_dicFlowChief = new Dictionary<FlowPanelType, TargetBoxFlowChief>();
                // Every flow panel with box buttons is tracked; a lookup for a matrix panel finds
                // no entry, and setters ignore it.
                foreach (FlowPanelType nFlowPanelType in DataConst.FlowPanelTypeChannelSectionEnumeration())
                {
                    // Assigning through the indexer means a panel type listed twice keeps only the
                    // last chief created for it.
                    m_dicFlowChief[nFlowPanelType] = new TargetBoxFlowChief(nFlowPanelType);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 目前此單元的主機流程面板類型
        /// </summary>
        public FlowPanelType UnitActiveFlowPanel { get; private set; }

        /// <summary>
        /// 設定此單元母機目前活躍目標Box
        /// </summary>
        public void SetUnitActiveTargetBox(TargetBox boxTarget)
        {
            // A null box changes nothing, including the active flow panel.
            if (boxTarget != null)
            {
                // 改變主機流程面板類型
                this.ChangeUnitActiveFlowPanel(boxTarget.FlowPanelType);

                // The active panel has already changed at this point even when it has no chief, so
                // GetUnitActiveTargetBox then returns null.
                if (m_dicFlowChief.ContainsKey(this.UnitActiveFlowPanel))
                {
                    // 設定TargetBox
                    m_dicFlowChief[this.UnitActiveFlowPanel].SetActiveTargetBox(boxTarget);
                }
            }
        }

        /// <summary>
        /// 取得此單元母機目前活躍目標Box
        /// </summary>
        public TargetBox GetUnitActiveTargetBox(TargetBoxType nTargetBoxType)
        {
            // The result depends on the panel last made active; with no chief for that panel it is
            // null.
            return this.GetTargetBox(this.UnitActiveFlowPanel, nTargetBoxType);
        }
        
        /// <summary>
        /// 改變此單元母機目前活躍目標Flow面板
        /// </summary>
        public void ChangeUnitActiveFlowPanel(FlowPanelType nFlowPanelType)
        {
            this.UnitActiveFlowPanel = nFlowPanelType;
        }

        /// <summary>
        /// 取得指定Flow流程面板的目標Box
        /// </summary>
        public TargetBox GetTargetBox(FlowPanelType nFlowPanelType, TargetBoxType nTargetBoxType)
        {
            // An untracked panel, or a box type other than Pre and Now, gives null.
            if (m_dicFlowChief.ContainsKey(nFlowPanelType))
            {
                if (nTargetBoxType == TargetBoxType.Pre)
                {
                    return m_dicFlowChief[nFlowPanelType].PreTargetBox;
                }
                else if (nTargetBoxType == TargetBoxType.Now)
                {
                    return m_dicFlowChief[nFlowPanelType].NowTargetBox;
                }
            }
            return null;
        }

        /// <summary>
        /// Box交接要使用
        /// </summary>
        public void SetPreTargetBox(FlowPanelType nFlowPanelType, TargetBox boxPreTarget)
        {
            // Writes only the Pre slot of the panel's chief and does not change the active flow
            // panel.
            if (m_dicFlowChief.ContainsKey(nFlowPanelType))
            {
                m_dicFlowChief[nFlowPanelType].SetTargetBox(boxPreTarget, TargetBoxType.Pre);
            }
        }
    }

    /// <summary>
    /// TargetMeterBox的Unit總管事
    /// </summary>
    public class TargetMeterBoxUnitChief
    {
        /// <summary>
        /// UnitID
        /// </summary>
        private readonly UnitIDType m_UnitID;

        /// <summary>
        /// 建構式
        /// </summary>
        public TargetMeterBoxUnitChief(UnitIDType nUnitID)
        {
            try
            {
                this.m_UnitID = nUnitID;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 當下Prebox目標量測物件
        /// </summary>
        public TargetBox PreTargetBox { get; private set; }

        /// <summary>
        /// 當下Nowbox目標量測物件
        /// </summary>
        public TargetBox NowTargetBox { get; private set; }

        /// <summary>
        /// 設定此單元母機目前活躍目標量測Box
        /// </summary>
        public void SetActiveMeterTargetBox(TargetBox boxNewTarget)
        {
            // 有前一個TargetBox, 且不是傳進來的Target才存
            if (this.NowTargetBox != null && !this.NowTargetBox.Equals(boxNewTarget))
            {
                // Pre gets the object returned by Clone, not the former Now instance. For example,
                // setting A then B gives Pre = clone of A and Now = B, and setting B again leaves
                // both unchanged.
                TargetBox boxOld = this.NowTargetBox.Clone() as TargetBox;

                // 註記上一個目標量測箱物件
                this.PreTargetBox = boxOld;
            }

            // 註記目前目標量測箱物件
            this.NowTargetBox = boxNewTarget;
        }
    }
}
