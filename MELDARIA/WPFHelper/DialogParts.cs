using System;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.WPFHelper
{
    /// <summary>The parts that the small dialogs built in code share.</summary>
    internal static class DialogParts
    {
        /// <summary>A fixed-size dialog, sized to its content and centred on its owner.</summary>
        internal static void SetUp(Window wnd)
        {
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wnd.ResizeMode = ResizeMode.NoResize;
            wnd.SizeToContent = SizeToContent.WidthAndHeight;
            wnd.ShowInTaskbar = false;
        }

        /// <summary>The right-aligned row of the given OK button (the default one) and a Cancel button.</summary>
        internal static StackPanel CreateOKCancel(Button btnOK)
        {
            btnOK.Content = "OK";
            btnOK.IsDefault = true;
            Button btnCancel = new Button();
            btnCancel.Content = "Cancel";
            btnCancel.IsCancel = true;

            StackPanel spButtons = new StackPanel();
            spButtons.Orientation = Orientation.Horizontal;
            spButtons.HorizontalAlignment = HorizontalAlignment.Right;
            foreach (Button btn in new Button[] { btnOK, btnCancel })
            {
                btn.MinWidth = 80;
                btn.Margin = new Thickness(4, 0, 0, 0);
                spButtons.Children.Add(btn);
            }
            return spButtons;
        }
    }
}
