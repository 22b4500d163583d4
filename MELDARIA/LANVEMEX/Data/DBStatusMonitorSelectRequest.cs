/*
 * Keeps a status table with one row per console, channel area and channel, whose SELECTON column
 * is 1 when that channel is selected for monitoring and 0 otherwise. Initialize fills the table
 * with every combination set to 0, GetRID finds a row's ID, and the RID-based getter and setter
 * read and change the flag. ChannelInfoChanged and GetEnabledRID both compare channel numbers
 * against the unit's current channel count from DataConfig, clearing or leaving out rows above it.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBStatusMonitorSelectRequest : DBStatusBase, IRequireInitialize, IDynamicStatus, IRequireChannelInfoChanged
    {
        #region Private Member

        /// <summary>
        /// The first three columns identify a row and SELECTON is its only value, as the true and
        /// false flags in m_lstStatusParam also mark.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = {"CONSOLEUNITID", "CHAREA", "CH",     "SELECTON"};

        private static readonly string   sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        private static List<DataParamType> m_lstStatusParam = new List<DataParamType>();

        #endregion

        #region Constructor

        public DBStatusMonitorSelectRequest(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }

        #endregion

        #region Differentiate from base

        static DBStatusMonitorSelectRequest()
        {
            m_lstStatusParam.Add(new DataParamType("CONSOLEUNITID", true,  TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("CHAREA",        true,  TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("CH",            true,  TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("SELECTON",      false, TypeCode.Byte));
        }

        public void Initialize()
        {
            Initialize(TableName);
        }

        /// <summary>
        /// 全データ削除し、初期状態にする
        /// </summary>
        public void Initialize(string sTableName)
        {
            try
            {
                // Existing rows are removed first, so Initialize can be repeated without
                // duplicating rows.
                Delete();

                DbCommand cmd = Connection.CreateCommand();

                // One INSERT per channel of the area with SELECTON 0; the command is shared by
                // every call, so the lambda only replaces its text.
                Action<ConsoleIDType, CHAREA> initAction = (nConsoleID, nChArea) =>
                {
                    foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                    {
                        cmd.CommandText = string.Format(sInsertRecordFormat, TableName,
                                                                        Convert.ToInt32(nConsoleID),
                                                                        Convert.ToInt32(nChArea),
                                                                        nChannel,
                                                                        0);

                        cmd.ExecuteNonQuery();
                    }
                };

                // Each console gets rows for the same seven areas, each area covering its maximum
                // channel range.
                foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
                {
                    initAction(nConsoleID, CHAREA.Input);
                    initAction(nConsoleID, CHAREA.Output);
                    initAction(nConsoleID, CHAREA.COBRAInput);
                    initAction(nConsoleID, CHAREA.COBRAOutput);

                    initAction(nConsoleID, CHAREA.AudioBus);
                    initAction(nConsoleID, CHAREA.ExtInBus);
                    initAction(nConsoleID, CHAREA.CobraBus);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public int GetRID(ConsoleIDType nConsoleID, CHAREA nChArea, int nChannel)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = nConsoleID;
            dicWhere["CHAREA"] = nChArea;
            dicWhere["CH"] = nChannel;

            // Returns the first matching RID, or -1 when no row exists for the combination.
            int[] ary = GetInt32Value("RID", dicWhere);
            if (ary.Length > 0)
            {
                return ary[0];
            }

            return -1;
        }

        public bool IsSelectingMonitor(int nRID)
        {
            // Any nonzero SELECTON counts as selected.
            if (0 == GetInt32Value("SELECTON", 0, nRID))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void SetSelectingMonitor(int nRID, bool bSelectiongMonitor)
        {
            // The flag is stored as 1 for selected and 0 for not selected.
            SetInt32Value("SELECTON", bSelectiongMonitor ? 1 : 0, nRID);
        }

        /// <summary>
        /// 指定したCHAREA,ChannelのMonitorSelectをすべてOFF設定する。
        /// </summary>
        /// <param name="nChArea">指定するCHAREA</param>
        /// <param name="nChannel">指定するCHANNEL</param>
        public void ClearSelectingMonitor(CHAREA nChArea, int nChannel)
        {
            // The where clause has no console column, so the flag is cleared for this area and
            // channel on every console at once.
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] = Convert.ToInt32(nChArea);
            dicWhere["CH"] = Convert.ToInt32(nChannel);

            Dictionary<string, object> dicSet = new Dictionary<string, object>();
            dicSet["SELECTON"] = 0;

            SetInt32Values(dicSet, dicWhere);
        }

        public void ChannelInfoChanged()
        {
            Action<CHAREA> actionClearSelectingMonitor = (nChArea) =>
                {
                    // nOldCh holds the count GetChannelNum reports for the area; every channel
                    // above it up to the area maximum is cleared, so with 32 configured out of 64,
                    // channels 33 to 64 go back to 0.
                    int nOldCh = DataConfig.GetDB(UnitID).GetChannelNum(nChArea);
                    foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                    {
                        if (nChannel > nOldCh)
                        {
                            ClearSelectingMonitor(nChArea, nChannel);
                        }
                    }
                };

            actionClearSelectingMonitor(CHAREA.Input);
            actionClearSelectingMonitor(CHAREA.Output);
            actionClearSelectingMonitor(CHAREA.COBRAInput);
            actionClearSelectingMonitor(CHAREA.COBRAOutput);

            actionClearSelectingMonitor(CHAREA.AudioBus);
            actionClearSelectingMonitor(CHAREA.ExtInBus);
            actionClearSelectingMonitor(CHAREA.CobraBus);
        }

        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }

        public void ResetStatusData()
        {
        }

        /// <summary>
        /// Skips consoles that DataStatic reports as disabled, and for enabled ones keeps only rows
        /// whose channel lies within the area's current channel count.
        /// </summary>
        public override int[] GetEnabledRID()
        {
            List<int> list = new List<int>();

            foreach (ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration())
            {
                if (DataStatic.IsEnableConsoleID(nConsoleID))
                {
                    var dicWhere = new Dictionary<string, object>();
                    dicWhere["CONSOLEUNITID"] = nConsoleID;

                    Dictionary<string, object> dicIgnore = new Dictionary<string, object>();
                    dicIgnore["CHAREA"] = 0;
                    dicIgnore["CH"] = 0;

                    DataTable dt = GetSelectedValues(TableName, dicIgnore, dicWhere);

                    // A null table adds nothing for this console.
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            if (row != null)
                            {
                                CHAREA nChArea = (CHAREA)Convert.ToInt32(row["CHAREA"]);
                                int nChannel = Convert.ToInt32(row["CH"]);

                                // With 48 channels configured for the area, channel 48 is kept and
                                // channel 49 is left out.
                                if (nChannel <= DataConfig.GetDB(UnitID).GetChannelNum(nChArea))
                                {
                                    list.Add(Convert.ToInt32(row["RID"]));
                                }
                            }
                        }
                    }
                }
            }

            return list.ToArray();
        }

        #endregion
    }
}
