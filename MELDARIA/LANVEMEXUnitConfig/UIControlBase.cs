/*
 * Empty subclass of UserControl that adds no members of its own.
 */
using System.Windows.Controls;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class UIControlBase : UserControl
    {
    }
}
