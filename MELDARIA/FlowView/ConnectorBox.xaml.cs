/*
 * Shows one input connector of an audio card, with template and control wiring chosen by the card
 * type given to the constructor. SetConnectorFrame draws the card frame and stores
 * ConnectorOffset, and it should run before BindObject. BindObject and ClearBoxData read that
 * offset to pick per-connector property names and status. BindObject makes the audio module object
 * the DataContext, binds the protection level and wires only the parts the chosen template has.
 * Protection changes re-evaluate the pad and phantom enable states, and paste and clear hand the
 * card type on to the module object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.AudioModuleCtrl.Logic;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
	/// <summary>
	/// Input-connector box whose template and bindings depend on the card type fixed at
	/// construction. Mic and line cards get pad and phantom controls, digital cards a status
	/// readout, and the D-936R a mode label. Any other card falls back to the empty template.
	/// </summary>
	public class ConnectorBox: BoxButton, IBindAudioModuleObject
    {
        #region Property
        public AudioModuleObj ActiveObject { get; private set; }
        public int ConnectorOffset { get; private set; }
        public LANVEMEXCard LANVEMEXCard { get; private set; }
        #endregion

        #region Constructor
        public ConnectorBox(UnitIDType nUnitID, LANVEMEXCard card, ChannelAreaInfo cai, int nOrder)
            :base(nUnitID, BOXTYPE.IN_CONNECTOR, cai, nOrder)
        {
            try
            {
                // The card is stored before the template lookup, which switches on it.
                this.LANVEMEXCard = card;

                ControlTemplate ct = GetConnectorBoxButtonTemplate(LANVEMEXCard);
                m_BoxButton.Template = ct;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                throw ex;
            }
        }
        #endregion

        #region IBindAudioModuleObject Implements
        public void BindObject(AudioModuleObj objAudioModule)
        {
            ActiveObject = objAudioModule;
            this.DataContext = objAudioModule;

            this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));

            // The cases mirror GetConnectorBoxButtonTemplate, so each branch looks only for parts
            // its card's template received; other cards get nothing beyond DataContext and
            // protection.
            switch (LANVEMEXCard)
            {
                case LANVEMEXCard.D_2000_AD1:
                case LANVEMEXCard.D_921:
                case LANVEMEXCard.D_922:
                    {
                        PadComboBox cmbPad = m_BoxButton.Template.FindName("m_cmbPad", m_BoxButton) as PadComboBox;
                        if (cmbPad != null)
                        {
                            // tbPad holds one property path per connector; indexing by
                            // ConnectorOffset binds this connector's pad, e.g. offset 1 picks the
                            // second entry.
                            Binding binding = new Binding(AudioModuleConst.tbPad[this.ConnectorOffset]);
                            binding.Mode = BindingMode.TwoWay;
                            cmbPad.SetBinding(PadComboBox.SelectedIndexProperty, binding);
                            cmbPad.IsEnabled = this.IsEnableEdit();
                        }

                        ToggleButton btnPhantom = m_BoxButton.Template.FindName("m_btnPhantom", m_BoxButton) as ToggleButton;
                        if (btnPhantom != null)
                        {
                            Binding binding = new Binding(AudioModuleConst.tbPhantom[this.ConnectorOffset]);
                            binding.Mode = BindingMode.TwoWay;
                            btnPhantom.SetBinding(ToggleButton.IsCheckedProperty, binding);
                            // Content follows a per-connector text path from the parallel
                            // tbPhantomText table, one-way.
                            btnPhantom.SetBinding(ContentControl.ContentProperty, AudioModuleConst.tbPhantomText[this.ConnectorOffset]);

                            // Phantom's IsEnabled follows the pad combo's SelectedIndex through
                            // the converter, which also receives IsEnableEdit as a delegate, so
                            // edit permission is read at each conversion rather than captured now.
                            Binding bindingBool = new Binding("SelectedIndex");
                            bindingBool.Converter = new PadPhantomEnableConverter();
                            bindingBool.ConverterParameter = new Func<bool>(IsEnableEdit);
                            bindingBool.ElementName = "m_cmbPad";
                            btnPhantom.SetBinding(Button.IsEnabledProperty, bindingBool);
                        }
                    }
                    break;
                case LANVEMEXCard.D_923AE:
                case LANVEMEXCard.D_937SP:
                    {
                        // Status comes from the dynamic data of the module's unit, looked up by
                        // physical number and connector offset; when none exists the status parts
                        // stay unbound.
                        ModuleStatusObj objModuleStatus = DataDynamic.GetDB(objAudioModule.UnitID).GetModuleStatusObj(objAudioModule.PhysicalNumber, this.ConnectorOffset);
                        if (objModuleStatus != null)
                        {
                            TextBlock txt_Status = m_BoxButton.Template.FindName("m_txtStatus", m_BoxButton) as TextBlock;
                            if (txt_Status != null)
                            {
                                txt_Status.SetBinding(TextBlock.TextProperty, "StatusText");
                                // These parts get the status object as their own DataContext,
                                // overriding the inherited module, so bindings inside them resolve
                                // against the status.
                                txt_Status.DataContext = objModuleStatus;
                            }

                            Border bd_Status = m_BoxButton.Template.FindName("m_bdStatus", m_BoxButton) as Border;
                            if (bd_Status != null)
                            {
                                bd_Status.DataContext = objModuleStatus;
                            }
                        }
                    }
                    break;
                case LANVEMEXCard.D_936R:
                    {
                        TextBlock txt_Mode = m_BoxButton.Template.FindName("m_txtMode", m_BoxButton) as TextBlock;
                        if (txt_Mode != null)
                        {
                            // ModeSel resolves against the audio module through the inherited
                            // DataContext.
                            txt_Mode.SetBinding(TextBlock.TextProperty, "ModeSel");
                        }

                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        public override void SetStereoSize(bool bStereo)
        {
            // Connector boxes stay mono: IsStereo is set to false whatever bStereo says.
            this.ButtonEntity.IsStereo = false;
        }

        #region Method For Connector
        public void SetConnectorFrame(FRAMEPOS pos, int conectoroffset)
        {
            // The backdrop is 65 wide at left 5, behind the button (ZIndex -3). Top spans y 1 to
            // 70 and Bottom y -5 to 64; any other position is 75 high, from y -3 to 72.
            Rectangle rect = new Rectangle();
            rect.Name = "m_rectModule";
            rect.Fill = this.FindResource("DeepBlue_1") as Brush;
            rect.Width = 65;
            rect.Height = 69;
            rect.RadiusX = 3;
            rect.RadiusY = 3;

            Canvas.SetLeft(rect, 5);
            Panel.SetZIndex(rect, -3);
            if (pos == FRAMEPOS.Top)
            {
                Canvas.SetTop(rect, 1);
            }
            else if (pos == FRAMEPOS.Bottom)
            {
                Canvas.SetTop(rect, -5);
            }
            else
            {
                rect.Height = 75;
                Canvas.SetTop(rect, -3);
            }

            m_Canvas.Children.Add(rect);

            if (pos == FRAMEPOS.Bottom)
            {
                // Only the Bottom position gets a label: the card's name from CardAttribute, font
                // size 8, white, at (10, -7).
                TextBlock txt = new TextBlock();
                txt.Name = "m_txtModule";
                Canvas.SetLeft(txt, 10);
                Canvas.SetTop(txt, -7);
                txt.FontSize = 8;
                txt.Foreground = Brushes.White;

                CardAttribute ca = CardAttribute.GetAttribute(this.LANVEMEXCard);
                txt.Text = ca.Name;

                m_Canvas.Children.Add(txt);
            }

            // Stored last and read later by BindObject and ClearBoxData; it stays 0 if this method
            // is never called.
            this.ConnectorOffset = conectoroffset;
        }
        
        public ControlTemplate GetConnectorBoxButtonTemplate(LANVEMEXCard type)
        {
            // Each card family maps to its own template resource and unknown cards get the empty
            // box template. FindResource throws on a missing key, which the constructor logs and
            // rethrows.
            ControlTemplate ct = null;
            switch (type)
            {
                case LANVEMEXCard.D_2000_AD1:
                case LANVEMEXCard.D_921:
                case LANVEMEXCard.D_922:
                    ct = this.FindResource("ControlTemplate_ConnectorBox_MicLine") as ControlTemplate;
                    break;
                case LANVEMEXCard.D_923AE:
                case LANVEMEXCard.D_937SP:
                    ct = this.FindResource("ControlTemplate_ConnectorBox_Digital") as ControlTemplate;
                    break;
                case LANVEMEXCard.D_936R:
                    ct = this.FindResource("ControlTemplate_ConnectorBox_Stereo") as ControlTemplate;
                    break;
                default:
                    ct = this.FindResource("ControlTemplate_NoneBox") as ControlTemplate;
                    break;
            }
            return ct;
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
                    // Paste receives this box's card type together with the data.
                    this.ActiveObject.Paste(obj, this.LANVEMEXCard);
                    return true;
                }
            }

            return false;
        }

        public override void ClearBoxData()
        {
            // ClearData receives the card type and ConnectorOffset, so the result depends on
            // SetConnectorFrame having set the offset.
            this.ActiveObject.ClearData(this.LANVEMEXCard, this.ConnectorOffset);
        }

        /// <summary>
        /// Paste is allowed only while editing is permitted and the copied entity comes from a card
        /// of the same type, resolved from its unit and physical number. For example, mic settings
        /// cannot be pasted onto a digital connector.
        /// </summary>
        public override bool IsEnablePaste(System.Windows.IDataObject objData)
        {
            if (this.IsEnableEdit() == false)
            {
                return false;
            }

            if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(BoxType)))
            {
                object obj = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                DBAudioModuleEnt dBEnt = obj as DBAudioModuleEnt;
                if (dBEnt != null)
                {
                    // Unit and physical number are stored as raw values and cast to their enum
                    // types to ask the configuration database which card the copy came from.
                    UnitIDType unitid = (UnitIDType)dBEnt.UNITID;
                    PhysicalNo pno = (PhysicalNo)dBEnt.PHYSICALNO;
                    LANVEMEXCard card = DataConfig.GetDB(unitid).GetLANVEMEXCard(pno);

                    if (this.LANVEMEXCard == card)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void OnProtectionLevelChanged()
        {
            ToggleButton btnPhantom = m_BoxButton.Template.FindName("m_btnPhantom", m_BoxButton) as ToggleButton;
            if (btnPhantom != null)
            {
                // The phantom enable binding is refreshed by hand: its source is SelectedIndex,
                // which does not change when only protection does, and UpdateTarget makes the
                // converter call IsEnableEdit again.
                BindingExpressionBase bindingBase = btnPhantom.GetBindingExpression(Button.IsEnabledProperty);
                if (bindingBase != null)
                {
                    bindingBase.UpdateTarget();
                }
            }

            PadComboBox cmbPad = m_BoxButton.Template.FindName("m_cmbPad", m_BoxButton) as PadComboBox;
            if (cmbPad != null)
            {
                // The pad combo's IsEnabled was a plain value set in BindObject, so it is
                // re-applied.
                cmbPad.IsEnabled = this.IsEnableEdit();
            }

            base.OnProtectionLevelChanged();
        }
    }
}
