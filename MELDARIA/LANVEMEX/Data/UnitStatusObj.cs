/*
 * Reads a unit's status values from one table through `DataDynamic` and raises `DataChanged` when
 * rows of that table are updated. Each property fetches a single column through `GetParam` on
 * every access, with no caching. The constructor calls `Attach`, which registers a callback with
 * `DataDynamic`. The callback hooks or unhooks `RowUpdated` on each data adapter created for the
 * table. `Detach` removes that registration.
 */
using System;
using System.Collections.Generic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class UnitStatusObj
    {
        #region attribute
        /// <summary>
        /// Name of the status table, taken from the enum member name. It is used both for queries
        /// and for the notification registration.
        /// </summary>
        public static readonly string TableName = DataDynamic.TableName.DBStatusUnit.ToString();
        #endregion

        #region ::Constructor
        public UnitStatusObj(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;
                // Registration happens during construction, so updates can raise `DataChanged`
                // before the caller subscribes. Those updates reach no handler.
                Attach();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region ::PropertyFields
        protected UnitIDType UnitID { get; private set; }
        #endregion

        #region ::IsSynchronizing
        public bool IsSynchronizing
        {
            get
            {
                // Any nonzero value counts as synchronizing, and a missing value reads as 0.
                int nSyncLock = GetParam("SYNCLOCK");
                if (nSyncLock == 0)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region ::IsRunningFan
        public bool IsRunningFan
        {
            get
            {
                int nFanStatus = GetParam("FANSTATUS");
                if (nFanStatus == 0)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region ::GetCobraNETIF
        // 0 : Primary
        // 1 : Secondary
        public int CobraNETIFStatus
        {
            get
            {
                // Outside sync mode 1 the interface is reported as 0, the primary, whatever the
                // table holds. The setter still writes the column in any mode.
                if (DataStatic.GetDB(UnitID).GetSyncMode() != 1)
                {
                    return 0;
                }
                return GetParam("COBRANETIF");
            }
            set
            {
                SetParam("COBRANETIF", value);
            }
        }
        #endregion

        #region ::GetSlot7Inputs
        public int BinSlot7Inputs
        {
            get
            {
                return GetParam("SLOT7INPUTS");
            }
        }
        #endregion

        #region ::GetSlot7Outputs
        public int BinSlot7Outputs
        {
            get
            {
                return GetParam("SLOT7OUTPUTS");
            }
        }
        #endregion

        #region ::GetSlot8Inputs
        public int BinSlot8Inputs
        {
            get
            {
                return GetParam("SLOT8INPUTS");
            }
        }
        #endregion

        #region ::GetSlot8Outputs
        public int BinSlot8Outputs
        {
            get
            {
                return GetParam("SLOT8OUTPUTS");
            }
        }
        #endregion

        #region ::DataChanged Event
        private EventHandler el;

        /// <summary>
        /// Data Changed -> User Instance -> Call Value
        /// </summary>
        public event EventHandler DataChanged
        {
            // Synchronized add and remove lock on this instance, so concurrent subscriptions do
            // not lose one another's changes to the delegate.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                el += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                el -= value;
            }
        }
        #endregion

        #region adpt_RowUpdated
        /// <summary>
        /// Raises `DataChanged` with null event args on every updated row. Exceptions from handlers
        /// are logged and not passed back to the adapter.
        /// </summary>
        private void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                if (el != null)
                {
                    el(this, null);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region OnNotifyDataadapter
        /// <param name="sender">
        /// this object is DataDynamic
        /// </param>
        /// <param name="e"></param>
        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                // Attach or Detach DataAdapter event handler
                if (e.IsCreated)
                {
                    // A new delegate built from the same method and target compares equal to the
                    // one added, so the removal below unhooks the handler added here.
                    e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Attach
        /// <summary>
        /// event handling starts immediately after loading the table, while maintaining event synchronization.
        /// </summary>
        public void Attach()
        {
            // Does nothing when `DataDynamic` has no database for this unit, so no notifications
            // arrive in that case.
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitID);
            if (dbDynamic != null)
            {
                dbDynamic.RegisterNotify(TableName, OnNotifyDataAdapter);
            }
        }
        #endregion

        #region Detach
        /// <summary>
        /// Detach the event handling
        /// </summary>
        public void Detach()
        {
            // Must pass the same table name and callback as `Attach` for the registration to be
            // removed.
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitID);
            if (dbDynamic != null)
            {
                dbDynamic.UnregisterNotify(TableName, OnNotifyDataAdapter);
            }
        }
        #endregion

        #region GetParam
        private int GetParam(string sParamName)
        {
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            dicWhere[sParamName] = 0;

            // Reads the column with no filter and takes the first value. An empty result gives 0,
            // so a missing row looks the same as a stored 0.
            int[] aryParam = DataDynamic.GetDB(UnitID).GetInt32Value(TableName, sParamName, null);
            if (aryParam.Length > 0)
            {
                return aryParam[0];
            }
            return 0;
        }
        #endregion

        #region SetParam
        private void SetParam(string sParamName, int nParamValue)
        {
            // Writes the value with no filter, so it is applied to every row of the status table.
            DataDynamic.GetDB(UnitID).SetInt32Value(TableName, sParamName, nParamValue, null);
        }
        #endregion
    }
}
