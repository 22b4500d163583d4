/*
 * Panel for editing the ducker settings of one AutomixObj. BindObject stores the object, points
 * each button's DataContext at it, and binds ProtectionLevel through BoxProtectionManager. Click
 * handlers open an integer dialog for priority and depth, or a selection menu for attack and
 * release; spin clicks step a value by one. Each handler writes back only while the object is
 * non-null and enabled. Whenever ProtectionLevel changes, every edit control is enabled or
 * disabled by comparing it with the logged-on user level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Media;
using MELDARIA.LegacyControls;
using System.Windows.Data;
using MELDARIA.LANVEMEXCtrl;


namespace MELDARIA.DynamicsCtrl
{
	/// <summary>
	/// DuckerPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class DuckerPanel : System.Windows.Controls.UserControl, IBindAutomixObject, ISetActiveExpression
	{
        /// <summary>
        /// Every change runs OnProtectionLevelChanged, which updates control enablement; the value
        /// itself arrives through the binding made in BindObject.
        /// </summary>
        static readonly DependencyProperty ProtectionLevelProperty	= DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel),	typeof(DuckerPanel), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnProtectionLevelChanged ) ) );


		public DuckerPanel()
		{
			try
			{
				this.InitializeComponent();

                // Set Binding
                m_btnPriority.SetBinding( Button.ContentProperty, "DuckerPriorityText" );
                // These bindings only name paths; they resolve once BindObject sets each button's
                // DataContext to the AutomixObj.
                m_btnDepth.SetBinding( Button.ContentProperty, "DuckerDepthText" );
                m_btnAttack.SetBinding( Button.ContentProperty, "DuckerAttackText" );
                m_btnRelease.SetBinding( Button.ContentProperty, "DuckerReleaseText" );
                // IsDuckerOn is bound two-way, so toggling the button writes the on/off state back
                // to the object.
                System.Windows.Data.Binding bind = new System.Windows.Data.Binding( "IsDuckerOn" );
                bind.Mode = System.Windows.Data.BindingMode.TwoWay;
                m_btnDuckerOn.SetBinding( System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bind );
                m_btnDuckerOn.SetBinding( Button.ContentProperty, "DuckerOnOffText" );                
			}
			catch ( Exception e )
			{
                LoggingHelper.ErrorLog( e );
				throw e;
			}
		}


        #region プロパティ定義

		/// <summary>
		/// Stays null until BindObject runs; the priority, depth, attack, release and spin handlers
		/// check for null before use.
		/// </summary>
		public AutomixObj ActiveObject
		{
			get;
			private set;
		}

        public MELDARIA.LANVEMEX.Data.ProtectionLevel ProtectionLevel
		{
			get{ return (ProtectionLevel)this.GetValue( ProtectionLevelProperty ); }
			set{ this.SetValue( ProtectionLevelProperty, value ); }
        }

        #endregion


		#region イベントハンドラ

		private void m_btnGroup_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				// A new GroupTypeMenu is built on every click from the current group, with
				// SetGroup as the callback for the choice.
				m_btnGroup.ContextMenu = new GroupTypeMenu( ActiveObject.Group, ActiveObject.SetGroup );
				m_btnGroup.ContextMenu.IsOpen = true;
				m_btnGroup.ContextMenu = null;
			}
			catch ( Exception ex )
			{
                LoggingHelper.ErrorLog( ex );
			}
		}
		private void m_btnPriority_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				AutomixObj objAutomix = this.ActiveObject;
				if ( objAutomix != null && objAutomix.IsEnabled == true )
				{
					// The dialog limits priority to 1 through 8, and the value is written only
					// when the dialog returns true.
					IntValueDlg dlg = new IntValueDlg( "Priority Level Setting", "Ducker Priority Level", objAutomix.DuckerPriority, 1, 8 );
					dlg.Owner = Window.GetWindow( this );
					if ( dlg.ShowDialog() == true )
					{
						objAutomix.DuckerPriority = dlg.Value;
					}
				}
			}
			catch ( Exception ex )
			{
                LoggingHelper.ErrorLog( ex );
			}
		}
		private void m_btnDepth_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				AutomixObj objAutomix = this.ActiveObject;
				if ( objAutomix != null && objAutomix.IsEnabled == true )
				{
					// The dialog limits depth to -70 through 0 dB.
					IntValueDlg dlg = new IntValueDlg( "Depth Setting", "Ducker Depth (dB)", objAutomix.DuckerDepth, -70, 0 );
					dlg.Owner = Window.GetWindow( this );
					if ( dlg.ShowDialog() == true )
					{
						objAutomix.DuckerDepth = dlg.Value;
					}
				}
			}
			catch ( Exception ex )
			{
                LoggingHelper.ErrorLog( ex );
			}
		}
		private void m_btnAttack_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				AutomixObj objAutomix = this.ActiveObject;
				if ( objAutomix != null && objAutomix.IsEnabled == true )
				{
					// Lists the tbGateDucker entries with the current attack index preselected;
					// the choice is applied when the menu closes.
					SelectMenu menu = new SelectMenu( AutomixObj.tbGateDucker, objAutomix.DuckerAttack );
					menu.Closed += new RoutedEventHandler( menuAttack_Closed );
					m_btnAttack.ContextMenu = menu;
					m_btnAttack.ContextMenu.IsOpen = true;
				}
			}
			catch ( Exception ex )
			{
                LoggingHelper.ErrorLog( ex );
			}
		}
		private void menuAttack_Closed( object sender, RoutedEventArgs e )
		{
			try
			{
				// Detaches the menu on every close, so the next click builds a fresh one.
				m_btnAttack.ContextMenu = null;

				AutomixObj objAutomix = this.ActiveObject;
				if ( objAutomix != null && objAutomix.IsEnabled == true )
				{
					SelectMenu menu = e.OriginalSource as SelectMenu;
					// Only a confirmed selection (MenuResult true) is applied, and the selected
					// index is stored directly as the attack value.
					if ( menu != null && menu.MenuResult == true )
					{
						objAutomix.DuckerAttack = menu.SelectedIndex;
					}
				}
			}
			catch ( Exception ex )
			{
                LoggingHelper.ErrorLog( ex );
			}
		}
		private void m_btnRelease_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				AutomixObj objAutomix = this.ActiveObject;
				if ( objAutomix != null && objAutomix.IsEnabled == true )
				{
					SelectMenu menu = new SelectMenu( AutomixObj.tbGateDucker, objAutomix.DuckerRelease );
					menu.Closed += new RoutedEventHandler( menuRelease_Closed );
					m_btnRelease.ContextMenu = menu;
					m_btnRelease.ContextMenu.IsOpen = true;
				}
			}
			catch ( Exception ex )
			{
                LoggingHelper.ErrorLog( ex );
			}
		}
		private void menuRelease_Closed( object sender, RoutedEventArgs e )
		{
			try
			{
				m_btnRelease.ContextMenu = null;

				AutomixObj objAutomix = this.ActiveObject;
				if ( objAutomix != null && objAutomix.IsEnabled == true )
				{
					// Same rule as for attack: a confirmed selection's index becomes the release
					// value.
					SelectMenu menu = e.OriginalSource as SelectMenu;
					if ( menu != null && menu.MenuResult == true )
					{
						objAutomix.DuckerRelease = menu.SelectedIndex;
					}
				}
			}
			catch ( Exception ex )
			{
                LoggingHelper.ErrorLog( ex );
			}
        }

        private void m_spnPriority_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                AutomixObj objAutomix = this.ActiveObject;
                if ( objAutomix != null && objAutomix.IsEnabled == true )
                {
					// Compares the event's OriginalSource with UP and DOWN and steps by one; any
					// other source changes nothing. The dialog's 1 to 8 limit is not applied on
					// this path.
					if ( object.Equals( e.OriginalSource, SpinButton.CLICK.UP ) == true )
					{
						objAutomix.DuckerPriority = objAutomix.DuckerPriority + 1;
					}
					else if ( object.Equals( e.OriginalSource, SpinButton.CLICK.DOWN ) == true )
					{
						objAutomix.DuckerPriority = objAutomix.DuckerPriority - 1;
                    }
                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        private void m_spnDepth_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                AutomixObj objAutomix = this.ActiveObject;
                if ( objAutomix != null && objAutomix.IsEnabled == true )
                {
					// One step is 1 dB; the dialog's -70 to 0 limit is not checked here.
					if ( object.Equals( e.OriginalSource, SpinButton.CLICK.UP ) == true )
					{
						objAutomix.DuckerDepth = objAutomix.DuckerDepth + 1;
					}
					else if ( object.Equals( e.OriginalSource, SpinButton.CLICK.DOWN ) == true )
					{
						objAutomix.DuckerDepth = objAutomix.DuckerDepth - 1;
                    }
                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        private void m_spnAttack_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                AutomixObj objAutomix = this.ActiveObject;
                if ( objAutomix != null && objAutomix.IsEnabled == true )
                {
					// Steps the attack index by one position in the same table the attack menu
					// lists.
					if ( object.Equals( e.OriginalSource, SpinButton.CLICK.UP ) == true )
					{
						objAutomix.DuckerAttack = objAutomix.DuckerAttack + 1;
					}
					else if ( object.Equals( e.OriginalSource, SpinButton.CLICK.DOWN ) == true )
					{
						objAutomix.DuckerAttack = objAutomix.DuckerAttack - 1;
                    }
                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        private void m_spnRelease_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                AutomixObj objAutomix = this.ActiveObject;
                if ( objAutomix != null && objAutomix.IsEnabled == true )
                {
					// Steps the release index by one position in the same table the release menu
					// lists.
					if ( object.Equals( e.OriginalSource, SpinButton.CLICK.UP ) == true )
					{
						objAutomix.DuckerRelease = objAutomix.DuckerRelease + 1;
					}
					else if ( object.Equals( e.OriginalSource, SpinButton.CLICK.DOWN ) == true )
					{
						objAutomix.DuckerRelease = objAutomix.DuckerRelease - 1;
                    }
                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }


		/// <summary>
		/// The static callback required by the property metadata; it forwards to the instance
		/// method of the panel whose value changed.
		/// </summary>
		private static void OnProtectionLevelChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			try
			{
				DuckerPanel ctrl = d as DuckerPanel;
				if ( ctrl != null )
				{
					ctrl.OnProtectionLevelChanged();
				}
			}
			catch ( Exception exp )
			{
                LoggingHelper.ErrorLog( exp );
			}
		}

		#endregion


		#region インスタンスメソッド

		/// <summary>
		/// Editing is allowed when the box's protection level is at or below the logon level. For
		/// example, protection 2 with logon level 3 allows edits, while protection 3 with logon
		/// level 2 does not.
		/// </summary>
		protected bool IsEnableEdit()
		{
			if ( this.ProtectionLevel <= DataDynamic.UserLogonLevel )
			{
				return true;
			}
			return false;
		}

		#endregion

        #region IBindAutomixObject メンバ

        /// <summary>
        /// Lets only the first BindObject call bind; later calls, even with another object, are
        /// ignored.
        /// </summary>
        bool m_bBinded = false;
        public void BindObject( AutomixObj objAutomix )
		{
			if ( m_bBinded == false )
			{
				m_bBinded = true;

				this.ActiveObject = objAutomix;

				// Ties the protection level to this box by channel area, channel and the
				// IN_AUTOMIX order, so a level change reaches OnProtectionLevelChanged.
				this.SetBinding( DuckerPanel.ProtectionLevelProperty, BoxProtectionManager.CreateBinding( objAutomix.UnitID, objAutomix.ChArea, objAutomix.Channel, (int)InputBoxOrder.IN_AUTOMIX ) );

				// A single GroupText binding feeds both the text and the group content of the
				// group button.
				Binding binding = new System.Windows.Data.Binding("GroupText");
                binding.Source = this.ActiveObject;
				binding.NotifyOnTargetUpdated = true;
				m_btnGroup.SetBinding( MenuGroupButton.TextContentProperty, binding );
				m_btnGroup.SetBinding( MenuGroupButton.GroupContentProperty, binding );

				// Setting DataContext resolves the path-only bindings created in the constructor.
				m_btnPriority.DataContext = this.ActiveObject;
				m_btnDepth.DataContext = this.ActiveObject;
				m_btnAttack.DataContext = this.ActiveObject;
				m_btnRelease.DataContext = this.ActiveObject;
				m_btnDuckerOn.DataContext = this.ActiveObject;

                // The name label binds to the object's NameObj, not to the AutomixObj itself.
                m_lblName.SetBinding( TextBlock.TextProperty, "Name" );
                m_lblName.DataContext = this.ActiveObject.NameObj;
			}
		}

        #endregion

        #region ISetActiveExpression メンバ

        public void SetActiveExpression( bool bActive )
        {
            // When active, the frame is stroked with the ActiveBorder brush; when inactive, with a
            // transparent brush.
            Brush brush = bActive == true ? ColorAttribute.GetAttribute( BoxButtonParts.ActiveBorder ) : Brushes.Transparent;
            m_rectFrame.Stroke = brush;
        }

        #endregion

        protected void OnProtectionLevelChanged()
		{
			// The same flag is applied to every button and spin control, including the group and
			// on/off buttons.
			bool bEnableEdit = this.IsEnableEdit();

			m_btnGroup.IsEnabled = bEnableEdit;

			m_btnPriority.IsEnabled = bEnableEdit;
			m_spnPriority.IsEnabled = bEnableEdit;
			
			m_btnDepth.IsEnabled = bEnableEdit;
			m_spnDepth.IsEnabled = bEnableEdit;
			
			m_btnAttack.IsEnabled = bEnableEdit;
			m_spnAttack.IsEnabled = bEnableEdit;
			
			m_btnRelease.IsEnabled = bEnableEdit;
			m_spnRelease.IsEnabled = bEnableEdit;

			m_btnDuckerOn.IsEnabled = bEnableEdit;
		}
	}
}
