/*
 * Builds WPF context menus that open the control, position and selection setting windows, choosing
 * each menu's items from the CCFunction value held in m_nMasterIndex. The shared item lists live
 * in MenuElementConst as static arrays that are built once and read by all menus. Position items
 * are enabled or disabled from the unit's DataConfig database or from DataStatic. Selection builds
 * its channel list per instance from the channel count of the unit and area. A converter maps
 * CCFunction to and from int for data binding.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;


namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// コントロール設定ウィンドウ呼出し用コンテキストメニュー
    /// </summary>
    public class ControlMenu : LANVEMEXContextMenu
    {
        /// <summary>
        /// The function is passed to the base as an int, and the switch reads it back from
        /// m_nMasterIndex as a CCFunction.
        /// </summary>
        public ControlMenu(CCFunction fkCurrent, int nCurrentIndex, Func<int, bool> dlgSetControl)
            : base((int)fkCurrent, nCurrentIndex, dlgSetControl)
        {
            try
            {
                // Only the pick list depends on the function. Any other function leaves the menu
                // empty.
                switch ((CCFunction)this.m_nMasterIndex)
                {
                    //メイク・パルス(チャンネルオンオフ・LED)
                    case CCFunction.IF_ChannelOnOff:
                    // IF_ChannelOnOff also appears in the position and selection menus, so one
                    // function can open all three windows.
                    case CCFunction.IF_LEDCtrl:
                    case CCFunction.OF_LEDCtrl:
                        foreach (MenuElement me in MenuElementConst.m_aryCtrlInMenu)
                        {
                            // Every control item is added enabled, with ControlMenu as the owning
                            // type passed to the base helper.
                            AddSameLevelMenuItem(me, true, typeof(ControlMenu));
                        }
                        break;
                    //モーメンタリ・ラッチ(コンソール切替・エラーステータス)
                    case CCFunction.OF_ConsoleSwitch:
                    case CCFunction.OF_ErrorStatus:
                        foreach (MenuElement me in MenuElementConst.m_aryCtrlOutMenu)
                        {
                            AddSameLevelMenuItem(me, true, typeof(ControlMenu));
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
                // Unlike the latency control, these menus log the exception and then pass it on,
                // so the caller sees the failure.
                throw exception;
            }
        }
    }

    /// <summary>
    /// ポジション設定ウィンドウ呼出し用コンテキストメニュー
    /// </summary>
    public class PositionMenu : LANVEMEXContextMenu
    {
        public PositionMenu(CCFunction fkCurrent, int nCurrentIndex, Func<int, bool> dlgSetPosition, UnitIDType nUnitID)
            : base((int)fkCurrent, nCurrentIndex, dlgSetPosition)
        {
            try
            {
                switch ((CCFunction)this.m_nMasterIndex)
                {
                    //チャンネル
                    case CCFunction.IF_VolumeUp:
                    case CCFunction.IF_VolumeDown:
                    case CCFunction.IF_ChannelOnOff:
                    case CCFunction.OF_ChannelOnOff:
                        foreach (MenuElement me in MenuElementConst.m_aryCHAREAMenu)
                        {
                            // Each channel-area item is enabled only when the unit's database
                            // reports that area as enabled; the item's index is cast straight to
                            // CHAREA.
                            AddSameLevelMenuItem(me, DataConfig.GetDB(nUnitID).IsEnableCHAREA((CHAREA)me.m_nIndex), typeof(PositionMenu));
                        }
                        break;
                    //モジュール
                    case CCFunction.IF_ModuleCtrl:
                    case CCFunction.OF_ModuleCtrl:
                        foreach (MenuElement me in MenuElementConst.m_arySlotMenu)
                        {
                            // Slot items carry indices 1..8, cast to PhysicalNo, and are enabled
                            // only when the database reports a stereo input module in that slot.
                            AddSameLevelMenuItem(me, DataConfig.GetDB(nUnitID).IsStereoInputModule((PhysicalNo)me.m_nIndex), typeof(PositionMenu));
                        }
                        break;
                    //コンソール切替
                    case CCFunction.OF_ConsoleSwitch:
                        foreach (MenuElement me in MenuElementConst.m_aryUnitMenu)
                        {
                            // Console items are enabled through the static DataStatic check
                            // instead of the per-unit database, so nUnitID is not used in this
                            // branch.
                            AddSameLevelMenuItem(me, DataStatic.IsEnableConsoleID((ConsoleIDType)me.m_nIndex), typeof(PositionMenu));
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
                throw exception;
            }
        }
    }

    /// <summary>
    /// セレクション設定ウィンドウ呼出し用コンテキストメニュー
    /// </summary>
    public class SelectionMenu : LANVEMEXContextMenu
    {
        /// <summary>
        /// Per-instance channel list, because its length depends on the unit and the channel area
        /// passed in.
        /// </summary>
        private MenuElement[] m_aryChannelMenu;
        public SelectionMenu(CCFunction fkCurrent, int nCurrentIndex, Func<int, bool> dlgSetSelection, UnitIDType nUnitID, CHAREA nChArea)
            : base((int)fkCurrent, nCurrentIndex, dlgSetSelection)
        {
            try
            {
                switch ((CCFunction)this.m_nMasterIndex)
                {
                    //チャンネル
                    case CCFunction.IF_VolumeUp:
                    case CCFunction.IF_VolumeDown:
                    case CCFunction.IF_ChannelOnOff:
                    case CCFunction.OF_ChannelOnOff:
                        // The length comes from the unit's channel count for nChArea; a count of
                        // zero leaves the menu empty.
                        m_aryChannelMenu = new MenuElement[DataConfig.GetDB(nUnitID).GetChannelNum(nChArea)];
                        for (int i = 0; i < m_aryChannelMenu.Length; i++)
                        {
                            // Channel numbers are 1-based and the header text is taken from
                            // tbNoAccessKeyText at that number, so the table needs at least count
                            // + 1 entries; items 1, 9, 17 and so on are flagged as top items.
                            m_aryChannelMenu[i] = new MenuElement(DataConst.tbNoAccessKeyText[i + 1]
                                                              , i + 1
                                                              , (i % 8) == 0 ? true : false);
                        }
                              
                        foreach (MenuElement me in m_aryChannelMenu)
                        {
                            // Eight or fewer channels are added flat on one level; with more
                            // channels, for example 16, every item goes through AddMenuItem, where
                            // items 1 and 9 carry the top flag.
                            if (m_aryChannelMenu.Length <= 8)
                            {
                                AddSameLevelMenuItem(me, true, typeof(SelectionMenu));
                            }
                            else
                            {
                                AddMenuItem(me, true, typeof(SelectionMenu));
                            }
                        }
                        break;
                    //コンソール切替
                    case CCFunction.OF_ConsoleSwitch:
                        // Console items are all added enabled, unlike the console-switch branch of
                        // PositionMenu, which checks each ID.
                        foreach (MenuElement me in MenuElementConst.m_aryConsoleMenu)
                        {
                            AddSameLevelMenuItem(me, true, typeof(SelectionMenu));
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
                throw exception;
            }
        }
    }


    #region メニューに登録する情報
    /// <summary>
    /// メニュー要素
    /// </summary>
    public class MenuElement
    {
        /// <summary>
        /// メニューヘッダ
        /// </summary>
        public readonly string m_sHeader;
        /// <summary>
        /// メニューのインデックス
        /// </summary>
        public readonly int m_nIndex;
        /// <summary>
        /// トップメニューにするか
        /// </summary>
        public readonly bool m_bTopMenu;

        /// <summary>
        /// Holds a header, an index and a top-level flag, all fixed at construction, so one shared
        /// instance can be reused by many menus.
        /// </summary>
        public MenuElement(string sHeader, int nIndex, bool bTopMenu)
        {
            m_sHeader = sHeader;
            m_nIndex = nIndex;
            m_bTopMenu = bTopMenu;
        }
    }

    /// <summary>
    /// メニュー要素定数クラス
    /// </summary>
    public class MenuElementConst
    {
        /// <summary>
        /// メモリ入力メニュー
        /// </summary>
        public readonly static MenuElement[] m_aryMemoryMenu;
        /// <summary>
        /// モジュールメニュー
        /// </summary>
        public readonly static MenuElement[] m_aryModuleMenu;
        /// <summary>
        /// エラー状態メニュー
        /// </summary>
        public readonly static MenuElement[] m_aryErrorStatusMenu;
        /// <summary>
        /// 制御入力設定メニュー
        /// </summary>
        public readonly static MenuElement[] m_aryCtrlInMenu;
        /// <summary>
        /// 制御出力設定メニュー
        /// </summary>
        public readonly static MenuElement[] m_aryCtrlOutMenu;
        /// <summary>
        /// チャンネルエリアメニュー
        /// </summary>
        public readonly static MenuElement[] m_aryCHAREAMenu;
        /// <summary>
        /// チャンネルエリアメニュー(NONE付き)
        /// </summary>
        public readonly static MenuElement[] m_aryCHAREAMenu_withNone;
        /// <summary>
        /// スロットメニュー
        /// </summary>
        public readonly static MenuElement[] m_arySlotMenu;
        /// <summary>
        /// ユニットメニュー
        /// </summary>
        public readonly static MenuElement[] m_aryUnitMenu;
        /// <summary>
        /// コンソールメニュー
        /// </summary>
        public readonly static MenuElement[] m_aryConsoleMenu;
        /// <summary>
        /// CFS機能メニュー
        /// </summary>
        public readonly static MenuElement[] m_aryCFSFunctionMenu;
        /// <summary>
        /// フェーダレイヤメニュー
        /// </summary>
        public readonly static MenuElement[] m_aryLayerMenu;
        /// <summary>
        /// COBRA拡張エリアメニュー
        /// </summary>
        public readonly static MenuElement[] m_aryCOBRASELAREAMenu;

        /// <summary>
        /// Runs once, before the first access to any of these static arrays; the arrays are
        /// readonly but their elements can still be replaced.
        /// </summary>
        static MenuElementConst()
        {
            //メモリ入力メニュー
            m_aryMemoryMenu = new MenuElement[32];
            for (int i = 0; i < m_aryMemoryMenu.Length; i++)
            {
                // Memory items are numbered 1..32; the top flag is set on 1, 9, 17 and 25, one in
                // every eight.
                m_aryMemoryMenu[i] = new MenuElement(string.Format("Memory {0}", DataConst.tbNoAccessKeyText[i + 1])
                                                                , i + 1
                                                                , (i % 8) == 0 ? true : false);
            }

            //モジュールメニュー
            m_aryModuleMenu = new MenuElement[4] { new MenuElement("In _1", 0, true),
                                                   new MenuElement("In _2", 1, true),
                                                   new MenuElement("In _3", 2, true),
                                                   new MenuElement("In _4", 3, true) };

            //エラー状態メニュー
            m_aryErrorStatusMenu = new MenuElement[255];
            for (int i = 0; i < m_aryErrorStatusMenu.Length; i++)
            {
                // Error status items are numbered 1..255 with plain-number headers and no access
                // key; the top flag is set on every sixteenth item: 1, 17, 33 and so on.
                m_aryErrorStatusMenu[i] = new MenuElement((i + 1).ToString()
                                                                , i + 1
                                                                , (i % 16) == 0 ? true : false);
            }

            //制御入力端子設定メニュー
            m_aryCtrlInMenu = new MenuElement[] { new MenuElement(Properties.Resources.C_Make_A, 0, true),
                                                  new MenuElement(Properties.Resources.C_Pulse_A, 1, true) };

            //制御出力端子設定メニュー
            m_aryCtrlOutMenu = new MenuElement[] { new MenuElement(Properties.Resources.C_Momentary_A, 0, true),
                                                   new MenuElement(Properties.Resources.C_Latch_A, 1, true)  };

            //チャンネルエリアメニュー
            m_aryCHAREAMenu = new MenuElement[]{ new MenuElement(DataConst.GetChannelTypeString(CHAREA.Input) + "(_I)", (int)CHAREA.Input, true),
                                                 new MenuElement(DataConst.GetChannelTypeString(CHAREA.COBRAInput) + "(_C)", (int)CHAREA.COBRAInput, true),
                                                 new MenuElement(DataConst.GetChannelTypeString(CHAREA.AudioBus) + "(_B)", (int)CHAREA.AudioBus, true),
                                                 new MenuElement(DataConst.GetChannelTypeString(CHAREA.ExtInBus) + "(_E)", (int)CHAREA.ExtInBus, true),
                                                 new MenuElement(DataConst.GetChannelTypeString(CHAREA.CobraBus) + "(_S)", (int)CHAREA.CobraBus, true),
                                                 new MenuElement(DataConst.GetChannelTypeString(CHAREA.Output) + "(_O)", (int)CHAREA.Output, true),
                                                 new MenuElement(DataConst.GetChannelTypeString(CHAREA.COBRAOutput) + "(_T)", (int)CHAREA.COBRAOutput, true) };

            //チャンネルエリアメニュー
            m_aryCHAREAMenu_withNone = new MenuElement[]{ new MenuElement(Properties.Resources.None_A, 0, true),
                                                          new MenuElement(DataConst.GetChannelTypeString(CHAREA.Input) + "(_I)", (int)CHAREA.Input, true),
                                                          new MenuElement(DataConst.GetChannelTypeString(CHAREA.COBRAInput) + "(_C)", (int)CHAREA.COBRAInput, true),
                                                          new MenuElement(DataConst.GetChannelTypeString(CHAREA.AudioBus) + "(_B)", (int)CHAREA.AudioBus, true),
                                                          new MenuElement(DataConst.GetChannelTypeString(CHAREA.ExtInBus) + "(_E)", (int)CHAREA.ExtInBus, true),
                                                          new MenuElement(DataConst.GetChannelTypeString(CHAREA.CobraBus) + "(_S)", (int)CHAREA.CobraBus, true),
                                                          new MenuElement(DataConst.GetChannelTypeString(CHAREA.Output) + "(_O)", (int)CHAREA.Output, true),
                                                          new MenuElement(DataConst.GetChannelTypeString(CHAREA.COBRAOutput) + "(_T)", (int)CHAREA.COBRAOutput, true) };

            //スロットメニュー
            m_arySlotMenu = new MenuElement[8];
            for (int i = 0; i < m_arySlotMenu.Length; i++)
            {
                // Slot indices run 1..8 and every slot is a top item.
                m_arySlotMenu[i] = new MenuElement("Slot " + DataConst.tbNoAccessKeyText[i + 1]
                                                         , i + 1
                                                         , true);
            }

            //ユニットメニュー
            m_aryUnitMenu = new MenuElement[4] { new MenuElement("ID" + DataConst.tbNoAccessKeyText[(int)UnitIDType.ID1], (int)UnitIDType.ID1, true),
                                                   new MenuElement("ID" + DataConst.tbNoAccessKeyText[(int)UnitIDType.ID2], (int)UnitIDType.ID2, true),
                                                   new MenuElement("ID" + DataConst.tbNoAccessKeyText[(int)UnitIDType.ID3], (int)UnitIDType.ID3, true),
                                                   new MenuElement("ID" + DataConst.tbNoAccessKeyText[(int)UnitIDType.ID4], (int)UnitIDType.ID4, true) };

            //コンソールメニュー
            m_aryConsoleMenu = new MenuElement[(int)ConsoleIDType.ID4];
            int count = 0;
            foreach (MenuElement me in m_aryConsoleMenu)
            {
                m_aryConsoleMenu[count] = new MenuElement(DataConst.tbNoAccessKeyText[count + 1]
                                                                , count + 1
                                                                , true);
                count++;
            }

            //CFS機能メニュー
            m_aryCFSFunctionMenu = new MenuElement[] { new MenuElement(Properties.Resources.None_A, 0, true),
                                                       new MenuElement(Properties.Resources.Memory_A, 1, true),
                                                       new MenuElement(Properties.Resources.F_MemoryStore_A, 2, true),
                                                       new MenuElement(Properties.Resources.ModuleSwitching_A, 3, true),
                                                       new MenuElement(Properties.Resources.LEDControl_A, 4, true),
                                                       new MenuElement(Properties.Resources.F_FaderLayer_A, 5, true),
                                                       new MenuElement(Properties.Resources.ConsoleSwitch_A, 6, true),
                                                       new MenuElement(Properties.Resources.F_KeyLock_A, 7, true),
                                                       new MenuElement(Properties.Resources.MonitorClear_A, 8, true),
                                                       new MenuElement(LANVEMEX.Data.Properties.Resources.F_ExternalControlSwitch_A, 9, true)};

            //レイヤメニュー
            m_aryLayerMenu = new MenuElement[] { new MenuElement("Layer _1", 1, true),
                                                 new MenuElement("Layer _2", 2, true),
                                                 new MenuElement("Layer _3", 3, true),
                                                 new MenuElement("Layer _4", 4, true)};

            //COBRA拡張メニュー
            m_aryCOBRASELAREAMenu = new MenuElement[] { new MenuElement(Properties.Resources.None_A, 0, true),
                                                       new MenuElement(COBRASELAREA.SlotInput.ToString() + "(_I)", 1, true),
                                                       new MenuElement(COBRASELAREA.BREAKOUT.ToString() + "(_R)", 3, true), 
                                                       new MenuElement(COBRASELAREA.SlotOutput.ToString() + "(_P)", 4, true), 
                                                       new MenuElement(COBRASELAREA.INTERNAL.ToString() + "(_O)", 2, true), 
                                                       new MenuElement(COBRASELAREA.CONTROL.ToString() + "(_T)", 5, true)};
        }
    }
    #endregion

    #region 変換クラス
    /// <summary>
    /// Lets XAML bind a CCFunction value to an int property and back, by plain enum casts with no
    /// range check.
    /// </summary>
    public class CCFunctionToInt32Converter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed CCFunction or its exact underlying type; any other object
            // throws InvalidCastException.
            CCFunction ccfunction = (CCFunction)value;
            int ret = (int)ccfunction;

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a boxed int; a string or long from the binding target throws, and an
            // int with no matching member still casts without error.
            int functionNo = (int)value;
            CCFunction ccfunction = (CCFunction)functionNo;

            return ccfunction;
        }
    }
    #endregion
}
