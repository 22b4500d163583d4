/*
 * Keeps a one-column, per-unit flag (USINGCHANGESAFE) in a database table and moves it between the
 * live connection, a SQLite file and a binary stream. The SQL templates are built once from the
 * column list. The constructor creates the table, Initialize seeds a row, and Load and Save copy
 * rows between the connection and the file. IsChangeSafeEnabled reads the flag from the first row.
 * EnableChangeSafe writes the flag to each RID and marks that row for sending in every unit's
 * database. DBChangeSafeEnt carries the same value as a record built from a DataRow or stored as a
 * byte plus a 16-bit integer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// 変更時送信タブのデータを扱うクラス
	/// </summary>
	public class DBChangeSafe : DBStaticBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
	{
		//--------------
		//	定義
		//--------------

		//	テーブルの生成
		private static readonly String[] aryCreateTableFormat = new string[]
			{
				"USINGCHANGESAFE",	//	USINGCHANGESAFE
			};

		//	レコードの登録
		private static readonly string	sInsertRecordFormat = GetInsertTable( aryCreateTableFormat );

		//	レコードの置き換え
		private static readonly string	sReplaceRecordFormat1 = GetReplaceHeader( aryCreateTableFormat );
		/// <summary>
		/// Save uses this template on the file-side command, while the first template is used by
		/// Load on the live connection.
		/// </summary>
		private static readonly string	sReplaceRecordFormat2 = GetReplaceHeader( aryCreateTableFormat );

		/// <summary>
		/// 読み出し時の編集用パラメータ
		/// </summary>
		static List<DataParamType>	m_lstEditParam = new List<DataParamType>()
														{
															new DataParamType( "USINGCHANGESAFE", false, TypeCode.Byte )
														};

		//-----------------------------------------
		//	コンストラクタ
		//-----------------------------------------

		/// <summary>
		/// コンストラクタ（必ずこのコンストラクタを呼び出すこと）
		/// </summary>
		/// <param name="cnn">DB接続</param>
		/// <param name="sTableName">テーブル名</param>
		/// <param name="nUnitID">ユニットID</param>
		public DBChangeSafe( DbConnection cnn, string sTableName, UnitIDType nUnitID )
			: base( cnn, sTableName, nUnitID )
		{
			//	テーブルの生成
			CreateTable( GetInitializeTable( aryCreateTableFormat ) );
		}

		#region	IRequireInitialize メンバ

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			//	コマンドの準備
			DbCommand cmd = Connection.CreateCommand();
			// Seeds the table with a row built from zero arguments, so IsChangeSafeEnabled reads
			// false until EnableChangeSafe stores a nonzero value.
			cmd.CommandText = string.Format( sInsertRecordFormat, TableName, 0, 0);
			cmd.ExecuteNonQuery();
		}
		#endregion

		#region	IRequireUpdate メンバ
		/// <summary>
		/// 変更時送信データを追加する。
		/// </summary>
		/// <param name="obj"></param>
		public override void Attach( Object obj )
		{
			//	変更時送信データかどうか
			DBChangeSafeEnt ent = obj as DBChangeSafeEnt;
			// Objects of any other type are ignored without error, so Attach can be offered
			// records meant for other tables.
			if( ent != null )
			{
				//	コマンドの準備
				DbCommand cmd = Connection.CreateCommand();
				// Only the flag follows the table name; the record's UNITID is not passed to the
				// insert.
				cmd.CommandText = string.Format( sInsertRecordFormat, TableName, ent.USINGCHANGESAFE );
				cmd.ExecuteNonQuery();
			}
		}
		#endregion

		#region	IRequireFileIO メンバ

		/// <summary>
		/// ファイルから情報を取得する
		/// </summary>
		/// <param name="cmdFile">ファイル側のコマンド</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public void Load( SQLiteCommand cmdFile, uint nFileVersion )
		{
			// Failures are logged and rethrown with a bare throw, keeping the original stack
			// trace; rows written before the failure stay in the table.
			try
			{
				//	現在の情報を削除する
				Delete();

				//	テーブルデータを取得する
				DbCommand cmd = Connection.CreateCommand();
				// Delete has already emptied the live table, so after this loop it holds exactly
				// the file's rows for this table name, replayed one replace statement each.
				DataRow[] dtRows = DBHelper.GetAllValues( Select( cmdFile ), TableName );
				foreach( DataRow dtRow in dtRows )
				{
					cmd.CommandText = string.Format( sReplaceRecordFormat1, TableName, DBTableBase.GetReplaceBody( aryCreateTableFormat, dtRow ) );
					cmd.ExecuteNonQuery();
				}
			}
			catch( Exception exc )
			{
				//	例外の記録
				LoggingHelper.ErrorLog( exc );

				//	再度スローする
				throw;
			}
		}

		/// <summary>
		/// ファイルに情報を書き込む
		/// </summary>
		/// <param name="cmdFile">ファイル側のコマンド</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public void Save( DbCommand cmdFile, uint nFileVersion )
		{
			//	全テーブルの作成
			string query = String.Format
							(
								"CREATE TABLE {0} ({1})",
								TableName,
								GetInitializeTable( aryCreateTableFormat )
							);
			// The CREATE TABLE has no existence check, so the target file must not already hold
			// this table or the statement throws before any row is written.
			cmdFile.CommandText = query;
			cmdFile.ExecuteNonQuery();

			//	データを取り出して、１行ずつ書き込む
			DataTable dt = GetAllValues( UnitID );
			// Only rows for this object's UnitID are copied; a null result leaves just the empty
			// table in the file.
			if( dt != null )
			{
				foreach( object obj in dt.Rows )
				{
					DataRow dtrow = obj as DataRow;
					if( dtrow != null )
					{
						//	コマンドの準備
						cmdFile.CommandText = string.Format( sReplaceRecordFormat2, TableName, DBTableBase.GetReplaceBody( aryCreateTableFormat, dtrow ) );
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}

		#endregion

		#region	IRequireUpdate メンバ

		/// <summary>
		/// 値の取得
		/// </summary>
		/// <returns></returns>
		public bool IsChangeSafeEnabled()
		{
			//	条件設定用ディクショナリ作成
			Dictionary<String, Object> dict = new Dictionary<string, object>();
			// The value only names the column to select; a null filter reads every row.
			dict["USINGCHANGESAFE"] = 0;

			//	値を取り出す
			DataTable dt = GetSelectedValues( dict, null );
			// Starting at 0 means an empty table or a null result reads as disabled.
			int nBool = 0;
			if( dt != null && dt.Rows.Count > 0 )
			{
				// Only the first row counts, and any nonzero value counts as enabled, e.g. a
				// stored 1 gives true.
				nBool = Convert.ToInt32( dt.Rows[0]["USINGCHANGESAFE"] );
			}

			//	戻り値を作る
			if( nBool == 0 )
				return false;
			else
				return true;
		}

		/// <summary>
		/// 値の設定
		/// </summary>
		/// <param name="bEnabled"></param>
		public void EnableChangeSafe( bool bEnabled )
		{
			//	設定用ディクショナリ作成
			Dictionary<String, Object> dict = new Dictionary<string, object>();
			// True stores 1 and false stores 0, the two values IsChangeSafeEnabled tells apart.
			dict["USINGCHANGESAFE"] = ( bEnabled ? 1 : 0 );

			//	他のユニットのレコードを更新する
			int[] anRID = GetInt32Value( "RID", null );
			// For each RID the flag is written first and then flagged for sending in every unit,
			// so the change reaches the other units row by row.
			foreach( int nRID in anRID )
			{
				//	値を設定する
				SetInt32Values( dict, nRID );

				//	他ユニットをチェックする
				foreach( UnitIDType nUnitID in DataConst.UnitIDEnumeration() )
				{
					// Send flags are set once per unit per RID, e.g. 2 RIDs and 3 units make 6
					// SetSendFlag calls.
					DataStatic.GetDB( nUnitID ).SetSendFlag( TableName, nRID );
				}
			}
		}

		//	ユニット共通データをクローンする
		public void CloneSetup( UnitIDType nRefUnitID )
		{
			// Looks up the table with the same name in the reference unit's database and clones it
			// with no filter.
			DBTableBase dbSrc = DataStatic.GetDB( nRefUnitID ).GetDBTable( TableName );
			CloneSetup( dbSrc, null );
		}

		//	ユニット共通データが同じかどうか
		public bool HasSameUnitGlobalData( UnitIDType nRefUnitID )
		{
			// Compares against the same-named table of the reference unit with no filter, so the
			// whole table takes part.
			DBTableBase dbSrc = DataStatic.GetDB( nRefUnitID ).GetDBTable( TableName );
			return HasSameUnitGlobalData( dbSrc, null );
		}

		#endregion

		//	共通パラメータ名
		public override IEnumerable<string> CommonParamEnumeration()
		{
			// The column names double as the common parameter names, here just USINGCHANGESAFE.
			foreach( string strParamName in DBChangeSafe.aryCreateTableFormat )
			{
				yield return strParamName;
			}
		}

		/// <summary>
		/// Returns the shared static list itself, so a caller that changes it changes it for every
		/// instance.
		/// </summary>
		public override List<DataParamType> GetEditParams()
		{
			return DBChangeSafe.m_lstEditParam;
		}

		//	管理しているデータクラスの型の取得
		public override Type GetDataType()
		{
			// Tells callers which record type Attach accepts.
			return typeof( DBChangeSafeEnt );
		}

	}

	//===============================================
	//	@brief	変更時送信データレコードクラス
	class DBChangeSafeEnt : DBEntity
	{
		//-----------------------
		//	データ
		//-----------------------
		public Byte UNITID;						//	ユニットID
		/// <summary>
		/// Stored as Int16, so Write emits two bytes for it, while the edit parameters describe the
		/// column as Byte.
		/// </summary>
		public Int16 USINGCHANGESAFE;			//  安全個数を使用するか

		//-----------------------
		//	コンストラクタ
		//-----------------------

		//	何も情報を持たないコンストラクタ
		public DBChangeSafeEnt()
			: base()
		{
		}

		//	ファイルから作るコンストラクタ
		public DBChangeSafeEnt( UnitIDType nUnitID, DataRow dtRow, UInt32 nFileVersion )
		{
			try
			{
				UNITID = (Byte)Convert.ToInt64( nUnitID );
				// Convert.ToInt64 accepts whatever numeric type the column returns; the Int16 cast
				// keeps the low 16 bits, e.g. 1 stays 1.
				USINGCHANGESAFE = (Int16)Convert.ToInt64( dtRow["USINGCHANGESAFE"] );
			}
			catch( Exception exc )
			{
				//	例外の記録
				LoggingHelper.ErrorLog( exc );

				//	再度スローする
				throw exc;
			}
		}

		//-----------------------
		//	データ入出力関連
		//-----------------------

		/// <summary>
		/// ファイルから読み出す
		/// </summary>
		/// <param name="ms">読み出し元ストリーム</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		public override void Read( Stream ms, UInt32 nFileVersion )
		{
			BinaryReader br = new BinaryReader( ms );

			//	情報を読み出す
			UNITID = br.ReadByte();
			// The read order must mirror Write: one byte of unit ID, then a little-endian Int16,
			// three bytes per record.
			USINGCHANGESAFE = br.ReadInt16();
		}

		/// <summary>
		/// ファイルから読み出して指定のユニットに移し変える
		/// </summary>
		/// <param name="ms">読み出し元ストリーム</param>
		/// <param name="nFileVersion">ファイルバージョン</param>
		/// <param name="nDstUnitID">移し先のユニットID</param>
		public override void Import( Stream ms, UInt32 nFileVersion, UnitIDType nDstUnitID )
		{
			Read( ms, nFileVersion );
			// The unit ID read from the stream is replaced by the destination unit, so the record
			// lands in the importing unit.
			UNITID = (Byte)nDstUnitID;
		}

		/// <summary>
		/// ファイルに書き込む
		/// </summary>
		/// <param name="ms">書き込み先ストリーム</param>
		public override void Write( Stream ms )
		{
			BinaryWriter bw = new BinaryWriter( ms );

			//	情報を書き込む
			bw.Write( UNITID );
			// Same order as Read; changing either side alone misaligns every record after the
			// first.
			bw.Write( USINGCHANGESAFE );
		}

	}//	class DBChangeSafeEnt
}
