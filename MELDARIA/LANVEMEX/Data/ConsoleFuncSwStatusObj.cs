/*
 * Exposes each console key's function-switch and LED state as bindable objects backed by one
 * dynamic-database table, and refreshes them when that table is written. The collection loads one
 * object per row whose CONSOLEUNITID matches the console. It then registers for data-adapter
 * notifications on that table and hooks RowUpdated on each adapter it is told about. A row update
 * finds the object by RID and raises change events for both properties. Getters and setters go
 * straight to the row's SW and LED columns through DataDynamic.GetDB(UnitIDType.NONE), so the
 * objects cache no values. The registration stays until Detach is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;

namespace MELDARIA.LANVEMEX.Data
{
    public class ConsoleFuncSwStatusObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the identity is stored here; the database is not touched until a property is read
        /// or written.
        /// </summary>
        public ConsoleFuncSwStatusObj(ConsoleIDType nConsoleID, int nRID, int nKeyNo)
        {
            try
            {
                ConsoleID = nConsoleID;
                RID = nRID;
                KeyNo = nKeyNo;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #region プロパティ

        protected ConsoleIDType ConsoleID { get; private set; }
        /// <summary>
        /// RID is the row key for every read and write, while KeyNo is used only by the
        /// collection's key lookup.
        /// </summary>
        public int RID { get; private set; }
        public int KeyNo { get; private set; }

        public int FuncSWOn
        {
            get
            {
                // Returns the stored integer as it is, or 0 when no dynamic database is available.
                return GetParam(TableName1, "SW");
            }
            set
            {
                SetParam(TableName1, "SW", value);
                // The change event is raised after every assignment, even when the written value
                // equals the stored one.
                NotifyPropertyChange("FuncSWOn");
            }
        }

        public bool FuncLEDOn
        {
            get
            {
                // Only a stored 1 maps to true; 0, 2 or any other value reads as false.
                if (GetParam(TableName1, "LED") == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                SetParam(TableName1, "LED", value == true ? 1 : 0);
                NotifyPropertyChange("FuncLEDOn");
            }
        }

        
        #endregion
        #region DBアクセス関数
        readonly public static string TableName1 = "" + DataDynamic.TableName.DBStatusConsoleFuncKey;
        /// <summary>
        /// Reads one int column of the row with this object's RID, and falls back to 0 when
        /// DataDynamic.GetDB returns null.
        /// </summary>
        private int GetParam(string sTableName, string sParamName)
        {
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitIDType.NONE);

            if (dbDynamic != null)
            {
                return dbDynamic.GetInt32Value(sTableName, sParamName, 0, RID);
            }
            return 0;
        }

        private void SetParam(string sTableName, string sParamName, int nValue)
        {
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitIDType.NONE);

            if (dbDynamic != null)
            {
                dbDynamic.SetInt32Value(sTableName, sParamName, nValue, RID);
            }
            // The console send flag is raised for this RID even when no database was found to
            // write to.
            DataDynamic.SetConsoleSendFlag(sTableName, RID);
        }
        #endregion
        #region INotifyPropertyChanged メンバ

        public void NotifyPropertyChange(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        /// <summary>
        /// Called by the collection's RowUpdated handler. The state argument is ignored, and both
        /// properties are re-announced whichever column the update touched.
        /// </summary>
        public void OnNotifyFaderDataChanged(object state)
        {
            NotifyPropertyChange("FuncSWOn");
            NotifyPropertyChange("FuncLEDOn");
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }

    public class ConsoleFuncSwStatusObjCollection : ObservableCollection<ConsoleFuncSwStatusObj>
    {
        public ConsoleFuncSwStatusObjCollection(ConsoleIDType nConsoleID, DataDynamic dbDynamic)
        {
            ConsoleID = nConsoleID;

            // dicFrom is the row filter, CONSOLEUNITID equal to this console, and dicCol names
            // KEYNO as the column to fetch.
            Dictionary<string, object> dicFrom = new Dictionary<string, object>();
            dicFrom["CONSOLEUNITID"] = nConsoleID;

            Dictionary<string, object> dicCol = new Dictionary<string, object>();
            dicCol["KEYNO"] = 0;

            DataTable dt = dbDynamic.GetSelectedValues(ConsoleFuncSwStatusObj.TableName1, dicCol, dicFrom);

            if (dt != null)
            {
                foreach (var row in dt.Rows)
                {
                    DataRow dr = row as DataRow;
                    if (dr != null)
                    {
                        // RID is read as well as KEYNO, so the returned table must carry the RID
                        // column.
                        int nRID = Convert.ToInt32(dr["RID"]);
                        int nKeyNo = Convert.ToInt32(dr["KEYNO"]);

                        this.Add(new ConsoleFuncSwStatusObj(nConsoleID, nRID, nKeyNo));
                    }
                }
            }
            // Attach looks the database up through GetDB(UnitIDType.NONE) instead of using the
            // dbDynamic argument, and its registration lasts until Detach.
            Attach();
        }


        public ConsoleIDType ConsoleID { get; private set; }

        #region DBイベントハンドラ
        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                // The handler is added when the adapter is created and removed when it is
                // released, so each live adapter carries one handler.
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                // e.Row is the row the adapter just wrote, and its RID picks the object to
                // refresh; a RID with no matching object is ignored.
                int nRID = Convert.ToInt32(e.Row["RID"]);

                ConsoleFuncSwStatusObj fader = null;

                foreach (ConsoleFuncSwStatusObj f in this)
                {
                    if (f.RID == nRID)
                    {
                        fader = f;
                        break;
                    }
                }

                if (fader != null)
                {
                    fader.OnNotifyFaderDataChanged(e);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so they do not reach the adapter's update
                // call.
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
        public void Attach()
        {
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitIDType.NONE);

            if (dbDynamic != null)
            {
                dbDynamic.RegisterNotify(ConsoleFuncSwStatusObj.TableName1, OnNotifyDataAdapter);
            }
        }

        public void Detach()
        {
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitIDType.NONE);

            if (dbDynamic != null)
            {
                dbDynamic.UnregisterNotify(ConsoleFuncSwStatusObj.TableName1, OnNotifyDataAdapter);
            }
        }

        /// <summary>
        /// Linear search that returns the first item with this key number, or null when none
        /// matches.
        /// </summary>
        public ConsoleFuncSwStatusObj QueryConsoleFuncSwStatusObj(int nKeyNo)
        {
            foreach (ConsoleFuncSwStatusObj item in Items)
            {
                if (item.KeyNo == nKeyNo)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
