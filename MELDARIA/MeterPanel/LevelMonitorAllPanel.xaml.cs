/*
 * Shows one meter per level status object that belongs to the panel's LevelArea, and highlights
 * the active channel. BindObjects builds the meters once and then reapplies ActiveLAI, which
 * callers may set before binding; ChangeActivePanel can move the highlight later.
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
    /// LevelMonitorAllPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class LevelMonitorAllPanel : IBindLevelStatusObjects, IActivateMeterPanel
    {
        #region Members
        private LevelStatusObj[] m_aryLevelObj = null;
        #endregion

        #region Property
        public LEVELAREA LevelArea { get; private set; }
        public LevelAreaInfo ActiveLAI { get; set; }
        #endregion // Property

        #region Constructor
        public LevelMonitorAllPanel(LEVELAREA nLevelArea)
        {
            try
            {
                InitializeComponent();

                LevelArea = nLevelArea;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion

        #region Method
        public void BindObjects(LevelStatusObj[] objects)
        {
            if (m_aryLevelObj != null) return;

            if (objects != null && objects.Length > 0)
            {
                m_aryLevelObj = objects;
                m_panel.Children.Clear();
                m_panelName.Children.Clear();

                MeterPanel mp;
                foreach (LevelStatusObj obj in objects)
                {
                    if (obj.AreaInfo.LevelArea == LevelArea)
                    {
                        mp = new MeterPanel();
                        mp.BindObject(obj);
                        m_panel.Children.Add(mp);
                    }
                }

                // Needed because ActiveLAI may have been assigned before any meters existed, when
                // there was nothing to highlight.
                ChangeActivePanel(ActiveLAI);
            }
        }

        public void ChangeActivePanel(LevelAreaInfo lai)
        {
            ActiveLAI = lai;

            // A null LevelAreaInfo is stored but leaves every current highlight as it was.
            if (ActiveLAI != null)
            {
                bool IsStereo = false;
                bool IsActive;
                // Every child is cast to MeterPanel, which holds because BindObjects adds only
                // MeterPanel instances.
                foreach (MeterPanel panel in m_panel.Children)
                {
                    IsActive = false;
                    // When the active info belongs to another area, every meter here is switched
                    // off.
                    if (ActiveLAI.LevelArea == LevelArea)
                    {
                        if (panel.ActiveObject.AreaInfo.Channel == ActiveLAI.Channel)
                        {
                            IsActive = true;
                            if (panel.ActiveObject.IsStereo)
                                IsStereo = true;
                        }
                        // IsStereo carries over between iterations, so the partner channel is lit
                        // only if it comes after the matching meter; for example, active channel 5
                        // on a stereo meter lights channels 5 and 6, but on a mono meter only
                        // channel 5.
                        if (IsStereo && panel.ActiveObject.AreaInfo.Channel == ActiveLAI.Channel + 1)
                        {
                            IsActive = true;
                            IsStereo = false;
                        }
                    }
                    panel.SetActiveExpression(IsActive);
                }
            }
        }

        #endregion
    }
}
