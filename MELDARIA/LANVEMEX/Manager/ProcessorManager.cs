/*
 * Manages one Processor unit in the LANVEMEX-SP console and finds the window managers the unit
 * holds for each box of its signal flow. The flow views built by CreateView call
 * GetListWindowManager back for each touched channel. That call turns each box order type into a
 * lookup over the unit's manager lists, matched by channel area and channel, and falls back to the
 * unit's box button manager when nothing matches. The flow panel and its per-flow managers are
 * built once and cached. ShowMeterBox and the contents-item builders work on top of that panel.
 * Dispose releases the unit info and detaches the unit, after which UnitID reports the default
 * value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.LANVEMEX.Data;
using MELDARIA;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.DynamicsCtrl.Logic;


namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// LANVEMEX-SPの、Processorユニットの管理クラス。
    /// </summary>
    public class ProcessorManager : IDisposable, IUnitManager
    {
        #region コンストラクタ
        /// <summary>
        /// インスタンスを初期化する。
        /// </summary>
        /// <param name="unit">このマネージャが管理するProcessorユニットのオブジェクト。</param>
        public ProcessorManager(D2KSPUnit unit)
        {
            // Unit must be assigned before ProcessorInfo is built, because UnitID reads it; with a
            // null unit the info would be created for default(UnitIDType).
            try
            {
                // メンバを初期化
                this.Unit = unit;

                // ユニット情報を作成
                this.LANVEMEXUnitInfo = new ProcessorInfo(this.UnitID);
            }
            catch (Exception ex)
            {
                // ログに記録
                LoggingHelper.ErrorLog(ex);

                // 上位に投げる
                throw ex;
            }
        }
        #endregion

        #region メソッド
        #region DisposeパターンでManaged Resourceを解放

        /// <summary>
        /// このマネージャにより確保されたリソースを解放する。
        /// </summary>
        public void Dispose()
        {
            // ユニット情報を解放
            if (this.LANVEMEXUnitInfo != null)
            {
                // The null check means a second Dispose call skips this block, because the first
                // call cleared the reference.
                this.LANVEMEXUnitInfo.Dispose();
                // After this, LANVEMEXUnitInfo is null, and callers must not rely on it once the
                // manager is disposed.
                this.LANVEMEXUnitInfo = null;
            }

            // Unitオブジェクトとの接続を解除する
            this.Unit = null;
        }
        #endregion



        #region IsProcessor - このインスタンスがProcessorユニットであるかどうかを示す値を取得する
        /// <summary>
        /// このインスタンスがProcessorユニットであるかどうかを示す値を取得する。
        /// </summary>
        /// <value>
        /// <see langword="true"/> - このインスタンスがProcessorユニットである場合。<br/>
        /// <see langword="false"/> - 上記以外の場合。
        /// </value>
        public bool IsProcessor
        {
            // Always true for this manager; a caller that branches on IsProcessor takes the
            // Processor path for every instance of this class.
            get
            {
                return true;
            }
        }
        #endregion

        #region UnitID - このマネージャが管理するユニットのIDを取得する
        /// <summary>
        /// このマネージャが管理するユニットのIDを取得する。
        /// </summary>
        /// <value>
        /// ユニットIDを表す <see cref="UnitIDType"/> 値。
        /// </value>
        public UnitIDType UnitID
        {
            get
            {
                // Unit is null after Dispose or when the constructor got null; the default value
                // is returned then instead of throwing.
                if (this.Unit != null)
                {
                    return this.Unit.UnitID;
                }
                else
                {
                    return default(UnitIDType);
                }
            }
        }
        #endregion

        #region Unit - このマネージャが管理するD2KSPUnitオブジェクトを取得または設定する
        /// <summary>
        /// このマネージャが管理する <see cref="D2KSPUnit"/> オブジェクトを取得または設定する。
        /// </summary>
        /// <value>
        /// 管理オブジェクト。
        /// </value>
        public D2KSPUnit Unit { get; set; }
        #endregion

        #region LANVEMEXUnitInfo - ユニット情報を取得または設定する
        /// <summary>
        /// ユニット情報を取得または設定する。
        /// </summary>
        /// <value>
        /// ユニット情報。
        /// </value>
        public UnitInfo LANVEMEXUnitInfo { get; set; }
        #endregion

        #region GetListWindowManager - 整理されたチャンネルエリア情報からリストにしたウィンドウマネージャを取得する
        ///<summary>
        /// 整理されたチャンネルエリア情報からリストにしたウィンドウマネージャを取得する。
        ///</summary>
        ///<param name="ChAreaInfo">
        /// タッチされたチャンネルエリア情報。
        ///</param>
        ///<param name="typeFlow">
        /// フローパネルの種類。
        ///</param>
        ///<returns>
        /// リストにしたウィンドウマネージャ。
        ///</returns>
        public List<WindowManagerBase> GetListWindowManager(ChannelAreaInfo ChAreaInfo, FlowPanelType typeFlow)
        {
            // One entry is added per box order type that the enumeration yields for the area and
            // flow panel, in that order, so the list lines up with the boxes drawn on the flow.
            var result = new List<WindowManagerBase>();

            // ChAreaInfo is read here without a null check, so the caller must pass a channel
            // area.
            foreach (BOXORDERTYPE item in TargetBoxSearchManager.BoxOrderTypeEnumeration(ChAreaInfo.ChArea, typeFlow))
            {
                WindowManagerBase manager = this.GetWndManager(item, ChAreaInfo); 

                // The specific lookups return null when no manager matches the area and channel,
                // for example a comp box on the audio bus. The box then gets the generic box
                // button window.
                if (manager == null)
                {
                    manager = GetBoxButtonManager();
                }
                result.Add(manager);
            }

            return result;
        }
        #endregion

        #region GetWndManager - ボックスIDからウィンドウマネージャを取得する
        /// <summary>
        /// ボックスIDからウィンドウマネージャを取得する。
        /// </summary>
        /// <param name="typeOrder">ボックスID。</param>
        /// <param name="ChAreaInfo">チャンネル情報。</param>
        /// <returns>ウィンドウマネージャ。</returns>
        public WindowManagerBase GetWndManager(BOXORDERTYPE typeOrder, ChannelAreaInfo ChAreaInfo)
        {
            // Input and output variants of a box share one lookup, and the lookup tells them apart
            // by ChAreaInfo.ChArea. Box types that are not listed go straight to the box button
            // manager. A case may still return null when no manager matches.
            switch (typeOrder)
            {
                case BOXORDERTYPE.IN_CONNECTOR:
                    return GetAudioModuleManager(ChAreaInfo);

                case BOXORDERTYPE.IN_TRIM:
                    return GetTrimManager(ChAreaInfo);

                case BOXORDERTYPE.IN_FILTER:
                case BOXORDERTYPE.OUT_FILTER:
                    return GetEQManager(ChAreaInfo);

                case BOXORDERTYPE.IN_COMP:
                case BOXORDERTYPE.OUT_COMP:
                    return GetCompLevelerManager(ChAreaInfo);

                case BOXORDERTYPE.IN_AUTOMIX:
                    return GetAutomixManager(ChAreaInfo);

                case BOXORDERTYPE.IN_FADER:
                case BOXORDERTYPE.BUS_FADER:
                case BOXORDERTYPE.OUT_FADER:
                    return GetFaderManager(ChAreaInfo);

                case BOXORDERTYPE.BUS_DELAY:
                case BOXORDERTYPE.OUT_DELAY:
                    return GetDelayManager(ChAreaInfo);

                case BOXORDERTYPE.BUS_SUBINMIX:
                    return GetSubInFaderManager(ChAreaInfo);

                case BOXORDERTYPE.BUS_FBS:
                    return GetFBSManager(ChAreaInfo);

                case BOXORDERTYPE.OUT_XOVER:
                    return GetXoverManager(ChAreaInfo);
                case BOXORDERTYPE.OUT_MUTE:
                    return GetMuteManager(ChAreaInfo);

                default:
                    return this.GetBoxButtonManager();
            }
        }
        #endregion

        #region GetAudioModuleManager - AudioModuleのウィンドウマネージャを取得する
        private AudioModuleManager GetAudioModuleManager(ChannelAreaInfo cai)
        {
            // The channel attribute from the unit's data config gives the physical number and
            // offset that identify the audio module serving this channel.
            var attr = DataConfig.GetDB(this.UnitID).GetChannelAttribute(cai);

            // フェーダの並びのまま取得
            foreach (AudioModuleManager manager in this.Unit.AudioModuleManagers)
            {
                MELDARIA.AudioModuleCtrl.Logic.AudioModuleObj obj = manager.AudioModuleObject;

                // A module matches only when both the physical number and the start offset agree.
                // For example, OffsetNo 3 matches a module whose StartOffset is 6. The first match
                // in the unit's fader order wins.
                if (obj != null 
                    && obj.PhysicalNumber == attr.PhysicalNo         /*ユニット内の物理番号と同じ*/
                    && obj.StartOffset == (attr.OffsetNo * 2))      /*ユニット内の先頭オフセットアドレスと同じ*/
                {
                    return manager;
                }
            }

            // With no match, the flow list falls back to the box button manager.
            return null;
        }
        #endregion


        #region GetTrimManager - Trimのウィンドウマネージャを取得する
        private TrimManager GetTrimManager(ChannelAreaInfo ChAreaInfo)
        {
            // Trim managers hold input channels only, so a box of another area on the input flow
            // (CobraNet input) matches none.
            foreach (TrimManager manager in this.Unit.TrimManagers)
            {
                TrimObj obj = manager.TrimObject;

                // Area and channel are both compared on the trim object itself, and managers whose
                // object is null are skipped.
                if ((obj != null) && (obj.ChArea == ChAreaInfo.ChArea) && (obj.Channel == ChAreaInfo.Channel))
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion
        #region GetTrimAllManager - TrimAllのウィンドウマネージャを取得する
        private TrimAllManager GetTrimAllManager()
        {
            // Returns the unit's single TrimAllManager as it is, or null when the unit has none.
            TrimAllManager manager = this.Unit.TrimAllManager;  
            if (manager != null)
            {
                return manager;
            }


            return null;
        }
        #endregion

        #region GetEQManager - EQのウィンドウマネージャを取得する
        private EQManager GetEQManager(ChannelAreaInfo ChAreaInfo)
        {
            // The area is read from the manager, but the channel is read from its EQ object, so a
            // manager without an EQ object never matches even if its area fits.
            foreach (EQManager manager in this.Unit.EQManagers)
            {
                if (manager.ChArea == ChAreaInfo.ChArea)
                {
                    EQChnlObj obj = manager.EQChnlObject;

                    if (obj != null && obj.Channel == ChAreaInfo.Channel)
                    {
                        return manager;
                    }

                }
            }
            return null;
        }
        #endregion
        #region GetFBSManager - FBSのウィンドウマネージャを取得する
        private FBSManager GetFBSManager(ChannelAreaInfo ChAreaInfo)
        {
            // Feedback suppressor managers hold audio bus channels only.
            foreach (FBSManager manager in this.Unit.FBSManagers)
            {
                var obj = manager.FBSChnlObject;
                // The first manager whose object has the same area and channel is returned.
                if (obj != null && obj.ChArea == ChAreaInfo.ChArea && obj.Channel == ChAreaInfo.Channel)
                {
                    return manager;
                }
            }
            return null;
        }
        #endregion
        #region GetCompLevelerManager - CompLevelerのウィンドウマネージャを取得する
        private CompLevelerManager GetCompLevelerManager(ChannelAreaInfo ChAreaInfo)
        {
            List<CompLevelerManager> list;
            // Only Input and Output areas have comp/leveler lists. Any other area returns null at
            // once, so the box falls back to the box button manager.
            if (ChAreaInfo.ChArea == CHAREA.Input)
            {
                list = this.Unit.InputCompLevelerManagers;
            }
            else if (ChAreaInfo.ChArea == CHAREA.Output)
            {
                list = this.Unit.OutputCompLevelerManagers;
            }
            else
            {
                return null;
            }

            foreach (var manager in list)
            {
                // The area is checked again inside the chosen list, so a manager stored under the
                // wrong list does not match.
                if (manager.ChArea == ChAreaInfo.ChArea)
                {
                    var obj = manager.CompLevelerObject;
                    if (obj != null && obj.Channel == ChAreaInfo.Channel)
                    {
                        return manager;
                    }
                }
            }
            return null;
        }
        #endregion

        #region GetFaderManager - Faderのウィンドウマネージャを取得する
        private FaderManager GetFaderManager(ChannelAreaInfo ChAreaInfo)
        {
            // Matching is done in two steps, area on the manager and channel on its fader object.
            // This serves input, bus and output faders from one list.
            foreach (FaderManager manager in this.Unit.FaderManagers)
            {
                if (manager.ChArea == ChAreaInfo.ChArea)
                {
                    FaderObj obj = manager.FaderObject;

                    if ((obj != null) && (obj.Channel == ChAreaInfo.Channel))
                    {
                        return manager;
                    }
                }
            }

            return null;
        }
        #endregion
        #region GetFaderAllManager - FaderAllのウィンドウマネージャを取得する
        public FaderAllManager GetFaderAllManager(CHAREA ChArea)
        {
            // Returns the first all-channel fader manager for the area, or null.
            // CreateBoxButtonContentsItems relies on the null to leave out the fader list tab.
            foreach (FaderAllManager manager in this.Unit.FaderAllManagers)
            {
                if (manager.ChArea == ChArea)
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetAutomixManager - Automixのウィンドウマネージャを取得する
        private AutomixManager GetAutomixManager(ChannelAreaInfo ChAreaInfo)
        {
            // Automix managers hold input channels only.
            foreach (AutomixManager manager in this.Unit.AutomixManagers)
            {
                // Managers whose automix object is null are skipped. Both area and channel must
                // match.
                AutomixObj obj = manager.AutomixObject;

                if ((obj != null) && (obj.ChArea == ChAreaInfo.ChArea) && (obj.Channel == ChAreaInfo.Channel))
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetDelayManager - Delayのウィンドウマネージャを取得する
        private DelayManager GetDelayManager(ChannelAreaInfo ChAreaInfo)
        {
            // Bus and output delays share this list and are told apart only by the area check.
            foreach (DelayManager manager in this.Unit.DelayManagers)
            {
                if (manager.ChArea == ChAreaInfo.ChArea)
                {
                    var obj = manager.DelayObject;

                    if ((obj != null) && (obj.Channel == ChAreaInfo.Channel))
                    {
                        return manager;
                    }
                }
            }

            return null;
        }
        #endregion
        #region GetDelayAllManager - Delay全チャンネルのウィンドウマネージャを取得する
        /// <summary>
        /// ChArea指定のDelay全チャンネルのマネージャを返す。
        /// </summary>
        /// <param name="ChArea">チャンネルエリア。</param>
        /// <returns>ウィンドウマネージャ。</returns>
        private DelayAllManager GetDelayAllManager(CHAREA ChArea)
        {
            // The first all-channel delay manager with the given area is returned.
            foreach (DelayAllManager manager in this.Unit.DelayAllManagers)
            {
                if (manager.ChArea == ChArea)
                {
                    return manager;
                }
            }

            return null;
        }

        /// <summary>
        /// BoxTypeから、Delay全チャンネルのウィンドウマネージャを取得する。
        /// </summary>
        /// <param name="typeBox">ボックスID。<br/>引数として入るのは、<see cref="BOXORDERTYPE.BUS_DELAY"/>か<see cref="BOXORDERTYPE.OUT_DELAY"/>のみ。</param>
        /// <returns>ウィンドウマネージャ。</returns>
        public DelayAllManager GetDelayAllManager(BOXORDERTYPE typeBox)
        {
            CHAREA chArea;

            // BUS_DELAY selects the audio bus area. Every other box type passed here selects the
            // Out area.
            if (typeBox == BOXORDERTYPE.BUS_DELAY)
            {
                chArea = CHAREA.AudioBus;
            }
            else
            {
                chArea = CHAREA.Output;
            }

            // The first all-channel delay manager of the derived area is returned, or null if the
            // unit has none for it.
            foreach (DelayAllManager manager in this.Unit.DelayAllManagers)
            {
                if (manager.ChArea == chArea)
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetXoverManager - Xoverのウィンドウマネージャを取得する
        private XoverManager GetXoverManager(ChannelAreaInfo ChAreaInfo)
        {
            // Crossover managers are found by box type rather than by channel. The unit first
            // derives which crossover box type the output channel belongs to, and the first
            // manager with that box type is returned; other areas have no crossover.
            BOXTYPE boxType = (ChAreaInfo.ChArea == CHAREA.Output) ? this.Unit.GetXoverBoxType(ChAreaInfo.Channel) : BOXTYPE.NONE;
            // The first manager whose box type equals the derived type is returned, so several
            // output channels can share one crossover window.
            foreach (XoverManager manager in this.Unit.XoverManagers)
            {
                if (manager.BoxType == boxType)
                {

                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetSubInFaderManager - SubInFaderのウィンドウマネージャを取得する
        private SubInFaderManager GetSubInFaderManager(ChannelAreaInfo ChAreaInfo)
        {
            // Sub-input fader managers hold audio bus channels only.
            foreach (SubInFaderManager manager in this.Unit.SubInFaderManagers)
            {
                // Managers whose object is null are skipped.
                SubInFaderObj obj = manager.SubInFaderObject;

                if ((obj != null) && (obj.ChArea == ChAreaInfo.ChArea) && (obj.Channel == ChAreaInfo.Channel))
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetSelectorManager - Selectorのウィンドウマネージャを取得する
        private SelectorManager GetSelectorManager(ChannelAreaInfo ChAreaInfo)
        {
            foreach (SelectorManager manager in this.Unit.SelectorManagers)
            {
                MELDARIA.MatrixCtrl.Logic.SelectorObj obj = manager.SelectorObject;

                // Only the channel is compared, not the area, so the first selector with that
                // channel number matches whatever area the caller passed.
                if ((obj != null) && (obj.Channel == ChAreaInfo.Channel))
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetMuteManager - Muteのウィンドウマネージャを取得する
        private MuteManager GetMuteManager(ChannelAreaInfo ChAreaInfo)
        {
            // The same two-step match as the fader lookup: area on the manager, then channel on
            // the mute object.
            foreach (MuteManager manager in this.Unit.MuteManagers)
            {
                if (manager.ChArea == ChAreaInfo.ChArea)
                {
                    MuteObj obj = manager.MuteObject;

                    if ((obj != null) && (obj.Channel == ChAreaInfo.Channel))
                    {
                        return manager;
                    }
                }
            }

            return null;
        }
        #endregion
        #region GetMuteAllManager - MuteAllのウィンドウマネージャを取得する
        public MuteAllManager GetMuteAllManager(CHAREA ChArea)
        {
            // Returns the first all-channel mute manager for the area, or null.
            foreach (MuteAllManager manager in this.Unit.MuteAllManagers)
            {
                if (manager.ChArea == ChArea)
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetLevelMonitorAllManager - LevelMonitorAllのウィンドウマネージャを取得する
        public LevelMonitorAllManager GetLevelMonitorAllManager(LEVELAREA LevelArea)
        {
            // Matched by level area, not by channel area. The first manager with that area is
            // returned.
            foreach (LevelMonitorAllManager manager in this.Unit.LevelMonitorAllManagers)
            {
                if (manager.LevelArea == LevelArea)
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetContactMonitorManager - ContactMonitorのウィンドウマネージャを取得する
        private ContactMonitorManager GetContactMonitorManager(CONTACTAREA ContactArea)
        {
            // Matched by contact area. The first manager with that area is returned, or null.
            foreach (ContactMonitorManager manager in this.Unit.ContactMonitorManagers)
            {
                if (manager.ContactArea == ContactArea)
                {
                    return manager;
                }
            }

            return null;
        }
        #endregion

        #region GetBoxButtonManager - BoxButtonのウィンドウマネージャを取得する
        private BoxButtonManager GetBoxButtonManager()
        {
            // This is the shared fallback for boxes without a dedicated window. It returns
            // whatever the unit holds, without a null check on Unit.
            return this.Unit.BoxButtonManager;
        }
        #endregion


        #region CreateView - フロー表示パネルを作成する(MainView)
        /// <summary>
        /// Holds one FlowManager per flow panel type. It is created only inside CreateView, so
        /// ShowMeterBox must not be called before CreateView has run once.
        /// </summary>
        private Dictionary<FlowPanelType, FlowManager> m_dicFlowManager;
        private MELDARIA.FlowView.FlowViewPanel m_FlowViewPanel;

        /// <summary>
        /// 入力/バス/出力のフローと入出力マトリクスを並べたフロー表示パネルを作成する。作成済みならそれを返す。
        /// </summary>
        public UserControl CreateView()
        {
            // The panel is built once and cached, so later calls return the same control and do
            // not create new flow managers.
            if (m_FlowViewPanel == null)
            {
                m_dicFlowManager = new Dictionary<FlowPanelType, FlowManager>();
                var dicFlowView = new Dictionary<FlowPanelType, MELDARIA.FlowView.FlowView>();
                foreach (FlowPanelType typeFlow in DataConst.FlowPanelTypeChannelSectionEnumeration())
                {
                    // GetListWindowManager is passed as a callback, so each flow manager asks this
                    // manager for its box windows whenever a channel area is touched.
                    m_dicFlowManager[typeFlow] = new FlowManager(this.UnitID, typeFlow, this.GetListWindowManager);
                    // The `as` cast yields null if the created view is not a FlowView, and that
                    // null is then stored in the dictionary passed to the panel.
                    dicFlowView[typeFlow] = m_dicFlowManager[typeFlow].CreateView() as MELDARIA.FlowView.FlowView;
                }
                UserControl panelInputMatrix = null;
                UserControl panelOutputMatrix = null;
                // If several matrix managers share a type, the last one's view is kept. A missing
                // type leaves its panel null for FlowViewPanel.
                foreach (MatrixManager man in this.Unit.MatrixManagers)
                {
                    if (man.MatrixType == MATRIXTYPE.Input)
                    {
                        panelInputMatrix = man.CreateView() as UserControl;
                    }
                    else if (man.MatrixType == MATRIXTYPE.Output)
                    {
                        panelOutputMatrix = man.CreateView() as UserControl;
                    }
                }
                m_FlowViewPanel = new MELDARIA.FlowView.FlowViewPanel(dicFlowView, panelInputMatrix, panelOutputMatrix, this.UnitID);
            }
            return m_FlowViewPanel;
        }

        /// <summary>
        /// フロー表示パネルのメーターボックスを表示する。
        /// </summary>
        public void ShowMeterBox()
        {
            // Meter boxes are turned on for every flow type created in CreateView.
            foreach (FlowManager flow in m_dicFlowManager.Values)
            {
                flow.ShowMeterBox(true);
            }
        }
        #endregion

        #region コンテンツビューの項目を作成する(MainView)
        /// <summary>
        /// ボックスの設定画面の項目(コンテンツビューの先頭のタブ)。
        /// </summary>
        public MELDARIA.LANVEMEXCtrl.ContentsItem CreateCanReplaceContentsItem(BOXTYPE nBoxType, MELDARIA.FlowView.IBoxButtonWindowManager manWnd)
        {
            // The item uses a second view from CreateAnotherView rather than the box's main view,
            // and its title is the box name.
            return new MELDARIA.LANVEMEXCtrl.ContentsItem(ContentsType.OnlyOneType, manWnd.BoxName, manWnd.CreateAnotherView());
        }

        /// <summary>
        /// ボックスのコンテンツビューの項目: ボックスの設定画面と、フェーダー種別のボックスではそのチャンネル領域のフェーダー一覧。
        /// </summary>
        public MELDARIA.LANVEMEXCtrl.ContentsItem[] CreateBoxButtonContentsItems(BOXTYPE nBoxType, MELDARIA.FlowView.IBoxButtonWindowManager manWnd, TargetBoxButtonManager manTargetBoxButton)
        {
            // The channel area shown is the one the target box button manager currently marks as
            // active.
            return CreateBoxButtonContentsItems(nBoxType, manWnd, manTargetBoxButton.ActiveTargetContentsChannelAreaInfo);
        }

        /// <summary>
        /// ボックスのコンテンツビューの項目(設定を表示するチャンネル領域情報を直接渡す)。
        /// </summary>
        public MELDARIA.LANVEMEXCtrl.ContentsItem[] CreateBoxButtonContentsItems(BOXTYPE nBoxType, MELDARIA.FlowView.IBoxButtonWindowManager manWnd, ChannelAreaInfo cai)
        {
            var lstItem = new List<MELDARIA.LANVEMEXCtrl.ContentsItem>();
            lstItem.Add(CreateCanReplaceContentsItem(nBoxType, manWnd));
            // The fader list is added only for fader box types, only when a channel area is given,
            // and only when the unit has an all-channel fader manager for that area. The result
            // therefore holds one or two items.
            if (TargetBoxButtonManager.IsFaderBox(nBoxType) && cai != null)
            {
                FaderAllManager manFaderAll = GetFaderAllManager(cai.ChArea);
                if (manFaderAll != null)
                {
                    // The contents type depends on the channel area, so each area's fader list
                    // gets its own tab type.
                    lstItem.Add(new MELDARIA.LANVEMEXCtrl.ContentsItem(DataConst.GetFaderContentsType(cai.ChArea), manFaderAll.BoxName, manFaderAll.CreateAnotherView()));
                }
            }
            return lstItem.ToArray();
        }

        /// <summary>
        /// レベルモニタの項目: レベルエリアごとのレベルモニタ一覧(コンテンツ種類はレベルエリアと同名)。
        /// </summary>
        public void CreateLevelMonitorContentsItem(ref List<MELDARIA.LANVEMEXCtrl.ContentsItem> lstItem, TargetBoxButtonManager manTargetBoxButton)
        {
            // One item is appended per level monitor manager, in the unit's list order. The ref
            // list is only added to and is never replaced.
            foreach (LevelMonitorAllManager manager in this.Unit.LevelMonitorAllManagers)
            {
                // The level area's enum name is parsed as a ContentsType name. Enum.Parse throws
                // ArgumentException if a level area has no ContentsType member of the same name.
                ContentsType nContentsType = (ContentsType)Enum.Parse(typeof(ContentsType), manager.LevelArea.ToString());
                lstItem.Add(new MELDARIA.LANVEMEXCtrl.ContentsItem(nContentsType, manager.BoxName, manager.CreateAnotherView()));
            }
        }
        #endregion

        #region GetD2KSPUnit - D2KSPUnitを取得する
        public D2KSPUnit GetD2KSPUnit()
        {
            // Returns the same object as the Unit property, which is null after Dispose.
            return this.Unit;
        }
        #endregion
        #region GetLANVEMEXConsoleUnit - LANVEMEXConsoleUnitを取得する
        public LANVEMEXConsoleUnit GetLANVEMEXConsoleUnit()
        {
            // Always returns null for this manager, which handles a Processor unit and holds no
            // console unit object.
            return null;
        }
        #endregion

        #endregion //メソッド
    }
}
