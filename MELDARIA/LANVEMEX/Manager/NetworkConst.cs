/*
 * Yields the memory areas that data sync covers: 0 for the edit data first, then each number from
 * DataConst.MemoryEnumeration in its order.
 */
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager {
	/// <summary>
	/// データ同期で扱うメモリ領域
	/// </summary>
	public static class NetworkConst {
		/// <summary>
		/// 編集データ (0) と各メモリ (1～)
		/// </summary>
		public static IEnumerable<int> MemoryAreaEnumeration() {
			yield return 0;
			foreach (int nMemory in DataConst.MemoryEnumeration()) {
				yield return nMemory;
			}
		}
	}
}
