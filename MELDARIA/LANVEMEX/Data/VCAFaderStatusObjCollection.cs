/*
 * Builds one VCAFaderStatusObj per row of a unit's VCA fader table, plus one VCAStatusAllObj per
 * flow channel area, and keeps them current by registering with the given DataDynamic. When the
 * database creates a data adapter for the table, the collection hooks its RowUpdated event. Each
 * updated row is matched by RID to its fader, which raises its property changes, and then that
 * fader's area status is told to recheck. QueryFaderObj, IsFaderPosTrueForAll and
 * GetVCAStatusAllObj answer lookups over the built items. Detach ends the registration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// VCAFaderStatusObjのコレクション
    /// </summary>
    [System.CLSCompliantAttribute(true)]
    public class VCAFaderStatusObjCollection : ObservableCollection<VCAFaderStatusObj>
    {
        /// <summary>
        /// DBData取得
        /// </summary>
        private DataDynamic DBDynamic { get; set; }

        /// <summary>
        /// VCAChareaStatusAll集合
        /// </summary>
        private Dictionary<CHAREA, VCAStatusAllObj> dicVCAStatusAllObj { get; set; }

        /// <summary>
        /// VCAFaderStatusObjのコンストラクタ
        /// </summary>
        /// <param name="nUnitID">ユニットID</param>
        public VCAFaderStatusObjCollection(UnitIDType nUnitID, DataDynamic dbDynamic)
        {
            // The items and area objects must all exist before Attach registers for updates, so
            // the handlers only ever see a fully built collection.
            try
            {
                // データベース取得
                DBDynamic = dbDynamic;

                // VCAフェーダー作成
                Dictionary<string, Object> dicSelectFields = new Dictionary<string, Object>();
                dicSelectFields["CHAREA"] = 0;
                dicSelectFields["CH"] = 0;

                // 検索
                DataTable data = dbDynamic.GetSelectedValues(VCAFaderStatusObj.TableName, dicSelectFields, null);

                // インスタンス生成
                if (data != null)
                {
                    foreach (Object obj in data.Rows)
                    {
                        DataRow row = obj as DataRow;
                        if (row != null)
                        {
                            int nRID = Convert.ToInt32(row["RID"]);
                            CHAREA chArea = (CHAREA)Convert.ToInt32(row["CHAREA"]);
                            int nCH = Convert.ToInt32(row["CH"]);

                            // Items keep table order, and each item's RID, area and channel stay
                            // fixed for its lifetime.
                            Add(new VCAFaderStatusObj(nUnitID, nRID, chArea, nCH));
                        }
                    }
                }

                // VCA全体確認出力信号作成
                dicVCAStatusAllObj = new Dictionary<CHAREA, VCAStatusAllObj>();
                // One status object is created per flow area; areas outside FlowChAreaEnumeration
                // get none.
                foreach (CHAREA ca in DataConst.FlowChAreaEnumeration())
                {
                    dicVCAStatusAllObj[ca] = new VCAStatusAllObj(nUnitID, ca);
                }

                // データベースへ通知を登録
                Attach();
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                // On failure the registration is undone before rethrowing, so a partly built
                // collection does not stay hooked to the database.
                Detach();
                throw exp;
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
                // The row's RID is the only key used to find the matching fader.
                int nRowRID = Convert.ToInt32(e.Row["RID"]);

                VCAFaderStatusObj obj = null;
                // Linear search by RID, costing up to one comparison per fader; rows whose RID
                // matches no item are ignored.
                foreach (VCAFaderStatusObj item in this)
                {
                    if (item.RID == nRowRID)
                    {
                        obj = item;
                        break;
                    }
                }

                if (obj != null)
                {
                    // The area status is refreshed only when the updated row belongs to a known
                    // fader, and only for that fader's area.
                    obj.OnNotifyDataChanged(e);
                    VCAStatusAllObj vobj = GetVCAStatusAllObj(obj.ChArea);
                    if (vobj != null)
                    {
                        vobj.OnNotifyDataChanged(e);
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and not passed on to the adapter.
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
                // IsCreated false means the adapter is being released, and unhooking it stops
                // further row events from it.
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
            if (DBDynamic != null)
            {
                DBDynamic.RegisterNotify(VCAFaderStatusObj.TableName, OnNotifyDataAdapter);
            }
        }

        /// <summary>
        /// 通知解除
        /// </summary>
        public void Detach()
        {
            if (DBDynamic != null)
            {
                DBDynamic.UnregisterNotify(VCAFaderStatusObj.TableName, OnNotifyDataAdapter);
            }
        }

        /// <summary>
        ///  VCAフェーダーオブジェクト検索
        /// </summary>
        /// <param name="nChArea">チャンネルエリア</param>
        /// <param name="nChannel">チャンネル</param>
        /// <returns>該当オブジェクト(なければnull)</returns>
        public VCAFaderStatusObj QueryFaderObj(CHAREA nChArea, int nChannel)
        {
            // Returns the first match in collection order, or null when no item has both the area
            // and the channel.
            foreach (VCAFaderStatusObj item in this)
            {
                if( item.ChArea == nChArea && item.Channel == nChannel)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// 指定エリアのフェーダー位置が全て一致しているかどうか
        /// </summary>
        /// <param name="nChArea">指定エリア</param>
        /// <param name="nFaderPos">比較フェーダー位置</param>
        /// <returns>true:一致 false:不一致</returns>
        public bool IsFaderPosTrueForAll(CHAREA nChArea, int nFaderPos)
        {
            // An area with no faders gives true, since no item can fail the test. For positions
            // 100, 100, 90 in the area with nFaderPos 100, the result is false at the third item.
            // Each VCAFaderPos read queries the database.
            foreach (VCAFaderStatusObj item in this)
            {
                if (item.ChArea == nChArea)
                {
                    // エリアが異なるエントリは除外
                    // 全て指定フェーダー位置の値の場合のみtrue
                    if (item.VCAFaderPos != nFaderPos)
                    {
                        // 指定エリア内で一致しないものがある
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// VCA全体確認出力信号取得
        /// </summary>
        /// <param name="nChArea">チャンネルエリア</param>
        /// <returns>VCA全体確認出力信号(なければnull)</returns>
        public VCAStatusAllObj GetVCAStatusAllObj(CHAREA nChArea)
        {
            // Returns null for areas not created in the constructor.
            if (dicVCAStatusAllObj.ContainsKey(nChArea))
            {
                return dicVCAStatusAllObj[nChArea];
            }

            return null;
        }
    }
}
