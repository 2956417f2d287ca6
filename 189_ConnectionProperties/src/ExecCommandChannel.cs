/*
 * Runs one command at a time through the SSH exec request, without a terminal by default, and
 * forwards output and events to a SessionHost. RunCommand connects if needed, opens a session
 * channel, optionally requests a terminal, starts the command, and sends any standard input
 * followed by end of file. When E is above zero it then waits in WaitForExit until the channel
 * closes. In a finally block it disconnects again if it had to connect and E is above zero. The
 * Host field, set from the owner or from AttachListeners, receives every callback.
 */
using System;
namespace ConnectionProperties {
	sealed class ExecCommandChannel : CommandChannel {
		public ExecCommandChannel(object owner, object context) : base(owner, context) {
			if (owner is SessionHost) {
				this.Host = (SessionHost) owner;
			}
			this.r(true);
			w(true);
			DisconnectOnChannelClose = false;
			UseTerminal = false;
		}
		/// <summary>
		/// The base reset restores DisconnectOnChannelClose to true, so it is turned off again
		/// afterward; otherwise the connection would log off whenever a command's channel closes.
		/// </summary>
		public override void ResetConnection() {
			base.ResetConnection();
			DisconnectOnChannelClose = false;
		}
		public override void AttachListeners(object listener) {
			if (listener is SessionHost) {
				this.Host = (SessionHost) listener;
			}
			base.AttachListeners(listener);
		}
		public override void DetachListeners() {
			this.Host = null;
			base.DetachListeners();
		}
		/// <summary>
		/// CommandHasExited is read-only here. CloseStdIn waits for the command to exit and calls
		/// EL even if waiting throws.
		/// </summary>
		protected internal override string ApplyConfiguration(ChannelRequest request) {
			if (request.u("CommandHasExited")) {
				return CommandHasExited.ToString();
			}
			if (request.u("CloseStdIn")) {
				try {
					WaitForExit();
				} finally {
					EL();
				}
				return "";
			}
			return base.ApplyConfiguration(request);
		}
		public override void RunCommand(string command) {
			lock (dxr) {
				// Decided before connecting: true only if this call must connect and E is above
				// zero, so a connection that was already open stays open.
				bool shouldDisconnect = !cq() && ((FtpSocketBase) this).E > 0;
				if (command != null && command.Length > 0) {
					try {
						try {
							GetAutoReconnect();
							// Makes the command end with LineEnding: "ls" with "\n" becomes
							// "ls\n", while "ls\n" is left as it is.
							if (!command.EndsWith(GetRetryInterval(), StringComparison.Ordinal)) {
								command += GetRetryInterval();
							}
							CommandText = command;
							if (!cq()) {
								SetConnectionState(true);
							}
							while (!cq()) {
								EP();
							}
							if (((FtpSocketBase) this).E == 0) {
								EL();
							}
							Channel = OpenChannel("session");
							if (UseTerminal) {
								this.OpenTerminal(Channel, TerminalType, this.TerminalWidth, TerminalHeight, TerminalUsePixel, StringUtil.kM(EncodedTerminalModes));
							}
							StartSubsystem(Channel, "exec", CommandText);
							this.GetPublicKeyAlgorithmList();
							// A file named through StdInFile before the channel existed is sent
							// now, after StdInStream.
							if (!StringUtil.Gp(this.PendingStdIn)) {
								this.AuthenticateUser(this.PendingStdIn);
							}
							Channel.SendEof();
							if (((FtpSocketBase) this).E > 0) {
								WaitForExit();
							}
						} catch (Exception ex) {
							string message = "Error executing command: " + EdiException.G(ex);
							if (ex is EdiException && ((EdiException) ex).G() == 301) {
								message = EdiException.G(ex);
							}
							Tn(new EdiException(ex, 1033, message));
						}
					} finally {
						if (shouldDisconnect) {
							SetConnectionState(false);
						}
						if (((FtpSocketBase) this).E > 0) {
							EL();
						}
						bk();
					}
				}
			}
		}
		/// <summary>
		/// Calls EP until OnChannelClosed marks the command as exited. Losing the connection first
		/// clears Channel and throws code 1001. After exit the close is sent; an EdiException from
		/// that is only reported, and Channel is cleared in every case.
		/// </summary>
		private void WaitForExit() {
			lock (dxr) {
				string message;
				while (!CommandHasExited) {
					EP();
					if (CommandHasExited) {
						break;
					}
					if (!cq()) {
						Channel = null;
						message = "Command execution failed: server disconnected before the process exited.";
						throw new EdiException(1001, message);
					}
				}
				try {
					try {
						if (Channel != null) {
							Channel.SendClose();
						}
					} catch (EdiException ex) {
						OnStatusMessage(ex.G(), ex.D());
					}
				} finally {
					Channel = null;
				}
			}
		}
		private SessionHost Host = null;
		/// <summary>
		/// These callbacks forward to Host only when one is attached; with no host they are
		/// dropped.
		/// </summary>
		public override void OnConnected(int code, string description) {
			if (this.Host != null) {
				this.Host.Uc(code, description);
			}
		}
		public override void OnClosed(int code, string description) {
			if (this.Host != null) {
				this.Host.Uh(code, description);
			}
		}
		public override void OnStatusMessage(int code, string message) {
			if (this.Host != null) {
				this.Host.UR(code, message);
			}
		}
		public override void WriteStdErr(byte[] data) {
			if (this.Host != null) {
				this.Host.YsZ(data);
			}
		}
		public override void WriteStdOut(byte[] data) {
			if (this.Host != null) {
				this.Host.YIO(data);
			}
		}
	}
}
