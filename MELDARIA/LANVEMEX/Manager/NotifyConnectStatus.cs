using System;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// IPインターフェースのステータス変更通知
    /// </summary>
    public class NotifyUnitConnectStatusEventArgs : EventArgs
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nUnitID">ユニットID</param>
        /// <param name="nConnectState">接続状態</param>
        public NotifyUnitConnectStatusEventArgs(UnitIDType nUnitID, ConnectState nConnectState)
        {
            // Both values are fixed at construction; the private setters keep the event data
            // read-only for handlers.
            UnitID = nUnitID;
            ConnectState = nConnectState;
        }

        /// <summary>
        /// Unit ID
        /// </summary>
        public UnitIDType UnitID
        {
            get;
            private set;
        }

        /// <summary>
        /// 接続状態
        /// </summary>
        public ConnectState ConnectState
        {
            get;
            private set;
        }
    }
    /// <summary>
    /// CTRLインターフェースのステータス変更通知
    /// </summary>
    public class NotifyConsoleConnectStatusEventArgs : EventArgs
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nConsoleID">コンソールID</param>
        /// <param name="nConnectState">接続状態</param>
        public NotifyConsoleConnectStatusEventArgs(ConsoleIDType nConsoleID, ConnectState nConnectState)
        {
            // Both values are fixed at construction; the private setters keep the event data
            // read-only for handlers.
            ConsoleID = nConsoleID;
            ConnectState = nConnectState;
        }
        /// <summary>
        /// Console ID
        /// </summary>
        public ConsoleIDType ConsoleID
        {
            get;
            private set;
        }
        /// <summary>
        /// 接続状態
        /// </summary>
        public ConnectState ConnectState
        {
            get;
            private set;
        }
    }
}
