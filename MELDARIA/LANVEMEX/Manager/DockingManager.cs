/*
 * Rebuilds the arrangement of view panels through four delegates given by the owner.
 * RefleshViewPanelPlacement reads each view's visibility and dock state from ViewSettings and
 * sorts the shown views into a docked list and a floating list. It then clears the view area and
 * places the views again. The order of calls is fixed: clear, dock each docked view, add the main
 * view content, then float each floating view. The console level monitor is placed only while the
 * active unit is online.
 */
using System;
using System.Collections.Generic;

using MELDARIA.LANVEMEXCtrl;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// DockingManager
    /// </summary>
    public class DockingManager
    {
        #region MemberValue NetworkConfigFrame
        /// <summary>
        /// 指定ViewPanelの表示設定を変更するActionDelegate
        /// </summary>
        private Action<ViewKind, bool> m_dlgChangeViewPanelState;
        /// <summary>
        /// Adds the main view content. It is called once per refresh, after the docked panels and
        /// before the floating ones.
        /// </summary>
        private Action m_dlgAddMainViewPanelContent;
        /// <summary>
        /// Clears the view area at the start of each refresh, before any panel is placed.
        /// </summary>
        private Action m_dlgClearViewArea;
        /// <summary>
        /// Checked during each refresh. When it returns false, the console level monitor is left
        /// out whatever its settings say.
        /// </summary>
        private Func<bool> m_dlgIsActiveUnitOnline;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dlgChangeViewPanelState"></param>
        /// <param name="dlgAddMainViewPanelContent"></param>
        public DockingManager(Action<ViewKind, bool> dlgChangeViewPanelState, Action dlgAddMainViewPanelContent
                             ,Action dlgClearViewArea, Func<bool> dlgActiveUnitOnline)
        {
            try
            {

                // The delegates are stored without null checks, so a null one only fails when
                // RefleshViewPanelPlacement calls it.
                m_dlgChangeViewPanelState = dlgChangeViewPanelState;
                m_dlgAddMainViewPanelContent = dlgAddMainViewPanelContent;
                m_dlgClearViewArea = dlgClearViewArea;
                m_dlgIsActiveUnitOnline = dlgActiveUnitOnline;


            }
            catch (Exception eErr)
            {
                LoggingHelper.ErrorLog(eErr);
                throw eErr;
            }
        }

        /// <summary>
        /// ViewPanelの配置設定を更新する
        /// </summary>
        public void RefleshViewPanelPlacement()
        {
            // Only visible views enter the lists. Example: VolumeAlarm visible and docked, and
            // ConsoleLevelMonitor visible and floating with the unit online, gives clear,
            // ChangeViewPanelState(VolumeAlarm, true), main content, then
            // ChangeViewPanelState(ConsoleLevelMonitor, false).
            var lstDockingPaneViewKind = new List<ViewKind>();
            var lstFloatingPaneViewKind = new List<ViewKind>();

            // ビューの配置状態を格納する
            if (ViewSettings.GetInstance().GetVisible(ViewKind.VolumeAlarm))
            {
                if (ViewSettings.GetInstance().GetDockState(ViewKind.VolumeAlarm))
                {
                    lstDockingPaneViewKind.Add(ViewKind.VolumeAlarm);
                }
                else
                {
                    lstFloatingPaneViewKind.Add(ViewKind.VolumeAlarm);
                }
            }
            // The online check comes first in the &&, so ViewSettings is not queried for this view
            // while the unit is offline.
            if (m_dlgIsActiveUnitOnline() && ViewSettings.GetInstance().GetVisible(ViewKind.ConsoleLevelMonitor))
            {
                if (ViewSettings.GetInstance().GetDockState(ViewKind.ConsoleLevelMonitor))
                {
                    lstDockingPaneViewKind.Add(ViewKind.ConsoleLevelMonitor);
                }
                else
                {
                    lstFloatingPaneViewKind.Add(ViewKind.ConsoleLevelMonitor);
                }
            }

            // ビューの配置設定をする
            m_dlgClearViewArea();
            foreach (var viewKind in lstDockingPaneViewKind)
            {
                m_dlgChangeViewPanelState(viewKind, true);
            }
            m_dlgAddMainViewPanelContent();
            foreach (var viewKind in lstFloatingPaneViewKind)
            {
                m_dlgChangeViewPanelState(viewKind, false);
            }
        }

    }



}
