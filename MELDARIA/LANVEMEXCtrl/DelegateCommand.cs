using System;
using System.Windows.Input;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// デリゲートを実行するコマンドクラス
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// 実行処理
        /// </summary>
        private Action<object> _executeAction;
        /// <summary>
        /// 実行可否判定処理
        /// </summary>
        private Func<object, bool> _canExecuteAction;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="executeAction">実行処理</param>
        /// <param name="canExecuteAction">実行可否判定処理</param>
        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecuteAction)
        {
            // Neither delegate is checked here. Both must be non-null, because CanExecute and
            // Execute call them directly.
            _executeAction = executeAction;
            _canExecuteAction = canExecuteAction;
        }

        /// <summary>
        /// 実行可否の変更通知
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to CommandManager.RequerySuggested. WPF raises it on input
            // and focus changes and holds handlers weakly, so the subscriber must keep its own
            // reference.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// 実行可否を判定する
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        /// <returns>実行可能ならtrue</returns>
        public bool CanExecute(object parameter)
        {
            return _canExecuteAction(parameter);
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        public void Execute(object parameter)
        {
            _executeAction(parameter);
        }
    }
}
