/*
 * Code-behind for a level meter panel that lights a column of LED rectangles in MeterGrid from a
 * level value. The constructor looks up on and off brushes for green, yellow and red and hides the
 * other meter shapes. After that, DrawLevelMeter repaints the first 23 rectangles each time it is
 * called.
 */
using System.Windows.Controls;
using System.Windows.Media;
using MELDARIA.WPFHelper;

namespace MELDARIA.SCModule
{
    /// <summary>
    /// MeterPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MeterPanel: UserControl
    {
        /// <summary>
        /// Each brush is transparent until the constructor replaces it. A resource that is not a
        /// Brush becomes null through the as cast.
        /// </summary>
        Brush _GreenOn  = Brushes.Transparent;
        Brush _GreenOff = Brushes.Transparent;
        Brush _YellowOn = Brushes.Transparent;
        Brush _YellowOff = Brushes.Transparent;
        Brush _RedOn = Brushes.Transparent;
        Brush _RedOff = Brushes.Transparent;
        public MeterPanel()
        {
            InitializeComponent();
            // The lookup comes after InitializeComponent so that resources declared in the
            // control's XAML are already loaded.
            _GreenOn = FindResource("GreenLED_ON") as Brush;
            _GreenOff = FindResource("GreenLED_OFF") as Brush;
            _YellowOn = FindResource("YellowLED_ON_Brush") as Brush;
            _YellowOff = FindResource("YellowLED_OFF_Brush") as Brush;
            _RedOn = FindResource("RedLED_ON_Brush") as Brush;
            _RedOff = FindResource("RedLED_OFF_Brush") as Brush;

            // Change the Visibility to Hidden.
            RectangleMeter_Red.Visibility = System.Windows.Visibility.Hidden;
            RectangleMeter_Yellow.Visibility = System.Windows.Visibility.Hidden;
            RectangleMeter_Green.Visibility = System.Windows.Visibility.Hidden;
            RectangleMeter_Mask.Visibility = System.Windows.Visibility.Hidden;
            ProgressMeter_Red.Visibility = System.Windows.Visibility.Hidden;
            ProgressMeter_Yellow.Visibility = System.Windows.Visibility.Hidden;
            ProgressMeter_Green.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Rectangles 1 to 16 are green with thresholds -76 to -16, 17 to 22 are yellow with -16 to
        /// 4, and 23 is red at 12, all in steps of 4. A level of -10 lights all green and yellows
        /// 17 and 18 (-16, -12), but not 19 (-8).
        /// </summary>
        public void DrawLevelMeter( double dLevel )
        {
            int i = 1;
            // Goes through the children in their order in the grid's child list, not by row. Any
            // child that is not a Rectangle makes the cast throw.
            foreach (System.Windows.Shapes.Rectangle item in MeterGrid.Children)
            {
                if (i <= 16)
                    item.Fill = (dLevel >= -80 + i * 4) ? _GreenOn : _GreenOff;
                else if (i <= 22)
                    item.Fill = (dLevel >= -84 + i * 4) ? _YellowOn : _YellowOff;

                // Index 23 falls outside both earlier ranges, so only this branch colours it. The
                // break leaves any later children unchanged.
                if (i == 23)
                {
                    item.Fill = (dLevel >= -80 + i * 4) ? _RedOn : _RedOff;
                    break;
                }

                i++;
            }
        }
    }

}
