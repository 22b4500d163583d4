/*
 * Builds the bus view of one unit as rows, one per bus. Each row pairs the bus's own module with a
 * RoutingChannelPanel of its related channels on the opposite side. The first row sits in
 * m_stackMain and the rest go into the inherited m_stkAfter, whose visibility follows the plus
 * button. The connector lines for the collapsible rows are rebuilt on every size change from
 * measured row heights, because each row's height depends on its nested panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.RoutingMonitor
{
    /// <summary>
    /// 라우팅 버스 패널
    /// 입력/출력 버스만 해당.
    /// </summary>
    public class RoutingBusPanel : RoutingChannelPanel
    {
        #region Constructors
        /// <summary>
        /// The implicit base constructor runs first, so the XAML parts and m_stkAfter exist before
        /// InitializeControls uses them; exceptions are logged and rethrown.
        /// </summary>
        public RoutingBusPanel(
            UnitIDType nUnitID,
            Dictionary<ChannelAreaInfo, ChannelAreaInfo[]> dicBusRelated,
            bool bIsTargetInput)
        {
            try
            {
                // UnitID and IsTargetInput must be set before InitializeControls, which reads them
                // to choose sides and build the nested panels.
                RMArea = RMAREA.Bus;
                UnitID = nUnitID;
                IsTargetInput = bIsTargetInput;

                m_stackMain.SizeChanged += new SizeChangedEventHandler(m_stackMain_SizeChanged);

                InitializeControls(dicBusRelated);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Properties
        public UnitIDType UnitID { get; private set; }
        public bool IsTargetInput { get; private set; }
        #endregion


        #region 이벤트 핸들러
        /// <summary>
        /// Example with a first row 80 high and two after rows 77 high each: stubs land at Y 90 and
        /// 167, and the loop leaves dStartY at 244. The rollback brings it back to 167, and the
        /// vertical line runs from Y 10 with length 157, ending on the last stub.
        /// </summary>
        void m_stackMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Clearing first keeps lines from piling up across repeated size changes.
                m_canvasAfter.Children.Clear();

                // 수평 방향 시작위치.
                double dStartX = 0;
                if(IsTargetInput)
                {
                    dStartX = RoutingMonitorDataConst.M_LINE_UNITLENGTH;
                }

                // 수직 방향 시작위치.
                double dStartY = 0;
                // 첫번째 Grid의 높이를 알아낸다.
                double dModuleHeight = 0;
                // Only the first Grid child counts; the placeholder Rectangle of an empty panel is
                // skipped, leaving the height at 0.
                foreach (UIElement elem in LogicalTreeHelper.GetChildren(m_stackMain))
                {
                    Grid firstGrid = elem as Grid;
                    if (firstGrid != null)
                    {
                        dModuleHeight = firstGrid.ActualHeight;
                        break;
                    }
                }

                // 수직선의 시작위치는 첫번째 Grid + 10만큼 내려간 위치이다.
                // 따라서, 처음 시작에서 10만큼 내리고, 루프가 계속될 수록 높이를 누적한다.
                dStartY = dModuleHeight + RoutingMonitorDataConst.M_LINE_UNITLENGTH;

                // 높이값 재활용
                double dUnitHeight = 0;
                // Each after row gets a 10-long stub at the current Y, then Y advances by that
                // row's actual height, so the stubs follow rows of any size.
                foreach (UIElement elem in LogicalTreeHelper.GetChildren(m_stkAfter))
                {
                    Grid afterGrid = elem as Grid;
                    if (afterGrid != null)
                    {
                        Line objHLine = CreateHorLine(10);
                        Canvas.SetLeft(objHLine, dStartX);
                        Canvas.SetTop(objHLine, dStartY);
                        m_canvasAfter.Children.Add(objHLine);

                        dUnitHeight = afterGrid.ActualHeight;
                        dStartY += dUnitHeight;
                    }
                }

                // 마지막 라인이라서 한단계 롤백한다.
                dStartY -= dUnitHeight;

                // The vertical line starts one unit down, at Y 10, so its length is the last
                // stub's Y minus that unit.
                Line objVLine = CreateVertLine(dStartY - RoutingMonitorDataConst.M_LINE_UNITLENGTH);
                Canvas.SetLeft(objVLine, RoutingMonitorDataConst.M_LINE_UNITLENGTH);
                Canvas.SetTop(objVLine, RoutingMonitorDataConst.M_LINE_UNITLENGTH);
                m_canvasAfter.Children.Add(objVLine);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// For an input target the plus grid goes to column 0 with margin 10,28,0,28; otherwise it
        /// goes to column 2 with margin 0,28,10,28.
        /// </summary>
        private void InitializeControls(Dictionary<ChannelAreaInfo, ChannelAreaInfo[]> dicBusRelated)
        {
            Grid.SetColumn(m_gridPlus, IsTargetInput ? 0 : 2);
            m_gridPlus.Margin = GetGridPlusThickness(!IsTargetInput);
            // Bind Button
            BindAfterVisibility(m_btnPlus);

            // An empty dictionary gets a 368-wide placeholder so the panel keeps its width.
            if (dicBusRelated.Count == 0)
            {
                Rectangle objDummy = new Rectangle();
                objDummy.Width = 368;
                m_stackMain.Children.Add(objDummy);
            }

            // Create
            bool bFirst = true;
            // The first pair the dictionary enumerates becomes the always-visible row, followed by
            // m_stkAfter; every later pair becomes a collapsible row inside it.
            foreach (KeyValuePair<ChannelAreaInfo, ChannelAreaInfo[]> kvp in dicBusRelated)
            {
                ChannelAreaInfo nAssocBus = kvp.Key;
                ChannelAreaInfo[] listRelated = kvp.Value;

                ChannelDataObj objChData = new ChannelDataObj(UnitID, ChannelAreaInfo.GetChannelAreaInfo(nAssocBus.ChArea, nAssocBus.Channel));
                Grid grdBus = CreateBusPanel(objChData, listRelated);

                // 첫번째 요소면.
                if (bFirst)
                {
                    m_stackMain.Children.Add(grdBus);
                    m_stackMain.Children.Add(m_stkAfter);
                    bFirst = false;
                }
                else
                {
                    m_stkAfter.Children.Add(grdBus);
                }
            }

            bool bLeft = true;
            if (IsTargetInput == false)
            {
                bLeft = false;
            }
            int nAfterCount = m_stkAfter.Children.Count;

            // There is no after channels of 1st channel.
            if (nAfterCount == 0)
            {
                // Setting Visibility directly replaces the binding from BindAfterVisibility on the
                // canvas, so it stays collapsed whatever the plus button's state.
                m_btnPlus.Visibility = Visibility.Hidden;
                m_canvasAfter.Visibility = Visibility.Collapsed;
            }

            // Left or Right
            DrawFirstHorLine(bLeft);
        }

        /// <summary>
        /// For an input target the module takes column 0 and an Output-area panel takes column 1.
        /// Otherwise an Input-area panel takes column 0, the default, and the module takes column
        /// 1. Either way the related channels sit opposite the bus.
        /// </summary>
        private Grid CreateBusPanel(ChannelDataObj BusChannelDataObj, ChannelAreaInfo[] listRelated)
        {
            Grid grdLayoutContainer = new Grid();
            grdLayoutContainer.ColumnDefinitions.Add(new ColumnDefinition());
            grdLayoutContainer.ColumnDefinitions.Add(new ColumnDefinition());

            RoutingChannelModule objRChModule = new RoutingChannelModule(BusChannelDataObj, false);
            //<-[지정 위치]->
            if (IsTargetInput)
            {
                Grid.SetColumn(objRChModule, 0);
                grdLayoutContainer.Children.Add(objRChModule);

                // 지정 위치 RoutingChannelPanel
                RoutingChannelPanel objRChPanel = new RoutingChannelPanel(UnitID, listRelated, RMAREA.Output);
                Grid.SetColumn(objRChPanel, 1);
                grdLayoutContainer.Children.Add(objRChPanel);
            }
            else
            {
                RoutingChannelPanel objRChPanel = new RoutingChannelPanel(UnitID, listRelated, RMAREA.Input);
                grdLayoutContainer.Children.Add(objRChPanel);

                Grid.SetColumn(objRChModule, 1);
                grdLayoutContainer.Children.Add(objRChModule);
            }
            return grdLayoutContainer;
        }
        #endregion
    }
}
