/*
 * Shows one mute channel strip: a button whose double-click flips IsMutingOn on the bound MuteObj,
 * a cross overlay inside the button template whose visibility follows that flag, and the channel's
 * name and number. BindObject must run first, because it stores the object, binds ProtectionLevel
 * through BoxProtectionManager and wires the labels. The Loaded handler then points the template's
 * cross at the same object. Each change of ProtectionLevel enables or disables the button by
 * comparing it with the logged-on user level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// singlemutectrl.xaml の相互作用ロジック
    /// </summary>
	public partial class SingleMuteCtrl : UserControl,IBindMuteObject, ISetActiveExpression
    {
        /// <summary>
        /// Registered with a change callback, so the button's enabled state is recomputed whenever
        /// the bound protection level takes a new value; WPF does not call the callback when the
        /// value stays the same.
        /// </summary>
        private static readonly DependencyProperty ProtectionLevelProperty =
            DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel), typeof(SingleMuteCtrl),
                                        new FrameworkPropertyMetadata(OnProtectionLevelChanged));

        public SingleMuteCtrl()
		{
			try
			{
				this.InitializeComponent();
				// The template is assigned in code before the control loads, so
				// SingleMuteCtrl_Loaded can look up m_crossMute inside it.
				ControlTemplate tmp = this.FindResource("ControlTemplate_MuteButton") as ControlTemplate;
				m_btnMute.Template = tmp;
				this.Loaded += new RoutedEventHandler(SingleMuteCtrl_Loaded);
			}
			catch(Exception e)
			{
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		public MuteObj ActiveObject { get; private set; }

        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        }

		private void SingleMuteCtrl_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Parts of a control template can only be found once the template has been
				// applied, so the lookup waits for Loaded; if the part is missing, the cross is
				// simply not bound.
				Grid grid = m_btnMute.Template.FindName("m_crossMute", m_btnMute) as Grid;
				if (grid != null)
				{
					Binding bind = new Binding("IsMutingOn");
					bind.Mode = BindingMode.TwoWay;
					bind.Converter = new BooleanToVisibilityConverter();
					// Uses ActiveObject as it is at load time, so BindObject has to be called
					// before the control loads; a null object leaves the cross without a source.
					grid.DataContext  = ActiveObject;
					grid.SetBinding(Grid.VisibilityProperty, bind);
	            }
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_btnMute_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				SetMute();
			}
			catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_btnMute_Click(object sender, RoutedEventArgs e)
		{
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
				SingleMuteCtrl ctrl = d as SingleMuteCtrl;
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
			// Editing is allowed when the required level does not exceed the logged-on user's
			// level; for example, a level equal to the user's level enables the button.
			if ( ProtectionLevel <= DataDynamic.UserLogonLevel) return true;
			return false;
		}

       ///************************************************************************
        ///* Cunction Name : BindObject
        ///* Content       : BindObject
        ///* Created date  : 4/24/2012
        ///************************************************************************
		public void BindObject(MuteObj objMute)
		{
			ActiveObject = objMute;
			// Binds to the protection entry for this unit, area and channel at the OUT_MUTE
			// position, and that binding in turn triggers OnProtectionLevelChanged.
			this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(objMute.UnitID, objMute.ChArea, objMute.Channel, Convert.ToInt32(OutBoxOrder.OUT_MUTE)));

			//Name
			m_lblName.SetBinding( TextBlock.TextProperty, "Name");
			m_lblName.DataContext = ActiveObject.NameObj;

			//ChNo
			m_txtChannel.SetBinding(TextBlock.TextProperty, "Channel");
			m_txtChannel.DataContext = ActiveObject;
			// The channel badge colour depends only on the channel area, so it is set once here
			// and not bound.
			m_bdChannel.Background = ColorAttribute.GetAttribute(ActiveObject.ChArea);
		}

		private void SetMute()
		{
			// With no object bound, a double-click does nothing.
			if (ActiveObject != null)
			{
				ActiveObject.IsMutingOn = !ActiveObject.IsMutingOn;
			}
		}

		
        public void SetActiveExpression(bool bActive)
		{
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

            //update nudMute control
            this.m_btnMute.IsEnabled = curEnabledValue;
        }

	}
}
