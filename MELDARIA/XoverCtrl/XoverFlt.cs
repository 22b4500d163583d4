/// 
///	@file	XoverFlt.cs
///	@brief	Xover 濾波器點
/// 


using System;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.EQCtrl;
using MELDARIA.WPFHelper;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;


namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// A crossover point on the graph that drives two filter stage objects. Slot 0 is the first
    /// stage, handed to the base; slot 1 is the second stage. The filter kind, Q index and alpha
    /// index of both stages together decide which crossover kind the point shows and names.
    /// </summary>
    public class XoverFlt : EQPoint
    {
        #region Dependency Property
        /// <summary>
        /// Receives the second stage's EQValue through a binding, so a change on that object
        /// reaches this point as a TargetUpdated event.
        /// </summary>
        public static readonly DependencyProperty EQValue2Property =
            DependencyProperty.Register("EQValue2", typeof(int), typeof(DependencyObject));
        #endregion

        #region CNTR/DSTR
        public XoverFlt(EQChnl eqChnl, MELDARIA.EQCtrl.Logic.EQPointObj eqObject1, MELDARIA.EQCtrl.Logic.EQPointObj eqObject2)
            : base(eqChnl, eqObject1)
        {
            try
            {
                // Puts the second stage beside the first in the base array. SetFreqGain indexes
                // slot 1 directly, so the array needs at least two slots.
                m_aryEQObject[1] = eqObject2;
                Binding b = new Binding("EQValue");
                b.Source = eqObject2;
                // With NotifyOnTargetUpdated set, each change of eqObject2.EQValue raises
                // TargetUpdated on this element. XoverFlt_TargetUpdated picks these out by
                // property name.
                b.NotifyOnTargetUpdated = true;
                this.SetBinding(EQValue2Property, b);
                this.TargetUpdated += new EventHandler<DataTransferEventArgs>(XoverFlt_TargetUpdated);

                XoverFltObj pObj1 = eqObject1 as XoverFltObj;
                if (pObj1 != null)
                {
                    // Both stage objects get this point's callbacks, so either stage reports the
                    // combined type and name of the pair.
                    pObj1.m_dlgGetFilterType = GetXoverType;
                    pObj1.m_dlgGetFilterName = GetXoverName;
                    pObj1.m_dlgSetFreqGain = SetFreqGain;
                    pObj1.m_dlgIsSelectableQ = IsSelectableQ;                    
                }

                XoverFltObj pObj2 = eqObject2 as XoverFltObj;
                if (pObj2 != null)
                {
                    pObj2.m_dlgGetFilterType = GetXoverType;
                    pObj2.m_dlgGetFilterName = GetXoverName;
                    pObj2.m_dlgSetFreqGain = SetFreqGain;
                    // This is the only callback that differs between the stages. Stage 1's Q is
                    // selectable only for Xk24SQ, while stage 0's is selectable for any of the
                    // three Variable-Q kinds.
                    pObj2.m_dlgIsSelectableQ = IsSelectableQ2;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Property
        public int EQValue2
        {
            get { return (int)GetValue(EQValue2Property); }
            set { SetValue(EQValue2Property, value); }
        }
        #endregion

        #region TargetUpdated event
        void XoverFlt_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Only transfers into EQValue2, the second stage's value, trigger Update. Other
                // bound properties that notify on this element are ignored here.
                if (e.Property.Name == "EQValue2")
                {
                    Update();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Mouse Event
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                // A Q drag can start only when four things hold: the point is active, the mouse is
                // not already captured, GetObject(1) is not null, and its IsSelectableQ check
                // passes.
                if (!IsMouseCaptured && IsActive && GetObject(1) != null && GetObject(1).IsSelectableQ())
                {
                    m_ptBegin = e.GetPosition(this);
                    // Example: a click at X 30 inside the element enters drag mode 3 and captures
                    // the mouse. A click at X 10 leaves the mode unchanged, so if m_nDragMode is
                    // still 0 the base handler runs.
                    if (m_ptBegin.X >= 22)
                    {
                        m_nDragMode = 3;
                        if (Parent is Canvas)
                        {
                            // The start point is recorded in Canvas coordinates, the same space in
                            // which OnMouseMove reads the cursor.
                            m_ptPrev = e.GetPosition(Parent as Canvas);
                        }
                        e.Handled = true;
                        // Capturing keeps move events coming to this point during the drag, even
                        // when the cursor leaves its bounds.
                        CaptureMouse();
                        Focus();
                    }
                }
                if (m_nDragMode == 0)
                {
                    base.OnMouseLeftButtonDown(e);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                switch (m_nDragMode)
                {
                    // While captured, each move sends the second stage and the cursor position in
                    // the parent to DragQ. The parent must be a Canvas and also a GraphWnd;
                    // otherwise the move is still marked handled but does nothing.
                    case 3://XOVER_Q
                        if (IsMouseCaptured)
                        {
                            if (Parent is Canvas)
                            {
                                Point ptCur = e.GetPosition(Parent as Canvas);
                                e.Handled = true;
                                if (Parent is GraphWnd)
                                {
                                    DragQ(GetObject(1), ptCur);
                                }
                            }
                        }
                        break;
                    // Any mode other than 3 leaves movement to the base class.
                    default:
                        base.OnMouseMove(e);
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region XoverFlt Method (self-defined)

        public override void Update()
        {
            // Update does no layout of its own. It raises XoverWnd.XoverPosChangedEvent with this
            // point as the source, and repositioning is left to whatever handles that event.
            RaiseEvent(new RoutedEventArgs(XoverWnd.XoverPosChangedEvent, this));
        }


        /// <summary>
        /// 計算實際位置
        /// </summary>
        public override void CalcRect()
        {
            if (Parent is GraphWnd)
            {
                GraphWnd _parent = Parent as GraphWnd;
                // The Y position uses the channel's FqQuals amplitude at the first stage's
                // frequency, not a gain stored on the stage.
                double dGain = m_eqChnl.ChnlObject.FqQuals.GetAmplitude(EQObject.Freq);
                double dImageSize = 7;
                double dLeftBarWidth = 0;
                // When the point is active and its Q is selectable, the element is moved a further
                // 7 units left (dLeftBarWidth).
                if (IsActive && EQObject.IsSelectableQ())
                    dLeftBarWidth = 7;

                Point pt = _parent.GetGraphPoint(EQObject.Freq, dGain);
                // A position outside the parent is hidden rather than clamped. X may equal
                // ActualWidth, but Y must stay below ActualHeight. Example: pt (100, 50) gives Top
                // 43 and Left 93, or Left 86 when the left bar applies.
                if ((pt.X >= 0 && pt.X <= _parent.ActualWidth) && (pt.Y >= 0 && pt.Y < _parent.ActualHeight))
                {
                    Rect rectPoint = new Rect(pt.X - dImageSize, pt.Y - dImageSize, pt.X + dImageSize, pt.Y + dImageSize);
                    Canvas.SetTop(this, rectPoint.Top);
                    Canvas.SetLeft(this, rectPoint.Left - dLeftBarWidth);
                    Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// 計算對應的影像Index
        /// </summary>
        /// <param name="bFocus">影像是否有Focus</param>
        protected override int GetImageIndex(bool bFocus)
        {
            int iAry = 4;// hidden point
            // Unfocused points always use index 4. Focused points use 0 for Thru, 2 for 12 or 18
            // dB Variable-Q, 3 for 24 dB Variable-Q and 1 for every other kind.
            if (bFocus)
            {
                switch (GetXoverKind())
                {
                    case XOVERKIND.XkThru:
                        iAry = 0;//Thru
                        break;
                    case XOVERKIND.Xk12SQ:
                    case XOVERKIND.Xk18SQ:
                        iAry = 2;//HPF_1Q
                        break;
                    case XOVERKIND.Xk24SQ:
                        iAry = 3;//HPF_2Q
                        break;
                    default:
                        iAry = 1;//HPF
                        break;
                }
            }
            return iAry;
        }

        public int GetXoverType()
        {
            // The numeric kind value is the row index into tbTypeName and tbQandAlpha, so the
            // order of those tables must match the order of the enum.
            return Convert.ToInt32(GetXoverKind());
        }

        public XOVERKIND GetXoverKind()
        {
            FILTERKIND[] abFilterKinds = new FILTERKIND[2];
            Int32[] nQParams = new Int32[2];
            Int32[] nAlphParams = new Int32[2];
            // With no stage 0 the result is XkThru. A missing stage 1 is treated as a Thru stage
            // with Q 23 and alpha 0, which leads to the one-stage branch.
            if (m_aryEQObject != null && m_aryEQObject.Length > 0 && m_aryEQObject[0] != null)
            {
                abFilterKinds[0] = m_aryEQObject[0].FilterKind;
                nQParams[0] = m_aryEQObject[0].GetQIndex();
                nAlphParams[0] = m_aryEQObject[0].GetAlphaIndex();
                if (m_aryEQObject.Length > 1 && m_aryEQObject[1] != null)
                {
                    abFilterKinds[1] = m_aryEQObject[1].FilterKind;
                    nQParams[1] = m_aryEQObject[1].GetQIndex();
                    nAlphParams[1] = m_aryEQObject[1].GetAlphaIndex();
                }
                else
                {
                    abFilterKinds[1] = FILTERKIND.Thru;
                    nQParams[1] = 23;
                    nAlphParams[1] = 0;
                }

                if (abFilterKinds[1] == FILTERKIND.Thru)
                {
                    // One-stage kinds: stage 0 Thru gives XkThru, and alpha 1 gives Xk12SQ.
                    // Otherwise stage 0's Q index is compared in turn against the nQ1Index of the
                    // BS, BW and LR rows; the first match wins, and anything unmatched is Xk6.
                    if (abFilterKinds[0] == FILTERKIND.Thru)
                        return XOVERKIND.XkThru;
                    else if (nAlphParams[0] == 1)
                        return XOVERKIND.Xk12SQ;
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk12BS].nQ1Index)
                        return XOVERKIND.Xk12BS;
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk12BW].nQ1Index)
                        return XOVERKIND.Xk12BW;
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk12LR].nQ1Index)
                        return XOVERKIND.Xk12LR;
                    else
                        return XOVERKIND.Xk6;
                }
                else
                {
                    // Two-stage kinds: alpha 1 on both stages gives Xk24SQ, and alpha 1 on stage 0
                    // alone gives Xk18SQ. Otherwise stage 0's Q index picks a Bessel, Butterworth
                    // or LinkwitzRiley row, and a pair that matches none falls through to XkThru.
                    if (nAlphParams[0] == 1)
                    {
                        if (nAlphParams[1] == 1)
                            return XOVERKIND.Xk24SQ;
                        else
                            return XOVERKIND.Xk18SQ;
                    }
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk18BS].nQ1Index)
                        return XOVERKIND.Xk18BS;
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk18BW].nQ1Index)
                        return XOVERKIND.Xk18BW;
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk24BS].nQ1Index)
                        return XOVERKIND.Xk24BS;
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk24BW].nQ1Index)
                        return XOVERKIND.Xk24BW;
                    else if (nQParams[0] == tbQandAlpha[(int)XOVERKIND.Xk24LR].nQ1Index)
                        return XOVERKIND.Xk24LR;
                }
            }
            return XOVERKIND.XkThru;
        }

        /// <summary>
        /// Thirteen display names indexed by GetXoverType, so GetXoverName needs a kind value from
        /// 0 to 12.
        /// </summary>
        private static readonly string[] tbTypeName = { "Through",
                                                      "6 dB",
                                                      "12 dB Bessel",
                                                      "12 dB Butterworth",
                                                      "12 dB LinkwitzRiley",
                                                      "12 dB Variable-Q",
                                                      "18 dB Bessel",
                                                      "18 dB Butterworth",
                                                      "18 dB Variable-Q",
                                                      "24 dB Bessel",
                                                      "24 dB Butterworth",
                                                      "24 dB LinkwitzRiley",
                                                      "24 dB Variable-Q" };

        public string GetXoverName()
        {
            return tbTypeName[GetXoverType()];
        }

        /// <summary>
        /// Q and alpha indexes for one crossover kind: Q1 and A1 belong to stage 0, Q2 and A2 to
        /// stage 1.
        /// </summary>
        public struct QandAlpha
        {
            public Int32 nQ1Index;
            public Int32 nA1Index;
            public Int32 nQ2Index;
            public Int32 nA2Index;
            public QandAlpha(Int32 Q1, Int32 A1, Int32 Q2, Int32 A2)
            {
                nQ1Index = Q1;
                nA1Index = A1;
                nQ2Index = Q2;
                nA2Index = A2;
            }
        };

        /// <summary>
        /// Thirteen rows indexed by the same kind number as tbTypeName. GetXoverKind compares only
        /// nQ1Index, while SetXoverType in the HPF point writes all four values to the stages.
        /// </summary>
        protected static readonly QandAlpha[] tbQandAlpha = new QandAlpha[]{
        new QandAlpha(23, 0, 0, 0),
        new QandAlpha(23, 0, 0, 0),

        new QandAlpha(11, 2, 0, 0),
        new QandAlpha(17, 0, 0, 0),
        new QandAlpha(0, 0, 0, 0),
        new QandAlpha(0, 1, 0, 0),

        new QandAlpha(16, 3, 0, 5),
        new QandAlpha(23, 0, 0, 0),
        new QandAlpha(0, 1, 0, 0),

        new QandAlpha(5, 4, 20, 6),
        new QandAlpha(28, 0, 7, 0),
        new QandAlpha(17, 0, 17, 0),
        
        new QandAlpha(0, 1, 0, 1)
        };

        /// <summary>
        /// Sends the same frequency and gain to stage 1 and then to stage 0. Both are always tried,
        /// and the result is true if either stage accepts the values.
        /// </summary>
        public override bool SetFreqGain(double dFreq, double dGain)
        {
            bool bRT = false;
            XoverFltObj o = m_aryEQObject[1] as XoverFltObj;
            if (o != null)
                if (o.SetFreqGainData(dFreq, dGain))
                    bRT = true;

            XoverFltObj pz = m_aryEQObject[0] as XoverFltObj;
            if (pz != null)
                if (pz.SetFreqGainData(dFreq, dGain))
                    bRT = true;

            return bRT;
        }

        /// <summary>
        /// These are the three kinds that GetXoverKind derives from alpha index 1 on stage 0.
        /// </summary>
        public bool IsSelectableQ()
        {
            switch (GetXoverKind())
            {
                case XOVERKIND.Xk12SQ:
                case XOVERKIND.Xk18SQ:
                case XOVERKIND.Xk24SQ:
                    return true;
            }
            return false;
        }

        public bool IsSelectableQ2()
        {
            // Only the 24 dB Variable-Q row gives the second stage alpha 1, so only that kind lets
            // stage 1's Q be dragged.
            if (GetXoverKind() == XOVERKIND.Xk24SQ)
                return true;
            return false;
        }
        #endregion
    }
}
