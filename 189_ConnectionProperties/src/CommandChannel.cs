/*
 * Runs a remote command over one SSH session channel and carries its input and output.
 * Configuration keys read or set through ApplyConfiguration fill the fields that a subclass's
 * RunCommand uses to open the channel, request a terminal and start the command. Standard input
 * comes from StdInStream or from a file named earlier. Data, stderr extended data and exit-status
 * or exit-signal requests arrive through the channel callbacks. Each callback ignores channels
 * other than Channel, copies raw bytes to the matching optional stream, passes them through
 * OutputFilter when it is set, and hands the result to the abstract WriteStdOut or WriteStdErr.
 */
using System;
using System.IO;
namespace ConnectionProperties {
	abstract class CommandChannel : SecureShellClient {
		public override void ResetConnection() {
			ResetState();
			base.ResetConnection();
		}
		protected internal bool UseTerminal = true;
		protected internal string TerminalType = "vt100";
		protected internal string LineEnding = "\n";
		protected internal string CommandText = "";
		protected internal string PendingStdIn = "";
		protected internal DataChannel2 Channel = null;
		/// <summary>
		/// Terminal modes held as opcode and value pairs ended by a zero byte; the default one-byte
		/// array holds only that terminator.
		/// </summary>
		protected internal byte[] EncodedTerminalModes = new byte[1];
		protected internal int ExitStatus = 0;
		protected internal string ExitSignal = "";
		protected internal bool CommandHasExited = false;
		protected internal ByteStream StdInStream = null;
		protected internal ByteStream StdOutStream = null;
		protected internal ByteStream StdErrStream = null;
		protected internal int TerminalWidth = 80;
		protected internal int TerminalHeight = 24;
		protected internal bool TerminalUsePixel = false;
		protected internal bool DisconnectOnChannelClose = true;
		protected internal AnsiStripper OutputFilter = null;

		public CommandChannel(object owner, object context) : base(owner, context) {
			ResetState();
		}
		/// <summary>
		/// UseTerminal, TerminalType and PendingStdIn keep their values here. Each non-null stream
		/// has ZL called on it, any IOException from that is ignored, and the field is set to null
		/// so no later data goes to it.
		/// </summary>
		private void ResetState() {
			this.LineEnding = "\n";
			CommandText = "";
			this.Channel = null;
			EncodedTerminalModes = new byte[1];
			ExitStatus = 0;
			ExitSignal = "";
			CommandHasExited = false;
			this.TerminalWidth = 80;
			TerminalHeight = 24;
			TerminalUsePixel = false;
			DisconnectOnChannelClose = true;
			OutputFilter = null;
			if (StdInStream != null) {
				try {
					StdInStream.ZL();
				} catch (IOException) {
				}
				StdInStream = null;
			}
			if (StdOutStream != null) {
				try {
					StdOutStream.ZL();
				} catch (IOException) {
				}
				StdOutStream = null;
			}
			if (StdErrStream != null) {
				try {
					StdErrStream.ZL();
				} catch (IOException) {
				}
				StdErrStream = null;
			}
		}
		/// <summary>
		/// True exactly when OutputFilter is set, that is, after SetOutputFilterEnabled(true).
		/// </summary>
		public bool GetKeyExchangeAlgorithmList() {
			return OutputFilter != null;
		}
		public void SetOutputFilterEnabled(bool enabled) {
			if (enabled) {
				OutputFilter = new AnsiStripper();
			} else {
				OutputFilter = null;
			}
		}
		public string GetRetryInterval() {
			return this.LineEnding;
		}
		public void SetLineEnding(string lineEnding) {
			// Null is stored as an empty string; with an empty ending, RunCommand's EndsWith test
			// always passes, so nothing is appended to the command.
			this.LineEnding = lineEnding != null ? lineEnding : "";
		}
		public string IsAuthenticated() {
			return TerminalType;
		}
		public void SetTerminalType(string terminalType) {
			TerminalType = terminalType;
		}
		/// <summary>
		/// Reads opcode bytes until a zero one, each followed by a value read with k, and joins
		/// them as opcode=value pairs separated by commas, for example "1=3,2=5".
		/// </summary>
		public string EncodeTerminalModes() {
			ByteBuffer buffer = new ByteBuffer(EncodedTerminalModes);
			byte opcode = 0;
			TextBuilder2 builder = new TextBuilder2();
			while ((opcode = buffer.t()) != 0) {
				if (builder.G() > 0) {
					builder.YLb(",");
				}
				builder.YLb(opcode.ToString() + "=" + buffer.k());
			}
			return builder.i();
		}
		/// <summary>
		/// Reverses EncodeTerminalModes: "1=3,2=5" writes opcode 1, value 3, opcode 2, value 5,
		/// then the zero terminator. A pair whose opcode is 0 ends parsing early, and byte.Parse or
		/// int.Parse throw on non-numeric text or an opcode above 255.
		/// </summary>
		public void DecodeTerminalModes(string modes) {
			string[] pairs = StringUtil.m(modes, ",", true);
			ByteBuffer buffer = new ByteBuffer();
			for (int index = 0; index < pairs.Length; index++) {
				string[] parts = StringUtil.m(pairs[index], "=", true);
				byte opcode = byte.Parse(parts[0]);
				if (opcode == 0) {
					break;
				}
				buffer.z(opcode);
				buffer.TH(int.Parse(parts[1]));
			}
			buffer.j(0);
			EncodedTerminalModes = buffer.F();
		}
		/// <summary>
		/// Copies StdInStream into the channel in 16 KB chunks until MU returns zero or less; an
		/// IOException becomes an EdiException with code 305. Nothing is sent when StdInStream is
		/// null.
		/// </summary>
		protected internal void GetPublicKeyAlgorithmList() {
			if (StdInStream != null) {
				try {
					int count;
					byte[] buffer = new byte[16384];
					while ((count = StdInStream.MU(buffer, 0, buffer.Length)) > 0) {
						this.Channel.WriteSegment(buffer, 0, count);
					}
				} catch (IOException ex) {
					string message = "Could not send std in to executing command: " + EdiException.G(ex);
					throw new EdiException(ex, 305, message);
				}
			}
		}
		/// <summary>
		/// Sends a local file as the command's input. With no channel yet, or one whose close was
		/// already sent, only the name is stored in PendingStdIn, which RunCommand sends once the
		/// command has started. Otherwise the file goes out in 16 KB chunks, stopping after any
		/// chunk at which dxo is non-null; PendingStdIn is cleared in every case.
		/// </summary>
		protected internal void AuthenticateUser(string fileName) {
			if (this.Channel == null || this.Channel.IsCloseSent()) {
				this.PendingStdIn = fileName;
				return;
			}
			FileInputSource input = null;
			bool interrupted = false;
			try {
				input = new FileInputSource(fileName);
				int count;
				long total = 0L;
				byte[] buffer = new byte[16384];
				this.LogInfo("[StdInFile] Start sending \"" + fileName + "\".");
				while ((count = input.MU(buffer, 0, buffer.Length)) > 0) {
					this.Channel.WriteSegment(buffer, 0, count);
					total += count;
					this.LogInfo("[StdInFile] " + total + " bytes sent for \"" + fileName + "\".");
					if (dxo != null) {
						this.LogInfo("[StdInFile] " + dxo.D());
						interrupted = true;
						break;
					}
				}
				if (!interrupted) {
					this.LogInfo("[StdInFile] Finish sending \"" + fileName + "\".");
				}
			} catch (IOException ex) {
				throw new EdiException(305, "An I/O exception has occurred: " + EdiException.G(ex));
			} finally {
				if (input != null) {
					try {
						input.ZL();
					} catch (Exception) {
					}
					input = null;
				}
				this.PendingStdIn = "";
			}
		}
		public override void WriteData(byte[] data) {
			WriteBytes(data, 0, data.Length);
		}
		/// <summary>
		/// Data is dropped without error while no channel is open.
		/// </summary>
		public virtual void WriteBytes(byte[] data, int offset, int length) {
			if (this.Channel != null) {
				this.Channel.WriteSegment(data, offset, length);
			}
		}
		public override void CloseChannel() {
			WaitUntilIdle();
		}
		/// <summary>
		/// Each key returns its current value as text when l() is true, and otherwise stores the
		/// new value and returns an empty string; unknown keys go to the base class. StdInFile has
		/// no read form: a read of it fails its branch test, matches none of the later keys and
		/// ends in the base class.
		/// </summary>
		protected internal override string ApplyConfiguration(ChannelRequest request) {
			if (request.u("CommandEOL")) {
				if (request.l()) {
					return GetRetryInterval();
				}
				SetLineEnding(request.i());
			} else if (request.u("TerminalModes")) {
				if (request.l()) {
					return this.EncodeTerminalModes();
				}
				DecodeTerminalModes(request.i());
			} else if (request.u("EncodedTerminalModes")) {
				if (request.l()) {
					return StringUtil.kM(EncodedTerminalModes);
				}
				EncodedTerminalModes = StringUtil.kI(request.i());
			} else if (request.u("TerminalWidth")) {
				if (request.l()) {
					return this.TerminalWidth.ToString();
				}
				this.TerminalWidth = request.a();
			} else if (request.u("TerminalHeight")) {
				if (request.l()) {
					return TerminalHeight.ToString();
				}
				TerminalHeight = request.a();
			} else if (request.u("TerminalUsePixel")) {
				if (request.l()) {
					return TerminalUsePixel.ToString();
				}
				TerminalUsePixel = request.G();
			} else if (request.u("StdInFile") && !request.l()) {
				this.AuthenticateUser(request.i());
			} else if (request.u("DisconnectOnChannelClose")) {
				if (request.l()) {
					return DisconnectOnChannelClose.ToString();
				}
				DisconnectOnChannelClose = request.G();
			} else if (request.u("UseTerminal")) {
				if (request.l()) {
					return UseTerminal.ToString();
				}
				UseTerminal = request.G();
			} else if (request.u("TerminalType")) {
				if (request.l()) {
					return IsAuthenticated();
				}
				SetTerminalType(request.t());
			} else {
				return base.ApplyConfiguration(request);
			}
			return "";
		}
		internal void GetAutoReconnect() {
			CommandText = "";
			CommandHasExited = false;
			Ef();
		}
		/// <summary>
		/// Only the current command channel counts: its close marks the command as exited and, when
		/// DisconnectOnChannelClose is set, logs off the whole connection.
		/// </summary>
		protected internal override void OnChannelClosed(DataChannel2 channel) {
			if (channel == this.Channel) {
				CommandHasExited = true;
				CollectionUtil.V(dxr);
				if (DisconnectOnChannelClose) {
					Logoff();
				}
			}
		}
		/// <summary>
		/// Raw bytes go to StdOutStream before filtering, while WriteStdOut receives the filtered
		/// bytes. If the stream write fails, code 304 is reported and the stream is dropped so
		/// later data skips it.
		/// </summary>
		protected internal override void OnChannelRequest(DataChannel2 channel, ByteBuffer packet) {
			byte[] data;
			if (channel == this.Channel) {
				data = packet.QY();
				if (StdOutStream != null) {
					try {
						StdOutStream.MA(data, 0, data.Length);
					} catch (IOException ex) {
						OnStatusMessage(304, "Could not write to StdOutStream: " + EdiException.G(ex));
						StdOutStream = null;
					}
				}
				if (OutputFilter != null) {
					data = OutputFilter.X(data);
				}
				WriteStdOut(data);
			}
		}
		/// <summary>
		/// Type 1 is standard error in SSH extended data; any other type is reported with code 304
		/// and its data is discarded.
		/// </summary>
		protected internal override void OnExtendedData(DataChannel2 channel, ByteBuffer packet) {
			int dataType;
			byte[] data;
			if (channel == this.Channel) {
				dataType = packet.k();
				if (dataType == 1) {
					data = packet.QY();
					if (StdErrStream != null) {
						try {
							StdErrStream.MA(data, 0, data.Length);
						} catch (IOException ex) {
							OnStatusMessage(304, "Could not write to StdErrStream: " + EdiException.G(ex));
							StdErrStream = null;
						}
					}
					if (OutputFilter != null) {
						data = OutputFilter.X(data);
					}
					WriteStdErr(data);
				} else {
					OnStatusMessage(304, "Unexpected channel extended data type: " + dataType + ".");
				}
			}
		}
		protected internal override void HandleChannelRequest(DataChannel2 channel, string requestName, ByteBuffer packet, bool[] result) {
			if (channel == this.Channel) {
				if (requestName.Equals("exit-status")) {
					ExitStatus = packet.k();
				} else if (requestName.Equals("exit-signal")) {
					packet.QQ();
					packet.S();
					ExitSignal = packet.Tj("UTF-8");
					packet.QQ();
				} else if (IsOpenSshCompatible() && requestName.Equals("keepalive@openssh.com")) {
					result[0] = false;
					return;
				}
			}
			result[0] = true;
		}
		public abstract void RunCommand(string command);
		public abstract void WriteStdErr(byte[] data);
		public abstract void WriteStdOut(byte[] data);
		protected internal static string NullCharText = "\0";
		protected internal static byte[] NullCharBytes = StringUtil.kI(NullCharText);
	}
}
