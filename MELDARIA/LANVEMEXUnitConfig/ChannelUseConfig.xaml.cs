/*
 * Lets the user set each input and output channel to audio, external-input bus or monitor use.
 * OnSetActive rebuilds the two row collections from m_ucp and records each channel's starting use
 * code, so it must run before the radio handlers or OnSetInactive; until then the collections are
 * null. The radio handlers set m_bChanged and rerun paired Validate/Invalidate passes that enable
 * or disable the ExtIn and Monitor choices from current counts. On Back or Next, OnSetInactive
 * moves only channels whose code changed, renumbers each area, rebuilds filter layouts and maps
 * MonitorInput channels to units.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
	/// <summary>
	/// ChannelUseConfig.xaml の相互作用ロジック
	/// </summary>
	public partial class ChannelUseConfig : UserControl, IPropertyPage
	{
		/// <summary>
		/// Shared configuration whose channel areas, filter numbers and monitor settings this page
		/// reads and rewrites.
		/// </summary>
		UnitConfigParam m_ucp;
		/// <summary>
		/// Input rows (built with false) and output rows (built with true), recreated and bound to
		/// the list views on every OnSetActive.
		/// </summary>
		ChannelUseCollection m_clcInput;
		ChannelUseCollection m_clcOutput;
		/// <summary>
		/// Holds the use code each channel had when the page opened: 1 for Input and Output, 2 for
		/// ExtInBus, 3 for MonitorInput and MonitorOutput. Every key of a GetResult dictionary must
		/// be present here, or the lookups in the Apply methods throw KeyNotFoundException.
		/// </summary>
		Dictionary<ChannelAttribute, int> m_dicCAInfo = new Dictionary<ChannelAttribute, int>();
		/// <summary>
		/// Set by every radio handler and by InvalidateExtIn when it demotes rows; OnSetInactive
		/// applies results only while it is true, then clears it.
		/// </summary>
		bool m_bChanged;

		public ChannelUseConfig(UnitConfigParam ucp)
		{
			try
			{
				InitializeComponent();
				m_ucp = ucp;
				m_tbUseInput.Text = Properties.Resources.INPUTCHANNELUSE;
				m_tbUseOutput.Text = Properties.Resources.OUTPUTCHANNELUSE;
			}
			catch (Exception ex)
			{
				// The error is logged and then thrown again, so a failed construction still
				// reaches the caller.
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		public PropertySheet ParentSheet { get; set; }
		public string SheetTitle { get { return Properties.Resources.CHANNELUSE; } }

		#region RadioButton Event Handler

		/// <summary>
		/// チェック時.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_rdbAudio_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				// Picking audio can only raise the audio counts, so only the enabling passes run
				// here.
				m_bChanged = true;
				
				ValidateExtIn();
				ValidateInputMonitor();
				ValidateOutputMonitor();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		/// <summary>
		/// チェック時.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_rdbExtIn_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				m_bChanged = true;

				// ExtIn raises the ExtIn count and lowers the audio count. The input-monitor pair
				// runs Invalidate then Validate; their conditions are exact complements, so the
				// choice ends up disabled or re-enabled to match the new count.
				InvalidateExtIn();
				InvalidateInputMonitor();
				ValidateInputMonitor();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		/// <summary>
		/// チェック時.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_rdbMonitor_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				// The ExtIn pair runs in disable-then-enable order so ExtIn settles on whichever
				// state the new counts call for.
				m_bChanged = true;

				InvalidateExtIn();
				ValidateExtIn();
				InvalidateInputMonitor();
				InvalidateOutputMonitor();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		#endregion

		#region Get Audio In Count

		/// <summary>
		/// Counts selected audio rows on slot, CobreNet or ConsoleIn channels. The ExtIn and
		/// input-monitor limits read this count.
		/// </summary>
		private int GetAudioInCount(ChannelUseCollection lstChannelUse)
		{
			int nAudioInCount = 0;
			foreach (ChannelUseInfo cui in lstChannelUse)
			{
				if (cui.IsAudioSelected)
				{
					// ConsoleIn counts as an audio input. GetAudioOutCount leaves it out.
					if (cui.ChannelAttribute.IsSlotAudio
						|| cui.ChannelAttribute.IsCobreNetAudio
						|| cui.ChannelAttribute.PhysicalNo == PhysicalNo.ConsoleIn)
						nAudioInCount++;
				}
			}
			return nAudioInCount;
		}
		#endregion

		#region Get ExtIn Count
		/// <summary>
		/// Rows whose ExtIn choice is selected, whatever the channel type.
		/// </summary>
		private int GetExtInCount(ChannelUseCollection lstChannelUse)
		{
			int nExtInCount = 0;
			foreach (ChannelUseInfo cui in lstChannelUse)
			{
				if (cui.IsExtInSelected)
					nExtInCount++;
			}
			return nExtInCount;
		}
		#endregion

		#region Get Monitor Count
		private int GetMonitorCount(ChannelUseCollection lstChannelUse)
		{
			int nMonitor = 0;
			foreach (ChannelUseInfo cui in lstChannelUse)
			{
				if (cui.IsMonitorSelected)
					nMonitor++;
			}
			return nMonitor;
		}
		#endregion

		#region Get Audio Out Count
		/// <summary>
		/// Same as GetAudioInCount without ConsoleIn. The output-monitor limit reads this count.
		/// </summary>
		private int GetAudioOutCount(ChannelUseCollection lstChannelUse)
		{
			int nAudioInCount = 0;
			foreach (ChannelUseInfo cui in lstChannelUse)
			{
				if (cui.IsAudioSelected)
				{
					if (cui.ChannelAttribute.IsSlotAudio
						|| cui.ChannelAttribute.IsCobreNetAudio)
						nAudioInCount++;
				}
			}
			return nAudioInCount;
		}

		#endregion

		#region Valide Ext In

		/// <summary>
		/// Only enables, never disables. Example: 1 audio row plus a TempCobraInputNum of 1 gives
		/// 2, which is more than 1; with 1 ExtIn selected, every input row's ExtIn choice is
		/// enabled.
		/// </summary>
		private void ValidateExtIn()
		{
			int nAudioInCount = GetAudioInCount(m_clcInput);

			int nCobraChCount = m_ucp.TempCobraInputNum;
			int nExtInCount = GetExtInCount(m_clcInput);

			if (nAudioInCount + nCobraChCount > 1 && nExtInCount < 2)
			{
				foreach (ChannelUseInfo cui in m_clcInput)
				{
					if (!cui.IsEnabledExtIn)
						cui.IsEnabledExtIn = true;
				}
			}
		}

		private void InvalidateExtIn()
		{
			int nAudioInCount = GetAudioInCount(m_clcInput);
			int nCobraChCount = m_ucp.TempCobraInputNum;
			int nExtInCount = GetExtInCount(m_clcInput);


			// Exact complement of the ValidateExtIn condition: at most one source, or two ExtIn
			// already chosen.
			if (nAudioInCount + nCobraChCount <= 1 || nExtInCount >= 2)
			{
				// With no audio or Cobra input left, at most one ExtIn selection may stay. The
				// list is in collection order and the loop runs from the end down to index 1, so
				// the first stays. Example: ExtIn rows A, B, C leave C and B as audio and A as
				// ExtIn.
				if (nAudioInCount + nCobraChCount <= 0)
				{
					List<ChannelUseInfo> lstCui = new List<ChannelUseInfo>();
					foreach (ChannelUseInfo cui in m_clcInput)
					{
						if (cui.IsExtInSelected)
							lstCui.Add(cui);
					}
					if (lstCui.Count >= 2)
					{
						for (int i = lstCui.Count - 1; i >= 1; i--)
						{
							lstCui[i].IsExtInSelected = false;
							lstCui[i].IsAudioSelected = true;
						}
						// The rows changed without a radio click, so the flag makes OnSetInactive
						// apply the demotion.
						m_bChanged = true;
					}
				}
				// Rows that already chose ExtIn keep their state, so the choice can still be
				// undone.
				foreach (ChannelUseInfo cui in m_clcInput)
				{
					if (!cui.IsExtInSelected)
						cui.IsEnabledExtIn = false;
				}
			}
		}

		#endregion

		#region Valide Input Monitor

		private void ValidateInputMonitor()
		{
			int nAudioInCount = GetAudioInCount(m_clcInput);
			int nMonitorCount = GetMonitorCount(m_clcInput);

			// More than one audio input and fewer than 3 monitors. Example: 2 audio rows and 3
			// monitors leave the choice unchanged, because the limit of 3 is reached.
			if (nAudioInCount > 1 && nMonitorCount < 3)
			{
				foreach (ChannelUseInfo cui in m_clcInput)
				{
					if (!cui.IsEnabledMonitor)
						cui.IsEnabledMonitor = true;
				}
			}
		}

		private void InvalidateInputMonitor()
		{
			int nAudioInCount = GetAudioInCount(m_clcInput);
			int nMonitorCount = GetMonitorCount(m_clcInput);

			if (nAudioInCount < 2 || nMonitorCount >= 3)
			{
				foreach (ChannelUseInfo cui in m_clcInput)
				{
					if (!cui.IsMonitorSelected)
						cui.IsEnabledMonitor = false;
				}
			}
		}
		#endregion

		#region Valide Output Monitor

		private void ValidateOutputMonitor()
		{
			int nAudioInCount = GetAudioOutCount(m_clcOutput);
			int nMonitorCount = GetMonitorCount(m_clcOutput);

			// Same rule for outputs with a limit of 4 monitors, counted with GetAudioOutCount so
			// ConsoleIn is left out.
			if (nAudioInCount > 1 && nMonitorCount < 4)
			{
				foreach (ChannelUseInfo cui in m_clcOutput)
				{
					if (!cui.IsEnabledMonitor)
						cui.IsEnabledMonitor = true;
				}
			}
		}

		private void InvalidateOutputMonitor()
		{
			int nAudioInCount = GetAudioOutCount(m_clcOutput);
			int nMonitorCount = GetMonitorCount(m_clcOutput);

			if (nAudioInCount < 2 || nMonitorCount >= 4)
			{
				foreach (ChannelUseInfo cui in m_clcOutput)
				{
					if (!cui.IsMonitorSelected)
						cui.IsEnabledMonitor = false;
				}
			}
		}

		#endregion

		#region OnSetActive / OnSetInactive

		/// <summary>
		/// Rebuilding on each activation makes the rows reflect m_ucp as it stands now. Channels in
		/// areas other than the five listed get no code.
		/// </summary>
		public bool OnSetActive()
		{
			m_clcInput = new ChannelUseCollection(m_ucp, false);
			m_clcOutput = new ChannelUseCollection(m_ucp, true);
			m_lvConfigInput.ItemsSource = m_clcInput;
			m_lvConfigOutput.ItemsSource = m_clcOutput;
			// Cleared so codes from an earlier activation do not survive into this comparison
			// base.
			m_dicCAInfo.Clear();
			foreach (KeyValuePair<ChannelAttribute, ChannelInfo> kvp in m_ucp.ChannelInfo)
			{
				switch (kvp.Value.ChArea)
				{
					case CHAREA.Input:
					case CHAREA.Output:
						m_dicCAInfo[kvp.Key] = 1;
						break;
					case CHAREA.ExtInBus:
						m_dicCAInfo[kvp.Key] = 2;
						break;
					case CHAREA.MonitorInput:
					case CHAREA.MonitorOutput:
						m_dicCAInfo[kvp.Key] = 3;
						break;
				}
			}

			m_ucp.RecalcInputChannelNum();
			m_ucp.RecalcOutputChannelNum();
			
			// Only the disabling passes run here, so choices whose limits are already met start
			// disabled.
			InvalidateExtIn();
			InvalidateInputMonitor();
			InvalidateOutputMonitor();

			foreach (ChannelUseInfo cui in m_clcInput)
			{
				if (cui.ChannelAttribute.PhysicalNo == PhysicalNo.ConsoleIn)
				{
					// ConsoleIn can only be audio. Hidden keeps the cell's space, so the rows stay
					// aligned.
					cui.VisibilityExtIn = Visibility.Hidden;
					cui.VisibilityMonitor = Visibility.Hidden;
				}
			}
			return true;
		}

		/// <summary>
		/// For channels whose code did not change, adds those already in nChArea with a channel
		/// number above 0 to the compaction, before any moved channel is added.
		/// </summary>
		private void SetNotChangedChannels(Dictionary<ChannelAttribute, int> dicCAInfo, CHAREA nChArea, Action<ChannelInfo> dlgAddChannelInfo)
		{
			foreach (ChannelAttribute ca in dicCAInfo.Keys)
			{
				if (m_dicCAInfo[ca] == dicCAInfo[ca])
				{
					ChannelInfo ci = m_ucp.ChannelInfo[ca];
					if (ci.ChArea == nChArea && ci.Channel > 0)
					{
						dlgAddChannelInfo(ci);
					}
				}
			}
		}

		/// <summary>
		/// For unchanged channels, m_ucp.PrepareFilterNum feeds their filter counts to the given
		/// layout callback.
		/// </summary>
		private void SetNotChangedChannels(Dictionary<ChannelAttribute, int> dicCAInfo, Action<ChannelAttribute, ChannelAreaInfo, int, bool> dlgAddFilterNum)
		{
			foreach (ChannelAttribute ca in dicCAInfo.Keys)
			{
				if (m_dicCAInfo[ca] == dicCAInfo[ca])
				{
					m_ucp.PrepareFilterNum(ca, dlgAddFilterNum);
				}
			}
		}

		private static IEnumerable<CHAREA> InputChAreaEnumeration()
		{
			yield return CHAREA.Input;
			yield return CHAREA.ExtInBus;
			yield return CHAREA.MonitorInput;
		}

		/// <summary>
		/// One ChannelCompaction per input area, seeded with unchanged members first; changed
		/// channels are then moved in, and each area is compacted once all members are in.
		/// </summary>
		private void ApplyInputChAreas(Dictionary<ChannelAttribute, int> dicCAInfo)
		{
			Dictionary<CHAREA, ChannelCompaction> dicChannelCompaction = new Dictionary<CHAREA, ChannelCompaction>();

			foreach (CHAREA chArea in InputChAreaEnumeration())
			{
				ChannelCompaction cc = new ChannelCompaction(chArea);
				SetNotChangedChannels(dicCAInfo, chArea, cc.AddChannelInfo);
				dicChannelCompaction[chArea] = cc;
			}

			// A moved channel gets its new area, channel -1 and a ChannelNum of 2 before being
			// queued, so compaction gives it a number in that area.
			Action<CHAREA, ChannelInfo> dlgModifyRelation = (nChArea, ci) =>
				{
					ci.SetChArea(nChArea);
					ci.SetChannel(-1);
					ci.ChannelNum = 2;
					dicChannelCompaction[nChArea].AddChannelInfo(ci);
				};

			foreach (ChannelAttribute ca in dicCAInfo.Keys)
			{
				if (m_dicCAInfo[ca] != dicCAInfo[ca])
				{
					ChannelInfo ci = m_ucp.ChannelInfo[ca];
					int nArea = dicCAInfo[ca];
					// Code 1 sends a slot or ConsoleIn channel back to Input. Code 2 goes to
					// ExtInBus and code 3 to MonitorInput. Any other physical number is left where
					// it is.
					switch (nArea)
					{
						case 1:
							if (ca.IsSlotAudio || ca.PhysicalNo == PhysicalNo.ConsoleIn)
							{
								dlgModifyRelation(CHAREA.Input, ci);
							}
							break;
						case 2:
							dlgModifyRelation(CHAREA.ExtInBus, ci);
							break;
						case 3:
							dlgModifyRelation(CHAREA.MonitorInput, ci);
							break;
					}
				}
			}

			// Runs only after every channel is added, so each area is numbered once with its full
			// membership.
			foreach (CHAREA chArea in InputChAreaEnumeration())
			{
				dicChannelCompaction[chArea].DoCompaction();
			}
		}

		private static IEnumerable<CHAREA> OutputChAreaEnumeration()
		{
			yield return CHAREA.Output;
			yield return CHAREA.MonitorOutput;
		}


		/// <summary>
		/// Output counterpart of ApplyInputChAreas, over Output and MonitorOutput.
		/// </summary>
		private void ApplyOutputChAreas(Dictionary<ChannelAttribute, int> dicCAInfo)
		{
			Dictionary<CHAREA, ChannelCompaction> dicChannelCompaction = new Dictionary<CHAREA, ChannelCompaction>();

			foreach (CHAREA chArea in OutputChAreaEnumeration())
			{
				ChannelCompaction cc = new ChannelCompaction(chArea);
				SetNotChangedChannels(dicCAInfo, chArea, cc.AddChannelInfo);
				dicChannelCompaction[chArea] = cc;
			}

			Action<CHAREA, ChannelInfo> dlgModifyRelation = (nChArea, ci) =>
			{
				ci.SetChArea(nChArea);
				ci.SetChannel(-1);
				ci.ChannelNum = 2;
				dicChannelCompaction[nChArea].AddChannelInfo(ci);
			};

			foreach (ChannelAttribute ca in dicCAInfo.Keys)
			{
				if (m_dicCAInfo[ca] != dicCAInfo[ca])
				{
					ChannelInfo ci = m_ucp.ChannelInfo[ca];
					int nArea = dicCAInfo[ca];
					// Code 1 moves only slot audio back to Output, and code 3 goes to
					// MonitorOutput. Any other code, 2 included, leaves the channel where it is.
					switch (nArea)
					{
						case 1:
							if (ca.IsSlotAudio)
							{
								dlgModifyRelation(CHAREA.Output, ci);
							}
							break;
						case 3:
							dlgModifyRelation(CHAREA.MonitorOutput, ci);
							break;
					}
				}
			}

			foreach (CHAREA chArea in OutputChAreaEnumeration())
			{
				dicChannelCompaction[chArea].DoCompaction();
			}
		}

		/// <summary>
		/// Two layouts are built with indexes 0 and 1 and their DataConst filter counts, and
		/// unchanged channels are seeded first. A channel returning to Input adds 6 filters to each
		/// layout if it is Slot1..Slot8 by enum range, or ConsoleIn.
		/// </summary>
		private void ApplyInputFilterNum(Dictionary<ChannelAttribute, int> dicCAInfo)
		{
			FilterLayout fl216 = new FilterLayout(0, DataConst.M_DSP0FILTERNUM);
			FilterLayout fl192 = new FilterLayout(1, DataConst.M_DSP1FILTERNUM);

			SetNotChangedChannels(dicCAInfo, fl216.AddFilterNum);
			SetNotChangedChannels(dicCAInfo, fl192.AddFilterNum);

			foreach (ChannelAttribute ca in dicCAInfo.Keys)
			{
				if (m_dicCAInfo[ca] != dicCAInfo[ca])
				{
					ChannelInfo ci = m_ucp.ChannelInfo[ca];
					int nArea = dicCAInfo[ca];
					switch (nArea)
					{
						case 1:
							if ((int)ca.PhysicalNo >= (int)PhysicalNo.Slot1 
								&& (int)ca.PhysicalNo <= (int)PhysicalNo.Slot8)
							{
								m_ucp.AddFilterNum(ca, ci, fl216.AddFilterNum, 6);
								m_ucp.AddFilterNum(ca, ci, fl192.AddFilterNum, 6);
							}
							else if (ca.PhysicalNo == PhysicalNo.ConsoleIn)
							{
								m_ucp.AddFilterNum(ca, ci, fl216.AddFilterNum, 6);
								m_ucp.AddFilterNum(ca, ci, fl192.AddFilterNum, 6);
							}
							break;
					}
				}
			}
			// Input filter info is cleared only after all counts are gathered, and just before
			// both layouts write into m_ucp.FilterNums.
			m_ucp.ClearFilterNumInfo(CHAREA.Input);

			fl216.DoLayout(m_ucp.FilterNums);
			fl192.DoLayout(m_ucp.FilterNums);
		}

		/// <summary>
		/// Like ApplyInputFilterNum, but only slot channels returning to Output are counted, with
		/// 12 filters each.
		/// </summary>
		private void ApplyOutputFilterNum(Dictionary<ChannelAttribute, int> dicCAInfo)
		{
			FilterLayout fl216 = new FilterLayout(0, DataConst.M_DSP0FILTERNUM);
			FilterLayout fl192 = new FilterLayout(1, DataConst.M_DSP1FILTERNUM);

			SetNotChangedChannels(dicCAInfo, fl216.AddFilterNum);
			SetNotChangedChannels(dicCAInfo, fl192.AddFilterNum);

			foreach (ChannelAttribute ca in dicCAInfo.Keys)
			{
				if (m_dicCAInfo[ca] != dicCAInfo[ca])
				{
					ChannelInfo ci = m_ucp.ChannelInfo[ca];
					int nArea = dicCAInfo[ca];
					switch (nArea)
					{
						case 1:
							if ((int)ca.PhysicalNo >= (int)PhysicalNo.Slot1 
								&& (int)ca.PhysicalNo <= (int)PhysicalNo.Slot8)
							{
								m_ucp.AddFilterNum(ca, ci, fl216.AddFilterNum, 12);
								m_ucp.AddFilterNum(ca, ci, fl192.AddFilterNum, 12);
							}
							break;
					}
				}
			}
			m_ucp.ClearFilterNumInfo(CHAREA.Output);

			fl216.DoLayout(m_ucp.FilterNums);
			fl192.DoLayout(m_ucp.FilterNums);

			// Called after the output layouts are written to m_ucp.FilterNums.
			m_ucp.SettingInitMonitorCfg();
		}

		private bool OnSetInactive()
		{
			// With no change nothing is applied, but the channel counts below are still
			// recalculated.
			if (m_bChanged)
			{
				m_bChanged = false;

				Dictionary<ChannelAttribute, int> dicCAInfoInput = m_clcInput.GetResult();
				// Areas are applied before filter numbers, and inputs before outputs.
				ApplyInputChAreas(dicCAInfoInput);
				ApplyInputFilterNum(dicCAInfoInput);

				Dictionary<ChannelAttribute, int> dicCAInfoOutput = m_clcOutput.GetResult();
				ApplyOutputChAreas(dicCAInfoOutput);
				ApplyOutputFilterNum(dicCAInfoOutput);

				// The recorded codes are updated only after every Apply call, because those calls
				// compare against the old codes; updating first would make every channel look
				// unchanged.
				foreach (ChannelAttribute ca in dicCAInfoInput.Keys)
				{
					m_dicCAInfo[ca] = dicCAInfoInput[ca];
				}
				foreach (ChannelAttribute ca in dicCAInfoOutput.Keys)
				{
					m_dicCAInfo[ca] = dicCAInfoOutput[ca];
				}

				// Collects input channels that now lie in MonitorInput, in the key order of the
				// GetResult dictionary.
				List<ChannelAttribute> lstCA = new List<ChannelAttribute>();
				foreach (ChannelAttribute ca in dicCAInfoInput.Keys)
				{
					if (m_ucp.ChannelInfo.ContainsKey(ca))
					{
						ChannelInfo ci = m_ucp.ChannelInfo[ca];
						if (ci.ChArea == CHAREA.MonitorInput)
							lstCA.Add(ca);
					}
				}

				// Each unit in DataConst.UnitIDEnumeration() takes the next input channel that now
				// lies in MonitorInput, in key order. Units left over get the NoAssign attribute
				// with number 0. With 2 such channels and 4 units, units 3 and 4 get NoAssign.
				// Channels beyond the unit count are not assigned.
				Dictionary<UnitIDType, ChannelAttribute> dicCa = new Dictionary<UnitIDType, ChannelAttribute>();
				foreach (UnitIDType uidt in DataConst.UnitIDEnumeration())
				{
					if (lstCA.Count > 0)
					{
						dicCa[uidt] = lstCA[0];
						lstCA.RemoveAt(0);
					}
					else
						dicCa[uidt] = ChannelAttribute.GetAttribute(PhysicalNo.NoAssign, 0);
				}
				// Passes the unit-to-channel map, with NoAssign entries for any unit left without
				// a channel.
				m_ucp.ModifyInputMonitorCfg(dicCa);
			}
			// Runs on every leave, whether or not anything changed.
			m_ucp.RecalcInputChannelNum();
			m_ucp.RecalcOutputChannelNum();

			return true;
		}

		public bool OnWizardBack()
		{
			// Back and Next both apply this page's changes.
			return OnSetInactive();
		}

		public bool OnWizardNext()
		{
			return OnSetInactive();
		}

		public bool OnWizardFinish()
		{
			// Finish returns true without calling OnSetInactive.
			return true;
		}

		public bool IsPageEnabled()
		{
			// This page is always shown.
			return true;
		}

		#endregion
	}
}
