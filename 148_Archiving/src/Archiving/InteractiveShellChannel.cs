/*
 * Drives an interactive shell over an SSH session channel and watches its output for prompts.
 * OpenChannel requests a pty with the inherited terminal settings and sends a "shell" request.
 * When a shell prompt or pattern is configured, it then pumps events until one is seen, and
 * RunShell sends the pending line and waits the same way. Regular channel data passes through the
 * response filter into ForwardErrorData, which appends it to responseBuffer, answers configured
 * user and password prompts, and sets the closed flag once the buffer ends with the shell prompt
 * or matches the pattern. The closed flag therefore doubles as the prompt-seen signal and is
 * cleared before each wait.
 */
namespace Archiving {
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    

    internal sealed class InteractiveShellChannel : SessionChannel {
        
        /// <summary>
        /// Prompt and response byte strings. An empty prompt never matches, so each auto-answer
        /// stays off until its prompt is set.
        /// </summary>
        private byte[] extraUserPrompt = NewLine2.EmptyBytes;
        
        private byte[] extraUserResponse = NewLine2.EmptyBytes;
        
        private byte[] extraPasswordPrompt = NewLine2.EmptyBytes;
        
        private byte[] extraPasswordResponse = NewLine2.EmptyBytes;
        
        private byte[] shellPrompt = NewLine2.EmptyBytes;
        
        /// <summary>
        /// Null or empty turns pattern matching off. Prompt waiting runs when either this or
        /// shellPrompt is non-empty.
        /// </summary>
        private string shellPromptPattern = "";
        
        /// <summary>
        /// Accumulates received data for prompt checks. It is cleared on reset, after opening and
        /// before each sent line.
        /// </summary>
        private ByteBuffer2 responseBuffer = new ByteBuffer2();
        
        /// <summary>
        /// Optional transform applied to both regular and type-1 extended data before any other
        /// handling.
        /// </summary>
        private IResponseFilter responseFilter = null;
        
        public InteractiveShellChannel(string a) : 
                base(a) {
        }
        
        public void SetUserPrompt(byte[] a) {
            this.extraUserPrompt = a;
        }
        
        public void SetUserResponse(byte[] a) {
            this.extraUserResponse = a;
        }
        
        public void SetPasswordPrompt(byte[] a) {
            this.extraPasswordPrompt = a;
        }
        
        public void SetPasswordResponse(byte[] a) {
            this.extraPasswordResponse = a;
        }
        
        public void SetShellPrompt(byte[] a) {
            this.shellPrompt = a;
        }
        
        public void SetShellPromptPattern(string a) {
            this.shellPromptPattern = a;
        }
        
        /// <summary>
        /// Returns the user prompt bytes and hides the inherited int GetExitCode, so code in this
        /// class reaches the exit status through base.GetExitCode.
        /// </summary>
        public byte[] GetExitCode() {
            byte[] a = this.extraUserPrompt;
            return a;
        }
        
        public byte[] GetUserResponse() {
            byte[] a = this.extraUserResponse;
            return a;
        }
        
        /// <summary>
        /// Returns the password prompt and hides the inherited bool IsRequestReply, which is why
        /// OpenChannel calls base.IsRequestReply.
        /// </summary>
        public byte[] IsRequestReply() {
            byte[] a = this.extraPasswordPrompt;
            return a;
        }
        
        /// <summary>
        /// Returns the password response and hides the inherited int GetTerminalHeight, which
        /// OpenChannel reaches through base.
        /// </summary>
        public byte[] GetTerminalHeight() {
            byte[] a = this.extraPasswordResponse;
            return a;
        }
        
        public byte[] GetShellPrompt() {
            byte[] a = this.shellPrompt;
            return a;
        }
        
        public string GetShellPromptPattern() {
            string a = this.shellPromptPattern;
            return a;
        }
        
        public ByteBuffer2 GetResponseBuffer() {
            ByteBuffer2 a = this.responseBuffer;
            return a;
        }
        
        public void SetResponseFilter(IResponseFilter a) {
            this.responseFilter = a;
        }
        
        public IResponseFilter GetResponseFilter() {
            IResponseFilter a = this.responseFilter;
            return a;
        }
        
        /// <summary>
        /// Restores the pty defaults (enabled, vt100, 80 by 24, no reply wanted, no modes), clears
        /// all prompt settings and the buffer, then lets SessionChannel reset the command state.
        /// The response filter is kept.
        /// </summary>
        public override void ResetChannel() {
            this.SetPtyEnabled(true);
            this.SetTerminalType("vt100");
            this.SetTerminalWidth(80);
            this.SetTerminalHeight(24);
            this.SetRequestReply(false);
            this.SetModes(NewLine2.EmptyBytes);
            this.extraUserPrompt = NewLine2.EmptyBytes;
            this.extraUserResponse = NewLine2.EmptyBytes;
            this.extraPasswordPrompt = NewLine2.EmptyBytes;
            this.extraPasswordResponse = NewLine2.EmptyBytes;
            this.shellPrompt = NewLine2.EmptyBytes;
            this.shellPromptPattern = "";
            this.responseBuffer.Clear();
            base.ResetChannel();
        }
        
        public override void OpenChannel(SessionController a) {
            base.OpenChannel(a);
            if (this.IsPtyEnabled()) {
                // The base prefix is required for the height and the reply flag, because this
                // class's own GetTerminalHeight and IsRequestReply return byte arrays.
                a.RequestPty(this, this.GetTerminalType(), this.GetTerminalWidth(), base.GetTerminalHeight(), base.IsRequestReply(), ByteConverter.ToText(this.GetModes()));
            }
            a.SendChannelRequest(this, "shell", null);
            // Waits for the first prompt only when one is configured; without a prompt the method
            // returns right after the shell request.
            if (((this.shellPrompt.Length > 0) 
                        || ((this.shellPromptPattern != null) 
                        && (this.shellPromptPattern.Length > 0)))) {
                // The loop ends only when the closed flag is set, either by ForwardErrorData on a
                // prompt or by Finish.
                while (!this.IsClosed()) {
                    this.session.ProcessEvents();
                }
            }
            // Clearing the flag and buffer after the first prompt means the next RunShell waits
            // for a fresh prompt rather than the one just seen.
            this.SetClosed(false);
            this.GetResponseBuffer().Clear();
            this.state = 0;
        }
        
        /// <summary>
        /// Takes the other channel's prompt settings, buffer and filter objects, then the
        /// SessionChannel settings. The argument is cast, so anything other than an
        /// InteractiveShellChannel throws InvalidCastException.
        /// </summary>
        public override void CopyFrom(SshChannel a) {
            this.extraUserPrompt = ((InteractiveShellChannel)(a)).extraUserPrompt;
            this.extraUserResponse = ((InteractiveShellChannel)(a)).extraUserResponse;
            this.extraPasswordPrompt = ((InteractiveShellChannel)(a)).extraPasswordPrompt;
            this.extraPasswordResponse = ((InteractiveShellChannel)(a)).extraPasswordResponse;
            this.shellPrompt = ((InteractiveShellChannel)(a)).shellPrompt;
            this.shellPromptPattern = ((InteractiveShellChannel)(a)).shellPromptPattern;
            this.responseBuffer = ((InteractiveShellChannel)(a)).responseBuffer;
            this.responseFilter = ((InteractiveShellChannel)(a)).responseFilter;
            base.CopyFrom(a);
        }
        
        public override void RunIfNeeded() {
            // Unlike ExecChannel, async channels are stepped in every state. In state 0 with no
            // pending line the step does nothing.
            if (this.isAsync) {
                this.RunShell();
            }
        }
        
        /// <summary>
        /// State 0 sends the pending line and moves to 2; state 2 waits for the prompt; state 3
        /// reports and returns to 0. In sync mode without a prompt, the loop goes 0, 2, 3 in one
        /// call and returns right after sending; with a prompt, it returns once the prompt is seen.
        /// In async mode each call takes one step, and state 2 pumps events once per call until the
        /// flag is set.
        /// </summary>
        public string RunShell() {
            do {
                try {
                    switch (this.state) {
                        case 0:
                            {
                                // With no pending line nothing is sent. In synchronous mode the
                                // state passes through 3 so the call returns.
                                if (ByteConverter.IsNullOrEmpty(this.GetPendingLine())) {
                                    if (!this.isAsync) {
                                        this.state = 3;
                                    }
                                    break;
                                }
                                if (this.isAsync) {
                                    this.channelId = this.session.NextRequestId();
                                }
                                byte[] a = ByteConverter.ToBytes(this.GetPendingLine());
                                this.lastError = null;
                                // The flag and buffer are reset before sending, so a prompt
                                // already in the buffer cannot end the wait for this line's
                                // output.
                                this.SetClosed(false);
                                this.GetResponseBuffer().Clear();
                                this.Send(a, 0, a.Length);
                                this.state = 2;
                                break;
                            }
                        case 2:
                            {
                                if (((this.shellPrompt.Length > 0) 
                                            || ((this.shellPromptPattern != null) 
                                            && (this.shellPromptPattern.Length > 0)))) {
                                    do {
                                        this.session.ProcessEvents();
                                    }
                                    while (!this.isAsync && !this.IsClosed());
                                    if (this.IsClosed()) {
                                        this.state = 3;
                                    }
                                }
                                else {
                                    // With no prompt configured there is nothing to wait for, so
                                    // the run ends straight after sending.
                                    this.state = 3;
                                }
                                break;
                            }
                        case 3:
                            break;
                    }
                }
                catch (System.Exception o) {
                    if ((o is ProtocolException)) {
                        this.lastError = ((ProtocolException)(o));
                    }
                    else {
                        this.lastError = new ProtocolException(o);
                    }
                    this.session.ReportStatus(this.channelId, this.lastError.GetCode(), this.lastError.GetDescription());
                    this.state = 3;
                }
                if ((this.state == 3)) {
                    // Only async runs notify the session and clear the command line, which stops
                    // the next step from resending it; a sync run keeps the pending line set.
                    if (this.isAsync) {
                        int u = ((this.lastError != null) ? this.lastError.GetCode() : 0);
                        string v = ((this.lastError != null) ? this.lastError.GetDescription() : "");
                        // base.GetExitCode gives the int exit status; the unqualified name in this
                        // class returns the user prompt bytes.
                        this.session.NotifyRemoved(this.channelId, u, v, base.GetExitCode());
                        this.SetCommandLine("");
                    }
                    this.state = 0;
                    break;
                }
            }
            while (!this.isAsync);
            if (!this.isAsync) {
                if (this.lastError != null) {
                    throw this.lastError;
                }
            }
            string ab = this.channelId;
            return ab;
        }
        
        public override void ForwardOutput(byte[] a) {
            if ((this.session != null)) {
                this.session.ForwardData(this.channelId, this, a);
            }
        }
        
        public override void ForwardErrorData(byte[] a) {
            // Data is forwarded to the session before the prompt checks, so listeners see every
            // chunk, including the prompts themselves.
            base.ForwardErrorData(a);
            if (((this.shellPrompt.Length > 0) 
                        || ((this.shellPromptPattern != null) 
                        && (this.shellPromptPattern.Length > 0)))) {
                this.responseBuffer.Append(a);
                // The user prompt is checked first, then the password prompt, and each answer is
                // sent with the line terminator added. The shell prompt is checked only when
                // neither matches. Each test covers the whole buffer, so a prompt split across
                // chunks is still found.
                if(EndsWithPrompt(this.responseBuffer.ToArray(), this.extraUserPrompt))
                {
                    this.SendData(this.AppendTerminator(this.extraUserResponse));
                }
                else
                {
                    if(EndsWithPrompt(this.responseBuffer.ToArray(), this.extraPasswordPrompt))
                    {
                        this.SendData(this.AppendTerminator(this.extraPasswordResponse));
                    }
                    else
                    {
                        // Evaluated on every such chunk, so the flag turns false again if later
                        // data no longer ends with the prompt.
                        this.SetClosed((EndsWithPrompt(this.responseBuffer.ToArray(), this.shellPrompt) || MatchesPattern(this.responseBuffer.ToArray(), this.shellPromptPattern)));
                    }
                }
                this.responseBuffer.Trim(a);
            }
        }
        
        public override void HandleData(PacketBuffer a) {
            byte[] o = a.ReadBytes();
            // The filter runs before prompt detection, so prompts must match the filtered bytes.
            if ((this.responseFilter != null)) {
                o = this.responseFilter.Filter(o);
            }
            this.ForwardErrorData(o);
        }
        
        public override void HandleExtendedData(PacketBuffer a) {
            int o = a.ReadInt();
            byte[] u;
            // Only type 1 extended data is read and forwarded, through ForwardOutput to the
            // session, with no prompt checks. Any other type is reported with code 304 and its
            // bytes are left unread.
            if ((o == 1)) {
                u = a.ReadBytes();
                if ((this.responseFilter != null)) {
                    u = this.responseFilter.Filter(u);
                }
                this.ForwardOutput(u);
            }
            else {
                this.session.ReportStatus(this.channelId, 304, ("Unexpected channel extended data type: " + (o + ".")));
            }
        }
        
        /// <summary>
        /// Appends the terminator once, using an ordinal comparison. For example, with terminator
        /// T, "admin" becomes "admin" + T, while "admin" + T is sent as it is.
        /// </summary>
        private byte[] AppendTerminator(byte[] a) {
            string o = ByteConverter.ToText(a);
            if (!o.EndsWith(this.GetLineTerminator(), StringComparison.Ordinal)) {
                o = (o + this.GetLineTerminator());
            }
            return ByteConverter.ToBytes(o);
        }
        
        /// <summary>
        /// An empty prompt never matches. On a miss, trailing spaces are dropped and the test is
        /// repeated: with prompt "login:" and a buffer ending in "login: ", the first test fails
        /// and the trimmed copy matches. A buffer of only spaces trims to length 0 and is not
        /// tested again.
        /// </summary>
        private bool EndsWithPrompt(byte[] a, byte[] o) {
            if ((o.Length <= 0)) {
                return false;
            }
            bool u = ByteBuffer2.EndsWith(a, o);
            if (!u) {
                int v = a.Length;
                while (((v > 0) 
                            && (a[(v - 1)] == 0x20))) {
                    v = (v - 1);
                }
                if (((v > 0) 
                            && (v < a.Length))) {
                    byte[] ac = new byte[v];
                    System.Array.Copy(a, 0, ac, 0, v);
                    u = ByteBuffer2.EndsWith(ac, o);
                }
            }
            return u;
        }
        
        /// <summary>
        /// A null or empty pattern never matches; otherwise the pattern is tested against the whole
        /// buffer decoded to text.
        /// </summary>
        private bool MatchesPattern(byte[] a, string o) {
            if (((o != null) 
                        && (o.Length > 0))) {
                EndMatcher u = new EndMatcher(o, 2);
                return u.IsMatch(ByteConverter.ToText(a));
            }
            return false;
        }
    }
}
