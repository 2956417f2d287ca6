/*
 * Wraps a SecureConnection and acts as its data stream: the constructor and SetBuffering register
 * this object with the connection, and received bytes reach the shared PacketBuffer through
 * BufferRange or TryReadBytes. ReadResult blocks until that buffer holds packets, applying a
 * deadline and connection checks. It then drains the packets into a new PacketQueue, which is kept
 * as the current reader. ResetAndRead clears the buffer, sends a request and can wait for the
 * reply. Most other public methods forward a single value to one connection setter.
 */
using System.Data.Common;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Net.Security;
using System.Net.Sockets;

namespace Archiving
{
	internal sealed class ProtocolSession2 : IDataStream
	{
		private PacketBuffer packetBuffer;
		private PacketQueue currentQueue;
		private ConnectionLogger logger;
		private SecureConnection connection;
		private bool buffering;
		/// <summary>
		/// Applies ReduceMemoryAllocation=true before registering this object as the data stream.
		/// currentQueue stays null until ReadResult first runs.
		/// </summary>
		public ProtocolSession2(string host, int port) 
		{
			connection = new SecureConnection(host, port);
			connection.ApplySetting("ReduceMemoryAllocation=true");
			connection.SetDataStream(this);
			this.logger = LogFactory.f();
			packetBuffer = new PacketBuffer();
			currentQueue = null;
		}
		/// <summary>
		/// A null connection is ignored; otherwise it is passed to the connection's
		/// WriteCertificateChain.
		/// </summary>
		public void SendPacket(DbConnection2 dbConnection)
		{
			bool isNull = dbConnection == null;
			if (!isNull)
			{
				connection.WriteCertificateChain(dbConnection);
			}
		}
		public PacketBuffer GetPacketBuffer()
		{
			PacketBuffer result = packetBuffer;
			return result;
		}
		public void BufferBytes(byte[] bytes)
		{
			packetBuffer.ReleaseBytes(bytes);
		}
		/// <summary>
		/// Re-registers this object as the data stream after changing the setting. The stored flag
		/// later decides whether SetPipelining resets or releases the connection.
		/// </summary>
		public void SetBuffering(bool enabled)
		{
			buffering = enabled;
			connection.SetFirewallEnabled(enabled);
			connection.SetDataStream(this);
		}
		public void ApplyFlags(IEventListener listener)
		{
			connection.SetEventHandler(listener);
		}
		public void SendQuery(string value)
		{
			connection.SetFirewallHost(value);
		}
		public void SetTimeout(int value)
		{
			connection.SetFirewallPort(value);
		}
		public void SetUserName(string value)
		{
			connection.SetFirewallPassword(value);
		}
		public void SetHostName(string value)
		{
			connection.SetFirewallUser(value);
		}
		public void SetPassword(string value)
		{
			connection.SetFirewallAddress(value);
		}
		public void ConfigureServer(int type, string host, string user, string password)
		{
			connection.SetFirewallAuth(type, host, user, password);
		}
		public void SetDatabase(string value)
		{
			connection.SetFirewallProxy(value);
		}
		public void SetCommandText(string value)
		{
			connection.SetServerCertificate(value);
		}
		public void SetPacketLimit(int value)
		{
			connection.SetEnabledProtocols(value);
		}
		/// <summary>
		/// Updates both the connection's listener and the local logger, so ResetAndRead writes its
		/// messages to the new logger.
		/// </summary>
		public void SetLogger(ConnectionLogger newLogger)
		{
			connection.SetEventListener(newLogger);
			this.logger = newLogger;
		}
		/// <summary>
		/// Only the count bytes starting at offset are enqueued; the flag argument is not used.
		/// </summary>
		public void BufferRange(byte[] bytes, bool flag, int offset, int count)
		{
			packetBuffer.Enqueue(bytes, offset, count);
		}
		/// <summary>
		/// Any pending connection error is thrown before waiting starts. The deadline is Clock.j()
		/// plus 1000 times GetStatusCode(), so a status code of 30 allows 30000 clock units. When
		/// the status code is zero or less, the loop never times out and waits until packets arrive
		/// or the connection closes.
		/// </summary>
		public PacketQueue ReadResult()
		{
			long deadline;
			long now;
			PacketQueue result;
			bool check = GetLastError() == null;
			if (!check)
			{
				throw (GetLastError());
			}
			deadline = Clock.j() + 1000 * connection.GetStatusCode();
			while (!packetBuffer.HasPackets())
			{
				now = Clock.j();
				check = now <= deadline || !(connection.GetStatusCode() > 0);
				if (!check)
				{
					// On timeout the connection is reset only if it is still connected, and then
					// the timeout error is thrown.
					check = !connection.IsConnected();
					if (!check)
					{
						connection.Reset();
					}
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The operation timed out.", new object[]{}).b(65540).f());
				}
				check = connection.IsConnected();
				if (!check)
				{
					throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The connection has been closed.", new object[]{}).c(ErrorCode.ConnectionClosed).f());
				}
				packetBuffer.ResetAndWait();
			}
			// Even after packets have arrived, a listener status of TimedOut turns the result into
			// a query-timeout error.
			check = packetBuffer.GetListener() == null || !(packetBuffer.GetListener().FJ() == ConnectionStatus.TimedOut);
			if (!check)
			{
				throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The query timed out. Please specify a larger value for QueryTimeout and try again.", new object[]{}).c(ErrorCode.QueryTimeout).b(327681).f());
			}
			// Every call creates a new queue to replace currentQueue, and GetCurrentReader returns
			// that queue.
			currentQueue = new PacketQueue(this);
			packetBuffer.DrainTo(currentQueue);
			result = currentQueue;
			return result;
		}
		/// <summary>
		/// When Clear returns true, a message about the discarded buffered messages is logged. The
		/// bytes are sent in either case. The result is null unless waitForResult is true.
		/// </summary>
		public PacketQueue ResetAndRead(byte[] bytes, bool waitForResult)
		{
			PacketQueue result;
			bool check = !packetBuffer.Clear();
			if (!check)
			{
				this.logger.dd(2, LogEntry.SourceGeneral, "Receiver reset discards buffered messages: " + StringUtil.WT(), new object[]{});
			}
			this.SendBytes(bytes);
			check = !waitForResult;
			if (!check)
			{
				result = this.ReadResult();
			}
			else
			{
				result = null;
			}
			return result;
		}
		public PacketQueue GetCurrentReader()
		{
			PacketQueue result = currentQueue;
			return result;
		}
		/// <summary>
		/// Uses the same ApplySetting call as the constructor and returns its result.
		/// </summary>
		public string GetServerValue(string setting)
		{
			string result = connection.ApplySetting(setting);
			return result;
		}
		public void SetOwnerName(string value)
		{
			connection.SetBindAddress(value);
		}
		public void SetSessionName(string value)
		{
			connection.SetHost(value);
		}
		public void SetFlags(int value)
		{
			connection.SetPort(value);
		}
		/// <summary>
		/// Keeps the connection timeout and the buffer's command timeout at the same value.
		/// </summary>
		public void SetBufferSize(int value)
		{
			connection.SetTimeout(value);
			packetBuffer.SetCommandTimeout(value);
		}
		public void SetCharset(string value)
		{
			connection.SetConfigValue(value);
		}
		public void SetCollation(string value)
		{
			connection.SetStringOption(value);
		}
		public void SetPort(int value)
		{
			connection.SetIntOption(value);
		}
		public void SetKey(string value)
		{
			connection.SetLocalHost(value);
		}
		public void SetProtocolName(string value)
		{
			connection.SetRemoteAddress(value);
		}
		public void SetRetryCount(int value)
		{
			connection.SetBufferSize(value);
		}
		public void AuthenticateServer(int type, string host, string user, string password)
		{
			connection.AddSetting(type, host, user, password);
		}
		/// <summary>
		/// When enabling, the code connects first and then releases the connection if buffering is
		/// on. When disabling, it first resets the connection if buffering is on and then connects
		/// with false.
		/// </summary>
		public void SetPipelining(bool enabled)
		{
			bool check = !enabled;
			if (!check)
			{
				connection.Connect(enabled);
				check = !buffering;
				if (!check)
				{
					connection.Release();
				}
			}
			else
			{
				check = !buffering;
				if (!check)
				{
					connection.Reset();
				}
				connection.Connect(enabled);
			}
		}
		public bool IsConnected()
		{
			bool result = connection.IsConnected();
			return result;
		}
		public void ResetSession() 
		{
			connection.Shutdown();
		}
		public LogException GetLastError() 
		{
			LogException result = connection.GetLastException();
			return result;
		}
		public void SendBytes(byte[] bytes)
		{
			connection.SendBytes(bytes);
		}
		/// <summary>
		/// Enqueues the range through BufferRange and always reports success.
		/// </summary>
		public bool TryReadBytes(byte[] buffer, int offset, int count)
		{
			BufferRange(buffer, true, offset, count);
			bool result = true;
			return result;
		}
	}
}
