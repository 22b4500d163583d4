/*
 * Vertical canvas meter that stacks green, yellow and red level bars and an orange gain-reduction
 * bar inside a white-outlined frame. The stack panel is rotated 180 degrees, so the bars appear in
 * reverse of the order they were added: green at the bottom, then yellow, red, and reduction on
 * top. Subclasses supply the heights. DrawLevelMeter and DrawReductionMeter set the rectangles'
 * heights, GetReductionMeterHeight scales a reduction value by MeterLengthUnit, and the virtual
 * GetLevelMeterHeight splits a level into the three colours. Its base version returns zeros.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// ゲインリダクション＆入出力レベル用のメータです。
    /// </summary>
    public class DynamicsMeter : Canvas
    {
        /// <summary>
        /// Width taken off the stack panel. With the left offset of 2, the bars end 1 pixel short
        /// of the right edge of the frame.
        /// </summary>
        public const int MARGIN_METER_RED = 3;

        public enum INOUTMODE
        {
            IN = 0,
            OUT = 1
        }

        /// <summary>
        /// Pixel heights of the three level bars. The bars are stacked, so their sum is the visible
        /// level.
        /// </summary>
        public struct LevelMeterGYRHeight
        {
            public double dGreenHeight, dYellowHeight, dRedHeight;
        }

        private StackPanel m_panelStack;
        private Rectangle m_rcBack;
        private Rectangle m_rcLevelGreen, m_rcLevelYellow, m_rcLevelRed, m_rcReduction;

        public DynamicsMeter()
        {
            try
            {
                m_panelStack = new StackPanel();
                m_panelStack.Orientation = System.Windows.Controls.Orientation.Vertical;
                Children.Add(m_panelStack);
                RotateTransform trans = new RotateTransform();
                trans.CenterX = 0.5;
                trans.CenterY = 0.5;
                trans.Angle = 180;
                m_panelStack.LayoutTransform = trans;

                m_rcLevelGreen = new Rectangle();
                // FindResource runs before the meter has a parent, so these brush keys must
                // resolve from application or theme resources. A missing key throws, and the catch
                // logs and rethrows it.
                m_rcLevelGreen.Fill = this.FindResource("LevelMeterBackground_NormalGreen") as Brush;
                m_rcLevelYellow = new Rectangle();
                m_rcLevelYellow.Fill = this.FindResource("LevelMeterBackground_LevelYellow") as Brush;
                m_rcLevelRed = new Rectangle();
                m_rcLevelRed.Fill = this.FindResource("LevelMeterBackground_PeakRed") as Brush;
                m_rcReduction = new Rectangle();
                m_rcReduction.Fill = this.FindResource("LevelMeterBackground_CompOrange") as Brush;
                m_panelStack.Children.Add(m_rcLevelGreen);
                m_panelStack.Children.Add(m_rcLevelYellow);
                m_panelStack.Children.Add(m_rcLevelRed);
                m_panelStack.Children.Add(m_rcReduction);

                m_rcBack = new Rectangle();
                m_rcBack.Stroke = Brushes.WhiteSmoke;
                Children.Add(m_rcBack);
                SizeChanged += new SizeChangedEventHandler(DynamicsMeter_SizeChanged);
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        //パネル全体に表示されているメータ値の設定範囲
        public double MeterLengthUnit { get; set; }

        public INOUTMODE InOutMode { get; set; }

        private void DynamicsMeter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Follows the explicitly set Width and Height, not ActualWidth and ActualHeight.
                // Unlike in the constructor, errors here are only logged.
                this.m_rcBack.Width = Width;
                this.m_rcBack.Height = Height;
                Canvas.SetLeft(m_panelStack, 2);
                Canvas.SetTop(m_panelStack, 1);
                m_panelStack.Width = Width - MARGIN_METER_RED;
                m_panelStack.Height = Height - 1;
                m_rcLevelGreen.Width = m_panelStack.Width;
                m_rcLevelYellow.Width = m_panelStack.Width;
                m_rcLevelRed.Width = m_panelStack.Width;
                m_rcReduction.Width = m_panelStack.Width;
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// レベル量を画面に描画します
        /// </summary>
        protected void DrawLevelMeter(LevelMeterGYRHeight dGYRHeight)
        {
            m_rcLevelGreen.Height = dGYRHeight.dGreenHeight;
            m_rcLevelYellow.Height = dGYRHeight.dYellowHeight;
            m_rcLevelRed.Height = dGYRHeight.dRedHeight;
        }
        /// <summary>
        /// ゲインリダクション量を画面に描画します
        /// </summary>
        protected void DrawReductionMeter(double dHeight)
        {
            m_rcReduction.Height = dHeight;
        }

        /// <summary>
        /// 指定された数値から、Redの数値以下とRedの数値をそれぞれピクセルに変換して返します。
        /// </summary>
        /// <param name="nLevel"></param>
        /// <returns></returns>
        protected virtual LevelMeterGYRHeight GetLevelMeterHeight(int nLevel)
        {
            // Returning zeros means a meter whose subclass does not override this shows no level
            // bars.
            LevelMeterGYRHeight ret;

            ret.dGreenHeight = 0; ;
            ret.dYellowHeight = 0;
            ret.dRedHeight = 0;

            return ret;
        }

        /// <summary>
        /// 指定された数値に相当するゲインメータの量を返します。
        /// </summary>
        /// <param name="nReductionLevel"></param>
        protected double GetReductionMeterHeight(int nReductionLevel)
        {
            // The sign is dropped, so -6 and 6 give the same bar. With MeterLengthUnit 2.5, both
            // come to 15.
            return Math.Abs(nReductionLevel) * MeterLengthUnit;
        }
    }
}
