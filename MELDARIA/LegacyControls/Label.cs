namespace MELDARIA.LegacyControls
{
    /// <summary>
    /// Label of the legacy control set; it shows content as WPF's Label does.
    /// </summary>
    public class Label : System.Windows.Controls.Label
    {
    }
}
