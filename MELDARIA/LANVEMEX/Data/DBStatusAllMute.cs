/*
 * Keeps a unit's all-mute status as a single ALLMUTE value in a status table. Initialize deletes
 * the table's rows and inserts one row with the value 0. IsAllMute and SetAllMute read and write
 * that value by UNITID. ResetStatusData puts it back to 0 through the unit's dynamic database.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBStatusAllMute : DBStatusBase, IRequireInitialize, IDynamicStatus
	{
		/// <summary>
		/// ALLMUTE is the only column listed here, yet the insert below also passes a unit ID.
		/// </summary>
		static readonly string[] aryCreateTableFormat = new string[] { "ALLMUTE" };
		static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

		static List<DataParamType> m_lstStatusParam = new List<DataParamType>
		{
			new DataParamType("ALLMUTE", false, TypeCode.Byte),

		};
		public DBStatusAllMute(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			// テーブル作成
			CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));

		}

		public void Initialize()
		{
			Initialize(this.UnitID, this.TableName);
		}
		public void Initialize(UnitIDType nUnitID, String sTableName)
		{
			try
			{
				// Deleting first leaves exactly one row after the insert, even if Initialize runs
				// more than once.
				this.Delete(sTableName);
				DbCommand cmd = this.Connection.CreateCommand();
				// After the table name, the arguments are the unit ID and an ALLMUTE value of 0.
				cmd.CommandText = String.Format(sInsertRecordFormat, this.TableName, Convert.ToInt32(nUnitID), 0);
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				MELDARIA.WPFHelper.LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		#region IDBStatus 実装

		public bool IsAllMute(UnitIDType nUnitID)
		{
			var dk = new Dictionary<string, object>();
			dk["UNITID"] = nUnitID;
			int[] aryVal = GetInt32Value("ALLMUTE", dk);
			// A missing row counts as not muted, and any nonzero value counts as muted.
			if (aryVal.Length > 0)
			{
				if (aryVal[0] == 0) { return false; }
				else { return true; }
			}
			return false;
		}
		public void SetAllMute(UnitIDType nUnitID, bool bAllMute)
		{
			var dk = new Dictionary<string, object>();
			dk["UNITID"] = nUnitID;
			// The flag is stored as 1 or 0.
			SetInt32Value("ALLMUTE", bAllMute ? 1 : 0, dk);
		}


		// ステータスパラメータの取得
		public override List<DataParamType> GetStatusParams() { return m_lstStatusParam; }
		// ステータスの初期化
		public void ResetStatusData()
		{
			Dictionary<String, Object> dkVal = new Dictionary<string, object>();
			dkVal["ALLMUTE"] = 0;
			// The reset goes through DataDynamic for this unit's table rather than through
			// SetInt32Value on this object.
			DataDynamic.GetDB(UnitID).SetInt32Values(TableName, dkVal, null);
		}
		#endregion
	}
}
