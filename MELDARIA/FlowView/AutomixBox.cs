/*
 * Shows one automix channel as a box button. The constructor puts a first template on the inner
 * button, and BindObject swaps in a second template and links the box to an AutomixObj. BindObject
 * then queues SubBindObject, which binds the group label, the gate toggle and the gate-close lamp,
 * found by name in that template. Serialize, paste and clear requests act on the bound object. A
 * protection-level binding keeps the gate toggle's enabled state in step with IsEnableEdit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Threading;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Converters;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LANVEMEXCtrl;

#region Class
namespace MELDARIA.FlowView
{
    /// <summary>
    /// Box Button Class for Dynamics Automix.
    /// </summary>
    public class AutomixBox : BoxButton, IBindAutomixObject
    {
        #region Constructor
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="nUnitID">Input Unit Type.</param>
        /// <param name="cai">ChannelArea Type.</param>
        public AutomixBox(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, BOXTYPE.IN_AUTOMIX, cai, nOrder)
        {
            // FindResource throws when the key is not found; the exception is logged and rethrown,
            // so construction fails. A resource of another type becomes null through the as-cast
            // and is set as the template.
            try
            {
                ControlTemplate ct = FindResource("ControlTemplate_AutomixBox_A") as ControlTemplate;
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
        /// ActiveObject
        /// </summary>
        public AutomixObj ActiveObject { get; private set; }
        #endregion

        #region Function
        /// <summary>
        /// Bind DB Object.
        /// </summary>
        /// <param name="objAutomix">AutomixObj.</param>
        public void BindObject(AutomixObj objAutomix)
        {
            this.DataContext = null;     //For Virtualizing Issue. Clear Box to create object success.
            // The protection binding is keyed on this box's unit, channel area, channel and order.
            // When its value changes, OnProtectionLevelChanged below refreshes the gate toggle's
            // IsEnabled.
            this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(this.UnitID, this.ChArea, this.Channel, this.Order));

            // This second template replaces the one set in the constructor. SubBindObject looks up
            // its named parts in whatever template is set here.
            try
            {
                ControlTemplate ct = FindResource("ControlTemplate_AutomixBox_B") as ControlTemplate;
                this.m_BoxButton.Template = ct;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }

            // ActiveObject is set before SubBindObject is queued, because SubBindObject reads
            // ActiveObject.UnitID and Channel for the gate lookup.
            this.ActiveObject = objAutomix;
            this.DataContext = objAutomix;
            // SubBindObject does not run inline. It is queued on the current thread's dispatcher
            // at Normal priority and runs after BindObject returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(SubBindObject), DispatcherPriority.Normal, null);    
        }

        /// <summary>
        /// Binds the named parts of the current template. Each lookup is null-checked, so a
        /// template without a given part just skips that binding. Path bindings resolve against the
        /// inherited DataContext, which is the AutomixObj.
        /// </summary>
        public void SubBindObject()
        {
            Label txtGroup = this.m_BoxButton.Template.FindName("m_txtGroup", this.m_BoxButton) as Label;
            if (txtGroup != null)
            {
                txtGroup.SetBinding(ContentProperty, "GroupText");
            }

            ToggleButton tgbIsGateOn = this.m_BoxButton.Template.FindName("m_btnIsGateOn", this.m_BoxButton) as ToggleButton;
            if (tgbIsGateOn != null)
            {
                // There are two bindings on the same source property. IsChecked writes back to
                // IsGateOn, while Content only reads it through the converter to show an on/off
                // string.
                Binding b = new Binding("IsGateOn");
                b.Mode = BindingMode.TwoWay;
                tgbIsGateOn.SetBinding(ToggleButton.IsCheckedProperty, b);

                b = new Binding("IsGateOn");
                b.Converter = new BooleanToOnOffStringConverter();
                tgbIsGateOn.SetBinding(ToggleButton.ContentProperty, b);

                // This is set once at bind time; later protection changes go through
                // OnProtectionLevelChanged.
                tgbIsGateOn.IsEnabled = this.IsEnableEdit();
            }

            Ellipse ellGateClose = this.m_BoxButton.Template.FindName("m_ellGateClose", this.m_BoxButton) as Ellipse;
            if (ellGateClose != null)
            {
                // The lamp does not use the DataContext. Its source is the gate status object
                // looked up by unit and channel, and when none is found the Fill is left unbound.
                Binding b = new Binding("GateClose");
                var gateObj = DataDynamic.GetDB(this.ActiveObject.UnitID).GetGateStatusObj(this.ActiveObject.Channel);
                if (gateObj != null)
                {
                    b.Source = gateObj;
                    b.Converter = new GateOnOffColorBrushConverter();
                    ellGateClose.SetBinding(Ellipse.FillProperty, b);                
                }
            }
        }

        /// <summary>
        /// Return DB Object
        /// </summary>
        /// <returns></returns>
        public override object SerializeData()
        {
            // Requires BindObject to have run; with ActiveObject still null this call throws.
            return this.ActiveObject.GetDBEntity();
        }

        /// <summary>
        /// Paste ParamObj
        /// </summary>
        /// <param name="buttonBase">Input BoxButton to decide Paste Action.</param>
        /// <returns></returns>
        public override bool PasteBoxData(IDataObject objData)
        {
            // IsEnablePaste and GetData use the same format, built from BoxType. A null payload
            // returns false without touching the object.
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
            // Delegates to the bound object and, like SerializeData, needs BindObject first.
            this.ActiveObject.ClearData();
        }

        /// <summary>
        /// IsEnablePaste
        /// </summary>
        /// <param name="buttonBase">Input BoxButton to decide Paste Action.</param>
        /// <returns></returns>
        public override bool IsEnablePaste(IDataObject objData)
        {
            // Edit permission is checked before the clipboard, so a protected box refuses paste
            // even when matching data is present.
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
            // Repeats the IsEnableEdit check from SubBindObject so the toggle follows the new
            // protection level, then runs the base handler.
            ToggleButton tgbIsGateOn = this.m_BoxButton.Template.FindName("m_btnIsGateOn", this.m_BoxButton) as ToggleButton;
            if (tgbIsGateOn != null)
            {
                tgbIsGateOn.IsEnabled = this.IsEnableEdit();
            }

            base.OnProtectionLevelChanged();
        }
        #endregion
    }
}
#endregion
