/*
 * Drives an interactive remote shell through a KIW base and forwards its events to an optional KtK
 * listener. NP gets or sets prompt, login-answer and display options by name. MUR opens a
 * "session" channel, may request a pseudo-terminal, starts "shell" and waits for the prompt; MfZ
 * sends one line and waits again. Both hold the efl monitor and call NR on the way out. MXM
 * answers the extra user and password prompts and sets jzb when the shell prompt or expression
 * matches, which ends those waits.
 */
using System;
using System.Threading;

namespace fi240Q
{
    /// <summary>
    /// An interactive SSH-2 shell.
    /// </summary>
    internal sealed class KKj : KIW
    {
        private byte[] shellPrompt = CtB.W; // The expected shell prompt string.

        /// <summary>
        /// Additional authentication handling: the expected shell user prompt string.
        /// </summary>
        private byte[] extraUserPrompt = CtB.W;

        /// <summary>
        /// Additional authentication handling: the shell user string.
        /// </summary>
        private byte[] extraUser = CtB.W;

        /// <summary>
        /// Additional authentication handling: the expected shell password prompt string.
        /// </summary>
        private byte[] extraPasswordPrompt = CtB.W;

        /// <summary>
        /// Additional authentication handling: the shell password string.
        /// </summary>
        private byte[] extraPassword = CtB.W;

        /// <summary>
        /// Additional authentication handling: the expected shell prompt regular expression string.
        /// </summary>
        private string shellPromptExpression = "";

        /// <summary>
        /// Collects received output for prompt matching. MXM appends with g and calls T(data) after
        /// the checks; MfZ calls T() on it before each line.
        /// </summary>
        private KWx outputBuffer = new KWx();

        /// <summary>
        /// The <code>KtK</code> instance.
        /// </summary>
        private KtK listener = null;

        /// <summary>
        /// The listener is kept only when the owner is a KtK. Otherwise it stays null and the
        /// callbacks drop their events.
        /// </summary>
        public KKj(object owner, object options)
        : base(owner, options)
        {
            if (owner is KtK)
            {
                listener = (KtK)owner;
            }

            Initialize();
        }

        /// <summary>
        /// Member initialization.
        /// </summary>
        private void Initialize()
        {
            shellPrompt = CtB.W;
            // Enables base.C, which MUR tests before requesting the pseudo-terminal, and replaces
            // the buffer so no earlier output is matched.
            base.

            C = true;
            I = "vt100";
            extraUserPrompt = CtB.W;
            extraUser = CtB.W;
            extraPasswordPrompt = CtB.W;
            extraPassword = CtB.W;
            shellPromptExpression = "";
            outputBuffer = new KWx();
        }

        /// <summary>
        /// A non-KtK owner leaves the current listener in place; only a KtK replaces it.
        /// </summary>
        public override void NY(object owner)
        {
            if (owner is KtK)
            {
                listener = (KtK)owner;
            }

            base.NY(owner);
        }

        public override void Zc()
        {
            listener = null;

            base.

            Zc();
        }

        /// <summary>
        /// Reinitialize member variables for reuse when the session is reconnected.
        /// </summary>
        public override void NN()
        {
            // Base state is reset first, then this class's prompt settings, so a reconnected
            // session starts with no prompt handling.
            base.NN();
            Initialize();
        }

	    /// <summary>
	    /// For each known name, when property.u() is true it returns the value as text; otherwise
	    /// it stores property.D() and returns "". Byte settings convert through KWe.FK and KWe.FG,
	    /// and unknown names go to the base class.
	    /// </summary>
	    protected internal override string NP(KWA property)
	    {
		    if (property.y("ShellPrompt"))
		    {
			    if (property.u())
			    {
				    return KWe.FK(shellPrompt);
			    }

			    shellPrompt = KWe.FG(property.D());
		    }
		    else
		    {
			    if (property.y("ShellPromptExpression"))
			    {
				    if (property.u())
				    {
					    return shellPromptExpression;
				    }

				    shellPromptExpression = property.D();
			    }
			    else
			    {
				    if (property.y("ExtraUserPrompt"))
				    {
					    if (property.u())
					    {
						    return KWe.FK(extraUserPrompt);
					    }

					    extraUserPrompt = KWe.FG(property.D());
				    }
				    else
				    {
					    if (property.y("ExtraUser"))
					    {
						    if (property.u())
						    {
							    return KWe.FK(extraUser);
						    }

						    extraUser = KWe.FG(property.D());
					    }
					    else
					    {
						    if (property.y("ExtraPasswordPrompt"))
						    {
							    if (property.u())
							    {
								    return KWe.FK(extraPasswordPrompt);
							    }

							    extraPasswordPrompt = KWe.FG(property.D());
						    }
						    else
						    {
							    if (property.y("ExtraPassword"))
							    {
								    if (property.u())
								    {
									    return KWe.FK(extraPassword);
								    }

								    extraPassword = KWe.FG(property.D());
							    }
							    else
							    {
								    // UpdateTerminalSize acts only when u() is true and base.C is
								    // set. With u() false, it falls through to the StripANSI check
								    // and then the base class.
								    if (property.y("UpdateTerminalSize") && property.u())
								    {
									    if (base.C)
									    {
										    D(o, base.e, b, this.W);
									    }
								    }
								    else
								    {
									    if (property.y("StripANSI"))
									    {
										    if (property.u())
										    {
											    return B() ? "True" : "False";
										    }

										    w(property.r());
									    }
									    else
									    {
										    return base.NP(property);
									    }
								    }
							    }
						    }
					    }
				    }
			    }
		    }

		    return "";
	    }

	    /// <summary>
	    /// Open the session channel, request a pseudo terminal when enabled, start the shell
	    /// and wait for the shell prompt when one is expected.
	    /// </summary>
	    protected internal override void MUR()
	    {
		    object lockObject = null;

		    bool lockTaken = false;

		    try
		    {
			    // Monitor.Enter with ref lockTaken lets the outer finally release efl only if it
			    // was acquired.
			    System.Threading.Monitor.Enter(lockObject = efl, ref lockTaken);

			    try
			    {
				    base.MUR();

				    o = Po("session");

				    if (base.C)
				    {
					    o(o, this.x(), base.e, b, this.W, KWe.FK(d));
				    }

				    T(o, "shell", (string)null);

				    // MXM sets jzb only when a prompt or expression is set, so only then does this
				    // wait run, calling Ni until the output matches.
				    if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
				    {
					    while (!jzb)
					    {
						    Ni();
					    }
				    }
			    }
			    finally
			    {
				    // NR runs even when base.MUR, the channel requests or the wait throw.
				    this.NR();
			    }
		    }
		    finally
		    {
			    if (lockTaken)
			    {
				    System.Threading.Monitor.Exit(lockObject);
			    }
		    }
	    }

	    /// <summary>
	    /// Send line as text data to stdin of remote process.
	    /// </summary>
	    /// <param name="line">
	    /// A <code>string</code> containing the command to be sent.
	    /// </param>
	    public override void MfZ(string line)
	    {
		    object lockObject = null;

		    bool lockTaken = false;

		    try
		    {
			    System.Threading.Monitor.Enter(lockObject = efl, ref lockTaken);

			    try
			    {
				    // A null or empty line sends nothing, though NR still runs.
				    if (line != null && line.Length > 0)
				    {
					    if (!this.Zt())
					    {
						    o(((KIj) this).D(), ((KIj) this).s());
					    }

					    outputBuffer.T();

					    this.D();
					
					    // The line ending from T() is appended once, compared ordinally: "ls"
					    // gains the ending, while a line already ending with it is sent as given.
					    if (!line.EndsWith(T(), System.StringComparison.Ordinal))
					    {
						    line += T();
					    }

					    // The final line is kept in base.j and sent as bytes over the channel o.
					    base.j = line;
					    o.jQ(KWe.FG(base.j));

					    if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
					    {
						    while (!jzb)
						    {
							    Ni();
						    }
					    }
				    }
			    }
			    finally
			    {
				    this.NR();
			    }
		    }
		    finally
		    {
			    if (lockTaken)
			    {
				    System.Threading.Monitor.Exit(lockObject);
			    }
		    }
	    }

        /// <summary>
        /// These callbacks forward status and data to the listener and do nothing without one.
        /// </summary>
        public override void bq(int status, string message)
        {
            if (listener != null)
            {
                listener.Ga(status, message);
            }
        }

        public override void bE(int status, string message)
        {
            if (listener != null)
            {
                listener.Gi(status, message);
            }
        }

        public override void P(int status, string message)
        {
            if (listener != null)
            {
                listener.GN(status, message);
            }
        }

        public override void MXc(byte[] data)
        {
            if (listener != null)
            {
                listener.MXO(data);
            }
        }

        /// <summary>
        /// Pass received data on and answer the extra user and password prompts;
        /// flag when the shell prompt has been received.
        /// </summary>
        public override void MXM(byte[] data)
        {
            // The listener gets the data before the prompt checks, whether or not any prompt is
            // configured.
            if (listener != null)
            {
                listener.MXG(data);
            }

            if (shellPrompt.Length > 0 || (shellPromptExpression != null && shellPromptExpression.Length > 0))
            {
                outputBuffer.g(data);

                // The extra user prompt is tested first, then the extra password prompt. A match
                // sends the answer with NO and leaves jzb unchanged; otherwise jzb becomes whether
                // the shell prompt or expression matches.
                if (EndsWithPrompt(outputBuffer.F(), extraUserPrompt))
                {
                    this.NO(WithLineEnding(extraUser));
                }
                else
                {
                    if (EndsWithPrompt(outputBuffer.F(), extraPasswordPrompt))
                    {
                        this.NO(WithLineEnding(extraPassword));
                    }
                    else
                    {
                        jzb = EndsWithPrompt(outputBuffer.F(), shellPrompt) || MatchesPromptExpression(outputBuffer.F(), shellPromptExpression);
                    }
                }

                outputBuffer.T(data);
            }
        }

        /// <summary>
        /// Appends the line ending from T() unless the text already ends with it, as MfZ does for
        /// commands.
        /// </summary>
        private byte[] WithLineEnding(byte[] value)
        {
            string text = KWe.FK(value);

            byte[] result;

            if (!text.EndsWith(T(), System.StringComparison.Ordinal))
            {
                text += T();
            }

            result = KWe.FG(text);

            return result;
        }

        /// <summary>
        /// An empty prompt never matches. For the retry, output of a dollar sign and three spaces
        /// (4 bytes) is trimmed to the 1 byte "$" and tested again.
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
                // We'll also try after "rtrim"ming the appended bytes.
                int length = output.Length;

                while (length > 0 && output[length - 1] == 32)
                {
                    length--;
                }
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

            // The expression is compiled anew with flag 2 on each call and tested against all
            // buffered output as text.
            KWY regex = new KWY(expression, 2);

            return regex.MbN(KWe.FK(output));
        }
    }
}
