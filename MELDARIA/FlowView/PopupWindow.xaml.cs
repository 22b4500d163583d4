using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// Interaction logic for PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : UserControl
    {
        public PopupWindow()
        {
            // Loads the compiled XAML layout for this control and connects its named elements,
            // which stay null until this call runs.
            InitializeComponent();
        }

        private void GridFrame_MouseLeave(object sender, MouseEventArgs e)
        {
        }
    }
}
