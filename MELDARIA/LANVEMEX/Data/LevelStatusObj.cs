/*
 * Holds the meter level for each level area and channel of one unit and exposes it with its name
 * and stereo setting from the static and config databases. UpdateLevel floors the value, notifies
 * only on change, and passes pre-fader bus levels on to the matching post-fader object. The Level
 * getter adds the channel's fader level and VCA gain for post-fader bus areas.
 * LevelStatusObjCollection loads one object per status-level row and offers lookups by area and
 * channel.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	#region LevelStatusObj

	public class LevelStatusObj : INotifyPropertyChanged
	{
		public static readonly string TableName = DataDynamic.TableName.DBStatusLevel.ToString();
		protected UnitIDType UnitID { get; private set; }
		public int RID { get; private set; }
		public LevelAreaInfo AreaInfo { get; private set; }
		/// <summary>
		/// For the three post-fader bus areas the result is the stored level plus the fader level
		/// plus the VCA gain in whole dB, e.g. -20 + -5 + (-100/10) = -35, floored to -71 below
		/// -70. When no VCA object exists, the fader level is not added either and the stored level
		/// is returned.
		/// </summary>
		public int Level
		{
			get
			{
				int nLevel = m_nLevel;
				LEVELAREA relArea = LEVELAREA.None;
				switch (AreaInfo.LevelArea)
				{
				case LEVELAREA.AudioBusPostFader:
				case LEVELAREA.ExtInBusPostFader:
				case LEVELAREA.CobraNetBusPostFader:
					relArea = AreaInfo.LevelArea;
					break;
				}
				if (relArea != LEVELAREA.None)
				{
					int nFaderLevel = DataParam.GetDB(UnitID).GetFaderLevel(DataConst.GetRelationChArea(relArea), AreaInfo.Channel);
					VCAFaderStatusObj vcafso = DataDynamic.GetDB(UnitID).GetVCAFaderStatusObj(DataConst.GetRelationChArea(relArea), AreaInfo.Channel);
					if (vcafso != null)
					{
						// Integer division truncates toward zero, so a VCA gain of -55 adds -5.
						int nVCAGain = vcafso.VCAFaderGain / 10;
						nLevel += nFaderLevel + nVCAGain;
						if (nLevel < -70)
							nLevel = -71;
					}
				}
				return nLevel;
			}
		}
		public NameBaseObj NameObj
		{
			get
			{
				return DataStatic.GetDB(UnitID).GetNameObj(
								ChannelAreaInfo.GetChannelAreaInfo(
									DataConst.GetRelationChArea(AreaInfo.LevelArea), AreaInfo.Channel
								));
			}
		}
		public bool IsStereo
		{
			get
			{
				return DataConfig.GetDB(UnitID).IsUsingStereo(DataConst.GetRelationChArea(AreaInfo.LevelArea), AreaInfo.Channel);
			}
		}
		/// <summary>
		/// Levels below -70 become -71. Nothing is notified or passed on when the value is
		/// unchanged. A pre-fader bus level is copied to its post-fader object, whose own call
		/// stops there because post-fader areas map to None.
		/// </summary>
		public void UpdateLevel(int nNewLevel)
		{
			if (nNewLevel < -70)
				nNewLevel = -71;

			if (m_nLevel != nNewLevel)
			{
				m_nLevel = nNewLevel;
				NotifyUpdatedLevel();

				LEVELAREA relArea = LEVELAREA.None;
				switch (AreaInfo.LevelArea)
				{
				case LEVELAREA.AudioBusPreFader:
					relArea = LEVELAREA.AudioBusPostFader;
					break;
				case LEVELAREA.ExtInBusPreFader:
					relArea = LEVELAREA.ExtInBusPostFader;
					break;
				case LEVELAREA.CobraNetBusPreFader:
					relArea = LEVELAREA.CobraNetBusPostFader;
					break;
				}

				if (relArea != LEVELAREA.None)
				{
					LevelStatusObj postLso = DataDynamic.GetDB(UnitID).GetLevelStatusObj(LevelAreaInfo.GetLevelAreaInfo(relArea, AreaInfo.Channel));
					if (postLso != null)
					{
						postLso.UpdateLevel(nNewLevel);
					}
				}
			}
		}

		#region #.... construct functions
		public LevelStatusObj(UnitIDType nUnitID, int nRID, LevelAreaInfo lai)
		{
			try
			{
				UnitID = nUnitID;
				RID = nRID;
				AreaInfo = lai;
				// Starts at the -71 floor, so a first update to a floored level raises no
				// notification.
				m_nLevel = -71;
			}
			catch (Exception e)
			{
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}
		#endregion

		#region #.... public member function

		#region NotifyPropertyChange
		public void NotifyPropertyChange(string sPropertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
		}
		public void NotifyUpdatedLevel()
		{
			NotifyPropertyChange("Level");
		}
		#endregion

		/// <summary>
		/// Level as last given to UpdateLevel, without the fader and VCA terms that the Level
		/// getter adds.
		/// </summary>
		private int m_nLevel;
		#endregion

		#region #.... INotifyPropertyChanged Members
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "<Pending>")]
		public virtual event PropertyChangedEventHandler PropertyChanged;
		#endregion
	}
	#endregion
	#region #.... LevelStatusObjCollection
	public class LevelStatusObjCollection : ObservableCollection<LevelStatusObj>
	{
		#region #.... public property function
		public UnitIDType UnitID { get; private set; }
		#endregion

		#region #.... Construct functions
		/// <summary>
		/// Loads every status-level row sorted by LEVELAREA then CH; a null result leaves the
		/// collection empty.
		/// </summary>
		public LevelStatusObjCollection(UnitIDType nUnitID, DataDynamic dbDynamic)
		{
			this.UnitID = nUnitID;
			Dictionary<string, object> dicSortkey = new Dictionary<string,object>();
			dicSortkey["LEVELAREA"] = 0;
			dicSortkey["CH"] = 0;

			DataTable dtbl = dbDynamic.GetSelectedValues(LevelStatusObj.TableName, dicSortkey, null);
			if (dtbl == null)
				return;

			foreach(DataRow drow in dtbl.Rows)
			{
				if (drow != null)
				{
					int nID = Convert.ToInt32(drow["RID"]);
					// The stored integer is cast to LEVELAREA as is.
					LEVELAREA nLevelArea = (LEVELAREA) Convert.ToInt32(drow["LEVELAREA"]);
					int nCh = Convert.ToInt32(drow["CH"]);
					this.Add(
						new LevelStatusObj(
							nUnitID,
							nID,
							LevelAreaInfo.GetLevelAreaInfo(nLevelArea, nCh)
							));
				}
			}
		}
		#endregion

		#region #.... public member function
		/// <summary>
		/// Returns the first object matching both area and channel, or null.
		/// </summary>
		public LevelStatusObj QueryLevelStatusObj(LEVELAREA nLevelArea, int nChannel)
		{
			foreach (LevelStatusObj cfso in this)
			{
				if (cfso.AreaInfo.LevelArea == nLevelArea && cfso.AreaInfo.Channel == nChannel)
				{
					return cfso;
				}
			}
			return null;
		}
		/// <summary>
		/// Keeps objects of the area whose channel number is at most the configured channel count
		/// for the related channel area, in collection order.
		/// </summary>
		public LevelStatusObj[] QueryLevelStatusObj(LEVELAREA nLevelArea)
		{
			int nChNum = DataConfig.GetDB(UnitID).GetChannelNum(DataConst.GetRelationChArea(nLevelArea));

			List<LevelStatusObj> ary = new List<LevelStatusObj>();
			foreach (LevelStatusObj cfso in this)
			{
				if (cfso.AreaInfo.LevelArea == nLevelArea && cfso.AreaInfo.Channel <= nChNum)
				{
					ary.Add(cfso);
				}
			}

			return ary.ToArray();
		}
		#endregion
	}
	#endregion
}
