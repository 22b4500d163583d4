using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Bar above the EQ graph; its button asks the view to switch between graph and table.
    /// </summary>
    public class EQPanel : UserControl
    {
        public event RoutedEventHandler DispTable;

        public EQPanel()
        {
            Button btnTable = new Button();
            btnTable.Content = "Graph / Table";
            btnTable.HorizontalAlignment = HorizontalAlignment.Left;
            btnTable.Click += (sender, e) =>
            {
                if (DispTable != null)
                {
                    DispTable(this, e);
                }
            };
            Content = btnTable;
        }
    }
}
