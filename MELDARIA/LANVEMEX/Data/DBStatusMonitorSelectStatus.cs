/*
 * Holds monitor-select flags per console unit, channel area and channel, with SELECTON stored as 0
 * or 1. Initialize rebuilds the rows for every console ID across seven channel areas, up to each
 * area's maximum channel enumeration, with all flags off. Single rows are read or set by RID.
 * ClearSelectingMonitor switches a channel off on every console. ChannelInfoChanged and
 * GetEnabledRID both use DataConfig's GetChannelNum as the cutoff: the first clears flags above
 * it, and the second returns RIDs at or below it for enabled consoles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBStatusMonitorSelectStatus : DBStatusBase, IRequireInitialize, IDynamicStatus, IRequireChannelInfoChanged
	{
		private static readonly string[] aryCreateTableFormat = new string[] { "CONSOLEUNITID", "CHAREA", "CH", "SELECTON" };
		private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
		private static List<DataParamType> m_lstStatusParam;

		static DBStatusMonitorSelectStatus()
		{
			m_lstStatusParam = new List<DataParamType>();
			m_lstStatusParam.Add(new DataParamType("CONSOLEUNITID", true, TypeCode.Byte));
			m_lstStatusParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
			m_lstStatusParam.Add(new DataParamType("CH", true, TypeCode.Byte));
			m_lstStatusParam.Add(new DataParamType("SELECTON", false, TypeCode.Byte));
		}

		public DBStatusMonitorSelectStatus(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
		{
			CreateTable(GetInitializeTable(aryCreateTableFormat));
		}

		#region DBStatusBase
		#region IRequireInitialize
		public void Initialize()
		{
			Initialize(TableName);
		}
		public void Initialize(string sTableName)
		{
			try
			{
				Delete();
				DbCommand cmdInsert = Connection.CreateCommand();
				// Rows are made for every channel that MaxChannelEnumeration yields, not only the
				// configured count, so later methods filter by GetChannelNum.
				Action<ConsoleIDType, CHAREA> actionInsert = (ConsoleIDType nConsoleID, CHAREA nChArea) => {
					foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
					{
						cmdInsert.CommandText = string.Format(sInsertRecordFormat, TableName
							, (int)nConsoleID
							, (int)nChArea
							, nCh
							, 0);
						cmdInsert.ExecuteNonQuery();
					}
				};
				// All seven areas are inserted for each console, so every console gets the same
				// set of rows.
				foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
				{
					actionInsert(nConsoleID, CHAREA.Input);
					actionInsert(nConsoleID, CHAREA.Output);
					actionInsert(nConsoleID, CHAREA.COBRAInput);
					actionInsert(nConsoleID, CHAREA.COBRAOutput);
					actionInsert(nConsoleID, CHAREA.AudioBus);
					actionInsert(nConsoleID, CHAREA.ExtInBus);
					actionInsert(nConsoleID, CHAREA.CobraBus);
				}
			}
			catch (Exception exError)
			{
				// The error is logged and then thrown again, so the caller still sees the failure.
				LoggingHelper.ErrorLog(exError);
				throw exError;
			}
		}
		#endregion
		public bool IsSelectingMonitor(int nRID)
		{
			// Any nonzero value counts as selected.
			if (GetInt32Value("SELECTON", 0, nRID) == 0)
				return false;
			return true;
		}
		public void SetSelectingMonitor(int nRID, bool bSelectiongMonitor)
		{
			SetInt32Value("SELECTON", bSelectiongMonitor ? 1 : 0, nRID);
		}
		public void ClearSelectingMonitor(CHAREA nChArea, int nChannel)
		{
			// The filter has no CONSOLEUNITID, so matching rows of every console are zeroed.
			Dictionary<string, object> dicFilter = new Dictionary<string, object>();
			dicFilter["CHAREA"] = Convert.ToInt32(nChArea);
			dicFilter["CH"] = Convert.ToInt32(nChannel);
			Dictionary<string, object> dicValues = new Dictionary<string, object>();
			dicValues["SELECTON"] = 0;
			SetInt32Values(dicValues, dicFilter);
		}
		#region IRequireChannelInfoChanged
		public void ChannelInfoChanged()
		{
			Action<CHAREA> action = (CHAREA nChArea) => {
				int nMaxCh = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);
				foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
				{
					// For example, if nMaxCh is 48, channel 49 and above are cleared and channel
					// 48 is kept.
					if (nCh > nMaxCh)
						ClearSelectingMonitor(nChArea, nCh);
				}
			};
			action(CHAREA.Input);
			action(CHAREA.Output);
			action(CHAREA.COBRAInput);
			action(CHAREA.COBRAOutput);
			action(CHAREA.AudioBus);
			action(CHAREA.ExtInBus);
			action(CHAREA.CobraBus);
		}
		#endregion
		public override List<DataParamType> GetStatusParams()
		{
			return m_lstStatusParam;
		}
		/// <summary>
		/// Selections are changed only by SetSelectingMonitor, ClearSelectingMonitor,
		/// ChannelInfoChanged or Initialize, never here.
		/// </summary>
		public void ResetStatusData()
		{
			// nothing to do
		}
		public override int[] GetEnabledRID()
		{
			List<int> lstEnabled = new List<int>();
			foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
			{
				// Consoles that are not enabled add no RIDs.
				if (DataStatic.IsEnableConsoleID(nConsoleID))
				{
					Dictionary<string, object> dicFilter = new Dictionary<string, object>();
					dicFilter["CONSOLEUNITID"] = nConsoleID;
					Dictionary<string, object> dicTarget = new Dictionary<string, object>();
					dicTarget["CHAREA"] = 0;
					dicTarget["CH"] = 0;
					DataTable dt = GetSelectedValues(TableName, dicTarget, dicFilter);
					if (dt != null)
					{
						// Each row is read for CHAREA, CH and RID, and entries that are not
						// DataRow are skipped.
						foreach (object drN in dt.Rows)
						{
							DataRow dr = drN as DataRow;
							if (dr != null)
							{
								CHAREA nChArea = (CHAREA)Convert.ToInt32(dr["CHAREA"]);
								int nCh = Convert.ToInt32(dr["CH"]);
								// Uses the same cutoff as ChannelInfoChanged, so a channel equal
								// to the configured count is still enabled.
								if (nCh <= DataConfig.GetDB(UnitID).GetChannelNum(nChArea))
								{
									lstEnabled.Add(Convert.ToInt32(dr["RID"]));
								}
							}
						}
					}
				}
			}
			// RIDs come in console enumeration order, then in the order of the returned rows.
			return lstEnabled.ToArray();
		}
		#endregion
	}
}
