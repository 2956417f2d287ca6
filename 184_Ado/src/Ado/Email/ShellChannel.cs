using System;
namespace Ado.Email
{
    /// <summary>
    /// Runs an interactive shell over the base session. When a shell prompt or a prompt expression
    /// is set, each open or sent line blocks until that prompt shows up in the received data.
    /// Configured extra user and password prompts are answered along the way.
    /// </summary>
    internal sealed class ShellChannel : SessionBase
    {
        /*  Represents an SSH shell.
         * An SSH shell object is used to start an interactive shell and provides
         * methods to control this shell, send data to and retrieve data from the
         * shell.
         */
        /// <summary>
        /// The prompt of the shell
        /// </summary>
        private byte[] shellPrompt = ClientBase.dqg;
        /// <summary>
        /// The prompt that asks for the extra user
        /// </summary>
        private byte[] extraUserPrompt = ClientBase.dqg;
        /// <summary>
        /// The extra user sent when its prompt appears
        /// </summary>
        private byte[] extraUser = ClientBase.dqg;
        /// <summary>
        /// The prompt that asks for the extra password
        /// </summary>
        private byte[] extraPasswordPrompt = ClientBase.dqg;
        /// <summary>
        /// The extra password sent when its prompt appears
        /// </summary>
        private byte[] extraPassword = ClientBase.dqg;
        /// <summary>
        /// The prompt of the shell as an expression
        /// </summary>
        private string shellPromptExpression = "";
        /// <summary>
        /// Collects received data while a prompt is expected
        /// </summary>
        private ByteAccumulator buffer = new ByteAccumulator();
        /// <summary>
        /// Used to provide feedback to consumer
        /// </summary>
        private IOutputSink outputSink = null;
        /// <summary>
        /// Constructs a new SSH shell. When the owner is an output sink, it
        /// receives the output and the messages of the shell.
        /// </summary>
        /// <param name="ac">the owner of the channel</param>
        /// <param name="ad">passed on to the base session</param>
        public ShellChannel(object ac, object ad) : base(ac, ad)
        {
            // An owner that is an output sink gets the shell output and messages. Any other owner
            // leaves the sink null, so the Report and output methods do nothing.
            bool ae;
            ae = !(ac is IOutputSink);
            if (!ae)
            {
                this.outputSink = (IOutputSink)ac;
            }
            // Runs after the base constructor, so the defaults set here replace whatever the base
            // session set for the same members.
            this.ResetDefaults();
        }
        /// <summary>
        /// Set all member values to their defaults
        /// </summary>
        private void ResetDefaults()
        {
            this.shellPrompt = ClientBase.dqg;
            // The shown code treats K as the switch for sending the terminal request in
            // OpenSession and for resizing through UpdateTerminalSize.
            this.K = true;
            this.u = "vt100";
            this.extraUserPrompt = ClientBase.dqg;
            this.extraUser = ClientBase.dqg;
            this.extraPasswordPrompt = ClientBase.dqg;
            this.extraPassword = ClientBase.dqg;
            this.shellPromptExpression = "";
            // A fresh accumulator drops any partial prompt text left from an earlier shell, so a
            // stale match cannot end the next wait early.
            this.buffer = new ByteAccumulator();
        }
        /// <summary>
        /// Assigns an owner to this channel
        /// </summary>
        /// <param name="ac"> the owner; an output sink also receives the output of the shell </param>
        public override void Attach(object ac)
        {
            bool ad;
            // Only an output sink replaces the current sink. Attaching any other owner keeps the
            // previous sink.
            ad = !(ac is IOutputSink);
            if (!ad)
            {
                this.outputSink = (IOutputSink)ac;
            }
            base.Attach(ac);
        }
        /// <summary>
        /// Releases the output sink
        /// </summary>
        public override void Detach()
        {
            // The sink is cleared before the base detaches, so output arriving afterwards is
            // dropped instead of going to the old owner.
            this.outputSink = null;
            base.Detach();
        }
        /// <summary>
        /// Resets internal variables so that the shell may be used again. This is
        /// useful when you wish to initialize another shell.
        /// </summary>
        public override void Reset()
        {
            // Base members are reset first. The shell defaults are then applied on top, so they
            // win where both set the same value.
            base.Reset();
            this.ResetDefaults();
        }
        /// <summary>
        /// Queries or assigns a shell setting by name; other settings are handled
        /// by the base session.
        /// </summary>
        protected internal override string GetOption(ISettingsSource ac)
        {
            // Each branch handles one setting name. C() chooses between reading and assigning: a
            // read returns the current value, an assignment falls through and returns an empty
            // string.
            bool ae;
            ae = !ac.S("ShellPrompt");
            if (!ae)
            {
                ae = !ac.C();
                if (!ae)
                {
                    // Prompts are stored as bytes, so a read converts them back to text and an
                    // assignment converts text to bytes.
                    return ByteArrayUtil.hy(this.shellPrompt);
                }
                this.shellPrompt = ByteArrayUtil.hq(ac.n());
            }
            else
            {
                ae = !ac.S("ShellPromptExpression");
                if (!ae)
                {
                    ae = !ac.C();
                    if (!ae)
                    {
                        return this.shellPromptExpression;
                    }
                    this.shellPromptExpression = ac.n();
                }
                else
                {
                    ae = !ac.S("ExtraUserPrompt");
                    if (!ae)
                    {
                        ae = !ac.C();
                        if (!ae)
                        {
                            return ByteArrayUtil.hy(this.extraUserPrompt);
                        }
                        this.extraUserPrompt = ByteArrayUtil.hq(ac.n());
                    }
                    else
                    {
                        ae = !ac.S("ExtraUser");
                        if (!ae)
                        {
                            ae = !ac.C();
                            if (!ae)
                            {
                                return ByteArrayUtil.hy(this.extraUser);
                            }
                            this.extraUser = ByteArrayUtil.hq(ac.n());
                        }
                        else
                        {
                            ae = !ac.S("ExtraPasswordPrompt");
                            if (!ae)
                            {
                                ae = !ac.C();
                                if (!ae)
                                {
                                    return ByteArrayUtil.hy(this.extraPasswordPrompt);
                                }
                                this.extraPasswordPrompt = ByteArrayUtil.hq(ac.n());
                            }
                            else
                            {
                                ae = !ac.S("ExtraPassword");
                                if (!ae)
                                {
                                    ae = !ac.C();
                                    if (!ae)
                                    {
                                        return ByteArrayUtil.hy(this.extraPassword);
                                    }
                                    this.extraPassword = ByteArrayUtil.hq(ac.n());
                                }
                                else
                                {
                                    // UpdateTerminalSize only acts on a read, and only when K is
                                    // set. It has no value of its own and always returns an empty
                                    // string.
                                    ae = !ac.S("UpdateTerminalSize") || !ac.C();
                                    if (!ae)
                                    {
                                        ae = !this.K;
                                        if (!ae)
                                        {
                                            this.g(this.juc, this.jug, this.J, base.p);
                                        }
                                    }
                                    else
                                    {
                                        ae = !ac.S("StripANSI");
                                        if (!ae)
                                        {
                                            ae = !ac.C();
                                            if (!ae)
                                            {
                                                // Returns the literal text "True" or "False" rather
                                                // than a bool.
                                                return this.y() ? "True" : "False";
                                            }
                                            this.S(ac.m());
                                        }
                                        else
                                        {
                                            // Any name not handled above goes to the base session,
                                            // which makes its result this method's result.
                                            return base.GetOption(ac);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // An assignment of a shell setting ends here with an empty result.
            return "";
        }
        /// <summary>
        /// Starts a login interactive shell with terminal emulation.
        /// An interactive shell means that a terminal emulation has been
        /// requested prior to calling this function and that no command has
        /// been sent to the shell with this call.
        /// </summary>
        /// <remarks>
        /// When a shell prompt is set, this waits until the prompt was received.
        /// </remarks>
        protected internal override void OpenSession()
        {
            // Holding the client lock for the whole open keeps other calls from sending or reading
            // while the shell is still being set up.
            lock (((ClientBase)this).Q)
            {
                try
                {
                    base.OpenSession();
                    this.juc = this.MU("session");
                    if (this.K)
                    {
                        // The terminal request must go before the shell request. The server
                        // attaches the pseudo terminal to the shell only when it already exists at
                        // shell start.
                        this.I(this.juc, this.U(), this.jug, this.J, base.p, ByteArrayUtil.hy(this.e));
                    }
                    this.E(this.juc, "shell", null);
                    // G becomes true in ProcessInput once the shell prompt or the expression
                    // matches. With neither prompt set the loop never runs and the open returns at
                    // once.
                    while ((this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0)) && (!this.G))
                    {
                        this.Ne();
                    }
                }
                finally
                {
                    // Runs even when opening throws, so whatever the open set up is always undone
                    // on failure too.
                    this.NV();
                }
            }
        }
        /// <summary>
        /// Writes a command to the shell
        /// The command in "value" will be written to the shell as follows:
        /// If "value" ends with a EOL character, then "value" will be written to
        /// the shell and no EOL character will be appended. If "value" does not
        /// end with a EOL character, then "value" + EOL will be written to the
        /// shell.
        /// </summary>
        /// <param name="ac">the value to write to the shell</param>
        public override void SendLine(string ac)
        {
            lock (((ClientBase)this).Q)
            {
                try
                {
                    // A null or empty line sends nothing and does not wait.
                    if (ac != null && ac.Length > 0)
                    {
                        if (!this.Tc())
                        {
                            this.S(this.L(), this.J());
                        }
                        // Clearing the accumulator before sending means only output received after
                        // this line can satisfy the prompt wait.
                        this.buffer.U();
                        this.P();
                        // Example: with a line ending of "\n", "ls" is sent as "ls\n", while
                        // "ls\n" is sent unchanged.
                        if (!ac.EndsWith(this.m(), StringComparison.Ordinal))
                        {
                            ac += this.m();
                        }
                        this.jua = ac;
                        this.juc.E(ByteArrayUtil.hq(this.jua));
                        // Same wait as in OpenSession: it blocks until ProcessInput sets G, or
                        // skips when no prompt is configured.
                        while ((this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0)) && (!this.G))
                        {
                            this.Ne();
                        }
                    }
                }
                finally
                {
                    this.NV();
                }
            }
        }
        /// <summary>
        /// Passes an information message to the output sink
        /// </summary>
        /// <param name="ac"> information code </param>
        /// <param name="ad"> message </param>
        public override void ReportInfo(int ac, string ad)
        {
            bool ae;
            ae = this.outputSink == null;
            if (!ae)
            {
                this.outputSink.RB(ac, ad);
            }
        }
        /// <summary>
        /// Passes an error message to the output sink
        /// </summary>
        /// <param name="ac"> error code </param>
        /// <param name="ad"> message </param>
        public override void ReportError(int ac, string ad)
        {
            bool ae;
            ae = this.outputSink == null;
            if (!ae)
            {
                this.outputSink.Re(ac, ad);
            }
        }
        /// <summary>
        /// Passes a debug message to the output sink
        /// </summary>
        /// <param name="ac"> code </param>
        /// <param name="ad"> debug message </param>
        public override void ReportDebug(int ac, string ad)
        {
            bool ae;
            ae = this.outputSink == null;
            if (!ae)
            {
                this.outputSink.Rs(ac, ad);
            }
        }
        /// <summary>
        /// Passes output to the output sink
        /// </summary>
        /// <param name="ac"> the output </param>
        public override void OnOutput(byte[] ac)
        {
            bool ad;
            ad = this.outputSink == null;
            if (!ad)
            {
                this.outputSink.kiV(ac);
            }
        }
        /// <summary>
        /// Handles data received from the shell. While a prompt is expected, the
        /// extra user and extra password are sent when their prompts appear, and
        /// the shell prompt is detected.
        /// </summary>
        /// <param name="ac"> the received data </param>
        public override void ProcessInput(byte[] ac)
        {
            bool ad;
            ad = this.outputSink == null;
            if (!ad)
            {
                this.outputSink.kih(ac);
            }
            // Received data is only collected and searched while a shell prompt or a prompt
            // expression is set.
            ad = this.shellPrompt.Length <= 0 && (this.shellPromptExpression == null || !(this.shellPromptExpression.Length > 0));
            if (!ad)
            {
                this.buffer.y(ac);
                // Checks run in order: extra user prompt, then extra password prompt, then shell
                // prompt. Only one answer is sent per chunk, and the shell prompt is tested only
                // when neither extra prompt matched.
                ad = !this.ContainsPrompt(this.buffer.v(), this.extraUserPrompt);
                if (!ad)
                {
                    this.OV(this.AppendEol(this.extraUser));
                }
                else
                {
                    ad = !this.ContainsPrompt(this.buffer.v(), this.extraPasswordPrompt);
                    if (!ad)
                    {
                        this.OV(this.AppendEol(this.extraPassword));
                    }
                    else
                    {
                        // G latches the prompt match that ends the waits in OpenSession and
                        // SendLine.
                        this.G = this.ContainsPrompt(this.buffer.v(), this.shellPrompt) || this.MatchesExpression(this.buffer.v(), this.shellPromptExpression);
                    }
                }
                // The shown code does not tell whether r removes the chunk from the accumulator. A
                // change here can make a prompt split across chunks unmatchable, or make an old
                // match fire twice.
                this.buffer.r(ac);
            }
        }
        /// <summary>
        /// Converts the value to a byte array that is terminated by the line ending
        /// </summary>
        /// <param name="ac"> the value to convert </param>
        /// <returns> the converted byte array </returns>
        private byte[] AppendEol(byte[] ac)
        {
            string ad = ByteArrayUtil.hy(ac);
            byte[] ae;
            // Example: an extra user "adm" with line ending "\r\n" is sent as "adm\r\n". A value
            // already ending in "\r\n" is sent unchanged.
            if (!ad.EndsWith(this.m(), StringComparison.Ordinal))
            {
                ad += this.m();
            }
            ae = ByteArrayUtil.hq(ad);
            return ae;
        }
        /// <summary>
        /// Determines whether the second array is found in the first one, also
        /// when trailing spaces of the first one are left out.
        /// </summary>
        /// <param name="ac"> first array </param>
        /// <param name="ad"> other looked for in first array </param>
        /// <returns> true if the other array was found in the first one, false otherwise </returns>
        private bool ContainsPrompt(byte[] ac, byte[] ad)
        {
            bool ae;
            int ah;
            byte[] ai;
            bool aj;
            // An empty prompt never matches, so an unset extra prompt is never answered.
            bool am = ad.Length > 0;
            if (!am)
            {
                aj = false;
            }
            else
            {
                ae = ByteAccumulator.I(ac, ad);
                am = ae;
                if (!am)
                {
                    ah = ac.Length;
                    // Trailing spaces (byte 32) are trimmed and the search is retried. Example:
                    // received "login: " is trimmed to "login:" and then matches the prompt
                    // "login:".
                    while (ah > 0 && ac[ah - 1] == 32)
                    {
                        ah--;
                    }
                    // The second search is skipped when the data is all spaces or has no trailing
                    // spaces, since the trimmed copy would be empty or identical.
                    am = ah <= 0 || !(ah < ac.Length);
                    if (!am)
                    {
                        ai = new byte[ah];
                        ArrayHelper.S(ac, 0, ai, 0, ah);
                        ae = ByteAccumulator.I(ai, ad);
                    }
                }
                aj = ae;
            }
            return aj;
        }
        /// <summary>
        /// Determine wether the supplied value matches the shell prompt expression
        /// </summary>
        private bool MatchesExpression(byte[] ac, string ad)
        {
            PatternMatcher ae;
            bool ah;
            // A null or empty expression never matches.
            bool ai = ad == null || !(ad.Length > 0);
            if (!ai)
            {
                // A new matcher is built for every check, so the expression can change between
                // calls. Option 2 is passed as given.
                ae = new PatternMatcher(ad, 2);
                ah = ae.g(ByteArrayUtil.hy(ac));
            }
            else
            {
                ah = false;
            }
            return ah;
        }
    }
}
