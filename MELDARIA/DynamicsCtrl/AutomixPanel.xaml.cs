/*
 * Edits one automix channel's gate settings. BindObject must run first: it stores the AutomixObj,
 * points each value button's DataContext at it so the path-only bindings made in the constructor
 * start resolving, and adds the group, gate LED and name bindings. Each setting then has a button
 * and a spin button. Threshold, hysteresis and depth open an integer dialog; hold, attack and
 * release open a selection menu whose Closed handler writes the chosen index; spin clicks step the
 * value by one. A per-channel ProtectionLevel dependency property enables or disables the editing
 * controls against the logged-on user's level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.LegacyControls;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// AutomixPanel.xaml 的互動邏輯
    /// </summary>
    public partial class AutomixPanel : UserControl, IBindAutomixObject, ISetActiveExpression
    {
        /// <summary>
        /// Builds the XAML tree and creates the button bindings with a path but no source, so they
        /// show nothing until BindObject gives each button a DataContext. A failure here is logged
        /// and then rethrown to whoever creates the panel.
        /// </summary>
        public AutomixPanel()
        {
            try
            {
                InitializeComponent();

                // 設定繫結
                m_btnGThresh.SetBinding(Button.ContentProperty, "GateThreshText");
                m_btnGHysteresis.SetBinding(Button.ContentProperty, "GateHysteresisText");
                m_btnGDepth.SetBinding(Button.ContentProperty, "GateDepthText");
                m_btnGHold.SetBinding(Button.ContentProperty, "GateHoldText");
                m_btnGAttack.SetBinding(Button.ContentProperty, "GateAttackText");
                m_btnGRelease.SetBinding(Button.ContentProperty, "GateReleaseText");
				// Two-way, so toggling the gate button writes IsGateOn back to the bound object as
				// well as reflecting it.
				Binding binding = new Binding("IsGateOn");
				binding.Mode = BindingMode.TwoWay;
				m_btnGateOn.SetBinding(ToggleButton.IsCheckedProperty, binding);
                // The same toggle also takes its caption from GateOnOffText, so the text follows
                // the object's state instead of being set in code.
                m_btnGateOn.SetBinding(Button.ContentProperty, "GateOnOffText");
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
                throw E;
            }
        }

        /// <summary>
        /// Guards BindObject: only the first call binds, later calls are ignored, and the panel
        /// stays tied to its first AutomixObj.
        /// </summary>
        private bool m_bBinded = false;

        // 視為這個面板所控制的物件
        public AutomixObj ActiveObject
        {
            // Stays null until BindObject runs; the gate setting handlers check it for null before
            // use.
            get;
            private set;
        }

        // 1.IBindAutomixObject
        public void BindObject(AutomixObj objAutomix)
        {
            if (!m_bBinded)
            {
                m_bBinded = true;

                // Stored before any binding is made because the bindings below use it as source or
                // DataContext. The protection binding that follows is keyed by unit, channel area,
                // channel and the automix input box index, and its value drives
                // OnProtectionLevelChanged.
                ActiveObject = objAutomix;

                // [Protection]
                this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(
                    objAutomix.UnitID
                    , objAutomix.ChArea
                    , objAutomix.Channel
                    , Convert.ToInt32(InputBoxOrder.IN_AUTOMIX)));

                // [視覺顯示區] - 設定繫結
                // 1.Group
				Binding GroupName = new Binding("GroupText");
				// The group binding uses an explicit source rather than a DataContext, and one
				// Binding object serves both the text and group-content properties of the group
				// button.
				GroupName.Source = ActiveObject;
				// Raises TargetUpdated on the group button each time a new group text is pushed to
				// it.
				GroupName.NotifyOnTargetUpdated = true;
				m_btnGroup.SetBinding(MenuGroupButton.TextContentProperty, GroupName);
				m_btnGroup.SetBinding(MenuGroupButton.GroupContentProperty, GroupName);

                // 2.Threshold
                m_btnGThresh.DataContext = ActiveObject;

                // 3.Hysteresis
                m_btnGHysteresis.DataContext = ActiveObject;

                // 4.Depth
                m_btnGDepth.DataContext = ActiveObject;

                // 5.Hold
                m_btnGHold.DataContext = ActiveObject;

                // 6.Attack
                m_btnGAttack.DataContext = ActiveObject;

                // 7.Release
                m_btnGRelease.DataContext = ActiveObject;

                // GateOnOff
                m_btnGateOn.DataContext = ActiveObject;

                // 8.狀態LED - GateClose
				Binding gateClose = new Binding("GateClose");
                // Gate open/closed state lives in a separate status object looked up by unit and
                // channel; if none exists, the LED and the name label are both left unbound.
                GateStatusObj GSO = DataDynamic.GetDB(ActiveObject.UnitID).GetGateStatusObj(ActiveObject.Channel);
                if (GSO != null)
                {
                    gateClose.Source = GSO;
					// The converter turns the GateClose value into the brush that fills the LED
					// ellipse.
					gateClose.Converter = new GateOnOffColorBrushConverter();
                    m_ellGateClose.SetBinding(Ellipse.FillProperty, gateClose);
                    
                    // 名稱
                    m_lblName.SetBinding(TextBlock.TextProperty, "Name");
                    // The Name path resolves against the object's NameObj, not against the
                    // AutomixObj itself.
                    m_lblName.DataContext = ActiveObject.NameObj;
                }
            }
        }

        // 2.ISetActiveExpression
        public void SetActiveExpression(bool bActive)
        {
            // An active panel gets the shared active-border brush from ColorAttribute; an inactive
            // one gets a transparent stroke, which hides the frame without changing the
            // rectangle's size.
            Brush brAttr = (bActive) ? ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder) : Brushes.Transparent;
            m_rectFrame.Stroke = brAttr;
        }


        // Event Handler
        private void m_btnGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu receives the current group and the object's SetGroup method as a
                // delegate; this handler writes no group itself, it only opens the menu.
                m_btnGroup.ContextMenu = new GroupTypeMenu(ActiveObject.Group, ActiveObject.SetGroup);
                m_btnGroup.ContextMenu.IsOpen = true;
                // Clearing the property right after opening ties the menu to this click only, so
                // the button keeps no standing context menu for a right-click to open.
                m_btnGroup.ContextMenu = null;
            }
            catch (Exception E)
            {
                // Errors are logged and swallowed, so a failing click does not escape the event
                // handler.
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_btnGThresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Taken into a local so the null check, the IsEnabled check and the later write
                // all use the same object.
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    // The dialog starts from the current threshold and accepts -50 to 20 dB;
                    // hysteresis below uses 0 to 10 and depth -70 to 0.
                    IntValueDlg DLG = new IntValueDlg("Threshold Setting",
                                                      "Gate Threshold (dB)",
                                                      ActiveObj.GateThresh,
                                                      -50,
                                                      20);
                    // Owning the dialog by the hosting window keeps it in front of that window;
                    // GetWindow gives null if the panel is not inside a window.
                    DLG.Owner = Window.GetWindow(this);
                    bool? bResult = DLG.ShowDialog();
                    // ShowDialog returns a nullable bool; only true applies the value, so false or
                    // null leaves GateThresh as it was.
                    if (bResult == true)
                    {
                        ActiveObj.GateThresh = DLG.Value;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_btnGHysteresis_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    IntValueDlg DLG = new IntValueDlg("Hysteresis Setting",
                                                      "Gate Hysteresis (dB)",
                                                      ActiveObj.GateHysteresis,
                                                      0,
                                                      10);
                    DLG.Owner = Window.GetWindow(this);
                    bool? bResult = DLG.ShowDialog();
                    if (bResult == true)
                    {
                        ActiveObj.GateHysteresis = DLG.Value;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_btnGDepth_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    IntValueDlg DLG = new IntValueDlg("Depth Setting",
                                                      "Gate Depth (dB)",
                                                      ActiveObj.GateDepth,
                                                      -70,
                                                      0);
                    DLG.Owner = Window.GetWindow(this);
                    bool? bResult = DLG.ShowDialog();
                    if (bResult == true)
                    {
                        ActiveObj.GateDepth = DLG.Value;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_btnGHold_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    // Hold, attack and release are indexes into the shared tbGateDucker table. The
                    // menu opens with the current index selected, and the choice is taken in the
                    // Closed handler, not here.
                    var menu = new SelectMenu(AutomixObj.tbGateDucker, ActiveObj.GateHold);
                    // Each click builds a new menu with its own Closed subscription; the Closed
                    // handler then detaches that menu from the button.
                    menu.Closed += new RoutedEventHandler(menuGateHold_Closed);
                    m_btnGHold.ContextMenu = menu;
                    // Opening it from code shows the menu right on the left click instead of
                    // waiting for a right-click.
                    m_btnGHold.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void menuGateHold_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detached first, so the button loses the menu even if the checks below fail or
                // throw.
                m_btnGHold.ContextMenu = null;
                AutomixObj ActiveObj = this.ActiveObject;
                // Checked again because the object's state may have changed while the menu was
                // open.
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    // The menu comes from OriginalSource, not sender; if that is not a SelectMenu,
                    // nothing is written.
                    var menu = e.OriginalSource as SelectMenu;
                    // SelectedIndex is written only when MenuResult is true; otherwise GateHold
                    // keeps its value.
                    if (menu != null && menu.MenuResult)
                    {
                        ActiveObj.GateHold = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_btnGAttack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    var menu = new SelectMenu(AutomixObj.tbGateDucker, ActiveObj.GateAttack);
                    menu.Closed += new RoutedEventHandler(menuGateAttack_Closed);
                    m_btnGAttack.ContextMenu = menu;
                    m_btnGAttack.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void menuGateAttack_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnGAttack.ContextMenu = null;
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        ActiveObj.GateAttack = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_btnGRelease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    var menu = new SelectMenu(AutomixObj.tbGateDucker, ActiveObj.GateRelease);
                    menu.Closed += new RoutedEventHandler(menuGateRelease_Closed);
                    m_btnGRelease.ContextMenu = menu;
                    m_btnGRelease.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void menuGateRelease_Closed(object sender, RoutedEventArgs e)
        {
            try
            {
                m_btnGRelease.ContextMenu = null;
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    var menu = e.OriginalSource as SelectMenu;
                    if (menu != null && menu.MenuResult)
                    {
                        ActiveObj.GateRelease = menu.SelectedIndex;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_spnGThresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    // The spin button reports its direction through OriginalSource as a CLICK
                    // value. Object.Equals compares the boxed values, so any other source changes
                    // nothing.
                    if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        // Reads GateThresh and assigns it plus one through the setter, e.g. -12
                        // becomes -11; no range check is made here.
                        ++ActiveObj.GateThresh;
                    }
                    else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        --ActiveObj.GateThresh;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_spnGHysteresis_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        ++ActiveObj.GateHysteresis;
                    }
                    else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        --ActiveObj.GateHysteresis;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_spnGDepth_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        ++ActiveObj.GateDepth;
                    }
                    else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        --ActiveObj.GateDepth;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_spnGHold_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        // For hold, attack and release, a spin step moves the table index by one
                        // rather than a dB value.
                        ++ActiveObj.GateHold;
                    }
                    else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        --ActiveObj.GateHold;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_spnGAttack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        ++ActiveObj.GateAttack;
                    }
                    else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        --ActiveObj.GateAttack;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        private void m_spnGRelease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutomixObj ActiveObj = this.ActiveObject;
                if (ActiveObj != null && ActiveObj.IsEnabled)
                {
                    if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                    {
                        ++ActiveObj.GateRelease;
                    }
                    else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                    {
                        --ActiveObj.GateRelease;
                    }
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        #region Protection
        /// <summary>
        /// The callback runs only when the value actually changes. If the bound value equals the
        /// default, the controls keep the IsEnabled the XAML gave them.
        /// </summary>
        private static readonly DependencyProperty ProtectionLevelProperty =
            DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel), typeof(AutomixPanel), new FrameworkPropertyMetadata(OnProtectionLevelChanged));

        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        }

        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The static callback only routes the change to the panel's instance method.
                AutomixPanel panel = d as AutomixPanel;
                if (panel != null)
                {
                    panel.OnProtectionLevelChanged();
                }
            }
            catch (Exception E)
            {
                LoggingHelper.ErrorLog(E);
            }
        }

        protected bool IsEnableEdit()
        {
            // Editing is allowed when the channel's protection level is at or below the logged-on
            // user's level; equal levels allow it, and a higher protection level disables editing.
            if (ProtectionLevel <= DataDynamic.UserLogonLevel)
                return true;
            else
                return false;
        }

        protected void OnProtectionLevelChanged()
        {
            // One decision is applied to every editing button, spin button and the gate switch;
            // the name label and LED are not touched. It reads UserLogonLevel only when
            // ProtectionLevel changes, so a logon change alone does not rerun it.
            bool bEnable = IsEnableEdit();
            m_btnGroup.IsEnabled = bEnable;
            m_btnGThresh.IsEnabled = bEnable;
            m_spnGThresh.IsEnabled = bEnable;
            m_btnGHysteresis.IsEnabled = bEnable;
            m_spnGHysteresis.IsEnabled = bEnable;
            m_btnGDepth.IsEnabled = bEnable;
            m_spnGDepth.IsEnabled = bEnable;
            m_btnGHold.IsEnabled = bEnable;
            m_spnGHold.IsEnabled = bEnable;
            m_btnGAttack.IsEnabled = bEnable;
            m_spnGAttack.IsEnabled = bEnable;
            m_btnGRelease.IsEnabled = bEnable;
            m_spnGRelease.IsEnabled = bEnable;
            m_btnGateOn.IsEnabled = bEnable;
        }

        #endregion
    }//class
}//namespace
