/*
 * Lists the fader module assignments of one unit and slot. It shows 12 VCA IN rows stored as
 * modules 1–12, or 8 VCA OUT rows stored as modules 13–20. At construction, any stored assignment
 * that the configuration no longer allows is reset to none. Edits are kept in the row info objects
 * and written back only by Apply. Two window-level delegates are passed to every row, and
 * HasTheSameAssign and GetAssignedChannel let the window check for duplicates and used channels
 * across controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// FaderModuleAssignCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class FaderModuleAssignCtrl : UserControl
    {
        /// <summary>
        /// The row controls, kept in display order.
        /// </summary>
        private List<FaderModuleAssign> m_lstFaderModuleAssign = new List<FaderModuleAssign> { };
        /// <summary>
        /// The editable data behind the rows; Apply, HasTheSameAssign and GetAssignedChannel all
        /// read this list.
        /// </summary>
        private List<FaderModuleAssignInfo> m_lstFaderModuleAssignInfo = new List<FaderModuleAssignInfo> { };

        public UnitIDType UnitID { get; private set; }
        public PhysicalNo PhysicalNo { get; private set; }
        public bool bVCAOutput { get; private set; }

        public List<FaderModuleAssignInfo> lstFaderModuleAssignInfo
        {
            get
            {
                return m_lstFaderModuleAssignInfo;
            }
        }

        public FaderModuleAssignCtrl(UnitIDType nUnitID, PhysicalNo nPhysicalNo, bool bVCAOutput, Func<CHAREA, bool> dlgIsFullAssignChAreaInWindow, Func<int, int, bool> dlgHasTheSameAssignInWindow)
        {
            try
            {
                InitializeComponent();

                UnitID = nUnitID;
                PhysicalNo = nPhysicalNo;
                this.bVCAOutput = bVCAOutput;
                m_grpVCA.Header = bVCAOutput ? " VCA OUT " : " VCA IN ";

                // Row numbers start at 1 on screen, and the stored module number is the row number
                // plus nStartNo. For example, VCA OUT row 3 is stored module 15.
                int nMaxNum = 12;
                int nStartNo = 0;
                if (bVCAOutput)
                {
                    nMaxNum = 8;
                    nStartNo = 12;
                }

                for (int i = 1; i <= nMaxNum; i++)
                {
                    // This step can write a reset back to storage before the user has pressed
                    // anything.
                    ChannelAreaInfo info = CheckAndGetFaderModuleAssignChannelAreaInfo(i + nStartNo);
                    FaderModuleAssignInfo fmai = new FaderModuleAssignInfo(i, info);
                    m_lstFaderModuleAssignInfo.Add(fmai);
                    m_dpItemList.Children.Add(CreateFaderModuleAssign(fmai, dlgIsFullAssignChAreaInWindow, dlgHasTheSameAssignInWindow));
                }

                m_txtNo.Text = SettingWindow.Properties.Resources.H_No;
                m_txtPosition.Text = SettingWindow.Properties.Resources.H_Position;
                m_txtSelection.Text = SettingWindow.Properties.Resources.H_Selection;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        private ChannelAreaInfo CheckAndGetFaderModuleAssignChannelAreaInfo(int nModuleNo)
        {
            ChannelAreaInfo info = DataStatic.GetDB(UnitID).GetFaderModuleAssignChannelAreaInfo(PhysicalNo, nModuleNo);
            // Only areas other than None are checked; an area the configuration no longer enables
            // is replaced with None, selection 0.
            if (info.ChArea != CHAREA.None &&
                !(DataConfig.GetDB(UnitID).IsEnableChannelAreaInfo(info)))
            {
                info = ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0);
                DataStatic.GetDB(UnitID).SetFaderModuleAssignChannelAreaInfo(PhysicalNo, nModuleNo, info);
                // Reports the write made by the reset, because it changes stored data outside
                // Apply.
                DataParam.GetDB(UnitID).OnDataChanged();
            }

            return info;
        }
        private FaderModuleAssign CreateFaderModuleAssign(FaderModuleAssignInfo fmai, Func<CHAREA, bool> dlgIsFullAssignChAreaInWindow, Func<int, int, bool> dlgHasTheSameAssignInWindow)
        {
            FaderModuleAssign item = new FaderModuleAssign(UnitID, fmai, dlgIsFullAssignChAreaInWindow, dlgHasTheSameAssignInWindow);
            m_lstFaderModuleAssign.Add(item);

            item.Margin = new Thickness(10, 3, 5, 2);
            DockPanel.SetDock(item, Dock.Top);
            return item;
        }

        /// <summary>
        /// Builds a ChannelAreaInfo from each row's Position and Selection and compares it with
        /// storage using Equals. Only rows that differ are written back. The method returns true if
        /// any row was written.
        /// </summary>
        public bool Apply()
        {
            bool bRet = false;

            int nStartNo = 0;
            if (bVCAOutput)
            {
                nStartNo = 12;
            }

            foreach (FaderModuleAssignInfo fmai in lstFaderModuleAssignInfo)
            {
                ChannelAreaInfo info = ChannelAreaInfo.GetChannelAreaInfo((CHAREA)fmai.Position, fmai.Selection);
                ChannelAreaInfo infoOld = DataStatic.GetDB(UnitID).GetFaderModuleAssignChannelAreaInfo(PhysicalNo, fmai.No + nStartNo);
                if (!info.Equals(infoOld))
                {
                    DataStatic.GetDB(UnitID).SetFaderModuleAssignChannelAreaInfo(PhysicalNo, fmai.No + nStartNo, info);
                    bRet = true;
                }
            }

            return bRet;
        }

        public bool HasTheSameAssign(int nPos, int nSel)
        {
            foreach (FaderModuleAssignInfo fmai in m_lstFaderModuleAssignInfo)
            {
                // Rows set to None never count as duplicates, even when their selections are
                // equal.
                if ((nPos != (int)CHAREA.None) && (fmai.Position == nPos) && (fmai.Selection == nSel))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selection is treated as 1-based, so selection 1 sets index 0. The array length is the
        /// channel count of that area in the given unit's configuration.
        /// </summary>
        public bool[] GetAssignedChannel(UnitIDType nUnitID, CHAREA nChArea)
        {
            bool[] bAssigned = new bool[DataConfig.GetDB(nUnitID).GetChannelNum(nChArea)];
            foreach (FaderModuleAssignInfo fmai in m_lstFaderModuleAssignInfo)
            {
                if (fmai.Position == (int)nChArea)
                {
                    bAssigned[fmai.Selection - 1] = true;
                }
            }
            return bAssigned;
        }
    }
}
