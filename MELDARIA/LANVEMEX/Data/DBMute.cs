/*
 * Keeps mute settings for every channel of the Output and COBRAOutput channel areas, one set per
 * memory number, in m_dicParam, and mirrors them into a table with CHAREA, CH, ENABLED and MUTEON
 * columns. Initialize and the file Load rebuild the in-memory arrays, Attach fills them from
 * stream entities, Store copies enabled table rows back into memory, and the other Load pushes
 * memory into the table. Save writes, for each memory number, a count followed by one entity per
 * channel. ChannelInfoChanged, New and Free enable or reset channels when the configured channel
 * count changes, and HasSameValue compares incoming edit data with the in-memory value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
	internal class DBMute
		: DBParamBase
		, IRequireInitialize
		, IRequireChannelInfoChanged
	{
		/// <summary>
		/// SaveToDbCommand passes its values after the table name in this same column order, so
		/// reordering one needs the other changed too.
		/// </summary>
		private static readonly string[] aryCreateTableFormat = new string[]{ "CHAREA"
																								, "CH"
																								, "ENABLED"
																								, "MUTEON"
		};
		private static readonly string sInsertRecordFormat = GetInsertTable(aryCreateTableFormat);

		/// <summary>
		/// Edit-record layout used by DBParamBase's readers: the key bytes CHAREA and CH, then the
		/// MUTEON byte, three bytes per record. ENABLED is not part of it.
		/// </summary>
		private static List<DataParamType> m_lstEditParam;


		/// <summary>
		/// Memory number, then channel area, then an array indexed by channel minus one, so channel
		/// 1 is slot 0. Arrays are sized by DataConst.GetMaxChannel, not by the configured channel
		/// count.
		/// </summary>
		private Dictionary<int, Dictionary<CHAREA, DBMuteParam[]>> m_dicParam = new Dictionary<int, Dictionary<CHAREA, DBMuteParam[]>>();


		public DBMute(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			CreateTable(GetInitializeTable(aryCreateTableFormat));
		}

		static DBMute()
		{
			m_lstEditParam = new List<DataParamType>();
			m_lstEditParam.Add(new DataParamType("CHAREA", true, System.TypeCode.Byte));
			m_lstEditParam.Add(new DataParamType("CH", true, System.TypeCode.Byte));
			m_lstEditParam.Add(new DataParamType("MUTEON", false, System.TypeCode.Byte));
		}

		/// <summary>
		/// Clears memory and the table first, then builds defaults for every memory number. Only
		/// the default memory number's rows are inserted into the table.
		/// </summary>
		public void Initialize()
		{
			this.Delete();
			foreach (int nMemoryNo in DataConst.MemoryEnumeration())
			{
				RecreateMuteParam(nMemoryNo);
			}
			this.SaveToDbCommand(DataConst.MEMORYNO_DEFAULT, this.Connection.CreateCommand());
		}

		public override void Delete()
		{
			m_dicParam.Clear();
			Delete(TableName);
		}

		/// <summary>
		/// Counts every channel slot up to each area's maximum, whether or not it is configured or
		/// enabled. For example, maxima of 8 and 4 give 12, the per-memory entity count that Save
		/// writes and that PickupEntity caps reads at.
		/// </summary>
		protected override int GetParamCount()
		{
			int nCount = 0;
			System.Action<CHAREA> l = (nChArea) =>
			{
				foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
				{
					nCount++;
				}
			};
			l(CHAREA.Output);
			l(CHAREA.COBRAOutput);
			return nCount;
		}

		public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
		{
			DBMuteEnt muteEnt = obj as DBMuteEnt;
			if (muteEnt != null)
			{
				// Overwrites the slot for the entity's area and channel. It throws if
				// RecreateMuteParam has not created that memory number or area.
				this.SetMuteParam(nMemoryArea, (CHAREA)muteEnt.CHAREA, muteEnt.CH, new DBMuteParam(muteEnt));
			}
		}

		public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

			var dicWhere = new Dictionary<string, object>();
			var dicParam = new Dictionary<string, object>();

			foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
			{
				dicWhere["CHAREA"] = nChArea;
				foreach (var nChannel in DataConst.MaxChannelEnumeration(nChArea))
				{
					DBMuteParam param = GetMuteParam(nMemoryArea, nChArea, nChannel);
					// Without bReloadAll, only enabled channels are written back, and table rows
					// for disabled channels are left as they are.
					if (bReloadAll || param.m_bEnabled)
					{
						dicWhere["CH"] = nChannel;
						dicParam["ENABLED"] = param.m_bEnabled ? 1 : 0;
						dicParam["MUTEON"] = param.m_bMuteOn ? 1 : 0;

						this.SetInt32Values(dicParam, dicWhere);
					}
				}
			}
		}

		/// <summary>
		/// With bIgnoreEnabled true every row of each area is taken. With false, only rows with
		/// ENABLED = 1 are taken, so disabled channels keep their in-memory values. Rows are placed
		/// by CH, so a CH outside 1 to the maximum throws on the array index.
		/// </summary>
		private void LoadFromDataTable(int nMemoryArea, System.Data.DataTable dtSource, bool bIgnoreEnabled)
		{
			foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
			{
				var strExpression = string.Format("CHAREA = {0}", Convert.ToInt32(nChArea));
				if (!bIgnoreEnabled)
				{
					strExpression += " AND ENABLED = 1";
				}
				var aryRows = dtSource.Select(strExpression);
				foreach (var dr in aryRows)
				{
					var nChannel = Convert.ToInt32(dr["CH"]);
					SetMuteParam(nMemoryArea, nChArea, nChannel, new DBMuteParam(dr));
				}
			}
		}

		/// <summary>
		/// Reads the whole table back into memory for this memory number, enabled rows only. It
		/// does nothing for memory numbers that were never created.
		/// </summary>
		public override void Store(int nMemoryArea)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

			var sSql = string.Format("SELECT * FROM {0}", TableName);
			this.LoadFromDataTable(nMemoryArea, GetDataTable(TableName, sSql), false);
		}

		public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
		{
			// Defaults are rebuilt first, so channels missing from the file get the enabled or
			// disabled state of the current configuration. Every file row is then laid over them,
			// disabled ones included.
			RecreateMuteParam(nMemoryArea);
			LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(this.Select(cmdFile), TableName), true);
		}

		/// <summary>
		/// Inserts one row per channel slot of each area. The memory number must already exist in
		/// m_dicParam; the callers other than Initialize check this first.
		/// </summary>
		protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
		{
			foreach (CHAREA nChArea in m_dicParam[nMemoryArea].Keys)
			{
				foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
				{
					var param = GetMuteParam(nMemoryArea, nChArea, nChannel);
					cmd.CommandText = string.Format(sInsertRecordFormat
										, TableName
										, Convert.ToInt32(nChArea)
										, nChannel
										, param.m_bEnabled ? 1 : 0
										, param.m_bMuteOn ? 1 : 0
										);

					cmd.ExecuteNonQuery();
				}
			}
		}


		public override void Save(int nMemoryArea, DbCommand cmdFile)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

			// The file command gets a fresh table before the rows are inserted into it.
			cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName, GetInitializeTable(aryCreateTableFormat));
			cmdFile.ExecuteNonQuery();

			SaveToDbCommand(nMemoryArea, cmdFile);
		}


		public override void Save(Stream ms, uint nFileVersion)
		{
			// Each memory number's block is an Int32 count followed by that many entities, the
			// layout DBParamBase.Load(Stream) reads back.
			foreach (int nMemoryNo in m_dicParam.Keys)
			{
				var aryParamLength = System.BitConverter.GetBytes(GetParamCount());
				ms.Write(aryParamLength, 0, aryParamLength.Length);

				foreach (CHAREA nChArea in m_dicParam[nMemoryNo].Keys)
				{
					foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
					{
						var param = GetMuteParam(nMemoryNo, nChArea, nChannel);
						var ent = new DBMuteEnt(UnitID, nChArea, nChannel, param);
						ent.Write(ms);
					}
				}
			}
		}


		/// <summary>
		/// Enables channels up to the configured count and resets the rest, taking the areas from
		/// the default memory number. New and Free then apply the change to every memory number.
		/// With 6 configured out of a maximum of 8, channels 1 to 6 are enabled and 7 and 8 are
		/// reset to disabled.
		/// </summary>
		public void ChannelInfoChanged()
		{
			foreach (CHAREA nChArea in m_dicParam[DataConst.MEMORYNO_DEFAULT].Keys)
			{
				int nChannelNum = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);
				foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
				{
					if (nChannel <= nChannelNum)
					{
						New(nChArea, nChannel);
					}
					else
					{
						Free(nChArea, nChannel);
					}
				}
			}
		}


		/// <summary>
		/// Only sets the enabled flag, so a channel that already existed keeps its mute state.
		/// </summary>
		public void New(CHAREA nChArea, int nChannel)
		{
			foreach (int nMemoryNo in m_dicParam.Keys)
			{
				var param = GetMuteParam(nMemoryNo, nChArea, nChannel);
				param.m_bEnabled = true;
			}
		}

		/// <summary>
		/// Replaces the slot with a fresh disabled parameter, which drops any mute state.
		/// </summary>
		public void Free(CHAREA nChArea, int nChannel)
		{
			foreach (int nMemoryNo in m_dicParam.Keys)
			{
				SetMuteParam(nMemoryNo, nChArea, nChannel, new DBMuteParam(false));
			}
		}


		public override List<DataParamType> GetEditParams()
		{
			return m_lstEditParam;
		}

		public override int[] GetEnabledRID()
		{
			var lstEnabledRID = new List<int>();
			var dicWhere = new Dictionary<string, object>();
			dicWhere["ENABLED"] = 1;
			var aryEnabledRID = GetInt32Value("RID", dicWhere);
			foreach (var id in aryEnabledRID)
			{
				lstEnabledRID.Add(id);
			}
			return lstEnabledRID.ToArray();
		}


		public override System.Type GetDataType()
		{
			return typeof(DBMuteEnt);
		}



		/// <summary>
		/// Returns null when the memory number or area is missing. Channels are 1-based, so 0 or a
		/// value above the maximum throws IndexOutOfRangeException.
		/// </summary>
		private DBMuteParam GetMuteParam(int nMemoryArea, CHAREA nChArea, int nChannel)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return null; }
			if (!m_dicParam[nMemoryArea].ContainsKey(nChArea)) { return null; }

			return m_dicParam[nMemoryArea][nChArea][nChannel - 1];
		}

		private void SetMuteParam(int nMemoryArea, CHAREA nChArea, int nChannel, DBMuteParam param)
		{
			m_dicParam[nMemoryArea][nChArea][nChannel - 1] = param;
		}

		private void RecreateMuteParam(int nMemoryArea)
		{
			m_dicParam[nMemoryArea] = new Dictionary<CHAREA, DBMuteParam[]>();
			CreateMuteParam(nMemoryArea, CHAREA.Output);
			CreateMuteParam(nMemoryArea, CHAREA.COBRAOutput);
		}

		/// <summary>
		/// The array is allocated only once per area, and channels above the configured count are
		/// created disabled.
		/// </summary>
		private void CreateMuteParam(int nMemoryArea, CHAREA nChArea)
		{
			var nChannelNum = DataConfig.GetDB(this.UnitID).GetChannelNum(nChArea);

			if (!m_dicParam[nMemoryArea].ContainsKey(nChArea))
			{
				m_dicParam[nMemoryArea][nChArea] = new DBMuteParam[DataConst.GetMaxChannel(nChArea)];
			}

			var bIsValid = false;
			foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
			{
				if (nChannel <= nChannelNum)
				{
					bIsValid = true;
				}
				else
				{
					bIsValid = false;
				}
				m_dicParam[nMemoryArea][nChArea][nChannel - 1] = new DBMuteParam(bIsValid);
			}
		}


		protected override bool IsValidSameValueCheck()
		{
			return true;
		}

		/// <summary>
		/// A missing parameter counts as Same. A value that fails Verify is reported as
		/// DiffUnsafeArea, which VerifyEditData turns into false.
		/// </summary>
		protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
		{
			var nMemoryArea = nCurrentMemoryNo;
			var nChArea = (CHAREA)Convert.ToInt32(dicWhere["CHAREA"]);
			var nChannel = Convert.ToInt32(dicWhere["CH"]);
			var param = GetMuteParam(nMemoryArea, nChArea, nChannel);

			if (param == null) { return ParamIdentify.Same; }

			if (!param.Verify(dicParam))
			{
				return ParamIdentify.DiffUnsafeArea;
			}
			return ParamIdentify.Same;
		}

	}
}
