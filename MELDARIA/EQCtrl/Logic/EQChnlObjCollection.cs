/*
 * Keeps the channel objects of one unit and table, and routes database row updates to the matching
 * point object. Construction and EnableUpdate register a callback with the unit's database for the
 * table. That callback hooks the row-updated handler onto each data adapter reported as created,
 * and unhooks it from each one that is released. The handler finds the point by its RID, notifies
 * it and tells the database that data changed. The query methods scan the list in order and return
 * the first match or null.
 */
using System;
using System.Windows;

using System.Collections.ObjectModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    public class EQChnlObjCollection : ObservableCollection<EQChnlObj>, ISQLRowUpdate
    {
        /// <summary>
        /// UnitID and TableName must be set before Attach, which looks them up; if Attach throws,
        /// Detach clears any registration before the exception is rethrown.
        /// </summary>
        public EQChnlObjCollection(UnitIDType nUnitID, string sTableName)
        {
            try
            {
                this.UnitID = nUnitID;
                this.TableName = sTableName;

                Attach();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                Detach();
                throw ex;
            }
        }

        public UnitIDType UnitID { get; private set; }
        string TableName { get; set; }

        /// <summary>
        /// Channels are searched in order and the first point that knows the RID wins; points of
        /// BOXTYPE.NONE are skipped. A missing or non-numeric RID throws here and is only logged,
        /// so the exception does not reach the adapter's update.
        /// </summary>
        void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                int rid = Convert.ToInt32(e.Row["RID"]);
                EQPointObj po = null;
                foreach (var chnl in this)
                {
                    po = chnl.QueryEQPointObj(rid);
                    if (po != null) break;
                }
                if ((po != null) && (po.BoxType != BOXTYPE.NONE))
                {
                    po.OnNotifyDataChanged(e);
                    DataParam.GetDB(UnitID).OnDataChanged();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// e.IsCreated separates new adapters, which get the handler, from released ones, which
        /// lose it.
        /// </summary>
        void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                if (e.IsCreated)
                    e.DataAdapter.RowUpdated += adpt_RowUpdated;
                else
                    e.DataAdapter.RowUpdated -= adpt_RowUpdated;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void Attach()
        {
            var db = DataParam.GetDB(UnitID);
            db.RegisterNotify(TableName, OnNotifyDataAdapter);
        }

        public void Detach()
        {
            var db = DataParam.GetDB(UnitID);
            db.UnregisterNotify(TableName, OnNotifyDataAdapter);
        }

        #region ISQLRowUpdate
        /// <summary>
        /// The argument is not used; the unit given at construction is attached again.
        /// </summary>
        public void EnableUpdate(UnitIDType nUnitID)
        {
            this.Attach();
        }

        public void DisableUpdate()
        {
            this.Detach();
        }
        #endregion

        #region Query
        /// <summary>
        /// Returns the first channel with this area and number, or null; the overloads below differ
        /// only in which fields must match.
        /// </summary>
        public EQChnlObj QueryEQChnlObj(CHAREA nChArea, int nChannel)
        {
            foreach (var item in this)
            {
                if (item.ChArea == nChArea && item.Channel == nChannel)
                {
                    return item;
                }
            }
            return null;
        }

        public EQChnlObj QueryEQChnlObj(int nChannel, BOXTYPE nBoxType)
        {
            foreach (var item in this)
            {
                if (item.Channel == nChannel && item.BoxType == nBoxType)
                {
                    return item;
                }
            }
            return null;
        }

        public EQChnlObj QueryEQChnlObj(CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            foreach (var item in this)
            {
                if (item.ChArea == nChArea && item.Channel == nChannel && item.BoxType == nBoxType)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 指定したEQタイプに属するチャンネルリスト
        /// </summary>
        public System.Collections.Generic.List<EQChnlObj> QueryEQChnlList(BOXTYPE nBoxType)
        {
            // A new list is built on each call; channels with no points are left out, and no match
            // yields an empty list.
            System.Collections.Generic.List<EQChnlObj> lstChnl = new System.Collections.Generic.List<EQChnlObj>();
            foreach (EQChnlObj chnl in this)
            {
                if (chnl.BoxType == nBoxType && chnl.EQPointNum > 0)
                {
                    lstChnl.Add(chnl);
                }
            }
            return lstChnl;
        }
        #endregion Query
    }
}
