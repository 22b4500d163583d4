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
        /// Builds one fixed-width label per block type, stacked top to bottom in the order given
        /// for the panel type.
        /// </summary>
        public FlowViewNamePanel(FlowPanelType nTypeFlow)
        {
            InitializeComponent();
            m_nameStack.Margin = new Thickness(7, 0, 0, 0);
            foreach (var box in this.FlowNamePanelBoxTypeOrderEnumeration(nTypeFlow))
            {
                // NONE has no label of its own, so its slot in the direct-out order shows the
                // BX_MATRIX_OUT label instead and the row count stays at eight.
                if (box == BOXTYPE.NONE)
                {
                    m_nameStack.Children.Add(CreateNameLabel(BOXTYPE.BX_MATRIX_OUT));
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
                case FlowPanelType.FW_DSP:
                    yield return BOXTYPE.BX_EQ;
                    yield return BOXTYPE.BX_DYNAMICS;
                    yield return BOXTYPE.BX_DELAY;
                    yield return BOXTYPE.BX_XOVER;
                    yield return BOXTYPE.BX_FBS;
                    yield return BOXTYPE.BX_FADER;
                    break;
                case FlowPanelType.FW_DIRECTOUT:
                    yield return BOXTYPE.BX_BSW;
                    yield return BOXTYPE.BX_EX;
                    yield return BOXTYPE.NONE;
                    yield return BOXTYPE.BX_MATRIXSEND;
                    yield return BOXTYPE.BX_LINK;
                    yield return BOXTYPE.BX_STREAMING;
                    yield return BOXTYPE.BX_ANALYZER_AEC;
                    yield return BOXTYPE.BX_ANALYZER_NC;
                    break;
                // Input, router, output and any unlisted panel type all share this list.
                case FlowPanelType.FW_INPUT:
                case FlowPanelType.FW_ROUTER:
                case FlowPanelType.FW_OUTPUT:
                default:
                    yield return BOXTYPE.BX_AD_IN;
                    yield return BOXTYPE.BX_DA_OUT;
                    yield return BOXTYPE.BX_DIGIN;
                    yield return BOXTYPE.BX_DIGOUT;
                    yield return BOXTYPE.BX_MIC;
                    yield return BOXTYPE.BX_LINE;
                    yield return BOXTYPE.BX_MATRIX;
                    break;
            }
        }

    }
}
