/*
 * Base for session channels; it carries the settings used by exec and shell channels (pty type,
 * size, modes, wantReply, command, newline, standard input source) and turns incoming channel
 * traffic into session reports. Data goes to OnDataReceived, extended data of type 1 goes to
 * OnStdErrReceived, and exit-status and exit-signal requests record the exit code and signal
 * message. Here the active flag is set only by OnClose; subclasses clear it and wait for it.
 */
#pragma warning disable 219
#pragma warning disable 162

namespace Compression {
	internal class SessionChannelBase : ScpSessionBase {
		
		#region declarations

		bool wantReply = true;
		string terminalType = "vt100";
		int terminalWidth = 80;
		int terminalHeight = 24;
		bool requestPty = false;
		byte[] terminalModes = DefaultBytes.Empty;
		bool active = false;
		int exitCode = 0;
		protected internal long bytesSent = 0L;
		string command = "";
		string newline = DefaultBytes.Newline;
		string exitSignalMessage = "";
		protected internal string stdInFileName = "";
		protected internal ByteStream standardInput = null;
		
		#endregion

		#region constructors

		public SessionChannelBase(string name) : base(name) {
			
		}
	
		#endregion
	
		#region methods

		public override void Reset() {
			// Leaves wantReply and the terminal settings as they are; subclasses reset those
			// themselves.
			active = false;
			exitCode = 0;
			bytesSent = 0L;
			base.State = 0;
			command = "";
			newline = DefaultBytes.Newline;
			stdInFileName = "";
			standardInput = null;
		}

		/// <summary>
		/// Casts other, so it must be a SessionChannelBase; arrays and the input stream are shared
		/// by reference, and active, exitCode and bytesSent are not copied.
		/// </summary>
		public override void CopyFrom(ScpSessionBase other) {
			command = ((SessionChannelBase) other).command;
			newline = ((SessionChannelBase) other).newline;
			stdInFileName = ((SessionChannelBase) other).stdInFileName;
			standardInput = ((SessionChannelBase) other).standardInput;
			wantReply = ((SessionChannelBase) other).wantReply;
			terminalType = ((SessionChannelBase) other).terminalType;
			terminalWidth = ((SessionChannelBase) other).terminalWidth;
			terminalHeight = ((SessionChannelBase) other).terminalHeight;
			requestPty = ((SessionChannelBase) other).requestPty;
			terminalModes = ((SessionChannelBase) other).terminalModes;
		}

		public void SetActive(bool value) {
			active = value;
		}

		public void SetNewline(string value) {
			newline = value;
		}

		public void SetStdInFileName(string value) {
			stdInFileName = value;
		}

		public void SetWantReply(bool value) {
			wantReply = value;
		}

		public void SetTerminalType(string value) {
			terminalType = value;
		}

		public void SetTerminalWidth(int value) {
			terminalWidth = value;
		}

		public void SetTerminalHeight(int value) {
			terminalHeight = value;
		}

		public void SetRequestPty(bool value) {
			requestPty = value;
		}

		public void SetTerminalModes(byte[] value) {
			terminalModes = value;
		}

		public bool IsActive() {
			return active;
		}

		public int GetExitCode() {
			return exitCode;
		}

		public string GetCommand() {
			return command;
		}

		public string GetNewline() {
			return newline;
		}

		public string GetStdInFileName() {
			return stdInFileName;
		}

		public bool GetWantReply() {
			return wantReply;
		}

		public string GetTerminalType() {
			return terminalType;
		}

		public int GetTerminalWidth() {
			return terminalWidth;
		}

		public int GetTerminalHeight() {
			return terminalHeight;
		}

		public bool GetRequestPty() {
			return requestPty;
		}

		public byte[] GetTerminalModes() {
			return terminalModes;
		}

		public void SetCommand(string value) {
			// Appends the current newline unless the value is null, empty or already ends with it;
			// with newline "\r\n", "ls" becomes "ls\r\n" and "ls\r\n" is stored unchanged. Call
			// SetNewline first, since a later newline change doesn't touch the stored command.
			if (!ArrayUtilities.IsNullOrEmpty(value) && !value.EndsWith(newline, System.StringComparison.Ordinal)) {
				value += newline;
			}
			command = value;
		}

		public virtual void OnStdErrReceived(byte[] data) {
			if (Session != null) {
				// Standard error output is reported through ReportDataReceived; ordinary data goes
				// through ReportDataSent in OnDataReceived.
				Session.ReportDataReceived(ChannelId, this, data);
			}
		}

		public virtual void OnDataReceived(byte[] data) {
			if (Session != null) {
				Session.ReportDataSent(ChannelId, this, data);
			}
		}

		public override void OnClose() {
			SetActive(true);
			EdiHashLookup.Clear(PendingRequests);
			Release();
		}

		public override void OnData(ByteBuffer buffer) {
			byte[] data = buffer.ReadBytes();
			OnDataReceived(data);
		}

		public override void OnExtendedData(ByteBuffer buffer) {
			// The data type code comes first; only type 1 is read further, and any other type is
			// logged with code 304 and its bytes are left unread.
			int type = buffer.ReadInt();
			if (type == 1) {
				byte[] data = buffer.ReadBytes();
				OnStdErrReceived(data);
			}
			else {
				Session.ReportLog(ChannelId, 304, "Unexpected channel extended data type: " + type + ".");
			}
		}

		public override void OnChannelRequest(string request, ByteBuffer buffer, bool[] handled) {
			if (request.Equals("exit-status")) {
				// Stored so it can be reported later through GetExitCode.
				exitCode = buffer.ReadInt();
			}
			else if (request.Equals("exit-signal")) {
				// Reads the fields in wire order: the signal name is skipped, the core-dump flag
				// is read and dropped, the error message is kept and the language tag is skipped.
				buffer.SkipString();
				buffer.ReadBoolean();
				exitSignalMessage = buffer.ReadString("UTF-8");
				buffer.SkipString();
			}
			else {
				// In OpenSSH-compatible mode this keepalive is reported back as unhandled; every
				// other request, known or not, ends up marked handled.
				if (Session.isOpenSshCompatible() && request.Equals("keepalive@openssh.com")) {
					handled[0] = false;
					return;
				}
			}
			handled[0] = true;
		}

		#endregion
	}
}
