/*
 * Hosts any UserControl passed in by adding it to its stack panel. If the panel cannot be added,
 * construction fails, and the error is logged and rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// Interaction logic for SubInFaderView.xaml
    /// </summary>
    public partial class SubInFaderView : UserControl
    {
        public SubInFaderView(UserControl panel)
        {
            try
            {
                InitializeComponent();

                m_stack.Children.Add(panel);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
    }
}
