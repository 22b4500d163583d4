/*
 * Drives a level fader and a numeric box for the Gain of the attached MatrixSubObj. Attach makes
 * the object the DataContext, so both controls read and write its Gain through the bindings set up
 * in the constructor; the object is also kept for the level dialog. Ctrl plus double-click on the
 * slider sets it to 0. Clicking the numeric box's text opens a dialog that writes Gain directly.
 * Close removes the event hookups and clears both references, and the handlers stay attached until
 * it is called.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.MatrixCtrl
{
    /// <summary>
    /// MatrixFaderCtrl.xaml 的互動邏輯
    /// </summary>
    public partial class MatrixFaderCtrl : UserControl
    {
        public MatrixFaderCtrl()
        {
            try
            {
                InitializeComponent();

                // Fader range is -70 to 0 in steps of 1, and the numeric box below gets the same
                // limits so both controls agree.
                m_Fader.Maximum = 0;
                m_Fader.Minimum = -70;
                m_Fader.LargeChange = 1;
                m_Fader.SmallChange = 1;

                // The path is relative with no Source, so it resolves against the DataContext that
                // Attach sets; until then the fader has nothing to bind to.
                System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Gain");
                binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                m_Fader.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, binding);
                m_nudFaderValue.SetValueMinMaxSmallChange(-70, 0, 1);
                m_nudFaderValue.BindParameter("Gain", "GainText");

                m_Fader.MouseDoubleClick += new MouseButtonEventHandler(Fader_MouseDoubleClick);
                m_nudFaderValue.MouseLeftButtonDown += new MouseButtonEventHandler(m_nudFaderValue_MouseLeftButtonDown);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        public MatrixSubObj ActiveMatrixObj { get; private set; }
        private void Fader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A plain double-click does nothing; only with Ctrl held does it snap the fader to
                // 0, which the two-way binding writes back to Gain.
                if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) <= 0)
                {
                    return;
                }
                m_Fader.Value = 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        private void m_nudFaderValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only clicks that land on a TextBlock inside the numeric box open the dialog;
                // clicks on its other parts fall through.
                if (e.OriginalSource is System.Windows.Controls.TextBlock)
                {
                    var obj = ActiveMatrixObj;
                    if (obj != null && obj.IsEnabled)
                    {
                        var dlg = new SingleValueDlg("Level Setting", "Level (dB)", obj.Gain)
                        {
                            Owner = System.Windows.Window.GetWindow(this)
                        };
                        if (dlg.ShowDialog().GetValueOrDefault())
                        {
                            // The int cast truncates the dialog value toward zero, so -12.7
                            // becomes -12. Errors in this handler are only logged, not rethrown as
                            // in the other handlers.
                            obj.Gain = (int)dlg.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        public void Close()
        {
            // A new delegate for the same instance method compares equal, so this removes the
            // handler added in the constructor.
            m_Fader.MouseDoubleClick -= new MouseButtonEventHandler(Fader_MouseDoubleClick);
            m_nudFaderValue.MouseLeftButtonDown -= new MouseButtonEventHandler(m_nudFaderValue_MouseLeftButtonDown);
            m_nudFaderValue.Close();
            ActiveMatrixObj = null;
            DataContext = null;
        }
        public void Attach(MELDARIA.MatrixCtrl.Logic.MatrixSubObj objMatrix)
        {
            ActiveMatrixObj = objMatrix;
            DataContext = objMatrix;
        }
    }
}
