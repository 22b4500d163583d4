/*
 * Manages a status table with DISPCH, SENDCH and COMMAND columns for one unit on the given
 * connection. The constructor creates the table, and Initialize clears it and inserts one zeroed
 * row. ResetStatusData clears COMMAND through the unit's DataDynamic instance, not through this
 * object's connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBFBSControl : DBStatusBase, IRequireInitialize, IDynamicStatus
	{
		private static readonly string[] aryCreateTableFormat = new string[] {
															"DISPCH",
															"SENDCH",
															"COMMAND"
		}; 
		/// <summary>
		/// Built once from the column list; Initialize fills it with the table name and then one
		/// value per column, in the same order as aryCreateTableFormat.
		/// </summary>
		private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

		#region Member data
		/// <summary>
		/// Returned by GetStatusParams; SENDCH is flagged true and COMMAND false, and the same list
		/// instance is shared by every DBFBSControl.
		/// </summary>
		private static List<DataParamType> m_lstStatusParam = new List<DataParamType>()
			{
				new DataParamType("SENDCH", true, TypeCode.Byte),
				new DataParamType("COMMAND", false, TypeCode.Byte)
			};
		#endregion

		#region Construct/Destruct
		public DBFBSControl(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			:
			base(cnn, sTableName, nUnitID)
		{
			CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
		}
		#endregion

		#region InitializeValue
		public void Initialize()
		{
			Initialize(TableName);
		}

		public void Initialize(string sTableName)
		{
			// Old rows are cleared first so the zeroed row is not added beside earlier ones.
			Delete();

			DbCommand cmd = this.Connection.CreateCommand();
			cmd.CommandText = string.Format(
					sInsertRecordFormat,
					sTableName,
					0,
					0,
					0
					);
			cmd.ExecuteNonQuery();
		}
		#endregion

		#region IDynamicStatus Members
		public override List<DataParamType> GetStatusParams()
		{
			return m_lstStatusParam;
		}

		#region SetXXXValue implementation
		public void ResetStatusData()
		{
			Dictionary<string, object> dicParam = new Dictionary<string, object>();
			dicParam["COMMAND"] = 0;

			// Only COMMAND is passed in the parameters, with no where clause.
			DataDynamic.GetDB(UnitID).SetInt32Values(TableName, dicParam, null);
		}
		#endregion

		#endregion
	}
}
