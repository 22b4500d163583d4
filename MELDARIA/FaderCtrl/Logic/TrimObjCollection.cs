/*
 * Holds one TrimObj for each RID in a unit's trim table and keeps them in step with database
 * writes. The constructor loads the RIDs and then calls Attach, which registers
 * OnNotifyDataAdapter with the unit's database for the trim table. When a data adapter is created,
 * that handler subscribes adpt_RowUpdated to the adapter's RowUpdated event, and it unsubscribes
 * when the adapter is released. Each updated row is matched by RID to a TrimObj, which refreshes
 * its bindings, and then the database's OnDataChanged is raised. Detach or DisableUpdate removes
 * the registration. The query methods return only enabled objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl.Logic
{
    public class TrimObjCollection : ObservableCollection<TrimObj>
        ,ISQLRowUpdate
    {
        #region Constructor

        public TrimObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;
                
                //取得所有的RID
                int[] aryRIDs = DataParam.GetDB(nUnitID).GetInt32Value(TrimObj.TableName, "RID", null);
                foreach (int nRID in aryRIDs)
                {
                    this.Add(new TrimObj(nUnitID,nRID));
                }
                
                // Registration happens after the list is filled, so row updates find their
                // objects.
                Attach();
                
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                
                // On failure the registration is removed before rethrowing, so the database keeps
                // no handler pointing at a half-built collection.
                Detach();
                
                throw ex;
            }
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets the unit ID.
        /// </summary>
        /// <value>The unit ID.</value>
        public UnitIDType UnitID { get; private set; }

        #endregion



        #region Methods

        #region ISQLRowUpdate

        void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {

                // A missing or unconvertible RID throws here and is caught and logged below.
                int nRID = Convert.ToInt32(e.Row["RID"]);
                TrimObj objTrim = null;

                //找到相當的RID的容器
                foreach (TrimObj obj in this)
                {
                    // This is a linear scan, and the first object with the RID wins.
                    if (obj.RID == nRID)
                    {
                        objTrim = obj;
                        break;
                    }
                }

                // Updates for RIDs not in the collection are ignored, and no database-level change
                // is raised for them.
                if (objTrim != null)
                {
                    objTrim.OnNotifyDataChanged(e);

                    // The unit-wide change is raised only after the matching object has refreshed.
                    DataParam.GetDB(UnitID).OnDataChanged();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// Called when [notify data adapter].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MELDARIA.LANVEMEX.Data.NotifyDataAdapterEventArgs"/> instance containing the event data.</param>
        void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                // The handler's lifetime follows the adapter's: IsCreated subscribes and the
                // opposite case unsubscribes, so released adapters keep no reference to this
                // collection.
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += adpt_RowUpdated;
                }
                else
                {
                    e.DataAdapter.RowUpdated -= adpt_RowUpdated;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        #endregion


        /// <summary>
        /// Attaches this instance.
        /// </summary>
        public void Attach()
        {
            DataParam.GetDB(UnitID).RegisterNotify(TrimObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// Detaches this instance.
        /// </summary>
        public void Detach()
        {
            DataParam.GetDB(UnitID).UnregisterNotify(TrimObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// Enables the update.
        /// </summary>
        /// <param name="nUnitID">The n unit ID.</param>
        public void EnableUpdate(UnitIDType nUnitID)
        {
            // Registers again against the collection's own UnitID.
            Attach();
        }

        /// <summary>
        /// Disables the update.
        /// </summary>
        public void DisableUpdate()
        {
            Detach();
        }

        /// <summary>
        /// Queries the trim obj.
        /// </summary>
        /// <param name="nChannel">The n channel.</param>
        /// <returns></returns>
        public TrimObj QueryTrimObj(int nChannel)
        {
            // Matches on channel and skips disabled objects. It returns the first match in
            // collection order, or null if none exists.
            var v = from p in this where p.Channel == nChannel && p.IsEnabled select p;
            return v.FirstOrDefault();
        }


        /// <summary>
        /// 取得 IsEnabled 的Trim Object, 排除掉已停用的 Trim Object
        /// </summary>
        /// <returns></returns>
        public TrimObj[] QueryTrimObj()
        {
            // Builds a separate array, so later additions to or removals from the collection do
            // not change the returned result.
            List<TrimObj> lsTrim = new List<TrimObj>();
            foreach (TrimObj objTrim in this)
            {
                if (objTrim.IsEnabled)
                {
                    lsTrim.Add(objTrim);
                }
            }
            return lsTrim.ToArray();
        }

        #endregion

    }
}
