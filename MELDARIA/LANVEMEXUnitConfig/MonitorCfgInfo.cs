using System;
using System.ComponentModel;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// モニタ設定の行情報: one monitor channel of the unit and the unit ID whose monitor it
    /// carries (0: none).
    /// </summary>
    public class MonitorCfgInfo : INotifyPropertyChanged
    {
        public MonitorCfgInfo(bool bOutput, ChannelAttribute ca, int nChannel, string sName, int nSelectedID, int nMyselfID)
        {
            ChannelAttribute = ca;

            // 出力のチャンネル番号には0x8000をORする
            ChannelGroup = nChannel;
            if (bOutput)
            {
                ChannelGroup |= 0x8000;
            }

            Name = sName;
            m_nSelectedID = nSelectedID;
            MyselfID = nMyselfID;
        }

        public ChannelAttribute ChannelAttribute { get; private set; }
        public int ChannelGroup { get; private set; }
        public string Name { get; private set; }

        /// <summary>The ID of the unit being configured.</summary>
        public int MyselfID { get; private set; }

        /// <summary>The chosen unit ID; the radio buttons of the row show it.</summary>
        public int SelectedID
        {
            get { return m_nSelectedID; }
            set { m_nSelectedID = value; NotifyPropertyChange("SelectedID"); }
        }

        protected void NotifyPropertyChange(String name)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        private int m_nSelectedID;
    }
}
