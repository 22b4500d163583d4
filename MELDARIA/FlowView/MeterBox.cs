/*
 * Shows one level meter as a box button, with a left meter, a right meter for the stereo case and,
 * for some box type and channel area pairs, a monitor button. BindObject gives each meter its own
 * LevelStatusObj as DataContext. When monitoring is allowed, it binds two dependency properties of
 * the box to IsSelectingMonitor on a MonitorSelectStatusObj, which becomes the box's DataContext.
 * A press on the monitor button flips MonitorSWOn, which writes back two-way, and the
 * TargetUpdated handler recolors the button when the one-way MonitorLEDOn binding updates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Converters;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.MeterPanel;

#region Class
namespace MELDARIA.FlowView
{
    /// <summary>
    /// Box Button Class for Meter  
    /// </summary>
    public class MeterBox : BoxButton
    {
        #region Constructor
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="nType">Input Unit Type.</param>
        /// <param name="nBoxType">Meter BoxType.</param> 
        /// <param name="cai">ChannelArea.</param>
        public MeterBox(UnitIDType nUnitID, BOXTYPE nBoxType, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, nBoxType, cai, nOrder)
        {
            try
            {
                ControlTemplate ct = FindResource("ControlTemplate_MeterBox") as ControlTemplate;
                this.m_BoxButton.Template = ct;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set by BindObject to the left-channel level object.
        /// </summary>
        public  LevelStatusObj ActiveObject { get; private set; }
        public LevelStatusObj ActiveRObject { get; private set; }
        /// <summary>
        /// Two-way bound to IsSelectingMonitor in BindObject; the mouse-down handler flips it to
        /// pass the switch press to the monitor object.
        /// </summary>
        public static readonly DependencyProperty MonitorSWOnProperty = DependencyProperty.Register("MonitorSWOn", typeof(bool), typeof(MeterBox));

        /// <summary>
        /// This box is a meter box
        /// </summary>
        public override bool IsMeterBox
        {
            // Every MeterBox reports itself as a meter box.
            get { return true; }
        }

        /// <summary>
        /// Whether the monitor button is available for this box
        /// </summary>
        public bool IsEnableMonitor
        {
            get
            {
                // Monitoring is allowed only for the listed box type and channel area pairs; every
                // other pair falls through to false. For example, OUT_METER in COBRAOutput gives
                // true, OUT_METER in Input gives false, and GROUP_MEMBER gives false in any area.
                switch (BoxType)
                {
                    case BOXTYPE.BUS_AFMETER:
                        {
                            switch (ChArea)
                            {
                                case CHAREA.AudioBus:
                                case CHAREA.ExtInBus:
                                case CHAREA.CobraBus:
                                    {
                                        return true;
                                    }

                                default: break;
                            }
                        }
                        break;

                    case BOXTYPE.IN_METER:
                        {
                            switch (ChArea)
                            {
                                case CHAREA.Input:
                                case CHAREA.ExtInBus:
                                    {
                                        return true;
                                    }

                                default: break;
                            }
                        }
                        break;

                    case BOXTYPE.OUT_METER:
                        {
                            switch (ChArea)
                            {
                                case CHAREA.Output:
                                case CHAREA.COBRAOutput:
                                    {
                                        return true;
                                    }

                                default: break;
                            }
                        }
                        break;

                    case BOXTYPE.AMLEVEL_METER:
                        {
                            switch (ChArea)
                            {
                                case CHAREA.OUTPUT_AMLEVEL:                                    
                                    {
                                        return true;
                                    }

                                default: break;
                            }
                        }
                        break;

                    case BOXTYPE.GROUP_MEMBER:
                        {
                            
                        }
                        break;

                    default: break;
                }

                return false;
            }
        }
        /// <summary>
        /// SW
        /// </summary>
        public bool MonitorSWOn
        {
            get { return (bool)GetValue(MonitorSWOnProperty); }
            set { SetValue(MonitorSWOnProperty, value); }
        }

        /// <summary>
        /// One-way bound to IsSelectingMonitor with NotifyOnTargetUpdated, so each update raises
        /// TargetUpdated on the box and the handler recolors the button.
        /// </summary>
        public static readonly DependencyProperty MonitorLEDOnProperty = DependencyProperty.Register("MonitorLEDOn", typeof(bool), typeof(MeterBox));
        /// <summary>
        /// LED
        /// </summary>
        public bool MonitorLEDOn
        {
            get { return (bool)GetValue(MonitorLEDOnProperty); }
            set { SetValue(MonitorLEDOnProperty, value); }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// TargetUpdated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeterBox_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // TargetUpdated can come from any binding on the box that asks for it, so the property
            // name filters for the LED. Errors are logged and not rethrown, leaving the color
            // unchanged.
            try
            {
                //press sw, update Monitor LED.
                if (e.Property.Name == MonitorLEDOnProperty.Name)
                {
                    Button b = this.m_BoxButton.Template.FindName("m_btnMonOn", this.m_BoxButton) as Button;
                    if (b != null)
                    {
                        // When the LED is on the button gets the green brush, and when it is off
                        // the blue one. If a lookup throws or yields null, the background stays as
                        // it was.
                        Brush bOn = FindResource("LevelMeterBackground_NormalGreen") as Brush;  //base on LevelMeterBackground.xaml
                        Brush bOff = FindResource("Free_Blue") as Brush;
                        if (bOn != null && bOff != null)
                        {
                            b.Background = MonitorLEDOn ? bOn : bOff;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// PreviewMouseLeftButtonDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Flips the switch. The two-way binding sends the new value to IsSelectingMonitor,
                // and the LED follows when the source reports the change.
                if (!this.MonitorSWOn)  //MonitorSelectStatusObj.IsSelectingMonitor false
                {
                    this.MonitorSWOn = true;
                }
                else
                {
                    this.MonitorSWOn = false;   //MonitorSelectStatusObj.IsSelectingMonitor false
                }

                // Marking the preview event handled stops the press from reaching the button's own
                // handling, so a press only toggles the switch.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// PreviewMouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMon_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The matching release is swallowed too, so the button does not see a lone
                // mouse-up.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Function
        /// <summary>
        /// Bind DB Object
        /// </summary>
        /// <param name="objLevel"></param>
        /// <param name="objLevelR"></param>
        /// <param name="objMonitor"></param>
        public void BindObject(LevelStatusObj objLevel, LevelStatusObj objLevelR, MonitorSelectStatusObj objMonitor)
        {
            this.DataContext = null;  //for VirtualizingStackPanel situation
            this.ActiveObject = objLevel;
            object meterLobj = this.m_BoxButton.Template.FindName("m_meterL", this.m_BoxButton);
            MeterCtrl meterLeft = meterLobj as MeterCtrl;
            if (meterLeft != null)
            {
                // Both meters use the same Level path and the same two numeric arguments. Each
                // meter has its own DataContext, so neither is affected by the box's DataContext
                // set below.
                meterLeft.BindParameter("Level", 96, 0);
                meterLeft.DataContext = objLevel;
            }

            //If WidthType is Stereo and IsEven is False
            if (this.ButtonEntity.IsStereo && !this.ButtonEntity.IsEven)
            {
                // The right meter and the centre rectangle are shown only for a stereo box that is
                // not the even one. For the even case, SetStereoSize calls CreateStereoEvenBox
                // instead.
                MeterCtrl meterRight = this.m_BoxButton.Template.FindName("m_meterR", this.m_BoxButton) as MeterCtrl;
                if (meterRight != null)
                {
                    meterRight.Visibility = Visibility.Visible;
                    meterRight.BindParameter("Level", 96, 0);
                    meterRight.DataContext = objLevelR; 
                }
                Rectangle RectC = this.m_BoxButton.Template.FindName("m_rectC", this.m_BoxButton) as Rectangle;
                if (RectC != null)
                {
                    RectC.Visibility = Visibility.Visible;
                } 
            }
            //if DataContext is null, xml not bind object.
            if (this.IsEnableMonitor)
            {
                // The earlier handlers are removed before adding, so a reused box that is bound
                // again keeps one subscription each.
                Button btnMon = this.m_BoxButton.Template.FindName("m_btnMonOn", this.m_BoxButton) as Button;
                if (btnMon != null)
                {
                    btnMon.Visibility = Visibility.Visible;
                    this.TargetUpdated -= new EventHandler<DataTransferEventArgs>(this.MeterBox_TargetUpdated);
                    btnMon.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(this.btnMon_PreviewMouseLeftButtonDown);
                    btnMon.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(this.btnMon_PreviewMouseLeftButtonUp);
                    this.TargetUpdated +=new EventHandler<DataTransferEventArgs>(this.MeterBox_TargetUpdated);
                    btnMon.PreviewMouseLeftButtonDown +=new MouseButtonEventHandler(this.btnMon_PreviewMouseLeftButtonDown);
                    btnMon.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.btnMon_PreviewMouseLeftButtonUp);

                    // Three bindings read IsSelectingMonitor from the DataContext set at the end:
                    // the button's on/off text, the two-way switch and the one-way LED that raises
                    // TargetUpdated.
                    Binding b1 = new Binding("IsSelectingMonitor");             
                    b1.Mode = BindingMode.OneWay;
                    b1.Converter = new BooleanToOnOffStringConverter();
                    btnMon.SetBinding(ContentControl.ContentProperty, b1);

                    b1 = new Binding("IsSelectingMonitor");     
                    b1.Mode = BindingMode.TwoWay;
                    this.SetBinding(MonitorSWOnProperty, b1);

                    b1 = new Binding("IsSelectingMonitor");
                    b1.Mode = BindingMode.OneWay;
                    b1.NotifyOnTargetUpdated = true;
                    this.SetBinding(MonitorLEDOnProperty, b1);

                    // Set last, after all bindings exist. If monitoring is not allowed or the
                    // button is missing, the box's DataContext stays null from the start of this
                    // method.
                    this.DataContext = objMonitor;
                }
            }
        }

        /// <summary>
        /// Swaps only the monitor object behind the bindings made in BindObject. Boxes without
        /// monitoring ignore the call, so their DataContext is not changed.
        /// </summary>
        public void RebindMonitorSelectStatuObject(MonitorSelectStatusObj objMonitor)
        {
            if (this.IsEnableMonitor)
            {
                this.DataContext = objMonitor;    
            }
        }

        /// <summary>
        /// Set BoxButton Stereo Size
        /// </summary>
        /// <param name="bStereo">if true, width change to double size. </param>
        public override void SetStereoSize(bool bStereo)
        {
            // IsStereo is stored in every case. Only a stereo box with IsEven true gets
            // CreateStereoEvenBox here; an odd stereo box shows its right meter in BindObject.
            this.ButtonEntity.IsStereo = bStereo;
            if (bStereo)
            {
                if (this.ButtonEntity.IsEven)
                {
                    CreateStereoEvenBox();  //IsEven
                }
            }
        }

        #endregion
    }
}
#endregion
