/*
 * Captioned text box for editing one numeric value. The constructor shows the data's caption and
 * keeps the data object. It binds the view model through DataContext and focuses the text box with
 * its text selected. GetValue parses the current text as a double, stores it into the kept data
 * object and returns it. Changes to this control's IsEnabled are copied onto both inner controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// SingleValueDataCtrl.xaml の相互作用ロジック
    /// </summary>
    public partial class SingleValueDataCtrl : UserControl
    {
        /// <summary>
        /// 数値情報メンバ変数
        /// </summary>
        private SingleValueData m_svData;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="svData"></param>
        /// <param name="vmData"></param>
        public SingleValueDataCtrl(SingleValueData svData, SingleValueDataViewModel vmData)
        {
            try
            {
                InitializeComponent();
                m_lblCaption.Content = svData.Caption;
                m_svData = svData;
                this.DataContext = vmData;
                SetFocusSelect();
                // Hooked after setup, so enabling or disabling the whole control later also greys
                // or restores the caption and the text box.
                this.IsEnabledChanged += new System.Windows.DependencyPropertyChangedEventHandler(SingleValueDataCtrl_IsEnabledChanged);
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// IsEnabledプロパティが変更されたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SingleValueDataCtrl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Runs as an event handler, so failures are only logged and not rethrown.
                m_lblCaption.IsEnabled = this.IsEnabled;
                m_txtValue.IsEnabled = this.IsEnabled;
            }
            catch (Exception err)
            {
                LoggingHelper.ErrorLog(err);
            }
        }

        /// <summary>
        /// TextBoxのフォーカスが外れたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // OriginalSource is the element that actually lost focus; anything other than a
                // TextBox is ignored.
                TextBox src = e.OriginalSource as TextBox;
                if (src != null)
                {
                    src.SelectAll();
                }
            }
            catch (Exception err)
            {
                LoggingHelper.ErrorLog(err);
            }
        }

        /// <summary>
        /// テキストボックスにフォーカスをあて選択状態にする
        /// </summary>
        public void SetFocusSelect()
        {
            // Selecting before focusing means the first keystroke replaces the whole current text.
            m_txtValue.SelectAll();
            m_txtValue.Focus();
        }

        /// <summary>
        /// D2Kラベルのスタイルに変更する
        /// </summary>
        public void SetD2000LabelStyle()
        {
            // FindResource throws when "LabelStyle_ID" is not found, and the as cast gives null if
            // the resource is not a Style.
            m_lblCaption.Style = FindResource("LabelStyle_ID") as Style;
        }

        /// <summary>
        /// レベル値取得
        /// </summary>
        /// <returns></returns>
        public double GetValue()
        {
            m_svData.Value = Convert.ToDouble(m_txtValue.Text);
            return m_svData.Value;
        }
    }
}
