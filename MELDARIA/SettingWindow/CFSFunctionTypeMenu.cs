/*
 * Builds a context menu of every entry in MenuElementConst.m_aryCFSFunctionMenu, passing the
 * current function to the base as both of its indexes along with the setter delegate. Each entry
 * gets its own enabled flag. ModuleCtrl depends on DataConfig reporting a stereo input module in
 * use. The ff_Pass, ff_Plus, ff_NITE and ff_Tlk entries ask the supplied overlap delegate, and
 * every other entry stays enabled. Each entry is added at the same level, paired with the
 * CFSParameterMenu type.
 */
#region Using Directives
using System;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
#endregion

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// 握件介面功能表選單Boll Menu
    /// </summary>
    public class CFSFunctionTypeMenu : LANVEMEXContextMenu
    {
        /// <summary>
        /// 此Console上
        /// </summary>
        private System.Func<CFSFunction,bool> m_dlgIsEnableOverlapFunctionOnThisConsole;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fkCurrent">当前的功能值</param>
        /// <param name="dlgSetFunctionType">功能用Delegate</param>
        /// <param name="nConsoleID">ConsoleID</param>
        /// <param name="dlgIsEnableOverlapFunctionOnThisConsole">Function是否可用上</param>
        public CFSFunctionTypeMenu(CFSFunction fkCurrent, Func<int, bool> dlgSetFunctionType, ConsoleIDType nConsoleID, System.Func<CFSFunction,bool> dlgIsEnableOverlapFunctionOnThisConsole)
            : base((int)fkCurrent, (int)fkCurrent, dlgSetFunctionType)
        {
            try
            {
                // The delegate is stored before the loop because the four overlap cases below call
                // it.
                m_dlgIsEnableOverlapFunctionOnThisConsole = dlgIsEnableOverlapFunctionOnThisConsole;
                bool bEnable;

                foreach (MenuElement eData in MenuElementConst.m_aryCFSFunctionMenu)
                {
                    // Reset on each pass so a disabled state from the previous entry does not
                    // carry over; entries the switch does not name stay enabled.
                    bEnable = true;
                    switch ((CFSFunction)eData.m_nIndex)
                    {
                        case CFSFunction.ModuleCtrl:
                            bEnable = DataConfig.IsAnyUsingStereoInputModule();
                            break;
                        case CFSFunction.ff_Pass:
                        case CFSFunction.ff_Plus:
                        case CFSFunction.ff_NITE:
                        case CFSFunction.ff_Tlk:
                            bEnable = m_dlgIsEnableOverlapFunctionOnThisConsole((CFSFunction)eData.m_nIndex);
                            break;
                    }
                    
                    AddSameLevelMenuItem(eData, bEnable,typeof(CFSParameterMenu));
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so a construction failure still reaches
                // the caller and no partly filled menu is returned.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
    }
}
