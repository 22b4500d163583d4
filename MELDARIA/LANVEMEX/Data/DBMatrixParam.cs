/*
 * Carries one matrix setting's enabled flag and 32-bit bit field, built from a flag, a DataRow or
 * a DBMatrixEnt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace MELDARIA.LANVEMEX.Data
{
	// ◆マトリクスデータ
	public class DBMatrixParam
	{
		public bool							m_bEnabled;		// マトリクス最大数維持
		public uint							m_nMatrixInfo;	// チェックボックスのビット情報

		public DBMatrixParam(bool bEnabled)
		{
			m_bEnabled = bEnabled;
			m_nMatrixInfo = 0;
		}

		public DBMatrixParam(DataRow dr)
		{
			m_bEnabled		= (Convert.ToInt32(dr["ENABLED"]) == 0) ? false : true;
			m_nMatrixInfo	= (uint)Convert.ToInt64(dr["MATRIXINFO"]);
		}

		public DBMatrixParam(DBMatrixEnt entity)
		{
			m_bEnabled		= (entity.ENABLED == 0) ? false : true;
			// Casting the int back through long to uint restores its bits, so -1 becomes
			// 0xFFFFFFFF.
			m_nMatrixInfo	= (uint)Convert.ToInt64(entity.MATRIXINFO);
		}

		public bool Verify(Dictionary<string, object> dicParam, int nLocation)
		{
			// Keeps the byte at nLocation and every byte above it, so for 0x12345678 with
			// nLocation 1 both sides compare 0x1234.
			uint nMax	= (uint)(m_nMatrixInfo >> ((3 - nLocation) * 8));
			uint nThis	= (uint)Convert.ToInt64(dicParam["MATRIXINFO"]) >> ((3 - nLocation) * 8);

			if (nMax != nThis)
			{
				return false;
			}

			return true;
		}
	}
}
