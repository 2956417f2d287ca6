/*
 * Drives an interactive remote shell on a session channel and recognizes when the shell is ready
 * for more input. Open may request a pty, then sends "shell" and, if a shell prompt or prompt
 * expression is configured, pumps incoming messages until the prompt is seen. GetTerminalHeight
 * writes the pending command and waits for the prompt again. Output passes through the optional
 * filter into outputBuffer, where user and password prompts are answered with the configured bytes
 * plus newline and a shell prompt sets the active flag. Several members hide base getters with
 * new, so code that needs the inherited values calls them through base.
 */
using System;

#pragma warning disable 219
#pragma warning disable 162

namespace Compression {
	
	internal sealed class ShellChannel : SessionChannelBase {
		
		#region declarations

		byte[] extraUserPrompt = DefaultBytes.Empty;
		byte[] extraUser = DefaultBytes.Empty;
		byte[] extraPasswordPrompt = DefaultBytes.Empty;
		byte[] extraPassword = DefaultBytes.Empty;
		byte[] shellPrompt = DefaultBytes.Empty;
		string promptExpression = "";
		ResultBuffer outputBuffer = new ResultBuffer();
		OutputFilter outputFilter = null;

		#endregion

		#region constructors

		public ShellChannel(string name) : base(name) {
			
		}

		#endregion

		#region methods

		public void SetPromptBytes(byte[] value) {
			// Sets the prompt that OnDataReceived answers with the bytes from SetExtraPromptBytes.
			extraUserPrompt = value;
		}

		public void SetExtraPromptBytes(byte[] value) {
			extraUser = value;
		}

		public void SetExtraPasswordPromptBytes(byte[] value) {
			extraPasswordPrompt = value;
		}

		public void SetExtraPasswordBytes(byte[] value) {
			extraPassword = value;
		}

		public void SetCurrentPromptBytes(byte[] value) {
			shellPrompt = value;
		}

		public void SetPromptExpression(string value) {
			promptExpression = value;
		}

		/// <summary>
		/// Hides the base flag getter and returns the bytes from SetPromptBytes; the active flag
		/// itself is read with base.IsActive().
		/// </summary>
		public new byte[] IsActive() {
			return extraUserPrompt;
		}

		public new byte[] GetExitCode() {
			return extraUser;
		}

		public new byte[] GetCommand() {
			return extraPasswordPrompt;
		}

		public new byte[] GetNewline() {
			return extraPassword;
		}

		public new byte[] GetStdInFileName() {
			return shellPrompt;
		}

		/// <summary>
		/// Hides the base bool getter; base.GetWantReply() still returns the flag Open uses.
		/// </summary>
		public new string GetWantReply() {
			return promptExpression;
		}

		/// <summary>
		/// Returns the output buffer, which Open clears after login.
		/// </summary>
		public new ResultBuffer GetTerminalType() {
			return outputBuffer;
		}

		public void SetOutputFilter(OutputFilter value) {
			outputFilter = value;
		}

		public new OutputFilter GetTerminalWidth() {
			return outputFilter;
		}

		public override void Reset() {
			// A shell channel resets wantReply to true, so Open requests a pty by default; the
			// output filter is kept.
			SetWantReply(true);
			SetTerminalType("vt100");
			SetTerminalWidth(80);
			SetTerminalHeight(24);
			SetRequestPty(false);
			SetTerminalModes(DefaultBytes.Empty);
			extraUserPrompt = DefaultBytes.Empty;
			extraUser = DefaultBytes.Empty;
			extraPasswordPrompt = DefaultBytes.Empty;
			extraPassword = DefaultBytes.Empty;
			shellPrompt = DefaultBytes.Empty;
			promptExpression = "";
			outputBuffer.Clear();
			base.Reset();
		}

		public override void Open(SshSession session) {
			base.Open(session);
			if (base.GetWantReply()) {
				session.RequestPty(this, base.GetTerminalType(), base.GetTerminalWidth(), base.GetTerminalHeight(), GetRequestPty(), ArrayUtilities.BytesToString(GetTerminalModes()));
			}
			session.SendChannelRequest(this, "shell", null);
			// Without a shell prompt or expression, nothing can set the active flag, so Open
			// doesn't wait.
			if (shellPrompt.Length > 0 || (promptExpression != null && promptExpression.Length > 0)) {
				while (!base.IsActive()) {
					Session.ProcessIncoming();
				}
			}
			SetActive(false);
			// Clears the login output so the first command's prompt check doesn't match the prompt
			// already seen.
			GetTerminalType().Clear();
			base.State = 0;
		}

		public override void CopyFrom(ScpSessionBase other) {
			extraUserPrompt = ((ShellChannel) other).extraUserPrompt;
			extraUser = ((ShellChannel) other).extraUser;
			extraPasswordPrompt = ((ShellChannel) other).extraPasswordPrompt;
			extraPassword = ((ShellChannel) other).extraPassword;
			shellPrompt = ((ShellChannel) other).shellPrompt;
			promptExpression = ((ShellChannel) other).promptExpression;
			// Each channel keeps its own output buffer; the filter is shared with other, not copied.
			outputBuffer = new ResultBuffer();
			outputFilter = ((ShellChannel) other).outputFilter;
			base.CopyFrom(other);
		}

		public override void Process() {
			if (Blocking) {
				// Calls the command runner declared below; its returned id is dropped.
				GetTerminalHeight();
			}
		}

		public new string GetTerminalHeight() {
			byte[] commandBytes;
			int code;
			string message, result;
			do {
				try {
					switch (base.State) {
						case 0: {
								// An error from an earlier command is dropped before the next one.
								LastError = null;
								// An empty command needs no send: a blocking call returns the id
								// at once, and a non-blocking one leaves the loop in state 0.
								if (ArrayUtilities.IsNullOrEmpty(base.GetCommand())) {
									if (this.Blocking) {
										return ChannelId;
									}
									break;
								}
								if (this.Blocking) {
									this.ChannelId = Session.NextUniqueId();
								}
								commandBytes = ArrayUtilities.StringToBytes(base.GetCommand());
								// The flag is cleared before writing so only a prompt arriving
								// after this command can set it.
								SetActive(false);
								WriteData(commandBytes, 0, commandBytes.Length);
								base.State = 2;
								break;
							}
						case 2: {
								if (shellPrompt.Length > 0 || (promptExpression != null && promptExpression.Length > 0)) {
									// In blocking mode this pumps once and the outer loop repeats;
									// in non-blocking mode it keeps pumping here until the prompt
									// is seen. So a non-blocking command takes two calls: the
									// first writes it and moves to state 2, the second waits and
									// finishes.
									do {
										Session.ProcessIncoming();
									} while (!this.Blocking && !base.IsActive());
									if (base.IsActive()) {
										base.State = 3;
									}
								}
								else {
									// With no prompt configured, the command counts as done as
									// soon as it is written.
									base.State = 3;
								}
								break;
							}
						case 3: {
								break;
							}
					}
				}
				catch(Exception error) {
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
					if (this.Blocking) {
						code = (LastError != null ? LastError.GetCode() : 0);
						message = (LastError != null ? LastError.GetMessage() : "");
						Session.CompleteChannel(ChannelId, code, message, base.GetExitCode());
						// Clearing the command makes the next blocking Process return without
						// sending anything.
						SetCommand("");
					}
					base.State = 0;
					break;
				}
			} while (this.Blocking);
			if (!this.Blocking && LastError != null) {
				throw LastError;
			}
			result = ChannelId;
			return result;
		}

		public override void OnStdErrReceived(byte[] data) {
			if (Session != null) {
				Session.ReportDataReceived(ChannelId, this, data);
			}
		}

		public override void OnDataReceived(byte[] data) {
			base.OnDataReceived(data);
			if (shellPrompt.Length > 0 || (promptExpression != null && promptExpression.Length > 0)) {
				outputBuffer.Append(data);
				// Checks the user prompt before the password prompt and the shell prompt; only
				// when neither login prompt matches is the active flag recomputed, so it can turn
				// false again.
				if (EndsWithPrompt(outputBuffer.GetBytes(), extraUserPrompt)) {
					Write(AppendNewline(extraUser));
				}
				else if (EndsWithPrompt(outputBuffer.GetBytes(), extraPasswordPrompt)) {
					Write(AppendNewline(extraPassword));
				}
				else {
					SetActive(EndsWithPrompt(outputBuffer.GetBytes(), shellPrompt) || MatchesExpression(outputBuffer.GetBytes(), promptExpression));
				}
				outputBuffer.Compact(data);
			}
		}

		public override void OnData(ByteBuffer buffer) {
			byte[] data = buffer.ReadBytes();
			if (outputFilter != null) {
				// Filtering happens before matching, so prompts must match the filtered text.
				data = outputFilter.Filter(data);
			}
			OnDataReceived(data);
		}

		public override void OnExtendedData(ByteBuffer buffer) {
			int type = buffer.ReadInt();
			if (type == 1) {
				byte[] data = buffer.ReadBytes();
				if (outputFilter != null) {
					data = outputFilter.Filter(data);
				}
				// Standard error is filtered too but never buffered, so it can't satisfy a prompt
				// check.
				OnStdErrReceived(data);
			}
			else {
				Session.ReportLog(ChannelId, 304, "Unexpected channel extended data type: " + type + ".");
			}
		}

		byte[] AppendNewline(byte[] value) {
			string text = ArrayUtilities.BytesToString(value);
			// Uses base.GetNewline(), since this class's GetNewline returns password bytes; with
			// newline "\n", "bob" becomes "bob\n".
			if (!text.EndsWith(base.GetNewline(), System.StringComparison.Ordinal)) {
				text = text + base.GetNewline();
			}
			return ArrayUtilities.StringToBytes(text);
		}

		bool EndsWithPrompt(byte[] received, byte[] prompt) {
			// An empty prompt never matches.
			if (prompt.Length <= 0) {
				return false;
			}
			bool found = ResultBuffer.EndsWith(received, prompt);
			if (!found) {
				int length = received.Length;
				// Retries after dropping trailing spaces (byte 32): received "host$  " with prompt
				// "$" fails at first and then matches as "host$". Input made only of spaces gets
				// no retry.
				while (length > 0 && (received[length - 1] == 32)) {
					length--;
				}
				if (length > 0 && (length < received.Length)) {
					byte[] trimmed = new byte[length];
					ArrayCopier.Copy(received, 0, trimmed, 0, length);
					found = ResultBuffer.EndsWith(trimmed, prompt);
				}
			}
			return found;
		}

		bool MatchesExpression(byte[] received, string expression) {
			if (expression != null && expression.Length > 0) {
				// Builds a new matcher on each call and tests it against the whole buffered text
				// decoded as a string; a null or empty expression never matches.
				PatternMatcher matcher = new PatternMatcher(expression, 2);
				return matcher.IsMatch(ArrayUtilities.BytesToString(received));
			}
			return false;
		}

		#endregion
	}
}
