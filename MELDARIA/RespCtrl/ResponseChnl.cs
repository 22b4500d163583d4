/*
 * Draws one EQ channel's response as a WPF path showing amplitude, phase or group delay, selected
 * by SetMode. CreateGraphPath builds the path and inserts it into the graph window, and it must
 * run before SetFocus, which changes that path's stroke and stacking. GetYPos and GetGraphCurve
 * both switch on the same stored mode and read the channel object's FqQuals. When FqQuals is
 * missing, they return 0.0 and null.
 */
using System;
using System.Windows.Media;

using Point = System.Windows.Point;
using System.Windows;
using System.Windows.Shapes;

using System.Windows.Controls;

using Microsoft.Win32;

using System.IO;

using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    public class ResponseChnl : EQChnl
    {
        /// <summary>
        /// Selects which response the channel reports. It is written only by SetMode and read by
        /// GetYPos and GetGraphCurve.
        /// </summary>
        protected GraphTypeMode m_type;

        public ResponseChnl(GraphWnd newWnd, EQChnlObj eqChnlObject)
            :base(newWnd, eqChnlObject)
        {
        }

        /// <summary>
        /// The insert index decides where the line sits among the window's existing children, and
        /// so its draw order. An index larger than the child count makes Insert throw.
        /// </summary>
        public override void CreateGraphPath(int nBaseOffset)
        {
            m_pathGraph = new System.Windows.Shapes.Path();
            m_pathGraph.Stroke = new SolidColorBrush(GetColor());
            m_pathGraph.StrokeThickness = 1.0;
            m_pathGraph.IsHitTestVisible = true;
            m_pathGraph.Focusable = true;

            m_gwnd.Children.Insert(nBaseOffset, m_pathGraph);
        }

        public override void SetFocus(bool bFocus)
        {
            if (bFocus == true)
            {
                m_pathGraph.StrokeThickness = 3.0;
                // Raises the focused line above the other children. Unfocusing restores only the
                // thickness, so the raised Z-index stays.
                Panel.SetZIndex(m_pathGraph, m_gwnd.Children.Count - 1);
            }
            else
            {
                m_pathGraph.StrokeThickness = 1.0;
            }
        }

        public bool StrokeContains(Point hitPoint)
        {
            // The 13-unit pen widens the tested stroke, so a click a few pixels off the drawn line
            // still counts as a hit.
            return m_pgGraph.StrokeContains(new Pen(Brushes.Black, 13.0), hitPoint);
        }

        public override double GetYPos(double dFreq, GraphWnd gwnd)
        {
            if (m_eqChnlObject.FqQuals != null)
            {
                switch (m_type)
                {
                    case GraphTypeMode.Amplitude:
                        return m_eqChnlObject.FqQuals.GetAmplitude(dFreq);

                    case GraphTypeMode.Phase:
                        return m_eqChnlObject.FqQuals.GetPhase(dFreq);

                    case GraphTypeMode.GroupDelay:
                        return m_eqChnlObject.FqQuals.GetDelay(dFreq);
                }
            }
            
            return 0.0;
        }

        public void SetMode(GraphTypeMode type, GraphWnd gwnd)
        {
            m_type = type;
        }

        public override System.Windows.Point[] GetGraphCurve(Func<double, double, Point> dlgGetGraphPoint)
        {
            if (m_eqChnlObject.FqQuals != null)
            {
                switch (m_type)
                {
                    case GraphTypeMode.Amplitude:
                        // The second argument is true when the line is not bypassed.
                        return m_eqChnlObject.FqQuals.GetAmplitudeCurve(dlgGetGraphPoint, !IsLineBypass);

                    case GraphTypeMode.Phase:
                        return m_eqChnlObject.FqQuals.GetPhaseCurve(dlgGetGraphPoint, !IsLineBypass);

                    case GraphTypeMode.GroupDelay:
                        return m_eqChnlObject.FqQuals.GetDelayCurve(dlgGetGraphPoint, !IsLineBypass);
                }
            }

            return null;
        }
    }
}
