/*
 * Reports the connection state of one unit per connection target, using the unit's status table
 * reached through DataDynamic.GetDB. The constructor registers OnNotifyDataAdapter with that
 * database for the table. Whenever a data adapter for the table is created or released, the
 * handler hooks or unhooks adpt_RowUpdated. That method turns each updated row into a
 * NotifyUnitConnectionStatusEvent carrying the row's target and status. GetStatus queries the
 * current state directly, and Detach undoes the constructor's registration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 
    /// ■ユニット別接続状態クラス
    /// 
    /// </summary>
    [System.CLSCompliantAttribute(true)]
    public class UnitConnectionStatusObj
    {
        /// <summary>
        /// The table name is the enum member's name, so renaming that member changes which table is
        /// used.
        /// </summary>
        public static readonly string TableName = DataDynamic.TableName.DBStatusUnitConnection.ToString();

        /// <summary>
        /// ユニットID取得
        /// </summary>
        protected UnitIDType UnitID { get; private set; }

        /// <summary>
        /// ユニット別接続状態クラス
        /// </summary>
        /// <param name="nUnitID">ユニットID</param>
        public UnitConnectionStatusObj(UnitIDType nUnitID)
        {

            try
            {
                UnitID = nUnitID;

                // Registration happens here, so every instance stays hooked to the unit's database
                // until Detach is called. A failure is logged and rethrown, so the object is not
                // created.
                Attach();

            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }
        #region ユニット別接続状態通知処理
        /// <summary>
        /// Backing delegate for the event; the Synchronized accessors lock on the instance while it
        /// is changed.
        /// </summary>
        private EventHandler<NotifyUnitConnectionStatusEventArgs> ev = null;

        /// <summary>
        /// ユニット接続状態変更通知
        /// </summary>
        public event EventHandler<NotifyUnitConnectionStatusEventArgs> NotifyUnitConnectionStatusEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized
            )]
            add
            {
                ev += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized
            )]
            remove
            {
                ev -= value;
            }
        }

        /// <summary>
        /// 行の変更
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント情報</param>
        private void adpt_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            try
            {
                // With no subscribers, the updated row is not read and no database query is made.
                if (ev != null)
                {
                    // The status is taken from the updated row itself, while the target is read
                    // back from the database by the row's RID.
                    int nRowRID = Convert.ToInt32(e.Row["RID"]);

                    // 接続先ポート
                    UnitConnectionTarget nConnectTarget
                        = (UnitConnectionTarget)DataDynamic.GetDB(UnitID).GetInt32Value(TableName, "TARGET", 0, nRowRID);

                    // 接続状態
                    ConnectState nConnectState = (ConnectState)Convert.ToInt32(e.Row["STATUS"]);


                    NotifyUnitConnectionStatusEventArgs ncv
                        = new NotifyUnitConnectionStatusEventArgs(UnitID, nConnectTarget, nConnectState);

                    if (ncv != null)
                    {
                        ev(this, ncv);
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions, including those thrown by subscribers, are logged here and not
                // passed on to the adapter.
                LoggingHelper.ErrorLog(exp);
            }
        }


        /// <summary>
        /// 通知登録
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">通知情報</param>
        private void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                // IsCreated false means the adapter is being released; unhooking it then stops
                // updates from it raising events.
                if (e.IsCreated)
                {
                    // RowUpdatedイベントを登録する
                    e.DataAdapter.RowUpdated += adpt_RowUpdated;
                }
                else
                {
                    // RowUpdatedイベントから解除する
                    e.DataAdapter.RowUpdated -= adpt_RowUpdated;
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        /// <summary>
        /// 通知情報
        /// </summary>
        public void Attach()
        {
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitID);
            // If the unit has no database, no registration is made and no events will arrive.
            if (dbDynamic != null)
            {
                // DBテーブルオブジェクトに登録
                dbDynamic.RegisterNotify(TableName, OnNotifyDataAdapter);
            }
        }

        /// <summary>
        /// 通知解除
        /// </summary>
        public void Detach()
        {
            DataDynamic dbDynamic = DataDynamic.GetDB(UnitID);
            if (dbDynamic != null)
            {
                // 解除
                dbDynamic.UnregisterNotify(TableName, OnNotifyDataAdapter);
            }
        }
        #endregion ユニット別接続状態通知処理

        #region custom method
        /// <summary>
        /// 状態取得
        /// </summary>
        /// <param name="nTarget">出力先</param>
        /// <returns>状態</returns>
        public ConnectState GetStatus(UnitConnectionTarget nTarget)
        {
            // コマンド生成
            Dictionary<string, Object> dicWhere = new Dictionary<string, object>();
            // Selects the rows of the one target; only the first row's STATUS is used.
            dicWhere["TARGET"] = nTarget;

            Dictionary<string, Object> dicSelectFields = new Dictionary<string, object>();
            dicSelectFields["STATUS"] = 0;

            // 検索
            DataTable data = DataDynamic.GetDB(UnitID).GetSelectedValues(TableName, dicSelectFields, dicWhere);
            if (data != null)
            {
                foreach (Object obj in data.Rows)
                {
                    DataRow row = obj as DataRow;
                    if (row != null)
                    {
                        // The first row found decides the result, so any further rows for the same
                        // target are ignored.
                        return (ConnectState)Convert.ToInt32(row["STATUS"]);
                    }
                }
            }

            // Offline is returned when the query gives null or no rows.
            return ConnectState.Offline;
        }
        #endregion custom method
    }
}
