/*
 * Holds the NOMAttnObj table's rows as an observable list and forwards database row updates to the
 * matching item. The constructor loads one object per RID in the order the database returns them.
 * It then registers OnNotifyDataAdapter for the table, which hooks adpt_RowUpdated onto each data
 * adapter as it is created and unhooks it when the adapter is released. Row updates change
 * existing items in place; no shown code adds or removes items after construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data.Common;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl.Logic
{
    /*!
     * \brief 
     *      An ObservableCollection<NOMAttnObj> object which is related with NOMAttnObj Table
     *      1. The collection will be changed when Data adapter update occurrs
     * \remark
     *      1. Event notify need to have same notify sequence with database updating sequence
     */
    public class NOMAttnObjCollection : ObservableCollection<NOMAttnObj>, ISQLRowUpdate
    {
        public NOMAttnObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;

                // Load from database
                {
                    int[] RIDs = DataParam.GetDB(nUnitID).GetInt32Value(NOMAttnObj.TableName, "RID", null);
                    foreach (int nRID in RIDs)
                    {
                        this.Add(new NOMAttnObj(nUnitID, nRID));
                    }
                }

                // Attach notify
                Attach();
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                // Detach runs before the rethrow so that a failed load leaves no notify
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
                NOMAttnObj nomObj = null;
                // The lookup is a linear scan that stops at the first item whose RID matches. If
                // RIDs repeat, later duplicates never receive updates.
                foreach (NOMAttnObj obj in this)
                {
                    if (obj.RID == nRID) 
                    {
                        nomObj = obj;
                        break;
                    }
                }
                // Unlike the Automix collection, there is no enabled check here. Any matching item
                // is updated, and the data-changed notice is then raised.
                if (nomObj != null )
                {
                    nomObj.OnNotifyDataChanged(e);

                    // Notify database change for data-flow ...
                    DataParam.GetDB(this.UnitID).OnDataChanged();                
                }
            }
            catch (Exception exp)
            {
                // The error is logged and swallowed, so the adapter's update call never sees it.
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
                    // Unsubscribing with a new delegate matches the earlier one because delegates
                    // compare by target and method.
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
            DataParam.GetDB(this.UnitID).RegisterNotify(NOMAttnObj.TableName, OnNotifyDataAdapter);
        }

        public void Detach()
        {
            DataParam.GetDB(this.UnitID).UnregisterNotify(NOMAttnObj.TableName, OnNotifyDataAdapter);
        }

        public void EnableUpdate(UnitIDType nUnitID)
        {
            Attach();
        }

        public void DisableUpdate() { Detach();  }

        #region Query methods ....
        public NOMAttnObj[] QueryNOMAttnObj()
        {
            // Copies the current items into a new array sized to Count. Later changes to the
            // collection do not alter the returned array, but the elements are the same object
            // references.
            NOMAttnObj[] objs = new NOMAttnObj[this.Count];
            this.CopyTo(objs, 0);
            return objs;
        }
        #endregion

    }
}
