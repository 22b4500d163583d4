/*
 * Shows one delay item as a box button whose template is set once in the constructor. BindObject
 * sets an IDelayObj as both ActiveObject and DataContext, binds the delay text and the on/off
 * toggle straight away, and adds a protection-level binding. Serialize, paste and clear then act
 * on that object. OnProtectionLevelChanged keeps the toggle's enabled state in step with
 * IsEnableEdit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// Box Button Class for DelayItem.
    /// </summary>
    public class DelayBox : BoxButton, IBindDelayObject
    {
        #region Constructor
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="nType">Input Unit Type.</param>
        /// <param name="nBoxType">Dynamics BoxType.</param>
        public DelayBox(UnitIDType nUnitID, BOXTYPE nBoxType, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, nBoxType, cai, nOrder)
        {
            // FindResource throws when the key is missing; the exception is logged and rethrown,
            // so the box is not created.
            try
            {
                ControlTemplate ct = FindResource("ControlTemplate_DelayBox") as ControlTemplate;
                this.m_BoxButton.Template = ct;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Typed as the interface, so any IDelayObj implementation can be bound; it stays null
        /// until BindObject runs.
        /// </summary>
        public IDelayObj ActiveObject { get; private set; }
        #endregion

        #region Function       
        /// <summary>
        /// Bind DB Object.
        /// </summary>
        /// <param name="objDelay">DelayObj.</param>
        public void BindObject(IDelayObj objDelay)
        {
            this.ActiveObject = objDelay;
            // Set before the part bindings below, whose paths resolve against this DataContext.
            this.DataContext = objDelay;
            this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(this.UnitID, this.ChArea, this.Channel, this.Order));
            
            // Unlike AutomixBox, the parts are bound inline in the template set by the
            // constructor. Each null check skips a part the template lacks.
            TextBlock txtDelay = this.m_BoxButton.Template.FindName("m_txtDelay", this.m_BoxButton) as TextBlock;
            if (txtDelay != null)
            {
                txtDelay.SetBinding(TextBlock.TextProperty, "DelayText");
            }

            ToggleButton tgbIsDelayOn = this.m_BoxButton.Template.FindName("m_btnIsDelayOn", this.m_BoxButton) as ToggleButton;
            if (tgbIsDelayOn != null)
            {
                // IsChecked writes back to IsDelayOn. Content reads the ready-made DelayOnOffText
                // from the object instead of converting the boolean here.
                Binding b = new Binding("IsDelayOn");
                b.Mode = BindingMode.TwoWay;
                tgbIsDelayOn.SetBinding(ToggleButton.IsCheckedProperty, b);

                b = new Binding("DelayOnOffText");
                tgbIsDelayOn.SetBinding(ToggleButton.ContentProperty, b);

                tgbIsDelayOn.IsEnabled = this.IsEnableEdit();
            }
        }

        /// <summary>
        /// Return Serialize Object
        /// </summary>
        /// <returns></returns>
        public override object SerializeData()
        {
            // Needs BindObject first; with ActiveObject null this throws.
            return this.ActiveObject.GetDBEntity();
        }

        /// <summary>
        /// Paste ParamObj
        /// </summary>
        /// <param name="buttonBase">Input BoxButton to decide Paste Action.</param>
        /// <returns></returns>
        public override bool PasteBoxData(IDataObject objData)
        {
            // Paste happens only when editing is allowed and a non-null payload in this box type's
            // format is read. Otherwise it returns false and the object is left untouched.
            if (this.IsEnablePaste(objData))
            {
                object o = objData.GetData(DataConst.GetBoxButtonDataFormats(this.BoxType));
                if (o != null)
                {
                    this.ActiveObject.Paste(o);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clear ParamObj
        /// </summary>
        public override void ClearBoxData()
        {
            this.ActiveObject.ClearData();
        }

        /// <summary>
        /// IsEnablePaste
        /// </summary>
        /// <param name="buttonBase">Input BoxButton to decide Paste Action.</param>
        /// <returns></returns>
        public override bool IsEnablePaste(IDataObject objData)
        {
            // Protection is checked first, so the clipboard is not queried for a box that can't be
            // edited.
            if (!this.IsEnableEdit())
            {
                return false;
            }
            if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(this.BoxType)))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Update Control IsEnable
        /// </summary>
        protected override void OnProtectionLevelChanged()
        {
            ToggleButton tgbIsDelayOn = this.m_BoxButton.Template.FindName("m_btnIsDelayOn", this.m_BoxButton) as ToggleButton;
            if (tgbIsDelayOn != null)
            {
                // This is the same IsEnableEdit check as in BindObject, rerun when the protection
                // level changes.
                tgbIsDelayOn.IsEnabled = this.IsEnableEdit();
            }

            base.OnProtectionLevelChanged();
        }
        #endregion
    }
}
