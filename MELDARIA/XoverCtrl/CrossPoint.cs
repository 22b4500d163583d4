/*
 * Draws a crossover marker and turns a left-button drag on it into a bubbling CrossPointPosChanged
 * event that carries the pointer offset; the enclosing XoverWnd does the actual moving. While the
 * drag mode is 1, OnMouseLeftButtonDown records the press position and each OnMouseMove measures
 * from it, so a press must come before moves give meaningful offsets. Focus chooses between two
 * shared bitmaps. Leaving the marker while it is focused asks the parent EQWnd to deactivate it.
 */
using System.Windows;
using System.Windows.Input;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.XoverCtrl.Properties;

namespace MELDARIA.XoverCtrl
{
    public class CrossPoint : EQPoint
    {
        #region Bitmaps

        /// <summary>
        /// Shared by every CrossPoint and built with the same EQMask: entry 0 is shown while
        /// focused, entry 1 otherwise.
        /// </summary>
        private static readonly EQBitmap[] m_aryEQBmp = { new EQBitmap(MELDARIA.XoverCtrl.Properties.Resources.SmallPoint_Horz, MELDARIA.XoverCtrl.Properties.Resources.EQMask), 
                                                            new EQBitmap(MELDARIA.XoverCtrl.Properties.Resources.HiddenPoint, MELDARIA.XoverCtrl.Properties.Resources.EQMask)
                                                        };
        #endregion

        #region Member
        /// <summary>
        /// Pointer offset from the press position; the same field is overwritten on each move and
        /// sent with the event.
        /// </summary>
        protected Point m_ptMove;
        #endregion

        public CrossPoint(EQPointObj eqObject): base(null, eqObject)
        {
            try
            {
                Visibility = Visibility.Visible;
                MouseLeave +=new MouseEventHandler(CrossPoint_MouseLeave);
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        private void CrossPoint_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Only a focused marker is deactivated, and only when its direct Parent is an
                // EQWnd; otherwise nothing happens.
                if (IsFocused)
                {
                    EQWnd eqWnd = Parent as EQWnd;
                    if (eqWnd != null)
                        eqWnd.SetNonactivePoint(this);
                }
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                base.OnMouseLeftButtonDown(e);
                if (m_nDragMode == 1)
                    m_ptPrev = e.GetPosition(this);
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (m_nDragMode == 1)
                {
                    Point ptCurr = e.GetPosition(this);
                    // The offset is measured from the press point, not from the previous move: a
                    // press at (5,5) and a move to (12,3) give (7,-2).
                    m_ptMove.X = ptCurr.X - m_ptPrev.X;
                    m_ptMove.Y = ptCurr.Y - m_ptPrev.Y;
                    // The offset is passed as the args' source, so XoverWnd's handler reads the
                    // marker from Source and the offset from OriginalSource.
                    RaiseEvent(new RoutedEventArgs(XoverWnd.CrossPointPosChangedEvent, m_ptMove));
                }
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        protected override void EQBitmapChange(bool bFocus)
        {
            if (bFocus)
            {
                Source = m_aryEQBmp[0].Source;
                Clip = m_aryEQBmp[0].Clip;
            }
            else
            {
                Source = m_aryEQBmp[1].Source;
                Clip = m_aryEQBmp[1].Clip;
            }
        }

        /// <summary>
        /// Recomputes only the placement rectangle; frequency and gain are set from outside by
        /// XoverWnd.CalcCrossPoint.
        /// </summary>
        public override void Update()
        {
            CalcRect();
        }
    }

}
