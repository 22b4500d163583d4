/*
 * Shows a dialog for assigning channels to fader modules on one unit's control slots. The
 * constructor adds one tab for each of slots 7 and 8 that the unit's database reports as a VCA
 * control module, each holding an input control and an output control side by side. Each control
 * gets two callbacks into this window, so its checks can see the assignments made in every tab,
 * not only its own. Pressing OK applies every control and sets the dialog result to whether
 * anything changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    public partial class FaderModuleAssignCtrlWindow : Window
    {
        /// <summary>
        /// Input-side controls keyed by slot; a slot only has an entry if its tab was created, so
        /// lookups must go through ContainsKey.
        /// </summary>
        Dictionary<PhysicalNo, FaderModuleAssignCtrl> m_dicInputCtrl = new Dictionary<PhysicalNo, FaderModuleAssignCtrl>();
        Dictionary<PhysicalNo, FaderModuleAssignCtrl> m_dicOutputCtrl = new Dictionary<PhysicalNo, FaderModuleAssignCtrl>();
        /// <summary>
        /// Builds the tabs for slot 7 and then slot 8; any exception is logged and rethrown to the
        /// caller.
        /// </summary>
        public FaderModuleAssignCtrlWindow(UnitIDType nUnitID, string strTitle)
        {
            // Adds a tab for one slot, or does nothing when that slot is not a VCA control module.
            Action<PhysicalNo, Dictionary<PhysicalNo, FaderModuleAssignCtrl>, Dictionary<PhysicalNo, FaderModuleAssignCtrl>> AddFaderModuleAssignCtrl = (nPhysicalNo, dicInputCtrl, dicOutputCtrl) =>
            {
                if (DataConfig.GetDB(nUnitID).IsVCAControlModule(nPhysicalNo) == false)
                    return;
                TabItem tabItem = new TabItem();

                // These callbacks let each control ask about the whole window's assignments,
                // across both slots and both sides.
                Func<CHAREA, bool> funcIsFullAssign = nChArea => this.IsFullAssignChAreaInWindow(nChArea);
                Func<int, int, bool> funcHasSameAssign = (nPos, nSel) => this.HasTheSameAssignInWindow(nPos, nSel);
                dicInputCtrl[nPhysicalNo] = new FaderModuleAssignCtrl(nUnitID, nPhysicalNo, false, funcIsFullAssign, funcHasSameAssign);
                dicOutputCtrl[nPhysicalNo] = new FaderModuleAssignCtrl(nUnitID, nPhysicalNo, true, funcIsFullAssign, funcHasSameAssign);
                StackPanel stack = new StackPanel();
                stack.Orientation = Orientation.Horizontal;
                stack.Children.Add(dicInputCtrl[nPhysicalNo]);
                stack.Children.Add(dicOutputCtrl[nPhysicalNo]);
                ShowInTaskbar = false;
                LANVEMEXCard card = DataConfig.GetDB(nUnitID).GetLANVEMEXCard(nPhysicalNo);
                // The header is the slot number, two spaces, then the name of the card's
                // attribute.
                tabItem.Header = string.Format("{0}", nPhysicalNo.ToString()) + @"  " + string.Format("{0}", CardAttribute.GetAttribute(card).Name);

                tabItem.Content = stack;
                m_tabCtrl.Items.Add(tabItem);
            };
            try
            {
                InitializeComponent();
                // UnitID is set before the tabs are added because the callbacks read it later.
                this.UnitID = nUnitID;
                m_labelTitle.Content = strTitle;
                m_btnOk.Content = Properties.Resources.OK;
                m_btnCancel.Content = Properties.Resources.Cancel;
                AddFaderModuleAssignCtrl(PhysicalNo.Slot7, m_dicInputCtrl, m_dicOutputCtrl);
                AddFaderModuleAssignCtrl(PhysicalNo.Slot8, m_dicInputCtrl, m_dicOutputCtrl);
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public UnitIDType UnitID { get; private set; }

        private void m_btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Apply runs on every existing control and does not stop early, so the dialog
                // result is true if at least one of them reports a change.
                bool bIsChanged = false;
                foreach (var nPhysicalNo in DataConst.ControlSlotEnumeration())
                {
                    if (m_dicInputCtrl.ContainsKey(nPhysicalNo))
                    {
                        if (m_dicInputCtrl[nPhysicalNo].Apply() == true)
                            bIsChanged = true;
                    }
                    if (m_dicOutputCtrl.ContainsKey(nPhysicalNo))
                    {
                        if (m_dicOutputCtrl[nPhysicalNo].Apply() == true)
                            bIsChanged = true;
                    }
                }
                this.DialogResult = bIsChanged;
                this.Close();
            }
            catch (Exception excp)
            {
                // When applying fails, the error is logged and the window stays open with no
                // dialog result set.
                LoggingHelper.ErrorLog(excp);
            }
        }

        private void NoneStyleWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove lets the window be dragged by any left-click on it; an exception it
                // throws is only logged.
                this.DragMove();
            }
            catch (Exception excp)
            {
                LoggingHelper.ErrorLog(excp);
            }
        }

        /// <summary>
        /// Combines the assigned channels of every control in the window for one channel area and
        /// reports whether no channel is left unassigned. For example, with 4 channels, if slot 7
        /// input has channels 0 and 1 and slot 8 output has channels 2 and 3, the result is true.
        /// If the area has 0 channels, the result is also true.
        /// </summary>
        public bool IsFullAssignChAreaInWindow(CHAREA nChArea)
        {
            bool[] aryAssigned = new bool[DataConfig.GetDB(this.UnitID).GetChannelNum(nChArea)];
            Action<PhysicalNo, Dictionary<PhysicalNo, FaderModuleAssignCtrl>> funcALLAssign = (nPhysicalNo, dicCtrl) =>
            {
                if( dicCtrl.ContainsKey(nPhysicalNo) )
                {
                    // The returned array is read from index 0 up to the area's channel count.
                    var aryTmp = dicCtrl[nPhysicalNo].GetAssignedChannel(this.UnitID, nChArea);
                    for (int nChCnt = 0; nChCnt < aryAssigned.Length; nChCnt++)
                    {
                        if (aryTmp[nChCnt] == true)
                            aryAssigned[nChCnt] = true;
                    }
                }
            };
            foreach (var nPhysicalNo in DataConst.ControlSlotEnumeration())
            {
                funcALLAssign(nPhysicalNo, m_dicInputCtrl);
                funcALLAssign(nPhysicalNo, m_dicOutputCtrl);
            }
            foreach (bool bAssigned in aryAssigned)
            {
                if (bAssigned == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as any control in any tab reports the same assignment for this
        /// position and selection, checking input before output for each slot.
        /// </summary>
        public bool HasTheSameAssignInWindow(int nPos, int nSel)
        {
            foreach (var nPhysicalNo in DataConst.ControlSlotEnumeration())
            {
                if( m_dicInputCtrl.ContainsKey(nPhysicalNo) && m_dicInputCtrl[nPhysicalNo].HasTheSameAssign(nPos, nSel) )
                    return true;
                if (m_dicOutputCtrl.ContainsKey(nPhysicalNo) && m_dicOutputCtrl[nPhysicalNo].HasTheSameAssign(nPos, nSel))
                    return true;
            }
            return false;
        }
    }
}
