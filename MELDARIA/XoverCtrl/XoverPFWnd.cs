/*
 * Shows one channel's crossover response in a graph window that accepts drops but does not edit
 * points: the mouse, drag-and-drop and activation hooks inherited from EQWnd are overridden with
 * empty bodies, so the base handling for them never runs. The constructor wraps the channel data
 * in a single XoverChnl, builds its graph paths, and listens to its own bubbling XoverPosChanged
 * event. Each position change then re-lays out handles, cross points and channel frequency limits
 * through CalcRectHandle. ActiveEQChnl and ActivePoint2 live in dependency properties owned by
 * ActiveEQChnlObject and ActiveXoverObject, which BindActiveEQChnlObject lets those objects bind
 * to.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;


namespace MELDARIA.XoverCtrl
{
    public class XoverPFWnd : EQWnd, IActiveEQChnlObject
    {
        #region Routed Event

        /// <summary>
        /// Registered with this class as owner, so it is a different RoutedEvent from XoverWnd's
        /// event of the same name.
        /// </summary>
        public static readonly RoutedEvent XoverPosChangedEvent = EventManager.RegisterRoutedEvent("XoverPosChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XoverPFWnd));

        public event RoutedEventHandler XoverPosChanged
        {
            add { AddHandler(XoverPosChangedEvent, value); }
            remove { RemoveHandler(XoverPosChangedEvent, value); }
        }

        #endregion

        #region Properties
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

        /// <summary>
        /// Second object held by the current point, read afresh on each get.
        /// </summary>
        public EQPointObj ActiveData2
        {
            get { return m_eqCurPoint.GetObject(1); }
        }
        #endregion
        #endregion

        protected EQPoint[] m_aryCrossPoint;
        /// <summary>
        /// With null data no channel is created and the window stays empty.
        /// </summary>
        public XoverPFWnd(EQChnlObj eqChnlData) : base(null)
        {
            try
            {
                AllowDrop = true;
                XoverPosChanged += new RoutedEventHandler(XoverWnd_XoverPosChanged);
                if (eqChnlData != null)
                {
                    Setup(eqChnlData);
                    // Counted after Setup, so CreateGraphPath receives the number of children
                    // already present.
                    int nStart = Children.Count;
                    foreach (EQChnl eqChnl in m_lstEQChnl)
                        eqChnl.CreateGraphPath(nStart);
                }
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
                // Logged and rethrown, so a window whose setup fails is not returned to the
                // caller.
                throw exception;
            }
        }

        private void XoverWnd_XoverPosChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CalcRectHandle();
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }
        #region Override Handler
        protected override void EQPointMouseLeftButtonDown(object sender, MouseButtonEventArgs arg)
        {

        }

        protected override void EQPointMouseMove(object sender, MouseEventArgs arg)
        {

        }

        protected override void EQWnd_DragEnter(object sender, DragEventArgs e)
        {
        }

        protected override void EQWnd_Drop(object sender, DragEventArgs e)
        {
        }

        protected override void EQWnd_DragOver(object sender, DragEventArgs e)
        {
        }
        #endregion

        private void Setup(EQChnlObj eqChnlData)
        {
            XoverChnl eqChnl = new XoverChnl(this, eqChnlData);
            Setup(eqChnl);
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

            // A null cross-point array or null entries are skipped before the channel frequency
            // limits are refreshed.
            if (m_aryCrossPoint != null)
                foreach (EQPoint eqPoint in m_aryCrossPoint)
                    if (eqPoint != null)
                        eqPoint.CalcRect();

            foreach (EQChnl eqChnl in m_lstEQChnl)
                eqChnl.SetMinMaxFreq();
        }

        #region Override Methods
        /// <summary>
        /// Empty, so selecting a point in this window changes no active point.
        /// </summary>
        public override void SetActivePoint(EQPoint eqPoint)
        {
        }

        public override void SetNonactivePoint(EQPoint eqOldPoint)
        {
        }
        #endregion
    }
}
