/*
 * Builds the context menu of parameter values for a contact's current function, choosing the item
 * source by that function: memory entries, module entries, a through-out list sized by the card,
 * or error-status entries. Items are added through the base class helpers with this type passed
 * in, and the chosen value goes to the delegate given to the base constructor. OF_ChannelOnOff,
 * OF_LEDCtrl and any function with no case produce an empty menu.
 */
using System;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data;

using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    //**********************
    // パラメータタイプ関連
    //**********************

    #region ParameterMenu
    /// <summary>
    /// パラメータ選択に関する部分を処理するクラス
    /// </summary>
    public class ParameterMenu : LANVEMEXContextMenu
    {
        // 外部仕様によって、スルーアウトメニューの内容が可変するため、メンバとして内部に保持する。
        static private MenuElement[] m_aryThroughOutMenu = null;

        #region コンストラクタ
        public ParameterMenu(CCFunction fkCurrent, int nCurrentIndex, Func<int, bool> dlgSetParameter, LANVEMEXCard card)
            : base((int)fkCurrent, nCurrentIndex, dlgSetParameter)
        {
            try {
                #region AddItem

                // m_nMasterIndex holds the integer value of fkCurrent, set by the base
                // constructor.
                switch ((CCFunction)m_nMasterIndex) {
                    case CCFunction.IF_Memory:          // メモリリコール
                    case CCFunction.OF_Memory:      // コンソールメモリリコール
                        // メモリ選択
                        foreach (MenuElement me in MenuElementConst.m_aryMemoryMenu) {
                            AddMenuItem(me, true, typeof(ParameterMenu));
                        }
                        break;
                    case CCFunction.IF_ModuleCtrl:          // モジュール切替系
                    case CCFunction.OF_ModuleCtrl:      // モジュール切替系（出力）
                        foreach (MenuElement me in MenuElementConst.m_aryModuleMenu) {
                            AddSameLevelMenuItem(me, true, typeof(ParameterMenu));
                        }
                        break;
                    case CCFunction.OF_ThroughOut:            // スルーアウト（状態に応じて内容が可変する。）
                        // The static array is rebuilt on every OF_ThroughOut menu, so it always
                        // matches the card of the menu most recently built.
                        m_aryThroughOutMenu = null;
                        if (card == LANVEMEXCard.D_983) {
                            // D_983 gets 24 entries valued 1 to 24. i % 8 == 0 holds at i = 0, 8
                            // and 16, so entries 1, 9 and 17 get true as the third MenuElement
                            // argument. Texts come from tbNoAccessKeyText[1] to [24].
                            m_aryThroughOutMenu = new MenuElement[24];
                            for (int i = 0; i < m_aryThroughOutMenu.Length; ++i) {
                                m_aryThroughOutMenu[i] = new MenuElement(
                                    DataConst.tbNoAccessKeyText[i + 1], i + 1, ((i % 8 == 0) ? true : false));
                                AddMenuItem(m_aryThroughOutMenu[i], true, typeof(ParameterMenu));
                            }
                        }
                        else {
                            // Every other card gets 8 entries valued 1 to 8, each with true as the
                            // third argument, added with AddSameLevelMenuItem.
                            m_aryThroughOutMenu = new MenuElement[8];
                            for (int i = 0; i < m_aryThroughOutMenu.Length; ++i) {
                                m_aryThroughOutMenu[i] = new MenuElement(DataConst.tbNoAccessKeyText[i + 1], i + 1, true);
                                AddSameLevelMenuItem(m_aryThroughOutMenu[i], true, typeof(ParameterMenu));
                            }
                        }
                        break;
                    case CCFunction.OF_ErrorStatus:     // エラーステータス
                        foreach (MenuElement me in MenuElementConst.m_aryErrorStatusMenu) {
                            AddMenuItem(me, true, typeof(ParameterMenu));
                        }
                        break;
                    case CCFunction.OF_ChannelOnOff:     // チャンネルオンオフ（出力）
                        // No items are added here, so the menu opens empty.
                        break;
                    case CCFunction.OF_LEDCtrl:        // LED制御（出力）
                        break;
                }
                #endregion
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
                // Rethrown after logging, which means m_btn_Click logs the error again and no menu
                // opens.
                throw excep;
            }
        }
        #endregion

    }
    #endregion

}
