/*
 * Shows and edits the bundle numbers of each unit's CobraNet ports as a matrix of Tx-side/Rx-side
 * pairs between different units. The constructor first builds one label per unit and port. It then
 * loads the stored numbers into BundleNoObj endpoints bound to those labels. Finally it pairs
 * every Tx-side endpoint with every Rx-side endpoint of another unit, creating BundleMatrixObj
 * cells that are listed in the list box. A double-click on a cell sets one number on both of its
 * endpoints, then clears or recolors the other endpoints so the matrix stays consistent. Label
 * text follows the endpoints through binding, but label colors are set by hand after each change,
 * and GetBundleNoResult reads the edited numbers back out per unit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.SettingWindow.Properties;

namespace MELDARIA.SettingWindow
{
    public partial class CobraMatrixCtrl : UserControl
    {
        /// <summary>
        /// Label per unit and port. SetupBundleNoLabel creates labels for CobraTxA, CobraTxB,
        /// CobraRxA and CobraRxB for every unit it also gives an endpoint dictionary, so a label
        /// lookup for those ports succeeds for any unit found in m_dicBundleNoObj.
        /// </summary>
        private Dictionary<UnitIDType, Dictionary<PhysicalNo, Label>> m_dicBundleNoLabel = new Dictionary<UnitIDType, Dictionary<PhysicalNo, Label>>();
        /// <summary>
        /// Endpoint per unit and port, present only for ports the unit's stored data reports.
        /// Missing ports are normal, so readers check ContainsKey first.
        /// </summary>
        private Dictionary<UnitIDType, Dictionary<PhysicalNo, BundleNoObj>> m_dicBundleNoObj = new Dictionary<UnitIDType, Dictionary<PhysicalNo, BundleNoObj>>();
        /// <summary>
        /// Matrix cells, filled once in the constructor and then handed to m_lbMatrix as its
        /// DataContext.
        /// </summary>
        private IList<BundleMatrixObj> m_MatrixItemList = new ObservableCollection<BundleMatrixObj>();

        public CobraMatrixCtrl()
        {
            try
            {
                this.InitializeComponent();

                this.m_gbBundleMatrix.Header = Properties.Resources.CobraNetBundleMatrix;
                this.m_tbMultiBundle.Text = Properties.Resources.BundleMulticast;
                this.m_tbUniBundle.Text = Properties.Resources.BundleUnicast;

                // Must run before the load loop: it creates the inner dictionaries for each unit
                // that the loop indexes into.
                SetupBundleNoLabel();

                Dictionary<PhysicalNo, int> dicBundleNo;
                Binding ingBundleNo;
                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {
                    // Stored numbers for this unit, keyed by physical port; ports missing here get
                    // no endpoint.
                    dicBundleNo = DataStatic.GetDB(nUnitID).GetCobraBundleNo();
                    foreach (PhysicalNo nCobraPhysicalNo in DataConst.CobraNetEnumeration())
                    {
                        if (dicBundleNo.ContainsKey(nCobraPhysicalNo))
                        {
                            m_dicBundleNoObj[nUnitID][nCobraPhysicalNo] = new BundleNoObj(nUnitID, nCobraPhysicalNo, dicBundleNo[nCobraPhysicalNo]);

                            // One-way binding of the label text to BundleNo, resolved against the
                            // endpoint set as DataContext below; later assignments to BundleNo
                            // update the text without further code.
                            ingBundleNo = new Binding("BundleNo");
                            ingBundleNo.Mode = BindingMode.OneWay;
                            m_dicBundleNoLabel[nUnitID][nCobraPhysicalNo].SetBinding(ContentControl.ContentProperty, ingBundleNo);
                            m_dicBundleNoLabel[nUnitID][nCobraPhysicalNo].DataContext = m_dicBundleNoObj[nUnitID][nCobraPhysicalNo];
                        }
                        else
                        {
                            // A port without stored data keeps a disabled, empty label.
                            m_dicBundleNoLabel[nUnitID][nCobraPhysicalNo].IsEnabled = false;
                        }
                    }
                }

                BundleNoObj BundleNoTx;
                BundleNoObj BundleNoRx;
                BundleMatrixObj BundleNoMatrix;
                // Every Tx-side port of one unit is paired with every Rx-side port of the other
                // units; with all ports present that is 8 × 6 = 48 cells.
                foreach (KeyValuePair<UnitIDType, PhysicalNo> BundleTxItem in BundleTxEnumeration())
                {
                    foreach (KeyValuePair<UnitIDType, PhysicalNo> BundleRxItem in BundleRxEnumeration())
                    {
                        // Pairs within one unit are skipped.
                        if (BundleTxItem.Key != BundleRxItem.Key)
                        {
                            BundleNoTx = null;
                            if (m_dicBundleNoObj.ContainsKey(BundleTxItem.Key) && m_dicBundleNoObj[BundleTxItem.Key].ContainsKey(BundleTxItem.Value))
                            {
                                BundleNoTx = m_dicBundleNoObj[BundleTxItem.Key][BundleTxItem.Value];
                            }

                            BundleNoRx = null;
                            if (m_dicBundleNoObj.ContainsKey(BundleRxItem.Key) && m_dicBundleNoObj[BundleRxItem.Key].ContainsKey(BundleRxItem.Value))
                            {
                                BundleNoRx = m_dicBundleNoObj[BundleRxItem.Key][BundleRxItem.Value];
                            }

                            // A cell is created only when both ports have endpoints.
                            if (BundleNoTx != null && BundleNoRx != null)
                            {
                                BundleNoMatrix = new BundleMatrixObj(BundleNoTx, BundleNoRx);
                                m_MatrixItemList.Add(BundleNoMatrix);

                                // Only on cells color their two labels at start; all other labels
                                // keep their default background.
                                if (BundleNoMatrix.IsOn)
                                {
                                    m_dicBundleNoLabel[BundleNoMatrix.TxBundleNoObj.UnitID][BundleNoMatrix.TxBundleNoObj.CobraPhysicalNo].Background = BundleNoMatrix.BackBrush;
                                    m_dicBundleNoLabel[BundleNoMatrix.RxBundleNoObj.UnitID][BundleNoMatrix.RxBundleNoObj.CobraPhysicalNo].Background = BundleNoMatrix.BackBrush;
                                }
                            }
                        }
                    }
                }

                this.m_lbMatrix.DataContext = this.m_MatrixItemList;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                // Logs the error and rethrows it, so construction of the control fails.
                throw e;
            }
        }

        private void m_lbMatrix_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Works on the list box selection; a double-click with no selected cell does
                // nothing.
                BundleMatrixObj BundleNoMatrix = (sender as ListBox).SelectedItem as BundleMatrixObj;
                if (BundleNoMatrix != null)
                {
                    int nBundleNo = 0;
                    // The dialog starts at the shared number for on cells and at 0 otherwise,
                    // since an off cell's two endpoints may hold different numbers.
                    if (BundleNoMatrix.BundleType != BundleType.Each)
                    {
                        nBundleNo = BundleNoMatrix.TxBundleNoObj.BundleNo;
                    }
                    // The last two arguments, 0 and 65279, are passed along with the start value;
                    // a result of 0 switches the pair off.
                    IntValueDlg dlg = new IntValueDlg("Bundle Setting", "BundleNo", nBundleNo, 0, 65279);
                    dlg.Owner = Window.GetWindow(this);
                    if (dlg.ShowDialog() == true)
                    {
                        int nNewBundleNo = dlg.Value;
                        // Both endpoints take the new number, so the cell is on for any value
                        // above 0 and both bound labels show it.
                        BundleNoMatrix.SetBothBundleNo(nNewBundleNo);

                        // Background is not bound, so both labels are recolored from the cell's
                        // new type; a new value of 0 gives the Each color.
                        m_dicBundleNoLabel[BundleNoMatrix.TxBundleNoObj.UnitID][BundleNoMatrix.TxBundleNoObj.CobraPhysicalNo].Background = BundleNoMatrix.BackBrush;
                        m_dicBundleNoLabel[BundleNoMatrix.RxBundleNoObj.UnitID][BundleNoMatrix.RxBundleNoObj.CobraPhysicalNo].Background = BundleNoMatrix.BackBrush;

                        //Tx re-check.
                        bool bOnlyLabelColor;
                        // Tx-side re-check: a bundle number may be held by only one Tx-side port,
                        // so every other Tx-side port is checked against the new value.
                        foreach (KeyValuePair<UnitIDType, PhysicalNo> BundleTxItem in BundleTxEnumeration())
                        {
                            if (BundleNoMatrix.TxBundleNoObj.UnitID != BundleTxItem.Key || BundleNoMatrix.TxBundleNoObj.CobraPhysicalNo != BundleTxItem.Value)
                            {
                                // Another Tx-side port with the same number loses it: its number
                                // is reset to 0 and its label to the Each color. With a new value
                                // of 0 this matches ports already at 0, which just get recolored.
                                if (this.IsSameBundleNo(BundleTxItem.Key, BundleTxItem.Value, nNewBundleNo))
                                {
                                    SetBundleNoObjDefault(BundleTxItem.Key, BundleTxItem.Value, false);
                                    continue;
                                }

                                // Otherwise the port keeps its number. If it no longer forms an on
                                // pair with any Rx-side port of another unit, for example because
                                // its partner was just renumbered, only its label is reset to the
                                // Each color.
                                bOnlyLabelColor = false;
                                foreach (KeyValuePair<UnitIDType, PhysicalNo> BundleRxItem2 in BundleRxEnumerationWithoutMyself(BundleTxItem.Key))
                                {
                                    if (m_dicBundleNoObj.ContainsKey(BundleTxItem.Key) && m_dicBundleNoObj[BundleTxItem.Key].ContainsKey(BundleTxItem.Value) &&
                                        m_dicBundleNoObj.ContainsKey(BundleRxItem2.Key) && m_dicBundleNoObj[BundleRxItem2.Key].ContainsKey(BundleRxItem2.Value) &&
                                        new BundleMatrixObj(m_dicBundleNoObj[BundleTxItem.Key][BundleTxItem.Value], m_dicBundleNoObj[BundleRxItem2.Key][BundleRxItem2.Value]).IsOn)
                                    {
                                        bOnlyLabelColor = true;
                                    }
                                }
                                if (!bOnlyLabelColor)
                                {
                                    SetBundleNoObjDefault(BundleTxItem.Key, BundleTxItem.Value, true);
                                }
                            }
                        }
                        //Rx re-check.
                        foreach (KeyValuePair<UnitIDType, PhysicalNo> BundleRxItem in BundleRxEnumeration())
                        {
                            // Rx-side re-check. It runs after the Tx-side one, so pairs broken
                            // there are seen here, and it checks every Rx-side port except the
                            // edited one.
                            if (BundleNoMatrix.RxBundleNoObj.UnitID != BundleRxItem.Key || BundleNoMatrix.RxBundleNoObj.CobraPhysicalNo != BundleRxItem.Value)
                            {
                                bool bRxOnly = true;
                                // Unicast exception: an Rx-side port on a unit other than the
                                // edited Tx-side unit may share a number below 256. For example,
                                // new value 10 and another unit's port already at 10 keeps 10 and
                                // is colored Unicast. A new value of 300 fails this test, and such
                                // a port is cleared below.
                                if (BundleNoMatrix.TxBundleNoObj.UnitID != BundleRxItem.Key && nNewBundleNo < 256 && this.IsSameBundleNo(BundleRxItem.Key, BundleRxItem.Value, nNewBundleNo))
                                {
                                    bRxOnly = false;
                                    // A new value of 0 matches ports already at 0; those are kept
                                    // and not recolored. IsSameBundleNo being true guarantees the
                                    // label lookup below finds a label.
                                    if (nNewBundleNo != 0)
                                    {
                                        m_dicBundleNoLabel[BundleRxItem.Key][BundleRxItem.Value].Background = ColorAttribute.GetAttribute(BundleType.Unicast);
                                    }
                                }

                                if (bRxOnly)
                                {
                                    // Any other Rx-side port holding the new number is reset to 0
                                    // with the Each color, e.g. a port on the edited Tx-side unit
                                    // or any holder of a number of 256 or more.
                                    if (this.IsSameBundleNo(BundleRxItem.Key, BundleRxItem.Value, nNewBundleNo))
                                    {
                                        SetBundleNoObjDefault(BundleRxItem.Key, BundleRxItem.Value, false);
                                        continue;
                                    }

                                    // A remaining Rx-side port whose number no longer pairs on
                                    // with a Tx-side port of another unit only has its label reset
                                    // to the Each color.
                                    bOnlyLabelColor = false;
                                    foreach (KeyValuePair<UnitIDType, PhysicalNo> BundleTxItem2 in BundleTxEnumerationWithoutMyself(BundleRxItem.Key))
                                    {
                                        if (m_dicBundleNoObj.ContainsKey(BundleRxItem.Key) && m_dicBundleNoObj[BundleRxItem.Key].ContainsKey(BundleRxItem.Value) &&
                                        m_dicBundleNoObj.ContainsKey(BundleTxItem2.Key) && m_dicBundleNoObj[BundleTxItem2.Key].ContainsKey(BundleTxItem2.Value) &&
                                        new BundleMatrixObj(m_dicBundleNoObj[BundleTxItem2.Key][BundleTxItem2.Value], m_dicBundleNoObj[BundleRxItem.Key][BundleRxItem.Value]).IsOn)
                                        {
                                            bOnlyLabelColor = true;
                                        }
                                    }
                                    if (!bOnlyLabelColor)
                                    {
                                        SetBundleNoObjDefault(BundleRxItem.Key, BundleRxItem.Value, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                // Errors are logged and swallowed, leaving the changes made before the failure in
                // place.
                LoggingHelper.ErrorLog(Exc);
                return;
            }
        }

        /// <summary>
        /// Builds four labels per unit inside m_gridBundleMatrix and creates the unit's empty
        /// endpoint dictionary. CobraTxA and CobraTxB labels go across row 2, while CobraRxA and
        /// CobraRxB labels, rotated 270 degrees, go down column 2.
        /// </summary>
        private void SetupBundleNoLabel()
        {
            Label lblTempInput, lblTempOutput, lblTempLeft, lblTempRight;
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                m_dicBundleNoObj[nUnitID] = new Dictionary<PhysicalNo, BundleNoObj>();
                m_dicBundleNoLabel[nUnitID] = new Dictionary<PhysicalNo, Label>();

                //Input Bundle number, Unit No:1
                lblTempInput = new Label();
                lblTempInput.FontSize = 9;
                // A unit with integer value k puts its CobraTxA label in column 2k+1 and CobraTxB
                // in 2k+2, e.g. k = 1 gives columns 3 and 4.
                Grid.SetColumn(lblTempInput, (int)nUnitID * 2 + 1);
                Grid.SetRow(lblTempInput, 2);
                m_dicBundleNoLabel[nUnitID][PhysicalNo.CobraTxA] = lblTempInput;
                this.m_gridBundleMatrix.Children.Add(lblTempInput);

                //Input Bundle number, Unit No:2
                lblTempInput = new Label();
                lblTempInput.FontSize = 9;
                Grid.SetColumn(lblTempInput, (int)nUnitID * 2 + 2);
                Grid.SetRow(lblTempInput, 2);
                m_dicBundleNoLabel[nUnitID][PhysicalNo.CobraTxB] = lblTempInput;
                this.m_gridBundleMatrix.Children.Add(lblTempInput);

                //Output Bundle number, Unit No:1
                lblTempOutput = new Label();
                lblTempOutput.FontSize = 9;
                RotateTransform rotateTransform1 = new RotateTransform(270);
                lblTempOutput.LayoutTransform = rotateTransform1;
                Grid.SetColumn(lblTempOutput, 2);
                // Rows follow the same 2k+1 / 2k+2 pattern as the columns above, here for CobraRxA
                // and CobraRxB.
                Grid.SetRow(lblTempOutput, (int)nUnitID * 2 + 1);
                m_dicBundleNoLabel[nUnitID][PhysicalNo.CobraRxA] = lblTempOutput;
                this.m_gridBundleMatrix.Children.Add(lblTempOutput);

                //Output Bundle number, Unit No:2
                lblTempOutput = new Label();
                lblTempOutput.FontSize = 9;
                RotateTransform rotateTransform2 = new RotateTransform(270);
                lblTempOutput.LayoutTransform = rotateTransform2;
                Grid.SetColumn(lblTempOutput, 2);
                Grid.SetRow(lblTempOutput, (int)nUnitID * 2 + 2);
                m_dicBundleNoLabel[nUnitID][PhysicalNo.CobraRxB] = lblTempOutput;
                this.m_gridBundleMatrix.Children.Add(lblTempOutput);
            }
        }

        /// <summary>
        /// True only when the port has an endpoint holding exactly nNewBundleNo; a port without an
        /// endpoint counts as different.
        /// </summary>
        private bool IsSameBundleNo(UnitIDType nUnitID, PhysicalNo nPhysicalNo, int nNewBundleNo)
        {
            if (m_dicBundleNoObj.ContainsKey(nUnitID) && m_dicBundleNoObj[nUnitID].ContainsKey(nPhysicalNo))
            {
                if (m_dicBundleNoObj[nUnitID][nPhysicalNo].BundleNo == nNewBundleNo)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resets one port's label to the Each color and, when bOnlyLabelColor is false, also its
        /// number to 0, which updates the bound label text. For a port without an endpoint it does
        /// nothing and returns false.
        /// </summary>
        private bool SetBundleNoObjDefault(UnitIDType nUnitID, PhysicalNo nPhysicalNo, bool bOnlyLabelColor)
        {
            if (m_dicBundleNoObj.ContainsKey(nUnitID) && m_dicBundleNoObj[nUnitID].ContainsKey(nPhysicalNo))
            {
                if (!bOnlyLabelColor)
                {
                    m_dicBundleNoObj[nUnitID][nPhysicalNo].BundleNo = 0;
                }

                m_dicBundleNoLabel[nUnitID][nPhysicalNo].Background = ColorAttribute.GetAttribute(BundleType.Each);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the current numbers, including all edits, of one unit's ports that have
        /// endpoints. The result is empty if the unit has none, and null for a unit not set up by
        /// the constructor.
        /// </summary>
        public Dictionary<PhysicalNo, int> GetBundleNoResult(UnitIDType nUnitID)
        {
            if (m_dicBundleNoObj.ContainsKey(nUnitID))
            {
                Dictionary<PhysicalNo, int> dic = new Dictionary<PhysicalNo, int>();
                foreach (PhysicalNo nPhysicalNo in DataConst.CobraNetEnumeration())
                {
                    if (m_dicBundleNoObj[nUnitID].ContainsKey(nPhysicalNo))
                    {
                        dic[nPhysicalNo] = m_dicBundleNoObj[nUnitID][nPhysicalNo].BundleNo;
                    }
                }

                return dic;
            }

            return null;
        }

        /// <summary>
        /// Ports taking the Tx side of a cell: the CobraRxA and CobraRxB ports of ID1 to ID4, in
        /// unit order with A before B.
        /// </summary>
        private static IEnumerable<KeyValuePair<UnitIDType, PhysicalNo>> BundleTxEnumeration()
        {
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraRxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraRxB);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraRxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraRxB);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraRxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraRxB);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraRxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraRxB);
        }

        /// <summary>
        /// Ports taking the Rx side of a cell: the CobraTxA and CobraTxB ports of each unit, in the
        /// same order.
        /// </summary>
        private static IEnumerable<KeyValuePair<UnitIDType, PhysicalNo>> BundleRxEnumeration()
        {
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraTxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraTxB);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraTxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraTxB);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraTxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraTxB);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraTxA);
            yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraTxB);
        }

        /// <summary>
        /// The Tx-side list with the given unit's two ports left out, giving six entries for any of
        /// ID1 to ID4.
        /// </summary>
        private static IEnumerable<KeyValuePair<UnitIDType, PhysicalNo>> BundleTxEnumerationWithoutMyself(UnitIDType nUnitID)
        {
            if (nUnitID != UnitIDType.ID1)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraRxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraRxB);
            }
            if (nUnitID != UnitIDType.ID2)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraRxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraRxB);
            }
            if (nUnitID != UnitIDType.ID3)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraRxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraRxB);
            }
            if (nUnitID != UnitIDType.ID4)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraRxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraRxB);
            }
        }

        /// <summary>
        /// Rx-side counterpart of BundleTxEnumerationWithoutMyself, also leaving out the given
        /// unit's two ports.
        /// </summary>
        private static IEnumerable<KeyValuePair<UnitIDType, PhysicalNo>> BundleRxEnumerationWithoutMyself(UnitIDType nUnitID)
        {
            if (nUnitID != UnitIDType.ID1)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraTxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID1, PhysicalNo.CobraTxB);
            }
            if (nUnitID != UnitIDType.ID2)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraTxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID2, PhysicalNo.CobraTxB);
            }
            if (nUnitID != UnitIDType.ID3)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraTxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID3, PhysicalNo.CobraTxB);
            }
            if (nUnitID != UnitIDType.ID4)
            {
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraTxA);
                yield return new KeyValuePair<UnitIDType, PhysicalNo>(UnitIDType.ID4, PhysicalNo.CobraTxB);
            }
        }
    }
}
