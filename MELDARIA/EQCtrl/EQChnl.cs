/*
 * Represents one channel on an EQ graph window, owning the handles for the channel's EQ points and
 * a Path child of the window that shows its response curve. The curve is sampled from the
 * channel's current FqQuals through the window's point mapping. It is rebuilt when that FqQuals
 * raises PropertyChanged, when the bypass binding updates, or on a resize. Because the channel can
 * swap its FqQuals object, every Update re-checks which instance is watched. Detach undoes that
 * hookup and detaches the point handles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// One channel on a GraphWnd: its response curve (a Path in the window) and the handles of its
    /// EQ points. The curve is drawn again whenever the channel's FqQuals reports a change.
    /// </summary>
    public class EQChnl : FrameworkElement
    {
        protected GraphWnd m_gwnd;
        protected EQChnlObj m_eqChnlObject;
        protected Path m_pathGraph;
        protected PathGeometry m_pgGraph;
        /// <summary>
        /// Point handles in the channel's EQPointList order; filled by Setup and emptied by Detach.
        /// </summary>
        protected LinkedList<EQPoint> m_lstEQPoint;
        /// <summary>
        /// The FqQuals instance whose PropertyChanged is hooked, kept so the handler is removed
        /// from exactly that instance when the channel replaces it.
        /// </summary>
        private FqQuals m_fqQualsWatched;

        public EQChnl(GraphWnd newWnd, EQChnlObj eqChnlObject)
        {
            try
            {
                m_gwnd = newWnd;
                m_eqChnlObject = eqChnlObject;
                m_lstEQPoint = new LinkedList<EQPoint>();
                m_pgGraph = new PathGeometry();

                // The curve Path is not created here; until CreateGraphPath runs, Update only
                // builds the geometry, and SetFocus and the hidden-line handler do nothing.
                Setup(eqChnlObject);
                WatchFqQuals();
                // TargetUpdated fires only for bindings on this element that set
                // NotifyOnTargetUpdated.
                TargetUpdated += new EventHandler<DataTransferEventArgs>(EQChnl_TargetUpdated);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw;
            }
        }

        #region Properties

        public EQChnlObj ChnlObject
        {
            get { return m_eqChnlObject; }
        }

        public Path GraphPath
        {
            get { return m_pathGraph; }
        }

        /// <summary>Bound from a GraphLineInfo: the line is drawn without its EQ.</summary>
        public bool IsLineBypass
        {
            get { return (bool)GetValue(GraphLineInfo.IsLineBypassProperty); }
        }

        #endregion

        #region Virtual methods

        /// <summary>Creates a handle for every EQ point of the channel.</summary>
        public virtual void Setup(EQChnlObj eqChnlObject)
        {
            foreach (EQPointObj eqPointObj in eqChnlObject.EQPointList)
            {
                m_lstEQPoint.AddLast(new EQPoint(this, eqPointObj));
            }
        }

        public virtual int GetEQPointNum()
        {
            return m_lstEQPoint.Count;
        }

        public virtual EQPoint GetEQPoint(int nIndex)
        {
            // ElementAt walks the linked list from the start, and an index outside 0..count-1
            // throws.
            return m_lstEQPoint.ElementAt(nIndex);
        }

        public virtual Color GetColor()
        {
            return EQSettings.GetInstance().GetColor(m_eqChnlObject.Channel);
        }

        /// <summary>Inserts the curve into the window's children at nBaseOffset and draws it.</summary>
        public virtual void CreateGraphPath(int nBaseOffset)
        {
            m_pathGraph = new Path();
            m_pathGraph.Stroke = new SolidColorBrush(GetColor());
            m_pathGraph.StrokeThickness = 1.0;
            // Not hit-testable, so mouse input passes through the curve to elements beneath it.
            m_pathGraph.IsHitTestVisible = false;
            // The insert position sets drawing order: children at lower indexes are drawn beneath
            // it.
            m_gwnd.Children.Insert(nBaseOffset, m_pathGraph);
            Update();
        }

        public virtual void SetFocus(bool bFocus)
        {
            if (m_pathGraph != null)
            {
                m_pathGraph.StrokeThickness = bFocus ? 2.0 : 1.0;
            }
        }

        public virtual double GetYPos(double dFreq, GraphWnd gwnd)
        {
            // Returns the response amplitude at the frequency, or 0.0 while the channel has no
            // FqQuals.
            if (m_eqChnlObject.FqQuals != null)
            {
                return m_eqChnlObject.FqQuals.GetAmplitude(dFreq);
            }
            return 0.0;
        }

        public virtual Point[] GetGraphCurve(Func<double, double, Point> dlgGetGraphPoint)
        {
            if (m_eqChnlObject.FqQuals != null)
            {
                return m_eqChnlObject.FqQuals.GetAmplitudeCurve(dlgGetGraphPoint, true);
            }
            return null;
        }

        /// <summary>Draws the curve again from the channel's response.</summary>
        public virtual void Update()
        {
            // Re-checked on every redraw because the channel may now hold a different FqQuals than
            // last time.
            WatchFqQuals();

            PathGeometry pg = new PathGeometry();
            Point[] aryPoint = GetGraphCurve(m_gwnd.GetGraphPoint);
            if (aryPoint != null && aryPoint.Length > 0)
            {
                PathFigure figure = new PathFigure();
                figure.StartPoint = aryPoint[0];
                // The first point starts the figure and the rest become one open, unfilled
                // polyline; a null or empty curve leaves an empty geometry, which clears the drawn
                // line.
                figure.Segments.Add(new PolyLineSegment(aryPoint.Skip(1), true));
                figure.IsClosed = false;
                figure.IsFilled = false;
                pg.Figures.Add(figure);
            }
            m_pgGraph = pg;
            // Before CreateGraphPath there is no Path, so the geometry is only kept.
            if (m_pathGraph != null)
            {
                m_pathGraph.Data = m_pgGraph;
            }
        }

        #endregion

        public LinkedList<EQPoint> GetEQPointList()
        {
            return m_lstEQPoint;
        }

        public void ChangeGraphSize()
        {
            Update();
        }

        public void SetMinMaxFreq()
        {
            m_eqChnlObject.SetMinMaxFreq();
        }

        public FREQGAIN GetCenterFreqGain(bool bOnLine)
        {
            return m_eqChnlObject.GetCenterFreqGain(bOnLine);
        }

        public void UpdateCalibration(double dLevel, double dTime)
        {
            m_eqChnlObject.UpdateCalibration(dLevel, dTime);
        }

        public void Detach()
        {
            if (m_fqQualsWatched != null)
            {
                m_fqQualsWatched.PropertyChanged -= FqQuals_PropertyChanged;
                m_fqQualsWatched = null;
            }
            // Each handle detaches itself before the list is cleared.
            foreach (EQPoint eqPoint in m_lstEQPoint)
            {
                eqPoint.Detach();
            }
            m_lstEQPoint.Clear();
        }

        /// <summary>A hidden line hides its curve; a bypassed line is drawn again without its EQ.</summary>
        private void EQChnl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                if (e.Property == GraphLineInfo.IsLineHiddenProperty)
                {
                    if (m_pathGraph != null)
                    {
                        // True hides the curve with Hidden, which keeps its layout space, rather
                        // than Collapsed.
                        m_pathGraph.Visibility = (bool)GetValue(GraphLineInfo.IsLineHiddenProperty) ? Visibility.Hidden : Visibility.Visible;
                    }
                }
                else if (e.Property == GraphLineInfo.IsLineBypassProperty)
                {
                    // A bypass change redraws the whole curve from the current response.
                    Update();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>Follows the channel's current FqQuals, which Close and a total channel replace.</summary>
        private void WatchFqQuals()
        {
            if (m_fqQualsWatched != m_eqChnlObject.FqQuals)
            {
                if (m_fqQualsWatched != null)
                {
                    m_fqQualsWatched.PropertyChanged -= FqQuals_PropertyChanged;
                }
                m_fqQualsWatched = m_eqChnlObject.FqQuals;
                if (m_fqQualsWatched != null)
                {
                    m_fqQualsWatched.PropertyChanged += FqQuals_PropertyChanged;
                }
            }
        }

        private void FqQuals_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // FqQuals may raise its change off the UI thread; then the redraw is queued on the
                // window's dispatcher instead of running directly.
                if (m_gwnd.Dispatcher.CheckAccess())
                {
                    Update();
                }
                else
                {
                    m_gwnd.Dispatcher.BeginInvoke(new Action(Update));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a failed redraw does not propagate into whoever
                // raised the change.
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
