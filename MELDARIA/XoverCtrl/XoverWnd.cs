/*
 * Draws several crossover channels on one graph and places a CrossPoint wherever one channel's
 * high-pass curve crosses another's low-pass curve, with one marker for each ordered pair of
 * distinct channels. Setup creates the channels and the n*(n-1) markers, after which the
 * constructor adds paths and points to Children. Dragging a marker raises CrossPointPosChanged;
 * its handler moves the low-pass or high-pass point while keeping their frequency ratio, then
 * recalculates that pair's marker. XoverPosChanged recalculates every marker and re-lays out the
 * graph. The marker array and the channel list must agree, because GetCrossPointOrder and
 * GetHPFLPFIndex map between a channel pair and an array slot.
 */
using System;
using System.Windows;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;


namespace MELDARIA.XoverCtrl
{


    public class XoverWnd : EQWnd, IActiveEQChnlObject
    {
        #region Routed Event

        public static readonly RoutedEvent XoverPosChangedEvent = EventManager.RegisterRoutedEvent("XoverPosChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XoverWnd));
        public static readonly RoutedEvent CrossPointPosChangedEvent = EventManager.RegisterRoutedEvent("CrossPointPosChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XoverWnd));

        public event RoutedEventHandler XoverPosChanged
        {
            add { AddHandler(XoverPosChangedEvent, value); }
            remove { RemoveHandler(XoverPosChangedEvent, value); }
        }

        public event RoutedEventHandler CrossPointPosChanged
        {
            add { AddHandler(CrossPointPosChangedEvent, value); }
            remove { RemoveHandler(CrossPointPosChangedEvent, value); }
        }

        #endregion

        #region Properties
        #region DependencyPropertys
        /// <summary>
        /// Backing store for the overridden ProtectionLevel; its change callback forwards to the
        /// instance OnProtectionLevelChanged.
        /// </summary>
        private static readonly DependencyProperty XoverProtectionLevelProperty = DependencyProperty.Register("XoverProtectionLevel", typeof(ProtectionLevel), typeof(XoverWnd), new FrameworkPropertyMetadata(OnProtectionLevelChanged));

        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The callback is static, so the instance is recovered from the sender; any other
                // type is ignored.
                XoverWnd wnd = d as XoverWnd;
                if (wnd != null)
                    wnd.OnProtectionLevelChanged();
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        public override ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(XoverProtectionLevelProperty); }
            set { SetValue(XoverProtectionLevelProperty, value); }
        }
        #endregion
        #region Activex Attributes
        public EQChnlObj ActiveEQChnl
        {
            get { return GetValue(ActiveEQChnlObject.ActiveEQChnlProperty) as EQChnlObj; }
            set { SetValue(ActiveEQChnlObject.ActiveEQChnlProperty, value); }
        }

        public EQPointObj ActivePoint2
        {
            get { return GetValue(ActiveXoverObject.ActivePoint2Property) as EQPointObj; }
            set { SetValue(ActiveXoverObject.ActivePoint2Property, value); }
        }

        public EQPointObj ActiveData2
        {
            get { return m_eqCurPoint.GetObject(1); }
        }
        #endregion
        #endregion
        /// <summary>
        /// Slot k holds the marker for the channel pair that GetHPFLPFIndex gives for k; null after
        /// Detach.
        /// </summary>
        protected EQPoint[] m_aryCrossPoint;

        public XoverWnd(System.Collections.Generic.List<XoverChnlObj> lstEQChnlData) : base(null)
        {
            try
            {
                AllowDrop = false;
                XoverPosChanged += new RoutedEventHandler(XoverWnd_XoverPosChanged);
                CrossPointPosChanged += new RoutedEventHandler(XoverWnd_CrossPointPosChanged);
                TargetUpdated += new EventHandler<DataTransferEventArgs>(XoverWnd_TargetUpdated);
                if (lstEQChnlData != null)
                {
                    Setup(lstEQChnlData);
                    // Counted after Setup, so the paths receive the number of children present at
                    // that point.
                    int nStart = Children.Count;
                    foreach (EQChnl eqChnl in m_lstEQChnl)
                        eqChnl.CreateGraphPath(nStart);
                    // Recounted after the paths are added, so every point goes after them;
                    // inserting each one at the same index reverses the list's order, which puts
                    // the cross points, added last, ahead of the channel points.
                    nStart = Children.Count;
                    foreach (EQPoint eqPoint in m_lstEQPoint)
                        Children.Insert(nStart, eqPoint);
                    foreach (EQPoint eqPoint in m_lstEQPoint)
                        eqPoint.EnableEdit(true);
                    // Binds ProtectionLevel to the box protection state for the channel's unit and
                    // output channel at the OutBoxOrder.CMB_XOVER1 position.
                    foreach (XoverChnlObj eqChnlObj in lstEQChnlData)
                        SetBinding(XoverProtectionLevelProperty, BoxProtectionManager.CreateBinding(eqChnlObj.UnitID, CHAREA.Output, (uint)(eqChnlObj.Channel), Convert.ToInt32(OutBoxOrder.CMB_XOVER1)));
                }
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
                throw exception;
            }
        }

        private void XoverWnd_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Only ActivePoint updates move the focus; other bound properties are ignored.
                if (e.Property.Name == "ActivePoint")
                    SetFocus(ActivePoint);
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        private void XoverWnd_XoverPosChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Markers are recalculated before CalcRectHandle, so their rectangles use the new
                // frequency and gain.
                CalcCrossPoint();
                CalcRectHandle();
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        private void XoverWnd_CrossPointPosChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CrossPoint crossPoint = e.Source as CrossPoint;
                // CrossPoint raises the event with its offset as the source, so the offset arrives
                // as OriginalSource while Source is the marker.
                Point ptPos = (Point)e.OriginalSource;
                int nHPFIndex = 0;
                int nLPFIndex = 0;
                // Maps the marker back to its channel pair; with 3 channels, slot 3 gives HPF
                // channel 1 and LPF channel 2.
                GetHPFLPFIndex(ref nHPFIndex, ref nLPFIndex, GetCrossPointIndex(crossPoint));
                XoverChnl chnlLPF = m_lstEQChnl[nLPFIndex] as XoverChnl;
                XoverChnl chnlHPF = m_lstEQChnl[nHPFIndex] as XoverChnl;
                // If either channel is not an XoverChnl, or lacks the needed filter point, the
                // drag is ignored.
                if (chnlLPF == null || chnlHPF == null)
                    return;
                EQPoint pointLPF = chnlLPF.LPF;
                EQPoint pointHPF = chnlHPF.HPF;
                if (pointLPF == null || pointHPF == null)
                    return;

                FREQGAIN freqGain = new FREQGAIN();
                freqGain.dFreq = crossPoint.Freq;
                freqGain.dGain = crossPoint.Gain;

                Point ptGraph;
                double dFreqLPF = pointLPF.Freq;
                double dFreqHPF = pointHPF.Freq;
                // Ratio of the pair's HPF to LPF frequency, kept fixed while dragging: with LPF
                // 1000 and HPF 2000 it is 2, so moving the LPF to 800 sets the HPF to 1600.
                double dFreqType = dFreqHPF / dFreqLPF;

                // Only the horizontal offset is used. A negative offset moves the LPF point and
                // the HPF follows, a positive one moves the HPF point and the LPF follows, and
                // zero moves nothing.
                if (ptPos.X < 0)
                {
                    ptGraph = GetGraphPoint(dFreqLPF, pointLPF.Gain);
                    ptGraph.X += ptPos.X;
                    pointLPF.SetXPos(Convert.ToInt32(ptGraph.X));
                    // pointLPF.Freq is read again after SetXPos, not taken from dFreqLPF.
                    if (pointHPF.GetObject().SetFreq(pointLPF.Freq * dFreqType))
                    {

                    }
                }
                else if (ptPos.X > 0)
                {
                    ptGraph = GetGraphPoint(dFreqHPF, pointHPF.Gain);
                    ptGraph.X += ptPos.X;
                    pointHPF.SetXPos(Convert.ToInt32(ptGraph.X));
                    pointLPF.GetObject().SetFreq(pointHPF.Freq / dFreqType);
                }

                // Only this pair's marker is recalculated here; the other markers are left as they
                // are.
                CalcCrossPoint(nHPFIndex, nLPFIndex);
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        public override void Detach()
        {
            // Cleared first, so any later CalcRectHandle skips the markers.
            m_aryCrossPoint = null;
            base.Detach();
        }

        private void Setup(System.Collections.Generic.List<XoverChnlObj> lstEQChnlData)
        {
            UnitIDType zone = 0;
            XoverChnl eqChnl;
            foreach (EQChnlObj eqChnlObj in lstEQChnlData)
            {
                // Channels without points get no XoverChnl and do not count toward the markers.
                if (eqChnlObj.EQPointNum > 0)
                {
                    eqChnl = new XoverChnl(this, eqChnlObj);
                    Setup(eqChnl);
                }
                // The markers' zone is the UnitID of the first point of the first channel that has
                // points and a non-zero UnitID; it stays 0 if there is none.
                if(zone == 0 && eqChnlObj.EQPointNum > 0)
                    zone = eqChnlObj.GetEQPoint(0).UnitID;
            }
            int channelCount = m_lstEQChnl.Count;
            // One marker per ordered pair of distinct channels: 3 channels give 3*2 = 6, and 0 or
            // 1 channel give none.
            int crossPointCount = channelCount * (channelCount - 1);
            m_aryCrossPoint = new CrossPoint[crossPointCount];
            for (int index = 0; index < crossPointCount; index++)
            {
                var eqPoint = new CrossPoint(new CrossPointObj(zone));
                m_lstEQPoint.AddLast(eqPoint);
                m_aryCrossPoint[index] = eqPoint;
            }
            GotFocus += new RoutedEventHandler(EQPointGotFocus);
            // Markers are placed before the handle layout, in the same order as in the
            // XoverPosChanged handler.
            CalcCrossPoint();
            CalcRectHandle();
        }
        #region ActiveEQChnlObject Methods
        public void BindActiveEQChnlObject(ActiveEQChnlObject eqChnlObject)
        {
            eqChnlObject.Bind(this);
        }
        #endregion
        public override void CalcRectHandle()
        {
            base.CalcRectHandle();

            // Markers are laid out after the base handles; a null array, as after Detach, is
            // skipped.
            if (m_aryCrossPoint != null)
                foreach (EQPoint eqPoint in m_aryCrossPoint)
                    if (eqPoint != null)
                        eqPoint.CalcRect();

            foreach (EQChnl eqChnl in m_lstEQChnl)
                eqChnl.SetMinMaxFreq();
        }

        protected void CalcCrossPoint()
        {
            int nOut = m_lstEQChnl.Count;
            // Visits every ordered pair once, n*(n-1) calls, matching the array size; (h,l) and
            // (l,h) are separate markers.
            for (int nHPFIndex = 0; nHPFIndex < nOut; nHPFIndex++)
                for (int nLPFIndex = 0; nLPFIndex < nOut; nLPFIndex++)
                    if (nLPFIndex != nHPFIndex)
                        CalcCrossPoint(nHPFIndex, nLPFIndex);

        }

        protected void CalcCrossPoint(int nHPFIndex, int nLPFIndex)
        {
            int nOrder = GetCrossPointOrder(nHPFIndex, nLPFIndex);
            FREQGAIN freqGain;
            // Each channel's center frequency is converted to a position in its own FqQuals table
            // before the crossing is searched.
            FqQuals fpHPF = m_lstEQChnl[nHPFIndex].ChnlObject.FqQuals;
            FqQuals fpLPF = m_lstEQChnl[nLPFIndex].ChnlObject.FqQuals;
            freqGain = m_lstEQChnl[nHPFIndex].GetCenterFreqGain(false);
            int nPosHPF = fpHPF.GetFreqPos(freqGain.dFreq);
            freqGain = m_lstEQChnl[nLPFIndex].GetCenterFreqGain(false);
            int nPosLPF = fpLPF.GetFreqPos(freqGain.dFreq);
            double dFreq = fpHPF.GetCrossFreq(fpLPF, nPosLPF, nPosHPF);
            // A negative result hides the marker as Hidden, which keeps its layout space;
            // otherwise its gain is read from the HPF curve at the crossing frequency.
            if (dFreq >= 0)
            {
                freqGain.dFreq = dFreq;
                freqGain.dGain = fpHPF.GetAmplitude(fpHPF.GetFreqPos(dFreq));
                m_aryCrossPoint[nOrder].SetFreqGain(freqGain.dFreq, freqGain.dGain);
                m_aryCrossPoint[nOrder].CalcRect();
                m_aryCrossPoint[nOrder].Visibility = Visibility.Visible;
            }
            else
                m_aryCrossPoint[nOrder].Visibility = Visibility.Hidden;
        }

        protected int GetCrossPointOrder(int nHPFIndex, int nLPFIndex)
        {
            // Slots are grouped by HPF index, n-1 per group, with the diagonal skipped: with 3
            // channels (0,1)=0, (0,2)=1, (1,0)=2, (1,2)=3, (2,0)=4, (2,1)=5.
            return nHPFIndex * (m_lstEQChnl.Count - 1) + (nHPFIndex < nLPFIndex ? nLPFIndex - 1 : nLPFIndex);
        }

        protected void GetHPFLPFIndex(ref int nHPFIndex, ref int nLPFIndex, int nOrder)
        {
            // Inverse of GetCrossPointOrder: the remainder is raised by one once it reaches the
            // HPF index, so slot 2 with 3 channels gives 2/2=1 and 2%2=0, hence (1,0).
            nHPFIndex = nOrder / (m_lstEQChnl.Count - 1);
            nLPFIndex = nOrder % (m_lstEQChnl.Count - 1);
            nLPFIndex = nHPFIndex > nLPFIndex ? nLPFIndex : nLPFIndex + 1;
        }

        protected int GetCrossPointIndex(EQPoint eqCrossPoint)
        {
            int nIndex = 0;

            // Returns -1 when the point is not in the marker array.
            foreach (EQPoint eqPoint in m_aryCrossPoint)
            {
                if (eqPoint == eqCrossPoint)
                    return nIndex;
                nIndex++;
            }
            return -1;
        }

        #region Override Methods
        public override void SetActivePoint(EQPoint eqPoint)
        {
            base.SetActivePoint(eqPoint);
            if (m_eqCurPoint != null)
            {
                // ActivePoint2 follows the current point's second object; the write is skipped
                // only when both are already null, and with no current point ActivePoint2 is
                // cleared.
                if (ActivePoint2 != null || m_eqCurPoint.GetObject(1) != null)
                        ActivePoint2 = m_eqCurPoint.GetObject(1);
            }
            else
                ActivePoint2 = null;
            // The point's channel, when it has one, becomes the active channel; otherwise
            // ActiveEQChnl keeps its value.
            if (eqPoint.eqChnl != null)
                ActiveEQChnl = eqPoint.eqChnl.ChnlObject;
        }

        #endregion
    }
}
