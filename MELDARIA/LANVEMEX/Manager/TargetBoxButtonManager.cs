/*
 * Tracks which box button is the selected target and which one owns the contents now shown. It
 * keeps one set for each of the Input, Bus and Output flow panels and a separate set for meter
 * boxes. Each set has a Now slot, the latest selection, and a Pre slot, the button whose contents
 * were last built. ChangeSelectedBoxButton writes Now and switches the active highlight.
 * ChangeContentsItem asks a delegate to build contents, copies Now into Pre and refreshes the
 * highlight. Stereo partners are found through a delegate and treated as one target, and static
 * helpers classify box types by membership in fixed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MELDARIA.LANVEMEXCtrl;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.FlowView;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// 選択中のターゲットBox GroupBoxクラス
    /// </summary>
    public class TargetBoxButtonManager
    {
        #region MemberValue
        /// <summary>
        /// 表示中のFlowPanelに応じたTargetBoxのBoxButtonを格納する
        /// </summary>
        private Dictionary<FlowPanelType, Dictionary<TargetBoxType, BoxButton>> m_dicTargetBoxButton;
        /// <summary>
        /// メーター画面のターゲットBoxのBoxButtonを格納する
        /// </summary>
        private Dictionary<TargetBoxType, BoxButton> m_dicTargetMeterBoxButton;
        /// <summary>
        /// ステレオペアのBoxButtonを返すActionDelegate
        /// </summary>
        private Func<BoxButton, BoxButton> m_dlgGetStereoPairBoxButton;
        /// <summary>
        /// コンテンツを生成するActionDelegate
        /// </summary>
        private Action<ViewKind, bool> m_dlgCreateContent;
        #endregion

        #region Constructors
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dlgGetStereoPairBoxButton"></param>
        public TargetBoxButtonManager(Func<BoxButton, BoxButton> dlgGetStereoPairBoxButton,
                                      Func<FlowPanelType, bool, BoxButton> dlgGetFirstChannelBoxButton,
                                      Action<ViewKind, bool> dlgCreateContent)
        {
            try
            {
                // The stereo-pair delegate is kept for every later highlight change. The
                // first-channel delegate is used only during setup and is not stored.
                m_dlgGetStereoPairBoxButton = dlgGetStereoPairBoxButton;
                m_dlgCreateContent = dlgCreateContent;

                m_dicTargetBoxButton = null;

                // Setup fills both dictionaries before the constructor returns, so the getters and
                // setters index them without checking the outer dictionary for null.
                SetupTargetBoxButtonDictionary(dlgGetFirstChannelBoxButton);
            }
            catch (Exception eErr)
            {
                LoggingHelper.ErrorLog(eErr);
                throw eErr;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// 現在表示しているFlowPanelのType
        /// </summary>
        public FlowPanelType ActiveFlowPanelType { get; set; }

        /// <summary>
        /// 現在設定が表示されているチャンネルエリア情報
        /// </summary>
        public ChannelAreaInfo ActiveTargetContentsChannelAreaInfo
        {
            get
            {
                // Reads the non-meter Now slot of ActiveFlowPanelType. For a matrix panel, which
                // has no entry, or for a null slot, the property returns null.
                var bb = GetTargetBoxButton(TargetBoxType.Now, false);
                if (bb != null)
                {
                    return ChannelAreaInfo.GetChannelAreaInfo(bb.ChArea, bb.Channel);
                }
                return null;
            }
        }

        /// <summary>
        /// 現在表示されているレベルエリア情報
        /// </summary>
        public LevelAreaInfo ActiveTargetMeterLevelAreaInfo
        {
            get
            {
                // The meter dictionary always holds a Now key, but the stored button can be
                // null if the first-channel delegate returned null.
                var bb = m_dicTargetMeterBoxButton[TargetBoxType.Now];
                if (bb != null)
                {
                    // Only a MeterBox yields level area info. Any other BoxButton stored in the
                    // meter slot makes the property return null.
                    var meterbb = bb as MeterBox;
                    if (meterbb != null)
                    {
                        // The level area comes from the button's ChArea and BoxType through
                        // DataConst.GetRelationLevelArea, and is looked up together with
                        // bb.Channel.
                        return LevelAreaInfo.GetLevelAreaInfo(DataConst.GetRelationLevelArea(bb.ChArea, bb.BoxType), bb.Channel);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 現在表示しているFlowPanelTypeがマトリクスかどうか
        /// </summary>
        public bool IsActiveFlowPanelTypeMatrix
        {
            get
            {
                // Only the two matrix types count. Neither has an entry in the target dictionary,
                // so non-meter target lookups return null while this is true.
                if (ActiveFlowPanelType == FlowPanelType.InputMatrix)
                {
                    return true;
                }
                if (ActiveFlowPanelType == FlowPanelType.OutputMatrix)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 設定画面で現在有効になっているコンテンツ
        /// </summary>
        public ContentsType ActiveContentsType { get; set; }
        /// <summary>
        /// レベルモニター画面で現在有効になっているコンテンツ
        /// </summary>
        public ContentsType ActiveLevelMonitorContentsType { get; set; }

        #endregion

        /// <summary>
        /// 各Typeに該当するBoxButtonをセットアップする
        /// </summary>
        /// <param name="dlgGetFirstChannelBoxButton"></param>
        private void SetupTargetBoxButtonDictionary(Func<FlowPanelType, bool, BoxButton> dlgGetFirstChannelBoxButton)
        {
            #region 各 フローパネルTypeに対するターゲットBoxのディクショナリを作成する
            // Only Input, Bus and Output get entries; for any other
            // ActiveFlowPanelType, such as a matrix type, the getter returns null and the setter
            // does nothing.
            m_dicTargetBoxButton = new Dictionary<FlowPanelType, Dictionary<TargetBoxType, BoxButton>>();
            m_dicTargetBoxButton[FlowPanelType.Input] = new Dictionary<TargetBoxType, BoxButton>();

            // Pre and Now start as new placeholder BoxButtons. Now is replaced below by each
            // panel's first channel. Pre keeps its placeholder until ChangeContentsItem first
            // stores a button, so the first comparison of Now with Pre finds them different.
            m_dicTargetBoxButton[FlowPanelType.Input][TargetBoxType.Pre] = new BoxButton();
            m_dicTargetBoxButton[FlowPanelType.Input][TargetBoxType.Now] = new BoxButton();

            m_dicTargetBoxButton[FlowPanelType.Bus] = new Dictionary<TargetBoxType, BoxButton>();
            m_dicTargetBoxButton[FlowPanelType.Bus][TargetBoxType.Pre] = new BoxButton();
            m_dicTargetBoxButton[FlowPanelType.Bus][TargetBoxType.Now] = new BoxButton();

            m_dicTargetBoxButton[FlowPanelType.Output] = new Dictionary<TargetBoxType, BoxButton>();
            m_dicTargetBoxButton[FlowPanelType.Output][TargetBoxType.Pre] = new BoxButton();
            m_dicTargetBoxButton[FlowPanelType.Output][TargetBoxType.Now] = new BoxButton();

            m_dicTargetMeterBoxButton = new Dictionary<TargetBoxType, BoxButton>();
            m_dicTargetMeterBoxButton[TargetBoxType.Pre] = new BoxButton();
            m_dicTargetMeterBoxButton[TargetBoxType.Now] = new BoxButton();

            #endregion

            // Whatever the delegate returns is stored, null included. A null Now makes
            // ChangeContentsItem do nothing and ActiveTargetContentsChannelAreaInfo return null
            // for that panel.
            m_dicTargetBoxButton[FlowPanelType.Input][TargetBoxType.Now] = dlgGetFirstChannelBoxButton(FlowPanelType.Input, false);
            m_dicTargetBoxButton[FlowPanelType.Bus][TargetBoxType.Now] = dlgGetFirstChannelBoxButton(FlowPanelType.Bus, false);
            m_dicTargetBoxButton[FlowPanelType.Output][TargetBoxType.Now] = dlgGetFirstChannelBoxButton(FlowPanelType.Output, false);
            // The meter Setting slot is filled with the first meter channel from the Input
            // panel.
            m_dicTargetMeterBoxButton[TargetBoxType.Now] = dlgGetFirstChannelBoxButton(FlowPanelType.Input, true);

        }

        /// <summary>
        /// Get current FlowPanelType of TargetBox
        /// </summary>
        /// <returns>target boxbutton clone</returns>
        /// <param name="nTargetType"></param>
        /// <param name="bMeter"></param>
        /// <returns></returns>
        public BoxButton GetTargetBoxButton(TargetBoxType nTargetType, bool bMeter)
        {
            // bMeter selects the single meter dictionary, which ignores ActiveFlowPanelType,
            // instead of the per-panel one.
            if (!bMeter)
            {
                if (m_dicTargetBoxButton.ContainsKey(ActiveFlowPanelType) &&
                    m_dicTargetBoxButton[ActiveFlowPanelType].ContainsKey(nTargetType))
                {
                    // The stored object itself is returned. Casting a reference does not copy it,
                    // so callers and the dictionary share the same button.
                    return (BoxButton)m_dicTargetBoxButton[ActiveFlowPanelType][nTargetType];
                }
            }
            else
            {
                if (m_dicTargetMeterBoxButton.ContainsKey(nTargetType))
                {
                    return (BoxButton)m_dicTargetMeterBoxButton[nTargetType];
                }
            }
            // Reached when the active panel has no entry, such as a matrix panel, or when the key
            // is absent.
            return null;
        }

        /// <summary>
        /// Set current FlowPanelType of TargetBox
        /// </summary>
        /// <param name="nTargetType"></param>
        /// <param name="button"></param>
        private void SetTargetBoxButton(TargetBoxType nTargetType, BoxButton button, bool bMeter)
        {
            if (!bMeter)
            {
                // Only existing keys are overwritten. A write while a matrix panel is active is
                // dropped without error, and no new slot is ever added.
                if (m_dicTargetBoxButton.ContainsKey(ActiveFlowPanelType) &&
                        m_dicTargetBoxButton[ActiveFlowPanelType].ContainsKey(nTargetType))
                {
                    m_dicTargetBoxButton[ActiveFlowPanelType][nTargetType] = button;
                }
            }
            else
            {
                if (m_dicTargetMeterBoxButton.ContainsKey(nTargetType))
                {
                    m_dicTargetMeterBoxButton[nTargetType] = button;
                }
            }
        }

        /// <summary>
        /// ターゲットBoxのコントローラのアクティブ化
        /// </summary>
        private void SetTargetBoxActive(bool bMeter)
        {
            // ターゲットBoxコントローラをアクティブ状態にする
            var bSettingTargetBoxButton = GetTargetBoxButton(TargetBoxType.Now, bMeter);
            // The Now slot must hold a button here, since it is used without a null check.
            bSettingTargetBoxButton.SetBoxButtonActiveExpression(true);
            if (bSettingTargetBoxButton.IsStereo)
            {
                var target = m_dlgGetStereoPairBoxButton(bSettingTargetBoxButton);
                target.SetBoxButtonActiveExpression(true);
                // For an even stereo member, the Now slot is moved to its partner. Example:
                // selecting the even member B of pair A/B lights both A and B and leaves A in Now.
                // The next ChangeContentsItem then stores A in Pre, so both members lead to one
                // target.
                if (bSettingTargetBoxButton.IsEven)
                {
                    SetTargetBoxButton(TargetBoxType.Now, (BoxButton)target, bMeter);
                }
            }

            // 既にアクティブ状態になっているコントローラをオフにする
            var bContentsTargetBoxButton = GetTargetBoxButton(TargetBoxType.Pre, bMeter);
            // The comparison uses the button read before any swap to the partner. In
            // ChangeContentsItem, Pre was just set to that same button, so nothing is switched off
            // there.
            if (bSettingTargetBoxButton != bContentsTargetBoxButton)
            {
                bContentsTargetBoxButton.SetBoxButtonActiveExpression(false);
                if (bContentsTargetBoxButton.IsStereo)
                {
                    var target = m_dlgGetStereoPairBoxButton(bContentsTargetBoxButton);
                    target.SetBoxButtonActiveExpression(false);
                }
            }
        }

        /// <summary>
        /// only Designer mode. Select new TargetBox Button
        /// </summary>
        /// <returns>if kind box is changed return true</returns>
        /// <param name="bbNewTarget"></param>
        public bool ChangeSelectedBoxButton(BoxButton bbNewTarget)
        {
            #region 新しく選択したターゲットBoxを保存する
            // Now is written even when the method later returns false, so a following
            // ChangeContentsItem sees the new selection.
            SetTargetBoxButton(TargetBoxType.Now, bbNewTarget, bbNewTarget.IsMeterBox);
            #endregion

            #region 新旧ターゲットBoxのコントローラをアクティブ化
            var bSettingBoxButton = GetTargetBoxButton(TargetBoxType.Now, bbNewTarget.IsMeterBox);
            var bContentsBoxButton = GetTargetBoxButton(TargetBoxType.Pre, bbNewTarget.IsMeterBox);
            // While a matrix panel is active, a non-meter write is dropped and both reads return
            // null. The comparison is then false and the method returns false.
            if (bSettingBoxButton != bContentsBoxButton)
            {
                // Selecting the stereo partner of the button whose contents are shown counts as no
                // change: the highlight is not updated and false is returned.
                if (!IsStereoPairBoxButton(bSettingBoxButton, bContentsBoxButton))
                {
                    SetTargetBoxActive(bSettingBoxButton.IsMeterBox);
                    return true;
                }
            }
            #endregion
            return false;
        }

        /// <summary>
        /// Change contnts
        /// </summary>
        /// <param name="viewkind"></param>
        /// <param name="bReflesh"></param>
        public void ChangeContentsItem(ViewKind viewkind, bool bReflesh)
        {
            var bMeter = false;
            // Only the console level monitor uses the meter slots. Every other view kind works on
            // the active flow panel's slots.
            if(viewkind == ViewKind.ConsoleLevelMonitor)
            {
                bMeter = true;
            }
            var bSettingTargetBoxButton = GetTargetBoxButton(TargetBoxType.Now, bMeter);
            var bContentsTargetBoxButton = GetTargetBoxButton(TargetBoxType.Pre, bMeter);

            // A null Now leaves contents, Pre and highlights untouched. This can happen after
            // setup or on a matrix panel.
            if (bSettingTargetBoxButton != null)
            {
                #region コンテンツのターゲットBoxを更新する
                // For a null Contents button, IsStereoPairBoxButton would throw on its IsStereo
                // property; the dictionaries are filled at setup so Contents is normally set.
                if (bSettingTargetBoxButton != bContentsTargetBoxButton || !IsStereoPairBoxButton(bSettingTargetBoxButton, bContentsTargetBoxButton))
                {
                    // When both slots hold the same object, the stereo test compares the button
                    // with itself. That blocks this rebuild only if the pair delegate maps the
                    // button to itself; otherwise contents are rebuilt, with bReflesh passed
                    // through.
                    m_dlgCreateContent(viewkind, bReflesh);

                    // スレテオペアの操作箇所がバラバラにならないようクリック箇所を保存しておく
                    SetTargetBoxButton(TargetBoxType.Pre, bSettingTargetBoxButton, bMeter);

                    // コンテンツを表示するターゲットBoxのコントローラをアクティブ化
                    SetTargetBoxActive(bMeter);
                }
                #endregion
            }
        }

        /// <summary>
        /// Boxの種類を切り替えても設定画面を保持するかどうかを返す
        /// </summary>
        /// <param name="nBoxType"></param>
        /// <returns></returns>
        public static bool IsTheSameContentsViewBoxType(BOXTYPE nBoxType)
        {
            // The result is membership in this fixed list, which is rebuilt on each call and
            // searched linearly with LINQ Contains. Every type accepted by IsFaderBox is also in
            // this list, next to eControlLogic, eFaderSetting and the meter types.
            BOXTYPE[] BoxTypeAry = { BOXTYPE.eControlLogic
                                   , BOXTYPE.IN_FADER, BOXTYPE.BUS_FADER, BOXTYPE.OUT_FADER
                                   , BOXTYPE.eFaderSetting
                                   , BOXTYPE.IN_METER, BOXTYPE.BUS_PFMETER, BOXTYPE.BUS_AFMETER, BOXTYPE.OUT_METER, BOXTYPE.TG_METER
                                   , BOXTYPE.CMB_XOVER1 
                                   , BOXTYPE.BUS_DELAY, BOXTYPE.NCM_DELAY
                                   };
            if (BoxTypeAry.Contains(nBoxType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Boxの種類を切り替えた際に設定画面を置き換えられるかどうかを返す
        /// </summary>
        /// <param name="nBoxType"></param>
        /// <returns></returns>
        public static bool IsCanReplaceContentsViewBoxType(BOXTYPE nBoxType)
        {
            // Only eInput, eBusOut and eMasterOut return true. Every other value gives false,
            // including the fader and meter types listed above.
            BOXTYPE[] AryBoxTypeReplaceKind = { BOXTYPE.eInput, 
                                                  BOXTYPE.eBusOut,
                                                  BOXTYPE.eMasterOut,
                                                  };
            
            if (AryBoxTypeReplaceKind.Contains(nBoxType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// テーブル画面でパネル表示を維持するかどうかを返す
        /// </summary>
        /// <param name="nBoxType"></param>
        /// <returns></returns>
        public static bool IsTheSameContentsTabSelectionBoxType(BOXTYPE nBoxType)
        {
            // This list also contains eInput, eBusOut and eMasterOut. So every type for which
            // IsCanReplaceContentsViewBoxType is true is true here as well.
            BOXTYPE[] AryBoxTypeLevelMeter = { BOXTYPE.eInput,
                                               BOXTYPE.eBusOut,    
                                               BOXTYPE.eMasterOut, 
                                               BOXTYPE.IN_METER,
                                               BOXTYPE.OUT_METER,            
                                               BOXTYPE.eMeterGR,                
                                               BOXTYPE.eMeterXover,             
                                               BOXTYPE.eMeterXoverIn,
                                               BOXTYPE.eMeterXoverOut,
                                               BOXTYPE.eMeterEQ,
                                               BOXTYPE.eMeterEQIn,
                                               BOXTYPE.eMeterEQOut,
                                               BOXTYPE.eMeterIn,                
                                               BOXTYPE.eMeterInsertOut,         
                                               BOXTYPE.eMeterFader,             
                                               BOXTYPE.eMeterDLL,               
                                               BOXTYPE.eMeterDLLIn,             
                                               BOXTYPE.eMeterDLLOut,            
                                               BOXTYPE.eMeterFBS,               
                                               BOXTYPE.eMeterFBSIn,             
                                               BOXTYPE.eMeterFBSOut,            
                                               BOXTYPE.eMeterLimiter,           
                                               BOXTYPE.eMeterLimiterIn,         
                                               BOXTYPE.eMeterLimiterOut,        
                                               BOXTYPE.eMeterExLimiter,         
                                               BOXTYPE.eMeterExLimiterIn,       
                                               BOXTYPE.eMeterExLimiterOut,      
                                               BOXTYPE.eMeterInputResponse,     
                                               BOXTYPE.eMeterInputResponseIn,   
                                               BOXTYPE.eMeterInputResponseOut,  
                                               BOXTYPE.eMeterInputResponseLogic,
                                               BOXTYPE.eMeterOutputResponse,    
                                               BOXTYPE.eMeterOutputResponseIn,  
                                               BOXTYPE.eMeterOutputResponseOut, 
                                               BOXTYPE.eMeterOutputResponseLogic
                                              };

            if (AryBoxTypeLevelMeter.Contains(nBoxType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// フェーダのBoxかどうかを返す
        /// </summary>
        /// <param name="nBoxType"></param>
        /// <returns></returns>
        public static bool IsFaderBox(BOXTYPE nBoxType)
        {
            // All six entries also appear in IsTheSameContentsViewBoxType's list, so a true result
            // here means a true result there.
            BOXTYPE[] BoxTypeAry = { BOXTYPE.IN_FADER, BOXTYPE.BUS_FADER, BOXTYPE.OUT_FADER
                                   , BOXTYPE.CMB_XOVER1
                                   , BOXTYPE.BUS_DELAY, BOXTYPE.NCM_DELAY
                                   };
            
            if (BoxTypeAry.Contains(nBoxType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// チャンネルがステレオペアかどうかを判定する
        /// </summary>
        /// <param name="bb"></param>
        /// <param name="bbPair"></param>
        /// <returns></returns>
        private bool IsStereoPairBoxButton(BoxButton bb, BoxButton bbPair)
        {
            var bRet = false;
            // Both buttons must be stereo. Two mono buttons, or a mono and a stereo one, never
            // count as a pair.
            if (bb.IsStereo && bbPair.IsStereo)
            {
                // The pair delegate is tried in both directions. Example: for pair A/B,
                // IsStereoPairBoxButton(A, B) is true if the delegate maps B to A or A to B.
                if (bb == m_dlgGetStereoPairBoxButton(bbPair))
                {
                    bRet = true;
                }

                else if (m_dlgGetStereoPairBoxButton(bb) == bbPair)
                {
                    bRet = true;
                }
            }
            return bRet;
        }
    }

}
