/*
 * Shows one fader channel strip: a slider and a numeric box for the fader gain, a group-trim box,
 * an on toggle, a grouping button, the name and channel number, and a level meter. The constructor
 * sets up bindings relative to DataContext. BindObject then supplies the FaderObj, binds
 * ProtectionLevel for the area's fader position and creates a pre or post meter. SetupFader, which
 * needs BindObject to have run, can overlay a VCA fader or a pop-up group-trim fader on the strip.
 * Whenever ProtectionLevel changes, the editable parts are enabled or disabled by comparing it
 * with the logged-on user level.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.MeterPanel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Converters;
using MELDARIA.LegacyControls;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// singlefaderctrl.xaml の相互作用ロジック
    /// </summary>
	public partial class SingleFaderCtrl : UserControl,IBindFaderObject,ISetActiveExpression
	{
		// ProtectionLevel
        private static readonly DependencyProperty ProtectionLevelProperty =
            DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel), typeof(SingleFaderCtrl),
                                        new FrameworkPropertyMetadata(OnProtectionLevelChanged));

		/// <summary>
		/// Overlay controls created by SetupFader; each stays null while no overlay of that kind is
		/// shown.
		/// </summary>
		private PopupFaderCtrl m_GrTrimFader;
		private VCAFaderCtrl m_VCAFader;
		/// <summary>
		/// Set by SetupMeter to the meter it last placed in the pre or post column.
		/// </summary>
		private MeterCtrl m_meterPre;
		private MeterCtrl m_meterPost;

		public SingleFaderCtrl()
		{
			try
			{
				InitializeComponent();
				// Fader
				Binding bd = new Binding("FaderPos");
				bd.Mode = BindingMode.TwoWay;
				// The path is relative to DataContext, which stays unset until BindObject supplies
				// the FaderObj; the two-way mode lets slider moves write FaderPos back.
				m_Fader.SetBinding(LANVEMEXSlider.ValueProperty, bd);
				m_Fader.Maximum = 4095;
				m_Fader.Minimum = 0;
				// Fader Value
				m_nudFaderValue.BindParameter("FaderGain", "FaderValueString");
				m_nudFaderValue.SetValueMinMaxSmallChange(-700, 100, 1.0);
				m_nudFaderValue.SetToolTipText("FaderValue(dB)");
				// GR Trim
				m_nudGrTrim.BindParameter("GrTrim", "GrTrimString");
				m_nudGrTrim.SetValueMinMaxSmallChange(-800, 100, 1.0);
				m_nudGrTrim.SetToolTipText("GrTrim(dB)");
				// Channel
				m_txtChannel.SetBinding(TextBlock.TextProperty, "Channel");
				// Variables
				m_GrTrimFader = null;
				m_VCAFader = null;
				// Events
				m_Fader.MouseDoubleClick += new MouseButtonEventHandler(Fader_MouseDoubleClick);
				m_nudFaderValue.MouseLeftButtonDown += new MouseButtonEventHandler(m_nudFaderValue_MouseLeftButtonDown);
				m_nudGrTrim.MouseLeftButtonDown += new MouseButtonEventHandler(m_nudGrTrim_MouseLeftButtonDown);
			}
			catch(Exception e)
			{
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		public FaderObj ActiveObject { get; private set; }

		// ProtectionLevel
        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty);}
            set { SetValue(ProtectionLevelProperty, value);}
        }

		private void Fader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Acts only on a Control+double-click; a plain double-click leaves the fader
				// untouched.
				if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0) return;
				// Writing the slider value pushes the position through the two-way FaderPos
				// binding to the bound object.
				m_Fader.Value = FaderObj.GetFaderPos(0);
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

        private void m_btnGrouping_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new menu is built for the current object on every click and opened at once,
                // then detached so that a right-click on the button does not show it again.
                m_btnGrouping.ContextMenu = new FaderGroupingMenu(ActiveObject);
                m_btnGrouping.ContextMenu.IsOpen = true;
                m_btnGrouping.ContextMenu = null;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_nudFaderValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a click on the text part of the numeric box opens the dialog; clicks
                // elsewhere on it are left to the control.
                if (!(e.OriginalSource is TextBlock)) return;
                FaderObj objFader = ActiveObject;
                if (objFader == null) return;
                // A disabled object cannot be edited through the dialog either.
                if (!objFader.IsEnabled) return;
                SingleValueDlg rename = new SingleValueDlg("Fader Setting", "Fader (dB)", (double)objFader.FaderGain / 10);
                rename.Owner = Window.GetWindow(this);
                if (rename.ShowDialog() == true)
                {
                    // Converts dB back to tenths and truncates toward zero: entering -12.35 stores
                    // -123, and entering 2.5 stores 25.
                    objFader.FaderGain = (int)(rename.Value * 10);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_nudGrTrim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!(e.OriginalSource is TextBlock)) return;
                FaderObj objFader = ActiveObject;
                if (objFader == null) return;
                if (!objFader.IsEnabled) return;
                SingleValueDlg rename = new SingleValueDlg("GrTrim Setting", "GrTrim (dB)", (double)objFader.GrTrim / 10);
                rename.Owner = Window.GetWindow(this);
                if (rename.ShowDialog() == true)
                {
                    // Uses the same conversion as the fader gain: a dialog value of -3.5 dB is
                    // stored as -35.
                    objFader.GrTrim = (int)(rename.Value * 10);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        ///************************************************************************
        ///* Cunction Name : OnProtectionLevelChanged
        ///* Content       : OnProtectionLevelChanged
        ///* Created date  : 18/04/2012
		///************************************************************************
        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
				SingleFaderCtrl ctrl = d as SingleFaderCtrl;
                if (ctrl != null)
                {
                    ctrl.OnProtectionLevelChanged();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        ///************************************************************************
        ///* Cunction Name : IsEnableEdit
        ///* Content       : 編集のイネーブル状態を取得する
        ///* Param         : NONE
        ///* Return        : TRUE:Enable FALSE:Disable
        ///* Created date  : 18/04/2012
        ///************************************************************************
		protected bool IsEnableEdit()
		{
			// Same rule as the mute strip: the strip is editable when ProtectionLevel is at or
			// below the logged-on user level.
			if ( ProtectionLevel <= DataDynamic.UserLogonLevel) return true;
			return false;
		}

        ///************************************************************************
        ///* Cunction Name : SubBindObject
        ///* Content       : MeterのBind
        ///* Param         : bPost  : TRUE:Post／FALSE:Pre
        ///* Created date  : 3/12/2012
        ///************************************************************************
		private void SubBindObject(bool bPost)
		{
			// Maps the channel area and the pre or post choice to the level area that feeds the
			// meter; None leaves the new meter unbound.
			LEVELAREA laPre = DataConst.GetRelationLevelArea(ActiveObject.ChArea, bPost);

			// クリア
			SetupMeter(bPost);

			if (laPre != LEVELAREA.None)
			{
				LevelAreaInfo lai = LevelAreaInfo.GetLevelAreaInfo(laPre, ActiveObject.Channel);
				// Looks the level status up in the database of the object's unit; a missing entry
				// also leaves the meter unbound.
				LevelStatusObj lo = DataDynamic.GetDB(ActiveObject.UnitID).GetLevelStatusObj(lai);
				if (lo != null)
				{
					MeterCtrl meter;
					if (!bPost) meter = m_meterPre;
					else meter = m_meterPost;
					meter.BindParameter("Level", 96, 0);
					meter.DataContext = lo;
				}
			}
		}

        ///************************************************************************
        ///* Cunction Name : BindObject
        ///* Content       : BindObject
        ///* Created date  : 4/24/2012
        ///************************************************************************
		public void BindObject(FaderObj objFader)
		{
			ActiveObject = objFader;

			// Chooses the box-order position whose protection governs the fader: input areas use
			// IN_FADER, bus areas BUS_FADER and output areas OUT_FADER. Any other area leaves
			// ProtectionLevel unbound at its default.
			switch(objFader.ChArea)
			{
				case CHAREA.Input:
				case CHAREA.COBRAInput:
					this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(objFader.UnitID, objFader.ChArea, objFader.Channel, Convert.ToInt32(InputBoxOrder.IN_FADER)));
					break;
				case CHAREA.AudioBus:
				case CHAREA.ExtInBus:
				case CHAREA.CobraBus:
                    this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(objFader.UnitID, objFader.ChArea, objFader.Channel, Convert.ToInt32(BusBoxOrder.BUS_FADER)));
					break;
				case CHAREA.Output:
				case CHAREA.COBRAOutput:
                    this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(objFader.UnitID, objFader.ChArea, objFader.Channel, Convert.ToInt32(OutBoxOrder.OUT_FADER)));
					break;
			}

			// Supplies the source for the relative bindings made in the constructor.
			m_Fader.DataContext = objFader;
			m_nudFaderValue.DataContext = objFader;
			m_nudGrTrim.DataContext = objFader;
			m_tbtnFaderOn.DataContext = objFader;
			m_bdChannel.DataContext = objFader;

			Binding bind;
			// GrTrim Enalbe/Disable
			bind = new Binding("IsGrTrimEnabled");
			bind.Converter = new BooleanWithOtherConditionConverter();
			// The delegate itself is passed, not its result, so each conversion can read the
			// current edit permission; OnProtectionLevelChanged relies on this by refreshing the
			// binding instead of setting IsEnabled.
			bind.ConverterParameter = new Func<bool>(IsEnableEdit);
			bind.Source = ActiveObject;
			m_nudGrTrim.SetBinding(IsEnabledProperty, bind);

			// Grouping
			bind = new Binding("GroupingNoString");
			bind.Source = ActiveObject; 
			bind.NotifyOnTargetUpdated = true;
			m_btnGrouping.SetBinding(GroupingButton.TextContentProperty, bind);
			
            bind = new Binding("GroupingNo");
            bind.Source = ActiveObject;
            m_btnGrouping.SetBinding(GroupingButton.GroupingNoContentProperty, bind);

			//Name
			m_lblName.SetBinding(TextBlock.TextProperty, "Name");
			m_lblName.DataContext = ActiveObject.NameObj;

			//ChNo
			m_bdChannel.Background = ColorAttribute.GetAttribute(ActiveObject.ChArea);

			//Level
			bool bPost = false;
			// Output, Cobra output and audio bus show the post meter; every other area shows the pre meter.
			switch (ActiveObject.ChArea)
			{
				case CHAREA.Output:
				case CHAREA.COBRAOutput:
				case CHAREA.AudioBus:
					bPost = true;
					break;
			}
			// Each bind creates only one meter, either pre or post.
			SubBindObject(bPost);
		}

        ///************************************************************************
        ///* Cunction Name : SetupFader
        ///* Content       : SetupFader
        ///* Param         : FaderMode mode
        ///* Created date  : 4/24/2012
        ///************************************************************************
		public void SetupFader(FaderMode mode)
		{
			// Clears the previous overlay before setting up the one for the requested mode.
			RefreshFader();
			switch (mode)
			{
				case FaderMode.VCA:
					if (m_VCAFader == null)
					{
						m_VCAFader = new VCAFaderCtrl();
						m_VCAFader.SetValueMinMax(0, 100);
						m_VCAFader.BindFaderParameter("VCAFaderPos", "Channel");

                        // Reads ActiveObject, so BindObject must have run; if the unit has no VCA
                        // status for this channel, the fader is created but not shown.
                        VCAFaderStatusObj vcaFader = DataDynamic.GetDB(ActiveObject.UnitID).GetVCAFaderStatusObj(ActiveObject.ChArea, ActiveObject.Channel);
						if (vcaFader != null)
						{
							m_VCAFader.DataContext = vcaFader;
							// Covers rows 0 to 2 of m_gridItem, on top of the strip.
							Grid.SetRow(m_VCAFader, 0);
							Grid.SetRowSpan(m_VCAFader, 3);
							m_gridItem.Children.Add(m_VCAFader);
						}
					}
					break;
				case FaderMode.GrTrim:
					if (m_GrTrimFader == null)
					{
						m_GrTrimFader = new PopupFaderCtrl();
						m_GrTrimFader.SetValueMinMaxSmallChange(-800, 100, 1);
						m_GrTrimFader.BindFaderParameter("GrTrim");
						m_GrTrimFader.Margin = new Thickness(0, 1, 0, 2);

						// Uses the same permission-aware enabled binding as m_nudGrTrim, so
						// OnProtectionLevelChanged can refresh both the same way.
						Binding bind = new Binding("IsGrTrimEnabled");
						bind.Converter = new BooleanWithOtherConditionConverter();
						bind.ConverterParameter = new Func<bool>(IsEnableEdit);
						bind.Source = ActiveObject;
						m_GrTrimFader.SetBinding(UIElement.IsEnabledProperty, bind);


						m_GrTrimFader.DataContext = ActiveObject;
						// Covers rows 1 and 2, below the top row.
						Grid.SetRow(m_GrTrimFader, 1);
						Grid.SetRowSpan(m_GrTrimFader, 2);
						m_gridItem.Children.Add(m_GrTrimFader);
					}
					break;
			}
		}

		private void RefreshFader()
		{
			if (m_VCAFader != null) { m_gridItem.Children.Remove(m_VCAFader); m_VCAFader = null; }
			if (m_gridFader != null) { m_gridItem.Children.Remove(m_GrTrimFader); m_GrTrimFader = null; }
		}

		private void SetupMeter(bool bPost)
		{
			// Each call adds a new 6 by 90 meter; if the meter defines an m_bdMeter border, that
			// border gets a rounded white-smoke outline.
			MeterCtrl meter = new MeterCtrl();
			meter.Width = 6;
			meter.Height = 90;
			Border bd = meter.FindName("m_bdMeter") as Border;
			if (bd != null)
			{
				bd.BorderBrush = Brushes.WhiteSmoke;
				bd.CornerRadius = new CornerRadius(2);
			}
			meter.Margin = new Thickness(3, 0, 3, 0);
			// Column 0 holds the pre meter and column 2 the post meter, both in row 1 of
			// m_gridFader.
			if (!bPost)
			{
				Grid.SetColumn(meter, 0);					//Pre
			}
			else 
			{
				Grid.SetColumn(meter, 2);					//Post
			}
			Grid.SetRow(meter, 1);

			m_gridFader.Children.Add(meter);

			if (!bPost) m_meterPre = meter;
			else m_meterPost = meter;
		}

		// Expression
		public void SetActiveExpression(bool bActive)
		{
			// Frames the strip in the active-border colour when active, and hides the frame
			// otherwise.
			Brush b = bActive ?  ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder) : Brushes.Transparent;
			m_rectFrame.Stroke = b;
		}

        ///************************************************************************
        ///* Cunction Name : OnProtectionLevelChanged
        ///* Content       : Update when protection level is changed.
        ///* Param         : N/A
        ///* Return        : N/A
        ///* Created date  : 18/04/2012
		///************************************************************************
        protected void OnProtectionLevelChanged()
        {
            bool curEnabledValue = IsEnableEdit();

            //update FaderCtrl
            this.m_Fader.IsEnabled = curEnabledValue;

            //update nudFaderValue control
            this.m_nudFaderValue.IsEnabled = curEnabledValue;

            //update nudGrTrim control
			if( m_nudGrTrim != null)
			{
            	// IsEnabled here comes from a binding, and setting it directly would replace that
            	// binding; the target is re-evaluated instead, which reruns the converter with the
            	// new permission.
            	BindingExpression be = m_nudGrTrim.GetBindingExpression(UIElement.IsEnabledProperty);
				if (be != null)
				{
                	be.UpdateTarget();
				}
			}

            //update tbtnFaderOn control
            this.m_tbtnFaderOn.IsEnabled = curEnabledValue;

            //update btnGrouping control
            this.m_btnGrouping.IsEnabled = curEnabledValue;

			//update GrTrimFader
			if (m_GrTrimFader != null)
			{
				BindingExpression be = m_GrTrimFader.GetBindingExpression(UIElement.IsEnabledProperty);
				if (be != null)
				{
					be.UpdateTarget();
				}
			}

			// update VCA
			if ( m_VCAFader != null)
			{
				// The VCA overlay has no enabled binding, so it takes the permission directly.
				m_VCAFader.IsEnabled = curEnabledValue;
			}
        }
   }
}
