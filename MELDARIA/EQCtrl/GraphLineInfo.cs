/*
 * Holds the hidden and bypass flags of one graph line, tied to a fixed channel number, and mirrors
 * them onto WPF elements. Bind puts two-way bindings on an element with this object as source.
 * Element changes arrive through the property setters, and the setters raise PropertyChanged so
 * every bound element refreshes.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Data;

namespace MELDARIA.EQCtrl
{
    public class GraphLineInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// These are the binding targets that Bind places on the element it receives. With no
        /// metadata given, both start at false on that element.
        /// </summary>
        public static readonly DependencyProperty IsLineHiddenProperty = DependencyProperty.Register("IsLineHidden", typeof(bool), typeof(DependencyObject));
        public static readonly DependencyProperty IsLineBypassProperty = DependencyProperty.Register("IsLineBypass", typeof(bool), typeof(DependencyObject));  

        protected int m_nChannel;
        protected bool m_bLineHidden;
        protected bool m_bLineBypass;

        public GraphLineInfo(int nChannel)
        {
            m_nChannel = nChannel;
            m_bLineHidden = false;
            m_bLineBypass = false;
        }

        public void Bind(FrameworkElement fwkElement)
        {
            Binding lineHiddenField = new Binding("IsLineHidden");
            lineHiddenField.Source = this;
            lineHiddenField.Mode = BindingMode.TwoWay;
            // Makes the element raise TargetUpdated each time a value moves from this object into
            // it, so the element can react to changes made elsewhere.
            lineHiddenField.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(GraphLineInfo.IsLineHiddenProperty, lineHiddenField);

            Binding lineBypassField = new Binding("IsLineBypass");
            lineBypassField.Source = this;
            lineBypassField.Mode = BindingMode.TwoWay;
            lineBypassField.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(GraphLineInfo.IsLineBypassProperty, lineBypassField);
        }        

        /// <summary>
        /// 实现INotifyPropertyChanged接口的PropertyChanged事件
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        
        public int Channel
        {
            get { return m_nChannel; }
        }

        public bool IsLineHidden
        {
            get { return m_bLineHidden; }
            set
            {
                m_bLineHidden = value;
                // The event is raised on every assignment, even when the value stays the same. The
                // null check skips the call when nothing has subscribed.
                if (this.PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsLineHidden"));
            }
        }

        public bool IsLineBypass
        {
            get { return m_bLineBypass; }
            set
            {
                m_bLineBypass = value;
                if (this.PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsLineBypass"));
            }
        }
    }
}
