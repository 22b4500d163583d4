using System.ComponentModel;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// A bound object for one memory: its number, and its name read live from the preset table each
    /// time it is requested.
    /// </summary>
    public class MemoryBaseObj : INotifyPropertyChanged
    {
        public MemoryBaseObj(int nMemoryNo)
        {
            this.No = nMemoryNo;
        }

        public int No { get; private set; }

        public string Name
        {
            get { return DataStatic.GetMemoryName(this.No); }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChange(string sPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public void NotifyUpdatedName()
        {
            this.NotifyPropertyChange("Name");
        }

        public void NotifyUpdatedFadeTime()
        {
            this.NotifyPropertyChange("FadeTime");
        }
    }
}
