using System;
using System.Net;

namespace MELDARIA.FirmUpdate
{
    /// <summary>
    /// 2008SPのファーム更新: 2012Cと同じ手順で、転送するファームだけが異なる
    /// </summary>
    public class FirmUpdateManagerFor2008SP
        : FirmUpdateManagerFor2012C
    {
        private const string m_s2008SPFirmFileName = "update.bin";

        public FirmUpdateManagerFor2008SP(
            IPAddress ipaTarget,
            int nPortNo
            )
            : base(ipaTarget, nPortNo)
        {
            // Base notifications are forwarded to the hiding events below with 2008SP-typed args.
            // The base sender and args are dropped, so subscribers only see this instance.
            base.NotifyProgressEvent += (s, e) => Raise(NotifyProgressEvent);
            base.NotifyCompletedEvent += (s, e) => Raise(NotifyCompletedEvent);
            base.NotifyAbortedEvent += (s, e) => Raise(NotifyAbortedEvent);
        }

        /// <summary>
        /// These events hide the base ones. A handler attaches here only when added through a
        /// FirmUpdateManagerFor2008SP-typed reference.
        /// </summary>
        public new event EventHandler<NotifyFirmUpdateFor2008SPEventArgs> NotifyProgressEvent;
        public new event EventHandler<NotifyFirmUpdateFor2008SPEventArgs> NotifyCompletedEvent;
        public new event EventHandler<NotifyFirmUpdateFor2008SPEventArgs> NotifyAbortedEvent;

        protected override string FirmFileName
        {
            get { return m_s2008SPFirmFileName; }
        }

        protected override byte[] FirmData
        {
            get { return Properties.Resources.update; }
        }

        protected override string FirmCheck
        {
            get { return Properties.Resources.updateChk; }
        }

        private void Raise(EventHandler<NotifyFirmUpdateFor2008SPEventArgs> handler)
        {
            // With no subscribers, the forwarded notification is silently discarded.
            if (handler != null)
            {
                handler(this, new NotifyFirmUpdateFor2008SPEventArgs(this));
            }
        }
    }

    public class NotifyFirmUpdateFor2008SPEventArgs
        : System.EventArgs
    {
        public NotifyFirmUpdateFor2008SPEventArgs(FirmUpdateManagerFor2008SP state)
        {
            this.DataTransferState = state;
        }
        public FirmUpdateManagerFor2008SP DataTransferState
        {
            get;
            private set;
        }
    }
}
