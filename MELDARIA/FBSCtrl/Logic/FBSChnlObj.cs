/*
 * Builds an FBS channel on the shared EQ channel type. QueryFBSData reads the RIDs of DBFBS rows
 * whose CH is the channel and whose BOXNO is BUS_FBS, and each RID becomes one FBSPointObj added
 * to the channel. CreateFBSChnlObj does this for a new channel, and Recreate repeats the query and
 * the point creation on an existing one.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl.Logic
{
    /// <summary>
    /// FBS CH 설정 모듈 클래스
    /// </summary>
    public class FBSChnlObj : EQChnlObj
    {
        /// <summary>
        /// FBS CH 객체 생성
        /// </summary>
        public static FBSChnlObj CreateFBSChnlObj(UnitIDType nUnitID, int nChannel)
        {
            int[] arrRID = QueryFBSData(nUnitID, DataParam.TableName.DBFBS, nChannel);
            // With no matching rows no channel is built, and the caller gets null rather than an
            // empty channel.
            if (arrRID == null || arrRID.Length == 0) return null;

            FBSChnlObj objFBSChnl = new FBSChnlObj(nUnitID, nChannel);
            foreach (int nRID in arrRID)
            {
                objFBSChnl.CreateEQPoint(nUnitID, nRID);
            }
            return objFBSChnl;
        }

        #region Private Constructor

        /// <summary>
        /// Fixes the area to AudioBus and the box to BUS_FBS, the same box value that QueryFBSData
        /// filters on.
        /// </summary>
        protected FBSChnlObj(UnitIDType nUnitID, int nChannel)
            : base(nUnitID, CHAREA.AudioBus, nChannel, BOXTYPE.BUS_FBS)
        {
        }

        #endregion

        #region Static Method
        protected static int[] QueryFBSData(UnitIDType nUnitID, DataParam.TableName nTableType, int nChannel)
        {
            Dictionary<string, object> objDbParamWhere = new Dictionary<string, object>();
            objDbParamWhere["CH"] = nChannel;
            objDbParamWhere["BOXNO"] = BOXTYPE.BUS_FBS;
            string sTableName = nTableType.ToString();
            return DataParam.GetDB(nUnitID).GetInt32Value(sTableName, "RID", objDbParamWhere);
        }

        public override void Recreate(UnitIDType nUnitID)
        {
            // The closed flag is cleared before the query, so it is reset even when no rows are
            // found and the method returns early.
            m_bClosed = false;
            int[] arrRID = QueryFBSData(nUnitID, DataParam.TableName.DBFBS, this.Channel);
            if (arrRID == null || arrRID.Length == 0) return;


            foreach (int nRID in arrRID)
            {
                this.CreateEQPoint(nUnitID, nRID);
            }
        }

        /// <summary>
        /// FBS 포인트 객체 생성
        /// </summary>
        protected override EQPointObj CreateEQPoint(UnitIDType nUnitID, int nRID)
        {
            FBSPointObj objEQPoint = new FBSPointObj(nUnitID, nRID);
            // Each point's dispose and coefficient events are wired to the channel's handlers
            // before the point is added.
            objEQPoint.DataDisposed += new EventHandler(eqPoint_DataDisposed);
            objEQPoint.AddCoef += new EventHandler(eqPoint_AddCoef);
            objEQPoint.SubCoef += new EventHandler(eqPoint_SubCoef);
            AddEQPoint(objEQPoint);
            return objEQPoint;
        }
        #endregion

    }
}
