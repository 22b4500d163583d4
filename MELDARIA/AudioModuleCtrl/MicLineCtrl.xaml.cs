/*
 * Shows one mic/line input connector of a module, chosen by a connector offset of 0 or 1.
 * BindObject binds the pad combo and the phantom toggle to per-offset property names taken from
 * the AudioModuleConst tables. It also binds the name label, the connector number text, and the
 * protection level for channel plus offset. The phantom toggle's enabled state comes from a
 * converter that reads the pad selection together with the IsEnableEdit delegate. A protection
 * change refreshes that binding and sets the pad's enabled state directly, and SetActiveExpression
 * draws or clears the frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.AudioModuleCtrl.Logic;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.LANVEMEX.Converters;

namespace MELDARIA.AudioModuleCtrl
{
    /// <summary>
    /// MicLine Ctrl
    /// </summary>
    public partial class MicLineCtrl : UserControl, IBindAudioModuleObject, ISetActiveExpression
    {
        /// <summary>
        /// The offset indexes the AudioModuleConst tables and drives the name switch, so only 0 and
        /// 1 get name and number bindings.
        /// </summary>
        public MicLineCtrl(Int32 nOffset)
        {
            try
            {
                InitializeComponent();
                this.ConnectorOffset = nOffset;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Set by BindObject; parent views read its Channel to decide highlighting.
        /// </summary>
        public AudioModuleObj ActiveObject
        {
            get;
            private set;
        }

        public int ConnectorOffset
        {
            get;
            private set;
        }

        //Protection Level
        private static readonly DependencyProperty ProtectionLevelProperty =
            DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel), typeof(MicLineCtrl),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnProtectionLevelChanged)));
        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        }

        //Protection Level Dependency property change callback
        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                MicLineCtrl ctrl = d as MicLineCtrl;
                if (ctrl != null)
                {
                    ctrl.OnProtectionLevelChanged();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        //Protection Level check
        protected Boolean IsEnableEdit()
        {
            // Editing is allowed when the bound protection level is equal to or below the
            // logged-on user level.
            if (ProtectionLevel <= DataDynamic.UserLogonLevel)
            {
                return true;
            }
            return false;
        }

        public void BindObject(AudioModuleObj objAudioModule)
        {
            this.ActiveObject = objAudioModule;
            // DataContext is set first so that the path-only bindings below resolve against the
            // module.
            this.DataContext = ActiveObject;

            //Protection Level binding
            this.SetBinding(MicLineCtrl.ProtectionLevelProperty,
                            BoxProtectionManager.CreateBinding(objAudioModule.UnitID, objAudioModule.ChArea, objAudioModule.Channel + ConnectorOffset,
                                                                Convert.ToInt32(InputBoxOrder.IN_CONNECTOR)));

            //Pad
            PadComboBox pad = this.FindName("m_cmbPad") as PadComboBox;
            // FindName returns null when no element has that name, and the pad binding is then
            // skipped.
            if (pad != null)
            {
                // The property name for this connector's pad is picked from the table by offset.
                Binding b = new Binding(AudioModuleConst.tbPad[ConnectorOffset]);
                b.Mode = BindingMode.TwoWay;
                pad.SetBinding(PadComboBox.SelectedIndexProperty, b);
            }

            //ToggleButton
            ToggleButton tb = this.FindName("m_btnPhantom") as ToggleButton;
            if (tb != null)
            {
                Binding b = new Binding(AudioModuleConst.tbPhantom[ConnectorOffset]);
                b.Mode = BindingMode.TwoWay;
                tb.SetBinding(ToggleButton.IsCheckedProperty, b);

                tb.SetBinding(ToggleButton.ContentProperty, AudioModuleConst.tbPhantomText[ConnectorOffset]);

                Binding bind = new Binding("SelectedIndex");
                bind.Converter = new PadPhantomEnableConverter();
                // The delegate lets the converter read the current edit permission each time it
                // runs; because the protection level is not a source of this binding,
                // OnProtectionLevelChanged has to force UpdateTarget.
                bind.ConverterParameter = new Func<Boolean>(IsEnableEdit);
                bind.ElementName = "m_cmbPad";
                tb.SetBinding(ToggleButton.IsEnabledProperty, bind);
            }

            //Name
            m_lblName.SetBinding(TextBlock.TextProperty, "Name");
            // Offsets other than 0 and 1 leave the name and number text unbound.
            switch (ConnectorOffset)
            {
                case 0:
                    m_lblName.DataContext = ActiveObject.NameObj1;
                    m_txtChannel.SetBinding(TextBlock.TextProperty, "ConnectorNoText1");
                    break;
                case 1:
                    m_lblName.DataContext = ActiveObject.NameObj2;
                    m_txtChannel.SetBinding(TextBlock.TextProperty, "ConnectorNoText2");
                    break;
            }
        }

        public void SetActiveExpression(Boolean bActive)
        {
            // A transparent stroke instead of removing the frame keeps the layout the same in both
            // states.
            var brush = (bActive) ? ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder)
                                  : System.Windows.Media.Brushes.Transparent;
            this.m_rectFrame.Stroke = brush;
        }

        //Change Enable/Disable for ProtectionLevel
        protected void OnProtectionLevelChanged()
        {
            ToggleButton tb = this.FindName("m_btnPhantom") as ToggleButton;
            if (tb != null)
            {
                // Re-running the converter picks up the new result of IsEnableEdit.
                var be = tb.GetBindingExpression(ToggleButton.IsEnabledProperty);
                if (be != null)
                {
                    be.UpdateTarget();
                }
            }

            PadComboBox pad = this.FindName("m_cmbPad") as PadComboBox;
            if (pad != null)
            {
                // The pad has no converter, so it is enabled directly from the protection check.
                pad.IsEnabled = IsEnableEdit();
            }
        }
    }
}
