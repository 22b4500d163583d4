/*
 * Builds the channel-label view for one ChannelDataObj. CreateView creates a ChannelLabel control
 * and hooks its Loaded event to ViewLoaded. When the control loads, ViewLoaded builds a
 * BindChannelDataObject from the held channel data and the loaded element. The data object is set
 * once in the constructor, so every view created by one manager gets the same object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Wnd;

using MELDARIA.FlowView;
using MELDARIA.WPFHelper;


namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// ラベル管理クラス
    /// </summary>
    public class ChannelLabelManager : WindowManagerBase, IWindowManager
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChannelLabelManager(ChannelDataObj objChannelData)
        {
            try
            {

                // The argument is stored as given, with no null check, and is later passed
                // unchanged to each BindChannelDataObject.
                ChannelDataObject = objChannelData;
            }
            catch (Exception eErr)
            {
                LoggingHelper.ErrorLog(eErr);
                throw eErr;
            }
        }

        /// <summary>
        /// ChannelDataObj取得用プロパティ
        /// </summary>
        public ChannelDataObj ChannelDataObject { get; private set; }


        #region IWindowManager メンバ

       /// <summary>
        /// InteriorControlボックス．ヘッダに表示する文字
        /// </summary>
        public string BoxName
        {
            get { return string.Format("ChannelLabel "); }
        }

        /// <summary>
        /// ViewLoaded override
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // Only an OriginalSource that is a FrameworkElement gets a BindChannelDataObject.
                // Any exception in this handler is logged and not rethrown, unlike in the
                // constructor.
                FrameworkElement fwe = e.OriginalSource as FrameworkElement;
                if (fwe != null)
                {
                    var oBindChannelDataObject = new BindChannelDataObject(ChannelDataObject, fwe);
                }
            }
            catch (Exception eErr)
            {
                LoggingHelper.ErrorLog(eErr);
            }
        }
        /// <summary>
        /// UserControl生成
        /// </summary>
        /// <returns></returns>
        public UserControl CreateView()
        {
            UserControl uc = new ChannelLabel();
            // The handler is attached before the control is returned, so it runs each time WPF
            // raises Loaded for it. That can happen more than once if the control is removed and
            // added again.
            uc.Loaded += new RoutedEventHandler(ViewLoaded);

            return uc;
        }
        #endregion
    }
}
