/*
 * Keeps one row per console ID in each unit, holding an enabled flag and an IPv4 address packed
 * into a 32-bit integer. The constructor creates the table. Initialize inserts a disabled,
 * zero-address row for each console ID from DataConst, and Load and Save copy rows between the
 * live connection and a SQLite file. IsEnabled and GetIPAddress read one console's row. Enable,
 * SetIPAddress and ClearAllIPAddress update rows through filter and value dictionaries. CloneSetup
 * and HasSameUnitGlobalData walk the console IDs against the same table in a reference unit.
 * DBConsoleEnt carries a row as a record that can come from a DataRow or a binary stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
	/// <summary>
	/// 変更端末
	/// </summary>
	internal class DBConsole : DBTableBase, IRequireInitialize, IRequireFileIO, IUnitGlobalData
	{
		//--------------
		//	定義
		//--------------

		//	テーブルの生成
		private static readonly String[] aryCreateTableFormat = new string[]
			{
				"CONSOLEUNITID",	//	CONSOLEUNITID
				"ENABLED",			//	ENABLED
				"IPADDRESS",		//	IPADDRESS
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

		//-----------------------------------------
		//	コンストラクタ
		//-----------------------------------------

		/// <summary>
		/// コンストラクタ（必ずこのコンストラクタを呼び出すこと）
		/// </summary>
		/// <param name="cnn">DB接続</param>
		/// <param name="sTableName">テーブル名</param>
		/// <param name="nUnitID">ユニットID</param>
		public DBConsole( DbConnection cnn, string sTableName, UnitIDType nUnitID )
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
			DbCommand	cmd = Connection.CreateCommand();

			//	定数で定義されている端末IDで初期化を行う
			foreach( ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration() )
			{
				// Each console gets ENABLED 0 and IPADDRESS 0, so it starts disabled and reads
				// back as an all-zero address.
				cmd.CommandText = string.Format( sInsertRecordFormat, TableName, (Int32)nConsoleID, 0, 0 );
				cmd.ExecuteNonQuery();
			}
		}
		#endregion

		#region	IRequireUpdate メンバ
		/// <summary>
		/// 変更端末データを追加する。
		/// </summary>
		/// <param name="obj"></param>
		public override void Attach( Object obj )
		{
			//	変更端末データかどうか
			DBConsoleEnt ent = obj as DBConsoleEnt;
			// Objects of any other type are ignored without error.
			if( ent != null )
			{
				//	コマンドの準備
				DbCommand cmd = Connection.CreateCommand();
				// The arguments follow the column order CONSOLEUNITID, ENABLED, IPADDRESS; the
				// record's UNITID is not passed.
				cmd.CommandText = string.Format( sInsertRecordFormat, TableName,
											ent.CONSOLEUNITID,
											ent.ENABLED,
											ent.IPADDRESS );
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
			//	現在の情報を削除する
			Delete();

			//	テーブルデータを取得する
			DataRow[] dtRows = DBHelper.GetAllValues( Select( cmdFile ), TableName );
			// There is no catch here, so a failure partway leaves the table already emptied by
			// Delete, plus any rows replaced so far.
			DbCommand cmd = Connection.CreateCommand();
			foreach( DataRow dtRow in dtRows )
			{
				cmd.CommandText = string.Format( sReplaceRecordFormat1, TableName, DBTableBase.GetReplaceBody( aryCreateTableFormat, dtRow ) );
				cmd.ExecuteNonQuery();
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
			// The target file must not already contain this table, because CREATE TABLE has no
			// existence check and would throw.
			cmdFile.CommandText = query;
			cmdFile.ExecuteNonQuery();

			//	データを取り出して、１行ずつ書き込む
			DataTable	dt = GetAllValues( UnitID );
			// Only rows for this object's UnitID are written; a null result leaves just the empty
			// table.
			if( dt != null )
			{
				foreach( object obj in dt.Rows )
				{
					DataRow dtrow = obj as DataRow;
					if( dtrow != null )
					{
						//	コマンドの準備
						cmdFile.CommandText = string.Format( sReplaceRecordFormat2, TableName, GetReplaceBody( aryCreateTableFormat, dtrow ) );
						cmdFile.ExecuteNonQuery();
					}
				}
			}
		}

		#endregion

		#region	IRequireUpdate メンバ

		/// <summary>
		/// Tells callers which record type Attach accepts.
		/// </summary>
		public override Type GetDataType()
		{
			return typeof( DBConsoleEnt );
		}

		#endregion

		#region	IUnitGlobalData メンバ

		/// <summary>
		/// 端末が使用中かどうか
		/// </summary>
		/// <param name="nConsoleID"></param>
		/// <returns></returns>
		public bool IsEnabled( ConsoleIDType nConsoleID )
		{
			//	条件設定用ディクショナリ作成
			Dictionary<String, Object> dict = new Dictionary<string, object>();
			// The enum value goes into the filter as is and matches the console ID column.
			dict["CONSOLEUNITID"] = nConsoleID;

			//	値を取り出す
			int[] anVal = GetInt32Value( "ENABLED", dict );

			//	戻り値を作る
			if( anVal.Length < 1 )
				return false;
			// Only the first match counts; a missing row or a stored 0 both read as not in use.
			if( anVal[0] == 0 )
				return false;
			return true;
		}

		/// <summary>
		/// 端末のipアドレスを取得する
		/// </summary>
		/// <param name="nConsoleID"></param>
		/// <returns></returns>
		public IPAddress GetIPAddress( ConsoleIDType nConsoleID )
		{
			try
			{

				//	条件設定用ディクショナリ作成
				Dictionary<String, Object> dict = new Dictionary<string, object>();
				dict["CONSOLEUNITID"] = nConsoleID;

				//	値を取り出す
				int[] anVal = GetInt32Value( "IPADDRESS", dict );

				//	戻り値を作る
				if( anVal.Length < 1 )
					return null;

				// This unpacks the value that SetIPAddress packed. On a little-endian machine,
				// 0x01020304 gives bytes 04 03 02 01, and reversing them gives 01 02 03 04 in the
				// order IPAddress expects.
				Byte[] aryB = BitConverter.GetBytes( anVal[0] );
				Array.Reverse( aryB );
				return new IPAddress( aryB );
			}
			catch( Exception )
			{
				// Any exception during lookup or conversion yields null, the same result as a
				// missing row.
				return null;
			}
		}

		//	この端末を使用する
		public void Enable( ConsoleIDType nConsoleID, bool bEnabled )
		{
			//	条件設定用ディクショナリ作成
			Dictionary<String, Object> dictWhere = new Dictionary<string, object>();
			dictWhere["CONSOLEUNITID"] = nConsoleID;

			//	设定値ディクショナリ作成
			Dictionary<String, Object> dictSet = new Dictionary<string, object>();
			// True stores 1 and false stores 0, the values IsEnabled tests.
			dictSet["ENABLED"] = Convert.ToInt32( bEnabled ? 1 : 0 );
			SetInt32Values( dictSet, dictWhere );
		}

		//	IPアドレスを設定する
		public void SetIPAddress( ConsoleIDType nConsoleID, IPAddress ipaTarget )
		{
			// A null address stores 0, which GetIPAddress returns as four zero bytes, not as null.
			int nAddr = 0;
			if( ipaTarget != null )
			{
				// Reversing before ToInt32 makes the first address byte the most significant on a
				// little-endian machine, e.g. bytes 01 02 03 04 give 0x01020304.
				Byte[] aryB = ipaTarget.GetAddressBytes();
				Array.Reverse( aryB );
				nAddr = BitConverter.ToInt32( aryB, 0 );
			}

			//	条件設定用ディクショナリ作成
			Dictionary<String, Object> dictWhere = new Dictionary<string, object>();
			dictWhere["CONSOLEUNITID"] = nConsoleID;

			//	设定値ディクショナリ作成
			Dictionary<String, Object> dictSet = new Dictionary<string, object>();
			dictSet["IPADDRESS"] = nAddr;
			SetInt32Values( dictSet, dictWhere );
		}

		//	全てのIPアドレス設定を解除する
		public void ClearAllIPAddress()
		{
			//	设定値ディクショナリ作成
			Dictionary<String, Object> dictSet = new Dictionary<string, object>();
			dictSet["IPADDRESS"] = 0;
			// No filter is passed, unlike SetIPAddress, so the update is not limited to a single
			// console.
			SetInt32Values( dictSet, null );
		}

		//	ユニット共通データをクローンする
		public void CloneSetup( UnitIDType nRefUnitID )
		{
			DBTableBase dbSrc = DataStatic.GetDB( nRefUnitID ).GetDBTable( TableName );
			//	条件設定用ディクショナリ作成
			Dictionary<String, Object> dictWhere = new Dictionary<string, object>();
			// The same dictionary is reused, and each pass overwrites its single key, so each
			// CloneSetup call sees only the current console ID.
			foreach( ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration() )
			{
				dictWhere["CONSOLEUNITID"] = nConsoleID;
				CloneSetup( dbSrc, dictWhere );
			}
		}

		//	ユニット共通データが同じかどうか
		public bool HasSameUnitGlobalData( UnitIDType nRefUnitID )
		{
			DBTableBase dbSrc = DataStatic.GetDB( nRefUnitID ).GetDBTable( TableName );
			//	条件設定用ディクショナリ作成
			Dictionary<String, Object> dictWhere = new Dictionary<string, object>();
			foreach( ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration() )
			{
				dictWhere["CONSOLEUNITID"] = nConsoleID;
				// Stops at the first console whose row differs; true needs every console ID to
				// match.
				if( !HasSameUnitGlobalData( dbSrc, dictWhere ) )
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		//	共通パラメータ名
		public override IEnumerable<string> CommonParamEnumeration()
		{
			// The three column names double as the common parameter names.
			foreach( string strCol in DBConsole.aryCreateTableFormat )
			{
				yield return strCol;
			}
		}

	}

	//===============================================
	//	@brief	変更端末用レコードクラス
	public class DBConsoleEnt : DBEntity
	{
		//-----------------------
		//	データ
		//-----------------------

		public Byte UNITID;						//	ユニットID
		public Byte CONSOLEUNITID;				//	端末ID
		public UInt16 ENABLED;					//	使用中かどうか
		/// <summary>
		/// Unsigned here, but it holds the same 32 bits as the signed integer that SetIPAddress
		/// stores.
		/// </summary>
		public UInt32 IPADDRESS;				//	IPアドレス

		//-----------------------
		//	コンストラクタ
		//-----------------------

		//	何も情報を持たないコンストラクタ
		public DBConsoleEnt()
			: base()
		{
		}

		//	ファイルから作るコンストラクタ
		public DBConsoleEnt( UnitIDType nUnitID, DataRow dtRow, UInt32 nFileVersion )
		{
			try
			{
				UNITID			= (Byte)Convert.ToInt64( nUnitID );
				CONSOLEUNITID	= (Byte)Convert.ToInt64( dtRow["CONSOLEUNITID"] );
				ENABLED			= (UInt16)Convert.ToInt64( dtRow["ENABLED"] );
				// A stored negative value, which occurs when the high address byte is 128 or more,
				// is masked to its low 32 bits before the cast, e.g. -1 becomes 0xFFFFFFFF.
				IPADDRESS		= (UInt32)( Convert.ToInt64( dtRow["IPADDRESS"] ) & UInt32.MaxValue );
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
			BinaryReader br	= new BinaryReader( ms );

			//	情報を読み出す
			UNITID			= br.ReadByte();
			CONSOLEUNITID	= br.ReadByte();
			ENABLED			= br.ReadUInt16();
			// The layout is 1+1+2+4 = 8 little-endian bytes per record, and it must stay in step
			// with Write.
			IPADDRESS		= br.ReadUInt32();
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
			// The unit ID from the stream is replaced by the destination unit.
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
			bw.Write( CONSOLEUNITID );
			bw.Write( ENABLED );
			// Same field order as Read, so a record written here reads back unchanged.
			bw.Write( IPADDRESS );
		}

	}//	class DBConsoleEnt
}
