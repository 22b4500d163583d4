/*
 * Keeps one CH row per input channel in its table, but takes gate status updates to in-memory
 * GateStatusObj instances rather than to table rows. SetInt32Values converts the raw RMS level and
 * gain reduction to whole dB, floors each at -60, and passes them with the gate-closed flag to the
 * object for the channel named in the where clause. ResetStatusData sets every input channel's
 * object back to those -60 floors with the gate open.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	class DBStatusGate : DBStatusBase, IRequireInitialize, IDynamicStatus
	{
		private static readonly string[] aryCreateTableFormat = new string[] {
															"CH"
		};
		/// <summary>
		/// Has a single CH column, so Initialize fills it with the table name and one channel
		/// number per insert.
		/// </summary>
		private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

		#region Member data
		/// <summary>
		/// Only CH is flagged true; RMSLEVEL, REDUCTION and GATECLOSE are the values SetInt32Values
		/// expects in its parameters.
		/// </summary>
		private static List<DataParamType> m_lstStatusParam = new List<DataParamType>()
			{
				new DataParamType("CH", true, TypeCode.Byte),
				new DataParamType("RMSLEVEL", false, TypeCode.UInt32),
				new DataParamType("REDUCTION", false, TypeCode.UInt32),
				new DataParamType("GATECLOSE", false, TypeCode.Byte),
			};
		#endregion

		#region Construct/Destruct
		public DBStatusGate(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			:
			base(cnn, sTableName, nUnitID)
		{
			CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
		}
		#endregion

		#region InitializeValue
		public void Initialize() 
		{
			Delete();

			// One command object is reused and only its CommandText changes for each channel.
			DbCommand cmd = this.Connection.CreateCommand();

			foreach (int nInpCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
			{
				cmd.CommandText = string.Format(
						sInsertRecordFormat,
						TableName,
						nInpCh
						);
				cmd.ExecuteNonQuery();
			}
		}
		#endregion

		#region IDynamicStatus Members
		public override List<DataParamType> GetStatusParams()
		{
			return m_lstStatusParam;
		}

		#region SetXXXValue implementation
		/// <summary>
		/// Overrides the base update: no table row is written and the returned array is always
		/// empty, so callers get no updated RIDs.
		/// </summary>
		public override int[] SetInt32Values(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere)
		{
			int[] aryUpdatedRID = new int[] { };

			// CH must be in the where clause and all three values in the parameters; if any is
			// missing the call returns without touching the gate object.
			if (dicWhere.ContainsKey("CH") == false)
				return aryUpdatedRID;
			if (dicParam.ContainsKey("RMSLEVEL") == false)
				return aryUpdatedRID;
			if (dicParam.ContainsKey("REDUCTION") == false)
				return aryUpdatedRID;
			if (dicParam.ContainsKey("GATECLOSE") == false)
				return aryUpdatedRID;

			int nCh = Convert.ToInt32(dicWhere["CH"]);

			GateStatusObj gateso = DataDynamic.GetDB(UnitID).GetGateStatusObj(nCh);
			if (gateso != null)
			{
				// Level in dB is 10·log10(value·100), e.g. 0.01 gives 0 and 0.001 gives -10;
				// values below 1e-8 stay at -60.
				float nInputLevelPerSample = ConvetNetInt32ToLocalSingle(dicParam["RMSLEVEL"]);
				int nInputLevel = -60;
				if (nInputLevelPerSample >= 0.00000001)
					nInputLevel = Convert.ToInt32(10.0 * Math.Log10(nInputLevelPerSample * 100.0f));

				float nGateReductionPerSample = ConvetNetInt32ToLocalSingle(dicParam["REDUCTION"]);
				int nGateReduction = -60;
				// Reduction in dB is 20·log10(value), e.g. 0.5 gives -6; below 0.001 the result
				// would be under -60, so -60 is kept.
				if (nGateReductionPerSample >= 0.001)
					nGateReduction = Convert.ToInt32(20.0 * Math.Log10(nGateReductionPerSample));

				// Any nonzero GATECLOSE means closed.
				bool bIsGateClose = (Convert.ToInt32(dicParam["GATECLOSE"]) == 0) ? false : true;

				gateso.Update(nInputLevel, nGateReduction, bIsGateClose);
			}

			return aryUpdatedRID;
		}
		public void ResetStatusData()
		{
			foreach (int nInpCh in DataConst.MaxChannelEnumeration(CHAREA.Input))
			{
				GateStatusObj stso = DataDynamic.GetDB(UnitID).GetGateStatusObj(nInpCh);
				if (stso != null)
				{
					// Same -60 floors that SetInt32Values uses when the input is too small.
					stso.Update(-60, -60, false);
				}
			}
		}
		#endregion

		#endregion
	}
}
