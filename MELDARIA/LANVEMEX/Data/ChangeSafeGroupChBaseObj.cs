/*
 * Wraps one channel area's change-safe group for data binding. SafeGroup reads and writes the
 * value straight through the DataStatic instance for the stored ChannelAreaInfo, and the text and
 * tooltip properties are rebuilt from it on every read. Nothing is cached, so after the stored
 * value changes, callers raise the change events through NotifyUpdatedSafeGroup or
 * NotifyUpdatedUseSafeGroup to make bound views read again.
 */
using System;
using System.ComponentModel;

using MELDARIA.WPFHelper;

using MELDARIA.LANVEMEX.Data.Properties;

namespace MELDARIA.LANVEMEX.Data
{
    public class ChangeSafeGroupChBaseObj : INotifyPropertyChanged
    {
        public ChangeSafeGroupChBaseObj(DataStatic dbStatic, ChannelAreaInfo cai)
        {
            // Any exception from the assignments is logged and then rethrown, so a failed
            // construction still reaches the caller.
            try
            {
                DBStatic = dbStatic;
                ChannelAreaInfo = cai;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// データベースインスタンスへの参照
        /// </summary>
        protected DataStatic DBStatic { get; private set; }

        public ChannelAreaInfo ChannelAreaInfo  { get; private set; }

        public ChangeSafeGroup SafeGroup
        {
            get { return DBStatic.GetChangeSafeGroupCh(ChannelAreaInfo); }
            // The setter raises no PropertyChanged event itself; call NotifyUpdatedSafeGroup
            // afterwards so SafeGroup, its text and its tooltip refresh together.
            set { DBStatic.SetChangeSafeGroupCh(ChannelAreaInfo, value); }
        }

        public string SafeGroupText { get { return SafeGroup.ToString(); } }

        public string SafeGroupToolTip { get { return Resources.CHANGESAFE_GROUP + " " + SafeGroupText; } }

        public bool UseSafeGroup
        {
            // Reads a static setting rather than this object's data, so every instance gives the
            // same answer, and bound views see a change only after NotifyUpdatedUseSafeGroup.
            get { return DataStatic.IsChangeSafeEnabled(); }
        }

        #region Notify Method

        /// <summary>
        /// プロパティ変更時に渡すデリゲート
        /// </summary>
        private PropertyChangedEventHandler m_eventHandler;

        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            // The Synchronized attribute makes each accessor lock on this instance, so concurrent
            // subscribe and unsubscribe calls cannot lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_eventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_eventHandler -= value;
            }
        }

        /// <summary>
        /// プロパティを変更したことをNotifyする
        /// </summary>
        public void NotifyPropertyChange(string sPropertyName)
        {
            if (m_eventHandler != null)
            {
                m_eventHandler(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public void NotifyUpdatedUseSafeGroup()
        {
            NotifyPropertyChange("UseSafeGroup");
        }

        public void NotifyUpdatedSafeGroup()
        {
            // All three names are raised because SafeGroupText and SafeGroupToolTip are computed
            // from SafeGroup and would otherwise keep showing stale text.
            NotifyPropertyChange("SafeGroup");
            NotifyPropertyChange("SafeGroupText");
            NotifyPropertyChange("SafeGroupToolTip");
        }

        #endregion
    }
}
