/*
 * A button whose label text and border color follow data bindings. The constructor hooks
 * TargetUpdated. Each time a bound value is transferred to this element, the handler copies
 * TextContent into the label and sets the border brush from GroupingNoContent via ColorAttribute.
 * TextContent keeps its text in the label when it is unbound and in its dependency property when
 * it is bound, so for bound text this handler is what puts it on screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LegacyControls
{
    /// <summary>
    /// GroupingButton.xaml の相互作用ロジック
    /// </summary>
    public partial class GroupingButton : Button
    {
        public GroupingButton()
            : base()
        {
            this.InitializeComponent();
            // TargetUpdated is raised only for bindings that have NotifyOnTargetUpdated set;
            // without that flag, a bound change leaves the label and border as they were.
            this.TargetUpdated += GroupingButton_TargetUpdated;
        }

        private void GroupingButton_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            m_lblText.Content = this.TextContent;
            Brush brushBorder = ColorAttribute.GetAttribute(GroupingNoContent);
            // The border is recolored only here, so setting GroupingNoContent from code changes
            // nothing visible until a bound transfer fires TargetUpdated.
            m_bdrGroup.BorderBrush = brushBorder;
        }

        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register("TextContentProperty", typeof(String), typeof(GroupingButton));
        public string TextContent
        {
            get
            {
                // With no binding, the label itself is the store, so reads and writes go straight
                // to its Content.
                BindingExpression s = this.GetBindingExpression(TextContentProperty);
                if (s == null)
                {
                    return m_lblText.Content as string;
                }
                return this.GetValue(TextContentProperty) as string;
            }
            set
            {
                BindingExpression s = this.GetBindingExpression(TextContentProperty);
                if (s == null)
                {
                    m_lblText.Content = value;
                }
                else
                {
                    this.SetValue(TextContentProperty, value);
                }
            }
        }


        public static readonly DependencyProperty GroupingNoContentProperty = DependencyProperty.Register("GroupingNoContentProperty", typeof(int), typeof(GroupingButton));
        public int GroupingNoContent
        {
            get
            {
                return (int)this.GetValue(GroupingNoContentProperty);
            }
            set
            {
                this.SetValue(GroupingNoContentProperty, value);
            }
        }
    }
}
