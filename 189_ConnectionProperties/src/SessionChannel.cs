/*
 * Extends DataChannel2 with open and registration flags, an exit status, a last error and empty
 * virtual hooks for subclasses to override. AttachToSession ties the channel to an SshSession2
 * and, except for SftpChannel, sends the channel open; GetRequestedLength clears that state again.
 */
namespace ConnectionProperties
{
    internal class SessionChannel : DataChannel2
    {
        protected internal bool IsOpen;
        protected internal bool IsRegistered;
        protected internal int ErrorCount;
        protected internal string LastMessage;
        protected internal int ExitStatus;
        protected internal object SessionContext;
        protected internal EdiException LastException;
        public SessionChannel(string args)
            : base(null, "session", args)
        {
            this.IsOpen = false;
            this.IsRegistered = false;
            this.ErrorCount = 0;
            this.LastMessage = "";
            this.ExitStatus = 0;
            this.O = null;
            this.SessionContext = null;
            this.LastException = null;
        }

        public SessionChannel(SshSession session, string type, string args)
            : base(session, type, args)
        {
            this.IsOpen = false;
            this.IsRegistered = false;
            this.ErrorCount = 0;
            this.LastMessage = "";
            this.ExitStatus = 0;
            this.O = null;
            this.SessionContext = null;
            this.LastException = null;
        }

        public void SetOpen(bool open)
        {
            this.IsOpen = open;
        }

        public bool GetOpen()
        {
            bool result = this.IsOpen;
            return result;
        }

        public bool GetRegistered()
        {
            bool result = this.IsRegistered;
            return result;
        }

        public int GetExitStatus()
        {
            int result = this.ExitStatus;
            return result;
        }

        public void SetError(int code, string message)
        {
            // Only LastException is set; ErrorCount and LastMessage are left as they were.
            this.LastException = new EdiException(code, message);
        }

        public virtual void AttachToSession(SshSession2 session)
        {
            this.IsRegistered = true;
            this.O = session;
            this.SessionContext = this.O.dxr;
            this.SetSession(session);
            // closeSent and eofSent are cleared because SendClose and SendEof do nothing once they
            // are set, so a channel closed on an earlier session could otherwise not send them
            // again.
            this.SetCloseSent(false);
            this.SetEofSent(false);
            // The key is the channel args, or an empty string when they are null.
            CollectionUtil.G(session.GetChannels(), this.GetChannelArgs() ?? "", this);
            bool flag = !(this is SftpChannel);
            if (flag)
            {
                session.SendChannelOpen(this, null);
            }
        }

        public void GetRequestedLength()
        {
            // Resets registration, open state, error count, exit status, error fields and the
            // session reference, leaving closeSent and eofSent as they are until the next
            // AttachToSession.
            this.IsRegistered = false;
            this.IsOpen = false;
            this.ErrorCount = 0;
            this.ExitStatus = 0;
            this.O = null;
            this.SessionContext = null;
            this.LastException = null;
            this.SetSession(null);
        }

        public virtual void OnEstablished()
        {
        }

        public virtual void OnSubChannel(SessionChannel channel)
        {
        }

        public virtual void OnCloseRequested()
        {
        }

        public virtual void OnEofReceived()
        {
        }

        public virtual void OnMessage(ByteBuffer packet)
        {
        }

        /// <summary>
        /// handled is an array so an override can report back through its elements.
        /// </summary>
        public virtual void OnRequest(string requestType, ByteBuffer packet, bool[] handled)
        {
        }

        public virtual void OnRequestReply(ByteBuffer packet)
        {
        }
    }
}
