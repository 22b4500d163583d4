/*
 * Holds crossover gain and delay settings for every output channel of every memory area in a map
 * from memory area to an array indexed by channel minus one, and mirrors one area at a time into a
 * table with one row per output channel. Initialize and Load with a file command rebuild an area's
 * array, Store reads the table back into the array, and Load with two flags pushes the array
 * values into the table rows. Save writes one area to another database, and Save with a stream
 * writes every area as fixed-width binary entities. New, Free and SetStereoLink change a channel
 * in all memory areas at once, and DoConvert copies box number and combination count from stored
 * EQ entities. DBXoverGainDelayParam is the in-memory record and DBXoverGainDelayEnt is its binary
 * form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// DBXoverGainDelayテーブル操作用クラスです。
	/// </summary>
	internal class DBXoverGainDelay : DBParamBase, IRequireInitialize, IRequireNewXover, IRequireFree, IRequireConvert
	{
		#region static定義

		/// <summary>テーブル定義</summary>
		private static readonly string[] aryCreateTableFormat = new string[] {
			"CH", 
			"BOXNO", 
			"GROUPINGNO", 
			"CHOFFSET", 
			"COMBINATIONNUM", 
			"GAIN", 
			"POLARITY",
			"DELAY",
			"DELAYON", 
		};

		/// <summary>テーブル作成文</summary>
		private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

		/// <summary>編集可能パラメータ</summary>
		private static List<DataParamType> m_lstEditParam = new List<DataParamType>() {
			new DataParamType("CH"				, true	, TypeCode.Byte),
			new DataParamType("GAIN"			, false	, TypeCode.Int16),
			new DataParamType("POLARITY"		, false	, TypeCode.Byte),
			new DataParamType("DELAY"			, false	, TypeCode.Int16),
			new DataParamType("DELAYON"			, false	, TypeCode.Byte),
		};

		#endregion

		/// <summary>ゲインディレイパラメータ</summary>
		private Dictionary<int, DBXoverGainDelayParam[]> m_dicParam = new Dictionary<int, DBXoverGainDelayParam[]>();

		#region 生成

		/// <summary>Initializes a new instance of the <see cref="DBXoverGainDelay"/> class.</summary>
		/// <param name="cnn">The CNN.</param>
		/// <param name="sTableName">Name of the s table.</param>
		public DBXoverGainDelay(DbConnection cnn, string sTableName, UnitIDType nUnitID)
			: base(cnn, sTableName, nUnitID)
		{
			// テーブル作成
			CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
		}

		#endregion

		#region インターフェース定義

		/// <summary>装置初期化時にすべてのメモリエリアを初期化する。</summary>
		public void Initialize()
		{
			// Delete empties both the map and the table, so every area below starts from default
			// values.
			Delete();
			// Each memory area gets a new array of default params: box NONE, and every other field
			// zero or false.
			foreach (int nArea in DataConst.MemoryEnumeration()) {
				RecreateXoverGainDelayParam(nArea);
			}
			// Only memory area 1 is inserted into the live table; the other areas exist only in
			// the map.
			SaveToDbCommand(1, Connection.CreateCommand());
		}

		#endregion

		#region オーバーライド

		/// <summary>テーブルの値を削除します。</summary>
		/// <returns>省略可能パラメータを持つ値を返します。</returns>
		public override void Delete()
		{
			// After this clear, Load, Store and Save return early for every area until that area
			// is recreated.
			m_dicParam.Clear();
			Delete(TableName);
		}

		/// <summary>パラメータを取り出す</summary>
		/// <returns>パラメータ数を返却する</returns>
		protected override int GetParamCount()
		{
			// Counts the output channels by walking the enumeration; Save with a stream writes
			// this count ahead of each area's entities.
			int nBoxNum = 0;
			foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Output)) {
				nBoxNum++;
			}

			return nBoxNum;
		}

		#region 各DBの実装

		/// <summary>指定したエンティティの各CH部に対してパラメータセット（CH統一）</summary>
		/// <param name="nMemoryArea">メモリエリア</param>
		/// <param name="cmd">SqliteまたはAccessのコマンド</param>
		/// <param name="obj">エンティティ</param>
		public override void Attach(int nMemoryArea, DbCommand cmd, object obj)
		{
			// Any other object type is ignored. Only the slot for ent.CH in the given area is
			// replaced, so other areas keep their values; an area missing from the map makes the
			// setter throw KeyNotFoundException.
			DBXoverGainDelayEnt ent = obj as DBXoverGainDelayEnt;
			if (ent != null) {
				// 新規のpreset/backupは初期値から変更したので
				// ユーザーがpreset/backupに同じ値を保存するとき
				// その値はAccessのファイルに保存するけど、
				// 新規のpreset/backupの値は変わってしまいます。
				// 新規のpreset/backupの値を変えないために、
				//「指定したメモリエリアしか変更」したがいいですよ。

					SetXoverGainDelayParam(nMemoryArea, ent.CH, new DBXoverGainDelayParam(ent));
			}
		}

		#endregion

		/// <summary>読み込み処理</summary>
		/// <param name="nMemoryArea">メモリエリア</param>
		/// <param name="bReloadAll">全部Loadするか</param>
		/// <param name="bIsChangeSafeEnabled">安全に変えられるかどうか</param>
		public override void Load(int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled)
		{
			// An area that is not in the map leaves the table untouched.
			if (!m_dicParam.ContainsKey(nMemoryArea))
				return;

			// 該当するものをチャンネルの個数分処理
			// 出力のみの仕様なので、DBからの取り出し処理は、出力のみとします。
			// BOXって入出力の概念がないから、必要ないでしょう
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			// Both dictionaries are reused for every channel, and every key is rewritten on each
			// pass.
			Dictionary<string, object> dicParam = new Dictionary<string, object>();

			DBXoverGainDelayParam param;
			foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Output)) {
				param = GetXoverGainDelayParam(nMemoryArea, nCh);
				dicWhere["CH"] = nCh;
				// The box enum is stored as its integer and the flags as 1 or 0, matching how the
				// DataRow constructor reads them back.
				dicParam["BOXNO"] = Convert.ToInt32(param.m_nBoxNo);
				dicParam["GROUPINGNO"] = param.m_nGroupingNo;
				dicParam["CHOFFSET"] = param.m_nChOffset;
				dicParam["COMBINATIONNUM"] = param.m_nCombinationNum;
				dicParam["GAIN"] = param.m_nGain;
				dicParam["POLARITY"] = param.m_bPolarityOn ? 1 : 0;
				dicParam["DELAY"] = param.m_nDelay;
				dicParam["DELAYON"] = param.m_bDelayOn ? 1 : 0;
				SetInt32Values(dicParam, dicWhere);
			}
		}

		/// <summary>内部バッファからパラメータに読み込み処理（呼び出し部分で排他をすること）</summary>
		/// <param name="nMemoryArea">メモリエリア番号</param>
		/// <param name="dtSource">元になるデータテーブル</param>
		private void LoadFromDataTable(int nMemoryArea, DataTable dtSource)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea))
				return;

			// まずは列データ読込
			DataRow[] arrRows = dtSource.Select();

			// DBからのデータを反映
			int nChannel = 0;
			// Each row's CH picks the slot, so CH 1 goes to index 0; a CH outside the array throws
			// IndexOutOfRangeException, and if a channel appears twice the later row wins.
			foreach (DataRow dr in arrRows) {
				nChannel = Convert.ToInt32(dr["CH"]);
				SetXoverGainDelayParam(nMemoryArea, nChannel, new DBXoverGainDelayParam(dr));
			}
		}

		/// <summary>内部でのパラメータ保管</summary>
		/// <param name="nMemoryArea">メモリエリア</param>
		public override void Store(int nMemoryArea)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea))
				return;

			// The whole table is read with no filter, so its current rows become this area's
			// values.
			string strWhere = String.Format("SELECT * FROM {0}", TableName);
			LoadFromDataTable(nMemoryArea, GetDataTable(TableName, strWhere));
		}

		/// <summary>指定したメモリエリアのDBから読込</summary>
		/// <param name="nMemoryArea">対象メモリエリア</param>
		/// <param name="cmdFile">メモリエリアに対応したDBのコマンド</param>
		/// <param name="dbConfig">グループ・マルチの設定値</param>
		public override void Load(int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig)
		{
			// Recreating the area first means that channels missing from the file get default
			// values instead of keeping old ones.
			RecreateXoverGainDelayParam(nMemoryArea);

			LoadFromDataTable(nMemoryArea, DBHelper.GetDataTable(Select(cmdFile), TableName));
		}

		/// <summary>指定したメモリエリアのパラメータでDBを更新</summary>
		/// <param name="nMemoryArea">対象メモリエリア</param>
		/// <param name="cmd">対象コマンド</param>
		protected override void SaveToDbCommand(int nMemoryArea, DbCommand cmd)
		{
			DBXoverGainDelayParam param;
			foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Output)) {
				param = GetXoverGainDelayParam(nMemoryArea, nCh);
				// Arguments after the table name must follow the aryCreateTableFormat order: CH,
				// BOXNO, GROUPINGNO, CHOFFSET, COMBINATIONNUM, GAIN, POLARITY, DELAY, DELAYON.
				// Rows are inserted, not updated, so the target must be empty; Initialize deletes
				// first and Save creates a fresh table.
				cmd.CommandText = String.Format(sInsertRecordFormat, TableName, nCh, Convert.ToInt32(param.m_nBoxNo),param.m_nGroupingNo,
					param.m_nChOffset, param.m_nCombinationNum, param.m_nGain, param.m_bPolarityOn ? 1 : 0, param.m_nDelay, param.m_bDelayOn ? 1 : 0);
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>指定したメモリエリアを任意のDBに保存</summary>
		/// <param name="nMemoryArea">対象メモリエリア</param>
		/// <param name="cmdFile">対象コマンド</param>
		public override void Save(int nMemoryArea, DbCommand cmdFile)
		{
			if (!m_dicParam.ContainsKey(nMemoryArea))
				return;

			// テーブル作成
			cmdFile.CommandText = String.Format("CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable(aryCreateTableFormat));
			// The target table is created, then filled through the same insert path the live table
			// uses.
			cmdFile.ExecuteNonQuery();

			SaveToDbCommand(nMemoryArea, cmdFile);
		}
		
		/// <summary>バイナリとして保存</summary>
		/// <param name="ms">対象ストリーム</param>
		/// <param name="nFileVersion">保存するバージョン</param>
		public override void Save(Stream ms, uint nFileVersion)
		{
			byte[] arrLength;

			// For each area, a 4-byte channel count is written, followed by one entity per output
			// channel. The area number itself is not written, so areas follow the map's
			// enumeration order.
			foreach (int nMemoryArea in m_dicParam.Keys) {
				// unitidを含むByteCopy
				arrLength = BitConverter.GetBytes(GetParamCount());
				ms.Write(arrLength, 0, arrLength.Length);
				foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Output)) {
					DBXoverGainDelayParam param = GetXoverGainDelayParam(nMemoryArea, nCh);
					// Each entity takes this table's UnitID, and its values are narrowed to the
					// entity's byte, short and ushort fields.
					DBXoverGainDelayEnt ent = new DBXoverGainDelayEnt(base.UnitID,  nCh, param);
					ent.Write(ms);
				}
			}
			
		}
		#endregion

		#region IRequireNewXover メンバ

		/// <summary>
		/// 新規クロスオーバーの追加
		/// BOXTYPEが入ってきたら以下の値を変更してください。
		///   BOXNO
		///   GROUPINGNO（0クリアのみ）
		///   CHOFFSET
		///   COMBINATIONNUM
		///   GAIN
		///   POLARITY
		///   DELAY
		///   DELAYON
		///   BOXNOは指定の値、それ以外は、チャンネル開始位置あたりの値にしてください。
		/// </summary>
		/// <param name="xc">BOXTYPE</param>
		public void New(XoverCombination xc)
		{
			// Only the 32 crossover box types are handled; any other box type leaves every area
			// unchanged.
			switch (xc.BoxType) {
			case BOXTYPE.CMB_XOVER1:
			case BOXTYPE.CMB_XOVER2:
			case BOXTYPE.CMB_XOVER3:
			case BOXTYPE.CMB_XOVER4:
			case BOXTYPE.CMB_XOVER5:
			case BOXTYPE.CMB_XOVER6:
			case BOXTYPE.CMB_XOVER7:
			case BOXTYPE.CMB_XOVER8:
			case BOXTYPE.CMB_XOVER9:
			case BOXTYPE.CMB_XOVER10:
			case BOXTYPE.CMB_XOVER11:
			case BOXTYPE.CMB_XOVER12:
			case BOXTYPE.CMB_XOVER13:
			case BOXTYPE.CMB_XOVER14:
			case BOXTYPE.CMB_XOVER15:
			case BOXTYPE.CMB_XOVER16:
			case BOXTYPE.CMB_XOVER17:
			case BOXTYPE.CMB_XOVER18:
			case BOXTYPE.CMB_XOVER19:
			case BOXTYPE.CMB_XOVER20:
			case BOXTYPE.CMB_XOVER21:
			case BOXTYPE.CMB_XOVER22:
			case BOXTYPE.CMB_XOVER23:
			case BOXTYPE.CMB_XOVER24:
			case BOXTYPE.CMB_XOVER25:
			case BOXTYPE.CMB_XOVER26:
			case BOXTYPE.CMB_XOVER27:
			case BOXTYPE.CMB_XOVER28:
			case BOXTYPE.CMB_XOVER29:
			case BOXTYPE.CMB_XOVER30:
			case BOXTYPE.CMB_XOVER31:
			case BOXTYPE.CMB_XOVER32:
				// The grouping number is reset to 0 and everything else comes from the
				// combination; a nonzero polarity or delay-on becomes true.
				DBXoverGainDelayParam param = new DBXoverGainDelayParam() {
					m_nBoxNo = xc.BoxType,
					m_nGroupingNo = 0,
					m_nChOffset = xc.ChOffset,
					m_nCombinationNum = xc.CombinationNum,
					m_nGain = xc.Gain,
					m_bPolarityOn = (xc.Polarity != 0) ? true : false,
					m_nDelay = Convert.ToUInt32(xc.Delay),
					m_bDelayOn = (xc.DelayOn != 0) ? true : false,
				};

				// クロスオーバーメモリエリアは、全部１以上になっているので、全部にセットしてしまいます。
				foreach (int nArea in DataConst.MemoryEnumeration()) {
					// The same instance is stored in every area's slot, so an in-place change made
					// through one area, such as CopyTo or DoConvert, appears in all of them until
					// a slot is replaced.
					SetXoverGainDelayParam(nArea, xc.Channel, param);
				}
				break;
			}
		}

		#endregion

		#region IRequireFree メンバ

		/// <summary>フリー処理の対象（OUTPUTはBOXのない部分がフリーになるため）</summary>
		/// <param name="nChArea">対象チャンネルエリア</param>
		/// <param name="nChannel">対象チャンネル</param>
		/// <param name="nBoxType">対象ボックス</param>
		public void Free(CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
		{
			// Other channel areas are ignored. One default instance is shared by every area's slot
			// for this channel.
			if (nChArea == CHAREA.Output) {

				DBXoverGainDelayParam param = new DBXoverGainDelayParam();

				// クロスオーバーメモリエリアは、全部１以上になっているので、全部にセットしてしまいます。
				foreach (int nArea in DataConst.MemoryEnumeration()) {
					SetXoverGainDelayParam(nArea, nChannel, param);
				}
			}
		}
		#endregion

		#region GUI向けパラメータ提供

		/// <summary>GUIで取り扱うパラメータを提供する</summary>
		/// <returns>パラメータを返す</returns>
		public override List<DataParamType> GetEditParams()
		{
			// The shared static list itself is returned, so a change made by a caller is seen by
			// every instance.
			return m_lstEditParam;
		}

		/// <summary>有効チャンネル番号を取り出す（CH統一）</summary>
		/// <returns>ゲインディレイパーツ： 
		/// BOXNOが０以上のチャンネル(＝クロスオーバー設定したチャンネル)</returns>
		public override int[] GetEnabledRID()
		{
			List<int> lstVal = new List<int>();

			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			dicWhere["BOXNO"] = 0;
			DataTable dtSelect = GetSelectedValues(dicWhere, null);
			if (dtSelect != null) {
				string sExpr = String.Format("BOXNO > 0");
				// Rows are filtered in memory for BOXNO greater than 0.
				DataRow[] arrRows = dtSelect.Select(sExpr);
				// Every matching row is returned, one RID per enabled channel.
				foreach (DataRow dr in arrRows) {
					lstVal.Add(Convert.ToInt32(dr["RID"]));
				}
			}

			return lstVal.ToArray();
		}

		#endregion

		#region 変換I/O定義

		/// <summary>対象となるトータルエンティティ型を返却する</summary>
		/// <returns>トータルエンティティクラスの型</returns>
		public override Type GetDataType()
		{
			return typeof(DBXoverGainDelayEnt);
		}

		#endregion

		#region ステレオリンク

		/// <summary>ステレオリンク設定を行う（前段処理でCH限定処理がなされている為、出力でフィルターのみ許可を想定）</summary>
		/// <param name="nChArea">設定チャンネルエリア</param>
		/// <param name="nChannel">設定チャンネル</param>
		public override void SetStereoLink(CHAREA nChArea, int nChannel)
		{
			// 偶数chは設定しないので問題
			// リンク先の値を現在のchに合わせます
			if ((nChArea == CHAREA.Output) && (nChannel & 1) == 1) {
				// The odd channel is the source and the next channel is the target; for example,
				// channel 3 copies into 4. Only grouping, gain, polarity, delay-on and delay are
				// copied, and areas that are not in the map are skipped by the null check.
				DBXoverGainDelayParam paramFrom, paramTo;

				// クロスオーバーメモリエリアは、全部１以上になっているので、全部にセットしてしまいます。
				foreach (int nArea in DataConst.MemoryEnumeration()) {
					paramFrom = GetXoverGainDelayParam(nArea, nChannel);
					if (paramFrom != null) {
						paramTo = GetXoverGainDelayParam(nArea, nChannel + 1);
						paramFrom.CopyTo(paramTo);
					}
				}
			}
		}

		#endregion

		#region DevEQ/XOVER伝搬処理

		/// <summary>
		/// 変換用に保管したEQ設定から、BOX番号とコンビネーション数をゲインディレイパラメータへ伝搬する。
		/// </summary>
		public void DoConvert()
		{
			// Looks up the stored EQ entities under "DBEQ" plus the two-digit area number, for
			// example "DBEQ03" for area 3, and returns the first entity for that channel with a
			// nonzero COMBINATIONNUM, or null if there is none.
			Func<int, int, DBEQEnt> funcFindEQ = new Func<int, int, DBEQEnt>((nMemoryArea, nChannel) => {
				string sIdentifyName = String.Format("DBEQ{0:D2}", nMemoryArea);
				DBEQEnt ePrm, ePrmS = null;
				foreach (DBEntity dbItem in m_dicStoredForConvert[sIdentifyName]) {
					ePrm = dbItem as DBEQEnt;
					if (ePrm.CH == nChannel && ePrm.COMBINATIONNUM != 0) {
						ePrmS = ePrm;
						break;
					}
				}
				return ePrmS;
			});

			foreach (int memoryArea in DataConst.MemoryEnumeration()) {
				Dictionary<int, DBEQEnt> equalizer = 
					new Dictionary<int, DBEQEnt>();
				// Collects the matching EQ entity for each output channel; channels without one
				// are left out of the propagation.
				foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Output)) {
					DBEQEnt ent = funcFindEQ.Invoke(memoryArea, nCh);
					if (ent != null) {
						equalizer[nCh] = ent;
					}
				}
				// The existing param is changed in place, so any area sharing that instance sees
				// the new box number and combination count too.
				foreach (var item in equalizer) {
					var xover = GetXoverGainDelayParam(memoryArea, item.Value.CH);
					// BOX NOのマッピング
					xover.m_nBoxNo = (BOXTYPE)item.Value.BOXNO;
					// COMBINATIONNUMのマッピング
					xover.m_nCombinationNum = item.Value.COMBINATIONNUM;
				}
			}
		}

		#endregion

		#region ゲインディレイパラメータアクセス

		/// <summary>
		/// 指定したメモリエリアと出力チャンネルのクロスオーバーゲインディレイ設定を返す。
		/// </summary>
		/// <param name="nMemoryArea">メモリエリア</param>
		/// <param name="nChannel">出力チャンネル</param>
		/// <returns>指定したメモリエリアと出力チャンネルのクロスオーバーゲインディレイ設定</returns>
		private DBXoverGainDelayParam GetXoverGainDelayParam(int nMemoryArea, int nChannel)
		{
			// Channels are 1-based, so channel 1 reads index 0; an area that is not in the map
			// returns null.
			if (!m_dicParam.ContainsKey(nMemoryArea))
				return null;

			return m_dicParam[nMemoryArea][nChannel - 1];
		}

		/// <summary>
		/// 指定したメモリエリアと出力チャンネルにクロスオーバーゲインディレイ設定をセットする。
		/// </summary>
		/// <param name="nMemoryArea">メモリエリア</param>
		/// <param name="nChannel">出力チャンネル</param>
		/// <param name="param">クロスオーバーゲインディレイ設定</param>
		private void SetXoverGainDelayParam(int nMemoryArea, int nChannel, DBXoverGainDelayParam param)
		{
			// Unlike the getter, there is no area check here, so an area that is not in the map
			// throws KeyNotFoundException.
			m_dicParam[nMemoryArea][nChannel - 1] = param;
		}

		/// <summary>
		/// 指定したメモリエリアのクロスオーバーゲインディレイ設定を作りなおす。
		/// （この関数以前に登録していた値は全て削除されるので、呼び出す場合は、ご注意ください。）
		/// </summary>
		/// <param name="nMemoryArea">メモリエリア</param>
		private void RecreateXoverGainDelayParam(int nMemoryArea)
		{
			// Each slot gets its own default instance, so channels and areas start without shared
			// objects.
			m_dicParam[nMemoryArea] = new DBXoverGainDelayParam[DataConst.GetMaxChannel(CHAREA.Output)];
			foreach (int nCh in DataConst.MaxChannelEnumeration(CHAREA.Output)) {
				m_dicParam[nMemoryArea][nCh - 1] = new DBXoverGainDelayParam();
			}
		}

		#endregion

		#region 変更チェック

		/// <summary>
		/// 値が同じかを確認する処理
		/// </summary>
		/// <param name="dicParam">パラメータ</param>
		/// <param name="dicWhere">検索条件</param>
		/// <param name="nCurrentMemoryNo">現在メモリエリア番号</param>
		/// <returns>値が同じかを確認する処理して値を返す</returns>
		protected override ParamIdentify HasSameValue(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo)
		{
			int nNewArea = nCurrentMemoryNo;
			int ch = Convert.ToInt32(dicWhere["CH"]);

			// An area that is not in the map is reported as Same.
			DBXoverGainDelayParam param = GetXoverGainDelayParam(nNewArea, ch);
			if (param == null)
				return ParamIdentify.Same;
						
			// Only gain, polarity, delay-on and delay are compared, so a change in box number
			// alone is still reported as Same.
			if (!param.Verify(dicParam))
				return ParamIdentify.DiffUnsafeArea;

			return ParamIdentify.Same;
		}

		#endregion
	}

	#region XoverGainDelayParam

	/// <summary>
	/// クロスオーバーゲインディレイパラメータを取り扱うクラスです。
	/// </summary>
	public class DBXoverGainDelayParam
	{
		#region データメンバ

		/// <summary>ボックス番号</summary>
		public BOXTYPE m_nBoxNo;
		/// <summary>グルーピング番号</summary>
		public int m_nGroupingNo;
		/// <summary>チャンネルオフセット</summary>
		public int m_nChOffset;
		/// <summary>コンビネーション数</summary>
		public int m_nCombinationNum;
		/// <summary>ゲイン</summary>
		public int m_nGain;
		/// <summary>ポラリティー ON/OFF</summary>
		public bool m_bPolarityOn;
		/// <summary>ディレイ ON/OFF</summary>
		public bool m_bDelayOn;
		/// <summary>ディレイ</summary>
		public uint m_nDelay;

		#endregion

		#region コンストラクタ

		/// <summary>Initializes a new instance of the <see cref="DBXoverGainDelayParam"/> class.</summary>
		public DBXoverGainDelayParam()
		{
			// The box is NONE; every other field keeps its zero or false default.
			m_nBoxNo = BOXTYPE.NONE;
		}

		/// <summary>DataRowからの読み込みコンストラクタ</summary>
		/// <param name="dr">値を格納したDataRow</param>
		public DBXoverGainDelayParam(DataRow dr)
		{
			// A nonzero POLARITY or DELAYON becomes true.
			m_nBoxNo = (BOXTYPE)Convert.ToInt32(dr["BOXNO"]);
			m_nGroupingNo = Convert.ToInt32(dr["GROUPINGNO"]);
			m_nChOffset = Convert.ToInt32(dr["CHOFFSET"]);
			m_nCombinationNum = Convert.ToInt32(dr["COMBINATIONNUM"]);
			m_nGain = Convert.ToInt32(dr["GAIN"]);
			m_bPolarityOn = (Convert.ToInt32(dr["POLARITY"]) !=0 ) ? true : false;
			m_bDelayOn = (Convert.ToInt32(dr["DELAYON"]) != 0) ? true : false;
			m_nDelay = Convert.ToUInt32(dr["DELAY"]);
		}

		/// <summary>バイナリ用コンストラクタ</summary>
		/// <param name="entity">エンティティの値を参照する値</param>
		public DBXoverGainDelayParam(DBXoverGainDelayEnt entity)
		{
			// Each field goes through a string and back into an int; DELAY is parsed as UInt16 to
			// match the entity's ushort field.
			m_nBoxNo = (BOXTYPE)Int32.Parse(entity.BOXNO.ToString());
			m_nGroupingNo = Int32.Parse(entity.GROUPINGNO.ToString());
			m_nChOffset = Int32.Parse(entity.CHOFFSET.ToString());
			m_nCombinationNum = Int32.Parse(entity.COMBINATIONNUM.ToString());
			m_nGain = Int32.Parse(entity.GAIN.ToString());
			m_bPolarityOn = (entity.POLARITY !=0 ) ? true : false;
			m_bDelayOn = (entity.DELAYON != 0) ? true : false;
			m_nDelay = UInt16.Parse(entity.DELAY.ToString());
		}

		#endregion

		/// <summary>指定したパラメータにCobra専用のパラメータをセットする</summary>
		/// <param name="param">対象のパラメータ</param>
		public void CopyTo(DBXoverGainDelayParam param)
		{
			// Box number, channel offset and combination count are not copied, so the target keeps
			// its own crossover layout.
			param.m_nGroupingNo = m_nGroupingNo;
			param.m_nGain = m_nGain;
			param.m_bPolarityOn = m_bPolarityOn;
			param.m_bDelayOn = m_bDelayOn;
			param.m_nDelay = m_nDelay;
		}

		/// <summary>
		/// 値の検証を行う
		/// </summary>
		/// <param name="dicParam">検証に使うパラメータ</param>
		/// <returns>どちらも同じであるか</returns>
		public bool Verify(Dictionary<string, object> dicParam)
		{
			// Checks stop at the first mismatch. dicParam must hold GAIN, POLARITY, DELAYON and
			// DELAY, or the lookup throws KeyNotFoundException.
			if (m_nGain != Convert.ToInt32(dicParam["GAIN"])) {
				return false;
			}
			if (m_bPolarityOn != ((Convert.ToInt32(dicParam["POLARITY"]) == 0) ? false : true)) {
				return false;
			}
			if (m_bDelayOn != ((Convert.ToInt32(dicParam["DELAYON"]) == 0) ? false : true)) {
				return false;
			}
			// The comparison is done as long, so the uint delay is compared without a sign or
			// overflow mismatch.
			if (m_nDelay != Convert.ToInt64(dicParam["DELAY"])) {
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// クロスオーバーゲインディレイパラメータをバイナリ化して取り扱う型です。
	/// </summary>
	[Serializable]
	public class DBXoverGainDelayEnt : DBEntity
	{
		#region データメンバー

		/// <summary>ユニットID</summary>
		public byte UNITID;
		/// <summary>チャンネル番号</summary>
		public byte CH;
		/// <summary>
		/// These field widths fix the binary record at 12 bytes: six single bytes, a 2-byte GAIN,
		/// two more bytes, and a 2-byte DELAY.
		/// </summary>
		public byte BOXNO;
		public byte GROUPINGNO;
		public byte CHOFFSET;
		public byte COMBINATIONNUM;
		public short GAIN;
		public byte POLARITY;
		public byte DELAYON;
		public ushort DELAY;

		#endregion

		/// <summary>Initializes a new instance of the <see cref="DBXoverGainDelayEnt"/> class.</summary>
		public DBXoverGainDelayEnt()
		{
			// 何もしない
		}

		/// <summary>パラメータ値を指定したインスタンスを生成する</summary>
		/// <param name="nUnitID">対象ユニットID</param>
		/// <param name="nChannel">チャンネル番号</param>
		/// <param name="param">値が格納されたパラメータ</param>
		public DBXoverGainDelayEnt(UnitIDType nUnitID, int nChannel, DBXoverGainDelayParam param)
		{
			// The casts truncate without checking; for example, a gain of 40000 becomes -25536 and
			// a delay of 70000 becomes 4464.
			UNITID = (byte)nUnitID;
			CH = (byte)nChannel;
			BOXNO = (byte)param.m_nBoxNo;
			GROUPINGNO = (byte)param.m_nGroupingNo;
			CHOFFSET = (byte)param.m_nChOffset;
			COMBINATIONNUM = (byte)param.m_nCombinationNum;
			GAIN = (short)param.m_nGain;
			POLARITY = (byte)((param.m_bPolarityOn) ? 1 : 0);
			DELAYON = (byte)((param.m_bDelayOn) ? 1 : 0);
			DELAY = (ushort)param.m_nDelay;
		}

		/// <summary>Initializes a new instance of the <see cref="DBXoverGainDelayEnt"/> class.</summary>
		/// <param name="nUnitID">The n unit ID.</param>
		/// <param name="dtRow">The DtRow.</param>
		/// <param name="nFileVersion">The n file version.</param>
		public DBXoverGainDelayEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
		{
			try {
				UNITID = (byte)(long)nUnitID;
				CH = (byte)Convert.ToInt64((object)dtRow["CH"]);
				BOXNO = (byte)Convert.ToInt64(dtRow["BOXNO"]);
				GROUPINGNO = (byte)Convert.ToInt64(dtRow["GROUPINGNO"]);
				CHOFFSET = (byte)Convert.ToInt64(dtRow["CHOFFSET"]);
				COMBINATIONNUM = (byte)Convert.ToInt64(dtRow["COMBINATIONNUM"]);
				GAIN = (short)Convert.ToInt64(dtRow["GAIN"]);
				// A polarity other than 0 or 1 is forced to 0; DELAYON gets no such check.
				byte buf = (byte)Convert.ToInt64(dtRow["POLARITY"]);
				if (buf != 0 && buf != 1) {
					POLARITY = 0;	// 予防線（ポラリティーのみ0もしくは1のみで構成されている。）
				}
				else {
					POLARITY = buf;
				}
				DELAYON = (byte)Convert.ToInt64(dtRow["DELAYON"]);
				DELAY = (ushort)Convert.ToInt64(dtRow["DELAY"]);
			}
			catch (Exception e) {
				// The error is logged and the exception is thrown again to the caller.
				LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		#region DBEntity メンバ

		/// <summary>バイナリファイル読み込み</summary>
		/// <param name="ms">バイナリファイルストリーム</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public override void Read(Stream ms, uint nFileVersion)
		{
			// Fields are read in exactly the order Write emits them, with BinaryReader reading the
			// 16-bit fields little-endian.
			BinaryReader reader = new BinaryReader(ms);

			UNITID = reader.ReadByte();
			CH = reader.ReadByte();
			BOXNO = reader.ReadByte();
			GROUPINGNO = reader.ReadByte();
			CHOFFSET = reader.ReadByte();
			COMBINATIONNUM = reader.ReadByte();
			GAIN = reader.ReadInt16();
			POLARITY = reader.ReadByte();
			DELAYON = reader.ReadByte();
			DELAY = reader.ReadUInt16();
		}

		/// <summary>バイナリの読み込み処理</summary>
		/// <param name="ms">バイナリフォーマットのデータストリーム</param>
		/// <param name="nFileVersion">対象データのバージョン</param>
		/// <param name="nDstUnitID">対象データのバージョン</param>
		public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
		{
			// The unit ID read from the stream is replaced with the destination unit's ID.
			this.Read(ms, nFileVersion);
			UNITID = (byte)nDstUnitID;
		}

		/// <summary>バイナリファイル書き込み</summary>
		/// <param name="ms">バイナリファイルストリーム</param>
		public override void Write(Stream ms)
		{
			// Writes the 12-byte record in the same field order that Read expects.
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write(UNITID);
			writer.Write(CH);
			writer.Write(BOXNO);
			writer.Write(GROUPINGNO);
			writer.Write(CHOFFSET);	
			writer.Write(COMBINATIONNUM);
			writer.Write(GAIN);
			writer.Write(POLARITY);
			writer.Write(DELAYON);
			writer.Write(DELAY);
		}

		#endregion
	}

	#endregion
}
