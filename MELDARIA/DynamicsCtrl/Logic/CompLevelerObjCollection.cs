using System;
using System.Collections.Generic;
using System.Data.Common;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl.Logic
{
    /*!
     * \brief 
     *      The compressor/leveler objects of one unit, keyed by RID of the CompLeveler table.
     * \remark
     *      1. Event notify need to have same notify sequence with database updating sequence
     */
    public class CompLevelerObjCollection : Dictionary<int, CompLevelerObj>, ISQLRowUpdate
    {
        /// <summary>
        /// Loads every row of the compressor/leveler table keyed by RID, then subscribes to adapter
        /// updates. On failure it logs, detaches and rethrows, like the automix collection.
        /// </summary>
        public CompLevelerObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;

                // Load from database
                {
                    int[] RIDs = DataParam.GetDB(nUnitID).GetInt32Value(CompLevelerObj.TableName, "RID", null);
                    foreach (int nRID in RIDs)
                    {
                        this[nRID] = new CompLevelerObj(nUnitID, nRID);
                    }
                }

                // Attach notify
                Attach();
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                Detach();
                throw exp;
            }
        }

        public UnitIDType UnitID { get; private set; }

        /// <summary>
        /// Runs for each row a data adapter saves. Rows of unknown RID or of a disabled object are
        /// ignored. Exceptions are only logged, so the adapter's update continues.
        /// </summary>
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                // Update entity
                int nRID = Convert.ToInt32(e.Row["RID"]);
                if (this.ContainsKey(nRID))
                {
                    CompLevelerObj clObj = this[nRID];
                    if (clObj.IsEnabled)
                    {
                        clObj.OnNotifyDataChanged(e);

                        // Notify database change for data-flow ...
                        DataParam.GetDB(this.UnitID).OnDataChanged();
                    }
                }
            }
            catch (Exception exp)
            {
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
            DataParam.GetDB(this.UnitID).RegisterNotify(CompLevelerObj.TableName, OnNotifyDataAdapter);
        }

        public void Detach()
        {
            DataParam.GetDB(this.UnitID).UnregisterNotify(CompLevelerObj.TableName, OnNotifyDataAdapter);
        }

        public void EnableUpdate(UnitIDType nUnitID)
        {
            Attach();
        }

        public void DisableUpdate() { Detach(); }

        #region Query methods ....
        /// <summary>
        /// Returns the enabled object of the channel in the area, or null if there is none.
        /// </summary>
        public CompLevelerObj QueryCompLevelerObj(CHAREA nChArea, int nChannel)
        {
            foreach (CompLevelerObj clObj in this.Values)
            {
                if (clObj.ChArea == nChArea && clObj.Channel == nChannel && clObj.IsEnabled) return clObj;
            }
            return null;
        }

        /// <summary>
        /// Returns the enabled objects of the area, as a new array.
        /// </summary>
        public CompLevelerObj[] QueryCompLevelerObj(CHAREA nChArea)
        {
            List<CompLevelerObj> ls = new List<CompLevelerObj>();
            foreach (CompLevelerObj clObj in this.Values)
            {
                if (clObj.ChArea == nChArea && clObj.IsEnabled) ls.Add(clObj);
            }
            return ls.ToArray();
        }
        #endregion
    }
}
