/*
 * Holds the bundle number of one physical port of one unit and raises change notifications for it.
 * Unit and port are fixed at construction, while the number can be reassigned, which refreshes
 * BundleNo and IsEnabled for any listener.
 */
using MELDARIA.LANVEMEX.Data;
using System.ComponentModel;

namespace MELDARIA.SettingWindow
{
    public class BundleNoObj : INotifyPropertyChanged
    {
        private int m_nBundleNo;

        public BundleNoObj(UnitIDType nUnitID, PhysicalNo nCobraPhysicalNo, int nBundleNo)
        {
            this.UnitID = nUnitID;
            this.CobraPhysicalNo = nCobraPhysicalNo;
            this.BundleNo = nBundleNo;
        }

        public UnitIDType UnitID { get; private set; }
        public PhysicalNo CobraPhysicalNo { get; private set; }

        public int BundleNo
        {
            get { return this.m_nBundleNo; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged, so listening
                // matrix cells always recompute.
                this.m_nBundleNo = value;
                NotifyPropertyChange("BundleNo");
                NotifyPropertyChange("IsEnabled");
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Zero and negative numbers count as disabled; any positive number enables.
                if (this.BundleNo <= 0)
                {
                    return false;
                }

                return true;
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
    }
}
