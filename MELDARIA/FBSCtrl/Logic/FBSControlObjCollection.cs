using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// Holds one FBSControlObj per row of the dynamic control table and relays row updates to them.
    /// </summary>
    public class FBSControlObjCollection : ObservableCollection<FBSControlObj>
    {
        #region Public Constructor

        public FBSControlObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;
                // Null arguments fetch the whole table. A null result leaves the collection empty,
                // but Attach still runs.
                DataTable dtResult = DataDynamic.GetDB(UnitID).GetSelectedValues(DataDynamic.TableName.DBFBSControl.ToString(), null, null);
                if (dtResult != null)
                {
                    foreach (object item in dtResult.Rows)
                    {
                        DataRow dataRow = item as DataRow;
                        if (dataRow != null)
                        {
                            // A row whose RID is DBNull makes Convert.ToInt32 throw; the catch
                            // logs it, detaches and rethrows.
                            this.Add(new FBSControlObj(nUnitID, Convert.ToInt32(dataRow["RID"])));
                        }
                    }
                }
                Attach();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Detach runs on any failure, including one raised before Attach was reached.
                Detach();
                throw ex;
            }
        }

        #endregion

        #region Public Property

        /// <summary>
        /// Unit ID
        /// </summary>
        UnitIDType UnitID { get; set; }

        #endregion

        #region Protected Method
        /// <summary>
        /// 네트워크 접속 상태가 변경되었을 때 발생하는 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FBSControlObjCollection_ConnectStateChanged(object sender, NotifyUnitConnectStatusEventArgs e)
        {
            try
            {
                foreach (FBSControlObj obj in this)
                {
                    obj.OnChangedConenctState(e.ConnectState);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// DBAdapter에 Row가 추가 또는 변경되었을 때 발생하는 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                // Every object whose RID matches is notified, not only the first.
                int nRID = Convert.ToInt32(e.Row["RID"]);

                // Node에 Row 데이터가 변경된 것을 통지한다.
                foreach (FBSControlObj obj in this)
                {
                    if (obj.RID == nRID)
                    {
                        obj.OnNotifyDataChanged(e);
                    }
                }

                // 다른 DB에게도 통지한다. (Rev 변경)
                DataDynamic.GetDB(UnitID).NotifyFBSControlUpdated(sender, e);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// DBAdapter 정보를 통지하는 델리게이트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                // 아답터가 생성되었으면
                if (e.IsCreated == true)
                {
                    // RowUpdated에 이벤트 핸들러를 등록
                    e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
                else
                {
                    // A new delegate instance removes the one added earlier, because delegate
                    // equality compares target and method.
                    e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// FBSControlObj가 사용자 인터페이스에 표시되었을 때
        /// Adapter가 작업되었을 경우 이벤트가 핸들링되도록 등록한다.
        /// </summary>
        public void Attach()
        {
            DataDynamic.GetDB(UnitID).RegisterNotify(FBSControlObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// FBSControlObj가 사용자 인터페이스에 보이지 않게 되었을 때
        /// Adapter가 작업되었을 경우 이벤트가 핸들링되지 않도록 해제한다.
        /// </summary>
        public void Detach()
        {
            DataDynamic.GetDB(UnitID).UnregisterNotify(FBSControlObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// FBSControlObj를 쿼리한다.
        /// </summary>

        public FBSControlObj QueryFBSControlObj()
        {
            foreach (FBSControlObj obj in this)
            {
                // Returns the first object, or null when the table had no rows.
                return obj;
            }

            return null;
        }

        #endregion
    }
}
