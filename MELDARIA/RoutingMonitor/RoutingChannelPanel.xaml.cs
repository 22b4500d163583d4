/*
 * Draws a collapsible list of channel modules for one routing area. The first module is always
 * shown in m_stackMain. The rest go into m_stkAfter, which is shown or collapsed by the plus
 * toggle together with the connector canvas m_canvasAfter. The plus toggle can in turn follow an
 * outside toggle through BindObject, which BindPlusButtonAction.Bind calls for each such panel in
 * a tree. Connectors here use a fixed spacing of M_RB_Y per module, while RoutingBusPanel reuses
 * the helpers and measures its rows instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.RoutingMonitor
{
    public partial class RoutingChannelPanel : UserControl, IBindPlusButtonAction
    {
        #region Fields
        /// <summary>
        /// Created in each constructor rather than in XAML, and inserted into m_stackMain only
        /// after the first module.
        /// </summary>
        protected StackPanel m_stkAfter; // After Object
        #endregion

        #region Methods
        /// <summary>
        /// Used by RoutingBusPanel, which fills the panel itself.
        /// </summary>
        public RoutingChannelPanel()
        {
            try
            {
                InitializeComponent();

                m_stkAfter = new StackPanel();
                m_stkAfter.Orientation = Orientation.Vertical;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public RoutingChannelPanel(UnitIDType nUnitID, ChannelAreaInfo[] listRelated, RMAREA nRMArea)
        {
            try
            {
                InitializeComponent();

                m_stkAfter = new StackPanel();
                m_stkAfter.Orientation = Orientation.Vertical;
                RMArea = nRMArea;

                InitializeControls(nUnitID, listRelated);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Properties
        public RMAREA RMArea { get; set; }
        #endregion

        #region Implementation
        private void InitializeControls(UnitIDType nUnitID, ChannelAreaInfo[] listRelated)
        {
            // Output panels put the plus grid in column 0 and every other area puts it in column 2.
            // The 10 margin always faces the channel stack.
            Grid.SetColumn(m_gridPlus, RMArea == RMAREA.Output ? 0 : 2);
            // bLeftZero is true only for Output, which gives margin 0,28,10,28; every other area
            // gets 10,28,0,28.
            m_gridPlus.Margin = GetGridPlusThickness(RMArea == RMAREA.Output);

            BindAfterVisibility(m_btnPlus);

            // An empty list gets a 154-wide placeholder, the length of a non-bus module's line, so
            // the panel keeps its width.
            if (listRelated.Length== 0)
            {
                Rectangle objDummy = new Rectangle();
                objDummy.Width = 154;
                m_stackMain.Children.Add(objDummy);
            }

            // The first module stays visible above m_stkAfter; every later one goes inside it.
            bool bFirst = true;
            foreach (ChannelAreaInfo nProcChArea in listRelated)
            {
                ChannelDataObj channelDataObj = new ChannelDataObj(nUnitID, nProcChArea);
                RoutingChannelModule incChannel = new RoutingChannelModule(channelDataObj, false);

                // 첫번째 요소면.
                if (bFirst)
                {
                    m_stackMain.Children.Add(incChannel);
                    m_stackMain.Children.Add(m_stkAfter);
                    bFirst = false;
                }
                else
                {
                    m_stkAfter.Children.Add(incChannel);
                }
            }

            // Only Input panels start the first stub at X -10; all other areas start it at 0.
            bool bLeft = (RMArea == RMAREA.Input);
            int nAfterCount = m_stkAfter.Children.Count;

            // There is no after channels of 1st channel.
            if (nAfterCount == 0)
            {
                // These local values replace the visibility binding on m_canvasAfter, so with
                // nothing to expand the canvas stays collapsed.
                m_btnPlus.Visibility = Visibility.Hidden;
                m_canvasAfter.Visibility = Visibility.Collapsed;

                // Left or Right
                DrawFirstHorLine(bLeft);
            }
            else
            {
                DrawFirstHorLine(bLeft);
                DrawOtherLines(nAfterCount);
            }
        }

        /// <summary>
        /// Binds the Visibility of both m_stkAfter and m_canvasAfter one-way to the source's
        /// IsChecked. The converter maps true to Visible and false or null to Collapsed, and this
        /// must run after m_stkAfter is created.
        /// </summary>
        protected void BindAfterVisibility(object bindSource)
        {
            Binding objBind = new Binding("IsChecked");
            objBind.Source = bindSource;
            objBind.Mode = BindingMode.OneWay;
            objBind.Converter = new BooleanToVisibilityConverter();

            m_stkAfter.SetBinding(VisibilityProperty, objBind);
            m_canvasAfter.SetBinding(VisibilityProperty, objBind);
        }

        /// <summary>
        /// Makes this panel's plus toggle follow an outside toggle one-way, so one button can
        /// expand or collapse every bound panel. The change then flows on to the after stack
        /// through BindAfterVisibility.
        /// </summary>
        public void BindObject(ToggleButton btnSource)
        {
            Binding objBind = new Binding("IsChecked");
            objBind.Source = btnSource;
            objBind.Mode = BindingMode.OneWay;
            m_btnPlus.SetBinding(ToggleButton.IsCheckedProperty, objBind);
        }

        public static Thickness GetGridPlusThickness(bool bLeftZero)
        {
            Thickness objThick;

            // Margin = 10, 28, 0, 28
            // Margin = 0, 28, 10, 28
            if (bLeftZero == true)
            {
                objThick = new Thickness(0, 28, 10, 28);
            }
            else
            {
                objThick = new Thickness(10, 28, 0, 28);
            }

            return objThick;
        }

        /// <summary>
        /// Both helpers draw gray 3-wide strokes from the origin; callers place the lines with
        /// Canvas.SetLeft and SetTop.
        /// </summary>
        protected Line CreateHorLine(double dXLength)
        {
            return new Line
            {
                Stroke = Brushes.Gray,
                StrokeThickness = 3,
                X1 = 0,
                Y1 = 0,
                X2 = dXLength,
                Y2 = 0
            };
        }

        protected Line CreateVertLine(double dYLength)
        {
            return new Line
            {
                Stroke = Brushes.Gray,
                StrokeThickness = 3,
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = dYLength
            };
        }

        /// <summary>
        /// Draws the 30-long stub of the first module at Y 10 on m_canvasFirst, starting at X -10
        /// on the left side or X 0 otherwise.
        /// </summary>
        protected void DrawFirstHorLine(bool bLeftSide)
        {
            int nLeft = 0;
            if (bLeftSide)
            {
                nLeft = -10;
            }
            else
            {
                nLeft = 0;
            }

            Line objLine = CreateHorLine(30);
            Canvas.SetLeft(objLine, nLeft);
            Canvas.SetTop(objLine, 10);

            m_canvasFirst.Children.Add(objLine);
        }

        /// <summary>
        /// Draws one stub per after module plus a vertical line joining them, with each module
        /// taken as M_RB_Y (77) high. With two after modules the stubs sit at Y 87 and 164, and the
        /// vertical line runs from Y 10 with length 154, ending at the last stub.
        /// </summary>
        protected void DrawOtherLines(int nAfterCount)
        {
            // Output panels start stubs at X 10 and others at X -10; the vertical line is always
            // at X 10.
            double dStartX = -10;
            if (RMArea == RMAREA.Output)
            {
                dStartX = 10;
            }

            //<-1. horizontal lines
            for (int i = 1; i <= nAfterCount; ++i)
            {
                Line objLine;

                // Each stub is 20 long, so a stub starting at X -10 reaches the vertical line at X
                // 10.
                objLine = CreateHorLine(10 + 10);
                Canvas.SetLeft(objLine, dStartX);
                Canvas.SetTop(objLine, 10 + RoutingMonitorDataConst.M_RB_Y * i);

                m_canvasAfter.Children.Add(objLine);
            }

            //<-2. Vertical line
            Line objVLine = CreateVertLine(RoutingMonitorDataConst.M_RB_Y * nAfterCount);
            Canvas.SetLeft(objVLine, 10);
            Canvas.SetTop(objVLine, 10);
            m_canvasAfter.Children.Add(objVLine);
        }
        #endregion
    }
}
