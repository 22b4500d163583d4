/*
 * Stores, for each unit, a table with one row per processor ID, each holding an enabled flag and a
 * four-byte address packed into a 32-bit integer. Initialize writes a disabled row with address 0
 * for every unit ID. IsEnabled, Enable, GetIPAddress, SetIPAddress and ClearAllIPAddress read or
 * update rows chosen by PROCESSORID, and the byte reversal on write must stay the inverse of the
 * reversal on read. Save and Load move the rows to and from a file table with the same columns.
 * CloneSetup and HasSameUnitGlobalData copy or compare the table with another unit's copy, one
 * processor at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	internal class DBProcessor : DBTableBase, IRequireInitialize, IRequireFileIO , IUnitGlobalData
	{

		#region メンバ変数

		/// <summary>
		/// Initialize and Attach pass their values in this column order.
		/// </summary>
		private static readonly string[] aryCreateTableFormat = {"PROCESSORID",
			"ENABLED",
			"IPADDRESS",};

		/// <summary>
		/// These fields must stay below aryCreateTableFormat, because static field initializers run
		/// in textual order.
		/// </summary>
		static readonly string sInsertRecordFormat = GetInsertTable(aryCreateTableFormat);
		static readonly string sReplaceRecordFormat1 = GetReplaceHeader(aryCreateTableFormat);
		static readonly string sReplaceRecordFormat2 = GetReplaceHeader(aryCreateTableFormat);

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="cnn"></param>
		/// <param name="sTableName"></param>
		/// <param name="nUnitID"></param>
		public DBProcessor(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			CreateTable(GetInitializeTable(aryCreateTableFormat));
		}

		/// <summary>
		/// パラメータ編集用静的リスト
		/// </summary>
		static private List<DataParamType> m_lstEditParam = new List<DataParamType>()
		{
			new DataParamType("PROCESSORID", true, TypeCode.Byte),	// プロセッサID
			new DataParamType("ENABLED", false, TypeCode.UInt16),	// 有効/無効
			new DataParamType("IPADDRESS", false, TypeCode.UInt32),	// IPアドレス
		};

		/// <summary>
		/// テーブル初期化処理 (IRequireInitializeの実装)
		/// </summary>
		public void Initialize()
		{
			DbCommand cmdFile = Connection.CreateCommand();
			foreach (UnitIDType pUINT in DataConst.UnitIDEnumeration())
			{
				// One row is written per unit ID, with ENABLED and IPADDRESS both 0, so every
				// processor starts disabled with a zero address.
				cmdFile.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(pUINT), 0, 0);
				cmdFile.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// DBへのインサート実行 (DBTableBaseのvirtualメソッドの実装)
		/// </summary>
		/// <param name="obj"></param>
		public override void Attach(object obj)
		{
			DBProcessorEnt ent = obj as DBProcessorEnt;
			if (ent != null)
			{
				DbCommand cmdFile = Connection.CreateCommand();
				// UNITID is not part of the insert; only the three table columns are written.
				cmdFile.CommandText = string.Format(sInsertRecordFormat, TableName, ent.PROCESSORID, ent.ENABLED, ent.IPADDRESS);
				cmdFile.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// テーブルデータのロード (IRequireFileIOの実装)
		/// </summary>
		/// <param name="cmdFile"></param>
		public void Load(SQLiteCommand cmdFile, uint nFileVersion)
		{
			Delete();
			DataRow[] aryDataRow = DBHelper.GetAllValues(Select(cmdFile), TableName);
			DbCommand tableCmdFile = Connection.CreateCommand();
			foreach (DataRow drTarget in aryDataRow)
			{
				// The file and live layouts are the same, so each column is copied across without
				// being added or dropped.
				tableCmdFile.CommandText = string.Format(sReplaceRecordFormat1, TableName, GetReplaceBody(aryCreateTableFormat, drTarget));
				tableCmdFile.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// テーブルデータのセーブ (IRequireFileIOの実装)
		/// </summary>
		/// <param name="cmdFile"></param>
		/// <param name="nFileVersion"></param>
		public void Save(DbCommand cmdFile, uint nFileVersion)
		{
			// A plain CREATE TABLE fails in SQLite if the table already exists in the file.
			string sql = string.Format("CREATE TABLE {0} ({1})", TableName, GetInitializeTable(aryCreateTableFormat));
			cmdFile.CommandText = sql;
			cmdFile.ExecuteNonQuery();

			DataTable dt = GetAllValues(UnitID);
			if (dt != null)
			{
				foreach (object row in dt.Rows)
				{
					DataRow dr = row as DataRow;
					if (dr != null)
					{
						cmdFile.CommandText = string.Format(sReplaceRecordFormat2, TableName, GetReplaceBody(aryCreateTableFormat, dr));
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// プロセッサの有効/無効を判定
		/// </summary>
		/// <param name="nProcessorID"></param>
		/// <returns></returns>
		public bool IsEnabled(UnitIDType nProcessorID)
		{
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			dicWhereParams["PROCESSORID"] = nProcessorID;

			int[] values = GetInt32Value("ENABLED", dicWhereParams);
			// If no row matches the ID, the result is false. Otherwise only the first value
			// decides, and any nonzero value counts as enabled; for example, 2 gives true.
			if (values.Length < 1)
			{
				return false;
			}
			if (values[0] == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// プロセッサのIPアドレスを取得
		/// </summary>
		/// <param name="dicWhere"></param>
		/// <returns></returns>
		private IPAddress GetIPAddress(Dictionary<string, object> dicWhere)
		{
			try
			{
				int[] values = GetInt32Value("IPADDRESS", dicWhere);
				if (values.Length > 0)
				{
					// This undoes SetIPAddress. On a little-endian host, a stored 0x01020304 gives
					// the bytes {4,3,2,1}, which reverse to {1,2,3,4}, so the high byte becomes
					// the first octet.
					byte[] data = BitConverter.GetBytes(values[0]);
					Array.Reverse(data);
					return new IPAddress(data);
				}
			}
			catch (Exception)
			{
			}
			// When no row is found or any exception occurs, the result is an address of four zero
			// bytes.
			byte[] data2 = new byte[4];
			return new IPAddress(data2);
		}

		public IPAddress GetIPAddress(UnitIDType nProcessorID)
		{
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			dicWhereParams["PROCESSORID"] = nProcessorID;
			return GetIPAddress(dicWhereParams);
		}

		/// <summary>
		/// プロセッサの有効/無効をセット
		/// </summary>
		/// <param name="nProcessorID"></param>
		/// <param name="bEnabled"></param>
		public void Enable(UnitIDType nProcessorID, bool bEnabled)
		{
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			dicWhereParams["PROCESSORID"] = nProcessorID;

			Dictionary<string, object> dicValues = new Dictionary<string, object>();
			dicValues["ENABLED"] = Convert.ToInt32(bEnabled ? 1 : 0);
			SetInt32Values(dicValues, dicWhereParams);
		}

		/// <summary>
		/// プロセッサのIPアドレスを設定
		/// </summary>
		/// <param name="nProcessorID"></param>
		/// <param name="ipaTarget"></param>
		public void SetIPAddress(UnitIDType nProcessorID, IPAddress ipaTarget)
		{
			if (ipaTarget == null)
			{
				// A null address is stored as four zero bytes, which is the same value
				// GetIPAddress returns on failure.
				byte[] data2 = new byte[4];
				ipaTarget = new IPAddress(data2);
			}
			byte[] data = ipaTarget.GetAddressBytes();
			Array.Reverse(data);
			// On a little-endian host, the bytes {1,2,3,4} reverse to {4,3,2,1} and read as
			// 0x01020304 = 16909060. A first octet of 128 or more makes the value negative; for
			// example, {192,0,0,0} becomes -1073741824.
			int n = BitConverter.ToInt32(data, 0);

			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			dicWhereParams["PROCESSORID"] = nProcessorID;

			Dictionary<string, object> dicValues = new Dictionary<string, object>();
			dicValues["IPADDRESS"] = n;
			SetInt32Values(dicValues, dicWhereParams);
		}

		public void ClearAllIPAddress()
		{
			Dictionary<string, object> dicValues = new Dictionary<string, object>();
			dicValues["IPADDRESS"] = 0;
			// Passing no where-conditions sets IPADDRESS to 0 on every row of the table.
			SetInt32Values(dicValues, null);
		}

		/// <summary>
		/// CloneSetup処理 (IUnitGlobalData の実装)
		/// </summary>
		/// <param name="nRefUnitID"></param>
		public void CloneSetup(UnitIDType nRefUnitID)
		{
			DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			// The same dictionary is reused, and its one key is overwritten on each pass, so each
			// CloneSetup call sees a single PROCESSORID.
			foreach (UnitIDType nProcessorID in DataConst.UnitIDEnumeration())
			{
				dicWhereParams["PROCESSORID"] = nProcessorID;
				CloneSetup(dbRef, dicWhereParams);
			}
		}

		/// <summary>
		/// ユニット共通データの比較 (IUnitGlobalData の実装)
		/// </summary>
		/// <param name="nRefUnitID"></param>
		/// <returns></returns>
		public bool HasSameUnitGlobalData(UnitIDType nRefUnitID)
		{
			DBTableBase dbRef = DataStatic.GetDB(nRefUnitID).GetDBTable(TableName);
			Dictionary<string, object> dicWhereParams = new Dictionary<string, object>();
			foreach (UnitIDType nProcessorID in DataConst.UnitIDEnumeration())
			{
				dicWhereParams["PROCESSORID"] = nProcessorID;
				// The loop stops at the first processor that differs. The result is true only if
				// every ID matches, and it is also true when the enumeration is empty.
				if (HasSameUnitGlobalData(dbRef, dicWhereParams) == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// タイプに固有でないパラメータの列挙子
		/// </summary>
		/// <returns></returns>
		override public IEnumerable<string> CommonParamEnumeration()
		{
			foreach (string sTarget in aryCreateTableFormat)
			{
				yield return sTarget;
			}
		}

		public override Type GetDataType()
		{
			return typeof(DBProcessorEnt);
		}
	}

	public class DBProcessorEnt : DBEntity
	{

		#region 構造体メンバ変数

		/// <summary>
		/// A record is 1 + 1 + 2 + 4 = 8 bytes, read in the same order it is written.
		/// </summary>
		public byte UNITID;

		public byte PROCESSORID;

		public ushort ENABLED;

		public uint IPADDRESS;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DBProcessorEnt()
		{
		}

		/// <summary>
		/// DataRowによるコンストラクタ
		/// </summary>
		/// <param name="dtRow"></param>
		public DBProcessorEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try
			{
				UNITID = (byte)Convert.ToInt64(nUnitID);
				PROCESSORID = (byte)Convert.ToInt64(dtRow["PROCESSORID"]);
				ENABLED = (ushort)Convert.ToInt64(dtRow["ENABLED"]);
				// The mask keeps the 32-bit pattern of a negative stored int. For example,
				// -1073741824 masks to 0xC0000000 = 3221225472, which fits in a uint.
				IPADDRESS = (uint)(Convert.ToInt64(dtRow["IPADDRESS"]) & 0xFFFFFFFF);
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		/// <summary>
		/// 読み出し
		/// </summary>
		/// <param name="ms"></param>
		public override void Read(Stream ms, uint nFileVersion)
		{
			System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
			UNITID = br.ReadByte();
			PROCESSORID = br.ReadByte();
			// ENABLED takes two bytes and IPADDRESS four, matching the order used in Write.
			ENABLED = br.ReadUInt16();
			IPADDRESS = br.ReadUInt32();
		}

		public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			// After the read, UNITID is replaced with the destination unit; Attach does not insert
			// UNITID.
			Read(ms, nFileVersion);

			//import時は、UnitIDを書き換え
			UNITID = (byte)nDstUnitID;
		}

		/// <summary>
		/// 書き込み
		/// </summary>
		/// <param name="ms"></param>
		public override void Write(Stream ms)
		{
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(PROCESSORID);
			bw.Write(ENABLED);
			bw.Write(IPADDRESS);
		}
	}

}
