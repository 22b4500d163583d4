/*
 * Popup-style editor for one fader's gain: a slider and a numeric box both bind to FaderGain on
 * whatever FaderObj BindObject makes the DataContext. Moving the mouse off the panel raises
 * CloseEvent, and a Ctrl+double-click on the slider sets its value back to 0. LANVEMEXSlider is a
 * Slider whose keyboard and track steps are counted in gain rather than raw position. It converts
 * the position to a gain and back through FaderObj and FaderPositionTable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.LANVEMEX.Converters;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl
{///////////////////////////////////////////////////////////////////
    /// <summary>
    /// FaderCtrlPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FaderCtrlPanel : UserControl, IBindFaderObject
    {///////////////////////////////////////////////////////////////////
        public FaderCtrlPanel()
        {
            try
            {
                InitializeComponent();

                this.MouseLeave += new MouseEventHandler(Panel_MouseLeave);
                
                // The binding has no Source, so it does nothing until BindObject sets the
                // DataContext; TwoWay writes slider moves back into FaderGain.
                Binding b = new Binding("FaderGain");
                b.Mode = BindingMode.TwoWay;
                m_Fader.SetBinding(Slider.ValueProperty, b);
                // The slider and the numeric box share the range -700 to 100, so either control
                // can show any value the other writes.
                m_Fader.Maximum = 100;
                m_Fader.Minimum = -700;
                m_Fader.LargeChange = 5;
                m_Fader.MouseDoubleClick += new MouseButtonEventHandler(Fader_MouseDoubleClick);

                m_nudFaderValue.BindParameter("FaderGain", "FaderValueString");
                // Uses the same range as the slider, stepping by 1.
                m_nudFaderValue.SetValueMinMaxSmallChange(-700, 100, 1);
                m_nudFaderValue.SetToolTipText("FaderValue(dB)");
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }///////////////////////////////////////////////////////////////////
        public FaderObj ActiveObject { get; private set; }
        /// <summary>
        /// 閉じるイベント
        /// </summary>
        public event EventHandler CloseEvent = null;

        /// <summary>
        /// Every mouse exit raises CloseEvent; with no subscriber, only Handled is set.
        /// </summary>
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
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void Fader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {

                // Returns unless Ctrl is held, so a plain double-click leaves the value alone.
                if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
                {
                    return;
                }

                // Through the two-way binding, this also writes 0 to FaderGain on the bound
                // object.
                m_Fader.Value = 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region IBindFaderObject メンバ
        
        /// <summary>
        /// Setting DataContext here is what brings all the FaderGain bindings created in the
        /// constructor to life.
        /// </summary>
        public void BindObject(FaderObj objFader)
        {
            ActiveObject = objFader;
            this.DataContext = ActiveObject;
        }

        #endregion
    }///////////////////////////////////////////////////////////////////


    public class LANVEMEXSlider : Slider
    {///////////////////////////////////////////////////////////////////
        /// <summary>
        /// Steps in gain, not position: the current position becomes a gain, ToRealGain adjusts it,
        /// nStep is added, and GetFaderPos maps the result back to a position. A step of 1
        /// therefore changes the gain by 1, whatever position distance that means.
        /// </summary>
        private void ChangeSliderValue(int nStep)
        {///////////////////////////////////////////////////////////////////
            // Value is cast to int first, so any fractional part of the position is dropped before
            // the lookup.
            int nGain = FaderObj.GetFaderGain((int)this.Value);
            nGain = FaderPositionTable.ToRealGain(nGain);
            nGain += nStep;

            int pos = FaderObj.GetFaderPos(nGain);

            this.Value = pos;
        }///////////////////////////////////////////////////////////////////

        /// <summary>
        /// Large changes move the gain by 5, and small changes below move it by 1.
        /// </summary>
        protected override void OnIncreaseLarge()
        {///////////////////////////////////////////////////////////////////
            ChangeSliderValue(5);
        }///////////////////////////////////////////////////////////////////

        protected override void OnDecreaseLarge()
        {///////////////////////////////////////////////////////////////////
            ChangeSliderValue(-5);
        }///////////////////////////////////////////////////////////////////

        protected override void OnIncreaseSmall()
        {///////////////////////////////////////////////////////////////////
            ChangeSliderValue(1);
        }///////////////////////////////////////////////////////////////////

        protected override void OnDecreaseSmall()
        {///////////////////////////////////////////////////////////////////
            ChangeSliderValue(-1);
        }///////////////////////////////////////////////////////////////////

        /// <summary>
        /// These empty overrides stop the maximize and minimize commands, such as the End and Home
        /// keys, from changing the value.
        /// </summary>
        protected override void OnMaximizeValue()
        {
        }

        protected override void OnMinimizeValue()
        {
        }
        
    }///////////////////////////////////////////////////////////////////
}
