/*
 * Runs an interactive shell directly on a ChannelHandler connection and reports traffic to an
 * optional IShellListener. OpenShell opens a session channel, optionally requests a pty and sends
 * a "shell" request. When a shell prompt or expression is set, it pumps events until
 * promptReceived is true, and SendLine sends one line and waits the same way. ReceiveData collects
 * incoming bytes in responseBuffer, answers configured user and password prompts, and sets
 * promptReceived when the shell prompt or expression is seen. Both operations hold syncRoot and
 * always call EndOperation, and prompt settings are read and written by name through GetSetting.
 */
namespace Archiving {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.Odbc;
    
    internal sealed class ShellSession : ChannelHandler {
        /// <summary>
        /// An empty prompt value turns that feature off. Prompt waiting runs if shellPrompt or
        /// shellPromptExpression is non-empty.
        /// </summary>
        private byte[] shellPrompt = ByteConstants.Empty;
        
        private byte[] extraUserPrompt = ByteConstants.Empty;
        
        private byte[] extraUser = ByteConstants.Empty;
        
        private byte[] extraPasswordPrompt = ByteConstants.Empty;
        
        private byte[] extraPassword = ByteConstants.Empty;
        
        private string shellPromptExpression = "";
        
        private ByteBuffer2 responseBuffer = new ByteBuffer2();
        
        /// <summary>
        /// Set only when the object passed in implements IShellListener; each Forward method does
        /// nothing while it is null.
        /// </summary>
        private IShellListener listener = null;
        
        /// <summary>
        /// The first argument becomes the listener if it implements IShellListener, and it is also
        /// passed to the base constructor.
        /// </summary>
        public ShellSession(object am, object ao) : 
                base(am, ao) {
            if ((am is IShellListener)) {
                this.listener = ((IShellListener)(am));
            }
            this.Initialize();
        }
        
        /// <summary>
        /// Turns the pty on with vt100 and clears all prompt settings. A new buffer object replaces
        /// the old one rather than clearing it.
        /// </summary>
        private void Initialize() {
            this.shellPrompt = ByteConstants.Empty;
            this.requestPty = true;
            this.terminalType = "vt100";
            this.extraUserPrompt = ByteConstants.Empty;
            this.extraUser = ByteConstants.Empty;
            this.extraPasswordPrompt = ByteConstants.Empty;
            this.extraPassword = ByteConstants.Empty;
            this.shellPromptExpression = "";
            this.responseBuffer = new ByteBuffer2();
        }
        
        public override void SetListener(object am) {
            if ((am is IShellListener)) {
                this.listener = ((IShellListener)(am));
            }
            base.SetListener(am);
        }
        
        public override void Detach() {
            this.listener = null;
            base.Detach();
        }
        
        /// <summary>
        /// Initialize runs after base.Reset, so its pty and terminal values are the ones left in
        /// place.
        /// </summary>
        public override void Reset() {
            base.Reset();
            this.Initialize();
        }
        
        /// <summary>
        /// Each named setting is read when the request is a query, returning its text, and written
        /// otherwise, returning an empty string. Names not handled here go to the base class.
        /// </summary>
        protected internal override string GetSetting(SettingsReader am) {
            string ao = "";
            if (am.Matches("ShellPrompt")) {
                if (am.IsQuery()) {
                    ao = ByteConverter.ToText(this.shellPrompt);
                }
                else {
                    this.shellPrompt = ByteConverter.ToBytes(am.GetValue());
                }
            }
            else {
                if (am.Matches("ShellPromptExpression")) {
                    if (am.IsQuery()) {
                        ao = this.shellPromptExpression;
                    }
                    else {
                        this.shellPromptExpression = am.GetValue();
                    }
                }
                else {
                    if (am.Matches("ExtraUserPrompt")) {
                        if (am.IsQuery()) {
                            ao = ByteConverter.ToText(this.extraUserPrompt);
                        }
                        else {
                            this.extraUserPrompt = ByteConverter.ToBytes(am.GetValue());
                        }
                    }
                    else {
                        if (am.Matches("ExtraUser")) {
                            if (am.IsQuery()) {
                                ao = ByteConverter.ToText(this.extraUser);
                            }
                            else {
                                this.extraUser = ByteConverter.ToBytes(am.GetValue());
                            }
                        }
                        else {
                            if (am.Matches("ExtraPasswordPrompt")) {
                                if (am.IsQuery()) {
                                    ao = ByteConverter.ToText(this.extraPasswordPrompt);
                                }
                                else {
                                    this.extraPasswordPrompt = ByteConverter.ToBytes(am.GetValue());
                                }
                            }
                            else {
                                if (am.Matches("ExtraPassword")) {
                                    if (am.IsQuery()) {
                                        ao = ByteConverter.ToText(this.extraPassword);
                                    }
                                    else {
                                        this.extraPassword = ByteConverter.ToBytes(am.GetValue());
                                    }
                                }
                                else {
                                    // UpdateTerminalSize acts only as a query: it resends the
                                    // current size when a pty was requested and returns an empty
                                    // string. A non-query with this name falls through to the
                                    // StripANSI check and then to the base class.
                                    if (am.Matches("UpdateTerminalSize") && am.IsQuery()) {
                                        if (this.requestPty) {
                                            this.ChangeWindowSize(this.channel, this.terminalWidth, this.terminalHeight, this.wantReply);
                                        }
                                    }
                                    else {
                                        if (am.Matches("StripANSI")) {
                                            if (am.IsQuery()) {
                                                // Returned as "True" or "False" text.
                                                ao = (this.IsStripAnsi() ? "True" : "False");
                                            }
                                            else {
                                                this.SetStripAnsi(am.GetBoolValue());
                                            }
                                        }
                                        else {
                                            ao = base.GetSetting(am);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ao;
        }
        
        protected internal override void OpenShell() {
            // The lock serialises this with SendLine, and the finally block calls EndOperation
            // even when opening or waiting throws.
            lock (this.syncRoot) {
                try {
                    base.OpenShell();
                    this.channel = this.OpenSessionChannel("session");
                    if (this.requestPty) {
                        this.RequestPty(this.channel, this.GetTerminalType(), this.terminalWidth, this.terminalHeight, this.wantReply, ByteConverter.ToText(this.terminalModes));
                    }
                    this.SendChannelRequest(this.channel, "shell", null);
                    // Without a prompt setting, the method returns right after the shell request.
                    if (((this.shellPrompt.Length > 0) 
                                || ((this.shellPromptExpression != null) 
                                && (this.shellPromptExpression.Length > 0)))) {
                        while (!this.promptReceived) {
                            this.ProcessEvents();
                        }
                    }
                }
                finally {
                    this.EndOperation();
                }
            }
        }
        
        public override void SendLine(string am) {
            lock (this.syncRoot) {
                try {
                    // Null or empty input sends nothing but still runs EndOperation.
                    if (((am != null) 
                                && (am.Length > 0))) {
                        // Reconnects to the stored host and port if the connection is down.
                        if (!this.IsConnected()) {
                            this.Connect(this.GetHost(), this.GetPort());
                        }
                        // The buffer is cleared before sending, so prompt checks see only the
                        // output that follows this line.
                        this.responseBuffer.Clear();
                        this.BeginCommand();
                        // The terminator is added once, using an ordinal comparison. For example,
                        // "ls" with terminator T is sent as "ls" + T and kept in lastCommand.
                        if (!am.EndsWith(this.GetLineTerminator(), StringComparison.Ordinal)) {
                            am = (am + this.GetLineTerminator());
                        }
                        this.lastCommand = am;
                        this.channel.SendData(ByteConverter.ToBytes(this.lastCommand));
                        if (((this.shellPrompt.Length > 0) 
                                    || ((this.shellPromptExpression != null) 
                                    && (this.shellPromptExpression.Length > 0)))) {
                            while (!this.promptReceived) {
                                this.ProcessEvents();
                            }
                        }
                    }
                }
                finally {
                    this.EndOperation();
                }
            }
        }
        
        public override void ForwardInfo(int am, string ao) {
            if ((this.listener != null)) {
                this.listener.OnInfo(am, ao);
            }
        }
        
        public override void ForwardWarning(int am, string ao) {
            if ((this.listener != null)) {
                this.listener.OnWarning(am, ao);
            }
        }
        
        public override void ForwardError(int am, string ao) {
            if ((this.listener != null)) {
                this.listener.OnError(am, ao);
            }
        }
        
        public override void ForwardData(byte[] am) {
            if ((this.listener != null)) {
                this.listener.OnData(am);
            }
        }
        
        public override void ReceiveData(byte[] am) {
            if ((this.listener != null)) {
                this.listener.OnReceive(am);
            }
            // The listener sees every chunk first; the prompt logic runs only when a shell prompt
            // or expression is set.
            if (((this.shellPrompt.Length > 0) 
                        || ((this.shellPromptExpression != null) 
                        && (this.shellPromptExpression.Length > 0)))) {
                this.responseBuffer.Append(am);
                // The user prompt is checked first, then the password prompt. promptReceived is
                // updated only when neither matches. Each test covers the whole buffer, so prompts
                // split across chunks are found.
                if(EndsWithPrompt(this.responseBuffer.ToArray(), this.extraUserPrompt))
                {
                    this.SendBytes(this.AppendTerminator(this.extraUser));
                }
                else
                {
                    if(EndsWithPrompt(this.responseBuffer.ToArray(), this.extraPasswordPrompt))
                    {
                        this.SendBytes(this.AppendTerminator(this.extraPassword));
                    }
                    else
                    {
                        // Recomputed per chunk, so later output that no longer ends with the
                        // prompt sets it back to false.
                        this.promptReceived = (EndsWithPrompt(this.responseBuffer.ToArray(), this.shellPrompt) || MatchesExpression(this.responseBuffer.ToArray(), this.shellPromptExpression));
                    }
                }
                this.responseBuffer.Trim(am);
            }
        }
        
        /// <summary>
        /// Appends the terminator unless the text already ends with it.
        /// </summary>
        private byte[] AppendTerminator(byte[] am) {
            string ao = ByteConverter.ToText(am);
            if (!ao.EndsWith(this.GetLineTerminator(), StringComparison.Ordinal)) {
                ao = (ao + this.GetLineTerminator());
            }
            return ByteConverter.ToBytes(ao);
        }
        
        /// <summary>
        /// An empty prompt never matches. On a miss, trailing spaces are trimmed and the test is
        /// repeated once: a buffer of "$ " with prompt "$" fails directly and matches after
        /// trimming.
        /// </summary>
        private bool EndsWithPrompt(byte[] am, byte[] ao) {
            if ((ao.Length <= 0)) {
                return false;
            }
            bool ap = ByteBuffer2.EndsWith(am, ao);
            if (!ap) {
                int au = am.Length;
                while (((au > 0) 
                            && (am[(au - 1)] == 0x20))) {
                    au = (au - 1);
                }
                if (((au > 0) 
                            && (au < am.Length))) {
                    byte[] av = new byte[au];
                    System.Array.Copy(am, 0, av, 0, au);
                    ap = ByteBuffer2.EndsWith(av, ao);
                }
            }
            return ap;
        }
        
        /// <summary>
        /// A null or empty expression never matches; otherwise it is tested against the whole
        /// buffer as text.
        /// </summary>
        private bool MatchesExpression(byte[] am, string ao) {
            if (((ao != null) 
                        && (ao.Length > 0))) {
                EndMatcher ap = new EndMatcher(ao, 2);
                return ap.IsMatch(ByteConverter.ToText(am));
            }
            return false;
        }
    }
}
