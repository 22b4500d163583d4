using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// FlowViewNamePanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FlowViewNamePanel : UserControl
    {
        /// <summary>
        /// Builds one fixed-width label per block type, left to right over the flow's box columns,
        /// in the order given for the panel type.
        /// </summary>
        public FlowViewNamePanel(FlowPanelType nTypeFlow)
        {
            InitializeComponent();
            m_nameStack.Margin = new Thickness(7, 0, 0, 0);
            foreach (var box in this.FlowNamePanelBoxTypeOrderEnumeration(nTypeFlow))
            {
                // The output's crossover slot holds a CMB_XOVERn box, or a NONE box without a
                // crossover, so its NONE entry in the output order shows the CMB_XOVER1 label.
                if (box == BOXTYPE.NONE)
                {
                    m_nameStack.Children.Add(CreateNameLabel(BOXTYPE.CMB_XOVER1));
                }
                else
                {
                    m_nameStack.Children.Add(CreateNameLabel(box));
                }
            }
        }

        /// <summary>
        /// ネームラベル生成の共通化
        /// </summary>
        /// <param name="boxno"></param>
        /// <returns></returns>
        private Border CreateNameLabel(BOXTYPE boxno)
        {
            var tb = new TextBlock();
            tb.Text = LabeledEnumAttribute.GetLabel(boxno);
            tb.HorizontalAlignment = HorizontalAlignment.Center;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.FontSize = 10;
            tb.FontWeight = FontWeights.Bold;
            tb.Foreground = Brushes.White;

            Border ret = new Border();
            ret.Child = tb;
            ret.Width = 61;

            // Width 61 plus 7 on each side gives each label a 75-unit footprint, so labels line up
            // with block columns only while these values match.
            ret.Margin = new Thickness(7, 5, 7, 5);

            // Throws if the CheckBoxStroke resource cannot be found in this control or its
            // ancestors, which can happen before the control joins a resource tree.
            ret.Background = FindResource("CheckBoxStroke") as Brush;

            return ret;
        }

        /// <summary>
        /// Yields block types in display order; the position of each value decides where its label
        /// sits.
        /// </summary>
        private IEnumerable<BOXTYPE> FlowNamePanelBoxTypeOrderEnumeration(FlowPanelType nTypeFlow)
        {
            switch(nTypeFlow)
            {
                case FlowPanelType.Bus:
                    yield return BOXTYPE.BUS_DELAY;
                    yield return BOXTYPE.BUS_SUBINMIX;
                    yield return BOXTYPE.BUS_FBS;
                    yield return BOXTYPE.BUS_PFMETER;
                    yield return BOXTYPE.BUS_FADER;
                    yield return BOXTYPE.BUS_AFMETER;
                    break;
                case FlowPanelType.Output:
                    yield return BOXTYPE.OUT_FADER;
                    yield return BOXTYPE.OUT_METER;
                    yield return BOXTYPE.NONE;
                    yield return BOXTYPE.NCM_FILTER;
                    yield return BOXTYPE.OUT_COMP;
                    yield return BOXTYPE.NCM_DELAY;
                    yield return BOXTYPE.OUT_MUTE;
                    yield return BOXTYPE.TG_METER;
                    break;
                // The input panel and any unlisted panel type share this list.
                case FlowPanelType.Input:
                case FlowPanelType.FW_ROUTER:
                case FlowPanelType.FW_OUTPUT:
                default:
                    yield return BOXTYPE.IN_CONNECTOR;
                    yield return BOXTYPE.IN_TRIM;
                    yield return BOXTYPE.IN_FILTER;
                    yield return BOXTYPE.IN_COMP;
                    yield return BOXTYPE.IN_AUTOMIX;
                    yield return BOXTYPE.IN_METER;
                    yield return BOXTYPE.IN_FADER;
                    break;
            }
        }

    }
}
