/*
 * Extends SshChannel with connected and attached flags, a pending code, an error count, a label, a
 * target object and the last error, plus empty virtual callbacks for subclasses to override.
 * Attach binds the channel to an SshSession, registers it in that session's channel table and,
 * except for SftpChannel instances, sends a channel-open request. Detach clears the per-session
 * state and the session reference, so the channel can be attached again.
 */
namespace DataProvider
{
    internal class SessionChannel : SshChannel
    {
        protected internal bool connected;
        protected internal bool attached;
        protected internal int pendingCode;
        protected internal string Label;
        protected internal int errorCount;
        protected internal object target;
        protected internal ArchiveException lastError;
        /// <summary>
        /// Creates an unbound channel of type "session": the base gets a null session, so SendRange
        /// and EnqueueRange do nothing until Attach supplies one.
        /// </summary>
        public SessionChannel(string channelData) : base(null, "session", channelData)
        {
            connected = false;
            this.attached = false;
            pendingCode = 0;
            this.Label = "";
            errorCount = 0;
            d = null;
            target = null;
            lastError = null;
        }
        public SessionChannel(SshTransportBase session, string channelType, string channelData) : base(session, channelType, channelData)
        {
            connected = false;
            this.attached = false;
            pendingCode = 0;
            this.Label = "";
            errorCount = 0;
            d = null;
            target = null;
            lastError = null;
        }
        public void SetConnected(bool value)
        {
            connected = value;
        }
        public bool IsConnected()
        {
            return connected;
        }
        public bool IsAttached()
        {
            return this.attached;
        }
        public int GetErrorCount()
        {
            return errorCount;
        }
        public void SetError(int code, string message)
        {
            lastError = new ArchiveException(code, message);
        }
        /// <summary>
        /// Registers the channel in the session's table under its channel data, using an empty
        /// string when that is null. The EOF and closing flags are cleared so that a channel reused
        /// after Detach can send EOF and close again.
        /// </summary>
        public virtual void Attach(SshSession session)
        {
            this.attached = true;
            d = session;
            target = ((ByteConstants)this.d).P;
            SetSession(session);
            SetEofSent(false);
            SetClosing(false);
            SystemUtils.SyncSet(session.GetChannelTable(), (GetChannelData() != null) ? GetChannelData() : "", this);
            if (!(this is SftpChannel))
            {
                session.SendChannelOpenRequest(this, null);
            }
        }
        /// <summary>
        /// Resets the same state the constructors set, except Label, and drops the session so later
        /// SendRange calls do nothing.
        /// </summary>
        public void Detach()
        {
            this.attached = false;
            connected = false;
            pendingCode = 0;
            errorCount = 0;
            d = null;
            target = null;
            lastError = null;
            SetSession(null);
        }
        public virtual void OnOpened()
        {
        }
        public virtual void OnPeerChannel(SessionChannel channel)
        {
        }
        public virtual void OnClosed()
        {
        }
        public virtual void OnReset()
        {
        }
        public virtual void OnData(PacketBuffer packet)
        {
        }
        public virtual void OnRequest(string requestType, PacketBuffer packet, bool[] handled)
        {
        }
        public virtual void OnExtended(PacketBuffer packet)
        {
        }
    }
}
