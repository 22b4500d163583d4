/*
 * Represents one EQ channel, keyed by unit, channel area, channel number and box type, holding a
 * list of EQ points loaded from the host database in EORDER order. The factory queries the point
 * RIDs, builds the channel and creates one EQPointObj per RID. Each created point is subscribed to
 * DataDisposed, AddCoef and SubCoef, so the channel can raise WatingDispose and add or subtract
 * that point's coefficients in the shared FqQuals. Recalc rebuilds FqQuals from every point. Close
 * unsubscribes and disposes the points, and Recreate reopens the channel by loading points for two
 * box types. Many virtual members return neutral defaults for subclasses to override.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// EQチャネルオブジェクト
    /// </summary>
    public class EQChnlObj
    {
        // プロパティ
        public EQPointObj ActivePoint { get; set; }
        /// <summary>
        /// Goes through the virtual GetEQPointNum, so a subclass can report a count other than the
        /// list size.
        /// </summary>
        public int EQPointNum { get { return GetEQPointNum(); } }
        public List<EQPointObj> EQPointList { get; private set; }
        /// <summary>
        /// Receives each point's coefficients through its Add and Sub methods. Close replaces it
        /// with a new empty instance instead of setting it to null.
        /// </summary>
        public FqQuals FqQuals { get; set; }

        // 必須情報（プロトタイピング時はコレクション初期化前に必須）
        public UnitIDType UnitID { get; private set; }
        public CHAREA ChArea { get; private set; }
        public int Channel { get; private set; }
        /// <summary>
        /// Set by Recreate when a box has rows, and reset to 0 by Close. With 0, the five-argument
        /// QueryEQData returns an empty array, so no points can be loaded.
        /// </summary>
        public BOXTYPE BoxType { get; set; }

        /// <summary>
        /// I/Oボードのデフォルト設定が完了していないことを表す
        /// </summary>
        public bool WatingDispose { get; set; }

        /// <summary>
        /// true：クローズされています
        /// </summary>
        protected bool m_bClosed;

        #region ---- Constructor/Disposor ----

        /// <summary>
        /// Returns null instead of an empty channel when no RIDs are found, including when nBoxType
        /// is 0. Points are created in ascending EORDER, and the base AddEQPoint recalculates each
        /// one as it is added.
        /// </summary>
        public static EQChnlObj CreateEQChnlObj(UnitIDType nUnitID, CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            int[] arrEqPointRID = EQChnlObj.QueryEQData(nUnitID, DataParam.TableName.DBEQ, nChArea, nChannel, nBoxType);

            if (arrEqPointRID == null || arrEqPointRID.Length == 0)
            {
                return null;
            }

            EQChnlObj eqChnlObj = new EQChnlObj(nUnitID, nChArea, nChannel, nBoxType);

            foreach (int RID in arrEqPointRID)
            {
                eqChnlObj.CreateEQPoint(nUnitID, RID);
            }

            return eqChnlObj;
        }


        /// <summary>
        /// The new channel takes its identity from the first argument only. It lists the same
        /// EQPointObj instances, first channel's then second's, and calls their Recalc again
        /// through AddEQPoint. It subscribes to none of their events, so their AddCoef and SubCoef
        /// do not reach its FqQuals.
        /// </summary>
        public static EQChnlObj CombineEQChnlObj(EQChnlObj eqChnlObj1, EQChnlObj eqChnlObj2)
        {
            EQChnlObj obj = new EQChnlObj(eqChnlObj1.UnitID, eqChnlObj1.ChArea, eqChnlObj1.Channel, eqChnlObj1.BoxType);

            foreach (EQPointObj ep in eqChnlObj1.EQPointList)
            {
                obj.AddEQPoint(ep);
            }

            foreach (EQPointObj ep in eqChnlObj2.EQPointList)
            {
                obj.AddEQPoint(ep);
            }

            return obj;
        }

        protected EQChnlObj(UnitIDType nUnitID, CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            // Any exception raised while setting up is logged before being rethrown.
            try
            {
                UnitID = nUnitID;
                ChArea = nChArea;
                Channel = nChannel;
                BoxType = nBoxType;

                FqQuals = new FqQuals();
                EQPointList = new List<EQPointObj>();
            }
            catch(Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// デバイス検索用のコンストラクタ
        /// </summary>
        /// <param name="nChArea"></param>
        /// <param name="nChannel"></param>
        protected EQChnlObj(CHAREA nChArea, int nChannel)
        {
            // UnitID keeps its default value here, and BoxType is 0, so a box-filtered query on
            // this object returns nothing until BoxType is set.
            try 
            {
                ChArea = nChArea;
                Channel = nChannel;
                BoxType = 0;

                FqQuals = new FqQuals();
                EQPointList = new List<EQPointObj>();
            }
            catch(Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~EQChnlObj()
        {
            // The finalizer goes through Close; the m_bClosed flag keeps a second call from
            // disposing the points again.
            this.Close();
        }

        public virtual void Close()
        {
            // Only the first call after construction or Recreate does any work. Handlers are
            // detached before each point is disposed, so a disposed point can no longer call back
            // into this channel. FqQuals is replaced without a change notification.
            if (!m_bClosed)
            {
                this.WatingDispose = false;

                foreach (EQPointObj point in this.EQPointList)
                {
                    point.DataDisposed -= new EventHandler(eqPoint_DataDisposed);
                    point.AddCoef -= new EventHandler(eqPoint_AddCoef);     // Add
                    point.SubCoef -= new EventHandler(eqPoint_SubCoef);     // Sub
                    point.Dispose();
                }
                this.EQPointList.Clear();
                this.ActivePoint = null;
                this.FqQuals = new FqQuals();
                this.BoxType = 0;

                this.m_bClosed = true;
            }
        }

        #endregion


        #region ---- Virtual Methods ----

        /// <summary>
        /// ソートされたEQPointTableの情報を配列で返却します
        /// </summary>
        /// <param name="sTableName"></param>
        /// <returns></returns>
        protected static int[] SortByEOrder(string sTableName, DataTable dtSource)
        {
            // Rows with a negative EORDER are dropped and the rest are sorted ascending. For
            // example, EORDER 2, -1, 0 on RIDs 10, 11, 12 gives [12, 10].
            string sSearch = "EORDER >= 0";
            string sSort = "EORDER ASC";

            DataRow[] dbRows = dtSource.Select(sSearch, sSort);

            List<int> listRID = new List<int>();
            foreach (DataRow dpRow in dbRows)
            {
                listRID.Add(Convert.ToInt32(dpRow["RID"]));
            }

            return listRID.ToArray();
        }

        /// <summary>
        /// HostPCのDBから、このEQControlerが利用するＩＤを取得する
        /// </summary>
        protected static int[] QueryEQData(UnitIDType nUnitID, DataParam.TableName nTableType, int nChannel, BOXTYPE nBoxType)
        {
            // This overload filters on CH and BOXNO but not CHAREA. Tables other than DBEQ return
            // RIDs straight from GetInt32Value, without the EORDER sorting below.
            Dictionary<string, object> dicEqualValue = new Dictionary<string, object>();
            dicEqualValue["CH"] = nChannel;
            dicEqualValue["BOXNO"] = nBoxType;

            if (nTableType != DataParam.TableName.DBEQ)
            {
                return DataParam.GetDB(nUnitID).GetInt32Value(nTableType.ToString(), "RID", dicEqualValue);
            }

            Dictionary<string, object> dicOrValue = new Dictionary<string, object>();
            dicOrValue["EORDER"] = -1;

            DataTable dtSource = DataParam.GetDB(nUnitID).GetSelectedValues(nTableType.ToString(), dicOrValue, dicEqualValue);

            return SortByEOrder(nTableType.ToString(), dtSource);
        }


        /// <summary>
        /// HostPCのDBから、このEQControlerが利用するＩＤを取得する
        /// </summary>
        protected static int[] QueryEQData(UnitIDType nUnitID, DataParam.TableName nTableType, CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            // BOXが決定しないと、一覧が決まらない
            if (nBoxType == 0)
            {
                return new int[] { };
            }

            // Unlike the four-argument overload, this one also filters on CHAREA, and it sorts by
            // EORDER for every table type.
            Dictionary<string, object> dicEqualValue = new Dictionary<string, object>();
            dicEqualValue["CHAREA"] = nChArea;
            dicEqualValue["CH"] = nChannel;
            dicEqualValue["BOXNO"] = nBoxType;

            Dictionary<string, object> dicOrValue = new Dictionary<string, object>();
            dicOrValue["EORDER"] = -1;

            DataTable dtSource = DataParam.GetDB(nUnitID).GetSelectedValues(nTableType.ToString(), dicOrValue, dicEqualValue);

            return SortByEOrder(nTableType.ToString(), dtSource);
        }


        /// <summary>
        /// Linear search that returns the first point with a matching RID, or null; it gives the
        /// same result as GetEQPointFromRID.
        /// </summary>
        public EQPointObj QueryEQPointObj(int nRID)
        {
            foreach (EQPointObj eqPoint in this.EQPointList)
            {
                if (eqPoint.RID == nRID)
                {
                    return eqPoint;
                }
            }

            return null;
        }



        /// <summary>
        /// 再作成
        /// IOEQTlbとEQPointを再作成し、すべてのEQPointにパラメータを反映させます。
        /// </summary>
        public virtual void Recreate(UnitIDType nUnitID)
        {
            // Clears the closed flag so that a later Close disposes the points created here.
            // Existing points are not removed, so calling this on an open channel appends to the
            // current list.
            this.m_bClosed = false;

            // Loads DBEQ RIDs by channel and box without CHAREA. When the box has rows, BoxType is
            // set to it and its points are appended.
            Action<BOXTYPE> dlgCreateEQPoint = (nBoxType) =>
            {
                int[] arrEqPointRID = EQChnlObj.QueryEQData(nUnitID, DataParam.TableName.DBEQ, this.Channel, nBoxType);

                if (arrEqPointRID != null && arrEqPointRID.Length > 0)
                {
                    this.BoxType = nBoxType;
                    foreach (int RID in arrEqPointRID)
                    {
                        this.CreateEQPoint(nUnitID,RID);
                    }
                }
            };

            // IN_FILTER is tried first and NCM_FILTER second. If both have rows, the points of
            // both are kept and BoxType ends as NCM_FILTER.
            dlgCreateEQPoint.Invoke(BOXTYPE.IN_FILTER); 
            dlgCreateEQPoint.Invoke(BOXTYPE.NCM_FILTER); // DBFlex防止によりMainのEQ定義
        }


        /// <summary>
        /// EQパラメータの再計算
        /// </summary>
        public virtual void Recalc()
        {
            // Clears the sums and adds every point back, then raises one notification. With
            // FqQuals null, nothing is recalculated.
            if (this.FqQuals != null)
            {
                this.FqQuals.Clear();

                foreach (EQPointObj point in this.EQPointList)
                {
                    point.ApplyCoef(this.FqQuals.Add);
                }

                this.FqQuals.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// EQPointオブジェクトを生成し、EQChnlObjオブジェクトのコレクションに追加
        /// </summary>
        /// <param name="nUnitID"></param>
        /// <param name="nRID"></param>
        /// <returns></returns>
        protected virtual EQPointObj CreateEQPoint(UnitIDType nUnitID,int nRID)
        {
            // Handlers are attached before AddEQPoint, so they are already in place when
            // AddEQPoint calls the point's Recalc.
            EQPointObj eqPoint = new EQPointObj(nUnitID, nRID);
            eqPoint.DataDisposed += new EventHandler(eqPoint_DataDisposed);
            eqPoint.AddCoef += new EventHandler(eqPoint_AddCoef);       // Add
            eqPoint.SubCoef += new EventHandler(eqPoint_SubCoef);       // Sub

            this.AddEQPoint(eqPoint);

            return eqPoint;
        }

        protected void eqPoint_DataDisposed(object sender, EventArgs e)
        {
            // Any single point reporting disposal sets the flag; only Close clears it.
            this.WatingDispose = true;
        }

        protected void eqPoint_AddCoef(object sender, EventArgs e)
        {
            // The 'as' cast yields null for a sender that is not an EQPointObj, and AddCoef then
            // does nothing; SubCoef below behaves the same way.
            this.AddCoef(sender as EQPointObj);
        }

        protected void eqPoint_SubCoef(object sender, EventArgs e)
        {
            this.SubCoef(sender as EQPointObj);
        }

        public virtual void ClearFqQuals()
        {
            // Empties the sums without touching the points; Recalc rebuilds them.
            if (this.FqQuals != null)
            {
                this.FqQuals.Clear();
                this.FqQuals.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// 使用中EQポイント数取得
        /// </summary>
        /// <returns></returns>
        public virtual int GetWorkingEQPointNum()
        {
            // Counts only points whose IsWorking is true, unlike EQPointNum, which counts them
            // all.
            int nNum = 0;

            foreach (EQPointObj eqPoint in this.EQPointList)
            {
                if (eqPoint.IsWorking())
                {
                    nNum++;
                }
            }

            return nNum;
        }

        /// <summary>
        /// 指定したIndexのEQPointを取得する
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public virtual EQPointObj GetEQPoint(int nIndex)
        {
            // The List indexer throws ArgumentOutOfRangeException for an index outside 0 to Count
            // - 1.
            return this.EQPointList[nIndex];
        }

        public virtual EQPointObj GetEQPointFromRID(int nRID)
        {
            foreach (EQPointObj eqPoint in this.EQPointList)
            {
                if (eqPoint.RID == nRID)
                {
                    return eqPoint;
                }
            }

            return null;
        }

        public virtual void SetMinMaxFreq()
        {

        }

        /// <summary>
        /// The base class ignores bOnLine and returns a new FREQGAIN.
        /// </summary>
        public virtual FREQGAIN GetCenterFreqGain(bool bOnLine)
        {
            return new FREQGAIN();
        }

        public virtual void AddCoef(EQPointObj eqPoint)
        {
            // Adds one point's coefficients to the sums and notifies listeners, without clearing
            // what the other points contributed.
            if (eqPoint != null && this.FqQuals != null)
            {
                eqPoint.ApplyCoef(this.FqQuals.Add);
                this.FqQuals.NotifyPropertyChanged();
            }
        }

        public virtual void SubCoef(EQPointObj eqPoint)
        {
            if (eqPoint != null && this.FqQuals != null)
            {
                // Unlike AddCoef, no change notification is raised after subtracting.
                eqPoint.ApplyCoef(this.FqQuals.Sub);
            }
        }

        public virtual void RecalcCoef()
        {
            // Recomputes each point through its own Recalc; FqQuals is neither cleared nor
            // notified here.
            foreach (EQPointObj eqPoint in this.EQPointList)
            {
                eqPoint.Recalc();
            }
        }

        public virtual bool IsEnableImport()
        {
            // Import is unsupported in the base class: these checks return false and
            // ReleaseImportFile does nothing.
            return false;
        }

        public virtual bool HasImportFile()
        {
            return false;
        }

        public virtual bool ImportFile(string sFileName)
        {
            return false;
        }

        public virtual void ReleaseImportFile()
        {
        }

        public virtual void UpdateCalibration(double dLevel, double dTime)
        {
        }

        public virtual bool IsTotalChnl()
        {
            return false;
        }

        public virtual int GetUnusedPointRID()
        {
            // -1 means that no RID is available; the base class returns it for both lookups.
            return -1;
        }

        public virtual int GetUsedPointRID(double dFreq)
        {
            return -1;
        }

        public virtual int GetEnabledRIDNum()
        {
            return GetEQPointNum();
        }

        #endregion


        #region ---- Protected Methods ----

        public virtual bool AddEQPoint(EQPointObj eqPoint)
        {
            // Does not check for duplicates, so adding the same point twice lists it twice and
            // Recalc then adds its coefficients twice. The base version always returns true.
            this.EQPointList.Add(eqPoint);
            eqPoint.Recalc();

            return true;
        }

        public virtual void OnSetGroupingNo()
        {

        }


        protected virtual int GetEQPointNum()
        {
            return this.EQPointList.Count;
        }

        #endregion
    }
}
