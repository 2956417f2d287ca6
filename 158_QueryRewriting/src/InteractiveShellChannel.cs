/*
 * Drives an interactive SSH shell. It sends one line of pending input at a time and, when a shell
 * prompt is configured, waits until the output shows that prompt again. Incoming data from Vec and
 * OnReply passes through the optional DataFilter before OnData. OnData buffers it, answers extra
 * user and password prompts with the configured reply plus a line ending, and sets started when
 * the shell prompt bytes or expression match. InitializeSession sends the pty and shell requests
 * and, with a prompt configured, pumps kyv.HO() until the first prompt appears. RunShellSession
 * then cycles ExitStatus through 0 (send), 2 (wait) and 3 (report). Several accessors hide base
 * members of the same name, so base settings are reached through base.
 */
using System;
namespace QueryRewriting
{
    internal sealed class InteractiveShellChannel : SshChannel2
    {
        internal static char[] lineBreakChars;
        /// <summary>
        /// A prompt left at zero length never matches in MatchesPrompt, so the reply paired with it
        /// is never sent.
        /// </summary>
        private byte[] extraUserPrompt = PlatformInfo.j;
        private byte[] extraUser = PlatformInfo.j;
        private byte[] extraPasswordPrompt = PlatformInfo.j;
        private byte[] extraPassword = PlatformInfo.j;
        private byte[] shellPrompt = PlatformInfo.j;
        /// <summary>
        /// Alternative to the shell prompt bytes, matched through PatternMatcher; if either one is
        /// non-empty, prompt waiting is turned on.
        /// </summary>
        private string shellPromptExpression = "";
        /// <summary>
        /// Collects output for prompt matching. Copying settings from another channel replaces it
        /// rather than sharing it.
        /// </summary>
        private BufferUtils receiveBuffer = new BufferUtils();
        private DataFilter dataFilter = default;
        public InteractiveShellChannel(string name) : base(name)
        {
        }
        /// <summary>
        /// SetModes here sets the extra user prompt and hides the base SetModes for terminal modes,
        /// which OnClosed reaches through base.SetModes.
        /// </summary>
        public void SetModes(byte[] value)
        {
            extraUserPrompt = value;
        }
        public void SetExtraPrompt(byte[] value)
        {
            extraUser = value;
        }
        public void SetExtraPasswordPrompt(byte[] value)
        {
            extraPasswordPrompt = value;
        }
        public void SetPasswordPrompt(byte[] value)
        {
            extraPassword = value;
        }
        public void SetPromptBytes(byte[] value)
        {
            shellPrompt = value;
        }
        public void SetPromptExpression(string value)
        {
            shellPromptExpression = value;
        }
        /// <summary>
        /// Accessor names do not match their fields: GetWindowSize returns the extra user prompt,
        /// IsConnected the extra user reply, GetExitStatus the extra password and GetPending the
        /// shell prompt.
        /// </summary>
        public byte[] GetWindowSize()
        {
            byte[] value = extraUserPrompt;
            return value;
        }
        public byte[] IsConnected()
        {
            byte[] value = extraUser;
            return value;
        }
        public byte[] GetExtraPasswordPrompt()
        {
            byte[] value = extraPasswordPrompt;
            return value;
        }
        public byte[] GetExitStatus()
        {
            byte[] value = extraPassword;
            return value;
        }
        public byte[] GetPending()
        {
            byte[] value = shellPrompt;
            return value;
        }
        public string GetPromptExpression()
        {
            string value = shellPromptExpression;
            return value;
        }
        /// <summary>
        /// Returns the receive buffer and hides the base bool GetChannelType, so the extended-mode
        /// flag must be read through base.GetChannelType().
        /// </summary>
        public BufferUtils GetChannelType()
        {
            BufferUtils value = receiveBuffer;
            return value;
        }
        public void SetDataFilter(DataFilter value)
        {
            dataFilter = value;
        }
        /// <summary>
        /// Returns the DataFilter and hides the base GetFlushThreshold, which returns the pending
        /// input.
        /// </summary>
        public DataFilter GetFlushThreshold()
        {
            DataFilter value = dataFilter;
            return value;
        }
        /// <summary>
        /// Restores the pty defaults (requested, vt100, 80 by 24, extended mode off, no modes) and
        /// clears the prompts before the base resets run state. dataFilter is kept.
        /// </summary>
        public override void OnClosed()
        {
            SetWantReply(true);
            SetTerminalType("vt100");
            SetPending(80);
            SetTerminalHeight(24);
            SetAuthenticated(false);
            base.SetModes(PlatformInfo.j);
            extraUserPrompt = PlatformInfo.j;
            extraUser = PlatformInfo.j;
            extraPasswordPrompt = PlatformInfo.j;
            extraPassword = PlatformInfo.j;
            shellPrompt = PlatformInfo.j;
            shellPromptExpression = "";
            receiveBuffer.N();
            base.OnClosed();
        }
        public override void InitializeSession(ChannelManager manager)
        {
            base.InitializeSession(manager);
            if (GetRequestedBytes())
            {
                manager.M(this, HasData(), GetBufferedCount(), ReadBuffered(), base.GetChannelType(), StringHelper.qu(GetArgument()));
            }
            manager.N(this, "shell", default);
            // With no prompt configured nothing waits here, so the first command can be sent
            // before the shell prints anything.
            if (shellPrompt.Length > 0 || (shellPromptExpression != default && shellPromptExpression.Length > 0))
            {
                // started becomes true when OnData sees the prompt, or when the base
                // OnDisconnected runs, which ends this wait if the channel drops.
                while (!GetPosition())
                {
                    kyv.HO();
                }
            }
            // Clearing the flag and calling N() on the receive buffer makes the first
            // RunShellSession wait for a new prompt.
            SetStarted(false);
            GetChannelType().N();
            ExitStatus = 0;
        }
        /// <summary>
        /// other must be an InteractiveShellChannel, or the casts throw. Prompts and the filter are
        /// copied by reference, and the receive buffer is new.
        /// </summary>
        public override void OnChildClosed(SshSession other)
        {
            extraUserPrompt = ((InteractiveShellChannel)other).extraUserPrompt;
            extraUser = ((InteractiveShellChannel)other).extraUser;
            extraPasswordPrompt = ((InteractiveShellChannel)other).extraPasswordPrompt;
            extraPassword = ((InteractiveShellChannel)other).extraPassword;
            shellPrompt = ((InteractiveShellChannel)other).shellPrompt;
            shellPromptExpression = ((InteractiveShellChannel)other).shellPromptExpression;
            receiveBuffer = new BufferUtils();
            dataFilter = ((InteractiveShellChannel)other).dataFilter;
            base.OnChildClosed(other);
        }
        public override void OnEstablished()
        {
            if (Authenticated)
            {
                RunShellSession();
            }
        }
        /// <summary>
        /// Runs one command through the ExitStatus states and returns UserName. When not
        /// Authenticated it loops to the end and throws LastError if one is set; when Authenticated
        /// each call does one step.
        /// </summary>
        public string RunShellSession()
        {
            byte[] commandBytes = default;
            int errorCode = default;
            string errorMessage = default;
            string result = default;
            do
            {
                try
                {
                    switch (ExitStatus)
                    {
                        case 0:
                            // With no pending input, state 0 breaks out without sending; when
                            // not Authenticated it passes through 3 so the call returns.
                            if (StringHelper.qE(base.GetFlushThreshold()))
                            {
                                if (!Authenticated)
                                {
                                    ExitStatus = 3;
                                }
                                break;
                            }
                            if (Authenticated)
                            {
                                UserName = kyv.Vgl();
                            }
                            // base.GetFlushThreshold is the pending input, already ended with the
                            // line ending by SetPendingInput. started is cleared before sending,
                            // so the wait in state 2 needs a new prompt.
                            commandBytes = StringHelper.qL(base.GetFlushThreshold());
                            LastError = default;
                            SetStarted(false);
                            SendData(commandBytes, 0, commandBytes.Length);
                            ExitStatus = 2;
                            break;
                        case 2:
                            // In blocking mode this pumps kyv.HO() until the prompt arrives. In
                            // Authenticated mode it pumps once and stays in state 2 until a later
                            // call finds started set.
                            if (shellPrompt.Length > 0 || (shellPromptExpression != default && shellPromptExpression.Length > 0))
                            {
                                do
                                {
                                    kyv.HO();
                                } while (!Authenticated && !GetPosition());
                                if (GetPosition())
                                {
                                    ExitStatus = 3;
                                }
                            }
                            else
                            {
                                ExitStatus = 3;
                            }
                            break;
                        case 3:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    if (ex is As4Exception)
                    {
                        LastError = (As4Exception)ex;
                    }
                    else
                    {
                        LastError = new As4Exception(ex);
                    }
                    kyv.j(UserName, LastError.N(), LastError.t());
                    ExitStatus = 3;
                }
                if (ExitStatus == 3)
                {
                    // In Authenticated mode the result goes to kyv.t with the exit code from
                    // base.GetPending, and the pending input is cleared. Later calls in state 0
                    // then find nothing to send and return at once.
                    if (Authenticated)
                    {
                        errorCode = LastError != default ? LastError.N() : 0;
                        errorMessage = LastError != default ? LastError.t() : "";
                        kyv.t(UserName, errorCode, errorMessage, base.GetPending());
                        SetPendingInput("");
                    }
                    ExitStatus = 0;
                    break;
                }
            } while (!Authenticated);
            if (!Authenticated && LastError != default)
            {
                throw LastError;
            }
            result = UserName;
            return result;
        }
        public override void OnStdout(byte[] data)
        {
            if (kyv != default)
            {
                kyv.C(UserName, this, data);
            }
        }
        public override void OnData(byte[] data)
        {
            base.OnData(data);
            // Prompt handling is skipped when neither prompt form is set, so extra user and
            // password replies are then never sent.
            if (shellPrompt.Length > 0 || (shellPromptExpression != default && shellPromptExpression.Length > 0))
            {
                receiveBuffer.P(data);
                // Checks run in order: extra user prompt, then extra password prompt, then shell
                // prompt. Answering a login prompt leaves started unchanged.
                if (MatchesPrompt(receiveBuffer.u(), extraUserPrompt))
                {
                    WriteBytes(AppendLineEnding(extraUser));
                }
                else
                {
                    if (MatchesPrompt(receiveBuffer.u(), extraPasswordPrompt))
                    {
                        WriteBytes(AppendLineEnding(extraPassword));
                    }
                    else
                    {
                        SetStarted(MatchesPrompt(receiveBuffer.u(), shellPrompt) || MatchesExpression(receiveBuffer.u(), shellPromptExpression));
                    }
                }
                receiveBuffer.F(data);
            }
        }
        public override void Vec(FrameBuffer message)
        {
            // Filtering happens before OnData, so prompt matching sees the filtered bytes.
            byte[] data = message.Gu();
            if (dataFilter != default)
            {
                data = dataFilter.t(data);
            }
            OnData(data);
        }
        public override void OnReply(FrameBuffer message)
        {
            int dataType = message.s();
            byte[] data = default;
            // SSH extended data type 1 is stderr. It is filtered like normal data and passed to
            // OnStdout, while other types are reported as error 304 and dropped.
            if (dataType == 1)
            {
                data = message.Gu();
                if (dataFilter != default)
                {
                    data = dataFilter.t(data);
                }
                OnStdout(data);
            }
            else
            {
                kyv.j(UserName, 304, "Unexpected channel extended data type: " + dataType + ".");
            }
        }
        /// <summary>
        /// Compares ordinally. For example, with line ending "\r\n", "secret" becomes "secret\r\n",
        /// and "secret\r\n" stays as it is.
        /// </summary>
        private byte[] AppendLineEnding(byte[] value)
        {
            string text = StringHelper.qu(value);
            byte[] result = default;
            if (!text.EndsWith(GetTerminator(), StringComparison.Ordinal))
            {
                text += GetTerminator();
            }
            result = StringHelper.qL(text);
            return result;
        }
        /// <summary>
        /// A zero-length prompt never matches. If the plain comparison fails, trailing space bytes
        /// (32) are removed and the comparison is tried again. The retry happens only when at least
        /// one space was removed and some bytes remain; for example, a 9-byte buffer ending in two
        /// spaces is retried on its first 7 bytes.
        /// </summary>
        private bool MatchesPrompt(byte[] received, byte[] prompt)
        {
            bool matched = default;
            if (prompt.Length <= 0)
            {
                return false;
            }
            matched = BufferUtils.j(received, prompt);
            if (matched)
            {
                return matched;
            }
            int length = default;
            length = received.Length;
            while (length > 0 && received[length - 1] == 32)
                length--;
            if (length > 0 && length < received.Length)
            {
                byte[] trimmed = default;
                trimmed = new byte[length];
                ArrayCopier.u(received, 0, trimmed, 0, length);
                matched = BufferUtils.j(trimmed, prompt);
            }
            return matched;
        }
        /// <summary>
        /// A null or empty expression never matches. Otherwise a new PatternMatcher with option 2
        /// is built on each call and run on the buffer decoded as text.
        /// </summary>
        private bool MatchesExpression(byte[] received, string expression)
        {
            PatternMatcher matcher = default;
            if (expression != default && expression.Length > 0)
            {
                matcher = new PatternMatcher(expression, 2);
                return matcher.r(StringHelper.qu(received));
            }
            return false;
        }
    }
}
