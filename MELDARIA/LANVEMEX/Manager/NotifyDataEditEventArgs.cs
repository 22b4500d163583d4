/*
 * Event data that carries the DataEditManager whose edit state is being reported to handlers.
 */
using System;

namespace MELDARIA.LANVEMEX.Manager
{
    public class NotifyDataEditEventArgs : EventArgs
    {
        public NotifyDataEditEventArgs(DataEditManager state)
        {
            this.DataEditState = state;
        }
        public DataEditManager DataEditState { get; private set; }
    }
}
