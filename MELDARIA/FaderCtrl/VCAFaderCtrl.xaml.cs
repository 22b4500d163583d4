/*
 * Code-behind for a VCA fader control: a slider, a channel number text, a position label and a
 * gain tooltip. A caller sets the slider range and then binds these parts by path to the control's
 * data context. The position and gain texts use fixed property names, VcaFaderPosString and
 * VcaFaderGainString, so the data context must have them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;


namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// VCAFaderCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class VCAFaderCtrl : UserControl
    {
        public VCAFaderCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The slider keeps its bound value inside this range.
        /// </summary>
        public void SetValueMinMax(double min, double max)
        {
            this.m_Fader.Minimum = min;
            this.m_Fader.Maximum = max;
        }

        public void BindFaderParameter(String pathValue,String pathChannel)
        {
            // OneWay means values flow only from the source to the slider.
            Binding binding = new Binding(pathValue);
            binding.Mode = BindingMode.OneWay;
            this.m_Fader.SetBinding(Slider.ValueProperty, binding);

            // The string overload binds the channel text directly to the given path.
            this.m_txtNo.SetBinding(TextBlock.TextProperty, pathChannel);

            // Unlike the other two paths, this one is fixed and not passed in.
            Binding bindDesc = new Binding("VcaFaderPosString");
            bindDesc.Mode = BindingMode.OneWay;
            this.m_txtVCA.SetBinding(Label.ContentProperty, bindDesc);

            // The tooltip is built in code as the gain text followed by "(dB)" on one horizontal
            // row.
            TextBlock txtBlock = new TextBlock();
            txtBlock.SetBinding(TextBlock.TextProperty, "VcaFaderGainString");

            TextBlock txtDB = new TextBlock();
            txtDB.Text = "(dB)";

            StackPanel sp = new StackPanel();
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
            sp.Children.Add(txtBlock);
            sp.Children.Add(txtDB);

            ToolTip tooltipPan = new ToolTip();
            tooltipPan.Content = sp;
            // Attached to the VCA border, so it shows when the mouse is over that border.
            this.m_bdVCA.ToolTip = tooltipPan;
        }
	}
}
