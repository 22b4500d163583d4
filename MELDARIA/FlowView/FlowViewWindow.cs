/*
 * Declares a three-value frame position and the interface a box-button window manager implements:
 * a box name plus factories for views and per-channel box buttons.
 */
using System.Windows.Controls;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView
{
    public enum FRAMEPOS
    {
        Top,
        Middle,
        Bottom,
    }

    public interface IBoxButtonWindowManager
    {
        string BoxName { get; }
        UserControl CreateView();
        UserControl CreateBoxButton(
            MELDARIA.LANVEMEX.Data.UnitIDType nUnitID,
            MELDARIA.LANVEMEX.Data.ChannelAreaInfo cai,
            int nOrder
        );
        UserControl CreateAnotherView();
    }
}
