using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MELDARIA.FBSCtrl.Logic;

namespace MELDARIA.FBSCtrl
{
    /// <summary>
    /// Bar of the feedback suppressor view; as the EQ view's bar, its button asks the view to
    /// switch between graph and table. Below it are the channel's mode (dynamic on/off, ratio) and
    /// the unit's commands (start/stop of the auto mode, clear auto, clear dynamic).
    /// </summary>
    public class FBSPanel : MELDARIA.EQCtrl.EQPanel, IBindFBSModeObject, IBindFBSControlObject
    {
        private StackPanel m_spMode = new StackPanel();
        private StackPanel m_spControl = new StackPanel();
        private ComboBox m_cmbRatio = new ComboBox();
        private FBSControlObj m_objControl;

        public FBSPanel()
        {
            UIElement btnTable = (UIElement)Content;
            StackPanel spMain = new StackPanel();
            Content = spMain;
            spMain.Children.Add(btnTable);
            spMain.Children.Add(m_spMode);
            spMain.Children.Add(m_spControl);
            m_spControl.IsEnabled = false;

            ToggleButton btnDynamic = new ToggleButton();
            btnDynamic.ContentStringFormat = "Dynamic {0}";
            btnDynamic.SetBinding(ContentControl.ContentProperty, "IsDynamicModeOnString");
            btnDynamic.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsDynamicModeOn") { Mode = BindingMode.TwoWay });
            m_spMode.Children.Add(btnDynamic);

            // The start of the auto mode needs a ratio above 0, which the control object holds.
            m_cmbRatio.ItemsSource = FBSModeObj.tbRatioString;
            m_cmbRatio.SetBinding(Selector.SelectedIndexProperty, new Binding("Ratio") { Mode = BindingMode.TwoWay });
            m_cmbRatio.SelectionChanged += (sender, e) =>
            {
                if (m_objControl != null)
                {
                    m_objControl.Ratio = m_cmbRatio.SelectedIndex;
                }
            };
            m_spMode.Children.Add(m_cmbRatio);

            Button btnStart = AddCommandButton(null, "IsStartAutoModeEnabled", () => m_objControl.StartAutoMode());
            btnStart.SetBinding(ContentControl.ContentProperty, "AutoModeLabel");
            AddCommandButton("Clear Auto", "IsClearAutoModeEnabled", () => m_objControl.ClearAuto());
            AddCommandButton("Clear Dynamic", "IsClearDynamicModeEnabled", () => m_objControl.ClearDynamic());
        }

        private Button AddCommandButton(string sLabel, string sEnabledPath, System.Action dlgCommand)
        {
            Button btn = new Button();
            btn.Content = sLabel;
            btn.SetBinding(UIElement.IsEnabledProperty, sEnabledPath);
            btn.Click += (sender, e) => dlgCommand();
            m_spControl.Children.Add(btn);
            return btn;
        }

        public void BindObject(FBSModeObj objFBSMode)
        {
            m_spMode.DataContext = objFBSMode;
        }

        public void BindObject(FBSControlObj objFBSControl)
        {
            m_objControl = objFBSControl;
            m_objControl.Ratio = m_cmbRatio.SelectedIndex;
            m_spControl.DataContext = objFBSControl;
            m_spControl.IsEnabled = true;
        }
    }
}
