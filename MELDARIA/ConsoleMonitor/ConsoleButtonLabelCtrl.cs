/*
 * Drives one console strip's two momentary buttons, the monitor select button and the ON button,
 * and its channel-name text. The constructor wires preview mouse handlers and binds four bool
 * dependency properties two-way to same-named paths on the DataContext. Holding a button sets its
 * switch property true and releasing it sets it false, while LED changes from the source arrive
 * through TargetUpdated and recolor the matching button. Each button's brush is picked from its
 * switch and LED flags out of six brushes shared by all instances. In setting mode the switches
 * are left alone, and releasing the monitor button raises ConsoleChannelSetting carrying ModulePos
 * instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MELDARIA.WPFHelper;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// ConsoleButtonLabelCtrl.xaml 的互動邏輯
    /// </summary>
    public partial class ConsoleButtonLabelCtrl : UserControl
    {
        #region Static Variable

        /// <summary>
        /// The brushes are static, so every instance shares one set; each one is looked up by the
        /// first constructor that finds it null and then reused.
        /// </summary>
        private static Brush m_brBtnON = null;
        private static Brush m_brBtnONgreen = null;
        private static Brush m_brBtnOFF = null;
        private static Brush m_brBtnPressedON = null;
        private static Brush m_brBtnPressedONgreen = null;
        private static Brush m_brBtnPressedOFF = null;

        #endregion

        #region Attribute
        
        /// <summary>
        /// 是否為設定模式
        /// </summary>
        private bool m_bSettingMode;

        #endregion

        #region Property

        /// <summary>
        /// 本面板所屬面板編號（含上側及下側面板）
        /// </summary>
        public int ModulePos { get; set; }

        /// <summary>
        /// 監聽開關狀態
        /// </summary>
        public bool MonitorSWOn
        {
            get
            {
                return (bool)this.GetValue(MonitorSWOnProperty);
            }
            set
            {
                SetValue(MonitorSWOnProperty, value);
            }
        }
        /// <summary>
        /// Registered without metadata, so the default is false and a change runs no callback;
        /// recoloring relies on the TargetUpdated handler and the mouse handlers instead.
        /// </summary>
        public static readonly DependencyProperty MonitorSWOnProperty =
            DependencyProperty.Register(
            name: "MonitorSWOn",
            propertyType: typeof(bool),
            ownerType: typeof(ConsoleButtonLabelCtrl));

        /// <summary>
        /// 監聽主機狀態燈號
        /// </summary>
        public bool MonitorLEDOn
        {
            get
            {
                return (bool)this.GetValue(MonitorLEDOnProperty);
            }
            set
            {
                SetValue(MonitorLEDOnProperty, value);
            }
        }
        public static readonly DependencyProperty MonitorLEDOnProperty =
            DependencyProperty.Register(
            name: "MonitorLEDOn",
            propertyType: typeof(bool),
            ownerType: typeof(ConsoleButtonLabelCtrl));

        /// <summary>
        /// 院區開關狀態
        /// </summary>
        public bool ChannelSWOn
        {
            get
            {
                return (bool)this.GetValue(ChannelSWOnProperty);
            }
            set
            {
                SetValue(ChannelSWOnProperty, value);
            }
        }
        public static readonly DependencyProperty ChannelSWOnProperty =
            DependencyProperty.Register(
            name: "ChannelSWOn",
            propertyType: typeof(bool),
            ownerType: typeof(ConsoleButtonLabelCtrl));

        /// <summary>
        /// 院區主機狀態燈號
        /// </summary>
        public bool ChannelLEDOn
        {
            get
            {
                return (bool)this.GetValue(ChannelLEDOnProperty);
            }
            set
            {
                SetValue(ChannelLEDOnProperty, value);
            }
        }
        public static readonly DependencyProperty ChannelLEDOnProperty =
            DependencyProperty.Register(
            name: "ChannelLEDOn",
            propertyType: typeof(bool),
            ownerType: typeof(ConsoleButtonLabelCtrl));

        /// <summary>
        /// 目前之設定模式
        /// </summary>
        public bool IsSettingMode
        {
            get
            {
                return this.m_bSettingMode;
            }
            set
            {
                // Entering setting mode disables the name text and recolors the monitor button so
                // the LED no longer affects it; leaving only re-enables the text, and the button
                // keeps its brush until the next recolor.
                m_bSettingMode = value;
                if (m_bSettingMode)
                {
                    m_tbChName.IsEnabled = false;
                    ChangeSetSELMONIButtonColor();
                }
                else
                {
                    m_tbChName.IsEnabled = true;
                }
            }
        }
        #endregion

        #region Event - ConsoleChannelSetting

        /// <summary>
        /// It bubbles, so a container holding many strips can handle it in one place; the sender's
        /// ModulePos travels as the args' source.
        /// </summary>
        public static readonly RoutedEvent ConsoleChannelSettingEvent
            = EventManager.RegisterRoutedEvent(
                "ConsoleChannelSetting",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ConsoleButtonLabelCtrl));

        /// <summary>
        /// 面板之「頻道名稱」被點擊以設定監聽頻道時引發之事件
        /// </summary>
        public event RoutedEventHandler ConsoleChannelSetting
        {
            add { this.AddHandler(ConsoleChannelSettingEvent, value); }
            remove { this.RemoveHandler(ConsoleChannelSettingEvent, value); }
        }
        #endregion

        /// <summary>
        /// 建構式
        /// </summary>
        public ConsoleButtonLabelCtrl()
        {
            try
            {
                InitializeComponent();

                // FindResource searches from this control up to the application resources and
                // throws if the key is missing, which the catch logs and rethrows; 'as Brush'
                // leaves null if the resource has another type, and the next instance then looks
                // again.
                if (m_brBtnON == null)
                    m_brBtnON = this.FindResource("Button_Background_On_Brush") as Brush;
                if (m_brBtnONgreen == null)
                    m_brBtnONgreen = this.FindResource("Button_Background_OnGreen_Brush") as Brush;
                if (m_brBtnOFF == null)
                    m_brBtnOFF = this.FindResource("Button_Background_Off_Brush") as Brush;
                if (m_brBtnPressedON == null)
                    m_brBtnPressedON = this.FindResource("Button_Background_PressedOn_Brush") as Brush;
                if (m_brBtnPressedONgreen == null)
                    m_brBtnPressedONgreen = this.FindResource("Button_Background_PressedOnGreen_Brush") as Brush;
                if (m_brBtnPressedOFF == null)
                    m_brBtnPressedOFF = this.FindResource("Button_Background_PressedOff_Brush") as Brush;


                // Preview (tunneling) handlers run before the Button's own mouse handling, which
                // lets the down handler mark the press handled.
                m_btnSELMONI.PreviewMouseLeftButtonDown += m_btnSELMONI_PreviewMouseLeftButtonDown;
                m_btnSELMONI.PreviewMouseLeftButtonUp += m_btnSELMONI_PreviewMouseLeftButtonUp;
                m_btnON.PreviewMouseLeftButtonDown += m_btnON_PreviewMouseLeftButtonDown;
                m_btnON.PreviewMouseLeftButtonUp += m_btnON_PreviewMouseLeftButtonUp;

                Binding bind;

                // No Source is set, so this binding and the ones below resolve against the
                // DataContext the control inherits.
                bind = new Binding("NameObj.Name");
                bind.Mode = BindingMode.OneWay;
                // Needed so TargetUpdated fires on the text block and the font size follows each
                // new name.
                bind.NotifyOnTargetUpdated = true;
                m_tbChName.SetBinding(TextBlock.TextProperty, bind);

                m_tbChName.TargetUpdated += m_tbChName_TargetUpdated;

                // The switch properties are written by the mouse handlers, and TwoWay pushes those
                // writes back to the DataContext; they do not request TargetUpdated, so a
                // source-side switch change does not recolor.
                bind = new Binding("MonitorSWOn");
                bind.Mode = BindingMode.TwoWay;
                SetBinding(MonitorSWOnProperty, bind);

                bind = new Binding("MonitorLEDOn");
                bind.Mode = BindingMode.TwoWay;
                // The LED properties request TargetUpdated so that a source-side LED change
                // reaches ConsoleButtonLabelCtrl_TargetUpdated and recolors the button.
                bind.NotifyOnTargetUpdated = true;
                SetBinding(MonitorLEDOnProperty, bind);

                bind = new Binding("ChannelSWOn");
                bind.Mode = BindingMode.TwoWay;
                SetBinding(ChannelSWOnProperty, bind);

                bind = new Binding("ChannelLEDOn");
                bind.Mode = BindingMode.TwoWay;
                bind.NotifyOnTargetUpdated = true;
                SetBinding(ChannelLEDOnProperty, bind);

                // TargetUpdated bubbles, so this handler also receives the text block's update;
                // that update's property is Text, which matches neither branch.
                TargetUpdated += ConsoleButtonLabelCtrl_TargetUpdated;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 當目標綁定一更新至來源時之事件處理
        /// </summary>
        private void m_tbChName_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Shorter names get the larger font: 'CH12' (4 characters) gives 20, while
                // 'CH-123' (6) gives 12.
                int nChNameLength = this.m_tbChName.Text.Length;
                if (nChNameLength < 5)
                {
                    this.m_tbChName.FontSize = 20;
                }
                else
                {
                    this.m_tbChName.FontSize = 12;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當目標綁定一更新至來源時之事件處理
        /// </summary>
        private void ConsoleButtonLabelCtrl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Properties are compared by name because both LED properties and the text block's
                // Text property arrive through this one bubbled event.
                if (e.Property.Name == MonitorLEDOnProperty.Name)
                {
                    ChangeSetSELMONIButtonColor();
                }
                else if (e.Property.Name == ChannelLEDOnProperty.Name)
                {
                    ChangeSetONButtonColor();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當「監聽」被按下時之事件處理
        /// </summary>
        private void m_btnSELMONI_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Outside setting mode the button is momentary: MonitorSWOn is true only while the
                // left button is held.
                if (!IsSettingMode)
                {
                    MonitorSWOn = true;
                    ChangeSetSELMONIButtonColor();
                    // Capturing the mouse makes the release reach this button even after the
                    // pointer moves off it, so MonitorSWOn is not left true.
                    m_btnSELMONI.CaptureMouse();
                }
                else
                {
                    // In setting mode only the pressed look is shown; the channel is chosen on
                    // release.
                    m_btnSELMONI.Background = m_brBtnPressedOFF;
                }
                // Marks the press handled so the Button underneath does not process it.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當「監聽」被放開時之事件處理
        /// </summary>
        private void m_btnSELMONI_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!IsSettingMode)
                {
                    MonitorSWOn = false;
                    ChangeSetSELMONIButtonColor();
                    m_btnSELMONI.ReleaseMouseCapture();
                }
                else
                {
                    m_btnSELMONI.Background = m_brBtnOFF;

                    // The boxed ModulePos is passed as the event source; ConsoleViewPanel's
                    // handler reads it back from OriginalSource to know which strip was clicked.
                    RaiseEvent(new RoutedEventArgs(
                        ConsoleChannelSettingEvent,
                        this.ModulePos));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當「ＯＮ」被按下時之事件處理
        /// </summary>
        private void m_btnON_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Mirrors the monitor button for ChannelSWOn, but without mouse capture, and does
                // nothing in setting mode.
                if (!IsSettingMode)
                {
                    ChannelSWOn = true;
                    ChangeSetONButtonColor();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 當「ＯＮ」被放開時之事件處理
        /// </summary>
        private void m_btnON_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!IsSettingMode)
                {
                    ChannelSWOn = false;
                    ChangeSetONButtonColor();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 綁定實際頻道資訊
        /// </summary>
        public void Bind(FlowView.ChannelDataObj objChData)
        {
            // A null object, or one whose ChArea is None, clears the tooltip; otherwise the
            // tooltip shows the unit ID above a ChannelLabel for the channel.
            if (objChData != null && objChData.ChArea != LANVEMEX.Data.CHAREA.None)
            {
                FlowView.ChannelLabel lblChannel = new FlowView.ChannelLabel(objChData);
                Label lblUnitID = new Label();
                // FindResource throws if LabelStyle_ID is missing, and this method has no catch,
                // so that error reaches the caller.
                lblUnitID.Style = this.FindResource("LabelStyle_ID") as Style;
                lblUnitID.Content = objChData.UnitID.ToString();
                StackPanel stackPanel = new StackPanel();
                stackPanel.Orientation = Orientation.Vertical;
                stackPanel.Children.Add(lblUnitID);
                stackPanel.Children.Add(lblChannel);
                ToolTip tip = new ToolTip();
                tip.Content = stackPanel;
                this.m_bdChName.ToolTip = tip;

                // Recolors against the flags currently bound, so the button matches the newly
                // bound channel.
                ChangeSetSELMONIButtonColor();
            }
            else
            {
                this.m_bdChName.ToolTip = null;
            }
        }

        /// <summary>
        /// Picks the monitor button brush from MonitorLEDOn and MonitorSWOn. LED off gives OFF or
        /// PressedOFF and LED on gives ONgreen or PressedONgreen, using the pressed variant while
        /// the switch is held. In setting mode the LED is ignored, so LED on with the switch
        /// released still shows OFF.
        /// </summary>
        private void ChangeSetSELMONIButtonColor()
        {
            Brush brColor;
            
            if (!this.m_bSettingMode)
            {
                if (!this.MonitorLEDOn)
                {
                    if (!this.MonitorSWOn)
                    {
                        brColor = m_brBtnOFF;
                    }
                    else
                    {
                        brColor = m_brBtnPressedOFF;
                    }
                }
                else
                {
                    if (!this.MonitorSWOn)
                    {
                        brColor = m_brBtnONgreen;
                    }
                    else
                    {
                        brColor = m_brBtnPressedONgreen;
                    }
                }
            }
            else
            {
                if (!this.MonitorSWOn)
                {
                    brColor = m_brBtnOFF;
                }
                else
                {
                    brColor = m_brBtnPressedOFF;
                }
            }

            m_btnSELMONI.Background = brColor;
        }

        /// <summary>
        /// Uses the same table as the monitor button over ChannelLEDOn and ChannelSWOn, but a lit
        /// LED uses the ON brushes instead of the green ones; for example, LED on with the switch
        /// held gives PressedON.
        /// </summary>
        private void ChangeSetONButtonColor()
        {
            Brush brColor;
            
            if (!this.ChannelLEDOn)
            {
                if (!this.ChannelSWOn)
                {
                    brColor = m_brBtnOFF;
                }
                else
                {
                    brColor = m_brBtnPressedOFF;
                }
            }
            else
            {
                if (!this.ChannelSWOn)
                {
                    brColor = m_brBtnON;
                }
                else
                {
                    brColor = m_brBtnPressedON;
                }
            }

            m_btnON.Background = brColor;
        }
    }
}
