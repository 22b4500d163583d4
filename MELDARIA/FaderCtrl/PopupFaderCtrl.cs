/*
 * Provides a single slider whose range, step sizes and bound value are all set by the caller after
 * construction. Holding Ctrl while double-clicking returns the slider to zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// PopupFaderCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class PopupFaderCtrl : UserControl
    {
        #region Constructor
        public PopupFaderCtrl()
        {
            try
            {
                InitializeComponent();

                m_Fader.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(Fader_MouseDoubleClick);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        void Fader_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Any held Control key, alone or with other modifiers, triggers the reset; a plain
                // double-click leaves the value unchanged.
                if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
                {
                    this.m_Fader.Value = 0f;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        } 
        #endregion

        #region Public function

        public void SetValueMinMaxSmallChange(double min, double max, double smallchange)
        {
            this.m_Fader.Minimum = min;
            this.m_Fader.Maximum = max;
            this.m_Fader.SmallChange = smallchange;
            // The page step is five small steps: a small change of 0.5 gives a large change of
            // 2.5.
            this.m_Fader.LargeChange = smallchange * 5;
        }

        public void BindFaderParameter(string pathValue)
        {
            // The path resolves against the slider's data context, and the two-way mode writes
            // slider movements back to that source property.
            Binding bind = new Binding(pathValue);
            bind.Mode = BindingMode.TwoWay;

            this.m_Fader.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, bind);
        } 
        #endregion

    }
}
