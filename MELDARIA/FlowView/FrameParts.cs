/*
 * Box buttons for a WPF flow view, for crossover, sub-in fader, selector and mute, plus two user
 * controls that host an EQ or crossover graph inside a box. Each box constructor loads its control
 * template from resources. A Bind method then stores the logic object, binds ProtectionLevel
 * through BoxProtectionManager and wires named template parts to that object. XoverBox,
 * SubInFaderBox and MuteBox also take part in copy and paste: SerializeData builds the clipboard
 * payload, IsEnablePaste checks edit permission and format, PasteBoxData writes into the bound
 * objects and ClearBoxData resets them. Binding must come before copy, paste or clear, because
 * those methods read ActiveObject or the combination supplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.LANVEMEX.Converters;
using System.Windows.Controls.Primitives;
using MELDARIA.MeterPanel;

using MELDARIA.WPFHelper;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.FlowView
{
    /// <summary>
    /// One channel of a crossover combination. Several boxes bound to the same channel list draw
    /// one shared dashed frame, and copy, paste and clear act on every channel in that list rather
    /// than on this box alone.
    /// </summary>
    public class XoverBox : BoxButton, MELDARIA.EQCtrl.Logic.IBindXoverChnlObjects
    {
        /// <summary>
        /// Supplies the crossover channel objects of this box's combination. It is invoked anew on
        /// every serialize, clear and paste lookup, so those always see the list the supplier
        /// returns at that moment.
        /// </summary>
        public Func<List<XoverChnlObj>> m_funcSameCombi;

        public XoverBox(
            UnitIDType nUnitID,
            BOXTYPE nBoxType,
            Func<List<XoverChnlObj>> funcSameCombi,
            ChannelAreaInfo cai,
            int nOrder)
            : base(nUnitID, nBoxType, cai, nOrder)
        {
            // A missing or wrong template resource is logged and then rethrown, so the caller
            // still sees construction fail.
            try
            {
                m_funcSameCombi = funcSameCombi;
                ControlTemplate objTemplate = FindResource("ControlTemplate_XoverBox") as ControlTemplate;
                m_BoxButton.Template = objTemplate;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Zero-based position of this box's channel within the bound combination list, set by
        /// BindObjects.
        /// </summary>
        public int CombinationOffset { get; private set; }
        public XoverChnlObj ActiveObject { get; private set; }

        public void BindObjects(List<XoverChnlObj> lstEQChnlData)
        {
            // The offset is the channel minus (the first entry's BoxType as an int minus 37). For
            // example, Channel 5 with a first BoxType of 40 gives 5 - 3 = 2, which selects the
            // third list entry. An offset outside the list makes the next line throw.
            CombinationOffset = Channel - ((int)lstEQChnlData[0].BoxType - 37);
            ActiveObject = lstEQChnlData[CombinationOffset];

            // Protection is bound before any controls are wired, so OnProtectionLevelChanged can
            // already find the template parts it enables or disables.
            this.SetBinding(ProtectionLevelProperty,
                BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));

            // A null list entry leaves the filter graph and polarity button unwired, and the
            // filter-type text below is skipped too.
            if (ActiveObject != null)
            {
                //Filter
                Border objFilter = m_BoxButton.Template.FindName("m_bdFilter", m_BoxButton) as Border;
                if (objFilter != null)
                {
                    // The graph control is placed in the border first and only then attached to
                    // the channel object.
                    XoverFilterBox objEqFltBox = new XoverFilterBox();
                    objFilter.Child = objEqFltBox;
                    objEqFltBox.Attach(ActiveObject);
                }

                //Polarity
                ToggleButton btnPolarity = m_BoxButton.Template.FindName("m_btnPolarity", m_BoxButton) as ToggleButton;
                if (btnPolarity != null)
                {
                    // The button's data context is the Gain sub-object, so both the two-way
                    // IsPolarityInverse binding and the PolarityText content binding resolve
                    // against it.
                    btnPolarity.DataContext = ActiveObject.Gain;
                    Binding objIs = new System.Windows.Data.Binding("IsPolarityInverse");
                    objIs.Mode = System.Windows.Data.BindingMode.TwoWay;
                    btnPolarity.SetBinding(ToggleButton.IsCheckedProperty, objIs);

                    btnPolarity.SetBinding(ContentProperty, "PolarityText");

                    // The tooltip shows a fixed label followed by a TextBlock bound to
                    // PolarityText with no source of its own, so it takes its value from the
                    // inherited data context.
                    TextBlock tb = new TextBlock() { Text = "Porality  " };
                    TextBlock tbStatus = new TextBlock();
                    tbStatus.SetBinding(TextBlock.TextProperty, "PolarityText");
                    StackPanel polarityTip = new StackPanel() { Orientation = Orientation.Horizontal };
                    polarityTip.Children.Add(tb);
                    polarityTip.Children.Add(tbStatus);

                    ToolTip objToolTip = new ToolTip() { Content = polarityTip };
                    btnPolarity.ToolTip = objToolTip;
                }
            }

            //Filter type
            TextBlock objEqCombination = m_BoxButton.Template.FindName("m_txtEQ", m_BoxButton) as TextBlock;
            // GetPFTypeString reads ActiveObject, so the text is set only when one is bound.
            if (objEqCombination != null && ActiveObject != null)
            {
                objEqCombination.Text = this.GetPFTypeString();
            }

            // The frame position follows the offset. With three entries, offsets 0, 1 and 2 get
            // Top, Middle and Bottom. A list of one entry returns before any frame is drawn.
            FRAMEPOS posType = FRAMEPOS.Top;

            int nSameLen = lstEQChnlData.Count;

            if (CombinationOffset == 0)        //是第一個
            {
                if (nSameLen == 1)
                    return;
                posType = FRAMEPOS.Top;
            }
            else if (nSameLen - 1 == CombinationOffset)       //最後一個
            {
                posType = FRAMEPOS.Bottom;
            }
            else
            {
                posType = FRAMEPOS.Middle;
            }
            SetXoverFrame(posType);
        }

        /*** Start xover filter ***/
        public string GetPFTypeString()
        {
            // Counts how many of the first two HPF slots and the first two LPF slots hold a
            // filter. With no HPF the result is LPF. With HPF but no LPF it is HPF. With both it
            // is BPF. An object with no filters at all therefore reports LPF.
            int nHPFCount = 0;
            XoverFltObj objFilter = ActiveObject.HPFObject[0];
            if (objFilter != null) nHPFCount++;
            objFilter = ActiveObject.HPFObject[1];
            if (objFilter != null) nHPFCount++;

            int nLPFCount = 0;
            objFilter = ActiveObject.LPFObject[0];
            if (objFilter != null) nLPFCount++;
            objFilter = ActiveObject.LPFObject[1];
            if (objFilter != null) nLPFCount++;

            string strFltType = "";
            if (nHPFCount == 0)
            {
                strFltType = "LPF";
            }
            else if (nLPFCount == 0)
            {
                strFltType = "HPF";
            }
            else
            {
                strFltType = "BPF";
            }
            return strFltType;
        }
        /*** End xover filter ***/

        public override void SetStereoSize(bool bStereo)
        {
            //Base.EQ,Dynamics,Delay,Xover should be Mono
            ButtonEntity.IsStereo = false;
        }

        /// <summary>
        /// Draws the part of one dashed rectangle that belongs to this box. Top is a U open at the
        /// bottom, Bottom is a U open at the top, and Middle is only the two side edges, so stacked
        /// boxes join into one outline around the combination.
        /// </summary>
        public void SetXoverFrame(FRAMEPOS pos)
        {
            Polyline plinFrame = CreatePolylineObject();
            if (pos == FRAMEPOS.Top)
            {
                plinFrame.Points.Add(new Point(5, 65));
                plinFrame.Points.Add(new Point(5, 1));
                plinFrame.Points.Add(new Point(70, 1));
                plinFrame.Points.Add(new Point(70, 65));
                Canvas.SetTop(plinFrame, 1);
            }
            else if (pos == FRAMEPOS.Bottom)
            {
                plinFrame.Points.Add(new Point(5, 0));
                plinFrame.Points.Add(new Point(5, 64));
                plinFrame.Points.Add(new Point(70, 64));
                plinFrame.Points.Add(new Point(70, 0));
                Canvas.SetTop(plinFrame, 0);
            }
            else
            {
                plinFrame.Points.Add(new Point(5, 65));
                plinFrame.Points.Add(new Point(5, 0));
                Canvas.SetTop(plinFrame, 0);
                // The two side edges are separate polylines, because a single polyline would also
                // draw a connecting segment across the box.
                Polyline plinFrameForHalf = CreatePolylineObject();
                plinFrameForHalf.Points.Add(new Point(70, 0));
                plinFrameForHalf.Points.Add(new Point(70, 65));
                m_Canvas.Children.Add(plinFrameForHalf);
            }
            m_Canvas.Children.Add(plinFrame);
        }

        /// <summary>
        /// Every frame segment shares one style: a 2-unit WhiteSmoke stroke, left-aligned on the
        /// canvas.
        /// </summary>
        public Polyline CreatePolylineObject()
        {
            Polyline plinCombi = new Polyline();
            plinCombi.Stroke = Brushes.WhiteSmoke;
            plinCombi.StrokeThickness = 2;
            // In WPF, dash lengths are multiples of the stroke thickness, so with thickness 2 this
            // gives 4-unit dashes and 6-unit gaps.
            DoubleCollection dash = new DoubleCollection();
            dash.Add(2);
            dash.Add(3);
            plinCombi.StrokeDashArray = dash;
            Canvas.SetLeft(plinCombi, 0);
            // A Z index of -3 places the frame behind canvas children that keep the default of 0.
            Panel.SetZIndex(plinCombi, -3);
            return plinCombi;
        }

        /// <summary>
        /// The payload is every EQ point of every channel in the combination, flattened in supplier
        /// order and then point-list order. IsEnablePaste relies on this order when it compares
        /// entries by index.
        /// </summary>
        public override object SerializeData()
        {
            List<DBEntity> lstDBEnt = new List<DBEntity>();
            foreach (EQPointObj objEQPoint in SameCombiEQPointCollection())
            {
                DBEntity objDBEQSerialize = objEQPoint.GetDBEntity();
                lstDBEnt.Add(objDBEQSerialize);
            }
            return lstDBEnt.ToArray();
        }

        public override bool PasteBoxData(IDataObject objData)
        {
            // Looks up the channel at an offset in a freshly supplied combination list. An offset
            // past the end throws.
            Func<int, XoverChnlObj> funcMatchOffset = (nOffset) =>
            {
                List<XoverChnlObj> lstXoverChnl = new List<XoverChnlObj>();
                lstXoverChnl = m_funcSameCombi();
                return lstXoverChnl[nOffset];
            };
            //Gain,Delay index random
            Func<int, int, EQPointObj> funcGainDelay = (nOffset, nOrderNo) =>
            {
                foreach (var objEQPoint in funcMatchOffset(nOffset).EQPointList)
                {
                    if (nOrderNo == objEQPoint.GetEOrder())
                        return objEQPoint;
                }
                return null;
            };

            //Gain,Delay index need ordered
            Func<int, bool, EQPointObj> funcGainDelayOpp = (nOffset, bGain) =>
            {
                foreach (var objEQPoint in funcMatchOffset(nOffset).EQPointList)
                {
                    if (bGain)
                    {
                        if (objEQPoint as XoverGainObj == null) continue;
                        return objEQPoint;
                    }
                    else
                    {
                        if (objEQPoint as XoverDelayObj != null)
                            return objEQPoint;
                    }
                }
                return null;
            };

            if (IsEnablePaste(objData))
            {
                object objD = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                DBEntity[] dbData = objD as DBEntity[];
                if (dbData != null)
                {
                    // The offset carries over from the most recent EQ entity, so gain and delay
                    // entities that follow one go to that same channel. Before any EQ entity they
                    // go to offset 0.
                    int nChOffset = 0;
                    bool bGain = true;

                    foreach (DBEntity dbD in dbData)
                    {
                        DBEQEnt dbEq = dbD as DBEQEnt;
                        if (dbEq != null)        //表示是Equalize
                        {
                            // EQ entities locate their target by the channel offset and EORDER
                            // stored in the entity itself.
                            nChOffset = dbEq.CHOFFSET;
                            EQPointObj objPoint = funcGainDelay(nChOffset, (int)dbEq.EORDER);
                            if (objPoint != null)
                            {
                                objPoint.Paste(dbD);
                            }
                        }
                        else
                        {
                            DBXoverGainDelayEnt dbXovr = dbD as DBXoverGainDelayEnt;
                            if (dbXovr != null)        //xover gain/delay
                            {
                                // Gain and delay entities alternate, starting with gain. The flag
                                // flips only when a target was found and pasted. For example, the
                                // sequence EQ(0), gain, delay, EQ(1), gain, delay fills the gain
                                // and delay of channel 0, then those of channel 1.
                                EQPointObj objPoint = funcGainDelayOpp(nChOffset, bGain);
                                if (objPoint != null)
                                {
                                    objPoint.Paste(dbD);
                                    bGain = !bGain;
                                }
                            }
                        }
                    }

                    // Once the payload is an entity array, the method reports success even when no
                    // entry found a target.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A lazy iterator: the supplier is called only when enumeration starts, and points are
        /// yielded channel by channel.
        /// </summary>
        IEnumerable<EQPointObj> SameCombiEQPointCollection()
        {
            foreach (XoverChnlObj xco in m_funcSameCombi())
            {
                foreach (EQPointObj objEQPoint in xco.EQPointList)
                {
                    yield return objEQPoint;
                }
            }
        }

        public override void ClearBoxData()
        {
            foreach (EQPointObj objEQPoint in SameCombiEQPointCollection())
            {
                objEQPoint.ClearData();
            }
        }

        /// <summary>
        /// Paste is allowed only when editing is enabled and the clipboard entities line up with
        /// this combination's own serialized entities.
        /// </summary>
        public override bool IsEnablePaste(IDataObject objData)
        {
            if (!IsEnableEdit())
            {
                return false;
            }
            if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(BoxType)))
            {
                object objD = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                DBEntity[] dbData = objD as DBEntity[];
                // Serializes the current combination, so it can be compared entry by entry with
                // the clipboard payload.
                object objSrcValue = SerializeData();
                DBEntity[] dbSrc = objSrcValue as DBEntity[];

                if (dbData != null && dbSrc != null)
                {
                    // A different entity count, for example from a combination with more channels,
                    // rejects the paste.
                    if (dbData.Length != dbSrc.Length)
                        return false;
                    for (int nIndex = 0; nIndex < dbData.Length; nIndex++)
                    {
                        // Only index pairs where both sides are EQ entities are compared. Gain and
                        // delay entries, or mixed pairs, pass unchecked.
                        var destEntity = dbData[nIndex] as DBEQEnt;
                        var srcEntity = dbSrc[nIndex] as DBEQEnt;

                        if (destEntity != null && srcEntity != null)
                        {
                            // The combination number is checked only on the first pair. Channel
                            // offset and order are checked on every EQ pair.
                            if (nIndex == 0)
                            {
                                if (destEntity.COMBINATIONNUM != srcEntity.COMBINATIONNUM)
                                    return false;
                            }
                            if (destEntity.CHOFFSET != srcEntity.CHOFFSET)
                                return false;
                            if (destEntity.EORDER != srcEntity.EORDER)
                                return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Re-evaluates edit permission for the polarity button whenever the bound protection level
        /// changes, then lets the base class react.
        /// </summary>
        protected override void OnProtectionLevelChanged()
        {
            ToggleButton btnPolarity = m_BoxButton.Template.FindName("m_btnPolarity", m_BoxButton) as ToggleButton;

            if (btnPolarity != null)
            {
                btnPolarity.IsEnabled = IsEnableEdit();
            }

            base.OnProtectionLevelChanged();
        }
    }

    /// <summary>
    /// Box for a single sub-in fader object, showing its gain and on/off state.
    /// </summary>
    public class SubInFaderBox : BoxButton, MELDARIA.FaderCtrl.Logic.IBindSubInFaderObject
    {
        public SubInFaderBox(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, BOXTYPE.BUS_SUBINMIX, cai, nOrder)
        {
            try
            {
                ControlTemplate objTemplate = FindResource("ControlTemplate_SubInFaderBox") as ControlTemplate;
                m_BoxButton.Template = objTemplate;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public SubInFaderObj ActiveObject { get; private set; }

        public override void BoxButton_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                Border objBorder = e.OriginalSource as Border;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void BindObject(SubInFaderObj objSubInFader)
        {
            ActiveObject = objSubInFader;
            // The data context is set on the inner button, so template parts bound by path resolve
            // against the sub-in fader object.
            m_BoxButton.DataContext = objSubInFader;

            this.SetBinding(ProtectionLevelProperty,
                BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));

            //CSubInFader Gain
            NumericUpDownCtrl NumFader = m_BoxButton.Template.FindName("m_nudFader", m_BoxButton) as NumericUpDownCtrl;
            if (NumFader != null)
            {
                // The numeric control binds to FaderGain and displays FaderValueString. The range
                // and step are passed exactly as given.
                NumFader.BindParameter("FaderGain", "FaderValueString");
                NumFader.SetValueMinMaxSmallChange(-700, 100, 1);
                NumFader.SetToolTipText("FaderValue(dB)");
                // Enabled state is set once here and then kept current by
                // OnProtectionLevelChanged.
                NumFader.IsEnabled = IsEnableEdit();
            }

            //FaderOn
            ToggleButton btnIsFaderOn = m_BoxButton.Template.FindName("m_btnIsFaderOn", m_BoxButton) as ToggleButton;
            if (btnIsFaderOn != null)
            {
                // Two bindings share the IsFaderOn path: a two-way one drives the toggle state,
                // and a one-way one renders it as text through the converter.
                Binding objIs = new System.Windows.Data.Binding("IsFaderOn");
                objIs.Mode = BindingMode.TwoWay;
                btnIsFaderOn.SetBinding(ToggleButton.IsCheckedProperty, objIs);

                Binding objOnOff = new System.Windows.Data.Binding("IsFaderOn");
                objOnOff.Converter = new BooleanToOnOffStringConverter();
                btnIsFaderOn.SetBinding(ContentProperty, objOnOff);
                btnIsFaderOn.IsEnabled = IsEnableEdit();
            }
        }

        public override object SerializeData()
        {
            // Returns the bound object's own entity, so ActiveObject must already be bound.
            return ActiveObject.GetDBEntity();
        }

        public override bool PasteBoxData(IDataObject objData)
        {
            // The clipboard object is handed to the fader object unchanged, and that object is
            // responsible for interpreting it.
            if (IsEnablePaste(objData))
            {
                object objD = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                if (objD != null)
                {
                    ActiveObject.Paste(objD);
                    return true;
                }
            }
            return false;
        }

        public override void ClearBoxData()
        {
            ActiveObject.ClearData();
        }

        /// <summary>
        /// Unlike the crossover box, only edit permission and the presence of the box type's format
        /// are checked here.
        /// </summary>
        public override bool IsEnablePaste(IDataObject objData)
        {
            if (!IsEnableEdit())
            {
                return false;
            }
            if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(BoxType)))
            {
                return true;
            }
            return false;
        }

        protected override void OnProtectionLevelChanged()
        {
            NumericUpDownCtrl NumFader = m_BoxButton.Template.FindName("m_nudFader", m_BoxButton) as NumericUpDownCtrl;
            if (NumFader != null)
            {
                NumFader.IsEnabled = IsEnableEdit();
            }

            ToggleButton btnIsFaderOn = m_BoxButton.Template.FindName("m_btnIsFaderOn", m_BoxButton) as ToggleButton;
            if (btnIsFaderOn != null)
            {
                btnIsFaderOn.IsEnabled = IsEnableEdit();
            }

            base.OnProtectionLevelChanged();
        }
    }

    /// <summary>
    /// Box for a selector object. It has no paste or clear overrides of its own.
    /// </summary>
    public class SelectorBox : BoxButton, MELDARIA.MatrixCtrl.Logic.IBindSelectorObject
    {
        public SelectorBox(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, BOXTYPE.OUT_COBRASELECTOR, cai, nOrder)
        {
            try
            {
                ControlTemplate objTemplate = FindResource("ControlTemplate_SelectorBox") as ControlTemplate;
                m_BoxButton.Template = objTemplate;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        public SelectorObj ActiveObject { get; private set; }

        public void BindObject(SelectorObj objSelector)
        {
            ActiveObject = objSelector;

            // The data context is set on the box itself rather than on the inner button.
            this.DataContext = objSelector;

            // The bound object's box type overwrites the entity's, so the entity reflects the
            // selector object rather than the type passed to the constructor.
            ButtonEntity.BoxType = ActiveObject.BoxType;

            this.SetBinding(ProtectionLevelProperty,
                BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));
        }
    }
    /// <summary>
    /// Box that shows and toggles one mute object, and also shows the shared all-mute state.
    /// </summary>
    public class MuteBox : BoxButton, MELDARIA.FaderCtrl.Logic.IBindMuteObject
    {
        public MuteBox(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, BOXTYPE.OUT_MUTE, cai, nOrder)
        {
            try
            {
                ControlTemplate objTemplate = FindResource("ControlTemplate_MuteButton") as ControlTemplate;
                m_BoxButton.Template = objTemplate;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public MuteObj ActiveObject { get; private set; }

        /// <summary>
        /// Double-clicking toggles muting. Exceptions are logged and not rethrown, so a failed
        /// toggle does not escape the event handler.
        /// </summary>
        public override void BoxButton_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                SetMute();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void BindObject(MuteObj objMute)
        {
            ActiveObject = objMute;

            ButtonEntity.BoxType = ActiveObject.BoxType;

            this.SetBinding(ProtectionLevelProperty,
                BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));

            // Cross visibility follows IsMutingOn through BooleanToVisibilityConverter. The cross
            // element's own data context is set to the mute object.
            Binding BdMute = new Binding("IsMutingOn");
            if (BdMute != null)
            {
                BdMute.Mode = BindingMode.TwoWay;
                BdMute.Converter = new BooleanToVisibilityConverter();

                Grid objCross = m_BoxButton.Template.FindName("m_crossMute", m_BoxButton) as Grid;
                if (objCross != null)
                {
                    objCross.DataContext = objMute;
                    objCross.SetBinding(UIElement.VisibilityProperty, BdMute);
                }
            }

            //不同的選擇channel中的master state要執著同一個
            AllMuteStatusObj obj = DataDynamic.GetAllMuteStatusObj();
            // Both all-mute elements bind to the object returned by
            // DataDynamic.GetAllMuteStatusObj, so every mute box reflects the state held there.
            Binding objBinAllMute = new Binding("IsAllMuteOn");
            if (objBinAllMute != null)
            {
                objBinAllMute.Converter = new BooleanToVisibilityConverter();

                Border objBdAll = m_BoxButton.Template.FindName("m_bdAllMute", m_BoxButton) as Border;
                if (objBdAll != null)
                {
                    objBdAll.DataContext = obj;
                    objBdAll.SetBinding(UIElement.VisibilityProperty, objBinAllMute);
                }
                Grid objCrossAll = m_BoxButton.Template.FindName("m_crossAllMute", m_BoxButton) as Grid;
                if (objCrossAll != null)
                {
                    objCrossAll.DataContext = obj;
                    objCrossAll.SetBinding(UIElement.VisibilityProperty, objBinAllMute);
                }
            }
        }

        /// <summary>
        /// Does nothing before BindObject has run, which makes an early double-click harmless.
        /// </summary>
        void SetMute()
        {
            if (ActiveObject != null)
                ActiveObject.IsMutingOn = !ActiveObject.IsMutingOn;
        }

        public override object SerializeData()
        {
            return ActiveObject.GetDBEntity();
        }

        public override bool PasteBoxData(IDataObject objData)
        {
            if (IsEnablePaste(objData))
            {
                object objD = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                if (objD != null)
                {
                    ActiveObject.Paste(objD);
                    return true;
                }
            }
            return false;
        }

        public override void ClearBoxData()
        {
            ActiveObject.ClearData();
        }

        public override bool IsEnablePaste(System.Windows.IDataObject objData)
        {
            if (!IsEnableEdit())
            {
                return false;
            }
            if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(BoxType)))
            {
                return true;
            }
            return false;
        }

        protected override void OnProtectionLevelChanged()
        {
            // Protection disables the whole inner button, which covers the double-click toggle as
            // well.
            m_BoxButton.IsEnabled = IsEnableEdit();

            base.OnProtectionLevelChanged();
        }
    }

    /// <summary>
    /// FilterBox.xaml 的互動邏輯
    /// </summary>
    public partial class FilterBox : UserControl
    {
        /// <summary>
        /// Hosts an EQ graph window for one EQ channel inside a box.
        /// </summary>
        public FilterBox()
        {
            try
            {
                InitializeComponent();
                m_grpMinMax = new MELDARIA.EQCtrl.GraphMinMax();
                m_objActive = new MELDARIA.EQCtrl.Logic.ActiveEQObject();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private MELDARIA.EQCtrl.GraphMinMax m_grpMinMax;
        private MELDARIA.EQCtrl.Logic.ActiveEQObject m_objActive;
        /// <summary>
        /// When the control loads, the event's original source is searched for binding targets of
        /// the graph range helper and the active-EQ helper. Failures are logged and swallowed.
        /// </summary>
        private void FilterBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement Ctrl = e.OriginalSource as FrameworkElement;
                if (Ctrl != null)
                {
                    m_grpMinMax.SearchBindTarget(Ctrl);
                    m_objActive.SearchBindTarget(Ctrl);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Each call builds a new graph window and replaces whatever the canvas held before.
        /// </summary>
        public void Attach(MELDARIA.EQCtrl.Logic.EQChnlObj eqChnlData)
        {
            MELDARIA.EQCtrl.BoxButtonEQWnd eqWnd = new MELDARIA.EQCtrl.BoxButtonEQWnd(eqChnlData);
            m_canvas.Child = eqWnd;
        }
    }
    /// <summary>
    /// XoverFilterBox.xaml 的互動邏輯
    /// </summary>
    public partial class XoverFilterBox : UserControl
    {
        /// <summary>
        /// Crossover counterpart of FilterBox. It hosts a crossover graph window and is attached by
        /// XoverBox.BindObjects.
        /// </summary>
        public XoverFilterBox()
        {
            try
            {
                InitializeComponent();
                m_grpMinMax = new MELDARIA.EQCtrl.GraphMinMax();
                m_objActive = new MELDARIA.EQCtrl.Logic.ActiveEQObject();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private MELDARIA.EQCtrl.GraphMinMax m_grpMinMax;
        private MELDARIA.EQCtrl.Logic.ActiveEQObject m_objActive;
        /// <summary>
        /// Searches for bind targets in the same way as FilterBox, using the loaded element.
        /// </summary>
        private void FilterBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement Ctrl = e.OriginalSource as FrameworkElement;
                if (Ctrl != null)
                {
                    m_grpMinMax.SearchBindTarget(Ctrl);
                    m_objActive.SearchBindTarget(Ctrl);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void Attach(XoverChnlObj xoverChnlData)
        {
            // A new crossover window for the given channel replaces the canvas content on each
            // attach.
            MELDARIA.XoverCtrl.XoverPFWnd eqWnd = new MELDARIA.XoverCtrl.XoverPFWnd(xoverChnlData);
            if (eqWnd != null)
                m_canvas.Child = eqWnd;
        }
    }
}
