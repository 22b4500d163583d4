/*
 * Builds a response channel whose line colour comes from the global settings' last colour. All
 * drawing and curve logic comes from ResponseChnl.
 */
using System.Windows.Media;

using Point = System.Windows.Point;
using System.Windows;

using System.Windows.Controls;

using Microsoft.Win32;


using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    public class SynthesisChnl : ResponseChnl
    {
        public SynthesisChnl(GraphWnd newWnd, EQChnlObj eqChnlObject)
            :base(newWnd, eqChnlObject)
        {
        }

        public override Color GetColor()
        {
            return EQSettings.GetInstance().GetLastColor();
        }
    }
}
