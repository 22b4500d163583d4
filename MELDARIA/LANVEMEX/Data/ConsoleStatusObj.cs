/*
 * Exposes one console's fader layer and key-lock state, which are read from and written to two
 * status tables of the DataDynamic store returned by GetDB(UnitIDType.NONE), and tells bindings
 * when those tables change. The constructor stores the console ID, writes layer 1, then registers
 * for adapter notices on both tables. Each adapter reported as created gets its RowUpdated event
 * hooked, and every row update then raises DataChanged and PropertyChanged for all three
 * properties. Getters query the store on every read, so nothing is cached in the object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Data.Common;
using System.Runtime.CompilerServices;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class ConsoleStatusObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Both names are the ToString of DataDynamic.TableName members and key every read, write
        /// and notify registration in the class.
        /// </summary>
        public static readonly string TableName1 = DataDynamic.TableName.DBStatusConsoleFaderLayer.ToString();
        public static readonly string TableName2 = DataDynamic.TableName.DBStatusConsoleLock.ToString();

        public ConsoleStatusObj(ConsoleIDType nConsoleID)
        {
            try
            {
                ConsoleID = nConsoleID;
                // Every new instance resets the stored fader layer of its console to 1,
                // overwriting whatever the table held.
                SetParam(TableName1, "LAYERNO", 1);
                Attach();
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // If the constructor fails, this unregisters whatever Attach managed to register,
                // and the exception is then passed on to the caller.
                Detach();
                throw ex;
            }
        }

        protected ConsoleIDType ConsoleID
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads and writes LAYERNO in the fader-layer table for this console; with no store the
        /// getter returns 0 and the setter does nothing.
        /// </summary>
        public Int32 FaderLayer
        {
            get { return GetParam(TableName1, "LAYERNO"); }
            set { SetParam(TableName1, "LAYERNO", value); }
        }
        public Boolean KeyLock
        {
            // Any nonzero KEYNO counts as locked, so a KEYNO of 3 gives true; no row or no store
            // reads as 0 and gives false.
            get { return (GetParam(TableName2, "KEYNO") == 0) ? false : true; }
        }
        public Boolean KeyLockLEDOn
        {
            get { return (GetParam(TableName2, "LED") == 0) ? false : true; }
        }

        /// <summary>
        /// Raised with null event args on each row update of either table's adapters, before the
        /// PropertyChanged notices.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// There is no check of console ID or column, so an update to any row of either table
        /// refreshes all three properties of this object.
        /// </summary>
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                if (DataChanged != null)
                {
                    DataChanged(this, null);
                }
                NotifyPropertyChange("FaderLayer");
                NotifyPropertyChange("KeyLock");
                NotifyPropertyChange("KeyLockLEDOn");
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);                
            }
        }

        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                // IsCreated true means a new adapter for one of the registered tables, so its
                // RowUpdated is hooked; otherwise the same handler is removed from the adapter.
                if (e.IsCreated == true)
                {
                    e.DataAdapter.RowUpdated += new EventHandler<RowUpdatedEventArgs>(adpt_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -= new EventHandler<RowUpdatedEventArgs>(adpt_RowUpdated);
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);                
            }
        }

        /// <summary>
        /// Does nothing when GetDB returns null, so an object built while no store exists receives
        /// no change notices until Attach is called again.
        /// </summary>
        public void Attach()
        {
            DataDynamic db = DataDynamic.GetDB(UnitIDType.NONE);
            if (db == null)
            {
                return;
            }

            db.RegisterNotify(TableName1, new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
            db.RegisterNotify(TableName2, new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
        }

        public void Detach()
        {
            DataDynamic db = DataDynamic.GetDB(UnitIDType.NONE);
            if (db == null)
            {
                return;
            }

            db.UnregisterNotify(TableName1, new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
            db.UnregisterNotify(TableName2, new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
        }

        /// <summary>
        /// Filters on CONSOLEUNITID equal to ConsoleID and returns the first value found; an empty
        /// result and a missing store both give 0, so a stored 0 and an absent row look the same.
        /// </summary>
        private Int32 GetParam(string sTableName, string sParamName)
        {
            Dictionary<string, Object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = ConsoleID;

            Dictionary<string, Object> dicParam = new Dictionary<string, object>();
            dicParam[sParamName] = 0;

            DataDynamic db = DataDynamic.GetDB(UnitIDType.NONE);
            if (db == null)
            {
                return 0;
            }

            int[] rlt = db.GetInt32Value(sTableName, sParamName, dicWhere);
            if (rlt.Length > 0)
            {
                return rlt[0];
            }

            return 0;
        }

        /// <summary>
        /// Writes nParam into the named column of the rows selected by CONSOLEUNITID equal to
        /// ConsoleID, and is silently skipped when the store is missing.
        /// </summary>
        private void SetParam(string sTableName, string sParamName, Int32 nParam)
        {
            Dictionary<string, Object> dicWhere = new Dictionary<string, object>();
            dicWhere["CONSOLEUNITID"] = ConsoleID;

            Dictionary<string, Object> dicParam = new Dictionary<string, object>();
            dicParam[sParamName] = nParam;
           
            DataDynamic db = DataDynamic.GetDB(UnitIDType.NONE);
            if (db == null)
            {
                return;
            }

            db.SetInt32Values(sTableName, dicParam, dicWhere);
        }

        private void NotifyPropertyChange(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
    }
}
