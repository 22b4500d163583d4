using System.Windows;
using System.Windows.Controls;


namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// Interaction logic for AutomixName.xaml
    /// </summary>
    public partial class AutomixName : UserControl
    {
        public AutomixName()
        {
            // Loads the XAML so m_lblName exists; touching it before this call fails.
            InitializeComponent();
        }
    }
}
