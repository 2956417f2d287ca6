/*
 * Runs an interactive shell at session level and waits for prompts in the received output.
 * HandleRequest reads and writes the prompt, expression, extra user and password settings and a
 * few terminal options, and passes other names to the base. SaveChannelState opens a "session"
 * channel, may request a pty, starts the shell and waits for the prompt; ExecuteCommand connects
 * if needed, sends one command line and waits the same way. Both hold SyncRoot and call
 * EndOperation in finally. WriteStdOut forwards output to the owner and sets ChannelClosed when
 * the shell prompt appears, which ends those waits.
 */
using System;

#pragma warning disable 219
#pragma warning disable 162

namespace Compression {
	
	internal sealed class ShellSession : TerminalChannelBase {
		
		#region declarations

		byte[] shellPrompt = ByteDefaults.Empty;
		byte[] extraUserPrompt = ByteDefaults.Empty;
		byte[] extraUser = ByteDefaults.Empty;
		byte[] extraPasswordPrompt = ByteDefaults.Empty;
		byte[] extraPassword = ByteDefaults.Empty;
		string promptExpression = "";
		ResultBuffer outputBuffer = new ResultBuffer();
		ShellComponent owner = null;

		#endregion

		#region constructors

		public ShellSession(object owner, object context) : base(owner, context) {
			// The owner is kept here only when it is a ShellComponent; otherwise the report
			// methods below have no target and do nothing.
			if (owner is ShellComponent) {
				this.owner = (ShellComponent) owner;
			}
			this.Initialize();
		}

		#endregion

		#region methods
		
		void Initialize() {
			shellPrompt = ByteDefaults.Empty;
			// Shell sessions default to using a terminal of type vt100, with empty prompts and a
			// fresh output buffer.
			this.UseTerminal = true;
			TerminalType = "vt100";
			this.extraUserPrompt = ByteDefaults.Empty;
			this.extraUser = ByteDefaults.Empty;
			this.extraPasswordPrompt = ByteDefaults.Empty;
			this.extraPassword = ByteDefaults.Empty;
			this.promptExpression = "";
			this.outputBuffer = new ResultBuffer();
		}

		public override void SetOwner(object value) {
			// A value that isn't a ShellComponent still goes to the base, but the owner field
			// keeps its previous value.
			if (value is ShellComponent) {
				this.owner = (ShellComponent) value;
			}
			base.SetOwner(value);
		}

		public override void ClearOwner() {
			this.owner = null;
			base.ClearOwner();
		}

		public override void ResetChannel() {
			base.ResetChannel();
			// Runs after the base reset so these defaults are the ones left in place.
			this.Initialize();
		}

		protected internal override string HandleRequest(ConfigReader reader) {
			if (reader.Is("ShellPrompt")) {
				// For each setting, a get returns the current value as text and a set replaces it;
				// after a set the method returns "".
				if (reader.IsGet()) {
					return ArrayUtilities.BytesToString(this.shellPrompt);
				}
				this.shellPrompt = ArrayUtilities.StringToBytes(reader.GetValue());
			}
			else if (reader.Is("ShellPromptExpression")) {
				if (reader.IsGet()) {
					return this.promptExpression;
				}
				this.promptExpression = reader.GetValue();
			}
			else if (reader.Is("ExtraUserPrompt")) {
				if (reader.IsGet()) {
					return ArrayUtilities.BytesToString(this.extraUserPrompt);
				}
				this.extraUserPrompt = ArrayUtilities.StringToBytes(reader.GetValue());
			}
			else if (reader.Is("ExtraUser")) {
				if (reader.IsGet()) {
					return ArrayUtilities.BytesToString(this.extraUser);
				}
				this.extraUser = ArrayUtilities.StringToBytes(reader.GetValue());
			}
			else if (reader.Is("ExtraPasswordPrompt")) {
				if (reader.IsGet()) {
					return ArrayUtilities.BytesToString(this.extraPasswordPrompt);
				}
				this.extraPasswordPrompt = ArrayUtilities.StringToBytes(reader.GetValue());
			}
			else if (reader.Is("ExtraPassword")) {
				if (reader.IsGet()) {
					return ArrayUtilities.BytesToString(this.extraPassword);
				}
				this.extraPassword = ArrayUtilities.StringToBytes(reader.GetValue());
			}
			else if (reader.Is("UpdateTerminalSize") && reader.IsGet()) {
				if (this.UseTerminal) {
					this.SendWindowChange(Channel, this.TerminalWidth, TerminalHeight, this.TerminalUsePixel);
				}
			}
			else if (reader.Is("StripANSI")) {
				if (reader.IsGet()) {
					// Returns "True" or "False" from IsFilterEnabled; a set passes the parsed flag
					// to SetFilterBypass.
					return this.IsFilterEnabled() ? "True" : "False";
				}
				this.SetFilterBypass(reader.GetBoolean());
			}
			else {
				return base.HandleRequest(reader);
			}
			return "";
		}

		protected internal override void SaveChannelState() {
			lock(SyncRoot) {
				try {
					// The base work runs first, inside the lock, before this channel is opened.
					base.SaveChannelState();
					Channel = openChannel("session");
					if (this.UseTerminal) {
						this.RequestPty(Channel, GetTerminalType(), this.TerminalWidth, TerminalHeight, this.TerminalUsePixel, ArrayUtilities.BytesToString(TerminalModes));
					}
					this.SendChannelRequest(Channel, "shell", null);
					// Waits only when a prompt is configured, since nothing else here sets
					// ChannelClosed from output.
					if (this.shellPrompt.Length > 0 || (this.promptExpression != null && this.promptExpression.Length > 0)) {
						while (!this.ChannelClosed) {
							ProcessIncoming();
						}
					}
				}
				finally {
					EndOperation();
				}
			}
		}

		public override void ExecuteCommand(string command) {
			lock(SyncRoot) {
				try {
					// A null or empty command sends nothing, but EndOperation still runs.
					if (command != null && command.Length > 0) {
						if (!IsConnected()) {
							this.Connect(GetHost(), GetPort());
						}
						// Clearing the buffer before sending keeps the previous prompt from ending
						// the wait at once.
						this.outputBuffer.Clear();
						ClearPendingCommand();
						// Example: with a command end of "\n", "ls" is sent as "ls\n", and "ls\n"
						// is sent unchanged.
						if (!command.EndsWith(GetCommandEol(), StringComparison.Ordinal)) {
							command += GetCommandEol();
						}
						PendingCommand = command;
						Channel.Write(ArrayUtilities.StringToBytes(PendingCommand));
						if (this.shellPrompt.Length > 0 || (this.promptExpression != null && this.promptExpression.Length > 0)) {
							while (!this.ChannelClosed) {
								ProcessIncoming();
							}
						}
					}
				}
				finally {
					EndOperation();
				}
			}
		}

		public override void ReportStatus(int code, string message) {
			if (this.owner != null) {
				this.owner.FireStatus(code, message);
			}
		}

		public override void HandleExit(int code, string message) {
			if (this.owner != null) {
				this.owner.FireExit(code, message);
			}
		}

		public override void ReportError(int code, string message) {
			if (this.owner != null) {
				this.owner.FireError(code, message);
			}
		}

		public override void WriteStdErr(byte[] data) {
			if (this.owner != null) {
				this.owner.FireStdErr(data);
			}
		}

		public override void WriteStdOut(byte[] data) {
			// The owner gets the output before any prompt handling.
			if (this.owner != null) {
				this.owner.FireStdOut(data);
			}
			if (this.shellPrompt.Length > 0 || (this.promptExpression != null && this.promptExpression.Length > 0)) {
				this.outputBuffer.Append(data);
				// Same order as in the channel: user prompt, then password prompt, then shell
				// prompt or expression; the reply is the configured bytes with the command end
				// appended.
				if (EndsWithPrompt(this.outputBuffer.GetBytes(), this.extraUserPrompt)) {
					this.SendInput(AppendEol(this.extraUser));
				}
				else if (EndsWithPrompt(this.outputBuffer.GetBytes(), this.extraPasswordPrompt)) {
					this.SendInput(AppendEol(this.extraPassword));
				}
				else {
					this.ChannelClosed = EndsWithPrompt(this.outputBuffer.GetBytes(), shellPrompt) || MatchesExpression(this.outputBuffer.GetBytes(), promptExpression);
				}
				this.outputBuffer.Compact(data);
			}
		}

		byte[] AppendEol(byte[] value) {
			string text = ArrayUtilities.BytesToString(value);
			if (!text.EndsWith(this.GetCommandEol(), StringComparison.Ordinal)) {
				text = text + this.GetCommandEol();
			}
			return ArrayUtilities.StringToBytes(text);
		}

		bool EndsWithPrompt(byte[] received, byte[] prompt) {
			// An empty prompt never matches; a failed match is retried once after trailing spaces
			// (byte 32) are trimmed, as long as something is left.
			if (prompt.Length <= 0) {
				return false;
			}
			bool found = ResultBuffer.EndsWith(received, prompt);
			if (!found) {
				int length = received.Length;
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
				// A new matcher is built on each call and tested on the whole buffered text.
				PatternMatcher matcher = new PatternMatcher(expression, 2);
				return matcher.IsMatch(ArrayUtilities.BytesToString(received));
			}
			return false;
		}

		#endregion
	}
}
