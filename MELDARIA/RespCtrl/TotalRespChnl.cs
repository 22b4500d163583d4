/*
 * Builds a channel that provides no EQ points and no curve value, since every override returns 0,
 * null or false. The constructor records whether the channel is only temporary.
 */
using Point = System.Windows.Point;
using System.Windows;

using System.Windows.Controls;

using Microsoft.Win32;


using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    public class TotalRespChnl : EQChnl
    {
        protected double[] m_aryFreq;

        protected bool m_bOnlyTemporary;

        public TotalRespChnl(GraphWnd newWnd, EQChnlObj eqChnlObject, bool bOnlyTemporary)
            :base(newWnd, eqChnlObject)
        {
            m_bOnlyTemporary = bOnlyTemporary;
        }

        /// <summary>
        /// Reports no editable EQ points, so code iterating points finds none. GetEQPoint below
        /// returns null for any index.
        /// </summary>
        public override int GetEQPointNum()
        {
            return 0;
        }

        public override EQPoint GetEQPoint(int nIndex)
        {
            return null;
        }

        public override double GetYPos(double dFreq, GraphWnd gwnd)
        {   
            return 0.0;
        }

        public void Setup(int nChannel)
        {
        }

        public bool IsOnlyTemporary()
        {
            return false;
        }
    }
}
