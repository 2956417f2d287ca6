/*
 * Puts two secure transports behind ISecureChannel, and adds a few helper classes. SslConnection
 * sends every setting to one SettingsParser and reacts to the On* calls by logging, checking
 * server certificates and passing incoming bytes to an IDataReceiver or an IDataSink. SshChannel
 * drives an SshClient and can open a forwarded channel. It can also wrap that channel in a nested
 * SslSession, so bytes pass through that session in both directions. Failures thrown by data
 * consumers are kept in lastError instead of being rethrown. The rest are standalone helpers:
 * integer and boolean parsing, a table-driven CRC, and a sliding byte window filled from a stream.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
namespace ApiScript.Translation
{
	/// <summary>
	/// Every public setter goes through the single SettingsParser built in the constructor. The
	/// parser is given this instance, and the On* methods here only log, validate and hand data on.
	/// </summary>
	internal sealed class SslConnection : ConnectionBase2, ISecureChannel
	{
		public SslConnection(string host, int port)
		{
			transport = new SettingsParser(this);
			transport.HH("MaxLineLength=65536");
			transport.HH("InBufferSize=0x40000");
			// A host that contains a colon selects UseIPv6=true. A null host or one with no colon
			// selects UseIPv6=false.
			bool isIPv4 = host == null || !(host.IndexOf(":") > -1);
			if (!isIPv4)
			{
				transport.HH("UseIPv6=true");
			}
			else
			{
				transport.HH("UseIPv6=false");
			}
			transport.HH("SSLIncludeCertChain=1");
			// SetBlocking, SetServerHost, SetServerPort and SetFirewallType later call these same
			// members (u, V, D, Z), so these values are defaults that those setters replace.
			transport.u(false);
			transport.V(host);
			transport.D(port);
			transport.Z("NONE");
			this.bufferLength = 40960;
			this.bufferCount = 0;
			this.logPrefix = "ClientPort";
		}
		public string GetConfig(string setting)
		{
			// The whole setting string is passed to HH and its reply is returned unchanged. The
			// constructor sends its string settings the same way.
			string result = transport.HH(setting);
			return result;
		}
		public void SetBlocking(bool blocking)
		{
			transport.u(blocking);
		}
		public void SetTimeout(int timeout)
		{
			// Zero leaves the parser's current timeout as it is. Any other value, negative
			// included, is passed on.
			bool hasTimeout = !(timeout == 0);
			if (!hasTimeout)
			{
			}
			else
			{
				transport.He(timeout);
			}
		}
		public void SetProxy(int proxyType, string proxyHost, string proxyUser, string proxyPassword)
		{
			transport.B(proxyType, proxyHost, proxyUser, proxyPassword);
		}
		/// <summary>
		/// The certificate text goes through up to three stages. If StringHelper.z accepts it, it
		/// goes straight to transport.T and is marked loaded. It is then run through
		/// StringHelper.Sg and checked for a trailer. It is loaded through transport.w only if the
		/// first stage did not load it. Last, it is set as SSLServerCACerts. Failures in the first
		/// two loads are logged and rethrown as a plain Exception. A failure in the last stage is
		/// only logged.
		/// </summary>
		public void SetServerCertificate(string certificate)
		{
			// Stored before any check, so OnServerAuthentication can compare against it even if a
			// later stage throws.
			this.serverCertificate = certificate;
			bool loaded = false;
			string encoded = null;
			Exception error;
			int begin;
			int end;
			bool flag = !StringHelper.z(certificate);
			if (!flag)
			{
				try
				{
					transport.T(certificate);
					loaded = true;
				}
				catch (Exception ex)
				{
					error = ex;
					flag = logger == null;
					if (!flag)
					{
						logger.F(4, ErrorCodes.MD.SJ(this.connectionName).SM("SSLServerCert File"), StringHelper.sY(error), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + error);
				}
			}
			try
			{
				encoded = StringHelper.Sg(certificate, false);
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			flag = StringHelper.JJ(encoded);
			if (!flag)
			{
				// A BEGIN marker must be followed by an END marker. The search starts five
				// characters past BEGIN, so it cannot match the dashes of the BEGIN marker itself.
				// Text with no BEGIN at all passes this check.
				begin = encoded.IndexOf("-----BEGIN");
				flag = begin == -1;
				if (!flag)
				{
					end = encoded.IndexOf("-----END", begin + 5);
					flag = !(end == -1);
					if (!flag)
					{
						throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
					}
				}
			}
			// Skipped when the first stage already loaded the text, or when Sg produced nothing,
			// so the same certificate is not loaded twice.
			flag = loaded || encoded == null || !(encoded.Length > 0);
			if (!flag)
			{
				try
				{
					transport.w(9, encoded, "", "*");
				}
				catch (Exception ex)
				{
					error = ex;
					flag = logger == null;
					if (!flag)
					{
						logger.F(4, ErrorCodes.MD.SJ(this.connectionName).SM("SSLServerCert Encoded"), StringHelper.sY(error), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + error);
				}
			}
			// A failure here is only logged, so the method returns normally even when the CA
			// setting is rejected.
			try
			{
				flag = encoded == null || !(encoded.Length > 0);
				if (!flag)
				{
					transport.HH("SSLServerCACerts=" + encoded);
				}
			}
			catch (Exception ex)
			{
				error = ex;
				flag = logger == null;
				if (!flag)
				{
					logger.F(4, ErrorCodes.MD.SJ(this.connectionName).SM("SSLServerCACert"), StringHelper.sY(error), new object[0]);
				}
			}
		}
		public void SetLogger(ILogger value)
		{
			logger = value;
		}
		public void SetCertificateHandler(ICertificateHandler handler)
		{
			certificateHandler = handler;
		}
		public void SetCertificateSubject(string subject)
		{
			certificateSubject = subject;
		}
		public void SetConnectionName(string name)
		{
			// A null name keeps the previous name and prefix. Every log call in this class uses
			// the name through SJ.
			bool hasName = name != null;
			if (!hasName)
			{
			}
			else
			{
				this.connectionName = name;
				this.logPrefix = "[Connection: " + name + "]";
			}
		}
		public void SetDataReceiver(IDataReceiver receiver)
		{
			dataReceiver = receiver;
		}
		/// <summary>
		/// This overload takes an IDataSink. OnDataReceived uses the receiver instead whenever both
		/// are set.
		/// </summary>
		public void SetDataReceiver(IDataSink sink)
		{
			dataSink = sink;
		}
		public void SendBytes(byte[] data)
		{
			// data.Length is read before SendData runs, so null data throws here rather than being
			// skipped by SendData's check.
			SendData(data, 0, data.Length);
		}
		public void SetFirewallType(string type)
		{
			transport.Z(type);
		}
		public void SetFirewallPort(int port)
		{
			transport.a(port);
		}
		public void SetFirewallHost(string host)
		{
			transport.J(host);
		}
		public void SetLocalPort(int port)
		{
			transport.N(port);
		}
		public void SetLocalHost(string host)
		{
			transport.M(host);
		}
		public void SetRemoteHost(string host)
		{
			transport.q(host);
		}
		public void SetTimeoutSeconds(int seconds)
		{
			transport.B(seconds);
		}
		public bool IsConnected()
		{
			bool connected = transport.n();
			return connected;
		}
		public void SetKeepAlive(bool keepAlive)
		{
			transport.p(keepAlive);
		}
		public void ClearBuffers()
		{
			transport.M();
		}
		public int GetBytesAvailable()
		{
			int available = transport.r();
			return available;
		}
		public void Cancel()
		{
			transport.j();
		}
		public void NotifyWaiters()
		{
			// PulseAll is only allowed while holding the monitor; without the lock it throws
			// SynchronizationLockException. Threads blocked in Monitor.Wait on the transport
			// object are woken.
			lock (transport)
			{
				Monitor.PulseAll(transport);
			}
		}
		public void SetServerHost(string host)
		{
			transport.V(host);
		}
		public void SetServerPort(int port)
		{
			transport.D(port);
		}
		public void BeginReceive()
		{
			transport.b();
		}
		public void Prepare()
		{
		}
		public int GetLastErrorCode()
		{
			int code = transport.K();
			return code;
		}
		public void CloseSocket()
		{
			transport.Dispose();
		}
		public string GetStatusText()
		{
			string text = transport.G();
			return text;
		}
		public ServerVersionException GetLastError()
		{
			ServerVersionException error = lastError;
			return error;
		}
		public void SendData(byte[] data, int offset, int count)
		{
			// Null data or a zero count sends nothing and logs nothing.
			bool flag = data != null && count != 0;
			if (!flag)
			{
			}
			else
			{
				transport.q(data, offset, count);
				flag = logger == null;
				if (!flag)
				{
					logger.F(3, ErrorCodes.Mn.SJ(this.connectionName), "Send End.", new object[0]);
				}
			}
		}
		public void OnConnected(int code, string description)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(2, ErrorCodes.MF.SJ(this.connectionName), "Connected (" + code + " - " + description + ")", new object[0]);
			}
		}
		/// <summary>
		/// accept is a one-element array that works as an in/out flag. The validator runs only when
		/// certificateHandler.a() is false and accept[0] is not already true. An exception from the
		/// validator is logged and leaves accept[0] unchanged. certificateHandler.I is always
		/// called last, after logging, and sees the final value.
		/// </summary>
		public void OnServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
		{
			bool flag = certificateHandler.a() || accept[0];
			if (!flag)
			{
				try
				{
					accept[0] = CertificateValidator.n(this.connectionName, StringHelper.vq(serverCertificate), logger, certEncoded, accept[0]);
				}
				catch (Exception ex)
				{
					flag = logger == null;
					if (!flag)
					{
						logger.F(0, ErrorCodes.MD.SJ(this.connectionName), ErrorFormatter.c(ex), new object[0]);
					}
				}
			}
			flag = logger == null;
			if (!flag)
			{
				logger.F(2, ErrorCodes.MD.SJ(this.connectionName), "SSLServerAuthentication", new object[0]);
				logger.F(3, ErrorCodes.MD.SJ(this.connectionName), "CertEncoded: ", new object[0]);
				logger.l(3, ErrorCodes.MD.SJ(this.connectionName), certEncoded, 0, certEncoded.Length);
				logger.F(3, ErrorCodes.MD.SJ(this.connectionName), "Subject: " + subject, new object[0]);
				logger.F(3, ErrorCodes.MD.SJ(this.connectionName), "Issuer: " + issuer, new object[0]);
				logger.F(3, ErrorCodes.MD.SJ(this.connectionName), "Status: " + status, new object[0]);
				logger.F(3, ErrorCodes.MD.SJ(this.connectionName), "Accept: " + (accept[0] ? "true" : "false"), new object[0]);
			}
			certificateHandler.I(logger, certEncoded, transport, accept);
		}
		/// <summary>
		/// Null data is ignored. A receiver, when set, gets the whole array. Otherwise a sink gets
		/// data from index 0 for transport.E() bytes rather than data.Length. An exception from
		/// either consumer is logged and stored in lastError, wrapped in a ServerVersionException
		/// unless it already is one. It does not propagate out of this handler, and GetLastError
		/// returns it.
		/// </summary>
		public void OnDataReceived(byte[] data, bool isLast)
		{
			int length;
			Exception error;
			bool flag = !(data == null);
			if (!flag)
			{
			}
			else
			{
				length = data.Length;
				flag = dataSink != null;
				if (flag)
				{
					length = transport.E();
				}
				flag = dataReceiver != null;
				if (flag)
				{
					try
					{
						dataReceiver.c(data);
					}
					catch (Exception ex)
					{
						error = ex;
						flag = logger == null;
						if (!flag)
						{
							logger.F(0, ErrorCodes.MF.SJ(this.connectionName), ExceptionText.K(error), new object[0]);
						}
						flag = !(error is ServerVersionException);
						if (!flag)
						{
							lastError = (ServerVersionException)error;
						}
						else
						{
							lastError = new ServerVersionException(null, StringHelper.sY(error), error);
						}
					}
				}
				else
				{
					flag = dataSink != null;
					if (flag)
					{
						try
						{
							dataSink.IF(data, 0, transport.E());
						}
						catch (Exception ex)
						{
							error = ex;
							flag = logger == null;
							if (!flag)
							{
								logger.F(0, ErrorCodes.MF.SJ(this.connectionName), ExceptionText.K(error), new object[0]);
							}
							flag = !(error is ServerVersionException);
							if (!flag)
							{
								lastError = (ServerVersionException)error;
							}
							else
							{
								lastError = new ServerVersionException(null, StringHelper.sY(error), error);
							}
						}
					}
				}
			}
		}
		public void OnConnectionStatus(string eventName, int code, string description)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(2, ErrorCodes.MD.SJ(this.connectionName), "ConnectionStatus: " + eventName + " (" + code + " - " + description + ")", new object[0]);
			}
		}
		/// <summary>
		/// The owner is notified first, and any exception it throws is logged, so the Disconnected
		/// line is still written.
		/// </summary>
		public void OnDisconnected(int code, string description)
		{
			bool flag;
			try
			{
				flag = this.owner == null;
				if (!flag)
				{
					this.owner.Hl(code, description);
				}
			}
			catch (Exception ex)
			{
				flag = logger == null;
				if (!flag)
				{
					logger.F(0, ErrorCodes.MD.SJ(this.connectionName), ExceptionText.K(ex), new object[0]);
				}
			}
			flag = logger == null;
			if (!flag)
			{
				logger.F(2, ErrorCodes.MD.SJ(this.connectionName), "Disconnected (" + code + " - " + description + ")", new object[0]);
			}
		}
		public void OnSocketError(int code, string description)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(0, ErrorCodes.MD.SJ(this.connectionName), "Socket Error (" + code + " - " + description + ")", new object[0]);
			}
		}
		public void OnReady()
		{
		}
		public void OnSslStatus(string message)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(3, ErrorCodes.MD.SJ(this.connectionName), "SSLStatus: " + message, new object[0]);
			}
		}
		private string serverCertificate;
		private string certificateSubject;
		private int bufferLength;
		private int bufferCount;
		private IDataReceiver dataReceiver;
		private IDataSink dataSink;
		private string logPrefix;
		private string connectionName;
		private ConnectionBase2 owner;
		private readonly SettingsParser transport;
		/// <summary>
		/// Set only by OnDataReceived and never cleared in this class, so it keeps the most recent
		/// consumer failure.
		/// </summary>
		private ServerVersionException lastError;
		private ILogger logger = null;
		/// <summary>
		/// Starts as the shared DefaultSettings.ahe handler. OnServerAuthentication calls it with
		/// no null check, so SetCertificateHandler must not be passed null.
		/// </summary>
		private ICertificateHandler certificateHandler = DefaultSettings.ahe;
	}
}
namespace ApiScript.Translation
{
	/// <summary>
	/// The nested SslSession reads the remote host, proxy values, server certificate, protocol mask
	/// and packet-logging flag only when StartSession first creates it. Those must be set before
	/// that call; later changes do not reach an existing session.
	/// </summary>
	internal sealed class SshChannel : ChannelBase, ISecureChannel
	{
		public SshChannel()
		{
			sshClient = new SshClient(this);
		}
		public void SetOption(string option)
		{
			sshClient.w(option);
		}
		public void SetInterval(int interval)
		{
			sshClient.d(interval);
		}
		public void SetRemoteHostName(string host)
		{
			sshClient.X(host);
		}
		public void SetPassword(string password)
		{
			sshClient.o(password);
		}
		public void SetFingerprint(string value)
		{
			this.fingerprint = value;
		}
		public void SendBytes(byte[] data)
		{
			SendData(data, 0, data.Length);
		}
		public void SetFirewallType(string type)
		{
		}
		public void SetFirewallPort(int port)
		{
		}
		public void SetFirewallHost(string host)
		{
			sshClient.h(host);
		}
		public void SetLocalPort(int port)
		{
			sshClient.n(port);
		}
		public void SetLocalHost(string host)
		{
			sshClient.f(host);
		}
		public void SetAuthUser(string user)
		{
			sshClient.j(user);
		}
		public void SetTimeoutSeconds(int seconds)
		{
			sshClient.m(seconds);
		}
		public bool IsConnected()
		{
			bool connected = sshClient.v();
			return connected;
		}
		public void SetKeepAlive(bool keepAlive)
		{
			sshClient.y(keepAlive);
		}
		public void SetDataReceiver(IDataReceiver receiver)
		{
			dataReceiver = receiver;
		}
		public void SetDataSink(IDataSink sink)
		{
			dataSink = sink;
		}
		public void ClearBuffers()
		{
			// The SSH client call for the channel is made only once a forwarded channel exists;
			// the client-wide call runs every time.
			bool flag = channelId == null;
			if (!flag)
			{
				sshClient.A(channelId);
			}
			sshClient.i();
		}
		public int GetBytesAvailable()
		{
			int available = sshClient.s();
			return available;
		}
		public void Cancel()
		{
			sshClient.t();
		}
		public void NotifyWaiters()
		{
			lock (sshClient)
			{
				Monitor.PulseAll(sshClient);
			}
		}
		public void SetRemoteHost(string host)
		{
			remoteHost = host;
		}
		public void SetRemotePort(int port)
		{
			remotePort = port;
		}
		/// <summary>
		/// The session is created at most once and reused, but Start is called on every call.
		/// </summary>
		public void StartSession()
		{
			bool flag = !(sslSession == null);
			if (!flag)
			{
				sslSession = new SslSession(this);
			}
			sslSession.Start();
		}
		/// <summary>
		/// The channel is opened only once. Later calls keep the first channelId even if the remote
		/// host or port has changed since.
		/// </summary>
		public void OpenForward()
		{
			bool flag = !(null == channelId);
			if (!flag)
			{
				channelId = sshClient.U(remoteHost, remotePort, "127.0.0.1", 0);
			}
		}
		public int GetErrorCode()
		{
			int code = 0;
			return code;
		}
		public void CloseSocket()
		{
			sshClient.Dispose();
		}
		public string GetStatusText()
		{
			string text = null;
			return text;
		}
		public ServerVersionException GetLastError()
		{
			ServerVersionException error = lastError;
			return error;
		}
		/// <summary>
		/// With a session, the bytes go to it, and its outgoing output comes back through
		/// OnSslDataIn to be written to the channel. Without a session they are written straight to
		/// channelId, which needs OpenForward to have run first.
		/// </summary>
		public void SendData(byte[] data, int offset, int count)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(3, ErrorCodes.Mn.SJ(connectionName), "Send Begin.", new object[0]);
				logger.F(3, ErrorCodes.Mn.SJ(connectionName), "Send Data Length: " + count, new object[0]);
				logger.l(5, ErrorCodes.Mn.SJ(connectionName), data, offset, count);
			}
			flag = sslSession == null;
			if (!flag)
			{
				sslSession.SendData(data, offset, count);
			}
			else
			{
				sshClient.d(channelId, data, offset, count);
			}
		}
		/// <summary>
		/// Two settings are handled here. Any string containing LogSSLPackets sets the flag a later
		/// SslSession reads, and is still forwarded to the SSH client. A string containing
		/// SSLEnabledProtocols= is not forwarded; it is parsed into sslProtocols through
		/// StringUtility.A and StringHelper.SB, and "" is returned. A ServerVersionException while
		/// parsing leaves the old mask in place.
		/// </summary>
		public string GetConfig(string setting)
		{
			string result;
			bool flag = setting == null || setting.IndexOf("LogSSLPackets") == -1;
			if (!flag)
			{
				logSslPackets = true;
			}
			flag = setting == null || setting.IndexOf("SSLEnabledProtocols=") == -1;
			if (!flag)
			{
				try
				{
					this.sslProtocols = StringHelper.SB(StringUtility.A(setting, "SSLEnabledProtocols=".Length), this.sslProtocols);
				}
				catch (ServerVersionException)
				{
				}
				result = "";
			}
			else
			{
				result = sshClient.z(setting);
			}
			return result;
		}
		public void SetDebugMode(bool enabled)
		{
		}
		public void SetTimeout(int timeout)
		{
			bool hasTimeout = !(timeout == 0);
			if (!hasTimeout)
			{
			}
			else
			{
				sshClient.E(timeout);
			}
		}
		/// <summary>
		/// These are only stored. SslSession uses them, and only when proxyHost is not empty.
		/// </summary>
		public void SetProxy(int type, string host, string user, string password)
		{
			proxyType = type;
			proxyHost = host;
			this.proxyUser = user;
			proxyPassword = password;
		}
		public void SetServerCertificate(string certificate)
		{
			serverCertificate = certificate;
		}
		public void SetTunnel(int type, string host, string user, string password)
		{
			sshClient.s(type, host, user, password);
		}
		public void SetLabel(string label)
		{
			sshClient.s(label);
		}
		public void SetLogger(ILogger value)
		{
			logger = value;
		}
		public void SetClientCertificate(string certificate)
		{
		}
		public void SetCertificateHandler(ICertificateHandler handler)
		{
			certificateHandler = handler;
		}
		/// <summary>
		/// Unlike SslConnection, no log prefix is built here. A null name keeps the old one.
		/// </summary>
		public void SetConnectionName(string name)
		{
			bool flag = name == null;
			if (!flag)
			{
				connectionName = name;
			}
		}
		public void OnConnected(int code, string description)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(2, ErrorCodes.MD.SJ(connectionName), "Connected (" + code + " - " + description + ")", new object[0]);
			}
		}
		public void OnConnectionStatus(string eventName, int code, string description)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(2, ErrorCodes.MD.SJ(connectionName), "ConnectionStatus: " + eventName + " (" + code + " - " + description + ")", new object[0]);
			}
		}
		public void OnDisconnected(int code, string description)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(2, ErrorCodes.MD.SJ(connectionName), "Disconnected (" + code + " - " + description + ")", new object[0]);
			}
		}
		public void OnSocketError(int code, string description)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(0, ErrorCodes.MD.SJ(connectionName), "Socket Error (" + code + " - " + description + ")", new object[0]);
			}
		}
		public void OnDebugLog(int level, string source, string message)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(4, ErrorCodes.MD.SJ(connectionName), message, new object[0]);
			}
		}
		public void OnChannelClosed(string channel)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(3, ErrorCodes.MD.SJ(connectionName), "SSHChannelClosed: " + channel, new object[0]);
			}
		}
		/// <summary>
		/// Logging is skipped while a session exists, because OnSslData logs the bytes the session
		/// delivers. With a session, raw channel bytes go into it. Otherwise they go to the
		/// receiver or sink as in SslConnection, except that consumer exceptions are only logged
		/// and never stored in lastError.
		/// </summary>
		public void OnChannelData(string channel, byte[] data)
		{
			bool flag = logger == null || sslSession != null;
			if (!flag)
			{
				logger.F(4, ErrorCodes.MF.SJ(connectionName), "SSHChannelData:[" + channel + "]", new object[0]);
				logger.F(4, ErrorCodes.MF.SJ(connectionName), "Length: " + ((data == null) ? 0 : data.Length), new object[0]);
				logger.l(5, ErrorCodes.MF.SJ(connectionName), data, 0, data.Length);
			}
			flag = sslSession == null;
			if (!flag)
			{
				sslSession.ProcessData(data, 0, data.Length);
			}
			else
			{
				flag = dataReceiver == null;
				if (!flag)
				{
					try
					{
						dataReceiver.c(data);
					}
					catch (Exception ex)
					{
						if (logger != null)
						{
							logger.F(4, ErrorCodes.MF.SJ(connectionName), "SSHChannelData," + StringHelper.sY(ex), new object[0]);
						}
					}
				}
				else
				{
					flag = dataSink == null;
					if (!flag)
					{
						try
						{
							dataSink.IF(data, 0, data.Length);
						}
						catch (Exception ex)
						{
							if (logger != null)
							{
								logger.F(4, ErrorCodes.MF.SJ(connectionName), "SSHChannelData," + StringHelper.sY(ex), new object[0]);
							}
						}
					}
				}
			}
		}
		public void OnChannelEof(string channel)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(3, ErrorCodes.MD.SJ(connectionName), "SSHChannelEOF:" + channel, new object[0]);
			}
		}
		public void OnChannelOpened(string channel)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(3, ErrorCodes.MD.SJ(connectionName), "SSHChannelOpened:" + channel, new object[0]);
			}
		}
		public void OnHostKeyRequest(string host, string keyType, byte[] key, bool[] accept)
		{
		}
		public void OnBanner(string banner)
		{
		}
		public void OnPasswordRequest(string user, string prompt, byte[] data, bool[] accept)
		{
		}
		public void OnCertificateRequest(string subject, string issuer, byte[] certificate)
		{
		}
		public void OnAuthPrompts(string[] prompts)
		{
		}
		public void OnAuthResult(string user, string method, string instructions, string[] prompts, bool accepted)
		{
		}
		/// <summary>
		/// A null or empty fingerprint accepts any host key. So does a fingerprint that SY matches
		/// with "*". Otherwise the server's fingerprint must match through SY. On a mismatch, a
		/// FingerprintException holding the server's value is kept in lastError, and accept[0]
		/// becomes false.
		/// </summary>
		public void OnServerAuthentication(byte[] hostKey, string serverFingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
		{
			bool flag = this.fingerprint == null || !(this.fingerprint.Length > 0);
			if (!flag)
			{
				flag = !StringHelper.SY("*", this.fingerprint);
				if (!flag)
				{
					accept[0] = true;
					return;
				}
				flag = StringHelper.SY(this.fingerprint, serverFingerprint);
				if (!flag)
				{
					lastError = new FingerprintException("SSHFingerprintCert", StringHelper.CW("The sever’s host key does not match the RSA2 key fingerprint configured in the connection. The fingerprint of the key from the server is: <{0}>. Please set the fingerprint connection property appropriately to connect.", serverFingerprint));
					accept[0] = false;
					return;
				}
			}
			accept[0] = true;
		}
		public void OnSshStatus(string message)
		{
			bool flag = logger == null;
			if (!flag)
			{
				logger.F(3, ErrorCodes.MD.SJ(connectionName), "SSHStatus: " + message, new object[0]);
			}
		}
		private readonly SshClient sshClient;
		private IDataReceiver dataReceiver;
		private IDataSink dataSink;
		private ILogger logger;
		private string channelId;
		private string connectionName;
		private string remoteHost;
		private int remotePort;
		private string fingerprint;
		private ServerVersionException lastError;
		private int proxyType;
		private string proxyHost;
		private string proxyUser;
		private string proxyPassword;
		private string serverCertificate;
		private bool logSslPackets;
		/// <summary>
		/// Null until StartSession runs. Once it is set, SendData and OnChannelData take the
		/// layered path.
		/// </summary>
		private SslSession sslSession;
		/// <summary>
		/// Sits between the SSH channel and the owner's dataSink. Raw channel bytes enter through
		/// ProcessData. The client's outgoing bytes leave through OnSslDataIn into the SSH channel.
		/// Application bytes arrive at OnSslData.
		/// </summary>
		private sealed class SslSession : SessionBase
		{
			public SslSession(SshChannel channel)
			{
				this.owner = channel;
				this.sslClient = new SslClient(this, this);
				this.sslClient.y(true);
				this.sslClient.P(channel.sslProtocols);
				this.sslClient.Q("*");
				// HostName is taken from remoteHost at construction, so SetRemoteHost has to come
				// before StartSession.
				this.sslClient.d("HostName=" + channel.remoteHost);
				this.sslClient.d("SSLIncludeCertChain=True");
				this.sslClient.d("ReuseSSLSession=False");
				bool flag = !channel.logSslPackets;
				if (!flag)
				{
					this.sslClient.d("LogSSLPackets=True");
				}
				flag = StringHelper.JJ(channel.proxyHost);
				if (!flag)
				{
					this.sslClient.c(channel.proxyType, channel.proxyHost, channel.proxyUser, channel.proxyPassword);
				}
				CertificateValidator.N(channel.serverCertificate, this.sslClient, channel.logger, channel.connectionName);
			}
			public void Start()
			{
				this.sslClient.K();
			}
			public void SendData(byte[] data, int offset, int count)
			{
				this.sslClient.t(data, offset, count, 1);
			}
			public void ProcessData(byte[] data, int offset, int count)
			{
				this.sslClient.K(data, offset, count);
			}
			public void OnSslData(byte[] data, int offset, int count)
			{
				bool flag = this.owner.logger == null;
				if (!flag)
				{
					this.owner.logger.F(4, ErrorCodes.MF.SJ(this.owner.connectionName), "Length: " + count, new object[0]);
					this.owner.logger.F(4, ErrorCodes.MF.SJ(this.owner.connectionName), "SSHChannelData:[" + this.owner.channelId + "]", new object[0]);
					this.owner.logger.l(5, ErrorCodes.MF.SJ(this.owner.connectionName), data, offset, count);
				}
				try
				{
					// Only dataSink is used on this path, never dataReceiver. Any exception from
					// it, including a null sink, is caught and logged.
					this.owner.dataSink.IF(data, offset, count);
				}
				catch (Exception ex)
				{
					flag = this.owner.logger == null;
					if (!flag)
					{
						this.owner.logger.F(4, ErrorCodes.MF.SJ(this.owner.connectionName), "SSHChannelData," + StringHelper.sY(ex), new object[0]);
					}
				}
			}
			public void OnSslError(int code, string description)
			{
				bool flag = this.owner.logger == null;
				if (!flag)
				{
					this.owner.logger.F(0, ErrorCodes.MF.SJ(this.owner.connectionName), "SSL|Tls error with code " + code + ", " + description, new object[0]);
				}
			}
			public void OnSslPrompt(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
			{
			}
			public void OnSslIdle()
			{
			}
			public void OnSslDataIn(byte[] data, int offset, int count)
			{
				// sshClient.w takes a whole array with no offset or count, so exactly count bytes
				// are copied out first.
				byte[] copy = new byte[count];
				BufferUtility.v(data, offset, copy, 0, count);
				this.owner.sshClient.w(this.owner.channelId, copy);
			}
			public void OnSslClosed()
			{
			}
			/// <summary>
			/// Differs from SslConnection's handler in three ways. The validator is
			/// CertificateValidator.f, called without a connection name. Only
			/// ServerVersionException is caught, so other exceptions propagate.
			/// certificateHandler.I runs before logging rather than after.
			/// </summary>
			public void OnSslServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
			{
				bool flag;
				try
				{
					flag = this.owner.certificateHandler.a() || accept[0];
					if (!flag)
					{
						accept[0] = CertificateValidator.f(StringHelper.vq(this.owner.serverCertificate), this.owner.logger, certEncoded, accept[0]);
					}
				}
				catch (ServerVersionException ex)
				{
					flag = this.owner.logger == null;
					if (!flag)
					{
						this.owner.logger.F(0, ErrorCodes.MF.SJ(this.owner.connectionName), ErrorFormatter.c(ex), new object[0]);
					}
				}
				this.owner.certificateHandler.I(this.owner.logger, certEncoded, this.sslClient, accept);
				flag = this.owner.logger == null;
				if (!flag)
				{
					this.owner.logger.F(2, ErrorCodes.MF.SJ(this.owner.connectionName), "SSLServerAuthentication", new object[0]);
					flag = StringHelper.JJ(this.owner.serverCertificate);
					if (!flag)
					{
						this.owner.logger.F(3, ErrorCodes.MF.SJ(this.owner.connectionName), "User Authorized SSL Cert: [" + this.owner.serverCertificate + "]", new object[0]);
					}
					this.owner.logger.F(3, ErrorCodes.MF.SJ(this.owner.connectionName), "Server Cert: [" + StringHelper.so(certEncoded) + "]", new object[0]);
					this.owner.logger.F(3, ErrorCodes.MF.SJ(this.owner.connectionName), "Subject: " + subject, new object[0]);
					this.owner.logger.F(3, ErrorCodes.MF.SJ(this.owner.connectionName), "Issuer: " + issuer, new object[0]);
					this.owner.logger.F(3, ErrorCodes.MF.SJ(this.owner.connectionName), "Status: " + status, new object[0]);
					this.owner.logger.F(3, ErrorCodes.MF.SJ(this.owner.connectionName), "Accept: " + (accept[0] ? "true" : "false"), new object[0]);
				}
			}
			public void OnSslStatus(string message)
			{
				bool flag = this.owner.logger == null;
				if (!flag)
				{
					this.owner.logger.F(3, ErrorCodes.MD.SJ(this.owner.connectionName), "fireSSLStatus:" + message, new object[0]);
				}
			}
			private readonly SslClient sslClient;
			private SshChannel owner;
		}
		private ICertificateHandler certificateHandler = DefaultSettings.ahe;
		/// <summary>
		/// The default mask, replaced only through GetConfig with SSLEnabledProtocols=. It is read
		/// when an SslSession is constructed.
		/// </summary>
		private int sslProtocols = 4032;
	}
}
namespace ApiScript.Translation
{
	internal class StopFlag
	{
		public StopFlag()
		{
		}
		public void RequestStop()
		{
			this.stopRequested = true;
		}
		/// <summary>
		/// volatile lets a RequestStop made on one thread be seen by readers on other threads
		/// without a lock.
		/// </summary>
		private volatile bool stopRequested = false;
	}
}
namespace ApiScript.Translation
{
	internal class ValueParser
	{
		public ValueParser()
		{
		}
		/// <summary>
		/// null gives 0. Surrounding whitespace is trimmed, so " 42 " gives 42. Any parse failure
		/// becomes a ServerVersionException with code rsb:StrFormat and the original text; this
		/// includes empty text and values outside the Int32 range.
		/// </summary>
		public static int ParseInt(string value)
		{
			int result;
			bool hasValue = !(value == null);
			if (!hasValue)
			{
				result = 0;
			}
			else
			{
				try
				{
					result = int.Parse(value.Trim());
				}
				catch (Exception)
				{
					throw new ServerVersionException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}
		/// <summary>
		/// The value is trimmed first. 1, yes and true give true; 0, no and false give false. The
		/// words are compared in lower case, so TRUE and No also work. null gives false. Empty or
		/// any other text throws ServerVersionException.
		/// </summary>
		public static bool ParseBool(string value)
		{
			bool result;
			bool flag = !(value == null);
			if (!flag)
			{
				result = false;
			}
			else
			{
				value = value.Trim();
				flag = !value.Equals("1") && !value.ToLower().Equals("yes") && !value.ToLower().Equals("true");
				if (!flag)
				{
					result = true;
				}
				else
				{
					flag = !value.Equals("0") && !value.ToLower().Equals("no") && !value.ToLower().Equals("false");
					if (!flag)
					{
						result = false;
					}
					else
					{
						throw new ServerVersionException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
namespace ApiScript.Translation
{
	internal sealed class Crc32
	{
		/// <summary>
		/// Builds one entry per byte value by shifting it right eight times, XORing in the constant
		/// whenever the bit shifted out is 1. Update can then process each byte with one lookup.
		/// </summary>
		static Crc32()
		{
			Crc32.CrcTable = new uint[256];
			uint i = 0u;
			while (i < 256u)
			{
				uint value = i;
				int bit = 0;
				while (bit < 8)
				{
					if ((value & 1u) != 0u)
					{
						value = value >> 1 ^ 3988292384u;
					}
					else
					{
						value >>= 1;
					}
					bit++;
				}
				Crc32.CrcTable[i] = value;
				i += 1u;
			}
		}
		/// <summary>
		/// Needed before reusing an instance; a new instance already starts at all ones.
		/// </summary>
		public void Reset()
		{
			this.crc = uint.MaxValue;
		}
		public void Update(byte[] data, uint offset, uint count)
		{
			uint i = 0u;
			while (i < count)
			{
				// The low byte of the running value, XORed with the data byte, picks the table
				// entry. That entry is XORed with the running value shifted down eight bits.
				this.crc = Crc32.CrcTable[(byte)this.crc ^ data[offset + i]] ^ this.crc >> 8;
				i += 1u;
			}
		}
		public void Update(byte[] data, int offset, int count)
		{
			// i is unsigned and count is int, so they are compared as long, and a negative count
			// processes nothing.
			uint i = 0u;
			while (i < count)
			{
				this.crc = Crc32.CrcTable[(byte)this.crc ^ data[offset + i]] ^ this.crc >> 8;
				i += 1u;
			}
		}
		public uint GetValue()
		{
			// Final XOR with all ones. With no Update since construction or Reset, the result is
			// 0.
			uint value = this.crc ^ uint.MaxValue;
			return value;
		}
		public static readonly uint[] CrcTable;
		private uint crc = 4294967295u;
	}
}
namespace ApiScript.Translation
{
	/// <summary>
	/// ReadPos is the base index into Buffer. Offset (the cursor) and dataEnd (the end of bytes
	/// read) are counted from it, so the byte under the cursor is Buffer[ReadPos + Offset].
	/// keepBefore bytes of history and keepAfter bytes of lookahead are kept around the cursor.
	/// Initialize, SetStream and Reset must run, in that order, before the other calls.
	/// </summary>
	internal class ReceiveBuffer
	{
		public ReceiveBuffer()
		{
		}
		/// <summary>
		/// Moves the bytes still needed to the front of Buffer. The cursor keeps keepBefore bytes
		/// of history, plus one when the shift is non-zero. Example with ReadPos 0, Offset 5000,
		/// keepBefore 4096, dataEnd 5393: shift is 904, reduced to 903. 4490 bytes move, and the
		/// cursor's absolute index becomes 4097. ReadPos is unsigned and wraps below zero here, but
		/// every index adds it to Offset or dataEnd, and the unsigned sum wraps back.
		/// </summary>
		public void Compact()
		{
			uint shift = this.ReadPos + this.Offset - this.keepBefore;
			bool flag = shift != 0u;
			if (flag)
			{
				shift -= 1u;
			}
			uint count = this.ReadPos + this.dataEnd - shift;
			uint i = 0u;
			while (i < count)
			{
				this.Buffer[i] = this.Buffer[shift + i];
				i += 1u;
			}
			this.ReadPos -= shift;
		}
		public virtual void FillBuffer()
		{
			// Reads until the free space after the data is used up or the stream reports end. Each
			// Read may return fewer bytes than asked.
			while (!this.streamEnded)
			{
				int free = (int)this.BufferSize - (int)this.ReadPos - (int)this.dataEnd;
				bool flag = free == 0;
				if (flag)
				{
					break;
				}
				int read = this.stream.Read(this.Buffer, (int)(this.ReadPos + this.dataEnd), free);
				bool noData = read == 0;
				if (noData)
				{
					this.posLimit = this.dataEnd;
					uint end = this.ReadPos + this.posLimit;
					// At stream end the advance limit is all data read, clipped so the cursor
					// never passes safeLimit.
					bool withinLimit = end <= this.safeLimit;
					if (!withinLimit)
					{
						this.posLimit = this.safeLimit - this.ReadPos;
					}
					this.streamEnded = true;
					break;
				}
				this.dataEnd += (uint)read;
				// posLimit stays keepAfter bytes short of dataEnd, so Advance keeps that much
				// lookahead before it refills.
				bool enough = this.dataEnd >= this.Offset + this.keepAfter;
				if (enough)
				{
					this.posLimit = this.dataEnd - this.keepAfter;
				}
			}
		}
		private void ReleaseBuffer()
		{
			this.Buffer = null;
		}
		/// <summary>
		/// Example: 4096, 273 and 1024 give a 5393-byte buffer and a safeLimit of 5120. An existing
		/// buffer of the same size is reused without being cleared.
		/// </summary>
		public void Initialize(uint keepSizeBefore, uint keepSizeAfter, uint reserve)
		{
			this.keepBefore = keepSizeBefore;
			this.keepAfter = keepSizeAfter;
			uint size = keepSizeBefore + keepSizeAfter + reserve;
			bool flag = this.Buffer != null && this.BufferSize == size;
			if (!flag)
			{
				this.ReleaseBuffer();
				this.BufferSize = size;
				this.Buffer = new byte[this.BufferSize];
			}
			this.safeLimit = this.BufferSize - keepSizeAfter;
		}
		public void SetStream(Stream input)
		{
			this.stream = input;
		}
		public void CloseStream()
		{
			this.stream = null;
		}
		public void Reset()
		{
			// Resets the cursor and the data end to zero, then fills from the stream, which must
			// already be set.
			this.ReadPos = 0u;
			this.Offset = 0u;
			this.dataEnd = 0u;
			this.streamEnded = false;
			this.FillBuffer();
		}
		/// <summary>
		/// While the cursor is within posLimit nothing else happens. Past it, the buffer is
		/// compacted if the cursor has crossed safeLimit, then refilled.
		/// </summary>
		public void Advance()
		{
			this.Offset += 1u;
			bool flag = this.Offset <= this.posLimit;
			if (!flag)
			{
				uint end = this.ReadPos + this.Offset;
				bool withinLimit = end <= this.safeLimit;
				if (!withinLimit)
				{
					this.Compact();
				}
				this.FillBuffer();
			}
		}
		/// <summary>
		/// index is relative to the cursor. It may be negative to read history, within keepBefore.
		/// </summary>
		public byte PeekByte(int index)
		{
			byte result = this.Buffer[this.ReadPos + this.Offset + index];
			return result;
		}
		/// <summary>
		/// Counts how many bytes starting at cursor+index equal the bytes distance+1 positions
		/// earlier, stopping at limit. After stream end, limit is clipped to the data read.
		/// Example: distance 0 compares each byte with the one before it, so a run of four equal
		/// bytes ahead of a matching byte gives 4.
		/// </summary>
		public uint FindMatchLength(int index, uint distance, uint limit)
		{
			bool flag = !this.streamEnded;
			if (!flag)
			{
				bool beyondEnd = this.Offset + index + limit > this.dataEnd;
				if (beyondEnd)
				{
					limit = this.dataEnd - (uint)(this.Offset + index);
				}
			}
			distance += 1u;
			uint position = this.ReadPos + this.Offset + (uint)index;
			uint length = 0u;
			while (length < limit && this.Buffer[position + length] == this.Buffer[position + length - distance])
			{
				length += 1u;
			}
			uint result = length;
			return result;
		}
		public uint Available()
		{
			// Bytes from the cursor to the end of data read so far.
			uint result = this.dataEnd - this.Offset;
			return result;
		}
		/// <summary>
		/// Rebases the counters. ReadPos grows by count and the relative fields shrink by count, so
		/// ReadPos + Offset and every other absolute index stay the same.
		/// </summary>
		public void Consume(int count)
		{
			this.ReadPos += (uint)count;
			this.posLimit -= (uint)count;
			this.Offset -= (uint)count;
			this.dataEnd -= (uint)count;
		}
		private Stream stream;
		private uint posLimit;
		private bool streamEnded;
		/// <summary>
		/// BufferSize minus keepAfter. Once the cursor passes it, Advance compacts.
		/// </summary>
		private uint safeLimit;
		public uint ReadPos;
		public uint BufferSize;
		public uint Offset;
		private uint keepBefore;
		private uint keepAfter;
		public uint dataEnd;
		public byte[] Buffer = null;
	}
}
