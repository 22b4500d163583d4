/*
 * Holds the selected processor and channel for data binding and exposes them as display strings,
 * which are null when nothing is selected. SetChannelData updates each part and raises
 * PropertyChanged for that part's strings only when the new value differs from the stored one.
 */
using MELDARIA.LANVEMEX.Data;
using System.ComponentModel;
using MELDARIA.FlowView;

namespace MELDARIA.RoutingMonitor
{
    /// <summary>
    /// 현재 선택된 채널(종류, 번호)에 대한 정보를 가짐
    /// </summary>
    public class SelectedChannelObj : INotifyPropertyChanged
    {
        public SelectedChannelObj()
        {
        }

        #region INotifyPropertyChanged Members
        #region Events

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Fields

        #endregion

        #region Methods

        public void NotifyPropertyChange(string sPropertyName)
        {
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call if the last subscriber detaches on another thread.
            PropertyChangedEventHandler Temp = PropertyChanged;

            if (Temp != null)
            {
                Temp(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion
        #endregion
        #region Properties
        public ProcessorInfo ActiveProcessorInfo { get; private set; }
        public ChannelDataObj ActiveObject { get; private set; }
        #endregion

        #region implements code

        public string SelectedID
        {
            get
            {
                if (ActiveProcessorInfo != null)
                {
                    return ActiveProcessorInfo.UnitIDText;
                }
                else
                {
                    return null;
                }
            }
        }

        public string SelectedUnitName
        {
            get
            {
                if (ActiveProcessorInfo != null)
                {
                    return ActiveProcessorInfo.UnitName;
                }
                else
                {
                    return null;
                }
            }
        }

        public string SelectedChannel
        {
            get
            {
                if (ActiveObject != null)
                {
                    // Joins the channel type string and the channel number with a space.
                    return DataConst.GetChannelTypeString(ActiveObject.ChArea) + " " + ActiveObject.Channel;
                }
                else
                {
                    return null;
                }
            }
        }

        public void SetChannelData(UnitInfo infoUnit, ChannelDataObj objChannelData)
        {
            // A unit that is not a ProcessorInfo is stored as null, so SelectedID and
            // SelectedUnitName then return null.
            if (ActiveProcessorInfo != infoUnit as ProcessorInfo)
            {
                ActiveProcessorInfo = infoUnit as ProcessorInfo;

                NotifyUpdatedSelectedUnit();
            }

            // The channel check is independent of the unit check, so one call can raise both
            // notifications, either one or neither.
            if (ActiveObject != objChannelData)
            {
                ActiveObject = objChannelData;

                NotifyUpdatedSelectedChannel();
            }
        }

        public void NotifyUpdatedSelectedUnit()
        {
            NotifyPropertyChange("SelectedID");
            NotifyPropertyChange("SelectedUnitName");
        }

        public void NotifyUpdatedSelectedChannel()
        {
            NotifyPropertyChange("SelectedChannel");
        }
        #endregion
    }
}
