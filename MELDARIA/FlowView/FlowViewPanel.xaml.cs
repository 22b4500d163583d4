/*
 * Hosts the input, bus and output flow views and the input and output matrix panels in tabs, and
 * routes box-button events to the right channel row. The constructor takes prebuilt views from a
 * dictionary keyed by FlowPanelType. A tab whose view has no rows, or whose matrix panel has no
 * matrix control, is hidden rather than filled. A box button's BOXTYPE maps to a panel type, that
 * type to one of the three flow views, and the button is then found by scanning that view's
 * ChannelFlow rows for the same button at the same Order. That lookup backs row selection on meter
 * click, stereo-pair highlighting, and the public helpers for up/down moves and first-row button
 * access.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.MatrixCtrl;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// FlowViewPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FlowViewPanel : UserControl
    {
        /// <summary>
        /// The three flow views are set once by SetupFlowViews from m_dicView and are the only
        /// views GetTargetFlowView resolves to, so every button lookup depends on them.
        /// </summary>
        private FlowView m_fvInput; //!< タブ0
        private FlowView m_fvBus;   //!< タブ1
        private FlowView m_fvOutput;//!< タブ2
        /// <summary>
        /// The matrix panels are only placed as tab content; no other method here reads them.
        /// </summary>
        private InputMatrixPanel  m_matrixInput;  //!< タブ0
        private OutputMatrixPanel m_matrixOutput; //!< タブ2
        /// <summary>
        /// Supplied by the caller; it must hold the keys Input, Bus and Output, or SetupFlowViews
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<FlowPanelType, FlowView> m_dicView;

        public FlowViewPanel(Dictionary<FlowPanelType, FlowView> dicView, 
                             UserControl panelInputMatrix, 
                             UserControl panelOutputMatrix,
                             UnitIDType id)
        {
            try{
                // InitializeComponent must run first, because it creates m_tab and the tab items
                // that both setup methods write to.
                InitializeComponent();
                m_dicView = dicView;
                UnitID = id;
                SetupFlowViews();
                SetupMatrixViews(panelInputMatrix, panelOutputMatrix);
            }
            catch (Exception ex){
                // Any setup failure is logged and rethrown, so the caller gets the exception
                // instead of a panel with unfilled tabs.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unit ID
        /// </summary>
        public UnitIDType UnitID { get; private set; }

        /// <summary>
        /// ChannelFlow内のBoxButtonのメーターがクリックされたら
        /// 親のChannelFlowをListBoxから選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoxButton_ChannelFlowSelect(object sender, RoutedEventArgs e)
        {
            try{
                // If the original source is not a BoxButton, bb is null and the next line throws;
                // the catch below only logs it, and e.Handled is then not set.
                BoxButton bb = e.OriginalSource as BoxButton;
                IBoxButtonWindowManager wm = bb.WindowManager;
                if (wm != null){
                    FlowView fv;
                    // Any selected tab other than the input or bus tab, including both matrix
                    // tabs, resolves to the output view.
                    TabItem ti = m_tab.SelectedItem as TabItem; //!< Input Or Output
                    if (ti == m_tabInput){
                        fv = m_fvInput;
                    }
                    else if (ti == m_tabBus)
                    {
                        fv = m_fvBus;
                    }
                    else{
                        fv = m_fvOutput;
                    }
                    // A result of -1 from the search clears the list selection when assigned to
                    // SelectedIndex.
                    int index = this.SearchChannelFlowIndex(bb);
                    fv.m_ListBox.SelectedIndex = index;
                }
                e.Handled = true; //!< 親のChannelFlowのフォーカス処理を除外する
            }
            catch (Exception ex){
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void BoxButton_Enter(object sender, RoutedEventArgs e)
        {
            try{
                BoxButton bbThis = e.OriginalSource as BoxButton;
                // The partner is looked up in whichever view the button's BOXTYPE maps to, not in
                // the selected tab; a null partner means no highlight change.
                BoxButton bb = this.GetStereoPairBoxButton(bbThis);
                if (bb != null){
                    bb.SetBoxButtonMouseOverActive(true);
                }
            }
            catch (Exception ex){
                LoggingHelper.ErrorLog(ex);
            }
        }
        
        /// <summary>
        /// Undoes the highlight that BoxButton_Enter turns on for the stereo partner.
        /// </summary>
        private void BoxButton_Leave(object sender, RoutedEventArgs e)
        {
            try{
                BoxButton bbThis = e.OriginalSource as BoxButton;
                BoxButton bb = this.GetStereoPairBoxButton(bbThis);
                if (bb != null){
                    bb.SetBoxButtonMouseOverActive(false);
                }
            }
            catch (Exception ex){
                LoggingHelper.ErrorLog(ex);
            }

        }
#region 初期化

        /// <summary>
        /// FlowViewをセットアップする
        /// </summary>
        private void SetupFlowViews()
        {
            // Each view is placed in its tab only when it has rows; an empty view leaves its tab
            // hidden, yet it is still kept in its field for lookups.
            m_fvInput = m_dicView[FlowPanelType.Input];
            if (m_fvInput.m_ListBox.Items.Count != 0){
                m_tabInput.Content = m_fvInput;
            }
            else{
                // Hidden, not Collapsed, so the empty tab still takes its layout space.
                m_tabInput.Visibility = Visibility.Hidden;
            }
            m_fvBus = m_dicView[FlowPanelType.Bus];
            if (m_fvBus.m_ListBox.Items.Count != 0){
                m_tabBus.Content = m_fvBus;
            }
            else{
                m_tabBus.Visibility = Visibility.Hidden;
            }
            m_fvOutput = m_dicView[FlowPanelType.Output];
            if (m_fvOutput.m_ListBox.Items.Count != 0){
                m_tabOutput.Content = m_fvOutput;
            }
            else{
                m_tabOutput.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// MatrixViewをセットアップする
        /// </summary>
        /// <param name="panelInput"></param>
        /// <param name="panelOutput"></param>
        private void SetupMatrixViews(UserControl panelInput, UserControl panelOutput)
        {
            m_matrixInput = panelInput as InputMatrixPanel;
            // Both matrix panels must be of the expected types: the "as" casts give null otherwise
            // and the matrix check then throws, which the constructor logs and rethrows.
            if (m_matrixInput.m_ctrlMatrix == null){
                // A panel with no matrix control hides its tab instead of showing an empty matrix.
                m_tabInputmatrix.Visibility = Visibility.Hidden;
            }
            else{
                m_tabInputmatrix.Content = m_matrixInput;
            }
            m_matrixOutput = panelOutput as OutputMatrixPanel;
            if (m_matrixOutput.m_ctrlMatrix == null){
                m_tabOutputmatrix.Visibility = Visibility.Hidden;
            }
            else{
                m_tabOutputmatrix.Content = m_matrixOutput;
            }
        }
#endregion

        /// <summary>
        /// ChannelFlowをグラフィック上上下に移動する
        /// </summary>
        /// <param name="bUp">上に移動する場合はtrue、下に移動する場合はfalse</param>
        public void UpDownSelectFlowChannel(bool bUp)
        {
            // Only the three flow tabs are handled; with a matrix tab selected the call does
            // nothing.
            if ((m_tab.SelectedItem == m_tabInput) || (m_tab.SelectedItem == m_tabBus) || (m_tab.SelectedItem == m_tabOutput))
            {
                var content = (m_tab.SelectedItem as TabItem).Content;
                var grid = content as Grid;
                // Tab content may be the FlowView itself or a Grid whose first child is the view;
                // any other content leaves fv null and nothing changes.
                var fv = (grid != null) ? grid.Children[0] as FlowView : content as FlowView;
                if (fv != null){
                    // The list is fetched by its XAML name from the view's namescope; a null
                    // result skips the move.
                    ListBox list = fv.FindName("m_ListBox") as ListBox;
                    if (list != null){
                        if (bUp)
                        {
                            // Moving up stops at row 0, and from no selection (-1) it does
                            // nothing.
                            if (list.SelectedIndex > 0){
                                list.SelectedIndex--;
                            }
                        }
                        else{
                            // Moving down stops at the last row; from no selection (-1) it selects
                            // row 0 when the list has any rows. Example: with 5 rows, index 4
                            // stays 4 and index 2 becomes 3.
                            if (list.SelectedIndex < (list.Items.Count-1)){
                                list.SelectedIndex++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// FlowPanelTypeで指定したFlowViewのインスタンスを取得する
        /// </summary>
        /// <param name="nType">FlowPanelType</param>
        /// <returns>nTypeで指定したFlowView。見つからなければnull</returns>
        private FlowView GetTargetFlowView(FlowPanelType nType)
        {
            // Any FlowPanelType value not listed returns null, which the callers treat as no view.
            FlowView fv = null;
            switch (nType)
            {
                case FlowPanelType.Input:
                case FlowPanelType.InputMeter: fv = m_fvInput; break;
                case FlowPanelType.Bus:
                case FlowPanelType.BusMeter: fv = m_fvBus; break;
                case FlowPanelType.Output: fv = m_fvOutput; break;
                // InputMeter and BusMeter have no view of their own, so they use their parent panel's view.
                default : break;
            }
            return fv;
        }

        /// <summary>
        /// BoxButtonがどのChannelFlowに含まれているか検索しそのインデックスを得る
        /// </summary>
        /// <param name="bb">BoxButton</param>
        /// <returns>含まれているChannelFlowのインデックス。見つからなければ-1</returns>
        private int SearchChannelFlowIndex(BoxButton bb)
        {
            // nIndex starts at -1 and is raised before each comparison, so a match on the first
            // row returns 0.
            int nIndex = -1;

            // Meter box types map to InputMeter or BusMeter, which GetTargetFlowView resolves to
            // the Input or Bus view.
            FlowPanelType nType = GetFlowPanelType(bb.BoxType);
            FlowView fv = GetTargetFlowView(nType);
            if (fv != null){
                ListBox list = fv.FindName("m_ListBox") as ListBox;
                if (list != null){
                    // Rows are read from ItemsSource, so if it is not an IList of ChannelFlow the
                    // method returns -1.
                    var itemSource = list.ItemsSource as IList<ChannelFlow>;
                    if (itemSource != null)
                    {
                        foreach (ChannelFlow channelflow in itemSource)
                        {
                            nIndex++;
                            // The button is matched by reference in the same Order slot of each
                            // row.
                            BoxButton board = channelflow.GetBoxButton(bb.Order);
                            if (board == bb)
                            {
                                return nIndex;
                            }
                        }
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// ステレオペアを含むボックスの場合、ステレオペアのBoxButtonを返す
        /// </summary>
        /// <param name="button">ボタン</param>
        /// <returns>ステレオペアのBoxButton。ステレオペアを含まないボックスであれば、nullを返す</returns>
        public BoxButton GetStereoPairBoxButton(BoxButton button)
        {
            BoxButton bb = null;
            FlowPanelType nType = GetFlowPanelType(button.BoxType);
            FlowView fv = GetTargetFlowView(nType);
            if (fv != null){
                // The partner is the neighbouring list row: a box not flagged IsEven pairs with the
                // next row, an even one with the previous row. If the box was not found, the index
                // of -1 becomes 0 or -2, so an odd box then pairs with the first row.
                int nIndex = SearchChannelFlowIndex(button);
                if (!button.IsEven){
                    nIndex++;
                }else{
                    nIndex--;
                }
                // A partner row outside the list, such as an even box on row 0 or an odd box on
                // the last row, gives null.
                if (nIndex < 0 || nIndex >= fv.m_ListBox.Items.Count){
                    return null;
                }
                // The partner is the button in the same Order slot of the neighbouring row.
                var cf = fv.m_ListBox.Items[nIndex] as ChannelFlow;
                if (cf != null){
                    bb = cf.GetBoxButton(button.Order);
                }
            }
            return bb;
        }

        /// <summary>
        /// 複数のフロー表示パネルのうち、指定したフロー表示パネルにおいて
        /// 最初のグループに相当するBoxButtonを取得する
        /// </summary>
        /// <param name="typePanel">タブに配置されているフロー表示パネルのうち、対象とするフロー表示パネルのタイプ</param>
        /// <param name="bMeter">戻り値をメーターとする（false:後続のフェーダ相当のボタンを取得）</param>
        /// <returns>最初のグループに相当するBoxButton</returns>
        public BoxButton GetFirstChannelBoxButton(FlowPanelType typePanel, bool bMeter)
        {
            BoxButton box = null;
            FlowView fv = GetTargetFlowView(typePanel);
            if (fv != null){
                ListBox listChannelFlow = fv.FindName("m_ListBox") as ListBox;
                if (listChannelFlow != null){
                    IList<ChannelFlow> listItem = listChannelFlow.ItemsSource as IList<ChannelFlow>;
                    if (listItem != null){
                        int nOrder;
                        if (!bMeter){
                            // Example orders: Input gives fader 6 and meter 5, Bus gives fader 4
                            // and meter 3, Output gives fader 0 and meter 1.
                            nOrder = GetFaderBoxButtonOrder(typePanel);
                        }else{
                            nOrder = GetFirstMeterBoxButtonOrder(typePanel);
                        }
                        // An empty row list returns null.
                        if (listItem.Count > 0){
                            box = listItem[0].GetBoxButton(nOrder);
                            if (!bMeter){
                                // For the fader case the returned button's own BoxType is
                                // overwritten, such as STEREO3 for Bus, so the change stays on
                                // that first-row button afterwards.
                                box.BoxType = GetFaderBoxType(typePanel);
                            }
                        }
                    }
                }
            }
            return box;
        }

        //!< BOXTYPE → FlowPanelTypeへ変換
        private static FlowPanelType GetFlowPanelType(BOXTYPE boxtype)
        {
            // The mapping relies on the BOXTYPE grouping in the comments below; any value not
            // listed, including everything past the bus meters, falls to Output.
            switch (boxtype)
            {
                    //!< FLOW_INPUT  0 - 8
                case BOXTYPE.UNDEFINED1:
                case BOXTYPE.MONO1:
                case BOXTYPE.MONO2:
                case BOXTYPE.MONO3:
                case BOXTYPE.MONO4:
                case BOXTYPE.MONO5:
                case BOXTYPE.MONO6:
                case BOXTYPE.MONO7:
                case BOXTYPE.MONO8:
                    return FlowPanelType.Input;
                    //!< FLOW_INPUTMETER 9 - 12
                case BOXTYPE.UNDEFINED2:
                case BOXTYPE.MONOMETER1:
                case BOXTYPE.MONOMETER2:
                case BOXTYPE.MONOMETER3:
                    return FlowPanelType.InputMeter;
                    //!< FLOW_BUS 13 - 19
                case BOXTYPE.UNDEFINED3:
                case BOXTYPE.MONO9:
                case BOXTYPE.STEREO1:
                case BOXTYPE.STEREO2:
                case BOXTYPE.STEREO3:
                case BOXTYPE.STEREO4:
                case BOXTYPE.STEREO5:
                    return FlowPanelType.Bus;
                    //!< FLOW_BUSMETER 20 - 25
                case BOXTYPE.UNDEFINED4:
                case BOXTYPE.MONOMETER4:
                case BOXTYPE.STEREOMETER1:
                case BOXTYPE.STEREOMETER2:
                case BOXTYPE.STEREOMETER3:
                case BOXTYPE.STEREOMETER4:
                    return FlowPanelType.BusMeter;
                //!< FLOW_OUTPUT  26 - 
                default:
                    return FlowPanelType.Output;
            }
        }

        //!< 出力系のフェーダのBOXTYPEを取得
        private static BOXTYPE GetFaderBoxType(FlowPanelType typePanel)
        {
            // Input and Bus share their value with their meter types; any other panel type falls
            // back to MONO8, the Input value.
            switch (typePanel)
            {
                case FlowPanelType.Input:
                case FlowPanelType.InputMeter: return BOXTYPE.MONO8;
                case FlowPanelType.Bus:
                case FlowPanelType.BusMeter: return BOXTYPE.STEREO3;
                case FlowPanelType.Output: return BOXTYPE.MONO16;
            }
            return BOXTYPE.MONO8;
        }

        //!< フェーダ系のBoxButtonの順序を取得
        private static int GetFaderBoxButtonOrder(FlowPanelType typePanel)
        {
            // Meter panel types use the same fader order as their parent panel; the fallback 6
            // equals the Input order.
            switch (typePanel)
            {
                case FlowPanelType.Input:
                case FlowPanelType.InputMeter: return 6;
                case FlowPanelType.Bus:
                case FlowPanelType.BusMeter: return 4;
                case FlowPanelType.Output: return 0;
            }
            return 6;
        }
        //!< 最初のメータ系のBoxButtonの順序を取得
        private static int GetFirstMeterBoxButtonOrder(FlowPanelType typePanel)
        {
            // The meter order is one below the fader order for Input and Bus but one above it for
            // Output; the fallback 5 equals the Input value.
            switch (typePanel)
            {
                case FlowPanelType.Input:
                case FlowPanelType.InputMeter: return 5;
                case FlowPanelType.Bus:
                case FlowPanelType.BusMeter: return 3;
                case FlowPanelType.Output: return 1;
            }
            return 5;
        }
    }
}
