/*
 * Shows an audio level as four LED shapes, each lit or dark by a fixed threshold. BindObject
 * attaches a LevelStatusObj by binding the LevelValue dependency property one-way to its Level
 * property and showing a short label for its level area. Passing null drops that binding, darkens
 * every LED and clears the label. Each bound update raises TargetUpdated, whose handler redraws
 * the LEDs unless IsSettingMode is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// ConsoleLEDCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ConsoleLEDCtrl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is 0.0 and there is no change callback; the
        /// LEDs repaint only through TargetUpdated or a direct DrawLevelMeter call.
        /// </summary>
        public static readonly DependencyProperty LevelValueProperty =
           DependencyProperty.Register("LevelValue", typeof(double), typeof(ConsoleLEDCtrl));
        public ConsoleLEDCtrl()
        {
            InitializeComponent();

            // FindResource throws if a key is missing, and the as-cast leaves the field null if
            // the resource is not a Brush.
            _GreenOn = this.FindResource("GreenLED_ON") as Brush;
            _GreenOff = this.FindResource("GreenLED_OFF") as Brush;

            _YellowOn = this.FindResource("YellowLED_ON_Brush") as Brush;
            _YellowOff = this.FindResource("YellowLED_OFF_Brush") as Brush;

            _RedOn = this.FindResource("RedLED_ON_Brush") as Brush;
            _RedOff = this.FindResource("RedLED_OFF_Brush") as Brush;
        }

        /// <summary>
        /// 当前绑定的对象
        /// </summary>
        public LevelStatusObj ActiveObject { get; private set; }

        public double LevelValue
        {
            get { return Convert.ToDouble(this.GetValue(ConsoleLEDCtrl.LevelValueProperty)); }
            set { this.SetValue(ConsoleLEDCtrl.LevelValueProperty, value); }
        }

        /// <summary>
        /// 是否为设置模式，设置模式时不重绘电平表
        /// </summary>
        public bool IsSettingMode { get; set; }

        private void ConsoleLEDCtrl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // TargetUpdated is raised for any binding on this element that asks for it, so the
                // property name picks out LevelValue updates.
                if (e.Property.Name == ConsoleLEDCtrl.LevelValueProperty.Name && !IsSettingMode)
                {
                    DrawLevelMeter();
                }
            }
            catch (Exception exp)
            {
                // A failed redraw is only logged, so the LEDs keep their last states.
                LoggingHelper.ErrorLog(exp);
            }
        }

        /// <summary>
        /// 根据传入的数据，将电平表LED灯重新绘制
        /// </summary>
        public void DrawLevelMeter()
        {
            // The thresholds stack: at 15 the red LED is off while the yellow and both green LEDs
            // are on; at -50 all four are off.
            LED_PEAK.Fill = (LevelValue >= 19) ? _RedOn : _RedOff;
            LED_12dB.Fill = (LevelValue >= 12) ? _YellowOn : _YellowOff;
            LED_0dB.Fill = (LevelValue >= 0) ? _GreenOn : _GreenOff;
            LED_40dB.Fill = (LevelValue >= -40.0f) ? _GreenOn : _GreenOff;
        }
        /// <summary>
        /// Placeholders until the constructor assigns the resource brushes.
        /// </summary>
        private Brush _GreenOn = Brushes.Transparent;
        private Brush _GreenOff = Brushes.Transparent;

        private Brush _YellowOn = Brushes.Transparent;
        private Brush _YellowOff = Brushes.Transparent;

        private Brush _RedOn = Brushes.Transparent;
        private Brush _RedOff = Brushes.Transparent;
        /// <summary>
        /// 绑定对象
        /// </summary>
        /// <param name="objLevel"></param>
        public void BindObject(LevelStatusObj objLevel)
        {
            this.ActiveObject = objLevel;
            if (objLevel != null)
            {
                BindLevelValue("Level", ActiveObject);
                // The label depends only on AreaInfo.LevelArea, and it is set once here rather
                // than updated by the binding.
                this.m_tbMeterPos.Text = GetLevelAreaText(ActiveObject.AreaInfo.LevelArea);
            }
            else
            {
                // The reset runs only if a binding exists, so unbinding an already unbound control
                // does not repaint it.
                if (BindingOperations.IsDataBound(this, ConsoleLEDCtrl.LevelValueProperty))
                {
                    BindingOperations.ClearBinding(this, ConsoleLEDCtrl.LevelValueProperty);
                    // -71 is below every threshold in DrawLevelMeter, so the redraw turns all four
                    // LEDs off.
                    LevelValue = -71;
                    DrawLevelMeter();
                }
                m_bdMeterPos.DataContext = null;
                this.m_tbMeterPos.Text = "";
            }
        }

        /// <summary>
        /// 根据Level检测位置的值转化为文本
        /// </summary>
        /// <param name="nLevelArea"></param>
        /// <returns></returns>
        private static string GetLevelAreaText(LEVELAREA nLevelArea)
        {
            // Inputs and pre-fader buses map to PFL, post-fader buses and outputs map to AFL, and
            // TotalGain maps to TGL.
            switch (nLevelArea)
            {
                case LEVELAREA.AudioInput:
                case LEVELAREA.COBRAInput:
                    return "PFL";
                case LEVELAREA.AudioBusPreFader:
                case LEVELAREA.ExtInBusPreFader:
                case LEVELAREA.CobraNetBusPreFader:
                    return "PFL";
                case LEVELAREA.AudioBusPostFader:
                case LEVELAREA.ExtInBusPostFader:
                case LEVELAREA.CobraNetBusPostFader:
                    return "AFL";
                case LEVELAREA.AudioOutput:
                case LEVELAREA.COBRAOutput:
                    return "AFL";
                   
                case LEVELAREA.TotalGain:
                    return "TGL";
                case LEVELAREA.None:
                // None and any unlisted area show no label.
                default:
                    return "";
            }

        }
        //绑定数据
        public void BindLevelValue(string bindPath,object bindSource)
        {
            Binding b = new Binding(bindPath);
            b.Source = bindSource;
            b.Mode = BindingMode.OneWay;
            b.NotifyOnTargetUpdated = true;
            // SetBinding replaces any earlier binding on LevelValue, so rebinding to a new source
            // drops the old one.
            this.SetBinding(ConsoleLEDCtrl.LevelValueProperty, b);
            // The earlier handler is removed before adding, so DrawLevelMeter runs once per update
            // however many times the control is rebound.
            this.TargetUpdated -= new EventHandler<DataTransferEventArgs>(ConsoleLEDCtrl_TargetUpdated);
            this.TargetUpdated += new EventHandler<DataTransferEventArgs>(ConsoleLEDCtrl_TargetUpdated);
            

        }
       
        

    }
}
