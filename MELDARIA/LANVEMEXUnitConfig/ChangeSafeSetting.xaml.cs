/*
 * Dialog that edits change-safe protection for one unit: whether it is on, which change-safe group
 * each channel belongs to, and which groups each memory protects. The constructor takes the
 * channel groups and reads the on/off state, power-on memory and per-memory presets from
 * DataStatic. InitControls builds one editable info object per channel and per memory, and
 * SetupControls binds them to panels. The power-on memory's panel is disabled and holds no groups.
 * Turning protection on asks for a power-on memory, turning it off resets every entry after
 * confirmation, and OK copies the edited state into the Result properties, which the caller reads
 * once DialogResult is true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.LANVEMEXUnitConfig
{
	/// <summary>
	/// ChangeSafeSetting.xaml の相互作用ロジック
	/// </summary>
	public partial class ChangeSafeSetting : Window
	{
		#region プロパティ

		public UnitIDType UnitID { get; private set; }

		/// <summary>
		/// Read from DataStatic on each access rather than stored, like OriginalPrimaryMemory
		/// below.
		/// </summary>
		public bool OriginalUse { get { return DataStatic.IsChangeSafeEnabled(); } }
		public bool ResultUse { get; private set; }

		public int OriginalPrimaryMemory { get { return DataStatic.GetPowerOnMemoryNo(); } }
		public int ResultPrimaryMemory { get; private set; }
		
		
		/// <summary>
		/// Channel groups as passed in; OK compares against them, also after protection is
		/// switched off.
		/// </summary>
		private Dictionary<ChannelAreaInfo, ChangeSafeGroup> OriginalChannel { get; set; }
		/// <summary>
		/// After OK, holds only channels whose group differs from OriginalChannel; it stays empty
		/// when protection ends up off.
		/// </summary>
		public Dictionary<ChannelAreaInfo, ChangeSafeGroup> ResultChannel { get; private set; }
		
		/// <summary>
		/// Filled with stored presets by InitControls; ClearControls overwrites it with all-false
		/// sets, and a power-on memory swap restores the old power-on memory from here.
		/// </summary>
		public Dictionary<int, Dictionary<ChangeSafeGroup, bool>> OriginalMemory { get; private set; }
		/// <summary>
		/// After OK with protection on, holds every memory, changed or not.
		/// </summary>
		public Dictionary<int, Dictionary<ChangeSafeGroup, bool>> ResultMemory { get; private set; }
		#endregion

		#region メンバ
		/// <summary>
		/// Working channel entries keyed by area, then by channel number; the NameElement panels
		/// are bound to these objects.
		/// </summary>
		Dictionary<CHAREA, Dictionary<int, ChannelChangeSafeInfo>> m_dicChannelInfo = new Dictionary<CHAREA, Dictionary<int, ChannelChangeSafeInfo>>();
		/// <summary>
		/// Working memory entries; the power-on memory's entry is replaced by an all-false set.
		/// </summary>
		Dictionary<int, MemoryChangeSafeInfo> m_dicMemoryInfo = new Dictionary<int, MemoryChangeSafeInfo>();
		/// <summary>
		/// Memory panels are created once and reused on every SetupControls call, while the channel
		/// panels are rebuilt each time.
		/// </summary>
		Dictionary<int, ChangeSafeSelectionPanel> m_dicPanelMemory = new Dictionary<int, ChangeSafeSelectionPanel>();
		#endregion

		#region コンストラクタ
		public ChangeSafeSetting(
			UnitIDType nUnitID,
			Dictionary<ChannelAreaInfo, ChangeSafeGroup> dicChannel,
			bool bEnabled
			)
		{
			try
			{
				InitializeComponent();
				UnitID = nUnitID;
				Title = Properties.Resources.CHANGESAFE;
				m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
				m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
				m_chkEnableChangeSafe.Content = Properties.Resources.CHANGESAFEENABLE;
				m_grpChannel.Header = Properties.Resources.CHANNELSETTING;
				m_tbInputName.Text = Properties.Resources.INPUT_CHANNEL;
				m_tbBusName.Text = Properties.Resources.BUS_CHANNEL;
				m_tbOutputName.Text = Properties.Resources.OUTPUT_CHANNEL;
				m_grpMemory.Header = Properties.Resources.MEMORYSETTING;
				m_chkEnableChangeSafe.IsChecked = OriginalUse;
				m_grpChannel.IsEnabled = OriginalUse;
				m_grpMemory.IsEnabled = OriginalUse;
				ResultPrimaryMemory = OriginalPrimaryMemory;
				OriginalChannel = dicChannel;
				ResultChannel = new Dictionary<ChannelAreaInfo, ChangeSafeGroup>();
				OriginalMemory = new Dictionary<int, Dictionary<ChangeSafeGroup, bool>>();
				ResultMemory = new Dictionary<int, Dictionary<ChangeSafeGroup, bool>>();

				// Every area must have its inner dictionary before InitControls, which indexes
				// m_dicChannelInfo[area] without checking.
				foreach( CHAREA nCh in DataConst.FlowChAreaEnumeration())
				{
					m_dicChannelInfo[nCh] = new Dictionary<int, ChannelChangeSafeInfo>();
				}
				
				
				
				InitControls();
				// Runs after InitControls because it only updates an info entry and a panel that
				// already exist for that memory number.
				SetupPrimaryMemoryControl(ResultPrimaryMemory);
				// When editing is not allowed, the checkbox, both groups and OK are disabled, and
				// a tooltip gives the reason.
				if (!bEnabled)
				{
					m_chkEnableChangeSafe.IsEnabled = false;
					m_grpChannel.IsEnabled = false;
					m_grpMemory.IsEnabled = false;
					m_btnOK.IsEnabled = false;
					this.ToolTip = new ToolTip() { Content = MELDARIA.LANVEMEX.Data.Properties.Resources.MES_SETTING_DISABLE };
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}
		#endregion

		#region イベント
		private void m_chkEnableChangeSafe_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// WPF raises Click after the check state toggles, so true here means the user has
				// just switched protection on.
				if (m_chkEnableChangeSafe.IsChecked == true)
				{
					var dw = new PrimaryMemorySettingDialog(OriginalPrimaryMemory);
					dw.Owner = this;
					if (dw.ShowDialog() == true)
					{
						// The memory locked so far gets its own entry back, and SetupControls
						// re-enables its panel before the new power-on memory is locked.
						if (m_dicMemoryInfo.ContainsKey(ResultPrimaryMemory))
						{
							m_dicMemoryInfo[ResultPrimaryMemory] = new MemoryChangeSafeInfo(ResultPrimaryMemory, OriginalMemory[ResultPrimaryMemory]);
						}
						ResultPrimaryMemory = dw.ResultPrimaryMemory;
						SetupControls();
						SetupPrimaryMemoryControl(ResultPrimaryMemory);
					}
					else
					{
						// Cancelling the power-on memory dialog undoes the tick.
						m_chkEnableChangeSafe.IsChecked = false;
					}
				}
				else
				{
					// Switching off asks first; Yes resets every channel and memory to no
					// protection, and any other answer ticks the box again.
					MessageBoxResult rl = MessageBox.Show(this, Properties.Resources.MES_CHANGESAFE_CLEAR, "D-2000 Series", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
					switch (rl)
					{
						case MessageBoxResult.Yes:
							ClearControls();
							break;
						case MessageBoxResult.No:
						default:
							m_chkEnableChangeSafe.IsChecked = true;
							break;
					}
					
				}
				// Group enablement follows the final state, after any revert above.
				bool bEnabled = (m_chkEnableChangeSafe.IsChecked==true);
				m_grpChannel.IsEnabled = bEnabled;
				m_grpMemory.IsEnabled = bEnabled;
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void m_btnOK_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Moving focus to OK first makes any focused editor lose focus, so a binding that
				// updates on lost focus has written its value before it is read.
				m_btnOK.Focus();
				
				ResultUse = m_chkEnableChangeSafe.IsChecked.Value;
				// When protection is off, ResultChannel and ResultMemory stay empty and only
				// ResultUse reports the change.
				if (ResultUse)
				{
					foreach (var kvp in m_dicChannelInfo.Values)
					{
						foreach (ChannelChangeSafeInfo info in kvp.Values)
						{
							// Example: a channel passed in as None and set to a group is added,
							// while one left as passed in is not.
							if (OriginalChannel[info.ChannelAreaInfo] != info.SafeGroup)
							{
								ResultChannel[info.ChannelAreaInfo] = info.SafeGroup;
							}
						}
					}

					foreach (MemoryChangeSafeInfo info in m_dicMemoryInfo.Values)
					{
						// The power-on memory carries the all-false set from
						// SetupPrimaryMemoryControl.
						ResultMemory[info.No] = info.ChangeSafe;
					}
				}
 				m_dpInput.Children.Clear();
 				m_dpOutput.Children.Clear();
 				m_dpBus.Children.Clear();
 				m_dpMemory.Children.Clear();
				DialogResult = true;
				Close();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}
		#endregion
	
		#region コントロール
		private void InitControls()
		{
 			foreach( var kvp in OriginalChannel)
 			{
				// Each key's area must be one seeded in the constructor, or this indexer throws
				// KeyNotFoundException.
				m_dicChannelInfo[kvp.Key.ChArea][kvp.Key.Channel] = CreateNewChannelChangeSafeInfo(kvp.Key, kvp.Value);
			}

			foreach (int nMemNo in DataConst.MemoryEnumeration())
			{
				OriginalMemory[nMemNo] = DataStatic.GetChangeSafePresets(nMemNo);
				m_dicMemoryInfo[nMemNo] = new MemoryChangeSafeInfo(nMemNo, OriginalMemory[nMemNo]);
			}
			
			SetupControls();
		}

		private void ClearControls()
		{
			// OriginalChannel stays the baseline, so OK also reports the channels the reset cleared.
			foreach (var kvp in OriginalChannel)
			{
				m_dicChannelInfo[kvp.Key.ChArea][kvp.Key.Channel] = CreateNewChannelChangeSafeInfo(kvp.Key, ChangeSafeGroup.None);
			}

			foreach (int nMemNo in DataConst.MemoryEnumeration())
			{
				// Because OriginalMemory is overwritten, a later power-on memory change gives the
				// old power-on memory all groups off instead of its stored presets.
				OriginalMemory[nMemNo] = CreateNewChangeSafeInfo();
				m_dicMemoryInfo[nMemNo] = new MemoryChangeSafeInfo(nMemNo, OriginalMemory[nMemNo] );
			}
			
			SetupControls();
		}

		private void SetupControls()
		{
			m_dpInput.Children.Clear();
			m_dpOutput.Children.Clear();
			m_dpBus.Children.Clear();
			// Adds one NameElement per channel of the given area, in OriginalChannel order, bound
			// to the current working entry.
			Action<CHAREA, DockPanel> dlgSetupChSafeSetting = (nChArea, panel) =>
			{
				foreach (var kvp in OriginalChannel)
				{
					if (kvp.Key.ChArea == nChArea)
					{
						ChannelChangeSafeInfo cci = m_dicChannelInfo[kvp.Key.ChArea][kvp.Key.Channel];
						panel.Children.Add( new NameElement( cci));
					}
				}
			};


 			// Order fixes the layout: each section's areas (DataConst.IsInputSection, IsBusSection,
 			// IsOutputSection) go in its column.
 			dlgSetupChSafeSetting(CHAREA.COBRAInput, m_dpInput);
 			dlgSetupChSafeSetting(CHAREA.Input, m_dpInput);
			dlgSetupChSafeSetting(CHAREA.ExtInBus, m_dpBus);
 			dlgSetupChSafeSetting(CHAREA.CobraBus, m_dpBus);
 			dlgSetupChSafeSetting(CHAREA.AudioBus, m_dpBus);
 			dlgSetupChSafeSetting(CHAREA.COBRAOutput, m_dpOutput);
 			dlgSetupChSafeSetting(CHAREA.Output, m_dpOutput);

			foreach (int nMemNo in DataConst.MemoryEnumeration())
			{
				// Panels are added to m_dpMemory only the first time. After that they are
				// re-enabled and rebound to the current entry on each call, which undoes an
				// earlier lock of the power-on memory.
				if (!m_dicPanelMemory.ContainsKey(nMemNo))
				{
					ChangeSafeSelectionPanel tbs = new ChangeSafeSelectionPanel();
					m_dicPanelMemory[nMemNo] = tbs;
					m_dpMemory.Children.Add(tbs);
				}
				m_dicPanelMemory[nMemNo].IsEnabled = true;
				m_dicPanelMemory[nMemNo].SetMemoryChangeSafeInfo( m_dicMemoryInfo[nMemNo]);
			}
		}

		/// <summary>
		/// Gives the power-on memory a fresh all-false group set and disables its panel so it
		/// cannot be edited; a number missing from both dictionaries changes nothing.
		/// </summary>
		private void SetupPrimaryMemoryControl( int nPrimaryMemoryNo)
		{
			MemoryChangeSafeInfo msi = new MemoryChangeSafeInfo( nPrimaryMemoryNo, CreateNewChangeSafeInfo());
			if( m_dicMemoryInfo.ContainsKey(nPrimaryMemoryNo)){
				m_dicMemoryInfo[nPrimaryMemoryNo] = msi;
			}
			if( m_dicPanelMemory.ContainsKey( nPrimaryMemoryNo)){
				m_dicPanelMemory[nPrimaryMemoryNo].IsEnabled = false;
				m_dicPanelMemory[nPrimaryMemoryNo].SetMemoryChangeSafeInfo( msi);
			}
		}
		#endregion

		#region メソッド

		private ChannelChangeSafeInfo CreateNewChannelChangeSafeInfo(ChannelAreaInfo cai, ChangeSafeGroup csg)
		{
			// Each channel entry calls back here when its group is set, so the change carries over
			// to the stereo partner.
			Action <ChannelAreaInfo, ChangeSafeGroup> dlgSetStereoPareChangeSafeGroup = (caiSelf, nSafeGroup) =>
			{
				SetStereoPairChangeSafeGroup(caiSelf, nSafeGroup);
			};

			return new ChannelChangeSafeInfo(cai, csg, dlgSetStereoPareChangeSafeGroup);
		}

		/// <summary>
		/// Sets all four protectable groups to false; None has no entry.
		/// </summary>
		private Dictionary<ChangeSafeGroup, bool> CreateNewChangeSafeInfo()
		{
			Dictionary<ChangeSafeGroup, bool> dicNewMmeory = new Dictionary<ChangeSafeGroup,bool>();
			dicNewMmeory[ChangeSafeGroup.セーフI] = false;
			dicNewMmeory[ChangeSafeGroup.セーフII] = false;
			dicNewMmeory[ChangeSafeGroup.録音] = false;
			dicNewMmeory[ChangeSafeGroup.ベーシック] = false;
			return dicNewMmeory;
		}


		/// <summary>
		/// Scans only the target's area; it returns null when no entry matches, for example when
		/// the partner was not passed in.
		/// </summary>
		private ChannelChangeSafeInfo GetChannelChangeSafeInfo(ChannelAreaInfo caiTarget)
		{
			var ct = caiTarget.ChArea;
			foreach (var kvp in m_dicChannelInfo[ct])
			{
				if (kvp.Value.ChannelAreaInfo==caiTarget)
				{
					return kvp.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// 入力が「ステレオリンク（Cより発生）」
		/// 片方のみを書き換えた場合は、自動で対象
		/// chをリンクさせる。
		/// </summary>
		private void SetStereoPairChangeSafeGroup(ChannelAreaInfo cai, ChangeSafeGroup nSafeGroup)
		{
			bool bUsingStereo = DataConfig.GetDB(UnitID).IsUsingStereo(cai.ChArea,cai.Channel);
			if( bUsingStereo)
			{
				int nPairCh = DataConst.GetStereoPairChannelNo(cai.Channel);
				ChannelAreaInfo caiStr = ChannelAreaInfo.GetChannelAreaInfo( cai.ChArea, nPairCh);
				ChannelChangeSafeInfo cci = GetChannelChangeSafeInfo(caiStr);
				// Trace: setting channel A calls this for A. If A is stereo, partner B is set, and
				// B's setter calls back for B. That call finds A already in the new group and
				// stops, so this check ends the exchange after one round.
				if (cci != null && cci.SafeGroup != nSafeGroup)
				{
					cci.SafeGroup = nSafeGroup;
				}
			}
		}
		#endregion


	}
}
