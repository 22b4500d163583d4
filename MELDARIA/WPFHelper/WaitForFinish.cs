using System;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// A modal box that shows a message while work goes on; it has no buttons and is closed by
    /// the code that waits for the work (Close).
    /// </summary>
    public class WaitForFinish : Window
    {
        public WaitForFinish(string sMessage)
        {
            DialogParts.SetUp(this);
            WindowStyle = WindowStyle.None;
            BorderThickness = new Thickness(1);
            BorderBrush = System.Windows.SystemColors.ActiveBorderBrush;

            TextBlock tb = new TextBlock();
            tb.Text = sMessage;
            tb.Margin = new Thickness(24);
            tb.MinWidth = 240;
            tb.TextWrapping = TextWrapping.Wrap;
            Content = tb;
        }
    }
}
