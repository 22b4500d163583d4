/*
 * Canvas base for dynamics transfer graphs. It draws scale lines every 10 from -80 to 20 on both
 * axes and maps values on that scale to canvas pixels. The constructor creates the horizontal and
 * vertical CompLineInd objects once, from TextGuideEnumeration, and adds their shapes as children.
 * On each size change, RayoutLines repositions them by handing the instance GetGraphPoint to each
 * line. GetGraphPoint converts scale values to points, and the protected UpdatePath draws a point
 * array as a polyline into a Path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// コンプレッサ　グラフ
    /// リミッタ　グラフ
    /// ゲート　グラフ
    /// ピークリミッタ　グラフ
    /// ダッカー　グラフ　表示の親クラス
    /// </summary>
    class DynamicsGraph : Canvas
    {
        /// <summary>
        /// The ends of the scale grid. The instance GetGraphPoint uses the same -80 and 20 as
        /// literals, not these constants.
        /// </summary>
        public const int MAX_GRAPH_THRESH = 20;         //!<    レベル設定範囲　最大
        public const int MIN_GRAPH_THRESH = -80;        //!<    レベル設定範囲　最小


        /// <summary>
        /// Each queue holds one CompLineInd per scale value, in ascending order, and keeps them for
        /// repositioning on every resize.
        /// </summary>
        private Queue<CompLineInd> m_horzLine;          //!<    横軸スケール線ライン群
        private Queue<CompLineInd> m_vertLine;          //!<    縦軸スケール線ライン群

        public DynamicsGraph()
        {
            try
            {
                m_horzLine = new Queue<CompLineInd>();
                m_vertLine = new Queue<CompLineInd>();

                SizeChanged += new SizeChangedEventHandler(DynamicsGraph_SizeChanged);

                CreateLines();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private void DynamicsGraph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RayoutLines();
        }

        /// <summary>
        /// ウインドウ座標ではなくスケール上の点を利用する、ウインドウ用関数
        /// </summary>
        /// <param name="dX"></param>
        /// <param name="dY"></param>
        /// <returns></returns>
        public Point GetGraphPoint(double dX, double dY)
        {
            // Maps -80..20 on both axes onto a rectangle of Width by Height, the set size rather
            // than the actual size. With Width 200 and Height 100, the point (-30, -30) lands at
            // (100, 50).
            return GetGraphPoint(dX, dY, -80d, 20d, -80d, 20d, new Rect(0d, 0d, Width, Height));
        }


        /// <summary>
        /// 数値スケール線のラインを生成
        /// </summary>
        private void CreateLines()
        {
            // Each scale value gets one line per axis, so the 11 values produce 22 child shapes.
            foreach (int num in TextGuideEnumeration())
            {
                CompLineInd horzLine = new CompLineInd(num);
                //横のライン
                Line path = horzLine.Shape;
                this.Children.Add(path);
                this.m_horzLine.Enqueue(horzLine);
                //縦のライン
                CompLineInd vertLine = new CompLineInd(num);
                path = vertLine.Shape;
                this.Children.Add(path);
                m_vertLine.Enqueue(vertLine);
            }
        }
        /// <summary>
        /// 数値スケール線の位置を更新します。
        /// </summary>
        protected void RayoutLines()
        {
            //横の線。グラフ高さで動かしていますが、数値の場所を左右に設定していないのでGraphHeight = ActualHeight
            foreach (CompLineInd item in m_horzLine)
            {
                // Horizontal lines get the span 0..ActualHeight; vertical lines get the reversed
                // span ActualWidth..0. Both receive the instance GetGraphPoint as the mapper.
                item.RecalcHorz(new Range(0d, ActualHeight), GetGraphPoint);
            }
            //縦の線。グラフ幅で動かしています。
            foreach (CompLineInd item in m_vertLine)
            {
                item.RecalcVert(new Range(ActualWidth, 0d), GetGraphPoint);
            }
        }

        /// <summary>
        /// 任意のデータの座標をグラフ上の物に変換して返します。
        /// </summary>
        /// <param name="dX"></param>
        /// <param name="dY"></param>
        /// <param name="dMinX"></param>
        /// <param name="dMaxX"></param>
        /// <param name="dMinY"></param>
        /// <param name="dMaxY"></param>
        /// <param name="rcGraph"></param>
        /// <returns></returns>
        public static Point GetGraphPoint(double dX, double dY, double dMinX, double dMaxX, double dMinY, double dMaxY, Rect rcGraph)
        {
            // Linear mapping. X grows to the right from dMinX at the left edge, and Y is flipped
            // so that dMaxY sits at the top edge. The factor of 1000 is multiplied in and divided
            // out again, so it does not change the result. dMaxX must differ from dMinX, and dMaxY
            // from dMinY, or the division yields infinity or NaN. Values outside the range are not
            // clamped and land outside rcGraph.
            double dWidth = rcGraph.Right - rcGraph.Left;
            double dHeight = rcGraph.Bottom - rcGraph.Top;

            //縦が小さい値になるほど上に行くので（argY -）
            double dGraphMaxY = dMaxY;
            double dPerY = 1000 * dHeight / (dMaxY - dMinY);

            //右にいくほど値が大きいので（argX -）
            double dPerX = 1000 * dWidth / (dMaxX - dMinX);

            double dGraphMinX = dMinX;

            double dGraphX = dPerX * (dX - dGraphMinX) / 1000;
            double dGraphY = dPerY * (dGraphMaxY - dY) / 1000;

            return new Point(dGraphX + rcGraph.Left, dGraphY + rcGraph.Top);
        }

        /// <summary>
        /// 指定されたパスに点を配置します
        /// </summary>
        /// <param name="target"></param>
        /// <param name="aryLines"></param>
        protected void UpdatePath(Path target, Point[] aryLines)
        {
            // A null or empty array leaves target.Data unchanged, so the previous curve stays on
            // screen. A single point gives a figure with a start point and no segments.
            if (aryLines != null && aryLines.Length > 0)
            {
                PathFigure pathFig = new PathFigure();
                pathFig.StartPoint = aryLines[0];
                PathSegmentCollection pathSegCol = new PathSegmentCollection();
                for (int i = 1; i < aryLines.Length; i++)
                {
                    LineSegment pathSeg = new LineSegment();
                    pathSeg.Point = aryLines[i];
                    pathSegCol.Add(pathSeg);
                }
                pathFig.Segments = pathSegCol;

                PathFigureCollection pathFigCol = new PathFigureCollection();
                pathFigCol.Add(pathFig);

                target.Data = new PathGeometry(pathFigCol);
            }
        }

        /// <summary>
        /// スケールに入れる数字を生成
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<int> TextGuideEnumeration()
        {
            // The two ends come from the constants, but the inner steps of 10 are fixed values.
            yield return MIN_GRAPH_THRESH;
            yield return -70;
            yield return -60;
            yield return -50;
            yield return -40;
            yield return -30;
            yield return -20;
            yield return -10;
            yield return 0;
            yield return 10;
            yield return MAX_GRAPH_THRESH;
        }
    }
}
