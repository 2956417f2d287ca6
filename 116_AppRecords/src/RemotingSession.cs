/*
 * Wraps a SocketClient for one connection and is handed to that socket as its event target. The
 * constructor configures the socket from host and port, and the ISession setters pass further
 * settings straight through. Each event is written to the optional logger under the connection
 * label. Incoming data goes to the data handler, certificate checks go to CertificateValidator
 * with the stored certificate path, and disconnects are passed on to sessionEvents when it is set.
 * Exceptions from the handler and from the disconnect listener are logged, not rethrown.
 */
namespace App.Records
{
	internal sealed class RemotingSession : ISessionEvents, ISession
	{
		private ConnectionOptions logger = null;

		private readonly SocketClient socket;

		private string certificatePath;
		private int bufferSize;
		private int pendingLength;
		private IDataHandler dataHandler;
		private string label;
		private ISessionEvents sessionEvents;

		public RemotingSession(string host, int port) : base()
		{
			socket = new SocketClient(this);
			socket.Config("MaxLineLength=" + (4096 ));
			// A colon in the host is taken as an IPv6 literal, so "::1" enables UseIPv6. A plain
			// name, a dotted address or a null host selects IPv4.
			if (host != null && host.IndexOf(":") > -1)
			{
				socket.Config("UseIPv6=true");
			}
			else
			{
				socket.Config("UseIPv6=false");
			}
			socket.SetFlag(false);
			socket.SetName(host);
			socket.SetSize(port);
			// The socket starts with its flag false, the host as its name, the port as its size
			// and the value "NONE"; ClientFacade.SetCharset can replace that value later.
			socket.SetValue("NONE");
			bufferSize = 1024 * 40;
			pendingLength = 0;

			// This default label stays until SetConnectionLabel supplies a non-null one.
			label = "ClientPort";
		}

		public string GetOption(string name)
		{
			// Config takes "Name=value" settings in the constructor; here, whatever it returns for
			// the bare name is passed back.
			string value = socket.Config(name);
			return value;
		}

		public void SetSocketFlag(bool flag)
		{
			socket.SetFlag(flag);
		}

		public void SetSocketLimit(int limit)
		{
			socket.SetLimit(limit);
		}

		public void AddSocketOption(int option, string name, string value, string extra)
		{
			socket.AddOption(option, name, value, extra);
		}

		public void SetCertificatePath(string path)
		{
			certificatePath = path;
		}

		public void SetSessionLogger(ConnectionOptions sessionLogger)
		{
			logger = sessionLogger;
		}

		public void SetConnectionLabel(string connectionLabel)
		{
			if (connectionLabel != null)
			{
				label = "[Connection: " + connectionLabel + "]";
			}
		}

		public void SetSessionDataHandler(IDataHandler handler)
		{
			dataHandler = handler;
		}

		public void SendData(byte[] data)
		{
			// Logging brackets the send: length and payload before it, and the socket's sent
			// length after it. data must not be null while a logger is set.
			if (logger != null)
			{
				logger.Log(3, label, "Send Begin.");
				logger.Log(3, label, "Send Data Length: " + data.Length);
				logger.Log(3, label, data);
			}

			socket.Send(data);

			if (logger != null)
			{
				logger.Log(3, label, "Sent Length: " + GetSentLength());
				logger.Log(3, label, "Send End.");
			}
		}

		public void SetSocketValue(string value)
		{
			socket.SetValue(value);
		}

		public void SetSocketText(string text)
		{
			socket.SetText(text);
		}

		public void SetSocketCount(int count)
		{
			socket.SetCount(count);
		}

		public void SetSocketSecret(string secret)
		{
			socket.SetSecret(secret);
		}

		public void SetSocketHost(string host)
		{
			socket.SetHost(host);
		}

		public void SetSocketPort(int port)
		{
			socket.SetPort(port);
		}

		public bool IsSocketReady()
		{
			bool ready = socket.IsReady();
			return ready;
		}

		public void SetSocketBlocking(bool blocking)
		{
			socket.SetBlocking(blocking);
		}

		public void CloseSocket()
		{
			socket.Close();
		}

		public int GetSocketCount()
		{
			int count = socket.GetCount();
			return count;
		}

		public void ResetSocket()
		{
			socket.Reset();
		}

		public void SetSocketName(string name)
		{
			socket.SetName(name);
		}

		public void SetSocketSize(int size)
		{
			socket.SetSize(size);
		}

		public void StartSocket()
		{
			socket.Start();
		}

		public void OnSocketIdle()
		{
		}

		public int GetSentLength()
		{
			int length = socket.GetSentLength();
			return length;
		}

		public void DisposeSocket()
		{
			socket.Dispose();
		}

		public string GetSocketText()
		{
			string text = socket.GetText();
			return text;
		}

		public void OnConnected(int statusCode, string description)
		{
			if (logger != null)
			{
				// Event names are logged at level 2, and their details at level 3.
				logger.Log(2, label, "Connected");
				logger.Log(3, label, "StatusCode: " + statusCode);
				logger.Log(3, label, "Description: " + description);
			}
		}

		public void OnCertificateAuth(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
		{
			try
			{
				// accept[0] is both the default handed to the validator and the result written
				// back. If validation throws DataAccessException, the earlier value stands and
				// only the error is logged; other exceptions propagate.
				accept[0] = CertificateValidator.Validate(certificatePath, null, certEncoded, accept[0]);
			}
			catch (DataAccessException ex)
			{
				if (logger != null)
				{
					logger.Log(0, label, ExceptionHelper.GetMessage(ex));
				}
			}

			if (logger != null)
			{
				logger.Log(2, label, "SSLServerAuthentication");
				logger.Log(3, label, "CertEncoded: ");
				logger.Log(3, label, certEncoded);
				logger.Log(3, label, "Subject: " + subject);
				logger.Log(3, label, "Issuer: " + issuer);
				logger.Log(3, label, "Status: " + status);
				logger.Log(3, label, "Accept: " + (accept[0] ? "true" : "false"));
			}
		}

		public void OnDataIn(byte[] data, bool endOfLine)
		{
			if (logger != null)
			{
				logger.Log(4, label, "DataIn");
				// Null data is logged as length 0 and is still passed to the handler.
				logger.Log(4, label, "Length: " + ((data == null) ? 0 : data.Length));
				logger.Log(4, label, data);
			}

			if (dataHandler != null)
			{
				// Handler failures are caught and logged at level 0, so they do not escape into
				// the socket's event call.
				try
				{
					dataHandler.HandleData(data);
				}
				catch (System.Exception ex)
				{
					if (logger != null)
					{
						logger.Log(0, label, "Error: FireDataIn" + RemotingMessages.GetMessage(ex));
					}
				}
			}
		}

		public void OnConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (logger != null)
			{
				logger.Log(2, label, "ConnectionStatus");
				logger.Log(3, label, "ConnectionEvent: " + connectionEvent);
				logger.Log(3, label, "StatusCode: " + statusCode);
				logger.Log(3, label, "Description: " + description);
			}
		}

		public void OnDisconnected(int statusCode, string description)
		{
			// The listener is notified before the disconnect is logged, and a failure in the
			// listener does not stop that logging.
			try
			{
				if (sessionEvents != null)
				{
					sessionEvents.OnDisconnected(statusCode, description);
				}
			}
			catch (System.Exception ex)
			{
				if (logger != null)
				{
					logger.Log(0, label, "Error: FireDisconnected" + RemotingMessages.GetMessage(ex));
				}
			}

			if (logger != null)
			{
				logger.Log(2, label, "Disconnected");
				logger.Log(3, label, "StatusCode: " + statusCode);
				logger.Log(3, label, "Description: " + description);
			}
		}

		public void OnError(int errorCode, string description)
		{
			if (logger != null)
			{
				logger.Log(3, label, "ErrorCode: " + errorCode);
				logger.Log(3, label, "Description: " + description);
			}
		}

		public void OnClosed()
		{
		}

		public void OnSslStatus(string message)
		{
			if (logger != null)
			{
				logger.Log(2, label, "SSLStatus");
				logger.Log(3, label, "Message: " + message);
			}
		}
	}
}
