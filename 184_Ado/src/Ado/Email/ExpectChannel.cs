using System;
namespace Ado.Email
{
    /// <summary>
    /// This class can be used to start and control an interactive shell.
    /// It opens a pseudo terminal where a native shell of the remote host
    /// is started, and answers configured prompts while waiting for the
    /// shell to be ready.
    /// </summary>
    internal sealed class ExpectChannel : SessionChannelBase
    {
        /// <summary>
        /// The prompt of the shell.
        /// </summary>
        private byte[] shellPrompt = SshProtocol.O;
        /// <summary>
        /// The extra user prompt.
        /// </summary>
        private byte[] extraUserPrompt = SshProtocol.O;
        /// <summary>
        /// The extra password prompt.
        /// </summary>
        private byte[] extraPasswordPrompt = SshProtocol.O;
        /// <summary>
        /// The extra password.
        /// </summary>
        private byte[] extraPassword = SshProtocol.O;
        /// <summary>
        /// The prompt expression.
        /// </summary>
        private byte[] promptExpression = SshProtocol.O;
        /// <summary>
        /// The prompt of the shell in expression form.
        /// </summary>
        private string promptText = "";
        /// <summary>
        /// Collects received data while a prompt is expected.
        /// </summary>
        private ByteAccumulator outputBuffer = new ByteAccumulator();
        /// <summary>
        /// Filters received data before it is handled. May be null.
        /// </summary>
        private IOutputFilter outputFilter = null;
        /// <summary>
        /// Constructs a shell channel.
        /// </summary>
        /// <param name="c">passed on to the base channel</param>
        public ExpectChannel(string c) : base(c)
        {
        }
        /// <summary>
        /// Assigns the shell prompt.
        /// </summary>
        /// <param name="c">the shell prompt</param>
        public void SetShellPrompt(byte[] c)
        {
            this.shellPrompt = c;
        }
        /// <summary>
        /// Assigns the extraUser prompt.
        /// </summary>
        /// <param name="c">the extra user prompt</param>
        public void SetExtraUserPrompt(byte[] c)
        {
            this.extraUserPrompt = c;
        }
        /// <summary>
        /// Assigns the extraPassword prompt.
        /// </summary>
        /// <param name="c">the extra password prompt</param>
        public void SetExtraPasswordPrompt(byte[] c)
        {
            this.extraPasswordPrompt = c;
        }
        /// <summary>
        /// Assigns the extra Password.
        /// </summary>
        /// <param name="c">the extra Password</param>
        public void SetExtraPassword(byte[] c)
        {
            this.extraPassword = c;
        }
        /// <summary>
        /// Assigns the prompt expression.
        /// </summary>
        /// <param name="c">the prompt expression</param>
        public void SetPromptExpression(byte[] c)
        {
            this.promptExpression = c;
        }
        /// <summary>
        /// Assigns the shell prompt expression.
        /// </summary>
        /// <param name="c">the shell prompt expression</param>
        public void SetPromptText(string c)
        {
            this.promptText = c;
        }
        /// <summary>
        /// Retrieves the shell prompt.
        /// </summary>
        /// <returns>the shell prompt</returns>
        public byte[] GetPty()
        {
            byte[] c = this.shellPrompt;
            return c;
        }
        /// <summary>
        /// Retrieves the extraUserPrompt.
        /// </summary>
        /// <returns>the extra user prompt</returns>
        public byte[] GetExtraUserPrompt()
        {
            byte[] c = this.extraUserPrompt;
            return c;
        }
        /// <summary>
        /// Retrieves the extraPasswordPrompt.
        /// </summary>
        /// <returns>the extra password prompt</returns>
        public byte[] GetLineEnding()
        {
            byte[] c = this.extraPasswordPrompt;
            return c;
        }
        /// <summary>
        /// Retrieves the extraPassword.
        /// </summary>
        /// <returns> the extra password</returns>
        public byte[] GetExtraPassword()
        {
            byte[] c = this.extraPassword;
            return c;
        }
        /// <summary>
        /// Retrieves the prompt expression.
        /// </summary>
        /// <returns> the prompt expression</returns>
        public byte[] GetPromptExpression()
        {
            byte[] c = this.promptExpression;
            return c;
        }
        /// <summary>
        /// Retrieves the shell promptExpression.
        /// </summary>
        /// <returns>the shell prompt expression</returns>
        public string GetPromptText()
        {
            string c = this.promptText;
            return c;
        }
        /// <summary>
        /// Returns the live buffer, not a copy. Changes by the caller affect prompt detection.
        /// </summary>
        public ByteAccumulator GetOutputBuffer()
        {
            ByteAccumulator c = this.outputBuffer;
            return c;
        }
        /// <summary>
        /// Assigns a filter for the data received by this terminal.
        /// </summary>
        /// <param name="c"> the filter </param>
        public void SetOutputFilter(IOutputFilter c)
        {
            this.outputFilter = c;
        }
        /// <summary>
        /// Retrieves the filter used by this terminal. May be null.
        /// </summary>
        /// <returns> the filter </returns>
        public IOutputFilter GetOutputFilter()
        {
            IOutputFilter c = this.outputFilter;
            return c;
        }
        /// <summary>
        /// Resets the values of this channel type to their defaults, allowing
        /// this type of channel to be reused.
        /// </summary>
        public override void Reset()
        {
            // Restores the terminal defaults first. The base reset does not touch them.
            this.SetPty(true);
            this.SetTerminalType("vt100");
            this.SetWidth(80);
            this.SetHeight(24);
            this.SetRequestFlag(false);
            this.SetTerminalModes(SshProtocol.O);
            this.shellPrompt = SshProtocol.O;
            this.extraUserPrompt = SshProtocol.O;
            this.extraPasswordPrompt = SshProtocol.O;
            this.extraPassword = SshProtocol.O;
            this.promptExpression = SshProtocol.O;
            this.promptText = "";
            // Clears the buffer in place. A channel that shares this buffer through CopyFrom sees
            // it cleared too.
            this.outputBuffer.U();
            base.Reset();
        }
        /// <summary>
        /// Handles an open channel success. It requests the terminal and the shell.
        /// </summary>
        /// <param name="c">the connection of the channel</param>
        public override void OnOpen(SshConnection c)
        {
            base.OnOpen(c);
            bool h;
            h = !base.GetPty();
            if (!h)
            {
                // The pseudo terminal is requested before the shell so that the shell starts
                // attached to it.
                c.I(this, this.GetTerminalType(), this.GetWidth(), this.GetHeight(), this.GetRequestFlag(), ByteArrayUtil.hy(this.GetTerminalModes()));
            }
            c.E(this, "shell", null);
            // Waits for the prompt only when one is configured. With none, the channel is treated
            // as ready at once.
            h = this.promptExpression.Length <= 0 && (this.promptText == null || !(this.promptText.Length > 0));
            if (!h)
            {
                // The open flag is used here as "prompt seen". OnStderr sets it once the prompt
                // matches.
                while (!base.IsOpened())
                {
                    this.l.Ne();
                }
            }
            // Clears the prompt flag, the collected data and the step counter, so the next command
            // starts from step 0 with an empty buffer.
            this.SetOpened(false);
            this.GetOutputBuffer().U();
            this.kbm = 0;
        }
        /// <summary>
        /// Initializes the shell or terminal with values from another shell.
        /// </summary>
        /// <param name="c"> the source shell </param>
        public override void CopyFrom(ChannelBase c)
        {
            this.shellPrompt = ((ExpectChannel)c).shellPrompt;
            this.extraUserPrompt = ((ExpectChannel)c).extraUserPrompt;
            this.extraPasswordPrompt = ((ExpectChannel)c).extraPasswordPrompt;
            this.extraPassword = ((ExpectChannel)c).extraPassword;
            this.promptExpression = ((ExpectChannel)c).promptExpression;
            this.promptText = ((ExpectChannel)c).promptText;
            // Each channel keeps its own buffer, so prompts are matched against its own data.
            this.outputBuffer = new ByteAccumulator();
            this.outputFilter = ((ExpectChannel)c).outputFilter;
            // The base copy runs last and uses the same casts, so the source must be an
            // ExpectChannel.
            base.CopyFrom(c);
        }
        /// <summary>
        /// Continues the command processing while the connection is active.
        /// </summary>
        public override void OnIdle()
        {
            bool c;
            // Steps only run here while J is set. Without J, IsOpened is called directly and loops
            // until done.
            c = !this.J;
            if (!c)
            {
                this.IsOpened();
            }
        }
        /// <summary>
        /// Sends the command to the shell and, when a prompt is expected, waits
        /// until it was received.
        /// </summary>
        public string IsOpened()
        {
            // Step machine: 0 sends the command, 2 waits for the prompt, 3 reports and returns to
            // 0. With J set, each call runs one pass and returns, so the work spreads over idle
            // calls.
            byte[] c;
            int s;
            string x, ac;
            bool ae;
            do
            {
                try
                {
                    switch (this.kbm)
                    {
                        case 0:
                            // Without a command, nothing is sent; without J the step passes
                            // through 3 so the call returns.
                            ae = !ByteArrayUtil.hz(this.GetCommand());
                            if (!ae)
                            {
                                if (!this.J)
                                {
                                    this.kbm = 3;
                                }
                                break;
                            }
                            ae = !this.J;
                            if (!ae)
                            {
                                // Gets a new id from the connection for this run. Results and
                                // errors are reported under it.
                                this.jwv = this.l.kGa();
                            }
                            c = ByteArrayUtil.hq(this.GetCommand());
                            this.f = null;
                            this.SetOpened(false);
                            this.w(c, 0, c.Length);
                            this.kbm = 2;
                            break;

                        case 2:
                            ae = this.promptExpression.Length <= 0 && (this.promptText == null || !(this.promptText.Length > 0));
                            if (!ae)
                            {
                                do
                                {
                                    this.l.Ne();
                                    // Without J, this keeps pumping the connection until the
                                    // prompt is seen. With J, it pumps once and returns.
                                    ae = !this.J && !base.IsOpened();
                                }
                                while (ae);
                                ae = !base.IsOpened();
                                if (!ae)
                                {
                                    this.kbm = 3;
                                }
                            }
                            else
                            {
                                this.kbm = 3;
                            }
                            break;

                        case 3:
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    ae = !(ex is PgpException);
                    if (!ae)
                    {
                        // Any failure is turned into the shared exception type, reported, and ends
                        // the run at step 3.
                        this.f = (PgpException)ex;
                    }
                    else
                    {
                        this.f = new PgpException(ex);
                    }
                    this.l.H(this.jwv, this.f.H(), this.f.w());
                    this.kbm = 3;
                }
                ae = !(this.kbm == 3);
                if (!ae)
                {
                    ae = !this.J;
                    if (!ae)
                    {
                        // Zero and an empty text mean no error.
                        s = this.f != null ? this.f.H() : 0;
                        x = this.f != null ? this.f.w() : "";
                        this.l.U(this.jwv, s, x, this.GetExitStatus());
                        // The command is cleared after reporting, so the next run will not send it
                        // again.
                        base.SetCommand("");
                    }
                    this.kbm = 0;
                    break;
                }
                ae = !this.J;
            }
            while (ae);
            // With J set the error has already been reported, so nothing is thrown. Without J the
            // stored error is rethrown.
            ae = this.J || this.f == null;
            if (!ae)
            {
                throw this.f;
            }
            ac = this.jwv;
            return ac;
        }
        /// <summary>
        /// Passes received extended data to the connection.
        /// </summary>
        public override void OnStdout(byte[] c)
        {
            bool h;
            h = this.l == null;
            if (!h)
            {
                this.l.P(this.jwv, this, c);
            }
        }
        /// <summary>
        /// Passes received data to the connection and answers the configured
        /// prompts.
        /// </summary>
        /// <param name="c"> the received data </param>
        public override void OnStderr(byte[] c)
        {
            base.OnStderr(c);
            bool h;
            h = this.promptExpression.Length <= 0 && (this.promptText == null || !(this.promptText.Length > 0));
            if (!h)
            {
                this.outputBuffer.y(c);
                // Answers are sent in order and only one per chunk. Readiness is checked only when
                // no answer was sent.
                h = !this.ContainsPrompt(this.outputBuffer.v(), this.shellPrompt);
                if (!h)
                {
                    this.E(this.WithLineEnding(this.extraUserPrompt));
                }
                else
                {
                    h = !this.ContainsPrompt(this.outputBuffer.v(), this.extraPasswordPrompt);
                    if (!h)
                    {
                        this.E(this.WithLineEnding(this.extraPassword));
                    }
                    else
                    {
                        // Ready when promptExpression occurs as bytes or when promptText matches
                        // as an expression.
                        this.SetOpened(this.ContainsPrompt(this.outputBuffer.v(), this.promptExpression) || this.MatchesExpression(this.outputBuffer.v(), this.promptText));
                    }
                }
                this.outputBuffer.r(c);
            }
        }
        /// <summary>
        /// Handles incoming data.
        /// </summary>
        /// <param name="c">message containing the received data</param>
        public override void OnData(ByteBuffer3 c)
        {
            byte[] h = c.Nv();
            bool s;
            s = this.outputFilter == null;
            if (!s)
            {
                // The filter runs before prompt matching, so prompts are matched against filtered
                // data.
                h = this.outputFilter.J(h);
            }
            this.OnStderr(h);
        }
        /// <summary>
        /// Handles incoming extended data.
        /// </summary>
        /// <param name="c">message containing the extended channel data</param>
        public override void OnExtendedData(ByteBuffer3 c)
        {
            int h = c.Ng();
            byte[] s;
            // Type 1 is the SSH stderr data type. Other types are reported with code 304 and their
            // data is dropped.
            bool x = h != 1;
            if (!x)
            {
                s = c.Nv();
                x = this.outputFilter == null;
                if (!x)
                {
                    s = this.outputFilter.J(s);
                }
                this.OnStdout(s);
            }
            else
            {
                this.l.H(this.jwv, 304, "Unexpected channel extended data type: " + h + ".");
            }
        }
        /// <summary>
        /// Ensures that the supplied value ends with EOL. The Eol string is appended
        /// to the value and returned if it does not end with EOL.
        /// </summary>
        /// <param name="c"> the value to check </param>
        /// <returns> the value that ensures EOL at its end </returns>
        private byte[] WithLineEnding(byte[] c)
        {
            string h = ByteArrayUtil.hy(c);
            byte[] s;
            bool x = h.EndsWith(base.GetLineEnding(), StringComparison.Ordinal);
            if (!x)
            {
                h += base.GetLineEnding();
            }
            s = ByteArrayUtil.hq(h);
            return s;
        }
        /// <summary>
        /// Determines whether the second array is found in the first one, also
        /// when trailing spaces of the first one are left out.
        /// </summary>
        /// <param name="c"> first array </param>
        /// <param name="h"> other looked for in first array </param>
        /// <returns> true if the other array was found in the first one, false otherwise </returns>
        private bool ContainsPrompt(byte[] c, byte[] h)
        {
            bool s;
            int x;
            byte[] ac;
            bool ad;
            bool ae = h.Length > 0;
            if (!ae)
            {
                ad = false;
            }
            else
            {
                s = ByteAccumulator.I(c, h);
                ae = s;
                if (!ae)
                {
                    x = c.Length;
                    while (x > 0 && c[x - 1] == 32)
                    {
                        x--;
                    }
                    // Retries without trailing spaces only when there were some and some other
                    // byte is left. Example: "Password: " is checked again as "Password:".
                    ae = x <= 0 || !(x < c.Length);
                    if (!ae)
                    {
                        ac = new byte[x];
                        ArrayHelper.S(c, 0, ac, 0, x);
                        s = ByteAccumulator.I(ac, h);
                    }
                }
                ad = s;
            }
            return ad;
        }
        /// <summary>
        /// Determine wether the supplied value matches the prompt expression
        /// </summary>
        private bool MatchesExpression(byte[] c, string h)
        {
            PatternMatcher s;
            bool x;
            bool ac;
            ac = h == null || !(h.Length > 0);
            if (!ac)
            {
                // Built per call, so updated prompt text takes effect at once.
                s = new PatternMatcher(h, 2);
                x = s.g(ByteArrayUtil.hy(c));
            }
            else
            {
                x = false;
            }
            return x;
        }
    }
}
