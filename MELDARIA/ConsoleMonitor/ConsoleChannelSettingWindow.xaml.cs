/*
 * Edits how one console position, a fader or encoder on a layer, is assigned for one unit: which
 * CHAREA and channel it carries, which LEVELAREA its meter shows and, for layer-1 faders, the knob
 * color. The constructor records the console, position and unit and takes a snapshot of the stored
 * ConsoleChInfo. The Loaded handler then pushes the stored values into the radio buttons and the
 * channel list. Switching unit or channel area rebuilds the choices, using
 * GetNonAssignedMinimumChannelInThisLayer and HaveTheSameAssignInThisLayer to steer away from
 * channels that other modules on the same layer already use. On OK, Apply reads the controls back
 * into a new ConsoleChInfo and writes it through DataStatic only when it differs from the
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// デスクトップコンソールのチャンネル設定ウインドウ
    /// </summary>
    public partial class ConsoleChannelSettingWindow : Window
    {
        /// <summary>
        /// Stored assignment as it was when the window opened, read in the constructor for the
        /// initial TargetUnitID; Apply compares the edited assignment with it to decide whether
        /// anything is written.
        /// </summary>
        private ConsoleChInfo m_cciOld;

        /// <summary>
        /// Exceptions here are logged and rethrown, so a failing construction reaches the caller
        /// instead of producing a half-initialized window.
        /// </summary>
        public ConsoleChannelSettingWindow(ConsoleIDType nConsoleID, int nPosition, UnitIDType nTargetUnitID, Dictionary<UnitIDType, bool> dicProcessorEnable)
        {
            try
            {
                InitializeComponent();

                //プロパティ設定
                ConsoleID = nConsoleID;
                Position = nPosition;

                //Window設定
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Parenting to the application main window is what lets CenterOwner place the
                // window over it.
                Owner = Application.Current.MainWindow;

                // Stored values are pushed into the controls only on Loaded, after the unit has
                // been chosen below.
                this.Loaded += new RoutedEventHandler(ConsoleChannelSettingWindow_Loaded);

                //画面初期化
                m_labelTitle.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CH_TITLE;
                m_grUnitID.Header    = MELDARIA.LANVEMEX.Data.Properties.Resources.CH_UNITID;
                m_grChArea.Header    = MELDARIA.LANVEMEX.Data.Properties.Resources.CH_CHAREA;
                m_grChannel.Header   = MELDARIA.LANVEMEX.Data.Properties.Resources.CH_CHANNEL;
                m_grLevelMeter.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.CH_LEVELMETERPOS;
                m_grFaderKnob.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.CH_FADERKOBCOLOR;
                m_btnOk.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;

                // Only the dictionary keys are used: each key present enables its unit radio
                // button whatever its bool value, and keys outside ID1 to ID4 are ignored.
                foreach (KeyValuePair<UnitIDType, bool> v in dicProcessorEnable)
                {
                    switch (v.Key)
                    {
                        case UnitIDType.ID1:
                            m_rdID1.IsEnabled = true;
                            break;
                        case UnitIDType.ID2:
                            m_rdID2.IsEnabled = true;
                            break;
                        case UnitIDType.ID3:
                            m_rdID3.IsEnabled = true;
                            break;
                        case UnitIDType.ID4:
                            m_rdID4.IsEnabled = true;
                            break;
                    }
                }

                if (nTargetUnitID != UnitIDType.NONE)
                {
                    //コンソールで選択されているとき
                    TargetUnitID = nTargetUnitID;
                }
                else
                {
                    //コンソールの同期が取れていないときは、有効なプロセッサの先頭をセット
                    foreach (KeyValuePair<UnitIDType, bool> v in dicProcessorEnable)
                    {
                        // Breaking at once takes the first key in enumeration order; with an empty
                        // dictionary TargetUnitID is left unchanged.
                        TargetUnitID = v.Key;
                        break;
                    }
                }

                // The snapshot uses the unit chosen above, so if the user later switches unit, the
                // edited assignment is compared against the original unit's data.
                m_cciOld = DataStatic.GetConsoleChInfo(ConsoleID, Position, TargetUnitID);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// コンソールID
        /// </summary>
        public ConsoleIDType ConsoleID { get; private set; }

        /// <summary>
        /// 対象ユニットID
        /// </summary>
        public UnitIDType TargetUnitID { get; private set; }

        /// <summary>
        /// コンソールポジションID
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// モジュールポジションID
        /// </summary>
        public int ModulePosition
        {
            get
            {
                return DataConst.GetConsoleModulePosition(Position);
            }
        }

        /// <summary>
        /// 階層No
        /// </summary>
        public int LayerNo
        {
            get
            {
                return DataConst.GetConsoleLayerNo(Position);
            }
        }

        /// <summary>
        /// 指定しているポジションIDが、エンコーダである
        /// </summary>
        public bool IsEncoder
        {
            get
            {
                // Encoder status is taken from the module slot alone, so it is the same for a slot
                // on every layer.
                return DataConst.IsConsoleEncoder(ModulePosition);
            }
        }

        /// <summary>
        /// 指定しているポジションIDが、階層1フェーダである
        /// </summary>
        public bool IsLayer1Fader
        {
            // Positions above M_CONSOLEMODULENUM count as later layers and return false, as do
            // encoder slots; only the remaining positions keep the knob-color group visible in
            // Loaded.
            get
            {
                //エンコーダーは、プルダウンで色は変更できないので、ここでは色設定できない状態にしておく
                if (Position > DataConst.M_CONSOLEMODULENUM)
                {
                    //Layer2以降のFaderはプルダウンで色は変更できないのでfalseを返しておく
                    return false;
                }

                if(IsEncoder)
                {
                    //エンコーダは、プルダウンで色は変更できないのでfalseを返しておく
                    return false;
                }

                return true;
            }
        }

        private void ConsoleChannelSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: LayerNo 2 with module number 3 on an encoder slot gives the header "
                // Layer 2  Encoder 3 ".
                this.m_tabItem.Header = string.Format(" Layer {0}  " + (IsEncoder? "Encoder " : "Fader ") + "{1} ", LayerNo, DataConst.GetConsoleModuleNo(ModulePosition));
                // The unit radio is checked before the stored values are applied below, so the
                // stored area, channel and meter are what remain shown even if checking a unit
                // resets the channel area to None.
                switch (TargetUnitID)
                {
                    case UnitIDType.ID1:
                        m_rdID1.IsChecked = true;
                        break;
                    case UnitIDType.ID2:
                        m_rdID2.IsChecked = true;
                        break;
                    case UnitIDType.ID3:
                        m_rdID3.IsChecked = true;
                        break;
                    case UnitIDType.ID4:
                        m_rdID4.IsChecked = true;
                        break;
                }
                if(!IsLayer1Fader)
                {
                    //エンコーダでは色指定しないのでグループボックスを非表示にしておく
                    this.m_grFaderKnob.Visibility = Visibility.Collapsed;
                }

                //選択するユニットに対して、選択できるチャンネルエリアコントロールを再初期化
                InitializeChannelAreaCtrl();

                //チャンネル設定情報を取得
                ConsoleChInfo cciTemp = DataStatic.GetConsoleChInfo(ConsoleID, Position, TargetUnitID);

                //画面にデータを反映
                SetSelectedCHAREA(cciTemp.CCA.ChAreaInfo.ChArea);
                // The channel is set after the area because checking an area radio can rebuild the
                // channel list and preselect the lowest free channel; this replaces that default
                // with the stored channel, as list index channel minus one.
                SetSelectedChannel(cciTemp.CCA.ChAreaInfo.Channel);
                // Set after the area for the same reason: it overrides the default meter choice
                // InitializeCtrl makes for that area.
                SetSelectedLEVELAREA(cciTemp.CCA.MeterArea);
                SetSelectedKnobColor(cciTemp.Color);
            }
            catch (Exception ex)
            {
                // Load errors are only logged, so the window still opens with whatever was set
                // before the failure.
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Apply writes only when the assignment changed, and DialogResult becomes true
                // only in that case, so the caller can tell a changed OK from an unchanged one.
                if(Apply())
                {
                    //OKで変更あり
                    this.DialogResult = true;
                }

                // The window closes in both cases; when nothing changed, no true result is set.
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //結果を返して閉じる
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void NoneStyleWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove lets the window be moved by dragging it with the left button; any
                // exception it raises is logged rather than propagated.
                DragMove();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void ChannelAreaRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Choosing None disables the channel and level meter groups; any other area
                // re-enables them and rebuilds the channel list for the area now checked.
                if (m_rdNone.IsChecked.Value)
                {
                    //削除ならば他の項目を操作できないようにEnableをFalseに
                    SetEnableOtherGroupBox(false);
                }
                else
                {
                    //変更ならばTargetUnitIDはNoneではないはずなので何もしない
                    //削除でなければEnableをTrueに
                    SetEnableOtherGroupBox(true);

                    //グループボックスEnabel遷移後に選択CHAREAでAssign可能なChannel一覧を更新する
                    CHAREA nChArea = GetSelectedCHAREA();
                    // InitializeCtrl also resets the meter radio to the default for the area, so a
                    // meter choice made under the previous area is replaced.
                    InitializeCtrl(nChArea);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_rdID_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rdb = e.OriginalSource as RadioButton;
                // Only RadioButton sources are handled; their Tag text is parsed below as a
                // UnitIDType name, and a Tag that is not a valid name makes Enum.Parse throw,
                // which is logged.
                if (rdb == null) return;

                //データを取得
                object objTargetUnitID = Enum.Parse(typeof(UnitIDType), rdb.Tag.ToString());

                if (objTargetUnitID != null)
                {
                    // Changing TargetUnitID changes what IsAvailableChannelArea, InitializeCtrl,
                    // the layer checks and Apply look up, since they all read this property.
                    TargetUnitID = (UnitIDType)objTargetUnitID;

                    //選択するユニットに対して、選択できるチャンネルエリアコントロールを再初期化
                    InitializeChannelAreaCtrl();

                    //ユニットIDラジオボタンの選択する時は、一旦設定なしのチャンネル設定を表示するようにする
                    //切替後のユニットNEXUSが、チャンネル設定にあるのかないのかが分からないから
                    m_rdNone.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Enables each channel area button only when the target unit's configuration allows the
        /// area and this layer still has a free channel in it for that unit; None stays selectable.
        /// Only IsEnabled changes, so a checked button that becomes disabled stays checked.
        /// </summary>
        private void InitializeChannelAreaCtrl()
        {
            //Audio In
            m_rdAudioIn.IsEnabled = IsAvailableChannelArea(CHAREA.Input);
            //CobraNet In
            m_rdCobraNetIn.IsEnabled = IsAvailableChannelArea(CHAREA.COBRAInput);
            //Audio Bus
            m_rdAudioBus.IsEnabled = IsAvailableChannelArea(CHAREA.AudioBus);
            //CobraNet Bus
            m_rdCobraNetBus.IsEnabled = IsAvailableChannelArea(CHAREA.CobraBus);
            //Ext In
            m_rdExtIn.IsEnabled = IsAvailableChannelArea(CHAREA.ExtInBus);
            //Audio Out
            m_rdAudioOut.IsEnabled = IsAvailableChannelArea(CHAREA.Output);
            //CobraNet Out
            m_rdCobraNetOut.IsEnabled = IsAvailableChannelArea(CHAREA.COBRAOutput);
            //None
            m_rdNone.IsEnabled = true;
        }

        /// <summary>
        /// Builds the channel list for nChArea from the target unit's ChannelEnumeration, one item
        /// per channel with a tooltip label. Items whose area and channel are already assigned at
        /// another module of the same layer are disabled. A new collection replaces the list each
        /// time, and for None it stays empty.
        /// </summary>
        private void InitializeCtrl(CHAREA nChArea)
        {
            IList<ChannelItemObj> list = new ObservableCollection<ChannelItemObj>();
            if (nChArea != CHAREA.None)
            {
                foreach (int nChannel in DataConfig.GetDB(TargetUnitID).ChannelEnumeration(nChArea))
                {
                    //同一ユニットの同一レイヤー内に、同じ入出力がアサインされているかどうか確認
                    //同じ入出力がアサインされている場合は、そのAssign可能なチャンネルはリストに表示しない
                    //ソロ・ミュートなど、エンコーダまたは階層1フェーダどちらかが堕ちる歯抜けのコンソールに対応
                    bool bIsSameAssignInThisLayer = HaveTheSameAssignInThisLayer(TargetUnitID, ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));

                    //ToolTip作成
                    ChannelDataObj data = new ChannelDataObj(TargetUnitID, ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel));
                    ToolTip toolTip = new ToolTip();
                    ChannelLabel cablelabel = new ChannelLabel(data);
                    toolTip.Content = cablelabel;

                    // GetSelectedChannel and SetSelectedChannel treat list index n minus one as
                    // channel n, which matches these items only when the enumeration starts at
                    // channel 1 and has no gaps.
                    ChannelItemObj obj = new ChannelItemObj(
                        nChannel,                           //チャンネル番号（リスト内のindex）
                        !bIsSameAssignInThisLayer,          //有効・無効
                        toolTip);                           //ToolTip  
                    list.Add(obj);
                }
            }

            m_lbChannel.ItemsSource = list;

            //ひとまとめにもできるけど、enumにバグを仕込む可能性がないわけではないから先に書いたコードを信じて改修版は高さを取ってでも
            //個別のisEnabled設定処理にしています
            if (nChArea != CHAREA.None)
            {
                // Preselects the lowest channel not yet used in this layer; for example, with
                // channels 1 and 2 used and 3 free, the index becomes 2. When no channel is free
                // the method returns 0 and the index becomes -1, which leaves nothing selected.
                m_lbChannel.SelectedIndex = GetNonAssignedMinimumChannelInThisLayer(nChArea) - 1;
            }

            // Sets which meter radios the area allows and checks its default: input areas allow
            // only PFL, bus areas PFL or AFL, Audio Out AFL or TGL, and CobraNet Out only AFL;
            // None leaves the radios as they were.
            switch (nChArea)
            {
                //Audio In
                //Cobranet In
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                    m_rdPFL.IsEnabled = true;
                    m_rdAFL.IsEnabled = false;
                    m_rdTGL.IsEnabled = false;
                    m_rdPFL.IsChecked = true;
                    break;

                //Audio Bus
                //External In
                //Cobranet Bus
                case CHAREA.AudioBus:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    m_rdPFL.IsEnabled = true;
                    m_rdAFL.IsEnabled = true;
                    m_rdTGL.IsEnabled = false;
                    m_rdPFL.IsChecked = true;
                    break;

                //Audio Out
                case CHAREA.Output:
                    m_rdPFL.IsEnabled = false;
                    m_rdAFL.IsEnabled = true;
                    m_rdTGL.IsEnabled = true;
                    m_rdAFL.IsChecked = true;
                    break;

                //Cobranetout
                case CHAREA.COBRAOutput:
                    m_rdPFL.IsEnabled = false;
                    m_rdAFL.IsEnabled = true;
                    m_rdTGL.IsEnabled = false;
                    m_rdAFL.IsChecked = true;
                    break;

                //None
                case CHAREA.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// The knob color group is left alone because Loaded already collapses it for positions
        /// that are not layer-1 faders.
        /// </summary>
        private void SetEnableOtherGroupBox(bool bEnable)
        {
            //ノブ色以外をDisableに
            // ** ノブ色はFader以外はVisibility Hidden
            m_grChannel.IsEnabled = bEnable;
            m_grLevelMeter.IsEnabled = bEnable;
        }

        /// <summary>
        /// Tests the area radios in a fixed order and returns the first checked one; when no area
        /// button is checked, including when m_rdNone is, the result is None.
        /// </summary>
        private CHAREA GetSelectedCHAREA()
        {
            if (m_rdAudioIn.IsChecked.Value)        //Audio Input
            {
                return CHAREA.Input;
            }

            if (m_rdCobraNetIn.IsChecked.Value)     //Cabra Net Input
            {
                return CHAREA.COBRAInput;
            }

            if (m_rdAudioBus.IsChecked.Value)       //Audio Bus
            {
                return CHAREA.AudioBus;
            }

            if (m_rdCobraNetBus.IsChecked.Value)    //Cabra Net Bus
            {
                return CHAREA.CobraBus;
            }

            if (m_rdExtIn.IsChecked.Value)          //External Input
            {
                return CHAREA.ExtInBus;
            }

            if (m_rdAudioOut.IsChecked.Value)       //Audio Output
            {
                return CHAREA.Output;
            }

            if (m_rdCobraNetOut.IsChecked.Value)    //Cobra Net Output
            {
                return CHAREA.COBRAOutput;
            }

            return CHAREA.None;     //None
        }

        /// <summary>
        /// Each button is enabled before it is checked, so a stored area still shows as selected
        /// after InitializeChannelAreaCtrl disabled it for lacking config support or a free
        /// channel. Values outside the switch leave the buttons unchanged.
        /// </summary>
        private void SetSelectedCHAREA(CHAREA nChArea)
        {
            switch (nChArea)
            {
                case CHAREA.None:
                    //None
                    m_rdNone.IsChecked = true;
                    break;

                case CHAREA.Input:
                    //Audio Input
                    m_rdAudioIn.IsEnabled = true;                //元々選択されているチャンネルは、Disableでも選ばれていることを表示する
                    m_rdAudioIn.IsChecked = true;
                    break;

                case CHAREA.Output:
                    //Audio Output
                    m_rdAudioOut.IsEnabled = true;
                    m_rdAudioOut.IsChecked = true;
                    break;

                case CHAREA.COBRAInput:
                    //Cobra Net Input
                    m_rdCobraNetIn.IsEnabled = true;
                    m_rdCobraNetIn.IsChecked = true;
                    break;

                case CHAREA.COBRAOutput:
                    //Cobra Net Output
                    m_rdCobraNetOut.IsEnabled = true;
                    m_rdCobraNetOut.IsChecked = true;
                    break;

                case CHAREA.AudioBus:
                    //Audio Bus
                    m_rdAudioBus.IsEnabled = true;
                    m_rdAudioBus.IsChecked = true;
                    break;

                case CHAREA.ExtInBus:
                    //External Input
                    m_rdExtIn.IsEnabled = true;
                    m_rdExtIn.IsChecked = true;
                    break;

                case CHAREA.CobraBus:
                    //Cobra Net Bus
                    m_rdCobraNetBus.IsEnabled = true;
                    m_rdCobraNetBus.IsChecked = true;
                    break;
            }
        }

        private int GetSelectedChannel()
        {
            // Converts the 0-based list index to a 1-based channel; with no selection, index -1
            // gives channel 0.
            return m_lbChannel.SelectedIndex + 1;
        }

        private void SetSelectedChannel(int nChannel)
        {
            // Example: channel 5 selects index 4, while channel 0 gives -1 and clears the
            // selection.
            m_lbChannel.SelectedIndex = nChannel - 1;
        }

        /// <summary>
        /// Derives the LEVELAREA from the checked area and the meter radios: input areas and
        /// CobraNet Out ignore the radios, and bus areas map PFL to their PreFader and AFL to their
        /// PostFader value. Audio Out maps AFL to AudioOutput and TGL to TotalGain. Any combination
        /// with no match, such as TGL on a bus, falls through to None.
        /// </summary>
        private LEVELAREA GetSelectedLEVELAREA()
        {
            CHAREA nChArea = GetSelectedCHAREA();

            switch (nChArea)
            {
                case CHAREA.Input:
                    //Audio Input
                    return LEVELAREA.AudioInput;

                case CHAREA.COBRAInput:
                    return LEVELAREA.COBRAInput;

                case CHAREA.AudioBus:
                    if (m_rdPFL.IsChecked.Value) return LEVELAREA.AudioBusPreFader;
                    if (m_rdAFL.IsChecked.Value) return LEVELAREA.AudioBusPostFader;
                    break;

                case CHAREA.ExtInBus:
                    if (m_rdPFL.IsChecked.Value) return LEVELAREA.ExtInBusPreFader;
                    if (m_rdAFL.IsChecked.Value) return LEVELAREA.ExtInBusPostFader;
                    break;

                case CHAREA.CobraBus:
                    if (m_rdPFL.IsChecked.Value) return LEVELAREA.CobraNetBusPreFader;
                    if (m_rdAFL.IsChecked.Value) return LEVELAREA.CobraNetBusPostFader;
                    break;

                case CHAREA.Output:
                    //Audio Output
                    if (m_rdAFL.IsChecked.Value) return LEVELAREA.AudioOutput;
                    if (m_rdTGL.IsChecked.Value) return LEVELAREA.TotalGain;
                    break;

                case CHAREA.COBRAOutput:
                    //Cobra Net Output
                    return LEVELAREA.COBRAOutput;

                case CHAREA.None:
                    //None
                    break;
            }

            return LEVELAREA.None;
        }

        private void SetSelectedLEVELAREA(LEVELAREA nLevelArea)
        {
            // Inverse of GetSelectedLEVELAREA: only the meter radio is set here, since
            // SetSelectedCHAREA restores the area separately.
            switch (nLevelArea)
            {
                case LEVELAREA.AudioInput:            //Audio Input
                case LEVELAREA.COBRAInput:         //Cobranet Input
                    m_rdPFL.IsChecked = true;
                    break;

                case LEVELAREA.AudioBusPreFader:       //Audio Bus
                case LEVELAREA.CobraNetBusPreFader:    //Cobranet Bus
                case LEVELAREA.ExtInBusPreFader:          //External Input
                    m_rdPFL.IsChecked = true;
                    break;

                case LEVELAREA.AudioBusPostFader:       //Audio Bus
                case LEVELAREA.CobraNetBusPostFader:    //Cobranet Bus
                case LEVELAREA.ExtInBusPostFader:          //External Input
                case LEVELAREA.AudioOutput:       //Audio Output
                case LEVELAREA.COBRAOutput:  //Cobranet Output
                    m_rdAFL.IsChecked = true;
                    break;

                case LEVELAREA.TotalGain:   //Audio Output	
                    m_rdTGL.IsChecked = true;
                    break;

                case LEVELAREA.None:
                default:
                    break;
            }
        }

        private KnobColor GetSelectedKnobColor()
        {
            if (m_rdGray.IsChecked.Value) return KnobColor.Gray;
            if (m_rdYellow.IsChecked.Value) return KnobColor.Yellow;
            if (m_rdRed.IsChecked.Value) return KnobColor.Red;

            // Gray is also what is returned when no color radio is checked.
            return KnobColor.Gray;
        }

        private void SetSelectedKnobColor(KnobColor nColor)
        {
            // Values other than Gray, Yellow and Red leave the color radios unchanged.
            switch (nColor)
            {
                case KnobColor.Gray:
                    m_rdGray.IsChecked = true;
                    break;

                case KnobColor.Yellow:
                    m_rdYellow.IsChecked = true;
                    break;

                case KnobColor.Red:
                    m_rdRed.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Reads all controls back into a new ConsoleChInfo and stores it through
        /// DataStatic.SetConsoleChInfo under this console and position. It stores only when the
        /// result differs from the snapshot taken at construction, and returns whether it stored
        /// anything.
        /// </summary>
        public bool Apply()
        {
            //ウインドウ画面で設定された値を取得
            CHAREA nChArea = GetSelectedCHAREA();
            int nChannel = GetSelectedChannel();
            LEVELAREA nLevelArea = GetSelectedLEVELAREA();
            KnobColor nColor = GetSelectedKnobColor();

            // The channel area info is built from the selected area and list channel even for
            // None, so for None its channel part is whatever the list selection currently gives.
            ConsoleChAssign cca = new ConsoleChAssign(TargetUnitID,
                                                      ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel),
                                                      nLevelArea);

            ConsoleChInfo cci = new ConsoleChInfo(cca, nColor);

            //削除ならTargetUnitIDをnoneにする   ※ToolTip表示用データ切替のため
            if (cci.CCA.ChAreaInfo.ChArea == CHAREA.None)
            {
                // A deleted assignment carries NONE as its unit, and that is the form the Equals
                // check below compares with the snapshot.
                cci.CCA.TargetUnitID = UnitIDType.NONE;
            }

            //チャンネル設定の初期表示から変更があれば再設定
            if (!cci.Equals(m_cciOld))
            {
                //チャンネル設定
                DataStatic.SetConsoleChInfo(ConsoleID, Position, cci);
                // Returning true here is what makes the OK handler set DialogResult to true.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 選択ユニットに対して、チャンネルで取得可能か
        /// </summary>
        /// <param name="nChArea"></param>
        /// <returns></returns>
        private bool IsAvailableChannelArea(CHAREA nChArea)
        {
            // An area is offered only when the target unit's configuration enables it and a free
            // channel exists, since GetNonAssignedMinimumChannelInThisLayer returns 0 when none is
            // left.
            if (DataConfig.GetDB(TargetUnitID).IsEnableCHAREA(nChArea))
            {
                if (GetNonAssignedMinimumChannelInThisLayer(nChArea) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest 1-based channel in nChArea that no module of this layer uses for the
        /// target unit, or 0 when all are used. The array is sized by the largest channel count any
        /// unit has for the area, so a channel beyond this unit's own count can still be returned.
        /// Unlike HaveTheSameAssignInThisLayer, it counts the window's own module, so the current
        /// channel counts as used.
        /// </summary>
        public int GetNonAssignedMinimumChannelInThisLayer(CHAREA nChArea)
        {
            int nChannelNumMax = 0;

            foreach (UnitIDType unitid in DataConst.UnitIDEnumeration())
            {
                //Configより現在各ユニットの登録可能なチャンネル数取得
                int nChannelNum = DataConfig.GetDB(unitid).GetChannelNum(nChArea);

                if (nChannelNumMax < nChannelNum)
                {
                    nChannelNumMax = nChannelNum;
                }
            }

            // With a maximum of 0 the array is empty, and the method returns 0.
            bool[] bAssignChannels = new bool[nChannelNumMax];

            //コンソールに登録されているCHを調べてアサイン可能なCHのみを取得
            foreach (int nModulePosition in DataConst.ConsoleModuleEnumeration())
            {
                int nPosition = DataConst.GetConsolePosition(nModulePosition, this.LayerNo);

                // Each module at this layer is read for the target unit; a stored channel above
                // nChannelNumMax is skipped rather than marked.
                ConsoleChInfo consorChannelInfo = DataStatic.GetConsoleChInfo(ConsoleID, nPosition, TargetUnitID);

                //チャンネルエリアが同じで、MaxCHに収まっている
                if (consorChannelInfo.CCA.ChAreaInfo.ChArea == nChArea && consorChannelInfo.CCA.ChAreaInfo.Channel <= nChannelNumMax)
                {
                    bAssignChannels[consorChannelInfo.CCA.ChAreaInfo.Channel - 1] = true;
                }
            }

            //禁止された歯抜けのチャンネルを返す
            int channelNum = 0;
            // Example: a maximum of 4 with channels 1 and 2 used gives true, true, false, false,
            // and the loop returns 3 at the first false.
            foreach (bool b in bAssignChannels)
            {
                channelNum++;

                if (!b)
                {
                    //歯抜けは禁止
                    return channelNum;
                }
            }

            //無い場合
            return 0;
        }

        /// <summary>
        /// 指定したユニットで同一レイヤー内に同一の設定ルーティングがあればTrue
        /// </summary>
        /// <param name="nTarget"></param>
        /// <returns></returns>
        public bool HaveTheSameAssignInThisLayer(UnitIDType nTargetUnitID, ChannelAreaInfo nTarget)
        {
            // Walks every module of this layer except the window's own, so the position being
            // edited never clashes with itself; each stored ChannelAreaInfo is compared with
            // nTarget using ==.
            foreach (int nModulePosition in DataConst.ConsoleModuleEnumeration())
            {
                if (nModulePosition != this.ModulePosition)
                {
                    int nPosition = DataConst.GetConsolePosition(nModulePosition, this.LayerNo);

                    ConsoleChInfo consorChannelInfo = DataStatic.GetConsoleChInfo(ConsoleID, nPosition, nTargetUnitID);

                    //同じ設定ルーティングがある
                    if (consorChannelInfo.CCA.ChAreaInfo == nTarget) return true;
                }
            }

            return false;
        }
    }
}
