/*
 * Shows a modal-style window with a single "Function" tab that holds a function key settings
 * control for one console, centred on the application's main window. OK applies the control's
 * edits and closes the window, setting DialogResult to true only when Apply reports a change.
 * Cancel sets it to false. Errors in the buttons and while dragging are logged, not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.SettingWindow.Properties;

namespace MELDARIA.SettingWindow
{
    public partial class FunctionKeySettingCtrlWindow : Window
    {
        public ConsoleIDType ConsoleID { get; private set; }

        /// <summary>
        /// Created once in the constructor and used by OK to apply the edits.
        /// </summary>
        private FunctionKeySettingCtrl m_ctrlFunctionKeySetting = null;

        public FunctionKeySettingCtrlWindow(ConsoleIDType nConsoleID, string strTitle)
        {
            try
            {
                InitializeComponent();

                ConsoleID = nConsoleID;
                m_labelTitle.Content = strTitle;
                m_btnOk.Content = SettingWindow.Properties.Resources.OK;
                m_btnCancel.Content = SettingWindow.Properties.Resources.Cancel;

                // Builds the settings control and adds it as the only tab of the window.
                Func<ConsoleIDType, FunctionKeySettingCtrl> dlgCreateCtrl = (ConsoleIDType _ConsoleID) =>
                {
                    FunctionKeySettingCtrl ctrl = new FunctionKeySettingCtrl(_ConsoleID);
                    TabItem tiItem = new TabItem();

                    tiItem.Header = string.Format("Function");
                    tiItem.Content = ctrl;
                    m_tabCtrl.Items.Add(tiItem);

                    return ctrl;
                };

                m_ctrlFunctionKeySetting = dlgCreateCtrl(nConsoleID);

                // CenterOwner takes effect relative to the owner set on the next line, which is
                // the application's main window.
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                Owner = Application.Current.MainWindow;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        private void m_btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When Apply reports no change, DialogResult is left unset before the window
                // closes.
                if (m_ctrlFunctionKeySetting.Apply())
                {                
                    this.DialogResult = true;
                }
                this.Close();
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        private void m_btnCancel_Click(object sender, RoutedEventArgs e)
        {
            {
                try
                {
                    // Marks the dialog as cancelled before closing, so the caller can tell it
                    // apart from an OK that saved changes.
                    this.DialogResult = false;
                    this.Close();
                }
                catch (Exception exception)
                {
                    LoggingHelper.ErrorLog(exception);
                }
            }
        }
        private void NoneStyleWindow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user move the window by dragging it with the left mouse button;
                // exceptions are logged.
                this.DragMove();
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }
    }
}
