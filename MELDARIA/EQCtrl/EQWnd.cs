/*
 * Hosts one equalizer channel's graph and its draggable points, tracks which point is active, and
 * turns point editing on or off from a protection level bound to a box. The constructor wires
 * drag, mouse and focus handlers, registers the channel through Setup so its points collect in
 * m_lstEQPoint, then creates the graph paths and inserts the points after them in Children.
 * Pressing or dragging a point shows a trace line and releasing hides it; a focused point becomes
 * active and is moved to the end of Children. Detach, also reached through Dispose, empties
 * Children and both lists and sets the lists to null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using System.Collections.Generic;
using System.Linq;

using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.EQCtrl
{
    public class EQWnd : GraphWnd, IActiveEQObject, IDisposable
    {
        #region Fields (static)
        #endregion

        #region Fields (non-static)
        /// <summary>
        /// Channels registered through Setup; set to null by Detach, which the later loops check
        /// for.
        /// </summary>
        protected List<EQChnl> m_lstEQChnl;
        /// <summary>
        /// Points of all registered channels in Setup order; SetFocus and BindActiveEQObject search
        /// it, and OnProtectionLevelChanged applies the edit flag to each entry.
        /// </summary>
        protected LinkedList<EQPoint> m_lstEQPoint;
        /// <summary>
        /// Point that currently has its focus look on; SetActivePoint compares against it so
        /// repeated calls with the same point do nothing.
        /// </summary>
        protected EQPoint m_eqCurPoint;
        #endregion

        #region Constructors
        public EQWnd(EQChnlObj eqChnlData)
        {
            try
            {
                //--- DragDrop
                this.AllowDrop = true;
                this.Drop += new DragEventHandler(this.EQWnd_Drop);
                this.DragEnter += new DragEventHandler(this.EQWnd_DragEnter);
                this.DragOver += new DragEventHandler(this.EQWnd_DragOver);

                // Lets a binding update of ActivePoint reach EQWnd_TargetUpdated, which moves the
                // visual focus to the matching point.
                this.TargetUpdated += new EventHandler<DataTransferEventArgs>(EQWnd_TargetUpdated);
                //--- Mouse Event
                this.MouseLeftButtonDown += new MouseButtonEventHandler(EQPointMouseLeftButtonDown);
                this.MouseMove += new MouseEventHandler(EQPointMouseMove);
                this.MouseLeftButtonUp += new MouseButtonEventHandler(EQPointMouseLeftButtonUp);
                // 增加EQPoint的OnGotFocus
                this.GotFocus += new RoutedEventHandler(this.EQPointGotFocus);

                m_lstEQChnl = new List<EQChnl>();
                m_lstEQPoint = new LinkedList<EQPoint>();
                if (null != eqChnlData)
                {
                    this.Setup(new EQChnl(this, eqChnlData));

                    // Read after Setup and before any path exists, so each CreateGraphPath call
                    // receives this same starting index.
                    int nIndex = this.Children.Count;
                    foreach (EQChnl eqChnl in m_lstEQChnl)
                    {
                        eqChnl.CreateGraphPath(nIndex);
                    }
                    // Re-read after the paths are added so the points go after them in Children.
                    // Inserting each at one fixed index reverses their order: with A then B at
                    // count 2, A goes to 2, then B goes to 2 and pushes A to 3.
                    nIndex = this.Children.Count;
                    foreach (EQPoint eqPoint in m_lstEQPoint)
                    {
                        this.Children.Insert(nIndex, eqPoint);
                    }
                    // Editing starts enabled for every point; a later change of ProtectionLevel
                    // re-evaluates it through OnProtectionLevelChanged.
                    foreach (EQPoint eqPoint in m_lstEQPoint)
                    {
                        eqPoint.EnableEdit(true);
                    }

                    // 將該 EQWnd 綁定到相對應的 Box
                    switch (eqChnlData.ChArea)
                    {
                        // Input channels bind to the input filter box and Output channels to the
                        // NCM filter box; any other area leaves ProtectionLevel unbound.
                        case CHAREA.Input:
                            SetBinding(
                                ProtectionLevelProperty,
                                BoxProtectionManager.CreateBinding(
                                    eqChnlData.UnitID,
                                    eqChnlData.ChArea,
                                    eqChnlData.Channel,
                                    Convert.ToInt32(InputBoxOrder.IN_FILTER)
                                )
                            );
                            break;
                        case CHAREA.Output:
                            SetBinding(
                                ProtectionLevelProperty,
                                BoxProtectionManager.CreateBinding(
                                    eqChnlData.UnitID,
                                    eqChnlData.ChArea,
                                    eqChnlData.Channel,
                                    Convert.ToInt32(OutBoxOrder.NCM_FILTER)
                                )
                            );
                            break;
                    }
                }
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
                throw;
            }
        }
        #endregion

        #region Properties (static)
        #endregion

        #region Properties (non-static)
        /// <summary>
        /// Stored in the dependency property owned by ActiveEQObject; SetActivePoint and
        /// BindActiveEQObject write it, and a binding update of it calls back into SetFocus.
        /// </summary>
        public EQPointObj ActivePoint
        {
            get { return this.GetValue(ActiveEQObject.ActivePointProperty) as EQPointObj; }
            set { this.SetValue(ActiveEQObject.ActivePointProperty, value); }
        }

        /// <summary>
        /// Private registration; each change runs the static OnProtectionLevelChanged, which
        /// re-applies the edit flag to all points.
        /// </summary>
        private static readonly DependencyProperty ProtectionLevelProperty = DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel), typeof(EQWnd), new FrameworkPropertyMetadata(OnProtectionLevelChanged));
        public virtual ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        }
        #endregion

        #region MouseEvents and DragDropEvents
        protected virtual void EQPointMouseLeftButtonDown(object sender, MouseButtonEventArgs arg)
        {
            try
            {
                // Only a press that starts on an EQPoint shows a trace line; presses on the
                // background or on paths are ignored.
                EQPoint eqPoint = arg.OriginalSource as EQPoint;
                if (null != eqPoint)
                {
                    // Bit mask for ShowTraceLine: 1 when frequency is selectable, 2 when gain is
                    // selectable, so a point with both gives 3 and a gain-only point gives 2.
                    int nDefine = 0;
                    nDefine |= eqPoint.EQObject.IsSelectableFreq() ? 1 : 0;
                    nDefine |= eqPoint.EQObject.IsSelectableGain() ? 2 : 0;
                    this.ShowTraceLine(eqPoint.Freq, eqPoint.Gain, nDefine);
                }
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
            }
        }
        protected virtual void EQPointMouseMove(object sender, MouseEventArgs arg)
        {
            try
            {
                EQPoint eqPoint = arg.OriginalSource as EQPoint;
                if (null != eqPoint)
                {
                    // The trace line follows a point only while it holds mouse capture, that is,
                    // while it is being dragged.
                    if (eqPoint.IsMouseCaptured)
                    {
                        int nDefine = 0;
                        nDefine |= eqPoint.EQObject.IsSelectableFreq() ? 1 : 0;
                        nDefine |= eqPoint.EQObject.IsSelectableGain() ? 2 : 0;
                        this.ShowTraceLine(eqPoint.Freq, eqPoint.Gain, nDefine);
                    }
                }
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
            }
        }
        protected void EQPointMouseLeftButtonUp(object sender, MouseButtonEventArgs arg)
        {
            try
            {
                // Hides on any left-button release, whatever the source.
                this.HideTraceLine();
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
            }
        }
        protected void EQPointGotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // GotFocus is routed, so a focused EQPoint child reaches this handler; focus on
                // any other element is ignored.
                EQPoint eqPoint = e.OriginalSource as EQPoint;
                if (null != eqPoint)
                {
                    this.SetActivePoint(eqPoint);
                }
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
            }
        }
        protected virtual void EQWnd_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Copy is offered only when the dragged data carries an EQPointObj; all other data
                // is refused and the event is marked handled either way.
                if (e.Data.GetData(typeof(EQPointObj)) != null)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
            }
        }
        protected virtual void EQWnd_Drop(object sender, DragEventArgs e)
        {
            try
            {
                EQPointObj eqPoint = e.Data.GetData(typeof(EQPointObj)) as EQPointObj;
                if (null != eqPoint)
                {
                    // The dropped object's filter kind and its SetFilterType callback feed the
                    // menu; it is opened at once and then cleared from ContextMenu so the window
                    // holds no context menu afterwards.
                    this.ContextMenu = new FilterTypeMenu(eqPoint.FilterKind, eqPoint.SetFilterType);
                    this.ContextMenu.IsOpen = true;
                    this.ContextMenu = null;
                }
                e.Handled = true;
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
            }
        }
        protected virtual void EQWnd_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Same acceptance test as EQWnd_DragEnter, repeated on every move so the cursor
                // effect stays consistent.
                if (e.Data.GetData(typeof(EQPointObj)) != null)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
            catch (Exception ee)
            {
                LoggingHelper.ErrorLog(ee);
            }
        }
        #endregion

        #region EventHandlers
        private void EQWnd_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Only updates of ActivePoint are handled; updates of other bound properties pass
            // through unchanged.
            if (e.Property.Name == "ActivePoint")
            {
                this.SetFocus(ActivePoint);
            }
        }

        /// <summary>
        /// Static property callback; forwards to the instance method when the owner is an EQWnd.
        /// </summary>
        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                EQWnd eqWnd = d as EQWnd;
                if ( null != eqWnd)
                {
                    eqWnd.OnProtectionLevelChanged();
                }
            }
            catch (Exception ee) {
                LoggingHelper.ErrorLog(ee);
            }
        }
        #endregion

        #region Methods (static)
        #endregion

        #region Methods (non-static)
        public void Dispose()
        {
            Detach();
        }

        public virtual void Detach()
        {
            // Only the TargetUpdated subscription is removed; the drag, mouse and focus handlers
            // stay attached.
            this.TargetUpdated -= new EventHandler<DataTransferEventArgs>(EQWnd_TargetUpdated);

            Children.Clear();
            if (null != m_lstEQChnl)
            {
                foreach (EQChnl eqChnl in m_lstEQChnl)
                {
                    eqChnl.Detach();
                }
                // After this, Update, CalcRectHandle and OnProtectionLevelChanged skip their loops
                // because they check the lists for null.
                m_lstEQChnl.Clear();
                m_lstEQChnl = null;
            }
            if (null != m_lstEQPoint)
            {
                m_lstEQPoint.Clear();
                m_lstEQPoint = null;
            }
            m_eqCurPoint = null;
        }

        #region SetupEQChnl
        protected void Setup(EQChnl eqChnl)
        {
            // A channel is added once, but its points are appended on every call, so calling Setup
            // twice with the same channel lists its points twice.
            if (!m_lstEQChnl.Contains(eqChnl))
            {
                m_lstEQChnl.Add(eqChnl);
            }
            LinkedList<EQPoint> lstEQPoints = eqChnl.GetEQPointList();
            foreach (EQPoint eqPoint in lstEQPoints)
            {
                m_lstEQPoint.AddLast(eqPoint);
            }
        }
        #endregion

        public void Update()
        {
            if (null != m_lstEQChnl)
            {
                foreach (EQChnl eqChnl in m_lstEQChnl)
                {
                    eqChnl.Update();
                }
            }
        }

        public virtual void SetActivePoint(EQPoint eqPoint)
        {
            // Same point again means no change; null clears the active point and the focus look of
            // the previous one.
            if (m_eqCurPoint != eqPoint)
            {
                if (null != m_eqCurPoint)
                {
                    m_eqCurPoint.SetFocus(false);
                }
                m_eqCurPoint = eqPoint;
                if (null != eqPoint)
                {
                    eqPoint.SetFocus(true);

                    // Removing and re-adding moves the point to the end of Children so it draws
                    // above its siblings.
                    Children.Remove(eqPoint);
                    Children.Add(eqPoint);

                    ActivePoint = eqPoint.GetObject();
                }
                else
                {
                    ActivePoint = null;
                }
            }
        }

        /// <summary>
        /// Yields child indices from last to first, so with 3 children it gives 2, 1, 0.
        /// </summary>
        private IEnumerable<int> ChildrenBottomToTop()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
                yield return i;
        }

        /// <summary>
        /// Picks the last EQPoint in Children other than the old one and gives it keyboard focus,
        /// which through EQPointGotFocus makes it active; with no other point nothing happens.
        /// </summary>
        public virtual void SetNonactivePoint(EQPoint eqOldPoint)
        {
            EQPoint eqActivePoint = null;

            foreach (int i in ChildrenBottomToTop())
            {                
                EQPoint nextEQPoint = this.GetVisualChild(i) as EQPoint;
                if (nextEQPoint != null && nextEQPoint != eqOldPoint)
                {
                    eqActivePoint = nextEQPoint;
                    break;
                }
            }

            if (eqActivePoint != null)
            {
                eqActivePoint.Focus();
            }
        }

        public virtual void SetFocus(EQPointObj eqObject)
        {
            // Matches with == on the point objects and stops at the first hit; an object no point
            // holds leaves the active point unchanged.
            foreach (EQPoint eqPoint in m_lstEQPoint)
            {
                if (eqPoint.GetObject() == eqObject)
                {
                    SetActivePoint(eqPoint);
                    break;
                }
            }
        }

        public override void SetRect(Rect rect)
        {
            // The base rect is set first so point rectangles and graph sizes are computed from the
            // new bounds before Update redraws each channel.
            base.SetRect(rect);
            CalcRectHandle();

            if (null != m_lstEQChnl)
            {
                foreach (EQChnl eqChnl in m_lstEQChnl)
                {
                    eqChnl.ChangeGraphSize();
                }
            }
            Update();
        }

        public virtual void CalcRectHandle()
        {
            if (null != m_lstEQPoint)
            {
                foreach (EQPoint eqPoint in m_lstEQPoint)
                {
                    eqPoint.CalcRect();
                }
            }
        }

        public bool IsEnableEdit()
        {
            // Editing is allowed when the window's level is at or below the logged-on user level,
            // so equal levels allow it.
            if (ProtectionLevel <= DataDynamic.UserLogonLevel)
            {
                return true;
            }
            return false;
        }

        public void BindActiveEQObject(ActiveEQObject eqObject)
        {
            // After binding, the first point's object becomes active if nothing is active yet and
            // at least one point exists.
            eqObject.Bind(this);
            if (ActivePoint == null && m_lstEQPoint.Count > 0)
            {
                ActivePoint = m_lstEQPoint.First.Value.EQObject;
            }
        }

        protected void OnProtectionLevelChanged()
        {
            // Computed once and applied to every point so all points share the same editable
            // state.
            bool isEnableEdit = IsEnableEdit();
            if(null != m_lstEQPoint)
            {
                foreach (EQPoint ahPoint in m_lstEQPoint)
                {
                    ahPoint.EnableEdit(isEnableEdit);
                }
            }
        }

        #endregion
    }
}
