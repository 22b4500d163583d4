/*
 * Bindable channel entry used for names and for change-safe groups, labelled with the channel type
 * string and channel number joined by a colon. Each constructor fills a different subset: the
 * first sets area, label and name, the second sets area, label, group and partner delegate, and
 * the third sets only a name. Name and SafeGroup raise PropertyChanged when set, and SafeGroup
 * also calls the stored delegate.
 */
using System;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
	public class NameInfo : System.ComponentModel.INotifyPropertyChanged
	{
		#region メンバ
		private string m_sName;
		private ChangeSafeGroup m_SafeGroup;
		private Action<ChannelAreaInfo, ChangeSafeGroup> m_dlgSetStereoPareChangeSafeGroup;

		#endregion

		#region コンストラクタ
		public NameInfo(ChannelAreaInfo cai, string sName)
		{
			try
			{
				ChannelAreaInfo = cai;
				string chTypeName = DataConst.GetChannelTypeString(cai.ChArea);
				// An empty name is replaced by the type string and channel number joined by a
				// space; a null name throws on Length, and the exception is logged and rethrown.
				if (sName.Length == 0)
				{
					sName = string.Format("{0} {1}", chTypeName, cai.Channel);
				}
				Label = string.Format("{0}:{1}", chTypeName, cai.Channel);
				m_sName = sName;
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		public NameInfo(ChannelAreaInfo cai, ChangeSafeGroup nSafeGroup, Action<ChannelAreaInfo, ChangeSafeGroup> dlgSetStereoPareChangeSafeGroup)
		{
			try
			{
				ChannelAreaInfo = cai;
				string chTypeName = DataConst.GetChannelTypeString(cai.ChArea);
				Label = string.Format("{0}:{1}", chTypeName, cai.Channel);
				m_SafeGroup = nSafeGroup;
				m_dlgSetStereoPareChangeSafeGroup = dlgSetStereoPareChangeSafeGroup;
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		public NameInfo(string sName)
		{
			try
			{
				// ChannelAreaInfo and Label stay unset with this constructor.
				m_sName = sName;
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}
		#endregion

		#region プロパティ
		public ChannelAreaInfo ChannelAreaInfo { get; private set; }
		public string Label { get; private set; }

		public String Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				m_sName = value;
				NotifyPropertyChange("Name");
			}
		}
		public ChangeSafeGroup SafeGroup
		{
			get
			{
				return m_SafeGroup;
			}
			set
			{
				// Notification and the delegate call happen on every set; SafeGroupText is
				// notified too because it is derived from SafeGroup.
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
		#endregion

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
