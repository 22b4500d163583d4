/*
 * Holds one processor unit's runtime model. Initialize builds per-area object collections from the
 * unit's configured channels, hands them to window and main-view managers, and registers fourteen
 * of the collections for SQL row updates. Load, Import and Save stream the unit ID followed by the
 * config, static and param databases. Close detaches the managers and deletes all four databases.
 * Unit-configuration changes go through the Apply* methods; ApplyFilterNumInfo records pending
 * new, freed and changed boxes in helper fields, and RecreateEQChnl replays them against the EQ,
 * crossover and FBS collections and then clears them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MELDARIA.LANVEMEXUnitConfig;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;
using EQCtrlLogic = MELDARIA.EQCtrl.Logic;
using DynamicsCtrlLogic = MELDARIA.DynamicsCtrl.Logic;
using FaderCtrlLogic = MELDARIA.FaderCtrl.Logic;
using MatrixCtrlLogic = MELDARIA.MatrixCtrl.Logic;
using FBSCtrlLogic = MELDARIA.FBSCtrl.Logic;
using AudioModuleCtrlLogic = MELDARIA.AudioModuleCtrl.Logic;
using DelayCtrlLogic = MELDARIA.DelayCtrl.Logic;
using System.IO;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// D2Kデータ作業クラス
    /// </summary>
    public class D2KSPUnit : ID2KUnit, IDisposable
    {
        #region 1. フィールド
        /// <summary>
        /// ユーニットＩＤ
        /// </summary>
        private UnitIDType m_nUnitID;
        /// <summary>
        /// Unlike the other object collections this one is public. The two MatrixManager instances
        /// built in Initialize both receive this single collection.
        /// </summary>
        public MatrixCtrlLogic.MatrixObjCollection m_lstMatrixObj;
        /// <summary>
        /// フェーダーオブジェクトリスト
        /// </summary>
        private FaderCtrlLogic.FaderObjCollection m_lstFaderObj = null;
        /// <summary>
        /// The input and output CompLevelerManager lists, both CompAllManager instances and the
        /// LevelerAllManager all receive this one collection.
        /// </summary>
        private DynamicsCtrlLogic.CompLevelerObjCollection m_lstCompLevelerObj;
        private DynamicsCtrlLogic.AutomixObjCollection m_lstAutomixObj;
        /// <summary>
        /// Used only by NOMAllManager, which receives it together with the automix collection.
        /// </summary>
        private DynamicsCtrlLogic.NOMAttnObjCollection m_lstNOMAttnObj;
        private EQCtrlLogic.EQChnlObjCollection m_lstEQChnlObj;
        private EQCtrlLogic.XoverChnlObjCollection m_lstXoverChnlObj;
        private FBSCtrlLogic.FBSChnlObjCollection m_lstFBSChnlObj;
        private FBSCtrlLogic.FBSModeObjCollection m_lstFBSModeObj;
        /// <summary>
        /// Initialize creates this collection but does not add it to m_lstSQLRowUpdate, so
        /// EnableSQLRowUpdate and DisableSQLRowUpdate leave it alone. Every FBSManager receives it
        /// together with the FBS channel and mode collections.
        /// </summary>
        private FBSCtrlLogic.FBSControlObjCollection m_lstFBSControlObj;
        private AudioModuleCtrlLogic.AudioModuleObjCollection m_lstAudioModuleObj;
        private FaderCtrlLogic.TrimObjCollection m_lstTrimObj;
        private DelayCtrlLogic.DelayObjCollection m_lstDelayObj;
        private FaderCtrlLogic.SubInFaderObjCollection m_lstSubInFaderObj;
        private FaderCtrlLogic.MuteObjCollection m_lstMuteObj;
        /// <summary>
        /// Not constructed here: Initialize takes it from the dynamic database. It is shared by all
        /// eleven LevelMonitorAllManager instances and is not registered for SQL row updates.
        /// </summary>
        public LevelStatusObjCollection m_lstLevelObj;

        /// <summary>
        /// The per-channel manager lists below are filled from DataConst.MaxChannelEnumeration, not
        /// from the configured channel count. A manager therefore exists for every possible
        /// channel, even when its object collection has no entry for that channel.
        /// </summary>
        private List<MatrixManager> m_lstMatrixManager;
        private List<FaderManager> m_lstFaderManager;
        private List<FaderAllManager> m_lstFaderAllManager;
        private List<EQManager> m_lstEQManager;
        private List<FBSManager> m_lstFBSManager;
        private List<XoverManager> m_lstXoverManager;
        private List<XoverDelayManager> m_lstXoverDelayManager;
        private List<CompLevelerManager> m_lstInputCompLevelerManager;     // INPUTのコンプ・リミッター
        private List<CompLevelerManager> m_lstOutputCompLevelerManager;    // BUS OUTPUTのコンプ・リミッター
        private List<AutomixManager> m_lstAutomixManager;
        private List<AudioModuleManager> m_lstAudioModuleManager;
        private List<TrimManager> m_lstTrimManager;
        private List<DelayManager> m_lstDelayManager;
        private List<DelayAllManager> m_lstDelayAllManager;
        /// <summary>
        /// サブインフェーダー画面
        /// </summary>
        private List<SubInFaderManager> m_lstSubInFaderManager;
        private List<SelectorManager> m_lstSelectorManager;
        private List<MuteManager> m_lstMuteManager;
        private List<MuteAllManager> m_lstMuteAllManager;
        private TrimAllManager m_manTrimAllManager;
        private CompAllManager m_manInputCompAllManager;
        private CompAllManager m_manOutputCompAllManager;
        private LevelerAllManager m_manInputLevelerAllManager;
        private GateAllManager m_manGateAllManager;
        private NOMAllManager m_manNOMAllManager;
        private DuckerAllManager m_manDuckerAllManager;
        private BoxButtonManager m_manBoxButtonManager;
        private List<LevelMonitorAllManager> m_lstLevelMonitorAllManager;
        private List<ContactMonitorManager> m_lstContactMonitorManager;

        /// <summary>
        /// Every collection in this list has its updates switched on or off together by
        /// EnableSQLRowUpdate and DisableSQLRowUpdate. It stays null until Initialize runs, so
        /// calling either toggle earlier throws NullReferenceException. After Close clears the
        /// list, both toggles do nothing.
        /// </summary>
        private List<ISQLRowUpdate> m_lstSQLRowUpdate;

        /// <summary>
        /// Flat list of every window manager, filled at the end of Initialize. Close calls Detach
        /// on each entry in insertion order before clearing the list.
        /// </summary>
        private List<IWindowManager> m_lstWindowManager;
        /// <summary>
        /// Initialize puts only the two matrix managers into this list.
        /// </summary>
        private List<IMainViewManager> m_lstMainViewManager;

        /// <summary>
        /// EQ/SPに新規追加したボックスの変更を反映するときのヘルパー情報
        /// </summary>
        private Dictionary<ChannelAreaInfo, BOXTYPE> m_dicNewAction = new Dictionary<ChannelAreaInfo, BOXTYPE>();
        /// <summary>
        /// EQ/SPに新規解放したボックスの変更を反映するときのヘルパー情報
        /// </summary>
        private Dictionary<ChannelAreaInfo, BOXTYPE> m_dicFreeAction = new Dictionary<ChannelAreaInfo, BOXTYPE>();
        /// <summary>
        /// EQ/SPに赤く変更したボックスの変更を反映するときのヘルパー情報
        /// </summary>
        private Dictionary<ChannelAreaInfo, BOXTYPE> m_dicChangeAction = new Dictionary<ChannelAreaInfo, BOXTYPE>();
        /// <summary>
        /// EQ/SPに新規追加したXOVERボックスの変更を反映するときのヘルパー情報
        /// </summary>
        private List<int> m_dicNewXoverAction = new List<int>();
        /// <summary>
        /// EQ/SPに新規解放したXOVERボックスの変更を反映するときのヘルパー情報
        /// </summary>
        private Dictionary<ChannelAreaInfo, BOXTYPE> m_dicFreeXoverAction = new Dictionary<ChannelAreaInfo, BOXTYPE>();
        #endregion

        #region 2. 作成/解体
        /// <summary>
        /// Constructor
        /// </summary>
        public D2KSPUnit()
            : base()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nUnitID"></param>
        public D2KSPUnit(UnitIDType nUnitID)
        {
            // Only the ID is set here. Every collection and manager field stays null until
            // Initialize runs.
            this.UnitID = nUnitID;
        }

        /// <summary>
        /// Disposes only the fader collection. When Initialize has not run, the field is still null
        /// and nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (this.m_lstFaderObj != null)
            {
                this.m_lstFaderObj.Dispose();
            }
        }
        #endregion

        #region 3. プロパティ
        /// <summary>
        /// Constant true for this unit type, whatever its state.
        /// </summary>
        public bool IsProcessor
        { 
            get 
            {
                return true;
            }
        }

        /// <summary>
        /// ユーニットＩＤ
        /// </summary>
        public UnitIDType UnitID { get { return m_nUnitID; } private set { m_nUnitID = value; } }

        public List<MatrixManager> MatrixManagers { get { return m_lstMatrixManager; } }

        public List<FaderManager> FaderManagers { get { return m_lstFaderManager; } }

        public List<TrimManager> TrimManagers { get { return m_lstTrimManager; } }

        public List<DelayManager> DelayManagers { get { return m_lstDelayManager; } }

        public List<SubInFaderManager> SubInFaderManagers { get { return m_lstSubInFaderManager; } }

        public List<SelectorManager> SelectorManagers { get { return m_lstSelectorManager; } }

        public List<EQManager> EQManagers { get { return m_lstEQManager; } }

        public List<FBSManager> FBSManagers { get { return m_lstFBSManager; } }

        public List<XoverManager> XoverManagers { get { return m_lstXoverManager; } }

        public List<XoverDelayManager> XoverDelayManagers { get { return m_lstXoverDelayManager; } }

        public List<CompLevelerManager> InputCompLevelerManagers { get { return m_lstInputCompLevelerManager; } } 

        public List<CompLevelerManager> OutputCompLevelerManagers { get { return m_lstOutputCompLevelerManager; } }

        public List<AutomixManager> AutomixManagers { get { return m_lstAutomixManager; } }

        public List<AudioModuleManager> AudioModuleManagers { get { return m_lstAudioModuleManager; } }

        public List<FaderAllManager> FaderAllManagers { get { return m_lstFaderAllManager; } }

        public List<DelayAllManager> DelayAllManagers { get { return m_lstDelayAllManager; } }

        public List<LevelMonitorAllManager> LevelMonitorAllManagers { get { return m_lstLevelMonitorAllManager; } }

        public List<ContactMonitorManager> ContactMonitorManagers { get { return m_lstContactMonitorManager; } }

        public List<MuteManager> MuteManagers { get { return m_lstMuteManager; } }
        public List<MuteAllManager> MuteAllManagers { get { return m_lstMuteAllManager; } } 
        public TrimAllManager TrimAllManager { get { return m_manTrimAllManager; } }
        public CompAllManager InputCompAllManager { get { return m_manInputCompAllManager; } }
        public CompAllManager OutputCompAllManager { get { return m_manOutputCompAllManager; } }
        public LevelerAllManager InputLevelerAllManager { get { return m_manInputLevelerAllManager; } }
        public GateAllManager GateAllManager { get { return m_manGateAllManager; } }
        public NOMAllManager NOMAllManager { get { return m_manNOMAllManager; } }
        public DuckerAllManager DuckerAllManager { get { return m_manDuckerAllManager; } }
        public BoxButtonManager BoxButtonManager { get { return m_manBoxButtonManager; } }
        #endregion

        #region 4. プライベートメソッド
        void eqChnlObj_DataDisposed(object sender, EventArgs e)
        {
            EQCtrlLogic.EQChnlObj objEQChnl = sender as EQCtrlLogic.EQChnlObj;
        }
        #endregion

        #region 5. 一般メソッド
        /// <summary>
        /// データベースの生成、データベースの初期化、ウィンドウを作る準備などを行う
        /// </summary>
        public void InitializeDataDynamic()
        {
            // The dynamic database for this unit ID is deleted before Initialize is called on it,
            // so initialization always starts from an empty dynamic store.
            DataDynamic.GetDB(this.UnitID).Delete();
            DataDynamic.GetDB(this.UnitID).Initialize();
        }

        /// <summary>
        /// Window Managerを作る
        /// </summary>
        public bool Initialize()
        {
            // All object collections are created first, because the EQ, crossover and FBS creation
            // calls below add into them and the managers take them as constructor arguments.
            // Object entries follow the configured channels from dbConfig; managers follow the
            // maximum channel count. The method returns true on every path.
            DataConfig dbConfig = DataConfig.GetDB(this.UnitID);

            m_lstSQLRowUpdate = new List<ISQLRowUpdate>();

            m_lstEQChnlObj = new EQCtrlLogic.EQChnlObjCollection(this.UnitID, EQCtrlLogic.EQPointObj.TableName);
            m_lstSQLRowUpdate.Add(m_lstEQChnlObj);

            m_lstXoverChnlObj = new EQCtrlLogic.XoverChnlObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstXoverChnlObj);

            m_lstFBSChnlObj = new FBSCtrlLogic.FBSChnlObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstFBSChnlObj);

            m_lstTrimObj = new FaderCtrlLogic.TrimObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstTrimObj);

            m_lstFaderObj = new FaderCtrlLogic.FaderObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstFaderObj);

            m_lstMatrixObj = new MatrixCtrlLogic.MatrixObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstMatrixObj);

            m_lstCompLevelerObj = new DynamicsCtrlLogic.CompLevelerObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstCompLevelerObj);

            m_lstAutomixObj = new DynamicsCtrlLogic.AutomixObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstAutomixObj);

            m_lstNOMAttnObj = new DynamicsCtrlLogic.NOMAttnObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstNOMAttnObj);

            m_lstAudioModuleObj = new AudioModuleCtrlLogic.AudioModuleObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstAudioModuleObj);

            m_lstDelayObj = new DelayCtrlLogic.DelayObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstDelayObj);

            m_lstFBSModeObj = new FBSCtrlLogic.FBSModeObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstFBSModeObj);

            m_lstSubInFaderObj = new FaderCtrlLogic.SubInFaderObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstSubInFaderObj);

            m_lstMuteObj = new FaderCtrlLogic.MuteObjCollection(this.UnitID);
            m_lstSQLRowUpdate.Add(m_lstMuteObj);

            m_lstFBSControlObj = new FBSCtrlLogic.FBSControlObjCollection(this.UnitID);

            // Taken from the dynamic database rather than built here, so the
            // LevelMonitorAllManagers below read the dynamic database's level status collection.
            m_lstLevelObj = DataDynamic.GetDB(this.UnitID).GetLevelStatusObj();

            // EQBoxオブジェクト作成
            foreach (int nChannel in dbConfig.ChannelEnumeration(CHAREA.Input))
            {
                // Input channels only ever get an IN_FILTER box object.
                CreateEQChnlObj(CHAREA.Input, nChannel, BOXTYPE.IN_FILTER);
            }
            foreach (int nChannel in dbConfig.ChannelEnumeration(CHAREA.Output))
            {
                // 可能性のあるボックスタイプを作る
                CreateEQChnlObj(CHAREA.Output, nChannel, BOXTYPE.NCM_FILTER);
                // CreateEQChnlObj adds an object only when the factory returns non-null. Each
                // output channel therefore keeps whichever of the NCM and CMB objects the factory
                // actually produced.
                CreateEQChnlObj(CHAREA.Output, nChannel, BOXTYPE.CMB_FILTER);
            }

            // Each configured output channel gets exactly one crossover object: the first
            // crossover box type the factory accepts, or a NONE object as the fallback.
            CreateXoverChnlObj(dbConfig.ChannelEnumeration(CHAREA.Output));

            // FBSBoxオブジェクト作成
            foreach (int nChannel in dbConfig.ChannelEnumeration(CHAREA.AudioBus))
            {
                // FBS channel objects exist only for configured AudioBus channels, matching the
                // BUS_FBS handling in ApplyBusFilterNumInfo and RecreateEQChnl.
                CreateFBSChnlObj(nChannel);
            }

            // MainView管理のリスト
            m_lstMainViewManager = new List<IMainViewManager>();
            m_lstMatrixManager = new List<MatrixManager>();
            // The input and output matrix managers differ only by MATRIXTYPE and share one matrix
            // collection.
            m_lstMatrixManager.Add(new MatrixManager(this.UnitID, MATRIXTYPE.Input, m_lstMatrixObj));
            m_lstMatrixManager.Add(new MatrixManager(this.UnitID, MATRIXTYPE.Output, m_lstMatrixObj));

            // WindowManager管理のリスト
            m_lstWindowManager = new List<IWindowManager>();

            m_lstFaderAllManager = new List<FaderAllManager>();
            // One all-channel fader manager per area, seven in total, all sharing the single fader
            // collection.
            m_lstFaderAllManager.Add(new FaderAllManager(CHAREA.Input, m_lstFaderObj));
            m_lstFaderAllManager.Add(new FaderAllManager(CHAREA.COBRAInput, m_lstFaderObj));
            m_lstFaderAllManager.Add(new FaderAllManager(CHAREA.AudioBus, m_lstFaderObj));
            m_lstFaderAllManager.Add(new FaderAllManager(CHAREA.ExtInBus, m_lstFaderObj));
            m_lstFaderAllManager.Add(new FaderAllManager(CHAREA.CobraBus, m_lstFaderObj));
            m_lstFaderAllManager.Add(new FaderAllManager(CHAREA.Output, m_lstFaderObj));
            m_lstFaderAllManager.Add(new FaderAllManager(CHAREA.COBRAOutput, m_lstFaderObj));

            m_lstMuteAllManager = new List<MuteAllManager>();
            // Mute-all managers exist only for Output and COBRAOutput, the same two areas that get
            // per-channel MuteManagers further down.
            m_lstMuteAllManager.Add(new MuteAllManager(CHAREA.Output, m_lstMuteObj));
            m_lstMuteAllManager.Add(new MuteAllManager(CHAREA.COBRAOutput, m_lstMuteObj));

            m_lstEQManager = new List<EQManager>();

            m_lstXoverManager = new List<XoverManager>();

            m_lstFBSManager = new List<FBSManager>();

            m_lstXoverDelayManager = new List<XoverDelayManager>();

            m_lstTrimManager = new List<TrimManager>();
            // The trim-all manager takes no area argument; it uses the trim collection that the
            // per-input TrimManagers also use.
            m_manTrimAllManager = new TrimAllManager(m_lstTrimObj);

            m_lstInputCompLevelerManager = new List<CompLevelerManager>();
            m_lstOutputCompLevelerManager = new List<CompLevelerManager>();
            // Input and output compressor-all managers share the comp/leveler collection and
            // differ only by CHAREA. The leveler-all manager exists for Input only.
            m_manInputCompAllManager = new CompAllManager(CHAREA.Input, m_lstCompLevelerObj);
            m_manOutputCompAllManager = new CompAllManager(CHAREA.Output, m_lstCompLevelerObj);
            m_manInputLevelerAllManager = new LevelerAllManager(CHAREA.Input, m_lstCompLevelerObj);

            m_lstAutomixManager = new List<AutomixManager>();
            m_manGateAllManager = new GateAllManager(m_lstAutomixObj);
            // Gate, NOM and ducker managers all read the one automix collection. Only
            // NOMAllManager also gets the NOM attenuation collection.
            m_manNOMAllManager = new NOMAllManager(m_lstAutomixObj, m_lstNOMAttnObj);
            m_manDuckerAllManager = new DuckerAllManager(m_lstAutomixObj);

            m_lstFaderManager = new List<FaderManager>();

            m_lstAudioModuleManager = new List<AudioModuleManager>();

            m_manBoxButtonManager = new BoxButtonManager();

            m_lstDelayManager = new List<DelayManager>();

            m_lstDelayAllManager = new List<DelayAllManager>();
            m_lstDelayAllManager.Add(new DelayAllManager(CHAREA.AudioBus, m_lstDelayObj));
            m_lstDelayAllManager.Add(new DelayAllManager(CHAREA.Output, m_lstDelayObj));

            m_lstSubInFaderManager = new List<SubInFaderManager>();

            m_lstSelectorManager = new List<SelectorManager>();

            m_lstMuteManager = new List<MuteManager>();

            m_lstLevelMonitorAllManager = new List<LevelMonitorAllManager>();
            // Eleven level monitors, one per LEVELAREA listed here, all reading the level status
            // collection fetched above.
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.AudioInput, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.COBRAInput, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.AudioBusPreFader, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.AudioBusPostFader, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.ExtInBusPreFader, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.ExtInBusPostFader, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.CobraNetBusPreFader, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.CobraNetBusPostFader, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.AudioOutput, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.COBRAOutput, m_lstLevelObj));
            m_lstLevelMonitorAllManager.Add(new LevelMonitorAllManager(LEVELAREA.TotalGain, m_lstLevelObj));

            m_lstContactMonitorManager = new List<ContactMonitorManager>();
            // Contact monitors receive the unit ID instead of an object collection. There are
            // four: input and output for slots 7 and 8.
            m_lstContactMonitorManager.Add(new ContactMonitorManager(this.UnitID, CONTACTAREA.Input_Slot7));
            m_lstContactMonitorManager.Add(new ContactMonitorManager(this.UnitID, CONTACTAREA.Input_Slot8));
            m_lstContactMonitorManager.Add(new ContactMonitorManager(this.UnitID, CONTACTAREA.Output_Slot7));
            m_lstContactMonitorManager.Add(new ContactMonitorManager(this.UnitID, CONTACTAREA.Output_Slot8));

            foreach (PhysicalNo nPhysicalNo in DataConst.SlotEnumeration())
            {
                // Each slot gets two audio-module managers, built with 0 and 2 as the second
                // argument, so this list holds twice as many entries as the slot enumeration
                // yields.
                m_lstAudioModuleManager.Add(new AudioModuleManager(nPhysicalNo, 0, m_lstAudioModuleObj));
                m_lstAudioModuleManager.Add(new AudioModuleManager(nPhysicalNo, 2, m_lstAudioModuleObj));
            }
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Input))
            {
                // Input channels get EQ, compressor/leveler, automix, fader and trim managers.
                // Automix and trim managers are created for Input only.
                m_lstEQManager.Add(new EQManager(CHAREA.Input, nChannel, m_lstEQChnlObj));
                m_lstInputCompLevelerManager.Add(new CompLevelerManager(CHAREA.Input, nChannel, m_lstCompLevelerObj));
                m_lstAutomixManager.Add(new AutomixManager(nChannel, m_lstAutomixObj));
                m_lstFaderManager.Add(new FaderManager(CHAREA.Input, nChannel, m_lstFaderObj));
                m_lstTrimManager.Add(new TrimManager(nChannel, m_lstTrimObj));
            }
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.COBRAInput))
            {
                m_lstFaderManager.Add(new FaderManager(CHAREA.COBRAInput, nChannel, m_lstFaderObj));
            }
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.AudioBus))
            {
                // Each bus channel gets FBS, fader, delay and sub-in fader managers. The FBS
                // manager receives the FBS channel, mode and control collections.
                m_lstFBSManager.Add(new FBSManager(nChannel, m_lstFBSChnlObj, m_lstFBSModeObj, m_lstFBSControlObj));
                m_lstFaderManager.Add(new FaderManager(CHAREA.AudioBus, nChannel, m_lstFaderObj));
                m_lstDelayManager.Add(new DelayManager(CHAREA.AudioBus, nChannel, m_lstDelayObj));
                m_lstSubInFaderManager.Add(new SubInFaderManager(nChannel, m_lstSubInFaderObj));
            }
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.ExtInBus))
            {
                m_lstFaderManager.Add(new FaderManager(CHAREA.ExtInBus, nChannel, m_lstFaderObj));
            }
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.CobraBus))
            {
                m_lstFaderManager.Add(new FaderManager(CHAREA.CobraBus, nChannel, m_lstFaderObj));
            }
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.Output))
            {
                // Each output channel gets EQ, compressor, fader, delay and mute managers. Output
                // compressors go into the separate output list.
                m_lstEQManager.Add(new EQManager(CHAREA.Output, nChannel, m_lstEQChnlObj));
                m_lstOutputCompLevelerManager.Add(new CompLevelerManager(CHAREA.Output, nChannel, m_lstCompLevelerObj));
                m_lstFaderManager.Add(new FaderManager(CHAREA.Output, nChannel, m_lstFaderObj));
                m_lstDelayManager.Add(new DelayManager(CHAREA.Output, nChannel, m_lstDelayObj));
                m_lstMuteManager.Add(new MuteManager(CHAREA.Output, nChannel, m_lstMuteObj));
            }
            foreach (int nChannel in DataConst.MaxChannelEnumeration(CHAREA.COBRAOutput))
            {
                m_lstFaderManager.Add(new FaderManager(CHAREA.COBRAOutput, nChannel, m_lstFaderObj));
                m_lstMuteManager.Add(new MuteManager(CHAREA.COBRAOutput, nChannel, m_lstMuteObj));
            }
            foreach (BOXTYPE nBoxType in DataConst.XoverBoxEnumeration())
            {
                // Crossover and crossover-delay managers are created per crossover box type, not
                // per channel. All of them share the single crossover collection.
                m_lstXoverManager.Add(new XoverManager(nBoxType, m_lstXoverChnlObj));
                m_lstXoverDelayManager.Add(new XoverDelayManager(nBoxType, m_lstXoverChnlObj));
            }

            // MainViewマネージャリスト作成
            foreach (MatrixManager matrixmanager in m_lstMatrixManager)
            {
                // The main-view list ends up holding only the two matrix managers.
                m_lstMainViewManager.Add(matrixmanager);
            }

            // WindowManagerリスト作成
            foreach (FaderManager faderManager in m_lstFaderManager)
            {
                // The order of registration fixes the order in which Close detaches managers:
                // per-channel managers first, then the single all-channel managers.
                m_lstWindowManager.Add(faderManager);
            }
            foreach (FaderAllManager faderAllManager in m_lstFaderAllManager)
            {
                m_lstWindowManager.Add(faderAllManager);
            }
            foreach (EQManager eqManager in m_lstEQManager)
            {
                m_lstWindowManager.Add(eqManager);
            }
            foreach (FBSManager fbsManager in m_lstFBSManager)
            {
                m_lstWindowManager.Add(fbsManager);
            }
            foreach (XoverManager xoverManager in m_lstXoverManager)
            {
                m_lstWindowManager.Add(xoverManager);
            }
            foreach (XoverDelayManager xoverDelayManager in m_lstXoverDelayManager)
            {
                m_lstWindowManager.Add(xoverDelayManager);
            }
            foreach (CompLevelerManager compLevelerManager in m_lstInputCompLevelerManager)
            {
                m_lstWindowManager.Add(compLevelerManager);
            }
            foreach (CompLevelerManager compLevelerManager in m_lstOutputCompLevelerManager)
            {
                m_lstWindowManager.Add(compLevelerManager);
            }
            foreach (AutomixManager automixManager in m_lstAutomixManager)
            {
                m_lstWindowManager.Add(automixManager);
            }
            foreach (AudioModuleManager audioModuleManager in m_lstAudioModuleManager)
            {
                m_lstWindowManager.Add(audioModuleManager);
            }
            foreach (TrimManager trimManager in m_lstTrimManager)
            {
                m_lstWindowManager.Add(trimManager);
            }
            foreach (DelayManager delayManager in m_lstDelayManager)
            {
                m_lstWindowManager.Add(delayManager);
            }
            foreach (DelayAllManager delayAllManager in m_lstDelayAllManager)
            {
                m_lstWindowManager.Add(delayAllManager);
            }
            foreach (SubInFaderManager subInFaderManager in m_lstSubInFaderManager)
            {
                m_lstWindowManager.Add(subInFaderManager);
            }
            foreach (SelectorManager selectorManager in m_lstSelectorManager)
            {
                m_lstWindowManager.Add(selectorManager);
            }
            foreach (MuteManager muteManager in m_lstMuteManager)
            {
                m_lstWindowManager.Add(muteManager);
            }
            foreach (MuteAllManager muteAllManager in m_lstMuteAllManager)
            {
                m_lstWindowManager.Add(muteAllManager);
            }
            
            // The single all-channel managers are appended after the per-channel lists. The
            // box-button manager is not added, so Close never detaches it.
            m_lstWindowManager.Add(m_manTrimAllManager);
            m_lstWindowManager.Add(m_manInputCompAllManager);
            m_lstWindowManager.Add(m_manOutputCompAllManager);
            m_lstWindowManager.Add(m_manInputLevelerAllManager);
            m_lstWindowManager.Add(m_manGateAllManager);
            m_lstWindowManager.Add(m_manNOMAllManager);
            m_lstWindowManager.Add(m_manDuckerAllManager);
            foreach (LevelMonitorAllManager levelMontiorManager in m_lstLevelMonitorAllManager)
            {
                m_lstWindowManager.Add(levelMontiorManager);
            }
            foreach (ContactMonitorManager contactMonitorManager in m_lstContactMonitorManager)
            {
                m_lstWindowManager.Add(contactMonitorManager);
            }

            return true;
        }

        /// <summary>
        /// 終了のデータ処理を行う
        /// </summary>
        public void Close()
        {
            // Update registrations are cleared first, then every window manager is detached, then
            // the config, static, param and dynamic databases are deleted and box-protection
            // bindings for the unit are removed. The null checks let Close run before Initialize,
            // but the database deletions run in every case.
            if (m_lstSQLRowUpdate != null)
            {
                m_lstSQLRowUpdate.Clear();
            }
            if (m_lstWindowManager != null)
            {
                foreach (IWindowManager wm in m_lstWindowManager)
                {
                    wm.Detach();
                }
                this.m_lstWindowManager.Clear();
            }
            DataConfig.GetDB(this.UnitID).Delete();
            DataStatic.GetDB(this.UnitID).Delete();
            DataParam.GetDB(this.UnitID).Delete();
            DataDynamic.GetDB(this.UnitID).Delete();
            BoxProtectionManager.RemoveAllBinding(UnitID);
        } 

        /// <summary>
        /// 設定情報をファイルまたはＵＳＢから読み込みする
        /// </summary>
        /// <param name="ms">ファイルストリーム</param>
        public void Load(Stream ms, uint nFileVersion)
        {
            // The stream layout is a 32-bit unit ID followed by the config, static and param
            // blocks, in the same order Save writes them. The ID read here replaces this unit's
            // ID, and then the three databases for that ID are deleted and reloaded from the
            // current stream position. The dynamic database is left alone.
            BinaryReader br = new BinaryReader(ms);
            this.UnitID = (UnitIDType)br.ReadInt32();
            DataConfig.GetDB(this.UnitID).Delete();
            DataStatic.GetDB(this.UnitID).Delete();
            DataParam.GetDB(this.UnitID).Delete();
            DataConfig.GetDB(this.UnitID).Load(ms, nFileVersion);
            DataStatic.GetDB(this.UnitID).Load(ms, nFileVersion);
            DataParam.GetDB(this.UnitID).Load(ms, nFileVersion);
        }

        /// <summary>
        /// 設定情報をファイルから読み込む
        /// </summary>
        /// <param name="ms">ファイルストリーム</param>
        /// <param name="nDstIDType">読み込んだ後、ユニットＩＤは指定のユニットＩＤに変更する</param>
        public void Import(Stream ms, uint nFileVersion, UnitIDType nDstIDType)
        {
            BinaryReader br = new BinaryReader(ms);
            // The stored ID is read only to move the stream past it; the next line replaces it
            // with nDstIDType. The file's data therefore lands in the destination unit's
            // databases. For example, a file saved by unit 1 and imported with destination 2
            // clears and refills unit 2's config, static and param databases.
            this.UnitID = (UnitIDType)br.ReadInt32();
            this.UnitID = nDstIDType;
            DataConfig.GetDB(this.UnitID).Delete();
            DataStatic.GetDB(this.UnitID).Delete();
            DataParam.GetDB(this.UnitID).Delete();
            DataConfig.GetDB(this.UnitID).Import(ms, nFileVersion);
            DataStatic.GetDB(this.UnitID).Import(ms, nFileVersion);
            DataParam.GetDB(this.UnitID).Import(ms, nFileVersion);
        }

        /// <summary>
        /// 設定情報をファイルもしくはＵＳＢに保存する
        /// </summary>
        /// <param name="ms">ファイルストリーム</param>
        public void Save(Stream ms, uint nFileVersion)
        {
            // Writes the ID as a 4-byte integer and then the three databases in the order that
            // Load and Import expect to read them.
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(Convert.ToInt32(this.UnitID));
            DataConfig.GetDB(this.UnitID).Save(ms, nFileVersion);
            DataStatic.GetDB(this.UnitID).Save(ms, nFileVersion);
            DataParam.GetDB(this.UnitID).Save(ms, nFileVersion);
        }

        /// <summary>
        /// 動作データをファイルに作成する
        /// </summary>
        /// <param name="sFilePath">ファイルパス</param>
        public void ExtractToDB(string sFilePath)
        {
            // The profile section is named after the executable file name without its extension.
            // USELOCALDB defaults to 0 and only the value 1 enables extraction; with any other
            // value sOutputPath stays null and nothing is written.
            string FileName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
            UInt32 useLocal = ProfileHelper.GetProfileUInt(FileName, "DEBUG", "USELOCALDB", 0x00);
            string sOutputPath = null;
            if (useLocal == 1)
            {
                try
                {
                    // フォルダは存在しているか確認して、無い場合は作っておく
                    sOutputPath = string.Format(@"{0}\{1}\{2}\", Path.GetDirectoryName(sFilePath), Path.GetFileNameWithoutExtension(sFilePath), this.UnitID);
                    if (!Directory.Exists(sOutputPath))
                    {
                        Directory.CreateDirectory(sOutputPath);
                    }
                }
                catch (Exception)
                {
                }
            }
            // sOutputPath stays null when the flag is off or when building the path throws. If
            // only the directory creation fails, the path is still set and the writes below are
            // attempted. Each write has its own catch, so one failure does not stop the others.
            if (sOutputPath != null)
            {
                try
                {
                    DataConfig.GetDB(this.UnitID).SaveToFile(sOutputPath + @"config.db", LANVEMEXDocument.GetDocument().FileVersion);
                }
                catch (Exception)
                {
                }

                try
                {
                    DataStatic.GetDB(this.UnitID).SaveToFile(sOutputPath + @"static.db", LANVEMEXDocument.GetDocument().FileVersion);
                }
                catch (Exception)
                {
                }

                // One file per memory number, for example memory 3 goes to preset3.db. The param
                // database's SaveToFile takes the memory number here instead of the file version.
                foreach (int nMemory in DataConst.MemoryEnumeration())
                {
                    try
                    {
                        DataParam.GetDB(this.UnitID).SaveToFile(nMemory, sOutputPath + @"preset" + nMemory + @".db");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 指定エリアの設定チャンネル数を得る
        /// </summary>
        /// <param name="nChArea"></param>
        /// <returns></returns>
        public int GetChannelNum(CHAREA nChArea)
        {
            // Returns the count stored in the configuration database for the area, not the number
            // of managers, which follows the maximum channel count.
            DataConfig dbConfig = DataConfig.GetDB(this.UnitID);
            return dbConfig.GetChannelNum(nChArea);
        }

        /// <summary>
        /// ボックス種別にEQチャンネルオブジェクトの取得
        /// </summary>
        /// <param name="nBoxType"></param>
        public List<EQCtrlLogic.EQChnlObj> GetEQChnlObj(BOXTYPE nBoxType)
        {
            // Depends on Initialize having created the EQ collection; before that the field is
            // null.
            return m_lstEQChnlObj.QueryEQChnlList(nBoxType);
        }

        /// <summary>
        /// ボックス種別にXOVERチャンネルオブジェクトの取得
        /// </summary>
        /// <param name="nBoxType"></param>
        public List<EQCtrlLogic.XoverChnlObj> GetXoverChnlObj(BOXTYPE nBoxType)
        {
            return m_lstXoverChnlObj.QueryEQChnlList(nBoxType);
        }

        /// <summary>
        /// XOVERチャンネルのボックス種別の取得
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        public BOXTYPE GetXoverBoxType(int nChannel)
        {
            // Looks up the crossover object for the given output channel and returns its box type,
            // or NONE when the channel has no crossover object.
            EQCtrlLogic.EQChnlObj eqchobj = m_lstXoverChnlObj.QueryEQChnlObj(CHAREA.Output, nChannel);
            if( eqchobj != null )
            {
                return eqchobj.BoxType;
            }
            return BOXTYPE.NONE;
        }

        /// <summary>
        /// ボックス種別にXOVERチャンネルオブジェクトの取得
        /// </summary>
        /// <param name="nBoxType"></param>
        public EQCtrlLogic.XoverChnlObj GetXoverChnlObj(BOXTYPE nBoxType, int nConbinationNo)
        {
            // nConbinationNo is a zero-based index into the list for that box type, as returned by
            // GetXoverCombinationNo. An index outside the list makes the List indexer throw
            // ArgumentOutOfRangeException.
            List<EQCtrlLogic.XoverChnlObj> lst = this.GetXoverChnlObj(nBoxType);

            EQCtrlLogic.EQChnlObj objEQChnl = lst[nConbinationNo];
            if (objEQChnl != null)
            {
                return objEQChnl as EQCtrlLogic.XoverChnlObj;
            }
            return null;
        }
        /// <summary>
        /// ボックス種別にXOVERチャンネルオブジェクトの組合わせ番号を得る
        /// </summary>
        /// <param name="nBoxType"></param>
        /// <returns></returns>
        public int GetXoverCombinationNo(BOXTYPE nBoxType, int nChannel)
        {
            // Returns the zero-based position, within the list for the box type, of the crossover
            // object registered for the output channel. It returns -1 when the channel has no
            // object or its object is not in that list. Example: with objects for channels 3, 5
            // and 7 in the list, channel 5 gives 1 and channel 4 gives -1.
            List<EQCtrlLogic.XoverChnlObj> lst = GetXoverChnlObj(nBoxType);
            int nCount = lst.Count;

            EQCtrlLogic.EQChnlObj objEQChnl = m_lstXoverChnlObj.QueryEQChnlObj(CHAREA.Output, nChannel);

            if (objEQChnl != null)
            {
                // 探す
                int nIndex = 0;
                foreach (EQCtrlLogic.EQChnlObj obj in lst)
                {
                    if (obj == objEQChnl)
                        return nIndex;
                    nIndex += 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// 更新可能に設定する
        /// </summary>
        public void EnableSQLRowUpdate()
        {
            foreach (ISQLRowUpdate sqlrowupdate in m_lstSQLRowUpdate)
            {
                // Only enabling needs the unit ID; DisableSQLRowUpdate calls each collection
                // without arguments.
                sqlrowupdate.EnableUpdate(this.UnitID);
            }
        }

        /// <summary>
        /// 更新不可能に設定する
        /// </summary>
        public void DisableSQLRowUpdate()
        {
            foreach (ISQLRowUpdate sqlrowupdate in m_lstSQLRowUpdate)
            {
                sqlrowupdate.DisableUpdate();
            }
        }
        #endregion

        #region 5.11. フィールド変更による処理
        /// <summary>
        /// フィールド変更によるスロットの設定を行う
        /// </summary>
        /// <param name="nUnitID"></param>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        private void NewSlot(UnitIDType nUnitID, CHAREA nChArea, int nChannel)
        {
            // Only the Input area has slot parameters; other areas are ignored. The slot number
            // comes from the stored configuration, so the result depends on which channel mapping
            // DataConfig holds at the time of the call. Unassigned channels are skipped.
            if (nChArea == CHAREA.Input)
            {
                PhysicalNo nSlotNo = DataConfig.GetDB(nUnitID).GetSlotNo(CHAREA.Input, nChannel);
                if (nSlotNo != PhysicalNo.NoAssign)
                {
                    LANVEMEXCard nCardType = DataConfig.GetDB(nUnitID).GetLANVEMEXCard(nSlotNo);
                    DataParam.GetDB(nUnitID).NewSlot(nSlotNo, nCardType);
                }
            }
        }

        /// <summary>
        /// フィールド変更による変更可能なパラメーターの再設定を行う
        /// </summary>
        /// <param name="nUnitID"></param>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        private void FreeSlot(UnitIDType nUnitID, CHAREA nChArea, int nChannel)
        {
            // Mirror of NewSlot: it frees the parameters of the slot that the stored configuration
            // currently maps to the input channel, so it must run while the old mapping is still
            // stored.
            if (nChArea == CHAREA.Input)
            {
                PhysicalNo nSlotNo = DataConfig.GetDB(nUnitID).GetSlotNo(CHAREA.Input, nChannel);
                if (nSlotNo != PhysicalNo.NoAssign)
                {
                    DataParam.GetDB(nUnitID).FreeSlot(nSlotNo);
                }
            }
        }

        /// <summary>
        /// チャンネル情報の変更通知
        /// </summary>
        /// <param name="dtUpdate"></param>
        public void OnChannelInfoChanged(DateTime dtUpdate)
        {
            // The param database receives the change timestamp; the dynamic database is only told
            // that a change happened.
            DataParam.GetDB(this.UnitID).ChannelInfoChanged(dtUpdate);
            DataDynamic.GetDB(this.UnitID).ChannelInfoChanged();
        }
        #endregion

        #region 5.12. ユニットコンフィグレーション（装着アナログボード設定）
        /// <summary>
        /// フィールド変更によるチャンネル情報変更を反映する
        /// </summary>
        /// <param name="ucp"></param>
        public void ApplyPhysicalInfo(UnitConfigParam ucp)
        {
            // コンフィグデータベース　→　スロットにカードがあって、放す可能性がチェック
            Dictionary<PhysicalNo, LANVEMEXCard> dic = ucp.PhysicalInfo;
            // Runs in three stages: free the parameters of slots whose card changed, store the new
            // physical info (resetting Cobra bundle numbers of slots that lose their card), then
            // create parameters for changed slots that now hold a card. Indexing dic with every
            // stored slot throws KeyNotFoundException if the new info lacks a slot.
            Dictionary<PhysicalNo, LANVEMEXCard> dicOri = DataConfig.GetDB(ucp.UnitID).GetPhysicalInfo();

            List<PhysicalNo> lstChange = new List<PhysicalNo>();
            foreach (PhysicalNo nPhysicalNo in dicOri.Keys)
            {
                LANVEMEXCard nOriCardType = dicOri[nPhysicalNo];
                LANVEMEXCard nCardType = dic[nPhysicalNo];
                if (nCardType != nOriCardType)
                {
                    DataParam.GetDB(ucp.UnitID).FreeSlot(nPhysicalNo);
                    // Changed slots are remembered for the last stage. A card-to-Blank change is
                    // freed here and not re-created; a Blank-to-card or card-to-card change is
                    // freed here and re-created after the new info is stored.
                    lstChange.Add(nPhysicalNo);
                }
            }

            // 設定
            if (ucp.PhysicalInfo.Count > 0)
            {
                // When the new info is empty this block is skipped, so the stored physical info
                // and bundle numbers stay unchanged.
                bool bChange = false;
                Dictionary<PhysicalNo, int> dicBundle = DataStatic.GetDB(ucp.UnitID).GetCobraBundleNo();
                foreach (PhysicalNo nPhysicalNo in DataConst.PhysicalEnumeration())
                {
                    // The stored card is read before SetPhysicalInfo below. A slot that held a
                    // card and is now missing from the new info or Blank gets its bundle number
                    // reset to 0.
                    if (DataConfig.GetDB(this.UnitID).GetLANVEMEXCard(nPhysicalNo) != LANVEMEXCard.Blank)
                    {
                        if (!ucp.PhysicalInfo.ContainsKey(nPhysicalNo) ||
                                    ucp.PhysicalInfo[nPhysicalNo] == LANVEMEXCard.Blank)
                        {
                                if (dicBundle.ContainsKey(nPhysicalNo))
                                {
                                    dicBundle[nPhysicalNo] = 0;
                                    bChange = true;
                                }
                        }
                    }
                }
                if (bChange)
                {
                    // The bundle table is written back at most once, and only when at least one
                    // slot was reset.
                    DataStatic.GetDB(ucp.UnitID).SetCobraBundleNo(dicBundle);
                }

                DataConfig.GetDB(ucp.UnitID).SetPhysicalInfo(ucp.PhysicalInfo);
            }
            foreach (PhysicalNo nPhysicalNo in lstChange)
            {
                LANVEMEXCard nCardType = dic[nPhysicalNo];
                if (nCardType != LANVEMEXCard.Blank)
                {
                    // Slot parameters are created only after the new physical info is stored.
                    // Slots that became Blank get no new parameters.
                    DataParam.GetDB(ucp.UnitID).NewSlot(nPhysicalNo, nCardType);
                }
            }
        }
        #endregion

        #region 5.13. ユニットコンフィグレーション（チャンネル情報設定）
        /// <summary>
        /// フィールド変更によるチャンネル情報変更を反映する
        /// </summary>
        /// <param name="ucp"></param>
        public void ApplyChannelInfo(UnitConfigParam ucp)
        {
            // Proceeds in passes: mark channels that disappear and reset their stereo and filter
            // settings in ucp; free input slots for attributes whose area changed while the old
            // mapping is still stored; write ucp to the database; then create input slots under
            // the new mapping.
            ucp.NewChannelsList.Clear();
            ucp.FreeChannelsList.Clear();

            // false means the channel is only in the database, true means it is in the new
            // configuration. New entries overwrite old ones, so a channel present in both ends up
            // true. For example, database {Input 1, Input 3} with new {Input 1} leaves Input 3
            // false.
            Dictionary<ChannelAreaInfo, bool> dicExist = new Dictionary<ChannelAreaInfo, bool>();

            // データベースにあるすべての物理番号
            ChannelInfoCollection chinfoOri = DataConfig.GetDB(this.UnitID).GetChannelInfo();
            foreach (KeyValuePair<ChannelAttribute, ChannelInfo> kvp in chinfoOri)
            {
                ChannelAreaInfo chareainfoOri = ChannelAreaInfo.GetChannelAreaInfo(kvp.Value.ChArea, kvp.Value.Channel);
                if (chareainfoOri.ChArea != CHAREA.None)
                {
                    dicExist[chareainfoOri] = false;
                }
            }

            // コンフィグレーションにあるすべての物理番号
            foreach (KeyValuePair<ChannelAttribute, ChannelInfo> kvp in ucp.ChannelInfo)
            {
                ChannelAreaInfo chareainfo = ChannelAreaInfo.GetChannelAreaInfo(kvp.Value.ChArea, kvp.Value.Channel);
                if (chareainfo.ChArea != CHAREA.None)
                {
                    dicExist[chareainfo] = true;
                }
            }

            // 消えレる物理番号を以下の変数に入れて、フィールドのパラメーターを処理する
            foreach (KeyValuePair<ChannelAreaInfo, bool> kvp in dicExist)
            {
                if (!kvp.Value)
                {
                    // Each vanished channel is handled together with the next channel number as a
                    // pair. Example: if Input 5 disappears, protection and stereo linking are
                    // cleared for 5 and 6 and their filter counts are set to 0. ApplyFilterNumInfo
                    // then frees their filter boxes, because the stored count is above 0 and the
                    // new count is 0.
                    BoxProtectionManager.ClearProtection(ucp.UnitID, kvp.Key.ChArea, kvp.Key.Channel);
                    BoxProtectionManager.ClearProtection(ucp.UnitID, kvp.Key.ChArea, kvp.Key.Channel + 1);
                    // 消えレる物理番号の場合
                    ChannelAreaInfo chareainfoL = ChannelAreaInfo.GetChannelAreaInfo(kvp.Key.ChArea, kvp.Key.Channel);
                    ChannelAreaInfo chareainfoR = ChannelAreaInfo.GetChannelAreaInfo(kvp.Key.ChArea, kvp.Key.Channel + 1);

                    // コンフィグレーションをチャンネル情報を変更する
                    // モノラルチャンネル
                    ucp.StereoCfg[chareainfoL] = false;
                    // ステレオチャンネル
                    ucp.StereoCfg[chareainfoR] = false;

                    if ((kvp.Key.ChArea == CHAREA.Input || kvp.Key.ChArea == CHAREA.Output))
                    {
                        ucp.FilterNums[chareainfoL] = 0;
                        ucp.FilterNums[chareainfoR] = 0;
                    }
                }
            }

            // このループで、消えるスロットを処理する
            foreach (ChannelAttribute chkey in chinfoOri.Keys)
            {
                // Only attributes whose area changed are treated as moved. An attribute that keeps
                // its area but changes only its channel number fails the area test and gets no
                // slot change.
                if (chinfoOri.ContainsKey(chkey) && ucp.ChannelInfo.ContainsKey(chkey))
                {
                    ChannelInfo chinfoOriValue = chinfoOri[chkey];
                    ChannelInfo chinfoValue = ucp.ChannelInfo[chkey];
                    if (!chinfoValue.Equals(chinfoOriValue) && chinfoValue.ChArea != chinfoOriValue.ChArea)
                    {
                        if (chinfoOriValue.ChArea != CHAREA.None)
                        {
                            // 放すCHAREAが入力機器ならスロット情報を放して設定する
                            this.FreeSlot(ucp.UnitID, chinfoOriValue.ChArea, chinfoOriValue.Channel);
                            // The paired channel is freed as well, matching the channel and
                            // channel-plus-one handling of vanished channels above.
                            this.FreeSlot(ucp.UnitID, chinfoOriValue.ChArea, chinfoOriValue.Channel + 1);
                        }
                    }
                }
            }

            // コンフィグレーションをチャンネル情報をデータベースに入れる
            ucp.ApplyChannelInfo();

            // このループで、新規を処理する
            foreach (ChannelAttribute chkey in chinfoOri.Keys)
            {
                // Runs after ucp.ApplyChannelInfo, so NewSlot looks up the slot under the newly
                // stored mapping. This is the reverse of the free pass above.
                if (chinfoOri.ContainsKey(chkey) && ucp.ChannelInfo.ContainsKey(chkey))
                {
                    ChannelInfo chinfoOriValue = chinfoOri[chkey];
                    ChannelInfo chinfoValue = ucp.ChannelInfo[chkey];
                    if (!chinfoValue.Equals(chinfoOriValue) && chinfoValue.ChArea != chinfoOriValue.ChArea)
                    {
                        if (chinfoValue.ChArea != CHAREA.None)
                        {
                            // 新規CHAREAが入力機器ならスロット情報を作る
                            this.NewSlot(ucp.UnitID, chinfoValue.ChArea, chinfoValue.Channel);
                            this.NewSlot(ucp.UnitID, chinfoValue.ChArea, chinfoValue.Channel + 1);
                        }
                    }
                }
            }
        }
        #endregion

        #region 5.14. ユニットコンフィグレーション（ステレオ連動設定）
        /// <summary>
        /// フィールド変更によるステレオ連動設定変更を反映する
        /// </summary>
        /// <param name="ucp"></param>
        public void ApplyStereoCfg(UnitConfigParam ucp)
        {
            // 設定削除
            Dictionary<ChannelAreaInfo, bool> dicStereoCfg = DataConfig.GetDB(this.UnitID).GetStereoCfg(ChannelAreaInfo.ChannelAreaInfoEnumeration());

            // For each channel that changes from unlinked to linked, SetStereoLink is called on
            // the static database, and then both dictionaries are passed for the bulk update.
            // Changes to unlinked get no per-channel call. ucp.StereoCfg must contain every key of
            // the stored dictionary, or the indexer throws.
            DataStatic dsDB = DataStatic.GetDB(ucp.UnitID);
            if (dsDB != null)
            {
                foreach (ChannelAreaInfo chareainfo in dicStereoCfg.Keys)
                {
                    if (dicStereoCfg[chareainfo] != ucp.StereoCfg[chareainfo])
                    {
                        if (ucp.StereoCfg[chareainfo] == true)
                        {
                            dsDB.SetStereoLink(chareainfo.ChArea, chareainfo.Channel);
                        }
                    }
                }
                dsDB.SetStereoLink(ucp.StereoCfg, dicStereoCfg);
            }

            // The param database gets the same per-channel calls for newly linked channels, but no
            // bulk call.
            DataParam dpDB = DataParam.GetDB(ucp.UnitID);
            if (dpDB != null)
            {
                foreach (ChannelAreaInfo chareainfo in dicStereoCfg.Keys)
                {
                    if (dicStereoCfg[chareainfo] != ucp.StereoCfg[chareainfo])
                    {
                        if (ucp.StereoCfg[chareainfo] == true)
                        {
                            dpDB.SetStereoLink(chareainfo.ChArea, chareainfo.Channel);
                        }
                    }
                }
            }
            // The stereo settings from ucp are applied only after both databases have been updated
            // from the comparison against the stored state.
            ucp.ApplyStereoCfg();
        }
        #endregion

        #region 5.15. ユニットコンフィグレーション（バス構成設定）
        /// <summary>
        /// フィールド変更によるバス構成の変更を反映する
        /// </summary>
        /// <param name="ucp"></param>
        public void ApplyBusInfo(UnitConfigParam ucp)
        {
            // Bus configuration needs no database-side handling here; everything is delegated to
            // ucp.
            ucp.ApplyBusInfo();
        }
        #endregion

        #region 5.16. ユニットコンフィグレーション（フィルター段数設定）
        /// <summary>
        /// フィールド変更によるオブジェクトの作成を行う
        /// </summary>
        /// <param name="nChannel"></param>
        /// <param name="nBoxType"></param>
        private void CreateEQChnlObj(CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            // A null result from the factory leaves the collection unchanged, so a channel can end
            // up without an object of that box type.
            EQCtrlLogic.EQChnlObj objEQChnl = EQCtrlLogic.EQChnlObj.CreateEQChnlObj(this.UnitID, nChArea, nChannel, nBoxType);
            if (objEQChnl != null)
            {
                this.m_lstEQChnlObj.Add(objEQChnl);
            }
        }

        /// <summary>
        /// ヘルパー変数に従って、xover オブジェクトを作る
        /// </summary>
        private void CreateXoverChnlObj(int nChannel)
        {
            // The first crossover box type for which the factory returns an object wins and the
            // search stops. If every type yields null, a NONE object is created instead, and it is
            // added without a null check.
            EQCtrlLogic.XoverChnlObj objEQChnl = null;
            foreach (BOXTYPE type in DataConst.XoverBoxEnumeration())
            {
                objEQChnl = EQCtrlLogic.XoverChnlObj.CreateXoverChnlObj(this.UnitID, nChannel, type);
                if (objEQChnl != null)
                {
                    break;
                }
            }
            if (objEQChnl == null)
            {
                objEQChnl = EQCtrlLogic.XoverChnlObj.CreateXoverChnlObj(this.UnitID, nChannel, BOXTYPE.NONE);
            }
            this.m_lstXoverChnlObj.Add(objEQChnl);
        }
        /// <summary>
        /// Creates one crossover object per channel in the enumeration, in the enumeration's order.
        /// </summary>
        private void CreateXoverChnlObj(IEnumerable<int> enumChannel)
        {
            foreach (int nChannel in enumChannel)
            {
                CreateXoverChnlObj(nChannel);
            }
        }

        /// <summary>
        /// FBSBox オブジェクトを作成する
        /// </summary>
        /// <param name="nChannel"></param>
        private void CreateFBSChnlObj(int nChannel)
        {
            // A null result from the factory leaves the FBS collection unchanged.
            FBSCtrlLogic.FBSChnlObj objFBSChnl = FBSCtrlLogic.FBSChnlObj.CreateFBSChnlObj(this.UnitID, nChannel);
            if (objFBSChnl != null)
            {
                this.m_lstFBSChnlObj.Add(objFBSChnl);
            }
        }

        /// <summary>
        /// XOVER パラメータテーブルの項目を作る
        /// </summary>
        /// <param name="nUnitID"></param>
        public static XoverCombination[] CreateXoverCombination(UnitIDType nUnitID)
        {
            // Static: builds one combination entry per configured output channel, each tied to the
            // crossover gain/delay table. Example: output channels 1 to 4 give four entries
            // labelled "Channel 1" to "Channel 4".
            List<XoverCombination> lst = new List<XoverCombination>();
            string sTableName = DataParam.TableName.DBXoverGainDelay.ToString();
            XoverCombination xc = null;

            // 出力のＣＨ数だけ、
            foreach (int nChannel in DataConfig.GetDB(nUnitID).ChannelEnumeration(CHAREA.Output))
            {
                xc = new XoverCombination(sTableName, nUnitID, string.Format("Channel {0}", nChannel), nChannel);
                lst.Add(xc);
            }
            return lst.ToArray();
        }

        /// <summary>
        /// ＸＯＶＥＲ同士の変更前、XOVERパラメータ項目を作る前、すべてのXOVERパラメータを調べる
        /// </summary>
        /// <param name="xc"></param>
        /// <param name="drParam"></param>
        /// <returns></returns>
        public bool PreCreateXover(XoverCombination xc, System.Data.DataRow[] drParam, int nHPFNum, int nLPFNum)
        {
            return false;
        }

        /// <summary>
        /// XOVER パラメータテーブルの項目を作る
        /// </summary>
        /// <param name="drParam"></param>
        public void PostCreateXover(XoverCombination xc, System.Data.DataRow[] drParam, int nHPFNum, int nLPFNum, int nFilterNum)
        {
        }

        /// <summary>
        /// モノラルチャンネル個数変更を反映する前、
        /// </summary>
        private void RecreateEQBox()
        {
            // Objects flagged WatingDispose are collected first so that the collection is not
            // modified while it is being enumerated.
            List<EQCtrlLogic.EQChnlObj> lstRemove = new List<EQCtrlLogic.EQChnlObj>();
            foreach (EQCtrlLogic.EQChnlObj objEQChnl in this.m_lstEQChnlObj)
            {
                if (objEQChnl.WatingDispose)
                {
                    lstRemove.Add(objEQChnl);
                }
            }

            foreach (EQCtrlLogic.EQChnlObj objEQChnl in lstRemove)
            {
                objEQChnl.Close();
                objEQChnl.Recreate(this.UnitID);
                // The index is taken before Remove, so Insert puts the recreated object back in
                // the same position. For example, an object at index 4 is closed, recreated,
                // removed and inserted again at 4.
                int nIndex = this.m_lstEQChnlObj.IndexOf(objEQChnl);

                this.m_lstEQChnlObj.Remove(objEQChnl);
                this.m_lstEQChnlObj.Insert(nIndex, objEQChnl);
            }
        }

        /// <summary>
        /// 入力のフィルター段数設定による変更に従って、変更を行う
        /// </summary>
        /// <param name="ucp"></param>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        private bool ApplyInputFilterNumInfo(UnitConfigParam ucp, DataParam dbParam)
        {
            // Only changes between zero and a non-zero filter count produce actions. A change from
            // 4 to 8 stages does nothing here; the new count is still stored afterwards by
            // ApplyFilterNumInfo. ucp.FilterNums must contain every input key, or the indexer
            // throws.
            bool bChanged = false;

            // 変更する前の設定
            Dictionary<ChannelAreaInfo, int> dicChinfoOri = DataConfig.GetDB(this.UnitID).GetFilterNumInfo(ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.Input));

            foreach (ChannelAreaInfo chareainfo in dicChinfoOri.Keys)
            {
                if (ucp.FilterNums[chareainfo] == 0 && dicChinfoOri[chareainfo] > 0)
                {
                    dbParam.Free(chareainfo.ChArea, chareainfo.Channel, BOXTYPE.IN_FILTER);
                    m_dicFreeAction[chareainfo] = BOXTYPE.IN_FILTER;
                    bChanged = true;
                }
                else if (ucp.FilterNums[chareainfo] > 0 && dicChinfoOri[chareainfo] == 0)
                {
                    dbParam.NewFilter(chareainfo.Channel, BOXTYPE.IN_FILTER, ucp.FilterNums[chareainfo]);
                    m_dicNewAction[chareainfo] = BOXTYPE.IN_FILTER;
                    bChanged = true;
                }
            }

            return bChanged;
        }

        /// <summary>
        /// バスのフィルター段数設定による変更に従って、変更を行う
        /// </summary>
        /// <param name="ucp"></param>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        private bool ApplyBusFilterNumInfo(UnitConfigParam ucp, DataParam dbParam)
        {
            // All frees run in a first pass before any creation in a second pass. Each transition
            // touches both the bus filter rows and the FBS mode row of the channel.
            bool bChanged = false;

            // 変更する前の設定
            Dictionary<ChannelAreaInfo, int> dicChinfoOri = DataConfig.GetDB(this.UnitID).GetFilterNumInfo(ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.AudioBus));

            // まず外す
            foreach (ChannelAreaInfo chareainfo in dicChinfoOri.Keys)
            {
                if (ucp.FilterNums[chareainfo] == 0 && dicChinfoOri[chareainfo] > 0)
                {
                    // チャンネル情報の削除
                    dbParam.Free(chareainfo.ChArea, chareainfo.Channel, BOXTYPE.BUS_FBS);
                    dbParam.Free(chareainfo.Channel, DataParam.TableName.DBFBSMode);
                    m_dicFreeAction[chareainfo] = BOXTYPE.BUS_FBS;
                    bChanged = true;
                }
            }


            // 次決める
            foreach (ChannelAreaInfo chareainfo in dicChinfoOri.Keys)
            {
                if (ucp.FilterNums[chareainfo] > 0 && dicChinfoOri[chareainfo] == 0)
                {
                    // チャンネル情報の作成
                    dbParam.NewFilter(chareainfo.Channel, BOXTYPE.BUS_FBS, ucp.FilterNums[chareainfo]);
                    dbParam.New(chareainfo.Channel, DataParam.TableName.DBFBSMode);
                    // EQ情報の作成
                    m_dicNewAction[chareainfo] = BOXTYPE.BUS_FBS;
                    bChanged = true;
                }
            }

            return bChanged;
        }

        /// <summary>
        /// Through when the filter count is 0. Filter when the count is above 0 and the combination
        /// number is 0. Xover when both are above 0. GetOldConfig and GetNewConfig map counts to
        /// these values the same way.
        /// </summary>
        private enum OutputFilterConfig
        {
            Through = 0,
            Filter = 1,
            Xover = 2
        }

        /// <summary>
        /// 出力のフィルター段数設定による変更に従って、変更を行う
        /// </summary>
        /// <param name="ucp"></param>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        private bool ApplyOutputFilterNumInfo(UnitConfigParam ucp, DataParam dbParam)
        {
            // Each output channel is classified as Through, Filter or Xover before and after the
            // change. The boxes of the old configuration are freed, the boxes of the new one are
            // created or resized, and each action is recorded in the helper fields for
            // RecreateEQChnl. The method returns whether any filter box was freed, created or
            // resized.
            bool bChanged = false;

            XoverTemplate.LoadTemplate(ucp.XoverCombInfo);

            foreach (ChannelAreaInfo chareainfo in ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.Output))
            {
                // Set when crossover boxes are freed or created for this channel. It decides
                // whether the Xover-to-Xover path re-creates crossover rows and whether the
                // channel's filters are re-sorted.
                bool bNewXoverFreeBoxes = false;
                OutputFilterConfig oldConfig = GetOldConfig(chareainfo.Channel);
                OutputFilterConfig newConfig = GetNewConfig(chareainfo.Channel, ucp);

                int nNewFilterNum = NewFilterNum(chareainfo.Channel, ucp);
                int nOldFilterNum = OldFilterNum(chareainfo.Channel);

                // The crossover filter count is the new HPF count plus the LPF count; the
                // remaining filter stages become CMB filters.
                int nNewXoverFilterNum = NewXoverFilterNum(chareainfo.Channel, ucp);
                int nOldXoverFilterNum = OldXoverFilterNum(chareainfo.Channel);

                BOXTYPE nNewXoverBoxType = NewXoverBoxType(chareainfo.Channel, ucp);
                BOXTYPE nOldXoverBoxType = OldXoverBoxType(chareainfo.Channel);

                // The old combination number, box type and HPF/LPF counts come from the crossover
                // and EQ parameter tables, so they must be read before any Free call below removes
                // those rows.
                int nOldCombNum = OldCombinationNum(chareainfo.Channel);
                int nNewCombNum = NewCombinationNum(chareainfo.Channel, ucp);

                int nNewHPFNum = ucp.XoverCombInfo[chareainfo.Channel].HPFNum;
                int nOldHPFNum = OldHPFNum(chareainfo.Channel);
                int nNewLPFNum = ucp.XoverCombInfo[chareainfo.Channel].LPFNum;
                int nOldLPFNum = OldLPFNum(chareainfo.Channel);

                // 解放と削除======================
                if (oldConfig == OutputFilterConfig.Filter)   // Old
                {
                    if (newConfig != OutputFilterConfig.Filter)   // New
                    {
                        dbParam.Free(chareainfo.ChArea, chareainfo.Channel, BOXTYPE.NCM_FILTER);
                        m_dicFreeAction[chareainfo] = BOXTYPE.NCM_FILTER;
                        bChanged = true;
                    }
                }
                else if (oldConfig == OutputFilterConfig.Xover)   // Old
                {
                    if (newConfig != OutputFilterConfig.Xover)   // New
                    {
                        dbParam.Free(chareainfo.ChArea, chareainfo.Channel, BOXTYPE.CMB_FILTER);
                        m_dicFreeAction[chareainfo] = BOXTYPE.CMB_FILTER;
                        // XOVER ボックスの解放
                        dbParam.Free(chareainfo.ChArea, chareainfo.Channel, nOldXoverBoxType);
                        m_dicFreeXoverAction[chareainfo] = nOldXoverBoxType;
                        bChanged = true;

                        bNewXoverFreeBoxes = true;
                    }
                    else
                    {
                        // When the channel stays Xover, the old crossover box is freed if the box
                        // type, combination number, HPF count or LPF count differs. Example: old
                        // HPF 2/LPF 2 and new HPF 2/LPF 4 frees it, and it is re-created below.
                        bool bCanSort = false;
                        if (nOldXoverBoxType != nNewXoverBoxType)
                        {
                            bCanSort = true;
                        }
                        else if (nOldCombNum != nNewCombNum)// combinationNumが変わったら、一気に解放する　※（変わってない場合でも、中でHPF/LPF段を変更しているかが）
                        {
                            bCanSort = true;
                        }
                        else if (nOldHPFNum != nNewHPFNum)
                        {
                            bCanSort = true;
                        }
                        else if (nOldLPFNum != nNewLPFNum)
                        {
                            bCanSort = true;
                        }

                        if (bCanSort)
                        {
                            dbParam.Free(chareainfo.ChArea, chareainfo.Channel, nOldXoverBoxType);
                            m_dicFreeXoverAction[chareainfo] = nOldXoverBoxType;
                            bNewXoverFreeBoxes = true;
                        }
                    }
                }

                // 新規==================================
                if (newConfig == OutputFilterConfig.Filter)   // NEW
                {
                    if (oldConfig != OutputFilterConfig.Filter)   // OLD
                    {
                        dbParam.NewFilter(chareainfo.Channel, BOXTYPE.NCM_FILTER, nNewFilterNum - 0);
                        m_dicNewAction[chareainfo] = BOXTYPE.NCM_FILTER;
                        bChanged = true;
                    }
                    else if (nNewFilterNum != nOldFilterNum)  // Filter 段数以下の設定変更のみ（同一XOVER同士の変化も含める）
                    {
                        dbParam.ChangeFilter(chareainfo.Channel, BOXTYPE.NCM_FILTER, nOldFilterNum - 0, nNewFilterNum - 0);
                        m_dicChangeAction[chareainfo] = BOXTYPE.NCM_FILTER;
                        bChanged = true;
                    }
                }
                else if (newConfig == OutputFilterConfig.Xover)   // NEW
                {
                    if (oldConfig != OutputFilterConfig.Xover)   // OLD
                    {
                        // Entering Xover creates the crossover rows and a CMB box holding the
                        // remaining stages. Example: 8 stages with HPF 2 plus LPF 2 gives 4 CMB
                        // stages.
                        dbParam.NewXover(ucp.XoverCombInfo[chareainfo.Channel]);
                        m_dicNewXoverAction.Add(chareainfo.Channel);
                        dbParam.NewFilter(chareainfo.Channel, BOXTYPE.CMB_FILTER, nNewFilterNum - nNewXoverFilterNum);
                        m_dicNewAction[chareainfo] = BOXTYPE.CMB_FILTER;
                        bChanged = true;

                        bNewXoverFreeBoxes = true;
                    }
                    else  // XOVER 段数 以下の設定変更のみ（同一XOVER同士の変化も含める）
                    {
                        // Crossover rows are created again only when the free stage above released
                        // the old ones for this channel.
                        if (bNewXoverFreeBoxes)
                        {
                            dbParam.NewXover(ucp.XoverCombInfo[chareainfo.Channel]);
                            m_dicNewXoverAction.Add(chareainfo.Channel);
                            bChanged = true;
                            bNewXoverFreeBoxes = true;
                        }

                        // The CMB stage counts are compared. Example: old 8-(2+2)=4 against new
                        // 8-(2+4)=2 resizes the CMB box from 4 to 2 stages.
                        if ((nNewFilterNum - nNewXoverFilterNum) != (nOldFilterNum - nOldXoverFilterNum))
                        {
                            dbParam.ChangeFilter(chareainfo.Channel, BOXTYPE.CMB_FILTER, (nOldFilterNum - nOldXoverFilterNum), (nNewFilterNum - nNewXoverFilterNum));
                            m_dicChangeAction[chareainfo] = BOXTYPE.CMB_FILTER;
                            bChanged = true;
                            bNewXoverFreeBoxes = true;
                        }
                    }

                    // パラメーターテーブル再ソート
                    if (bNewXoverFreeBoxes)
                    {
                        // CHのSORT
                        if ((chareainfo.ChArea == CHAREA.Output))
                        {
                            // Only channels whose new configuration is Xover reach this sort. A
                            // channel leaving Xover sets the flag but is not sorted.
                            dbParam.SortFilter(chareainfo.Channel);
                        }
                    }
                }
            }

            return bChanged;
        }

        /// <summary>
        /// フィルター段数設定による変更に従って、変更を行う
        /// </summary>
        /// <param name="ucp"></param>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public void ApplyFilterNumInfo(UnitConfigParam ucp, DataParam dbParam)
        {
            // チャンネル情報変更を反映するときのヘルパー情報をクリアする
            m_dicNewAction.Clear();
            // The helper collections are cleared so that only this run's actions reach
            // RecreateEQChnl, which clears them again when it finishes.
            m_dicFreeAction.Clear();
            m_dicChangeAction.Clear();
            m_dicNewXoverAction.Clear();
            m_dicFreeXoverAction.Clear();

            //  入力のフィルター段数設定による変更に従って、変更を行う
            ApplyInputFilterNumInfo(ucp, dbParam);

            // バスのフィルター段数設定による変更に従って、変更を行う
            ApplyBusFilterNumInfo(ucp, dbParam);

            // 出力のフィルター段数設定による変更に従って、変更を行う
            ApplyOutputFilterNumInfo(ucp, dbParam);

            // The Old* helpers read the stored filter counts, so the new counts are written only
            // after all three apply steps. An empty FilterNums leaves the stored counts as they
            // were.
            if (ucp.FilterNums.Count > 0)
            {
                DataConfig.GetDB(this.UnitID).SetFilterNumInfo(ucp.FilterNums);
            }
        }
        #endregion

        #region 5.17. 変更を反映する
        /// <summary>
        /// モノラルチャンネルの、フィルター段数を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private int OldFilterNum(int nChannel)
        {
            // Reads the stored filter count of the output channel from the configuration database.
            // Before SetFilterNumInfo runs, this is the old value.
            return DataConfig.GetDB(this.UnitID).GetFilterNum(ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, nChannel));
        }

        /// <summary>
        /// モノラルチャンネルの、Xoverコンビネーション番号を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private int OldCombinationNum(int nChannel)
        {
            // Filtered by channel number only. It returns the first COMBINATIONNUM found, or 0
            // when the channel has no crossover row; GetOldConfig treats 0 as "not a crossover".
            Dictionary<string, object> wheredic = new Dictionary<string, object>();
            wheredic["CH"] = nChannel;

            string sTable = DataParam.TableName.DBXoverGainDelay.ToString();
            int[] arr = DataParam.GetDB(this.UnitID).GetInt32Value(sTable, "COMBINATIONNUM", wheredic);
            if (arr.Length > 0)
            {
                return arr[0];
            }

            return 0;
        }

        /// <summary>
        /// モノラルチャンネルの、Xoverボックスタイプを得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private BOXTYPE OldXoverBoxType(int nChannel)
        {
            // The keys of selectdic name the columns to fetch. The box type is taken from the
            // first EQ row of the output channel that has a positive combination number, or NONE
            // when there is no such row.
            Dictionary<string, object> wheredic = new Dictionary<string, object>();
            wheredic["CHAREA"] = CHAREA.Output;
            wheredic["CH"] = nChannel;

            Dictionary<string, object> selectdic = new Dictionary<string, object>();
            selectdic["BOXNO"] = Convert.ToInt32(BOXTYPE.NONE);
            selectdic["COMBINATIONNUM"] = 0;

            string sTable = DataParam.TableName.DBEQ.ToString();
            DataTable dt = DataParam.GetDB(this.UnitID).GetSelectedValues(sTable, selectdic, wheredic);
            if (dt != null)
            {
                string sCondition = "COMBINATIONNUM > 0";
                DataRow[] rows = dt.Select(sCondition);
                if (rows.Length > 0)
                {
                    return (BOXTYPE)Convert.ToInt32(rows[0]["BOXNO"]);
                }
            }
            return BOXTYPE.NONE;
        }

        /// <summary>
        /// モノラルチャンネルの、Xoverフィルター段数を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private int OldXoverFilterNum(int nChannel)
        {
            // Counts the EQ rows of the output channel that belong to a crossover, that is, rows
            // with a positive combination number.
            Dictionary<string, object> wheredic = new Dictionary<string, object>();
            wheredic["CHAREA"] = CHAREA.Output;
            wheredic["CH"] = nChannel;

            Dictionary<string, object> selectdic = new Dictionary<string, object>();
            selectdic["COMBINATIONNUM"] = 0;

            string sTable = DataParam.TableName.DBEQ.ToString();
            DataTable dt = DataParam.GetDB(this.UnitID).GetSelectedValues(sTable, selectdic, wheredic);
            if (dt != null)
            {
                string sCondition = "COMBINATIONNUM > 0";
                DataRow[] rows = dt.Select(sCondition);
                return rows.Length;
            }
            return 0;
        }

        /// <summary>
        /// モノラルチャンネルの、Xover-HPFフィルター段数を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private int OldHPFNum(int nChannel)
        {
            Dictionary<string, object> wheredic = new Dictionary<string, object>();
            wheredic["CHAREA"] = CHAREA.Output;
            wheredic["CH"] = nChannel;

            Dictionary<string, object> selectdic = new Dictionary<string, object>();
            selectdic["COMBINATIONNUM"] = 0;
            selectdic["EORDER"] = 0;

            string sTable = DataParam.TableName.DBEQ.ToString();
            DataTable dt = DataParam.GetDB(this.UnitID).GetSelectedValues(sTable, selectdic, wheredic);
            if (dt != null)
            {
                // EORDER values 0 and 1 in each group of four count as HPF. Example: crossover
                // rows with EORDER 0 to 7 give an HPF count of 4 (orders 0, 1, 4 and 5).
                string sCondition = "COMBINATIONNUM > 0 AND (EORDER % 4) < 2";
                DataRow[] rows = dt.Select(sCondition);
                return rows.Length;
            }
            return 0;
        }

        /// <summary>
        /// モノラルチャンネルの、Xover-LPFフィルター段数を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <returns></returns>
        private int OldLPFNum(int nChannel)
        {
            Dictionary<string, object> wheredic = new Dictionary<string, object>();
            wheredic["CHAREA"] = CHAREA.Output;
            wheredic["CH"] = nChannel;

            Dictionary<string, object> selectdic = new Dictionary<string, object>();
            selectdic["COMBINATIONNUM"] = 0;
            selectdic["EORDER"] = 0;

            string sTable = DataParam.TableName.DBEQ.ToString();
            DataTable dt = DataParam.GetDB(this.UnitID).GetSelectedValues(sTable, selectdic, wheredic);
            if (dt != null)
            {
                // The complement of OldHPFNum: EORDER values 2 and 3 in each group of four. Orders
                // 0 to 7 give an LPF count of 4 (orders 2, 3, 6 and 7).
                string sCondition = "COMBINATIONNUM > 0 AND (EORDER % 4) >= 2";
                DataRow[] rows = dt.Select(sCondition);
                return rows.Length;
            }
            return 0;
        }

        /// <summary>
        /// モノラルチャンネルの、フィルター段数を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <param name="ucp"></param>
        /// <returns></returns>
        private int NewFilterNum(int nChannel, UnitConfigParam ucp)
        {
            // Reads the requested count from ucp. A missing key throws KeyNotFoundException.
            return ucp.FilterNums[ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, nChannel)];
        }

        /// <summary>
        /// モノラルチャンネルの、Xoverフィルター段数を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <param name="ucp"></param>
        /// <returns></returns>
        private int NewXoverFilterNum(int nChannel, UnitConfigParam ucp)
        {
            XoverCombination xc = ucp.XoverCombInfo[nChannel];
            return xc.HPFNum + xc.LPFNum;
        }

        /// <summary>
        /// モノラルチャンネルの、Xoverコンビネーション番号を得る
        /// </summary>
        /// <param name="nChannel"></param>
        /// <param name="ucp"></param>
        /// <returns></returns>
        private int NewCombinationNum(int nChannel, UnitConfigParam ucp)
        {
            return ucp.XoverCombInfo[nChannel].CombinationNum;
        }

        private BOXTYPE NewXoverBoxType(int nChannel, UnitConfigParam ucp)
        {
            return ucp.XoverCombInfo[nChannel].BoxType;
        }

        /// <summary>
        /// Example: a stored count of 6 with combination number 2 gives Xover; 6 with combination
        /// number 0 gives Filter; a count of 0 gives Through whatever the combination number is.
        /// </summary>
        private OutputFilterConfig GetOldConfig(int nChannel)
        {
            int nFilterNum = OldFilterNum(nChannel);
            if (nFilterNum > 0)
            {
                int nCombinationNum = OldCombinationNum(nChannel);
                if (nCombinationNum > 0)
                {
                    return OutputFilterConfig.Xover;
                }
                else
                {
                    return OutputFilterConfig.Filter;
                }
            }
            return OutputFilterConfig.Through;
        }

        /// <summary>
        /// Same rules as GetOldConfig, but applied to the requested filter count and combination
        /// number in ucp.
        /// </summary>
        private OutputFilterConfig GetNewConfig(int nChannel, UnitConfigParam ucp)
        {
            int nFilterNum = NewFilterNum(nChannel, ucp);
            if (nFilterNum > 0)
            {
                int nCombinationNum = NewCombinationNum(nChannel, ucp);
                if (nCombinationNum > 0)
                {
                    return OutputFilterConfig.Xover;
                }
                else
                {
                    return OutputFilterConfig.Filter;
                }
            }
            return OutputFilterConfig.Through;
        }
        #endregion

        #region 5.24. DB取得データ処理
        /// <summary>
        /// ユニットの名前を得る
        /// </summary>
        /// <returns></returns>
        public string GetUnitName()
        {
            // Read straight from the static database; nothing is cached here.
            return DataStatic.GetDB(this.UnitID).GetUnitName();
        }

        /// <summary>
        /// ユニットの名前を設定する
        /// </summary>
        /// <param name="sUnitName"></param>
        public void SetUnitName(string sUnitName)
        {
            DataStatic.GetDB(this.UnitID).SetUnitName(sUnitName);
            // The document is marked modified after the name is stored, so the change counts as
            // unsaved.
            LANVEMEXDocument.GetDocument().IsModified = true;
        }
        #endregion

        #region 5.23. DB取得データ処理
        /// <summary>
        /// ネイムブロック/チェンジブロックセーフ
        /// チャンネル名設定
        /// </summary>
        /// <param name="aryChArea"></param>
        /// <returns></returns>
        private IEnumerable<ChannelAreaInfo> ChannelAreaInfoEnumeration(CHAREA[] aryChArea)
        {
            // An iterator: the configuration database is fetched when enumeration starts, not when
            // the method is called. It yields every configured channel of the first area, then the
            // next area, in array order.
            DataConfig dbConfig = DataConfig.GetDB(this.UnitID);

            foreach (CHAREA ch in aryChArea)
            {
                foreach (int nChannel in dbConfig.ChannelEnumeration(ch))
                {
                    yield return ChannelAreaInfo.GetChannelAreaInfo(ch, nChannel);
                }
            }
        }

        /// <summary>
        /// ネイムブロック設定
        /// チャンネル名取得
        /// </summary>
        /// <returns></returns>
        public Dictionary<ChannelAreaInfo, string> GetNames()
        {
            // Names are gathered for seven areas in this order. Only configured channels are
            // included.
            CHAREA[] aryChArea = { CHAREA.Input, CHAREA.AudioBus, CHAREA.COBRAInput, CHAREA.ExtInBus, CHAREA.CobraBus, CHAREA.Output, CHAREA.COBRAOutput };
            return DataStatic.GetDB(this.UnitID).GetNames(ChannelAreaInfoEnumeration(aryChArea));
        }

        /// <summary>
        /// ネイムブロック設定
        /// チャンネル名設定
        /// </summary>
        /// <param name="dicNames"></param>
        public void SetNames(Dictionary<ChannelAreaInfo, string> dicNames)
        {
            DataStatic.GetDB(this.UnitID).SetNames(dicNames);
            LANVEMEXDocument.GetDocument().IsModified = true;
        }

        /// <summary>
        /// 変更セーフ設定/チャンネルのセーフ情報を取得
        /// </summary>
        /// <returns></returns>
        public Dictionary<ChannelAreaInfo, ChangeSafeGroup> GetChangeSafeCh()
        {
            // Uses the same seven areas as GetNames, so the two dictionaries cover the same
            // channels.
            CHAREA[] aryChArea = { CHAREA.Input, CHAREA.AudioBus, CHAREA.COBRAInput, CHAREA.ExtInBus, CHAREA.CobraBus, CHAREA.Output, CHAREA.COBRAOutput };
            return DataStatic.GetDB(this.UnitID).GetChangeSafeCh(ChannelAreaInfoEnumeration(aryChArea));
        }

        /// <summary>
        /// 変更セーフ設定/チャンネルのセーフ情報を設定
        /// </summary>
        /// <returns></returns>
        public void SetChangeSafeCh(Dictionary<ChannelAreaInfo, ChangeSafeGroup> dicChangeSafeCh)
        {
            DataStatic.GetDB(this.UnitID).SetChangeSafeCh(dicChangeSafeCh);
            LANVEMEXDocument.GetDocument().IsModified = true;
        }
        #endregion

        #region 5. EQCHの再構成
        /// <summary>
        /// Replays the actions recorded by ApplyFilterNumInfo in a fixed order: free EQ/FBS
        /// objects, replace freed crossovers with NONE objects, rebuild crossovers, create new
        /// boxes, reload resized boxes, recreate flagged boxes, then clear the helpers. Freeing
        /// comes first so a box freed and requested again in the same run is rebuilt from scratch.
        /// </summary>
        public void RecreateEQChnl(bool bLoadToWorkArea)
        {
            if (bLoadToWorkArea)
            {
                // ワーク領域に格納する
                DataParam.GetDB(this.UnitID).LoadToWorkAreaForEQ();
            }

            // freeに変更になった物は処分
            foreach (KeyValuePair<ChannelAreaInfo, BOXTYPE> kvp in m_dicFreeAction)
            {
                    // 解放のEQオブジェクトを削除する
                    if (kvp.Value == BOXTYPE.IN_FILTER)
                    {
                        // An input channel only has an IN_FILTER box, so a lookup by area and
                        // channel is enough.
                        EQCtrlLogic.EQChnlObj objEQChnl = this.m_lstEQChnlObj.QueryEQChnlObj(kvp.Key.ChArea, kvp.Key.Channel);
                        if (objEQChnl != null)
                        {
                            this.m_lstEQChnlObj.Remove(objEQChnl);
                            objEQChnl.Close();
                        }
                    }
                    else if (kvp.Value == BOXTYPE.BUS_FBS)
                    {
                        // FBS objects are looked up by bus channel number alone.
                        FBSCtrlLogic.FBSChnlObj objFBSChnl = this.m_lstFBSChnlObj.QueryFBSChnlObj(kvp.Key.Channel);
                        if (objFBSChnl != null)
                        {
                            this.m_lstFBSChnlObj.Remove(objFBSChnl);
                            objFBSChnl.Close();
                        }
                    }
                    else
                    {

                        // An output channel can hold both NCM and CMB objects, so the lookup
                        // includes the box type.
                        EQCtrlLogic.EQChnlObj objEQChnl = this.m_lstEQChnlObj.QueryEQChnlObj(kvp.Key.ChArea, kvp.Key.Channel, kvp.Value);
                        if (objEQChnl != null)//old
                        {
                            this.m_lstEQChnlObj.Remove(objEQChnl);
                            objEQChnl.Close();
                        }
                    }
            }

            // XOVERパラメータに変更
            foreach (KeyValuePair<ChannelAreaInfo, BOXTYPE> kvp in m_dicFreeXoverAction)
            {
                // 解放のEQオブジェクトを削除する
                EQCtrlLogic.XoverChnlObj objEQChnlOld = this.m_lstXoverChnlObj.QueryEQChnlObj(kvp.Key.Channel, kvp.Value);
                // A freed crossover is replaced by a NONE object, so the channel keeps exactly one
                // crossover entry.
                if (objEQChnlOld != null)
                {
                    this.m_lstXoverChnlObj.Remove(objEQChnlOld);
                    objEQChnlOld.Close();

                    // XOVERオブジェクトを追加（現在使用できるオブジェクトは見つからず、のでXOVER None の作る）
                    EQCtrlLogic.XoverChnlObj objEQChnlNew = EQCtrlLogic.XoverChnlObj.CreateXoverChnlObj(this.UnitID, kvp.Key.Channel, BOXTYPE.NONE);
                    if (objEQChnlNew != null)
                    {
                        this.m_lstXoverChnlObj.Add(objEQChnlNew);
                    }
                }
            }

            // XOVER Paramに変更
            foreach (int nCh in m_dicNewXoverAction)
            {
                // Every existing crossover object for the channel is recreated in place, including
                // a NONE placeholder added just above. A new object is created only when none
                // exists.
                bool bIsCreated = false;
                // 既存のオブジェクトを使用
                foreach (EQCtrlLogic.EQChnlObj objEQChnl in this.m_lstXoverChnlObj)
                {
                    if (objEQChnl != null && objEQChnl.Channel == nCh)
                    {
                        objEQChnl.Close();
                        objEQChnl.Recreate(this.UnitID);
                        bIsCreated = true;
                    }
                }
                if (!bIsCreated)
                {
                    CreateXoverChnlObj(nCh);
                }
            }

            // newになった物を作る
            foreach (KeyValuePair<ChannelAreaInfo, BOXTYPE> kvp in m_dicNewAction)
            {
                // A box is created only when no object of that area, channel and type exists yet,
                // so replaying an action does not add duplicates.
                if (kvp.Value != BOXTYPE.BUS_FBS)
                {
                    EQCtrlLogic.EQChnlObj objEQChnl = this.m_lstEQChnlObj.QueryEQChnlObj(kvp.Key.ChArea, kvp.Key.Channel, kvp.Value);
                    if (objEQChnl == null)//old
                    {
                        objEQChnl = EQCtrlLogic.EQChnlObj.CreateEQChnlObj(this.UnitID, kvp.Key.ChArea, kvp.Key.Channel, kvp.Value);
                        if (objEQChnl != null)
                        {
                            this.m_lstEQChnlObj.Add(objEQChnl);
                        }
                    }
                }
                else
                {
                    FBSCtrlLogic.FBSChnlObj objFBSChnl = this.m_lstFBSChnlObj.QueryFBSChnlObj(kvp.Key.Channel);
                    if (objFBSChnl == null)//old
                    {
                        objFBSChnl = FBSCtrlLogic.FBSChnlObj.CreateFBSChnlObj(this.UnitID, kvp.Key.Channel);
                        if (objFBSChnl != null)
                        {
                            this.m_lstFBSChnlObj.Add(objFBSChnl);
                        }
                    }
                }
            }

            // 変更した物はリロード
            foreach (KeyValuePair<ChannelAreaInfo, BOXTYPE> kvp in m_dicChangeAction)
            {
                // Resized boxes keep their object; closing and recreating it reloads its stages
                // from the param database.
                EQCtrlLogic.EQChnlObj objEQChnl = this.m_lstEQChnlObj.QueryEQChnlObj(kvp.Key.ChArea, kvp.Key.Channel, kvp.Value);
                if (objEQChnl != null)
                {
                    objEQChnl.Close();
                    objEQChnl.Recreate(this.UnitID);
                }
            }

            // EQオブジェクトを削除し、再作成する
            RecreateEQBox();

            // ヘルパー変数をクリアする
            m_dicNewAction.Clear();
            // The helpers are cleared so a later call without a new ApplyFilterNumInfo does not
            // replay the same actions.
            m_dicFreeAction.Clear();
            m_dicChangeAction.Clear();
            m_dicNewXoverAction.Clear();
            m_dicFreeXoverAction.Clear();
        }
        #endregion
    }
}
