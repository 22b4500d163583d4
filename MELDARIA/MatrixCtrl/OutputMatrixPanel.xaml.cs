/*
 * Hosts a matrix grid control inside a panel whose bus labels run along the top as columns and
 * whose channel labels run down the side as rows, plus a gain fader for the selected cells. The
 * constructor builds the number, name and stereo label collections for each channel area and wires
 * the handlers. Loaded then applies profile settings and binds name labels to the matrix objects.
 * Selection is mirrored both ways: a matrix cell change selects the matching label rows, and a
 * label selection selects matrix cells. Scrolling is driven by the matrix viewer alone. Close
 * detaches every handler and disposes the grid.
 */
#region Import
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.WPFHelper;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Data;
#endregion

namespace MELDARIA.MatrixCtrl
{
    /// <summary>
    /// Names 44 column positions, Col_0 through Col_43, in order, so each member's underlying value
    /// equals its trailing number.
    /// </summary>
    public enum MatrixColumn
    {
        Col_0, Col_1, Col_2, Col_3, Col_4, Col_5, Col_6, Col_7,
        Col_8, Col_9, Col_10, Col_11, Col_12, Col_13, Col_14, Col_15,
        Col_16, Col_17, Col_18, Col_19, Col_20, Col_21, Col_22, Col_23,
        Col_24, Col_25, Col_26, Col_27, Col_28, Col_29, Col_30, Col_31,
        Col_32, Col_33, Col_34, Col_35, Col_36, Col_37, Col_38, Col_39,
        Col_40, Col_41, Col_42, Col_43
    }

    public partial class OutputMatrixPanel : UserControl
    {
        #region Member Variable
        /// <summary>
        /// Grid supplied by the caller; null is tolerated by the constructor, Loaded and the helper
        /// setters, and Close disposes it and sets it back to null.
        /// </summary>
        internal MatrixCtrl m_ctrlMatrix = null;
        /// <summary>
        /// Created with the panel and added to m_stackFader by the constructor; its slider's
        /// ValueChanged pushes gain to all selected cells.
        /// </summary>
        private MatrixFaderCtrl m_faderMatrix = new MatrixFaderCtrl();
        /// <summary>
        /// Column-side collections. They are filled in SetUpChAreaPanel in the order the bus areas
        /// are set up, so a label's index is its matrix column.
        /// </summary>
        private IList<Label> m_listBusNo = new ObservableCollection<Label>();
        private IList<Label> m_listBusName = new ObservableCollection<Label>();
        private IList<MatrixStereoObj> m_listBusStereo = new ObservableCollection<MatrixStereoObj>();
        /// <summary>
        /// Row-side collections for the output areas; a label's index is its matrix row.
        /// </summary>
        private IList<Label> m_listChNo = new ObservableCollection<Label>();
        private IList<Label> m_listChName = new ObservableCollection<Label>();
        private IList<MatrixStereoObj> m_listChStereo = new ObservableCollection<MatrixStereoObj>();
        /// <summary>
        /// Passed on to the name-label factory so each name label can get a tooltip for its area
        /// and index.
        /// </summary>
        private Func<CHAREA, int, ToolTip> m_dlgChannelLabelToolTip = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Setup order matters: the channel areas are appended in the fixed order AudioBus,
        /// ExtInBus, CobraBus, Output, COBRAOutput. For example, 16 AudioBus and 8 ExtInBus
        /// channels put the ExtInBus labels at column indices 16 to 23. Any exception is logged and
        /// thrown again, so a failed construction is not silent.
        /// </summary>
        public OutputMatrixPanel( UnitIDType nUnitID, MatrixCtrl ctrlMatrix,
                                  Func<CHAREA, int, ToolTip> dlgChannelLabelToolTip )
        {
            try
            {
                InitializeComponent();

                m_dlgChannelLabelToolTip = dlgChannelLabelToolTip;

                m_faderMatrix.Margin = new Thickness( 20, 20, 0, 0 );
                m_stackFader.Children.Add( m_faderMatrix );
                // Subscribed before any cell is bound; BindObject later detaches and reattaches
                // this same handler.
                m_faderMatrix.m_Fader.ValueChanged += new RoutedPropertyChangedEventHandler<double>( m_Fader_ValueChanged );

                m_ctrlMatrix = ctrlMatrix;

                if ( m_ctrlMatrix != null )
                {
                    // Cell changes in the grid drive the label list selection and the fader
                    // binding through MatrixItem_SelectionChanged.
                    m_ctrlMatrix.MatrixCurrentCellChanged += new RoutedEventHandler( MatrixItem_SelectionChanged );
                    m_gridOutputMatrix.Children.Add( m_ctrlMatrix );
                }

                // Static event, so it must be removed in Close or the panel stays referenced after
                // it is gone.
                DataStatic.EnableChangeSafeChanged += new EventHandler( DataStatic_EnableChangeSafeChanged );

                SetUpChAreaPanel( nUnitID, CHAREA.AudioBus );
                SetUpChAreaPanel( nUnitID, CHAREA.ExtInBus );
                SetUpChAreaPanel( nUnitID, CHAREA.CobraBus );
                SetUpChAreaPanel( nUnitID, CHAREA.Output );
                SetUpChAreaPanel( nUnitID, CHAREA.COBRAOutput );

                m_lbBusNo.GotFocus += new RoutedEventHandler( m_lbBusNo_GotFocus );

                // The number and name boxes get their lists through DataContext, while the stereo
                // boxes get them through ItemsSource directly. Loaded reads the name boxes'
                // ItemsSource, so it depends on the markup passing DataContext on to ItemsSource.
                m_lbBusNo.DataContext         = m_listBusNo;
                m_lbBusName.DataContext       = m_listBusName;
                m_lbBusIsStereo.ItemsSource   = m_listBusStereo;
                m_lbChNo.DataContext          = m_listChNo;
                m_lbChName.DataContext        = m_listChName;
                m_lbChIsStereo.ItemsSource    = m_listChStereo;

                this.Loaded += new RoutedEventHandler( OutputMatrixPanel_Loaded );
                
                // From here on, a user selection in either number list selects matrix cells;
                // SetNoListBoxSelectionNo briefly turns this off.
                SetNoListBoxSelectionChangedEventHandler( true );

                //----------------------------------------------------------
                //修正ContentControl的Content屬性是string，但是有加入_的話，就看不出來到底有沒有被選到
                //所以要改成AccessText
                AccessText accessNumerical                    = new AccessText();
                // Button and check box captions come from the MatrixCtrl resources, wrapped in
                // AccessText as the comment above explains.
                accessNumerical.Text                          = MELDARIA.MatrixCtrl.Properties.Resources.NUMERICAL;
                this.m_NumericalButton.Content                = accessNumerical;

                AccessText accessChannalName                  = new AccessText();
                accessChannalName.Text                        = MELDARIA.MatrixCtrl.Properties.Resources.CHANNALNAME;
                this.m_chkChName.Content                      = accessChannalName;

                AccessText accessSafeGroup                    = new AccessText();
                accessSafeGroup.Text                          = MELDARIA.MatrixCtrl.Properties.Resources.SAFEGROUP;
                this.m_SafeButton.Content                     = accessSafeGroup;
                //----------------------------------------------------------

                m_rectIDColor.Stroke = ColorAttribute.GetAttribute( nUnitID );


                // These click and scroll handlers are removed one for one in Close.
                m_NumericalButton.Click            += new RoutedEventHandler( NumericalButton_Click );
                m_chkChName.Click                  += new RoutedEventHandler( m_chkChName_Click );
                m_SafeButton.Click                 += new RoutedEventHandler( m_SafeButton_Click );
                // Only the horizontal label viewer is hooked in code; m_scrvMatrix's ScrollChanged
                // and PreviewMouseWheel handlers are attached outside this file.
                m_scrvHorizontalLabel.ScrollChanged += new ScrollChangedEventHandler( m_scrvHorizontalLabel_ScrollChanged );

            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
                throw exp;
            }
        }
        #endregion

        #region Property
        /// <summary>
        /// The cell the fader is attached to; set only by BindObject and cleared by Close.
        /// </summary>
        public MatrixSubObj ActiveMatrixObj
        {
            get;
            private set;
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Profile keys live under section MatrixSettings of a profile named after the executable
        /// without its extension. Any nonzero stored value counts as true. ChannelName defaults to
        /// 1, so it starts checked; Numerical defaults to 0, so it starts unchecked.
        /// </summary>
        private void OutputMatrixPanel_Loaded( object sender, RoutedEventArgs e )
        {
            try
            {
                string strAppName = Path.GetFileNameWithoutExtension( ProfileHelper.GetAppPath() );

                bool bChName  = ProfileHelper.GetProfileInt( strAppName, "MatrixSettings", "ChannelName", 1 ) == 0 ? false : true;
                m_chkChName.IsChecked = bChName;

                bool bNumerical  = ProfileHelper.GetProfileInt( strAppName, "MatrixSettings", "Numerical", 0 ) == 0 ? false : true;
                m_NumericalButton.IsChecked = bNumerical;
                this.SetNumerical( m_NumericalButton.IsChecked.Value );


                // ChangeSetSafeGroupEnable first forces the Safe button to the change-safe state.
                // Only when that is enabled does the configured safe-group visibility replace it.
                bool bEnable = ChangeSetSafeGroupEnable();
                if( bEnable )
                {
                    bool bVisible                   = DataConfig.IsMatrixSafeGroupVisible();
                    m_SafeButton.IsChecked          = bVisible;
                    this.SetSafeGroupVisible( bVisible );
                }

                if ( m_ctrlMatrix != null )
                {
                    // Each name label needs a binding only once, so only cells on the edges are
                    // used. Cells in column 0 give each row's name from their parent's
                    // NameObj.Name. Cells in row 0 give each column's name from their own
                    // BusNameObj.Name. The Count checks skip cells whose index has no label.
                    foreach ( MatrixSubObj matrix in m_ctrlMatrix.MatrixItemList )
                    {
                        if ( matrix.Col == 0 )
                        {
                            IList<Label> list = m_lbChName.ItemsSource as IList<Label>;
                            if ( list != null && matrix.Row < list.Count )
                            {
                                Binding binding   = new Binding( "NameObj.Name" );
                                binding.Source    = matrix.Parent;
                                list[matrix.Row].SetBinding( Label.ContentProperty, binding );
                            }
                        }

                        if ( matrix.Row == 0 )
                        {
                            IList<Label> list = m_lbBusName.ItemsSource as IList<Label>;
                            if ( list != null && matrix.Col < list.Count )
                            {
                                Binding binding         = new Binding( "BusNameObj.Name" );
                                binding.Source          = matrix;
                                list[matrix.Col].SetBinding( Label.ContentProperty, binding );
                            }
                        }
                    }
                }

                //NameArea 沒有數量會被隱藏，但被隱藏的 Label 卻需要單位數字決定是否以數值或文字呈現。
                //為避免其他未考慮到的情況，所以針對此狀況要全部再呈現一次。
                this.SetNumerical( m_NumericalButton.IsChecked.Value );
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// Keeps the Safe button and the safe-group visibility of every cell in step with the
        /// global change-safe switch.
        /// </summary>
        private void DataStatic_EnableChangeSafeChanged( object sender, EventArgs e )
        {
            try
            {
                ChangeSetSafeGroupEnable();
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        //當Item的 IsSelected被更改，會" 手動 "更改這一堆ListBox的SelectedIndex
        private void MatrixItem_SelectionChanged( object sender, RoutedEventArgs e )
        {
            // Only events whose OriginalSource is a MatrixSubObj are used; others are ignored.
            try
            {
                MatrixSubObj matrixObj = e.OriginalSource as MatrixSubObj;
                if ( matrixObj != null )
                {
                    BindObject( matrixObj );
                    // Column goes to the bus list and row to the channel list, with the list
                    // handlers detached so this does not feed back into the matrix selection.
                    SetNoListBoxSelectionNo( matrixObj.Col, matrixObj.Row );
                }
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// Writes 1 or 0 for the new check state, then refreshes every cell's Numerical flag and
        /// the dB caption.
        /// </summary>
        private void NumericalButton_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                string strAppName = Path.GetFileNameWithoutExtension( ProfileHelper.GetAppPath() );
                ProfileHelper.WriteProfileInt( strAppName, "MatrixSettings", "Numerical", m_NumericalButton.IsChecked == true ? 1 : 0 );

                this.SetNumerical( m_NumericalButton.IsChecked.Value );
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }



        /// <summary>
        /// Only stores the new state under ChannelName; any visible effect of the check box is not
        /// handled here.
        /// </summary>
        private void m_chkChName_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                string strAppName = Path.GetFileNameWithoutExtension( ProfileHelper.GetAppPath() );
                ProfileHelper.WriteProfileInt( strAppName, "MatrixSettings", "ChannelName", m_chkChName.IsChecked == true ? 1 : 0 );                
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// Stores the state under SafeGroupVisible and applies it to every cell right away.
        /// </summary>
        private void m_SafeButton_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                string strAppName = Path.GetFileNameWithoutExtension( ProfileHelper.GetAppPath() );
                ProfileHelper.WriteProfileInt( strAppName, "MatrixSettings", "SafeGroupVisible", m_SafeButton.IsChecked == true ? 1 : 0 );
                
                this.SetSafeGroupVisible( m_SafeButton.IsChecked.Value );
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// Any positive delta moves both the matrix and the row-label viewer up one line; zero or
        /// negative moves them down one line. Marking the event handled stops the default wheel
        /// scroll, which would move only the matrix and by a different amount.
        /// </summary>
        private void m_scrvMatrix_PreviewMouseWheel( object sender, MouseWheelEventArgs e )
        {
            try
            {
                if ( e != null )
                {
                    if ( e.Delta > 0 )
                    {
                        m_scrvMatrix.LineUp();
                        m_scrvVerticalLabel.LineUp();
                    }
                    else
                    {
                        m_scrvMatrix.LineDown();
                        m_scrvVerticalLabel.LineDown();
                    }
                }

                e.Handled = true;
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// The matrix viewer is the master. Its offsets are copied to the row labels (vertical) and
        /// the column labels (horizontal), so headers stay aligned with the cells.
        /// </summary>
        private void m_scrvMatrix_ScrollChanged( object sender, ScrollChangedEventArgs e )
        {
            try
            {
                if ( e != null )
                {
                    m_scrvVerticalLabel.ScrollToVerticalOffset( m_scrvMatrix.VerticalOffset );
                    m_scrvHorizontalLabel.ScrollToHorizontalOffset( m_scrvMatrix.HorizontalOffset );
                }

                e.Handled = true;
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// Scrolling the column-label viewer alone is undone by snapping it back to the matrix
        /// offset. The inequality check stops the snap from repeating, because the correcting
        /// scroll raises this event again.
        /// </summary>
        private void m_scrvHorizontalLabel_ScrollChanged( object sender, ScrollChangedEventArgs e )
        {
            try
            {
                if ( m_scrvHorizontalLabel.HorizontalOffset != m_scrvMatrix.HorizontalOffset )
                {
                    m_scrvHorizontalLabel.ScrollToHorizontalOffset( m_scrvMatrix.HorizontalOffset );
                }
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// 會" 手動 "更改Matrix的SelectedCell，如果要改成IsSelected，必須要綁定另一個class
        /// 因為大陣列已經綁定MatrixObj，不能再綁定另一個東西進去
        /// </summary>
        private void lbNo_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            try
            {
                ListBox lb = sender as ListBox;
                if ( lb != null )
                {
                    // An index of -1 means the selection was cleared, for example by a
                    // programmatic reset, and leaves the matrix alone.
                    int index = lb.SelectedIndex;
                    if ( index == -1 )
                    {
                        return;
                    }
                    
                    // The grid's own handlers are switched off only while the cells are selected,
                    // then switched back on. If a selection call throws, the catch logs the error
                    // and the true call is not reached.
                    m_ctrlMatrix.SetDataGridEventHandler( false );
                    {

                        if (lb == m_lbBusNo)    // column
                        {
                            // A bus number picks a column; the channel list's current index goes
                            // along as the second argument, and the row branch does the same with
                            // the bus list's index.
                            m_ctrlMatrix.SetSelectAllCellsInColumn(index, m_lbChNo.SelectedIndex);
                        }
                        else if (lb == m_lbChNo) // row
                        {
                            m_ctrlMatrix.SetSelectAllCellsInRow(index, m_lbBusNo.SelectedIndex);
                        }
                    }
                    m_ctrlMatrix.SetDataGridEventHandler( true );
                }
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        /// <summary>
        /// PreviewMouseRightButtonUp 是加在ListBox上，而不是ListBoxItem
        /// 因為ListBoxItem.IsSelected會影響到Matrix Colume和Row的SelectCell
        /// 如果SrcType大於DstType或DstType大於SrcType，會不知道該選到diagonal或是Matrix Colume和Row的SelectCell
        /// </summary>
        private void lbNo_MouseRightButtonUp( object sender, MouseButtonEventArgs e )
        {
            try
            {
                ListBox lb = sender as ListBox;
                if ( lb != null )
                {
                    // The menu is built only when the list has a selected label, so it acts on the
                    // selected index rather than on the item under the pointer.
                    Label ilabelRowCol = lb.SelectedItem as Label;
                    int nColRow = lb.SelectedIndex;

                    if ( ilabelRowCol != null )
                    {
                        bool isCol = true;
                        // The bus number list passes isCol false and the channel number list
                        // passes true; MatrixCrossPointOnMenu receives that flag unchanged.
                        if (lb == m_lbBusNo)
                        {
                            isCol = false;
                        }

                        MenuItem menuSafeGroup = null;
                        // The safe-group submenu appears only when change-safe is enabled and safe
                        // groups are shown. It also needs user levels to be off or the logged-on
                        // level to reach the ChangeSafe protected level. Otherwise menuSafeGroup
                        // stays null.
                        if (DataStatic.IsChangeSafeEnabled() && DataConfig.IsMatrixSafeGroupVisible())
                        {
                            if (!DataStatic.IsUserLevelOn() || DataStatic.GetProtectedLevel(SecurityTarget.ChangeSafe) <= DataDynamic.UserLogonLevel)
                            {
                                ChangeSafeGroupMenuFactory menuFactroy = new ChangeSafeGroupMenuFactory();
                                menuSafeGroup = menuFactroy.GetMenuItem(m_ctrlMatrix.SetSafeGroupForAllTarget, nColRow, isCol);
                            }
                        }

                        lb.ContextMenu = new MatrixCrossPointOnMenu( m_ctrlMatrix.SetCrossPointOnForAllTarget,
                                                                     nColRow, isCol, menuSafeGroup );
                        // The menu is opened by code and the property is cleared at once, so no
                        // menu stays attached to the list box. Each right click builds a fresh one
                        // for the current index.
                        lb.ContextMenu.IsOpen = true;
                        lb.ContextMenu = null;
                    }
                }

                // Handled is set even when no menu was built, so the event is not passed on any
                // further.
                e.Handled = true;
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }
        }

        private void m_Fader_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e )
        {
            // Convert.ToInt32 rounds halves to the nearest even number, so 2.5 gives 2 and 3.5
            // gives 4.
            int nValue = Convert.ToInt32( e.NewValue );
            if ( m_ctrlMatrix != null )
            {
                m_ctrlMatrix.SetGainAllSelectedItems( nValue );
            }
        }

        /// <summary>
        /// Runs once: the handler removes itself, so only the first focus of the bus number list
        /// selects the first cell. Removing it with a new delegate works because delegates on the
        /// same method and target are equal.
        /// </summary>
        private void m_lbBusNo_GotFocus( object sender, RoutedEventArgs e )
        {
            try
            {
                m_lbBusNo.GotFocus -= new RoutedEventHandler( m_lbBusNo_GotFocus );
                m_ctrlMatrix.FirstCellSelection();
            }
            catch ( Exception exp )
            {
                LoggingHelper.ErrorLog( exp );
            }

        }
        #endregion

        #region Public Method
        /// <summary>
        /// Must be called when the panel is discarded. It removes every handler added by the
        /// constructor, including the static DataStatic one, detaches and disposes the grid, closes
        /// the fader and empties the label lists. The grid is taken out of m_gridOutputMatrix
        /// before it is disposed.
        /// </summary>
        public void Close()
        {
            this.Loaded -= new RoutedEventHandler( OutputMatrixPanel_Loaded );
            
            m_faderMatrix.m_Fader.ValueChanged -= new RoutedPropertyChangedEventHandler<double>( m_Fader_ValueChanged );

            SetNoListBoxSelectionChangedEventHandler( false );
            
            m_NumericalButton.Click            -= new RoutedEventHandler( NumericalButton_Click );
            m_chkChName.Click                  -= new RoutedEventHandler( m_chkChName_Click );
            m_SafeButton.Click                 -= new RoutedEventHandler( m_SafeButton_Click );
            m_scrvHorizontalLabel.ScrollChanged -= new ScrollChangedEventHandler( m_scrvHorizontalLabel_ScrollChanged );

            if ( m_ctrlMatrix != null )
            {
                m_gridOutputMatrix.Children.Clear();

                m_ctrlMatrix.MatrixCurrentCellChanged -= new RoutedEventHandler( MatrixItem_SelectionChanged );
                m_ctrlMatrix.Dispose();
                m_ctrlMatrix = null;
            }

            DataStatic.EnableChangeSafeChanged -= new EventHandler( DataStatic_EnableChangeSafeChanged );

            m_stackFader.Children.Clear();
            m_faderMatrix.Close();

            m_listBusNo.Clear();
            m_listBusName.Clear();
            m_listBusStereo.Clear();
            m_listChNo.Clear();
            m_listChName.Clear();
            m_listChStereo.Clear();
            this.ActiveMatrixObj = null;
        }

        /// <summary>
        /// The fader handler is detached while the fader attaches to the new cell. Any value change
        /// made during Attach therefore does not reach SetGainAllSelectedItems and overwrite the
        /// gain of the selected cells.
        /// </summary>
        public void BindObject( MatrixSubObj objMatrix )
        {
            this.ActiveMatrixObj = objMatrix;
            m_faderMatrix.m_Fader.ValueChanged -= new RoutedPropertyChangedEventHandler<double>( m_Fader_ValueChanged );
            m_faderMatrix.Attach( objMatrix );
            m_faderMatrix.m_Fader.ValueChanged += new RoutedPropertyChangedEventHandler<double>( m_Fader_ValueChanged );
        }
        #endregion

        #region Private Method
        private void SetUpChAreaPanel( UnitIDType nUnitID, CHAREA nChArea )
        {
            // The channel count from the unit's database decides everything: zero adds no labels,
            // and SetUpChLabel then collapses the area's header.
            int nNum = DataConfig.GetDB( nUnitID ).GetChannelNum( nChArea );

            if ( nNum != 0 )
            {
                // The three bus areas append to the column lists, and every other area appends to
                // the row lists; each factory list is appended after the ones already added.
                if ( nChArea == CHAREA.AudioBus || nChArea == CHAREA.ExtInBus || nChArea == CHAREA.CobraBus )
                {
                    IList<Label> listNo = MatrixListItemFactory.SetUpNoItemList( nNum );
                    foreach ( Label No in listNo )
                    {
                        m_listBusNo.Add( No );
                    }

                    listNo = MatrixListItemFactory.SetUpNameItemList( nNum, nChArea, m_dlgChannelLabelToolTip );
                    foreach ( Label label in listNo )
                    {
                        m_listBusName.Add( label );
                    }

                    IList<MatrixStereoObj> listIsStereo = MatrixListItemFactory.SetUpIsStereoItemList( nUnitID, nChArea );
                    foreach ( MatrixStereoObj listIsStereoObj in listIsStereo )
                    {
                        m_listBusStereo.Add( listIsStereoObj );
                    }
                }
                else
                {
                    IList<Label> listNo = MatrixListItemFactory.SetUpNoItemList( nNum );
                    foreach ( Label No in listNo )
                    {
                        m_listChNo.Add( No );
                    }

                    listNo = MatrixListItemFactory.SetUpNameItemList( nNum, nChArea, m_dlgChannelLabelToolTip );
                    foreach ( Label label in listNo )
                    {
                        m_listChName.Add( label );
                    }

                    IList<MatrixStereoObj> listIsStereo = MatrixListItemFactory.SetUpIsStereoItemList( nUnitID, nChArea );
                    foreach ( MatrixStereoObj listIsStereoObj in listIsStereo )
                    {
                        m_listChStereo.Add( listIsStereoObj );
                    }
                }
            }

            // Called for zero counts too, so an empty area's header border is hidden rather than
            // left at its markup size.
            SetUpChLabel( nChArea, nNum );
        }

        private void SetUpChLabel( CHAREA nChArea, int nNum )
        {
            // These new objects stand in for an area with no case below, so the code after the
            // switch still has something to set.
            Border bd     = new Border();
            TextBlock txt = new TextBlock();
            bool isStack  = true;
            switch ( nChArea )
            {
                case CHAREA.AudioBus:  bd = m_bdAudioBus;        txt = m_txtAudioBus;                   break;
                case CHAREA.ExtInBus:  bd = m_bdExtInBus;        txt = m_txtExtInBus;                   break;
                case CHAREA.CobraBus:  bd = m_bdCobraBus;        txt = m_txtCobraBus;                   break;
                case CHAREA.Output:  bd = m_bdAudioOutput;     txt = m_txtAudioOutput;  isStack = false;    break;
                case CHAREA.COBRAOutput:  bd = m_bdCobraOutput;     txt = m_txtCobraOutput;  isStack = false;    break;
            }

            if ( nNum != 0 )
            {
                bd.Background = ColorAttribute.GetAttribute( nChArea );
                // Each channel is 30 units wide or tall. For example, 8 channels give a 240-unit
                // header. Bus headers sit in a horizontal stack and get a width; output headers
                // get a height.
                double nSize = 30 * nNum;
                if ( isStack )
                {
                    bd.Width = nSize;
                }
                else
                {
                    bd.Height = nSize;
                }

                txt.Text   = DataConst.GetChannelTypeString( nChArea );
                // A CobraBus area with exactly two channels gets the fixed caption CobraNet
                // instead of the area's type string.
                if ( nNum == 2 && nChArea == CHAREA.CobraBus )
                {
                    txt.Text = "CobraNet";
                }
            }
            else
            {
                bd.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the flag on every cell. The dB caption uses Hidden, not Collapsed, so it keeps its
        /// layout space when off.
        /// </summary>
        private void SetNumerical( bool bNumerical )
        {
            if ( m_ctrlMatrix != null )
            {
                foreach ( MatrixSubObj item in m_ctrlMatrix.MatrixItemList )
                {
                    item.Numerical = bNumerical;
                }
            }
            
            m_txtdB.Visibility = bNumerical ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Ties the Safe button to the global change-safe switch: its check state and the
        /// safe-group visibility of the cells follow the switch. The button is Hidden when the
        /// switch is off, and the result is returned for Loaded.
        /// </summary>
        private bool ChangeSetSafeGroupEnable()
        {
            bool bEnable = DataStatic.IsChangeSafeEnabled();
            m_SafeButton.IsChecked = bEnable;
            this.SetSafeGroupVisible( bEnable );
            m_SafeButton.Visibility = bEnable ? Visibility.Visible : Visibility.Hidden;
            return bEnable;
        }

        /// <summary>
        /// With no grid attached this does nothing; otherwise it sets the flag on every cell.
        /// </summary>
        private void SetSafeGroupVisible( bool bVisible )
        {
            if ( m_ctrlMatrix != null )
            {
                foreach ( MatrixSubObj obj in m_ctrlMatrix.MatrixItemList )
                {
                    obj.IsSafeGroupVisible = bVisible;
                }
            }
        }

        /// <summary>
        /// The handlers are removed around the index changes so lbNo_SelectionChanged does not run.
        /// If it ran, it would reselect whole rows or columns and undo the single cell the user
        /// chose.
        /// </summary>
        private void SetNoListBoxSelectionNo( int nColNo, int nRowNo )
        {
            SetNoListBoxSelectionChangedEventHandler( false );
            m_lbBusNo.SelectedIndex = nColNo;
            m_lbChNo.SelectedIndex = nRowNo;
            SetNoListBoxSelectionChangedEventHandler( true );
        }

        /// <summary>
        /// Uses new delegates on the same method, which are equal to the ones added, so false
        /// removes exactly what true added. Two true calls in a row would subscribe twice.
        /// </summary>
        private void SetNoListBoxSelectionChangedEventHandler( bool bSet )
        {
            if ( bSet )
            {
                m_lbBusNo.SelectionChanged += new SelectionChangedEventHandler( lbNo_SelectionChanged );
                m_lbChNo.SelectionChanged += new SelectionChangedEventHandler( lbNo_SelectionChanged );
            }
            else
            {
                m_lbBusNo.SelectionChanged -= new SelectionChangedEventHandler( lbNo_SelectionChanged );
                m_lbChNo.SelectionChanged -= new SelectionChangedEventHandler( lbNo_SelectionChanged );
            }
        }
        #endregion
    }
}
