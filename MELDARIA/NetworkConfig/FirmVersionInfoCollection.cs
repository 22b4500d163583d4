/*
 * Gives FirmVersionInfo items a named ObservableCollection type, which raises change
 * notifications.
 */
using System.Collections.ObjectModel;

namespace MELDARIA.NetworkConfig
{
    public class FirmVersionInfoCollection : ObservableCollection<FirmVersionInfo>
    {
        public FirmVersionInfoCollection() : base() { }
    }
}
