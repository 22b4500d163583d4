/*
 * A WPF control that shows a routing matrix in a DataGrid, with channels as rows, buses as columns
 * and a MatrixSubObj behind each cell. BindObjects flattens a MatrixObjCollection into
 * m_listMatrixSubItem, adds template columns, builds one MatrixRowItems per row and sets them as
 * the grid's DataContext. On the grid's first SizeChanged, InitializeDataGrid hides cells that
 * cannot be used, and selection of cell (0,0) is posted to the dispatcher. Mouse, keyboard,
 * context-menu and public batch methods then change IsMatrixOn, Gain or the safe group of selected
 * or targeted sub-objects, and the control reports changes through bubbling routed events. Every
 * row and column count is read from DataConfig.GetDB(UnitID) each time it is needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using MELDARIA.WPFHelper;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEXCtrl;
using System.Windows.Controls;

namespace MELDARIA.MatrixCtrl
{
    public partial class MatrixCtrl : UserControl, IBindMatrixObjects, IDisposable
    {
        #region Lists
        /// <summary>
        /// Exposes the flat sub-object list filled by BindObjects; it returns null after Dispose,
        /// because Dispose sets the field to null.
        /// </summary>
        public IList<MatrixSubObj> MatrixItemList
        {
            get
            {
                return m_listMatrixSubItem;
            }
        }

        /// <summary>
        /// Flat list of every cross-point sub-object, in the order the
        /// SetMatrixSubObjToMatrixItemList calls add them; QueryMatrixSubObj groups it into rows by
        /// each object's Row value.
        /// </summary>
        IList<MatrixSubObj>
            m_listMatrixSubItem = new ObservableCollection<MatrixSubObj>();

        /// <summary>
        /// One MatrixRowItems per grid row, where list index equals row number; it is the grid's
        /// DataContext, and the row-based methods index into it directly.
        /// </summary>
        IList<MatrixRowItems>
            m_listRowItems = new ObservableCollection<MatrixRowItems>();

        #endregion

        #region Constructors
        /// <summary>
        /// UnitID and MatrixType must be set before any count property is read, because every count
        /// is derived from them; the delegate is only used when the context menu is built, and
        /// errors are logged before being rethrown.
        /// </summary>
        public MatrixCtrl( UnitIDType nUnitID, MATRIXTYPE nMatrixType, Func<bool> dlgIsDocConnecting )
        {
            try
            {
                InitializeComponent();

                UnitID = nUnitID;
                MatrixType = nMatrixType;

                m_dlgIsDocConnecting = dlgIsDocConnecting;


                if ( m_dgMatrix != null )
                {
                    m_dgMatrix.SizeChanged += new SizeChangedEventHandler( m_dgMatrix_SizeChanged );
                    m_dgMatrix.CurrentCellChanged += new EventHandler<EventArgs>( m_dgMatrix_CurrentCellChanged );
                    m_dgMatrix.MouseDoubleClick += new MouseButtonEventHandler( m_dgMatrix_MouseDoubleClick );
                    m_dgMatrix.MouseRightButtonDown += new MouseButtonEventHandler( m_dgMatrix_MouseRightButtonDown );
                    m_dgMatrix.PreviewMouseLeftButtonDown += new MouseButtonEventHandler( m_dgMatrix_PreviewMouseLeftButtonDown );
                    // KeyDown and KeyUp share one handler, which tells them apart through e.IsDown
                    // and e.IsUp.
                    m_dgMatrix.KeyDown += new KeyEventHandler( m_dgMatrix_KeyAction );
                    m_dgMatrix.KeyUp += new KeyEventHandler( m_dgMatrix_KeyAction );
                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
                throw ex;
            }
        }


        #endregion
        #region Properties
        public UnitIDType UnitID { get; private set; }
        public MATRIXTYPE MatrixType { get; private set; }

        /// <summary>
        /// The column count is worked out on every read. Input has only the audio bus columns.
        /// Output adds Ext.In bus, audio bus and Cobra bus; for example, 8 + 4 + 4 gives 16. Any
        /// other matrix type gives 0.
        /// </summary>
        public int ColTotalNum
        {
            get
            {
                int nColNum = 0;

                if ( MatrixType == MATRIXTYPE.Input )
                {
                    int nAudioBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.AudioBus );
                    nColNum = nAudioBusNum;
                }
                else if ( MatrixType == MATRIXTYPE.Output )
                {
                    int nExtInBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.ExtInBus );
                    int nAudioBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.AudioBus );
                    int nCobraBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.CobraBus );
                    nColNum = nExtInBusNum + nAudioBusNum + nCobraBusNum;
                }

                return nColNum;
            }
        }

        /// <summary>
        /// Input rows are Input plus COBRAInput channels, and Output rows are Output plus
        /// COBRAOutput; for example 32 + 8 gives 40, and any other type gives 0. Loops that use
        /// this as their bound query DataConfig on every iteration.
        /// </summary>
        public int RowTotalNum
        {
            get
            {
                int nRowNum = 0;
                if ( MatrixType == MATRIXTYPE.Input )
                {
                    int nInputNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.Input );
                    int nCobraInputNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.COBRAInput );
                    nRowNum = nInputNum + nCobraInputNum;
                }
                else if ( MatrixType == MATRIXTYPE.Output )
                {
                    int nOutputNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.Output );
                    int nCobraOutputNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.COBRAOutput );
                    nRowNum = nOutputNum + nCobraOutputNum;
                }
                return nRowNum;
            }
        }

        /// <summary>
        /// Index of the first Cobra bus column in Output, which equals Ext.In plus audio bus, for example 8 + 4
        /// = 12. It is 0 for every other type.
        /// </summary>
        public int CobraColIndexOffset
        {
            get
            {
                if ( MatrixType == MATRIXTYPE.Output )
                {
                    int nExtInBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.ExtInBus );
                    int nAudioBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.AudioBus );

                    return nExtInBusNum + nAudioBusNum;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Index of the first row after the first row group: the Input count for Input and the
        /// Output count for Output.
        /// </summary>
        public int CobraRowIndexOffset
        {
            get
            {
                if ( MatrixType == MATRIXTYPE.Input )
                {
                    return DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.Input );
                }
                else if ( MatrixType == MATRIXTYPE.Output )
                {
                    return DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.Output );
                }
                return 0;
            }
        }

        #endregion

        #region Handlers

        /// <summary>
        /// InitializeDataGrid unsubscribes this handler once RowTotalNum is above 0, so normally
        /// only the first size change runs it. Selection of cell (0,0) is posted to the dispatcher,
        /// so it runs after this handler returns rather than inside it.
        /// </summary>
        void m_dgMatrix_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            try
            {
                InitializeDataGrid();
                ClearAllCellsSelected();
                Dispatcher.CurrentDispatcher.BeginInvoke( new Action<int, int>( SelectFirstCellAsync ), DispatcherPriority.Normal, 0, 0 );
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        /// <summary>
        /// Forwards grid current-cell changes as MatrixCurrentCellChanged, but only when the cell
        /// maps to a sub-object.
        /// </summary>
        void m_dgMatrix_CurrentCellChanged( object sender, EventArgs e )
        {
            try
            {
                RaiseCurrentCellChangedEvent();
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        /// <summary>
        /// Disabled cells (those hidden by InitializeDataGrid) are ignored. The new state is the
        /// inverse of the current cell's state, applied to every selected sub-object, so a mixed
        /// selection becomes uniform: if the current cell is on, all selected cells are switched
        /// off, even those that were already off.
        /// </summary>
        void m_dgMatrix_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            try
            {
                DependencyObject dpSrc = e.OriginalSource as DependencyObject;
                if ( dpSrc != null )
                {
                    DataGridCell cell = FindParentObjectByType<DataGridCell>( dpSrc );
                    if ( cell != null && cell.IsEnabled )
                    {
                        bool bIsCurrentOn = IsCurrentMatrixSubObjOn();
                        foreach ( MatrixSubObj obj in GetSelectedCellObjects() )
                        {
                            obj.IsMatrixOn = !bIsCurrentOn;
                        }


                    }

                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        /// <summary>
        /// bIsCurrentOn is read once before the loop, so every selected sub-object gets the same
        /// value; with an empty selection no key has any effect, and that includes Apps.
        /// </summary>
        void m_dgMatrix_KeyAction( object sender, KeyEventArgs e )
        {
            try
            {
                bool bIsCurrentOn = IsCurrentMatrixSubObjOn();
                foreach ( MatrixSubObj obj in GetSelectedCellObjects() )
                {
                    // Enter acts only on key down, so the matching KeyUp does not undo the toggle.
                    if ( e.Key == Key.Return || e.Key == Key.Enter )
                    {
                        if ( e.IsDown )
                        {
                            obj.IsMatrixOn = !bIsCurrentOn;
                        }
                    }
                    else if ( e.Key == Key.Delete )
                    {
                        // Delete has no direction check, so it switches cross points off on both
                        // down and up; this is harmless because switching off twice changes
                        // nothing.
                        if ( obj.IsMatrixOn )
                        {
                            obj.IsMatrixOn = false;
                        }
                    }
                    else if ( e.Key == Key.Space )
                    {
                        // Space acts only on key up, so each press toggles once.
                        if ( e.IsUp )
                        {
                            obj.IsMatrixOn = !bIsCurrentOn;
                        }
                    }
                    else if ( e.Key == Key.Apps )
                    {
                        // This call sits inside the loop, so it runs once for each selected
                        // sub-object and on both key down and key up.
                        CreateMatrixCrossPointMenu();
                    }

                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }


        }

        /// <summary>
        /// A right-click outside the current selection replaces the selection with the clicked
        /// cell; a right-click inside a multi-cell selection keeps it. The menu is posted to the
        /// dispatcher, so it reads the current cell after this event has finished.
        /// </summary>
        void m_dgMatrix_MouseRightButtonDown( object sender, MouseButtonEventArgs e )
        {
            try
            {
                DependencyObject dpSrc = e.OriginalSource as DependencyObject;
                if ( dpSrc != null )
                {
                    DataGridCell cell = FindParentObjectByType<DataGridCell>( dpSrc );

                    if ( cell != null )
                    {
                        if ( !cell.IsSelected )
                        {
                            ClearAllCellsSelected();
                            cell.IsSelected = true;
                        }
                        cell.Focus();

                        Dispatcher.CurrentDispatcher.BeginInvoke( new Action( CreateMatrixCrossPointMenu ), DispatcherPriority.Normal );
                    }
                }

            }

            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }

        }

        /// <summary>
        /// Walks up the visual tree, starting with the target itself, until it reaches an instance
        /// of the requested type; it returns null if it reaches the root without finding one.
        /// </summary>
        static childType FindParentObjectByType<childType>( DependencyObject dpTarget )
            where childType : DependencyObject
        {

            DependencyObject parent = dpTarget;
            while ( parent != null && !typeof( childType ).IsInstanceOfType( parent ) )
            {
                parent = VisualTreeHelper.GetParent( parent );
            }

            return parent as childType;
        }

        /// <summary>
        /// A click on an already selected cell first deselects it, and then the grid handles the
        /// click in its usual way.
        /// </summary>
        void m_dgMatrix_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            try
            {
                DependencyObject dpSrc = e.OriginalSource as DependencyObject;
                if ( dpSrc != null )
                {
                    DataGridCell cell = FindParentObjectByType<DataGridCell>( dpSrc );
                    if ( cell != null && cell.IsSelected )
                    {
                        cell.IsSelected = false;
                    }
                }
                // The event is left unhandled, so the DataGrid's own click and selection handling
                // still runs.
                e.Handled = false;
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        #endregion
        #region Public Methods

        #region IDisposable Methods
        /// <summary>
        /// After Dispose, BindObjects and QueryMatrixSubObj must not be called, because both read
        /// the list that is nulled here. m_listRowItems is left as it is; clearing DataContext
        /// unbinds the rows.
        /// </summary>
        public void Dispose()
        {
            if ( m_listMatrixSubItem != null )
            {
                m_listMatrixSubItem.Clear();
                m_listMatrixSubItem = null;
            }

            if ( m_dgMatrix != null )
            {
                // Removing handlers with new delegate instances works because delegates compare
                // equal when their target and method match.
                m_dgMatrix.SizeChanged -= new SizeChangedEventHandler( m_dgMatrix_SizeChanged );
                m_dgMatrix.CurrentCellChanged -= new EventHandler<EventArgs>( m_dgMatrix_CurrentCellChanged );
                m_dgMatrix.MouseDoubleClick -= new MouseButtonEventHandler( m_dgMatrix_MouseDoubleClick );
                m_dgMatrix.MouseRightButtonDown -= new MouseButtonEventHandler( m_dgMatrix_MouseRightButtonDown );
                m_dgMatrix.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler( m_dgMatrix_PreviewMouseLeftButtonDown );
                m_dgMatrix.KeyDown -= new KeyEventHandler( m_dgMatrix_KeyAction );
                m_dgMatrix.KeyUp -= new KeyEventHandler( m_dgMatrix_KeyAction );
                m_dgMatrix.ItemsPanel = null;
                m_dgMatrix.DataContext = null;
            }
        }
        #endregion

        #region For DataGrid
        /// <summary>
        /// Runs two passes. The first pass, for Output only, hides the Cobra bus columns in the
        /// COBRAOutput rows; with 32 Output, 8 COBRAOutput, 8 Ext.In, 4 audio bus and 4 Cobra bus
        /// channels, rows 32 to 39 and columns 12 to 15 are collapsed. BindObjects creates no
        /// COBRAOutput × CobraBus sub-objects. The second pass collapses every cell whose
        /// sub-object reports IsStereoItemEnabled false. Cells for which DataGridHelper returns
        /// null are skipped.
        /// </summary>
        void InitializeDataGrid()
        {
            // Becomes true as soon as either loop body runs, which happens whenever RowTotalNum is
            // above 0, even if no row or cell was found.
            bool bSizeChangedEventRemoved = false;
            //Mix to Mix
            if ( MatrixType == MATRIXTYPE.Output )
            {
                int nExtInBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.ExtInBus );
                int nAudioBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.AudioBus );
                int nOutputNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.Output );

                //close Cobra row channel
                for ( int i = nOutputNum; i < RowTotalNum; i++ )
                {
                    bSizeChangedEventRemoved = true;
                    for ( int j = nExtInBusNum + nAudioBusNum; j < ColTotalNum; j++ )
                    {
                        DataGridCell cell = DataGridHelper.GetCell( m_dgMatrix, i, j );
                        if ( cell != null )
                        {
                            cell.IsEnabled = false;
                            cell.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

            //some of matrix is disable
            for ( int i = 0; i < RowTotalNum; i++ )
            {
                bSizeChangedEventRemoved = true;
                DataGridRow row = DataGridHelper.GetRow( m_dgMatrix, i );
                if ( row != null )
                {
                    MatrixRowItems item = row.DataContext as MatrixRowItems;
                    if ( item != null )
                    {
                        for ( int j = 0; j < ColTotalNum; j++ )
                        {
                            MatrixSubObj subObj = item.GetMatrixProperty( ( MatrixColumn ) j );
                            if ( subObj != null )
                            {
                                if ( !subObj.IsStereoItemEnabled )
                                {
                                    DataGridCell cell = DataGridHelper.GetCell( m_dgMatrix, i, j );

                                    if ( cell != null )
                                    {
                                        cell.IsEnabled = false;
                                        cell.Visibility = Visibility.Collapsed;
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // Unsubscribes from SizeChanged so the passes are not repeated on later resizes; the
            // constructor's subscription is the one removed.
            if ( bSizeChangedEventRemoved )
            {
                m_dgMatrix.SizeChanged -= new SizeChangedEventHandler( m_dgMatrix_SizeChanged );
            }
        }

        /// <summary>
        /// Binds only once: only when this matrix type has objects and the flat list is still
        /// empty, so a second call with new data does nothing. Creates the column templates, then
        /// one row item for each row from 0 to RowTotalNum - 1.
        /// </summary>
        public void BindObjects( MatrixObjCollection objects )
        {
            List<MatrixObj> objList = objects.QueryMatrixObj( MatrixType );
            if ( objList.Count > 0 && m_listMatrixSubItem.Count == 0 )
            {
                int nAudioBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.AudioBus );
                //Mix to Mix
                if ( MatrixType == MATRIXTYPE.Output )
                {
                    // The order of these calls sets the order of the flat list; rows are later
                    // grouped by each object's Row value, not by position.
                    SetMatrixSubObjToMatrixItemList( CHAREA.Output, CHAREA.AudioBus, objects );
                    SetMatrixSubObjToMatrixItemList( CHAREA.Output, CHAREA.ExtInBus, objects );
                    SetMatrixSubObjToMatrixItemList( CHAREA.Output, CHAREA.CobraBus, objects );
                    SetMatrixSubObjToMatrixItemList( CHAREA.COBRAOutput, CHAREA.AudioBus, objects );
                    SetMatrixSubObjToMatrixItemList( CHAREA.COBRAOutput, CHAREA.ExtInBus, objects );

                    int nExtInBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.ExtInBus );
                    int nCobraBusNum = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.CobraBus );

                    // Column templates are laid out in the order audio bus, then Ext.In bus, then Cobra bus. Each
                    // call's offset is the total of the groups before it, so the template indexes
                    // run 0 to ColTotalNum - 1 without gaps.
                    AddMatrixColumn( nAudioBusNum, 0 );
                    AddMatrixColumn( nExtInBusNum, nAudioBusNum );
                    AddMatrixColumn( nCobraBusNum, nAudioBusNum + nExtInBusNum );

                }
                else if ( MatrixType == MATRIXTYPE.Input )
                {
                    SetMatrixSubObjToMatrixItemList( CHAREA.Input, CHAREA.AudioBus, objects );
                    SetMatrixSubObjToMatrixItemList( CHAREA.COBRAInput, CHAREA.AudioBus, objects );
                    AddMatrixColumn( nAudioBusNum, 0 );
                }

                //Create Row Dtatcontext
                for ( int i = 0; i < RowTotalNum; i++ )
                {
                    m_listRowItems.Add( QueryMatrixSubObj( i ) );
                }
                // Setting DataContext is what lets the grid generate rows; the column templates
                // are added before this point.
                m_dgMatrix.DataContext = m_listRowItems;


            }
        }

        /// <summary>
        /// Appends columns in call order. Each template index is global (i + nOffset), but the
        /// header counts from 1 within each group; for example, (8, 4) adds templates 4 to 11 with
        /// headers 1 to 8.
        /// </summary>
        void AddMatrixColumn( int nLocalColNum, int nOffset )
        {
            for ( int i = 0; i < nLocalColNum; i++ )
            {

                DataGridTemplateColumn column = new DataGridTemplateColumn();
                column.CellTemplate = DataGridMatrixDataTemplateFactory.GetColumnTemplate( i + nOffset );
                column.Header = ( i + 1 ).ToString();
                m_dgMatrix.Columns.Add( column );
            }
        }


        /// <summary>
        /// Scans the whole flat list once for each row, so building every row costs rows × list
        /// size; a row with no matching objects gives an empty MatrixRowItems.
        /// </summary>
        public MatrixRowItems QueryMatrixSubObj( int nRow )
        {
            MatrixRowItems items = new MatrixRowItems();
            foreach ( MatrixSubObj obj in m_listMatrixSubItem )
            {
                if ( obj.Row == nRow )
                {
                    items.SetColumnItem( obj );
                }
            }

            return items;
        }


        /// <summary>
        /// Expands each MatrixObj for one channel/bus area pair into up to four sub-objects and
        /// adds them channel by channel. The channel count comes from the objects with Offset ≤ 0,
        /// and the number of objects per channel comes from those with Channel ≤ 1. Each channel
        /// needs at least that many objects whose Channel equals its row + 1, or the rightList
        /// index goes out of range.
        /// </summary>
        private void SetMatrixSubObjToMatrixItemList( CHAREA nChArea, CHAREA nBusArea, MatrixObjCollection objects )
        {
            List<MatrixObj> objList = objects.QueryMatrixObj( nChArea, nBusArea );

            if ( objList.Count > 0 )
            {

                // The number of these objects sets how many channel rows are expanded.
                List<MatrixObj> leftTrueList = objList.FindAll( delegate( MatrixObj obj )
                  {
                      if ( obj.ChArea != nChArea )
                          return false;

                      if ( obj.BusArea != nBusArea )
                          return false;

                      if ( obj.Offset > 0 )
                          return false;
                      return true;
                  } );

                // The number of these objects sets how many MatrixObj entries are read for each
                // channel.
                List<MatrixObj> leftCheckList = objList.FindAll( delegate( MatrixObj obj )
                  {
                      if ( obj.ChArea != nChArea )
                          return false;

                      if ( obj.BusArea != nBusArea )
                          return false;

                      if ( obj.Channel > 1 )
                          return false;

                      return true;
                  } );

                int nRow = 0;

                // The predicate captures nRow, so updating nRow before each FindAll changes which
                // channel it matches.
                Predicate<MatrixObj> find = delegate( MatrixObj obj )
                {
                    if ( obj.ChArea != nChArea )
                        return false;

                    if ( obj.BusArea != nBusArea )
                        return false;

                    if ( obj.Channel == nRow + 1 )
                        return true;

                    return false;
                };


                int nBusAreaNum = DataConfig.GetDB( UnitID ).GetChannelNum( nBusArea );
                bool bIsStereo = true;

                // A bus count that is not a multiple of 4 means the last object of each channel
                // adds only its first two sub-objects.
                if ( ( nBusAreaNum % 4 ) != 0 )
                {
                    bIsStereo = false;
                }


                for ( int i = 0; i < leftTrueList.Count; i++ )
                {
                    // Must be set before FindAll, because the predicate reads nRow; channel i + 1
                    // is collected for row i.
                    nRow = i;

                    List<MatrixObj> rightList = objList.FindAll( find );
                    for ( int j = 0; j < leftCheckList.Count; j++ )
                    {

                        int nCount = 4;

                        // With three objects per channel, the sub-object counts are 4 + 4 + 4 =
                        // 12, or 4 + 4 + 2 = 10 when the bus count is not a multiple of 4.
                        if ( j == leftCheckList.Count - 1 && !bIsStereo )
                        {
                            nCount = 2;
                        }

                        for ( int k = 0; k < nCount; k++ )
                        {
                            // Sub-objects are added in the order channel, then object, then
                            // sub-index 0 to nCount - 1.
                            m_listMatrixSubItem.Add( ( rightList[j] ).GetSubObject( k ) );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The constructor already subscribes once, so calling this with true without an earlier
        /// false subscribes twice and raises MatrixCurrentCellChanged twice for each change; calls
        /// should be paired, false then true.
        /// </summary>
        public void SetDataGridEventHandler( bool bSet )
        {
            if ( bSet )
            {
                m_dgMatrix.CurrentCellChanged += new EventHandler<EventArgs>( m_dgMatrix_CurrentCellChanged );
            }
            else
            {
                m_dgMatrix.CurrentCellChanged -= new EventHandler<EventArgs>( m_dgMatrix_CurrentCellChanged );
            }
        }

        /// <summary>
        /// Maps the current column's DisplayIndex straight to MatrixColumn, so display order must
        /// match template order. It returns null when there is no current cell, because the item is
        /// then not a MatrixRowItems.
        /// </summary>
        MatrixSubObj GetCurrentCellObj()
        {
            DataGridCellInfo dgCellInfo = m_dgMatrix.CurrentCell;

            MatrixRowItems item = dgCellInfo.Item as MatrixRowItems;
            if ( item != null )
            {
                MatrixSubObj subObj = item.GetMatrixProperty( ( MatrixColumn ) dgCellInfo.Column.DisplayIndex );
                if ( subObj != null )
                {
                    return subObj;
                }
            }
            return null;
        }



        /// <summary>
        /// Returns false when there is no current cell, so a toggle then switches the selection on.
        /// </summary>
        bool IsCurrentMatrixSubObjOn()
        {
            bool bIsOn = false;
            MatrixSubObj currentObj = GetCurrentCellObj();
            if ( currentObj != null )
            {
                bIsOn = currentObj.IsMatrixOn;
            }
            return bIsOn;
        }

        /// <summary>
        /// Builds a new list from the selected cells. Cells without a sub-object and those with
        /// IsStereoItemEnabled false are left out, so every selection-based action skips the cells
        /// InitializeDataGrid hides.
        /// </summary>
        IList<MatrixSubObj> GetSelectedCellObjects()
        {
            IList<MatrixSubObj> objList = new ObservableCollection<MatrixSubObj>();
            IList<DataGridCellInfo> selectInfo = m_dgMatrix.SelectedCells;
            if ( selectInfo != null )
            {
                foreach ( DataGridCellInfo info in selectInfo )
                {

                    MatrixRowItems item = info.Item as MatrixRowItems;

                    if ( item != null )
                    {
                        MatrixSubObj subObj = item.GetMatrixProperty( ( MatrixColumn ) info.Column.DisplayIndex );

                        if ( subObj != null && subObj.IsStereoItemEnabled )
                        {
                            objList.Add( subObj );
                        }
                    }
                }
            }

            return objList;
        }

        /// <summary>
        /// Each cell is located by the Row of the row item's column-0 sub-object and by the
        /// column's DisplayIndex, and then deselected through DataGridHelper; cells it cannot find
        /// stay selected.
        /// </summary>
        void ClearAllCellsSelected()
        {
            IList<DataGridCellInfo> selectInfo = m_dgMatrix.SelectedCells;

            foreach ( DataGridCellInfo info in selectInfo )
            {
                MatrixRowItems item = info.Item as MatrixRowItems;
                int row = item.ItemCol_0.Row;
                int col = info.Column.DisplayIndex;
                if ( item != null )
                {
                    DataGridCell cell = DataGridHelper.GetCell( m_dgMatrix, row, col );
                    if ( cell != null )
                    {
                        cell.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// The sub-object is passed as the event source, so handlers can read the current cross
        /// point from e.Source.
        /// </summary>
        void RaiseCurrentCellChangedEvent()
        {
            MatrixSubObj currentObj = GetCurrentCellObj();
            if ( currentObj != null )
            {
                this.RaiseEvent( new RoutedEventArgs( MatrixCurrentCellChangedEvent, currentObj ) );
            }
        }
        #endregion

        #region For Safe

        /// <summary>
        /// Queried only when the first two menu conditions hold; when it returns true, the
        /// safe-group submenu is left out. It must not be null once it is reached.
        /// </summary>
        private Func<bool> m_dlgIsDocConnecting;

        /// <summary>
        /// Replaces the selection with every cell of one column. The cell in row nAlreadyCurrentRow
        /// gets focus and raises MatrixCurrentCellChanged. Collapsed cells are selected too, but
        /// GetSelectedCellObjects filters them out later.
        /// </summary>
        public void SetSelectAllCellsInColumn( int nTargetCol, int nAlreadyCurrentRow )
        {
            ClearAllCellsSelected();
            for ( int i = 0; i < m_listRowItems.Count; i++ )
            {
                DataGridCell cell = DataGridHelper.GetCell( m_dgMatrix, i, nTargetCol );
                if ( cell != null )
                {
                    cell.IsSelected = true;

                    if ( i == nAlreadyCurrentRow )
                    {
                        cell.Focus();
                        RaiseCurrentCellChangedEvent();

                    }
                }
            }


        }

        /// <summary>
        /// m_listRowItems[nTargetRow] throws if the row is out of range.
        /// </summary>
        public void SetSelectAllCellsInRow( int nTargetRow, int nAlreadyCurrentCol )
        {
            ClearAllCellsSelected();

            MatrixRowItems item = m_listRowItems[nTargetRow];
            if ( item != null )
            {

                int nLastCol = ColTotalNum;

                // For a row in the second group when Cobra columns exist, selection stops at
                // CobraColIndexOffset + 1. With 32 Output rows and 8 + 4 + 4 columns, row 32 gives
                // nLastCol 13, so columns 0 to 12 are selected; Input has offset 0 and keeps every
                // column.
                if ( nTargetRow >= CobraRowIndexOffset
                    && CobraColIndexOffset > 0
                    && CobraColIndexOffset + 1 < ColTotalNum )
                {
                    nLastCol = CobraColIndexOffset + 1;
                }

                for ( int i = 0; i < nLastCol; i++ )
                {
                    DataGridCell cell = DataGridHelper.GetCell( m_dgMatrix, nTargetRow, i );
                    if ( cell != null )
                    {
                        cell.IsSelected = true;
                        if ( i == nAlreadyCurrentCol )
                        {
                            cell.Focus();
                            RaiseCurrentCellChangedEvent();
                        }
                    }
                }
            }

        }


        /// <summary>
        /// When bIsRow is false, nTargetCh is a column index and every row's sub-object in that
        /// column is changed. When it is true, it is a row index and column indexes 0 to 43 are
        /// tried, with the null check skipping the empty ones. Unlike the selection methods, this
        /// does not skip cells with IsStereoItemEnabled false.
        /// </summary>
        public void SetSafeGroupForAllTarget( ChangeSafeGroup nSafeGroup, int nTargetCh, bool bIsRow )
        {
            if ( !bIsRow )
            {
                foreach ( MatrixRowItems item in m_listRowItems )
                {
                    MatrixSubObj obj = item.GetMatrixProperty( ( MatrixColumn ) nTargetCh );
                    if ( obj != null )
                    {
                        obj.SetSafeGroup( nSafeGroup );
                    }
                }
            }
            else
            {
                MatrixRowItems item = m_listRowItems[nTargetCh];
                if ( item != null )
                {
                    for ( int i = 0; i < 44; i++ )
                    {
                        MatrixSubObj obj = item.GetMatrixProperty( ( MatrixColumn ) i );
                        if ( obj != null )
                        {
                            obj.SetSafeGroup( nSafeGroup );
                        }
                    }
                }
            }

            // Raised once per call with the control as source, even when no sub-object was found.
            this.RaiseEvent( new RoutedEventArgs( ChangeSafeGroupChangedEvent, this ) );
        }

        /// <summary>
        /// Passed as the callback to the safe-group menu factory; it raises ChangeSafeGroupChanged
        /// even for an empty selection.
        /// </summary>
        public void SetSafeGroupAllSelectedItems( ChangeSafeGroup nSafeGroup )
        {
            foreach ( MatrixSubObj obj in GetSelectedCellObjects() )
            {
                obj.SetSafeGroup( nSafeGroup );
            }
            this.RaiseEvent( new RoutedEventArgs( ChangeSafeGroupChangedEvent, this ) );
        }
        #endregion

        #region For Batch Change Value
        /// <summary>
        /// Uses the same row and column targeting as SetSafeGroupForAllTarget, but raises no routed
        /// event.
        /// </summary>
        public void SetCrossPointOnForAllTarget( bool bIsOn, int nTargetCh, bool bIsRow )
        {
            if ( !bIsRow )
            {
                foreach ( MatrixRowItems item in m_listRowItems )
                {
                    MatrixSubObj obj = item.GetMatrixProperty( ( MatrixColumn ) nTargetCh );
                    if ( obj != null )
                    {
                        obj.IsMatrixOn = bIsOn;
                    }
                }
            }
            else
            {
                MatrixRowItems item = m_listRowItems[nTargetCh];
                if ( item != null )
                {
                    for ( int i = 0; i < 44; i++ )
                    {
                        MatrixSubObj obj = item.GetMatrixProperty( ( MatrixColumn ) i );
                        if ( obj != null )
                        {
                            obj.IsMatrixOn = bIsOn;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Passed as the callback to MatrixCrossPointOnMenu.
        /// </summary>
        public void SetCrossPointOnAllSelectedItems( bool bIsOn )
        {
            foreach ( MatrixSubObj obj in GetSelectedCellObjects() )
            {
                obj.IsMatrixOn = bIsOn;
            }
        }

        /// <summary>
        /// Only cross points that are on get the new gain; cross points that are off keep their old
        /// gain.
        /// </summary>
        public void SetGainAllSelectedItems( int nGain )
        {
            foreach ( MatrixSubObj obj in GetSelectedCellObjects() )
            {
                if ( obj.IsMatrixOn )
                {
                    obj.Gain = nGain;
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Shows no menu when there is no current cell. The safe-group submenu is added only when
        /// change-safe is enabled, the matrix safe group is visible and the document is not
        /// connecting, and also either user levels are off or the logon level is at least the
        /// ChangeSafe protected level.
        /// </summary>
        void CreateMatrixCrossPointMenu()
        {
            MatrixSubObj currentObj = GetCurrentCellObj();
            if ( currentObj != null )
            {
                MenuItem SafeGroupmenu = null;
                if ( DataStatic.IsChangeSafeEnabled() && DataConfig.IsMatrixSafeGroupVisible() && !m_dlgIsDocConnecting() )
                {

                    if ( !DataStatic.IsUserLevelOn() || DataStatic.GetProtectedLevel( SecurityTarget.ChangeSafe ) <= DataDynamic.UserLogonLevel )
                    {
                        ChangeSafeGroupMenuFactory safeGroupmenuFactory = new ChangeSafeGroupMenuFactory();
                        SafeGroupmenu = safeGroupmenuFactory.GetMenuItem( currentObj.SafeGroupObj.SafeGroup, SetSafeGroupAllSelectedItems );
                    }
                }

                // The menu is assigned only long enough to open it, so ContextMenu is null again
                // once this method returns.
                this.ContextMenu = new MatrixCrossPointOnMenu( currentObj.IsMatrixOn, SetCrossPointOnAllSelectedItems, SafeGroupmenu );
                this.ContextMenu.IsOpen = true;
                this.ContextMenu = null;
            }
        }

        /// <summary>
        /// Runs from the dispatcher queue, so exceptions are logged here instead of being passed
        /// back to the caller that posted it.
        /// </summary>
        private void SelectFirstCellAsync( int nRowNo, int nColNo )
        {
            try
            {
                DataGridCell cell = DataGridHelper.GetCell( m_dgMatrix, nRowNo, nColNo );
                if ( cell != null )
                {
                    cell.IsSelected = true;
                    cell.Focus();
                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }


        }

        /// <summary>
        /// Posts the same (0,0) selection that the SizeChanged handler uses, so it takes effect
        /// after the caller returns.
        /// </summary>
        public void FirstCellSelection()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke( new Action<int, int>( SelectFirstCellAsync ), DispatcherPriority.Normal, 0, 0 );
        }

        #region Routed Event

        /// <summary>
        /// Bubbles up from the control to its ancestors; it is raised only by
        /// RaiseCurrentCellChangedEvent and carries a MatrixSubObj as its source.
        /// </summary>
        public static readonly RoutedEvent MatrixCurrentCellChangedEvent =
            EventManager.RegisterRoutedEvent( "MatrixCurrentCellChanged", RoutingStrategy.Bubble,
            typeof( RoutedEventHandler ), typeof( MatrixSubObj ) );

        public event RoutedEventHandler MatrixCurrentCellChanged
        {
            add { AddHandler( MatrixCurrentCellChangedEvent, value ); }
            remove { RemoveHandler( MatrixCurrentCellChangedEvent, value ); }
        }

        /// <summary>
        /// Bubbles up with the MatrixCtrl as its source; both safe-group methods raise it after
        /// they apply their change.
        /// </summary>
        public static readonly RoutedEvent ChangeSafeGroupChangedEvent =
            EventManager.RegisterRoutedEvent( "ChangeSafeGroupChanged", RoutingStrategy.Bubble,
            typeof( RoutedEventHandler ), typeof( MatrixCtrl ) );

        public event RoutedEventHandler ChangeSafeGroupChanged
        {
            add { AddHandler( ChangeSafeGroupChangedEvent, value ); }
            remove { RemoveHandler( ChangeSafeGroupChangedEvent, value ); }
        }


        #endregion


    }
}
