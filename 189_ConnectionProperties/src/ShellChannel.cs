/*
 * Runs an interactive shell over a CommandChannel connection and forwards its events and output to
 * a ShellForwarder listener, when one is given. ApplyConfiguration reads and sets the prompt
 * settings by name. ResetCipherState opens a "session" channel, its terminal and "shell", then
 * waits for the first prompt. RunCommand writes a command and, when a prompt or prompt expression
 * is set, waits until WriteStdOut sees the prompt again and sets CommandHasExited. Extra user and
 * password prompts seen along the way are answered automatically.
 */
namespace ConnectionProperties {
    internal sealed class ShellChannel : CommandChannel {
        /// <summary>Shell prompt buffer.</summary>
        private byte[] shellPrompt = EmptyBytes.Value;

        /// <summary>Additional user prompt buffer (for double login nested shells).</summary>
        private byte[] extraUserPrompt = EmptyBytes.Value;

        /// <summary>Buffer for user name to respond with for extra password challenges.</summary>
        private byte[] extraUser = EmptyBytes.Value;

        /// <summary>Additional password prompt buffer (for double login nested shells).</summary>
        private byte[] extraPasswordPrompt = EmptyBytes.Value;

        /// <summary>Buffer for password to respond with for extra password challenges.</summary>
        private byte[] extraPassword = EmptyBytes.Value;

        /// <summary>Shell prompt in string format instead of byte format.
        /// For users who require regexp for prompt matching rather than exact matching.</summary>
        private string shellPromptExpression = "";

        /// <summary>Last byte buffer received from server (for multi-byte search).</summary>
        private ByteBuffer2 lastReceived = new ByteBuffer2();

        /// <summary>Receiver of connection events and command output.</summary>
        private ShellForwarder forwarder = null;

        public ShellChannel(object listener, object context) : base(listener, context) {
            // Only a ShellForwarder listener is kept for forwarding; the base class receives the
            // listener whatever its type.
            if (listener is ShellForwarder) {
                forwarder = (ShellForwarder)listener;
            }
            this.ResetPrompts();
        }

        private void ResetPrompts() {
            shellPrompt = EmptyBytes.Value;
            // Besides clearing the prompts, this turns the terminal back on with type vt100 and
            // starts a new receive buffer.
            UseTerminal = true;
            TerminalType = "vt100";
            extraUserPrompt = EmptyBytes.Value;
            extraUser = EmptyBytes.Value;
            extraPasswordPrompt = EmptyBytes.Value;
            extraPassword = EmptyBytes.Value;
            shellPromptExpression = "";
            lastReceived = new ByteBuffer2();
        }

        public override void AttachListeners(object listener) {
            if (listener is ShellForwarder) {
                forwarder = (ShellForwarder)listener;
            }
            base.AttachListeners(listener);
        }

        public override void DetachListeners() {
            // With no forwarder set, the event and output handlers below drop what they receive.
            forwarder = null;
            base.DetachListeners();
        }

        public override void ResetConnection() {
            base.ResetConnection();
            this.ResetPrompts();
        }

        protected internal override string ApplyConfiguration(ChannelRequest request) {
            // Each known name answers a query with the current value as text; otherwise it stores
            // the request value and returns an empty string. Unknown names go to the base class.
            if (request.NameEquals("ShellPrompt")) {
                if (request.IsQuery()) {
                    return StringUtil.FromBytes(shellPrompt);
                }
                shellPrompt = StringUtil.ToBytes(request.GetValue());
            } else if (request.NameEquals("ShellPromptExpression")) {
                if (request.IsQuery()) {
                    return shellPromptExpression;
                }
                shellPromptExpression = request.GetValue();
            } else if (request.NameEquals("ExtraUserPrompt")) {
                if (request.IsQuery()) {
                    return StringUtil.FromBytes(extraUserPrompt);
                }
                extraUserPrompt = StringUtil.ToBytes(request.GetValue());
            } else if (request.NameEquals("ExtraUser")) {
                if (request.IsQuery()) {
                    return StringUtil.FromBytes(extraUser);
                }
                extraUser = StringUtil.ToBytes(request.GetValue());
            } else if (request.NameEquals("ExtraPasswordPrompt")) {
                if (request.IsQuery()) {
                    return StringUtil.FromBytes(extraPasswordPrompt);
                }
                extraPasswordPrompt = StringUtil.ToBytes(request.GetValue());
            } else if (request.NameEquals("ExtraPassword")) {
                if (request.IsQuery()) {
                    return StringUtil.FromBytes(extraPassword);
                }
                extraPassword = StringUtil.ToBytes(request.GetValue());
            } else if (request.NameEquals("UpdateTerminalSize") && request.IsQuery()) {
                if (UseTerminal) {
                    ResizeTerminal(Channel, TerminalWidth, TerminalHeight, TerminalUsePixel);
                }
            } else if (request.NameEquals("StripANSI")) {
                // A query is answered from GetKeyExchangeAlgorithmList; a set is passed to
                // SetOutputFilterEnabled.
                if (request.IsQuery()) {
                    return GetKeyExchangeAlgorithmList() ? "True" : "False";
                }
                SetOutputFilterEnabled(request.GetBoolValue());
            } else {
                return base.ApplyConfiguration(request);
            }
            return "";
        }

        protected internal override void ResetCipherState() {
            // The whole open runs under SyncRoot, and EndOperation runs in finally even when
            // opening fails.
            lock (SyncRoot) {
                try {
                    base.ResetCipherState();
                    Channel = OpenChannel("session");
                    if (UseTerminal) {
                        this.OpenTerminal(Channel, IsAuthenticated(), TerminalWidth, TerminalHeight, TerminalUsePixel, StringUtil.FromBytes(EncodedTerminalModes));
                    }
                    StartSubsystem(Channel, "shell", (string) null);
                    // With no prompt set there is no wait; otherwise events are pumped until
                    // WriteStdOut finds the prompt.
                    if (shellPrompt.Length > 0 || !string.IsNullOrEmpty(shellPromptExpression)) {
                        while (!CommandHasExited) {
                            ProcessEvents();
                        }
                    }
                } finally {
                    EndOperation();
                }
            }
        }

        public override void RunCommand(string command) {
            lock (SyncRoot) {
                try {
                    // A null or empty command does nothing except end the operation.
                    if (!string.IsNullOrEmpty(command)) {
                        if (!IsConnected()) {
                            // Connects first if needed, then clears the receive buffer so output
                            // from earlier commands cannot match the prompt.
                            ConnectToHost(GetPeerName(), GetReadyByteCount());
                        }
                        lastReceived.Clear();
                        GetAutoReconnect();
                        // The string from GetRetryInterval serves as the line ending and is
                        // appended unless already present. For example, with "\n", "ls" is sent as
                        // "ls\n". WithLineEnding uses the same string.
                        if (!command.EndsWith(GetRetryInterval(), System.StringComparison.Ordinal)) {
                            command += GetRetryInterval();
                        }
                        CommandText = command;
                        Channel.WriteBytes(StringUtil.ToBytes(CommandText));
                        // Blocks, pumping events, until WriteStdOut sets CommandHasExited.
                        if (shellPrompt.Length > 0 || !string.IsNullOrEmpty(shellPromptExpression)) {
                            while (!CommandHasExited) {
                                ProcessEvents();
                            }
                        }
                    }
                } finally {
                    EndOperation();
                }
            }
        }

        public override void OnConnected(int code, string description) {
            // Connection, close and status events each go to the matching Raise method of the
            // forwarder.
            if (forwarder != null) {
                forwarder.RaiseConnected(code, description);
            }
        }

        public override void OnClosed(int code, string description) {
            if (forwarder != null) {
                forwarder.RaiseDisconnected(code, description);
            }
        }

        public override void OnStatusMessage(int code, string description) {
            if (forwarder != null) {
                forwarder.RaiseStatus(code, description);
            }
        }

        public override void WriteStdErr(byte[] data) {
            if (forwarder != null) {
                forwarder.RaiseStdErr(data);
            }
        }

        ///<param name="data">
        ///STDOUT resulting from command.
        ///</param>
        public override void WriteStdOut(byte[] data) {
            // Output is forwarded first, then appended to the buffer so prompts split across reads
            // are found. Extra user and password prompts are answered before the shell prompt or
            // expression is checked, and only that check sets CommandHasExited.
            if (forwarder != null) {
                forwarder.RaiseStdOut(data);
            }
            if (shellPrompt.Length > 0 || !string.IsNullOrEmpty(shellPromptExpression)) {
                lastReceived.Append(data);
                if (EndsWithPrompt(lastReceived.ToArray(), extraUserPrompt)) {
                    WriteData(WithLineEnding(extraUser));
                } else if (EndsWithPrompt(lastReceived.ToArray(), extraPasswordPrompt)) {
                    WriteData(WithLineEnding(extraPassword));
                } else {
                    CommandHasExited = EndsWithPrompt(lastReceived.ToArray(), shellPrompt) || MatchesExpression(lastReceived.ToArray(), shellPromptExpression);
                }
                lastReceived.Retain(data);
            }
        }

        /// <summary>
        /// Appends the GetRetryInterval string unless the text already ends with it.
        /// </summary>
        private byte[] WithLineEnding(byte[] value) {
            string text = StringUtil.FromBytes(value);
            if (!text.EndsWith(GetRetryInterval(), System.StringComparison.Ordinal)) {
                text += GetRetryInterval();
            }
            return StringUtil.ToBytes(text);
        }

        /// <summary>
        /// An empty prompt never matches. On a miss, trailing spaces (byte 32) are trimmed and the
        /// test is repeated, so data "x$ " counts as ending with prompt "$".
        /// </summary>
        private bool EndsWithPrompt(byte[] data, byte[] prompt) {
            if (prompt.Length <= 0) {
                return false;
            }
            bool found = ByteBuffer2.EndsWith(data, prompt);
            if (!found) {
                int length = data.Length;
                while (length > 0 && data[length - 1] == 32) {
                    length--;
                }
                if (length > 0 && length < data.Length) {
                    byte[] trimmed = new byte[length];
                    ArrayUtil.Copy(data, 0, trimmed, 0, length);
                    found = ByteBuffer2.EndsWith(trimmed, prompt);
                }
            }
            return found;
        }

        /// <summary>
        /// An empty expression never matches; otherwise the whole buffer, as text, is tested with
        /// argument 2.
        /// </summary>
        private bool MatchesExpression(byte[] data, string expression) {
            if (string.IsNullOrEmpty(expression)) {
                return false;
            }
            PatternMatcher matcher = new PatternMatcher(expression, 2);
            return matcher.IsMatch(StringUtil.FromBytes(data));
        }
    }
}
