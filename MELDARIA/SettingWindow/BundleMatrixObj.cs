/*
 * Models one cell of a bundle matrix: a pairing of two BundleNoObj endpoints whose shared bundle
 * number decides whether the cell is on and how it is shown. The cell stores no number of its own.
 * IsOn, BundleType, ToolTipText and BackBrush are recomputed from the two endpoints on each read.
 * A change on either endpoint is re-announced as changes of those four properties so bindings
 * refresh.
 */
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Media;

namespace MELDARIA.SettingWindow
{
    public class BundleMatrixObj : INotifyPropertyChanged
    {
        /// <summary>
        /// The same endpoint objects are shared by many cells in CobraMatrixCtrl, so one number
        /// change refreshes every cell that holds that endpoint.
        /// </summary>
        public BundleMatrixObj(BundleNoObj nTxBundleNoObj, BundleNoObj nRxBundleNoObj)
        {
            this.TxBundleNoObj = nTxBundleNoObj;
            this.RxBundleNoObj = nRxBundleNoObj;

            this.TxBundleNoObj.PropertyChanged += new PropertyChangedEventHandler(BundleNoObj_PropertyChanged);
            this.RxBundleNoObj.PropertyChanged += new PropertyChangedEventHandler(BundleNoObj_PropertyChanged);
        }

        private void BundleNoObj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChange("IsOn");
            NotifyPropertyChange("BundleType");
            NotifyPropertyChange("ToolTipText");
            NotifyPropertyChange("BackBrush");
        }

        public BundleNoObj TxBundleNoObj { get; private set; }
        public BundleNoObj RxBundleNoObj { get; private set; }

        public bool IsOn
        {
            get
            {
                // On needs equal numbers above zero: 5 and 5 is on, while 5 and 7 or 0 and 0 is
                // not.
                if (TxBundleNoObj.BundleNo == RxBundleNoObj.BundleNo && TxBundleNoObj.BundleNo > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public BundleType BundleType
        {
            get
            {
                // Uses the same on test as IsOn. An on number up to 255 is Unicast (e.g. 10), a
                // higher one is Multicast (e.g. 300), and any off pair is Each.
                if (TxBundleNoObj.BundleNo == RxBundleNoObj.BundleNo && TxBundleNoObj.BundleNo > 0)
                {
                    if (TxBundleNoObj.BundleNo <= 255)
                    {
                        return BundleType.Unicast;
                    }

                    return BundleType.Multicast;
                }

                return BundleType.Each;
            }
        }

        public string ToolTipText
        {
            get
            {
                // Each gives no tooltip; otherwise the enum name is formatted, e.g. "Unicast
                // Bundle " with its trailing space.
                if (BundleType == BundleType.Each) return null;

                return string.Format("{0} Bundle ", BundleType.ToString());
            }
        }

        public Brush BackBrush
        {
            get
            {
                return ColorAttribute.GetAttribute(BundleType);
            }
        }

        public int Row
        {
            get
            {
                // Two rows per unit: a unit whose integer value is 2 gives base (2-1)*2 = 2, and
                // CobraRxB adds 1 for row 3.
                int nRow = ((int)TxBundleNoObj.UnitID - 1) * 2;

                int nOffset = 0;
                if (TxBundleNoObj.CobraPhysicalNo == PhysicalNo.CobraRxB)
                {
                    nOffset = 1;
                }

                return nRow + nOffset;
            }
        }

        public int Col
        {
            get
            {
                // Mirrors Row on the Rx endpoint, with CobraTxB taking the odd offset.
                int nCol = ((int)RxBundleNoObj.UnitID - 1) * 2;

                int nOffset = 0;
                if (RxBundleNoObj.CobraPhysicalNo == PhysicalNo.CobraTxB)
                {
                    nOffset = 1;
                }

                return nCol + nOffset;
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChange(string sPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public void SetBothBundleNo(int nBundleNo)
        {
            // Tx is set first, so this cell notifies once while Rx still holds the old number,
            // then again after Rx is set.
            this.TxBundleNoObj.BundleNo = nBundleNo;
            this.RxBundleNoObj.BundleNo = nBundleNo;
        }
    }
}
