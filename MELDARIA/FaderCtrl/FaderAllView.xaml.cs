/*
 * Hosts a channel-area fader panel under three radio buttons (Fader, VCA, GrTrim) and pushes the
 * chosen mode to every fader strip and name label inside it. The constructor wires in the panel,
 * the area colours and a VCA status binding. SetupPanel runs on Loaded and again from the radio
 * Checked handler, walking the visual tree each time so it reaches the strips the hosted panel
 * creates. ChangeActivePanel forwards the active channel only when the hosted panel is a
 * FaderAllPanel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// FaderAllView.xaml の相互作用ロジック
    /// </summary>
    public partial class FaderAllView : UserControl, IActivatePanel
    {
        public FaderAllView(UnitIDType nUnitID, CHAREA nChArea, UserControl panel)
        {
            try
            {
                InitializeComponent();

                // Using the channel area as the group name keeps these three radios mutually
                // exclusive with each other but independent of the radios in views for other
                // areas.
                this.m_rbtnFader.GroupName = nChArea.ToString();
                this.m_rbtnGrTrim.GroupName = nChArea.ToString();
                this.m_rbtnVCA.GroupName = nChArea.ToString();
                
                this.m_Content.Content = null;
                this.m_Content.Content = panel;

                this.Loaded += new RoutedEventHandler(FaderAllView_Loaded);

                ////カテゴリカラーの設定
                this.m_rectRadio.Stroke = ColorAttribute.GetAttribute(nChArea);
                this.m_stackRadio.Background = ColorAttribute.GetAttribute(nChArea);

                // The explicit Source makes the border read AllVCAMaxBrush from this unit's VCA
                // status object for the area, rather than from the DataContext.
                Binding b = new Binding("AllVCAMaxBrush");
                b.Source = DataDynamic.GetDB(nUnitID).GetVCAStatusAllObj(nChArea);
                m_bdVCAStatus.SetBinding(Border.BackgroundProperty, b);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Constructor failures are logged and then rethrown, so the caller does not get a
                // half-built view.
                throw ex;
            }
         }

        public ChannelAreaInfo ActiveCAI { get; set; }

        private void rbtnFaderSelect_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SetupPanel();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// SetupPanel searches the visual tree, so it runs here, once the control is loaded, rather
        /// than in the constructor.
        /// </summary>
        private void FaderAllView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetupPanel();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        public void SetupPanel()
        {
            // Fader is the default when neither GrTrim nor VCA is checked, including when
            // IsChecked is null.
            FaderMode nFaderMode = FaderMode.Fader;
            ////Radio
            if (this.m_rbtnGrTrim.IsChecked == true && this.m_rbtnGrTrim.IsChecked.HasValue)
            {
                nFaderMode = FaderMode.GrTrim;
            }
            else if (this.m_rbtnVCA.IsChecked == true && this.m_rbtnVCA.IsChecked.HasValue)
            {
                nFaderMode = FaderMode.VCA;
            }

            List<FrameworkElement> lstElem = new List<FrameworkElement>();
            // Collects every SingleFaderCtrl below this view into lstElem; the type check below
            // guards the cast.
            WPFTreeHelper.EnumChildren(lstElem, typeof(SingleFaderCtrl), this);

            foreach (FrameworkElement pFE in lstElem)
            {
                if (pFE is SingleFaderCtrl)
                {
                    SingleFaderCtrl pSFC = pFE as SingleFaderCtrl;
                    pSFC.SetupFader(nFaderMode);
                }
            }

            {
                // Name labels are found through a second helper and are given the same mode, so
                // the labels match the strips.
                List<FrameworkElement> lstElem1 = WPFTreeHelper.EnumElements(this, typeof(FaderAllName));

                foreach (FrameworkElement pFE1 in lstElem1)
                {
                    if (pFE1 is FaderAllName)
                    {
                        FaderAllName pSFC1 = pFE1 as FaderAllName;
                        pSFC1.ShowFaderParameterName(nFaderMode);
                    }
                }
            }
        }

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            ActiveCAI = cai;

            // A null cai is still stored, but nothing is forwarded.
            if (ActiveCAI != null)
            {
                FaderAllPanel pPanel = this.m_Content.Content as FaderAllPanel;

                if (pPanel != null)
                {
                    pPanel.ChangeActivePanel(ActiveCAI);
                }
            }
        }
    }
}
