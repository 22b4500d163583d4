/*
 * Shares a calibration gain and a receive delay between WPF elements. SearchBindTarget hands this
 * object to each element that EnumElements returns and that implements IGraphCalibration, and such
 * an element can then call Bind. Bind ties the element's two dependency properties to this
 * object's properties in both directions. Setting either property raises PropertyChanged, so
 * values written from code reach bound elements, such as the gain set during a file import.
 */
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using MELDARIA.WPFHelper;
using System.Collections.Generic;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Implemented by elements that want the shared calibration object; BindGraphCalibration
    /// receives it during SearchBindTarget.
    /// </summary>
    public interface IGraphCalibration
    {
        void BindGraphCalibration(GraphCalibration gci);
    }

    public class GraphCalibration : INotifyPropertyChanged
    {
        public static readonly DependencyProperty CalibrationGainProperty = DependencyProperty.Register(
            "CalibrationGain",
            typeof(double),
            typeof(DependencyObject));
        public static readonly DependencyProperty ReceiveDelayProperty = DependencyProperty.Register(
            "ReceiveDelay",
            typeof(double),
            typeof(DependencyObject));

        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These are the backing fields. The setters raise PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        protected double m_dCalibration;
        protected ushort m_nReceiveDelay;

        public double CalibrationGain
        {
            get
            {
                return m_dCalibration;
            }

            set
            {
                m_dCalibration = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CalibrationGain"));
                }
            }
        }

        public ushort ReceiveDelay
        {
            get
            {
                return m_nReceiveDelay;
            }

            set
            {
                m_nReceiveDelay = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ReceiveDelay"));
                }
            }
        }

        public void SearchBindTarget(FrameworkElement startElement)
        {
            List<FrameworkElement> aryFwkElement = WPFTreeHelper.EnumElements(startElement, typeof(IGraphCalibration));
            foreach (var fwkElement in aryFwkElement)
            {
                // The as-cast skips any returned element that does not implement the interface.
                IGraphCalibration target = fwkElement as IGraphCalibration;
                if (target != null)
                {
                    target.BindGraphCalibration(this);
                }
            }
        }

        public void Bind(FrameworkElement fwkElement)
        {
            // TwoWay makes edits on the element write back into CalibrationGain.
            // NotifyOnTargetUpdated makes the element raise TargetUpdated whenever this source
            // pushes a new value.
            Binding graphCiCalibrationBinding = new Binding("CalibrationGain");
            graphCiCalibrationBinding.Source = this;
            graphCiCalibrationBinding.Mode = BindingMode.TwoWay;
            graphCiCalibrationBinding.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(GraphCalibration.CalibrationGainProperty, graphCiCalibrationBinding);

            // Receive Delay
            graphCiCalibrationBinding = new Binding("ReceiveDelay");
            graphCiCalibrationBinding.Source = this;
            graphCiCalibrationBinding.Mode = BindingMode.TwoWay;
            graphCiCalibrationBinding.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(GraphCalibration.ReceiveDelayProperty, graphCiCalibrationBinding);
        }
    }
}
