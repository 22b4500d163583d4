/*
 * Two ways a main-view manager supplies a ContentControl: as a view or as a window.
 */
using System.Windows.Controls;

namespace MELDARIA.LANVEMEX.Manager
{
    public interface IMainViewManager
    {
        ContentControl CreateView();
        ContentControl CreateWindow();
    }
}
