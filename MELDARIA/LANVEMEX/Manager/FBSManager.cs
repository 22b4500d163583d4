/*
 * Connects one FBS channel, always in the Input area, to its views through three shared
 * collections: channel, mode and control objects. The constructor stores the channel number and
 * the collections, and the properties look each object up again on every read. When a box button
 * loads, ViewLoaded binds the channel and mode objects to it. It then copies the channel number
 * onto the control object before binding that as well, because the control object is fetched
 * without any channel key. CreateBoxButton wires Loaded and Unloaded, and Detach releases all
 * three collections.
 */
using System;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;
using MELDARIA.FBSCtrl.Logic;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// このクラスは FBS の Manager です。
    /// </summary>
    public class FBSManager : WindowManagerBase, IWindowManager 
        ,IBoxButtonWindowManager
    {
        //--------------------------------------------------------------------------------
        #region メンバ変数定義
        /// <summary>FBSオブジェクトチャンネルリスト</summary>
        private FBSChnlObjCollection m_lstFBSChnlData = null;
        /// <summary>FBSオブジェクトモードリスト</summary>
        private FBSModeObjCollection m_lstFBSModeData = null;
        /// <summary>FBSオブジェクトコントロール</summary>
        private FBSControlObjCollection m_lstFBSControlData = null;
       
        /// <summary>衰退測定バー自動実行クラス</summary>
        private MELDARIA.EQCtrl.GraphMinMax m_grpMinMax = null;

        #endregion
        //--------------------------------------------------------------------------------
        #region コンストラクタ
       /// <summary>
       /// このクラスのインスタンスを初期化します。
       /// </summary>
        /// <param name="nChannel">チャンネル</param>
        /// <param name="lstFBSChnlObj">FBSCHオブジェクトのリスト</param>
        /// <param name="lstFBSModeObj">FBSモードオブジェクトのリスト</param>
        /// <param name="lstFBSControlObj">FBSコントロールオブジェクトのリスト</param>
       public FBSManager(
            int nChannel,
            FBSChnlObjCollection lstFBSChnlObj, FBSModeObjCollection lstFBSModeObj, FBSControlObjCollection lstFBSControlObj)
        {
            try
            {
                // There is no area parameter, so every FBS manager reports the Input area.
                this.ChArea = CHAREA.Input;
                this.Channel = nChannel;
                m_lstFBSChnlData = lstFBSChnlObj;
                m_lstFBSModeData = lstFBSModeObj;
                m_lstFBSControlData = lstFBSControlObj;
                m_grpMinMax = new MELDARIA.EQCtrl.GraphMinMax();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }


        #endregion
        //--------------------------------------------------------------------------------
        #region プロパティ定義
        /// <summary>
        /// チャンネル領域を取得または設定します。
        /// </summary>
        public CHAREA ChArea { get; private set; }

        /// <summary>
        /// チャンネルを取得または設定します。
        /// </summary>
        public int Channel { get; private set; }

        /// <summary>
        /// FBSオブジェクトを取得します。
        /// </summary>
        public FBSChnlObj FBSChnlObject
        {
            get
            {
                // The channel and mode lookups use the channel number alone; ChArea is not passed.
                return m_lstFBSChnlData.QueryFBSChnlObj(this.Channel);
            }
        }

        /// <summary>
        /// FBSModeオブジェクトを取得します。
        /// </summary>
        public FBSModeObj FBSModeObject
        {
            get
            {
                return m_lstFBSModeData.QueryFBSModeObj(this.Channel);
            }
        }
        /// <summary>
        /// FBSControlオブジェクトを取得します。
        /// </summary>
        public FBSControlObj FBSControlObject
        {
            get
            {
                // The control object is queried with no argument, so it does not depend on this
                // manager's channel until ViewLoaded sets it.
                return m_lstFBSControlData.QueryFBSControlObj();
            }
        }

        public string BoxName
        {
            get
            {
                // Each of the three values repeats the channel lookup; with EQPointNum 2 and
                // channel 5, the result is "FBS 2 (<area text> 5)".
                return string.Format("FBS {0} ({1} {2})"
                                     , this.FBSChnlObject.EQPointNum
                                     , DataConst.GetChannelTypeString(this.FBSChnlObject.ChArea)
                                     , this.FBSChnlObject.Channel);
            }
        }
        #endregion
        //--------------------------------------------------------------------------------

        /// <summary>
        /// View がロードされた時に発生するイベントのハンドラです。
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">イベント引数</param>
        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var fw = e.OriginalSource as FrameworkElement;

                if (fw != null)
                {
                    // The min/max helper is bound first, followed by the channel and mode objects,
                    // each against the same loaded element.
                    m_grpMinMax.SearchBindTarget(fw);

                    MELDARIA.FBSCtrl.Logic.BindFBSChnlObject.Bind(this.FBSChnlObject, fw);
                    MELDARIA.FBSCtrl.Logic.BindFBSModeObject.Bind(this.FBSModeObject, fw);

                    // This must come before the control bind below, so the control object carries
                    // this channel when it is bound; for channel 5, Channel becomes 5 first.
                    this.FBSControlObject.Channel = this.FBSChnlObject.Channel;
                    MELDARIA.FBSCtrl.Logic.BindFBSControlObject.Bind(this.FBSControlObject, fw);
                }
            }
            catch (Exception ex) { LoggingHelper.ErrorLog(ex); }
        }


        /// <summary>
        /// オブジェクトの関連付けを解除します。
        /// </summary>
        public void Detach()
        {
            // Each collection is checked and cleared on its own, so one that is already null does
            // not stop the others from being released.
            if (m_lstFBSChnlData != null)
            {
                m_lstFBSChnlData.Detach();
                m_lstFBSChnlData = null;
            }
            if (m_lstFBSModeData != null)
            {
                m_lstFBSModeData.Detach();
                m_lstFBSModeData = null;
            }
            if (m_lstFBSControlData != null)
            {
                m_lstFBSControlData.Detach();
                m_lstFBSControlData = null;
            }

            m_grpMinMax = null;
            
        }

        /// <summary>
        /// Manager から View ( = ユーザインタフェース) を作成します。
        /// </summary>
        /// <returns>作成した View</returns>
        public UserControl CreateView()
        {
            return new MELDARIA.FBSCtrl.FBSView(FBSChnlObject);
        }


        /// <summary>
        /// Flow のチャンネルボタンを作成します。
        /// </summary>
        /// <param name="nUnitID">ユニットの ID</param>
        /// <param name="cai">チャンネル情報</param>
        /// <param name="nOrder">設定順</param>
        /// <returns>作成したチャンネルボタンの View</returns>
        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            var boxButton = new FBSEQBox(nUnitID, cai, nOrder);

            boxButton.Loaded += ViewLoaded;
            // Unloaded goes to the inherited ViewUnloaded, so loading and unloading are both
            // handled for this button.
            boxButton.Unloaded += ViewUnloaded;

            return boxButton;
        }
    }
}
