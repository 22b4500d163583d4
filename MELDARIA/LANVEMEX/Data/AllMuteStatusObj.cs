using System.ComponentModel;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// The bound All Mute state. Reading gives DataDynamic's muting-all flag; setting it stores the
    /// flag and raises DataDynamic.SendMuteAll so the change is sent.
    /// </summary>
    public class AllMuteStatusObj : INotifyPropertyChanged
    {
        public bool IsAllMuteOn
        {
            get { return DataDynamic.IsMutingAll; }
            set
            {
                DataDynamic.SetMuteAll(value, true);
                OnNotifyDataChanged();
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public void OnNotifyDataChanged()
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsAllMuteOn"));
            }
        }
    }
}
