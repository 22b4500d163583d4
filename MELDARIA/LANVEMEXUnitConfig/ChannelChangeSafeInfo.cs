/*
 * Bindable entry for one channel's change-safe group, labelled with the channel type string and
 * channel number joined by a colon. Setting SafeGroup raises PropertyChanged for SafeGroup and
 * SafeGroupText, then calls the delegate given to the constructor, which the change-safe dialog
 * uses to copy the group to a stereo partner.
 */
using System;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class ChannelChangeSafeInfo: INotifyPropertyChanged
    {
        private ChangeSafeGroup m_SafeGroup;
		private Action<ChannelAreaInfo, ChangeSafeGroup> m_dlgSetStereoPareChangeSafeGroup;

        public ChannelChangeSafeInfo(ChannelAreaInfo cai, ChangeSafeGroup nSafeGroup, Action<ChannelAreaInfo,ChangeSafeGroup> dlgSetStereoPareChangeSafeGroup)
        {
            try
            {
                ChannelAreaInfo = cai;
                string chTypeName = DataConst.GetChannelTypeString(cai.ChArea);
                Label = string.Format("{0}:{1}", chTypeName, cai.Channel);
                // The group is stored directly, so no notification or partner update happens while
                // entries are built.
                m_SafeGroup = nSafeGroup;

				m_dlgSetStereoPareChangeSafeGroup = dlgSetStereoPareChangeSafeGroup;
			}
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
		}
        public ChannelAreaInfo ChannelAreaInfo { get; private set; }
        public string Label { get; private set; }
        
		public ChangeSafeGroup SafeGroup
		{
			get
			{
				return m_SafeGroup;
			}
			set
			{
				// Notifies and calls the delegate on every set, even when the value is unchanged.
				m_SafeGroup = value;
				NotifyPropertyChange("SafeGroup");
				NotifyPropertyChange("SafeGroupText");

				m_dlgSetStereoPareChangeSafeGroup.Invoke(ChannelAreaInfo, m_SafeGroup);
			}
		}
		public string SafeGroupText
        {
            get
            {
                return SafeGroup.ToString();
            }
        }

        #region イベント
        private void NotifyPropertyChange(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        
        public virtual event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
