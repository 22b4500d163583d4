/*
 * Shows comp/leveler settings in a box whose look comes from a fixed template resource. BindObject
 * has to run after construction. It stores the settings object and makes it the DataContext, so
 * the template parts' string paths resolve against it. It then binds the protection level and
 * wires the type-number text and the on/off toggle. Copy, paste and clear all act on the bound
 * object, and the toggle's IsEnabled is re-applied from IsEnableEdit when the protection level
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

using MELDARIA.WPFHelper;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Converters;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
	public class CompLevelerBox: BoxButton, IBindCompLevelerObject
	{
        #region Property
        public CompLevelerObj ActiveObject { get; private set; }
        #endregion

        #region Constructor
        public CompLevelerBox(UnitIDType nUnitID, BOXTYPE nBoxType, ChannelAreaInfo cai, int nOrder)
            :base(nUnitID, nBoxType, cai, nOrder)
        {
            try
            {
                // FindResource throws when the key is missing; the error is logged and rethrown,
                // so no box is built without its template.
                ControlTemplate ct = this.FindResource("ControlTemplate_CompLevelerBox") as ControlTemplate;
                m_BoxButton.Template = ct;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                throw ex;
            }
        }
        #endregion

        #region IBindCompLevelerObject Implements
        public void BindObject(CompLevelerObj objCompLeveler)
        {
            ActiveObject = objCompLeveler;
            this.DataContext = objCompLeveler;

            // The protection source is chosen by unit, channel area, channel and order, so each
            // box tracks the protection of its own position.
            this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));

            // FindName returns null when the template has no part of that name, so each part is
            // wired only if present.
            TextBlock txt_TypeNo = m_BoxButton.Template.FindName("m_txtTypeNo", m_BoxButton) as TextBlock;
            if (txt_TypeNo != null)
            {
                txt_TypeNo.SetBinding(TextBlock.TextProperty, "TypeNoText");
            }

            ToggleButton btn_IsBoxOn = m_BoxButton.Template.FindName("m_btnIsBoxOn", m_BoxButton) as ToggleButton;
            if (btn_IsBoxOn != null)
            {
                // IsChecked is two-way so clicking writes IsBoxOn back; Content reads the same
                // property one-way through the converter.
                Binding isEnableBinding = new Binding("IsBoxOn");
                isEnableBinding.Mode = BindingMode.TwoWay;
                btn_IsBoxOn.SetBinding(ToggleButton.IsCheckedProperty, isEnableBinding);

                Binding ButtonContentBinding = new Binding("IsBoxOn");
                ButtonContentBinding.Converter = new BooleanToOnOffStringConverter();
                btn_IsBoxOn.SetBinding(ContentControl.ContentProperty, ButtonContentBinding);
                // IsEnabled is a plain value taken once here, not a binding, which is why
                // OnProtectionLevelChanged sets it again.
                btn_IsBoxOn.IsEnabled = this.IsEnableEdit();
            }
        }
        #endregion
        
        #region SerializeData
        public override object SerializeData()
        {
            // Needs BindObject to have run, as ActiveObject is unset until then.
            return this.ActiveObject.GetDBEntity();
        }

        public override bool PasteBoxData(System.Windows.IDataObject objData)
        {
            // The same format lookup as IsEnablePaste fetches the data. Null data returns false,
            // and any other object returns true once Paste is called, without inspecting what
            // Paste did.
            if (IsEnablePaste(objData))
            {
                object obj = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                if (obj != null)
                {
                    this.ActiveObject.Paste(obj);
                    return true;
                }
            }

            return false;
        }
        #endregion

        public override void ClearBoxData()
        {
            this.ActiveObject.SetDefault();
        }

        public override bool IsEnablePaste(System.Windows.IDataObject objData)
        {
            // Edit permission is checked before anything is read from the data object.
            if (this.IsEnableEdit() == false)
            {
                return false;
            }

            if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(BoxType)))
            {
                // Only an OUT_COMP box inspects the entity: TYPENO 1 is refused and any other
                // TYPENO is accepted. If the data is not a DBCompLevelerEnt, or the box has
                // another type, the format alone decides.
                if (this.BoxType == BOXTYPE.OUT_COMP)
                {
                    object obj = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                    DBCompLevelerEnt dBEnt = obj as DBCompLevelerEnt;
                    if (dBEnt != null)
                    {
                        if (dBEnt.TYPENO == 1)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                return true;
            }

            return false;
        }

        protected override void OnProtectionLevelChanged()
        {
            ToggleButton btn_IsBoxOn = m_BoxButton.Template.FindName("m_btnIsBoxOn", m_BoxButton) as ToggleButton;
            if (btn_IsBoxOn != null)
            {
                // The toggle's enabled state is re-evaluated here, before the base handling runs.
                btn_IsBoxOn.IsEnabled = this.IsEnableEdit();
            }
            
            base.OnProtectionLevelChanged();
        }
    }
}
