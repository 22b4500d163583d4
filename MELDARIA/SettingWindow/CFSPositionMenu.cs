/*
 * Builds a context menu for picking a slot position for a console function key. For the module
 * control function it holds one top item per unit type, each with a group of slot sub-items. The
 * constructor first refills a static 32-element slot table. It then calls AddTopMenuItem and
 * AddSubMenuItem in alternating groups, so each run of sub-items lands under the parent added just
 * before it. Every item gets its own RoutedCommand named by the element's index, bound on this
 * menu to the base class's cmdBind_Executed and cmdBind_CanExecute handlers; for any other
 * function the menu is left without items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// コンソールファンクションポジションメニュークラス
    /// </summary>
    public class CFSPositionMenu : LANVEMEXContextMenu
    {
        /// <summary>
        /// Shared by all instances and rewritten by every constructor call; entry n holds index n +
        /// 1, so indices run 1–32 across four groups of eight.
        /// </summary>
        private static readonly MenuElement[] m_aryIDSlotMenu = new MenuElement[32]; // メニュー要素の配列

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="CFSfkCurrent">コンソールファンクションキー状態</param>
        /// <param name="nCurrentIndex">現在の識別番号</param>
        /// <param name="dlgSetPosition">ポジション表示変更メソッド</param>
        /// <param name="nConsoleID">コンソールＩＤ</param>
        public CFSPositionMenu(CFSFunction CFSfkCurrent, int nCurrentIndex, Func<int, bool> dlgSetPosition, ConsoleIDType nConsoleID)
            : base((int)CFSfkCurrent, nCurrentIndex, dlgSetPosition)
        {
            try
            {
                // メニューの配列を作成
                for (int nSlot = 0; nSlot < m_aryIDSlotMenu.Length; nSlot++)
                {
                    // Header labels repeat every eight entries through (nSlot % 8) + 1, reading
                    // table positions 1–8; entry 10, for example, gets index 11 and the label at
                    // position 3.
                    m_aryIDSlotMenu[nSlot] = new MenuElement("Slot " + DataConst.tbNoAccessKeyText[(nSlot % 8) + 1], nSlot + 1, true);
                }

                // ファンクションをスイッチしてメニューを組み立てる
                switch ((CFSFunction)m_nMasterIndex)
                {
                    // Only this case adds items, and the switch reads m_nMasterIndex from the base
                    // class.
                    case CFSFunction.ModuleCtrl:
                        // Modular Input
                        foreach (UnitIDType uidType in DataConst.UnitIDEnumeration())
                        {
                            // 親メニュー作成
                            AddTopMenuItem(MenuElementConst.m_aryUnitMenu[(int)uidType - 1], DataConfig.GetDB(uidType).IsUsingStereoInputModule(), typeof(CFSPositionMenu));
                            foreach (PhysicalNo anPhysicalNo in DataConst.SlotEnumeration())
                            {
                                // 子メニュー作成
                                AddSubMenuItem(m_aryIDSlotMenu[((int)anPhysicalNo) + (((int)uidType - 1) * 8) - 1], DataConfig.GetDB(uidType).IsStereoInputModule(anPhysicalNo), typeof(CFSPositionMenu));
                            }
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Logs, then rethrows, so a failure while building still aborts construction.
                throw ex;
            }
        }

        /// <summary>
        /// トップメニュー追加
        /// </summary>
        /// <param name="elmMenu">メニュー項目</param>
        /// <param name="bEnable">有効・無効</param>
        /// <param name="typeOwner">型</param>
        protected void AddTopMenuItem(MenuElement elmMenu, bool bEnable, Type typeOwner)
        {
            // The command name is the element's index as text, giving each item a distinct
            // command.
            RoutedCommand commandPos = new RoutedCommand(elmMenu.m_nIndex.ToString(), typeOwner);
            CommandBinding cmdBindPos = new CommandBinding(commandPos);
            cmdBindPos.Executed += new ExecutedRoutedEventHandler(cmdBind_Executed);
            cmdBindPos.CanExecute += new CanExecuteRoutedEventHandler(cmdBind_CanExecute);

            MenuItem miPos = new MenuItem();
            miPos.Header = elmMenu.m_sHeader;
            miPos.Command = commandPos;
            if(!bEnable)
            {
                miPos.IsEnabled = false;
            }
            Items.Add(miPos);

            // The binding is registered on the menu itself, not on the item.
            CommandBindings.Add(cmdBindPos);
        }

        /// <summary>
        /// 子要素メニュー追加
        /// </summary>
        /// <param name="elmMenu">メニュー項目</param>
        /// <param name="bEnable">有効・無効</param>
        /// <param name="typeOwner">型</param>
        protected void AddSubMenuItem(MenuElement elmMenu, bool bEnable, Type typeOwner)
        {
            RoutedCommand commandPos = new RoutedCommand(elmMenu.m_nIndex.ToString(), typeOwner);
            CommandBinding cmdBindPos = new CommandBinding(commandPos);
            cmdBindPos.Executed += new ExecutedRoutedEventHandler(cmdBind_Executed);
            cmdBindPos.CanExecute += new CanExecuteRoutedEventHandler(cmdBind_CanExecute);

            MenuItem miPos = new MenuItem();
            miPos.Header = elmMenu.m_sHeader;
            miPos.Command = commandPos;
            // Checks the entry whose index equals m_nOwnIndex from the base class; top items are
            // never checked.
            if (m_nOwnIndex == elmMenu.m_nIndex)
            {
                miPos.IsChecked = true;
            }
            if (!bEnable)
            {
                miPos.IsEnabled = false;
            }

            // 最新の親メニューに追加する
            MenuItem miPosParent = Items[Items.Count - 1] as MenuItem;
            // Requires AddTopMenuItem to have run first: with no items, Items[Count - 1] throws,
            // and otherwise the child is attached to whichever top-level item was added last.
            miPosParent.Items.Add(miPos);

            // As with top items, the binding goes on this menu rather than on the parent item.
            CommandBindings.Add(cmdBindPos);
        }
    }
}
