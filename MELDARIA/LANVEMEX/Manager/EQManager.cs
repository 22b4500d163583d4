/*
 * Connects one EQ channel, picked by channel area and channel number, to the views that show it.
 * The constructor stores that key and the shared channel collection and creates one GraphMinMax
 * helper; the channel object is looked up again from the collection each time it is read.
 * CreateView builds the EQ editor, and CreateBoxButton builds a flow box button whose Loaded event
 * runs ViewLoaded. ViewLoaded hooks the min/max helper, the active EQ object and the channel
 * bindings onto the element that loaded. Detach is meant to come last, because it clears the
 * collection that every channel lookup reads.
 */
using System;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// このクラスは EQ の Manager です。
    /// </summary>
    public class EQManager : WindowManagerBase, IWindowManager 
        ,IBoxButtonWindowManager
    {
        //--------------------------------------------------------------------------------
        #region メンバ変数定義

        /// <summary>EQオブジェクトチャンネルリスト</summary>
        private EQChnlObjCollection m_lstEQChnlData = null;
        /// <summary>衰退測定バー自動実行クラス</summary>
        private MELDARIA.EQCtrl.GraphMinMax m_grpMinMax = null;
        /// <summary>Active EQ コントロール</summary>
        private MELDARIA.EQCtrl.Logic.ActiveEQObject m_objActive = null;


        #endregion
        //--------------------------------------------------------------------------------
        #region コンストラクタ
        /// <summary>
       /// このクラスのインスタンスを初期化します。
       /// </summary>
       /// <param name="nChArea">チャンネル領域</param>
       /// <param name="nChannel">チャンネル</param>
        /// <param name="lstEQChnlObj">EQオブジェクトチャンネルリスト</param>
        public EQManager(
            CHAREA nChArea, int nChannel,
            EQChnlObjCollection lstEQChnlObj)
        {
            try
            {
                this.ChArea = nChArea;
                this.Channel = nChannel;
                m_lstEQChnlData = lstEQChnlObj;
                // One GraphMinMax is created per manager and reused for every element that later
                // loads.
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
        /// EQChnlオブジェクトを取得します。
        /// </summary>
        public EQChnlObj EQChnlObject
        {
            get
            {
                // The object is not cached, so callers always get whatever the collection
                // currently holds for this area and channel.
                return m_lstEQChnlData.QueryEQChnlObj(this.ChArea, this.Channel);
            }
        }

        public string BoxName
        {
            get
            {
                // The area and channel shown are read from the channel object rather than from
                // this manager's properties; with EQPointNum 8 and channel 3, the text reads
                // "Filter 8 (<area text> 3)".
                return string.Format("Filter {0} ({1} {2})"
                                     , EQChnlObject.EQPointNum
                                     , DataConst.GetChannelTypeString(EQChnlObject.ChArea)
                                     , EQChnlObject.Channel);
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
                // Only the element that raised Loaded is used; a source that is not a
                // FrameworkElement is ignored.
                var fw = e.OriginalSource as FrameworkElement;

                if (fw != null)
                {
                    m_grpMinMax.SearchBindTarget(fw);

                    // The first load creates the ActiveEQObject around that element, and later
                    // loads rebind the same instance to the new element instead of creating
                    // another one.
                    if (m_objActive == null)
                    {
                        m_objActive = new MELDARIA.EQCtrl.Logic.ActiveEQObject(fw);
                    }
                    else
                    {
                        m_objActive.SearchBindTarget(fw);
                    }

                    // Binding runs on every load, so each newly loaded element receives the
                    // channel object current at that moment.
                    MELDARIA.EQCtrl.Logic.BindEQChnlObject.Bind(this.EQChnlObject, fw);
                }
            }
            catch (Exception ex) { LoggingHelper.ErrorLog(ex); }
        }

        /// <summary>
        /// オブジェクトの関連付けを解除します。
        /// </summary>
        public void Detach()
        {
            // The null check lets Detach run more than once; a second call only clears the
            // helpers.
            if (m_lstEQChnlData != null)
            {
                m_lstEQChnlData.Detach();
                m_lstEQChnlData = null;
            }
            m_grpMinMax = null;
            m_objActive = null;
        }

        /// <summary>
        /// Manager から View ( = ユーザインタフェース) を作成します。
        /// </summary>
        /// <returns>作成した View</returns>
        public UserControl CreateView()
        {
            return new MELDARIA.EQCtrl.EQView(EQChnlObject);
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
            var boxButton = new EQBox(nUnitID, this.EQChnlObject.BoxType, cai, nOrder);

            // Only Loaded is hooked here, so the button's bindings are set up each time it loads.
            boxButton.Loaded += ViewLoaded;

            return boxButton;
        }
    }
}
