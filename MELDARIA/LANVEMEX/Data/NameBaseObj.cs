/*
 * Exposes a channel's name for data binding by pairing a DataStatic store with a ChannelAreaInfo.
 * Name is computed from the store on every read, and PropertyChanged tells WPF bindings when to
 * read it again.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;

using MELDARIA.WPFHelper;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace MELDARIA.LANVEMEX.Data
{
    public class NameBaseObj : INotifyPropertyChanged
    {
        public NameBaseObj(DataStatic dbStatic, ChannelAreaInfo cai)
        {
            try
            {
                this.DBStatic = dbStatic;
                this.ChannelAreaInfo = cai;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        protected DataStatic DBStatic { get; private set; }

        public ChannelAreaInfo ChannelAreaInfo { get; private set; }

        /// <summary>
        /// Not cached: each get asks DBStatic, so a bound control shows a rename only after
        /// NotifyUpdatedName raises PropertyChanged for Name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.DBStatic.GetName(this.ChannelAreaInfo);
            }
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
    }
}
