/*
 * Carries the DataConnectManager that raised a completion, disconnect or close event to
 * subscribers.
 */
using System;

namespace	MELDARIA.LANVEMEX.Manager
{
	//Core→ソフトの接続状態通知のEvtargs
	public class NotifyDataConnectEventArgs : EventArgs {
		public NotifyDataConnectEventArgs(
			DataConnectManager	state) {

			DataConnectState = state;
		}

		public	DataConnectManager	DataConnectState { get; private set; }
	};
}
