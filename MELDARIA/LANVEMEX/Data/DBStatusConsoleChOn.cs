/*
 * Defines the per-console channel on/off status table and the parameter lists used to exchange it;
 * each row holds CH, SW, LED and REQSW for one console position. Initialize calls Delete for the
 * console, then inserts a zeroed row for every position. The send list carries CH, SW and LED. The
 * query list, also returned as the apply list, carries CH, REQSW and LED; CH is the key in both.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    #region 起動時初期化対象コンソール用統括データベースクラス
    public class DBStatusConsoleChOn : DBConsoleStatusBase, IRequireConsoleInitialize, IConsoleDynamicStatus
    {
        #region コンストラクタ
        public DBStatusConsoleChOn(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(GetConsoleInitializeTable(aryCreateTableFormat, true));
        }
        #endregion

        #region テーブルのクリエイト文字列
        static readonly string[] aryCreateTableFormat = 
        {
            "CH",
            "SW",
            "LED",
            "REQSW",
        };
        /// <summary>
        /// Static initializers run in textual order, so aryCreateTableFormat must stay declared
        /// above this line or the format would be built from a null array.
        /// </summary>
        static readonly string sInsertRecordFormat = DBTableBase.GetInsertTableForConsole(aryCreateTableFormat, true);
        #endregion


        #region パラメータ編集

        private static List<DataParamType> m_lstQueryParam;
        private static List<DataParamType> m_lstSendParam;
        static DBStatusConsoleChOn()
        {
            m_lstQueryParam = new List<DataParamType>();
            m_lstSendParam = new List<DataParamType>();

            m_lstSendParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("SW", false, TypeCode.Byte));
            m_lstSendParam.Add(new DataParamType("LED", false, TypeCode.Byte));

            m_lstQueryParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("REQSW", false, TypeCode.Byte));
            m_lstQueryParam.Add(new DataParamType("LED", false, TypeCode.Byte));
        }

        #endregion

        #region テーブルの初期設定
        /// <summary>テーブルの初期設定</summary>
        public void Initialize(ConsoleIDType nConsoleID)
        {
            // Uses this instance's own table name.
            Initialize(nConsoleID, TableName);
        }

        /// <summary>
        /// The table name is a parameter so the same rows can be built in another table of this
        /// layout.
        /// </summary>
        public void Initialize(ConsoleIDType nConsoleID, string sTableName)
        {
            try
            {
                Delete(nConsoleID, sTableName);

                DbCommand cmdDB = Connection.CreateCommand();

                // Adds one row for each position from DataConst.ConsoleAllPositionEnumeration.
                foreach (int nCh in DataConst.ConsoleAllPositionEnumeration())
                {
                    // Arguments: table name, console ID as an int, channel position, then 0 for
                    // each of the three status columns.
                    cmdDB.CommandText = string.Format(sInsertRecordFormat,
                                                        sTableName,
                                                        Convert.ToInt32(nConsoleID),
                                                        nCh,
                                                        0,
                                                        0,
                                                        0
                                                        );
                    cmdDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                // The failure is logged and then rethrown, so the caller still sees it.
                throw ex;
            }
        }        
        #endregion
        #region Override
        public override List<DataParamType> GetSendParams()
        {
            return m_lstSendParam;
        }

        public override List<DataParamType> GetQueryParams()
        {
            return m_lstQueryParam;
        }

        /// <summary>
        /// Apply returns the same list object as query.
        /// </summary>
        public override List<DataParamType> GetApplyParams()
        {
            return m_lstQueryParam;
        }
        #endregion
        public void ResetStatusData(ConsoleIDType nConsoleID)
        {

        }
    }
    #endregion
}
