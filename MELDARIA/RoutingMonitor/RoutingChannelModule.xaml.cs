/*
 * Draws one channel as a gray line, a radio button labelled with the channel, and up to two level
 * meters, all placed in the columns of m_grid. Double-clicking the radio button raises the
 * bubbling RoutingTargetChanged event with the button as source, and the button's Tag carries the
 * channel data so a container can switch the routing target. Each meter binds to the unit's level
 * status object for the channel when one exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FlowView;
using MELDARIA.MeterPanel;
using MELDARIA.WPFHelper;

namespace MELDARIA.RoutingMonitor
{
    /// <summary>
    /// 라우팅 채널 패널.
    /// ChannelDataObj 변수를 가지며, 
    /// 그 정보로 화면상 표시를 하고 클릭/선택시 이벤트 처리를 한다.
    /// </summary>
    public partial class RoutingChannelModule : UserControl
    {
        #region Routed Event 선언 부
        /// <summary>
        /// The bubble strategy lets any ancestor handle the event without wiring each module.
        /// </summary>
        public static readonly RoutedEvent RoutingTargetChangedEvent = EventManager.RegisterRoutedEvent("RoutingTargetChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RoutingChannelModule));

        public event RoutedEventHandler RoutingTargetChanged
        {
            add { AddHandler(RoutingTargetChangedEvent, value); }
            remove { RemoveHandler(RoutingTargetChangedEvent, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// bTarget checks the radio button to mark the current routing target. ActiveObject must be
        /// set before the setup calls, which read it.
        /// </summary>
        public RoutingChannelModule(ChannelDataObj objChannelData,bool bTarget)
        {
            try
            {
                InitializeComponent();

                ActiveObject = objChannelData;

                DrawLine(ActiveObject.ChArea);
                SetupChannelRadioButton(bTarget);

                // An area that is not an output gets a pre meter in column 0, and an area that is
                // not an input gets a post meter in column 2, so an area that is neither gets
                // both.
                if (DataConst.IsOutputSection(ActiveObject.ChArea) == false)// 출력 장치가 아니면 pre
                {
                    SetupMeter(false);
                }
                if (DataConst.IsInputSection(ActiveObject.ChArea) == false) // 입력 장치가 아니면 post
                {
                    SetupMeter(true);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Fields
        private RadioButton m_rbChannel;
        #endregion

        #region Properties
        public ChannelDataObj ActiveObject { get; private set; }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Preview tunnels, so this sees the click before the radio button handles it. A single
        /// click only changes the check state; the second click of a double-click raises the event.
        /// </summary>
        private void m_rbChannel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        { 
            try
            {
                if (e.ClickCount > 1)
                {
                    this.RaiseEvent(new RoutedEventArgs(RoutingTargetChangedEvent, m_rbChannel));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The line spans all three columns at Y 38 and is 154 long, or 184 for bus areas. It is
        /// added first, so later controls draw over it.
        /// </summary>
        private void DrawLine(CHAREA nChArea)
        {
            Line objLine = new Line
            {
                Stroke = Brushes.Gray,
                StrokeThickness = 3,
                X1 = 0,
                Y1 = 38,
                X2 = 154,
                Y2 = 38
            };
            // 버스인 경우 30만큼 늘려줌.
            if (DataConst.IsBusSection(nChArea))
            {
                objLine.X2 = 184;
            }

            Grid.SetColumn(objLine, 0);
            Grid.SetColumnSpan(objLine, 3);
            m_grid.Children.Add(objLine);
        }

        private void SetupChannelRadioButton(bool bTarget)
        {
            // Setup Channel RadioButton
            m_rbChannel = new RadioButton();
            m_rbChannel.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(m_rbChannel_PreviewMouseLeftButtonDown);
            Grid.SetColumn(m_rbChannel, 1);
            m_grid.Children.Add(m_rbChannel);

            // Targetting 
            if (bTarget)
            {
                m_rbChannel.IsChecked = true;
            }

            // Label show
            ChannelLabel labelChannel = new ChannelLabel(ActiveObject);
            labelChannel.SetupChangeSafeMenu(false);
            m_rbChannel.Content = labelChannel;
            // Tag holds the channel data so handlers of RoutingTargetChanged can read it from the
            // event source.
            m_rbChannel.Tag = ActiveObject;
            m_rbChannel.Margin = new Thickness(0, 4, 0, 4);
        }
        /// <summary>
        /// Builds one 8 by 36 meter. bPost picks column 2 and the post level area; otherwise the
        /// meter goes in column 0 with the pre level area.
        /// </summary>
        private void SetupMeter(bool bPost)
        {
            MeterCtrl objMeter = new MeterCtrl();
            objMeter.Width = RoutingMonitorDataConst.M_MT_WIDTH;
            objMeter.Height = RoutingMonitorDataConst.M_MT_HEIGHT;
            objMeter.Margin = new Thickness(RoutingMonitorDataConst.M_MT_X_MARGIN, RoutingMonitorDataConst.M_MT_Y_MARGIN, RoutingMonitorDataConst.M_MT_X_MARGIN, RoutingMonitorDataConst.M_MT_Y_MARGIN);
            objMeter.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            int nColValue = bPost ? 2 : 0;
            Grid.SetColumn(objMeter, nColValue);

            // Border
            Border objBorder = objMeter.FindName("m_bdMeter") as Border;
            // The border is looked up by name inside the meter and restyled only if it is found.
            if (objBorder != null)
            {
                objBorder.BorderBrush = Brushes.WhiteSmoke;
                objBorder.CornerRadius = new CornerRadius(2);
            }

            // With no channel data, no related level area or no level object, the meter is still
            // added but left unbound.
            if (ActiveObject != null)
            {
                // Level Area Setup..
                // post meter (출력 장치들)
                LEVELAREA nLevelArea = DataConst.GetRelationLevelArea(ActiveObject.ChArea, bPost);

                // BackPlane불러와서 객체 설정하고 binding시켜줌.
                if (nLevelArea != LEVELAREA.None)
                {
                    // The level status object comes from the unit's data store, keyed by the level
                    // area and the channel's number.
                    LevelAreaInfo nLevelChannelArea = LevelAreaInfo.GetLevelAreaInfo(nLevelArea, ActiveObject.Channel);
                    LevelStatusObj objLevel = DataDynamic.GetDB(ActiveObject.UnitID).GetLevelStatusObj(nLevelChannelArea);

                    if (objLevel != null)
                    {
                        // Parameter Meter
                        objMeter.BindParameter("Level", 96, 0);

                        // Binding
                        objMeter.DataContext = objLevel;
                    }
                }
            }
            // Add Children
            m_grid.Children.Add(objMeter);
        }
        #endregion
    }
}
