/*
 * Exposes the document's auto-connect setting as a bindable property. The constructor subscribes
 * to the document's change event, and each change raises PropertyChanged for IsAutoConnect, whose
 * getter reads the document value afresh every time.
 */
using System;
using System.ComponentModel;

namespace MELDARIA.LANVEMEX.Manager
{
    public class AutoConnectStatusSource : INotifyPropertyChanged
    {
        public AutoConnectStatusSource()
        {
            LANVEMEXDocument.GetDocument().AutoConnectChanged += new EventHandler(AutoConnectStatusSource_AutoConnectChanged);
        }

        public bool IsAutoConnect
        {
            get { return LANVEMEXDocument.GetDocument().AutoConnect; }
        }

        private void AutoConnectStatusSource_AutoConnectChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("IsAutoConnect"));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
