/*
 * Base channel for session-type SSH channels. It holds the pty settings, the command line with its
 * terminator, the standard-input sources, and the exit status and signal message sent by the
 * server, which subclasses read to build their pty and exec or shell requests. Incoming channel
 * data goes through ForwardErrorData to the session's ForwardDataChunk, and extended data of type
 * 1 goes through ForwardOutput to ForwardData. Channel requests update the exit code or decide the
 * reply.
 */
namespace Archiving {
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    
    internal class SessionChannel : SshChannel {
        
        /// <summary>
        /// The pty defaults are set at construction. ResetChannel does not touch them, so
        /// subclasses reset them themselves.
        /// </summary>
        private bool ptyEnabled = true;
        
        private string terminalType = "vt100";
        
        private int terminalWidth = 80;
        
        private int terminalHeight = 24;
        
        private bool requestReply = false;
        
        private byte[] terminalModes = NewLine2.EmptyBytes;
        
        private bool closed = false;
        
        /// <summary>
        /// Set from an exit-status request; it stays 0 until the server sends one.
        /// </summary>
        private int exitCode = 0;
        
        /// <summary>
        /// Shared with subclasses, which count the bytes sent from the stdin file.
        /// </summary>
        protected internal long bytesSent = 0;
        
        private string commandLine = "";
        
        private string lineTerminator = NewLine2.DefaultLineTerminator;
        
        private string exitSignalMessage = "";
        
        /// <summary>
        /// The file is read after stdInStream, once the stream is absent or drained; ExecChannel
        /// clears the path after sending it.
        /// </summary>
        protected internal string stdInPath = "";
        
        protected internal DataStream stdInStream = null;
        
        public SessionChannel(string a) : 
                base(a) {
        }
        
        /// <summary>
        /// Resets per-run state only; terminal settings and modes keep their values.
        /// </summary>
        public override void ResetChannel() {
            this.closed = false;
            this.exitCode = 0;
            this.bytesSent = 0;
            this.state = 0;
            this.commandLine = "";
            this.lineTerminator = NewLine2.DefaultLineTerminator;
            this.stdInPath = "";
            this.stdInStream = null;
        }
        
        /// <summary>
        /// The argument must be a SessionChannel or the cast throws. The terminalModes array is
        /// assigned, not copied.
        /// </summary>
        public override void CopyFrom(SshChannel a) {
            this.commandLine = ((SessionChannel)(a)).commandLine;
            this.lineTerminator = ((SessionChannel)(a)).lineTerminator;
            this.stdInPath = ((SessionChannel)(a)).stdInPath;
            this.stdInStream = ((SessionChannel)(a)).stdInStream;
            this.ptyEnabled = ((SessionChannel)(a)).ptyEnabled;
            this.terminalType = ((SessionChannel)(a)).terminalType;
            this.terminalWidth = ((SessionChannel)(a)).terminalWidth;
            this.terminalHeight = ((SessionChannel)(a)).terminalHeight;
            this.requestReply = ((SessionChannel)(a)).requestReply;
            this.terminalModes = ((SessionChannel)(a)).terminalModes;
        }
        
        public void SetClosed(bool a) {
            this.closed = a;
        }
        
        public void SetLineTerminator(string a) {
            this.lineTerminator = a;
        }
        
        public void SetStdInPath(string a) {
            this.stdInPath = a;
        }
        
        public void SetPtyEnabled(bool a) {
            this.ptyEnabled = a;
        }
        
        public void SetTerminalType(string a) {
            this.terminalType = a;
        }
        
        public void SetTerminalWidth(int a) {
            this.terminalWidth = a;
        }
        
        public void SetTerminalHeight(int a) {
            this.terminalHeight = a;
        }
        
        public void SetRequestReply(bool a) {
            this.requestReply = a;
        }
        
        public void SetModes(byte[] a) {
            this.terminalModes = a;
        }
        
        public bool IsClosed() {
            bool a = this.closed;
            return a;
        }
        
        public int GetExitCode() {
            int a = this.exitCode;
            return a;
        }
        
        public string GetPendingLine() {
            string a = this.commandLine;
            return a;
        }
        
        public string GetLineTerminator() {
            string a = this.lineTerminator;
            return a;
        }
        
        public string GetStdInPath() {
            string a = this.stdInPath;
            return a;
        }
        
        public bool IsPtyEnabled() {
            bool a = this.ptyEnabled;
            return a;
        }
        
        public string GetTerminalType() {
            string a = this.terminalType;
            return a;
        }
        
        public int GetTerminalWidth() {
            int a = this.terminalWidth;
            return a;
        }
        
        public int GetTerminalHeight() {
            int a = this.terminalHeight;
            return a;
        }
        
        public bool IsRequestReply() {
            bool a = this.requestReply;
            return a;
        }
        
        public byte[] GetModes() {
            byte[] a = this.terminalModes;
            return a;
        }
        
        /// <summary>
        /// Appends the current terminator unless the line is empty or already ends with it, so
        /// SetLineTerminator must be called first to take effect. For example, with terminator T,
        /// "ls" is stored as "ls" + T, and "" stays "".
        /// </summary>
        public void SetCommandLine(string a) {
            if (!(ByteConverter.IsNullOrEmpty(a) 
                        || a.EndsWith(this.lineTerminator, StringComparison.Ordinal))) {
                a = (a + this.lineTerminator);
            }
            this.commandLine = a;
        }
        
        public virtual void ForwardOutput(byte[] a) {
            if ((this.session != null)) {
                this.session.ForwardData(this.channelId, this, a);
            }
        }
        
        public virtual void ForwardErrorData(byte[] a) {
            if ((this.session != null)) {
                this.session.ForwardDataChunk(this.channelId, this, a);
            }
        }
        
        /// <summary>
        /// Marks the channel closed, which also ends any wait loop polling IsClosed, then clears
        /// pending items and releases resources.
        /// </summary>
        public override void Finish() {
            this.closed = true;
            DictionaryHelper.Clear(this.pendingItems);
            base.ReleaseResources();
        }
        
        /// <summary>
        /// Regular channel data goes to ForwardErrorData, which subclasses override to inspect it.
        /// </summary>
        public override void HandleData(PacketBuffer a) {
            byte[] o;
            o = a.ReadBytes();
            this.ForwardErrorData(o);
        }
        
        public override void HandleExtendedData(PacketBuffer a) {
            int o;
            o = a.ReadInt();
            byte[] u;
            if ((o == 1)) {
                u = a.ReadBytes();
                this.ForwardOutput(u);
            }
            else {
                // Only type 1 is read; other types are reported with code 304 and their data is
                // left unread.
                this.session.ReportStatus(this.channelId, 304, ("Unexpected channel extended data type: " + (o + ".")));
            }
        }
        
        /// <summary>
        /// The one-element array u receives whether the request is accepted. exit-status stores the
        /// code. exit-signal reads the signal name, core-dump flag, UTF-8 error message (kept) and
        /// language tag, in the order given in RequestCodec's table. A keepalive request is refused
        /// only when the session rejects keepalives; every other request is accepted.
        /// </summary>
        public override void HandleChannelRequest(string a, PacketBuffer o, bool[] u) {
            if (a.Equals("exit-status")) {
                this.exitCode = o.ReadInt();
            }
                else {
                    if (a.Equals("exit-signal")) {
                        o.ReadString();
                        o.ReadBool();
                        this.exitSignalMessage = o.ReadEncodedString("UTF-8");
                        o.ReadString();
                    }
                    else {
                        if ((this.session.RejectsKeepAlive() && a.Equals("keepalive@openssh.com"))) {
                            u[0] = false;
                            return;
                        }
                    }
                }
            u[0] = true;
        }
    }
}
