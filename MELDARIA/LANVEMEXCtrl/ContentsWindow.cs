/*
 * Builds a separate window for a detached view. The view kind is stored in Tag and used in the
 * title. The main window owns it unless it is the main window itself. ViewSettings restores the
 * saved location before SetContent places the view inside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// メインウィンドウから切り離して表示するビューのウィンドウ。Tag に画面種別を持つ。
    /// </summary>
    public class ContentsWindow : Window
    {
        public ContentsWindow(ViewKind nViewKind)
        {
            this.Tag = nViewKind;
            this.Title = string.Format("{0}View", nViewKind.ToString());
            this.Background = Brushes.Black;
            this.ShowInTaskbar = false;
            if (Application.Current != null && Application.Current.MainWindow != this)
            {
                this.Owner = Application.Current.MainWindow;
            }
            // 保存されている位置で開く
            ViewSettings.GetInstance().GetRefWindowLocation(nViewKind, this);
        }

        /// <summary>
        /// ビューをウィンドウの内容にする。
        /// </summary>
        public void SetContent(UserControl ucContent)
        {
            this.Content = ucContent;
        }
    }
}
