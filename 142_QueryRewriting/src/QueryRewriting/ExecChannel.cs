/*
 * Runs one remote command on a channel. StartChannel may send a terminal request and then sends an
 * exec request, and WaitForResult drives a state machine held in ktb. State 0 prepares the run,
 * state 1 sends 16384-byte chunks from stdIn, state 2 sends chunks from a file opened from
 * GetStdInFile(), and state 3 finishes the run and resets to 0. When S is false, WaitForResult
 * loops until state 3 completes; when S is true, each call advances one step, and ProcessPending
 * makes such calls while a run is under way. Errors are kept in d, reported through D.L, and end
 * the run in state 3.
 */
using System;
using System.IO;
namespace QueryRewriting
{
	internal sealed class ExecChannel : TerminalChannelBase
	{
		private StdInFileReader stdInReader = null;

		/// <summary>
		/// Terminal requests start off here, so StartChannel sends one only after
		/// SetWantReply(true) or a CopyFrom from a channel that wants one.
		/// </summary>
		public ExecChannel(string name) : base(name)
		{
			base.SetWantReply(false);
		}

		public override void ResetChannel()
		{
			// The base ResetChannel leaves wantReply alone, so it is cleared here before the
			// shared reset.
			base.SetWantReply(false);
			base.ResetChannel();
		}

		public override void StartChannel(ClientSession session)
		{
			base.StartChannel(session);
			bool flag = this.GetWantReply();
			if (flag)
			{
				session.X(this, this.GetTerminalType(), this.GetTerminalWidth(), this.GetTerminalHeight(), this.GetModesSent(), StringHelper2.ic(this.GetTerminalModes()));
			}
			// The command goes out as SetCommand stored it, with the line ending already appended.
			session.Q(this, "exec", this.GetCommand());
			// Clearing closed and the state lets the first WaitForResult call begin at state 0.
			base.SetClosed(false);
			base.ktb = 0;
		}

		public override void CopyFrom(ChannelBase2 source)
		{
			base.CopyFrom(source);
		}

		public override void ProcessPending()
		{
			// Only a run already past state 0 is advanced, so an idle channel does nothing when
			// polled.
			bool flag = this.S && base.ktb != 0;
			if (flag)
			{
				this.WaitForResult();
			}
		}

		public string WaitForResult()
		{
			int count;
			byte[] buffer;
			Exception error;
			string result;
			bool flag;
			bool sent;
			do
			{
				try
				{
					// A recorded error is rethrown into the handler below, which reports it and
					// moves the run to state 3.
					flag = (base.ktb != 0 && this.d != null);
					if (flag)
					{
						throw this.d;
					}
					switch (base.ktb)
					{
					// Clears the previous error and, when S is true, takes a new r from D.ECH();
					// this r is returned at the end and used in every report for the run.
					case 0:
						this.d = null;
						flag = this.S;
						if (flag)
						{
							this.r = this.D.ECH();
						}
						base.ktb = 1;
						break;
					case 1:
					case 2:
						sent = false;
						// State 1 tries the stdIn stream first, and only a step that sends nothing
						// from it moves on to the file stage.
						if (base.ktb == 1)
						{
							flag = (this.stdIn != null);
							if (flag)
							{
								try
								{
									count = 0;
									buffer = new byte[16384];
									// A read of zero or fewer bytes counts as nothing sent, which
									// leads to the file stage below.
									flag = ((count = this.stdIn.oE(buffer, 0, buffer.Length)) > 0);
									if (flag)
									{
										base.i(buffer, 0, count);
										sent = true;
									}
								}
								catch (IOException ex)
								{
									throw new InteropException(305, "Could not send std in to executing command: " + InteropException.GetFullMessage(ex));
								}
							}
							if (!sent)
							{
								flag = !StringHelper2.LL(this.GetStdInFile());
								if (flag)
								{
									try
									{
										this.stdInReader = new StdInFileReader(this.GetStdInFile());
										this.D.mG("[StdInFile] Start sending \"" + this.stdInFile + "\".");
										this.bytesSent = 0L;
									}
									catch (Exception ex2)
									{
										error = ex2;
										throw new InteropException(305, "An I/O exception has occurred: " + InteropException.GetFullMessage(error));
									}
								}
								// State 2 is set whether or not a file was opened. The same pass
								// then reads the file's first chunk, or goes straight to state 3
								// when no reader exists.
								base.ktb = 2;
							}
						}
						if (!sent)
						{
							flag = (this.stdInReader != null);
							if (flag)
							{
								try
								{
									count = 0;
									buffer = new byte[16384];
									flag = ((count = this.stdInReader.oE(buffer, 0, buffer.Length)) > 0);
									if (flag)
									{
										base.i(buffer, 0, count);
										this.bytesSent += (long)count;
										this.D.mG(string.Concat(new object[]
										{
											"[StdInFile] ",
											this.bytesSent,
											" bytes sent for \"",
											this.stdInFile,
											"\"."
										}));
										sent = true;
									}
									else
									{
										this.D.mG("[StdInFile] Finish sending \"" + this.stdInFile + "\".");
									}
								}
								catch (IOException ex3)
								{
									throw new InteropException(305, "An I/O exception has occurred: " + InteropException.GetFullMessage(ex3));
								}
								// At end of file the reader is closed. A failure while closing is
								// kept in error but not rethrown.
								if (!sent)
								{
									try
									{
										this.stdInReader.Eux();
									}
									catch (Exception ex4)
									{
										error = ex4;
									}
									this.stdInReader = null;
								}
							}
							if (!sent)
							{
								// The stdin file name is cleared when input is finished, so it has
								// to be set again before another run.
								this.stdInFile = "";
								base.ktb = 3;
							}
						}
						break;
					}
				}
				catch (Exception ex5)
				{
					// Any failure closes the reader and wraps any error that is not an
					// InteropException. It then reports the error with r and ends the run in state
					// 3.
					error = ex5;
					try
					{
						this.stdInReader.Eux();
					}
					catch (Exception)
					{
					}
					this.stdInReader = null;
					flag = !(error is InteropException);
					if (flag)
					{
						this.d = new InteropException(error);
					}
					else
					{
						this.d = (InteropException)error;
					}
					this.D.L(this.r, this.d.ErrorCode(), this.d.GetMessageText());
					base.ktb = 3;
				}
				// State 3 calls ErJ and blocks in WaitForExit when Erz() has a positive HG(). It
				// then resets to 0 so the next call starts a new run, and the break leaves the
				// loop even when S is false.
				flag = (base.ktb == 3);
				if (flag)
				{
					this.ErJ();
					flag = (this.Erz() != null && this.Erz().HG() > 0);
					if (flag)
					{
						this.WaitForExit();
					}
					base.ktb = 0;
					break;
				}
			}
			while (!this.S);
			// Errors reach the caller only when S is false. When S is true they stay in d and r is
			// returned.
			flag = (this.S || this.d == null);
			if (!flag)
			{
				throw this.d;
			}
			result = this.r;
			return result;
		}

		/// <summary>
		/// Pumps D.HI() until OnClosed sets the closed flag, and throws error 1001 if D.Ys() turns
		/// false first. A failure from ErY afterwards is reported through D.L, not thrown.
		/// </summary>
		public void WaitForExit()
		{
			while (!this.IsChannelClosed())
			{
				this.D.HI();
				bool flag = this.IsChannelClosed();
				if (flag)
				{
					break;
				}
				flag = !this.D.Ys();
				if (flag)
				{
					throw new InteropException(1001, "Command execution failed: server disconnected before the process exited.");
				}
			}
			try
			{
				this.ErY();
			}
			catch (InteropException ex)
			{
				this.D.L(this.r, ex.ErrorCode(), ex.GetMessageText());
			}
		}

		public override void OnClosed()
		{
			base.SetClosed(true);
			int errorCode;
			string errorMessage;
			// When S is true, the final report carries the recorded error code and message, or 0
			// and an empty message, with the exit status taken from an exit-status request.
			bool flag = this.S;
			if (flag)
			{
				errorCode = ((this.d != null) ? this.d.ErrorCode() : 0);
				errorMessage = ((this.d != null) ? this.d.GetMessageText() : "");
				this.D.L(this.r, errorCode, errorMessage, this.GetExitStatus());
			}
			global::ArrayHelper.L(this.t);
			this.g();
		}
	}
}
