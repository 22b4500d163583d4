/*
 * Event data for data-sync notifications. It carries the sync manager that raised the event and,
 * depending on the constructor, either the path of a written file or whether a disconnect happened
 * at the firewall. The three constructors differ only in which of these two values they set.
 */
namespace MELDARIA.LANVEMEX.Manager { 
    using System;

    /// <summary>
    /// DataSyncの処理一覧
    /// </summary>
    public class NotifyDataSyncEventArgs : EventArgs {
        //--------------------------------------------------------------------
        #region Constructors

        /// <summary>
        /// CopyDataの通知に使用する<br/>
        /// </summary>
        /// <param name="state">処理状態</param>
        public NotifyDataSyncEventArgs(DataSyncManager state) {
            DataSyncState = state;
            // With this constructor FilePath stays null and the firewall flag is false.
            IsFirewallError = false;
        }

        /// <summary>
        /// CopyDataの通知に使用する(SyncComplete, SyncFault用)
        /// </summary>
        /// <param name="state">処理状態</param>
        /// <param name="sFilePath">出力したファイルのパス</param>
        public NotifyDataSyncEventArgs(DataSyncManager state, string sFilePath) {
            DataSyncState = state;
            FilePath = sFilePath;
            // In the path variant the firewall flag is always false.
            IsFirewallError = false;
        }

        /// <summary>
        /// CopyDataの通知に使用する(Disconnect, DiconnectError用)
        /// </summary>
        /// <param name="state">処理状態</param>
        /// <param name="bFirewallError">ファイアウォール上での切断か？</param>
        public NotifyDataSyncEventArgs(DataSyncManager state, bool bFirewallError) {
            DataSyncState = state;
            // FilePath stays null here; this is the only constructor that can set IsFirewallError
            // to true.
            IsFirewallError = bFirewallError;
        }
        #endregion Constructors

        //--------------------------------------------------------------------
        #region Properties

        /// <summary>
        /// データ同期状態を取得します
        /// </summary>
        public DataSyncManager DataSyncState {
            get;
            private set;
        }

        /// <summary>
        /// 出力したファイルのパスを取得します
        /// </summary>
        public String FilePath {
            get;
            private set;
        }

        /// <summary>
        /// ファイアウォールのエラーか？
        /// </summary>
        public bool IsFirewallError {
            get;
            private set;
        }
        #endregion Properties
    }
}
