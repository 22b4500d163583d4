/*
 * Builds one ModuleStatusObj for each row that the module sync status query returns with
 * PHYSICALNO and OFFSETNO of 0 as conditions. It then keeps these objects current by hooking
 * RowUpdated on every data adapter that the store reports for that table. Each update is routed by
 * RID to the matching object, which raises its own property notices. Items are added only in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Data.Common;
using System.Collections.ObjectModel;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class ModuleStatusObjCollection : ObservableCollection<ModuleStatusObj>
    {
        public ModuleStatusObjCollection(UnitIDType nUnitID, DataDynamic dbDynamic)
        {
            try
            {
                // Stored before the query so that Detach in the catch block can reach the store if
                // a later step fails.
                DBDynamic = dbDynamic;

                Dictionary<string, Object> dicWhere = new Dictionary<string, object>();
                dicWhere["PHYSICALNO"] = 0;
                dicWhere["OFFSETNO"] = 0;

                // A null result leaves the collection empty but still attaches, so later row
                // updates are handled and simply find no object.
                DataTable dtResult = dbDynamic.GetSelectedValues(ModuleStatusObj.TableName, dicWhere, null);
                if (dtResult != null)
                {
                    DataRow r;
                    int nRID;
                    PhysicalNo nPhysicalNo;
                    int nOffset;
                    foreach (Object obj in dtResult.Rows)
                    {
                        r = obj as DataRow;
                        if (r != null)
                        {
                            // Convert throws on a DBNull in RID, PHYSICALNO or OFFSETNO, which
                            // aborts construction through the catch block.
                            nRID = Convert.ToInt32(r["RID"]);
                            nPhysicalNo = (PhysicalNo)(Convert.ToInt32(r["PHYSICALNO"]));
                            nOffset = Convert.ToInt32(r["OFFSETNO"]);
                            Add(new ModuleStatusObj(nUnitID, nRID, nPhysicalNo, nOffset));
                        }
                    }
                }

                Attach();
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Undoes the handler registration, then the exception is passed on to the caller.
                Detach();
                throw ex;
            }
        }

        private DataDynamic DBDynamic
        {
            get;
            set;
        }

        /// <summary>
        /// A created adapter gets RowUpdated hooked, and a released one gets the same handler
        /// removed.
        /// </summary>
        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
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
        /// Reads RID from the updated row and searches the items in order; only the first object
        /// with that RID is notified, and rows with no matching object are ignored. Errors are
        /// logged and not passed back to the adapter.
        /// </summary>
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                int nRID = Convert.ToInt32(e.Row["RID"]);
                ModuleStatusObj obj = null;
                foreach (ModuleStatusObj m in this)
                {
                    if (m.RID == nRID)
                    {
                        obj = m;
                        break;
                    }
                }

                if (obj != null)
                {
                    obj.OnNotifyDataChanged(e);
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Uses the store passed to the constructor rather than GetDB, so a null store throws here
        /// instead of being skipped.
        /// </summary>
        public void Attach()
        {
            DBDynamic.RegisterNotify(ModuleStatusObj.TableName, new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
        }

        public void Detach()
        {
            DBDynamic.UnregisterNotify(ModuleStatusObj.TableName, new EventHandler<NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
        }

        /// <summary>
        /// Returns the first object whose PhysicalNo and Offset both match, or null when none does.
        /// </summary>
        public ModuleStatusObj QueryModuleStatusObj(PhysicalNo nPhysicalNo, int nOffset)
        {
            foreach (ModuleStatusObj m in this)
            {
                if (m.PhysicalNo == nPhysicalNo && m.Offset == nOffset)
                {
                    return m;
                }
            }
            return null;
        }
    }
}
