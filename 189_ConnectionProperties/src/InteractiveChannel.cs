/*
 * Runs an interactive shell over a session channel with a pty. It sends one command at a time and
 * treats a command as finished when the shell prompt shows up at the end of the output.
 * AttachToSession opens the terminal, starts "shell" and, when a prompt or prompt expression is
 * set, pumps events until the prompt first appears. GetChannelType steps ExitStatus through 0
 * (write the command), 2 (wait for the prompt) and 3 (report done). Output goes through OnMessage,
 * the optional AnsiStripper and WriteExtended, which answers extra user and password prompts and
 * sets the base EOF flag when the shell prompt matches.
 */
namespace ConnectionProperties {
    internal sealed class InteractiveChannel : ExecutableChannel {
        /// <summary>
        /// Additional user prompt sequence buffer.
        /// </summary>
        private byte[] extraUserPrompt = BinaryDefaults.Empty;
        /// <summary>
        /// User name to respond with for extra password challenges.
        /// </summary>
        private byte[] extraUser = BinaryDefaults.Empty;
        /// <summary>
        /// Additional password prompt sequence buffer.
        /// </summary>
        private byte[] extraPasswordPrompt = BinaryDefaults.Empty;
        /// <summary>
        /// Password to respond with for extra password challenges.
        /// </summary>
        private byte[] extraPassword = BinaryDefaults.Empty;
        /// <summary>
        /// This is the user's shell prompt sequence buffer.
        /// </summary>
        private byte[] shellPrompt = BinaryDefaults.Empty;
        /// <summary>
        /// Shell prompt sequence buffer in string form instead of byte array form.
        /// For users who require regexp for prompt matching rather than exact matching.
        /// </summary>
        private string shellPromptExpression = "";
        /// <summary>
        /// Last data read from server, used for matching prompts across reads.
        /// </summary>
        private ByteBuffer2 lastReceived = new ByteBuffer2();

        /// <summary>This is a transformer object to filter data read from channel.</summary>
        private AnsiStripper transform = null;

        public InteractiveChannel(string name) : base(name) {
        }

        public void SetAuthPrompt(byte[] value) {
            extraUserPrompt = value;
        }

        public void SetUserPrompt(byte[] value) {
            extraUser = value;
        }

        public void SetPasswordPrompt(byte[] value) {
            extraPasswordPrompt = value;
        }

        public void SetExtraBytes(byte[] value) {
            extraPassword = value;
        }

        public void SetExpectedBytes(byte[] value) {
            shellPrompt = value;
        }

        public void SetExpectString(string value) {
            shellPromptExpression = value;
        }

        public byte[] GetAuthPrompt() {
            return extraUserPrompt;
        }

        public byte[] GetUserPrompt() {
            return extraUser;
        }

        /// <summary>
        /// GetTerminalHeight, IsDelimiterFound, GetOpen and GetWindowSize here hide the base
        /// methods of the same name and return prompt, password and filter fields. Code in this
        /// class therefore calls base to reach the terminal height, EOF flag and pty flag.
        /// </summary>
        public byte[] GetTerminalHeight() {
            return extraPasswordPrompt;
        }

        public byte[] IsDelimiterFound() {
            return extraPassword;
        }

        public byte[] GetOpen() {
            return shellPrompt;
        }

        public string GetRemainingBytes() {
            return shellPromptExpression;
        }

        public ByteBuffer2 GetChannelArgs() {
            return lastReceived;
        }

        public void SetTransform(AnsiStripper value) {
            transform = value;
        }

        public AnsiStripper GetWindowSize() {
            return transform;
        }

        /// <summary>This method is a reset routine for looping channel connections
        ///  to make sure there is not cross over from a prior connection on the same
        ///  channel object.</summary>
        public override void OnEstablished() {
            // Restores the terminal defaults and clears the prompts and the receive buffer; the
            // base call then clears the command, input and exit state. The transform is kept.
            this.SetUsePty(true);
            base.SetTerminalType("vt100");
            base.SetTerminalWidth(80);
            this.SetTerminalHeight(24);
            SetWantReply(false);
            SetModes(BinaryDefaults.Empty);
            extraUserPrompt = BinaryDefaults.Empty;
            extraUser = BinaryDefaults.Empty;
            extraPasswordPrompt = BinaryDefaults.Empty;
            extraPassword = BinaryDefaults.Empty;
            shellPrompt = BinaryDefaults.Empty;
            shellPromptExpression = "";
            lastReceived.Clear();
            base.OnEstablished();
        }

        public override void AttachToSession(SshSession2 session) {
            base.AttachToSession(session);
            // GetPosition is the base terminal width; base is needed here for the pty flag and the
            // height.
            if (base.GetWindowSize()) {
                session.OpenTerminal((DataChannel2) this, GetTerminalType(), this.GetPosition(), base.GetTerminalHeight(), this.HasData(), StringUtil.FromBytes(GetRequestedLength()));
            }
            session.StartSubsystem((DataChannel2) this, "shell", (string) null);
            // Waits for the first prompt only when one is set. Afterwards the EOF flag, buffer and
            // step are reset, so the login prompt cannot end the first command.
            if (shellPrompt.Length > 0 || !string.IsNullOrEmpty(shellPromptExpression)) {
                while (!base.GetOpen()) {
                    this.Session.ProcessEvents();
                }
            }
            SetEof(false);
            this.GetChannelArgs().Clear();
            ExitStatus = 0;
        }

        public override void OnSubChannel(SessionChannel source) {
            InteractiveChannel other = (InteractiveChannel) source;
            extraUserPrompt = other.extraUserPrompt;
            extraUser = other.extraUser;
            extraPasswordPrompt = other.extraPasswordPrompt;
            extraPassword = other.extraPassword;
            shellPrompt = other.shellPrompt;
            shellPromptExpression = other.shellPromptExpression;
            // The receive buffer is not shared with the source, so each channel matches prompts
            // against its own data.
            lastReceived = new ByteBuffer2();
            transform = other.transform;
            base.OnSubChannel(source);
        }

        public override void OnCloseRequested() {
            // When IsOpen, this advances the pending command by one pass.
            if (IsOpen) {
                this.GetChannelType();
            }
        }

        /// <summary>Sends the pending command to the shell and, when a prompt is configured,
        ///  waits until the prompt is seen again.</summary>
        public string GetChannelType() {
            // The loop runs to the end only when IsOpen is false. With IsOpen true, each call
            // makes one pass, so step 2 can stay pending over several calls until the prompt
            // arrives.
            do {
                try {
                    switch (ExitStatus) {
                    case 0:
                        // With no command pending, nothing is sent; when IsOpen is false the
                        // state passes through 3 so the loop ends.
                        if (StringUtil.IsNullOrEmpty(GetMaxPacketSize())) {
                            if (!IsOpen) {
                                ExitStatus = 3;
                            }
                            break;
                        }
                        if (IsOpen) {
                            LastMessage = this.Session.NextIdentifier();
                        }
                        // The EOF flag is cleared before the write, so a prompt left over from the
                        // previous command cannot end this one.
                        byte[] commandBytes = StringUtil.ToBytes(GetMaxPacketSize());
                        LastException = null;
                        SetEof(false);
                        this.WriteSegment(commandBytes, 0, commandBytes.Length);
                        ExitStatus = 2;
                        break;
                    case 2:
                        // With a prompt set, events are pumped until the prompt flag is set, or
                        // just once when IsOpen. Without a prompt, the command counts as done as
                        // soon as it is written.
                        if (shellPrompt.Length > 0 || !string.IsNullOrEmpty(shellPromptExpression)) {
                            do {
                                this.Session.ProcessEvents();
                            } while (!IsOpen && !base.GetOpen());
                            if (base.GetOpen()) {
                                ExitStatus = 3;
                            }
                        } else {
                            ExitStatus = 3;
                        }
                        break;
                    }
                } catch (System.Exception ex) {
                    if (ex is EdiException) {
                        LastException = (EdiException) ex;
                    } else {
                        LastException = new EdiException(ex);
                    }
                    this.Session.ReportWarning(LastMessage, LastException.GetCode(), LastException.GetMessageText());
                    ExitStatus = 3;
                }
                // When IsOpen, the done report carries the stored failure (or code 0) and the exit
                // code from base.GetChannelType. SetCommand("") then clears the command without
                // adding a line ending, so the next step 0 sends nothing.
                if (ExitStatus == 3) {
                    if (IsOpen) {
                        int code = LastException != null ? LastException.GetCode() : 0;
                        string message = LastException != null ? LastException.GetMessageText() : "";
                        this.Session.ReportOperationDone(LastMessage, code, message, base.GetChannelType());
                        this.SetCommand("");
                    }
                    ExitStatus = 0;
                    break;
                }
            } while (!IsOpen);
            if (!IsOpen && LastException != null) {
                throw LastException;
            }
            return LastMessage;
        }

        public override void OnOutput(byte[] data) {
            if (this.Session != null) {
                this.Session.ReportChannelData(LastMessage, (DataChannel2) this, data);
            }
        }

        ///<param name="data">
        ///STDOUT resulting from command.
        ///</param>
        public override void WriteExtended(byte[] data) {
            base.WriteExtended(data);
            // Matching runs on the accumulated data, so a prompt split across reads is still
            // found. Extra user and password prompts are checked first and answered with the
            // stored reply plus the line ending. Only when neither matches is the EOF flag set,
            // from the shell prompt or the expression.
            if (shellPrompt.Length > 0 || !string.IsNullOrEmpty(shellPromptExpression)) {
                lastReceived.Append(data);
                if (EndsWithPrompt(lastReceived.ToArray(), extraUserPrompt)) {
                    this.WriteBytes(WithLineEnding(extraUser));
                } else if (EndsWithPrompt(lastReceived.ToArray(), extraPasswordPrompt)) {
                    this.WriteBytes(WithLineEnding(extraPassword));
                } else {
                    SetEof(EndsWithPrompt(lastReceived.ToArray(), shellPrompt) || MatchesExpression(lastReceived.ToArray(), shellPromptExpression));
                }
                lastReceived.Retain(data);
            }
        }

        public override void OnMessage(ByteBuffer message) {
            byte[] data = message.ReadBytes();
            if (transform != null) {
                // The filter runs before WriteExtended, so prompts are matched against the
                // filtered text.
                data = transform.Transform(data);
            }
            WriteExtended(data);
        }

        public override void OnRequestReply(ByteBuffer message) {
            // Type 1 data is filtered and reported as output; other types are left unread and
            // reported as warning 304.
            int dataType = message.ReadInt32();
            if (dataType == 1) {
                byte[] data = message.ReadBytes();
                if (transform != null) {
                    data = transform.Transform(data);
                }
                OnOutput(data);
            } else {
                this.Session.ReportWarning(LastMessage, 304, string.Concat((object) "Unexpected channel extended data type: ", (object) dataType, (object) "."));
            }
        }

        /// <summary>
        /// Adds the line ending unless it is already there. For example, with ending "\n", "admin"
        /// is sent as "admin\n".
        /// </summary>
        private byte[] WithLineEnding(byte[] value) {
            string text = StringUtil.FromBytes(value);
            if (!text.EndsWith(GetLineEnding(), System.StringComparison.Ordinal)) {
                text += GetLineEnding();
            }
            return StringUtil.ToBytes(text);
        }

        /// <summary>
        /// An empty prompt never matches. If the data does not end with the prompt, trailing spaces
        /// (byte 32) are dropped and the test is repeated: with prompt "$", data "x$  " is trimmed
        /// to "x$", which matches. Data with no trailing spaces, or made only of spaces, skips the
        /// retry.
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
        /// An empty expression never matches. Otherwise the whole accumulated text is tested, with
        /// argument 2 passed to PatternMatcher.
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
