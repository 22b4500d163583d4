/*
 * Provides a row control with a caption and either an editable name text box or a safe-group
 * button, chosen by which constructor is used. The name constructor two-way-binds the text box to
 * a NameInfo and hides the button. The safe-group constructor hides the text box and shows the
 * safe-group text on the button. Clicking that button builds and opens a context menu whose
 * selection callback is SetSafeGroup, which writes the chosen group back into the bound
 * ChannelChangeSafeInfo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// NameElement.xaml の相互作用ロジック
    /// </summary>
    public partial class NameElement : UserControl
    {
        /// <summary>
        /// Builds a name-editing row: the text box shows and edits info.Name, and the safe-group
        /// button is collapsed, so only NameInfo is set and ChannelChangeSafeInfo stays null.
        /// </summary>
        public NameElement(NameInfo info)
        {
            try
            {
                this.InitializeComponent();

                this.Margin = new Thickness(10, 3, 5, 3);

                DockPanel.SetDock(this, Dock.Top);

                this.m_lblName.Text = info.Label;

                Binding bind = new Binding("Name");
                bind.Source = info;
                // NotifyOnTargetUpdated is required for m_edtName_TargetUpdated to fire when the
                // bound name is pushed into the text box.
                bind.NotifyOnTargetUpdated = true;
                this.m_edtName.SetBinding(TextBox.TextProperty, bind);

                this.m_btnSafe.Visibility = Visibility.Collapsed;

                this.NameInfo = info;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Construction failures are logged and then passed on to the caller, so the row is
                // never handed back half built.
                throw ex;
            }
        }

        /// <summary>
        /// Builds a safe-group row: the text box is collapsed and the button content follows
        /// info.SafeGroupText, so only ChannelChangeSafeInfo is set and NameInfo stays null.
        /// </summary>
        public NameElement(ChannelChangeSafeInfo info)
        {
            try
            {
                this.InitializeComponent();

                this.Margin = new Thickness(10, 3, 5, 3);

                DockPanel.SetDock(this, Dock.Top);

                this.m_lblName.Text = info.Label;
                this.m_edtName.Visibility = Visibility.Collapsed;

                Binding bind = new Binding("SafeGroupText");
                bind.Source = info;
                bind.NotifyOnTargetUpdated = true;
                this.m_btnSafe.SetBinding(ContentControl.ContentProperty, bind);

                this.ChannelChangeSafeInfo = info;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private NameInfo NameInfo { get; set; }
        private ChannelChangeSafeInfo ChannelChangeSafeInfo { get; set; }

        #region イベント処理

        /// <summary>
        /// Selects the whole text each time the binding writes a value into the box, so typing
        /// replaces the current name.
        /// </summary>
        private void m_edtName_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                this.m_edtName.SelectAll();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_edtName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_edtName.SelectAll();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Name rows have a null ChannelChangeSafeInfo, so a click on them does nothing.
        /// </summary>
        private void m_gridSafe_MouseLeftRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.ChannelChangeSafeInfo != null)
                {
                    ChangeSafeGroupMenuFactory factory = new ChangeSafeGroupMenuFactory();
                    // A new menu is built on every click from the current SafeGroup, and
                    // SetSafeGroup is passed as the callback that receives the selection.
                    this.m_btnSafe.ContextMenu = factory.GetContextMenu(this.ChannelChangeSafeInfo.SafeGroup, this.SetSafeGroup);
                    m_btnSafe.ContextMenu.IsOpen = true;
                    // The menu is detached from the button after opening, so the button never
                    // keeps a stale menu from an earlier click.
                    this.m_btnSafe.ContextMenu = null;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Writes the group into the bound info. Through the binding set up in the safe-group
        /// constructor, this lets the button's SafeGroupText refresh. Does nothing on a name row.
        /// </summary>
        public void SetSafeGroup(ChangeSafeGroup nGroup)
        {
            if (this.ChannelChangeSafeInfo != null)
            {
                this.ChannelChangeSafeInfo.SafeGroup = nGroup;
            }
        }
        #endregion
    }
}
