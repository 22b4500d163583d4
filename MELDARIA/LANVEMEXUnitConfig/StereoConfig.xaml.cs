/*
 * Lets the user mark input, output and audio-bus channels as stereo. On activation it builds three
 * StereoCfgCollections from the shared UnitConfigParam and binds each one to its list view;
 * checking a stereo box only sets a dirty flag. When the page is left by Back, Next or Finish and
 * the flag is set, each collection's result is written channel by channel into m_ucp.StereoCfg.
 * Channels that become stereo also get their filter counts adjusted to match their partner.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows;


using System.Windows.Markup;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Controls;

using System.Security.Cryptography.X509Certificates;

using MELDARIA.LANVEMEXUnitConfig.Properties;

#endregion

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// Interaction logic for StereoConfig.xaml
    /// </summary>
    public partial class StereoConfig : System.Windows.Controls.UserControl, IPropertyPage
	{
        private UnitConfigParam m_ucp;

        private StereoCfgCollection m_sccInput;
        private StereoCfgCollection m_sccOutput;
        private StereoCfgCollection m_sccBus;

        /// <summary>
        /// Set by OnCheckStereo and cleared in OnSetInactive; until it is set, nothing is written
        /// back.
        /// </summary>
        private bool m_bChanged = false;

        #region Constructor / Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public StereoConfig(UnitConfigParam ucp)
        {
            try
            {
                // InitializeComponent
                this.InitializeComponent();
                m_ucp = ucp;
                
                this.m_clStereoInput.Header = Properties.Resources.STEREOCONFIG_INPUT;
                this.m_clStereoBus.Header = Properties.Resources.STEREOCONFIG_BUS;
                this.m_clStereoOutput.Header = Properties.Resources.STEREOCONFIG_OUTPUT;
            }
            catch (Exception exc)
            {
                LoggingHelper.ErrorLog(exc);
                throw exc;
            }
        }

        #endregion

        #region IPropertyPage Members

        /// <summary>
        /// Parent Sheet
        /// </summary>
        public PropertySheet ParentSheet
        {
            get; set;
        }

        /// <summary>
        /// Title of Page
        /// </summary>
        public string SheetTitle
        {
            get { return Properties.Resources.STEREOCONFIG; }
        }

        #endregion


        #region Event Controllers

        private void OnCheckStereo(object sender, RoutedEventArgs e)
        { m_bChanged = true; }

        public bool OnSetActive()
        {
            // The area selectors 0, 1 and 2 match the Input, Output and Bus list views bound
            // below.
            this.m_sccInput = new StereoCfgCollection(m_ucp, 0);
            this.m_sccOutput = new StereoCfgCollection(m_ucp, 1);
            this.m_sccBus = new StereoCfgCollection(m_ucp, 2);

            this.m_lvStereoInput.ItemsSource = this.m_sccInput;
            this.m_lvStereoOutput.ItemsSource = this.m_sccOutput;
            this.m_lvStereoBus.ItemsSource = this.m_sccBus;

            return true;
        }

        /// <summary>
        /// Each ChannelInfo key covers ChannelNum consecutive channels starting at Channel, and
        /// every one of them gets the same stereo flag. Channels whose flag is already equal are
        /// skipped, so filter counts change only when a channel switches state.
        /// </summary>
        private void CommitResult(Dictionary<ChannelInfo, bool> dicResult)
        {
            foreach (ChannelInfo ci in dicResult.Keys)
            {
                for (int i = ci.Channel; i < ci.Channel + ci.ChannelNum; i++)
                {
                    ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, i);
                    if (m_ucp.StereoCfg[cai] != dicResult[ci])
                    {
                        m_ucp.StereoCfg[cai] = dicResult[ci];

                        //在设定Stereo的时候要把不都具有相同段数的Flt取两者最小的。
                        if (m_ucp.StereoCfg[cai])
                        {
                            // A bus channel set to stereo gets a filter count of 0 instead of
                            // being paired.
                            if (cai.ChArea == CHAREA.AudioBus)
                            { //暂时按1：1设定
                                m_ucp.FilterNums[cai] = 0;
                            }
                            else
                            {
                                int nPairedChannel;
                                // Odd channels pair with the next even one, so 1 pairs with 2 and
                                // 3 with 4. Both members end with the smaller count: channel 3
                                // with 5 filters and channel 4 with 3 leaves both at 3.
                                if (i % 2 == 1) //奇数
                                { nPairedChannel = i + 1; }
                                else
                                { nPairedChannel = i - 1; }

                                ChannelAreaInfo cai_paired = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, nPairedChannel);

                                if (m_ucp.FilterNums[cai] > m_ucp.FilterNums[cai_paired])
                                { m_ucp.FilterNums[cai] = m_ucp.FilterNums[cai_paired]; }
                                else
                                { m_ucp.FilterNums[cai_paired] = m_ucp.FilterNums[cai]; }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 切换Page的Activity
        /// </summary>
        /// <returns></returns>
        private bool OnSetInactive()
        {
            if (m_bChanged)
            {
                m_bChanged = false;

                // Input, output and bus results are committed in that order, each through the same
                // per-channel comparison.
                this.CommitResult(m_sccInput.GetResult());
                this.CommitResult(m_sccOutput.GetResult());
                this.CommitResult(m_sccBus.GetResult());
            }
 
            return true;
        }

        /// <summary>
        /// 向前推进Page
        /// </summary>
        /// <returns></returns>
        public bool OnWizardBack()
        {
            return OnSetInactive();
        }

        /// <summary>
        /// 向后推进Page
        /// </summary>
        /// <returns></returns>
        public bool OnWizardNext()
        {
            return OnSetInactive();
        }

        /// <summary>
        /// 完成Page
        /// </summary>
        /// <returns></returns>
        public bool OnWizardFinish()
        {
            // Finish commits pending changes to m_ucp, as Back and Next do.
            return OnSetInactive();
        }


        /// <summary>
        /// Always enabled, whatever channels m_ucp holds.
        /// </summary>
        public bool IsPageEnabled()
        {
            return true;
        }
        #endregion
    }
}
