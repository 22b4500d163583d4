/*
 * Serves as a view-model base that raises PropertyChanged by property name for bindings and turns
 * Dispose into an overridable OnDispose hook, where derived classes release what they hold.
 */
using System;
using System.ComponentModel;

namespace MELDARIA.DataGridSetting
{
    [Serializable]
    public abstract class LANVEMEXViewModelBase : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Dispose does no work of its own beyond calling the hook, so all cleanup lives in
        /// overrides.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }
        /// <summary>
        ///  在 Dispose 被呼叫時，呼叫子代類別也要實作的程式碼
        /// </summary>
        protected virtual void OnDispose()
        {
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged 事件
        /// </summary>
        /// <param name="propertyName">被改變值的名稱</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
