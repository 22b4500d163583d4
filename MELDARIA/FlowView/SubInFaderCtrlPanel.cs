/*
 * Edits one SubInFaderObj. BindObject makes it the DataContext, and the slider and the numeric box
 * change its FaderPos and FaderGain through bindings. Ctrl+double-click on the slider resets it,
 * and clicking the numeric box's text opens a gain dialog. Moving the mouse off the panel raises
 * CloseEvent, and the panel leaves it to the host to dismiss it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// Interaction logic for SubInFaderCtrlPanel.xaml
    /// </summary>
    public partial class SubInFaderCtrlPanel : UserControl, IBindSubInFaderObject
    {
        //マウスが離れた時の閉じるイベント
        public event EventHandler CloseEvent;
        public SubInFaderCtrlPanel()
        {
            try
            {
                InitializeComponent();

                this.MouseLeave += new MouseEventHandler(Panel_MouseLeave);

                // Two-way, so dragging the slider writes FaderPos on whatever object BindObject
                // set as DataContext. Until then the binding has no source.
                Binding binding = new Binding("FaderPos");
                binding.Mode = BindingMode.TwoWay;
                m_Fader.SetBinding(RangeBase.ValueProperty, binding);
                m_Fader.Maximum = 4095;
                m_Fader.Minimum = 0;

                m_nudFaderValue.BindParameter("FaderGain", "FaderValueString");
                // Values are tenths of a dB, since the gain dialog divides and multiplies by 10.
                // So -700 to 100 means -70.0 dB to +10.0 dB, in steps of 0.1 dB.
                m_nudFaderValue.SetValueMinMaxSmallChange(-700, 100, 1);
                m_nudFaderValue.SetToolTipText("FaderValue(dB)");

                m_Fader.MouseDoubleClick += new MouseButtonEventHandler(Fader_MouseDoubleClick);
                m_nudFaderValue.MouseLeftButtonDown += new MouseButtonEventHandler(m_nudFaderValue_MouseLeftButtonDown);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public SubInFaderObj ActiveObject
        {
            get;
            private set;
        }

        private void Panel_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (CloseEvent != null)
                {
                    CloseEvent(this, new EventArgs());
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void Fader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Ctrlでないなら処理しない
                if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
                {
                    return;
                }
                // Sets the slider to the position FaderObj.GetFaderPos gives for 0. The two-way
                // binding then writes it to FaderPos.
                m_Fader.Value = FaderObj.GetFaderPos(0);
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_nudFaderValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //テキスト部分のクリックで入力
                if (e.OriginalSource is TextBlock)
                {
                    var objFader = this.ActiveObject;
                    // BindObject must first have supplied an enabled object; otherwise the click
                    // does nothing.
                    if (objFader == null || objFader.IsEnabled == false)
                    {
                        return;
                    }
                    SingleValueDlg dlg = new SingleValueDlg("Gain Setting", "Gain (dB)", objFader.FaderGain / 10.0);
                    dlg.Owner = Window.GetWindow(this);
                    var result = dlg.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        // The cast truncates toward zero, so 3.55 becomes 35 and -3.55 becomes
                        // -35. Cancelling leaves the gain unchanged.
                        objFader.FaderGain = (int)(dlg.Value * 10.0);
                    }
                }
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        #region IBindSubInFaderObject メンバ

        public void BindObject(SubInFaderObj objFader)
        {
            this.ActiveObject = objFader;
            this.DataContext = this.ActiveObject;
        }

        #endregion

    }
}
