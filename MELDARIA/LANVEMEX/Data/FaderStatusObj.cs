/*
 * Binds console fader rows to the UI: each ConsoleFaderStatusObj reads and writes integer columns
 * for one RID across four DataDynamic tables (enabled, fader, channel switch, monitor) of the NONE
 * unit and raises PropertyChanged. Every write also sets the console send flag for that table and
 * RID. A local fader write stamps the time, and received RCVFADER values are copied into FADER by
 * ApplyStatus only once one second has passed since that stamp, so a local move is not overwritten
 * at once. ConsoleFaderStatusObjCollection builds one object per fader row of a console, listens
 * for row updates of three tables' data adapters, routes each to the object with the matching RID,
 * and polls with a timer for objects whose hold has not yet run out.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using MELDARIA.WPFHelper;
using System.Windows.Threading;

namespace MELDARIA.LANVEMEX.Data
{
	#region ConsoleFaderStatusObj

	public class ConsoleFaderStatusObj : INotifyPropertyChanged
	{
		/// <summary>
		/// Getters use these by index: 0 enable, 1 fader (FADER and RCVFADER), 2 channel switch and
		/// LED, 3 monitor switch and LED.
		/// </summary>
		public static readonly string TableName0 = DataDynamic.TableName.DBStatusConsoleChEnabled.ToString();
		public static readonly string TableName1 = DataDynamic.TableName.DBStatusConsoleFader.ToString();
		public static readonly string TableName2 = DataDynamic.TableName.DBStatusConsoleChOn.ToString();
		public static readonly string TableName3 = DataDynamic.TableName.DBStatusConsoleMonitor.ToString();
		protected ConsoleIDType ConsoleID { get; private set; }
		/// <summary>
		/// Row key passed to every GetParam and SetParam call.
		/// </summary>
		public int RID { get; private set; }
		public int FaderNo { get; private set; }
		public bool IsChannelEnabled
		{
			get
			{
				return IsEnabled();
			}
			set
			{
				Enable(value);
				NotifyPropertyChange("IsChannelEnabled");
			}
		}
		/// <summary>
		/// FADER backs FaderGain, FaderPos and FaderValue, so each setter notifies all three.
		/// </summary>
		public int FaderGain
		{
			get
			{
				return GetFaderGain();
			}
			set
			{
				SetFaderGain(value);
				NotifyPropertyChange("FaderPos");
				NotifyPropertyChange("FaderGain");
				NotifyPropertyChange("FaderValue");
			}
		}
		public int FaderPos
		{
			get
			{
				return GetFaderPos();
			}
			set
			{
				SetFaderPos(value);
				NotifyPropertyChange("FaderPos");
				NotifyPropertyChange("FaderGain");
				NotifyPropertyChange("FaderValue");
			}
		}
		/// <summary>
		/// Has no setter; it is refreshed by the FaderValue notifications from the fader setters
		/// and OnNotifyFaderDataChanged1.
		/// </summary>
		public string FaderValue
		{
			get
			{
				return GetFaderValueString();
			}
		}
		public bool ChannelSWOn
		{
			get
			{
				// Only a stored 1 reads as on; 0 or any other value reads as off.
				return (GetParam(TableName2, "SW") == 1) ? true : false;
			}
			set
			{
				SetParam(TableName2, "SW", value ? 1 : 0);
				NotifyPropertyChange("ChannelSWOn");
			}
		}
		public bool ChannelLEDOn
		{
			get
			{
				return (GetParam(TableName2, "LED") == 1) ? true : false;
			}
			set
			{
				SetParam(TableName2, "LED", value ? 1 : 0);
				NotifyPropertyChange("ChannelLEDOn");
			}
		}
		public bool MonitorSWOn
		{
			get
			{
				return (GetParam(TableName3, "SW") == 1) ? true : false;
			}
			set
			{
				SetParam(TableName3, "SW", value ? 1 : 0);
				NotifyPropertyChange("MonitorSWOn");
			}
		}
		public bool MonitorLEDOn
		{
			get
			{
				return (GetParam(TableName3, "LED") == 1) ? true : false;
			}
			set
			{
				SetParam(TableName3, "LED", value ? 1 : 0);
				NotifyPropertyChange("MonitorLEDOn");
			}
		}
		#region ConstructMethod
		/// <summary>
		/// Only stores its arguments; all values are read from DataDynamic when a property is
		/// accessed.
		/// </summary>
		public ConsoleFaderStatusObj(ConsoleIDType nConsoleID, int nRID, int nFaderNo)
		{
			try
			{
				ConsoleID = nConsoleID;
				RID = nRID;
				FaderNo = nFaderNo;
			}
			catch (Exception e)
			{
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}
		#endregion
		#region Enable
		private bool IsEnabled()
		{
			// Unlike the switch and LED properties, any nonzero ENABLED counts as enabled.
			if (GetParam(TableName0, "ENABLED") == 0)
				return false;
			else
				return true;
		}
		private void Enable(bool bEnabled)
		{
			SetParam(TableName0, "ENABLED", (bEnabled) ? 1 : 0);
		}
		#endregion
		#region Fader
		private int GetFaderPos()
		{
			return FaderPositionTable.ToPos(GetParam(TableName1, "FADER"));
		}
		/// <summary>
		/// Clamps the raw FADER value into -700..100, e.g. a stored -2048 reads as -700 and 150
		/// reads as 100.
		/// </summary>
		private int GetFaderGain()
		{
			int nRet = GetParam(TableName1, "FADER");
			if (nRet <= -700)
				nRet = -700;
			else if (nRet > 100)
				nRet = 100;
			return nRet;
		}
		private void SetFaderPos(int nPos)
		{
			SetFaderGain(FaderPositionTable.ToGain(nPos));
		}
		/// <summary>
		/// A gain at or below -700 is stored as -2048 and anything above 100 as 100; GetFaderGain
		/// maps -2048 back to -700, which GetFaderValueString shows as -∞.
		/// </summary>
		private void SetFaderGain(int nGain)
		{
			if (nGain <= -700)
				nGain = -2048;
			else if (nGain > 100)
				nGain = 100;
			SetParam(TableName1, "FADER", nGain);

			// Stamps the time of the local change even when the database is missing, which marks
			// the object as having an unapplied change and starts the one-second hold in
			// ApplyStatus.
			m_nChangedTime = DateTime.UtcNow.Ticks;
		}

		/// <summary>
		/// Gain is in tenths of a dB: 35 gives "+3.5", -65 gives "-6.5", 0 gives "0.0" and -700
		/// gives "-∞".
		/// </summary>
		private string GetFaderValueString()
		{
			int nRet = GetFaderGain();
			if (nRet == -700)
				return "-∞";

			double nVal = Convert.ToDouble(nRet) / 10.0;
			return nVal.ToString("+0.0;-0.0;0.0");
		}

		/// <summary>
		/// Tick count of the last local fader write, or 0 when nothing is pending.
		/// </summary>
		private long m_nChangedTime;
		#endregion
		#region Read/Write datafunction

		private int GetParam(string sTableName, string sParamName)
		{
			// Reads go through the NONE unit's database; if it is missing, 0 is returned, so
			// boolean properties read as off or disabled.
			DataDynamic dynamicDB = DataDynamic.GetDB(UnitIDType.NONE);
			if (dynamicDB != null)
			{
				return dynamicDB.GetInt32Value(sTableName, sParamName, 0, RID);
			}
			return 0;
		}
		private void SetParam(string sTableName, string sParamName, int nValue)
		{
			DataDynamic dynamicDB = DataDynamic.GetDB(UnitIDType.NONE);
			if (dynamicDB != null)
			{
				dynamicDB.SetInt32Value(sTableName, sParamName, nValue, RID);
			}

			// The send flag is set even when the database is missing and no value was written.
			DataDynamic.SetConsoleSendFlag(sTableName, RID);
		}
		#region NotifyPropertyChange
		public void NotifyPropertyChange(string sPropertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
		}

		#endregion

		#endregion

		public void OnNotifyFaderDataChanged1(object state)
		{
			NotifyPropertyChange("FaderPos");
			NotifyPropertyChange("FaderGain");
			NotifyPropertyChange("FaderValue");
		}

		public void OnNotifyFaderDataChanged2(object state)
		{
			NotifyPropertyChange("ChannelSWOn");
			NotifyPropertyChange("ChannelLEDOn");
		}

		public void OnNotifyFaderDataChanged3(object state)
		{
			NotifyPropertyChange("MonitorSWOn");
			NotifyPropertyChange("MonitorLEDOn");
		}

		#region ApplyStatus
		/// <summary>
		/// The hold is 1000 ms × 10000 ticks per ms = 10,000,000 ticks. Once it has passed, the
		/// stamp is cleared and RCVFADER is copied into FADER with SetInt32Value directly rather
		/// than SetParam, so no send flag is set and no new stamp is made. With the stamp at 0 the
		/// elapsed time is always long enough, so the call applies at once.
		/// </summary>
		public bool ApplyStatus(long nCurrentTicks)
		{
			const int WAIT_MILLI_SEC = 1000;

			long nElapsedTicks = nCurrentTicks - m_nChangedTime;
			if (nElapsedTicks >= (WAIT_MILLI_SEC * 10000))
			{
				m_nChangedTime = 0;

				DataDynamic dynamicDB = DataDynamic.GetDB(UnitIDType.NONE);
				if (dynamicDB != null)
				{
					dynamicDB.SetInt32Value(TableName1, "FADER", GetParam(TableName1, "RCVFADER"), RID);
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Pending means a local fader write whose stamp ApplyStatus has not yet cleared.
		/// </summary>
		public bool HasUnapplied()
		{
			if (m_nChangedTime > 0)
				return true;
			else
				return false;
		}
		#endregion

		#region INotifyPropertyChanged Members

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "<Pending>")]
		public virtual event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
	#endregion
	#region #.... ConsoleFaderStatusObjCollection
	public class ConsoleFaderStatusObjCollection : ObservableCollection<ConsoleFaderStatusObj>
	{
		#region #.... Private memeber field
		/// <summary>
		/// Polls for unapplied fader changes under timer id 1.
		/// </summary>
		private TimerHelper m_thCheckUnapplied = new TimerHelper();
		#endregion

		#region #.... public property function
		public ConsoleIDType ConsoleID { get; private set; }
		#endregion

		#region #.... Construct functions
		/// <summary>
		/// Loads the fader table rows whose CONSOLEUNITID matches, sorted by CH. Rows are read from
		/// dbDynamic, while Attach and the objects use the NONE unit's database. If the query
		/// returns null the collection stays empty and neither Attach nor the timer setup runs.
		/// </summary>
		public ConsoleFaderStatusObjCollection(ConsoleIDType nConsoleID, DataDynamic dbDynamic)
		{
			this.ConsoleID = nConsoleID;
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			dicWhere["CONSOLEUNITID"] = nConsoleID;

			Dictionary<string, object> dicSortkey = new Dictionary<string, object>();
			dicSortkey["CH"] = 0;

			DataTable dtbl = dbDynamic.GetSelectedValues(ConsoleFaderStatusObj.TableName1, dicSortkey, dicWhere);
			if (dtbl == null)
				return;

			foreach(DataRow drow in dtbl.Rows)
			{
				if (drow != null)
				{
					int nID = Convert.ToInt32(drow["RID"]);
					int nFaderNo = Convert.ToInt32(drow["CH"]);
					this.Add(
						new ConsoleFaderStatusObj(
							nConsoleID,
							nID,
							nFaderNo
							));
				}
			}
			Attach();

			m_thCheckUnapplied.RegisterTimer(1, OnCheckUnapplied);
		}
		#endregion

		#region #.... public member function
		/// <summary>
		/// Stops the timer that fired, applies each pending object whose hold has run out using one
		/// shared tick value, and restarts timer 1 with 100 only if some object is still inside its
		/// hold; otherwise polling stops until adpt_RowUpdated1 starts it again.
		/// </summary>
		private void OnCheckUnapplied(object sender, EventArgs e)
		{
			try
			{
				DispatcherTimer g = (sender as DispatcherTimer);
				if (g != null)
				{
					m_thCheckUnapplied.Stop(g.Tag);
				}

				bool bLeave = false;
				long ticks = DateTime.UtcNow.Ticks;
				foreach (ConsoleFaderStatusObj cwst in this)
				{
					if (cwst.HasUnapplied())
					{
						if (cwst.ApplyStatus(ticks) == false)
						{
							bLeave = true;
						}
					}
				}
				if (bLeave)
				{
					m_thCheckUnapplied.Start(1, 100);
				}
			}
			catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
		}

		/// <summary>
		/// Finds the object by RID with a linear search. RCVFADER is checked before FADER, so a
		/// table holding both takes the apply path rather than only notifying. If the hold is still
		/// active the poll timer is started, unless it is already running.
		/// </summary>
		private void adpt_RowUpdated1(object sender, RowUpdatedEventArgs e)
		{
			try
			{
				int nRID = Convert.ToInt32(e.Row["RID"]);
				ConsoleFaderStatusObj srcCFSO = null;
				foreach (ConsoleFaderStatusObj cfso in this)
				{
					if (cfso.RID == nRID)
					{
						srcCFSO = cfso;
						break;
					}
				}
				if (srcCFSO != null)
				{
					if (e.Row.Table.Columns.Contains("RCVFADER"))
					{
						if (srcCFSO.ApplyStatus(DateTime.UtcNow.Ticks) == false)
						{
							if (m_thCheckUnapplied.IsEnabled(1) == false)
							{
								m_thCheckUnapplied.Start(1, 100);
							}
						}
					}
					else if (e.Row.Table.Columns.Contains("FADER"))
					{
						srcCFSO.OnNotifyFaderDataChanged1(e);
					}
				}
			}
			catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
		}

		/// <summary>
		/// Channel switch table update; refreshes ChannelSWOn and ChannelLEDOn on the object with
		/// the matching RID.
		/// </summary>
		private void adpt_RowUpdated2(object sender, RowUpdatedEventArgs e)
		{
			try
			{
				int nRID = Convert.ToInt32(e.Row["RID"]);
				ConsoleFaderStatusObj srcCFSO = null;
				foreach (ConsoleFaderStatusObj cfso in this)
				{
					if (cfso.RID == nRID)
					{
						srcCFSO = cfso;
						break;
					}
				}
				if (srcCFSO != null)
				{
					srcCFSO.OnNotifyFaderDataChanged2(e);
				}
			}
			catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
		}

		/// <summary>
		/// Monitor table update; refreshes MonitorSWOn and MonitorLEDOn on the object with the
		/// matching RID.
		/// </summary>
		private void adpt_RowUpdated3(object sender, RowUpdatedEventArgs e)
		{
			try
			{
				int nRID = Convert.ToInt32(e.Row["RID"]);
				ConsoleFaderStatusObj srcCFSO = null;
				foreach (ConsoleFaderStatusObj cfso in this)
				{
					if (cfso.RID == nRID)
					{
						srcCFSO = cfso;
						break;
					}
				}
				if (srcCFSO != null)
				{
					srcCFSO.OnNotifyFaderDataChanged3(e);
				}
			}
			catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
		}

		/// <summary>
		/// Hooks adpt_RowUpdated1 when an adapter for the fader table is created and unhooks it
		/// when one is reported as not created.
		/// </summary>
		private void OnNotifyDataAdapter1(object sender, NotifyDataAdapterEventArgs e)
		{
			try
			{
				if (e.IsCreated)
				{
					e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(this.adpt_RowUpdated1);
				}
				else
				{
					// Removal with a new delegate still works because C# delegates compare equal
					// by target and method.
					e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(this.adpt_RowUpdated1);
				}
			}
			catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
		}

		private void OnNotifyDataAdapter2(object sender, NotifyDataAdapterEventArgs e)
		{
			try
			{
				if (e.IsCreated)
				{
					e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(this.adpt_RowUpdated2);
				}
				else
				{
					e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(this.adpt_RowUpdated2);
				}
			}
			catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
		}

		private void OnNotifyDataAdapter3(object sender, NotifyDataAdapterEventArgs e)
		{
			try
			{
				if (e.IsCreated)
				{
					e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(this.adpt_RowUpdated3);
				}
				else
				{
					e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(this.adpt_RowUpdated3);
				}
			}
			catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
		}

		/// <summary>
		/// Each handler pairs one table with its RowUpdated router: TableName1 to route 1,
		/// TableName2 to route 2, TableName3 to route 3.
		/// </summary>
		public void Attach()
		{
			DataDynamic dbDynamic = DataDynamic.GetDB(UnitIDType.NONE);
			if (dbDynamic != null)			
			{
				dbDynamic.RegisterNotify(
						ConsoleFaderStatusObj.TableName1,
						new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter1)
						);
				dbDynamic.RegisterNotify(
						ConsoleFaderStatusObj.TableName2,
						new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter2)
						);
				dbDynamic.RegisterNotify(
						ConsoleFaderStatusObj.TableName3,
						new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter3)
						);	
			}			
		}

		/// <summary>
		/// Mirrors Attach; the fresh delegates match the registered ones by target and method. The
		/// poll timer is not stopped here.
		/// </summary>
		public void Detach()
		{
			DataDynamic dbDynamic = DataDynamic.GetDB(UnitIDType.NONE);
			if (dbDynamic != null)			
			{
				dbDynamic.UnregisterNotify(
						ConsoleFaderStatusObj.TableName1,
						new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter1)
						);
				dbDynamic.UnregisterNotify(
						ConsoleFaderStatusObj.TableName2,
						new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter2)
						);
				dbDynamic.UnregisterNotify(
						ConsoleFaderStatusObj.TableName3,
						new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter3)
						);	
			}			
		}

		/// <summary>
		/// Returns the first object with the given fader number, or null when none matches.
		/// </summary>
		public ConsoleFaderStatusObj QueryConsoleFaderStatusObj(int nFaderNo)
		{
			foreach (ConsoleFaderStatusObj cfso in this)
			{
				if (cfso.FaderNo == nFaderNo)
				{
					return cfso;
				}
			}
			return null;
		}
		#endregion
	}
	#endregion
}
