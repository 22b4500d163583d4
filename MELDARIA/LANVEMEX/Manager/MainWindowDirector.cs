/*
 * Coordinates the main window's views around an ordered list of unit managers, one of which is
 * active. SetupUnitManagerList adds or replaces managers. ChangeActiveUnit and AttachUnitManagers
 * attach either the flow/matrix view manager or the console view manager. ReplaceDockPanelChildren
 * rebuilds the dock panel, and RefreshMainViewFloatingWindow opens or closes the floating windows;
 * the level monitor content is filled only by the latter, so it runs after the former. Target
 * changes go through the per-unit TargetBoxUnitChief and then RefreshActiveTarget, which updates
 * box buttons, the contents view, the level monitor tab and the routing monitor. The four host
 * controls are reused and moved between the dock panel and ContentsWindow instances through
 * DetachFromParent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.FlowView;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.RoutingMonitor;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// メインウィンドウの表示を指揮する。ユニットマネージャの一覧とアクティブなユニット、
    /// メインビュー(プロセッサのフロー/マトリクス、コンソール)、コンテンツビュー(選択したボックスの
    /// 編集画面と、フェーダーのボックスではそのチャンネル領域のフェーダー一覧)、レベルモニタ(コンソール、
    /// プロセッサ)、All Mute ビュー、ルーティングモニタのドッキングとフローティング、ユニットごとの
    /// ターゲットボックスを扱う。
    /// </summary>
    public class MainWindowDirector
    {
        /// <summary>
        /// Created lazily on the first read of Instance and kept for the life of the process.
        /// </summary>
        private static MainWindowDirector m_Instance;

        /// <summary>ユニットマネージャの一覧(プロセッサ、コンソールの順にID順)</summary>
        public readonly ObservableCollection<IUnitManager> m_lstUnitManager = new ObservableCollection<IUnitManager>();

        /// <summary>
        /// Drives the main view while the active unit is a processor; only one of these two
        /// managers is attached at a time (see AttachActiveUnit).
        /// </summary>
        private readonly FlowMatrixViewManager m_manFlowMatrixView = new FlowMatrixViewManager();
        /// <summary>
        /// Drives the main view while the active unit is a console.
        /// </summary>
        private readonly ConsoleViewManager m_manConsoleView = new ConsoleViewManager();

        /// <summary>ユニットごとのターゲットボックス</summary>
        private readonly Dictionary<UnitIDType, TargetBoxUnitChief> m_dicTargetBoxChief = new Dictionary<UnitIDType, TargetBoxUnitChief>();

        /// <summary>コンテンツビュー: ターゲットボックスの項目の m_ctrlProcessorContents を入れる</summary>
        private readonly UserControl m_ctrlContents = new UserControl();
        /// <summary>レベルモニタ: コンソールの現在のフェーダーレイヤのレベルモニタ、またはプロセッサの m_ctrlProcessorLevelMonitor を入れる</summary>
        private readonly UserControl m_ctrlLevelMonitor = new UserControl();
        /// <summary>コンテンツビューの項目: ボックスの編集画面と、フェーダーのボックスではそのチャンネル領域のフェーダー一覧</summary>
        private readonly ContentsControl m_ctrlProcessorContents;
        /// <summary>プロセッサのレベルモニタの項目: レベルエリアごとのレベルモニタ一覧</summary>
        private readonly ContentsControl m_ctrlProcessorLevelMonitor;
        /// <summary>ルーティングモニタ: ターゲットボックスのチャンネルのルーティングを入れる</summary>
        private readonly UserControl m_ctrlRoutingMonitor = new UserControl();

        /// <summary>メインウィンドウのドックパネル(ReplaceDockPanelChildren で組み直したもの)</summary>
        private DockPanel m_dockMainView;

        /// <summary>表示中の All Mute ビューのウィンドウ</summary>
        private ContentControl m_wndAllMute;

        /// <summary>コンテンツビューに表示中のボックス</summary>
        private TargetBox m_boxContents;

        /// <summary>レベルモニタのタブを選んだメータのボックス</summary>
        private TargetBox m_boxLevelMonitor;

        /// <summary>
        /// The two delegates read m_boxContents and m_boxLevelMonitor each time they are called,
        /// not when they are created, so both ContentsControls always see the boxes currently
        /// shown. Both controls share the same pair of delegates and the same dock handler.
        /// </summary>
        private MainWindowDirector()
        {
            // 対象チャンネルはコンテンツビューに表示中のボックス、対象レベルエリアはレベルモニタのメータのボックス
            System.Func<ChannelAreaInfo> dlgGetContentsTargetChannelAreaInfo = () =>
            {
                // Null when no box is shown in the contents view, for example after
                // DetachViewManagers or a matrix panel.
                return m_boxContents != null ? m_boxContents.ChAreaInfo : null;
            };
            System.Func<LevelAreaInfo> dlgGetLevelMonitorTargetLevelAreaInfo = () =>
            {
                if (m_boxLevelMonitor == null)
                {
                    return null;
                }
                // The level area is derived in two steps: the meter box type comes from the box's
                // channel area and order, and then the level area related to that channel area and
                // meter type is combined with the box's channel.
                BOXTYPE nMeterBoxType = DataConst.GetMeterBoxType(m_boxLevelMonitor.ChArea, m_boxLevelMonitor.Order);
                return LevelAreaInfo.GetLevelAreaInfo(DataConst.GetRelationLevelArea(m_boxLevelMonitor.ChArea, nMeterBoxType), m_boxLevelMonitor.Channel);
            };
            m_ctrlProcessorContents = new ContentsControl(ViewKind.Contents, dlgGetContentsTargetChannelAreaInfo, dlgGetLevelMonitorTargetLevelAreaInfo);
            m_ctrlProcessorLevelMonitor = new ContentsControl(ViewKind.ConsoleLevelMonitor, dlgGetContentsTargetChannelAreaInfo, dlgGetLevelMonitorTargetLevelAreaInfo);
            // Clicking the docking button inside either control flips that view between docked and
            // floating (DockActionHandler).
            m_ctrlProcessorContents.DockAction += DockActionHandler;
            m_ctrlProcessorLevelMonitor.DockAction += DockActionHandler;
        }

        public static MainWindowDirector Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MainWindowDirector();
                }
                return m_Instance;
            }
        }

        #region Properties

        /// <summary>
        /// Set by ChangeActiveUnit and PutUnitManager (on replacement), and cleared to null by
        /// DeleteUnit and DeleteContents.
        /// </summary>
        public IUnitManager ActiveUnitManager { get; private set; }

        public bool IsProcessorView
        {
            // False when there is no active unit, so a null unit is treated as a console view by
            // most callers.
            get { return ActiveUnitManager != null && ActiveUnitManager.IsProcessor; }
        }

        /// <summary>
        /// コンテンツビュー等を表示しない場面(コンソール表示中、マトリクスのフローパネル表示中)
        /// </summary>
        public bool IsContentsViewHideScene
        {
            get
            {
                // A console or missing unit hides the contents view; a processor hides it only
                // while the selected flow tab is a matrix flow.
                if (!IsProcessorView)
                {
                    return true;
                }
                return DataConst.IsMatrixFlow(m_manFlowMatrixView.GetSelectedFlowViewTab());
            }
        }

        public bool IsActiveUnitOnline
        {
            get
            {
                // Any missing link in the unit info chain counts as offline rather than throwing.
                if (ActiveUnitManager == null || ActiveUnitManager.LANVEMEXUnitInfo == null
                    || ActiveUnitManager.LANVEMEXUnitInfo.ConnectStateObj == null)
                {
                    return false;
                }
                return ActiveUnitManager.LANVEMEXUnitInfo.ConnectStateObj.ConnectState == ConnectState.Online;
            }
        }

        #endregion

        #region Unit managers

        /// <summary>
        /// プロセッサのマネージャを作って一覧に入れる。同じIDのマネージャがあれば置き換える。
        /// </summary>
        public IUnitManager SetupUnitManagerList(D2KSPUnit unit)
        {
            // A new manager is built on every call; an existing manager with the same unit ID is
            // replaced in place and disposed.
            ProcessorManager man = new ProcessorManager(unit);
            PutUnitManager(man, GetUnitManagerFromID(unit.UnitID));
            // An existing chief is kept, so the unit's target boxes and active flow panel survive
            // a rebuilt manager. Consoles never get a chief, which is why ActiveTargetBoxChief is
            // null for them.
            if (!m_dicTargetBoxChief.ContainsKey(unit.UnitID))
            {
                m_dicTargetBoxChief[unit.UnitID] = new TargetBoxUnitChief(unit.UnitID);
            }
            return man;
        }

        /// <summary>
        /// コンソールのマネージャを作って一覧に入れる。同じIDのマネージャがあれば置き換える。
        /// </summary>
        public IUnitManager SetupUnitManagerList(LANVEMEXConsoleUnit unit)
        {
            ConsoleManager man = new ConsoleManager(unit);
            PutUnitManager(man, GetUnitManagerFromID(unit.ConsoleID));
            return man;
        }

        /// <summary>
        /// Replacement keeps the old manager's position in the list. If the old manager was active,
        /// views are detached and the new one becomes active without being attached;
        /// AttachUnitManagers does the attaching.
        /// </summary>
        private void PutUnitManager(IUnitManager manNew, IUnitManager manOld)
        {
            if (manOld != null)
            {
                int nIndex = m_lstUnitManager.IndexOf(manOld);
                if (ActiveUnitManager == manOld)
                {
                    DetachViewManagers();
                    ActiveUnitManager = manNew;
                }
                // Uses the indexer so the collection reports a replacement; the old manager is
                // disposed only after it has left the list.
                m_lstUnitManager[nIndex] = manNew;
                ((System.IDisposable)manOld).Dispose();
                return;
            }

            // プロセッサが先、それぞれID順
            int nInsert = 0;
            // Linear scan that stops at the first manager not ordered before the new one. Example:
            // with [P1, P3, C2], inserting P2 passes P1 (1 < 2), stops at P3 (3 vs 2 is positive)
            // and inserts at index 1, giving [P1, P2, P3, C2].
            while (nInsert < m_lstUnitManager.Count && CompareUnitManager(m_lstUnitManager[nInsert], manNew) < 0)
            {
                nInsert++;
            }
            m_lstUnitManager.Insert(nInsert, manNew);
        }

        /// <summary>
        /// Processors sort before consoles. Within each kind the order is by numeric unit ID or
        /// console ID, so the list order is independent of the order in which units were added.
        /// </summary>
        private static int CompareUnitManager(IUnitManager manA, IUnitManager manB)
        {
            if (manA.IsProcessor != manB.IsProcessor)
            {
                return manA.IsProcessor ? -1 : 1;
            }
            if (manA.IsProcessor)
            {
                return ((int)manA.GetD2KSPUnit().UnitID).CompareTo((int)manB.GetD2KSPUnit().UnitID);
            }
            return ((int)manA.GetLANVEMEXConsoleUnit().ConsoleID).CompareTo((int)manB.GetLANVEMEXConsoleUnit().ConsoleID);
        }

        /// <summary>
        /// ユニットのマネージャを一覧から削除する。アクティブなユニットならビューを外す。
        /// </summary>
        public void DeleteUnit(IUnitManager manUnit)
        {
            // A null manager is ignored.
            if (manUnit == null)
            {
                return;
            }
            if (ActiveUnitManager == manUnit)
            {
                // 表示中のビューはこのユニットのものなので、いったん全て外す
                if (m_dockMainView != null)
                {
                    // Clears every child of the dock panel, including the main view, because all
                    // of them belong to the unit being removed.
                    m_dockMainView.Children.Clear();
                }
                // Floating windows are closed before the hosts are emptied; CloseFloatingWindow
                // saves each window's location on the way.
                CloseFloatingWindow(m_ctrlContents, ViewKind.Contents);
                CloseFloatingWindow(m_ctrlLevelMonitor, ViewKind.ConsoleLevelMonitor);
                CloseFloatingWindow(m_ctrlRoutingMonitor, ViewKind.RoutingMonitorView);
                DetachViewManagers();
                ActiveUnitManager = null;
            }
            // Only processors have a target box chief to drop.
            if (manUnit.IsProcessor && manUnit.GetD2KSPUnit() != null)
            {
                m_dicTargetBoxChief.Remove(manUnit.GetD2KSPUnit().UnitID);
            }
            // Removed from the list first and disposed afterward, mirroring PutUnitManager.
            m_lstUnitManager.Remove(manUnit);
            ((System.IDisposable)manUnit).Dispose();
        }

        public IUnitManager GetUnitManagerFromID(UnitIDType nUnitID)
        {
            // Matches only processor managers; returns null when no processor has this ID.
            return m_lstUnitManager.FirstOrDefault(m => m.IsProcessor && m.GetD2KSPUnit() != null && m.GetD2KSPUnit().UnitID == nUnitID);
        }

        public IUnitManager GetUnitManagerFromID(ConsoleIDType nConsoleID)
        {
            // Matches only console managers; returns null when no console has this ID.
            return m_lstUnitManager.FirstOrDefault(m => !m.IsProcessor && m.GetLANVEMEXConsoleUnit() != null && m.GetLANVEMEXConsoleUnit().ConsoleID == nConsoleID);
        }

        public IUnitManager GetFristUnitManager()
        {
            // Because of the list order, this is the lowest-ID processor if any exists, otherwise
            // the lowest-ID console, or null for an empty list.
            return m_lstUnitManager.FirstOrDefault();
        }

        /// <summary>
        /// アクティブなユニットを変え、そのユニットをメインビューのマネージャに付ける。
        /// </summary>
        public void ChangeActiveUnit(IUnitManager manUnit)
        {
            // Selecting the already active unit does nothing, so views are not torn down
            // needlessly.
            if (ActiveUnitManager != manUnit)
            {
                // The console view is inactivated before every switch, even when the previous unit
                // was a processor.
                m_manConsoleView.Inactivate();
                ActiveUnitManager = manUnit;
                AttachActiveUnit();
            }
        }

        /// <summary>
        /// ユニットのマネージャを作り直したとき: メインビューのマネージャを付け直す。
        /// </summary>
        public void AttachUnitManagers()
        {
            DetachViewManagers();
            AttachActiveUnit();
        }

        /// <summary>
        /// Detaches the manager for the other kind before attaching, so only one view manager holds
        /// the active unit; with no active unit both are detached.
        /// </summary>
        private void AttachActiveUnit()
        {
            if (ActiveUnitManager == null)
            {
                DetachViewManagers();
            }
            else if (ActiveUnitManager.IsProcessor)
            {
                m_manConsoleView.Detach();
                m_manFlowMatrixView.Attach(ActiveUnitManager);
            }
            else
            {
                m_manFlowMatrixView.Detach();
                m_manConsoleView.Attach(ActiveUnitManager);
            }
        }

        /// <summary>
        /// Besides detaching both managers, this empties the three hosts and forgets the shown
        /// boxes. The next RefreshActiveTarget sees a null m_boxContents and an empty host, and so
        /// rebuilds the contents items.
        /// </summary>
        private void DetachViewManagers()
        {
            m_manFlowMatrixView.Detach();
            m_manConsoleView.Detach();
            m_ctrlContents.Content = null;
            m_ctrlLevelMonitor.Content = null;
            m_ctrlRoutingMonitor.Content = null;
            m_ctrlProcessorContents.ClearContentsTabItems();
            m_ctrlProcessorLevelMonitor.ClearContentsTabItems();
            m_boxContents = null;
            m_boxLevelMonitor = null;
        }

        /// <summary>
        /// 全てのビューとマネージャを片付ける(ドキュメントを閉じたとき)。
        /// </summary>
        public void DeleteContents()
        {
            // Floating windows are closed first so their locations are saved before the hosts are
            // detached.
            CloseFloatingWindow(m_ctrlContents, ViewKind.Contents);
            CloseFloatingWindow(m_ctrlLevelMonitor, ViewKind.ConsoleLevelMonitor);
            CloseFloatingWindow(m_ctrlRoutingMonitor, ViewKind.RoutingMonitorView);
            AllMuteViewManager manAllMute = AllMuteViewManager.Instance;
            if (manAllMute != null)
            {
                manAllMute.Detach();
            }
            m_wndAllMute = null;
            // The contents and level monitor hosts are taken out of the old dock panel so a later
            // ReplaceDockPanelChildren can add them to another parent; a WPF element can have only
            // one logical parent.
            DetachFromParent(m_ctrlContents);
            DetachFromParent(m_ctrlLevelMonitor);
            DetachViewManagers();
            ActiveUnitManager = null;
            // Iterates over a snapshot, so the collection can be cleared afterward without
            // disturbing the loop.
            foreach (IUnitManager man in m_lstUnitManager.ToList())
            {
                ((System.IDisposable)man).Dispose();
            }
            m_lstUnitManager.Clear();
            m_dicTargetBoxChief.Clear();
        }

        #endregion

        #region Target box

        /// <summary>
        /// Null for a console, for no active unit, or for a processor whose ID has no chief.
        /// </summary>
        private TargetBoxUnitChief ActiveTargetBoxChief
        {
            get
            {
                TargetBoxUnitChief chief = null;
                if (IsProcessorView)
                {
                    m_dicTargetBoxChief.TryGetValue(ActiveUnitManager.GetD2KSPUnit().UnitID, out chief);
                }
                return chief;
            }
        }

        /// <summary>
        /// The Now target of the chief's active flow panel, or null when there is no chief.
        /// </summary>
        private TargetBox ActiveTargetBox
        {
            get
            {
                TargetBoxUnitChief chief = ActiveTargetBoxChief;
                return chief != null ? chief.GetUnitActiveTargetBox(TargetBoxType.Now) : null;
            }
        }

        /// <summary>
        /// 選択されたボックスボタンをアクティブなユニットのターゲットボックスにする。
        /// </summary>
        public void ChangeActiveTargetBox(BoxButtonEntity btnEntity)
        {
            // Ignored for a console view or a null button; otherwise the button's unit, area,
            // channel and order become the new target.
            TargetBoxUnitChief chief = ActiveTargetBoxChief;
            if (chief == null || btnEntity == null)
            {
                return;
            }
            chief.SetUnitActiveTargetBox(new TargetBox(btnEntity.UnitID, btnEntity.ChArea, btnEntity.Channel, btnEntity.Order));
            RefreshActiveTarget();
        }

        /// <summary>
        /// アクティブなユニットの、指定チャンネルのボックス(今のターゲットと同じ並び順)をターゲットにする。
        /// </summary>
        public void ChangeTargetBoxSelect(CHAREA nChArea, int nChannel)
        {
            // Does nothing for a console view, because there is no chief.
            TargetBoxUnitChief chief = ActiveTargetBoxChief;
            if (chief == null)
            {
                return;
            }
            TargetBox boxNow = chief.GetUnitActiveTargetBox(TargetBoxType.Now);
            // The order is kept only when the new channel area uses the same flow panel type as
            // the current target; otherwise it starts at 0. Example: current order 3 and the same
            // panel type give order 3, while a different panel type gives 0.
            int nOrder = (boxNow != null && DataConst.GetFlowPanelType(boxNow.ChArea) == DataConst.GetFlowPanelType(nChArea)) ? boxNow.Order : 0;
            chief.SetUnitActiveTargetBox(new TargetBox(ActiveUnitManager.GetD2KSPUnit().UnitID, nChArea, nChannel, nOrder));
            // Selects the flow tab the chief now reports as active, so the view moves to the panel
            // that holds the new target.
            m_manFlowMatrixView.SelectFlowViewTab(chief.UnitActiveFlowPanel);
            RefreshActiveTarget();
        }

        /// <summary>
        /// 指定ユニットのチャンネルをターゲットにする(モニタ先の変更に従う)。ユニットが違えばアクティブにする。
        /// </summary>
        /// <returns>ターゲットを変えた場合 true</returns>
        public bool ChangeTargetBoxSelect(UnitIDType nUnitID, CHAREA nChArea, int nChannel)
        {
            // Returns false only when no processor manager has this ID; console IDs are never
            // matched here.
            IUnitManager manUnit = GetUnitManagerFromID(nUnitID);
            if (manUnit == null)
            {
                return false;
            }
            if (manUnit != ActiveUnitManager)
            {
                // ChangeActiveUnit switches the unit, and AttachUnitManagers then clears the
                // remembered boxes and hosts before attaching again, so the contents view is
                // rebuilt for the new unit.
                ChangeActiveUnit(manUnit);
                AttachUnitManagers();
            }
            ChangeTargetBoxSelect(nChArea, nChannel);
            return true;
        }

        /// <summary>
        /// 矢印キーでターゲットを動かす。左右は並び順、上下はチャンネル。
        /// </summary>
        public void ChangeTargetBoxSelect(Key key)
        {
            // Needs both a chief and a current target; otherwise the key is ignored.
            TargetBoxUnitChief chief = ActiveTargetBoxChief;
            TargetBox boxNow = ActiveTargetBox;
            if (chief == null || boxNow == null)
            {
                return;
            }
            int nOrder = boxNow.Order;
            int nChannel = boxNow.Channel;
            // Keys other than the four arrows leave order and channel unchanged, so the same box
            // is set again and refreshed.
            switch (key)
            {
                case Key.Left: nOrder--; break;
                case Key.Right: nOrder++; break;
                case Key.Up: nChannel--; break;
                case Key.Down: nChannel++; break;
            }
            // Valid orders are 0 to the panel's order max minus 1, and valid channels are 1 to the
            // area's channel count. Example: channel 1 with Up gives 0, which is below 1, so the
            // move is rejected and the target stays put.
            if (nOrder < 0 || nOrder >= DataConst.GetBoxButtonOrderMax(boxNow.FlowPanelType) || nChannel < 1
                || nChannel > DataConfig.GetDB(boxNow.UnitID).GetChannelNum(boxNow.ChArea))
            {
                return;
            }
            chief.SetUnitActiveTargetBox(new TargetBox(boxNow.UnitID, boxNow.ChArea, nChannel, nOrder));
            RefreshActiveTarget();
        }

        /// <summary>
        /// フローパネルのタブが変わった: そのフローパネルのターゲットを表示に反映する(RefreshActiveTarget)。
        /// </summary>
        public void ChangeActiveFlowPanel(FlowPanelType nFlowPanelType)
        {
            // For a console view there is no chief, so the tab change is not tracked.
            TargetBoxUnitChief chief = ActiveTargetBoxChief;
            if (chief != null)
            {
                chief.ChangeUnitActiveFlowPanel(nFlowPanelType);
                RefreshActiveTarget();
            }
        }

        /// <summary>
        /// ターゲットボックスを表示に反映する: ボックスボタンのアクティブ表示、コンテンツビューの表示と項目、
        /// メータのボックスではレベルモニタのタブ。
        /// </summary>
        public void RefreshActiveTarget()
        {
            // Runs after every target or panel change. It updates the box buttons, places the
            // contents view, and then either selects the level monitor tab for a meter box or
            // rebuilds the contents items and the routing monitor for other boxes.
            TargetBoxUnitChief chief = ActiveTargetBoxChief;
            if (chief == null)
            {
                return;
            }
            TargetBox boxNow = chief.GetUnitActiveTargetBox(TargetBoxType.Now);
            TargetBox boxPre = chief.GetUnitActiveTargetBox(TargetBoxType.Pre);
            // Both Now and Pre are passed so the previously active button can be drawn as
            // inactive.
            m_manFlowMatrixView.SetBoxButtonActiveNonActive(boxNow, boxPre);
            // マトリクスのフローパネルではコンテンツビューを隠す
            RefreshContentsViewPlacement();

            if (boxNow == null)
            {
                // アクティブなフローパネルにターゲットが無い(マトリクスなど): 表示するボックスは無い
                m_ctrlProcessorContents.ClearContentsTabItems();
                // Forgetting the box ensures that returning to a panel with a target rebuilds the
                // items.
                m_boxContents = null;
                return;
            }
            // A meter box leaves the contents view and the routing monitor as they were;
            // m_boxContents still holds the last non-meter box.
            if (boxNow.IsMeter)
            {
                // メータのボックスはレベルモニタのタブを選ぶ
                if (m_boxLevelMonitor == null || !m_boxLevelMonitor.Equals(boxNow))
                {
                    // The previous meter box is passed along so ChangeLevelMonitorProcessor can
                    // keep the current tab when the meter kind has not changed.
                    TargetBox boxPreMeter = m_boxLevelMonitor;
                    m_boxLevelMonitor = boxNow;
                    ChangeLevelMonitorProcessor(boxPreMeter);
                }
                return;
            }
            // Also rebuilds when the host is empty, which is the state DetachViewManagers leaves
            // behind, even if the box itself is unchanged.
            if (m_boxContents == null || !m_boxContents.Equals(boxNow) || m_ctrlContents.Content == null)
            {
                // 表示中のボックス(同じユニットのもの)と種類を比べて項目を作る
                BoxButton btnPre = (m_boxContents != null && m_boxContents.UnitID == boxNow.UnitID && m_ctrlContents.Content != null)
                    ? m_manFlowMatrixView.GetBoxButton(m_boxContents) : null;
                BoxButton btnTarget = m_manFlowMatrixView.GetBoxButton(boxNow);
                m_boxContents = boxNow;
                m_ctrlContents.Content = m_ctrlProcessorContents;
                // Without a button for the box, the host shows the contents control with whatever
                // items it already has.
                if (btnTarget != null)
                {
                    ChangeContentsItems(btnTarget, btnPre);
                }
            }
            // While the routing monitor is visible, a new single-channel panel is built on each
            // refresh, with its section taken from GetRMArea.
            if (ViewSettings.GetInstance().GetVisible(ViewKind.RoutingMonitorView))
            {
                m_ctrlRoutingMonitor.Content = new RoutingChannelPanel(boxNow.UnitID,
                    new ChannelAreaInfo[] { ChannelAreaInfo.GetChannelAreaInfo(boxNow.ChArea, boxNow.Channel) },
                    GetRMArea(boxNow.ChArea));
            }
        }

        /// <summary>
        /// コンテンツビューの項目をボックスのものにする: ボックスの編集画面と、フェーダー種別のボックスではそのチャンネル
        /// 領域のフェーダー一覧。表示中のボックスと種類が同じなら、種類によって項目をそのまま使うか、先頭の項目
        /// (ボックスの編集画面)だけを置き換える。
        /// </summary>
        private void ChangeContentsItems(BoxButton btnTarget, BoxButton btnPre)
        {
            // When the box type changed, or the type does not keep its items, the items are either
            // rebuilt or have only item 0 replaced. Afterward the tab is chosen: the previous tab
            // for keep-tab types, and the channel area's fader tab for fader boxes. The fader rule
            // runs last and wins.
            ProcessorManager manProcessor = ActiveUnitManager as ProcessorManager;
            ContentsControl ctrl = m_ctrlProcessorContents;
            IBoxButtonWindowManager manWnd = btnTarget.WindowManager;
            // 作り直す前のタブ
            ContentsType nPreContentsType = ctrl.ActiveContentsType;
            bool bSameBoxType = btnPre != null && btnPre.BoxType == btnTarget.BoxType;

            // Skipped only when the type is unchanged and the type keeps its items as they are.
            if (!bSameBoxType || !TargetBoxButtonManager.IsTheSameContentsViewBoxType(btnTarget.BoxType))
            {
                if (bSameBoxType && TargetBoxButtonManager.IsCanReplaceContentsViewBoxType(btnTarget.BoxType))
                {
                    // 先頭の項目だけを置き換え、他のタブはそのまま
                    if (manWnd != null)
                    {
                        // Only the first item, the box editor, is swapped, so the other tabs and
                        // their state remain.
                        ctrl.ReplaceContentsItem(0, manProcessor.CreateCanReplaceContentsItem(btnTarget.BoxType, manWnd));
                    }
                }
                else
                {
                    if (manWnd != null)
                    {
                        ContentsItem[] contentsItems = manProcessor.CreateBoxButtonContentsItems(btnTarget.BoxType, manWnd
                                                            , ChannelAreaInfo.GetChannelAreaInfo(btnTarget.ChArea, btnTarget.Channel));
                        // Items are cleared only after the new ones have been created.
                        ctrl.ClearContentsTabItems();
                        foreach (ContentsItem item in contentsItems)
                        {
                            ctrl.AddContentsItem(item);
                        }
                    }
                    // ボックスの設定画面のタブにしておく
                    ctrl.ActiveContentsType = ContentsType.OnlyOneType;
                }
            }

            // 同じ種類のボックスで、タブを保つ種類なら前のタブに合わせる
            if (bSameBoxType && TargetBoxButtonManager.IsTheSameContentsTabSelectionBoxType(btnTarget.BoxType))
            {
                // Restores the tab captured before the rebuild when consecutive boxes share a
                // keep-tab type.
                ctrl.ActiveContentsType = nPreContentsType;
            }
            // フェーダー種別はフェーダー一覧のタブ
            if (TargetBoxButtonManager.IsFaderBox(btnTarget.BoxType))
            {
                ctrl.ActiveContentsType = DataConst.GetFaderContentsType(btnTarget.ChArea);
            }
            // Runs on every path, after the items and tab have been settled.
            ctrl.ActivateChannel();
        }

        /// <summary>
        /// Input sections map to Input and bus sections to Bus; every other channel area falls
        /// through to Output.
        /// </summary>
        private static RMAREA GetRMArea(CHAREA nChArea)
        {
            if (DataConst.IsInputSection(nChArea))
            {
                return RMAREA.Input;
            }
            return DataConst.IsBusSection(nChArea) ? RMAREA.Bus : RMAREA.Output;
        }

        /// <summary>
        /// コピー、ペースト、クリア、ボックスプロテクションの対象になるボックスボタン。
        /// </summary>
        public BoxButton GetActiveBoxButtonForCopyPaste()
        {
            // Null for a console view or no active unit, so copy and paste have no target there.
            if (!IsProcessorView)
            {
                return null;
            }
            return m_manFlowMatrixView.GetBoxButton(ActiveTargetBox);
        }

        /// <summary>
        /// メインウィンドウを初期表示にする: ユニットの前回のフローパネルを選び、ターゲットを表示する。
        /// </summary>
        public void InitFlowView()
        {
            // Needs a processor chief; otherwise nothing is selected or refreshed.
            TargetBoxUnitChief chief = ActiveTargetBoxChief;
            if (chief == null)
            {
                return;
            }
            // Selects the tab before refreshing, so RefreshActiveTarget reads the target of that
            // unit's last flow panel.
            m_manFlowMatrixView.SelectFlowViewTab(chief.UnitActiveFlowPanel);
            RefreshActiveTarget();
        }

        /// <summary>
        /// モニタ先が変わった: フローのモニタ表示を更新する。
        /// </summary>
        public void MonitorDestinationChange()
        {
            // Console views have no flow display to update.
            if (IsProcessorView)
            {
                m_manFlowMatrixView.MonitorDestinationChange();
            }
        }

        #endregion

        #region Console

        /// <summary>
        /// コンソールが接続していなければ設定モード、接続していれば操作モードにする。
        /// </summary>
        public void ChangeConsoleMode()
        {
            // Applies only to an active console.
            if (IsProcessorView || ActiveUnitManager == null)
            {
                return;
            }
            ConsoleIDType nConsoleID = ActiveUnitManager.GetLANVEMEXConsoleUnit().ConsoleID;
            // Any state other than Online, including unknown states, selects setting mode.
            bool bSettingMode = DataDynamic.GetConnectState(nConsoleID) != ConnectState.Online;
            // Ensures the console view exists before its mode is changed.
            m_manConsoleView.CreateView();
            m_manConsoleView.ChangeConsoleMode(bSettingMode);
            if (bSettingMode)
            {
                m_manConsoleView.Inactivate();
            }
            else
            {
                m_manConsoleView.Activate();
            }
        }

        public void RefreshConsole()
        {
            // Ignored for a processor view or no active unit.
            if (!IsProcessorView && ActiveUnitManager != null)
            {
                m_manConsoleView.CreateView();
                m_manConsoleView.RefreshConsole();
            }
        }

        /// <summary>
        /// コンソールのフェーダーレイヤが変わった: レベルモニタをそのレイヤのものにする。
        /// </summary>
        public void ChangeLevelMonitorConsoleFaderLayer()
        {
            // For a processor or no active unit, the level monitor host is simply emptied.
            ConsoleManager manConsole = ActiveUnitManager as ConsoleManager;
            if (manConsole == null)
            {
                m_ctrlLevelMonitor.Content = null;
                return;
            }
            ConsoleInfo info = manConsole.LANVEMEXUnitInfo as ConsoleInfo;
            // The level monitor is picked by the console's current fader layer; a missing info
            // object or manager leaves the host empty.
            ConsoleLevelMonitorManager manLevel = info != null ? manConsole.GetConsoleLevelMonitorManager((FaderLayer)info.FaderLayer) : null;
            m_ctrlLevelMonitor.Content = manLevel != null ? manLevel.CreateView() : null;
        }

        /// <summary>
        /// レベルモニタの内容を作り直す: コンソールは現在のフェーダーレイヤのもの、プロセッサはレベルエリアごとの一覧。
        /// </summary>
        private void RefreshLevelMonitorContents()
        {
            // Processor views rebuild the level area list and keep the current meter box as the
            // "previous" one, so the tab rule in ChangeLevelMonitorProcessor keeps the tab when
            // that rule allows it.
            if (IsProcessorView)
            {
                ChangeLevelMonitorProcessor(m_boxLevelMonitor);
            }
            else
            {
                ChangeLevelMonitorConsoleFaderLayer();
            }
        }

        /// <summary>
        /// プロセッサのレベルモニタを作り直す: レベルエリアごとのレベルモニタ一覧を入れ、レベルモニタのメータの
        /// タブを選ぶ。メータの種類が前(boxPreMeter)と同じで、タブを保つ種類なら前のタブのままにする。
        /// </summary>
        private void ChangeLevelMonitorProcessor(TargetBox boxPreMeter)
        {
            // Always rebuilds every level area item, then picks the tab. The tab captured before
            // the rebuild is restored, then replaced by the meter's own tab when there was no
            // previous meter, the meter type differs, or the type does not keep its tab.
            ProcessorManager manProcessor = ActiveUnitManager as ProcessorManager;
            ContentsControl ctrl = m_ctrlProcessorLevelMonitor;
            // 作り直す前のタブ
            ContentsType nPreContentsType = ctrl.ActiveContentsType;

            List<ContentsItem> colContentsItems = new List<ContentsItem>();
            // TargetBoxButtonManager は使わない
            manProcessor.CreateLevelMonitorContentsItem(ref colContentsItems, null);
            ctrl.ClearContentsTabItems();
            foreach (ContentsItem item in colContentsItems)
            {
                ctrl.AddContentsItem(item);
            }

            ctrl.ActiveContentsType = nPreContentsType;
            if (m_boxLevelMonitor != null)
            {
                BOXTYPE nMeterBoxType = DataConst.GetMeterBoxType(m_boxLevelMonitor.ChArea, m_boxLevelMonitor.Order);
                // Example: moving from one meter box to another of the same keep-tab meter type
                // leaves the restored tab; moving to a different meter type selects that meter's
                // tab.
                if (boxPreMeter == null || nMeterBoxType != DataConst.GetMeterBoxType(boxPreMeter.ChArea, boxPreMeter.Order)
                    || !TargetBoxButtonManager.IsTheSameContentsTabSelectionBoxType(nMeterBoxType))
                {
                    ctrl.ActiveContentsType = DataConst.GetMeterContentsType(m_boxLevelMonitor.ChArea, nMeterBoxType);
                }
            }
            // The host shows the processor level monitor control whether or not a meter box is
            // set.
            m_ctrlLevelMonitor.Content = ctrl;
            ctrl.ActivateChannel();
        }

        #endregion

        #region Views

        /// <summary>
        /// 画面種別の表示/非表示を切り替える。
        /// </summary>
        public void ChangeSetVisible(ViewKind nViewKind)
        {
            ViewSettings vs = ViewSettings.GetInstance();
            // Toggles only the stored setting; nothing is laid out here.
            vs.ChangeSetVisible(nViewKind, !vs.GetVisible(nViewKind));
        }

        /// <summary>
        /// 画面種別をドッキング(true)またはフローティング(false)にする。表示していなければ表示する。
        /// </summary>
        public void ChangeSetDockingFloating(ViewKind nViewKind, bool bDock)
        {
            ViewSettings vs = ViewSettings.GetInstance();
            // Changing the dock state also forces the view visible, so choosing docked or floating
            // for a hidden view shows it.
            vs.ChangeSetDockState(nViewKind, bDock);
            if (!vs.GetVisible(nViewKind))
            {
                vs.ChangeSetVisible(nViewKind, true);
            }
        }

        /// <summary>
        /// ContentsControl のドッキング切替ボタン: そのビューのドッキング/フローティングを反転し、ビューを置き直す。
        /// </summary>
        private void DockActionHandler(object sender, RoutedEventArgs e)
        {
            // Acts only after a dock panel has been registered by ReplaceDockPanelChildren. Order
            // matters: flip the setting, rebuild the dock panel, place the floating windows and
            // fill the level monitor, then refresh the target. Exceptions are logged instead of
            // escaping the routed event.
            try
            {
                ContentsControl view = e.Source as ContentsControl;
                if (view != null && m_dockMainView != null)
                {
                    ChangeSetDockingFloating(view.ViewKind, !ViewSettings.GetInstance().GetDockState(view.ViewKind));
                    ReplaceDockPanelChildren(ref m_dockMainView);
                    RefreshMainViewFloatingWindow();
                    RefreshActiveTarget();
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// レベルモニタの位置(上/下)を切り替える。
        /// </summary>
        public void ChangeLevelMonitorSplitterState(ViewKind nViewKind)
        {
            // The parameter object is changed in place; nothing is laid out here, and
            // ReplaceDockPanelChildren reads Splitter the next time it runs.
            ViewPARAM param = ViewSettings.GetInstance().GetViewPARAM(nViewKind);
            param.Splitter = !param.Splitter;
        }

        /// <summary>
        /// 画面種別の表示内容。フローティング中はその ContentsWindow の中にある。
        /// </summary>
        public ContentControl GetMainViewContentControl(ViewKind nViewKind)
        {
            // For the All Mute view this returns the window itself, which is null when the view is
            // not shown; unknown kinds return null.
            switch (nViewKind)
            {
                case ViewKind.Contents:
                    return m_ctrlContents;
                case ViewKind.ConsoleLevelMonitor:
                    return m_ctrlLevelMonitor;
                case ViewKind.RoutingMonitorView:
                    return m_ctrlRoutingMonitor;
                case ViewKind.AllMuteView:
                    return m_wndAllMute;
            }
            return null;
        }

        private bool IsShowView(ViewKind nViewKind)
        {
            // A view hidden by setting, or any view with no active unit, is not shown.
            if (!ViewSettings.GetInstance().GetVisible(nViewKind) || ActiveUnitManager == null)
            {
                return false;
            }
            switch (nViewKind)
            {
                // Contents needs a processor view outside a matrix panel, the level monitor needs
                // an online active unit, and the routing monitor needs a processor view. Every
                // other kind, including AllMuteView, returns false.
                case ViewKind.Contents:
                    return !IsContentsViewHideScene;
                case ViewKind.ConsoleLevelMonitor:
                    return IsActiveUnitOnline;
                case ViewKind.RoutingMonitorView:
                    return IsProcessorView;
            }
            return false;
        }

        /// <summary>
        /// メインウィンドウのドックパネルを組み直す: ドッキングしたビューを端に、メインビューを残りに置く。
        /// </summary>
        public void ReplaceDockPanelChildren(ref DockPanel dockMainView)
        {
            // Remembers the panel for later relayouts, then removes every child over a snapshot of
            // the collection. With no active unit, the panel is left empty.
            m_dockMainView = dockMainView;
            foreach (UIElement elem in dockMainView.Children.Cast<UIElement>().ToList())
            {
                dockMainView.Children.Remove(elem);
            }
            if (ActiveUnitManager == null)
            {
                return;
            }

            ViewSettings vs = ViewSettings.GetInstance();
            // コンテンツビューはプロセッサだけ(IsContentsViewHideScene)
            if (IsShowView(ViewKind.Contents) && vs.GetDockState(ViewKind.Contents))
            {
                // Any floating window for this view is closed first so the host is free to be
                // docked.
                CloseFloatingWindow(m_ctrlContents, ViewKind.Contents);
                DockContentsView(dockMainView);
            }
            // レベルモニタはコンソールとプロセッサ。内容は続く RefreshMainViewFloatingWindow が入れる
            if (IsShowView(ViewKind.ConsoleLevelMonitor) && vs.GetDockState(ViewKind.ConsoleLevelMonitor))
            {
                CloseFloatingWindow(m_ctrlLevelMonitor, ViewKind.ConsoleLevelMonitor);
                // The host may still sit in the old panel, so it is detached before being added
                // here.
                DetachFromParent(m_ctrlLevelMonitor);
                ViewPARAM param = vs.GetViewPARAM(ViewKind.ConsoleLevelMonitor);
                // The docked height comes from the saved view parameters.
                m_ctrlLevelMonitor.Height = param.DockHeight;
                // Splitter true: 下、false: 上
                DockPanel.SetDock(m_ctrlLevelMonitor, param.Splitter ? Dock.Bottom : Dock.Top);
                dockMainView.Children.Add(m_ctrlLevelMonitor);
            }
            if (IsProcessorView)
            {
                ContentControl ctcMain = m_manFlowMatrixView.CreateView();
                DetachFromParent(ctcMain);
                dockMainView.Children.Add(ctcMain);
            }
            else
            {
                ContentControl ctcMain = m_manConsoleView.CreateView();
                DetachFromParent(ctcMain);
                dockMainView.Children.Add(ctcMain);
                // The console mode is set after the console view is in the panel.
                ChangeConsoleMode();
            }
        }

        /// <summary>
        /// フローティングのビューを設定どおりに開く/閉じる。
        /// </summary>
        public void RefreshMainViewFloatingWindow()
        {
            // The contents view floats whenever it is not docked and IsShowView allows it.
            RefreshFloatingWindow(m_ctrlContents, ViewKind.Contents, !ViewSettings.GetInstance().GetDockState(ViewKind.Contents));
            if (IsShowView(ViewKind.ConsoleLevelMonitor))
            {
                // The level monitor content is refreshed before the host is placed, covering both
                // the docked and the floating case.
                RefreshLevelMonitorContents();
            }
            RefreshFloatingWindow(m_ctrlLevelMonitor, ViewKind.ConsoleLevelMonitor, !ViewSettings.GetInstance().GetDockState(ViewKind.ConsoleLevelMonitor));
            // The routing monitor always floats; it is never docked into the panel.
            RefreshFloatingWindow(m_ctrlRoutingMonitor, ViewKind.RoutingMonitorView, true);

            AllMuteViewManager manAllMute = AllMuteViewManager.Instance;
            if (manAllMute != null)
            {
                // The All Mute window is created on each refresh while it is visible and the unit
                // is online, and shown only if it is not already visible; otherwise the manager is
                // detached and the reference dropped.
                if (ViewSettings.GetInstance().GetVisible(ViewKind.AllMuteView) && IsActiveUnitOnline)
                {
                    m_wndAllMute = manAllMute.CreateWindow();
                    Window wnd = m_wndAllMute as Window;
                    if (wnd != null && !wnd.IsVisible)
                    {
                        wnd.Show();
                    }
                }
                else
                {
                    manAllMute.Detach();
                    m_wndAllMute = null;
                }
            }
        }

        /// <summary>
        /// コンテンツビューをフローパネルのタブに合わせて置く: マトリクスのタブでは外し(IsContentsViewHideScene)、
        /// それ以外では設定どおりメインビューの下にドッキング、またはフローティングにする。
        /// </summary>
        private void RefreshContentsViewPlacement()
        {
            // Called from RefreshActiveTarget so switching between matrix and flow panels adds or
            // removes the contents view without a full rebuild.
            ViewSettings vs = ViewSettings.GetInstance();
            RefreshFloatingWindow(m_ctrlContents, ViewKind.Contents, !vs.GetDockState(ViewKind.Contents));
            // Floating is handled even before any dock panel exists; docking needs the panel.
            if (m_dockMainView == null)
            {
                return;
            }
            if (IsShowView(ViewKind.Contents) && vs.GetDockState(ViewKind.Contents))
            {
                // Skips reinsertion when the host is already docked, keeping its position in front
                // of the main view.
                if (m_ctrlContents.Parent != m_dockMainView)
                {
                    DockContentsView(m_dockMainView);
                }
            }
            else if (m_ctrlContents.Parent == m_dockMainView)
            {
                m_dockMainView.Children.Remove(m_ctrlContents);
            }
        }

        /// <summary>
        /// コンテンツビューを設定の高さでメインビューの下にドッキングする。先頭(メインビューより前)に置く。
        /// </summary>
        private void DockContentsView(DockPanel dockMainView)
        {
            // Inserting at index 0 keeps the contents view ahead of the main view, so the main
            // view stays the filling last child.
            DetachFromParent(m_ctrlContents);
            m_ctrlContents.Height = ViewSettings.GetInstance().GetViewPARAM(ViewKind.Contents).DockHeight;
            DockPanel.SetDock(m_ctrlContents, Dock.Bottom);
            dockMainView.Children.Insert(0, m_ctrlContents);
        }

        private void RefreshFloatingWindow(UserControl ctrl, ViewKind nViewKind, bool bFloating)
        {
            // An existing window is kept as it is; a new ContentsWindow is created only when the
            // host is not already in one.
            ContentsWindow wnd = ctrl.Parent as ContentsWindow;
            if (IsShowView(nViewKind) && bFloating)
            {
                if (wnd == null)
                {
                    DetachFromParent(ctrl);
                    wnd = new ContentsWindow(nViewKind);
                    wnd.SetContent(ctrl);
                    // Hooked so that a user closing the window marks the view hidden.
                    wnd.Closing += new System.ComponentModel.CancelEventHandler(FloatingWindow_Closing);
                    wnd.Show();
                }
            }
            else if (wnd != null)
            {
                CloseFloatingWindow(ctrl, nViewKind);
            }
        }

        /// <summary>
        /// 利用者がフローティングのウィンドウを閉じたら、そのビューを非表示にする。
        /// </summary>
        private void FloatingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The window's Tag is cast to ViewKind. The window location is saved and the view is
            // hidden, and the content is cleared so the host can be reparented later.
            ContentsWindow wnd = sender as ContentsWindow;
            if (wnd != null)
            {
                ViewKind nViewKind = (ViewKind)wnd.Tag;
                ViewSettings.GetInstance().ChangeSetWindowLocation(nViewKind, wnd);
                ViewSettings.GetInstance().ChangeSetVisible(nViewKind, false);
                wnd.Content = null;
            }
        }

        private void CloseFloatingWindow(UserControl ctrl, ViewKind nViewKind)
        {
            ContentsWindow wnd = ctrl.Parent as ContentsWindow;
            if (wnd != null)
            {
                // The Closing handler is removed first, so a close from code does not mark the
                // view hidden. A new delegate for the same method and target matches the one that
                // was added.
                wnd.Closing -= new System.ComponentModel.CancelEventHandler(FloatingWindow_Closing);
                ViewSettings.GetInstance().ChangeSetWindowLocation(nViewKind, wnd);
                wnd.Content = null;
                wnd.Close();
            }
        }

        /// <summary>
        /// 要素を今の親(パネルまたはウィンドウ)から外す。
        /// </summary>
        private static void DetachFromParent(FrameworkElement elem)
        {
            // Handles Panel and ContentControl parents; any other kind of parent, or none, leaves
            // the element where it is.
            Panel pnl = elem.Parent as Panel;
            if (pnl != null)
            {
                pnl.Children.Remove(elem);
                return;
            }
            ContentControl ctc = elem.Parent as ContentControl;
            if (ctc != null)
            {
                ctc.Content = null;
            }
        }

        #endregion
    }
}
