/*
 * Shows a combo box for picking one memory's fader layer on one console, or, when MemoryNo is -1,
 * the layer to apply to every memory of that console. Layers the console cannot call from a
 * function switch are removed from the list. Each selection updates Layer and raises the bubbling
 * LayerValueChanged event, which the owning window uses to keep the other panels in step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;



namespace MELDARIA.PresetHelper
{
	/// <summary>
	/// PresetConsoleLayerPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class PresetConsoleLayerPanel : UserControl
	{
		public static readonly RoutedEvent LayerValueChangedEvent = EventManager.RegisterRoutedEvent( 
        "LayerValueChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( PresetConsoleLayerPanel ) );

		public PresetConsoleLayerPanel( int nMemoryNo, PresetConsoleLayer nLayer, ConsoleIDType nConsoleID )
		{
			try
			{
				InitializeComponent();

				MemoryNo = nMemoryNo;
				Layer = nLayer;
				ConsoleID = nConsoleID;

				// Set while the items still sit at their layer-value indices, before any are
				// removed.
				m_cmbLayer.SelectedIndex = (int)nLayer;

				foreach ( FaderLayer layer in DataConst.ConsoleFaderLayerEnumeration() )
				{
					if ( !DataStatic.IsEnableFaderLayerCallFromFunctionSW( nConsoleID, layer ) )
					{
						// The layer's numeric value is used as the item index, so the XAML items
						// have to be listed in layer order.
						ComboBoxItem cbi = m_cmbLayer.Items[ (int)layer ] as ComboBoxItem;
						if ( null != cbi )
						{
							cbi.IsEnabled = false;
						}
					}
				}

				//disableになったComboBoxItemは見えなくさせる
				for ( int i = m_cmbLayer.Items.Count - 1 ; i >= 0 ; i-- )
				{
					// Walking backward keeps the indices of the items not yet visited valid as
					// items are removed.
					ComboBoxItem cbi = m_cmbLayer.Items[ i ] as ComboBoxItem;
					if ( cbi != null && !cbi.IsEnabled )
					{
						m_cmbLayer.Items.Remove( cbi );
					}
				}
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
				throw ex;
			}
		}

		public int MemoryNo { get; private set; }
		public PresetConsoleLayer Layer { get; private set; }
		public ConsoleIDType ConsoleID { get; private set; }

		public event RoutedEventHandler LayerValueChanged
		{
			add
			{
				this.AddHandler( LayerValueChangedEvent, value );
			}

			remove
			{
				this.RemoveHandler( LayerValueChangedEvent, value );
			}
		}

		private void UserControl_Loaded( object sender, RoutedEventArgs e )
		{
			if ( MemoryNo == -1 )
			{
				m_cmbLayer.Focus();
			}
		}

		private void m_cmbLayer_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			// A cleared selection on the all-memories panel is still reported, but Layer keeps its
			// old value.
			if ( MemoryNo == -1 && m_cmbLayer.SelectedIndex == -1 )
			{
				this.RaiseEvent( new RoutedEventArgs( LayerValueChangedEvent, this ) );
			}

			ComboBoxItem cbi = m_cmbLayer.SelectedItem as ComboBoxItem;
			if ( null != cbi )
			{
				Layer = (PresetConsoleLayer)cbi.Content;
				this.RaiseEvent( new RoutedEventArgs( LayerValueChangedEvent, this ) );
			}
		}

		/// <summary>
		/// Copies the given panel's selection index into this panel and ignores a cleared source.
		/// The indices line up because panels for one console remove the same items.
		/// </summary>
		public void CopyTo( PresetConsoleLayerPanel source )
		{
			if ( source.m_cmbLayer.SelectedIndex != -1 )
			{
				m_cmbLayer.SelectedIndex = source.m_cmbLayer.SelectedIndex;
			}
		}

		public void EnableTrueForAll( int nSameValue )
		{
			// If no item holds the value, the selection stays as it was.
			foreach ( ComboBoxItem item in m_cmbLayer.Items )
			{
				if ( (int)item.Content == nSameValue )
				{
					m_cmbLayer.SelectedItem = item;
					break;
				}
			}
		}

		public void DisableTrueForAll()
		{
			m_cmbLayer.SelectedIndex = -1;
		}
	}
}
