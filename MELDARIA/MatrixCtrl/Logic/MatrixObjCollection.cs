/*
 * Loads the matrix-table rows returned for one unit into a dictionary keyed by RID, and keeps
 * those entries in step with later row updates. The constructor builds the objects, then Attach
 * registers for data-adapter notices on the matrix table. Each adapter that is created gets
 * adpt_RowUpdated, which forwards an update to the matching enabled object and then reports the
 * change to the unit's database. The query methods scan all entries and skip disabled ones. The
 * routing methods combine two static area maps with those queries to list what is switched on for
 * a channel or a bus channel, and OnReconfig refreshes each entry's enabled flag from the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.MatrixCtrl.Logic
{
    /// <summary>
    /// Entries are keyed by each row's RID, and that key is what links database updates and
    /// OnReconfig back to an object.
    /// </summary>
    public class MatrixObjCollection : Dictionary<int, MatrixObj>, ISQLRowUpdate
    {
        public MatrixObjCollection(UnitIDType nUnitID)
            : base()
        {
            // On any failure the exception is logged, Detach undoes a registration Attach may have
            // made, and the exception is rethrown, so a failed construction does not stay
            // registered for notices.
            try
            {
                this.UnitID = nUnitID;

                // Each column name is paired with a zero value and passed to GetSelectedValues;
                // RID is read from every row below although it is not named here.
                Dictionary<string, object> condition = new Dictionary<string, object>();
                condition.Add("CHAREA", 0);
                condition.Add("BUSAREA", 0);
                condition.Add("CH", 0);
                condition.Add("OFFSET", 0);
                condition.Add("ENABLED", 0);

                DataTable result = DataParam.GetDB(nUnitID).GetSelectedValues(MatrixObj.TableName, condition, null);

                // A null result leaves the collection empty but still attached.
                if (result != null)
                {
                    foreach (var obj in result.Rows)
                    {
                        // A DBNull in any column that is read makes Convert.ToInt32 throw
                        // InvalidCastException, which reaches the catch below.
                        if (obj is DataRow)
                        {
                            DataRow row = obj as DataRow;

                            int rid = Convert.ToInt32(row["RID"]);
                            var chArea = (CHAREA)Convert.ToInt32(row["CHAREA"]);
                            var busArea = (CHAREA)Convert.ToInt32(row["BUSAREA"]);
                            int channel = Convert.ToInt32(row["CH"]);
                            int offset = Convert.ToInt32(row["OFFSET"]);
                            bool enabled = Convert.ToInt32(row["ENABLED"]) != 0 ? true : false;

                            // The indexer overwrites an existing entry, so a repeated RID keeps
                            // only the last row read.
                            this[rid] = new MatrixObj(nUnitID, rid, chArea, busArea, channel, offset, enabled);
                        }
                    }
                }

                // Attach comes after loading, so notices are registered only once the dictionary
                // has been filled.
                this.Attach();
            }
            catch (Exception exc)
            {
                LoggingHelper.ErrorLog(exc);

                this.Detach();

                throw exc;
            }
        }

        #region ISQLUpdate 멤버

        /// <summary>
        /// Set once in the constructor; Attach, Detach and adpt_RowUpdated use it to pick the
        /// unit's database.
        /// </summary>
        public UnitIDType UnitID { get; private set; }

        /// <summary>
        /// Row가 업데이트되면 공통적으로 호출되는 Function
        /// </summary>
        private void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                // The updated row's RID selects the object, and an unknown RID or a disabled
                // object is ignored.
                int rid = Convert.ToInt32(e.Row["RID"]);

                if (this.ContainsKey(rid))
                {
                    var obj = this[rid];
                    if (obj.IsEnabled)
                    {
                        // 대상 MatrixObj 갱신
                        obj.OnNotifyDataChanged(e);

                        // The object takes the change first, then the database is told which RID
                        // of the matrix table changed.
                        DataParam.GetDB(this.UnitID).OnDataChanged(rid, MatrixObj.TableName);
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and not passed on to the adapter that raised the event.
                LoggingHelper.ErrorLog(exc);
            }
        }

        private void OnNotifyDataAdapter(object sender, MELDARIA.LANVEMEX.Data.NotifyDataAdapterEventArgs e)
        {
            try
            {
                // Each new adapter for the matrix table gets adpt_RowUpdated, and when the notice
                // reports that the adapter is no longer created, the handler is removed again.
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
                else
                {
                    // A new delegate still removes the handler because delegates over the same
                    // method and instance compare equal.
                    e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
            }
            catch (Exception exc)
            {
                LoggingHelper.ErrorLog(exc);
            }
        }

        /// <summary>
        /// Registers OnNotifyDataAdapter for the matrix table of UnitID; the constructor calls this
        /// once the rows are loaded.
        /// </summary>
        public void Attach()
        {
            DataParam.GetDB(this.UnitID).RegisterNotify(MatrixObj.TableName, new EventHandler<MELDARIA.LANVEMEX.Data.NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
        }

        public void Detach()
        {
            // Passes a fresh delegate equal to the one Attach registered, so nothing has to be
            // stored between the two calls.
            DataParam.GetDB(this.UnitID).UnregisterNotify(MatrixObj.TableName, new EventHandler<MELDARIA.LANVEMEX.Data.NotifyDataAdapterEventArgs>(OnNotifyDataAdapter));
        }
        #endregion

        /// <summary>
        /// Counterpart of DisableUpdate, which re-registers for notices through Attach.
        /// </summary>
        public void EnableUpdate(UnitIDType nUnitID)
        {
            this.Attach();
        }

        public void DisableUpdate()
        {
            this.Detach();
        }

        /// <summary>
        /// Scans every entry in dictionary order and keeps only enabled objects whose channel area
        /// and bus area both match; if none match, it returns an empty list.
        /// </summary>
        public List<MatrixObj> QueryMatrixObj(CHAREA nChArea, CHAREA nBusArea)
        {
            List<MatrixObj> queryObjects = new List<MatrixObj>();

            foreach (var objValue in this.Values)
            {
                if (objValue.IsEnabled && objValue.ChArea == nChArea && objValue.BusArea == nBusArea)
                {
                    queryObjects.Add(objValue);
                }
            }

            return queryObjects;
        }

        /// <summary>
        /// Same scan as above, with the channel number as an extra filter.
        /// </summary>
        public List<MatrixObj> QueryMatrixObj(CHAREA nChArea, int nChannel, CHAREA nBusArea)
        {
            List<MatrixObj> queryObjects = new List<MatrixObj>();

            foreach (var objValue in this.Values)
            {
                if (objValue.IsEnabled && objValue.ChArea == nChArea && objValue.Channel == nChannel && objValue.BusArea == nBusArea)
                {
                    queryObjects.Add(objValue);
                }
            }

            return queryObjects;
        }

        public List<MatrixSubObj> QueryMatrixSubObj(CHAREA nChArea, CHAREA nBusArea, int nBusChannel)
        {
            // Four bus channels share one object: the one-based bus channel selects the object by
            // Offset and the sub-object by column. For example, bus channel 6 gives Offset (6-1)/4
            // = 1 and column (6-1)%4 = 1, while channels 1 to 4 all use Offset 0. Channel 0 gives
            // Offset 0 and column -1, because C# division truncates toward zero.
            int Offset = (nBusChannel - 1) / 4;
            int nCol = (nBusChannel - 1) % 4;

            List<MatrixSubObj> queryObjects = new List<MatrixSubObj>();

            foreach (var objValue in this.Values)
            {
                if (objValue.IsEnabled && objValue.ChArea == nChArea && objValue.BusArea == nBusArea && objValue.Offset == Offset)
                {
                    MatrixSubObj subobj = objValue.GetSubObject(nCol);
                    // A null sub-object for that column is left out of the result.
                    if(subobj != null)
                        queryObjects.Add(subobj);
                }
            }

            return queryObjects;
        }

        public List<MatrixObj> QueryMatrixObj(MELDARIA.LANVEMEX.Data.MATRIXTYPE nMatrixType)
        {
            List<MatrixObj> queryObjects = new List<MatrixObj>();

            // Each condition pairs a channel area with a bus area, since && binds tighter than ||;
            // any other matrix type returns an empty list.
            if (nMatrixType == MATRIXTYPE.Input)
            {
                foreach (var objValue in this.Values)
                {
                    if (objValue.IsEnabled)
                    {
                        if (objValue.ChArea == CHAREA.Input && objValue.BusArea == CHAREA.AudioBus
                        || objValue.ChArea == CHAREA.COBRAInput && objValue.BusArea == CHAREA.AudioBus)
                        {
                            queryObjects.Add(objValue);
                        }
                    }
                }
            }
            else if (nMatrixType == MATRIXTYPE.Output)
            {
                foreach (var objValue in this.Values)
                {
                    if (objValue.IsEnabled)
                    {
                        // Output channels take all three buses, while COBRA outputs take only the
                        // audio bus and the external-input bus.
                        if (objValue.ChArea == CHAREA.Output && objValue.BusArea == CHAREA.AudioBus
                        || objValue.ChArea == CHAREA.Output && objValue.BusArea == CHAREA.ExtInBus
                        || objValue.ChArea == CHAREA.Output && objValue.BusArea == CHAREA.CobraBus
                        || objValue.ChArea == CHAREA.COBRAOutput && objValue.BusArea == CHAREA.AudioBus
                        || objValue.ChArea == CHAREA.COBRAOutput && objValue.BusArea == CHAREA.ExtInBus)
                        {
                            queryObjects.Add(objValue);
                        }
                    }
                }
            }

            return queryObjects;
        }

        /// <summary>
        /// Lists the channel areas that can feed a bus area in the given RM area. An unlisted
        /// combination yields nothing. The pairs should stay consistent with the Input and Output
        /// filters in QueryMatrixObj.
        /// </summary>
        public static IEnumerable<CHAREA> GetRoutingRelatedChAreaEnumeration(CHAREA nBusArea, RMAREA nRMArea)
        {
            // Runs lazily, so nothing is evaluated until the caller enumerates the result.
            switch (nBusArea)
            {
                case CHAREA.AudioBus:
                    // The audio bus is fed by the input channels on the input side, and feeds the
                    // output channels on the output side.
                    if (nRMArea == RMAREA.Input)
                    {
                        yield return CHAREA.Input;
                        yield return CHAREA.COBRAInput;
                    }
                    else if (nRMArea == RMAREA.Output)
                    {
                        yield return CHAREA.Output;
                        yield return CHAREA.COBRAOutput;
                    }
                    break;

                case CHAREA.ExtInBus:
                    // The external-input bus has channel feeds only on the output side.
                    if (nRMArea == RMAREA.Output)
                    {
                        yield return CHAREA.Output;
                        yield return CHAREA.COBRAOutput;
                    }
                    break;

                case CHAREA.CobraBus:
                    // Only plain Output pairs with the COBRA bus, which matches the Output filter
                    // because that filter has no COBRAOutput and CobraBus pair.
                    if (nRMArea == RMAREA.Output)
                    {
                        yield return CHAREA.Output;
                    }
                    break;
            }
        }

        /// <summary>
        /// TargetChannel을 가지고 있는 BusArea 타입 리턴
        /// </summary>
        public static IEnumerable<CHAREA> GetRoutingRelatedBusAreaEnumeration(CHAREA nChArea)
        {
            // Reverse of the map above: each channel area lists the bus areas it is paired with in
            // the MATRIXTYPE filters, and any other area yields nothing.
            switch (nChArea)
            {
                case CHAREA.Output:
                    yield return CHAREA.AudioBus;
                    yield return CHAREA.ExtInBus;
                    yield return CHAREA.CobraBus;
                    break;

                case CHAREA.Input:
                case CHAREA.COBRAInput:
                    yield return CHAREA.AudioBus;
                    break;

                case CHAREA.COBRAOutput:
                    yield return CHAREA.AudioBus;
                    yield return CHAREA.ExtInBus;
                    break;
            }
        }

        public ChannelAreaInfo[] GetAssignedChannelData(CHAREA nTargetBusArea, int nTargetBusCh, RMAREA nRMArea)
        {
            // 등록된 결과 리턴
            List<ChannelAreaInfo> results = new List<ChannelAreaInfo>();

            // For example, AudioBus on the output side checks Output, then COBRAOutput, and for
            // each area tests the sub-objects at the bus channel's Offset and column. Results
            // follow that area order, and an empty array comes back when nothing is switched on.
            foreach (var nTargetChArea in GetRoutingRelatedChAreaEnumeration(nTargetBusArea, nRMArea))
            {
                List<MatrixSubObj> objList = this.QueryMatrixSubObj(nTargetChArea, nTargetBusArea, nTargetBusCh);

                foreach (var obj in objList)
                {
                    if (obj.IsMatrixOn)
                    {
                        // Each switched-on sub-object adds its channel area together with LocalRow
                        // plus one.
                        results.Add(ChannelAreaInfo.GetChannelAreaInfo(nTargetChArea, obj.LocalRow + 1));
                    }
                }
            }
            return results.ToArray();
        }

        public ChannelAreaInfo[] GetAssignedBusChannelData(CHAREA nTargetChArea, int nTargetCh)
        {
            // 등록된 결과 리턴
            List<ChannelAreaInfo> results = new List<ChannelAreaInfo>();

            foreach (var nTargetBusArea in GetRoutingRelatedBusAreaEnumeration(nTargetChArea))
            {
                // Objects here are matched by the channel number itself, not by Offset.
                List<MatrixObj> objList = this.QueryMatrixObj(nTargetChArea, nTargetCh, nTargetBusArea);

                foreach (var obj in objList)
                {
                    // All four columns are checked, so one object can add up to four bus channels,
                    // each given as LocalCol plus one. For example, COBRAOutput checks AudioBus,
                    // then ExtInBus.
                    for (int col = 0; col < 4; col++)
                    {
                        MatrixSubObj subObj = obj.GetSubObject(col);
                        if (subObj != null && subObj.IsMatrixOn)
                        {
                            results.Add(ChannelAreaInfo.GetChannelAreaInfo(nTargetBusArea, subObj.LocalCol + 1));
                        }
                    }
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Only the enabled flags change: no entries are added or removed. Disabled entries then
        /// drop out of the queries and the row-update handling. The values are read from the unit
        /// passed in, not from UnitID.
        /// </summary>
        public void OnReconfig(MELDARIA.LANVEMEX.Data.UnitIDType nUnitID)
        {
            Dictionary<string, object> condition = new Dictionary<string, object>();
            condition.Add("RID", 0);

            Dictionary<string, object> updated = new Dictionary<string, object>();
            updated.Add("ENABLED", 0);

            // active
            foreach (KeyValuePair<int, MatrixObj> pair in this)
            {
                int nEnabled = DataParam.GetDB(nUnitID).GetInt32Value(MatrixObj.TableName, "ENABLED", 0, pair.Value.RID);
                // Any nonzero ENABLED value counts as enabled. Setting a value's property during
                // the loop is allowed because the dictionary itself is not modified.
                pair.Value.IsEnabled = nEnabled != 0;
            }
        }
    }
}
