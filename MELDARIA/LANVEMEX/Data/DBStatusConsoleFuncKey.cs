/*
 * Keeps function key state per console, with one row per key number from
 * DataConst.ConsoleFuncSwEnumeration. SW and LED sit beside the request columns REQSW and REQLED.
 * The static constructor builds three parameter lists shared by all instances: send (KEYNO, SW,
 * LED), query (KEYNO, REQSW, REQLED) and apply (KEYNO, REQSW, LED). Initialize deletes the
 * console's rows and then inserts every key with all four state columns at 0.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

using MELDARIA.WPFHelper;
using System.Data.SQLite;


namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールファンクションキー状態の管理テーブル
    /// </summary>
    public class DBStatusConsoleFuncKey : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus
    {
        // テーブル作成時のフォーマット文字列
        static readonly string[] aryCreateTableFormat = { "KEYNO", "SW", "LED", "REQSW" , "REQLED" };
        // Insert文のフォーマット文字列
        static readonly string sInsertRecordFormat =
            DBTableBase.GetInsertTableForConsole(aryCreateTableFormat, true);
        // パラメータ
        static List<DataParamType> m_lstSendParam = new List<DataParamType>();
        static List<DataParamType> m_lstQueryParam = new List<DataParamType>();
        /// <summary>
        /// Unlike the fader layer and monitor tables, this table returns its own apply list rather
        /// than reusing the send or query list.
        /// </summary>
        static List<DataParamType> m_lstApplyParam = new List<DataParamType>();

        //------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sTableName"></param>
        //------------------------------------------------------------
        public DBStatusConsoleFuncKey(DbConnection cnn, String sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // テーブルを作成
            CreateTable(DBTableBase.GetConsoleInitializeTable(aryCreateTableFormat, true));
        }
        static DBStatusConsoleFuncKey()
        {
            //送信パラメータ群
            m_lstSendParam.Add(new DataParamType("KEYNO", true, TypeCode.Byte));
            // In the send list, KEYNO is the only column passed true. In the query list, all three
            // columns are passed true.
            m_lstSendParam.Add(new DataParamType("SW", false, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("LED", false, TypeCode.Byte));
            
            //受信パラメータ群
            m_lstQueryParam.Add(new DataParamType("KEYNO", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("REQSW", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("REQLED", true, TypeCode.Byte));
            
            //情報更新パラメータ群
            m_lstApplyParam.Add(new DataParamType("KEYNO", true, TypeCode.Byte));
            // The apply list pairs the requested switch, REQSW, with the current LED rather than
            // REQLED.
            m_lstApplyParam.Add(new DataParamType("REQSW", false, TypeCode.Byte));
            m_lstApplyParam.Add(new DataParamType("LED", false, TypeCode.Byte));

        }

        #region 汎用メモリ展開
        public void Initialize(ConsoleIDType nConsoleID)
        {
            this.Initialize(nConsoleID,this.TableName);
        }
        public void Initialize(ConsoleIDType nConsoleID,string sTableName)
        {
            try
            {
                // Clearing the console's rows first means that re-initializing gives exactly one
                // row per key.
                Delete(nConsoleID, sTableName);
                DbCommand dbCmd = Connection.CreateCommand();
                foreach (int nFuncSW in DataConst.ConsoleFuncSwEnumeration())
                {
                    // After the table name and console ID come the key number and then 0 for SW,
                    // LED, REQSW and REQLED.
                    dbCmd.CommandText = String.Format(sInsertRecordFormat, sTableName, Convert.ToInt32(nConsoleID),
                                         nFuncSW , 0, 0 , 0 , 0);
                    dbCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // The error is logged and thrown again after the failure, so the caller sees it.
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
            return m_lstApplyParam;
        }
        public void ResetStatusData(ConsoleIDType nConsoleID)
        {  }
        #endregion
    }
}
