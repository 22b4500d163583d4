using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// Holds one FBSModeObj per FbsMode row. EnableUpdate and DisableUpdate map straight onto
    /// Attach and Detach.
    /// </summary>
    public class FBSModeObjCollection : ObservableCollection<FBSModeObj>, ISQLRowUpdate
    {
        #region Public Constructor

        public FBSModeObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;
                int[] arrRID = DataParam.GetDB(nUnitID).GetInt32Value(DataParam.TableName.DBFBSMode.ToString(), "RID", null);
                // A null RID array makes the foreach throw; the catch logs it, detaches and
                // rethrows.
                foreach (int nRID in arrRID)
                {
                    this.Add(new FBSModeObj(nUnitID, nRID));
                }
                Attach();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                Detach();
                throw ex;
            }
        }

        #endregion

        #region Public Proeprty

        /// <summary>
        /// Unit ID
        /// </summary>
        public UnitIDType UnitID { get; private set; }

        #endregion

        #region Proteced Method

        /// <summary>
        /// DBAdapter에 Row가 추가 또는 변경되었을 때 발생하는 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                int nRID = Convert.ToInt32(e.Row["RID"]);

                // Node에 Row 데이터가 변경된 것을 통지한다.
                FBSModeObj activePoint = null;
                foreach (FBSModeObj obj in this)
                {
                    if (obj.RID == nRID)
                    {
                        activePoint = obj;
                        // Only the first object with a matching RID is notified, unlike
                        // FBSControlObjCollection, which notifies every match.
                        break;
                    }
                }

                // 변경된 Row에 해당된 객체가 있을 때
                if (activePoint != null)
                {
                    activePoint.OnNotifyDataChanged(e);
                    // OnDataChanged is raised only when the updated RID belongs to this
                    // collection.
                    DataParam.GetDB(UnitID).OnDataChanged();
                }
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
        /// FBSModeObj가 사용자 인터페이스에 표시되었을 때
        /// Adapter가 작업되었을 경우 이벤트가 핸들링되도록 등록한다.
        /// </summary>
        public void Attach()
        {
            DataParam.GetDB(UnitID).RegisterNotify(FBSModeObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// FBSModeObj가 사용자 인터페이스에 보이지 않게 되었을 때
        /// Adapter가 작업되었을 경우 이벤트가 핸들링되지 않도록 해제한다.
        /// </summary>
        public void Detach()
        {
            DataParam.GetDB(UnitID).UnregisterNotify(FBSModeObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// Overrided. Switch를 사용할 수 있도록 한다.
        /// </summary>
        public void EnableUpdate(UnitIDType nUnitID)
        {
            // nUnitID is ignored; the unit fixed at construction is always used.
            Attach();
        }

        /// <summary>
        /// Overrided. Switch를 사용할 수 없도록 한다.
        /// </summary>
        public void DisableUpdate()
        {
            Detach();
        }

        /// <summary>
        /// FBSModeObj를 쿼리한다.
        /// </summary>
        /// <param name="nChannel">채널</param>
        /// <returns>쿼리된 결과</returns>
        public FBSModeObj QueryFBSModeObj(int nChannel)
        {
            foreach (FBSModeObj obj in this)
            {
                // A disabled row is never returned even when its channel matches; null means no
                // enabled row for that channel.
                if (obj.Channel == nChannel && obj.IsEnabled == true)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// FBSModeObj를 쿼리한다.
        /// </summary>
        /// <returns>쿼리된 결과</returns>
        public FBSModeObj[] QueryFBSModeObj()
        {
            List<FBSModeObj> lstFBSModeObj = new List<FBSModeObj>();
            foreach (FBSModeObj obj in this)
            {
                if (obj.IsEnabled == true)
                {
                    lstFBSModeObj.Add(obj);
                }
            }

            // The result keeps collection order and is empty, not null, when no row is enabled.
            return lstFBSModeObj.ToArray();
        }
        #endregion
    }
}
