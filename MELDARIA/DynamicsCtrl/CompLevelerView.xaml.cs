using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.DynamicsCtrl 
{
	/// <summary>
	/// Interaction logic for CompLevelerView.xaml
	/// </summary>
	public partial class CompLevelerView : UserControl
	{
		public CompLevelerView()
		{
			// InitializeComponent loads the XAML and creates m_dpPanel, so touch m_dpPanel only
			// after this call.
			this.InitializeComponent();
		}
	}
}
