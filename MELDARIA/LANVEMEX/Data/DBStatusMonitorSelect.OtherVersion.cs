/*
 * Keeps a table of monitor-select flags, one row per console, channel area and channel of a unit,
 * that start cleared and are then read and set one channel at a time. Initialize must run after
 * the constructor has created the table, because it deletes the unit's rows and inserts a fresh
 * row for every channel with MONITORSEL 0. IsSelectingMonitor and SetSelectingMonitor find a row
 * by unit, console, area and channel. GetEnabledRID returns the record IDs of the unit's rows
 * whose channel lies within the unit's configured channel count.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBStatusMonitorSelect : DBStatusBase, IRequireInitialize, IDynamicStatus
    {
        private static readonly string[] aryCreateTableFormat = { "CONSOLEUNITID",
                                                                  "CHAREA",
                                                                  "CH",
                                                                  "MONITORSEL",
        };
        /// <summary>
        /// The insert format is filled with the table name, the unit ID and then the four column
        /// values in the order listed above.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat, true);

        private static List<DataParamType> m_lstStatusParam;


        public DBStatusMonitorSelect(DbConnection cnn, string sTableName)
            : base(cnn, sTableName)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat, true), false);
        }
        #region Recorder unit 在開啟盒子之後需要初始化此資料表預設不選
        public void Initialize(UnitIDType nUnitID)
        {
            Initialize(nUnitID, TableName);
        }
        public void Initialize(UnitIDType nUnitID, string sTableName)
        {
            try
            {
                Delete(nUnitID, sTableName);

                DbCommand cmd = CreateCommand();
                // One command object is reused for every insert; only its text changes before each
                // execution.
                Action<ConsoleIDType, CHAREA> act = new Action<ConsoleIDType, CHAREA>(
                   (nConsoleID, nChArea) =>
                   {
                       // One row is inserted for each channel DataConst.MaxChannelEnumeration
                       // yields for the area, and every row starts with MONITORSEL set to 0.
                       foreach (int nCh in DataConst.MaxChannelEnumeration(nChArea))
                       {
                           cmd.CommandText = string.Format(sInsertRecordFormat, sTableName,
                                                            Convert.ToInt32(nUnitID),
                                                            Convert.ToInt32(nConsoleID),
                                                            Convert.ToInt32(nChArea),
                                                            nCh, 0);
                           cmd.ExecuteNonQuery();
                       }
                   });

                // Each console gets rows for seven channel areas, so the row count is the number
                // of consoles times the channels summed over those areas.
                foreach (ConsoleIDType b in DataConst.ConsoleIDEnumeration())
                {
                    act(b, CHAREA.Input);
                    act(b, CHAREA.Output);
                    act(b, CHAREA.COBRAInput);
                    act(b, CHAREA.COBRAOutput);
                    act(b, CHAREA.AudioBus);
                    act(b, CHAREA.ExtInBus);
                    act(b, CHAREA.CobraBus);

                }

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion
        #region ISelectMonitorOutput

        public bool IsSelectingMonitor(UnitIDType nUnitID, ConsoleIDType nConsoleID, CHAREA nChArea, int nChannel)
        {
            var ht = new Dictionary<string, object>();
            ht["UNITID"] = nUnitID;
            ht["CONSOLEUNITID"] = nConsoleID;
            ht["CHAREA"] = nChArea;
            ht["CH"] = nChannel;

            int[] nValues = GetInt32Value("MONITORSEL", ht);

            // A missing row reads as not selected, and so does a stored 0. Any other stored value,
            // for example 2, reads as selected.
            if (nValues.Length > 0)
            {
                if (nValues[0] == 0)
                {

                    return false;
                }
                else
                {

                    return true;
                }

            }
            return false;
        }

        public void SetSelectingMonitor(UnitIDType nUnitID, ConsoleIDType nConsoleID, CHAREA nChArea, int nChannel, bool bSelectiongMonitor)
        {
            var ht = new Dictionary<string, object>();
            ht["UNITID"] = nUnitID;
            ht["CONSOLEUNITID"] = nConsoleID;
            ht["CHAREA"] = nChArea;
            ht["CH"] = nChannel;

            // The flag is stored as 1 or 0, so IsSelectingMonitor reads back the same bool.
            SetInt32Value(TableName, "MONITORSEL", bSelectiongMonitor ? 1 : 0, ht);
        }
        #endregion

        static DBStatusMonitorSelect()
        {
            // All four columns are described as Byte; MONITORSEL is the only one given false for
            // the second argument.
            m_lstStatusParam = new List<DataParamType>();
            m_lstStatusParam.Add(new DataParamType("CONSOLEUNITID", true, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("CHAREA", true, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("MONITORSEL", false, TypeCode.Byte));
        }
        #region IDBStatus
        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }
        #endregion
        #region IDynamicStatus
        public void ResetStatusData(UnitIDType nUnitID)
        {
            
        }
        #endregion
        #region 取得可用的RID
        public override int[] GetEnabledRID(UnitIDType nUnitID)
        {
            List<int> arrRIDs = new List<int>();

            var ht = new Dictionary<string, object>();
            ht["UNITID"] = nUnitID;
            // The unit ID is used as the filter value for both UNITID and CONSOLEUNITID.
            ht["CONSOLEUNITID"] = nUnitID;

            // The keys name the columns to read from each matching row; the values set here are
            // not used as filters.
            var htResult = new Dictionary<string, object>();
            htResult["RID"] = 0;
            htResult["CHAREA"] = 0;
            htResult["CH"] = 0;

            DataRow[] drs = GetInt32Values(TableName, htResult, ht);

            CHAREA nChArea;
            int nChannel;
            foreach (DataRow dr in drs)
            {
                nChArea = (CHAREA)Convert.ToInt32(dr["CHAREA"]);
                nChannel = Convert.ToInt32(dr["CH"]);
                // The check is inclusive. If GetChannelNum returns 48 for an area, a row with CH
                // 48 is kept and a row with CH 49 is dropped.
                if (nChannel <= DataConfig.GetDB().GetChannelNum(nUnitID, nChArea))
                {
                    arrRIDs.Add(Convert.ToInt32(dr["RID"]));
                }
            }
            
            return arrRIDs.ToArray();
        }
        #endregion
    }
}
