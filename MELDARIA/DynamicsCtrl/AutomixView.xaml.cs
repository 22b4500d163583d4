namespace MELDARIA.DynamicsCtrl {
    
    
    /// <summary>
    /// AutomixView
    /// </summary>
    public partial class AutomixView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// The panel holds the gate, ducker and NOM controls that the manager binds to the channel.
        /// </summary>
        public AutomixView() {
            // Creates m_dpPanel; it is null until this runs.
            InitializeComponent();
        }
    }
}
