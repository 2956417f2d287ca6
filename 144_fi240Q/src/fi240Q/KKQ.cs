/*
 * Runs one remote command over a session channel and feeds it standard input. MXq may request a
 * pseudo-terminal, sends the "exec" request and resets K to 0. B then moves K from 0 (start)
 * through 1 (copy the kia stream) and 2 (copy the file named by Y) to 3 (finish). It does this in
 * one blocking call when w is false, or one step per MfM call when w is set. MfJ sets the base
 * flag and, with w set, reports the result and exit status.
 */
using System;
using System.IO;
using System.Timers;

namespace fi240Q
{
    /// <summary>
    /// An SSH-2 command execution channel.
    /// </summary>
    internal sealed class KKQ : KKW
    {
	    /// <summary>
	    /// The stdin file being sent.
	    /// </summary>
	    private KUx stdinFile = null;

	    public KKQ(string name)
		    : base(name)
	    {
		    // Exec channels start without a pseudo-terminal request: C(false) clears the flag that
		    // MXq reads through j().
		    C(false);
	    }

	    /// <summary>
	    /// Release resources that can be released before the session is disconnected.
	    /// </summary>
	    public override void Mfc()
	    {
		    C(false);
		    base.

		    Mfc();
	    }

	    public override void MXq(KKP channelSession)
	    {
		    base.

		    MXq(channelSession);

		    if (this.j())
		    {
			    // Request that a pseudo-terminal (tty) be allocated for this session on the server.
			    channelSession.o((KIe) this, this.Q(), A(), e(), this.s(), KWe.FK(L()));
		    }

		    // h() already carries the suffix that o appended. I(false) and K = 0 below leave the
		    // flag cleared and B ready to start.
		    channelSession.T((KIe) this, "exec", this.h());
		    I(false);
		    K = 0;
	    }

	    public override void Mcd(KIs other)
	    {
		    base.

		    Mcd(other);
	    }

	    public override void MfM()
	    {
		    // Only advances B when w is set and a run is in progress, one step per call.
		    if (w && K != 0)
		    {
			    B();
		    }
	    }

	    public string B()
	    {
		    int count;
		    byte[] buffer;

		    do
		    {
			    try
			    {
				    // Throw any exception thrown on the channel.
				    if (K != 0 && kcb != null)
				    {
					    throw kcb;
				    }

				    switch (K)
				    {
				    case 0: // Initial state
					    kcb = null;

					    if (w)
					    {
						    g = ((KIs) this).Y.MUZ();
					    }

					    K = 1;
					    break;

				    case 1:
				    case 2:
					    if (K == 1)
					    {
						    // State 1 sends kia in chunks of up to 16384 bytes, one per pass, and
						    // the break keeps K at 1. A 40000-byte stream takes passes of 16384,
						    // 16384 and 7232 bytes, and the fourth read returns 0 and moves on.
						    if (kia != null)
						    {
							    try
							    {
								    count = 0;
								    buffer = new byte[16384];

								    if ((count = kia.Et(buffer, 0, buffer.Length)) > 0)
								    {
									    B(buffer, 0, count);
									    break;
								    }
							    }
							    catch (IOException ex)
							    {
								    throw new IUF(305, "Could not send std in to executing command: " + IUF.n(ex));
							    }
						    }

						    // The stdin file is opened only after the stream is exhausted or
						    // absent, and only when KWe.Fe does not flag the path. D restarts at
						    // 0.
						    if (!KWe.Fe(I()))
						    {
							    try
							    {
								    stdinFile = new KUx(I());
								    ((KIs) this).Y.LG("[StdInFile] Start sending \"" + this.Y + "\".");
								    D = 0;
							    }
							    catch (Exception ex)
							    {
								    throw new IUF(305, "An I/O exception has occurred: " + IUF.n(ex));
							    }
						    }

						    K = 2;
					    }

					    // Send the stdin file.
					    if (stdinFile != null)
					    {
						    try
						    {
							    count = 0;
							    buffer = new byte[16384];

							    // D is a running total: after chunks of 16384 and 1000 bytes, the
							    // log reports 17384.
							    if ((count = stdinFile.Et(buffer, 0, buffer.Length)) > 0)
							    {
								    B(buffer, 0, count);
								    D += count;
								    ((KIs) this).Y.LG("[StdInFile] " + D + " bytes sent for \"" + this.Y + "\".");
								    break;
							    }

							    ((KIs) this).Y.LG("[StdInFile] Finish sending \"" + this.Y + "\".");
						    }
						    catch (IOException ex)
						    {
							    throw new IUF(305, "An I/O exception has occurred: " + IUF.n(ex));
						    }
						    try
						    {
							    stdinFile.MJR();
						    } catch (Exception) {
						    }
						    stdinFile = null;
					    }

					    this.Y = "";
					    K = 3;
					    break;

				    case 3: // Some error occurred, or done- waiting for other output stream data to complete.
					    break;
				    }
			    }
			    catch (Exception ex)
			    {
					try {
						stdinFile.MJR();
					} catch (Exception) {
					}
					stdinFile = null;

				    // Non-IUF exceptions are wrapped so kcb can be reported and rethrown as an
				    // IUF.
				    if (ex is IUF)
				    {
					    kcb = (IUF) ex;
				    }
				    else
				    {
					    kcb = new IUF(ex);
				    }

				    ((KIs) this).Y.L(g, kcb.e(), kcb.j());
				    K = 3;
			    }

			    if (K == 3)
			    {
				    bL();

				    // Waits for the command through F only when bm() reports a positive NO(). K
				    // returns to 0 for the next run.
				    if (bm() != null && bm().NO() > 0)
				    {
					    F();
				    }

				    K = 0;
				    break;
			    }
		    }
		    while (!w);

		    // In blocking mode a stored error reaches the caller; with w set it was only reported.
		    if (!w && kcb != null)
		    {
			    throw kcb;
		    }

		    return g;
	    }

        /// <summary>
        /// Wait until the command has finished.
        /// </summary>
        public void F()
        {
		    // B() reads the flag that MfJ sets with I(true), so this loop calls Ni until MfJ has
		    // run. It fails with code 1001 once Zt() is false.
		    while (!base.B())
		    {
			    ((KIs) this).Y.Ni();

			    if (base.B())
			    {
				    break;
			    }

			    if (!((KIs) this).Y.Zt())
			    {
				    throw new IUF(1001, "Command execution failed: server disconnected before the process exited.");
			    }
		    }

		    try
		    {
			    bw();
		    }
		    catch (IUF ex)
		    {
			    ((KIs) this).Y.L(g, ex.e(), ex.j());
		    }
        }

        /// <summary>
        /// Send the exit status information to the session.
        /// </summary>
        public override void MfJ()
        {
		    I(true);

		    if (w)
		    {
			    // With no stored error, the session is told code 0 and an empty message along with
			    // the exit status.
			    int code = kcb != null ? kcb.e() : 0;
			    string message = kcb != null ? kcb.j() : "";
			    ((KIs) this).Y.n(g, code, message, base.F());
		    }

		    KWN.L(((KIs) this).Q);
		    ((KIs) this).C();
	    }
    }
}
