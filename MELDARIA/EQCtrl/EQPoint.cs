using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Handle of one EQ point on a GraphWnd. It shows the point object's frequency and gain, moves
    /// when the object's EQValue changes, and while dragged writes the new frequency and gain back
    /// to the object. Subclasses drive up to two objects (m_aryEQObject) and pick their own images.
    /// </summary>
    public class EQPoint : Image
    {
        public static readonly DependencyProperty EQValueProperty =
            DependencyProperty.Register("EQValue", typeof(uint), typeof(EQPoint));

        /// <summary>Index 0 is the focused image, index 1 the others.</summary>
        private static readonly EQBitmap[] m_aryDefaultBmp = {
            new EQBitmap(CreatePointImage(Brushes.Red, 5.5), null),
            new EQBitmap(CreatePointImage(Brushes.White, 4.5), null)
        };

        protected EQChnl m_eqChnl;
        protected EQPointObj[] m_aryEQObject;
        /// <summary>
        /// 0: not dragging, 1: moving the point, 2: changing Q (subclasses add their own modes).
        /// </summary>
        protected int m_nDragMode;
        protected Point m_ptPrev;
        protected Point m_ptBegin;

        public EQPoint(EQChnl eqChnl, EQPointObj eqObject)
        {
            try
            {
                m_eqChnl = eqChnl;
                m_aryEQObject = new EQPointObj[2];
                m_aryEQObject[0] = eqObject;
                m_nDragMode = 0;
                Focusable = true;
                Stretch = Stretch.None;

                Binding b = new Binding("EQValue");
                b.Source = eqObject;
                b.NotifyOnTargetUpdated = true;
                this.SetBinding(EQValueProperty, b);
                this.TargetUpdated += new EventHandler<DataTransferEventArgs>(EQPoint_TargetUpdated);

                EQBitmapChange(false);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private static ImageSource CreatePointImage(Brush brushFill, double dRadius)
        {
            GeometryDrawing drawing = new GeometryDrawing(brushFill, new Pen(Brushes.Black, 1.0),
                new EllipseGeometry(new Point(5.5, 5.5), dRadius, dRadius));
            DrawingImage image = new DrawingImage(drawing);
            image.Freeze();
            return image;
        }

        #region Properties

        public EQChnl eqChnl
        {
            get { return m_eqChnl; }
        }

        public EQPointObj EQObject
        {
            get { return m_aryEQObject[0]; }
        }

        public double Freq
        {
            get { return EQObject.Freq; }
        }

        public double Gain
        {
            get { return EQObject.Gain; }
        }

        /// <summary>True while the point has the focus of its window.</summary>
        public bool IsActive { get; private set; }

        #endregion

        public EQPointObj GetObject()
        {
            return m_aryEQObject[0];
        }

        public EQPointObj GetObject(int nIndex)
        {
            return m_aryEQObject[nIndex];
        }

        public void EnableEdit(bool bEnable)
        {
            foreach (EQPointObj eqObject in m_aryEQObject)
            {
                if (eqObject != null)
                {
                    eqObject.EnableEdit(bEnable);
                }
            }
        }

        public void SetFocus(bool bFocus)
        {
            IsActive = bFocus;
            EQBitmapChange(bFocus);
        }

        public void Detach()
        {
            this.TargetUpdated -= new EventHandler<DataTransferEventArgs>(EQPoint_TargetUpdated);
            BindingOperations.ClearAllBindings(this);
        }

        private void EQPoint_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                if (e.Property == EQValueProperty)
                {
                    Update();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region Virtual methods

        public virtual void Update()
        {
            CalcRect();
        }

        /// <summary>
        /// Centres the image on the point's frequency and gain; outside the graph, or for an
        /// object that is not shown, the point is hidden.
        /// </summary>
        public virtual void CalcRect()
        {
            GraphWnd graphWnd = Parent as GraphWnd;
            if (graphWnd == null || EQObject == null || Source == null)
            {
                return;
            }
            Point pt = graphWnd.GetGraphPoint(Freq, Gain);
            double dHalfWidth = Source.Width / 2;
            double dHalfHeight = Source.Height / 2;
            if (EQObject.IsVisible() && EQObject.IsFocusEnabled() &&
                pt.X >= 0 && pt.X <= graphWnd.ActualWidth && pt.Y >= 0 && pt.Y <= graphWnd.ActualHeight)
            {
                Canvas.SetLeft(this, pt.X - dHalfWidth);
                Canvas.SetTop(this, pt.Y - dHalfHeight);
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Hidden;
            }
        }

        public virtual bool SetFreqGain(double dFreq, double dGain)
        {
            return EQObject.SetFreqGain(dFreq, dGain);
        }

        /// <summary>
        /// Moves the point to a position of its window: only the coordinates that the object lets
        /// the user select change.
        /// </summary>
        public virtual bool SetPos(Point ptNew)
        {
            GraphWnd graphWnd = Parent as GraphWnd;
            if (graphWnd == null)
            {
                return false;
            }
            double dFreq = 0;
            double dGain = 0;
            graphWnd.GetPos(ref dFreq, ref dGain, ptNew);
            if (!EQObject.IsSelectableFreq())
            {
                dFreq = Freq;
            }
            if (!EQObject.IsSelectableGain())
            {
                dGain = Gain;
            }
            bool bResult = SetFreqGain(dFreq, dGain);
            CalcRect();
            return bResult;
        }

        /// <summary>Moves only the frequency, to the one at x position nXPos of the window.</summary>
        public virtual bool SetXPos(int nXPos)
        {
            GraphWnd graphWnd = Parent as GraphWnd;
            if (graphWnd == null)
            {
                return false;
            }
            double dFreq = 0;
            double dGain = 0;
            graphWnd.GetPos(ref dFreq, ref dGain, new Point(nXPos, graphWnd.GetGraphPoint(Freq, Gain).Y));
            bool bResult = SetFreqGain(dFreq, Gain);
            CalcRect();
            return bResult;
        }

        protected virtual int GetImageIndex(bool bFocus)
        {
            return bFocus ? 0 : 1;
        }

        protected virtual void EQBitmapChange(bool bFocus)
        {
            EQBitmap bmp = m_aryDefaultBmp[GetImageIndex(bFocus)];
            Source = bmp.Source;
            Clip = bmp.Clip;
            CalcRect();
        }

        #endregion

        #region Mouse

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            if (EQObject != null && EQObject.IsEnableEdit())
            {
                // A double click switches the band on or off.
                if (e.ClickCount == 2)
                {
                    EQObject.SetFilterOnOff(!EQObject.IsFilterOn);
                    return;
                }
                // With Shift held, dragging changes Q instead of moving the point.
                m_nDragMode = (Keyboard.Modifiers == ModifierKeys.Shift && EQObject.IsSelectableQ()) ? 2 : 1;
                Canvas canvas = Parent as Canvas;
                if (canvas != null)
                {
                    m_ptPrev = e.GetPosition(canvas);
                }
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Canvas canvas = Parent as Canvas;
            if (m_nDragMode == 1 && IsMouseCaptured && canvas != null)
            {
                SetPos(e.GetPosition(canvas));
            }
            else if (m_nDragMode == 2 && IsMouseCaptured && canvas != null)
            {
                DragQ(EQObject, e.GetPosition(canvas));
            }
        }

        /// <summary>
        /// Dragging up raises the Q index one step per pixel. For example, previous Y 100 and
        /// current Y 95 give +5. When Gain is below zero the direction is reversed. The reference Y
        /// moves only when the new index is accepted, so a rejected step is retried with the larger
        /// offset on the next move.
        /// </summary>
        protected void DragQ(EQPointObj objQ, Point ptCur)
        {
            int nDeltaQ = Convert.ToInt32(m_ptPrev.Y - ptCur.Y);
            if (Gain < 0)
                nDeltaQ *= -1;
            if (objQ.SetQIndex(objQ.GetQIndex() + nDeltaQ))
                m_ptPrev.Y = ptCur.Y;
        }

        /// <summary>
        /// A right press drags the point's object; dropped on its EQ window, it opens the menu of
        /// filter types there.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            if (EQObject != null && EQObject.IsEnableEdit())
            {
                e.Handled = true;
                DragDrop.DoDragDrop(this, new DataObject(typeof(EQPointObj), EQObject), DragDropEffects.Copy);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            m_nDragMode = 0;
        }

        #endregion
    }
}
