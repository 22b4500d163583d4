/*
 * Supplies a box button of type NONE for a channel slot and has no view of its own. CreateView
 * returns null, Detach has nothing to release, and every CreateBoxButton call builds a new button
 * that the caller then owns.
 */
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.FlowView;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// Placeholder box manager: no window, only a plain empty (NONE) box button.
    /// </summary>
    public class BoxButtonManager : WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        #region プロパティ

        public string BoxName
        {
            get
            {
                // A fixed label; string.Format with no arguments returns the text unchanged.
                return string.Format("None");
            }
        }

        #endregion プロパティ

        public BoxButtonManager()
        {
        }

        #region IWindowManager インターフェース
        public void Detach()
        {
        }

        public UserControl CreateView()
        {
            return null;
        }
        #endregion IWindowManager インターフェース

        /// <summary>
        /// nUnitID, cai and nOrder go straight to the button, and only the box type is fixed to
        /// NONE.
        /// </summary>
        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai,
            int nOrder) 
        {
            MELDARIA.FlowView.BoxButton boxButton
                = new MELDARIA.FlowView.BoxButton(nUnitID, BOXTYPE.NONE, cai, nOrder);

            return boxButton;
        }
    }
}
