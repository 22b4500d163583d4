using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.FBSCtrl
{
    /// <summary>
    /// Bar of the feedback suppressor view; its button asks the view to switch between graph and
    /// table.
    /// </summary>
    public class FBSPanel : UserControl
    {
        public event RoutedEventHandler DispTable;

        public FBSPanel()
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
