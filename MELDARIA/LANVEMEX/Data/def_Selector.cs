/*
 * Holds the selector routing table, which maps each destination channel in the COBRAOutput area to
 * a source area and channel. A cache in m_dicParam keeps one array per memory area, indexed by
 * destination channel minus one. Load copies the cache into the live table through SetInt32Values,
 * Store reads the live table back into the cache, and the SQLite overload of Load fills the cache
 * from a file. The Save overloads write the cache to a file table or a binary stream. Most methods
 * return early for a memory area that RecreateSelectorParam has not created, and Delete empties
 * the cache as well as the table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using System.IO;
using MELDARIA.WPFHelper;


namespace MELDARIA.LANVEMEX.Data
{
/*-------------------------------------------------*/
// 機　能：SELECTOR テーブル
// 補　足：
//			バイナリは DataDynamic, DataConfigData と異なり
//			ユニットの持つ全てのセレクタのデータを保持する(モニタ転送用)
/*-------------------------------------------------*/
	public class DBSelector: DBParamBase, IRequireInitialize, IRequireChannelInfoChanged
	{
		/// <summary>
		/// Column list shared by table creation, file save and the insert format.
		/// </summary>
		private static readonly string[] aryCreateTableFormat =
		{
			"DSTCH",
			"SRCCHAREA",
			"SRCCH"
		};

		private static readonly string sInsertRecordFormat = GetInsertTable( aryCreateTableFormat );

		/// <summary>
		/// Edit record layout: DSTCH is the 1-byte key, followed by SRCCHAREA and SRCCH, one byte
		/// each.
		/// </summary>
		private static List<DataParamType>	m_lstEditParam;		// 編集パラメータ リスト

		/// <summary>
		/// Array length is GetMaxChannel(COBRAOutput), and channel n is stored at index n-1.
		/// </summary>
		private Dictionary<int, DBSelectorParam[]> m_dicParam = new Dictionary<int, DBSelectorParam[]>();

		public DBSelector(
			DbConnection cnn,								// コネクション
			string sTableName,								// テーブル名
			UnitIDType nUnitID						// ユニットID
			) : base( cnn, sTableName, nUnitID )
		{
			// テーブル作成
			CreateTable( GetInitializeTable( aryCreateTableFormat ) );
		}

        public void Initialize()
        {
			Delete();

			// Every memory area gets default entries, but only memory area 1 is inserted into the
			// live table.
			foreach (int nMemoryArea in DataConst.MemoryEnumeration())
				RecreateSelectorParam(nMemoryArea);
			SaveToDbCommand( 1, Connection.CreateCommand() );
		}

		// テーブル内容削除 override
		public override void Delete()
		{
			// After this, every method guarded by ContainsKey does nothing until the area is
			// recreated.
			m_dicParam.Clear();
			Delete( TableName );
		}

		// パラメータ数取得
		protected override int GetParamCount()
		{
			// Counts the enumerated destination channels; the result is the record count that
			// prefixes each area in the stream save.
			int nCount = 0;
			foreach( int nDstChannel in DataConst.MaxChannelEnumeration( CHAREA.COBRAOutput ) ){
				nCount++;
			}
			return nCount;
		}

		// エンティティ を格納
		public override void Attach( int nMemoryArea, DbCommand cmd, Object obj )
		{
			// Objects that are not DBSelectorEnt are ignored. The memory area must already exist,
			// and DSTCH is treated as 1-based.
			DBSelectorEnt entity = obj as DBSelectorEnt;
			if( entity != null )
			{
				SetSelectorParam( nMemoryArea, entity.DSTCH, new DBSelectorParam(entity) );
			}
		}

		// テーブル読み込み config=>local override
		public override void Load( int nMemoryArea, bool bReloadAll, bool bIsChangeSafeEnabled )
		{
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
				return;

			// Both dictionaries are reused, and their entries are overwritten for each channel.
			Dictionary<string, object> dicWhere = new Dictionary<string,object>();
			Dictionary<string, object> dicParam = new Dictionary<string,object>();
			foreach( int nDstChannel in DataConst.MaxChannelEnumeration( CHAREA.COBRAOutput ) ){
				DBSelectorParam param = GetSelectorParam( nMemoryArea, nDstChannel );
				dicWhere[ "DSTCH" ] = nDstChannel;
				dicParam[ "SRCCHAREA" ] = param.m_nSrcChArea;
				dicParam[ "SRCCH" ] = param.m_nSrcChannel;
				SetInt32Values( dicParam, dicWhere );
			}
		}

		// テーブル読み込み DataTable=>local
		private void LoadFromDataTable( int nMemoryArea, DataTable dtSource )
		{
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
				return;

			// Select() with no filter returns every row.
			DataRow[] rowsSource = dtSource.Select();

			foreach( DataRow rowLoad in rowsSource ){
				// A DSTCH of 0 or above the maximum channel falls outside the array and throws.
				int nDstChannel = Convert.ToInt32( rowLoad[ "DSTCH" ] );
				SetSelectorParam( nMemoryArea, nDstChannel, new DBSelectorParam(rowLoad) );
			}
		}

		// テーブル読み込み local=>config(更新用) override
		public override void Store( int nMemoryArea )
		{
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
				return;

			string sql = string.Format( "SELECT * FROM {0}", TableName );
			LoadFromDataTable( nMemoryArea, GetDataTable( TableName, sql ) );
		}

		// テーブル読み込み SQLite=>local
		public override void Load( int nMemoryArea, SQLiteCommand cmdFile, DataConfig dbConfig )
		{
			// The area is recreated first, so channels missing from the file keep default values.
			RecreateSelectorParam(nMemoryArea);
			LoadFromDataTable( nMemoryArea, DBHelper.GetDataTable( Select(cmdFile), TableName ) );
		}

		// local=>SQLite
		protected override void SaveToDbCommand( int nMemoryArea, DbCommand cmd )
		{
			foreach( int nDstChannel in DataConst.MaxChannelEnumeration( CHAREA.COBRAOutput ) )
			{
				DBSelectorParam param = GetSelectorParam( nMemoryArea, nDstChannel );
				cmd.CommandText = string.Format( sInsertRecordFormat,
					TableName
					,nDstChannel
					,Convert.ToInt32( param.m_nSrcChArea )
					,param.m_nSrcChannel
					);
				cmd.ExecuteNonQuery();
			}
		}

		// 保存 override
		public override void Save( int nMemoryArea, DbCommand cmdFile )
		{
			if ( !m_dicParam.ContainsKey( nMemoryArea ) )
				return;

			// テーブル作成
			cmdFile.CommandText = string.Format( "CREATE TABLE {0} ({1})", TableName, GetInitializeTable( aryCreateTableFormat ) );
			cmdFile.ExecuteNonQuery();
			SaveToDbCommand( nMemoryArea, cmdFile );
		}

		// 保存(イメージ転送) local=>MemoryStream override
		public override void Save( System.IO.Stream ms, uint nFileVersion )
		{
			foreach ( int nMemoryArea in m_dicParam.Keys )
			{
				// Each area is written as a 4-byte count in machine byte order, followed by 4-byte
				// records, e.g. 8 channels give 4 + 8 × 4 = 36 bytes.
				byte[] aryParamCount = BitConverter.GetBytes(GetParamCount());
				ms.Write(aryParamCount, 0, aryParamCount.Length);

				foreach( int nDstChannel in DataConst.MaxChannelEnumeration( CHAREA.COBRAOutput ) )
				{
					DBSelectorParam param = GetSelectorParam( nMemoryArea, nDstChannel );
					// エンティティ=>バッファ
					DBSelectorEnt entity
					= new DBSelectorEnt
					(
						UnitID,
						nDstChannel,
						param
					);
					entity.Write( ms );
				}
			}
		}

		// チャンネル情報変更
		public void ChannelInfoChanged()
		{
			// Channels above the currently configured count are reset in every memory area.
			int nMaxCh = DataConfig.GetDB( UnitID ).GetChannelNum( CHAREA.COBRAOutput );
			foreach( int nDstChannel in DataConst.MaxChannelEnumeration( CHAREA.COBRAOutput ) ){
				if( nDstChannel > nMaxCh ){
					Free(nDstChannel);
				}
			}
		}

		// 指定のチャネルを削除する
		public	void	Free(
			int	nChannel		// チャネル
			)
		{
			// Every area in MemoryEnumeration must already exist in m_dicParam, or the lookup
			// throws.
			foreach (int nMemoryArea in DataConst.MemoryEnumeration())
				SetSelectorParam(nMemoryArea, nChannel, new DBSelectorParam()); // empty でクリーン
		}

		private DBSelectorParam GetSelectorParam( int nMemoryArea, int nDstChannel )
		{
			// Channels are 1-based; channel 1 is at index 0.
			return m_dicParam[ nMemoryArea ][ nDstChannel - 1 ];
		}

		private void SetSelectorParam( int nMemoryArea, int nDstChannel, DBSelectorParam param )
		{
			m_dicParam[ nMemoryArea ][ nDstChannel - 1 ] = param;
		}

		private void RecreateSelectorParam( int nMemoryArea )
		{
			// Default entries have a source area of default(CHAREA) and a source channel of 0.
			m_dicParam[ nMemoryArea ] = new DBSelectorParam[ DataConst.GetMaxChannel( CHAREA.COBRAOutput ) ];

			foreach( int nChannel in DataConst.MaxChannelEnumeration( CHAREA.COBRAOutput ) )
			{
				m_dicParam[ nMemoryArea ][ nChannel - 1 ] = new DBSelectorParam();
			}
		}

		public override List<DataParamType> GetEditParams() { return m_lstEditParam; }
		static DBSelector()
		{
			// 編集パラメータ
			m_lstEditParam = new List<DataParamType>();
			m_lstEditParam.Add( new DataParamType( "DSTCH", true, TypeCode.Byte ) );
			m_lstEditParam.Add( new DataParamType( "SRCCHAREA", false, TypeCode.Byte ) );
			m_lstEditParam.Add( new DataParamType( "SRCCH", false, TypeCode.Byte ) );
		}

		public override int[] GetEnabledRID()
		{
			// Returns an empty array rather than the base class's null.
			List<int> lstEnabledRID = new List<int>(  );

			return lstEnabledRID.ToArray();
		}

		// エンティティ型取得 override
		public override Type GetDataType()
		{
			return typeof( DBSelectorEnt );
		}

		// パラメータ同値判定 override
		protected override ParamIdentify HasSameValue( Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere, int nCurrentMemoryNo )
		{
			// Always reports Same, whatever the inputs.
			return ParamIdentify.Same;
		}
	}

	/// <summary>
	/// Source of one destination channel: the area and channel number it is taken from.
	/// </summary>
	public class DBSelectorParam
	{
		public CHAREA m_nSrcChArea;
		public int		m_nSrcChannel;

		// デフォルト
		public DBSelectorParam()
		{
		}

		// DataRow⇒パラメータ変換
		public DBSelectorParam(					// To
			DataRow	dr						// From
			)
		{
			m_nSrcChArea	= (CHAREA)Convert.ToInt32( dr["SRCCHAREA"] );
			m_nSrcChannel	= Convert.ToInt32( dr["SRCCH"] );
		}

		// エンティティ⇒パラメータ変換
		public DBSelectorParam(					// To
			DBSelectorEnt entity				// From
			)
		{
			// Widens the byte through Int64 before converting it to the enum and to int.
			m_nSrcChArea	= (CHAREA)(Int32)Convert.ToInt64( entity.SRCCHAREA );
			m_nSrcChannel	= (Int32)Convert.ToInt64( entity.SRCCH );
		}
	}

/*-------------------------------------------------*/
// 機　能：SELECTOR テーブル
// 補　足：
/*-------------------------------------------------*/
	public class DBSelectorEnt : DBEntity
	{	// 返却値
		public Byte	UNITID;
		public Byte	DSTCH;
		public Byte	SRCCHAREA;
		public Byte	SRCCH;

		// コンストラクタ
		public DBSelectorEnt(
			) { }
		public DBSelectorEnt(
			UnitIDType nUnitID,			// ユニットID
			int nDstChannel,
			DBSelectorParam param
			)
		{
			// Each value is cast to a byte, so values above 255 are truncated.
			UNITID  = (Byte)nUnitID;
			DSTCH  = (Byte)nDstChannel;
			SRCCHAREA = (Byte)(int)param.m_nSrcChArea;
			SRCCH = (Byte)param.m_nSrcChannel;

		}
		// DataRow＝＞バッファ
		public DBSelectorEnt(
			UnitIDType nUnitID,			// ユニットID
			DataRow  dtRow,						// 対象行
			uint nFileVersion					// ファイル用(未使用)
			)
		{
		  	try
		  	{
				UNITID = (Byte)(Convert.ToInt64( nUnitID ));
				DSTCH = (Byte)Convert.ToInt64(dtRow["DSTCH"]);
				SRCCHAREA = (Byte)Convert.ToInt64(dtRow["SRCCHAREA"]);
				SRCCH = (Byte)Convert.ToInt64(dtRow["SRCCH"]);
		    }
		  	catch (Exception ex)
			{
		   		LoggingHelper.ErrorLog(ex);
		   		throw ex;
		 	}
		}
		// object(MemoryStream=>バッファ)の内容をバッファへ変換
		public override void Read(
			Stream ms,							// 対象 object
			uint nFileVersion					// ファイル用(未使用)
			)
		{
			// Reads the four bytes in the order Write emits them.
			BinaryReader bw = new BinaryReader(ms);
			this.UNITID		= bw.ReadByte();
			this.DSTCH		= bw.ReadByte();
			this.SRCCHAREA	= bw.ReadByte();
			this.SRCCH		= bw.ReadByte();
		}
		// object(MemoryStream=>バッファ＋ユニットIDのみ更新)の内容をバッファへ変換
		public override void Import(
			Stream ms,							// 対象 object
			uint nFileVersion,					// ファイル用(未使用)
			UnitIDType nDstUnitID		// 格納ユニットID
			)
		{
			Read( ms, nFileVersion );
			// The unit id read from the stream is replaced with the destination unit's id.
			this.UNITID = (Byte) (Convert.ToInt64( nDstUnitID ));
		}
		// バッファの内容をMemoryStreamへ書き込み
		public override void Write(
			Stream ms							// 対象 object
			)
		{
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(UNITID);
			bw.Write(DSTCH);
			bw.Write(SRCCHAREA);
			bw.Write(SRCCH);
		}
	}
}
