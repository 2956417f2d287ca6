/*
 * Holds the MLLP settings (protocol version, framing and ACK/NAK bytes, receive timeout, log
 * level) that each MllpConnection reads, and creates those connections with the shared eeo object
 * as their mutex. It relays connection events and log lines to an MllpEventListener when the owner
 * is one; with no listener every notification does nothing. CheckTimeouts resets connections whose
 * receive deadline has passed.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace Archiving
{
	internal sealed class MllpServer : ServerBase
	{
		#region Internal Methods
		/// <summary>
		/// The listener is taken only from an owner that is an MllpEventListener; any other owner
		/// leaves it null and silences all events and logging.
		/// </summary>
		public MllpServer(object owner, object context)
			: base(owner, context)
		{
			if (owner is MllpEventListener)
			{
				this.listener = (MllpEventListener)owner;
			}
		}
		public int GetProtocolVersion()
		{
			return this.protocolVersion;
		}
		/// <summary>
		/// Only 1 and 2 are accepted; any other value throws 202 and the current version is kept.
		/// </summary>
		public void SetProtocolVersion(int value)
		{
			if (value != 1 && value != 2)
			{
				throw new EdiException(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
			}
			this.protocolVersion = value;
		}
		public bool IsVersion2()
		{
			return (this.protocolVersion == 2);
		}
		public int GetReceiveTimeout()
		{
			return this.receiveTimeout;
		}
		public byte GetStartBlockChar()
		{
			return this.startBlockChar;
		}
		public byte GetEndBlockChar()
		{
			return this.endBlockChar;
		}
		public byte GetEolChar()
		{
			return this.eolChar;
		}
		public byte GetAckChar()
		{
			return this.ackChar;
		}
		public byte GetNakChar()
		{
			return this.nakChar;
		}
		#endregion

		#region ServerBase Overrides
		/// <summary>
		/// For a recognised name, when reader.dlz() is true the current value's text is returned
		/// and nothing changes; otherwise the value is stored and "" is returned. Protocol version
		/// is not handled here, and unknown names go to the base class.
		/// </summary>
		protected internal override String LoadSettings(ConfigItem reader)
		{
			if (reader.dCh("StartBlockChar"))
			{
				if (reader.dlz() == true)
				{
					return this.startBlockCharText;
				}
				// Only the low eight bits are kept, e.g. a value of 0x10B stores 0x0B, while the
				// text from dSW() is kept as given for later reads.
				this.startBlockChar = (byte)(reader.dSg() & (byte)0xFF);
				this.startBlockCharText = reader.dSW();
			}
			else if (reader.dCh("EndBlockChar"))
			{
				if (reader.dlz() == true)
				{
					return this.endBlockCharText;
				}
				this.endBlockChar = (byte)(reader.dSg() & (byte)0xFF);
				this.endBlockCharText = reader.dSW();
			}
			else if (reader.dCh("EOLChar"))
			{
				if (reader.dlz() == true)
				{
					return this.eolCharText;
				}
				this.eolChar = (byte)(reader.dSg() & (byte)0xFF);
				this.eolCharText = reader.dSW();
			}
			else if (reader.dCh("ACKChar"))
			{
				if (reader.dlz() == true)
				{
					return this.ackCharText;
				}
				this.ackChar = (byte)(reader.dSg() & (byte)0xFF);
				this.ackCharText = reader.dSW();
			}
			else if (reader.dCh("NAKChar"))
			{
				if (reader.dlz() == true)
				{
					return this.nakCharText;
				}
				this.nakChar = (byte)(reader.dSg() & (byte)0xFF);
				this.nakCharText = reader.dSW();
			}
			else if (reader.dCh("ReceiveTimeout"))
			{
				if (reader.dlz() == true)
				{
					return "" + this.receiveTimeout;
				}
				// Zero or below turns receive timeouts off in both HandleIncomingData and
				// CheckTimeouts.
				this.receiveTimeout = reader.dSg();
			}
			else if (reader.dCh("LogLevel"))
			{
				if (reader.dlz() == true)
				{
					return "" + this.logLevel;
				}
				this.logLevel = reader.dSg();
			}
			else
			{
				return base.LoadSettings(reader);
			}
			return "";
		}
		/// <summary>
		/// Puts back the same values as the field initialisers, version 2 included.
		/// </summary>
		public override void ResetSettings()
		{
			base.ResetSettings();
			this.protocolVersion = 2;
			this.startBlockChar = 0xB;
			this.endBlockChar = 0x1C;
			this.eolChar = 0xD;
			this.ackChar = 0x6;
			this.nakChar = 0x15;
			this.receiveTimeout = 0;
			this.startBlockCharText = "0x0B";
			this.endBlockCharText = "0x1C";
			this.eolCharText = "0x0D";
			this.ackCharText = "0x06";
			this.nakCharText = "0x15";
			this.logLevel = 1;
		}
		/// <summary>
		/// Throws 126 when D(handle) gives no connection; otherwise sends that connection's current
		/// input on the calling thread and passes on its exceptions.
		/// </summary>
		public void SendToConnection(String handle)
		{
			MllpConnection connection = (MllpConnection)(this.D(handle));
			if (connection == null)
			{
				throw new EdiException(126, "Invalid connection Id.");
			}
			connection.SendData();
		}
		/// <summary>
		/// Runs only while ReceiveTimeout is positive; entries found null in Sj() are skipped.
		/// </summary>
		internal override void CheckTimeouts(int elapsed)
		{
			base.CheckTimeouts(elapsed);

			// Check for data block transfers that have not been completed and are timing out...
			if (this.GetReceiveTimeout() > 0)
			{
				IEnumerator ids = CollectionUtil.H((IDictionary)this.Sj());
				while (ids.MoveNext())
				{
					String id = (String)ids.Current;
					MllpConnection connection = (MllpConnection)CollectionUtil.s((IDictionary)this.Sj(), id);
					if (connection == null)
					{
						continue;
					}

					// A positive deadline exists only while a frame is part-way through; once
					// Tab.H() passes it, error 671 is raised and the connection goes back to
					// seeking a start-block byte.
					if (connection.GetTimeoutDeadline() > 0 && Tab.H() > connection.GetTimeoutDeadline())
					{
						this.NotifyError(connection.ddg(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
						connection.ResetState();
					}
				}
			}
		}
		#endregion

		#region Connection Factory
		protected internal override ChannelCore CreateConnection(Socket socket, String remoteHost)
		{
			// The server's eeo object is passed as the mutex given to the connection.
			return new MllpConnection(this, socket, this.eeo, remoteHost);
		}
		#endregion

		#region Event Notifications
		protected internal override void OnRemoteConnected(string clientHandle, int listenerHandle, string remoteHost)
		{
			this.LogInfo(clientHandle, "Remote host connected.");

			if (this.listener != null)
			{
				this.listener.lN(clientHandle, listenerHandle, remoteHost);
			}
		}
		protected internal override void OnCommitAcknowledged(string clientHandle, int listenerHandle, bool[] protocolResponse)
		{
			if (this.listener != null)
			{
				this.listener.lQ(clientHandle, listenerHandle, protocolResponse);
			}
		}
		protected internal override void OnRemoteDisconnected(string clientHandle, int listenerHandle, string reason)
		{
			this.LogInfo(clientHandle, "Remote host disconnected.");

			if (this.listener != null)
			{
				this.listener.lE(clientHandle, listenerHandle, reason);
			}
		}
		public void NotifyEndOfBlock(string clientHandle)
		{
			if (this.listener != null)
			{
				this.listener.dNl(clientHandle);
			}
		}
		public void NotifyReceiveStart(string clientHandle)
		{
			if (this.listener != null)
			{
				this.listener.dNS(clientHandle);
			}
		}
		public void NotifyDataReceived(string clientHandle, long position, byte[] part)
		{
			if (this.listener != null)
			{
				this.listener.lC(clientHandle, position, part);
			}
		}
		public void RaiseLogEvent(string clientHandle, int level, string text, string SourceType)
		{
			if (this.listener != null)
			{
				this.listener.kx(clientHandle, level, text, SourceType);
			}
		}
		public void NotifyError(string clientHandle, int messageId, string context)
		{
			if (this.listener != null)
			{
				this.listener.lu(clientHandle, messageId, context);
			}
		}
		public void NotifyCommitReceived(string clientHandle, bool result)
		{
			if (this.listener != null)
			{
				this.listener.Ca(clientHandle, result);
			}
		}
		/// <summary>
		/// The listener may change protocolResponse[0]; the connection reads it afterwards to
		/// choose between sending ACK and NAK.
		/// </summary>
		public void NotifyCommitPending(string clientHandle, bool[] protocolResponse)
		{
			if (this.listener != null)
			{
				this.listener.CF(clientHandle, protocolResponse);
			}
		}
		public void LogInfo(string clientHandle, string text)
		{
			this.LogIfEnabled(clientHandle, 1, text, "INFO");
		}
		public void LogVerbose(string clientHandle, string text)
		{
			this.LogIfEnabled(clientHandle, 2, text, "VERBOSE");
		}
		/// <summary>
		/// Level 1 is INFO and level 2 is VERBOSE; a message is raised only when its level is at
		/// most logLevel. With the default logLevel 1, VERBOSE lines are dropped, and logLevel 0
		/// drops both.
		/// </summary>
		public void LogIfEnabled(string clientHandle, int level, string text, string SourceType)
		{
			if (level > this.logLevel)
			{
				return;
			}
			this.RaiseLogEvent(clientHandle, level, text, SourceType);
		}
		#endregion

		#region Private Fields
		private int protocolVersion = 2;
		private byte startBlockChar = 0xB;
		private byte endBlockChar = 0x1C;
		private byte eolChar = 0xD;
		private byte ackChar = 0x6;
		private byte nakChar = 0x15;
		private int logLevel = 1;
		private int receiveTimeout = 0;
		private String startBlockCharText = "0x0B";
		private String endBlockCharText = "0x1C";
		private String eolCharText = "0x0D";
		private String ackCharText = "0x06";
		private String nakCharText = "0x15";
		private MllpEventListener listener = null;
		#endregion
	}
}
