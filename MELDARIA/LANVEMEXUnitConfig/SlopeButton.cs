/*
 * Button that carries a ChannelGroup dependency property; XoverSlope reads it from the click
 * source and subtracts one to index its groups.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class SlopeButton : Button
    {
        public int ChannelGroup
        {
            get { return (int)GetValue(ChannelGroupProperty); }
            set { SetValue(ChannelGroupProperty, value); }
        }
        public static readonly DependencyProperty ChannelGroupProperty =
            DependencyProperty.Register("ChannelGroup", typeof(int), typeof(SlopeButton));
    }
}
