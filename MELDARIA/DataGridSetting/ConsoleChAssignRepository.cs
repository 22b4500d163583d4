/*
 * Builds, once at construction, a flat list of channel-assignment row models: 20 positions for
 * every console ID and every fader layer that DataConst enumerates. Each row is given three
 * delegates that call back into this repository, so a row can ask for the lowest free channel,
 * whether a channel area is usable and whether its assignment repeats another row on the same
 * layer. The delegates read the stored list, so they give results only after the constructor has
 * assigned it. Queries scan a copy of that list, and Apply passes the call on to every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// ConsoleChAssignRepository.
    /// </summary>
    public class ConsoleChAssignRepository
    {
        /// <summary>
        /// Holds every row for all consoles and layers; it is assigned once in the constructor and
        /// is read by the queries and by the delegates held in each row.
        /// </summary>
        private readonly List<ConsoleChAssignDataModel> _ccaAllDataModels;

        /// <summary>
        /// ConsoleChAssignRepository.
        /// </summary>
        public ConsoleChAssignRepository()
        {
            try
            {
                List<ConsoleChAssignDataModel> allModels = new List<ConsoleChAssignDataModel>();
                {
                    // The outer loop runs over console IDs and the inner one over layers, so rows
                    // are stored console by console and layer by layer within each console.
                    foreach (ConsoleIDType idType in DataConst.ConsoleIDEnumeration())
                    {
                        foreach (FaderLayer layer in DataConst.ConsoleFaderLayerEnumeration())
                        {
                            List<ConsoleChAssignDataModel> assignModels = LoadConsoleChAssignDataModels(idType, layer);
                            allModels.AddRange(assignModels);
                        }
                    }
                }
                // Assigned only after every row is built, so a delegate called while rows are
                // still being created would find no list.
                this._ccaAllDataModels = allModels;
            }
            catch(Exception ex)
            {
                // The error is logged and then raised again, so a failed load also makes
                // construction fail.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 設定内容を取得する
        /// </summary>
        /// <returns></returns>
        public List<ConsoleChAssignDataModel> GetConsoleChAssignDataModels()
        {
            // Callers get a new list, so adding or removing entries does not change the
            // repository, though the row objects inside are shared.
            List<ConsoleChAssignDataModel> modelList = new List<ConsoleChAssignDataModel>(_ccaAllDataModels);
            return modelList;
        }

        # region 設定読み込み

        private List<ConsoleChAssignDataModel> LoadConsoleChAssignDataModels(ConsoleIDType nLoadConsoleID, FaderLayer nLoadLayerNo)
        {


            // The first delegate passes the request straight on to
            // GetNonAssignedMinimumChannelInThisLayer.
            Func<AbsoluteModulePosition, UnitIDType, CHAREA, int> dlgGetNonAssignedMinimumChannelInThisLayer = (nModulePosition, nTargetUnitID, nChArea) =>
            {
                return GetNonAssignedMinimumChannelInThisLayer(nModulePosition, nTargetUnitID, nChArea);
            };

            // A channel area counts as usable only if the unit's database enables it and at least
            // one channel in it is still free on this layer, since 0 means none is free.
            Func<AbsoluteModulePosition, UnitIDType, CHAREA, bool> dlgIsAvailableChannelAreaOnConsoleLayer = (nModulePosition, nTargetUnitID, nChArea) =>
            {
                if (DataConfig.GetDB(nTargetUnitID).IsEnableCHAREA(nChArea) &&
                    GetNonAssignedMinimumChannelInThisLayer(nModulePosition, nTargetUnitID, nChArea) != 0)
                {
                    return true;
                }
                return false;
            };            

            // This checks whether another position on the same console and layer already holds the
            // same unit, area and channel.
            Func<ConsoleIDType, int, UnitIDType, ChannelAreaInfo, bool> dlgHaveTheSameAssignInThisLayer = (nConsoleID, nPosition, nTargetUnitID, cai) =>
            {

                // 存在しないセルの場合は重複に当たらない
                if (cai.ChArea == CHAREA.None)
                {
                    return false;
                }

                
                // The layer is worked out from the position number, so the check covers the layer
                // the cell is on.
                int layer = DataConst.GetConsoleLayerNo(nPosition);

                // This uses the two-argument query, which matches on console and layer only, and
                // then compares unit, area and channel by hand.
                ConsoleChAssignDataModel[] findedAssignDatamodels = QueryConsoleChAssignDataModel(nConsoleID, (FaderLayer)layer);

                foreach (ConsoleChAssignDataModel m in findedAssignDatamodels)
                {
                    // 処理中のセルの座標は判定から除外
                    if (m.PosNo != nPosition)
                    {
                        if (m.UnitID == nTargetUnitID && m.ChannelArea == cai.ChArea && m.Channel == cai.Channel)
                        {
                            return true;
                        }
                    }
                }
                return false;
            };


            List<ConsoleChAssignDataModel> modelList =
                Enumerable.Range(1, 20)
                    .Select(i =>
                    {
                        // Positions run on across layers; for example, with a layer value of 2, i
                        // = 1..20 gives positions 21..40.
                        int pos = i + 20 * ((int)nLoadLayerNo - 1);
                        ConsoleChAssignDataModel unit = new ConsoleChAssignDataModel(nLoadConsoleID, pos,
                                        dlgGetNonAssignedMinimumChannelInThisLayer,
                                        dlgIsAvailableChannelAreaOnConsoleLayer,
                                        dlgHaveTheSameAssignInThisLayer
                                        );

                        return unit;
                    })
                    .ToList();
            return modelList;
        }

        #endregion 設定読み込み

        #region 検索
        /// <summary>
        /// 指定したコンソールIDとレイヤーのModelを返す
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nLayerNo"></param>
        /// <returns></returns>
        public ConsoleChAssignDataModel[] QueryConsoleChAssignDataModel(ConsoleIDType nConsoleID, FaderLayer nLayerNo, UnitIDType nTargetUnitID, CHAREA nChArea)
        {
            // Each overload scans a fresh copy of all rows, so a call is linear in the total row
            // count.
            List<ConsoleChAssignDataModel> modelList = GetConsoleChAssignDataModels();

            List<ConsoleChAssignDataModel> findedList = new List<ConsoleChAssignDataModel>();

            foreach (ConsoleChAssignDataModel m in modelList)
            {
                if (m.ConsoleID == nConsoleID &&
                    m.LayerNo == nLayerNo &&
                    m.UnitID == nTargetUnitID &&
                    m.ChannelArea == nChArea
                    )
                {
                    findedList.Add(m);
                }
            }

            return findedList.ToArray();
        }
        /// <summary>
        /// 指定したコンソールIDとレイヤーのModelを返す
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nLayerNo"></param>
        /// <returns></returns>
        public ConsoleChAssignDataModel QueryConsoleChAssignDataModel(ConsoleIDType nConsoleID, FaderLayer nLayerNo, UnitIDType nTargetUnitID, CHAREA nChArea, int nChannel)
        {
            // Returns the first row that matches all five keys, or null if no row does.
            List<ConsoleChAssignDataModel> modelList = GetConsoleChAssignDataModels();

            foreach (ConsoleChAssignDataModel m in modelList)
            {
                if (m.ConsoleID == nConsoleID &&
                    m.LayerNo == nLayerNo &&
                    m.UnitID == nTargetUnitID &&
                    m.ChannelArea == nChArea &&
                    m.Channel == nChannel)
                {
                    return m;
                }
            }

            return null;
        }
        /// <summary>
        /// 指定したコンソールIDとレイヤーのModelを返す
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nLayerNo"></param>
        /// <returns></returns>
        public ConsoleChAssignDataModel[] QueryConsoleChAssignDataModel(ConsoleIDType nConsoleID, FaderLayer nLayerNo)
        {
            List<ConsoleChAssignDataModel> modelList = GetConsoleChAssignDataModels();

            List<ConsoleChAssignDataModel> findedList = new List<ConsoleChAssignDataModel>();

            foreach (ConsoleChAssignDataModel m in modelList)
            {
                if (m.ConsoleID == nConsoleID &&
                    m.LayerNo == nLayerNo)
                {
                    findedList.Add(m);
                }
            }

            return findedList.ToArray();
        }

        #endregion 検索

        /// <summary>
        /// 指定したチャンネルエリアと指定したレイヤーで赤鉛筆の無い最小のチャンネル番号を返す
        /// </summary>
        /// <param name="nModulePosition"></param>
        /// <param name="nTargetUnitID"></param>
        /// <param name="nChArea"></param>
        /// <returns></returns>
        private int GetNonAssignedMinimumChannelInThisLayer(AbsoluteModulePosition nModulePosition, UnitIDType nTargetUnitID, CHAREA nChArea)
        {
            // An area of None has no channels, so 0 is returned as the no-free-channel result.
            if (nChArea == CHAREA.None)
            {
                return 0;
            }

            int channelNum = 0;

            ConsoleIDType conID = nModulePosition.ConsoleID;
            FaderLayer layerNo = nModulePosition.LayerNo;
            int nPos = nModulePosition.PosNo;

            // The channel count comes from the target unit's database, and the array below has one
            // flag per channel, with channel n at index n-1.
            channelNum = MELDARIA.LANVEMEX.Data.DataConfig.GetDB(nTargetUnitID).GetChannelNum(nChArea);


            bool[] arrChAssign = new bool[channelNum];

            // Only rows on the same console and layer are examined; the unit, area and position
            // checks below narrow these to other cells that compete for the same channels.
            ConsoleChAssignDataModel[] serchDataModels = this.QueryConsoleChAssignDataModel(conID, layerNo);
            foreach (ConsoleChAssignDataModel serchDataModel in serchDataModels)
            {
                if (serchDataModel.UnitID == nTargetUnitID)
                {
                    if (serchDataModel.ChannelArea == nChArea)
                    {
                        if (serchDataModel.PosNo != nPos)
                        {
                            // 0は割り当てなしなので除外
                            if (serchDataModel.Channel != 0)
                            {
                                // Channels above the area's count are skipped so they cannot index
                                // past the array.
                                if (serchDataModel.Channel <= channelNum)
                                {
                                    arrChAssign[serchDataModel.Channel - 1] = true;
                                }
                            }
                        }
                    }
                }
            }

            // 未割り当てのチャンネルの内最小の物を返す
            int i = 0;
            // Returns the first unset flag as a 1-based number; for example, with 4 channels where
            // 1 and 2 are held by other positions, the flags are [true, true, false, false] and 3
            // is returned. With a channel count of 0 the loop does not run and 0 is returned.
            foreach(bool isAssigned in arrChAssign)
            {
                i++;
                if (isAssigned == false)
                {
                    return i;
                }
            }
            // 空いているチャンネルが見つからない
            return 0;
        }

        #region 適用

        /// <summary>
        /// 現在の設定をアプリケーション変数へ反映させる
        /// </summary>
        /// <returns></returns>
        public bool Apply()
        {
            // Rows are applied in stored order, and the result is true whatever the rows do.
            foreach (ConsoleChAssignDataModel m in _ccaAllDataModels)
            {
                m.Apply();
            }
            return true;
        }

        #endregion 適用

    }
}
