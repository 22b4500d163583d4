using System;

namespace MELDARIA.LANVEMEX.Data
{
    // This event argument is used when Update Memory Number
    // in DataStatic. Because this event argument has two statuses
    // (the memory is trashed or not), app classes can distinguish
    // the memory is trashed (disable to update) or not
    // (enable to update).
    public class NotifyChangeMemoryEventArgs : EventArgs
    {
        public NotifyChangeMemoryEventArgs(bool bTrashed)
        {
            Trashed = bTrashed;
        }

        /// <summary>
        /// When true, the memory is trashed and must not be updated.
        /// </summary>
        public bool Trashed { get; private set; }
    }
}
