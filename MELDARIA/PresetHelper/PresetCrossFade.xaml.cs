/*
 * Shows a dialog for editing each preset memory's cross-fade time, with one extra panel under the
 * key -1 that stands for all presets at once. The constructor builds the panels from the stored
 * times and keeps them in a dictionary by memory number. Every panel's ValueChanged goes to one
 * handler, which tracks invalid panels and enables OK only when none are left. When all memory
 * times match, the all-presets panel is shown with that shared value. OK writes back only the
 * times that differ from the stored ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.PresetHelper
{
    /// <summary>
    /// プリセットのクロスフェード時間を設定
    /// </summary>
    public partial class PresetCrossFade : Window
    {
        /// <summary>
        /// Panels whose current input is invalid, each kept at most once; OK is enabled only while
        /// this is empty.
        /// </summary>
        List<Object> m_lstInvalid = new List<Object>();
        /// <summary>
        /// Panels by memory number, with -1 for the all-presets panel; the handler and
        /// CheckTrueForAll index it directly, so every enumerated memory must have an entry.
        /// </summary>
        Dictionary<int, PresetCrossFadePanel> m_dicPanels = new Dictionary<int, PresetCrossFadePanel>();

        /// <summary>
        /// コンストラクタ。
        /// UIの設定を行う
        /// </summary>
        public PresetCrossFade()
        {
            try
            {
                InitializeComponent();

                #region ウィンドウタイトルの設定
                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.CROSSFADETIME;
                #endregion

                #region ボタンの設定
                m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
                #endregion

                // The all-presets panel goes into its own dock area, separate from the per-memory
                // list, and starts at 0 until CheckTrueForAll sets its state.
                PresetCrossFadePanel pcfp;
                pcfp = new PresetCrossFadePanel(-1, 0);
                DockPanel.SetDock(pcfp, Dock.Top);
                m_dpAll.Children.Add(pcfp);
                pcfp.ValueChanged += new RoutedEventHandler(pcfp_ValueChanged);
                m_dicPanels[-1] = pcfp;

                // Every number from MemoryEnumeration must be a key here, or the indexer throws
                // and the constructor logs and rethrows.
                Dictionary<int, int> dicTimes = DataStatic.GetCrossFadeTimes();
                foreach (int nMem in DataConst.MemoryEnumeration())
                {
                    pcfp = new PresetCrossFadePanel(nMem, dicTimes[nMem]);
                    DockPanel.SetDock(pcfp, Dock.Top);
                    m_dpParams.Children.Add(pcfp);
                    pcfp.ValueChanged += new RoutedEventHandler(pcfp_ValueChanged);
                    m_dicPanels[nMem] = pcfp;
                }
                // Runs after all panels exist, so the all-presets panel starts out matching the
                // loaded times.
                CheckTrueForAll();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// クロスフェードパネルの値が変更されたときに呼ばれる
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        void pcfp_ValueChanged(object sender, RoutedEventArgs e)
        {
            // The event is routed, so the panel that changed is taken from OriginalSource; other
            // sources skip straight to the OK button update.
            PresetCrossFadePanel pcfp = e.OriginalSource as PresetCrossFadePanel;
            if (pcfp != null)
            {
                if (pcfp.Valid == false)
                {
                    if (!m_lstInvalid.Contains(pcfp)) m_lstInvalid.Add(pcfp);
                }
                else
                {
                    // Remove does nothing if the panel was not listed.
                    m_lstInvalid.Remove(pcfp);

                    // 全プリセット指定
                    if (pcfp.MemoryNo == -1)
                    {
                        foreach (int nMem in DataConst.MemoryEnumeration())
                        {
                            // The handler is detached around CopyTo so that any ValueChanged
                            // raised during the copy does not re-enter this method; removing a new
                            // delegate works because delegates compare by target and method.
                            m_dicPanels[nMem].ValueChanged -= new RoutedEventHandler(pcfp_ValueChanged);
                            m_dicPanels[nMem].CopyTo(pcfp);
                            m_dicPanels[nMem].ValueChanged += new RoutedEventHandler(pcfp_ValueChanged);
                        }
                        // After the all-presets value is applied, no panel is counted as invalid,
                        // so OK becomes enabled below.
                        m_lstInvalid.Clear();
                    }
                // 指定値がすべて等しいか
                    else
                    {
                        // Any single memory change may make the times equal or unequal, so the
                        // all-presets panel is re-evaluated.
                        CheckTrueForAll();
                    }
                }
            }

            if (m_lstInvalid.Count == 0)
            {
                m_btnOK.IsEnabled = true;
            }
            else
            {
                m_btnOK.IsEnabled = false;
            }
        }

        /// <summary>
        /// OKボタンの処理。
        /// クロスフェードの値を保存する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<int, int> dicOld = DataStatic.GetCrossFadeTimes();
            Dictionary<int, int> dicNew = new Dictionary<int, int>();
            foreach (int nMem in DataConst.MemoryEnumeration())
            {
                // Only changed times are sent, so an unchanged dialog passes an empty dictionary.
                if (m_dicPanels.ContainsKey(nMem))
                {
                    if (dicOld[nMem] != m_dicPanels[nMem].CrossFadeTime)
                    {
                        dicNew[nMem] = m_dicPanels[nMem].CrossFadeTime;
                    }
                }
            }
            DataStatic.SetCrossFadeTimes(dicNew);
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 指定値がすべて等しいかチェック
        /// </summary>
        private void CheckTrueForAll()
        {
            // -1 marks that no time has been read yet. For times 5, 5, 5 the all-presets panel
            // gets 5; for 5, 5, 3 the loop stops at 3 and it is disabled.
            int nTime = -1;
            bool bTrue = true;
            foreach (int nMem in DataConst.MemoryEnumeration())
            {
                if (nTime == -1)
                {
                    nTime = m_dicPanels[nMem].CrossFadeTime;
                }
                else
                {
                    if (nTime != m_dicPanels[nMem].CrossFadeTime)
                    {
                        bTrue = false;
                        break;
                    }
                }
            }
            // With no memories at all, bTrue stays true and EnableTrueForAll gets -1.
            if (bTrue)
            {
                m_dicPanels[-1].EnableTrueForAll(nTime);
            }
            else
            {
                m_dicPanels[-1].DisableTrueForAll();
            }
        }
    }
}
