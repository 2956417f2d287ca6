/*
 * Runs a remote command on a session channel. Execute sends a pty request through session.Yo only
 * when one is enabled, then sends an "exec" request with the command, and sets the state counter G
 * to 0. GetStripAnsi hides the base flag getter with a state machine: state 0 fetches B, state 1
 * sends stdin from the window stream, state 2 sends stdin from a file, and state 3 finishes and
 * waits for exit. When n is false one call runs to state 3; when n is true each call does one
 * pass, and Process advances only once G has left 0. OnClose marks the channel finished, reports
 * through M.P and pulses lcg.
 */
using System;

namespace ConnectionProperties
{
	sealed class ExecChannel : SessionChannelBase
	{
		private FileByteSource pipe = null;

		public ExecChannel(System.String methodName) : base(methodName)
		{
			// Pty is off by default here, although the base field starts as true.
			SetPtyRequested(false);
		}

		public override void Reset()
		{
			// The base Reset leaves ptyRequested untouched, so it is turned off again here.
			SetPtyRequested(false);
			base.Reset();
		}

		public override void Execute(ChannelSession session)
		{
			base.Execute(session);

			if (GetPtyRequested())
			{
				// base.GetStripAnsi is required here, because an unqualified call would run this
				// class's stdin state machine instead of reading the flag.
				session.Yo(this, GetTerminalType(), GetTerminalWidth(), GetTerminalHeight(), base.GetStripAnsi(), StringUtil.nR(GetPayload()));
			}

			session.w(this, "exec", GetCommand());

			// init
			SetFinished(false);
			G = 0;
		}

		public override void CopyFrom(ChannelBase2 fromObject)
		{
			base.CopyFrom(fromObject);
		}

		public override void Process()
		{
			if (n && G != 0)
			{
				GetStripAnsi();
			}
		}

		public new System.String GetStripAnsi()
		{
			System.Int32 Read;
			byte [] Buffer;
			bool sent;

			do
			{
				try
				{
					// An error stored by an earlier step is rethrown, so the catch below closes
					// the file and ends in state 3.
					if (G != 0 && lch != null)
					{
						throw lch;
					}

					if (G == 0)
					{
						lch = null;
						if (n)
						{
							B = M.YGd();
						}
						G = 1;
					}
					else if (G == 1 || G == 2)
					{
						sent = false;

						if (G == 1)
						{
							// send standard input from the stream
							if (window != null)
							{
								try
								{
									Read = 0;
									Buffer = new byte[16384];
									if ((Read = window.pm(Buffer, 0, Buffer.Length)) > 0)
									{
										a(Buffer, 0, Read);
										sent = true;
									}
								}
								catch (System.IO.IOException y)
								{
									throw new PgpException(305,
										"Could not send std in to " +
										"executing command: " + PgpException.c(y));
								}
							}

							// Once the stream yields nothing, the stdin file is opened if a path
							// is set. State moves to 2 either way, so the stream is not read again
							// in this run.
							if (!sent)
							{
								if (!StringUtil.qR(GetStdInPath()))
								{
									try
									{
										pipe = new FileByteSource(GetStdInPath());
										M.LogInfo("[StdInFile] Start sending \"" + stdInPath + "\".");
										bytesSent = 0L;
									}
									catch (System.Exception z)
									{
										throw new PgpException(305,
											"An I/O exception has occurred: " + PgpException.c(z));
									}
								}
								G = 2;
							}
						}

						if (!sent)
						{
							// send standard input from the file
							if (pipe != null)
							{
								try
								{
									Read = 0;
									Buffer = new byte[16384];
									if ((Read = pipe.pm(Buffer, 0, Buffer.Length)) > 0)
									{
										a(Buffer, 0, Read);
										bytesSent += Read;
										M.LogInfo("[StdInFile] " + bytesSent + " bytes sent for \"" + stdInPath + "\".");
										sent = true;
									}
									else
									{
										M.LogInfo("[StdInFile] Finish sending \"" + stdInPath + "\".");
									}
								}
								catch (System.IO.IOException A)
								{
									throw new PgpException(305,
										"An I/O exception has occurred: " + PgpException.c(A));
								}

								// At end of file, close errors are ignored and the pipe is
								// cleared, which leads to state 3 below.
								if (!sent)
								{
									try
									{
										pipe.Yml();
									}
									catch (System.Exception)
									{
									}
									pipe = null;
								}
							}

							if (!sent)
							{
								stdInPath = "";
								G = 3;
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					// Any failure closes the file and wraps a non-PgpException. It then reports
					// the code and text through M.g and jumps to state 3.
					if (pipe != null)
					{
						try
						{
							pipe.Yml();
						}
						catch (System.Exception)
						{
						}
					}
					pipe = null;

					if (ex is PgpException)
					{
						lch = (PgpException) ex;
					}
					else
					{
						lch = new PgpException(ex);
					}
					M.g(B, lch.w(), lch.N());
					G = 3;
				}

				if (G == 3)
				{
					RE();
					// Waits for the remote exit only when RG() is set and its Jp() value is
					// positive.
					if (RG() != null && RG().Jp() > 0)
					{
						WaitForExit();
					}
					G = 0;
					break;
				}
			} while (!n);

			// With n false, a stored error reaches the caller; with n true it has only been
			// reported.
			if (!n && lch != null)
			{
				throw lch;
			}
			return B;
		}

		/// <summary>
		/// Pumps M.Jh until OnClose marks the channel finished, and throws code 1001 if M.BY()
		/// turns false first. An error from the final RL call is reported through M.g, not thrown.
		/// </summary>
		public void WaitForExit()
		{
			while (!IsFinished())
			{
				M.Jh();
				if (IsFinished())
				{
					break;
				}
				if (!M.BY())
				{
					throw new PgpException(1001, "Command execution failed: server disconnected before the process exited.");
				}
			}

			try
			{
				RL();
			}
			catch (PgpException C)
			{
				M.g(B, C.w(), C.N());
			}
		}

		public override void OnClose()
		{
			// Finished is set first so that WaitForExit's loop can stop. Threads waiting on lcg
			// are then woken.
			SetFinished(true);
			int errorCode;
			System.String errorText;
			if (n)
			{
				errorCode = lch != null ? lch.w() : 0;
				errorText = lch != null ? lch.N() : "";
				M.P(B, errorCode, errorText, GetExitStatus());
			}
			SystemUtil.PulseAll(lcg);
			s();
		}
	}
}
