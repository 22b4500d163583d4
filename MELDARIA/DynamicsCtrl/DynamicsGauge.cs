/*
 * A Canvas that shows dB scale labels from -80 to 20 in steps of 10. The constructor creates one
 * label per value, and each size change repositions the labels according to ArrowMode. Horizontal
 * mode uses the canvas height and vertical mode uses its width. Positions come from GetGraphPoint,
 * which maps -80 to 20 on both axes linearly into a rectangle, with Y growing downward.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;

#endregion

namespace MELDARIA.DynamicsCtrl
{
	#region ダイナミクスゲージ用のCanvasクラス

	/// <summary>
	/// DynamicsGauge
	/// </summary>
	public class DynamicsGauge : Canvas
	{
        /// <summary>
        /// Read on each relayout, so a change takes effect at the next size change.
        /// </summary>
        public ARROWMODE ArrowMode { get; set; }


		#region インスタンス変数

		/// <summary>
		/// Holds the labels currently on the canvas so CreateLabel can remove them before adding
		/// new ones.
		/// </summary>
		Queue<DynamicsTextInd> m_texts;


		#endregion


		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DynamicsGauge()
		{
			try
			{
                m_texts = new Queue<DynamicsTextInd>();
                
				this.SizeChanged += new SizeChangedEventHandler( CompGauge_SizeChanged );

				// ラベル作成
				this.CreateLabel();
			}
			catch ( Exception e )
			{
                LoggingHelper.ErrorLog( e );
				throw e;
			}
		}
        #endregion

        #region イベントハンドラ

        private void CompGauge_SizeChanged( object sender, SizeChangedEventArgs e )
		{
            this.RayoutLabel();
		}

		#endregion

		#region 座標計算

        public Point GetGraphPoint( Double dX, Double dY )
        {
            // Uses fixed -80 to 20 ranges on both axes and a rectangle sized from Width and Height
            // rather than the actual rendered size.
            return GetGraphPoint( dX, dY, -80.0, 20.0, -80.0, 20.0, new Rect( 0.0, 0.0, this.Width, this.Height ) );
        }

		#endregion

        private static IEnumerable<int> TextGuideEnumeration()
        {
            yield return -80;
            yield return -70;
            yield return -60;
            yield return -50;
            yield return -40;
            yield return -30;
            yield return -20;
            yield return -10;
            yield return 0;
            yield return 10;
            yield return 20;
        }

        #region インスタンスメソッド

		/// <summary>
		/// ラベル作成
		/// </summary>
		void CreateLabel()
		{
			// Removes the old shapes from Children before clearing the queue, so a repeated call
			// leaves no stale labels.
			if ( this.m_texts != null )
			{
				// 表示されてるラベルは全部消す
				foreach ( DynamicsTextInd text in this.m_texts )
				{
					this.Children.Remove( text.Shape );
				}
				this.m_texts.Clear();
			}

			// Labels are added in ascending order, from -80 to 20.
			foreach ( int x in TextGuideEnumeration() )
			{
                DynamicsTextInd text = new DynamicsTextInd( x );
				this.Children.Add( text.Shape );
                this.m_texts.Enqueue( text );
			}
		}

		/// <summary>
		/// ラベル再配置
		/// </summary>
		protected void RayoutLabel()
		{
            foreach ( DynamicsTextInd text in this.m_texts )
            {
                    if( this.ArrowMode == ARROWMODE.HORIZONTAL )
                    {
                        // Horizontal mode passes the vertical extent 0 to ActualHeight; vertical
                        // mode passes the width reversed, from ActualWidth to 0.
                        text.RecalcHorz( new Range(0.0,this.ActualHeight), this.GetGraphPoint );
                    }
                    else
                    {
                        text.RecalcVert( new Range(this.ActualWidth,0.0), this.GetGraphPoint );
                    }
            }
		}

		#endregion



        /// <summary>
        /// Linear mapping in which the multiply and divide by 1000 cancel. Example: a 200x100
        /// rectangle at the origin, with both ranges -80 to 20. For X = -30, the rate is 200000 /
        /// 100 = 2000, and 2000 * (-30 + 80) / 1000 = 100. For Y = 0, the rate is 1000, and 1000 *
        /// (20 - 0) / 1000 = 20. The result is (100, 20).
        /// </summary>
        public static Point GetGraphPoint(Double dX, Double dY, Double dMinX, Double dMaxX, Double dMinY, Double dMaxY, Rect rcGraph)
        {
            Double dGraphWidth = rcGraph.Right - rcGraph.Left;
            Double dGraphHeight = rcGraph.Bottom - rcGraph.Top;

            // Y軸計算
            Double dCtrlMinY = dMaxY;
            // Y is measured down from dMaxY, so dMaxY lands on the top edge and dMinY on the
            // bottom edge.
            Double dGainYZoomRate = ( dGraphHeight * 1000 ) / ( dMaxY - dMinY );//縦倍率
            // X軸計算
            Double dGainXZoomRate = ( dGraphWidth * 1000 ) / ( dMaxX - dMinX );//横倍率
            Double dCtrlMinX = dMinX;
            // ポイント計算
            Double dValueX = dGainXZoomRate * ( dX - dCtrlMinX ) / 1000;//座標Xを出力倍率に合わせて計算
            Double dValueY = dGainYZoomRate * ( dCtrlMinY - dY ) / 1000;//座標Yを出力倍率に合わせて計算

            return new Point( dValueX + rcGraph.Left, dValueY + rcGraph.Top );
        }
	}
	#endregion
}
