/*
 * Runs shell commands on a SessionChannel and forwards its events to a SessionHandler owner,
 * optionally waiting for a shell prompt after each command. Prompt strings and replies are read
 * and set by name through VVU. VgK opens a session channel, requests a shell and waits for the
 * first prompt, and VeJ sends one command line and waits again. Both waits pump HO() until X is
 * true. X is set in VeS, which also answers extra user and password prompts through VVb. VgK and
 * VeJ hold the lock on edu and call XH() in finally, however they exit.
 */
using System;
namespace QueryRewriting
{
    internal sealed class PromptShellChannel : SessionChannel
    {
        /// <summary>
        /// An empty array means that prompt or reply is unused; prompt waiting is on only if
        /// shellPrompt or shellPromptExpression is non-empty.
        /// </summary>
        private byte[] shellPrompt = EmptyArrays.edg;
        private byte[] extraUserPrompt = EmptyArrays.edg;
        private byte[] extraUser = EmptyArrays.edg;
        private byte[] extraPasswordPrompt = EmptyArrays.edg;
        private byte[] extraPassword = EmptyArrays.edg;
        private string shellPromptExpression = "";
        private BufferUtils receiveBuffer = new BufferUtils();
        /// <summary>
        /// Set only when the owner is a SessionHandler; the event forwarders do nothing while it is
        /// null.
        /// </summary>
        private SessionHandler handler = null;
        public PromptShellChannel(object owner, object context)
            : base(owner, context)
        {
            if (owner is SessionHandler)
            {
                handler = (SessionHandler)owner;
            }
            ResetPrompts();
        }
        /// <summary>
        /// Besides clearing prompts, this sets w to true and m to "vt100" and replaces the receive
        /// buffer with a new one.
        /// </summary>
        private void ResetPrompts()
        {
            shellPrompt = EmptyArrays.edg;
            w = true;
            m = "vt100";
            extraUserPrompt = EmptyArrays.edg;
            extraUser = EmptyArrays.edg;
            extraPasswordPrompt = EmptyArrays.edg;
            extraPassword = EmptyArrays.edg;
            shellPromptExpression = "";
            receiveBuffer = new BufferUtils();
        }
        /// <summary>
        /// A new owner replaces the handler only if it is a SessionHandler; otherwise the previous
        /// handler stays.
        /// </summary>
        public override void VVQ(object owner)
        {
            if (owner is SessionHandler)
            {
                handler = (SessionHandler)owner;
            }
            base.VVQ(owner);
        }
        public override void Hn()
        {
            // Dropping the handler stops events from being forwarded after this point.
            handler = null;
            base.Hn();
        }
        public override void HU()
        {
            base.HU();
            // Prompt settings are reset only after the base finishes its own reset.
            ResetPrompts();
        }
        /// <summary>
        /// Reads or sets one setting by name. config.k(name) selects the setting; when config.q()
        /// is true the current value is returned as text, otherwise config.k() supplies the new
        /// value. Byte prompts are stored as encoded text, and names not handled here go to
        /// base.VVU.
        /// </summary>
        protected internal override string VVU(ConfigReader2 config)
        {
            string result = "";
            if (config.k("ShellPrompt"))
            {
                if (config.q())
                {
                    result = StringHelper.qu(shellPrompt);
                }
                else
                {
                    shellPrompt = StringHelper.qL(config.k());
                }
            }
            else
            {
                if (config.k("ShellPromptExpression"))
                {
                    if (config.q())
                    {
                        result = shellPromptExpression;
                    }
                    else
                    {
                        shellPromptExpression = config.k();
                    }
                }
                else
                {
                    if (config.k("ExtraUserPrompt"))
                    {
                        if (config.q())
                        {
                            result = StringHelper.qu(extraUserPrompt);
                        }
                        else
                        {
                            extraUserPrompt = StringHelper.qL(config.k());
                        }
                    }
                    else
                    {
                        if (config.k("ExtraUser"))
                        {
                            if (config.q())
                            {
                                result = StringHelper.qu(extraUser);
                            }
                            else
                            {
                                extraUser = StringHelper.qL(config.k());
                            }
                        }
                        else
                        {
                            if (config.k("ExtraPasswordPrompt"))
                            {
                                if (config.q())
                                {
                                    result = StringHelper.qu(extraPasswordPrompt);
                                }
                                else
                                {
                                    extraPasswordPrompt = StringHelper.qL(config.k());
                                }
                            }
                            else
                            {
                                if (config.k("ExtraPassword"))
                                {
                                    if (config.q())
                                    {
                                        result = StringHelper.qu(extraPassword);
                                    }
                                    else
                                    {
                                        extraPassword = StringHelper.qL(config.k());
                                    }
                                }
                                else
                                {
                                    // UpdateTerminalSize acts only on a read, calling G when w is
                                    // set. A write of it falls through to the StripANSI check and
                                    // then to base.VVU.
                                    if (config.k("UpdateTerminalSize") && config.q())
                                    {
                                        if (w)
                                        {
                                            G(T, D, U, kwc);
                                        }
                                    }
                                    else
                                    {
                                        if (config.k("StripANSI"))
                                        {
                                            if (config.q())
                                            {
                                                // StripANSI reads as "True" or "False" from s() and
                                                // writes through A with config.W().
                                                result = s() ? "True" : "False";
                                            }
                                            else
                                            {
                                                A(config.W());
                                            }
                                        }
                                        else
                                        {
                                            result = base.VVU(config);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        protected internal override void VgK()
        {
            // Locking edu keeps this setup from running at the same time as VeJ or another VgK.
            lock ( edu )
            {
                try
                {
                    base.VgK();
                    T = jo("session");
                    // When w is set, M is sent before the shell request, with r(), D, U, kwc and
                    // kwa as text.
                    if (w)
                    {
                        M(T, r(), D, U, kwc, StringHelper.qu(kwa));
                    }
                    N(T, "shell", default);
                    // Waits for the first prompt only if one is configured; X is set in VeS.
                    if (shellPrompt.Length > 0 || (shellPromptExpression != default && shellPromptExpression.Length > 0))
                    {
                        while (!X)
                        {
                            HO();
                        }
                    }
                }
                finally
                {
                    // XH() runs even when setup throws.
                    XH();
                }
            }
        }

        public override void VeJ(string command)
        {
            lock ( edu )
            {
                try
                {
                    // A null or empty command sends nothing, but XH() still runs in finally.
                    if (command != default && command.Length > 0)
                    {
                        if (!Hm())
                        {
                            N(((ChannelInfo)this).s(), ((ChannelInfo)this).x());
                        }
                        receiveBuffer.N();
                        t();
                        // The line ending from N() is added unless already present; for example,
                        // "ls" becomes "ls\n" when N() is "\n". The final text is stored in H and
                        // written to T.
                        if (!command.EndsWith(N(), StringComparison.Ordinal))
                        {
                            command += N();
                        }
                        H = command;
                        T.WriteBytes(StringHelper.qL(H));
                        if (shellPrompt.Length > 0 || (shellPromptExpression != default && shellPromptExpression.Length > 0))
                        {
                            while (!X)
                            {
                                HO();
                            }
                        }
                    }
                }
                finally
                {
                    XH();
                }
            }
        }
        /// <summary>
        /// eK, eU and l pass code and message to SS, Sm and Sa on the handler when one is set.
        /// </summary>
        public override void eK(int code, string message)
        {
            if (handler != default)
            {
                handler.SS(code, message);
            }
        }
        public override void eU(int code, string message)
        {
            if (handler != default)
            {
                handler.Sm(code, message);
            }
        }
        public override void l(int code, string message)
        {
            if (handler != default)
            {
                handler.Sa(code, message);
            }
        }
        /// <summary>
        /// Vef forwards data to handler.VRl. VeS forwards data to VRQ and then does prompt
        /// matching.
        /// </summary>
        public override void Vef(byte[] data)
        {
            if (handler != default)
            {
                handler.VRl(data);
            }
        }
        public override void VeS(byte[] data)
        {
            if (handler != default)
            {
                handler.VRQ(data);
            }
            // Checks run in order: extra user prompt, extra password prompt, then shell prompt.
            // Only the last check updates X, so answering a login prompt leaves X as it was.
            if (shellPrompt.Length > 0 || (shellPromptExpression != default && shellPromptExpression.Length > 0))
            {
                receiveBuffer.P(data);
                if (MatchesPrompt(receiveBuffer.u(), extraUserPrompt))
                {
                    VVb(AppendLineEnding(extraUser));
                }
                else
                {
                    if (MatchesPrompt(receiveBuffer.u(), extraPasswordPrompt))
                    {
                        VVb(AppendLineEnding(extraPassword));
                    }
                    else
                    {
                        X = MatchesPrompt(receiveBuffer.u(), shellPrompt) || MatchesExpression(receiveBuffer.u(), shellPromptExpression);
                    }
                }
                receiveBuffer.F(data);
            }
        }
        /// <summary>
        /// Compares ordinally. For example, with N() as "\r\n", "secret" becomes "secret\r\n", and
        /// a value already ending so is unchanged.
        /// </summary>
        private byte[] AppendLineEnding(byte[] value)
        {
            string text = StringHelper.qu(value);
            byte[] result = default;
            if (!text.EndsWith(N(), StringComparison.Ordinal))
            {
                text += N();
            }
            result = StringHelper.qL(text);
            return result;
        }
        /// <summary>
        /// A zero-length prompt never matches. On a miss, trailing space bytes (32) are dropped and
        /// the comparison is retried, but only if at least one space was removed and bytes remain.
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
        /// is run on the buffer decoded as text.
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
