/*
 * Builds one slider per colour channel from the starting colour and repaints the sample rectangle
 * on every slider change. Result starts as the starting colour and is replaced only by the OK
 * button's handler, so after Cancel it still holds that colour. The alpha channel is always copied
 * from it unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Picks a colour: red, green and blue sliders (0 to 255) with a sample, starting from the
    /// colour given. Result holds the colour after OK (DialogResult true).
    /// </summary>
    public class ColorDialog : Window
    {
        private readonly Slider[] m_arySlider = new Slider[3];
        private readonly Rectangle m_rectSample = new Rectangle();

        public ColorDialog(Color colorOriginal)
        {
            Result = colorOriginal;
            DialogParts.SetUp(this);

            StackPanel spMain = new StackPanel();
            spMain.Margin = new Thickness(16);
            string[] aryName = new string[] { "R", "G", "B" };
            byte[] aryValue = new byte[] { colorOriginal.R, colorOriginal.G, colorOriginal.B };
            for (int i = 0; i < m_arySlider.Length; i++)
            {
                Slider slider = new Slider();
                slider.Minimum = 0;
                slider.Maximum = 255;
                slider.Width = 256;
                // Snapping to ticks one apart keeps each value a whole number from 0 to 255, so
                // the casts to byte in GetColor lose nothing.
                slider.IsSnapToTickEnabled = true;
                slider.TickFrequency = 1;
                slider.Value = aryValue[i];
                // Attached after the start value is set, so building the slider does not trigger a
                // repaint.
                slider.ValueChanged += (s, e) => UpdateSample();
                m_arySlider[i] = slider;

                Label lbl = new Label();
                lbl.Content = aryName[i];
                lbl.Width = 24;
                StackPanel spRow = new StackPanel();
                spRow.Orientation = Orientation.Horizontal;
                spRow.Children.Add(lbl);
                spRow.Children.Add(slider);
                spMain.Children.Add(spRow);
            }

            m_rectSample.Height = 32;
            m_rectSample.Margin = new Thickness(0, 8, 0, 8);
            m_rectSample.Stroke = Brushes.Black;
            spMain.Children.Add(m_rectSample);

            Button btnOK = new Button();
            // Setting DialogResult closes the dialog when it was opened with ShowDialog.
            btnOK.Click += (s, e) => { Result = GetColor(); DialogResult = true; };
            spMain.Children.Add(DialogParts.CreateOKCancel(btnOK));
            Content = spMain;

            UpdateSample();
        }

        public Color Result { get; private set; }

        private Color GetColor()
        {
            return Color.FromArgb(Result.A, (byte)m_arySlider[0].Value, (byte)m_arySlider[1].Value, (byte)m_arySlider[2].Value);
        }

        private void UpdateSample()
        {
            // GetColor reads all three sliders, so nothing is painted before the last one exists;
            // the call at the end of the constructor paints the first sample.
            if (m_arySlider[2] != null)
            {
                m_rectSample.Fill = new SolidColorBrush(GetColor());
            }
        }
    }
}
