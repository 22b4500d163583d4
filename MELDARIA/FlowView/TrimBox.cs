/*
 * Shows a channel's input trim as a gain up/down control and a polarity toggle, both bound to a
 * trim object. BindObject has to follow construction. It makes the trim object the DataContext,
 * binds the protection level and wires both controls. Their IsEnabled is set once there and
 * re-applied in OnProtectionLevelChanged. Copy, paste and clear go straight through the trim
 * object, and paste needs only edit permission and data in the IN_TRIM format.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MELDARIA.LANVEMEX;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
	public class TrimBox: BoxButton, MELDARIA.FaderCtrl.Logic.IBindTrimObject
	{
        #region Property
        public MELDARIA.FaderCtrl.Logic.TrimObj ActiveObject { get; private set; }
        #endregion

        #region Constructor
        public TrimBox(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, BOXTYPE.IN_TRIM, cai, nOrder)
        {
            try
            {
                // FindResource throws on a missing key; the error is logged and rethrown so
                // construction fails.
                ControlTemplate ct = this.FindResource("ControlTemplate_TrimBox") as ControlTemplate;
                m_BoxButton.Template = ct;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                throw ex;
            }
        }
        #endregion

        #region Event Handler
        public override void BoxButton_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The base handler is not called, so base double-click handling does not run for trim
            // boxes; exceptions here are logged and not rethrown.
            try
            {
                Border bd = e.OriginalSource as Border;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion 

        #region IBindTrimObject Implement
        public void BindObject(MELDARIA.FaderCtrl.Logic.TrimObj objTrim)
        {
            ActiveObject = objTrim;
            this.DataContext = objTrim;

            this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));

            LANVEMEXCtrl.NumericUpDownCtrl numUpDnCtrlTrim = m_BoxButton.Template.FindName("m_nudTrim", m_BoxButton) as LANVEMEXCtrl.NumericUpDownCtrl;
            if (numUpDnCtrlTrim != null)
            {
                // Binds the control to the TrimGain and TrimGainString paths.
                numUpDnCtrlTrim.BindParameter("TrimGain", "TrimGainString");
                // Range -150 to 150 in steps of 1, so going from one end to the other takes 300
                // steps.
                numUpDnCtrlTrim.SetValueMinMaxSmallChange((-150), 150, 1);
                numUpDnCtrlTrim.SetToolTipText("Gain(dB)");
                numUpDnCtrlTrim.IsEnabled = this.IsEnableEdit();
            }

            ToggleButton btnPolarity = m_BoxButton.Template.FindName("m_btnPolarity", m_BoxButton) as ToggleButton;
            if (btnPolarity != null)
            {
                // Two-way so toggling writes IsPolarityInverse back; the label follows
                // IsPolarityString one-way.
                Binding PolarityBinding = new Binding("IsPolarityInverse");
                PolarityBinding.Mode = BindingMode.TwoWay;
                btnPolarity.SetBinding(ToggleButton.IsCheckedProperty, PolarityBinding);
                btnPolarity.SetBinding(ContentControl.ContentProperty, "IsPolarityString");
                // Set once here as a plain value; OnProtectionLevelChanged updates it.
                btnPolarity.IsEnabled = this.IsEnableEdit();
            }
        }
        #endregion

        public override object SerializeData()
        {
            return ActiveObject.GetDBEntity();
        }

        public override bool PasteBoxData(System.Windows.IDataObject objData)
        {
            if (IsEnablePaste(objData))
            {
                object obj = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                if (obj != null)
                {
                    // Returns true after Paste without checking its outcome; null data returns
                    // false.
                    this.ActiveObject.Paste(obj);
                    return true;
                }
            }

            return false;
        }

        public override void ClearBoxData()
        {
            this.ActiveObject.ClearData();
        }

        public override bool IsEnablePaste(System.Windows.IDataObject objData)
        {
            if (this.IsEnableEdit() == false)
            {
                return false;
            }

            // No content check is made: any object stored under the IN_TRIM format is accepted.
            if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(BoxType)))
            {
                return true;
            }

            return false;
        }

        protected override void OnProtectionLevelChanged()
        {
            // Both controls had IsEnabled set as plain values in BindObject, so each is
            // re-evaluated here before the base handling runs.
            LANVEMEXCtrl.NumericUpDownCtrl numUpDnCtrlTrim = m_BoxButton.Template.FindName("m_nudTrim", m_BoxButton) as LANVEMEXCtrl.NumericUpDownCtrl;
            if (numUpDnCtrlTrim != null)
            {
                numUpDnCtrlTrim.IsEnabled = this.IsEnableEdit();
            }

            ToggleButton btnPolarity = m_BoxButton.Template.FindName("m_btnPolarity", m_BoxButton) as ToggleButton;
            if (btnPolarity != null)
            {
                btnPolarity.IsEnabled = this.IsEnableEdit();
            }

            base.OnProtectionLevelChanged();
        }
	}
}
