/*
 * Builds the parameter submenu for one CFSFunction, choosing the item list from the base class's
 * m_nMasterIndex. MemoryChange adds the memory items through AddMenuItem. ModuleCtrl and
 * FaderLayer add the module or layer items through AddSameLevelMenuItem. Any other function adds
 * no items. Every added item is enabled and paired with this class's own type.
 */
#region Using Directives
using System;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

#endregion
namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// 自动当机表参数表选单
    /// </summary>
    public class CFSParameterMenu : LANVEMEXContextMenu
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="CFSfkCurrent">自动当机功能值</param>
        /// <param name="nCurrentIndex">参数index</param>
        /// <param name="dlgSetParameter">参数选单用的Delegate</param>
        public CFSParameterMenu(CFSFunction CFSfkCurrent, int nCurrentIndex, Func<int, bool> dlgSetParameter, ConsoleIDType nConsoleID)
            : base((int)CFSfkCurrent, nCurrentIndex, dlgSetParameter)
        {
            try
            {
                // The base received (int)CFSfkCurrent as its first argument, and the switch below
                // reads m_nMasterIndex back as the function whose list to show.
                CFSFunction eCFS = (CFSFunction)m_nMasterIndex;
                switch (eCFS)
                {
                    // This is the only case that uses AddMenuItem; the other two cases add their
                    // items with AddSameLevelMenuItem.
                    case CFSFunction.MemoryChange:
                        foreach (MenuElement eData in MenuElementConst.m_aryMemoryMenu)
                        {
                            AddMenuItem(eData,true,typeof(CFSParameterMenu));
                        }
                        break;
                    case CFSFunction.ModuleCtrl:
                        foreach (MenuElement eData in MenuElementConst.m_aryModuleMenu)
                        {
                            AddSameLevelMenuItem(eData,true,typeof(CFSParameterMenu));
                        }
                        break;
                    case CFSFunction.FaderLayer:
                        foreach (MenuElement eData in MenuElementConst.m_aryLayerMenu)
                        {
                            AddSameLevelMenuItem(eData,true, typeof(CFSParameterMenu));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so the caller still sees the failure.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
    }
}
