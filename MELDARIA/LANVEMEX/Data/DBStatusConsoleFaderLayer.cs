/*
 * Keeps fader layer state per console in rows with LAYERNO and two dummy byte columns, created
 * through the console variant of the table helpers. The static constructor fills the send and
 * query parameter lists once for the type, and every instance shares them. GetApplyParams hands
 * back the send list. Initialize removes a console's rows and inserts a single row that starts the
 * console on layer 1.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

using MELDARIA.WPFHelper;
using System.Data.SQLite;


namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールフェーダーレイヤー状態の管理テーブル
    /// </summary>
    public class DBStatusConsoleFaderLayer : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus
    {
        // テーブル作成時のフォーマット文字列
        static readonly string[] aryCreateTableFormat = { "LAYERNO", "DUMMY1", "DUMMY2"};
        // Insert文のフォーマット文字列
        static readonly string sInsertRecordFormat =
            DBTableBase.GetInsertTableForConsole(aryCreateTableFormat, true);
        // パラメータ
        static List<DataParamType> m_lstSendParam = new List<DataParamType>();
        /// <summary>
        /// The query list names the same three columns as the send list but passes true instead of
        /// false.
        /// </summary>
        static List<DataParamType> m_lstQueryParam = new List<DataParamType>();

        //------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sTableName"></param>
        //------------------------------------------------------------
        public DBStatusConsoleFaderLayer(DbConnection cnn, String sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // テーブルを作成
            CreateTable(DBTableBase.GetConsoleInitializeTable(aryCreateTableFormat, true));
        }
        static DBStatusConsoleFaderLayer()
        {
            //送信パラメータ群
            m_lstSendParam.Add(new DataParamType("LAYERNO", false, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("DUMMY1", false, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("DUMMY2", false, TypeCode.Byte));
            
            //受信パラメータ群
            m_lstQueryParam.Add(new DataParamType("LAYERNO", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("DUMMY1", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("DUMMY2", true, TypeCode.Byte));
        }

        #region 汎用メモリ展開
        public void Initialize(ConsoleIDType nConsoleID)
        {
            // Uses this instance's own table name. The other overload lets the caller target a
            // different table.
            this.Initialize(nConsoleID,this.TableName);
        }
        public void Initialize(ConsoleIDType nConsoleID,string sTableName)
        {
            try
            {
                // Deleting the console's rows first means that calling Initialize again leaves one
                // row, not two.
                Delete(nConsoleID, sTableName);
                DbCommand dbCmd = Connection.CreateCommand();
                // After the table name and console ID come LAYERNO 1, DUMMY1 0 and DUMMY2 0. Only
                // one row is inserted per console.
                dbCmd.CommandText = String.Format(sInsertRecordFormat, sTableName, Convert.ToInt32(nConsoleID),1 ,0,0);
                dbCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // The error is logged and thrown again, so the caller still learns that
                // initialization failed.
                throw ex;
            }
        }
        #endregion

        #region コンソール用出力
        public override List<DataParamType> GetSendParams()
        {
            return m_lstSendParam;
        }
        public override List<DataParamType> GetQueryParams()
        {
            return m_lstQueryParam;
        }
        public override List<DataParamType> GetApplyParams()
        {
            // Applying uses the same column list as sending.
            return m_lstSendParam;
        }
        public void ResetStatusData(ConsoleIDType nConsoleID)
        {  }
        #endregion
    }
}
