/*
 * Shows one graph line for each EQ channel, plus a combined line for the total channel, in
 * amplitude, phase or group-delay mode, and lets the user trace a line with the mouse. The
 * constructor builds a ResponseChnl for each channel, keeps the total channel's line as
 * m_synthChnl, and has each line create its graph path. Pressing on a line focuses it, and the
 * focus handler moves that channel to the front of m_lstEQChnl. While the mouse stays captured,
 * the trace follows that front channel, and two popups show the frequency and the Y value. Changes
 * to graph type, calibration or line bypass arrive through TargetUpdated and are passed to the
 * channels or to their filter collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace MELDARIA.RespCtrl
{
    public class ResponseWnd : GraphWnd, IActiveEQChnlObject, IGraphCalibration, IGraphLineInfo
    {
        /// <summary>
        /// Graph point of the current trace position. Both popup placement callbacks position their
        /// popups from it.
        /// </summary>
        private Point m_ptCurPos;
        private Popup m_ppFreq;
        /// <summary>
        /// Last nonzero popup size seen by FreqPopupPlacement, used when WPF asks for a placement
        /// with a zero size.
        /// </summary>
        private Size m_sizeFreqPopup;
        private Popup m_ppY;
        private Size m_sizeYPopup;

        /// <summary>
        /// Line for the total channel; BindGraphLineInfo matches a Channel 0 entry only to this
        /// line.
        /// </summary>
        private SynthesisChnl m_synthChnl;
        /// <summary>
        /// Order matters here: index 0 is the channel that MouseMove traces, and
        /// ResponseWnd_GotFocus moves the focused channel there.
        /// </summary>
        private List<ResponseChnl> m_lstEQChnl;

        /// <summary>
        /// Trace position in graph units; X is the frequency, and Y is the selected line's value at
        /// that frequency.
        /// </summary>
        private double m_dTraceX;
        private double m_dTraceY;

        public ResponseWnd(EQChnlObjCollection lstEQChnlData)
        {
            try
            {
                TargetUpdated += new EventHandler<DataTransferEventArgs>(ResponseWnd_TargetUpdated);

                MouseLeftButtonDown += new MouseButtonEventHandler(ResponseWnd_MouseLeftButtonDown);
                MouseMove += new MouseEventHandler(ResponseWnd_MouseMove);
                MouseLeftButtonUp += new MouseButtonEventHandler(ResponseWnd_MouseLeftButtonUp);
                GotFocus += new RoutedEventHandler(ResponseWnd_GotFocus);

                m_ppFreq = new Popup();
                m_ppFreq.PlacementTarget = this;
                // With custom placement, WPF calls FreqPopupPlacement to get the popup's offset
                // from this window.
                m_ppFreq.Placement = PlacementMode.Custom;
                m_ppFreq.CustomPopupPlacementCallback = FreqPopupPlacement;

                m_ppY = new Popup();
                m_ppY.PlacementTarget = this;
                m_ppY.Placement = PlacementMode.Custom;
                m_ppY.CustomPopupPlacementCallback = YPopupPlacement;

                // With a null collection, m_lstEQChnl stays null, so no lines are created and
                // BindGraphLineInfo and SetRect do nothing.
                if (lstEQChnlData != null)
                {
                    
                    Setup(lstEQChnlData);
                    // The child count is read once, so every channel receives the same number.
                    int nChild = Children.Count;
                    foreach (ResponseChnl eqChnl in m_lstEQChnl)
                        eqChnl.CreateGraphPath(nChild);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown, so a partly built window can still be shown.
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void Setup(EQChnlObjCollection lstEQChnlData)
        {
            try
            {
                m_lstEQChnl = new List<ResponseChnl>();
                ResponseChnl respChnl;
                foreach (EQChnlObj obj in lstEQChnlData)
                {
                    // Only ordinary channels get the bypass handler. The total channel becomes
                    // m_synthChnl; if the collection held more than one, the last one would win.
                    if (!obj.IsTotalChnl())
                    {
                        respChnl = new ResponseChnl(this, obj);
                        respChnl.TargetUpdated +=new EventHandler<DataTransferEventArgs>(respChnl_TargetUpdated);
                    }
                    else
                        respChnl = m_synthChnl = new SynthesisChnl(this, obj);
                    // The overload below skips a channel already in the list, so the same object
                    // is never added twice.
                    Setup(respChnl);
                    
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        protected void Setup(ResponseChnl eqChnl)
        {
            if (!m_lstEQChnl.Contains(eqChnl))
                m_lstEQChnl.Add(eqChnl);
        }

        public void BindActiveEQChnlObject(ActiveEQChnlObject eqChnlObject)
        {
            eqChnlObject.Bind(this);
        }

        /// <summary>
        /// Binds a line's hidden and bypass flags to its channel: the combined line for the total
        /// channel, otherwise the channel of the same number.
        /// </summary>
        public void BindGraphLineInfo(GraphLineInfo gli)
        {
            if (m_lstEQChnl == null)
                return;
            foreach (ResponseChnl respChnl in m_lstEQChnl)
            {
                bool bTotal = respChnl.ChnlObject.IsTotalChnl();
                // The total channel matches only as m_synthChnl with a Channel 0 entry, and an
                // ordinary channel matches by equal channel number. The break binds the entry to
                // the first match only.
                if ((bTotal && gli.Channel == 0 && respChnl == m_synthChnl) || (!bTotal && respChnl.ChnlObject.Channel == gli.Channel))
                {
                    gli.Bind(respChnl);
                    break;
                }
            }
        }

        public void BindGraphCalibration(GraphCalibration gci)
        {
            gci.Bind(this);
        }

        #region GraphWnd overrides...
        public override void SetRect(Rect rect)
        {
            // The base class updates the plot area first, then each channel re-sizes its path for
            // the new area.
            base.SetRect(rect);
            if (m_lstEQChnl != null)
            {
                foreach (EQChnl eqChnl in m_lstEQChnl)
                {
                    eqChnl.ChangeGraphSize();
                }
            }
        }

        #endregion

        #region Properties...
        /// <summary>
        /// These properties reuse dependency properties owned by GraphMinMax, ActiveEQChnlObject
        /// and GraphCalibration, so those helpers' Bind calls can target this window.
        /// ResponseWnd_TargetUpdated reacts to the graph-type and calibration ones.
        /// </summary>
        public GraphTypeMode GraphType
        {
            get { return (GraphTypeMode)GetValue(GraphMinMax.GraphTypeProperty); }
            set { SetValue(GraphMinMax.GraphTypeProperty, value); }
        }

        public EQChnlObj ActiveEQChnl
        {
            get { return GetValue(ActiveEQChnlObject.ActiveEQChnlProperty) as EQChnlObj; }
            set { SetValue(ActiveEQChnlObject.ActiveEQChnlProperty, value); }
        }

        public double CalibrationGain
        {
            get { return (double)GetValue(GraphCalibration.CalibrationGainProperty); }
            set { SetValue(GraphCalibration.CalibrationGainProperty, value); }
        }

        public double ReceiveDelay
        {
            get { return (double)GetValue(GraphCalibration.ReceiveDelayProperty); }
            set { SetValue(GraphCalibration.ReceiveDelayProperty, value); }
        }
        #endregion

        /// <summary>
        /// Builds the tip content: black text on a pale yellow background, in Verdana 10 with a
        /// 2-unit padding.
        /// </summary>
        private TextBlock CreateTipTextBlock(string sValue)
        {
            TextBlock tb = new TextBlock();
            tb.Text = sValue;
            tb.Background = new SolidColorBrush(Color.FromRgb(255, 255, 225));
            tb.Foreground = Brushes.Black;
            tb.FontFamily = new FontFamily("Verdana");
            tb.FontSize = 10;
            tb.Padding = new Thickness(2.0, 2.0, 2.0, 2.0);
            tb.Margin = new Thickness(1.0, 1.0, 1.0, 1.0);
            return tb;
        }

        private void DispFreqTip(double dFreq)
        {
            // A new child replaces the old one, and the popup keeps its open state.
            m_ppFreq.Child = CreateTipTextBlock(EQPointObj.GetFreqText(dFreq, true));
        }

        private void DispYTip(double dValue)
        {
            string sValue = string.Empty;
            // The text depends on the mode: for example, in Phase mode 12.34 shows as "12.3
            // (deg.)". Any mode not listed leaves the tip empty.
            switch (GraphType)
            {
                case GraphTypeMode.Amplitude:
                    sValue = EQPointObj.GetGainText(dValue, true);
                    break;
                case GraphTypeMode.Phase:
                    sValue = string.Format("{0:F1} (deg.)", dValue);
                    break;
                case GraphTypeMode.GroupDelay:
                    sValue = string.Format("{0:F1} (ms)", dValue);
                    break;
            }
            m_ppY.Child = CreateTipTextBlock(sValue);
        }

        private void ResponseWnd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ResponseChnl selectedRespChnl = null;
                // First tries an exact hit, where the clicked element is a channel's path. If none
                // matches, the fallback below tests whether the pointer lies on any line's stroke.
                foreach (EQChnl eqChnl in m_lstEQChnl)
                {
                    if (eqChnl.GraphPath == e.OriginalSource)
                    {
                        selectedRespChnl = eqChnl as ResponseChnl;
                        break;
                    }
                }
                if (selectedRespChnl == null)
                {
                    foreach (EQChnl eqChnl in m_lstEQChnl)
                    {
                        ResponseChnl respChnl = eqChnl as ResponseChnl;
                        if (respChnl != null)
                        {
                            if (respChnl.StrokeContains(e.GetPosition(this)))
                            {
                                selectedRespChnl = respChnl;
                                break;
                            }
                        }
                    }
                }
                
                if (selectedRespChnl != null)
                {
                    // Focusing the path raises GotFocus with the path as the source. That handler
                    // makes this channel active and moves it to index 0, which MouseMove follows.
                    selectedRespChnl.GraphPath.Focus();
                    // GetPos sets the trace X from the pointer, and Y is then replaced by the
                    // line's value at that X, so the marker sits on the curve rather than at the
                    // pointer.
                    GetPos(ref m_dTraceX, ref m_dTraceY, e.GetPosition(this));
                    m_dTraceY = selectedRespChnl.GetYPos(m_dTraceX, this);
                    ShowTraceLine(m_dTraceX, m_dTraceY, 3);
                    // Updated before the tips are shown, because the placement callbacks read
                    // m_ptCurPos.
                    m_ptCurPos = GetGraphPoint(m_dTraceX, m_dTraceY);
                    DispFreqTip(m_dTraceX);
                    DispYTip(m_dTraceY);

                    m_ppFreq.IsOpen = true;
                    m_ppY.IsOpen = true;

                    // Capturing keeps MouseMove and MouseLeftButtonUp coming to this window even
                    // when the pointer leaves it, and MouseMove traces only while captured.
                    if (!IsMouseCaptured)
                        CaptureMouse();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void ResponseWnd_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (IsMouseCaptured)
                {
                    // Follows the channel at the front of the list, which the press placed there
                    // through focus, instead of repeating the hit test.
                    ResponseChnl respChnl = m_lstEQChnl[0];
                    if (respChnl != null)
                    {
                        GetPos(ref m_dTraceX, ref m_dTraceY, e.GetPosition(this));

                        //check vertical pos
                        m_dTraceY = respChnl.GetYPos(m_dTraceX, this);

                        ShowTraceLine(m_dTraceX, m_dTraceY, 3);
                        m_ptCurPos = GetGraphPoint(m_dTraceX, m_dTraceY);
                        DispFreqTip(m_dTraceX);
                        DispYTip(m_dTraceY);
                    }
                }            
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void ResponseWnd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Releasing capture ends the drag, so later moves no longer trace until the next
                // press on a line.
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                    HideTraceLine();
                    m_ppFreq.IsOpen = false;
                    m_ppY.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void ResponseWnd_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ResponseChnl selectedRespChnl = null;
                // Every channel except the source of the focus event loses focus. If the source is
                // none of the paths, all lose focus and the order stays the same.
                foreach (ResponseChnl eqChnl in m_lstEQChnl)
                {
                    if(eqChnl.GraphPath == e.OriginalSource)
                    {
                        selectedRespChnl = eqChnl;
                    }
                    else
                        eqChnl.SetFocus(false);
                }
                if (selectedRespChnl != null)
                {
                    selectedRespChnl.SetFocus(true);
                    // The move to the front happens after the loop, so the list is not changed
                    // while it is being enumerated.
                    m_lstEQChnl.Remove(selectedRespChnl);
                    m_lstEQChnl.Insert(0, selectedRespChnl);
                    // Publishes the focused channel through ActiveEQChnlProperty, which
                    // BindActiveEQChnlObject connects to an ActiveEQChnlObject.
                    ActiveEQChnl = selectedRespChnl.ChnlObject;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        void respChnl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // A bypassed channel calls OnSubFqQuals on its filter collection, and a re-enabled
                // one calls OnAddFqQuals. A channel with no FqQuals is skipped.
                if (e.Property.Name == GraphLineInfo.IsLineBypassProperty.Name)
                {
                    ResponseChnl respChnl = sender as ResponseChnl;
                    if (respChnl != null && !respChnl.ChnlObject.IsTotalChnl())
                    {
                        FqQuals fqQuals = respChnl.ChnlObject.FqQuals;
                        if (fqQuals != null)
                        {
                            if (respChnl.IsLineBypass)
                                fqQuals.OnSubFqQuals(new EventArgs());
                            else
                                fqQuals.OnAddFqQuals(new EventArgs());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        void ResponseWnd_TargetUpdated(object sender, DataTransferEventArgs e)
        {
              try
            {
                // A change of graph type switches each line's mode and redraws it. A change to
                // either calibration value passes both current values, so each line always gets a
                // consistent pair.
                if (e.Property.Name == GraphMinMax.GraphTypeProperty.Name)
                {
                    foreach (ResponseChnl respChnl in m_lstEQChnl)
                    {
                        if (respChnl != null)
                        {
                            respChnl.SetMode(GraphType, this);
                            respChnl.Update();
                        }
                    }
                }
                else if (e.Property.Name == GraphCalibration.CalibrationGainProperty.Name)
                {
                    foreach (ResponseChnl respChnl in m_lstEQChnl)
                    {
                        respChnl.UpdateCalibration(CalibrationGain, ReceiveDelay);
                    }
                }
                else if (e.Property.Name == GraphCalibration.ReceiveDelayProperty.Name)
                {
                    foreach (ResponseChnl respChnl in m_lstEQChnl)
                    {
                        respChnl.UpdateCalibration(CalibrationGain, ReceiveDelay);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private CustomPopupPlacement[]
            FreqPopupPlacement(Size sizePopup, Size sizeTarget, Point offset)
        {
            // WPF can pass a zero size before the popup is measured. In that case the last stored
            // size is used; otherwise the new size is stored.
            if (sizePopup.Width == 0)
                sizePopup.Width = m_sizeFreqPopup.Width;
            else
                m_sizeFreqPopup.Width = sizePopup.Width;
            if (sizePopup.Height == 0)
                sizePopup.Height = m_sizeFreqPopup.Height;
            else
                m_sizeFreqPopup.Height = sizePopup.Height;

            // Centers the popup on the trace X, just above this window's top edge. For example,
            // width 60 and X 200 give x 170, and height 16 gives y -18.
            CustomPopupPlacement cpp = new CustomPopupPlacement(
                new Point(m_ptCurPos.X - sizePopup.Width / 2, -2.0 - sizePopup.Height), PopupPrimaryAxis.None);
            return new CustomPopupPlacement[] { cpp };
        }

        private CustomPopupPlacement[]
            YPopupPlacement(Size sizePopup, Size sizeTarget, Point offset)
        {
            if (sizePopup.Width == 0)
                sizePopup.Width = m_sizeYPopup.Width;
            else
                m_sizeYPopup.Width = sizePopup.Width;
            if (sizePopup.Height == 0)
                sizePopup.Height = m_sizeYPopup.Height;
            else
                m_sizeYPopup.Height = sizePopup.Height;

            // Places the popup just left of this window's left edge, centered vertically on the
            // trace Y. For example, width 50 gives x -52.
            CustomPopupPlacement cpp = new CustomPopupPlacement(
                new Point(-2.0 - sizePopup.Width, m_ptCurPos.Y - sizePopup.Height/ 2), PopupPrimaryAxis.None);
            return new CustomPopupPlacement[] { cpp };
        }
    }
}
