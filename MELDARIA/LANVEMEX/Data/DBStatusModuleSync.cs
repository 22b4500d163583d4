/*
 * Keeps a status table with one row per slot channel, keyed by physical and offset number, that
 * holds the byte fields STATUS, FS and PRE_EMP. The constructor creates the table from the column
 * list. Initialize clears the table and inserts a zeroed row for each channel attribute from Slot1
 * to Slot8. ResetStatusData zeroes the three status fields through the dynamic database and then
 * notifies each module status object that exists, while GetStatusParams reports the same five
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBStatusModuleSync : DBStatusBase, IRequireInitialize, IDynamicStatus
	{
		private static readonly string[] aryCreateTableFormat = new string[] { "PHYSICALNO", "OFFSETNO", "STATUS"
			, "FS", "PRE_EMP" };
		/// <summary>
		/// string.Format fills this with the table name first, then one value per column in the
		/// order of aryCreateTableFormat.
		/// </summary>
		private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);
		private static List<DataParamType> m_lstStatusParam;

		static DBStatusModuleSync()
		{
			// PHYSICALNO and OFFSETNO are passed true here and the three status columns false.
			m_lstStatusParam = new List<DataParamType>();
			m_lstStatusParam.Add(new DataParamType("PHYSICALNO", true, TypeCode.Byte));
			m_lstStatusParam.Add(new DataParamType("OFFSETNO", true, TypeCode.Byte));
			m_lstStatusParam.Add(new DataParamType("STATUS", false, TypeCode.Byte));
			m_lstStatusParam.Add(new DataParamType("FS", false, TypeCode.Byte));
			m_lstStatusParam.Add(new DataParamType("PRE_EMP", false, TypeCode.Byte));
		}

		public DBStatusModuleSync(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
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
			// Rows are inserted only after Delete, and one command object is reused, with just its
			// text changing for each insert.
			Delete();
			DbCommand cmdInsert = Connection.CreateCommand();
			foreach (ChannelAttribute one in ChannelAttribute.ChannelAttributeEnumeration(PhysicalNo.Slot1, PhysicalNo.Slot8))
			{
				// The physical number is cast to int, and zeros fill STATUS, FS and PRE_EMP in
				// column order.
				cmdInsert.CommandText = string.Format(sInsertRecordFormat, TableName, (int)one.PhysicalNo, one.OffsetNo
					, 0, 0, 0);
				cmdInsert.ExecuteNonQuery();
			}
		}
		#endregion
		public override List<DataParamType> GetStatusParams()
		{
			return m_lstStatusParam;
		}
		public void ResetStatusData()
		{
			// Both dictionaries are reused across passes, so only the filter keys are overwritten
			// for each slot and offset.
			Dictionary<string, object> dicFilter = new Dictionary<string, object>();
			Dictionary<string, object> dicValues = new Dictionary<string, object>();
			dicValues["STATUS"] = 0;
			dicValues["FS"] = 0;
			dicValues["PRE_EMP"] = 0;
			foreach (PhysicalNo nPhysicalNo in DataConst.SlotEnumeration())
			{
				dicFilter["PHYSICALNO"] = nPhysicalNo;
				// Each slot resets offsets 0 and 1 only.
				for (int nOffsetNo = 0; nOffsetNo < 2; nOffsetNo++)
				{
					dicFilter["OFFSETNO"] = nOffsetNo;
					DataDynamic.GetDB(UnitID).SetInt32Values(TableName, dicValues, dicFilter);
					// The notification comes after the write, and channels without a status object
					// are skipped.
					ModuleStatusObj moduleStatus = DataDynamic.GetDB(UnitID).GetModuleStatusObj(nPhysicalNo, nOffsetNo);
					if (moduleStatus != null)
						moduleStatus.OnNotifyDataChanged(null);
				}
			}
		}
		#endregion
	}
}
