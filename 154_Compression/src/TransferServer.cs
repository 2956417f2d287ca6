/*
 * A TCP transfer server that frames data using configurable start-block, end-block, end-of-line,
 * ACK and NAK bytes, and creates an MllpSocketReceiver for each accepted socket. ReadSetting both
 * sets and queries these options. Each byte is kept together with the text it was set from, so a
 * query returns that text, and ResetToDefaults restores both halves of each pair. When
 * ReceiveTimeout is positive, CheckReceiveTimeouts scans the base class's connections, reports
 * error 671 for any receiver past its deadline, and resets that receiver. Events and log entries
 * reach the owner only when it is a TransferEventHandler; otherwise they are dropped.
 */
using System.Collections;
using System.Net.Sockets;

namespace Compression {
	internal sealed class TransferServer : TransferServerBase {
		private int protocolMode = 2;
		/// <summary>
		/// Each framing byte below is paired with a text field further down. ReadSetting and
		/// ResetToDefaults always change both members of a pair together, so the text returned by a
		/// query matches the byte in use.
		/// </summary>
		private byte startBlockChar = (byte) 11;
		private byte endBlockChar = (byte) 28;
		private byte eolChar = (byte) 13;
		private byte ackChar = (byte) 6;
		private byte nakChar = (byte) 21;
		/// <summary>
		/// LogAtLevel passes entries whose level is at most this value. With the default of 1, INFO
		/// (1) entries pass and VERBOSE (2) entries are dropped.
		/// </summary>
		private int logLevel = 1;
		/// <summary>
		/// A value of 0 or less turns off this class's deadline scan in CheckReceiveTimeouts; only
		/// the base check then runs.
		/// </summary>
		private int receiveTimeout = 0;
		private string startBlockCharText = "0x0B";
		private string endBlockCharText = "0x1C";
		private string eolCharText = "0x0D";
		private string ackCharText = "0x06";
		private string nakCharText = "0x15";

		private TransferEventHandler eventHandler = null;
		public TransferServer(object owner, object settings) : base(owner, settings) {
			// If the owner is not a TransferEventHandler, eventHandler stays null and every
			// forwarding method below does nothing.
			bool noHandler = !(owner is TransferEventHandler);
			if (!noHandler) {
				eventHandler = (TransferEventHandler) owner;
			}
		}

		/// <summary>
		/// Both the field initializer and ResetToDefaults set protocolMode to 2, so this returns
		/// true after either of them.
		/// </summary>
		public bool IsProtocolReady() {
			bool ready = protocolMode == 2;
			return ready;
		}

		public int GetReceiveTimeout() {
			int timeout = receiveTimeout;
			return timeout;
		}

		public byte GetStartBlockChar() {
			byte value = this.startBlockChar;
			return value;
		}
		public byte GetEndBlockChar() {
			byte value = endBlockChar;
			return value;
		}
		public byte GetEolChar() {
			byte value = eolChar;
			return value;
		}
		public byte GetAckChar() {
			byte value = this.ackChar;
			return value;
		}
		public byte GetNakChar() {
			byte value = nakChar;
			return value;
		}

		/// <summary>
		/// For each recognised name, a query returns the current text, while an assignment stores
		/// the new value and falls through to return an empty string. Framing bytes keep only the
		/// low 8 bits of the integer: 267 (0x10B) becomes 0x0B. The text field, however, stores
		/// GetStringValue unchanged, so a later query gives back the string as it was supplied.
		/// </summary>
		protected internal override string ReadSetting(ConfigReader reader) {
			bool otherName = !reader.IsNamed("StartBlockChar");
			if (!otherName) {
				bool isSet = !reader.IsQuery();
				if (!isSet) {
					return this.startBlockCharText;
				}

				this.startBlockChar = (byte) (reader.GetIntValue() & 0xFF);
				this.startBlockCharText = reader.GetStringValue();
			} else {
				otherName = !reader.IsNamed("EndBlockChar");
				if (!otherName) {
					bool isSet = !reader.IsQuery();
					if (!isSet) {
						return endBlockCharText;
					}

					endBlockChar = (byte) (reader.GetIntValue() & 0xFF);
					endBlockCharText = reader.GetStringValue();
				} else {
					otherName = !reader.IsNamed("EOLChar");
					if (!otherName) {
						bool isSet = !reader.IsQuery();
						if (!isSet) {
							return eolCharText;
						}

						eolChar = (byte) (reader.GetIntValue() & 0xFF);
						eolCharText = reader.GetStringValue();
					} else {
						otherName = !reader.IsNamed("ACKChar");
						if (!otherName) {
							bool isSet = !reader.IsQuery();
							if (!isSet) {
								return ackCharText;
							}

							this.ackChar = (byte) (reader.GetIntValue() & 0xFF);
							ackCharText = reader.GetStringValue();
						} else {
							otherName = !reader.IsNamed("NAKChar");
							if (!otherName) {
								bool isSet = !reader.IsQuery();
								if (!isSet) {
									return nakCharText;
								}

								nakChar = (byte) (reader.GetIntValue() & 0xFF);
								nakCharText = reader.GetStringValue();
							} else {
								otherName = !reader.IsNamed("ReceiveTimeout");
								if (!otherName) {
									bool isSet = !reader.IsQuery();
									if (!isSet) {
										// ReceiveTimeout and LogLevel have no text fields, so a
										// query formats the stored integer. Unlike the framing
										// bytes, these values are stored without masking.
										return "" + receiveTimeout;
									}

									receiveTimeout = reader.GetIntValue();
								} else {
									otherName = !reader.IsNamed("LogLevel");
									if (!otherName) {
										bool isSet = !reader.IsQuery();
										if (!isSet) {
											return "" + logLevel;
										}

										logLevel = reader.GetIntValue();
									} else {
										// Names not handled here go to the base class, and its
										// answer is returned.
										return base.ReadSetting(reader);
									}
								}
							}
						}
					}
				}
			}

			// Reached only after a recognised name has been assigned.
			return "";
		}

		public override void ResetToDefaults() {
			// The base settings are reset first, then this class's values. Each byte is reset with
			// its matching text so the pairs stay consistent.
			base.ResetToDefaults();
			protocolMode = 2;
			this.startBlockChar = (byte) 0x0B;
			endBlockChar = (byte) 0x1C;
			eolChar = (byte) 0x0D;
			this.ackChar = (byte) 0x06;
			nakChar = (byte) 0x15;
			receiveTimeout = 0;
			this.startBlockCharText = "0x0B";
			endBlockCharText = "0x1C";
			eolCharText = "0x0D";
			ackCharText = "0x06";
			nakCharText = "0x15";
			logLevel = 1;
		}

		protected internal override TransportBase CreateConnection(Socket socket, string connectionId) {
			// Every accepted socket gets its own receiver, and all receivers share this server's
			// transportOptions.
			TransportBase connection = new MllpSocketReceiver(this, socket, transportOptions, connectionId);
			return connection;
		}

		internal override void CheckReceiveTimeouts(int elapsed) {
			base.CheckReceiveTimeouts(elapsed);
			bool hasTimeout = GetReceiveTimeout() > 0;
			if (!hasTimeout) {
				return;
			}

			// The connection table is read again for each key, so an entry missing at lookup comes
			// back as null and is skipped.
			IEnumerator keys = EdiHashLookup.GetKeys(base.GetConnections());
			while (keys.MoveNext()) {
				string connectionId = (string) keys.Current;
				MllpSocketReceiver receiver = (MllpSocketReceiver) EdiHashLookup.Get(base.GetConnections(), connectionId);
				if (receiver == null) {
					continue;
				}
				// A deadline of 0 or less never counts as expired. Otherwise the current
				// millisecond time must be strictly past the deadline.
				bool expired = receiver.GetReceiveDeadline() > 0 && ArrayCopier.CurrentTimeMillis() > receiver.GetReceiveDeadline();
				if (expired) {
					// The error is raised before the reset, while the receiver still holds its
					// connection id and partial transfer.
					OnErrorReported(receiver.GetConnectionId(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
					receiver.ResetState();
				}
			}
		}

		protected internal override void OnClientConnected(string connectionId, int statusCode, string description) {
			// Logged at level 1, so this entry appears under the default logLevel, and it is
			// written before the owner's handler is called.
			this.LogInfo(connectionId, "Remote host connected.");
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireConnected(connectionId, statusCode, description);
			}
		}

		protected internal override void OnFlagsReceived(string connectionId, int statusCode, bool[] flags) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireFlagsReceived(connectionId, statusCode, flags);
			}
		}

		protected internal override void OnClientDisconnected(string connectionId, int statusCode, string description) {
			this.LogInfo(connectionId, "Remote host disconnected.");
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireDisconnected(connectionId, statusCode, description);
			}
		}

		public void OnTextReceived(string text) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireTextReceived(text);
			}
		}

		public void OnTextSent(string text) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireTextSent(text);
			}
		}

		public void OnBlockReceived(string connectionId, long offset, byte[] data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireBlockReceived(connectionId, offset, data);
			}
		}

		/// <summary>
		/// This method applies no level filter. LogAtLevel is the path that checks logLevel before
		/// calling it.
		/// </summary>
		public void WriteLogEntry(string connectionId, int level, string message, string levelName) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireLog(connectionId, level, message, levelName);
			}
		}

		public void OnErrorReported(string connectionId, int errorCode, string message) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireError(connectionId, errorCode, message);
			}
		}

		public void OnFlagChanged(string connectionId, bool value) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireFlagChanged(connectionId, value);
			}
		}

		public void OnStateFlagsChanged(string connectionId, bool[] flags) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.FireStateFlagsChanged(connectionId, flags);
			}
		}

		public void LogInfo(string connectionId, string message) {
			LogAtLevel(connectionId, 1, message, "INFO");
		}

		/// <summary>
		/// Level 2 entries are written only after LogLevel has been set to 2 or higher.
		/// </summary>
		public void LogVerbose(string connectionId, string message) {
			LogAtLevel(connectionId, 2, message, "VERBOSE");
		}

		public void LogAtLevel(string connectionId, int level, string message, string levelName) {
			// Lower numbers are more important. An entry is written when its level does not exceed
			// the configured logLevel, so setting logLevel to 0 silences both INFO and VERBOSE.
			bool enabled = level <= logLevel;
			if (enabled) {
				WriteLogEntry(connectionId, level, message, levelName);
			}
		}
	}
}
