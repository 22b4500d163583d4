/*
 * Serves as the base for status objects that belong to one row, identified by RID, of a unit's
 * status table. Subclasses supply the table name and react to row events; the base reads and
 * writes int columns of that row through DataDynamic. ChArea and Channel are read from the
 * database each time they are accessed. The two Process handlers receive row-update events and
 * pass on only those whose RID column matches this object's RID. Dispose is guarded by a flag so
 * that Detach runs at most once, whether it is reached by an explicit call or by the finalizer.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    public abstract class StatusBaseObj : INotifyPropertyChanged, IDisposable
    {
        protected UnitIDType UnitID { get; private set; }
        public int RID { get; private set; }
        /// <summary>
        /// Neither value is cached, so each read, including each binding refresh, is a database
        /// lookup.
        /// </summary>
        public CHAREA ChArea { get { return GetChArea(); } }
        public int Channel { get { return GetChannel(); } }

        bool m_bDisposed = false;

        protected StatusBaseObj(UnitIDType nUnitID, int nRID)
        {
            try
            {
                UnitID = nUnitID;
                RID = nRID;
                Attach();
            }
            catch (Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                Detach();
                throw e;
            }
        }

        /// <summary>
        /// The finalizer uses the same flagged Dispose. Dispose does not call GC.SuppressFinalize,
        /// so the finalizer still runs after an explicit Dispose, but it finds the flag set and
        /// does nothing.
        /// </summary>
        ~StatusBaseObj()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            if (!m_bDisposed)
            {
                m_bDisposed = true;
                Detach();
            }
        }

        protected abstract string GetTableName();
        protected abstract void OnDataDisposed(object state);
        public abstract void OnNotifyDataChanged(object state);

        /// <summary>
        /// Row events arrive for every RID in the table. Only those whose RID column equals this
        /// object's RID reach OnDataDisposed, with the whole event args passed as the state. A
        /// missing or unconvertible RID value is logged and swallowed.
        /// </summary>
        protected void ProcessDataDisposed(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                int nRID = Convert.ToInt32(e.Row["RID"]);
                // filter
                if (RID == nRID)
                {
                    OnDataDisposed(e);
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// This filters the same way as ProcessDataDisposed and forwards matching rows to
        /// OnNotifyDataChanged.
        /// </summary>
        protected void ProcessNotifyDataChanged(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                int nRID = Convert.ToInt32(e.Row["RID"]);
                // filter
                if (RID == nRID)
                {
                    OnNotifyDataChanged(e);
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        public void Attach()
        {
        }

        public void Detach()
        {
        }

        /// <summary>
        /// Reads one int column of this object's row, located by the subclass's table name and this
        /// RID. nDefaultValue is passed to the database layer unchanged.
        /// </summary>
        protected virtual int GetInt32Value(string sParam, int nDefaultValue)
        {
            string sTableName = GetTableName();
            return DataDynamic.GetDB(UnitID).GetInt32Value(sTableName, sParam, nDefaultValue, RID);
        }

        /// <summary>
        /// Failures are logged and swallowed, so the caller cannot tell whether the write happened.
        /// </summary>
        protected virtual void SetInt32Value(string sParam, int nValue)
        {
            try
            {
                string sTableName = GetTableName();
                DataDynamic.GetDB(UnitID).SetInt32Value(sTableName, sParam, nValue, RID);
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        protected virtual CHAREA GetChArea()
        {
            return (CHAREA)GetInt32Value("CHAREA", 0);
        }

        protected int GetChannel()
        {
            return GetInt32Value("CH", 0);
        }

        public void NotifyPropertyChange(string sPropertyName)
        {
            PropertyChangedEventHandler eventPropertyChanged = PropertyChanged;
            if (eventPropertyChanged != null)
            {
                eventPropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
    }
}
