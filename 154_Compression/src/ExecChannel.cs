/*
 * Runs a single remote command over a session channel. Open may first request a pseudo-terminal,
 * then sends an "exec" request with the command, clears the active flag and sets State to 0.
 * RunCommandLoop is a state machine: 0 assigns a channel id, 1 copies the standard input stream, 2
 * copies a named input file, and 3 sends EOF, waits for the remote close and resets to 0. In
 * blocking mode it runs to the end in one call; otherwise each call takes one step and rethrows
 * any stored error.
 */
using System;

#pragma warning disable 219
#pragma warning disable 162

namespace Compression {
	
	internal sealed class ExecChannel : SessionChannelBase {
		
		#region declarations

		FileByteStream stdInFile = null;

		#endregion

		#region constructors

		public ExecChannel(string name) : base(name) {
			// An exec channel starts with wantReply false, so Open skips the pty request unless a
			// caller turns it on.
			SetWantReply(false);
		}

		#endregion

		#region methods

		public override void Reset() {
			// Set before base.Reset, which leaves wantReply untouched, so each reset returns it to
			// false.
			SetWantReply(false);
			base.Reset();
		}

		public override void Open(SshSession session) {
			base.Open(session);
			if (GetWantReply()) {
				session.RequestPty(this, GetTerminalType(), GetTerminalWidth(), GetTerminalHeight(), GetRequestPty(), ArrayUtilities.BytesToString(GetTerminalModes()));
			}
			session.SendChannelRequest(this, "exec", GetCommand());
			// Cleared so FinishCommand waits for the close that follows this command, not an
			// earlier one.
			SetActive(false);
			base.State = 0;
		}

		public override void CopyFrom(ScpSessionBase other) {
			base.CopyFrom(other);
		}

		public override void Process() {
			// Open leaves State at 0, so this call does nothing until State has moved past 0.
			if (Blocking && base.State != 0) {
				RunCommandLoop();
			}
		}

		public string RunCommandLoop() {
			int read;
			byte[] buffer;
			string result;
			do {
				try {
					// A stored error from an earlier step is rethrown so the catch below routes it
					// to state 3.
					if (base.State != 0 && LastError != null) {
						throw LastError;
					}
					switch (base.State) {
						case 0: {
								LastError = null;
								if (this.Blocking) {
									this.ChannelId = Session.NextUniqueId();
								}
								base.State = 1;
								break;
							}
						case 1: {
								if (standardInput != null) {
									try {
										read = 0;
										buffer = new byte[16384];
										// Reads at most 16 KB; after writing a chunk, the break
										// keeps State at 1 so the next pass reads again, and only
										// a read of 0 moves on.
										if ((read = standardInput.Read(buffer, 0, buffer.Length)) > 0) {
											WriteData(buffer, 0, read);
											break;
										}
									}
									catch (System.IO.IOException inputError) {
										throw new PgpException(305, "Could not send std in to executing command: " + PgpException.FormatMessage((Exception) inputError));
									}
								}
								if (!ArrayUtilities.IsNullOrEmpty(GetStdInFileName())) {
									try {
										stdInFile = new FileByteStream(GetStdInFileName());
										Session.logInfo("[StdInFile] Start sending \"" + this.stdInFileName + "\".");
										bytesSent = 0L;
									}
									catch (Exception openError) {
										throw new PgpException(305, "An I/O exception has occurred: " + PgpException.FormatMessage(openError));
									}
								}
								base.State = 2;
								// Goes straight to sending the file in the same pass instead of
								// waiting for another loop.
								goto case 2;
							}
						case 2: {
								if (stdInFile != null) {
									try {
										read = 0;
										buffer = new byte[16384];
										if ((read = stdInFile.Read(buffer, 0, buffer.Length)) > 0) {
											WriteData(buffer, 0, read);
											bytesSent += read;
											Session.logInfo("[StdInFile] " + bytesSent + " bytes sent for \"" + this.stdInFileName + "\".");
											break;
										}
										Session.logInfo("[StdInFile] Finish sending \"" + this.stdInFileName + "\".");
									}
									catch (System.IO.IOException readError) {
										throw new PgpException(305, "An I/O exception has occurred: " + PgpException.FormatMessage((Exception) readError));
									}
									try {
										stdInFile.Close();
									}
									catch (Exception) {
									}
									stdInFile = null;
								}
								// Cleared so a later run doesn't send the same file again.
								stdInFileName = "";
								base.State = 3;
								break;
							}
					}
				}
				catch (Exception error) {
					try {
						// stdInFile may be null here; the empty catch absorbs whatever Close
						// throws.
						stdInFile.Close();
					}
					catch (Exception) {
					}
					stdInFile = null;
					if (error is PgpException) {
						LastError = (PgpException) error;
					}
					else {
						LastError = new PgpException(error);
					}
					Session.ReportLog(ChannelId, LastError.GetCode(), LastError.GetMessage());
					base.State = 3;
				}
				if (base.State == 3) {
					SendEof();
					// Waits for the remote close only while the owner reports open channels.
					if (GetOwner() != null && GetOwner().GetOpenChannelCount() > 0) {
						FinishCommand();
					}
					base.State = 0;
					break;
				}
			} while (this.Blocking);
			// Blocking callers get errors through CompleteChannel in OnClose; non-blocking callers
			// get them thrown here.
			if (!this.Blocking && LastError != null) {
				throw LastError;
			}
			result = ChannelId;
			return result;
		}

		public void FinishCommand() {
			// Each pass handles incoming messages; OnClose sets the active flag, which ends the
			// wait, and a lost connection throws code 1001 instead.
			while (!IsActive()) {
				Session.ProcessIncoming();
				if (IsActive()) {
					break;
				}
				if (!Session.IsConnected()) {
					throw new PgpException(1001, "Command execution failed: server disconnected before the process exited.");
				}
			}
			try {
				CloseChannel();
			}
			catch (PgpException error) {
				Session.ReportLog(ChannelId, error.GetCode(), error.GetMessage());
			}
		}

		public override void OnClose() {
			SetActive(true);
			if (this.Blocking) {
				// Code 0 and an empty message mean no error was stored.
				int code = (LastError != null ? LastError.GetCode() : 0);
				string message = (LastError != null ? LastError.GetMessage() : "");
				Session.CompleteChannel(ChannelId, code, message, GetExitCode());
			}
			EdiHashLookup.Clear(PendingRequests);
			Release();
		}

		#endregion
	}
}
