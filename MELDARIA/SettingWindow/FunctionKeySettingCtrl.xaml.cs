/*
 * Builds one row per console function switch, each holding a number label and a FunctionAssign
 * editor, and writes the edits back with Apply. Each switch's FunctionInfo is created from the
 * values DataStatic holds for this console. The same object goes both to its editor and into
 * m_lstFunctionInfo, so Apply and the two check methods handed to every editor read whatever
 * values that object holds when they run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// コンソールのファンクションキースイッチ全部の割当を編集するコントロール(1行が FunctionAssign)
    /// </summary>
    public partial class FunctionKeySettingCtrl : UserControl
    {
        /// <summary>
        /// One entry per switch, in the order ConsoleFuncSwEnumeration yields them; Apply and both
        /// checks walk the whole list.
        /// </summary>
        private List<FunctionInfo> m_lstFunctionInfo = new List<FunctionInfo>();

        public ConsoleIDType ConsoleID { get; private set; }

        public FunctionKeySettingCtrl(ConsoleIDType nConsoleID)
        {
            try
            {
                InitializeComponent();
                ConsoleID = nConsoleID;

                foreach (int nSwNo in DataConst.ConsoleFuncSwEnumeration())
                {
                    FunctionInfo fi = new FunctionInfo(nSwNo, DataStatic.GetConsoleFuncSwInfo(nConsoleID, nSwNo));
                    m_lstFunctionInfo.Add(fi);

                    StackPanel row = new StackPanel();
                    row.Orientation = Orientation.Horizontal;
                    row.Margin = new Thickness(0, 1, 0, 1);
                    TextBlock tbNo = new TextBlock();
                    tbNo.Text = nSwNo.ToString();
                    tbNo.Width = 30;
                    tbNo.VerticalAlignment = VerticalAlignment.Center;
                    row.Children.Add(tbNo);
                    // The two methods are passed as callbacks, so the editor can ask about the
                    // other rows of this control without holding the list itself.
                    row.Children.Add(new FunctionAssign(nConsoleID, fi, IsEnableOverlapFunctionOnThisConsole, IsEnableFaderLayerCallFromOtherFunctionSW));
                    m_stackItems.Children.Add(row);
                }
            }
            catch (Exception e)
            {
                // The error is logged before it is thrown on, so a failed build shows in the log
                // even if the caller catches it.
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// 内容の変わったスイッチだけを書き込む。1つでも書き込めば true。
        /// </summary>
        public bool Apply()
        {
            bool bRet = false;
            foreach (FunctionInfo fi in m_lstFunctionInfo)
            {
                // The new value is rebuilt from the row's Function, Parameter, position data and
                // Name and compared whole with the stored one; a switch whose values all match is
                // not written.
                ConsoleFuncSwInfo cfsiNew = new ConsoleFuncSwInfo(
                    new ConsoleFuncSwAssign(fi.Function, fi.Parameter, fi.GetPositionData()), fi.Name);
                ConsoleFuncSwInfo cfsiOld = DataStatic.GetConsoleFuncSwInfo(ConsoleID, fi.No);
                if (!cfsiNew.Equals(cfsiOld))
                {
                    DataStatic.SetConsoleFuncSwInfo(ConsoleID, fi.No, cfsiNew);
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// 重複できない機能は、このコンソールの他のスイッチにまだ割り当てられていなければ選べる
        /// </summary>
        private bool IsEnableOverlapFunctionOnThisConsole(CFSFunction nFunction)
        {
            foreach (FunctionInfo fi in m_lstFunctionInfo)
            {
                // Returns false as soon as any row in the list holds nFunction, and true only when
                // no row does.
                if (fi.Function == nFunction)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// スイッチ nSwNo 以外のスイッチがフェーダーレイヤ nLayer を呼び出しているか
        /// </summary>
        private bool IsEnableFaderLayerCallFromOtherFunctionSW(ConsoleIDType nConsoleID, int nLayer, int nSwNo)
        {
            foreach (FunctionInfo fi in m_lstFunctionInfo)
            {
                // Example: if switch 3 holds FaderLayer with parameter 2, asking about layer 2 for
                // switch 5 gives true, while asking for switch 3 gives false unless another switch
                // also holds that layer.
                if (fi.No != nSwNo && fi.Function == CFSFunction.FaderLayer && fi.Parameter == nLayer)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
