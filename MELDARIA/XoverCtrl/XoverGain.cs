using System.Windows;
using System.Windows.Controls;

using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// A draggable handle that moves only vertically: dragging it changes the gain of its EQ
    /// object, and its position is always recomputed from the crossover channel's gain position.
    /// </summary>
    public class XoverGain : EQPoint
    {
        #region constructor
        public XoverGain(EQChnl eqChnl, EQPointObj eqObject)
            : base(eqChnl, eqObject)
        {
        }
        #endregion

        #region public function
        /// <summary>
        /// Raises XoverPosChangedEvent with this point as its source, so handlers further up the
        /// element tree can react to the gain change.
        /// </summary>
        public override void Update()
        {
            RoutedEventArgs e = new RoutedEventArgs(XoverWnd.XoverPosChangedEvent, this);
            RaiseEvent(e);
        }

        public override bool SetXPos(int nXPos)
        {
            // 不允許設定X位置，也無法設定X位置
            return false;
        }

        /// <summary>
        /// The X part of ptNew is converted but ignored; only Y becomes the gain. For example, with
        /// a Y range of -20..20, a drag to 25 is clamped to 20.
        /// </summary>
        public override bool SetPos(Point ptNew)
        {
            // 取得、檢查EQ Info區的操作平面
            GraphWnd graphWnd = this.Parent as GraphWnd;
            if (graphWnd == null) return false;

            // 轉成實際座標
            double dXPos = 0;
            double dYPos = 0;
            graphWnd.GetPos(ref dXPos, ref dYPos, ptNew);

            // 增益最大值與最小值
            double dMin = 0;
            double dMax = 0;
            graphWnd.GetYRange(ref dMin, ref dMax);

            // 最頂或最底不動，只允許垂直拉動
            if (dYPos < dMin)
                dYPos = dMin;
            else if (dYPos > dMax)
                dYPos = dMax;

            // 設定此點位置
            bool bResult = EQObject.SetGain(dYPos);
            // Re-places the handle from the channel's stored gain rather than from ptNew, so it
            // follows the value actually accepted.
            CalcRect();

            return bResult;
        }

        /// <summary>
        /// Does nothing unless the parent is a GraphWnd and the channel is an XoverChnl. The radius
        /// always comes from the first bitmap, whatever image is shown.
        /// </summary>
        public override void CalcRect()
        {
            // 取得EQ Info區的操作平面
            GraphWnd graphWnd = this.Parent as GraphWnd;
            if (graphWnd != null)
            {
                // 取得XoverChnl
                XoverChnl xoverChnl = m_eqChnl as XoverChnl;
                if (xoverChnl != null)
                {
                    // 設定圓心半徑
                    double radius = (m_aryEQBmp[0].Source.Width - 1) / 2;

                    // 取得增益點的座標
                    Point ptTL = xoverChnl.GetGainPos();

                    // 判斷此點是否在EQ操作平面內，如果有才設定，並顯示此點
                    if ((ptTL.X >= 0 && ptTL.X <= graphWnd.ActualWidth) && (ptTL.Y >= 0 && ((ptTL.Y - radius) < graphWnd.ActualHeight)))
                    {
                        // Only Left and Top are used, which puts the image's centre on the gain
                        // point. With a bitmap width of 11, the radius is 5, so point (100, 50)
                        // gives left 95 and top 45.
                        Rect rect = new Rect(ptTL.X - radius, ptTL.Y - radius, ptTL.X + radius, ptTL.Y + radius);
                        Canvas.SetTop(this, rect.Top);
                        Canvas.SetLeft(this, rect.Left);
                        this.Visibility = Visibility.Visible;
                    }
                    else
                        // 設定成不顯示此點
                        this.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        #region override function
        /// <summary>
        /// Focused selects index 0 (the Gain image); unfocused selects index 1 (the small vertical
        /// point).
        /// </summary>
        protected override int GetImageIndex(bool bFocus)
        {
            int nindex = 1;
            if (bFocus == true)
                nindex = 0;
            return nindex;
        }

        protected override void EQBitmapChange(bool bFocus)
        {
            int iImageIndex = GetImageIndex(bFocus);
            base.Source = m_aryEQBmp[iImageIndex].Source;
            base.Clip = m_aryEQBmp[iImageIndex].Clip;
            CalcRect();
        }
        #endregion

        #region EQBitmap
        /// <summary>
        /// Shared by all instances, and its order must match the indices returned by GetImageIndex.
        /// </summary>
        private static readonly EQBitmap[] m_aryEQBmp = new EQBitmap[]
        {
            // 聚焦點
            new EQBitmap(Properties.Resources.Gain, Properties.Resources.EQMask),

            // 預設點
            new EQBitmap(Properties.Resources.SmallPoint_Vert, Properties.Resources.EQMask)
        };
        #endregion
    }
}
