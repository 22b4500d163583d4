/*
 * Shows one channel's identity as a label bound to a ChannelDataObj and lets a permitted user
 * change the channel's safe group from a right-click menu. The constructor sets the data object as
 * DataContext, binds the text fields and hooks the right-click handler. The handler builds a fresh
 * menu on each click and hands the bubbling ChangeSafeGroupChanged routed event to the menu
 * factory. The menu opens only after SetupIsDocConnectingDelegate has supplied a check that
 * returns false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
	/// <summary>
	/// ChannelLabel.xaml 的互動邏輯
	/// </summary>
	public partial class ChannelLabel : UserControl
	{
		#region members
		/// <summary>
		/// Bubbles, so handlers on ancestor elements can receive it too; the ChangeSafeGroupChanged
		/// event wrappers add and remove handlers on this field.
		/// </summary>
		public static readonly RoutedEvent ChangeSafeGroupChangedEvent = EventManager.RegisterRoutedEvent( "ChangeSafeGroupChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( ChannelLabel ) );

		private Func<bool> m_dlgIsDocConnecting;
		#endregion
		#region constructor/destructor
		public ChannelLabel( ChannelDataObj objChannelData )
		{
            try
            {
				InitializeComponent();

                ActiveObject = objChannelData;
                this.DataContext = ActiveObject;
				
				m_Type.SetBinding( TextBlock.TextProperty, "ChAreaText" );
                m_No.SetBinding( TextBlock.TextProperty, "Channel" );
				m_Slot.SetBinding( TextBlock.TextProperty, "PhysicalNoText" );
				m_Card.SetBinding( TextBlock.TextProperty, "LANVEMEXCardText" );
                // The safe-group grid carries the tooltip text in Tag and shows only while
                // SafeGroupObj.UseSafeGroup is true; false collapses it through
                // BooleanToVisibilityConverter.
                m_gridSafe.SetBinding( TextBlock.TagProperty, "SafeGroupObj.SafeGroupToolTip" );
                Binding _BindVisibility = new Binding("SafeGroupObj.UseSafeGroup");
                _BindVisibility.Converter = new BooleanToVisibilityConverter();
                m_gridSafe.SetBinding(TextBlock.VisibilityProperty, _BindVisibility);

                Binding bindName = new Binding("NameObj.Name");
                bindName.Mode = BindingMode.OneWay;

                m_ChName.SetBinding(TextBlock.TextProperty, bindName);
                m_ChName.DataContext = ActiveObject;

                // The constructor always attaches the right-click handler, so another
                // SetupChangeSafeMenu(true) call would attach it a second time.
                SetupChangeSafeMenu(true);


            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
                throw ex;
            }
		}
		#endregion

		#region events
		public event RoutedEventHandler ChangeSafeGroupChanged
		{
			add { AddHandler( ChangeSafeGroupChangedEvent, value ); }
			remove { RemoveHandler( ChangeSafeGroupChangedEvent, value ); }
		}
		#endregion

		#region properties
		public ChannelDataObj ActiveObject { get; private set; }
		#endregion
		#region event handlers
		private void m_gridSafe_MouseRightButtonUp( object sender, MouseButtonEventArgs e )
		{
			try
			{
                // Passes when user levels are off, or when the logon level is at least the
                // ChangeSafe protected level, e.g. protected 2 and logon 3.
                if ( !DataStatic.IsUserLevelOn() || ( DataStatic.GetProtectedLevel( SecurityTarget.ChangeSafe ) <= DataDynamic.UserLogonLevel ) )
                {
					// With no delegate set the menu never opens, and it stays shut while the
					// delegate returns true.
					if ( m_dlgIsDocConnecting != null && !m_dlgIsDocConnecting() )
					{
						ChangeSafeGroupMenuFactory changeItemFactory = new ChangeSafeGroupMenuFactory( this, ChangeSafeGroupChangedEvent );
						// Rebuilt on every click from the current safe group, with SetSafeGroup as
						// the callback, and detached from the button right after opening.
						m_btnSafe.ContextMenu = changeItemFactory.GetContextMenu( ActiveObject.SafeGroupObj.SafeGroup, ActiveObject.SetSafeGroup );
						m_btnSafe.ContextMenu.IsOpen = true;

						m_btnSafe.ContextMenu = null;
					}
                }
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
			}
		}
		#endregion

		#region public methods
		public ChannelLabel CloneForBusRight()
		{
			ChannelLabel labelRight = new ChannelLabel( ActiveObject );
			// The clone shares the same data object; Hidden, unlike Collapsed, keeps the slot and
			// card fields' space in the layout.
			labelRight.m_Slot.Visibility = Visibility.Hidden;
			labelRight.m_Card.Visibility = Visibility.Hidden;

			return labelRight;
		}

		public void SetupChangeSafeMenu( bool bSet )
		{
			if ( bSet )
			{
                m_gridSafe.MouseRightButtonUp += new MouseButtonEventHandler( m_gridSafe_MouseRightButtonUp );
			}
			else
			{
                m_gridSafe.MouseRightButtonUp -= m_gridSafe_MouseRightButtonUp;
			}
		}

		public void SetupIsDocConnectingDelegate( Func<bool> dlgIsDocConnecting )
		{
			m_dlgIsDocConnecting = dlgIsDocConnecting;
		}
		#endregion
	}
}
