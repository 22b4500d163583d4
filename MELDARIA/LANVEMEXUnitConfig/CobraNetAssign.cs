/*
 * Models CobraNet channel assignment. Each row is one channel with three selectable areas (input,
 * sub input, bus) and an enabled flag for each. The collection builds rows from a UnitConfigParam
 * and turns the selections back into an area per channel. In both flag arrays, indexes 0, 1 and 2
 * stand for input, sub input and bus, and SetCheck uses the same indexes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
	public class CobraNetAssignInfo : INotifyPropertyChanged
	{
		#region プロパティ

		public ChannelAttribute ChannelAttribute { get;  set; }

		/// <summary>
		/// Holds the running row number given by Attach.
		/// </summary>
		public int ChannelGroup { get;  set; }

		public string Name { get; set; }

		private bool[] m_bChecked = new bool[3];
		public bool IsInSelected
		{
			get { return m_bChecked[ 0]; }
			set
			{
				m_bChecked[ 0] = value;
				NotifyPropertyChange("IsInSelected");
			}
		}

		public bool IsSubInSelected
		{
			get { return m_bChecked[1]; }
			set
			{
				m_bChecked[1] = value;
				NotifyPropertyChange("IsSubInSelected");
			}
		}

		public bool IsBusSelected
		{
			get { return m_bChecked[2]; }
			set
			{
				m_bChecked[2] = value;
				NotifyPropertyChange("IsBusSelected");
			}
		}

		private bool[] m_bEnabled = new bool[3];
		public bool IsInEnabled
		{
			get { return m_bEnabled[0]; }
			set
			{
				m_bEnabled[0] = value;
				NotifyPropertyChange("IsInEnabled");
			}
		}

		public bool IsSubInEnabled
		{
			get { return m_bEnabled[1]; }
			set
			{
				m_bEnabled[1] = value;
				NotifyPropertyChange("IsSubInEnabled");
			}
		}

		public bool IsBusEnabled
		{
			get { return m_bEnabled[2]; }
			set
			{
				m_bEnabled[2] = value;
				NotifyPropertyChange("IsBusEnabled");
			}
		}

		#endregion

		#region コンストラクタ
		public CobraNetAssignInfo(ChannelAttribute ca, int nChannel, string sName, CHAREA nChArea)
		{
			ChannelAttribute = ca;
			ChannelGroup = nChannel;
			Name = sName;
			// At most one selection starts true, matching the channel's current area; nothing in
			// this class keeps them exclusive later.
			IsInSelected = (nChArea == CHAREA.COBRAInput);
			IsSubInSelected = (nChArea == CHAREA.CobraSubIn);
			IsBusSelected = (nChArea == CHAREA.CobraBus);
			// All three areas start enabled; no code in this file disables them.
			IsInEnabled = true;
			IsSubInEnabled = true;
			IsBusEnabled = true;
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Indexes outside 0 to 2 change nothing.
		/// </summary>
		public void SetCheck(int nIndex, bool bChecked)
		{
			switch (nIndex)
			{
				case 0:
					IsInSelected = bChecked;
					break;
				case 1:
					IsSubInSelected = bChecked;
					break;
				case 2:
					IsBusSelected = bChecked;
					break;
				default:
					return;
			}
		}
		#endregion

		#region イベント
		protected void NotifyPropertyChange(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;
		#endregion
	}

	/// <summary>
	/// Lists the unit's CobraNet input, sub input and bus channels; other areas are left out.
	/// </summary>
	public class CobraNetAssignCollection : ObservableCollection<CobraNetAssignInfo>
	{
		private UnitConfigParam m_ucp;

		#region コンストラクタ
		public CobraNetAssignCollection(UnitConfigParam ucp)
		{
			m_ucp = ucp;
			Clear();
			Attach(ucp);
		}
		#endregion

		#region メソッド
		private void Attach(UnitConfigParam ucp)
		{
			// Numbering starts at 1 and counts only listed rows; example: with an Input, a
			// COBRAInput and a CobraBus channel in that order, the rows get 1 and 2.
			int i = 1;
			foreach (KeyValuePair<ChannelAttribute, ChannelInfo> kvp in ucp.ChannelInfo)
			{
				switch (kvp.Value.ChArea)
				{
					case CHAREA.COBRAInput:
					case CHAREA.CobraSubIn:
					case CHAREA.CobraBus:
						Add(new CobraNetAssignInfo(kvp.Key, i, ChannelAssign.GetTitle(kvp.Key), kvp.Value.ChArea));
						++i;
						break;
					default:
						break;
				}
			}
		}

		public Dictionary<ChannelAttribute, CHAREA> GetResult()
		{
			Dictionary<ChannelAttribute, CHAREA> dic = new Dictionary<ChannelAttribute, CHAREA>();

			CHAREA nChArea = CHAREA.None;
			foreach (CobraNetAssignInfo cai in this)
			{
				// Precedence is input, then sub input, then bus; a row with both input and bus
				// ticked maps to COBRAInput.
				if (cai.IsInSelected)
				{
					nChArea = CHAREA.COBRAInput;
				}
				else if (cai.IsSubInSelected)
				{
					nChArea = CHAREA.CobraSubIn;
				}
				else if (cai.IsBusSelected)
				{
					nChArea = CHAREA.CobraBus;
				}
				dic[cai.ChannelAttribute] = nChArea;
			}
			return dic;
		}
		#endregion
	}
}
