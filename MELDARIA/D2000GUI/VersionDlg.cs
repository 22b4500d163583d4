/*
 * Builds a fixed-size version dialog in code. A text block shows the product name from resources,
 * this assembly's version and the data file version. Below it are a Save Log button that calls the
 * caller's delegate and an OK button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.D2000GUI
{
    /// <summary>
    /// バージョン情報。プログラムのバージョンとファイルバージョンを表示し、エラーログを保存できる。
    /// </summary>
    public class VersionDlg : Window
    {
        public VersionDlg(Action dlgSaveErrorLog)
        {
            this.Title = Properties.Resources.LANVEMEXSeries;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            TextBlock tbVersion = new TextBlock();
            tbVersion.Margin = new Thickness(16);
            tbVersion.Text = string.Format("{0}\nVersion {1}\nFile Version {2}",
                Properties.Resources.LANVEMEXSeries,
                typeof(VersionDlg).Assembly.GetName().Version,
                DataConst.FileVersion);

            Button btnSaveLog = new Button();
            btnSaveLog.Content = "Save Log...";
            btnSaveLog.Margin = new Thickness(8);
            // The dialog does not save the log itself; the click runs only the passed delegate,
            // which must not be null.
            btnSaveLog.Click += (sender, e) => dlgSaveErrorLog();

            Button btnOK = new Button();
            btnOK.Content = "OK";
            btnOK.Width = 80;
            btnOK.Margin = new Thickness(8);
            // OK is both default and cancel, so Enter and Esc both trigger it; in a dialog shown
            // with ShowDialog that closes the window.
            btnOK.IsDefault = true;
            btnOK.IsCancel = true;

            StackPanel stkButtons = new StackPanel();
            stkButtons.Orientation = Orientation.Horizontal;
            stkButtons.HorizontalAlignment = HorizontalAlignment.Right;
            stkButtons.Children.Add(btnSaveLog);
            stkButtons.Children.Add(btnOK);

            StackPanel stkMain = new StackPanel();
            stkMain.Children.Add(tbVersion);
            stkMain.Children.Add(stkButtons);
            this.Content = stkMain;
        }
    }
}
