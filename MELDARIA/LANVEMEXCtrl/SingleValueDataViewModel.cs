using System;
using System.ComponentModel;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// 単一値データのビューモデル. The text box of SingleValueDataCtrl binds to Value; EnableData
    /// tells whether the text last entered is a number inside the data's range.
    /// </summary>
    public class SingleValueDataViewModel : INotifyPropertyChanged
    {
        private SingleValueData m_svData;
        private string m_sValue;
        private bool m_bEnableData = true;

        public SingleValueDataViewModel(SingleValueData svData)
        {
            m_svData = svData;
            m_sValue = svData.Value.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 入力テキスト. A valid number inside the range is stored into the data.
        /// </summary>
        public string Value
        {
            get { return m_sValue; }
            set
            {
                m_sValue = value;
                double dValue;
                if (double.TryParse(value, out dValue)
                    && dValue >= m_svData.MinValue && dValue <= m_svData.MaxValue)
                {
                    m_svData.Value = dValue;
                    EnableData = true;
                }
                else
                {
                    EnableData = false;
                }
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// 入力値が有効か
        /// </summary>
        public bool EnableData
        {
            get { return m_bEnableData; }
            private set
            {
                m_bEnableData = value;
                OnPropertyChanged("EnableData");
            }
        }

        private void OnPropertyChanged(string sName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
        }
    }
}
