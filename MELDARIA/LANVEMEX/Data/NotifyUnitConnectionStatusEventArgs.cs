/*
 * Carries the unit, the connection target and the new connection state for one unit
 * connection-status change; all three are set once in the constructor and cannot be changed by
 * other code.
 */
using System;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ユニット別接続状態変更情報クラス
    /// </summary>
    public class NotifyUnitConnectionStatusEventArgs : EventArgs
    {
        public NotifyUnitConnectionStatusEventArgs(UnitIDType nUnitID,
            UnitConnectionTarget nConnectTarget,
            ConnectState nConnectState)
        {
            UnitID = nUnitID;
            ConnectTarget = nConnectTarget;
            ConnectState = nConnectState;
        }
        
        /// <summary>
        /// Unit whose connection to ConnectTarget changed; it is set only by the constructor.
        /// </summary>
        public UnitIDType UnitID { get; private set; }

        /// <summary>
        /// 接続先
        /// </summary>
        public UnitConnectionTarget ConnectTarget { get; private set; }

        /// <summary>
        /// 接続状態
        /// </summary>
        public ConnectState ConnectState { get; private set; }

    }
}
