/*
 * Shows a dialog that edits a unit name and, optionally, the names of all its channels. Every
 * editable name is wrapped in a NameInfo, bound to a text box and kept in m_lstNameInfo. When OK
 * is clicked, each entry is compared with the value passed in, and only changed values are copied
 * to ResultUnitName and Result. The unit-only constructor hides the channel area, leaves Original
 * and Result null and adds only the unit-name entry, so OK never indexes the null dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public partial class NameSetting : Window
    {
        /// <summary>
        /// Holds the unit-name entry first, then one entry per channel row in the order the rows
        /// were added. m_btnOK_Click walks this list to collect changes.
        /// </summary>
        private List<NameInfo> m_lstNameInfo = new List<NameInfo>();

        /// <summary>
        /// Builds a text box for the unit name and one per channel name, grouping input, bus and
        /// output into three columns.
        /// </summary>
        public NameSetting(UnitIDType nUnitID, string sUnitName, Dictionary<ChannelAreaInfo, string> dicNames)
        {
            try
            {
                this.InitializeComponent();

                this.UnitID = nUnitID;

                this.Title = Properties.Resources.NAMESETTING;
                this.m_btnOK.Content = LANVEMEX.Data.Properties.Resources.OK;
                this.m_btnCancel.Content = LANVEMEX.Data.Properties.Resources.CANCEL;

                this.m_lblUnitName.Text = Properties.Resources.UNITNAME;
                this.m_tbInputName.Text = Properties.Resources.INPUTNAME;
                this.m_tbBusName.Text = Properties.Resources.BUSNAME;
                this.m_tbOutputName.Text = Properties.Resources.OUTPUTNAME;

                // Original keeps the caller's dictionary so OK can compare against the starting
                // names. It is the same dictionary instance that the channel loop reads.
                this.OriginalUnitName = sUnitName;
                this.Original = dicNames;

                NameInfo nameInfo = new NameInfo(sUnitName);

                Binding bind = new Binding("Name");
                bind.Source = nameInfo;
                bind.NotifyOnTargetUpdated = true;
                this.m_edtUnitName.SetBinding(TextBox.TextProperty, bind);

                this.m_lstNameInfo.Add(nameInfo);

                // Starts empty and receives only the channels whose names changed. A caller sees
                // no entry for an untouched channel.
                this.Result = new Dictionary<ChannelAreaInfo, string>();

                // Adds a NameElement to the panel for each dictionary entry in the given area.
                // Several areas share one column, so the order of the calls below decides the
                // on-screen order: Input before COBRAInput, and so on.
                Action<CHAREA, DockPanel> action = new Action<CHAREA, DockPanel>((nChArea, panel) =>
                {
                    foreach (var kv in dicNames)
                    {
                        if (kv.Key.ChArea == nChArea)
                        {
                            NameInfo nameInfo2 = new NameInfo(kv.Key, kv.Value);
                            panel.Children.Add(new NameElement(nameInfo2));
                            this.m_lstNameInfo.Add(nameInfo2);
                        }
                    }
                });


                action(CHAREA.Input, this.m_dpInput);
                action(CHAREA.COBRAInput, this.m_dpInput);
                action(CHAREA.AudioBus, this.m_dpBus);
                action(CHAREA.ExtInBus, this.m_dpBus);
                action(CHAREA.CobraBus, this.m_dpBus);
                action(CHAREA.Output, this.m_dpOutput);
                action(CHAREA.COBRAOutput, this.m_dpOutput);

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unit-name-only variant: the channel grid is collapsed and the window is shrunk to 300 by
        /// 135, so only the unit name can be edited.
        /// </summary>
        public NameSetting(string sUnitName)
        {
            try
            {
                this.InitializeComponent();

                this.Title = Properties.Resources.NAMESETTING;
                this.m_btnOK.Content = LANVEMEX.Data.Properties.Resources.OK;
                this.m_btnCancel.Content = LANVEMEX.Data.Properties.Resources.CANCEL;

                this.m_lblUnitName.Text = Properties.Resources.UNITNAME;
                this.m_tbInputName.Text = Properties.Resources.INPUTNAME;
                this.m_tbBusName.Text = Properties.Resources.BUSNAME;
                this.m_tbOutputName.Text = Properties.Resources.OUTPUTNAME;

                this.m_grChannel.Visibility = Visibility.Collapsed;
                this.Height = 135;
                this.Width = 300;

                this.OriginalUnitName = sUnitName;
                this.Original = null;

                NameInfo nameInfo = new NameInfo(sUnitName);

                Binding bind = new Binding("Name");
                bind.Source = nameInfo;
                bind.NotifyOnTargetUpdated = true;
                this.m_edtUnitName.SetBinding(TextBox.TextProperty, bind);

                this.m_lstNameInfo.Add(nameInfo);

                // Result stays null here, so a caller must check it for null before reading
                // channel changes.
                this.Result = null;
                

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public UnitIDType UnitID { get; private set; }
        public string OriginalUnitName { get; private set; }
        public string ResultUnitName { get; private set; }

        private Dictionary<ChannelAreaInfo, string> Original { get; set; }
        public Dictionary<ChannelAreaInfo, string> Result { get; private set; }

        #region イベント処理

        /// <summary>
        /// Runs when the binding fills the unit-name box. It selects the text and gives the box
        /// focus, so the dialog opens ready to overwrite the unit name.
        /// </summary>
        private void m_edtUnitName_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                this.m_edtUnitName.SelectAll();
                this.m_edtUnitName.Focus();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_edtUnitName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_edtUnitName.SelectAll();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Copies changed names out of the bound NameInfo objects and closes with DialogResult
        /// true. If an exception occurs, it is only logged and the dialog stays open.
        /// </summary>
        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving focus to the button makes the focused TextBox lose focus, which makes WPF
                // push its pending text into the bound NameInfo before the values are read below.
                this.m_btnOK.Focus();

                foreach (var nameInfo in m_lstNameInfo)
                {
                    // An entry with no ChannelAreaInfo is the unit name. ResultUnitName is set
                    // only if the name differs from OriginalUnitName, otherwise it stays null.
                    if (nameInfo.ChannelAreaInfo == null)
                    {
                        if (this.OriginalUnitName != nameInfo.Name)
                        {
                            this.ResultUnitName = nameInfo.Name;
                        }
                    }
                    else
                    {
                        // Channel entries always come from Original's own keys, so this lookup
                        // finds each one. A changed name is stored under the same key in Result.
                        if (this.Original[nameInfo.ChannelAreaInfo] != nameInfo.Name)
                        {
                            this.Result[nameInfo.ChannelAreaInfo] = nameInfo.Name;
                        }
                    }
                }

                // Removes the name rows from the three panels before the window closes.
                this.m_dpInput.Children.Clear();
                this.m_dpOutput.Children.Clear();
                this.m_dpBus.Children.Clear();

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        /// <summary>
        /// Returns the first entry whose ChannelAreaInfo matches caiTarget by reference equality
        /// (==), or null if none matches.
        /// </summary>
        private NameInfo GetNameInfo(ChannelAreaInfo caiTarget)
        {
            foreach (var nameInfo in m_lstNameInfo)
            {
                if (nameInfo.ChannelAreaInfo == caiTarget)
                {
                    return nameInfo;
                }
            }
            return null;
        }
    }
}
