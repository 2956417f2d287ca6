/*
 * Adapts a SocketEngine to the ISocketTransport interface and receives the engine's callbacks for
 * connecting, data, certificate checks and disconnects. Most setters pass straight to the engine.
 * The class itself keeps the logger, connection name, server certificate, auth handler and data
 * consumers. Callbacks log through the optional logger and catch exceptions thrown by the data
 * consumers. Those receive failures are stored in lastError for GetLastError instead of being
 * thrown back into the engine.
 */
using System;
using System.Threading;

namespace SapHanaConnector;

internal sealed class SocketTransport : SocketBase, ISocketTransport
{
	private string serverCertificate;

	private readonly SocketEngine engine;

	private string connectionLabel;

	private LocalizedException lastError;

	private string remoteHost;

	private Logger logger = null;

	/// <summary>
	/// Stays ServerAuthHandlers.Default until SetAuthHandler replaces it, for example with the
	/// handler SecureClient builds from SSL settings.
	/// </summary>
	private ServerAuthHandler authHandler = ServerAuthHandlers.Default;

	private int receiveBufferSize;

	private int pendingCount;

	private string connectionName;

	private IDataHandler dataHandler;

	private IDataSink dataSink;

	private SocketBase parent;

	public SocketTransport(string host, int port)
	{
		// The engine is set up as non-blocking, and IPv6 is chosen from the host text. "::1"
		// contains a colon and turns IPv6 on, while "db.local" or a null host leaves it off.
		engine = new SocketEngine(this);
		engine.Config("MaxLineLength=65536");
		engine.Config("InBufferSize=0x40000");
		if (host != null && host.IndexOf(":") > -1)
		{
			engine.Config("UseIPv6=true");
		}
		else
		{
			engine.Config("UseIPv6=false");
		}
		engine.Config("SSLIncludeCertChain=1");
		engine.SetBlocking(false);
		engine.SetRemoteHost(host);
		engine.SetPort(port);
		engine.SetLocalHost("NONE");
		receiveBufferSize = 40960;
		pendingCount = 0;
		connectionLabel = "ClientPort";
	}

	/// <summary>
	/// Passes the string to engine.Config and returns its result; callers also use this to apply
	/// "name=value" settings.
	/// </summary>
	public string GetSetting(string setting)
	{
		string result = engine.Config(setting);
		return result;
	}

	public void SetBlocking(bool blocking)
	{
		engine.SetBlocking(blocking);
	}

	public void SetIdleTimeout(int timeout)
	{
		// A timeout of zero leaves the engine's current timeout untouched.
		if (timeout != 0)
		{
			engine.SetTimeout(timeout);
		}
	}

	public void SetProxyConfig(int type, string server, string user, string password)
	{
		engine.SetFirewall(type, server, user, password);
	}

	/// <summary>
	/// The raw value is kept for the later check in AuthenticateServer. A file path is loaded as a
	/// trusted certificate; otherwise the text from ReadText is set as trusted. PEM text with a
	/// BEGIN marker but no END marker after it is rejected. The same text is also offered as CA
	/// certificates, and a failure there is only logged.
	/// </summary>
	public void SetServerCertificate(string certificate)
	{
		serverCertificate = certificate;
		bool loaded = false;
		string text = null;
		if (PropertyHelper.IsFile(certificate))
		{
			try
			{
				engine.LoadTrustedCertificate(certificate);
				loaded = true;
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(4, LogCategories.Socket.ForConnection(connectionName).WithDetail("SSLServerCert File"), PropertyHelper.GetMessage(ex));
				}
				throw new Exception("Set SSL server certificate failed: " + ex);
			}
		}
		text = PropertyHelper.ReadText(certificate, false);
		if (!PropertyHelper.IsNullOrEmpty(text))
		{
			int begin = text.IndexOf("-----BEGIN");
			if (begin != -1)
			{
				// The search for the END marker starts just past the BEGIN marker.
				int end = text.IndexOf("-----END", begin + 5);
				if (end == -1)
				{
					throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
				}
			}
		}
		if (!loaded && text != null && text.Length > 0)
		{
			try
			{
				engine.SetTrustedCertificate(9, text, "", "*");
			}
			catch (Exception ex2)
			{
				if (logger != null)
				{
					logger.Log(4, LogCategories.Socket.ForConnection(connectionName).WithDetail("SSLServerCert Encoded"), PropertyHelper.GetMessage(ex2));
				}
				throw new Exception("Set SSL server certificate failed: " + ex2);
			}
		}
		try
		{
			if (text != null && text.Length > 0)
			{
				engine.Config("SSLServerCACerts=" + text);
			}
		}
		catch (Exception ex3)
		{
			if (logger != null)
			{
				logger.Log(4, LogCategories.Socket.ForConnection(connectionName).WithDetail("SSLServerCACert"), PropertyHelper.GetMessage(ex3));
			}
		}
	}

	public void SetLogger(Logger logger)
	{
		this.logger = logger;
	}

	public void SetAuthHandler(ServerAuthHandler handler)
	{
		authHandler = handler;
	}

	public void SetRemoteHost(string host)
	{
		remoteHost = host;
	}

	public void SetConnectionName(string name)
	{
		// A null name is ignored, so the previous name and label stay.
		if (name != null)
		{
			connectionName = name;
			connectionLabel = "[Connection: " + name + "]";
		}
	}

	public void SetDataHandler(IDataHandler handler)
	{
		dataHandler = handler;
	}

	public void SetDataSink(IDataSink sink)
	{
		dataSink = sink;
	}

	public void SendBytes(byte[] data)
	{
		SendData(data, 0, data.Length);
	}

	public void SetLocalHost(string host)
	{
		engine.SetLocalHost(host);
	}

	public void SetRemotePort(int port)
	{
		engine.SetRemotePort(port);
	}

	public void SetRemoteAddress(string address)
	{
		engine.SetRemoteAddress(address);
	}

	public void SetRecvBuffer(int size)
	{
		engine.SetReceiveBufferSize(size);
	}

	public void SetAuthUser(string user)
	{
		engine.SetAuthUser(user);
	}

	public void SetAuthPassword(string password)
	{
		engine.SetAuthPassword(password);
	}

	public void SetMode(int mode)
	{
		engine.SetMode(mode);
	}

	public bool IsConnected()
	{
		bool result = engine.IsConnected();
		return result;
	}

	public void Connect(bool blocking)
	{
		engine.Connect(blocking);
	}

	public void Disconnect()
	{
		engine.Disconnect();
	}

	public int GetState()
	{
		int result = engine.GetState();
		return result;
	}

	public void Reset()
	{
		engine.Reset();
	}

	public void NotifyAll()
	{
		// PulseAll requires holding the engine's monitor, which is why the lock is taken; it wakes
		// every thread waiting on the engine.
		lock (engine)
		{
			Monitor.PulseAll(engine);
		}
	}

	public void SetHost(string host)
	{
		engine.SetRemoteHost(host);
	}

	public void SetPortNumber(int port)
	{
		engine.SetPort(port);
	}

	public void Interrupt()
	{
		engine.Interrupt();
	}

	public void Release()
	{
	}

	public int GetPendingBytes()
	{
		int result = engine.GetPendingBytes();
		return result;
	}

	public void Destroy()
	{
		engine.Dispose();
	}

	public string GetLastMessage()
	{
		string result = engine.GetLastMessage();
		return result;
	}

	public LocalizedException GetLastError()
	{
		LocalizedException result = lastError;
		return result;
	}

	public void SendData(byte[] data, int offset, int length)
	{
		// Null or empty sends are dropped silently. The "Send End." entry pairs with the "Send
		// Begin" entry that DataTracer logs before the send.
		if (data == null || length == 0)
		{
			return;
		}
		engine.Send(data, offset, length);
		if (logger != null)
		{
			logger.Log(3, LogCategories.Send.ForConnection(connectionName), "Send End.");
		}
	}

	public void LogConnected(int code, string description)
	{
		if (logger != null)
		{
			logger.Log(2, LogCategories.Receive.ForConnection(connectionName), "Connected (" + code + " - " + description + ")");
		}
	}

	/// <summary>
	/// accept is a one-element array that is updated in place. When the auth handler does not
	/// override validation and the certificate is not yet accepted, CertValidator decides. If the
	/// validator throws, the error is logged and accept keeps its value. The handler is then always
	/// called with the final flag.
	/// </summary>
	public void AuthenticateServer(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
	{
		if (!authHandler.OverridesValidation() && !accept[0])
		{
			try
			{
				accept[0] = CertValidator.Validate(connectionName, PropertyHelper.Normalize(serverCertificate), logger, certEncoded, accept[0]);
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(0, LogCategories.Socket.ForConnection(connectionName), ErrorFormatter.Format(ex));
				}
			}
		}
		if (logger != null)
		{
			logger.Log(2, LogCategories.Socket.ForConnection(connectionName), "SSLServerAuthentication");
			logger.Log(3, LogCategories.Socket.ForConnection(connectionName), "CertEncoded: ");
			logger.LogBytes(3, LogCategories.Socket.ForConnection(connectionName), certEncoded, 0, certEncoded.Length);
			logger.Log(3, LogCategories.Socket.ForConnection(connectionName), "Subject: " + subject);
			logger.Log(3, LogCategories.Socket.ForConnection(connectionName), "Issuer: " + issuer);
			logger.Log(3, LogCategories.Socket.ForConnection(connectionName), "Status: " + status);
			logger.Log(3, LogCategories.Socket.ForConnection(connectionName), "Accept: " + (accept[0] ? "true" : "false"));
		}
		authHandler.Authenticate(logger, certEncoded, engine, accept);
	}

	/// <summary>
	/// A data handler takes precedence, and the sink gets data only when no handler is set.
	/// </summary>
	public void ReceiveData(byte[] data, bool endOfLine)
	{
		if (data == null)
		{
			return;
		}
		if (dataHandler != null)
		{
			try
			{
				dataHandler.HandleData(data);
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(0, LogCategories.Receive.ForConnection(connectionName), ErrorText.Describe(ex));
				}
				// Exceptions that are not LocalizedException are wrapped, so lastError always
				// holds one type; a later error replaces an earlier one.
				if (ex is LocalizedException)
				{
					lastError = (LocalizedException)ex;
				}
				else
				{
					lastError = new LocalizedException(null, PropertyHelper.GetMessage(ex), ex);
				}
			}
		}
		else
		{
			if (dataSink == null)
			{
				return;
			}
			try
			{
				// The length comes from engine.GetReceivedLength rather than from data.Length.
				dataSink.WriteData(data, 0, engine.GetReceivedLength());
			}
			catch (Exception ex2)
			{
				if (logger != null)
				{
					logger.Log(0, LogCategories.Receive.ForConnection(connectionName), ErrorText.Describe(ex2));
				}
				if (ex2 is LocalizedException)
				{
					lastError = (LocalizedException)ex2;
				}
				else
				{
					lastError = new LocalizedException(null, PropertyHelper.GetMessage(ex2), ex2);
				}
			}
		}
	}

	public void Config(string status, int code, string description)
	{
		if (logger != null)
		{
			logger.Log(2, LogCategories.Socket.ForConnection(connectionName), "ConnectionStatus: " + status + " (" + code + " - " + description + ")");
		}
	}

	public void HandleDisconnect(int code, string description)
	{
		// Errors from the parent are logged and swallowed, so the disconnect is still logged.
		try
		{
			if (parent != null)
			{
				parent.HandleDisconnect(code, description);
			}
		}
		catch (Exception ex)
		{
			if (logger != null)
			{
				logger.Log(0, LogCategories.Socket.ForConnection(connectionName), ErrorText.Describe(ex));
			}
		}
		if (logger != null)
		{
			logger.Log(2, LogCategories.Socket.ForConnection(connectionName), "Disconnected (" + code + " - " + description + ")");
		}
	}

	public void LogSocketError(int code, string description)
	{
		if (logger != null)
		{
			logger.Log(0, LogCategories.Socket.ForConnection(connectionName), "Socket Error (" + code + " - " + description + ")");
		}
	}

	public void Tick()
	{
	}

	public void LogSslStatus(string message)
	{
		if (logger != null)
		{
			logger.Log(3, LogCategories.Socket.ForConnection(connectionName), "SSLStatus: " + message);
		}
	}
}
