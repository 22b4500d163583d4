/*
 * Provides the delay-editing views: a row of per-channel delay panels, an increment selector and
 * an options dialog for the distance unit and the temperature. DelayAllView creates one DelayPanel
 * per delay object. It hands each panel its GetIncrementDelta method, so spin clicks always use
 * the step that is selected at that moment. The options dialog works on copies of the
 * DelaySettings singleton's unit, temperature and scale, and they are written back only when the
 * dialog returns true. Each DelayPanel binds its buttons to its delay object and registers with
 * DelaySettings so that unit or temperature changes make the object re-raise DistanceText. A
 * ProtectionLevel binding then enables or disables the edit controls against the logged-on user
 * level.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MELDARIA.WPFHelper;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LegacyControls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace MELDARIA.DelayCtrl
{
	public partial class DelayOptionDlg : Window
    {
		/// <summary>
		/// Fills the group and button captions from localized resources. Any failure is logged and
		/// rethrown, so the caller never receives a half-built dialog.
		/// </summary>
		public DelayOptionDlg() 
        {
			try
			{
				InitializeComponent();

				m_gbDistance.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.DELAY_DISTANCE;
				m_rdbMeter.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.DELAY_METER_A;
				m_rdbInch.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.DELAY_INCH_A;
				m_rdbFeet.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.DELAY_FEET_A;
				m_gbTemperature.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.DELAY_TEMPERATURE;
				m_rdbCG.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.DELAY_CENTIGRADE_A;
				m_rdbFH.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.DELAY_FAHRENHEIT_A;
				m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
				m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
                throw err;
			}
        }

        /// <summary>
        /// These properties carry the dialog's input and output. The caller sets them before
        /// ShowDialog and reads them back after a true result.
        /// </summary>
        public DELAYUNIT DelayUnit { get; set; }
        /// <summary>
        /// Always held in Celsius: the Fahrenheit handler converts only the displayed text, and
        /// TextChanged converts typed Fahrenheit back before storing.
        /// </summary>
        public double Temperature { get; set; }
        public TEMPERATURESCALE TemperatureScale { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
			try
			{
				// The unit radio is chosen from the DelaySettings singleton, not from DelayUnit. A
				// unit outside meters, inches and feet, such as ms, leaves no unit radio checked.
				switch (DelaySettings.GetInstance().DelayUnit)
				{
					case DELAYUNIT.meters:
						m_rdbMeter.IsChecked = true;
						break;
					case DELAYUNIT.inches:
						m_rdbInch.IsChecked = true;
						break;
					case DELAYUNIT.feet:
						m_rdbFeet.IsChecked = true;
						break;
				}

				// Checking a scale radio runs its Checked handler, which fills m_tbValue. That
				// edit fires TextChanged, which parses the text back. For example, 20 °C shown in
				// Fahrenheit becomes "68.000", and (68 − 32) / 1.8 gives 20 again.
				switch (this.TemperatureScale)
				{
					case TEMPERATURESCALE.Centigrade:
						m_rdbCG.IsChecked = true;
						break;
					case TEMPERATURESCALE.Fahrenheit:
						m_rdbFH.IsChecked = true;
						break;
				}
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
        }

		private void m_btnOK_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Inches and feet are tested first, so any other state, including no unit
				// selected, ends as meters. Temperature and scale are not read here because their
				// handlers keep them current while the dialog is open.
				if (this.m_rdbInch.IsChecked == true)
					this.DelayUnit = DELAYUNIT.inches;
				else if (this.m_rdbFeet.IsChecked == true)
					this.DelayUnit = DELAYUNIT.feet;
				else
					this.DelayUnit = DELAYUNIT.meters;

				this.DialogResult = true;
				this.Close();
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}

		private void m_rdbCG_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				TemperatureScale = TEMPERATURESCALE.Centigrade;
				// F3 always shows three decimals, so 21.5 displays as "21.500".
				m_tbValue.Text = String.Format("{0:F3}", Temperature);
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}

		private void m_rdbFH_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				TemperatureScale = TEMPERATURESCALE.Fahrenheit;
				// Only the displayed text is converted and Temperature stays in Celsius. For
				// example, 25 °C gives 25 × 1.8 + 32 = "77.000".
				m_tbValue.Text = String.Format("{0:F3}", (Temperature * 1.8) + 32);
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}

		private void m_tbValue_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				TextBox tb = e.OriginalSource as TextBox;
				if (tb != null)
				{
					// Selects the whole text of the text box that raised the event.
					tb.SelectAll();
				}
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}

		private void m_tbValue_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				bool bValid = true;

				Temperature = Convert.ToDouble(m_tbValue.Text);

				// convert Fahrenheit to Celsius
				if (m_rdbFH.IsChecked == true)
					Temperature = (Temperature - 32) / 1.8;

				// The accepted range is −30 to 50 °C inclusive, checked after conversion. For
				// example, 122 °F gives 50 °C and is accepted, while 123 °F gives about 50.56 °C
				// and disables OK.
				if (Temperature < -30.0 || Temperature > 50.0)
					bValid = false;

				m_btnOK.IsEnabled = bValid;
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}
	}


	public partial class DelayAllView : UserControl, IBindDelayObjects, IActivatePanel
	{
		/// <summary>
		/// Current spin step. Panels read it through GetIncrementDelta at click time, so a new
		/// selection applies to existing panels without rebinding.
		/// </summary>
		int m_nIncrementDelta;

        public DelayAllView()
        {
			try
			{
				this.InitializeComponent();

				m_gbIncrements.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.INCREMENTS;
				m_btnOption.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OPTION_A;

				string strAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());

				// The stored value (default 1) is compared with entries 1 to 3 of tbDelayIncDelta.
				// Any other stored value selects the first increment radio.
				m_nIncrementDelta = ProfileHelper.GetProfileInt(strAppName, "DelaySettings", "DelayIncDelta", 1);
				if (m_nIncrementDelta == DelaySettings.tbDelayIncDelta[1])
				{
					m_rdbInc2.IsChecked = true;
				}
				else if (m_nIncrementDelta == DelaySettings.tbDelayIncDelta[2])
				{
					m_rdbInc3.IsChecked = true;
				}
				else if (m_nIncrementDelta == DelaySettings.tbDelayIncDelta[3])
				{
					m_rdbInc4.IsChecked = true;
				}
				else
				{
					m_rdbInc1.IsChecked = true;
				}

				// set Distance Text
				m_lblDistance.Text = String.Format("Distance ({0})", DelaySettings.GetInstance().DelayUnit.ToString());
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
                throw err;
			}
        }

        public ChannelAreaInfo ActiveCAI { get; set; }

		/// <summary>
		/// One handler serves all four increment radios and tells them apart by e.OriginalSource.
		/// The chosen step is written to the profile on every change, so the next construction
		/// restores it.
		/// </summary>
		private void m_rdbInc_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (e.OriginalSource == m_rdbInc2)
					m_nIncrementDelta = DelaySettings.tbDelayIncDelta[1];
				else if (e.OriginalSource == m_rdbInc3)
					m_nIncrementDelta = DelaySettings.tbDelayIncDelta[2];
				else if (e.OriginalSource == m_rdbInc4)
					m_nIncrementDelta = DelaySettings.tbDelayIncDelta[3];
				else
					m_nIncrementDelta = DelaySettings.tbDelayIncDelta[0];

				string strAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
				ProfileHelper.WriteProfileInt(strAppName, "DelaySettings", "DelayIncDelta", m_nIncrementDelta);
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}

		private void m_btnOption_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The dialog gets copies of the singleton's values. Nothing is written back unless
				// ShowDialog returns true, so Cancel leaves the settings untouched.
				DelayOptionDlg dlg = new DelayOptionDlg();

                dlg.DelayUnit = DelaySettings.GetInstance().DelayUnit;
                dlg.Temperature = DelaySettings.GetInstance().Temperature;
                dlg.TemperatureScale = DelaySettings.GetInstance().TemperatureScale;
                dlg.Owner = Window.GetWindow(this);

                if (dlg.ShowDialog() == true)
				{
					// Panels registered through BindDelayUnit and BindTemperature handle the
					// resulting target updates in DelayPanel_TargetUpdated and refresh their
					// distance text.
					DelaySettings.GetInstance().DelayUnit = dlg.DelayUnit;
					DelaySettings.GetInstance().Temperature = dlg.Temperature;
					DelaySettings.GetInstance().TemperatureScale = dlg.TemperatureScale;

					// set Distance Text
					m_lblDistance.Text = String.Format("Distance ({0})", dlg.DelayUnit.ToString());
				}
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}

		/// <summary>
		/// Bind Delay for Objects
		/// </summary>
		/// <param name="objects"></param>
		public void BindObjects(DelayObj[] objects)
		{
			// Clear panel
			this.m_panel.Children.Clear();

			// Make DelayPanels
			foreach (DelayObj obj in objects)
			{
				// Each panel receives the delegate rather than the current value, so later
				// increment changes reach it.
				DelayPanel dp = new DelayPanel(GetIncrementDelta);
				dp.BindObject(obj);
				dp.Margin = new Thickness(1, 0, 1, 0);
				this.m_panel.Children.Add(dp);
			}

			// update active channel
			ChangeActivePanel(this.ActiveCAI);
		}

		private int GetIncrementDelta()
		{
			return m_nIncrementDelta;
		}

		#region IActivatePanel

		public void ChangeActivePanel(ChannelAreaInfo cai)
		{
			// ActiveCAI is stored even when it is null. In that case the existing highlights stay
			// as they are.
			this.ActiveCAI = cai;
			if (ActiveCAI == null)
				return;

			int nSteroPairChannel = GetStereoPairChannel(ActiveCAI);

			bool bStereo;

			// check pair stereo channel
			foreach (DelayPanel panel in m_panel.Children)
			{
				// Only the panel on the active channel and the panel on its stereo partner get the
				// active frame. Every other panel is cleared.
				bStereo = false;

				if (panel.ActiveObject.Channel == ActiveCAI.Channel ||
					panel.ActiveObject.Channel == nSteroPairChannel)
				{
					bStereo = true;
				}

				panel.SetActiveExpression(bStereo);
			}
		}

		/// <summary>
		/// Pairs channels only when the active channel's panel is stereo. An even channel pairs
		/// with the one below and an odd channel with the one above, so 4 gives 3 and 3 gives 4.
		/// The method returns 0 when no panel matches or the panel is not stereo.
		/// </summary>
		private int GetStereoPairChannel(ChannelAreaInfo cai)
		{
			foreach (DelayPanel panel in m_panel.Children)
			{
				if (panel.ActiveObject.Channel == cai.Channel)
				{
					if (panel.ActiveObject.IsDelayStereo)
					{
						if (cai.Channel % 2 == 0)
							return cai.Channel - 1;
						else
							return cai.Channel + 1;
					}
				}
			}

			return 0;
		}
		#endregion
	}


    public partial class DelayPanel : UserControl, IBindDelayObject, ISetActiveExpression
	{
		#region DependencyProperty
		/// <summary>
		/// DelayUnit and Temperature wrap dependency properties owned by DelaySettings. Binding
		/// them lets settings changes reach this panel as target updates.
		/// </summary>
		public DELAYUNIT DelayUnit
		{
			get { return (DELAYUNIT)GetValue(DelaySettings.DelayUnitProperty); }
			set { SetValue(DelaySettings.DelayUnitProperty, value); }
		}

		public double Temperature
		{
			get { return (double)GetValue(DelaySettings.TemperatureProperty); }
			set { SetValue(DelaySettings.TemperatureProperty, value); }
		}

		public ProtectionLevel ProtectionLevel
		{
			get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
			set { SetValue(ProtectionLevelProperty, value); }
		}

		/// <summary>
		/// Registered with a change callback so that each new protection level re-evaluates which
		/// edit controls are enabled.
		/// </summary>
		private static readonly DependencyProperty ProtectionLevelProperty =
			DependencyProperty.Register(
			"ProtectionLevel",
			typeof(ProtectionLevel),
			typeof(DelayPanel),
			new FrameworkPropertyMetadata(OnProtectionLevelChanged));
		#endregion

		/// <summary>
		/// Supplied by the owning view and called on each spin click to get the step size.
		/// </summary>
		private Func<int> m_dlgGetIncrementDelta;

		public DelayPanel(Func<int> dlgGetIncrementDelta)
		{
			try
			{
				this.InitializeComponent();

				// add handle to check target updated
				this.TargetUpdated += new EventHandler<DataTransferEventArgs>(DelayPanel_TargetUpdated);

				// dlg
				m_dlgGetIncrementDelta = dlgGetIncrementDelta;

				// button text
				m_btnTime.SetBinding(Button.ContentProperty, "DelayText");
				// The content bindings take their values from the delay object set as each
				// button's DataContext in BindObject.
				m_btnDistance.SetBinding(Button.ContentProperty, "DistanceText");
				m_btnOnOff.SetBinding(Button.ContentProperty, "DelayOnOffText");
				// TwoWay, so toggling the button writes IsDelayOn back to the delay object.
				Binding bindingIsChecked = new Binding("IsDelayOn") { Mode = BindingMode.TwoWay };
				m_btnOnOff.SetBinding(ToggleButton.IsCheckedProperty, bindingIsChecked);

				// set binding DistanceText when change setting
				DelaySettings.GetInstance().BindDelayUnit(this);
				DelaySettings.GetInstance().BindTemperature(this);
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
                throw err;
			}
		}

        public IDelayObj ActiveObject { get; private set; }

        public void BindObject(IDelayObj objDelay)
        {
            this.ActiveObject = objDelay;
			// The protection binding depends on the box type. Bus delays use the AudioBus area,
			// while NCM delays and all 32 crossover types use the Output area, and every crossover
			// uses the CMB_XOVER1 order. Other box types get no protection binding.
			switch(objDelay.BoxType)
			{
				case BOXTYPE.BUS_DELAY:
					this.SetBinding(DelayPanel.ProtectionLevelProperty,
						MELDARIA.LANVEMEXCtrl.BoxProtectionManager.CreateBinding(objDelay.UnitID,
						CHAREA.AudioBus, objDelay.Channel, Convert.ToInt32(BusBoxOrder.BUS_DELAY)));
					break;

				case BOXTYPE.NCM_DELAY:
					this.SetBinding(DelayPanel.ProtectionLevelProperty,
						MELDARIA.LANVEMEXCtrl.BoxProtectionManager.CreateBinding(objDelay.UnitID,
						CHAREA.Output, objDelay.Channel, Convert.ToInt32(OutBoxOrder.NCM_DELAY)));
					break;

				case BOXTYPE.CMB_XOVER1:
                case BOXTYPE.CMB_XOVER2:
                case BOXTYPE.CMB_XOVER3:
                case BOXTYPE.CMB_XOVER4:
                case BOXTYPE.CMB_XOVER5:
                case BOXTYPE.CMB_XOVER6:
                case BOXTYPE.CMB_XOVER7:
                case BOXTYPE.CMB_XOVER8:
                case BOXTYPE.CMB_XOVER9:
                case BOXTYPE.CMB_XOVER10:
                case BOXTYPE.CMB_XOVER11:
                case BOXTYPE.CMB_XOVER12:
                case BOXTYPE.CMB_XOVER13:
                case BOXTYPE.CMB_XOVER14:
                case BOXTYPE.CMB_XOVER15:
                case BOXTYPE.CMB_XOVER16:
                case BOXTYPE.CMB_XOVER17:
                case BOXTYPE.CMB_XOVER18:
                case BOXTYPE.CMB_XOVER19:
                case BOXTYPE.CMB_XOVER20:
                case BOXTYPE.CMB_XOVER21:
                case BOXTYPE.CMB_XOVER22:
                case BOXTYPE.CMB_XOVER23:
                case BOXTYPE.CMB_XOVER24:
                case BOXTYPE.CMB_XOVER25:
                case BOXTYPE.CMB_XOVER26:
                case BOXTYPE.CMB_XOVER27:
                case BOXTYPE.CMB_XOVER28:
                case BOXTYPE.CMB_XOVER29:
                case BOXTYPE.CMB_XOVER30:
                case BOXTYPE.CMB_XOVER31:
                case BOXTYPE.CMB_XOVER32:
                    this.SetBinding(DelayPanel.ProtectionLevelProperty,
						MELDARIA.LANVEMEXCtrl.BoxProtectionManager.CreateBinding(objDelay.UnitID,
						CHAREA.Output, objDelay.Channel, Convert.ToInt32(OutBoxOrder.CMB_XOVER1)));
					break;
			}

            // Each button's DataContext is set individually so its bindings resolve against the
            // delay object. The name label binds to DelayNameObj instead.
            this.m_btnTime.DataContext = objDelay;
            this.m_btnDistance.DataContext = objDelay;
			this.m_btnOnOff.DataContext = objDelay;
			this.m_lblName.SetBinding(TextBlock.TextProperty, "Name");
			this.m_lblName.DataContext = this.ActiveObject.DelayNameObj;
        }

		/// <summary>
		/// Converts the stored delay into the requested unit for display. It then converts the
		/// dialog's value back into a delay position, limited by GetMaxDelayTap. A cancelled dialog
		/// leaves the delay unchanged.
		/// </summary>
		private void ModifyDelay(DELAYUNIT nDelayUnit, string sTitle)
		{
			IDelayObj obj = ActiveObject;
			double dDelayValue = DelayHelper.GetDelayValue(obj.Delay, nDelayUnit);
            SingleValueDlg dlg = new SingleValueDlg("Delay", sTitle, dDelayValue);
			
			dlg.Owner = Window.GetWindow(this);

			if (dlg.ShowDialog() == true)
			{
                obj.Delay = DelayHelper.GetDelayPos(dlg.Value, nDelayUnit, obj.GetMaxDelayTap());
			}
		}

		#region ISetActiveExpression
		public void SetActiveExpression(bool bActive)
		{
			// An inactive panel keeps its frame but strokes it with a transparent brush.
			Brush brush = (bActive == true) ? LANVEMEX.Data.ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder) : Brushes.Transparent;

			m_rectFrame.Stroke = brush;
		}
		#endregion

		#region Event Handlers

		public void DelayPanel_TargetUpdated(object sender, DataTransferEventArgs e)
		{
			try
			{
                // Both branches re-raise DistanceText because the distance text depends on the
                // unit and on the temperature setting.
                if (e.Property.Name == DelaySettings.DelayUnitProperty.Name)
				{
					if (ActiveObject != null)
						ActiveObject.NotifyPropertyChange("DistanceText");
				}
				else if (e.Property.Name == DelaySettings.TemperatureProperty.Name)
				{
					if (ActiveObject != null)
						ActiveObject.NotifyPropertyChange("DistanceText");
				}
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}
        private void m_spnDelay_Click(object sender, RoutedEventArgs e)
        {
			try
			{
				IDelayObj obj = ActiveObject;

				// Spin clicks are ignored when there is no object or the object is disabled. The
				// step is read from the owner at each click.
				if (obj != null && obj.IsEnabled)
				{
					if (e.OriginalSource.Equals(SpinButton.CLICK.UP))
					{
						obj.IncDelay(m_dlgGetIncrementDelta());
					}
					else if (e.OriginalSource.Equals(SpinButton.CLICK.DOWN))
					{
						obj.DecDelay(m_dlgGetIncrementDelta());
					}
				}
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
        }

        private void m_btnTime_Click(object sender, RoutedEventArgs e)
        {
			try
			{
                // Time edits always use milliseconds, whatever the distance unit setting is.
                ModifyDelay(DELAYUNIT.ms, "Time (ms)");
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
        }

        private void m_btnDistance_Click(object sender, RoutedEventArgs e)
        {
			try
			{
                // Distance edits use the unit from the settings singleton at the moment of the
                // click.
                DELAYUNIT nDelayUnit = DelaySettings.GetInstance().DelayUnit;
                ModifyDelay(nDelayUnit, String.Format("Distance ({0})", nDelayUnit.ToString()));
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
        }

		/// <summary>
		/// The static property callback forwards to the instance method on the panel whose level
		/// changed.
		/// </summary>
		private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				DelayPanel panel = d as DelayPanel;
				if (panel != null)
				{
					panel.OnProtectionLevelChanged();
				}
			}
			catch (Exception err)
			{
				LoggingHelper.ErrorLog(err);
			}
		}
		#endregion


		#region Methods

		protected bool IsEnableEdit()
		{
			// Editing is allowed when the panel's protection level is at or below the logged-on
			// user's level.
			if (ProtectionLevel <= DataDynamic.UserLogonLevel)
				return true;

			return false;
		}
		protected void OnProtectionLevelChanged()
		{
			// All four edit controls share one flag, so they are always enabled or disabled
			// together.
			bool bEnableEdit = IsEnableEdit();
			this.m_btnTime.IsEnabled = bEnableEdit;
			this.m_btnDistance.IsEnabled = bEnableEdit;
			this.m_btnOnOff.IsEnabled = bEnableEdit;

			this.m_spnDelay.IsEnabled = bEnableEdit;
		}
		#endregion
	}
}
