/*
 * Shows a dialog with one contact-closure tab for each of slots 7 and 8 whose card is a control
 * module, and keeps console-switch pins consistent across both tabs. Pins use a single numbering:
 * 1–24 are slot 7 and 25–48 are slot 8. Each slot control gets a callback into
 * InitOriginContactInfoForConsoleSwitch, which the Loaded handler also runs for every
 * console-switch pin. That method finds a group's current and previous master pin and copies the
 * master's Control value onto the pins it treats as the group's slaves. OK applies both tabs and
 * reports whether either one changed anything.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// ContactClosureCtrlWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContactClosureCtrlWindow : Window
    {
        public UnitIDType UnitID { get; private set; }
        /// <summary>
        /// Forwarded unchanged to each slot control the window creates.
        /// </summary>
        public bool bOutput { get; private set; }

        /// <summary>
        /// Holds physical pins 1–24; stays null when slot 7 is not a control module, so every use
        /// checks for null.
        /// </summary>
        private ContactClosureCtrl m_ctrlContactSlot7 = null;
        /// <summary>
        /// Holds physical pins 25–48; stays null when slot 8 is not a control module.
        /// </summary>
        private ContactClosureCtrl m_ctrlContactSlot8 = null;

        public ContactClosureCtrlWindow(UnitIDType nUnitID, bool bOutput, string strTitle)
        {
            // Returns null and adds no tab when the slot's card is not a control module; otherwise
            // it builds the control, adds a tab for it and returns it.
            Func<PhysicalNo, ContactClosureCtrl> dlgCreateCtrl = (PhysicalNo nSlotNo) =>
            {
                if (DataConfig.GetDB(nUnitID).IsControlModule(nSlotNo))
                {
                    // Lets the slot control call back into this window, so a change on one slot
                    // can update the Control of pins on the other slot.
                    Action<ContactAssign, PhysicalNo> dlgInitOriginContactInfo = (ContactAssign caOrigin, PhysicalNo pnOrigin) =>
                    {
                        InitOriginContactInfoForConsoleSwitch(caOrigin, pnOrigin);
                    };

                    ContactClosureCtrl ctrl = new ContactClosureCtrl(nUnitID, nSlotNo, bOutput, dlgInitOriginContactInfo);
                    LANVEMEXCard card = DataConfig.GetDB(nUnitID).GetLANVEMEXCard(nSlotNo);
                    this.ShowInTaskbar = false;
                    TabItem tiItem = new TabItem();
                    // The header is the slot number's text, two spaces, then the card's attribute
                    // name.
                    tiItem.Header = string.Format("{0}", nSlotNo.ToString()) + "  " + string.Format("{0}", CardAttribute.GetAttribute(card).Name);
                    tiItem.Content = ctrl;
                    m_tabCtrl.Items.Add(tiItem);

                    return ctrl;
                }
                return null;
            };

            try
            {
                InitializeComponent();

                UnitID = nUnitID;
                this.bOutput = bOutput;
                m_labelTitle.Content = strTitle;
                m_btnOk.Content = SettingWindow.Properties.Resources.OK;
                m_btnCancel.Content = SettingWindow.Properties.Resources.Cancel;

                // Runs after InitializeComponent because the lambda adds tabs to m_tabCtrl; slot 7
                // is created first, so its tab comes first.
                m_ctrlContactSlot7 = dlgCreateCtrl(PhysicalNo.Slot7);
                m_ctrlContactSlot8 = dlgCreateCtrl(PhysicalNo.Slot8);

                // Reconciliation waits until Loaded, when both slot fields have been assigned and
                // pin lookups can reach either slot.
                this.Loaded += new RoutedEventHandler(ContactClosureCtrlWindow_Loaded);
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                // The error is logged and then rethrown, so the caller still sees that
                // construction failed.
                throw e;
            }
        }

        private void ContactClosureCtrlWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Visits pin i of slot 7 and pin i+24 of slot 8 on each pass, so all 48 physical
                // pins are checked; a missing slot or a short list gives null and is skipped.
                for (int i = 1; i <= 24; i++)
                {
                    ContactAssign ca = GetContactAssign(i);
                    if (ca != null && ca.ContactInfo.Function == CCFunction.OF_ConsoleSwitch)
                    {
                        InitOriginContactInfoForConsoleSwitch(ca, PhysicalNo.Slot7);
                    }

                    ContactAssign ca2 = GetContactAssign(i + 24);
                    if (ca2 != null && ca2.ContactInfo.Function == CCFunction.OF_ConsoleSwitch)
                    {
                        InitOriginContactInfoForConsoleSwitch(ca2, PhysicalNo.Slot8);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors here are logged and not rethrown, so the window still opens.
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool bRet = false;

                if (m_ctrlContactSlot7 != null)
                {
                    // Apply is on the left of the OR, so it runs even when bRet is already true;
                    // reversing the operands would skip saving slot 8 once slot 7 reported a
                    // change.
                    bRet = m_ctrlContactSlot7.Apply() || bRet;
                }

                if (m_ctrlContactSlot8 != null)
                {
                    bRet = m_ctrlContactSlot8.Apply() || bRet;
                }

                // True only when at least one slot control reports a change; false when neither
                // slot exists or neither changed.
                this.DialogResult = bRet;
                this.Close();
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }
        private void NoneStyleWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user drag the window by pressing the left button on it; any exception
                // DragMove throws is logged instead of propagated.
                this.DragMove();
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }
        /// <summary>
        /// Asks slot 7 first, then slot 8, and returns the first non-zero pin number; 0 means
        /// neither slot found a master. bOld is passed through, and callers set it true to look up
        /// the previous master.
        /// </summary>
        private int GetMasterPhysicalPinNo(ContactInfo infoOrigin, PhysicalNo pnOrigin, Func<ContactInfo, ContactInfo, bool> dlgIsTheSameContactInfo, bool bOld)
        {
            if (m_ctrlContactSlot7 != null)
            {
                int nSlot7MasterPPN = m_ctrlContactSlot7.GetMasterPhysicalPinNo(infoOrigin, dlgIsTheSameContactInfo, bOld);
                if (nSlot7MasterPPN != 0)
                {
                    return nSlot7MasterPPN;
                }
            }

            if (m_ctrlContactSlot8 != null)
            {
                int nSlot8MasterPPN = m_ctrlContactSlot8.GetMasterPhysicalPinNo(infoOrigin, dlgIsTheSameContactInfo, bOld);
                if (nSlot8MasterPPN != 0)
                {
                    return nSlot8MasterPPN;
                }
            }

            return 0;
        }
        /// <summary>
        /// Same search order as GetMasterPhysicalPinNo; each slot is also told whether the origin
        /// pin lies on that slot.
        /// </summary>
        private int GetFirstSlavePhysicalPinNo(ContactInfo infoOrigin, PhysicalNo pnOrigin, Func<ContactInfo, ContactInfo, bool> dlgIsTheSameContactInfo, bool bOld)
        {
            int nSlot7MasterPhysicalPinNo = 0;
            int nSlot8MasterPhysicalPinNo = 0;

            if (m_ctrlContactSlot7 != null)
            {
                nSlot7MasterPhysicalPinNo = m_ctrlContactSlot7.GetFirstSlavePhysicalPinNo(infoOrigin, pnOrigin == PhysicalNo.Slot7, dlgIsTheSameContactInfo, bOld);
                if (nSlot7MasterPhysicalPinNo != 0)
                {
                    return nSlot7MasterPhysicalPinNo;
                }
            }

            if (m_ctrlContactSlot8 != null)
            {
                nSlot8MasterPhysicalPinNo = m_ctrlContactSlot8.GetFirstSlavePhysicalPinNo(infoOrigin, pnOrigin == PhysicalNo.Slot8, dlgIsTheSameContactInfo, bOld);
                if (nSlot8MasterPhysicalPinNo != 0)
                {
                    return nSlot8MasterPhysicalPinNo;
                }
            }

            return 0;
        }
        /// <summary>
        /// Turns a physical pin number into its list entry: pin 5 gives slot 7 index 4, and pin 30
        /// gives slot 8 index 30-24-1 = 5. Pin 0, a missing slot or a number past the list's count
        /// gives null.
        /// </summary>
        private ContactAssign GetContactAssign(int nPhysicalPinNo)
        {
            if (nPhysicalPinNo != 0)
            {
                if (nPhysicalPinNo <= 24)
                {
                    if (m_ctrlContactSlot7 != null && nPhysicalPinNo <= m_ctrlContactSlot7.lstContactAssign.Count)
                    {
                        return m_ctrlContactSlot7.lstContactAssign.ElementAt(nPhysicalPinNo - 1);
                    }
                }
                else
                {
                    if (m_ctrlContactSlot8 != null && (nPhysicalPinNo - 24) <= m_ctrlContactSlot8.lstContactAssign.Count)
                    {
                        return m_ctrlContactSlot8.lstContactAssign.ElementAt(nPhysicalPinNo - 24 - 1);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Merges both slots' results into one 48-entry array indexed by physical pin minus one. A
        /// missing slot leaves its 24 entries null, and each slot's array must hold at least 24
        /// entries.
        /// </summary>
        private ContactAssign[] GetSlaveContactAssign(ContactAssign caOrigin, PhysicalNo pnOrigin, Func<ContactInfo, ContactInfo, bool> dlgIsTheSameContactInfo)
        {
            ContactAssign[] caRet = new ContactAssign[48];
            ContactAssign[] caSlot7 = null;
            ContactAssign[] caSlot8 = null;

            if (m_ctrlContactSlot7 != null)
            {
                caSlot7 = m_ctrlContactSlot7.GetSlaveContactAssign(caOrigin.ContactInfo, pnOrigin == PhysicalNo.Slot7, dlgIsTheSameContactInfo);
            }

            if (m_ctrlContactSlot8 != null)
            {
                caSlot8 = m_ctrlContactSlot8.GetSlaveContactAssign(caOrigin.ContactInfo, pnOrigin == PhysicalNo.Slot8, dlgIsTheSameContactInfo);
            }

            for (int i = 0; i < 24; i++)
            {
                if (caSlot7 != null)
                {
                    caRet[i] = caSlot7[i];
                }
                if (caSlot8 != null)
                {
                    caRet[i + 24] = caSlot8[i];
                }
            }

            return caRet;
        }
        /// <summary>
        /// Picks the slot from the range and passes the physical pin number unchanged to that
        /// slot's control; pin 0 or a missing slot gives null.
        /// </summary>
        private ContactInfo GetOldContactInfo(int nPhysicalPinNo)
        {
            if (nPhysicalPinNo != 0)
            {
                if (nPhysicalPinNo <= 24)
                {
                    if (m_ctrlContactSlot7 != null)
                    {
                        return m_ctrlContactSlot7.GetOldContactInfo(nPhysicalPinNo);
                    }
                }
                else
                {
                    if (m_ctrlContactSlot8 != null)
                    {
                        return m_ctrlContactSlot8.GetOldContactInfo(nPhysicalPinNo);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compares only Function, Position and Selection, so pins in one console-switch group can
        /// differ in Control and number; a null on either side counts as not the same.
        /// </summary>
        private bool IsTheSameContactInfoForConsoleSwith(ContactInfo infoTarget, ContactInfo infoSource)
        {
            if (infoTarget != null && 
                infoSource != null && 
                infoTarget.Function == infoSource.Function &&
                infoTarget.Position == infoSource.Position &&
                infoTarget.Selection == infoSource.Selection)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Brings the Control values of the origin's group back in line after a pin has changed. A
        /// pin numbered after the current master just copies the master's Control. Otherwise the
        /// method compares the current master with the previous one and updates the slaves, the
        /// origin or the old master's pin to match.
        /// </summary>
        public void InitOriginContactInfoForConsoleSwitch(ContactAssign caOrigin, PhysicalNo pnOrigin)
        {
            Func<ContactInfo, ContactInfo, bool> dlgIsTheSameContactInfo = (ContactInfo infoTarget, ContactInfo infoSource) =>
            {
                return IsTheSameContactInfoForConsoleSwith(infoTarget, infoSource);
            };

            // 获取Switch功能主引脚，index <= 24的引脚与下一组成对为Switch功能主引脚， index > 24的引脚与上一组成对时为Switch功能主引脚
            int nMasterPhysicalPinNo = GetMasterPhysicalPinNo(caOrigin.ContactInfo, pnOrigin, dlgIsTheSameContactInfo, false);
            ContactAssign caMaster = GetContactAssign(nMasterPhysicalPinNo);
            // Turns the slot-local number into the window-wide number; for example, slot 8 contact
            // 3 becomes 27.
            int nOriginPhysicalPinNo = caOrigin.ContactInfo.No + (pnOrigin == PhysicalNo.Slot8 ? 24 : 0);
            // A pin after the master is treated as a follower: it takes the master's Control with
            // the flag false, and nothing else changes.
            if (nOriginPhysicalPinNo > nMasterPhysicalPinNo)
            {
                caOrigin.InitControlForConsoleSwitch(caMaster.ContactInfo.Control, false);
                return;
            }

            // 获取旧的主引脚
            int nOldMasterPhysicalPinNo = GetMasterPhysicalPinNo(caOrigin.ContactInfo, pnOrigin, dlgIsTheSameContactInfo, true);
            // Returns null when no previous master was found, because GetOldContactInfo treats pin
            // 0 as null.
            ContactInfo oldMasterInfo = GetOldContactInfo(nOldMasterPhysicalPinNo);
            // When the master pin is the same as before, work is needed only if the master's
            // Control itself changed.
            if (nOldMasterPhysicalPinNo == nMasterPhysicalPinNo)
            {
                // 主引脚未更改
                if (caMaster.ContactInfo.Control != oldMasterInfo.Control)
                {
                    // 主引脚的输入输出状态更改后， 从引脚中输入输出状态与之不一致的（不包括主引脚）输入输出状态也要更新
                    ContactAssign[] slaveArr = GetSlaveContactAssign(caOrigin, pnOrigin, dlgIsTheSameContactInfo);
                    // The slave array may contain nulls for pins of a missing slot, and those
                    // entries are skipped.
                    foreach (ContactAssign caSlave in slaveArr)
                    {
                        if (caSlave != null)
                        {
                            caSlave.InitControlForConsoleSwitch(caMaster.ContactInfo.Control, false);
                        }
                    }
                }
            }
            else
            {
                if (oldMasterInfo != null)
                {
                    // Runs when the origin no longer matches the old master's grouping. The origin
                    // takes the flag true, the old master's pin takes the flag false, and the
                    // method stops here.
                    if (!IsTheSameContactInfoForConsoleSwith(caOrigin.ContactInfo, oldMasterInfo))
                    {
                        // 主引脚进行了更换：原引脚为足迹引脚时，原引脚变为主引脚
                        caOrigin.InitControlForConsoleSwitch(caMaster.ContactInfo.Control, true);
                        ContactAssign caOldMaster = GetContactAssign(nOldMasterPhysicalPinNo);
                        if (caOldMaster != null)
                        {
                            caOldMaster.InitControlForConsoleSwitch(caMaster.ContactInfo.Control, false);
                        }
                        return;
                    }
                }

                // 旧的原引脚变为主引脚
                ContactInfo oldContactInfo = GetOldContactInfo(nMasterPhysicalPinNo);
                // Uses what used to be at the new master pin to find the master of its current
                // group, and marks that master with the flag true, keeping its own Control.
                if (oldContactInfo != null)
                {
                    // 如果旧的新引脚不足迹引脚则变为足迹引脚，否则为主引脚
                    int nNewContactMasterPhysicalPiNo = GetMasterPhysicalPinNo(oldContactInfo, pnOrigin, dlgIsTheSameContactInfo, false);
                    ContactAssign caNewMaster = GetContactAssign(nNewContactMasterPhysicalPiNo);
                    if (caNewMaster != null)
                    {
                        caNewMaster.InitControlForConsoleSwitch(caNewMaster.ContactInfo.Control, true);
                    }
                }

                // 新的主引脚
                int nFirstSlavePhysicalPinNo = GetFirstSlavePhysicalPinNo(caOrigin.ContactInfo, pnOrigin, dlgIsTheSameContactInfo, false);
                // The first slave takes the master's Control, and then every slave of that first
                // slave's group is updated to match.
                ContactAssign caSlave0 = GetContactAssign(nFirstSlavePhysicalPinNo);
                if (caSlave0 != null)
                {
                    caSlave0.InitControlForConsoleSwitch(caMaster.ContactInfo.Control, false);

                    // 主引脚的输入输出状态更改后， 从引脚中输入输出状态与之不一致的（不包括主引脚）输入输出状态也要更新
                    ContactAssign[] caArr = GetSlaveContactAssign(caSlave0, pnOrigin, dlgIsTheSameContactInfo);
                    foreach (ContactAssign ca in caArr)
                    {
                        if (ca != null)
                        {
                            ca.InitControlForConsoleSwitch(caMaster.ContactInfo.Control, false);
                        }
                    }
                }
                // The current master is set last, with the flag true, so it keeps its own Control.
                caMaster.InitControlForConsoleSwitch(caMaster.ContactInfo.Control, true);
            }

 
        }
   }
}
