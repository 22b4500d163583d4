/*
 * Keeps the Automix table's rows loaded as objects keyed by RID, and forwards database row updates
 * to the matching object. The constructor reads every RID for one unit, builds an AutomixObj for
 * each and then calls Attach, which registers OnNotifyDataAdapter for the table. Each time a data
 * adapter for that table is created or released, that callback hooks or unhooks adpt_RowUpdated.
 * adpt_RowUpdated passes each updated row to the enabled object with the same RID and then raises
 * the database's data-changed notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl.Logic
{
    /*!
     * \brief 
     *      1. The enumerator of Automix do not change when add / update / delete
     *              Reference :  http://msdn.microsoft.com/en-us/library/bb359438.aspx
     * \remark
     *      1. Event notify need to have same notify sequence with database updating sequence
     */
    public class AutomixObjCollection : Dictionary<int, AutomixObj>, ISQLRowUpdate
    {
        public AutomixObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;

                // Load from database
                {
                    int[] RIDs = DataParam.GetDB(nUnitID).GetInt32Value(AutomixObj.TableName, "RID", null);
                    foreach (int nRID in RIDs)
                    {
                        // The indexer assigns rather than adds, so a repeated RID replaces the
                        // earlier object instead of throwing.
                        this[nRID] = new AutomixObj(nUnitID, nRID);
                    }
                }

                // Attach notify
                Attach();
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                // Runs Detach before rethrowing so that a half-built collection leaves no notify
                // registration for the table behind.
                Detach();
                throw exp;
            }
        }

        public UnitIDType UnitID { get; private set; }
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                // Update entity
                int nRID = Convert.ToInt32(e.Row["RID"]);
                // Rows whose RID was not loaded at construction are ignored, because the
                // dictionary is never extended here.
                if (this.ContainsKey(nRID))
                {
                    AutomixObj aoObj = this[nRID];
                    // Disabled objects get no row change and cause no data-changed notice.
                    if (aoObj.IsEnabled)
                    {
                        aoObj.OnNotifyDataChanged(e);

                        // Notify database change for data-flow ...
                        DataParam.GetDB(this.UnitID).OnDataChanged();
                    }
                }
            }
            catch (Exception exp)
            {
                // The exception is logged and not rethrown, so a bad row does not propagate out of
                // the adapter's update.
                LoggingHelper.ErrorLog(exp);
            }
        }
        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += new EventHandler<RowUpdatedEventArgs>(this.adpt_RowUpdated);
                }
                else
                {
                    // Removing a freshly built delegate still works because delegate equality
                    // compares the target and method, not the instance.
                    e.DataAdapter.RowUpdated -= new EventHandler<RowUpdatedEventArgs>(this.adpt_RowUpdated);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }
        public void Attach()
        {
            DataParam.GetDB(this.UnitID).RegisterNotify(AutomixObj.TableName, OnNotifyDataAdapter);
        }

        public void Detach()
        {
            DataParam.GetDB(this.UnitID).UnregisterNotify(AutomixObj.TableName, OnNotifyDataAdapter);
        }

        public void EnableUpdate(UnitIDType nUnitID)
        {
            Attach();
        }

        public void DisableUpdate() { Detach();  }

        #region Query methods ....
        public AutomixObj QueryAutomixObj(int nChannel)
        {
            foreach ( AutomixObj aoObj in this.Values ) {
                // Returns the first enabled match in dictionary enumeration order, which is
                // unspecified, or null when none matches.
                if (aoObj.Channel == nChannel && aoObj.IsEnabled ) return aoObj;
            }
            return null;   
        }

        public AutomixObj[] QueryAutomixObj()
        {
            List<AutomixObj> ls = new List<AutomixObj>();
            foreach (AutomixObj aoObj in this.Values)
            {
                if (aoObj.IsEnabled) ls.Add(aoObj);
            }
            // A new array is built on each call and is empty when no object is enabled.
            return ls.ToArray();
        }
        #endregion

    }
}
