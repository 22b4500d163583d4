/*
 * Base for tables whose edit parameters are packed into binary records. Subclasses supply the
 * parameter types through GetEditParams. The base then writes one record per element ID into a
 * MemoryStream while space remains, applies received records, and pulls element IDs out of change
 * records. The returned ID lists tell the caller which elements were actually written.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
	public abstract class DBStaticBase : DBTableBase
	{
		public abstract List<DataParamType> GetEditParams();

		public DBStaticBase(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
		}

		// 送信する編集用パラメータデータを作る
		public List<int> CreateSendEditData(MemoryStream ms, List<int> lstSendEID)
		{
			List<int> lstEIDs = new List<int>();

			List<DataParamType> lstTypes = GetEditParams();

			// With no edit parameters, nothing is written and the returned list is empty.
			if(lstTypes.Count > 0)
			{
				BinaryWriter bw = new BinaryWriter(ms);
				long nSize = GetEditParamLength(lstTypes);
				// 送信するリストをなめていく
				foreach (int nEID in lstSendEID)
				{
					// きりよく作る
					if (ms.Position + nSize <= ms.Capacity)
					{
						CreateSendParam(nEID, bw, lstTypes, false);
						// 作成したら送信リストに登録
						lstEIDs.Add(nEID);
					}
				}
			}

			return lstEIDs;
		}

		// 送られてきた編集用パラメータデータを反映する
		public void ApplyEditData(List<byte[]> lstData, UnitIDType nUnitID)
		{
			List<DataParamType> lstTypes = GetEditParams();
			foreach (byte[] data in lstData)
			{
				// Empty arrays are skipped, and each other array is read as one record.
				if (data.Length > 0)
				{
					BinaryReader br = new BinaryReader(new MemoryStream(data));
					ApplyEditParam(br, lstTypes, nUnitID);
				}
			}
		}

		// 送信する編集用パラメータデータを作る
		public List<int> CreateQueryEditData(MemoryStream ms, List<int> lstQueryEID)
		{
			List<int> lstEIDs = new List<int>();

			List<DataParamType> lstTypes = GetEditParams();

			if (lstTypes.Count > 0)
			{
				BinaryWriter bw = new BinaryWriter(ms);
				long nSize = GetEditParamLength(lstTypes);
				// Free space is computed once and reduced by nSize for each written record, e.g.
				// Capacity 64, Position 0 and nSize 20 admit three IDs, leaving 44, 24 and then 4.
				long nFreeSpace = ms.Capacity - ms.Position;
				// 送信するリストをなめていく
				foreach (int nEID in lstQueryEID)
				{
					// きりよく作る
					if (nFreeSpace >= nSize)
					{
						// Differs from CreateSendEditData only in this true argument and in how
						// space is counted.
						CreateSendParam(nEID, bw, lstTypes, true);
						// 作成したら送信リストに登録
						lstEIDs.Add(nEID);
						// 残量確認
						nFreeSpace -= nSize;
					}
				}
			}

			return lstEIDs;
		}

		// 送られてきたパラメータ変更情報から編集情報リストを作る 
		public List<int> ParseChangedEditData(List<byte[]> lstData)
		{
			List<int> lstEID = new List<int>();
			List<DataParamType> lstTypes = GetEditParams();
			foreach (byte[] data in lstData)
			{
				if (data.Length > 0)
				{
					BinaryReader br = new BinaryReader(new MemoryStream(data));
					int nEID = GetEditParamRID(br, lstTypes);
					// Negative IDs from GetEditParamRID are dropped.
					if (nEID >= 0)
						lstEID.Add(nEID);
				}
			}
			return lstEID;
		}
	}
}
