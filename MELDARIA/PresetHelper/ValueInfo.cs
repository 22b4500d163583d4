/*
 * Holds one double that bindings can watch: each set of Value raises PropertyChanged for "Value",
 * even when the number is unchanged.
 */
using System.ComponentModel;

namespace MELDARIA.PresetHelper
{
    public class ValueInfo : INotifyPropertyChanged
    {
        private double m_dValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public ValueInfo()
        {
        }

        public ValueInfo(double dValue)
        {
            m_dValue = dValue;
        }

        public double Value
        {
            get
            {
                return m_dValue;
            }

            set
            {
                m_dValue = value;

                OnPropertyChanged("Value");
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first keeps it from becoming null between the check and the
            // call if a handler is removed on another thread.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
