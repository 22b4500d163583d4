/*
 * Event data for a contents window's activation change: a ViewKind and a flag, both set once in
 * the constructor and read-only afterwards.
 */
using System;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.LANVEMEX.Manager
{
    public class NotifyContentsWindowActivateChangedEventArgs : EventArgs
    {
        public NotifyContentsWindowActivateChangedEventArgs(ViewKind viewkind, bool bActivate)
        {
            this.ViewKind = viewkind;
            this.IsActivate = bActivate;
        }

        public ViewKind ViewKind { get; private set; }
        public bool IsActivate { get; private set; }
    }
}
