/*
 * Builds the console meter strip from a two-column level-status array, with one row per module
 * position. A row becomes a mono MeterPanel when its second column is null, or a stereo
 * MeterPanelS when that column is set. DataConst.IsConsoleEncoder decides whether the meter goes
 * into the fader panel or the encoder panel. Binding happens once: after the first non-empty array
 * is kept, later calls return at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MeterPanel
{
    /// <summary>
    /// ConsoleLevelMonitorPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ConsoleLevelMonitorPanel : IBindLevelStatusStereoObjects
    {
        #region Members
        /// <summary>
        /// Holds the array from the first successful bind; while it is null, BindObjects may still
        /// run.
        /// </summary>
        private LevelStatusObj[,] m_aryLevelObj = null;
        #endregion

        #region Property
        public FaderLayer Layer { get; private set; }
        #endregion // Property

        #region Constructor
        public ConsoleLevelMonitorPanel(FaderLayer nLayer)
        {
            try
            {
                InitializeComponent();

                Layer = nLayer;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion

        #region Method
        public void BindObjects(LevelStatusObj[,] objects)
        {
            if (m_aryLevelObj != null) return;

            if (objects != null && objects.Length > 0)
            {
                m_aryLevelObj = objects;
                m_panelFader.Children.Clear();
                m_panelEncoder.Children.Clear();
                m_panelName.Children.Clear();

                MeterPanel mp;
                bool IsOdd;
                MeterPanelS mps;

                // Module positions are one-based, so position n reads row n − 1; column 1 is
                // passed to MeterPanelS as its second level object.
                foreach (int nModulePos in DataConst.ConsoleModuleEnumeration())
                {
                    if (objects[nModulePos - 1, 1] == null)
                    {
                        mp = new MeterPanel();
                        if (! DataConst.IsConsoleEncoder(nModulePos))
                        {
                            mp.BindObject(objects[nModulePos - 1, 0], nModulePos);
                            m_panelFader.Children.Add(mp);
                        }
                        else
                        {
                            // Encoder modules are labelled with the position minus
                            // DataConst.M_CONSOLEFADERNUM rather than the raw position.
                            mp.BindObject(objects[nModulePos - 1, 0], nModulePos - DataConst.M_CONSOLEFADERNUM);
                            m_panelEncoder.Children.Add(mp);
                        }
                    }
                    else
                    {
                        IsOdd = false;
                        // IsOdd becomes true when the row's first channel number is even, and it
                        // is passed to MeterPanelS as bRch, which swaps left and right; for
                        // example, channel 2 in column 0 ends up on the right meter.
                        if (objects[nModulePos - 1, 0].AreaInfo.Channel % 2 == 0)
                        {
                            IsOdd = true;
                        }

                        mps = new MeterPanelS();
                        if (! DataConst.IsConsoleEncoder(nModulePos))
                        {
                            mps.BindObject(objects[nModulePos - 1, 0], objects[nModulePos - 1, 1], nModulePos, IsOdd);
                            m_panelFader.Children.Add(mps);
                        }
                        else
                        {
                            mps.BindObject(objects[nModulePos - 1, 0], objects[nModulePos - 1, 1], nModulePos - DataConst.M_CONSOLEFADERNUM, IsOdd);
                            m_panelEncoder.Children.Add(mps);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
