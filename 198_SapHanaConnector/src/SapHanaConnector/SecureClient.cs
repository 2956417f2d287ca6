/*
 * Wraps a socket transport behind one client object and adds outbound tracing and connect errors
 * that name the host. A plain SocketTransport is created up front. EnableTls(true) swaps in a
 * fresh TlsSocket that gets only the host and port, so it must be called before any other setting,
 * or those settings are lost. The TLS-specific setters act only when the current transport is a
 * TlsSocket and do nothing otherwise. The logger and connection name go to both the transport and
 * the tracer.
 */
using System;
using System.Collections;

namespace SapHanaConnector;

internal class SecureClient
{
	private ISocketTransport transport;

	private string host;

	private int port;

	private TraceSink tracer;

	public SecureClient(string host, int port)
	{
		this.host = host;
		this.port = port;
		transport = new SocketTransport(host, port);
		tracer = new DataTracer();
	}

	public void ApplyConnectionSettings(ConnectionInfo properties)
	{
		if (!(properties is SslSettings sslSettings))
		{
			return;
		}
		// Each SSL setting string is passed to the transport's GetSetting, which on
		// SocketTransport feeds it to the engine's Config.
		ItemList<string> settings = CollectionUtil.GetSslSettings(sslSettings);
		StringEnumerator<string> enumerator = settings.GetEnumerator();
		try
		{
			while (((IEnumerator)enumerator).MoveNext())
			{
				string current = enumerator.Current;
				transport.GetSetting(current);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		transport.GetSetting("SSLIncludeCertChain=true");
		transport.SetAuthHandler(CertChainBuilder.Build(sslSettings));
	}

	public void EnableTls(bool enable)
	{
		if (enable)
		{
			transport = new TlsSocket();
			transport.SetHost(host);
			transport.SetPortNumber(port);
		}
	}

	public void SetTlsOption(string value)
	{
		if (transport is TlsSocket)
		{
			((TlsSocket)transport).SetOption(value);
		}
	}

	public void SetTlsIntOption(int value)
	{
		if (transport is TlsSocket)
		{
			((TlsSocket)transport).SetIntOption(value);
		}
	}

	public void SetTlsStringOption(string value)
	{
		if (transport is TlsSocket)
		{
			((TlsSocket)transport).SetStringOption(value);
		}
	}

	public void SetTlsValue(string value)
	{
		if (transport is TlsSocket)
		{
			((TlsSocket)transport).SetValue(value);
		}
	}

	public void SetTlsName(string value)
	{
		if (transport is TlsSocket)
		{
			((TlsSocket)transport).SetName(value);
		}
	}

	public string GetSetting(string setting)
	{
		string result = transport.GetSetting(setting);
		return result;
	}

	public void SetBlocking(bool blocking)
	{
		transport.SetBlocking(blocking);
	}

	public void SetIdleTimeout(int timeout)
	{
		transport.SetIdleTimeout(timeout);
	}

	public void SetProxy(int type, string server, string user, string password)
	{
		transport.SetProxyConfig(type, server, user, password);
	}

	public void SetTlsProxy(int type, string server, string user, string password)
	{
		if (transport is TlsSocket)
		{
			((TlsSocket)transport).SetProxy(type, server, user, password);
		}
	}

	public void SetTlsServerName(string serverName)
	{
		if (transport is TlsSocket)
		{
			((TlsSocket)transport).SetServerName(serverName);
		}
	}

	public void SetServerCertificate(string certificate)
	{
		transport.SetServerCertificate(certificate);
	}

	public void SetLogger(Logger logger)
	{
		transport.SetLogger(logger);
		if (tracer != null)
		{
			tracer.SetLogger(logger);
		}
	}

	public void SetConnectionName(string name)
	{
		transport.SetConnectionName(name);
		if (tracer != null)
		{
			tracer.SetConnectionId(name);
		}
	}

	/// <summary>
	/// A sink that is itself a TraceSink replaces the tracer and receives data directly; any other
	/// sink is wrapped so incoming data is traced first. SetLogger and SetConnectionName calls made
	/// before a TraceSink is set only reached the previous tracer.
	/// </summary>
	public void SetDataSink(IDataSink sink)
	{
		if (sink is TraceSink)
		{
			tracer = (TraceSink)sink;
			transport.SetDataSink(sink);
		}
		else
		{
			transport.SetDataSink(new TracingDataSink(sink, tracer));
		}
	}

	public void SendBytes(byte[] data)
	{
		// Outbound bytes are traced before sending, so the trace appears even if the send throws.
		if (tracer != null && data != null)
		{
			tracer.TraceDataOut(data, 0, data.Length);
		}
		transport.SendBytes(data);
	}

	public void SetBindAddress(string address)
	{
		transport.SetLocalHost(address);
	}

	public void SetRemoteAddress(string address)
	{
		transport.SetRemoteAddress(address);
	}

	public void SetRemotePort(int remotePort)
	{
		transport.SetRecvBuffer(remotePort);
	}

	public void SetLogin(string login)
	{
		transport.SetAuthUser(login);
	}

	public void SetPassword(string password)
	{
		transport.SetAuthPassword(password);
	}

	public void SetMode(int mode)
	{
		transport.SetMode(mode);
	}

	public bool IsConnected()
	{
		bool result = transport.IsConnected();
		return result;
	}

	public void Connect(bool blocking)
	{
		try
		{
			transport.Connect(blocking);
		}
		catch (ConnectionException ex)
		{
			string message = PropertyHelper.GetMessage(ex);
			// The message is wrapped only when it lacks "host:port", with the original exception
			// kept as the inner one. For host db and port 30015, it becomes "Unable to connect to
			// db:30015: " followed by the original text.
			if (message.Contains(host + ":" + port))
			{
				throw;
			}
			message = "Unable to connect to " + host + ":" + port + ": " + message;
			throw new ConnectionException(message, (Exception)ex);
		}
	}

	public void Close()
	{
		transport.Disconnect();
	}

	public void Release()
	{
		transport.Release();
	}

	public void SendData(byte[] data, int offset, int length)
	{
		// Uses the same trace-then-send order as SendBytes; a null array skips tracing but is
		// still passed to the transport.
		if (tracer != null && data != null)
		{
			tracer.TraceDataOut(data, offset, length);
		}
		transport.SendData(data, offset, length);
	}
}
