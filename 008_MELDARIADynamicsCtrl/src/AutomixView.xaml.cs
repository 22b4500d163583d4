namespace MELDARIA.DynamicsCtrl {
    
    
    /// <summary>
    /// AutomixView
    /// </summary>
    public partial class AutomixView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Panel starts empty; the host adds its controls after construction.
        /// </summary>
        public AutomixView() {
            // Creates m_dpPanel; it is null until this runs.
            InitializeComponent();
        }
    }
}
