/*
 * Builds a panel with one delay control for each delay-capable point across the given crossover
 * channels. It also has radio buttons that choose the step size those controls use, and an options
 * dialog for delay unit and temperature. The chosen step lives in a field that is loaded from and
 * saved to the application's profile under DelaySettings. Every DelayPanel gets the step through a
 * callback, so later radio changes reach panels that already exist. ChangeActivePanel highlights
 * the panels whose bound object belongs to the active channel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.DelayCtrl;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System.IO;
using MELDARIA.LANVEMEX.Data.Properties;

namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// Interaction logic for XoverDelayView.xaml
    /// </summary>
    public partial class XoverDelayView : UserControl, IActivatePanel
    {
        private List<XoverChnlObj> m_lstEQChnlData;
        
        public XoverDelayView(List<XoverChnlObj> lstEQChnlData)
        {
            try
            {
                InitializeComponent();
                m_gbIncrements.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.INCREMENTS;
                m_btnOption.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OPTION_A;

                m_lstEQChnlData = lstEQChnlData;
                //读取配置文件中保存的Delay的增量
                string exeName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // The default of 1 applies when the profile holds no stored value, and the value
                // read here picks the radio button below.
                m_nIncrementDelta = ProfileHelper.GetProfileInt(exeName, "DelaySettings", "DriverAlignmentIncDelta",
                    1);

                // Values matching table entries 1 to 3 check the matching button, and any other
                // value, including entry 0 or an unlisted number, falls to the first button.
                if (m_nIncrementDelta == DelaySettings.tbDriverAlignmentIncDelta[1])
                {
                    m_rdbInc2.IsChecked = true;
                }
                else if (m_nIncrementDelta == DelaySettings.tbDriverAlignmentIncDelta[2])
                {
                    m_rdbInc3.IsChecked = true;
                }
                else if (m_nIncrementDelta == DelaySettings.tbDriverAlignmentIncDelta[3])
                {
                    m_rdbInc4.IsChecked = true;
                }
                else
                {
                    m_rdbInc1.IsChecked = true;
                }

                foreach (var eqChnlObj in m_lstEQChnlData)
                {
                    foreach (EQPointObj eqPointObj in eqChnlObj.EQPointList)
                    {
                        // Only points that implement IDelayObj get a panel, and all other points
                        // are skipped.
                        IDelayObj delayObject = eqPointObj as IDelayObj;
                        if (null == delayObject)
                        {
                            continue;
                        }

                        // The method itself is passed rather than the current number, so each
                        // panel reads the step when it needs it and follows later radio changes.
                        DelayPanel delayPanel = new DelayPanel(GetIncrementDelta);
                        delayPanel.BindObject(delayObject);
                        delayPanel.Margin = new Thickness(1, 0, 1, 0);
                        // Docked left, the panels line up in channel order and, within a channel,
                        // in point order.
                        DockPanel.SetDock(delayPanel, Dock.Left);
                        m_panel.Children.Add(delayPanel);
                    }
                }

                // ActiveCAI has not been assigned yet, so this call stores null and changes no
                // highlight.
                ChangeActivePanel(ActiveCAI);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Logs and rethrows, so a failed build still reaches the caller.
                throw ex;
            }
        }

        public ChannelAreaInfo ActiveCAI
        {
            get;
            set;
        }

        /// <summary>
        /// One handler serves all four buttons. The event's original source picks the table entry,
        /// and any source other than buttons 2 to 4 maps to entry 0. The result is written back to
        /// the profile right away.
        /// </summary>
        private void m_rdbInc_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (e.OriginalSource == m_rdbInc2)
                {
                    m_nIncrementDelta = DelaySettings.tbDriverAlignmentIncDelta[1];
                }
                else if (e.OriginalSource == m_rdbInc3)
                {
                    m_nIncrementDelta = DelaySettings.tbDriverAlignmentIncDelta[2];
                }
                else if (e.OriginalSource == m_rdbInc4)
                {
                    m_nIncrementDelta = DelaySettings.tbDriverAlignmentIncDelta[3];
                }
                else
                {
                    m_nIncrementDelta = DelaySettings.tbDriverAlignmentIncDelta[0];
                }
                //将Delay的增量写入配置文件
                string exeName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                ProfileHelper.WriteProfileInt(exeName, "DelaySettings", "DriverAlignmentIncDelta",
                    m_nIncrementDelta);
            }
            catch (Exception ex)
            {
                // A failed profile write is only logged, and the new step has already been stored
                // in the field by then.
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnOption_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DelayOptionDlg delayOptionDlg = new DelayOptionDlg();
                delayOptionDlg.DelayUnit = DelaySettings.GetInstance().DelayUnit;
                delayOptionDlg.Temperature = DelaySettings.GetInstance().Temperature;
                delayOptionDlg.TemperatureScale = DelaySettings.GetInstance().TemperatureScale;
                delayOptionDlg.Owner = Window.GetWindow(this);
                // ShowDialog returns a nullable bool, so comparing with true treats a closed or
                // cancelled dialog as no change.
                if (true == delayOptionDlg.ShowDialog())
                {
                    DelaySettings.GetInstance().DelayUnit = delayOptionDlg.DelayUnit;
                    DelaySettings.GetInstance().Temperature = delayOptionDlg.Temperature;
                    DelaySettings.GetInstance().TemperatureScale = delayOptionDlg.TemperatureScale;
                    m_lblDistance.Text = string.Format("Distance ({0})", delayOptionDlg.DelayUnit);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private int GetIncrementDelta()
        {
            return m_nIncrementDelta;
        }

        private int m_nIncrementDelta;

        /// <summary>
        /// A null area only clears ActiveCAI and leaves every highlight as it was. Otherwise each
        /// panel is marked active exactly when its bound object's channel equals the area's
        /// channel.
        /// </summary>
        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            ActiveCAI = cai;
            if (null != ActiveCAI)
            {
                foreach (DelayPanel delayPanel in m_panel.Children)
                {
                    bool bActive = false;
                    if (delayPanel.ActiveObject.Channel == ActiveCAI.Channel)
                    {
                        bActive = true;
                    }

                    delayPanel.SetActiveExpression(bActive);
                }
            }
        }
    }
}
