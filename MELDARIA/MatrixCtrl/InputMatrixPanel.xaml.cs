/*
 * Builds an input-matrix editing panel around an optional matrix grid control: the bus header runs
 * across the columns, the channel header runs down the rows, and a single fader sits beside them.
 * The constructor fills the header lists from the configured channel counts for each channel area
 * and attaches its routed handlers through a dictionary, so Close can remove exactly the same set.
 * Picking a matrix cell binds the fader to that cell and mirrors its column and row into the two
 * number list boxes. Picking a number instead selects a whole column or row in the matrix.
 * Scrolling the matrix drags the label viewers along, and three toggles are saved to the
 * "MatrixSettings" section of a profile keyed by the executable's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.MatrixCtrl
{
    /// <summary>
    /// InputMatrixPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class InputMatrixPanel : UserControl
    {
        /// <summary>
        /// May be null when the constructor receives null. The Loaded, numerical and safe-group
        /// paths check for that before touching it, and Close sets it back to null after disposing
        /// it.
        /// </summary>
        internal MatrixCtrl m_ctrlMatrix = null;
        /// <summary>
        /// Created with the panel and added to m_stackFader in the constructor. Its ValueChanged
        /// subscription is dropped around Attach in BindObject and removed for good in Close.
        /// </summary>
        private MatrixFaderCtrl m_faderMatrix = new MatrixFaderCtrl();

        /// <summary>
        /// One number label per bus column, filled by SetUpChAreaPanel for CHAREA.AudioBus and used
        /// as the DataContext of m_lbBusNo.
        /// </summary>
        private IList<Label> m_listBusNo = new ObservableCollection<Label>();

        /// <summary>
        /// Bus name labels. On Loaded each one is bound by column index to BusNameObj.Name of the
        /// row-0 matrix item in that column.
        /// </summary>
        private IList<Label> m_listBusName = new ObservableCollection<Label>();

        /// <summary>
        /// Stereo markers for the bus columns, used directly as the ItemsSource of m_lbBusIsStereo.
        /// </summary>
        private IList<MatrixStereoObj> m_listBusStereo = new ObservableCollection<MatrixStereoObj>();

        /// <summary>
        /// One number label per channel row. Input is set up before COBRAInput and both append
        /// here, so any CobraNet rows follow the Input rows in a single list.
        /// </summary>
        private IList<Label> m_listChNo = new ObservableCollection<Label>();

        /// <summary>
        /// Channel name labels. On Loaded each one is bound by row index to NameObj.Name of the
        /// Parent of the column-0 matrix item in that row.
        /// </summary>
        private IList<Label> m_listChName = new ObservableCollection<Label>();

        /// <summary>
        /// Stereo markers for the channel rows, in the same Input-then-COBRAInput order as
        /// m_listChNo.
        /// </summary>
        private IList<MatrixStereoObj> m_listChStereo = new ObservableCollection<MatrixStereoObj>();

        /// <summary>
        /// Maps each (element, routed event) pair to its handler so the constructor and Close walk
        /// the same entries. Assigning an existing key replaces the earlier delegate, so each pair
        /// can hold only one handler; the two m_scrvMatrix entries survive because their events
        /// differ.
        /// </summary>
        private Dictionary<KeyValuePair<UIElement, RoutedEvent>, Delegate> m_dicHandler = new Dictionary<KeyValuePair<UIElement, RoutedEvent>, Delegate>();

        /// <summary>
        /// Gets or sets アクティブマトリクスオブジェクト。
        /// </summary>
        /// <value>The active matrix obj.</value>
        public MatrixSubObj ActiveMatrixObj { get; private set; }

        /// <summary>
        /// チャンネルラベルのツールチップを返す関数
        /// </summary>
        private Func<CHAREA, int, ToolTip> m_dlgChannelLabelToolTip = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputMatrixPanel"/> class.
        /// </summary>
        /// <param name="nUnitID">UnitID.</param>
        /// <param name="ctrlMatrix">使用中のMatrix.</param>
        /// <param name="dlgChannelLabelToolTip">チャンネルラベルのツールチップを返す関数</param>
        public InputMatrixPanel(UnitIDType nUnitID, MatrixCtrl ctrlMatrix, Func<CHAREA, int, ToolTip> dlgChannelLabelToolTip)
        {
            // Any failure during construction is logged and then rethrown, so the caller never
            // receives a half-built panel.
            try
            {


                // Must run first, because the named XAML elements used below (buttons, scroll
                // viewers, list boxes, borders) do not exist until it has run.
                InitializeComponent();
                // Stored before SetUpChAreaPanel runs, because the name-label factory receives
                // this delegate when it builds the tooltips.
                this.m_dlgChannelLabelToolTip = dlgChannelLabelToolTip;
                // Event Handler dictionary
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(m_NumericalButton, ButtonBase.ClickEvent)] = new RoutedEventHandler(NumericalButton_Click);
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(m_chkChName, ButtonBase.ClickEvent)] = new RoutedEventHandler(m_chkChName_Click);
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(m_SafeButton, ButtonBase.ClickEvent)] = new RoutedEventHandler(m_SafeButton_Click);
                // The matrix viewer and the row-label viewer (below) share one wheel handler,
                // which moves both by a line, so the row labels stay level with the matrix rows.
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(m_scrvMatrix, PreviewMouseWheelEvent)] = new MouseWheelEventHandler(m_scrvMatrix_PreviewMouseWheel);
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(m_scrvMatrix, ScrollViewer.ScrollChangedEvent)] = new ScrollChangedEventHandler(m_scrvMatrix_ScrollChanged);
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(m_scrvHorizontalLabel, ScrollViewer.ScrollChangedEvent)] = new ScrollChangedEventHandler(m_scrvHorizontalLabel_ScrollChanged);
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(m_scrvVerticalLabel, PreviewMouseWheelEvent)] = new MouseWheelEventHandler(m_scrvMatrix_PreviewMouseWheel);
                // The panel's own Loaded handler also goes through the dictionary, so Close
                // detaches it along with the others.
                m_dicHandler[new KeyValuePair<UIElement, RoutedEvent>(this, LoadedEvent)] = new RoutedEventHandler(InputMatrixPanel_Loaded);
                
                foreach (KeyValuePair<KeyValuePair<UIElement, RoutedEvent>, Delegate> e in m_dicHandler)
                {
                    // AddHandler is called without handledEventsToo, so these handlers run only
                    // for events that have not already been marked handled.
                    e.Key.Key.AddHandler(e.Key.Value, e.Value);
                }

                m_faderMatrix.Margin = new Thickness(20, 20, 0, 0);
                m_faderMatrix.m_Fader.ValueChanged += m_Fader_ValueChanged;
                this.m_stackFader.Children.Add(m_faderMatrix);
                // can be null
                this.m_ctrlMatrix = ctrlMatrix;
                // The matrix is hooked up and placed in the grid only when one was supplied.
                if (this.m_ctrlMatrix != null)
                {
                    this.m_ctrlMatrix.MatrixCurrentCellChanged += MatrixItem_SelectionChanged;
                    this.m_gridInputMatrix.Children.Add(m_ctrlMatrix);
                }
                // DataStatic is static, so this subscription keeps the panel reachable until Close
                // removes it.
                DataStatic.EnableChangeSafeChanged += DataStatic_EnableChangeSafeChanged;

                // The call order fixes the list layout: AudioBus fills the bus lists, then Input
                // and COBRAInput append to the channel lists in that order. Each call also sizes
                // or collapses its area's header label.
                this.SetUpChAreaPanel(nUnitID, CHAREA.AudioBus);
                this.SetUpChAreaPanel(nUnitID, CHAREA.Input);
                this.SetUpChAreaPanel(nUnitID, CHAREA.COBRAInput);
                // One-shot handler: on the first focus of the bus number list it removes itself
                // and asks the matrix to select its first cell.
                this.m_lbBusNo.GotFocus += m_lbBusNo_GotFocus;
                this.m_lbBusNo.DataContext = m_listBusNo;
                this.m_lbBusName.DataContext = m_listBusName;
                this.m_lbBusIsStereo.ItemsSource = this.m_listBusStereo;
                this.m_lbChNo.DataContext = m_listChNo;
                this.m_lbChName.DataContext = m_listChName;
                this.m_lbChIsStereo.ItemsSource = this.m_listChStereo;
                // Attached only after the lists are filled, so populating them raises no selection
                // handling. Every later detach is paired with a re-attach, so it is never
                // subscribed twice.
                this.SetNoListBoxSelectionChangedEventHandler(true);

                // AccessText lets an underscore in the resource string mark the button's access
                // key.
                var accessNumerical = new AccessText();
                accessNumerical.Text = MELDARIA.MatrixCtrl.Properties.Resources.NUMERICAL;
                this.m_NumericalButton.Content = accessNumerical;
                var accessChannalName = new AccessText();
                accessChannalName.Text = MELDARIA.MatrixCtrl.Properties.Resources.CHANNALNAME;
                this.m_chkChName.Content = accessChannalName;
                var accessSafeGroup = new AccessText();
                accessSafeGroup.Text = MELDARIA.MatrixCtrl.Properties.Resources.SAFEGROUP;
                this.m_SafeButton.Content = accessSafeGroup;
                // The colour outline identifies the unit, taken from the unit ID.
                this.m_rectIDColor.Stroke = ColorAttribute.GetAttribute(nUnitID);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Handles the Loaded event of the InputMatrixPanel control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void InputMatrixPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the saved toggles and binds header names once the visual tree exists.
            // Errors are only logged, so a bad profile value or binding does not stop the panel
            // from showing.
            try
            {
                string strAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // Profile defaults: ChannelName is on (1) and Numerical is off (0) when no value
                // is stored. Any non-zero value reads as on.
                m_chkChName.IsChecked = ProfileHelper.GetProfileInt(strAppName, "MatrixSettings", "ChannelName", 1) != 0;
                m_NumericalButton.IsChecked = ProfileHelper.GetProfileInt(strAppName, "MatrixSettings", "Numerical", 0) != 0;
                SetNumerical(m_NumericalButton.IsChecked.Value);
                // ChangeSetSafeGroupEnable first forces the Safe button and the cell flags to the
                // global change-safe state. Only when that state is enabled does the configured
                // safe-group visibility then override them.
                if (ChangeSetSafeGroupEnable())
                {
                    bool bSafeGroupVisible = DataConfig.IsMatrixSafeGroupVisible();
                    m_SafeButton.IsChecked = bSafeGroupVisible;
                    SetSafeGroupVisible(bSafeGroupVisible);
                }
                if (this.m_ctrlMatrix != null)
                {
                    // Each row's name comes from its column-0 cell and each column's name from its
                    // row-0 cell, and cell (0,0) supplies both. For 4 buses by 8 channels this
                    // creates 8 channel-name and 4 bus-name bindings. The index checks skip cells
                    // that have no matching label.
                    foreach (MatrixSubObj objMatrix in this.m_ctrlMatrix.MatrixItemList)
                    {
                        if (objMatrix.Col == 0)
                        {
                            IList<Label> lstChName = m_lbChName.ItemsSource as IList<Label>;
                            if (lstChName != null && objMatrix.Row < lstChName.Count)
                            {
                                // The channel name is taken from the cell's Parent, while the bus
                                // name below is taken from the cell itself.
                                Binding bindChName = new Binding("NameObj.Name") { Source = objMatrix.Parent };
                                lstChName[objMatrix.Row].SetBinding(ContentProperty, bindChName);
                            }
                        }

                        if (objMatrix.Row == 0)
                        {
                            IList<Label> lstBusName = m_lbBusName.ItemsSource as IList<Label>;
                            if (lstBusName != null && objMatrix.Col < lstBusName.Count)
                            {
                                Binding bindBusName = new Binding("BusNameObj.Name") { Source = objMatrix };
                                lstBusName[objMatrix.Col].SetBinding(ContentProperty, bindBusName);
                            }
                        }
                    }
                }
                SetNumerical(m_NumericalButton.IsChecked.Value);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Handles the EnableChangeSafeChanged event of DataStatic.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DataStatic_EnableChangeSafeChanged(object sender, EventArgs e)
        {
            // Raised when the global change-safe flag changes. It reapplies the Safe button state
            // and cell visibility from that flag alone and ignores the returned value.
            try
            {
                this.ChangeSetSafeGroupEnable();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// マトリスクス項目の選択変更
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント情報</param>
        private void MatrixItem_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only events whose OriginalSource is a MatrixSubObj are acted on; any other
                // source is ignored.
                MatrixSubObj objMatrix = e.OriginalSource as MatrixSubObj;
                if (objMatrix != null)
                {
                    // Makes the cell the active object and moves the fader onto it.
                    BindObject(objMatrix);


                    // Highlights the cell's column in the bus list and its row in the channel
                    // list. SetNoListBoxSelectionNo turns the list handlers off first, so this
                    // does not turn back into a whole-row or whole-column selection.
                    this.SetNoListBoxSelectionNo(objMatrix.Col, objMatrix.Row);

                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region "Header Button Event"
        /// <summary>
        /// Handles the Click event of the NumericalButton control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void NumericalButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The profile entry is keyed by the executable's file name without its extension,
                // the same key the Loaded handler reads.
                string strAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // IsChecked == true turns an unset (null) state into 0 as well as false.
                ProfileHelper.WriteProfileInt(strAppName, "MatrixSettings", "Numerical", m_NumericalButton.IsChecked == true ? 1 : 0);// 1:On    0:Off
                SetNumerical(m_NumericalButton.IsChecked.Value);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the m_chkChName control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void m_chkChName_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                string strAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // This toggle is only saved here; the Loaded handler reads it back into the check
                // box.
                ProfileHelper.WriteProfileInt(strAppName, "MatrixSettings", "ChannelName", m_chkChName.IsChecked == true ? 1 : 0);// 1:On    0:Off
            }
            
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Handles the Click event of the m_SafeButton control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void m_SafeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                string strAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // The saved value is then applied straight away to every matrix cell through
                // SetSafeGroupVisible.
                ProfileHelper.WriteProfileInt(strAppName, "MatrixSettings", "SafeGroupVisible", m_SafeButton.IsChecked == true ? 1 : 0);// 1:On    0:Off
                SetSafeGroupVisible(m_SafeButton.IsChecked.Value);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion "Header Button Event"

        #region "ScrollViewer Event"

        /// <summary>
        /// スクロールビューアのマウス ホイールの動作
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント情報</param>
        private void m_scrvMatrix_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the event handled stops the viewer's own wheel scrolling, so each notch
            // moves the matrix and the row labels exactly one line together.
            try
            {
                if (e != null)
                {
                    // A positive delta (wheel turned away from the user) scrolls up. Zero or
                    // negative deltas scroll down.
                    if (e.Delta > 0)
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
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// スクロールビューアで ScrollChanged イベントが発生するとき。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント情報</param>
        private void m_scrvMatrix_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    // The row-label viewer follows the matrix's vertical offset and the
                    // column-label viewer follows its horizontal offset, so both headers track the
                    // grid whatever caused the scroll.
                    this.m_scrvVerticalLabel.ScrollToVerticalOffset(this.m_scrvMatrix.VerticalOffset);
                    //マトリクスのスクロールが横軸の動きによる、横軸のスクロールを動かす。			
                    this.m_scrvHorizontalLabel.ScrollToHorizontalOffset(this.m_scrvMatrix.HorizontalOffset);
                }
                // ScrollChanged is a bubbling routed event; marking it handled keeps it from
                // reaching enclosing elements.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// m_scrvHorizontalLabel が スクロールされるときの動作
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント情報</param>
        private void m_scrvHorizontalLabel_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Pulls the column-label viewer back to the matrix offset if it is scrolled by
                // itself. ScrollToHorizontalOffset raises ScrollChanged again, but the offsets
                // then match, so the calls stop there.
                if (m_scrvHorizontalLabel.HorizontalOffset != this.m_scrvMatrix.HorizontalOffset)
                {
                    m_scrvHorizontalLabel.ScrollToHorizontalOffset(this.m_scrvMatrix.HorizontalOffset);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Handles the SelectionChanged event of the lbNo control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void lbNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox lbNo = sender as ListBox;
                if (lbNo != null)
                {
                    int nNo = lbNo.SelectedIndex;
                    // SelectedIndex is -1 when the selection is cleared, and then nothing is
                    // selected in the matrix.
                    if (nNo == -1)
                    {
                        return;
                    }
                    // The whole-column or whole-row selection is bracketed by
                    // SetDataGridEventHandler(false) and SetDataGridEventHandler(true).
                    m_ctrlMatrix.SetDataGridEventHandler(false);
                        
                    if (lbNo == m_lbBusNo)
                    {
                        // A bus number selects matrix column nNo. The channel list's current
                        // index, which may be -1, is passed along as the second argument.
                        m_ctrlMatrix.SetSelectAllCellsInColumn(nNo, m_lbChNo.SelectedIndex);
                    }
                    else if (lbNo == m_lbChNo)
                    {
                        // A channel number selects matrix row nNo, with the bus list's current
                        // index passed as the second argument.
                        m_ctrlMatrix.SetSelectAllCellsInRow(nNo, m_lbBusNo.SelectedIndex);
                    }
                    m_ctrlMatrix.SetDataGridEventHandler(true);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Handles the right mouse button up event of the number list boxes.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void lbNo_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Acts on the list box's selected item and index. Without a selected Label no menu
                // opens.
                ListBox lbNo = sender as ListBox;
                if (lbNo != null)
                {
                    Label lblChName = lbNo.SelectedItem as Label;
                    int nIndex = lbNo.SelectedIndex;
                    if (lblChName != null)
                    {
                        // bIsHoriz is true for the channel (row) list and false for the bus
                        // (column) list. It tells the menu builders whether nIndex is a row or a
                        // column.
                        bool bIsHoriz = true;
                        if (lbNo == m_lbBusNo)
                        {
                            bIsHoriz = false;
                        }
                        // ユーザレベルSafeメニュー表示設定
                        MenuItem objSafeMenu = null;
                        // The Safe submenu needs change-safe enabled and safe groups set visible
                        // in the config.
                        if (DataStatic.IsChangeSafeEnabled() && DataConfig.IsMatrixSafeGroupVisible())
                        {
                            // When user levels are on, the logon level must be at least the
                            // protected level. For example, protected level 3 with logon level 2
                            // gives 3 <= 2, which is false, so there is no submenu.
                            if (!DataStatic.IsUserLevelOn() || DataStatic.GetProtectedLevel(SecurityTarget.ChangeSafe) <= DataDynamic.UserLogonLevel)
                            {
                                ChangeSafeGroupMenuFactory objFactory = new ChangeSafeGroupMenuFactory();
                                objSafeMenu = objFactory.GetMenuItem(m_ctrlMatrix.SetSafeGroupForAllTarget, nIndex, bIsHoriz);
                            }
                        }
                        // The cross-point menu gets the Safe submenu, or null when it was withheld
                        // above.
                        lbNo.ContextMenu = new MatrixCrossPointOnMenu(m_ctrlMatrix.SetCrossPointOnForAllTarget, nIndex, bIsHoriz, objSafeMenu);


                        lbNo.ContextMenu.IsOpen = true;
                        // Clearing the property after opening means each right-click builds a
                        // fresh menu from the current state instead of reusing the last one.
                        lbNo.ContextMenu = null; // Release old instance
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        #endregion "ScrollViewer Event"

        /// <summary>
        /// Handles the ValueChanged event of the m_Fader control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{System.Double}"/> instance containing the event data.</param>
        private void m_Fader_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer and sends halves to the even one,
                // so 2.5 becomes 2 and 3.5 becomes 4.
                int value = Convert.ToInt32(e.NewValue);
                // The gain goes to every selected cell in the matrix, not only ActiveMatrixObj.
                m_ctrlMatrix.SetGainAllSelectedItems(value);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_lbBusNo_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing first makes this run only on the first focus.
                this.m_lbBusNo.GotFocus -= m_lbBusNo_GotFocus;
                this.m_ctrlMatrix.FirstCellSelection();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Removes every routed handler the constructor attached and then clears the
            // dictionary, so a second call finds nothing to remove.
            foreach (KeyValuePair<KeyValuePair<UIElement, RoutedEvent>, Delegate> e in m_dicHandler)
            {
                e.Key.Key.RemoveHandler(e.Key.Value, e.Value);
            }
            m_dicHandler.Clear();
            // null can not use Dispose()
            if (this.m_ctrlMatrix != null)
            {
                // The matrix is taken out of the visual tree and unsubscribed before it is
                // disposed and released.
                this.m_gridInputMatrix.Children.Clear();
                this.m_ctrlMatrix.MatrixCurrentCellChanged -= this.MatrixItem_SelectionChanged;
                this.m_ctrlMatrix.Dispose();
                this.m_ctrlMatrix = null;
            }
            // The fader is unsubscribed before it is detached from the stack and closed, so
            // closing it cannot push gain into a matrix.
            m_faderMatrix.m_Fader.ValueChanged -= this.m_Fader_ValueChanged;
            this.m_stackFader.Children.Clear();
            m_faderMatrix.Close();
            // Removing this static subscription is what lets DataStatic stop referencing the
            // panel.
            DataStatic.EnableChangeSafeChanged -= this.DataStatic_EnableChangeSafeChanged;
            // Clearing the header collections empties the list boxes that use them.
            m_listBusNo.Clear();
            m_listBusName.Clear();
            m_listBusStereo.Clear();
            m_listChNo.Clear();
            m_listChName.Clear();
            m_listChStereo.Clear();
            ActiveMatrixObj = null;
            this.m_NumericalButton.Content = null;
            this.m_chkChName.ToolTip = null;
        }

        /// <summary>
        /// マトリスクス項目の指定された結合オブジェクト
        /// </summary>
        /// <param name="objMatrix">マトリスクス項目・オブジェクト</param>
        public void BindObject(MatrixSubObj objMatrix)
        {
            // The fader's ValueChanged is detached while Attach moves it onto the new cell. A
            // value change caused by that move therefore does not call SetGainAllSelectedItems and
            // write into the selected cells.
            ActiveMatrixObj = objMatrix;
            // マトリクス・フェーダのオブジェクトを一時結合解除
            m_faderMatrix.m_Fader.ValueChanged -= this.m_Fader_ValueChanged;
            m_faderMatrix.Attach(objMatrix); // detach may cause Click event error
            // マトリクス・フェーダのイベントは登録再開
            m_faderMatrix.m_Fader.ValueChanged += this.m_Fader_ValueChanged;
        }

        // ユニット名の表示
        /// <summary>
        /// Sets up chanel panel.
        /// </summary>
        /// <param name="nUnitID">ユニットID</param>
        /// <param name="nChArea">チャンネル・エリア</param>
        private void SetUpChAreaPanel(UnitIDType nUnitID, CHAREA nChArea)
        {
            // チャンネルの数を取得
            int nNum = DataConfig.GetDB(nUnitID).GetChannelNum(nChArea);
            #region note
            //バス項目の作成
            //チャンネル項目の作成
            //ラベルの作成
            #endregion
            if (nNum != 0)
            {
                // AudioBus fills the bus lists; any other area appends to the channel lists. A
                // count of zero adds nothing, but SetUpChLabel still runs so the header collapses.
                if (nChArea == CHAREA.AudioBus)
                {
                    // The number, name and stereo lists for one area are built in step, so index i
                    // in each list refers to the same bus or channel.
                    IList<Label> listLabel = MatrixListItemFactory.SetUpNoItemList(nNum);
                    foreach (Label busNoItem in listLabel)
                    {
                        m_listBusNo.Add(busNoItem);
                    }

                    listLabel = MatrixListItemFactory.SetUpNameItemList(nNum, nChArea, m_dlgChannelLabelToolTip);
                    foreach (Label busNameItem in listLabel)
                    {
                        m_listBusName.Add(busNameItem);
                    }

                    IList<MatrixStereoObj> listStereo = MatrixListItemFactory.SetUpIsStereoItemList(nUnitID, nChArea);
                    foreach (MatrixStereoObj busStereoItem in listStereo)
                    {
                        m_listBusStereo.Add(busStereoItem);
                    }
                }
                else
                {
                    IList<Label> listLabel = MatrixListItemFactory.SetUpNoItemList(nNum);
                    foreach (Label chNoItem in listLabel)
                    {
                        m_listChNo.Add(chNoItem);
                    }

                    listLabel = MatrixListItemFactory.SetUpNameItemList(nNum, nChArea, m_dlgChannelLabelToolTip);
                    foreach (Label chNoItem in listLabel)
                    {
                        m_listChName.Add(chNoItem);
                    }

                    IList<MatrixStereoObj> listStereo = MatrixListItemFactory.SetUpIsStereoItemList(nUnitID, nChArea);
                    foreach (MatrixStereoObj chStereoItem in listStereo)
                    {
                        m_listChStereo.Add(chStereoItem);
                    }
                }
            }
            // Runs for zero counts as well, because that is where an empty area's header is
            // hidden.
            this.SetUpChLabel(nChArea, nNum);
        }

        /// <summary>
        /// チャンネルラベル作成
        /// </summary>
        /// <param name="nChArea">チャンネルエリアタイプ</param>
        /// <param name="nNum">チャンネル数</param>
        private void SetUpChLabel(CHAREA nChArea, int nNum)
        {
            // These fresh elements are only placeholders. For the three known areas they are
            // replaced by the named XAML elements; any other area changes placeholders that are
            // never shown.
            Border bdLabel = new Border();
            TextBlock txtBlockLabel = new TextBlock();
            //--フラッグ--//
            bool bFlag = true;
            // bFlag picks the orientation: the bus header runs across the columns and is sized by
            // Width, while the Input and CobraNet headers run down the rows and are sized by
            // Height.
            switch (nChArea)
            {
                case CHAREA.AudioBus:
                    bdLabel = this.m_bdAudioBus;
                    txtBlockLabel = this.m_txtAudioBus;
                    break;
                case CHAREA.Input:
                    bdLabel = this.m_bdAudioInput;
                    txtBlockLabel = this.m_txtAudioInput;
                    bFlag = false;
                    break;
                case CHAREA.COBRAInput:
                    bdLabel = this.m_bdCobraInput;
                    txtBlockLabel = this.m_txtCobraInput;
                    bFlag = false;
                    break;
                default:
                    break;
            }

            if (nNum != 0)
            {
                bdLabel.Background = ColorAttribute.GetAttribute(nChArea);
                // Each bus or channel gets 30 units, so 8 inputs give 240 and 16 buses give 480.
                double height = 30 * nNum;


                if (bFlag)
                {
                    bdLabel.Width = height;
                }
                else
                {
                    bdLabel.Height = height;
                }
                txtBlockLabel.Text = DataConst.GetChannelTypeString(nChArea);
                //CobraNetで2チャンネルの場合、特別扱い
                if (nNum == 2 && nChArea == CHAREA.COBRAInput)
                {
                    txtBlockLabel.Text = "CobraNet";
                }
            }
            //channel number = 0, the area is collapsed.
            else
            {
                // With no channels the header is collapsed and takes up no layout space.
                bdLabel.Visibility = Visibility.Collapsed;
            }
        }
        #region "remote control"
        /// <summary>
        /// 表示フォーマットは（In番No・Ch名称・Sfty番No）
        /// </summary>
        /// <param name="bNumerical"></param>
        private void SetNumerical(bool bNumerical)
        {
            // Sets the Numerical flag on every matrix cell. Without a matrix only the dB caption
            // changes.
            if (this.m_ctrlMatrix != null)
            {
                foreach (MatrixSubObj objMatrix in this.m_ctrlMatrix.MatrixItemList)
                {
                    objMatrix.Numerical = bNumerical;
                }
            }
            // Hidden, unlike Collapsed, keeps the dB caption's layout space, so toggling it does
            // not shift the layout.
            m_txtdB.Visibility = (bNumerical) ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

        #region "Safe"

        /// <summary>
        /// Safeの設定かどうか
        /// </summary>
        /// <returns>設定ならtrue、それ以外はfalse</returns>
        private bool ChangeSetSafeGroupEnable()
        {
            // The global change-safe flag drives both the check state and the visibility of the
            // Safe button, and it is returned so the Loaded handler can decide whether to apply
            // the configured visibility.
            bool bDataVal = DataStatic.IsChangeSafeEnabled();
            m_SafeButton.IsChecked = bDataVal;
            SetSafeGroupVisible(bDataVal);
            m_SafeButton.Visibility = (bDataVal) ? Visibility.Visible : Visibility.Hidden;
            return bDataVal;
        }

        /// <summary>
        /// セルのSafeの数値を表示する
        /// </summary>
        /// <param name="bVisible">表示条件</param>
        private void SetSafeGroupVisible(bool bVisible)
        {
            // Sets the IsSafeGroupVisible flag on every matrix cell. Without a matrix it does
            // nothing.
            if (this.m_ctrlMatrix != null)
            {
                foreach (MatrixSubObj objMatrix in this.m_ctrlMatrix.MatrixItemList)
                {
                    objMatrix.IsSafeGroupVisible = bVisible;
                }
            }
        }

        #endregion "Safe"

        #region "selected items"


        /// <summary>
        /// Sets the no list box selection no.
        /// </summary>
        /// <param name="nColNo">The n col no.</param>
        /// <param name="nRowNo">The n row no.</param>
        private void SetNoListBoxSelectionNo(int nColNo, int nRowNo)
        {
            // The number-list handlers are switched off while the indices are set, so updating the
            // lists from a cell does not select the whole row or column.
            this.SetNoListBoxSelectionChangedEventHandler(false);
            this.m_lbBusNo.SelectedIndex = nColNo;
            this.m_lbChNo.SelectedIndex = nRowNo;
            this.SetNoListBoxSelectionChangedEventHandler(true);
        }

        /// <summary>
        /// Sets the no list box selection changed event handler.
        /// </summary>
        /// <param name="bSet">if set to <c>true</c> [b set].</param>
        private void SetNoListBoxSelectionChangedEventHandler(bool bSet)
        {
            // Each call must pair with the opposite one. Two calls with true would subscribe
            // lbNo_SelectionChanged twice and run the matrix selection twice.
            if (bSet)
            {
                this.m_lbBusNo.SelectionChanged += this.lbNo_SelectionChanged;
                this.m_lbChNo.SelectionChanged += this.lbNo_SelectionChanged;
            }
            else
            {
                this.m_lbBusNo.SelectionChanged -= this.lbNo_SelectionChanged;
                this.m_lbChNo.SelectionChanged -= this.lbNo_SelectionChanged;
            }
        }
        #endregion "selected items"

    }
}
