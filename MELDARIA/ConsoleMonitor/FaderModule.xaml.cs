/*
 * Drives one fader strip of the console monitor, made of a slider and a numeric box bound to a
 * fader status object, a button/label control and an LED level meter. BindConsoleFaderObj picks
 * the channel, status object and level source for the strip. Both that call and a change of
 * IsSettingMode end in ModuleStateExpression, which works out which controls are enabled and
 * whether they see the status object or nothing. An unassigned strip keeps a placeholder channel
 * object so its name label still has a data context.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// コンソールモニタのフェーダーモジュール(REModule のフェーダー版)
    /// </summary>
    public partial class FaderModule : UserControl, IConsoleModule
    {
        private Boolean m_bSettingMode;

        public FaderModule(Int32 nModulePos)
        {
            try
            {
                InitializeComponent();

                ModulePos = nModulePos;
                m_ctrlButtonLabel.ModulePos = ModulePos;
                // Shows the strip number derived from the module position by DataConst, not the
                // position itself.
                m_tbChNo.Text = DataConst.GetConsoleModuleNo(ModulePos).ToString();

                // The fader runs on the 0..4095 position scale of the status object.
                Binding bind = new Binding("FaderPos");
                bind.Mode = BindingMode.TwoWay;
                m_sliderFader.SetBinding(Slider.ValueProperty, bind);

                m_nudFaderValue.BindParameter("FaderGain", "FaderValue");
                m_nudFaderValue.SetValueMinMaxSmallChange(-700.0d, 100.0d, 1.0d);
                m_nudFaderValue.SetToolTipText("FaderValue(dB)");
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public Int32 ModulePos { get; private set; }

        public ConsoleChInfo ActiveConsoleChInfo { get; private set; }

        public ChannelDataObj ActiveChannelDataObject { get; private set; }

        public ConsoleFaderStatusObj ActiveStatusObject { get; private set; }

        public Boolean IsSettingMode
        {
            get { return m_bSettingMode; }
            set
            {
                // Only a real change pushes the mode to the child controls and recomputes the
                // enabled states.
                if (m_bSettingMode != value)
                {
                    m_bSettingMode = value;
                    m_ctrlButtonLabel.IsSettingMode = value;
                    m_LEDMeter.IsSettingMode = value;
                    ModuleStateExpression();
                }
            }
        }

        /// <summary>
        /// モジュールに対しステータスやチャンネルデータオブジェクトを割り当てます。
        /// </summary>
        public void BindConsoleFaderObj(ConsoleChInfo infoConsoleCh, ConsoleFaderStatusObj objFaderStatus)
        {
            ChannelDataObj co = null;
            // A target unit of NONE means the strip is unassigned: the active info, channel object
            // and status object are all cleared, so later code treats the strip as off.
            if (infoConsoleCh.CCA.TargetUnitID != UnitIDType.NONE)
            {
                ActiveConsoleChInfo = infoConsoleCh;
                co = new ChannelDataObj(infoConsoleCh.CCA.TargetUnitID, infoConsoleCh.CCA.ChAreaInfo);
                ActiveChannelDataObject = co;
                ActiveStatusObject = objFaderStatus;
            }
            else
            {
                ActiveConsoleChInfo = null;
                // Placeholder channel object used only as the name label's data context, so the
                // label has something to bind while the button control gets null.
                co = new ChannelDataObj(UnitIDType.NONE, ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0));
                ActiveChannelDataObject = null;
                ActiveStatusObject = null;
            }

            m_ctrlButtonLabel.m_bdChName.DataContext = co;
            m_ctrlButtonLabel.Bind(ActiveChannelDataObject);

            ModuleStateExpression();

            LevelStatusObj lo = null;
            if (ActiveChannelDataObject != null)
            {
                // The level source comes from the unit's dynamic database, looked up by the
                // assignment's meter area and the channel; an unassigned strip binds the meter to
                // null.
                lo = DataDynamic.GetDB(ActiveChannelDataObject.UnitID).GetLevelStatusObj(LevelAreaInfo.GetLevelAreaInfo(ActiveConsoleChInfo.CCA.MeterArea, ActiveChannelDataObject.Channel));
            }
            m_LEDMeter.BindObject(lo);
        }

        /// <summary>
        /// 割当なし・無効チャンネルではボタンとフェーダーを止め、設定モードではフェーダーだけを止める(REModule と同じ規則)
        /// </summary>
        private void ModuleStateExpression()
        {
            // Example: an assigned strip whose status reports IsChannelEnabled false is off, just
            // like an unassigned strip or one whose area is None.
            Boolean isOff = ActiveConsoleChInfo == null || ActiveConsoleChInfo.CCA.ChAreaInfo.ChArea == CHAREA.None;
            if (ActiveStatusObject != null && ActiveStatusObject.IsChannelEnabled == false)
            {
                isOff = true;
            }

            // In setting mode m_btnSELMONI stays usable and ON is disabled, whatever isOff is.
            if (IsSettingMode)
            {
                m_ctrlButtonLabel.m_btnSELMONI.IsEnabled = true;
                m_ctrlButtonLabel.m_btnON.IsEnabled = false;
            }
            else
            {
                m_ctrlButtonLabel.m_btnSELMONI.IsEnabled = !isOff;
                m_ctrlButtonLabel.m_btnON.IsEnabled = !isOff;
            }

            // Off strips get a null data context, so their bindings show nothing and write nothing
            // back to the status object.
            object objContext = isOff ? null : ActiveStatusObject;
            m_ctrlButtonLabel.DataContext = objContext;
            m_sliderFader.DataContext = objContext;
            m_nudFaderValue.DataContext = objContext;

            // Slider and numeric box move only on an assigned, enabled channel outside setting
            // mode.
            m_sliderFader.IsEnabled = !isOff && !IsSettingMode;
            m_nudFaderValue.IsEnabled = !isOff && !IsSettingMode;
        }
    }
}
