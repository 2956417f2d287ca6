/*
 * Runs a command on an exec channel and feeds it standard input, first from stdInStream and then
 * from the file at stdInPath, through a state machine kept in X: 0 prepares, 1 sends stream
 * chunks, 2 sends file chunks and 3 wraps up. ProcessStdIn takes one step per call while G is true
 * and runs to the end while G is false. Errors are stored in kbg and passed to kbe.x.
 */
using System;
using System.IO;

namespace NetSuiteConnector
{
	internal sealed class ExecChannel : SessionChannelBase
	{
		private FileByteReader stdInReader;


		public ExecChannel(string c) : base(c)
		{
			SetPtyEnabled(false);

			stdInReader = null;
		}

		public override void Reset()
		{
			// SessionChannelBase.Reset does not touch the pty flag, so it is cleared here to keep
			// a reused exec channel without a terminal.
			SetPtyEnabled(false);
 
			base.Reset();

			return;
		}


		public override void SendExecRequest(ChannelSession c)
		{
			base.SendExecRequest(c);

			bool e = !IsPtyEnabled();

			if (!e)
			{
				c.s(this, GetTerminalType(), GetTerminalWidth(), GetTerminalHeight(), IsAnsiStripped(), EdiText.ey(GetTerminalModes()));
			}

			c.V(this, "exec", GetCommand());

			// Lowers the finished flag and returns the input state machine to step 0 for the new
			// command.
			SetFinished(false);
			X = 0;

			return;
		}

		public override void CopyFrom(ChannelBase c)
		{
			base.CopyFrom(c);

			return;
		}

		public override void Execute()
		{
			bool c;


			c = !G || X == 0;

			if (!c)
			{
				ProcessStdIn();
			}

			return;
		}

		public string ProcessStdIn()
		{
			int c;
			byte[] e;

			Exception n;
			string ab;

			bool ac;


			for (;;)
			{
				try
				{
					// An error kept in kbg from an earlier pass is rethrown here, so the catch
					// below closes the reader and moves to step 3.
					ac = X == 0 || kbg == null;

					if (!ac)
					{
						throw kbg;
					}

					switch (X)
					{
					case 0:
					{
						kbg = null;

						ac = !G;

						if (!ac)
						{
							kbd = kbe.kjU();
						}

						X = 1;
						
						break;
					}
					case 1:
					{
						ac = stdInStream == null;

						if (!ac)
						{
							try
							{
								c = 0;

								e = new byte[16384];

								// A positive read is sent through f and keeps X at 1 for another
								// read; a read of zero or less moves on to the file.
								ac = (c = stdInStream.mY(e, 0, e.Length)) <= 0;

								if (!ac)
								{
									f(e, 0, c);

									break;
								}
							}
							catch (IOException j)
							{
								throw new EdiException(305, "Could not send std in to executing command: " + EdiException.O(j));
							}
						}

						ac = EdiText.eU(GetStdInPath());

						if (!ac)
						{
							try
							{
								stdInReader = new FileByteReader(GetStdInPath());

								kbe.rc("[StdInFile] Start sending \"" + stdInPath + "\".");

								bytesSent = 0;
							}
							catch (Exception al)
							{
								n = al;

								throw new EdiException(305, "An I/O exception has occurred: " + EdiException.O(n));
							}
						}

						X = 2;

						// Falls straight into step 2 so the first file chunk goes out in this same
						// pass.
						goto case 2;
					}
					case 2:
					{
						ac = stdInReader == null;

						if (!ac)
						{
							try
							{
								c = 0;

								e = new byte[16384];

								ac = (c = stdInReader.mY(e, 0, e.Length)) <= 0;

								if (!ac)
								{
									// A 40000-byte file goes out as 16384, 16384 and 7232 bytes
									// over three passes, with bytesSent growing each time.
									f(e, 0, c);

									bytesSent += c;

									kbe.rc("[StdInFile] " + bytesSent + " bytes sent for \"" + stdInPath + "\".");

									break;
								}
								else
								{
									kbe.rc("[StdInFile] Finish sending \"" + stdInPath + "\".");
								}
							}
							catch (IOException z)
							{
								throw new EdiException(305, "An I/O exception has occurred: " + EdiException.O(z));
							}

							try
							{
								stdInReader.kYS();
							}
							catch (Exception ap)
							{
								n = ap;
							}

							stdInReader = null;
						}

						// stdInPath is emptied so the next run does not send the file again.
						stdInPath = "";

						X = 3;

						break;
					}
					}
				}
				catch (Exception aq)
				{
					n = aq;

					try
					{
						stdInReader.kYS();
					}
					catch (Exception)
					{

					}

					stdInReader = null;


					ac = !(n is EdiException);

					if (!ac)
					{
						kbg = (EdiException)n;
					}
					else
					{
						kbg = new EdiException(n);
					}

					kbe.x(kbd, kbg.J(), kbg.V());

					X = 3;
				}

				ac = !(X == 3);

				if (!ac)
				{
					// Step 3 calls yh() and, when ya() reports an Xn() above zero, waits in
					// IsFinished before going back to step 0.
					yh();

					ac = ya() == null || !(ya().Xn() > 0);

					if (!ac)
					{
						IsFinished();
					}

					X = 0;

					break;
				}

				ac = !G;

				if (!ac)
				{
					break;
				}
			}

			// With G false a kept error is thrown to the caller; with G true it stays in kbg for
			// OnClose to report.
			ac = G || kbg == null;

			if (!ac)
			{
				throw kbg;
			}

			ab = kbd;

			return ab;
		}

		/// <summary>
		/// Calls kbe.XX() until the base finished flag is set, throwing error 1001 if kbe.Bt()
		/// turns false first; errors from yI() go to kbe.x instead of being thrown.
		/// </summary>
		public void IsFinished()
		{
			while (!base.IsFinished())
			{
				kbe.XX();

				bool e = !base.IsFinished();

				if (!e)
				{
					break;
				}

				e = kbe.Bt();

				if (!e)
				{
					throw new EdiException(1001, "Command execution failed: server disconnected before the process exited.");
				}
			}

			try
			{
				yI();
			}
			catch (EdiException c)
			{
				kbe.x(kbd, c.J(), c.V());
			}

			return;
		}
	
		public override void OnClose()
		{
			SetFinished(true);

			int c;

			string e;

			bool j;


			j = !G;

			if (!j)
			{
				c = (kbg != null) ? kbg.J() : 0;
				e = (kbg != null) ? kbg.V() : "";

				kbe.w(kbd, c, e, this.GetExitStatus());
			}

			DictionaryHelper.d(kbf);

			base.C();

			return;
		}
	}
}
