namespace MELDARIA.RoutingMonitor
{
    /// <summary>
    /// 라우팅 모니터의 내부에서 사용하는 상수값들.
    /// </summary>
    public class RoutingMonitorDataConst
    {
        // From Routing Block
        /// <summary>
        /// RoutingBlock grid width
        /// </summary>
        public const int M_RB_WIDTH = 124;

        /// <summary>
        /// while traversing grid trees, the left most margin of those grids
        /// </summary>
        public const int M_RB_X_MARGIN = 0;

        /// <summary>
        /// Horizontal position of all grids except the first one 
        /// </summary>
        public const int M_RB_X = 124;

        /// <summary>
        /// RoutingBlock grid hight
        /// </summary>
        public const int M_RB_HEIGHT = 69;

        /// <summary>
        /// while traversing grid trees, the center-aligned top margin of those grids
        /// </summary>
        public const int M_RB_Y_MARGIN = 4;

        /// <summary>
        /// Vertical position of all grids except the first one
        /// </summary>
        public const int M_RB_Y = 77;

        // From Target Button
        /// <summary>
        /// Plus button width
        /// </summary>
        public const int M_TB_WIDTH = 20;

        /// <summary>
        /// Plus button hight
        /// </summary>
        public const int M_TB_HEIGHT = 20;

        // From Routing Bus Panel
        public const int M_GP_X_MARGIN = 10;

        /// <summary>
        /// GetGridPlusThickness writes 10 and 28 as literals, so changing these constants does not
        /// move the plus grid.
        /// </summary>
        public const int M_GP_Y_MARGIN = 28;

        // From Routing Meter Panel
        /// <summary>
        /// meter width
        /// </summary>
        public const int M_MT_WIDTH = 8;

        /// <summary>
        /// 11 on each side of the 8-wide meter makes 30, the width of the meter columns in
        /// RoutingChannelModule.
        /// </summary>
        public const int M_MT_X_MARGIN = 11;

        /// <summary>
        /// meter 
        /// </summary>
        public const int M_MT_X = 30;

        /// <summary>
        /// meter height
        /// </summary>
        public const int M_MT_HEIGHT = 36;

        /// <summary>
        /// SetupMeter applies 2 above and below, so a 36-high meter takes 40 from the top of its
        /// column.
        /// </summary>
        public const int M_MT_Y_MARGIN = 2;

        /// <summary>
        /// meter label height
        /// </summary>
        public const int M_MT_Y = 76;

        /// <summary>
        /// Unit length of horizontal and vertical lines.
        /// </summary>
        public const int M_LINE_UNITLENGTH = 10;
    }
}
