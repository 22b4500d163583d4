/*
 * Hosts a unit's flow views and matrix panels on a tab control, one tab per FlowPanelType, using
 * view dictionaries built by the caller. The constructor stores UnitID and the dictionaries, and
 * then SetupViews gives each tab its view or collapses it. Selection helpers move the selected tab
 * and list item, and a programmatically focused item is scrolled into view once. Static helpers
 * map box types to panel types and panel types to box types and button orders. Close must run
 * before the view is dropped, and after it the dictionaries are null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.MatrixCtrl;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView
{
	/// <summary>
	/// FlowMatrixView.xaml 的互動邏輯
	/// </summary>
	public partial class FlowMatrixView : UserControl
	{
		#region members

        private Dictionary<FlowPanelType, FlowView> m_dicFlowView = new Dictionary<FlowPanelType, FlowView>();
        private Dictionary<FlowPanelType, UserControl> m_dicMatrixView = new Dictionary<FlowPanelType, UserControl>();

		#endregion

		#region constructor/destructor
		public FlowMatrixView( UnitIDType nUnitID, Dictionary<FlowPanelType, FlowView> dicFlowView, Dictionary<FlowPanelType, UserControl> dicMatrixView )
		{
            try
            {
                InitializeComponent();

                UnitID = nUnitID;
                // The caller's dictionaries are kept by reference and replace the empty
                // initializers, so Close also clears the caller's instances.
                m_dicFlowView = dicFlowView;
                m_dicMatrixView = dicMatrixView;
                // Must follow the UnitID assignment, since SetupViews reads UnitID to check
                // channel counts.
                SetupViews();
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
                throw ex;
            }
		}

		#endregion

		#region properties
        public UnitIDType UnitID { get; private set; }

		public FlowPanelType SelectedFlowPanelType
		{
			get
			{
				if ( m_tab.SelectedItem == m_tabBus )
				{
					return FlowPanelType.Bus;
				}
				else if ( m_tab.SelectedItem == m_tabOutput )
				{
					return FlowPanelType.Output;
				}
				else if ( m_tab.SelectedItem == m_tabInputmatrix )
				{
					return FlowPanelType.InputMatrix;
				}
				else if ( m_tab.SelectedItem == m_tabOutputmatrix )
				{
					return FlowPanelType.OutputMatrix;
				}

				// Reached for the input tab, and also when no tab or an unmatched item is
				// selected.
				return FlowPanelType.Input;
			}
		}
		#endregion

		#region internal event handlers
		/// <summary>
		/// One-shot handler hooked in SelectChannelFlow. It unhooks itself first so later focus on
		/// the item does not scroll again, then scrolls the list for the item's panel type. A
		/// DataContext that is not a ChannelFlow throws on the cast, and the exception is only
		/// logged.
		/// </summary>
		private void itemActive_GotFocus( object sender, RoutedEventArgs e )
		{
			try
			{
				ListBoxItem lItem = e.OriginalSource as ListBoxItem;
				if ( lItem != null)
				{
					lItem.GotFocus -= new RoutedEventHandler( itemActive_GotFocus );
					ChannelFlow cf = (ChannelFlow) lItem.DataContext;
					FlowView fv = GetTargetFlowView( cf.FlowPanelType );
					if ( fv != null )
					{
						fv.m_ListBox.ScrollIntoView( lItem.DataContext );
					}
				}
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Attached only while SelectFlowViewTab changes the tab, so a programmatic switch stops
		/// here instead of bubbling to ancestors, while user switches still bubble.
		/// </summary>
		private void m_tab_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			try
			{
				e.Handled = true;
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		#endregion

		#region public methods

		public void Close()
		{
			if ( m_dicFlowView != null )
			{
				foreach ( FlowView fv in m_dicFlowView.Values )
				{
					fv.Close();	// UnitData에 매여 있기 때문에 닫아줘야 한다
				}
                
				m_dicFlowView.Clear();
				// Nulling makes a repeated Close a no-op, but BindingUnitInfo, SelectChannelFlow
				// or GetTargetFlowView called after Close would dereference null.
				m_dicFlowView = null;
			}

			if ( m_dicMatrixView != null )
			{
				foreach ( KeyValuePair<FlowPanelType, UserControl> ucPair in m_dicMatrixView )
				{
					// Only the two matrix panel types are closed here; entries under any other key
					// are just removed by Clear.
					if ( ucPair.Key == FlowPanelType.InputMatrix )
					{
						InputMatrixPanel imp = ucPair.Value as InputMatrixPanel;
						imp.Close();	// 다른 로직에 의존성이 매여 있기 때문에 닫아줘야 한다
					}
					else if ( ucPair.Key == FlowPanelType.OutputMatrix )
					{
						OutputMatrixPanel omp = ucPair.Value as OutputMatrixPanel;
						omp.Close();	// 다른 로직에 의존성이 매여 있기 때문에 닫아줘야 한다
					}
				}
                
				m_dicMatrixView.Clear();
				m_dicMatrixView = null;
			}
		}

		#endregion

		#region private methods

        void SetupViews()
        {
            TabItem item;
            foreach ( FlowView fv in m_dicFlowView.Values )
            {
                item = GetFlowPanelTabItem( fv.FlowPanelType );
                if ( item != null )
                {
                    // A flow tab shows only if its list already has items at setup; an empty list
                    // collapses the tab, and a view whose type maps to no tab is skipped.
                    if ( fv.m_ListBox.Items.Count != 0 )
                    {
                        item.Content = fv;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }

            foreach ( KeyValuePair<FlowPanelType, UserControl> ucPair in m_dicMatrixView )
            {
                item = GetFlowPanelTabItem( ucPair.Key );
                if ( item != null )
                {
                    // Both matrix tabs depend on the unit's input channel count, so zero input
                    // channels collapses the input and output matrix tabs alike.
                    if ( DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.Input ) != 0 )
                    {
                        item.Content = ucPair.Value;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
		public void BindingUnitInfo( UnitInfo infoUnit )
		{
			foreach ( KeyValuePair<FlowPanelType, FlowView> kvPair in m_dicFlowView )
			{
				kvPair.Value.BindingUnitInfo( infoUnit );
			}
		}

		public void UpDownSelectFlowChannel(bool bUp)
		{
			if ( m_tab.SelectedItem == m_tabInput || m_tab.SelectedItem == m_tabBus || m_tab.SelectedItem == m_tabOutput )
			{
				// Expects each flow tab's content to be the FlowView itself; other content is
				// cast to null and nothing moves.
				FlowView flowView = ( ( m_tab.SelectedItem as TabItem ).Content as FlowView );
				if ( flowView != null )
				{
					ListBox lb = flowView.FindName("m_ListBox") as ListBox;
					if ( lb != null )
					{
						if ( bUp )
						{
							// Clamped at both ends: up from index 0 does nothing, and with 5 items
							// down from index 4 stays at 4. With no selection (-1), down selects
							// index 0 and up does nothing.
							if ( lb.SelectedIndex > 0 )
							{
								lb.SelectedIndex--;
							}
						}
						else
						{
							if ( lb.SelectedIndex < lb.Items.Count - 1 )
							{
								lb.SelectedIndex++;
							}
						}
					}
				}
			}
		}

		private FlowView GetTargetFlowView( FlowPanelType nTypeFlow )
		{
			if ( m_dicFlowView.ContainsKey( nTypeFlow ) )
			{
				return m_dicFlowView[nTypeFlow];
			}

			// Null when no view was supplied for the type, and callers then skip their work.
			return null;
		}

        private TabItem GetFlowPanelTabItem( FlowPanelType nTypeFlow )
        {
            switch ( nTypeFlow )
            {
                case FlowPanelType.Input:
                    return m_tabInput;
                case FlowPanelType.Bus:
                    return m_tabBus;
                case FlowPanelType.Output:
                    return m_tabOutput;
                case FlowPanelType.InputMatrix:
                    return m_tabInputmatrix;
                case FlowPanelType.OutputMatrix:
                    return m_tabOutputmatrix;
            }

            // Null for any value outside the five listed types.
            return null;
        }

		public void SelectFlowViewTab( FlowPanelType nTypeFlow )
		{
			TabItem selectItem = GetFlowPanelTabItem( nTypeFlow );
            // No-op when the tab is already selected or the type has no tab.
            if ( selectItem != null && m_tab.SelectedItem != selectItem )
            {
                // Removing with a new delegate instance still matches, because delegates compare
                // by target and method.
                m_tab.SelectionChanged += new SelectionChangedEventHandler( m_tab_SelectionChanged );
                m_tab.SelectedItem = selectItem;
                m_tab.SelectionChanged -= new SelectionChangedEventHandler( m_tab_SelectionChanged );
            }
		}

		public void SelectChannelFlow( ChannelFlow cfTarget )
		{
			if ( cfTarget != null )
			{
				FlowView fv = GetTargetFlowView( cfTarget.FlowPanelType );
				if ( fv != null )
				{
					fv.m_ListBox.SelectedItem = cfTarget;
					// An item not in the list leaves SelectedIndex at -1, so nothing is focused.
					if ( fv.m_ListBox.SelectedIndex >= 0 )
					{
						// The container can be null when none has been generated for the item, and
						// then no focus or scroll happens.
						ListBoxItem itemActive = fv.m_ListBox.ItemContainerGenerator.ContainerFromItem( fv.m_ListBox.SelectedItem ) as ListBoxItem;
						if ( itemActive != null )
						{
							// Hooked before Focus so that the GotFocus raised by this call
							// triggers the scroll.
							itemActive.GotFocus += new RoutedEventHandler( itemActive_GotFocus );
							itemActive.Focus();
						}
					}
				}
			}
		}

		public static FlowPanelType GetFlowPanelType( BOXTYPE boxtype )
		{
			switch ( boxtype )
			{
				case BOXTYPE.INPUT_8_4:
				case BOXTYPE.INPUT_8_4_MIX:
				case BOXTYPE.INPUT_8_4_TAP:
				case BOXTYPE.INPUT_8_4_TAP_PHANTOM:
				case BOXTYPE.INPUT_8_4_AEC:
				case BOXTYPE.INPUT_8_4_AEC_TAP:
				case BOXTYPE.INPUT_8_4_USB:
				case BOXTYPE.INPUT_8_4_USB_MIX:
					return FlowPanelType.Input;

				case BOXTYPE.INPUTMATRIX_8_4:
				case BOXTYPE.INPUTMATRIX_8_4_MIX:
				case BOXTYPE.INPUTMATRIX_8_4_AEC:
				case BOXTYPE.INPUTMATRIX_8_4_USB:
					return FlowPanelType.InputMatrix;

				case BOXTYPE.DANTE_INPUT:
				case BOXTYPE.DANTE_INPUT_PHANTOM:
				case BOXTYPE.DANTE_INPUT_AEC:
				case BOXTYPE.DM_IN:
				case BOXTYPE.DA_16_IN:
				case BOXTYPE.DX_OPT_IN:
				case BOXTYPE.DX_COA_IN:
					return FlowPanelType.Bus;

				case BOXTYPE.OUTPUTMATRIX_8_4:
				case BOXTYPE.OUTPUTMATRIX_8_4_MIX:
				case BOXTYPE.OUTPUTMATRIX_8_4_AEC:
				case BOXTYPE.OUTPUTMATRIX_8_8:
				case BOXTYPE.OUTPUTMATRIX_12_4:
				case BOXTYPE.OUTPUTMATRIX_16_2:
					return FlowPanelType.OutputMatrix;

				case BOXTYPE.OUTPUT_8_4:
				case BOXTYPE.OUTPUT_8_4_MIX:
				case BOXTYPE.OUTPUT_8_4_TAP:
				case BOXTYPE.OUTPUT_8_4_DELAY:
				case BOXTYPE.OUTPUT_8_4_AEC:
				case BOXTYPE.OUTPUT_8_4_AEC_TAP:
				case BOXTYPE.OUTPUT_8_4_AEC_DELAY:
				case BOXTYPE.OUTPUT_8_8_XO:
				case BOXTYPE.OUTPUT_8_8_AEC:
				case BOXTYPE.OUTPUT_8_8_AEC_TAP:
				case BOXTYPE.OUTPUT_8_8_AEC_DELAY:
				case BOXTYPE.OUTPUT_8_8_AEC_TAP_DELAY:
				case BOXTYPE.OUTPUT_8_8_XO_4I_2M:
				case BOXTYPE.OUTPUT_8_8_FULL:
				case BOXTYPE.OUTPUT_12_4:
				case BOXTYPE.OUTPUT_12_4_TAP:
				case BOXTYPE.OUTPUT_12_4_AEC:
				case BOXTYPE.OUTPUT_12_4_AEC_DELAY:
				case BOXTYPE.OUTPUT_16_2:
				case BOXTYPE.OUTPUT_16_2_TAP:
				case BOXTYPE.OUTPUT_16_2_AEC:
				case BOXTYPE.AURORA_OUTPUT:
				case BOXTYPE.AURORA_OUTPUT_AEC:
				case BOXTYPE.LINE8_OUTPUT:
				case BOXTYPE.LINE8_OUTPUT_AEC:
				case BOXTYPE.ICAD_OUTPUT:
				case BOXTYPE.ICAD_OUTPUT_AEC:
				case BOXTYPE.DANTE_OUTPUT:
				case BOXTYPE.DANTE_OUTPUT_AEC:
				case BOXTYPE.DANTE_OUTPUT_AEC_TAP:
				case BOXTYPE.DA16_OUTPUT:
				case BOXTYPE.DA16_OUTPUT_AEC:
				case BOXTYPE.DA16_OUTPUT_AEC_TAP:
				case BOXTYPE.DM8_OUT:
				case BOXTYPE.DM8_OUT_MIX:
				case BOXTYPE.DM8_OUTPUT:
				case BOXTYPE.DM8_OUTPUT_AEC:
				case BOXTYPE.DM8_OUTPUT_AEC_QMIX:
				case BOXTYPE.DM8_OUTPUT_AEC_TAP:
				case BOXTYPE.SA4_OUTPUT_AEC:
				case BOXTYPE.SA4_OUTPUT_AEC_TAP:
				case BOXTYPE.SA4_OUTPUT_AEC_DELAY_24:
				case BOXTYPE.SA4_OUTPUT_AEC_TAP_DELAY_24:
				case BOXTYPE.SA4_OUTPUT_AEC_TAP_DELAY_24_XO:
				case BOXTYPE.SA4_OUTPUT_AEC_TAP_USB:
				case BOXTYPE.DX_OPT_OUT:
				case BOXTYPE.DX_COA_OUT:
					return FlowPanelType.Output;
			}

			// Any box type not listed above maps to Input.
			return FlowPanelType.Input;
		}

		public static BOXTYPE GetFaderBoxType( FlowPanelType typePanel )
		{
			switch ( typePanel )
			{
				case FlowPanelType.Bus:
					return BOXTYPE.DM_IN;
				case FlowPanelType.Output:
					return BOXTYPE.OUTPUT_8_4;
			}

			// Input and both matrix panel types fall back to INPUT_8_4.
			return BOXTYPE.INPUT_8_4;
		}

		public static int GetFaderBoxButtonOrder( FlowPanelType typePanel )
		{
			switch ( typePanel )
			{
				case FlowPanelType.Bus:
					return 4;
				case FlowPanelType.Output:
					return 0;
			}

			// Input and both matrix panel types return 6.
			return 6;
		}

		public static int GetFirstMeterBoxButtonOrder( FlowPanelType typePanel )
		{
			switch ( typePanel )
			{
				case FlowPanelType.Bus:
					return 3;
				case FlowPanelType.Output:
					return 1;
			}

			// Compared with GetFaderBoxButtonOrder, Bus gives 3 against 4 and Input 5 against 6,
			// one lower, while Output gives 1 against 0, one higher.
			return 5;
		}
		#endregion
	}
}
