/*
 * Runs an interactive shell over a session set up by the base class, forwarding received data and
 * messages to an optional WzH listener and, when configured, waiting for a shell prompt after
 * starting the shell and after each command. pDq calls Kv("session"), makes the optional Y call
 * when X is set, sends the "shell" request, then pumps yf() until A is set; pMO sends one command
 * and waits the same way. pMD passes each received chunk to the prompt logic. That logic answers
 * an extra user or password prompt by sending the configured reply, and otherwise sets A when the
 * shell prompt bytes or the expression match. Waiting happens only when ShellPrompt or
 * ShellPromptExpression is non-empty; both pDq and pMO hold the dxd lock and call yq() on the way
 * out.
 */
using System;

namespace dds240O
{
    internal sealed class WPR : Wyq
    {
        /// <summary>
        /// Prompts and replies are kept as byte arrays so they can be compared with the raw
        /// received bytes; a zero-length prompt never matches.
        /// </summary>
        private byte[] shellPrompt = Ozk.I;
        private byte[] extraUserPrompt = Ozk.I;
        private byte[] extraUser = Ozk.I;
        private byte[] extraPasswordPrompt = Ozk.I;
        private byte[] extraPassword = Ozk.I;
        private String shellPromptExpression = "";
        /// <summary>
        /// Collects received bytes between prompt checks; it is reset before each command and after
        /// each answered extra prompt, and Reset replaces it with a new instance.
        /// </summary>
        private IId receivedData = new IId();
        private WzH listener = null;
        /// <summary>
        /// The listener is taken from the first argument only when it is a WzH, and it is set
        /// before Reset, which leaves it untouched.
        /// </summary>
        public WPR(Object obj, Object obj2) : base(obj, obj2)
        {
            if (obj is WzH)
            {
                listener = (WzH)obj;
            }
            Reset();
        }
        /// <summary>
        /// Puts the six prompt fields, X, jwy and the buffer back to their starting values; yI
        /// calls this after base.yI so that local state is cleared along with base state.
        /// </summary>
        private void Reset()
        {
            this.shellPrompt = Ozk.I;
            X = true;
            jwy = "vt100";
            extraUserPrompt = Ozk.I;
            extraUser = Ozk.I;
            extraPasswordPrompt = Ozk.I;
            extraPassword = Ozk.I;
            this.shellPromptExpression = "";
            this.receivedData = new IId();
        }
        public override void Ge(Object obj)
        {
            if (obj is WzH)
            {
                listener = (WzH)obj;
            }
            base.Ge(obj);
        }
        public override void VH()
        {
            // Clearing the listener before base.VH runs means nothing is forwarded from this point
            // on.
            listener = null;
            base.VH();
        }
        public override void yI()
        {
            base.yI();
            Reset();
        }
        /// <summary>
        /// Each known name follows one pattern: when setting.a() is false the current value is
        /// returned as text, otherwise setting.d() is stored and an empty string is returned. Byte
        /// values pass through IWz.Jg on the way out and IWz.Ji on the way in, and unknown names go
        /// to base.Gc.
        /// </summary>
        protected internal override String Gc(IWP setting)
        {
            if (setting.F("ShellPrompt"))
            {
                if (!setting.a())
                {
                    return IWz.Jg(this.shellPrompt);
                }
                this.shellPrompt = IWz.Ji(setting.d());
            }
            else if (setting.F("ShellPromptExpression"))
            {
                if (!setting.a())
                {
                    return this.shellPromptExpression;
                }
                this.shellPromptExpression = setting.d();
            }
            else if (setting.F("ExtraUserPrompt"))
            {
                if (!setting.a())
                {
                    return IWz.Jg(extraUserPrompt);
                }
                extraUserPrompt = IWz.Ji(setting.d());
            }
            else if (setting.F("ExtraUser"))
            {
                if (!setting.a())
                {
                    return IWz.Jg(extraUser);
                }
                extraUser = IWz.Ji(setting.d());
            }
            else if (setting.F("ExtraPasswordPrompt"))
            {
                if (!setting.a())
                {
                    return IWz.Jg(extraPasswordPrompt);
                }
                extraPasswordPrompt = IWz.Ji(setting.d());
            }
            else if (setting.F("ExtraPassword"))
            {
                if (!setting.a())
                {
                    return IWz.Jg(extraPassword);
                }
                extraPassword = IWz.Ji(setting.d());
            }
            else if (setting.F("UpdateTerminalSize") && setting.a())
            {
                if (X)
                {
                    l(y, jwz, jxa, jxb);
                }
            }
            else if (setting.F("StripANSI"))
            {
                if (!setting.a())
                {
                    // Reads the value through base.U() and returns the literal strings True or
                    // False.
                    return (base.U()) ? "True" : "False";
                }
                g(setting.R());
            }
            else
            {
                return base.Gc(setting);
            }
            return "";
        }
        protected internal override void pDq()
        {
            // pMO locks the same dxd object, so no command can be sent from another thread while
            // the shell is still starting.
            lock (this.dxd)
            {
                try
                {
                    base.pDq();
                    y = Kv("session");
                    // The Y call is made only when X is set, and always before the shell request
                    // on y.
                    if (X)
                    {
                        Y(
                        y, x(), jwz, jxa, jxb, IWz.Jg(t));
                    }
                    this.C(
                    y, "shell", null);
                    // Without a prompt setting, pDq returns as soon as the shell request is sent;
                    // with one, it leaves this loop only when pMD has set A or yf() throws.
                    if (this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0))
                    {
                        while (!A)
                        {
                            yf();
                        }
                    }
                }
                finally
                {
                    // yq runs whether the start succeeded or threw.
                    this.yq();
                }
            }
        }
        public override void pMO(String command)
        {
            lock (this.dxd)
            {
                try
                {
                    // A null or empty command sends nothing, but yq still runs in the finally
                    // block.
                    if (command != null && (command.Length > 0))
                    {
                        {
                            if (!Vc())
                            {
                                o(h(), m());
                            }
                        }
                        // The buffer is reset before sending, so bytes that arrived earlier are
                        // not matched against this command's prompt.
                        this.receivedData.T();
                        P();
                        // Example: if d() returns a newline, "ls" is sent as "ls" followed by the
                        // newline, and a command that already ends with it is sent unchanged; the
                        // ordinal comparison ignores culture rules.
                        if ((!command.EndsWith(this.d(), System.StringComparison.Ordinal)))
                        {
                            command = command + this.d();
                        }
                        // W keeps the exact text that is sent, including any added line ending.
                        this.W = command;
                        y.SQ(IWz.Ji(this.W));
                        if (this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0))
                        {
                            while (!A)
                            {
                                yf();
                            }
                        }
                    }
                }
                finally
                {
                    this.yq();
                }
            }
        }
        public override void jW(int l, String s)
        {
            // jW, jy, K, pML and pMD pass data on only when a listener is set; with no listener
            // the data is dropped, but pMD still runs the prompt logic.
            if (listener != null)
            {
                listener.Wu(l, s);
            }
        }
        public override void jy(int l, String s)
        {
            if (listener != null)
            {
                listener.WS(l, s);
            }
        }
        public override void K(int l, String s)
        {
            if (listener != null)
            {
                listener.Wc(l, s);
            }
        }
        public override void pML(byte[] ads)
        {
            if (listener != null)
            {
                listener.pMf(ads);
            }
        }
        public override void pMD(byte[] ads)
        {
            if (listener != null)
            {
                listener.pMI(ads);
            }
            if (this.shellPrompt.Length > 0 || (this.shellPromptExpression != null && this.shellPromptExpression.Length > 0))
            {
                // Data is added before matching and kept until a prompt matches, so matching covers
                // the new chunk plus whatever the buffer kept.
                this.receivedData.i(ads);
                // Checks run in a fixed order: extra user prompt, then extra password prompt, then
                // shell prompt or expression. Only the first match in each chunk is acted on, so a
                // buffer that matches both the user prompt and the shell prompt gets the user
                // reply and leaves A unchanged.
                if (PromptMatches(this.receivedData.i(), extraUserPrompt))
                {
                    // The reply is sent through Gf with the line ending added, and the buffer is
                    // reset so the same prompt text is not answered again when the next chunk
                    // arrives.
                    Gf(AppendLineEnding(extraUser));
                    this.receivedData.T();
                }
                else
                {
                    if (PromptMatches(this.receivedData.i(), extraPasswordPrompt))
                    {
                        Gf(AppendLineEnding(extraPassword));
                        this.receivedData.T();
                    }
                    else
                    {
                        // A is reassigned on every chunk that matches neither extra prompt, so a
                        // later chunk that no longer matches can set it back to false.
                        A = PromptMatches(this.receivedData.i(), this.shellPrompt) || this.ExpressionMatches(this.receivedData.i(), this.shellPromptExpression);
                    }
                }
                if (A)
                {
                    this.receivedData.C(ads);
                }
            }
        }
        /// <summary>
        /// Appends d() unless the text already ends with it; for example, with a newline line
        /// ending, the user value "admin" is sent as "admin" followed by the newline.
        /// </summary>
        private byte[] AppendLineEnding(byte[] value)
        {
            String s = IWz.Jg(value);
            if ((!s.EndsWith(this.d(), System.StringComparison.Ordinal)))
            {
                s += this.d();
            }
            return IWz.Ji(s);
        }
        /// <summary>
        /// An empty prompt returns false at once, so extra prompts that are not set never fire. If
        /// IId.n fails, trailing space bytes (32) are dropped and the test is repeated: nine
        /// received bytes ending in three spaces are retried as their first six. There is no retry
        /// when nothing was trimmed or when every byte is a space.
        /// </summary>
        private bool PromptMatches(byte[] received, byte[] prompt)
        {
            if (prompt.Length <= 0)
            {
                return false;
            }
            bool matched = IId.n(received, prompt);
            if (!matched)
            {
                int length = received.Length;
                while (length > 0 && received[length - 1] == 32)
                {
                    length--;
                }
                if (length > 0 && length < received.Length)
                {
                    byte[] trimmed = new byte[length];
                    IIX.F(received, 0, trimmed, 0, length);
                    matched = IId.n(trimmed, prompt);
                }
            }
            return matched;
        }
        /// <summary>
        /// Returns false for a null or empty expression; otherwise builds an IIg from the
        /// expression with 2 as its second argument and applies its a method to the received bytes
        /// decoded by IWz.Jg.
        /// </summary>
        private bool ExpressionMatches(byte[] received, String s)
        {
            return (!(s == null || !(s.Length > 0)) && new IIg(s, 2).a(IWz.Jg(received)));
        }
    }
}
