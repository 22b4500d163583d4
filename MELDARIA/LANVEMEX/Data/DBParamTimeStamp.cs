/*
 * Holds one 8-byte timestamp per memory number and mirrors it into a table of eight byte columns,
 * TS_O1 to TS_O8, where column TS_On holds byte n−1 of the array. The bytes come from BitConverter
 * on a 64-bit value, so they follow the machine's byte order, and GetTimeStamp(int) reassembles
 * them the same way. Initialize seeds every memory number and inserts the default one's row.
 * TimeStampUpdated writes a new time to the table, then Store copies it back into memory for each
 * memory number. It has no edit parameters, and HasSameValue always answers Same.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
	public class DBParamTimeStamp
		: DBParamBase
		, IRequireInitialize
        , IRequireInitialize2
		, IRequireTimeStampUpdated
    {
		/// <summary>
		/// Listed from TS_O8 down. SaveToDbCommand passes m_aryTS[7] down to m_aryTS[0] in this
		/// same order, so each column gets its own byte.
		/// </summary>
		private static readonly string[] aryCreateTableFormat = new string[]{ "TS_O8"
																						, "TS_O7"
																						, "TS_O6"
																						, "TS_O5"
																						, "TS_O4"
																						, "TS_O3"
																						, "TS_O2"
																						, "TS_O1"
		};

		private static readonly string sInsertRecordFormat = GetInsertTable(aryCreateTableFormat);


		private Dictionary<int, DBTimeStampParam> m_dicParam = new Dictionary<int, DBTimeStampParam>();


		public DBParamTimeStamp(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			CreateTable(GetInitializeTable(aryCreateTableFormat));
		}


		public void Initialize()
		{
			// Seeds every memory number with a zero timestamp, the same value GetTimeStamp(int)
			// returns for a missing memory number.
			Initialize(0L);
		}

        public void Initialize(DateTime dtUpdate)
        {
            // Uses local file time, whereas TimeStampUpdated uses UTC file time.
            Initialize(dtUpdate.ToFileTime());
        }

        private void Initialize(long nUpdateTime)
        {
            Delete();
            foreach (int nMemoryNo in DataConst.MemoryEnumeration())
            {
                RecreateTimeStampParam(nMemoryNo, nUpdateTime);
            }
            SaveToDbCommand(DataConst.MEMORYNO_DEFAULT, this.Connection.CreateCommand());
        }

        public override void Delete()
        {
            m_dicParam.Clear();
            Delete(TableName);
        }


		protected override int GetParamCount()
		{
			// There is always one entity per memory number, so PickupEntity keeps only the first
			// when a file block holds more.
			return 1;
		}

		public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
		{
			var tsEnt = obj as DBTimeStampEnt;
			if (tsEnt != null)
			{
				SetTimeStampParam(nMemoryArea, new DBTimeStampParam(tsEnt));
			}
		}

		public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

			var dicWhere = new Dictionary<string, object>();
			var param = GetTimeStampParam(nMemoryArea);
			int i = 0;
			// The eight bytes are passed to SetInt32Values as the column values, with a null
			// condition.
			foreach (var name in GetTSOrder())
			{
				dicWhere[name] = param.m_aryTS[i++];
			}

			base.SetInt32Values(dicWhere, null);
		}

		private void LoadFromDataTable(int nMemoryArea, System.Data.DataTable dtSource)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

			// Only the first row is used, and an empty table leaves memory unchanged.
			var aryRows = dtSource.Select();
			if (aryRows.Length > 0 && aryRows[0] != null)
			{
				SetTimeStampParam(nMemoryArea, new DBTimeStampParam(aryRows[0]));
			}
		}

		public override void Store(int nMemoryArea)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }

			var sSql = string.Format("SELECT * FROM {0}", TableName);
			LoadFromDataTable(nMemoryArea, GetDataTable(TableName, sSql));
		}

		public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
		{
			RecreateTimeStampParam(nMemoryArea, 0L);
			LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(this.Select(cmdFile), TableName));
		}

		protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
		{
			var param = GetTimeStampParam(nMemoryArea);
			cmd.CommandText = string.Format(sInsertRecordFormat
								, TableName
								, param.m_aryTS[7]
								, param.m_aryTS[6]
								, param.m_aryTS[5]
								, param.m_aryTS[4]
								, param.m_aryTS[3]
								, param.m_aryTS[2]
								, param.m_aryTS[1]
								, param.m_aryTS[0]
								);

			cmd.ExecuteNonQuery();
		}


		public override void Save(int nMemoryArea, DbCommand cmdFile)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea)) { return; }


			cmdFile.CommandText = string.Format("CREATE TABLE {0} ({1})", TableName, GetInitializeTable(aryCreateTableFormat));
			cmdFile.ExecuteNonQuery();

			SaveToDbCommand(nMemoryArea, cmdFile);
		}



		public override void Save(Stream ms, uint nFileVersion)
		{
			foreach (int nMemoryNo in m_dicParam.Keys)
			{
				var aryParamLength = System.BitConverter.GetBytes(GetParamCount());
				ms.Write(aryParamLength, 0, aryParamLength.Length);

				var param = GetTimeStampParam(nMemoryNo);
				var ent = new DBTimeStampEnt(UnitID, param);
				ent.Write(ms);
			}
		}



		//IRequireTimeStampUpdated start
		public void TimeStampUpdated(DateTime dtUpdate)
		{
			// Writes the new time to the table first, then Store copies it into memory for each
			// memory number that has been created.
			this.SetTimeStamp(dtUpdate.ToFileTimeUtc());
			foreach (int nMemoryNo in DataConst.MemoryEnumeration())
			{
				this.Store(nMemoryNo);
			}
		}
		//IRequireTimeStampUpdated end



		public long GetTimeStamp(int nMemoryArea)
		{
			var param = GetTimeStampParam(nMemoryArea);
			if (param != null)
			{
				// Reverses the BitConverter.GetBytes of the constructor, so a stored 1 reads back
				// as 1 on the same machine.
				return System.BitConverter.ToInt64(param.m_aryTS, 0);
			}
			return 0; // エラー値としてのデフォルト。
		}

		public byte[] GetTimeStamp()
		{
			var dicWhere = new Dictionary<string, object>();
			foreach (var name in GetTSOrder())
			{
				dicWhere[name] = 0;
			}
			var dt = GetSelectedValues(TableName, dicWhere, null);
			if (dt != null)
			{
				foreach (var o in dt.Rows)
				{
					var dr = o as DataRow;
					if (dr != null)
					{
						return GetBytes(dr);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Byte i of nLastUpdate goes to column TS_O(i+1).
		/// </summary>
		public void SetTimeStamp(long nLastUpdate)
		{
			var dicParam = new Dictionary<string, object>();
			var aryTS = System.BitConverter.GetBytes(nLastUpdate);
			int i = 0;
			foreach (var name in GetTSOrder())
			{
				dicParam[name] = aryTS[i];
				i++;
			}

			this.SetInt32Values(dicParam, null);
		}



		public override List<DataParamType> GetEditParams()
		{
			return new List<DataParamType>();
		}



		public override int[] GetEnabledRID()
		{
			var lstEnabledRID = new List<int>();
			return lstEnabledRID.ToArray();
		}


		public override Type GetDataType()
		{
			return typeof(DBTimeStampEnt);
		}




		/// <summary>
		/// Returns eight bytes in TS_O1 to TS_O8 order. Convert.ToByte throws OverflowException on
		/// a column value above 255.
		/// </summary>
		public static byte[] GetBytes(DataRow drRow)
		{
			var lstBytes = new List<byte>();
			foreach (var name in GetTSOrder())
			{
				lstBytes.Add(Convert.ToByte(drRow[name]));
			}

			return lstBytes.ToArray();
		}



		private DBTimeStampParam GetTimeStampParam(int nMemoryArea)
		{
			if (m_dicParam.ContainsKey(nMemoryArea))
			{
				return m_dicParam[nMemoryArea];
			}
			return null;
		}

		private void SetTimeStampParam(int nMemoryArea, DBTimeStampParam param)
		{
			m_dicParam[nMemoryArea] = param;
		}

        private void RecreateTimeStampParam(int nMemoryArea, long nUpdateTime)
		{
            m_dicParam[nMemoryArea] = new DBTimeStampParam(nUpdateTime);
		}

		protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
		{
			return ParamIdentify.Same;
		}

		/// <summary>
		/// Sets the index order of m_aryTS: position i maps to column TS_O(i+1).
		/// </summary>
		public static IEnumerable<string> GetTSOrder()
		{
			yield return "TS_O1";
			yield return "TS_O2";
			yield return "TS_O3";
			yield return "TS_O4";
			yield return "TS_O5";
			yield return "TS_O6";
			yield return "TS_O7";
			yield return "TS_O8";
		}
	}


	public class DBTimeStampParam
	{
		public byte[] m_aryTS = new byte[8];

		public DBTimeStampParam()
		{
			m_aryTS = new byte[8];
		}

		public DBTimeStampParam(long nUpdateTime)
		{
			m_aryTS = System.BitConverter.GetBytes(nUpdateTime);
		}

		public DBTimeStampParam(DataRow dr)
		{
			int i = 0;
			foreach (var name in DBParamTimeStamp.GetTSOrder())
			{
				m_aryTS[i++] = Convert.ToByte(dr[name]);
			}
		}

		public DBTimeStampParam(DBTimeStampEnt entity)
		{
			// Copies into the existing 8-byte array. An entity array longer than 8 throws, and a
			// shorter one leaves trailing zeros.
			entity.aryTS.CopyTo(m_aryTS, 0);
		}
	}

}
