/*
 * Builds the memory settings dialog. Each memory gets a row holding an optional name editor, a
 * cross-fade time panel and one fader layer panel per enabled console. A header row holds an
 * all-memories panel, stored under key -1, for cross-fade and for each console. Changing an
 * all-memories panel copies its value into every row. Changing a row checks whether all rows
 * agree, then shows the shared value in the all-memories panel or clears it. OK stays disabled
 * while any cross-fade panel holds invalid input. On OK, only the values that differ from the
 * stored ones are passed to DataStatic.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Data.Properties;

namespace MELDARIA.PresetHelper
{
	/// <summary>
	/// PresetSettings.xaml の相互作用ロジック
	/// </summary>
	public partial class PresetSettings : Window
	{
		/// <summary>
		/// Only memories that appear in the given names get an entry.
		/// </summary>
		private List<PresetNameInfo> m_lstInfo = new List<PresetNameInfo>();
		/// <summary>
		/// Holds the cross-fade panels whose input is currently invalid; OK is enabled only while
		/// this list is empty.
		/// </summary>
		private List<object> m_lstInvalid = new List<object>();
		/// <summary>
		/// Keyed by memory number, with -1 for the all-memories panel.
		/// </summary>
		private Dictionary<int, PresetCrossFadePanel> m_dicCrossFadePanels = new Dictionary<int, PresetCrossFadePanel>();
		/// <summary>
		/// Keyed by console, then by memory number with -1 for the all-memories panel; only enabled
		/// consoles get an entry.
		/// </summary>
		private Dictionary<ConsoleIDType, Dictionary<int, PresetConsoleLayerPanel>> m_dicConsoleLayerPanels = new Dictionary<ConsoleIDType, Dictionary<int, PresetConsoleLayerPanel>>();

		public PresetSettings( Dictionary<int, string> dicNames, bool bEnabled, bool bConsoleLayerEnabled )
		{
			try
			{
				InitializeComponent();

				Title = MELDARIA.LANVEMEX.Data.Properties.Resources.MEMORYSETTINGS;
				m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
				m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;

				m_lblTitleName.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.NAMES;
				m_lblTitleCrossFade.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.CROSSFADETIME_SEC;

				NameOriginal = dicNames;
				NameResult = new Dictionary<int, string>();

				Dictionary<int, int> dicCrossFade = DataStatic.GetCrossFadeTimes();
				Dictionary<ConsoleIDType, Dictionary<int, int>> dicFaderLayer = new Dictionary<ConsoleIDType, Dictionary<int, int>>();

				{
					// The all-memories cross-fade panel goes into the header stack, not into a
					// memory row.
					var pcfpT = new PresetCrossFadePanel( -1, 0 );
					pcfpT.Margin = new Thickness( 0, 0, 0, 0 );
					m_stackAllParams.Children.Add( pcfpT );
					
					pcfpT.ValueChanged += new RoutedEventHandler( pcfp_ValueChanged );
					m_dicCrossFadePanels[ -1 ] = pcfpT;
				}

				// Makes sure the console column title is shown and filled in only once, at the
				// first enabled console.
				bool b = true;
				foreach ( ConsoleIDType id in DataConst.ConsoleIDEnumeration() )
				{
					if ( DataStatic.IsEnableConsoleID( id ) )
					{
						dicFaderLayer[ id ] = DataStatic.GetFaderLayerNoOfPreset( id );

						if ( b )
						{
							m_lblTitleConsole.Visibility = Visibility.Visible;
							m_lblTitleConsole.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.CHANGE_FADERLAYER;
							b = false;
						}

						var txt = new TextBlock();
						txt.Width = 80;
						txt.VerticalAlignment = VerticalAlignment.Center;
						txt.HorizontalAlignment = HorizontalAlignment.Center;
						txt.Margin = new Thickness( 15, 0, 0, 0 );
						txt.Text = id.ToString();
						m_stackTitleConsole.Children.Add( txt );

						m_dicConsoleLayerPanels[ id ] = new Dictionary<int, PresetConsoleLayerPanel>();

						var pclpT = new PresetConsoleLayerPanel( -1, PresetConsoleLayer.None, id );
						m_stackAllParams.Children.Add( pclpT );

						pclpT.LayerValueChanged += new RoutedEventHandler( pclp_LayerValueChanged );
						m_dicConsoleLayerPanels[ id ][ -1 ] = pclpT;
						
						pclpT.IsEnabled = bConsoleLayerEnabled;
					}
				}

				foreach ( int nMemoryNo in DataConst.MemoryEnumeration() )
				{
					var stack = new StackPanel();
					stack.Orientation = Orientation.Horizontal;

					if ( dicNames.ContainsKey( nMemoryNo ) )
					{
						var info = new PresetNameInfo( nMemoryNo, dicNames[ nMemoryNo ] );
						stack.Children.Add( new PresetNamePanel( info ) );
						m_lstInfo.Add( info );
					}

					// Every memory from MemoryEnumeration needs a stored cross-fade time, or this
					// indexer throws.
					var pcfp = new PresetCrossFadePanel( nMemoryNo, dicCrossFade[ nMemoryNo ] );
					stack.Children.Add( pcfp );

					pcfp.ValueChanged += new RoutedEventHandler( pcfp_ValueChanged );
					m_dicCrossFadePanels[ nMemoryNo ] = pcfp;


					foreach ( ConsoleIDType id in DataConst.ConsoleIDEnumeration() )
					{
						if ( DataStatic.IsEnableConsoleID( id ) )
						{
							// The stored layer number is cast straight to PresetConsoleLayer;
							// every memory needs an entry for each enabled console.
							var pclp = new PresetConsoleLayerPanel( nMemoryNo, (PresetConsoleLayer)dicFaderLayer[ id ][ nMemoryNo ], id );
							stack.Children.Add( pclp );

							pclp.LayerValueChanged += new RoutedEventHandler( pclp_LayerValueChanged );
							m_dicConsoleLayerPanels[ id ][ nMemoryNo ] = pclp;

							pclp.IsEnabled = bConsoleLayerEnabled;
						}
					}

					//StackPanelの追加
					m_stackParams.Children.Add( stack );
				}

				// Runs after all rows exist, so the all-memories panels start out showing the
				// rows' shared values or cleared.
				CheckTrueForAll();
				foreach ( ConsoleIDType id in DataConst.ConsoleIDEnumeration() )
				{
					if ( DataStatic.IsEnableConsoleID( id ) )
					{
						CheckTrueForAllConsoleLayer( id );
					}
				}
				
				{
					ToolTip toolTip = new ToolTip();
					toolTip.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.MES_SETTING_DISABLE;

					// When enabled, the only change is a tooltip on the console title if the layer
					// panels are disabled. Otherwise the dialog body and OK are disabled and the
					// window itself shows the tooltip.
					if ( bEnabled )
					{
						if ( !bConsoleLayerEnabled )
						{
							this.m_stackTitleConsole.ToolTip = toolTip;
						}
							
						return;
					}
			
					m_dockMain.IsEnabled = false;
					m_btnOK.IsEnabled = false;
					this.ToolTip = toolTip;
				}
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
				throw ex;
			}
		}

		/// <summary>
		/// 変更されたメモリ名を取得します
		/// </summary>
		public Dictionary<int, string> NameResult
		{
			get;
			private set;
		}

		private Dictionary<int, string> NameOriginal
		{
			get;
			set;
		}

		/// <summary>
		/// pcfp_ValueChanged
		/// </summary>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void pcfp_ValueChanged( object sender, RoutedEventArgs e )
		{
			var pcfp = e.OriginalSource as PresetCrossFadePanel;
			if ( null != pcfp )
			{
				// A panel is recorded only once, however often it reports invalid input.
				if ( !pcfp.Valid )
				{
					if ( !m_lstInvalid.Contains( pcfp ) )
					{
						m_lstInvalid.Add( pcfp );
					}

				}
				else
				{
					m_lstInvalid.Remove( pcfp );

					if ( pcfp.MemoryNo == -1 )
					{
						// Each row's handler is detached during the copy so the copy does not
						// re-enter this handler once for every row.
						foreach ( int M in DataConst.MemoryEnumeration() )
						{
							m_dicCrossFadePanels[ M ].ValueChanged -= new RoutedEventHandler( pcfp_ValueChanged );

							m_dicCrossFadePanels[ M ].CopyTo( pcfp );

							m_dicCrossFadePanels[ M ].ValueChanged += new RoutedEventHandler( pcfp_ValueChanged );
						}
						// Once a valid all-memories value has been copied out, every recorded
						// invalid entry is dropped.
						m_lstInvalid.Clear();
					}
					else
					{
						// A row change re-checks whether the all-memories panel should show a
						// shared value.
						CheckTrueForAll();
					}
				}
			}

			if ( m_lstInvalid.Count == 0 )
			{
				m_btnOK.IsEnabled = true;
			}
			else
			{
				m_btnOK.IsEnabled = false;
			}
		}



		private void pclp_LayerValueChanged( object sender, RoutedEventArgs e )
		{
			var pclp = e.OriginalSource as PresetConsoleLayerPanel;
			if ( null != pclp )
			{
				if ( pclp.MemoryNo == -1 )
				{
					// A cleared all-memories selection also arrives here, but CopyTo ignores a
					// cleared source, so the rows keep their layers.
					foreach ( int M in DataConst.MemoryEnumeration() )
					{
						m_dicConsoleLayerPanels[ pclp.ConsoleID ][ M ].LayerValueChanged -= new RoutedEventHandler( pclp_LayerValueChanged );

						m_dicConsoleLayerPanels[ pclp.ConsoleID ][ M ].CopyTo( pclp );

						m_dicConsoleLayerPanels[ pclp.ConsoleID ][ M ].LayerValueChanged += new RoutedEventHandler( pclp_LayerValueChanged );
					}
				}
				else
				{
					CheckTrueForAllConsoleLayer( pclp.ConsoleID );
				}
			}
		}

		/// <summary>
		/// m_btnOK_Click
		/// </summary>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void m_btnOK_Click( object sender, RoutedEventArgs e )
		{
			foreach ( PresetNameInfo info in m_lstInfo )
			{
				// Each info was built from a key of NameOriginal, so this lookup finds it; only
				// changed names go into NameResult.
				if ( NameOriginal[ info.MemoryNo ] != info.MemoryName )
				{
					NameResult[ info.MemoryNo ] = info.MemoryName;
				}
			}

			{
				// Re-reads the current times and sends only the ones that differ, so the
				// dictionary passed on may be empty.
				Dictionary<int, int> dicCrossFade = DataStatic.GetCrossFadeTimes();
				Dictionary<int, int> dicNewCrossFade = new Dictionary<int, int>();

				foreach ( int m in DataConst.MemoryEnumeration() )
				{
					if ( m_dicCrossFadePanels.ContainsKey( m ) && dicCrossFade[ m ] != m_dicCrossFadePanels[ m ].CrossFadeTime )
					{
						dicNewCrossFade[ m ] = m_dicCrossFadePanels[ m ].CrossFadeTime;
					}
				}

				DataStatic.SetCrossFadeTimes( dicNewCrossFade );
			}

			{
				Dictionary<ConsoleIDType, Dictionary<int, int>> dicFaderLayer = new Dictionary<ConsoleIDType, Dictionary<int, int>>();
				Dictionary<ConsoleIDType, Dictionary<int, int>> dicNewFaderLayer = new Dictionary<ConsoleIDType, Dictionary<int, int>>();
				
				foreach ( ConsoleIDType id in DataConst.ConsoleIDEnumeration() )
				{
					if ( DataStatic.IsEnableConsoleID( id ) )
					{
						dicFaderLayer[ id ] = DataStatic.GetFaderLayerNoOfPreset( id );
						dicNewFaderLayer[ id ] = new Dictionary<int, int>();

						foreach ( int m in DataConst.MemoryEnumeration() )
						{
							// Unchanged layers are left out of the dictionary sent for this
							// console.
							if ( m_dicConsoleLayerPanels[ id ].ContainsKey( m ) && dicFaderLayer[ id ][ m ] != (int)m_dicConsoleLayerPanels[ id ][ m ].Layer )
							{
								dicNewFaderLayer[ id ][ m ] = (int)m_dicConsoleLayerPanels[ id ][ m ].Layer;
							}
						}

						// Called for each enabled console, even when nothing changed.
						DataStatic.SetFaderLayerNoOfPreset( id, dicNewFaderLayer[ id ] );
					}
				}
				
			}

			DialogResult = true;
			Close();
		}

		private void CheckTrueForAll()
		{
			// -1 means no value has been read yet. bVariousValue stays true only while every
			// memory matches the first one. For example, times 2, 2, 2 put 2 in the all-memories
			// panel, while 2, 2, 5 stops at the 5 and clears it.
			int nSameValue = -1;
			bool bVariousValue = true;

			foreach ( int m in DataConst.MemoryEnumeration() )
			{
				if ( nSameValue == -1 )
				{
					nSameValue = m_dicCrossFadePanels[ m ].CrossFadeTime;
				}
				else if ( nSameValue != m_dicCrossFadePanels[ m ].CrossFadeTime )
				{
					bVariousValue = false;
					break;
				}
			}

			if ( bVariousValue )
			{
				m_dicCrossFadePanels[ -1 ].EnableTrueForAll( nSameValue );
			}
			else
			{
				m_dicCrossFadePanels[ -1 ].DisableTrueForAll();
			}
		}

		/// <summary>
		/// Runs the same check as CheckTrueForAll, on the layers of one console.
		/// </summary>
		private void CheckTrueForAllConsoleLayer( ConsoleIDType nConsoleID )
		{
			int nSameValue = -1;
			bool bVariousValue = true;

			foreach ( int m in DataConst.MemoryEnumeration() )
			{
				if ( nSameValue == -1 )
				{
					nSameValue = (int)m_dicConsoleLayerPanels[ nConsoleID ][ m ].Layer;
				}
				else if ( nSameValue != (int)m_dicConsoleLayerPanels[ nConsoleID ][ m ].Layer )
				{
					bVariousValue = false;
					break;
				}
			}

			if ( bVariousValue )
			{
				m_dicConsoleLayerPanels[ nConsoleID ][ -1 ].EnableTrueForAll( nSameValue );
			}
			else
			{
				m_dicConsoleLayerPanels[ nConsoleID ][ -1 ].DisableTrueForAll();
			}
		}
	}
}
