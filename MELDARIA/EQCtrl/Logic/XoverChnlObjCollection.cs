/*
 * An ObservableCollection of XoverChnlObj items tied to one unit's database, which also carries
 * row updates from that database to the collection's EQ points. On construction it asks the unit's
 * database to report data adapters for the EQPointObj and XoverGainObj tables. It adds a
 * RowUpdated handler to each adapter that is created and removes it from each one that is not.
 * That handler finds the EQ points matching an updated row and notifies them. Lookup methods
 * return channels by area, channel number and box type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SQLite;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    public class XoverChnlObjCollection : ObservableCollection<XoverChnlObj>, ISQLRowUpdate
    {
        public XoverChnlObjCollection(UnitIDType nUnitID)
            :base()
        {
            try
            {
                UnitID = nUnitID;

                Attach();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Undoes any registration Attach made before the failure, then rethrows.
                Detach();
                throw ex;
            }
            
        }

        #region ISQLRowUpdate介面實作
        /// <summary>
        /// Fixed at construction and used to look up the unit's database each time Attach, Detach
        /// or the row handler needs it.
        /// </summary>
        public UnitIDType UnitID { get; private set; }
        /// <summary>
        /// Reads the row's RID, asks every channel for points matching that table name and RID, and
        /// notifies each point whose BoxType is not NONE. For example, two such matching points
        /// each get OnNotifyDataChanged, and the database-wide OnDataChanged then fires once.
        /// Exceptions are logged and not rethrown, so they never leave the adapter's event.
        /// </summary>
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                int rid = Convert.ToInt32(e.Row["RID"]);

                bool bNotReadyNeedAllUpdate = false;
                foreach (XoverChnlObj obj in this)
                {
                    if (obj != null)
                    {
                        EQPointObj[] points = obj.QueryEQPointObj(e.Row.Table.TableName, rid);

                        if (points != null && points.Length > 0)
                        {
                            foreach (EQPointObj point in points)
                            {
                                if (point.BoxType != BOXTYPE.NONE)
                                {
                                    point.OnNotifyDataChanged(e);
                                    bNotReadyNeedAllUpdate = true;
                                }
                                
                            }                            
                        }
                    }
                }

                // Raised once after the loop rather than once per point.
                if (bNotReadyNeedAllUpdate)
                {
                    DataParam.GetDB(UnitID).OnDataChanged();
                }
                
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// Subscribes on adapter creation and unsubscribes otherwise, so each adapter holds this
        /// handler only while it is live.
        /// </summary>
        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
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
        /// <summary>
        /// Registers for both tables; calling it twice without Detach registers twice.
        /// </summary>
        public void Attach()
        {
            DataParam.GetDB(UnitID).RegisterNotify(EQPointObj.TableName, OnNotifyDataAdapter);
            DataParam.GetDB(UnitID).RegisterNotify(XoverGainObj.TableName, OnNotifyDataAdapter);
        }
        public void Detach()
        {
            DataParam.GetDB(UnitID).UnregisterNotify(EQPointObj.TableName, OnNotifyDataAdapter);
            DataParam.GetDB(UnitID).UnregisterNotify(XoverGainObj.TableName, OnNotifyDataAdapter);
        }
        #endregion
        /// <summary>
        /// Re-registers against the UnitID set in the constructor.
        /// </summary>
        public void EnableUpdate(UnitIDType nUnitID)
        {
            Attach();
        }
        public void DisableUpdate()
        {
            Detach();
        }
        /// <summary>
        /// Like its overloads, returns the first match in collection order, skips null entries, and
        /// returns null when nothing matches.
        /// </summary>
        public XoverChnlObj QueryEQChnlObj(CHAREA nChArea, int nChannel)
        {
            foreach (XoverChnlObj obj in this)
            {
                if (obj != null && obj.ChArea == nChArea && obj.Channel == nChannel)
                {
                    return obj;
                }
            }
            return null;
        }
        public XoverChnlObj QueryEQChnlObj(int nChannel, BOXTYPE nBoxType)
        {
            foreach (XoverChnlObj obj in this)
            {
                if (obj != null && obj.Channel == nChannel && obj.BoxType == nBoxType)
                {
                    return obj;
                }
            }
            return null;
        }
        public XoverChnlObj QueryEQChnlObj(CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            foreach (XoverChnlObj obj in this)
            {
                if (obj != null && obj.ChArea == nChArea && obj.Channel == nChannel && obj.BoxType == nBoxType)
                {
                    return obj;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns a new list of channels with this box type and at least one EQ point, sorted by
        /// channel; an empty list when none qualify.
        /// </summary>
        public List<XoverChnlObj> QueryEQChnlList(BOXTYPE nBoxType)
        {
            List<XoverChnlObj> objlist = new List<XoverChnlObj>();
            foreach (XoverChnlObj obj in this)
            {
                if (obj != null && obj.BoxType == nBoxType && obj.EQPointNum>0)
                {
                    objlist.Add(obj);
                }
            }
            // Ascending by Channel, so channels 3, 1, 2 come out as 1, 2, 3. List.Sort is
            // unstable, so the order of equal channels is not kept.
            objlist.Sort((x, y) =>
            {
                if (x.Channel < y.Channel) 
                {
                    return -1;
                }
                else if (x.Channel > y.Channel)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            });            
            return objlist;
        }
    }
}
