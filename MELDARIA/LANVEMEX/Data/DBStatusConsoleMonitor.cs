/*
 * Keeps monitor state per console, with one row per position from
 * DataConst.ConsoleAllPositionEnumeration in columns CH, SW, LED and REQSW. The static constructor
 * fills a send list (CH, SW, LED) and a query list (CH, REQSW, LED), both shared by all instances.
 * GetApplyParams returns the query list as well. Initialize deletes the console's rows and then
 * inserts each position with its three state columns at 0.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

using MELDARIA.WPFHelper;
using System.Data.SQLite;


namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールモニタ状態の管理テーブル
    /// </summary>
    public class DBStatusConsoleMonitor : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus
    {
        // テーブル作成時のフォーマット文字列
        static readonly string[] aryCreateTableFormat = { "CH", "SW", "LED", "REQSW" };
        // Insert文のフォーマット文字列
        static readonly string sInsertRecordFormat =
            DBTableBase.GetInsertTableForConsole(aryCreateTableFormat, true);
        // パラメータ
        static List<DataParamType> m_lstSendParam = new List<DataParamType>();
        static List<DataParamType> m_lstQueryParam = new List<DataParamType>();

        //------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sTableName"></param>
        //------------------------------------------------------------
        public DBStatusConsoleMonitor(DbConnection cnn, String sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            // テーブルを作成
            CreateTable(DBTableBase.GetConsoleInitializeTable(aryCreateTableFormat, true));
        }
        static DBStatusConsoleMonitor()
        {
            //送信パラメータ群
            m_lstSendParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            // In the send list, CH is the only column passed true.
            m_lstSendParam.Add(new DataParamType("SW", false, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("LED", false, TypeCode.Byte));
            
            //受信パラメータ群
            m_lstQueryParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("REQSW", false, TypeCode.Byte));
            // There is no REQLED column here, so the query list reads LED alongside the requested
            // switch.
            m_lstQueryParam.Add(new DataParamType("LED", false, TypeCode.Byte));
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
                // Removing the console's existing rows first keeps re-initialization at one row
                // per position.
                Delete(nConsoleID, sTableName);
                DbCommand dbCmd = Connection.CreateCommand();
                foreach (int nCh in DataConst.ConsoleAllPositionEnumeration())
                {
                    // After the table name and console ID come the position and then 0 for SW, LED
                    // and REQSW.
                    dbCmd.CommandText = String.Format(sInsertRecordFormat, sTableName, Convert.ToInt32(nConsoleID),nCh,0,0,0);
                    dbCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // The error is logged and thrown again, so the caller sees that initialization
                // failed.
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
            // Applying uses the query list (CH, REQSW, LED), not the send list.
            return m_lstQueryParam;
        }
        public void ResetStatusData(ConsoleIDType nConsoleID)
        {  }
        #endregion
    }
}
