/*
 * Drives a shell channel on a WPU session. pMK calls session.Y with the terminal settings when v()
 * is true and sends the "shell" request. When a shell prompt or expression is configured, it then
 * pumps kab.yf() until the finished flag inherited from WPq is set, because here pMS reuses that
 * flag to mean that a prompt was seen. Incoming channel data first passes through an optional WPH
 * filter. It then goes to the base handler and through the same extra-user, extra-password and
 * shell-prompt checks as an interactive shell. i() sends the command stored through WPq.n and
 * steps through states held in the inherited a field: 0 sends, 2 waits for the prompt, and 3
 * reports and returns to 0.
 */
using System;

namespace dds240O
{
    internal sealed class WPe : WPq
    {
        /// <summary>
        /// Prompts and replies default to dgz.u; pMH sets them back to it and clears the
        /// expression.
        /// </summary>
        private byte[] extraUserPrompt = dgz.u;
        private byte[] extraUser = dgz.u;
        private byte[] extraPasswordPrompt = dgz.u;
        private byte[] extraPassword = dgz.u;
        private byte[] shellPrompt = dgz.u;
        private String shellPromptExpression = "";
        private IId receivedData = new IId();
        /// <summary>
        /// When set, every data chunk and every type 1 extended data chunk passes through its T
        /// method before any other handling.
        /// </summary>
        private WPH dataFilter = null;
        public WPe(String name) : base(name)
        {
        }
        /// <summary>
        /// These setters and the getters below only store and return fields; none of them resets
        /// the buffer or re-checks data already received.
        /// </summary>
        public void P(byte[] value)
        {
            extraUserPrompt = value;
        }
        public void Q(byte[] value)
        {
            extraUser = value;
        }
        public void m(byte[] value)
        {
            extraPasswordPrompt = value;
        }
        public void x(byte[] value)
        {
            extraPassword = value;
        }
        public void k(byte[] value)
        {
            shellPrompt = value;
        }
        public void n(String s)
        {
            shellPromptExpression = s;
        }
        public byte[] T()
        {
            return extraUserPrompt;
        }
        public byte[] C()
        {
            return extraUser;
        }
        public byte[] U()
        {
            return extraPasswordPrompt;
        }
        public byte[] Y()
        {
            return extraPassword;
        }
        public byte[] s()
        {
            return shellPrompt;
        }
        public String n()
        {
            return shellPromptExpression;
        }
        /// <summary>
        /// Returns the live buffer itself; pMK and i() reset it through this getter.
        /// </summary>
        public IId h()
        {
            return receivedData;
        }
        public void s(WPH filter)
        {
            dataFilter = filter;
        }
        public WPH E()
        {
            return dataFilter;
        }
        /// <summary>
        /// Restores the defaults for a new run before the WPq reset, which clears the command and
        /// the state: pty on, vt100, 80 columns by 24 rows, terminal option off, empty modes, every
        /// prompt empty and the buffer reset.
        /// </summary>
        public override void pMH()
        {
            R(true);
            J("vt100");
            g(80);
            v(24);
            C(false);
            s(dgz.u);
            extraUserPrompt = dgz.u;
            extraUser = dgz.u;
            extraPasswordPrompt = dgz.u;
            extraPassword = dgz.u;
            shellPrompt = dgz.u;
            shellPromptExpression = "";
            receivedData.T();
            base.pMH();
        }
        public override void pMK(WPU session)
        {
            base.pMK(session);
            // The terminal values come from the inherited getters C, l, T, s and w, with the modes
            // decoded to text by IWz.Jg.
            if (v())
            {
                session.Y(this, base.C(), l(), base.T(), base.s(), IWz.Jg(w()));
            }
            session.C(this, "shell", null);
            // Waiting here means i() starts only after the first prompt has arrived; without
            // prompt settings, pMK returns right after the shell request.
            if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
            {
                while (!base.U())
                {
                    kab.yf();
                }
            }
            // After the first prompt the flag is cleared and the buffer reset, so the next
            // command's wait starts empty, and state 0 lets i() send.
            a(false);
            h().T();
            ((Wyz)this).a = 0;
        }
        /// <summary>
        /// Copies the prompt settings and the filter from another WPe, and the cast throws if other
        /// is some other Wyz type; the base copy runs last.
        /// </summary>
        public override void Vj(Wyz other)
        {
            extraUserPrompt = ((WPe)other).extraUserPrompt;
            extraUser = ((WPe)other).extraUser;
            extraPasswordPrompt = ((WPe)other).extraPasswordPrompt;
            extraPassword = ((WPe)other).extraPassword;
            shellPrompt = ((WPe)other).shellPrompt;
            shellPromptExpression = ((WPe)other).shellPromptExpression;
            // Each instance keeps its own buffer, so prompts are matched against its own data.
            receivedData = new IId();
            dataFilter = ((WPe)other).dataFilter;
            base.Vj(other);
        }
        /// <summary>
        /// In M mode each call to i() performs one pass, so repeated pMp calls move the command
        /// through its states.
        /// </summary>
        public override void pMp()
        {
            if (M)
            {
                i();
            }
        }
        /// <summary>
        /// Without M, i() loops until state 3 and then throws any stored WIk; with M, it returns
        /// after each pass and leaves the state for the next call. In both cases it returns p,
        /// which is assigned only in M mode.
        /// </summary>
        public String i()
        {
            while (true)
            {
                try
                {
                    switch (((Wyz)this).a)
                    {
                        case 0:
                            // With no command, nothing is sent; in synchronous mode the state
                            // passes through 3 so the call returns.
                            if (IWz.Dg(F()))
                            {
                                if (!M)
                                {
                                    ((Wyz)this).a = 3;
                                }
                                break;
                            }
                            // In M mode p is taken from kab.pDz() and later passed to kab.P and
                            // kab.Q for reporting.
                            if (M)
                            {
                                p = kab.pDz();
                            }
                            byte[] commandBytes = IWz.Ji(F());
                            ((Wyz)this).U = null;
                            a(false);
                            h().T();
                            v(commandBytes, 0, commandBytes.Length);
                            ((Wyz)this).a = 2;
                            break;
                        case 2:
                            // With M set, the do-while runs yf() once and exits, so the state
                            // stays at 2 until a later call sees the prompt; without M it repeats
                            // until the prompt flag is set.
                            if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
                            {
                                do
                                {
                                    kab.yf();
                                }
                                while ((!M) && (!base.U()));
                                if (base.U())
                                {
                                    ((Wyz)this).a = 3;
                                }
                            }
                            else
                            {
                                ((Wyz)this).a = 3;
                            }
                            break;
                        case 3:
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    // Any failure is wrapped as a WIk and reported through kab.P, and the state
                    // moves to 3 so that the final report still runs and the state returns to 0.
                    if (e is WIk)
                    {
                        ((Wyz)this).U = (WIk)e;
                    }
                    else
                    {
                        ((Wyz)this).U = new WIk(e);
                    }
                    kab.P(p, ((Wyz)this).U.E(), ((Wyz)this).U.v());
                    ((Wyz)this).a = 3;
                }
                if (((Wyz)this).a == 3)
                {
                    // Reports error code 0 and empty text when no error is stored, together with
                    // the exit status from a(); base.n("") then clears the command so the next
                    // pass does not send it again.
                    if (M)
                    {
                        int errorCode;
                        String errorText;
                        if (((Wyz)this).U != null)
                        {
                            errorCode = ((Wyz)this).U.E();
                        }
                        else
                        {
                            errorCode = 0;
                        }
                        if (((Wyz)this).U != null)
                        {
                            errorText = ((Wyz)this).U.v();
                        }
                        else
                        {
                            errorText = "";
                        }
                        kab.Q(p, errorCode, errorText, a());
                        base.n("");
                    }
                    ((Wyz)this).a = 0;
                    break;
                }
                else if (M)
                {
                    break;
                }
            }
            if (((!M) && ((Wyz)this).U != null))
            {
                throw ((Wyz)this).U;
            }
            return p;
        }
        public override void pMu(byte[] data)
        {
            if (kab != null)
            {
                kab.Q(p, this, data);
            }
        }
        /// <summary>
        /// base.pMS runs first, so every chunk reaches kab.m before prompt handling, including a
        /// chunk with an extra prompt that is answered below.
        /// </summary>
        public override void pMS(byte[] data)
        {
            base.pMS(data);
            if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
            {
                receivedData.i(data);
                // The order is user prompt, then password prompt, then shell prompt or expression;
                // an answered extra prompt resets the buffer and leaves the flag unchanged.
                if (PromptMatches(receivedData.i(), extraUserPrompt))
                {
                    SQ(AppendLineEnding(extraUser));
                    receivedData.T();
                }
                else
                {
                    if (PromptMatches(receivedData.i(), extraPasswordPrompt))
                    {
                        SQ(AppendLineEnding(extraPassword));
                        receivedData.T();
                    }
                    else
                    {
                        // The flag is reassigned on each chunk that matches neither extra prompt,
                        // so a later chunk that does not match can clear it before the waiting
                        // loop checks it.
                        a((PromptMatches(receivedData.i(), shellPrompt) || ExpressionMatches(receivedData.i(), shellPromptExpression)));
                    }
                }
                if (base.U())
                {
                    receivedData.C(data);
                }
            }
        }
        /// <summary>
        /// Filtered data goes through this class's pMS, so prompt matching sees the filtered bytes.
        /// </summary>
        public override void pMr(dUO packet)
        {
            byte[] data = packet.MP();
            if (dataFilter != null)
            {
                data = dataFilter.T(data);
            }
            pMS(data);
        }
        /// <summary>
        /// Only extended data of type 1 is forwarded; any other type is reported as error 304 and
        /// its data is dropped.
        /// </summary>
        public override void pMj(dUO packet)
        {
            int dataType = packet.Md();
            if (dataType == 1)
            {
                byte[] data = packet.MP();
                if (dataFilter != null)
                {
                    data = dataFilter.T(data);
                }
                pMu(data);
            }
            else
            {
                kab.P(p, 304, ("Unexpected channel extended data type: " + dataType + "."));
            }
        }
        /// <summary>
        /// Appends the inherited line ending P() unless it is already present; for example, with a
        /// newline, the password "pw" is sent as "pw" followed by the newline.
        /// </summary>
        private byte[] AppendLineEnding(byte[] value)
        {
            String s = IWz.Jg(value);
            if ((!s.EndsWith(P(), System.StringComparison.Ordinal)))
            {
                s += P();
            }
            return IWz.Ji(s);
        }
        /// <summary>
        /// An empty prompt never matches. If IId.n fails, trailing space bytes (32) are trimmed and
        /// the test is retried: a ten-byte buffer ending in three spaces is retried with its first
        /// seven bytes. There is no retry when nothing was trimmed or when the buffer holds only
        /// spaces.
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
        /// Returns false for a null or empty expression; otherwise an IIg built from the expression
        /// with 2 is applied to the buffer decoded by IWz.Jg.
        /// </summary>
        private bool ExpressionMatches(byte[] received, String s)
        {
            return (!(s == null || !(s.Length > 0)) && new IIg(s, 2).a(IWz.Jg(received)));
        }
    }
}
