/*
 * Runs an interactive remote shell over a session channel and answers login prompts that appear in
 * its output. MXq may request a pseudo-terminal, starts the "shell" request and, when a shell
 * prompt or expression is set, blocks until output matches it. e sends the stored command and
 * waits for the prompt again, stepping K through 0, 2 and 3; with w set, MfM calls it once per
 * pass. Incoming data passes through the optional KKK's B and then MXl. MXl checks the buffered
 * output against the user, password and shell prompts and sets the base flag on a shell prompt
 * match.
 */
using System;

namespace fi240Q
{
    /// <summary>
    /// An interactive SSH-2 shell.
    /// </summary>
    internal sealed class KKU : KKW
    {
        /// <summary>
        /// Additional authentication handling: the expected shell user prompt string.
        /// </summary>
        private byte[] userPrompt = CjA.c;

        /// <summary>
        /// Additional authentication handling: the shell user string.
        /// </summary>
        private byte[] user = CjA.c;

        /// <summary>
        /// Additional authentication handling: the expected shell password prompt string.
        /// </summary>
        private byte[] passwordPrompt = CjA.c;

        /// <summary>
        /// Additional authentication handling: the shell password string.
        /// </summary>
        private byte[] password = CjA.c;

        /// <summary>
        /// Additional authentication handling: the expected shell prompt string.
        /// </summary>
        private byte[] shellPrompt = CjA.c;

        /// <summary>
        /// Additional authentication handling: the expected shell prompt regular expression string.
        /// </summary>
        private string shellPromptExpression = "";

        /// <summary>
        /// Collects received output for prompt matching. MXl appends each chunk with g and calls
        /// T(data) after the checks; Mfc and MXq call T() on it.
        /// </summary>
        private KWx outputBuffer = new KWx();

        /// <summary>
        /// The <code>KKK</code> instance.
        /// </summary>
        private KKK session = null;

        public KKU(string name)
        : base(name)
        {
        }

        public void r(byte[] value)
        {
            userPrompt = value;
        }

        public void p(byte[] value)
        {
            user = value;
        }

        public void v(byte[] value)
        {
            passwordPrompt = value;
        }

        public void y(byte[] value)
        {
            password = value;
        }

        public void g(byte[] value)
        {
            shellPrompt = value;
        }

        public void j(string value)
        {
            shellPromptExpression = value;
        }

        public byte[] B()
        {
            byte[] result = userPrompt;
            return result;
        }

        public byte[] F()
        {
            byte[] result = user;
            return result;
        }

        public byte[] h()
        {
            byte[] result = passwordPrompt;
            return result;
        }

        public byte[] C()
        {
            byte[] result = password;
            return result;
        }

        public byte[] I()
        {
            byte[] result = shellPrompt;
            return result;
        }

        public string j()
        {
            string result = shellPromptExpression;
            return result;
        }

        public KWx Q()
        {
            KWx result = outputBuffer;
            return result;
        }

        /// <summary>
        /// When a KKK is set, MXW and MXd pass every incoming data block through its B before any
        /// matching or forwarding.
        /// </summary>
        public void Q(KKK value)
        {
            session = value;
        }

        public KKK A()
        {
            KKK result = session;
            return result;
        }

        /// <summary>
        /// Release resources that can be released before the session is disconnected.
        /// </summary>
        public override void Mfc()
        {
            // Restores the defaults: pseudo-terminal on, vt100 at 80 by 24, no modes. It also
            // clears every prompt and credential, so a reused channel answers no prompts until
            // they are set again.
            C(true);
            y("vt100");
            e(80);
            F(24);
            x(false);
            u(CjA.c);
            userPrompt = CjA.c;
            user = CjA.c;
            passwordPrompt = CjA.c;
            password = CjA.c;
            shellPrompt = CjA.c;
            shellPromptExpression = "";
            outputBuffer.T();
            base.

            Mfc();
        }

        public override void MXq(KKP channelSession)
        {
            base.

            MXq(channelSession);

            if (base.j())
            {
                // Request that a pseudo-terminal (tty) be allocated for this session on the server.
                channelSession.o((KIe) this, base.Q(), base.A(), base.e(), this.s(), KWe.FK(L()));
            }

            // Request that the session be started on the server.
            channelSession.T((KIe) this, "shell", (string)null);

            // MXl sets the flag from output only when a prompt or expression is set, so only then
            // does setup block here, calling Ni until a match arrives.
            if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
            {
                while (!base.B())
                {
                    ((KIs) this).Y.Ni();
                }
            }

            // The flag is cleared after setup, and again in e before each send, so each command
            // waits for a fresh prompt.
            I(false);
            outputBuffer.T();
            base.

            K = 0;
        }

        public override void Mcd(KIs other)
        {
            userPrompt = ((KKU) other).userPrompt;
            user = ((KKU) other).user;
            passwordPrompt = ((KKU) other).passwordPrompt;
            password = ((KKU) other).password;
            shellPrompt = ((KKU) other).shellPrompt;
            shellPromptExpression = ((KKU) other).shellPromptExpression;
            // Settings and the KKK are copied from other, but the buffer is new so the copy starts
            // with no buffered output.
            outputBuffer = new KWx();
            session = ((KKU) other).session;
            base.

            Mcd(other);
        }

        /// <summary>
        /// With w set, the caller drives e repeatedly, one state step per call.
        /// </summary>
        public override void MfM()
        {
            if (w)
            {
                e();
            }
        }

        /// <summary>
        /// Send the command and wait for the shell prompt.
        /// </summary>
        /// <returns>A <code>string</code> of any received result.</returns>
        public string e()
        {
            byte[] commandBytes;
            int code;
            string message;

            do
            {
                try
                {
                    switch (base.K)
                    {
                    case 0: // Initial state
                        // An empty command sends nothing; when w is false the state passes
                        // through 3 so the call returns.
                        if (KWe.Fe(base.h()))
                        {
                            if (!w)
                            {
                                base.K = 3;
                            }
                            break;
                        }

                        if (w)
                        {
                            base.g = ((KIs) this).Y.MUZ();
                        }

                        // h() holds the command with the suffix that o appended. I(false) before
                        // the send means only output arriving after it can set the flag again.
                        commandBytes = KWe.FG(base.h());
                        kcb = null;
                        I(false);
                        B(commandBytes, 0, commandBytes.Length);
                        base.K = 2;
                        break;

                    case 2: // Command sent, waiting for the shell prompt.
                        if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
                        {
                            // With w set, this loop runs once per call and K stays 2 until a later
                            // call sees the flag. With w false, it blocks until MXl sets the flag.
                            do
                            {
                                ((KIs) this).Y.Ni();
                            } while (!w && !base.B());

                            if (base.B())
                            {
                                base.K = 3;
                            }
                        }
                        else
                        {
                            // Without a prompt there is nothing to wait for, so the command counts
                            // as done right after sending.
                            base.K = 3;
                        }

                        break;

                    case 3: // Some error occurred, or done.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Non-IUF exceptions are wrapped so the report below and the final rethrow
                    // both work on an IUF.
                    if (ex is IUF)
                    {
                        kcb = (IUF) ex;
                    }
                    else
                    {
                        kcb = new IUF(ex);
                    }

                    ((KIs) this).Y.L(base.g, kcb.e(), kcb.j());
                    base.K = 3;
                }

                if (base.K == 3)
                {
                    // With w set, the outcome is reported as code 0 and an empty message when no
                    // error occurred. o("") then empties the command, so later MfM calls send
                    // nothing until a new command is set.
                    if (w)
                    {
                        code = kcb != null ? kcb.e() : 0;
                        message = kcb != null ? kcb.j() : "";
                        ((KIs) this).Y.n(base.g, code, message, base.F());
                        o("");
                    }

                    base.K = 0;
                    break;
                }
            } while (!w);

            if (!w && kcb != null)
            {
                throw kcb;
            }

            string result = base.g;

            return result;
        }

        /// <summary>
        /// Extended data goes straight to Y.j with g and is not buffered, so it takes no part in
        /// prompt matching.
        /// </summary>
        public override void MXE(byte[] data)
        {
            if (((KIs) this).Y != null)
            {
                ((KIs) this).Y.j(base.g, (KIe) this, data);
            }
        }

        /// <summary>
        /// Pass received data on and answer the user and password prompts;
        /// flag the channel open when the shell prompt has been received.
        /// </summary>
        /// <param name="data"> A <code>byte[]</code> of received data.</param>
        public override void MXl(byte[] data)
        {
            // The base class forwards the data first; prompt checks then run on the buffered
            // output.
            base.

            MXl(data);

            if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
            {
                outputBuffer.g(data);

                // Checks run in order: user prompt, then password prompt, then shell prompt, and
                // only one fires per chunk. An answer sent with jQ leaves the flag untouched.
                if (this.EndsWithPrompt(outputBuffer.F(), userPrompt))
                {
                    this.jQ(this.WithCommandSuffix(user));
                }
                else
                {
                    if (this.EndsWithPrompt(outputBuffer.F(), passwordPrompt))
                    {
                        this.jQ(this.WithCommandSuffix(password));
                    }
                    else
                    {
                        // The flag is rewritten on each chunk that matches neither login prompt,
                        // so later output that no longer ends in the prompt sets it back to false.
                        I(this.EndsWithPrompt(outputBuffer.F(), shellPrompt) || MatchesPromptExpression(outputBuffer.F(), shellPromptExpression));
                    }
                }

                outputBuffer.T(data);
            }
        }

        public override void MXW(CxL message)
        {
            byte[] data = message.ss();

            if (session != null)
            {
                data = session.B(data);
            }

            MXl(data);
        }

        /// <summary>
        /// Only extended data type 1, the SSH stderr stream, is accepted. Other types are reported
        /// with code 304 and dropped.
        /// </summary>
        public override void MXd(CxL message)
        {
            int type = message.o();

            if (type == 1)
            {
                byte[] data = message.ss();

                if (session != null)
                {
                    data = session.B(data);
                }

                MXE(data);
            }
            else
            {
                ((KIs) this).Y.L(base.g, 304, "Unexpected channel extended data type: " + type + ".");
            }
        }

        /// <summary>
        /// Appends the suffix from C() unless the text already ends with it, using an ordinal
        /// comparison.
        /// </summary>
        private byte[] WithCommandSuffix(byte[] value)
        {
            string text = KWe.FK(value);

            byte[] result;

            if (!text.EndsWith(base.C(), System.StringComparison.Ordinal))
            {
                text += base.C();
            }

            result = KWe.FG(text);

            return result;
        }

        /// <summary>
        /// An empty prompt never matches, which skips unset prompts. If the direct test fails,
        /// trailing spaces (byte 32) are stripped and the test repeated: the 8-byte output "login:
        /// " is retried as the 6 bytes "login:".
        /// </summary>
        private bool EndsWithPrompt(byte[] output, byte[] prompt)
        {
            if (prompt.Length < 1)
            {
                return false;
            }

            bool found = KWx.h(output, prompt);

            if (!found)
            {
                int length = output.Length;

                while (length > 0 && output[length - 1] == 32)
                {
                    length--;
                }

                // length > 0 skips output made only of spaces, and length < output.Length skips
                // the retry when nothing was trimmed.
                if (length > 0 && length < output.Length)
                {
                    byte[] trimmed = new byte[length];

                    KUK.w(output, 0, trimmed, 0, length);

                    found = KWx.h(trimmed, prompt);
                }
            }

            return found;
        }

        private bool MatchesPromptExpression(byte[] output, string expression)
        {
            if (expression == null || expression.Length <= 0)
            {
                return false;
            }

            // A new KWY with flag 2 is built on each call and tested against all buffered output
            // decoded to text.
            KWY regex = new KWY(expression, 2);

            return regex.MbN(KWe.FK(output));
        }
    }
}
