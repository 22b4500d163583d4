/*
 * Shows one fader item as a box button with a gain spinner, an on/off toggle, a VCA label with a
 * tooltip and a grouping color border. All of these are found by name in the template set in the
 * constructor. BindObject puts the FaderObj on the inner button's DataContext so the spinner and
 * toggle bindings resolve against it, while the VCA label and the grouping border get their own
 * sources. Serialize, paste and clear act on the bound object. OnProtectionLevelChanged enables or
 * disables the spinner and toggle from IsEnableEdit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Converters;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// Box Button Class for FaderItem.
    /// </summary>
    public class FaderBox : BoxButton, IBindFaderObject
    {
        #region Constructor
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="nType">Input Unit Type.</param>
        /// <param name="nBoxType">Fader BoxType.</param>
        public FaderBox(UnitIDType nUnitID, BOXTYPE nBoxType, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, nBoxType, cai, nOrder)
        {
            try
            {
                ControlTemplate ct = FindResource("ControlTemplate_FaderBox") as ControlTemplate;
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
        /// Null until BindObject runs; SerializeData, PasteBoxData and ClearBoxData expect it to be
        /// set.
        /// </summary>
        public FaderObj ActiveObject { get; private set; }
        #endregion
       
        #region Function
        /// <summary>
        /// Bind DB Object
        /// </summary>
        /// <param name="objFader">FaderObj</param>
        public void BindObject(FaderObj objFader)
        {
            this.ActiveObject = objFader;
            // The DataContext goes on the inner button rather than on the box itself, unlike
            // AutomixBox and DelayBox. The template parts inherit it from there.
            this.m_BoxButton.DataContext = objFader;

            // Keyed on unit, channel area, channel and order; changes in its value drive
            // OnProtectionLevelChanged.
            this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(this.UnitID,this.ChArea, this.Channel, this.Order));

            NumericUpDownCtrl nudFaderGain = this.m_BoxButton.Template.FindName("m_nudFader", this.m_BoxButton)
                as NumericUpDownCtrl;
            if (nudFaderGain != null)
            {
                // The spinner is given the FaderGain and FaderValueString paths and limited to
                // -700 through 100 in steps of 1. These values are passed to the control as they
                // stand.
                nudFaderGain.BindParameter("FaderGain", "FaderValueString");
                nudFaderGain.SetValueMinMaxSmallChange(-700, 100, 1);
                nudFaderGain.SetToolTipText("FaderValue(dB)");
                nudFaderGain.IsEnabled = this.IsEnableEdit();
            }

            ToggleButton tgbFaderOn = this.m_BoxButton.Template.FindName("m_btnIsFaderOn", this.m_BoxButton) as ToggleButton;
            if (tgbFaderOn != null)
            {            
                Binding b = new Binding("IsFaderOn");
                b.Mode = BindingMode.TwoWay;
                tgbFaderOn.SetBinding(ToggleButton.IsCheckedProperty, b);

                b = new Binding("IsFaderOn");
                b.Converter = new BooleanToOnOffStringConverter();
                tgbFaderOn.SetBinding(ToggleButton.ContentProperty, b);

                tgbFaderOn.IsEnabled = this.IsEnableEdit();
            }

            Label txtVCA = this.m_BoxButton.Template.FindName("m_txtVCA", this.m_BoxButton) as Label;
            if (txtVCA != null)
            {        
                // Clearing the label's own DataContext stops it inheriting the FaderObj. The
                // VcaFaderPosString binding therefore resolves only once a VCA status object is
                // set below, and the label keeps a null context if none is found.
                txtVCA.DataContext = null;  //for VirtualizingStackPanel situation

                Binding b = new Binding("VcaFaderPosString");
                b.Mode = BindingMode.OneWay;
                txtVCA.SetBinding(Label.ContentProperty, b);

                // The tooltip is built in code as one horizontal row: the text "VCA ", the bound
                // VcaFaderGainString, then "(dB)".
                TextBlock txtVCA1 = new TextBlock() { Text = "VCA " };
                TextBlock tbVCA1GainStr = new TextBlock();
                tbVCA1GainStr.SetBinding(TextBlock.TextProperty, "VcaFaderGainString");
                TextBlock txtdB = new TextBlock() { Text = "(dB)" };
                StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
                sp.Children.Add(txtVCA1);
                sp.Children.Add(tbVCA1GainStr);
                sp.Children.Add(txtdB);

                ToolTip tt = new ToolTip() { Content = sp };
                txtVCA.ToolTip = tt;

                //BindFaderBox need to bind FaderObj
                if (this.ActiveObject != null)
                {
                    // The VCA status object is looked up by the fader's unit, channel area and
                    // channel.
                    VCAFaderStatusObj vcaFaderObj = DataDynamic.GetDB(this.ActiveObject.UnitID).GetVCAFaderStatusObj(
                        this.ActiveObject.ChArea, this.ActiveObject.Channel);
                    if (vcaFaderObj != null)
                    {
                        txtVCA.DataContext = vcaFaderObj;
                    }
                }
            }
            //xml not bind need grouping box object.
            Border bdGrouping = this.m_BoxButton.Template.FindName("m_bdGrouping", this.m_BoxButton) as Border;
            if (bdGrouping != null)
            {
                // The border takes ActiveObject as its explicit source rather than a DataContext.
                // The converter turns GroupingNo into a background brush.
                Binding binding = new Binding("GroupingNo");
                binding.Source = this.ActiveObject;
                binding.Converter = new ChannelColorBrushConverter();
                bdGrouping.SetBinding(Border.BackgroundProperty, binding);
            }
        }

        /// <summary>
        /// Return DB Object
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
            // Returns true only when editing is allowed and a non-null payload in this box type's
            // format is read. Otherwise the object is left as it was.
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
            // Unlike the other boxes, the fader's clear is passed this box's channel area.
            this.ActiveObject.ClearData(this.ChArea);
        }

        /// <summary>
        /// IsEnablePaste
        /// </summary>
        /// <param name="buttonBase">Input BoxButton to decide Paste Action.</param>
        /// <returns></returns>
        public override bool IsEnablePaste(IDataObject objData)
        {
            // Protection takes precedence over clipboard content: a box that can't be edited
            // reports false whatever data is present.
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
            // Both controls whose IsEnabled was set in BindObject are rechecked here before the
            // base handler runs.
            NumericUpDownCtrl nudFaderGain = this.m_BoxButton.Template.FindName("m_nudFader", this.m_BoxButton)
                as NumericUpDownCtrl;
            if (nudFaderGain != null)
            {
                nudFaderGain.IsEnabled = this.IsEnableEdit();
            }

            ToggleButton tgbFaderOn = this.m_BoxButton.Template.FindName("m_btnIsFaderOn", this.m_BoxButton) as ToggleButton;
            if (tgbFaderOn != null)
            {
                tgbFaderOn.IsEnabled = this.IsEnableEdit();
            }

            base.OnProtectionLevelChanged();
        }
        #endregion
    }
}
