/*
 * Supplies the display name of one contact-closure pin for data binding. Each read of Name fetches
 * the pin's closure settings from the DataStatic instance by physical number, direction and pin
 * position. It wraps them in a ContactInfo and joins that object's text parts in a pattern chosen
 * by the pin's function. No result is cached, so NotifyUpdatedName has to be raised after the
 * underlying settings change for bound views to read the name again.
 */
using System;
using System.ComponentModel;

using MELDARIA.WPFHelper;
using MELDARIA.SettingWindow;

namespace MELDARIA.LANVEMEX.Data
{
    public class ContactNameObj : INotifyPropertyChanged
    {
        /// <summary>
        /// GUIで表示する名称のプレースフォルダクラス。
        /// </summary>
        /// <param name="dbStatic">データベースインスタンス</param>
        public ContactNameObj(DataStatic dbStatic, ContactAreaInfo cai)
        {
            // Any exception from the assignments is logged and then rethrown, so a failed
            // construction still reaches the caller.
            try
            {
                DBStatic = dbStatic;
                ContactAreaInfo = cai;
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

        public ContactAreaInfo ContactAreaInfo  { get; private set; }

        /// <summary>
        /// 表示する名称
        /// </summary>
        public string Name
        {
            get
            {
                // Looked up fresh on every get, so the name reflects the database as it is at the
                // moment of the read.
                ContactClosureInfo cci = DBStatic.GetContactClosureInfo(ContactAreaInfo.PhysicalNo, ContactAreaInfo.IsOutput, ContactAreaInfo.PinPos);

                ContactInfo ci = new ContactInfo(ContactAreaInfo.PinPos, cci);

                string sName = string.Empty;

                // Functions with no extra data show only their function text; the others append
                // either the parameter, or the position followed by the selection or the
                // parameter.
                switch (ci.Function)
                {
                    case CCFunction.None:
                    case CCFunction.IF_LEDCtrl:
                    case CCFunction.OF_Break:
                    case CCFunction.OF_Make:
                    case CCFunction.OF_LEDCtrl:
                        sName = ci.FunctionText;
                        break;
                    case CCFunction.IF_Memory:
                    case CCFunction.OF_Memory:
                    case CCFunction.OF_ThroughOut:
                        // One space separates function and parameter here, while the
                        // position-based patterns below put two spaces between each part.
                        sName = ci.FunctionText + " " + ci.ParameterText;
                        break;
                    case CCFunction.IF_VolumeUp:
                    case CCFunction.IF_VolumeDown:
                    case CCFunction.IF_ChannelOnOff:
                    case CCFunction.OF_ChannelOnOff:
                    case CCFunction.OF_ConsoleSwitch:
                        sName = ci.FunctionText + "  " + ci.PositionText + "  " + ci.SelectionText;
                        break;
                    case CCFunction.IF_ModuleCtrl:
                    case CCFunction.OF_ModuleCtrl:
                        sName = ci.FunctionText + "  " + ci.PositionText + "  " + ci.ParameterText;
                        break;
                    // Error status leaves sName empty, as does any function not listed in this
                    // switch, so such pins show a blank name.
                    case CCFunction.OF_ErrorStatus:
                        break;
                }

                return sName;
            }
        }

        #region Notify Method

        /// <summary>
        /// プロパティ変更時に渡すデリゲート
        /// </summary>
        private PropertyChangedEventHandler m_eventHandler;

        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            // Each accessor locks on this instance through the Synchronized attribute, so
            // concurrent subscribe and unsubscribe calls cannot lose a handler.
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
            // With no subscribers the field is null, and the check keeps the call from throwing
            // when nothing is bound.
            if (m_eventHandler != null)
            {
                m_eventHandler(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public void NotifyUpdatedName()
        {
            NotifyPropertyChange("Name");
        }

        #endregion
    }
}
