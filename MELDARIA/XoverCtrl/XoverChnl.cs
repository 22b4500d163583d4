/*
 * Turns an EQ channel into a crossover channel with up to three draggable points: a high-pass
 * filter, a low-pass filter and a gain handle, each built from the channel's data object. Setup
 * wraps each data object that is present in a point and appends it to the inherited point list.
 * GetGainPos then places the gain handle between the two filter frequencies on the graph.
 */
using System;
using System.Collections.Generic;
using MELDARIA.EQCtrl.Logic;
using System.Windows;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl;

namespace MELDARIA.XoverCtrl
{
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

        /// <summary>
        /// Reads index 0 and 1 of each filter array, so both arrays need at least two entries. A
        /// filter is created only when its first object is non-null, and the second object is
        /// passed on as is. Points are appended in HPF, LPF, Gain order.
        /// </summary>
        public override void Setup(EQChnlObj eqChnlObject)
        {
            XoverChnlObj xoverChnlObject = eqChnlObject as XoverChnlObj;
            EQPointObj hpfObject1 = xoverChnlObject.HPFObject[0];
            EQPointObj hpfObject2 = xoverChnlObject.HPFObject[1];
            if (null != hpfObject1)
            {
                HPF = new XoverHPF(this, hpfObject1, hpfObject2);
                m_lstEQPoint.AddLast(new LinkedListNode<EQPoint>(HPF));
            }

            EQPointObj lpfObject1 = xoverChnlObject.LPFObject[0];
            EQPointObj lpfObject2 = xoverChnlObject.LPFObject[1];
            if (null != lpfObject1)
            {
                LPF = new XoverLPF(this, lpfObject1, lpfObject2);
                m_lstEQPoint.AddLast(new LinkedListNode<EQPoint>(LPF));
            }

            EQPointObj gainObject = xoverChnlObject.Gain;
            if (null != gainObject)
            {
                Gain = new XoverGain(this, gainObject);
                m_lstEQPoint.AddLast(new LinkedListNode<EQPoint>(Gain));
            }
        }

        public Point GetGainPos()
        {
            EQPointObj hpfObject = this.XoverChnlObject.HPFObject[0];
            EQPointObj lpfObject = this.XoverChnlObject.LPFObject[0];

            double hpfFreq = null != hpfObject ? hpfObject.Freq : CONSTVALUE.g_dFreqMin;
            double lpfFreq = null != lpfObject ? lpfObject.Freq : CONSTVALUE.g_dFreqMax;

            // The geometric mean sits midway between the two frequencies on a logarithmic scale.
            // For example, 100 and 10000 give 1000. A missing filter falls back to the matching
            // frequency range limit.
            double frequence = Math.Sqrt(hpfFreq * lpfFreq);
            double gain = this.XoverChnlObject.Gain.Gain;
            return this.m_gwnd.GetGraphPoint(frequence, gain);
        }
    }
}
