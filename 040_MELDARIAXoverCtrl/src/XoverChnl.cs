using System;
using System.Collections.Generic;
using MELDARIA.EQCtrl.Logic;
using System.Windows;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl;

namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// Graph channel for a crossover output, holding up to three handles: high-pass, low-pass and
    /// gain.
    /// </summary>
    public class XoverChnl : EQChnl
    {
        public XoverChnl(GraphWnd newWnd, EQChnlObj eqChnlObject)
            : base(newWnd, eqChnlObject)
        {
        }

        private XoverChnlObj XoverChnlObject
        {
            get { return m_eqChnlObject as XoverChnlObj; }
        }

        public XoverFlt HPF { get; private set; }

        public XoverFlt LPF { get; private set; }

        public XoverGain Gain { get; private set; }

        public override void Setup(EQChnlObj eqChnlObject)
        {
            XoverChnlObj xoverChnlObject = eqChnlObject as XoverChnlObj;
            // Each filter takes two point objects, one per filter stage; only the first decides
            // whether the handle is created.
            EQPointObj eqPointObject1 = xoverChnlObject.HPFObject[0];
            EQPointObj eqPointObject2 = xoverChnlObject.HPFObject[1];
            if (null != eqPointObject1)
            {
                HPF = new XoverHPF(this, eqPointObject1, eqPointObject2);
                // Handles are appended in the order HPF, LPF, Gain, so a missing object just
                // leaves its property null.
                m_lstEQPoint.AddLast(new LinkedListNode<EQPoint>(HPF));
            }

            EQPointObj eqPointObject3 = xoverChnlObject.LPFObject[0];
            EQPointObj eqPointObject4 = xoverChnlObject.LPFObject[1];
            if (null != eqPointObject3)
            {
                LPF = new XoverLPF(this, eqPointObject3, eqPointObject4);
                m_lstEQPoint.AddLast(new LinkedListNode<EQPoint>(LPF));
            }

            EQPointObj eqPointObject5 = xoverChnlObject.Gain;
            if (null != eqPointObject5)
            {
                Gain = new XoverGain(this, eqPointObject5);
                m_lstEQPoint.AddLast(new LinkedListNode<EQPoint>(Gain));
            }
        }

        /// <summary>
        /// Places the gain handle midway between the two cutoffs on a log-frequency scale, using
        /// the graph limits for a missing filter.
        /// </summary>
        public Point GetGainPos()
        {
            EQPointObj eqPointObj1 = this.XoverChnlObject.HPFObject[0];
            EQPointObj eqPointObj2 = this.XoverChnlObject.LPFObject[0];

            double frequence1 = null != eqPointObj1 ? eqPointObj1.Freq : CONSTVALUE.g_dFreqMin;
            double frequency2 = null != eqPointObj2 ? eqPointObj2.Freq : CONSTVALUE.g_dFreqMax;

            // Geometric mean: cutoffs of 100 Hz and 10000 Hz put the handle at 1000 Hz.
            double frequence = Math.Sqrt(frequence1 * frequency2);
            // Assumes the gain object exists; without one this throws.
            double gain = this.XoverChnlObject.Gain.Gain;
            return this.m_gwnd.GetGraphPoint(frequence, gain);
        }
    }
}
