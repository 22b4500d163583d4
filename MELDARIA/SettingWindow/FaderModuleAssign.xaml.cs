/*
 * Shows one fader module assignment row. The number is fixed text, and the position and selection
 * buttons are bound to the FaderModuleAssignInfo captions. A click builds a fresh context menu for
 * the pressed button, and the chosen item calls back SetPosition or SetSelection. Two callbacks
 * from the owning window tell which areas count as full and which area-channel pairs are already
 * taken. The menus disable those choices, and a new position gets the first free channel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// VCAフェーダーモジュール1本分の割当(No, Position, Selection)を編集する行
    /// </summary>
    public partial class FaderModuleAssign : UserControl
    {
        /// <summary>
        /// Asked for each area while the position menu is built; true disables that area unless it
        /// is the current one.
        /// </summary>
        private Func<CHAREA, bool> m_dlgIsFullAssignChAreaInWindow;
        /// <summary>
        /// Takes an area and a channel; true marks the pair as taken. The selection menu then
        /// disables it, and SetPosition skips it.
        /// </summary>
        private Func<int, int, bool> m_dlgHasTheSameAssignInWindow;

        public FaderModuleAssign(UnitIDType nUnitID, FaderModuleAssignInfo fmai, Func<CHAREA, bool> dlgIsFullAssignChAreaInWindow, Func<int, int, bool> dlgHasTheSameAssignInWindow)
        {
            InitializeComponent();

            UnitID = nUnitID;
            FaderModuleAssignInfo = fmai;
            m_dlgIsFullAssignChAreaInWindow = dlgIsFullAssignChAreaInWindow;
            m_dlgHasTheSameAssignInWindow = dlgHasTheSameAssignInWindow;

            m_txtNo.Text = fmai.No.ToString();

            // The info object is the binding source, so notified changes to PositionText and
            // SelectionText show on the buttons.
            Binding bindPos = new Binding("PositionText");
            bindPos.Source = fmai;
            m_btnPosition.SetBinding(ContentProperty, bindPos);

            Binding bindSel = new Binding("SelectionText");
            bindSel.Source = fmai;
            m_btnSelection.SetBinding(ContentProperty, bindSel);
        }

        public UnitIDType UnitID { get; private set; }

        public FaderModuleAssignInfo FaderModuleAssignInfo { get; private set; }

        private void m_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new menu is built on each click, so the enabled items reflect the other rows'
                // assignments at that moment.
                if (sender == m_btnPosition)
                {
                    SetupButtonContextMenu(m_btnPosition, new FaderModulePositionMenu(
                        FaderModuleAssignInfo.Position, SetPosition, UnitID, m_dlgIsFullAssignChAreaInWindow));
                }
                else if (sender == m_btnSelection)
                {
                    SetupButtonContextMenu(m_btnSelection, new FaderModuleSelectionMenu(
                        FaderModuleAssignInfo.Position, FaderModuleAssignInfo.Selection, SetSelection, UnitID, m_dlgHasTheSameAssignInWindow));
                }
            }
            catch (Exception ex)
            {
                // Errors while building the menu are logged, and the click has no other effect.
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// エリアを変えたら、そのエリアでまだ割り当てられていない最初のチャンネルを選ぶ。割当なしならチャンネルは0。
        /// </summary>
        private bool SetPosition(int nPosition)
        {
            // Picking the current area again returns at once and keeps the existing channel.
            if (nPosition == FaderModuleAssignInfo.Position)
            {
                return true;
            }
            int nSelection = 0;
            if (nPosition != (int)CHAREA.None)
            {
                int nChannelNum = DataConfig.GetDB(UnitID).GetChannelNum((CHAREA)nPosition);
                // For example, if channels 1 and 2 of an 8-channel area are taken in the window,
                // the row gets channel 3; if every channel is taken, the selection stays 0.
                for (int nCh = 1; nCh <= nChannelNum; nCh++)
                {
                    if (!m_dlgHasTheSameAssignInWindow(nPosition, nCh))
                    {
                        nSelection = nCh;
                        break;
                    }
                }
            }
            FaderModuleAssignInfo.Selection = nSelection;
            FaderModuleAssignInfo.Position = nPosition;
            return true;
        }

        private bool SetSelection(int nSelection)
        {
            FaderModuleAssignInfo.Selection = nSelection;
            return true;
        }

        private void SetupButtonContextMenu(Button btn, ContextMenu menu)
        {
            // The menu is attached only so it opens under the button. It is then detached, so a
            // right click on the button does not show it again.
            btn.ContextMenu = menu;
            btn.ContextMenu.FontSize = 11;
            btn.ContextMenu.PlacementTarget = btn;
            btn.ContextMenu.Placement = PlacementMode.Bottom;
            btn.ContextMenu.IsOpen = true;
            btn.ContextMenu = null;
        }

        /// <summary>
        /// 割当なしと各チャンネルエリア。使えないエリアと、ウィンドウ内で全チャンネル割当済みのエリアは選べない。
        /// </summary>
        private class FaderModulePositionMenu : LANVEMEXContextMenu
        {
            public FaderModulePositionMenu(int nCurrentPosition, Func<int, bool> dlgSetPosition, UnitIDType nUnitID, Func<CHAREA, bool> dlgIsFullAssignChAreaInWindow)
                : base(0, nCurrentPosition, dlgSetPosition)
            {
                // The None item is always enabled.
                AddSameLevelMenuItem(new MenuElement(Properties.Resources.None_A, (int)CHAREA.None, true), true, typeof(FaderModulePositionMenu));
                foreach (MenuElement me in MenuElementConst.m_aryCHAREAMenu)
                {
                    // An area is enabled only if the unit's configuration allows it. The current
                    // area stays enabled even when full, so the menu can still show it as chosen.
                    bool bEnable = DataConfig.GetDB(nUnitID).IsEnableCHAREA((CHAREA)me.m_nIndex)
                        && (me.m_nIndex == nCurrentPosition || !dlgIsFullAssignChAreaInWindow((CHAREA)me.m_nIndex));
                    AddSameLevelMenuItem(me, bEnable, typeof(FaderModulePositionMenu));
                }
            }
        }

        /// <summary>
        /// エリアのチャンネル。ウィンドウ内で既に割り当てられたチャンネルは選べない。
        /// </summary>
        private class FaderModuleSelectionMenu : LANVEMEXContextMenu
        {
            public FaderModuleSelectionMenu(int nPosition, int nCurrentSelection, Func<int, bool> dlgSetSelection, UnitIDType nUnitID, Func<int, int, bool> dlgHasTheSameAssignInWindow)
                : base(nPosition, nCurrentSelection, dlgSetSelection)
            {
                // With no area there are no channels, so the menu is left empty.
                if (nPosition == (int)CHAREA.None)
                {
                    return;
                }
                int nChannelNum = DataConfig.GetDB(nUnitID).GetChannelNum((CHAREA)nPosition);
                for (int i = 0; i < nChannelNum; i++)
                {
                    // Items are numbered from 1; the third argument is true for channels 1, 9, 17
                    // and so on, the first of each group of eight.
                    MenuElement me = new MenuElement(DataConst.tbNoAccessKeyText[i + 1], i + 1, (i % 8) == 0);
                    // The current channel stays enabled even though the window counts it as taken.
                    bool bEnable = (i + 1 == nCurrentSelection) || !dlgHasTheSameAssignInWindow(nPosition, i + 1);
                    // Areas of up to eight channels list them at one level; larger areas add them
                    // through AddMenuItem instead.
                    if (nChannelNum <= 8)
                    {
                        AddSameLevelMenuItem(me, bEnable, typeof(FaderModuleSelectionMenu));
                    }
                    else
                    {
                        AddMenuItem(me, bEnable, typeof(FaderModuleSelectionMenu));
                    }
                }
            }
        }
    }
}
