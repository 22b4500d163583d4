/*
 * Carries the manager itself with every firmware update event, so handlers read its ErrorCode,
 * WaitMode, ProgressState and CheckingCount through DataTransferState.
 */
using System;

namespace MELDARIA.FirmUpdate
{
    public class NotifyFirmUpdateFor2012CEventArgs
        : System.EventArgs
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="state"></param>
        public NotifyFirmUpdateFor2012CEventArgs(FirmUpdateManagerFor2012C state)
        {
            this.DataTransferState = state;
        }
        public FirmUpdateManagerFor2012C DataTransferState
        {
            get;
            private set;
        }
    }
}
