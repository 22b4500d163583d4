/*
 * Keeps the bus filter settings of each memory area in a dictionary of 2-D arrays, indexed by
 * channel minus one and an offset from 0 to 11, and moves them between that memory, the live
 * database table, a file database and a binary stream. Initialize and the file Load build a memory
 * area through RecreateFBSParam before anything reads it, and most other methods return early or
 * throw when the area is absent. Store pulls the table into memory, the three-argument Load pushes
 * memory back into the table, and Save writes memory out to a file or a stream. NewFilter and Free
 * claim and release offsets per channel in every memory area by setting their BOXNO.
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
	/// サブベースの設定
	/// </summary>
	public class DBFBS : DBParamBase, IRequireInitialize, IDBFilter, IRequireFree
	{
		#region メンバ変数
		/// <summary>
		/// Column names in table order; the CREATE TABLE text, the insert format and the argument
		/// order in SaveToDbCommand all follow this order, so a new column must be added to all of
		/// them together.
		/// </summary>
		private static readonly string[] aryCreateTableFormat =
			{
				"CH",
				"OFFSET",
				"BOXNO",
				"EORDER",
				"MODE",
				"FREQ",
				"GAIN",
				"QINDEX",
			};

		/// <summary>
		/// Built once from the column list; SaveToDbCommand formats it with the table name first
		/// and then one value per column, in list order.
		/// </summary>
		private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable( aryCreateTableFormat );
		//-----------------------------------------

		/// <summary>
		/// 編集パラメータ
		/// </summary>
		private static List<DataParamType> m_lstEditParam;

		/// <summary>
		/// メモリ毎のパラメータ
		/// </summary>
		private Dictionary<int, DBFBSParam[,]> m_dicParam = new Dictionary<int, DBFBSParam[,]>();
		#endregion
		//-----------------------------------------
		#region コンストラクタ
		public DBFBS( DbConnection cnn, string sTableName, UnitIDType nUnitID )
			: base( cnn, sTableName, nUnitID )
		{
			// Creates the table on the connection from the same column list; the in-memory
			// dictionary stays empty until Initialize or a file Load fills an area.
			CreateTable( DBTableBase.GetInitializeTable( aryCreateTableFormat ) );
		}
		#endregion
		//-----------------------------------------
		#region static
		static DBFBS()
		{
			// Filled once and shared by every instance; GetEditParams hands out this same list, so
			// a caller that changes it changes it for all instances.
			m_lstEditParam = new List<DataParamType>();

			m_lstEditParam.Add( new DataParamType( "CH", true, TypeCode.Byte ) );
			m_lstEditParam.Add( new DataParamType( "OFFSET", true, TypeCode.Byte ) );
			m_lstEditParam.Add( new DataParamType( "MODE", false, TypeCode.Byte ) );
			m_lstEditParam.Add( new DataParamType( "FREQ", false, TypeCode.Int32 ) );
			m_lstEditParam.Add( new DataParamType( "GAIN", false, TypeCode.Int16 ) );
			m_lstEditParam.Add( new DataParamType( "QINDEX", false, TypeCode.Byte ) );
		}
		#endregion
		//-----------------------------------------
		#region Public Members
		/// <summary>
		/// テーブルを初期化
		/// </summary>
		public void Initialize()
		{
			// テーブル削除
			Delete();

			// メモリ毎に
			foreach ( int nMemoryArea in DataConst.MemoryEnumeration() )
			{
				// メモリを新規作成
				RecreateFBSParam( nMemoryArea );
			}

			// レコードを挿入
			SaveToDbCommand( 1, Connection.CreateCommand() );
		}

		/// <summary>
		/// テーブルを削除
		/// </summary>
		public override void Delete()
		{
			// メモリを削除
			m_dicParam.Clear();

			// テーブルを削除
			Delete( TableName );
		}

		/// <summary>
		/// パラメータの数を返す
		/// </summary>
		/// <returns></returns>
		protected override int GetParamCount()
		{
			// Counts one parameter per channel and offset pair, so the result is the channel count
			// times 12; with 4 channels it is 48. Save(Stream) writes this count ahead of each
			// memory area.
			int nCount = 0;

			foreach ( int nCh in DataConst.MaxChannelEnumeration( CHAREA.AudioBus ) )
			{
				foreach ( int nOffset in OffsetEnumeration() )
				{
					++nCount;
				}
			}

			return nCount;
		}

		/// <summary>
		/// エンティティをメモリにアタッチする
		/// </summary>
		/// <param name="nMemoryArea"></param>
		/// <param name="cmd"></param>
		/// <param name="obj"></param>
		public override void Attach( int nMemoryArea, DbCommand cmd, object obj )
		{
			// Objects of any other type are ignored; a DBFBSEnt replaces the slot at its CH and
			// OFFSET, so CH must be 1-based and the memory area must already exist.
			DBFBSEnt entity = obj as DBFBSEnt;

			if ( entity != null )
			{
				SetFBSParam( nMemoryArea, entity.CH, entity.OFFSET, new DBFBSParam( entity ) );
			}
		}

		/// <summary>
		/// DSP読込(SETM->GM2)
		/// </summary>
		public override void Load( int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled )
		{
			// 指定メモリが無ければ戻る
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
			{
				return;
			}

			// Both dictionaries are reused across iterations; every key is overwritten on each
			// pass, so no value from an earlier slot carries into the next update.
			Dictionary<string, object> dicWhere = new Dictionary<string, object>();
			Dictionary<string, object> dicParams = new Dictionary<string, object>();

			foreach ( int nChannel in DataConst.MaxChannelEnumeration( CHAREA.AudioBus ) )
			{
				dicWhere[ "CH" ] = nChannel;

				foreach ( int nOffset in OffsetEnumeration() )
				{
					DBFBSParam fbsParam = GetFBSParam( nMemoryArea, nChannel, nOffset );

					// Unless bReloadAll is set, slots whose BOXNO is 0 are not written, so their
					// table rows are left as they are.
					if ( !bReloadAll && (int)fbsParam.m_nBoxNo == 0 )
					{
						continue;
					}

					dicWhere[ "OFFSET" ] = nOffset;

					dicParams[ "BOXNO" ] = Convert.ToInt32( fbsParam.m_nBoxNo );
					dicParams[ "EORDER" ] = fbsParam.m_nEOrder;
					dicParams[ "MODE" ] = fbsParam.m_nMode;
					dicParams[ "FREQ" ] = fbsParam.m_nFreq;
					dicParams[ "GAIN" ] = fbsParam.m_nGain;
					dicParams[ "QINDEX" ] = fbsParam.m_nQIndex;

					// Passes the six values, with the current CH and OFFSET pair as the where set,
					// to SetInt32Values.
					SetInt32Values( dicParams, dicWhere );
				}
			}
		}

		/// <summary>
		/// データテーブルからメモリにロードする
		/// </summary>
		/// <param name="nMemoryArea"></param>
		/// <param name="dtSource"></param>
		/// <param name="bIgnoreEnabled">描画をチェック</param>
		private void LoadFromDataTable( int nMemoryArea, DataTable dtSource, bool bIgnoreEnabled )
		{
			// 指定メモリが無ければ戻る
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
			{
				return;
			}

			DataRow[] drs;

			// Without bIgnoreEnabled only rows with BOXNO above 0 are copied, so memory slots
			// whose rows hold 0 keep whatever they had; with it every row replaces its slot.
			if ( !bIgnoreEnabled )
			{
				drs = dtSource.Select( "BOXNO > 0" );
			}
			else
			{
				drs = dtSource.Select();
			}

			foreach ( DataRow dr in drs )
			{
				int nChannel = Convert.ToInt32( dr[ "CH" ] );
				int nOffset = Convert.ToInt32( dr[ "OFFSET" ] );

				// A row whose channel or offset falls outside the array throws
				// IndexOutOfRangeException here.
				SetFBSParam( nMemoryArea, nChannel, nOffset, new DBFBSParam( dr ) );
			}
		}

		/// <summary>
		/// GMからSTに設定
		/// </summary>
		public override void Store( int nMemoryArea )
		{
			// 指定メモリが無ければ戻る
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
			{
				return;
			}

			string sCommand = String.Format(
				"SELECT * FROM {0}",
				TableName );

			// Passes false, so only rows with BOXNO above 0 overwrite memory; rows released in the
			// table do not clear their memory slots.
			LoadFromDataTable( nMemoryArea, GetDataTable( TableName, sCommand ), false );
		}

		/// <summary>
		/// mdb からロード
		/// </summary>
		/// <param name="cmdFile"></param>
		public override void Load( int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig )
		{
			// メモリを新規作成
			RecreateFBSParam( nMemoryArea );

			// The area is rebuilt first so offsets absent from the file stay at BOXTYPE.NONE, then
			// every row is copied, including those with BOXNO 0.
			LoadFromDataTable( nMemoryArea, DBHelper.GetDataTable( Select( cmdFile ), TableName ), true );
		}

		/// <summary>
		/// Set the FBS command. ( this function is used internal, please use Save. )
		/// </summary>
		protected override void SaveToDbCommand( int nMemoryArea, DbCommand cmd )
		{
			// Emits one INSERT per channel and offset, executed one at a time on the same command;
			// Initialize calls this with memory area 1, so that area must be among those
			// MemoryEnumeration yields.
			foreach ( int nChannel in DataConst.MaxChannelEnumeration( CHAREA.AudioBus ) )
			{
				foreach ( int nOffset in DBFBS.OffsetEnumeration() )
				{
					DBFBSParam fbsParam = GetFBSParam( nMemoryArea, nChannel, nOffset );

					// Arguments follow aryCreateTableFormat order after the table name; BOXNO is
					// written as its integer value.
					cmd.CommandText = String.Format( sInsertRecordFormat,
												 TableName,
												 nChannel,
												 nOffset,
												 Convert.ToInt32( fbsParam.m_nBoxNo ),
												 fbsParam.m_nEOrder,
												 fbsParam.m_nMode,
												 fbsParam.m_nFreq,
												 fbsParam.m_nGain,
												 fbsParam.m_nQIndex
										   );

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// DBに保存する
		/// </summary>
		/// <param name="cmdFile"></param>
		public override void Save( int nMemoryArea, DbCommand cmdFile )
		{
			// 指定メモリが無ければ戻る
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
			{
				return;
			}

			// テーブルを作る
			cmdFile.CommandText = String.Format( "CREATE TABLE {0} ({1})", TableName,
				DBTableBase.GetInitializeTable( aryCreateTableFormat ) );
			// The table is created in the target file before any rows go in, since SaveToDbCommand
			// only inserts.
			cmdFile.ExecuteNonQuery();

			// レコードを挿入する
			SaveToDbCommand( nMemoryArea, cmdFile );
		}

		/// <summary>
		/// すべてのメモリもファイルストリームに保存する
		/// </summary>
		/// <param name="ms"></param>
		public override void Save( Stream ms, uint nFileVersion )
		{
			// Each memory area in the dictionary becomes one block: a 4-byte count from
			// BitConverter, then one DBFBSEnt record per channel and offset, channels outer and
			// offsets inner. A reader must consume the blocks in the same order.
			foreach( int nMemoryArea in m_dicParam.Keys )
			{
				byte[] bytes = BitConverter.GetBytes(GetParamCount());
				ms.Write( bytes, 0, bytes.Length );

				foreach( int nChannel in DataConst.MaxChannelEnumeration( CHAREA.AudioBus ) )
				{
					foreach( int nOffset in DBFBS.OffsetEnumeration() )
					{
						var param = GetFBSParam( nMemoryArea, nChannel, nOffset );
						// Each record carries this instance's UnitID, not a value kept in the
						// slot.
						var ent = new DBFBSEnt( UnitID, nChannel, nOffset, param );

						ent.Write( ms );
					}
				}
			}
		}

		/// <summary>
		/// 空ボックスのオフセット番号を配列で返す
		/// </summary>
		/// <param name="nMemoryArea"></param>
		/// <param name="nChannel"></param>
		/// <returns></returns>
		private int[] GetBlankBoxOffsetNo( int nMemoryArea, int nChannel )
		{
			// Empty offsets are those whose BOXNO equals BOXTYPE.NONE.
			return GetSameBoxOffsetNo( nMemoryArea, nChannel, BOXTYPE.NONE );
		}

		/// <summary>
		/// 同じタイプの配列を取得
		/// </summary>
		/// <param name="nMemoryArea"></param>
		/// <param name="nChannel"></param>
		/// <param name="nBoxNo"></param>
		/// <returns></returns>
		private int[] GetSameBoxOffsetNo( int nMemoryArea, int nChannel, BOXTYPE nBoxNo )
		{
			List<int> lstOffset = new List<int>();

			// Offsets come back in ascending order, which lets NewFilter hand EORDER values to the
			// lowest free offsets first.
			foreach ( int offsetNo in OffsetEnumeration() )
			{
				DBFBSParam param = GetFBSParam( nMemoryArea, nChannel, offsetNo );

				if ( param.m_nBoxNo == nBoxNo )
				{
					lstOffset.Add( offsetNo );
				}
			}

			return lstOffset.ToArray();
		}

		/// <summary>
		/// フィルタを新規作成
		/// </summary>
		/// <param name="nChannel"></param>
		/// <param name="nBoxType"></param>
		/// <param name="nElementNum"></param>
		public void NewFilter( int nChannel, BOXTYPE nBoxType, int nElementNum )
		{
			// Other box types are ignored.
			if ( nBoxType == BOXTYPE.BUS_FBS )
			{
				foreach ( int nMemoryArea in DataConst.MemoryEnumeration() )
				{
					// 空きオフセットを取得
					int[] emptyOffsetNo = GetBlankBoxOffsetNo( nMemoryArea, nChannel );

					// EQORDERの数だけ回す
					int nEmptyOffsetNoIdx = 0;
					// Each filter element takes the next free offset, with EORDER equal to its
					// index; when the channel has fewer free offsets than nElementNum, the extra
					// elements are dropped without error. Example: free offsets 2, 5 and 7 with
					// nElementNum 4 give offset 2 EORDER 0, offset 5 EORDER 1, offset 7 EORDER 2,
					// and element 3 is not placed.
					for ( int nEqOrder = 0; nEqOrder < nElementNum; ++nEqOrder )
					{
						if ( nEmptyOffsetNoIdx < emptyOffsetNo.Length )
						{
							SetFBSParam( nMemoryArea, nChannel, emptyOffsetNo[ nEmptyOffsetNoIdx++ ], new DBFBSParam( nBoxType, nEqOrder ) );
						}
					}
				}
			}
		}

		/// <summary>
		/// フィルタを切り替え
		/// </summary>
		/// <param name="nChannel"></param>
		/// <param name="nBoxType"></param>
		/// <param name="nOldFilterNum"></param>
		/// <param name="nNewFilterNum"></param>
		public void ChangeFilter( int nChannel, BOXTYPE nBoxType, int nOldFilterNum, int nNewFilterNum )
		{

		}

		/// <summary>
		/// 指定のフィルタを開放
		/// </summary>
		/// <param name="nChArea"></param>
		/// <param name="nChannel"></param>
		/// <param name="nBoxType"></param>
		public void Free( CHAREA nChArea, int nChannel, BOXTYPE nBoxType )
		{
			// Only audio bus channels with the BUS_FBS box type are released; any other call does
			// nothing.
			if ( nChArea == CHAREA.AudioBus && nBoxType == BOXTYPE.BUS_FBS )
			{
				foreach ( int nMemoryArea in DataConst.MemoryEnumeration() )
				{
					int[] n = GetSameBoxOffsetNo( nMemoryArea, nChannel, nBoxType );

					foreach ( int n2 in n )
					{
						// Every slot holding this box type, in every memory area, is reset to
						// BOXTYPE.NONE with EORDER 0, the same value RecreateFBSParam puts in.
						SetFBSParam( nMemoryArea, nChannel, n2, new DBFBSParam( BOXTYPE.NONE, 0 ) );
					}
				}
			}
		}

		/// <summary>
		/// 編集できるパラメータを返す
		/// </summary>
		/// <returns></returns>
		public override List<DataParamType> GetEditParams()
		{
			return m_lstEditParam;
		}

		/// <summary>
		/// 有効なすべてのレコードのRIDを返す
		/// </summary>
		/// <returns></returns>
		public override int[] GetEnabledRID()
		{
			List<int> lstRID = new List<int>();

			Dictionary<string, object> dicParams = new Dictionary<string, object>();
			dicParams[ "BOXNO" ] = 0;

			DataTable dt = GetSelectedValues( dicParams, null );
			if ( dt != null )
			{
				// The returned rows are narrowed to BOXNO above 0 and the RID column of each is
				// collected; a null table gives an empty array.
				string sCond = String.Format( "BOXNO > 0" );
				DataRow[] drRID = dt.Select( sCond );

				foreach ( DataRow dr in drRID )
				{
					lstRID.Add( Convert.ToInt32( dr[ "RID" ] ) );
				}
			}

			return lstRID.ToArray();
		}

		/// <summary>
		/// 同じデータがあるか調べる時、すべてのパラメータを取得する必要があるか
		/// </summary>
		/// <returns></returns>
		protected override bool IsValidSameValueCheck()
		{
			return true;
		}

		/// <summary>
		/// パラメータを判別する
		/// </summary>
		/// <returns></returns>
		protected override ParamIdentify HasSameValue( Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo )

		{
			int nMemoryArea = nCurrentMemoryNo;
			int nChannel = Convert.ToInt32( dicWhere[ "CH" ] );
			int nOffset = Convert.ToInt32( dicWhere[ "OFFSET" ] );

			// Memory is the reference here: the incoming values count as the same unless Verify
			// finds a difference.
			DBFBSParam fbsParam = GetFBSParam( nMemoryArea, nChannel, nOffset );

			if ( fbsParam == null )
			{
				// 見つからないのは新規追加と同じ扱い
				return ParamIdentify.Same;
			}
			else if ( !fbsParam.Verify( dicParam ) )
			{
				// Verify compares only MODE, FREQ, GAIN and QINDEX, so a change to BOXNO or EORDER
				// alone still reports Same; dicParam must hold those four keys or Verify throws.
				return ParamIdentify.DiffUnsafeArea;
			}

			return ParamIdentify.Same;
		}
		#endregion
		//-----------------------------------------
		#region share
		public override Type GetDataType()
		{
			return typeof( DBFBSEnt );
		}

		private DBFBSParam GetFBSParam( int nMemoryArea, int nChannel, int nOffset )
		{
			try
			{
				// Channels are 1-based and offsets 0-based, so channel 1, offset 0 is element [0,
				// 0]. A missing area or an index out of range is logged and rethrown.
				return m_dicParam[ nMemoryArea ][ nChannel - 1, nOffset ];
			}
			catch ( Exception ex )
			{
				LoggingHelper.ErrorLog( ex );
				throw ex;
			}
		}

		private void SetFBSParam( int nMemoryArea, int nChannel, int nOffset, DBFBSParam param )
		{
			// Unlike GetFBSParam this does not log; a missing area throws KeyNotFoundException.
			m_dicParam[ nMemoryArea ][ nChannel - 1, nOffset ] = param;
		}

		/// <summary>
		/// 指定のメモリにFBSパラメータを新規作成する
		/// </summary>
		/// <param name="nMemoryArea"></param>
		private void RecreateFBSParam( int nMemoryArea )
		{
			// Replaces any array the area already had, so earlier settings for that area are lost;
			// the second dimension of 12 must match the offsets OffsetEnumeration yields.
			m_dicParam[ nMemoryArea ] = new DBFBSParam[ DataConst.GetMaxChannel( CHAREA.AudioBus ), 12 ];

			foreach ( int nChannel in DataConst.MaxChannelEnumeration( CHAREA.AudioBus ) )
			{
				foreach ( int nOffset in OffsetEnumeration() )
				{
					// Every slot gets its own object, so no two slots share one DBFBSParam.
					m_dicParam[ nMemoryArea ][ nChannel - 1, nOffset ] = new DBFBSParam( BOXTYPE.NONE, 0 );
				}
			}
		}

		/// <summary>
		/// オフセットの列挙
		/// </summary>
		public static IEnumerable<int> OffsetEnumeration()
		{
			for ( int nOffset = 0; nOffset < 12; ++nOffset )
			{
				yield return nOffset;
			}
		}
		#endregion
	}
	//-------------------------------------------
	/// <summary>
	/// サブベースパラメータ
	/// </summary>
	public class DBFBSParam
	{
		/// <summary>
		/// FBS
		/// </summary>
		public BOXTYPE m_nBoxNo;
		/// <summary>
		/// Held as int here; DBFBSEnt narrows them to Byte, except FREQ to Int32 and GAIN to Int16,
		/// when writing to a stream.
		/// </summary>
		public int m_nEOrder;
		public int m_nMode;
		public int m_nFreq;
		public int m_nGain;
		public int m_nQIndex;

		public DBFBSParam( BOXTYPE nBoxNo, int nEOrder )
		{
			m_nBoxNo = nBoxNo;
			m_nEOrder = nEOrder;
			// MODE and GAIN stay at their default of 0; FREQ and QINDEX get fixed starting values.
			m_nFreq = 10000000;
			m_nQIndex = 94;
		}

		public DBFBSParam( DataRow dr )
		{
			// Columns go through Convert.ToInt32, so a DBNull or non-numeric value throws.
			m_nBoxNo = (BOXTYPE)Convert.ToInt32( dr[ "BOXNO" ] );
			m_nEOrder = Convert.ToInt32( dr[ "EORDER" ] );
			m_nMode = Convert.ToInt32( dr[ "MODE" ] );
			m_nFreq = Convert.ToInt32( dr[ "FREQ" ] );
			m_nGain = Convert.ToInt32( dr[ "GAIN" ] );
			m_nQIndex = Convert.ToInt32( dr[ "QINDEX" ] );
		}

		public DBFBSParam( DBFBSEnt entity )
		{
			// Widens through Convert.ToInt64 before casting, which loses nothing for the Byte,
			// Int32 and Int16 entity fields.
			m_nBoxNo = (BOXTYPE)Convert.ToInt64( entity.BOXNO );
			m_nEOrder = (int)Convert.ToInt64( entity.EORDER );
			m_nMode = (int)Convert.ToInt64( entity.MODE );
			m_nFreq = (int)Convert.ToInt64( entity.FREQ );
			m_nGain = (int)Convert.ToInt64( entity.GAIN );
			m_nQIndex = (int)Convert.ToInt64( entity.QINDEX );
		}

		/// <summary>
		/// パラメータを判別する
		/// </summary>
		/// <returns></returns>
		public bool Verify( Dictionary<string, object> dicParam )
		{
			// Returns false at the first field that differs; BOXNO and EORDER are not compared.
			if ( m_nMode != Convert.ToInt32( dicParam[ "MODE" ] ) ) { return false; }
			if ( m_nFreq != Convert.ToInt32( dicParam[ "FREQ" ] ) ) { return false; }
			if ( m_nGain != Convert.ToInt32( dicParam[ "GAIN" ] ) ) { return false; }
			if ( m_nQIndex != Convert.ToInt32( dicParam[ "QINDEX" ] ) ) { return false; }

			return true;
		}
	}
}
