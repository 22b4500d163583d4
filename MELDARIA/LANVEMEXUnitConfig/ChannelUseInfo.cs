/*
 * Bindable row holding one channel's attribute, its group number, its title and three use choices.
 * Each flag and visibility property is backed by a slot in a small array and raises
 * PropertyChanged under its own name on every set, so bound controls follow changes made directly
 * or through SetCheck. The constructor derives the starting checks from a use code of 1 to 3, the
 * same codes ChannelUseCollection produces and reads back.
 */
using System;
using System.ComponentModel;
using System.Windows;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// チャンネルの使用状態情報
    /// </summary>
    public class ChannelUseInfo : INotifyPropertyChanged
    {
        public ChannelUseInfo(bool bOutput, ChannelAttribute ca, int nChannel, string sName, int nChUse,
            Visibility vbExtIn, Visibility vbMonitor)
        {
            ChannelAttribute = ca;

            // 出力のチャンネル番号には0x8000をORする
            ChannelGroup = nChannel;
            if (bOutput)
            {
                // Example: output channel 3 becomes 0x8003, while input channel 3 stays 3.
                ChannelGroup |= 0x8000;
            }

            Name = sName;

            // Both choices start enabled, and no code in this type disables them.
            IsEnabledExtIn = true;
            IsEnabledMonitor = true;

            // At most one flag becomes true, and a code outside 1 to 3 leaves all three false.
            IsAudioSelected = nChUse == 1 ? true : false;
            IsExtInSelected = nChUse == 2 ? true : false;
            IsMonitorSelected = nChUse == 3 ? true : false;

            VisibilityExtIn = vbExtIn;
            VisibilityMonitor = vbMonitor;
        }

        public ChannelAttribute ChannelAttribute { get; private set; }
        public int ChannelGroup { get; private set; }
        public string Name { get; private set; }
        public bool IsAudioSelected
        {
            get { return m_bChecked[0]; }
            set { m_bChecked[0] = value; NotifyPropertyChange("IsAudioSelected"); }
        }
        public bool IsExtInSelected
        {
            get { return m_bChecked[1]; }
            set { m_bChecked[1] = value; NotifyPropertyChange("IsExtInSelected"); }
        }
        public bool IsMonitorSelected
        {
            get { return m_bChecked[2]; }
            set { m_bChecked[2] = value; NotifyPropertyChange("IsMonitorSelected"); }
        }

        public bool IsEnabledExtIn
        {
            get { return m_bEnabled[0]; }
            set { m_bEnabled[0] = value; NotifyPropertyChange("IsEnabledExtIn"); }
        }
        public bool IsEnabledMonitor
        {
            get { return m_bEnabled[1]; }
            set { m_bEnabled[1] = value; NotifyPropertyChange("IsEnabledMonitor"); }
        }

        public Visibility VisibilityExtIn
        {
            get { return m_nVisibility[0]; }
            set { m_nVisibility[0] = value; NotifyPropertyChange("VisibilityExtIn"); }
        }
        public Visibility VisibilityMonitor
        {
            get { return m_nVisibility[1]; }
            set { m_nVisibility[1] = value; NotifyPropertyChange("VisibilityMonitor"); }
        }


        /// <summary>
        /// The index uses the same 1 to 3 codes as the constructor, and other values are ignored.
        /// Setting one flag leaves the other two as they are.
        /// </summary>
        public void SetCheck(int nIndex, bool bChecked)
        {
            switch (nIndex)
            {
                case 1:
                    IsAudioSelected = bChecked;
                    break;
                case 2:
                    IsExtInSelected = bChecked;
                    break;
                case 3:
                    IsMonitorSelected = bChecked;
                    break;
                default:
                    break;

            }
        }
        protected void NotifyPropertyChange(String name)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }


        #region "public定義"

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region "private定義"

        /// <summary>
        /// Slots 0, 1 and 2 back audio, external input and monitor, in that order.
        /// </summary>
        bool[] m_bChecked = new bool[3];
        /// <summary>
        /// Slot 0 is external input and slot 1 is monitor, and the visibility array below uses the
        /// same order.
        /// </summary>
        bool[] m_bEnabled = new bool[2];
        Visibility[] m_nVisibility = new Visibility[2];

        #endregion
    }
}
